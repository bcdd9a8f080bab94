// The online map scenes (scene_city_online, scene_desert_online, scene_colosseum_online): the same
// table on each map. The cameras, the spawn pools, the HUD (MainUI with its clock and capture bar,
// PlayerInfo, the effect icons, the floating damage texts, the kill feed and respawn countdown, the
// scores and the ranking with its result banner, the options menu), the match observer (a scene
// networked object: disabled until the server spawns it, as in a built UNet scene) and last the
// NetworkManager (OverloadUnet, tagged "Unet"), whose Start connects to the match server. No match
// server listens here: the host's part starts one in this process when the client connects
// (MatchHost), so this scene also runs the match as its host. PracticeContacts stands for physics.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void RegisterOnlineScenes()
        {
            foreach (string map in new[] { "city", "desert", "colosseum" })
                Host.RegisterScene("scene_" + map + "_online", BuildOnline);
        }

        static void BuildOnline()
        {
            GameObject main = BuildMapBase();
            // It shakes when an explosion hits the player's car.
            main.AddComponent<Thinksquirrel.Utilities.CameraShake>();

            Prefabs.AddPools(Obj("Pools").transform);
            // The canvas of the cars' health bars; its first three children are the rank icons (top 1 to 3).
            GameObject cameraCanvas = Obj("CameraCanvas");
            cameraCanvas.tag = "CameraCanvas";
            for (int i = 1; i <= 3; i++) Obj("RankTop" + i, cameraCanvas.transform).AddComponent<Image>();

            GameObject hud = Obj("Canvas");
            hud.AddComponent<Canvas>();
            BuildMainUI(hud.transform);
            MainUI ui = hud.GetComponentInChildren<MainUI>();
            ui.gameObject.AddComponent<Canvas>();
            ui.lbTime = Obj("lbTime", Obj("Clock", ui.hudMainGame.transform).transform).AddComponent<TextMeshProUGUI>();
            ui.lbTime.transform.parent.gameObject.SetActive(false);
            BuildPlayerInfo(hud.transform);
            EffectIcon effects = Obj("EffectIcon", hud.transform).AddComponent<EffectIcon>();
            effects.content = Obj("Content", effects.transform);
            ItemEffectIcon icon = Obj("ItemEffectIcon", effects.transform).AddComponent<ItemEffectIcon>();
            icon.gameObject.SetActive(false);
            effects.iconPrefab = icon.gameObject;
            Obj("HUDText", hud.transform).AddComponent<SGHUDTextManager>().TextPrefab = Resources.Load<GameObject>("Prefabs/GameStuffs/HUDText");
            BuildKillFeed(hud.transform);
            ui.Slider_Capture = BuildRanking(hud.transform);
            GameOptionUI options = Obj("GameOptionUI", hud.transform).AddComponent<GameOptionUI>();
            options.menuObject = Obj("Menu", options.transform);
            options.menuObject.SetActive(false);

            GameObject observer = Obj("MainGameObserver");
            observer.AddComponent<NetworkIdentity>();
            observer.AddComponent<MainGameObserver>();
            observer.SetActive(false);

            GameObject unet = Obj("NetworkManager");
            unet.tag = "Unet";
            unet.AddComponent<OverloadUnet>();
        }

        /// <summary>The kill feed (a line with the killer's and victim's icons) and the respawn countdown.</summary>
        static void BuildKillFeed(Transform canvas)
        {
            HudTextNotifyUI feed = Obj("HudTextNotify", canvas).AddComponent<HudTextNotifyUI>();
            feed.killNotifyObj = Obj("KillNotify", feed.transform).AddComponent<Text>();
            feed.killNotifyObj.gameObject.AddComponent<Outline>();
            Obj("killer", feed.killNotifyObj.transform).AddComponent<Image>();
            Obj("victim", feed.killNotifyObj.transform).AddComponent<Image>();
            feed.listImgKillAssists = new Image[3];
            for (int i = 0; i < 3; i++) feed.listImgKillAssists[i] = Obj("assist" + i, feed.killNotifyObj.transform).AddComponent<Image>();
            feed.killNotifyObj.gameObject.SetActive(false);
            feed.respawnObj = Obj("Respawn", feed.transform);
            feed.lbTimeRespawn = Obj("lbTimeRespawn", feed.respawnObj.transform).AddComponent<Text>();
            feed.textRespawn = Obj("TextRespawn", feed.respawnObj.transform);
            feed.fillRespawn = Obj("FillRespawn", feed.respawnObj.transform).AddComponent<Image>();
            feed.respawnObj.SetActive(false);
        }

        /// <summary>
        /// The scores (team scores, capture bar, clock frame), the menu and option buttons, the result
        /// banner and the ranking board with its exit and back-to-garage buttons. Returns the capture bar.
        /// </summary>
        static CustomAutoSlide BuildRanking(Transform canvas)
        {
            RankingManager rm = Obj("RankingManager", canvas).AddComponent<RankingManager>();
            rm.scoreTeamObj = Obj("ScoreTeam", rm.transform);
            rm.scoreObj = Obj("Score", rm.scoreTeamObj.transform);
            rm.lbScoreTeamA = Obj("lbScoreTeamA", rm.scoreObj.transform).AddComponent<Text>();
            rm.lbScoreTeamB = Obj("lbScoreTeamB", rm.scoreObj.transform).AddComponent<Text>();
            rm.captureBarObj = Obj("CaptureBar", rm.scoreTeamObj.transform);
            CustomAutoSlide bar = rm.captureBarObj.AddComponent<CustomAutoSlide>();
            bar.fillImage = Obj("Fill", rm.captureBarObj.transform).AddComponent<Image>();
            bar.sideImage = Obj("Side", rm.captureBarObj.transform).AddComponent<Image>();
            rm.lbCaptureTeamA = Obj("lbCaptureTeamA", rm.captureBarObj.transform).AddComponent<Text>();
            rm.lbCaptureTeamB = Obj("lbCaptureTeamB", rm.captureBarObj.transform).AddComponent<Text>();
            rm.countdownObj = Obj("Countdown", rm.scoreTeamObj.transform);
            rm.scoreObj.SetActive(false);
            rm.captureBarObj.SetActive(false);
            rm.scoreTeamObj.SetActive(false);
            rm.menuObj = Obj("Menu", rm.transform);
            rm.btnMenuOption = Obj("BtnMenuOption", rm.transform).AddComponent<Button>();
            rm.btnClose = Obj("BtnClose", rm.transform).AddComponent<Button>();

            GameObject banner = Obj("MatchResult", rm.transform);
            banner.AddComponent<Image>();
            rm.lbMatchResult = Obj("lbMatchResult", banner.transform).AddComponent<TextMeshProUGUI>();
            banner.SetActive(false);

            rm.rankingObj = Obj("Ranking", rm.transform);
            RankingUI ranking = rm.rankingObj.AddComponent<RankingUI>();
            ranking.rankSlotSoloPrefab = RankSlot("RankSlotSolo", rm.rankingObj.transform);
            ranking.rankSlotTeamPrefab = RankSlot("RankSlotTeam", rm.rankingObj.transform);
            Button exit = Obj("BtnExitRanking", rm.rankingObj.transform).AddComponent<Button>();
            exit.onClick.AddListener(ranking.OnClickedExitRanking);
            rm.btnExitRanking = exit.gameObject;
            Button back = Obj("BtnBackToGarage", rm.rankingObj.transform).AddComponent<Button>();
            back.onClick.AddListener(ranking.OnClickedBackToGarage);
            rm.btnBackToGarage = back.gameObject;
            rm.btnBackToGarage.SetActive(false);
            rm.rankingObj.SetActive(false);
            return bar;
        }

        /// <summary>A ranking row (hidden template): name, kills, deaths, assists and its icons.</summary>
        static RankSlotUI RankSlot(string name, Transform parent)
        {
            RankSlotUI slot = Obj(name, parent).AddComponent<RankSlotUI>();
            slot.gameObject.AddComponent<RectTransform>();
            slot.lbPlayername = Obj("lbPlayername", slot.transform).AddComponent<Text>();
            slot.lbKill = Obj("lbKill", slot.transform).AddComponent<Text>();
            slot.lbDead = Obj("lbDead", slot.transform).AddComponent<Text>();
            slot.lbAssist = Obj("lbAssist", slot.transform).AddComponent<Text>();
            slot.gameObject.SetActive(false);
            return slot;
        }
    }
}
