/*
 * Drives the practice HUD: the end-of-match panel with a locally stored best kill count, and the
 * countdown shown before each wave. NotifyWave stores the countdown length, then a coroutine ticks
 * the seconds label while an iTween value tween drains the fill bar through UpdateSpawnValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PracticeUI : ManualSingletonMono<PracticeUI> {
    public TMPro.TextMeshProUGUI lbCurrentWave;
    public NotifyWaveUI notifySpawnUI;
    public ResultMatchUI resultMatchUI;
    public GameObject btnLeaderboard;

    /// <summary>
    /// Countdown length in seconds, read by both the coroutine and the tween callback.
    /// </summary>
    private int timeNotifySpawn;


    public void ShowResult(int _numKill) {
        resultMatchUI.gameObject.SetActive(true);
        resultMatchUI.lbNumKill.text = _numKill + string.Empty;

        int bestKill = SGLocalDataManager.LoadData<int>(LocalDataType.BestKill);
        // The best score is saved and reported to analytics only when this match beats it; ties
        // leave it untouched.
        if(bestKill < _numKill) {
            bestKill = _numKill;
            SGLocalDataManager.SaveData<int>(LocalDataType.BestKill, bestKill);

            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.END_GAME.ToString(), OverloadAnalytics.Param.EndGame.BEST_KILL.ToString(), bestKill);
        }
        resultMatchUI.lbNumBest.text = bestKill + string.Empty;

    }

    public void NotifyWave(int wave, int _timeNotifySpawn) {
        lbCurrentWave.gameObject.SetActive(true);
        this.timeNotifySpawn = _timeNotifySpawn;
        StartCoroutine(NotifyWave_Coroutine(wave));
    }

    IEnumerator NotifyWave_Coroutine(int wave) {
        notifySpawnUI.gameObject.SetActive(true);
        notifySpawnUI.fillRespawn.gameObject.SetActive(true);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", (float)timeNotifySpawn, "to", 0f, "time", (float)timeNotifySpawn, "easetype", iTween.EaseType.linear, "onupdate", "UpdateSpawnValue"));

        int tim = timeNotifySpawn;
        notifySpawnUI.lbTitleWave.text = "WAVE <size=80><color=#FFC818FF>" + wave + "</color></size> IN";

        notifySpawnUI.lbTimeRespawn.text = tim + string.Empty;
        lbCurrentWave.text = "WAVE " + wave;

        WaitForSeconds delay = new WaitForSeconds(1);
        // Counts down once per second, so 3 shows 3, 2, 1, 0 before the panel hides.
        while(tim > 0) {
            yield return delay;
            tim -= 1;
            notifySpawnUI.lbTimeRespawn.text = tim + string.Empty;
        }

        notifySpawnUI.gameObject.SetActive(false);
    }

    void UpdateSpawnValue(float newVal) {
        // Maps the tweened value to a fill fraction: with 5 seconds, 2.5 remaining gives 0.5.
        float percentage = newVal / timeNotifySpawn;
        notifySpawnUI.fillRespawn.fillAmount = percentage;
    }
}
