/*
 * Keeps the shared player dictionary in ranking order and flips the score HUD for the local team's
 * side. Start destroys the object in scenes whose name lacks "online" and schedules UpdateRanking
 * every half second. Each pass rebuilds SGPlayersManager.Instance.unetPlayers as a new dictionary
 * whose enumeration order is the ranking, and RankingUI walks that order when it builds its rows.
 * In death match the pass also gives the top three players rank icons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using System;
using TMPro;
using Sfs2X.Entities.Data;

public class RankingManager : ManualSingletonMono<RankingManager> {
    public GameObject btnExitRanking, btnBackToGarage, rankingObj, menuObj, scoreTeamObj, scoreObj, countdownObj, captureBarObj;
    public GameObject iconTeamA, iconTeamB;
    public Text lbScoreTeamA, lbScoreTeamB;
    public Text lbCaptureTeamA, lbCaptureTeamB;
    public TextMeshProUGUI lbMatchResult;
    public Button btnMenuOption;
    public Button btnClose;

    void Start () {
		if(!SceneManager.GetActiveScene().name.Contains("online"))
        {
            Destroy(gameObject);
        }
        // Runs first 0.5 s after Start, then repeats every 0.5 s; the method is looked up by name,
        // so renaming UpdateRanking means changing this string too.
        InvokeRepeating("UpdateRanking", 0.5f, 0.5f);
    }

    public void SetTeamSideUI(bool isTeamA)
    {
        // Every element is first mirrored (X -1, or Y -1 for the capture bar) and then reset to
        // identity for team A, so only the other side sees the flipped layout.
        scoreObj.transform.localScale = new Vector3(-1, 1, 1);
        captureBarObj.transform.localScale = new Vector3(1, -1, 1);
        lbScoreTeamA.transform.localScale = new Vector3(-1, 1, 1);
        lbScoreTeamB.transform.localScale = new Vector3(-1, 1, 1);
        lbCaptureTeamA.transform.localScale = new Vector3(-1, 1, 1);
        lbCaptureTeamB.transform.localScale = new Vector3(-1, 1, 1);
        if (isTeamA)
        {
            scoreObj.transform.localScale = new Vector3(1, 1, 1);
            captureBarObj.transform.localScale = new Vector3(1, 1, 1);
            lbScoreTeamA.transform.localScale = new Vector3(1, 1, 1);
            lbScoreTeamB.transform.localScale = new Vector3(1, 1, 1);
            lbCaptureTeamA.transform.localScale = new Vector3(1, 1, 1);
            lbCaptureTeamB.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void ShowRanking()
    {
        rankingObj.SetActive(true);
    }

    public void UpdateRanking()
    {
        if (SGPlayersManager.Instance.unetPlayers != null)
        {
            if (MainGameObserver.gameMode == GameMode.DeathMatch)
            {
                // Drops entries without a pNet from the shared dictionary and sorts by kills
                // descending, breaking ties by fewer deaths: kills/deaths 3/4, 5/1, 3/2 come out
                // as 5/1, 3/2, 3/4.
                SGPlayersManager.Instance.unetPlayers = SGPlayersManager.Instance.unetPlayers.Where(
                    r => r.Value.pNet != null).OrderByDescending(
                        r => r.Value.pNet.countKilled).ThenBy(
                            r => r.Value.pNet.countDead).ToDictionary(x => x.Key, x => x.Value);

                // With fewer than two ranked players, no icons are assigned or hidden.
                if (SGPlayersManager.Instance.unetPlayers.Count >= 2)
                {
                    int index = 0;
                    foreach (KeyValuePair<uint, PlayerModel> player in SGPlayersManager.Instance.unetPlayers)
                    {
                        // Positions 0 to 2 get SetRankIcon with their index and every later player
                        // is hidden, so the icons move as the order changes on each pass.
                        if (index < 3)
                        {
                            player.Value.pNet.SetRankIcon(index);
                        }
                        else
                        {
                            player.Value.pNet.HideRankIcon();
                        }
                        index++;
                    }
                }
            }
            else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                // Without a local player object, the team order is left as the previous pass built
                // it.
                if (PlayerControllerNetwork.playerMeObject != null)
                {
                    // Sorting team values ascending for Team.A and descending otherwise decides
                    // which team's block comes first; within a block the order is kills
                    // descending, then deaths ascending.
                    if (PlayerControllerNetwork.playerMeObject.team == (byte)Team.A)
                    {
                        SGPlayersManager.Instance.unetPlayers = SGPlayersManager.Instance.unetPlayers.Where(
                            r => r.Value.pNet != null).OrderBy(
                                r => r.Value.pNet.team).ThenByDescending(
                                    r => r.Value.pNet.countKilled).ThenBy(
                                        r => r.Value.pNet.countDead).ToDictionary(x => x.Key, x => x.Value);
                    }
                    else
                    {
                        SGPlayersManager.Instance.unetPlayers = SGPlayersManager.Instance.unetPlayers.Where(
                        r => r.Value.pNet != null).OrderByDescending(
                        r => r.Value.pNet.team).ThenByDescending(
                            r => r.Value.pNet.countKilled).ThenBy(
                                r => r.Value.pNet.countDead).ToDictionary(x => x.Key, x => x.Value);
                    }
                }
            }
        }
    }
}
