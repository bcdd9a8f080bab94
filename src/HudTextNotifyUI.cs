/*
 * Match HUD for the kill feed and the respawn countdown. AddKillNotification formats coloured
 * rich-text lines and queues them. A coroutine started in Start shows one entry at a time with
 * killer, assist and victim icons. The countdown relies on the caller: CountTimeRespawn is called
 * once per tick and moves the label along a shared counter, while DownFillRespawn starts an iTween
 * that drains the fill image through UpdateRespawnValue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HudTextNotifyUI : ManualSingletonMono<HudTextNotifyUI>
{
    public Text killNotifyObj;

    public Text lbTimeRespawn;
    public GameObject respawnObj;
    public GameObject textRespawn;
    public Image fillRespawn;

    [HideInInspector]
    public int countTimeRespawn;

    Image imgKiller;
    Image imgVictim;
    public Image[] listImgKillAssists;

    public Queue<KillNotification> queueContentNotify = new Queue<KillNotification>();

    // Use this for initialization
    void Start()
    {
        // Needs children named "killer" and "victim" under the notify text; if either is missing,
        // Start throws before the feed coroutine starts.
        imgKiller = killNotifyObj.transform.FindChild("killer").GetComponent<Image>();
        imgVictim = killNotifyObj.transform.FindChild("victim").GetComponent<Image>();

        // The text outline is turned off in team modes.
        if (MainGameObserver.gameMode == GameMode.TeamDeathMatch ||
            MainGameObserver.gameMode == GameMode.CaptureThePoint)
            killNotifyObj.GetComponent<Outline>().enabled = false;

        StartCoroutine(NotifyKill_Coroutine());
    }

    IEnumerator NotifyKill_Coroutine()
    {
        // The wait objects are created once and reused on every loop.
        var delay = new WaitForSeconds(.5f);
        var showTime = new WaitForSeconds(4f);

        while (true)
        {
            // The queue is checked every half second, and each entry stays up for 4 seconds, so
            // entries are spaced at least 4.5 seconds apart and bursts wait in line.
            yield return delay;
            if (queueContentNotify.Count > 0)
            {
                killNotifyObj.gameObject.SetActive(true);
                KillNotification kn = queueContentNotify.Dequeue();
                killNotifyObj.text = kn.content;
                Sprite icon = SpriteRepository.GetCharacterSprite(kn.iconKiller);
                // If no sprite is found, the image keeps the sprite and visibility it had for the
                // previous entry.
                if (icon != null)
                {
                    imgKiller.sprite = icon;
                    imgKiller.gameObject.SetActive(true);
                }

                // Assist slots are filled in order, skipping assists without a sprite and ignoring
                // any beyond the array. Example: three assists with the middle one missing and
                // four slots shows the first and third in slots 0 and 1 and hides slots 2 and 3.
                int idxImgAssists = 0;
                for (int i = 0; i < kn.listAssists.Count; i++)
                {
                    Sprite iconAssist = SpriteRepository.GetCharacterSprite(kn.listAssists[i]);
                    if (iconAssist != null && idxImgAssists < listImgKillAssists.Length)
                    {
                        listImgKillAssists[idxImgAssists].sprite = iconAssist;
                        listImgKillAssists[idxImgAssists].gameObject.SetActive(true);
                        idxImgAssists++;
                    }
                }
                for (int i = idxImgAssists; i < listImgKillAssists.Length; i++)
                {
                    listImgKillAssists[i].gameObject.SetActive(false);
                }

                icon = SpriteRepository.GetCharacterSprite(kn.iconVictim);
                if (icon != null)
                {
                    imgVictim.sprite = icon;
                    imgVictim.gameObject.SetActive(true);
                }
                yield return showTime;
            }
            else
            {
                // The feed is hidden only once the queue is empty.
                if (killNotifyObj.gameObject.activeSelf)
                {
                    killNotifyObj.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Colours: in team modes the killer gets #00A1FF and the victim #FF692E when isTeamA, and the
    /// reverse otherwise. Outside team modes, a kill by the local player shows the killer as
    /// #00A1FF and the victim as #FF1A00; the local player's death reverses that; any other kill
    /// shows both as #FF1A00.
    /// </summary>
    public void AddKillNotification(string _killerName, string _iconKiller, List<string> _listIconAssists, string _victimName, string _iconVictim, bool isPlayerKilled, bool isPlayerDied, bool isTeamA)
    {
        if (MainGameObserver.gameMode == GameMode.TeamDeathMatch ||
            MainGameObserver.gameMode == GameMode.CaptureThePoint)
        {
            if (isTeamA)
            {
                _killerName = "<size=60><b><color=#00A1FFFF>" + _killerName + "</color></b></size>";
                _victimName = "<size=60><b><color=#FF692EFF>" + _victimName + "</color></b></size>";
            }
            else
            {
                _killerName = "<size=60><b><color=#FF692EFF>" + _killerName + "</color></b></size>";
                _victimName = "<size=60><b><color=#00A1FFFF>" + _victimName + "</color></b></size>";
            }
        }
        else if (isPlayerKilled)
        {
            _killerName = "<size=60><b><color=#00A1FFFF>" + _killerName + "</color></b></size>";
            _victimName = "<size=60><b><color=#FF1A00FF>" + _victimName + "</color></b></size>";
        }
        else if (isPlayerDied)
        {
            _killerName = "<size=60><b><color=#FF1A00FF>" + _killerName + "</color></b></size>";
            _victimName = "<size=60><b><color=#00A1FFFF>" + _victimName + "</color></b></size>";
        }
        else
        {
            _killerName = "<size=60><b><color=#FF1A00FF>" + _killerName + "</color></b></size>";
            _victimName = "<size=60><b><color=#FF1A00FF>" + _victimName + "</color></b></size>";
        }

        string content = _killerName + " <i>has slain</i> " + _victimName;

        // The assist list is stored by reference, so changing it after this call changes the icons
        // shown later.
        queueContentNotify.Enqueue(new KillNotification(content, _iconKiller, _iconVictim, _listIconAssists));
    }

    public void Clear()
    {
        queueContentNotify.Clear();
        StopCoroutine("NotifyKill_Coroutine");
    }

    public void HideRespawn()
    {
        lbTimeRespawn.text = string.Empty;
        respawnObj.SetActive(false);
    }

    public void CountTimeRespawn(byte decreaseRespawnTime)
    {
        respawnObj.SetActive(true);

        // Example: with TimeRespawn 10 and a decrease of 1, the first call shows 7, then 6, and so
        // on. Nothing in this class resets countTimeRespawn, so it must be set back to 0 before
        // each new countdown.
        int second = (int)GameLogic.TimeRespawn - countTimeRespawn - 2 - decreaseRespawnTime;
        countTimeRespawn++;
        if (second > 0)
        {
            lbTimeRespawn.text = second + string.Empty;
            textRespawn.SetActive(true);
        }
        else
        {
            // At zero or below, the label switches to text and the fill bar is hidden.
            lbTimeRespawn.text = "Respawning...";
            fillRespawn.gameObject.SetActive(false);
            textRespawn.SetActive(false);
        }
    }

    public void DownFillRespawn(byte decreaseRespawnTime)
    {
        fillRespawn.gameObject.SetActive(true);
        // Tweens from the remaining seconds down to 0 over that same number of seconds, so the
        // value is always the seconds left; iTween calls UpdateRespawnValue by name on this
        // object.
        iTween.ValueTo(gameObject,
            iTween.Hash("from", GameLogic.TimeRespawn - 2f - decreaseRespawnTime,
                        "to", 0f,
                        "time", GameLogic.TimeRespawn - 2f - decreaseRespawnTime,
                        "easetype", iTween.EaseType.linear,
                        "onupdate", "UpdateRespawnValue"));
    }

    void UpdateRespawnValue(float newVal)
    {
        // Divides by the full time without the decrease, so a shortened respawn starts partly
        // drained. Example: TimeRespawn 10 with a decrease of 2 starts at 6 / 8 = 0.75.
        float val = newVal / (GameLogic.TimeRespawn - 2f);
        fillRespawn.fillAmount = val;
    }

    /// <summary>
    /// One queued kill-feed entry: the formatted text plus sprite names for the killer, the victim
    /// and the assists.
    /// </summary>
    public class KillNotification
    {
        public string content;
        public string iconKiller;
        public string iconVictim;
        public List<string> listAssists;

        public KillNotification(string _content, string _iconKiller, string _iconVictim, List<string> _listAssists)
        {
            content = _content;
            iconKiller = _iconKiller;
            iconVictim = _iconVictim;
            listAssists = _listAssists;
        }
    }

}
