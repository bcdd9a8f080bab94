/*
 * Runs a client session against a SmartFox server and offers one method for each game action.
 * Start drops any current connection, reconnects through the shared OverloadSFS wrapper and
 * registers connection and login handlers on its SFS instance. A successful connection sends a
 * login. A successful login sends a second request, whose response fills the local player model
 * and then either refreshes the garage labels or loads the garage scene. The other public methods
 * each send one request through OverloadSFS, and the ones with a callback act only when it reports
 * Completed.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Exceptions;
using Sfs2X.Logging;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Requests;
using Sfs2X.Util;
using RALNEREX.SFS2X.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public class TestNetwork : MonoBehaviour
{
	/// <summary>
	/// Awake sets this to the component itself, so when several instances exist, other code reaches
	/// the last one to wake.
	/// </summary>
	public static TestNetwork instance = null;
	private SmartFox sfs;
	string nickname = string.Empty;

	public string uid = "00000000-0000-0000-0000-000000000000";

	void Awake() {
		instance = GetComponent<TestNetwork>();
	}

	// Use this for initialization
	void Start () {
		// Back from the garage the client is still connected: a fresh connection logs in again.
		OverloadSFS.Instance.Disconnect();
		OverloadSFS.Instance.Connect();
		sfs = OverloadSFS.Instance.SFS;

		// The listeners are added to the instance read after Connect, and OnDisable removes the
		// same three, so the handlers stop once this component is disabled.
		sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
	}

	private void OnDisable() {
		if (sfs != null) {
			sfs.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		}
	}

	public void OnConnection (BaseEvent evt) {
		// The connection event carries a success flag, and only on success is the login sent, with
		// uid as the user name and the zone configured on OverloadSFS.
		bool success = (bool) evt.Params ["success"];
		if (success) {
			Debug.Log("Connect SFS success");
			sfs.Send(new LoginRequest(uid, string.Empty, OverloadSFS.Instance.zone));
		}
		else {
			// On failure, the wrapper's subscriber state is reset before the server's error
			// message is logged.
			OverloadSFS.Instance.ResetSubcriber();
			Debug.LogError("cannot connect to server" + (string)evt.Params["errorMessage"]);
		}
    }

	void OnLogin(BaseEvent evt) {
		User user = (User) evt.Params["user"];
		Debug.Log("User " + user.Name + " login SFS Success!");

		// With no nickname set and a user.Name of "abc", both name arguments passed below are
		// "abc".
		string realName = (nickname != string.Empty) ? nickname : user.Name; 
		SGPlayersManager.Instance.CreatePlayerMe(user, realName, realName, string.Empty, 0);
		// The SFS login only creates the local player, and this follow-up request supplies the
		// nickname and user data; the callback ignores every state except Completed.
		OverloadSFS.Instance.Request<LoginViaGuessResponse>(
				new LoginViaGuessRequest(),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							SGPlayersManager.Instance.PlayerMe.Nickname = res.nickname;
							SGPlayersManager.Instance.PlayerMe.SetUserDataFromLogin(res.userdata, null);

							// When the garage scene is active and its controller exists, the coin,
							// gem and level labels and the experience display are refreshed in
							// place instead of reloading the scene.
							if (SceneManager.GetActiveScene().name == "scene_garage"
							&& GarageSceneController.Instance != null)
							{
								GarageSceneController.Instance.playerPropComp.lbCoin.text = SGPlayersManager.Instance.PlayerMe.Property.Coin.ToString();
								GarageSceneController.Instance.playerPropComp.lbGem.text = SGPlayersManager.Instance.PlayerMe.Property.Gem.ToString();
								GarageSceneController.Instance.playerPropComp.lbLevel.text = SGPlayersManager.Instance.PlayerMe.Property.Level.ToString();
								GarageSceneController.Instance.ExpChanged(SGPlayersManager.Instance.PlayerMe.Property.Exp);
							}
							else
							{
								// From the login scene, the garage opens once the profile is filled.
								OpenCubeUI.isFromLoginScene = true;
								SGSceneManager.LoadLevel(SceneName.Garage);
							}
						}
						else
						{
							// The numeric error code is shown to the user and no retry follows.
							UIManager.ShowMessage(string.Format("Something went wrong (ErrorCode = {0})", (int)res.ErrorCode));
						}
					}
				}
			);
	}

	void OnLoginError(BaseEvent evt)
	{
		string error = (string) evt.Params ["errorMessage"];
		Debug.LogError("Login failed: " + error);
	}

	/// <summary>
	/// Each stat goes into its own one-element array, and a (short) cast keeps only the low 16
	/// bits, so a value of 40000 arrives as -25536.
	/// </summary>
	public void RewardEXP(string uid, int countKill, int killStreak, int countAssist, int timePlayed) {
		ISFSObject sfso = new SFSObject();
		ISFSArray arrUid = new SFSArray();
		arrUid.AddUtfString(uid);
		ISFSArray arrKill = new SFSArray();
		arrKill.AddShort((short)countKill);
		ISFSArray arrKillStreak = new SFSArray();
		arrKillStreak.AddShort((short)killStreak);
		ISFSArray arrAssist = new SFSArray();
		arrAssist.AddShort((short)countAssist);
		ISFSArray arrTimePlay = new SFSArray();
		arrTimePlay.AddShort((short)timePlayed);
		ISFSArray arrExtraBonus = new SFSArray();
		arrExtraBonus.AddByte((byte)0);
		// This request is sent without a response callback, unlike the other actions.
		OverloadSFS.Instance.SendMessageToServer(new MessageRequestRewardMatch(false, false, arrUid, arrKill, arrKillStreak, arrAssist, arrTimePlay, arrExtraBonus));
	}

	public void LearnedSkillRequest(int tableID, Dictionary<int, int> skill) {
		ISFSArray arrSkill = new SFSArray();
		foreach(KeyValuePair<int, int> pair in skill) {
			// Each entry is flattened to "key;value", so {7: 3} becomes "7;3", and the order
			// follows the dictionary's enumeration.
			arrSkill.AddUtfString(pair.Key + ";" + pair.Value);
		}
		OverloadSFS.Instance.Request<LearnSkillResponse>(
				new LearnSkillRequest(tableID, arrSkill),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							
						}
					}
				}
			);
	}

	public void ResetSkill(int tableID) {
		OverloadSFS.Instance.Request<ResetSkillResponse>(
				new ResetSkillRequest(tableID),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							
						}
						else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM) {

						}
					}
				}
			);
	}

	public void BuySkillPage(int skillPage) {
		OverloadSFS.Instance.Request<BuySkillPageResponse>(
				new BuySkillPageRequest(skillPage),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							
						}
					}
				}
			);
	}

	public void OpenLootBox(LootBoxType lootBoxType) {
		OverloadSFS.Instance.Request<OpenLootBoxResponse>(
				new OpenLootBoxRequest(lootBoxType),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							// Each reward object is checked for coin, newChip and scrapConverted
							// in that order. The first key present decides, and an object with
							// none of them is skipped.
							for (int i = 0; i < res.arrReward.Size(); i++)
							{
								ISFSObject reward = res.arrReward.GetSFSObject(i);
								if (reward.ContainsKey("coin"))
									Debug.LogFormat("reward coin ne: {0}", reward.GetInt("coin"));
								else if (reward.ContainsKey("newChip"))
									Debug.LogFormat("reward new chip ne, ChipID = {0}", reward.GetInt("newChip"));
								else if (reward.ContainsKey("scrapConverted")) {
									// A chip the player already owns arrives as a nested object
									// that gives the chip id and the scrap it was converted into.
									ISFSObject scrapConverted = reward.GetSFSObject("scrapConverted");
									int chip = scrapConverted.GetInt("chipConverted");
									int scrap = scrapConverted.GetInt("scrapReward");
									Debug.LogFormat("Reward chip {0} but had existed! -> convert to {1} scrap", chip, scrap);
								}
							}
						}
					}
				}
			);
	}


	public void BuyLootBox(LootBoxType lootBoxType, int amount) {
		// Level-up boxes are refused locally, so no request reaches the server.
		if (lootBoxType == LootBoxType.Loot_Box_LevelUp) {
			Debug.LogWarning("Loot_Box_LevelUp can't buy");
			return;
		}
		OverloadSFS.Instance.Request<BuyLootBoxResponse>(
				new BuyLootBoxRequest(lootBoxType, amount),

				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
							if (res.openLoot) {
								Debug.Log("Show Loot Box now");
							}
						}
					}
				}
			);
	}

	public void EquipCarChip(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips) {
		OverloadSFS.Instance.Request<EquipChipResponse>(
				new EquipChipRequest(_carID, _listBodyChips, _listWeaponChips, _listSpecificChips),
				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed)
					{
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS)
						{
						}
					}
				}
			);
	}

	public void UpgradeChip(int chipID) {
		OverloadSFS.Instance.Request<UpgradeChipResponse>(
               new UpgradeChipRequest(chipID),
               (res, state, unit) => {
                   if (state == SGSFRequestUnit.State.Completed) {
                       Debug.Log(res.ErrorCode);
                       if (res.ErrorCode == SGSFErrorCode.SUCCESS) {
					   }
                   }
               }
		);
	}

	public void BreakChip(int chipID) {
		OverloadSFS.Instance.Request<BreakChipResponse>(
				new BreakChipRequest(chipID),
				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed) {
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS) {
							PlayerMeModel me = SGPlayersManager.Instance.PlayerMe;
							// The chip's level is read from the inventory before the chip is
							// removed below. Reversing these steps would lose the entry that the
							// scrap table lookup depends on.
							ConfigBreakChipRecord gain = SGConfigManager.configBreakChip.GetConfigByLevel(me.InventoryChip.listChips[chipID]);
							int rarity = new ConfigChipRecord().GetChipRecordByID(chipID).rarity;
							// Epic chips add scrapEpic, Rare chips add scrapRare, and any other
							// rarity adds scrapCommon. For example, a Rare chip whose level row
							// has scrapRare 20 adds 20.
							me.Property.Scrap += rarity == ChipRarity.Epic ? gain.scrapEpic : rarity == ChipRarity.Rare ? gain.scrapRare : gain.scrapCommon;
							me.InventoryChip.listChips.Remove(chipID);
							// Car chip levels are recomputed from the inventory after the removal,
							// so they match the inventory without this chip.
							me.CarChip.UpdateLevels(me.InventoryChip);
						}
					}
				}
			);
	}

	public void UnlockSkin(int _groupID, List<int> _listCarSkinID) {
		OverloadSFS.Instance.Request<UnlockSKinReponse>(
				new UnlockSkinRequest(_groupID, _listCarSkinID),
				(res, state, unit) => {
					if (state == SGSFRequestUnit.State.Completed) {
						Debug.Log(res.ErrorCode);
						if (res.ErrorCode == SGSFErrorCode.SUCCESS) {
							Debug.Log("group id: " + res.groupID);	
							// The caller's list is appended to the owned skins, not the ids in the
							// response, so ids that are already owned get added again.
							SGPlayersManager.Instance.PlayerMe.ListOwnedSkins.AddRange(_listCarSkinID);
						}
					}
				}
		);
    }
}
