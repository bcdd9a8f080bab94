/*
 * Runs the pre-match screen in the garage. When enabled, it hides the other garage panels and
 * branches on the game mode. In Practice, the player cycles through maps and a coroutine loads a
 * local scene. In other modes, the map comes from the joined room's mapId variable, OnLoadTeam
 * rebuilds the roster once a second, and user-variable updates refresh teammates' car and skill
 * icons between polls. A match starts from server ticks passed to OnTimeCountdown or from a local
 * ManualCountDown that loads the online scene at zero; once the local countdown starts, server
 * ticks are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine.SceneManagement;

public class PrepareBattleUI : MonoBehaviour {
	public GameObject btnBack;

	public GameObject chooseSkillPageUI;
	public GameObject chooseSkillUI;
	public GameObject inviteChatUI;
	public GameObject rightPracticeUI;
	public GameObject teamSelectionUI;

	public GameObject btnPrevSelectMap;
	public GameObject btnNextSelectMap;
	public GameObject glowPlayButton;
	public GameObject bgTeamA;
	public GameObject bgTeamB;

	public Button btnPlayPractice;

	public Image glowSelectedSkill;
	public Image imgIconSelectedSkill;
	public Image imgMap;
	public Image imgMapPractice;
	public Image imgSkinUI;

	public Mask maskCharacterList;

	/// <summary>
	/// Shows PLAY in practice; otherwise shows an MM:SS countdown fed by the server or by the
	/// manual timer.
	/// </summary>
	public Text lbTimeCountdown;
	public Text lbMsgContent;
	public Text lbMapName;
	public Text lbMapNamePractice;
	public Text lbNumBest;
	public Text lbSkillSelected;
	public Text lbSkinName;

	public InputField inputChat;

	public Scrollbar bar;

	public SkillPageItemComp selectedSkillPage;

	/// <summary>
	/// Index 0 shows the local player and the higher indices show teammates.
	/// </summary>
	public TeamSlotPrepareUI[] teamSlots;

	/// <summary>
	/// Taken from OverloadSFS in Awake and left null if that singleton is missing, in which case
	/// OnEnable and OnDisable skip the listener registration.
	/// </summary>
	private SmartFox sfs;

	/// <summary>
	/// Practice map cursor, wrapped into 0..Records.Count-1 by OnClickedSelectMap; it also indexes
	/// the MapName enum when the practice scene is loaded.
	/// </summary>
	private int curSelectedIndexMap;

	[System.NonSerialized]
	public int selectedSkinIndex = 0;

	private List<ConfigSkinRecord> configSkins;

	/// <summary>
	/// Seconds left in the local countdown, decremented once per tick by InvokeManualCountdown.
	/// </summary>
	private int timeManualCountdown;

	public CarListComp carListComp;
    
	private Room currentRoom;
	public Room CurrentRoom {
		get {
			return this.currentRoom;
		}
		set {
			this.currentRoom = value;
		}
	}

	/// <summary>
	/// While true, server ticks passed to OnTimeCountdown are ignored; ManualCountDown sets it and
	/// OnDisable clears it.
	/// </summary>
	public bool isManualCountdown {
		get;
		set;
	}

	/// <summary>
	/// Id of the skin chosen by the most recent LoadSkin call. Because it is static, every instance
	/// shares it and it outlives this component.
	/// </summary>
	public static int skinId =0;

	/// <summary>
	/// Caches the connection and sets the skill page from the local player's selectedTableSkill.
	/// OnEnable repeats the page assignment, so the page is current each time the screen opens.
	/// </summary>
	void Awake() {
		if (OverloadSFS.Instance != null) {
			sfs = OverloadSFS.Instance.SFS;
		}
		OverloadProfile profileMe = SGPlayersManager.Instance.PlayerMe;

		selectedSkillPage.PageID = profileMe.selectedTableSkill;
	}

	void OnEnable() {
		// The handler is added only when a room has been joined, and OnDisable removes it under
		// the same condition, so each add is paired with a removal.
		if (sfs != null && sfs.LastJoinedRoom != null) {
			currentRoom = sfs.LastJoinedRoom;
			sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
		}

		// Resets these controls to their non-practice state; the practice branch below turns back
		// on the ones it needs.
		btnPrevSelectMap.SetActive(false);
		btnNextSelectMap.SetActive(false);
		btnPlayPractice.interactable = false;

		glowPlayButton.SetActive(false);

		teamSelectionUI.SetActive(false);

		GarageSceneController.Instance.btnMenu.SetActive(false);
		GarageSceneController.Instance.gameModeUI.SetActive(false);

		GarageSceneController.Instance.quickPlayUI.gameObject.SetActive(false);
		GarageSceneController.Instance.customRoomUI.gameObject.SetActive(false);
		GarageSceneController.Instance.mainGarageUI.SetActive(false);
		GarageSceneController.Instance.modelGarage.SetActive(false);
		GarageSceneController.Instance.gameModeUI.SetActive(false);

		imgMap.gameObject.SetActive(true);


		GarageSceneController.Instance.characterList.SetActive(true);
		GarageSceneController.Instance.cameraOrbit.enabled = true;

		btnBack.SetActive(true);
		maskCharacterList.showMaskGraphic = true;

		// Shows the skill chosen in SkillListComp; if that id has no record, the icon and label
		// keep their previous values.
		ConfigSupportSkillRecord curSkillRecord = SGConfigManager.configSupportSkill.GetSkillByID(SkillListComp.idSkillChosen);
		if (curSkillRecord != null) {
			imgIconSelectedSkill.sprite = SpriteRepository.GetSupportSkillSprite(curSkillRecord.iconName);
			lbSkillSelected.text = curSkillRecord.name;
		}
		teamSelectionUI.gameObject.SetActive(false);
		// Practice needs no room: the play label is fixed text, the arrows pick the map and the
		// best-kill count comes from local data.
		if (GarageSceneController.Instance.currentGameMode == GameMode.Practice) {
			lbTimeCountdown.text = "PLAY";
			inviteChatUI.SetActive(false);
			rightPracticeUI.SetActive(true);
			btnNextSelectMap.SetActive(true);
			btnPrevSelectMap.SetActive(true);
			btnPlayPractice.interactable = true;
			glowPlayButton.SetActive(true);
			imgMap.gameObject.SetActive(false);
			lbNumBest.text = SGLocalDataManager.LoadData<int>(LocalDataType.BestKill) + string.Empty;
		} else {
			rightPracticeUI.SetActive(false);
			if (GarageSceneController.Instance.currentGameMode != GameMode.Practice)
				teamSelectionUI.SetActive(true);
			// Starts polling the roster immediately and then every second; CancelInvoke in
			// OnDisable stops it. This branch needs a joined room, because currentRoom is assigned
			// above only when LastJoinedRoom exists.
			InvokeRepeating("OnLoadTeam", 0, 1);
			int idMap = currentRoom.GetVariable("mapId").GetIntValue();
			ConfigMapRecord curMapRecord = SGConfigManager.configMaps.GetMapByID(idMap);
			if (curMapRecord != null) {
				imgMap.sprite = SpriteRepository.GetMapSprite(curMapRecord.iconName);
				lbMapName.text = curMapRecord.titleName;
			}
			inviteChatUI.SetActive(true);
			
			lbTimeCountdown.text = string.Empty;
		}
		selectedSkillPage.PageID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
	}

	void OnDisable() {
		// Stops the roster poll and any manual countdown, and clears the manual flag so server
		// ticks are accepted the next time the screen opens.
		CancelInvoke();
		isManualCountdown = false;
		btnBack.SetActive(false);
		maskCharacterList.showMaskGraphic = false;
		if (sfs != null && sfs.LastJoinedRoom != null)
			sfs.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
	}

	/// <summary>
	/// Appends one colored line per message: red with an Admin prefix when isAdmin, otherwise the
	/// sender's NICK_NAME in green. The label is then placed at half its preferred height plus 30,
	/// so a preferred height of 200 puts it at y = 130.
	/// </summary>
	public void OnPublicMessage(BaseEvent evt, bool isAdmin) {
		string msg = (string)evt.Params ["message"];
        
		if (isAdmin) {
			lbMsgContent.text += string.Format("<color=#FF1A00>Admin: {0}</color>\n", msg);
		} else {
			User sender = (User)evt.Params ["sender"];
			lbMsgContent.text += string.Format("<color=#00FF00>{0}:</color> {1}\n", sender.GetVariable("NICK_NAME").GetStringValue(), msg);
		}
		lbMsgContent.rectTransform.anchoredPosition = new Vector3(0, (lbMsgContent.preferredHeight / 2) + 30, 0);
	}

	/// <summary>
	/// Handles another user's variable changes. It records the local player's team, and for users
	/// on the same team it updates the matching slot's car or skill icon. Teammates are matched to
	/// slots by uid, so a teammate whose slot OnLoadTeam has not yet assigned is skipped until the
	/// next poll.
	/// </summary>
	void OnUserVarUpdate(BaseEvent evt) {
		User user = (User)evt.Params ["user"];
		ArrayList changedVars = (ArrayList)evt.Params ["changedVars"];

		// The team is stored before the car and skill checks below, so an update that carries both
		// team and car_chosen is compared against the new team.
		if (changedVars.Contains("team") && user.Name == sfs.MySelf.Name) {
			int _idTeam = user.GetVariable("team").GetIntValue();
			SGPlayersManager.Instance.PlayerMe.Team = (byte)_idTeam;
		}

		if (changedVars.Contains("car_chosen")) {
			int idChoosenCar = user.GetVariable("car_chosen").GetIntValue();
			if (user.ContainsVariable("team") && user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team) {
				// A car icon name is the character's icon name with _ranking appended.
				string stringIconCar = SGConfigManager.configCharacter.GetStatByID(idChoosenCar).characterIcon + "_ranking";
				if (user.IsItMe) {
					teamSlots[0].gameObject.SetActive(true);
					teamSlots[0].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(stringIconCar);
				} else {
					for (int i = 0; i < teamSlots.Length; i++) {
						if (teamSlots[i].uid == user.Name) {
							teamSlots[i].gameObject.SetActive(true);
							teamSlots[i].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(stringIconCar);
							teamSlots[i].lbNickname.text = user.GetVariable("NICK_NAME").GetStringValue();
							teamSlots[i].lbLevel.text = user.GetVariable("LEVEL").GetIntValue().ToString();
							break;
						}
					}
				}
			}
		}

		if (changedVars.Contains("support_skill")) {
			int idSkillChosen = user.GetVariable("support_skill").GetIntValue();
            
			if (user.ContainsVariable("team") && user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team) {
                
				string stringSkillIcon = SGConfigManager.configSupportSkill.GetSkillByID(idSkillChosen).iconName;
				if (user.IsItMe) {
					teamSlots[0].gameObject.SetActive(true);
					teamSlots[0].imgSupportSkill.sprite = SpriteRepository.GetSupportSkillSprite(stringSkillIcon);
				} else {
					for (int i = 0; i < teamSlots.Length; i++) {
						if (teamSlots[i].uid == user.Name) {
							teamSlots[i].gameObject.SetActive(true);
							teamSlots[i].imgSupportSkill.sprite = SpriteRepository.GetSupportSkillSprite(stringSkillIcon);
							teamSlots[i].lbNickname.text = user.GetVariable("NICK_NAME").GetStringValue();
							teamSlots[i].lbLevel.text = user.GetVariable("LEVEL").GetIntValue().ToString();
							break;
						}
					}
				}
			}
		}
	}

	public void OnClickedChooseSkillPage() {
		chooseSkillPageUI.SetActive(true);
	}

	public void OnClickedHideSkillPage() {
		Debug.Log("Hide Skill Page Select");
		chooseSkillPageUI.SetActive(false);
	}

	/// <summary>
	/// Makes the glow fully opaque while the skill chooser is open; hiding the chooser sets the
	/// glow's alpha to 1/255 instead of 0.
	/// </summary>
	public void OnClickedChooseSkill() {
		chooseSkillUI.SetActive(true);
		glowSelectedSkill.color = new Color(1f, 1f, 1f, 1f);
	}

	public void OnClickedHideChooseSkill() {
		chooseSkillUI.SetActive(false);
		glowSelectedSkill.color = new Color(1f, 1f, 1f, 1/255f);
	}

	/// <summary>
	/// Outside practice, asks for confirmation; on Yes it leaves the room, returns to the garage
	/// and shows the top toggles again, and the callback returns true for either answer. In
	/// practice it returns to the garage at once without sending a request.
	/// </summary>
	public void OnClickedBackPrepareBattleUI() {
		if (GarageSceneController.Instance.currentGameMode != GameMode.Practice) {
			UIManager.ShowMessage("Are you sure to quit match?", "WARNING", MessageBox.Buttons.YesNo, delegate(MessageBox.DialogResult callback) {
				if (callback == MessageBox.DialogResult.Yes) {
					this.sfs.Send(new LeaveRoomRequest(this.currentRoom));
					imgMap.gameObject.SetActive(false);
					this.gameObject.SetActive(false);
					GarageSceneController.Instance.SetActiveGarageModel(true);
					GarageSceneController.Instance.btnMenu.SetActive(true);
					for (int i = 0; i < GarageSceneController.Instance.listTopToggle.Length; i++) {
						GarageSceneController.Instance.listTopToggle[i].SetActive(true);
					}
				}
				return true;
			});
		} else {
			this.gameObject.SetActive(false);
			GarageSceneController.Instance.SetActiveGarageModel(true);
			GarageSceneController.Instance.btnMenu.SetActive(true);
			imgMap.gameObject.SetActive(false);


		}
	}

	/// <summary>
	/// Only Practice starts a scene from this button; other modes start through the countdown.
	/// </summary>
	public void OnClickedPlayPractice() {
		if (GarageSceneController.Instance.currentGameMode == GameMode.Practice)
			StartCoroutine(PlayPractice_Coroutine());
	}

	/// <summary>
	/// Moves the map cursor by step with wraparound, then shows the record looked up by that value.
	/// For example, with 5 maps, +1 from 4 gives 0 and -1 from 0 gives 4.
	/// </summary>
	public void OnClickedSelectMap(int step) {
		curSelectedIndexMap += step;
		if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count) {
			curSelectedIndexMap = 0;
		} else if (curSelectedIndexMap < 0) {
			curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
		}
		ConfigMapRecord curMapRecord = SGConfigManager.configMaps.GetMapByID(curSelectedIndexMap);
		if (curMapRecord != null) {
			imgMapPractice.sprite = SpriteRepository.GetMapSprite(curMapRecord.iconName);
			lbMapNamePractice.text = curMapRecord.titleName;
		}
	}

	public void OnLoadTeam() {
		// Does nothing until the room has the listPlayerInRoom variable. The local player's entry
		// in that list sets the team, the slot and the team background.
		if (currentRoom.ContainsVariable("listPlayerInRoom")) {
			ISFSArray teamList = currentRoom.GetVariable("listPlayerInRoom").GetSFSArrayValue();

			for (int i = 0; i < teamList.Size(); i++) {
				ISFSObject player = teamList.GetSFSObject(i);
				if (player.GetUtfString("uid") == sfs.MySelf.Name) {
					int _idSlot = player.GetByte("slot");
					// Odd slot numbers give team 1 and even ones give team 0; for example, slot 3
					// gives team 1 and slot 4 gives team 0.
					SGPlayersManager.Instance.PlayerMe.Team = _idSlot % 2 != 0 ? (byte)1 : (byte)0;
					SGPlayersManager.Instance.PlayerMe.SlotId = (byte)_idSlot;
					if (SGPlayersManager.Instance.PlayerMe.Team == 0) {
						bgTeamA.SetActive(true);
						bgTeamB.SetActive(false);
					} else {
						bgTeamA.SetActive(false);
						bgTeamB.SetActive(true);
					}
					break;
				}
			}
			// Slot 0 is kept for the local player, so teammates fill slots from 1 upward in
			// PlayerList order.
			int countSlotOfTeam = 1;
			for (int i = 0; i < currentRoom.PlayerList.Count; i++) {
				User user = currentRoom.PlayerList[i];
				if (user.ContainsVariable("team") && user.GetVariable("team").GetIntValue() == SGPlayersManager.Instance.PlayerMe.Team) {
					if (user.ContainsVariable("car_chosen")) {
						int idChoosenCar = user.GetVariable("car_chosen").GetIntValue();
						string stringIconCar = SGConfigManager.configCharacter.GetStatByID(idChoosenCar).characterIcon + "_ranking";

						if (user.IsItMe) {
							teamSlots[0].gameObject.SetActive(true);
							teamSlots[0].uid = user.Name;
							teamSlots[0].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(stringIconCar);
							teamSlots[0].lbNickname.text = user.GetVariable("NICK_NAME").GetStringValue();
							teamSlots[0].lbLevel.text = user.GetVariable("LEVEL").GetIntValue().ToString();
						} else {
							teamSlots[countSlotOfTeam].gameObject.SetActive(true);
							teamSlots[countSlotOfTeam].uid = user.Name;
							teamSlots[countSlotOfTeam].imgCharacter.sprite = SpriteRepository.GetCharacterSprite(stringIconCar);
							teamSlots[countSlotOfTeam].lbNickname.text = user.GetVariable("NICK_NAME").GetStringValue();
							teamSlots[countSlotOfTeam].lbLevel.text = user.GetVariable("LEVEL").GetIntValue().ToString();
						}
					}

					if (user.ContainsVariable("support_skill")) {
						int idSkillChosen = user.GetVariable("support_skill").GetIntValue();
						string stringSkillIcon = SGConfigManager.configSupportSkill.GetSkillByID(idSkillChosen).iconName;

						if (user.IsItMe) {
							teamSlots[0].gameObject.SetActive(true);
							teamSlots[0].imgSupportSkill.sprite = SpriteRepository.GetSupportSkillSprite(stringSkillIcon);
						} else {
							teamSlots[countSlotOfTeam].gameObject.SetActive(true);
							teamSlots[countSlotOfTeam].imgSupportSkill.sprite = SpriteRepository.GetSupportSkillSprite(stringSkillIcon);
						}
					}
                    
					// The counter advances for each teammate other than the local player, even one
					// with no car or skill set yet, so slot positions follow PlayerList order.
					if (!user.IsItMe)
						countSlotOfTeam++;
				}
			}
			// Hides the slots after the last teammate; for example, with two teammates besides the
			// local player the counter ends at 3, so slots 3 and above are hidden.
			for (int i = countSlotOfTeam; i < teamSlots.Length; i++) {
				teamSlots[i].gameObject.SetActive(false);
			}
		}
	}
    
	public void OnSendChat() {
		// Blank or whitespace-only input is not sent, and the field is cleared only after a send.
		if (inputChat.text.Trim() != string.Empty) {
			sfs.Send(new PublicMessageRequest(inputChat.text));
			inputChat.text = string.Empty;
		}
	}

	/// <summary>
	/// Loads a group's skins; for the entry at selectedSkinIndex, it stores the id in skinId and
	/// shows the skin name. If the index is past the end of the list, neither value changes.
	/// </summary>
	public void LoadSkin(int groupSkinID) {
		this.configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
		if (this.configSkins != null) {
			for (int i = 0; i < this.configSkins.Count; i++) {
				if (this.selectedSkinIndex == i) {
					skinId = configSkins[i].id;
					this.lbSkinName.text = this.configSkins[i].skinName;
				}
			}
		}
	}

	public void ChangeSkin(int stepChanged)
	{
	}

	/// <summary>
	/// Formats server-supplied seconds as zero-padded MM:SS, so 75 becomes 01:15, and minutes are
	/// not capped at 59. Ticks are ignored once a manual countdown runs; otherwise any pending
	/// manual tick is cancelled.
	/// </summary>
	public void OnTimeCountdown(int _time) {
		if (!isManualCountdown) {
			CancelInvoke("InvokeManualCountdown");
			int minute = _time / 60;
			string textMinute = minute >= 10 ? minute + string.Empty : "0" + minute;
			int second = _time % 60;
			string textSecond = second >= 10 ? second + string.Empty : "0" + second;
			lbTimeCountdown.text = textMinute + ":" + textSecond;
		}
	}

	/// <summary>
	/// Waits one frame, then sets the practice mode, takes the MapName enum value at
	/// curSelectedIndexMap in lower case, logs a start event and loads scene_&lt;map&gt;_practice.
	/// </summary>
	IEnumerator PlayPractice_Coroutine() {
		yield return null;
		MainGameObserver.gameMode = GameMode.Practice;
		string _mapName = System.Enum.GetValues(typeof(MapName)).GetValue(curSelectedIndexMap).ToString();
		_mapName = _mapName.ToLower();
		OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(),OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(),"PRACTICE");
		SGSceneManager.LoadLevel("scene_" + _mapName + "_practice");

	}

	/// <summary>
	/// The first tick comes after one second and then every second. Cancelling first means a
	/// repeated call restarts the countdown instead of adding a second repeating tick.
	/// </summary>
	public void ManualCountDown(int timeCountdown) {
		CancelInvoke("InvokeManualCountdown");
		isManualCountdown = true;
		timeManualCountdown = timeCountdown;
		InvokeRepeating("InvokeManualCountdown", 1, 1);
	}

	/// <summary>
	/// Decrements before displaying, so a start value of 10 first shows 00:09 one second after
	/// ManualCountDown.
	/// </summary>
	public void InvokeManualCountdown() {
		timeManualCountdown--;
		int minute = timeManualCountdown / 60;
		string textMinute = minute >= 10 ? minute + string.Empty : "0" + minute;
		int second = timeManualCountdown % 60;
		string textSecond = second >= 10 ? second + string.Empty : "0" + second;
		lbTimeCountdown.text = textMinute + ":" + textSecond;

		// At zero the repeat stops and the room's mapId selects the online scene. Analytics
		// records QUICK_PLAY for the quicksolo room group and CUSTOM for any other group; if the
		// map has no record, no scene loads.
		if (timeManualCountdown <= 0) {
			CancelInvoke("InvokeManualCountdown");
			int idMap = currentRoom.GetVariable("mapId").GetIntValue();
			ConfigMapRecord curMapRecord = SGConfigManager.configMaps.GetMapByID(idMap);
			if (curMapRecord != null) {
				string sceneChoosen = curMapRecord.sceneNameOnline;
				string playMode = currentRoom.GroupId == "quicksolo" ? "QUICK_PLAY":"CUSTOM";
				OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(),OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(),playMode);
				SGSceneManager.LoadLevel(sceneChoosen);
			}
		}
	}
}
