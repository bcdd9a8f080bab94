/*
 * These tests start the garage scene through TestHost.StartInGarage with a profile name per test.
 * They drive its UI by calling the click handlers of components found with Live, and advance time
 * with Host.Run or Host.RunUntil. Results are read from widget text, static selection fields,
 * PlayerPrefs, the stored profile, and user variables held by StandInServer. The current culture,
 * screen size and Example.Scenes.Offline are global, so the tests that change them put them back
 * in finally blocks. The chat test adds a plain SmartFox client built by SecondGuest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The garage's own jobs: choose a car and a skin, the support skill, settings, lobby chat, menus.
    public class GarageTests
    {
        /// <summary>
        /// Live returns the active loaded components of T. Where order matters, tests pick one with
        /// Single on a field such as idxCar.
        /// </summary>
        static T[] Live<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }

        /// <summary>
        /// OpenInfo clicks the first button of the first CustomButtonToggleUI and waits half a
        /// second. Single then fails unless exactly one info panel is open.
        /// </summary>
        static InfoUIController OpenInfo()
        {
            Live<CustomButtonToggleUI>()[0].ListButton[0].OnPointerClick(null);
            Host.Run(0.5f);
            return Live<InfoUIController>().Single();
        }

        [Fact]
        public void ChoosingACarShowsItsInfoAndMakesItTheMatchCar()
        {
            TestHost.StartInGarage("garage-car");
            Live<CarItemComp>().Single(c => c.idxCar == 2).OnItemClick();
            InfoUIController info = OpenInfo();

            Assert.Equal("Hummer", info.lbCarName.text);
            Assert.Equal("<color=#FFCE31FF>FIGHTER</color>", info.lbRole.text);
            Assert.Equal("Spider Mines", info.lbSpecName.text);
            // The choice lands in two statics: CarListComp.selectedIdxCar for the garage and
            // OverloadSFS.playerPrefabIndex for the match.
            Assert.Equal(2, CarListComp.selectedIdxCar);
            Assert.Equal(2, OverloadSFS.playerPrefabIndex);
            CarItemComp[] cars = Live<CarItemComp>();
            // Only the chosen car's model is shown, so car 0's model is hidden.
            Assert.True(cars.Single(c => c.idxCar == 2).carModel.activeSelf);
            Assert.False(cars.Single(c => c.idxCar == 0).carModel.activeSelf);
        }

        /// <summary>Runs the test where the decimal separator is a comma (a German device).</summary>
        static void WithCommaDecimals(Action test)
        {
            // The culture is process-wide, so it is restored even when the test fails.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { test(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ACarModelStandsAtItsConfiguredPositionWithCommaDecimals()
        {
            WithCommaDecimals(() =>
            {
                GarageSceneController garage = TestHost.StartInGarage("garage-car-position");
                // The position uses '.' decimals, which de-DE reads as a group separator. The
                // expected (1.5, 0, -2.25) holds only if this string is parsed without the current
                // culture.
                SGConfigManager.configCharacter.GetAllChars()[0].carPosition = "1.5;0;-2.25";
                // The edit comes before the reload, so the cars built by the reloaded scene read
                // it.
                SceneManager.LoadScene(SceneName.Garage);
                StartTests.NextGarage(garage);

                Assert.Equal(new Vector3(1.5f, 0, -2.25f), Live<CarItemComp>().Single(c => c.idxCar == 0).carModel.transform.position);
            });
        }

        [Fact]
        public void TheCameraStandsBackFromTheChosenCarOnA4To3ScreenWithCommaDecimalsAndOnceReenabled()
        {
            WithCommaDecimals(() =>
            {
                TestHost.StartInGarage("garage-camera");
                // The object starts inactive, so the setter first activates only after Camera and
                // ListPositions are set.
                GameObject go = new GameObject("CameraPosition");
                go.SetActive(false);
                CustomSetCameraPosition setter = go.AddComponent<CustomSetCameraPosition>();
                setter.Camera = new GameObject("Camera").transform;
                // There are ten view points, one per car index. Only point 2 is moved, to (10, 0,
                // 0).
                setter.ListPositions = Enumerable.Range(0, 10).Select(i => new GameObject("CarView" + i).transform).ToArray();
                setter.ListPositions[2].position = new Vector3(10, 0, 0);
                int width = Screen.width, height = Screen.height;
                // 1024 by 768 gives a 4:3 screen. The old size is restored in finally.
                Screen.width = 1024;
                Screen.height = 768;
                try
                {
                    // Enabling, running, disabling and enabling again checks that a car choice
                    // still moves the camera after the setter is re-enabled.
                    go.SetActive(true);
                    Host.Run(0.1f);
                    go.SetActive(false);
                    go.SetActive(true);
                    Live<CarItemComp>().Single(c => c.idxCar == 2).OnItemClick();
                }
                finally { Screen.width = width; Screen.height = height; }

                // Choosing car 2 puts the camera at view point 2, (10, 0, 0), moved back 4 on z.
                Assert.Equal(new Vector3(10, 0, -4), setter.Camera.position);
            });
        }

        [Fact]
        public void ALockedSkinShowsTheUnlockPanelAndTheMatchKeepsTheDefaultSkin()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-locked-skin");
            InfoUIController info = OpenInfo();
            // In this profile the list shows skin 0 unlocked and skin 1 locked.
            garage.carListComp.ButtonShowSkinList();
            SkinItemComp[] skins = Live<SkinItemComp>();
            Assert.False(skins[0].imgLock.gameObject.activeSelf);
            Assert.True(skins[1].imgLock.gameObject.activeSelf);

            skins[1].OnItemClick();

            Assert.True(info.objUnlockMenu.activeSelf);
            Assert.Equal("Van Camo", info.lbCarName.text);
            // The locked skin's name is shown and the unlock menu opens, but skinId stays 1.
            Assert.Equal(1, PrepareBattleUI.skinId);
        }

        [Fact]
        public void AnUnlockedSkinIsOwnedOnBothSidesAndChoosingItMakesItTheMatchSkin()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-skin");
            // The unlock goes through TestNetwork. RunUntil allows up to 5 seconds for the
            // client's owned list to gain skin 3. The profile's saved OwnedSkins must then equal
            // the sorted client list.
            TestNetwork.instance.UnlockSkin(1, new List<int> { 3 });
            Assert.True(Host.RunUntil(() => SGPlayersManager.Instance.PlayerMe.ListOwnedSkins.Contains(3), 5f));
            Assert.Equal(TestHost.Profile("garage-skin").OwnedSkins, SGPlayersManager.Instance.PlayerMe.ListOwnedSkins.OrderBy(id => id));

            InfoUIController info = OpenInfo();
            garage.carListComp.ButtonShowSkinList();
            // The third item in the list is expected to be skin 3.
            SkinItemComp chrome = Live<SkinItemComp>()[2];
            Assert.False(chrome.imgLock.gameObject.activeSelf);
            chrome.OnItemClick();

            Assert.False(info.objUnlockMenu.activeSelf);
            Assert.Equal(3, PrepareBattleUI.skinId);
            // Only the leading entry of the CarSkin preference, the one for car 0, is checked.
            Assert.StartsWith("0,2;", PlayerPrefs.GetString("CarSkin"));
            // Choosing the skin swaps the texture on the model's Mesh/body renderer.
            Assert.Equal("van_body3", chrome.carModel.transform.Find("Mesh/body").GetComponent<MeshRenderer>().material.mainTexture.name);
        }

        [Fact]
        public void TheSkinListShownForAnotherCarMarksOnlyThatCarsSkin()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-skin-marks");
            OpenInfo();
            garage.carListComp.ButtonShowSkinList();
            // A skin is chosen on car 0, then car 2 is chosen and its skin list is rebuilt.
            Live<SkinItemComp>()[1].OnItemClick();
            Live<CarItemComp>().Single(c => c.idxCar == 2).OnItemClick();
            garage.carListComp.ButtonShowSkinList();

            SkinItemComp[] skins = Live<SkinItemComp>();
            // On car 2's list the first item is marked, with glow, a white icon and unit scale.
            // The second item carries neither glow nor border, so car 0's choice does not carry
            // over.
            Assert.True(skins[0].glow.activeSelf);
            Assert.Equal(Color.white, skins[0].skinIcon.color);
            Assert.Equal(Vector3.one, skins[0].transform.localScale);
            Assert.False(skins[1].glow.activeSelf || skins[1].selectBorder.activeSelf);
        }

        [Fact]
        public void ChoosingASupportSkillInARoomSetsItsUserVariable()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-support");
            garage.createRoomUI.OnClickedCreateRoom();
            // The listPlayerInRoom room variable appearing shows the join is done before the skill
            // panel opens.
            Assert.True(Host.RunUntil(() => OverloadSFS.Instance.SFS.LastJoinedRoom.ContainsVariable("listPlayerInRoom"), 5f));
            garage.prepareBattleUI.OnClickedChooseSkill();
            Host.Run(0.1f);

            Live<SkillItemComp>().Single(s => s.skillId == 2).OnClickedItem();
            Host.Run(0.1f);

            Assert.Equal(2, SkillListComp.idSkillChosen);
            Assert.Equal("Restores your HP over a few seconds.", Live<SkillListComp>().Single().lbDescription.text);
            // The server listening on port 9933, the port SecondGuest also uses, must hold
            // support_skill as 2 on this user.
            Assert.Equal(2, StandInServer.SfsServer.Find(9933).FindUser("garage-support").IntVar("support_skill"));
        }

        [Fact]
        public void SettingsToggleMusicEffectsAndTheCrosshair()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-settings");
            // These click handlers are called with null event data.
            garage.btnMenu.GetComponent<Button>().OnPointerClick(null);
            MenuUIController menu = Live<MenuUIController>().Single();
            menu.tabSetting.OnPointerClick(null);
            Host.Run(0.1f);
            SettingUI settings = Live<SettingUI>().Single();
            Assert.Equal("ON", settings.TextButtonMusic.text);

            settings.OnButtonMusicClicked();
            settings.OnButtonSoundClicked();
            settings.OnButtonShowCrosshairClicked();

            // Each of the three buttons is toggled once, from ON to OFF.
            Assert.Equal(new[] { "OFF", "OFF", "OFF" }, new[] { settings.TextButtonMusic.text, settings.TextButtonSound.text, settings.TextButtonCrosshair.text });
            Assert.True(CustomMusicController.instance.musicSource.mute);
            Assert.True(CustomMusicController.instance.sfxSource.mute);
            // This crosshair is built after the toggle, so its clear color shows the setting
            // applies when a crosshair is created.
            GameObject crosshair = new GameObject("Crosshair");
            crosshair.AddComponent<SpriteRenderer>();
            crosshair.AddComponent<CustomShowCrosshair>();
            Assert.Equal(Color.clear, crosshair.GetComponent<SpriteRenderer>().color);
            // The match's sound button flips both back.
            new GameObject("GameOption").AddComponent<GameOptionUI>().OnClickedSound();
            Assert.False(CustomMusicController.MuteMusic || CustomMusicController.MuteSFX);
        }

        [Fact]
        public void LobbyChatGoesToEveryoneInTheLobbyAndTheOnlineCountShowsThem()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-chat");
            SmartFox other = SecondGuest("garage-chat-2");
            string heard = null;
            // The listener keeps the text of the last public message the second client receives.
            other.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => heard = (string)e.Params["message"]);
            // The label text is passed as the failure message, so a timeout shows the count it
            // reached.
            Assert.True(Host.RunUntil(() => garage.lbCountPlayers.text == "Online: 2", 3f), garage.lbCountPlayers.text);

            // The other guest speaks first, then this client. The lobby text below must keep that
            // order.
            other.Send(new PublicMessageRequest("hi there"));
            garage.inputChatLobby.text = "hello";
            garage.OnSubmitChatLobby();
            Host.Run(0.2f);
            // The second client's queued events are dispatched only by its own ProcessEvents call,
            // which is what sets heard.
            other.ProcessEvents();

            string nick = TestHost.Profile("garage-chat-2").Nickname, me = TestHost.Profile("garage-chat").Nickname;
            // Each line is the sender's nickname in green, then a colon and the message, ending in
            // a newline.
            Assert.Equal("<color=#00FF00>" + nick + ":</color> hi there\n<color=#00FF00>" + me + ":</color> hello\n", garage.lbChatLobbyContent.text);
            Assert.Equal("hello", heard);
            Assert.Equal(string.Empty, garage.inputChatLobby.text);
            // The input is cleared and the chat notice turns on.
            Assert.True(garage.notiChatLobby.activeSelf);
        }

        /// <summary>
        /// Both an empty line and a whitespace-only line must add nothing and leave the notice off.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("   ")]
        public void AnEmptyChatLineIsNotSent(string line)
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-empty-chat");
            garage.inputChatLobby.text = line;
            garage.OnSubmitChatLobby();
            Host.Run(0.2f);

            Assert.Equal(string.Empty, garage.lbChatLobbyContent.text);
            Assert.False(garage.notiChatLobby.activeSelf);
        }

        [Fact]
        public void MenusMoveBetweenPanelsAndExitReturnsToLogin()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-menus");
            // Only this client is in the lobby, so the count is 1.
            Assert.Equal("Online: 1", garage.lbCountPlayers.text);
            garage.btnMenu.GetComponent<Button>().OnPointerClick(null);
            Assert.True(garage.menuUI.activeSelf);
            Assert.False(garage.mainGarageUI.activeSelf);

            garage.menuUI.GetComponent<MenuUIController>().OnClickedBackMainUI();
            garage.OnButtonBackInventoryClicked();
            Assert.True(garage.btnMenu.activeSelf && garage.mainGarageUI.activeSelf && garage.characterList.activeSelf);
            // Of the first ten back buttons, only the one at index BackButton.Menu may be active.
            Assert.Equal(new[] { BackButton.Menu }, Enumerable.Range(0, 10).Where(i => garage.BackButtons[i].activeSelf));

            garage.OnClickedButtonPlay();
            garage.OnButtonBackInventoryClicked();
            Assert.True(garage.gameModeUI.activeSelf);
            // After Play, only the PlayMode back button is active.
            Assert.Equal(new[] { BackButton.PlayMode }, Enumerable.Range(0, 10).Where(i => garage.BackButtons[i].activeSelf));

            garage.OnClickedExitOffline();
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Login, 5f));
        }

        [Fact]
        public void ResumingTheAppOfflineStaysInTheGarage()
        {
            // Offline is a global flag, reset in finally.
            Example.Scenes.Offline = true;
            try
            {
                TestHost.StartClient("garage-offline-pause");
                SGPlayersManager.Instance.ClearPlayerMe(); // no guest of an earlier start
                SGSceneManager.LoadLevel(SceneName.Garage); // the login screen's offline choice
                // The visible offline label shows the garage came up in offline mode.
                Assert.True(Host.RunUntil(() => GarageSceneController.Instance != null && GarageSceneController.Instance.lbOffline.gameObject.activeSelf, 10f));
                GarageSceneController garage = GarageSceneController.Instance;
                // After a pause, a resume and three seconds, the same garage instance must still
                // be the active scene.
                Host.Pause(true);
                Host.Pause(false);
                Host.Run(3f);

                Assert.Equal(SceneName.Garage, SceneManager.GetActiveScene().name);
                Assert.Same(garage, GarageSceneController.Instance);
            }
            finally { Example.Scenes.Offline = false; }
        }

        [Fact]
        public void LeavingTheSkillPanelWithUnappliedChangesAsksToSaveThem()
        {
            GarageSceneController garage = TestHost.StartInGarage("garage-save-prompt");
            CustomButtonToggleUI menu = Live<CustomButtonToggleUI>().Single();
            // The toggle buttons pair with ListUI by index, so the skill panel's button is found
            // at its panel's position.
            menu.ListButton[Array.IndexOf(menu.ListUI, garage.skillUI.gameObject)].OnPointerClick(null);
            Host.Run(0.5f);
            // Switching skill 1 on and pressing Learn leaves a change that has not been applied.
            garage.skillUI.GetSkillTreeByType(garage.skillUI.GetSkillTypeById(1)).GetSkillByID(1).toggle.isOn = true;
            garage.skillUI.OnButtonLearnClicked();

            // Trying to open tab 0 raises the save prompt instead of the info panel.
            menu.ListButton[0].OnPointerClick(null);
            Host.Run(0.5f);
            UIMessageBox box = UnityEngine.Object.FindObjectOfType<UIMessageBox>();
            Assert.Equal("Do you want to save your changes?", box.contentMessage.text);
            Assert.Empty(Live<InfoUIController>());
            box.OnBtnClick(1); // No
            Host.Run(0.5f);

            // After No, Apply is disabled, the info panel opens, and the profile's skill page 1 is
            // still empty, so nothing was saved.
            Assert.False(garage.skillUI.ButtonApply.interactable);
            Assert.Single(Live<InfoUIController>());
            Assert.Equal(string.Empty, TestHost.Profile("garage-save-prompt").SkillPages[1]);
        }

        /// <summary>A second guest in the lobby: a plain SmartFox client on the same stand-in server.</summary>
        static SmartFox SecondGuest(string name)
        {
            SmartFox sfs = new SmartFox();
            sfs.Connect("127.0.0.1", 9933);
            sfs.ProcessEvents();
            sfs.Send(new LoginRequest(name, string.Empty, "BaseExample"));
            sfs.ProcessEvents();
            sfs.Send(new JoinRoomRequest("The Lobby"));
            sfs.ProcessEvents();
            return sfs;
        }
    }
}
