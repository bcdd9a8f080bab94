/*
 * Exp bar of the match reward dialog (ExpUI). RunExp counts the reward into the bar over runTime
 * seconds, starting from the player's exp and level before the reward. Exp counts within a level:
 * reaching configLevel's expRequired of the next level moves to that level with the rest (the
 * last level of the table keeps its exp), as the garage's exp bar reads it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExpBarUI : MonoBehaviour
{
    public Image fillExp;
    public Text lbExp;
    public Text lbLevel;
    /// <summary>Seconds the count takes.</summary>
    public float runTime = 1f;

    public void RunExp(int curExp, int rewardExp, int curLevel)
    {
        StopAllCoroutines();
        ShowExp(curExp, curLevel);
        StartCoroutine(RunExp_Coroutine(curExp, rewardExp, curLevel));
    }

    IEnumerator RunExp_Coroutine(int curExp, int rewardExp, int curLevel)
    {
        float time = 0f;
        float t = 0f;
        while (t < 1f)
        {
            yield return null;
            time += Time.deltaTime;
            t = runTime > 0f ? Mathf.Clamp01(time / runTime) : 1f;
            ShowExp(curExp + Mathf.RoundToInt(rewardExp * t), curLevel);
        }
    }

    /// <summary>Shows exp gathered since reaching level, carried over the level-ups it makes.</summary>
    void ShowExp(int exp, int level)
    {
        int maxLevel = SGConfigManager.configLevel.Records.Count;
        ConfigLevelRecord next = null;
        while (level < maxLevel)
        {
            next = SGConfigManager.configLevel.GetLevelInfo(level + 1);
            if (next == null || next.expRequired <= 0 || exp < next.expRequired)
            {
                break;
            }
            exp -= next.expRequired;
            level++;
        }
        if (level >= maxLevel)
        {
            next = SGConfigManager.configLevel.GetLevelInfo(maxLevel);
        }
        lbLevel.text = level.ToString();
        if (next != null && next.expRequired > 0)
        {
            fillExp.fillAmount = Mathf.Clamp01((float)exp / next.expRequired);
            lbExp.text = string.Format("{0}/{1}", exp, next.expRequired);
        }
        else
        {
            fillExp.fillAmount = 1f;
            lbExp.text = exp.ToString();
        }
    }
}
