/*
 * Builds the ranking list each time the panel is enabled, with one RankSlotUI row per player in
 * the order SGPlayersManager.Instance.unetPlayers currently enumerates, which RankingManager keeps
 * sorted. Death match fills the solo list and gives the top three rows rank badges. Team modes
 * fill the team list in two passes, local side first, with rows tinted by team and no badges. Rows
 * are stacked by hand at a fixed 116-unit pitch, and the exit button only hides the panel, so the
 * next activation rebuilds the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingUI : MonoBehaviour {
	public GameObject rankingSoloObj;
	public GameObject rankingSoloContent;
	public RankSlotUI rankSlotSoloPrefab;
	public GameObject rankingTeamObj;
	public GameObject rankingTeamContent;
	public RankSlotUI rankSlotTeamPrefab;
	public Image imgTop2;
	public Image imgTop3;

	void OnEnable () {
		if (MainGameObserver.gameMode == GameMode.DeathMatch) {
			// Old rows are cleared first because OnEnable runs on every activation and would
			// otherwise stack duplicate rows.
			SGGameObjectUtils.ClearAllChild (rankingSoloContent);
            rankingSoloObj.SetActive(true);
            rankingTeamObj.SetActive(false);
			int idx = 0;
			foreach (KeyValuePair<uint, PlayerModel> player in SGPlayersManager.Instance.unetPlayers) {
            	// Players without a pNet get no row and do not use up a position.
            	if (player.Value.pNet == null) { continue; } 
				GameObject playerSlot = SGGameObjectUtils.LoadGameObject (rankingSoloContent.transform, rankSlotSoloPrefab.gameObject);
				RankSlotUI rankSlot = playerSlot.GetComponent<RankSlotUI> ();
				if (rankSlot != null) {
					rankSlot.lbPlayername.text = player.Value.pNet.nickName + string.Empty;
					rankSlot.lbKill.text = player.Value.pNet.countKilled + string.Empty;
					rankSlot.lbDead.text = player.Value.pNet.countDead + string.Empty;
                    // When charName is empty, the prefab's character icon is kept.
                    if(player.Value.pNet.charName != string.Empty)
                    {
                        rankSlot.iconPlayer.sprite = SpriteRepository.GetCharacterSprite(player.Value.pNet.charName + "_ranking");
                    }
                    // When no skill record matches idSkillSupport, the prefab's skill sprite
                    // stays.
                    ConfigSupportSkillRecord skillConfig = SGConfigManager.configSupportSkill.GetSkillByID(player.Value.pNet.idSkillSupport);
                    if (skillConfig != null)
                    {
                        rankSlot.iconSkill.sprite = SpriteRepository.GetSupportSkillSprite(skillConfig.iconName);
                    }
                    RectTransform trans = playerSlot.transform as RectTransform;
					// Zero offsets fit the row to its anchors; anchoredPosition then puts idx 0 at
					// -74 and each later row 116 lower, e.g. idx 3 at -74 - 348 = -422.
					trans.offsetMin = new Vector2 (0, 0);
					trans.offsetMax = new Vector2 (0, 0);
					trans.anchoredPosition = new Vector3 (0, -74 - 116 * idx);
					// Index 0 keeps the prefab's badge sprite, 1 and 2 take the top-2 and top-3
					// sprites, and every later row hides its badge.
					if (idx == 1) {
						rankSlot.rankIcon.sprite = imgTop2.sprite;
					}
					else if (idx == 2) {
						rankSlot.rankIcon.sprite = imgTop3.sprite;
					}
					else if (idx > 2) {
						rankSlot.rankIcon.gameObject.SetActive (false);
					}
                    // bgMeSlot is set explicitly both ways, so the highlight marks only the local
                    // player's row.
                    if (player.Value.pNet.isLocalPlayer)
                    {
                        rankSlot.bgMeSlot.gameObject.SetActive(true);
                    }
                    else
                    {
                        rankSlot.bgMeSlot.gameObject.SetActive(false);
                    }
                    playerSlot.SetActive (true);
					idx++;
				}
			}
		}
		else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint) {
			SGGameObjectUtils.ClearAllChild (rankingTeamContent);
            rankingSoloObj.SetActive(false);
            rankingTeamObj.SetActive(true);
            int idx = 0;
			// First pass takes every player not tagged Enemy, i.e. the local player and allies;
			// idx is passed by ref so the second pass keeps stacking below them.
			foreach (KeyValuePair<uint, PlayerModel> player in SGPlayersManager.Instance.unetPlayers) {
                if (player.Value.pNet != null) {
					if (player.Value.pNet.CompareTag ("Enemy")) { continue; }
					AddTeamRankingItem (player, ref idx);
				}
			}
			foreach (KeyValuePair<uint, PlayerModel> player in SGPlayersManager.Instance.unetPlayers) {
				if (player.Value.pNet != null) {
					// Second pass takes players tagged neither Ally nor Player, so enemies follow
					// the local side.
					if (player.Value.pNet.CompareTag ("Ally") || player.Value.pNet.CompareTag ("Player")) { continue; }
					AddTeamRankingItem (player, ref idx);
				}
			}
		}
	}

	/// <summary>
	/// Fills and positions one team row at the shared running idx and then advances it; unlike the
	/// solo list, it also shows assists and tints the background by team.
	/// </summary>
	void AddTeamRankingItem (KeyValuePair<uint, PlayerModel> player, ref int idx) {
		GameObject playerSlot = SGGameObjectUtils.LoadGameObject (rankingTeamContent.transform, rankSlotTeamPrefab.gameObject);
		RankSlotUI rankSlot = playerSlot.GetComponent<RankSlotUI> ();
		if (rankSlot != null) {
			rankSlot.lbPlayername.text = player.Value.pNet.nickName + string.Empty;
			rankSlot.lbKill.text = player.Value.pNet.countKilled + string.Empty;
			rankSlot.lbDead.text = player.Value.pNet.countDead + string.Empty;
			rankSlot.lbAssist.text = player.Value.pNet.countAssist + string.Empty;
            if (player.Value.pNet.charName != string.Empty)
            {
                rankSlot.iconPlayer.sprite = SpriteRepository.GetCharacterSprite(player.Value.pNet.charName + "_ranking");
            }
            ConfigSupportSkillRecord skillConfig = SGConfigManager.configSupportSkill.GetSkillByID(player.Value.pNet.idSkillSupport);
            if (skillConfig != null)
            {
                rankSlot.iconSkill.sprite = SpriteRepository.GetSupportSkillSprite(skillConfig.iconName);
            }
            RectTransform trans = playerSlot.transform as RectTransform;
			trans.offsetMin = new Vector2 (0, 0);
			trans.offsetMax = new Vector2 (0, 0);
			trans.anchoredPosition = new Vector3 (0, -74 - 116 * idx);
			idx++;
			// Team 0 gets a translucent blue and any other team a translucent orange, both at
			// alpha 150/255 ≈ 0.59.
			if (player.Value.pNet.team == 0) {
				rankSlot.bgSlot.color = new Color(0/255f, 161/255f, 255/255f, 150/255f); 
			} else {
				rankSlot.bgSlot.color = new Color(255/255f, 115/255f, 60/255f, 150/255f);
			}
			// Team rows never show a rank badge, whatever their position.
			rankSlot.rankIcon.gameObject.SetActive (false);
            if (player.Value.pNet.isLocalPlayer)
            {
                rankSlot.bgMeSlot.gameObject.SetActive(true);
            }
            else
            {
                rankSlot.bgMeSlot.gameObject.SetActive(false);
            }
            playerSlot.SetActive (true);
		}
	}

	public void OnClickedExitRanking() {
		// Only hides the panel; its rows are rebuilt on the next OnEnable.
		gameObject.SetActive (false);
	}

	public void OnClickedBackToGarage() {
		SGSceneManager.LoadLevel("scene_garage");
	}
}
