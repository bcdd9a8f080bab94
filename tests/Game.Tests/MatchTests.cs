// The online match (issue 11): from a custom room of the garage into the map's online scene, where
// the host's part runs the match server in this process (MatchHost) with a second player (the
// room's other guest, MatchGuest); spawning, the clock, the three modes, the HUD, death and respawn,
// the end with the stand-in server's reward, and quitting. There is no physics: a hit or a capture
// zone's trigger is sent by the test, standing for the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MatchTests : IDisposable
    {
        /// <summary>
        /// The mode numbers passed to createRoomUI.OnClickedSelectMode, in the order of the
        /// create-room screen's mode buttons: 0 deathmatch (Colosseum), 1 team deathmatch (City), 2
        /// capture the point (Desert).
        /// </summary>
        const int Solo = 0, Team = 1, Capture = 2;

        // A test that stops mid-match leaves the players' list of the (process-wide) players manager
        // filled, as the game only clears it when a match ends or is left.
        public void Dispose()
        {
            // Static and process-wide state is reset so that the next test starts clean: MatchHost
            // goes back to bringing its second player by default, the config manager is rebuilt
            // because tests such as the wave settings may have changed it, and Host drops its
            // scenes and logs.
            SGPlayersManager.Instance.unetPlayers.Clear();
            MatchHost.SecondPlayer = true;
            SGConfigManager.Instance = new SGConfigManager();
            Host.Reset();
        }

        /// <summary>
        /// These shortcuts read the singletons again on each access, because every scene load and
        /// every respawn replaces the objects behind them.
        /// </summary>
        static RankingManager Ranking { get { return RankingManager.Instance; } }
        static PlayerControllerNetwork Me { get { return PlayerControllerNetwork.playerMeObject; } }
        /// <summary>
        /// This is the joined room flagged as a game room, that is, the custom room. It is null
        /// once the player has left it, which the end and quit tests check.
        /// </summary>
        static Room MyGameRoom { get { return OverloadSFS.Instance.SFS.JoinedRooms.Find(r => r.IsGame); } }

        /// <summary>
        /// This creates a second logged-in client under its own uid and waits up to 5 s until it is
        /// logged in and has joined a room. The custom room is joined later, in StartMatch.
        /// </summary>
        static GuestClient Guest(string uid)
        {
            // It stays logged in across the scenes, as the example's guest does.
            GuestClient guest = new GameObject(uid).AddComponent<GuestClient>();
            UnityEngine.Object.DontDestroyOnLoad(guest.gameObject);
            guest.Login(uid);
            // LastJoinedRoom being set shows that the login has finished its first room join. The
            // test fails here if that does not happen within 5 s.
            Assert.True(Host.RunUntil(() => guest.LoggedIn && guest.Sfs.LastJoinedRoom != null, 5f));
            return guest;
        }

        /// <summary>
        /// The player logs in, creates a custom room of the mode (solo: Colosseum, team: City, capture:
        /// Desert) from the list screen, the guests join it, and the player starts it (confirm: the
        /// warning of unbalanced teams is answered yes). Runs until the player's car is on the map; the
        /// match lasts gameTime seconds. beforeStart: what happens in the room before the start.
        /// </summary>
        static MatchGuest StartMatch(string uid, int mode, string[] guests, int gameTime = 20, bool confirm = false, Action beforeStart = null)
        {
            GarageSceneController garage = TestHost.StartInGarage(uid);
            // The players list and the reconnect data are cleared after the garage has loaded, so
            // that nothing from an earlier match is carried into this one. beforeStart can then
            // set timeStart on the fresh PlayerReconnectData.
            SGPlayersManager.Instance.unetPlayers.Clear();
            SGPlayersManager.Instance.reConnectData = new PlayerReconnectData();
            // GameTime must be set before the start, because the match clock takes it when the
            // match begins. For example, 180 gives "2:59" one second in.
            GameLogic.GameTime = gameTime;
            // The guests log in while the player is still in the garage. They join only after the
            // room exists, so each guest's JoinCustomRoom finds it.
            GuestClient[] others = guests.Select(Guest).ToArray();
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedBtnCustom();
            GameObject.Find("GarageUI/ListCustomRoomUI/BtnCreateRoom").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            // This short run lets the create-room screen open after the button click, before its
            // mode and create buttons are used.
            Host.Run(0.1f);
            garage.createRoomUI.OnClickedSelectMode(mode);
            garage.createRoomUI.OnClickedCreateRoom();
            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f));
            foreach (GuestClient other in others) other.JoinCustomRoom();
            // The wait finishes when the player and every guest are in the room. With two guests
            // that is three players, and the unbalanced-teams test relies on that count.
            Assert.True(Host.RunUntil(() => MyGameRoom.PlayerList.Count == others.Length + 1, 5f));
            beforeStart?.Invoke();
            garage.customRoomUI.OnClickStartGame();
            // With an uneven number of players in team mode, starting opens a message box. After
            // 0.5 s its button 0 answers yes and the match starts.
            if (confirm)
            {
                Host.Run(0.5f);
                UIManager.messageBox.OnBtnClick(0);
            }
            // The player's car counts as on the map once playerMeObject exists and has received
            // its nonzero unet id. The host's logs are printed if this does not happen within 40
            // s.
            Assert.True(Host.RunUntil(() => Me != null && Me.unetId != 0, 40f), string.Join("\n", Host.Logs));
            // This returns the second player that MatchHost puts into the scene. The clock test
            // ignores the return value and joins its second player by hand.
            return UnityEngine.Object.FindObjectOfType<MatchGuest>();
        }

        /// <summary>Runs to the end of the match, clicks "back to garage" and returns the reward dialog once it shows (or null).</summary>
        static ExpUI BackToGarage(float seconds)
        {
            Assert.True(Host.RunUntil(() => Ranking != null && Ranking.btnBackToGarage.activeInHierarchy, seconds), string.Join("\n", Host.Logs));
            Ranking.btnBackToGarage.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            // A non-empty coin label shows that the garage has reloaded the profile after the
            // match. Only then is the reward dialog looked up.
            Assert.True(Host.RunUntil(() => GarageSceneController.Instance != null && GarageSceneController.Instance.playerPropComp.lbCoin.text != string.Empty, 20f));
            ExpUI dialog = (ExpUI)UIManager.Instance.uiDialogManager.DialogState[UIDialogName.ExpUI];
            // The dialog is taken from the dialog manager's table whether it opens or not. It is
            // returned only if it becomes active within 3 s, so null means no reward was shown.
            return Host.RunUntil(() => dialog.gameObject.activeSelf, 3f) ? dialog : null;
        }

        /// <summary>
        /// tab is an index into the reward panel's text values, one of the RewardTab constants. The
        /// text has the form "+ 30".
        /// </summary>
        static string Reward(ExpUI dialog, int tab) { return dialog.rewardUI.TextValues[tab].text; }

        [Fact]
        public void JoiningSpawnsBothCarsWithTheirSeatsTeamsAndTheHud()
        {
            // The car (Van, 0) carries a body chip of +50 max HP, as the chips menu applies it.
            MatchGuest guest = StartMatch("match-join", Team, new[] { "join-guest" }, 180, false, () => SGPlayersManager.Instance.PlayerMe.CarChip.SetCarChips(0,
                new List<int> { 100001 }, new List<int>(), new List<int>(), SGPlayersManager.Instance.PlayerMe.InventoryChip));
            // The guest's car is tagged "Enemy" because the guest sits on the other team. This
            // also waits for its car to reach the host's scene.
            Assert.True(Host.RunUntil(() => guest.Car != null && guest.Car.tag == "Enemy", 3f));

            Assert.True(NetworkServer.active && MainGameObserver.Instance.isServer);
            Assert.Equal("Player", Me.tag);
            Assert.Equal(TestHost.Profile("match-join").Nickname, Me.nickName);
            Assert.Equal((uint)TestHost.Profile("match-join").UnetId, Me.unetId);
            // The player created the room, so it holds the first seat: team 0 and team A's first
            // start position.
            Assert.Equal(0, Me.team);
            MainGameObserver.TeamNetworkStartPos sideA = MainGameObserver.Instance.listPosTeamA;
            Assert.Equal(new Vector3(sideA[0].posX, sideA[0].posY, sideA[0].posZ), Me.transform.position);
            Assert.Equal("join-guest", guest.Car.nickName);
            Assert.Equal(1, guest.Car.team);
            Assert.Equal(2, SGPlayersManager.Instance.unetPlayers.Count);
            Assert.Same(Me, EffectIcon.Instance.refPlayerMe);
            // The chip chosen in beforeStart reaches the network car as this encoded string, which
            // means the chips set in the garage are carried into the match.
            Assert.Equal("100001:1;", Me.strCarChips);
            // 1350 is the max HP with the body chip's +50 included. It appears both as the current
            // value and as the maximum.
            Assert.Equal("<color=#FFFFFF>1350/<size=32>1350</size></color>", Me.playerMeInfoUI.lbHP.text);
            // In a 180 s match the label reads "2:58" after two seconds. Waiting for it shows that
            // the clock counts down once both players are ready.
            Assert.True(Host.RunUntil(() => MainUI.Instance.lbTime.text == "2:58", 3f));
            // The host's car, driven on, gives the clients where it is (its sync results).
            for (int i = 0; i < 10; i++)
            {
                // Ten steps of 0.1 move the car 1 unit forward, and each Host.Step gives the sync
                // component a frame to record where the car now is.
                Me.transform.position += Me.transform.forward * 0.1f;
                Host.Step();
            }
            // The last synced position must lie within 0.5 of the car. A sync that had stopped
            // would stay up to 1 unit behind.
            Assert.InRange(Vector3.Distance(Me.transform.position, Me.GetComponent<CarUserControlNetwork>().syncResults.position), 0f, 0.5f);
            Assert.True(Ranking.scoreTeamObj.activeSelf);
            // Only team modes show the team score panel, and neither team has a kill yet.
            Assert.Equal("0", Ranking.lbScoreTeamA.text);
        }

        [Fact]
        public void AClientWithoutItsUnetIdGoesBackToLogin()
        {
            TestHost.StartInGarage("match-no-unet");
            // A zero unet id means that the online scene cannot identify this client. Loading the
            // scene directly, without the room flow, tests that guard.
            SGPlayersManager.Instance.PlayerMe.UnetId = 0;
            SGSceneManager.LoadLevel("scene_city_online");
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Login, 20f));
            // The scene returns to login before any match server is started.
            Assert.False(NetworkServer.active);
        }

        [Fact]
        public void TheClockStartsOnlyWhenTheSecondPlayerIsReady()
        {
            // With SecondPlayer false, MatchHost does not bring a second player. The match then
            // waits with only the host ready.
            MatchHost.SecondPlayer = false;
            StartMatch("match-clock", Team, new[] { "clock-guest" }, 180);
            Host.Run(5f);
            // Five seconds go by with one player ready, and the clock stays hidden because it
            // starts only when the second player is ready.
            Assert.Equal(1, MainGameObserver.Instance.numReady);
            Assert.False(MainUI.Instance.lbTime.transform.parent.gameObject.activeSelf);

            // The second player now joins by hand on the server port and in the same room. Its
            // readiness starts the clock.
            MatchGuest.Join(OverloadSFS.uServerPort, MyGameRoom);
            Assert.True(Host.RunUntil(() => MainUI.Instance.lbTime.text == "2:59", 3f));
            Assert.True(MainUI.Instance.lbTime.transform.parent.gameObject.activeSelf);
            Assert.Equal(2, MainGameObserver.Instance.numReady);
        }

        [Fact]
        public void AtZeroTheMatchEndsOnceAndTheGarageShowsTheServersReward()
        {
            // The match lasts 5 s. About five seconds played gives (5 + 10) / 60 = 0 minutes, so
            // no per-minute exp is added to the reward.
            StartMatch("match-end", Solo, new[] { "end-guest" }, 5);
            StandInServer.Profile me = TestHost.Profile("match-end");
            int coin = me.Coin;

            Assert.True(Host.RunUntil(() => Ranking.rankingObj.activeSelf, 10f));
            Assert.Equal("0:00", MainUI.Instance.lbTime.text);
            // MainUI is disabled when the match ends, so the label stays at "0:00".
            Assert.False(MainUI.Instance.enabled);
            // A deathmatch shows the ranking; both players are in its top three, which win.
            int exp = StandInServer.SfsServer.ExpWinBonus;
            Assert.True(Host.RunUntil(() => me.Exp == exp, 3f));
            // Five more seconds then pass. An end handled twice would raise Exp or Coin above the
            // single award, so both are checked again after that time.
            Host.Run(5f);
            Assert.Equal(exp, me.Exp);
            // coin was read before the end, so the profile has gained exactly one CoinWinBonus.
            Assert.Equal(coin + StandInServer.SfsServer.CoinWinBonus, me.Coin);

            ExpUI dialog = BackToGarage(5f);
            Assert.NotNull(dialog);
            Assert.Equal("+ " + exp, Reward(dialog, RewardTab.TabExp));
            Assert.Equal("+ " + StandInServer.SfsServer.CoinWinBonus, Reward(dialog, RewardTab.TabCoin));
            // The garage shows the profile's coins as they are after the award.
            Assert.Equal(me.Coin.ToString(), GarageSceneController.Instance.playerPropComp.lbCoin.text);
            Assert.Null(MyGameRoom);
            // Going back to the garage leaves the game room and stops this process's match server.
            Assert.False(NetworkServer.active);
        }

        [Fact]
        public void TheColosseumDeathmatchSpawnsAtItsSpawnListWithTrapsAndRanksByKills()
        {
            MatchGuest guest = StartMatch("match-solo", Solo, new[] { "solo-guest" }, 30);
            Assert.True(Host.RunUntil(() => guest.Car != null, 3f));

            Assert.Equal(GameMode.DeathMatch, MainGameObserver.gameMode);
            // The Colosseum has six spawn points, and the host's car stands on one of them instead
            // of at a team position.
            Assert.Equal(6, MainGameObserver.Instance.listSpawnPos.Count);
            Assert.Contains(Me.transform.position, MainGameObserver.Instance.listSpawnPos);
            // The trap handler runs on the server side, which is this process because the host is
            // the server.
            Assert.True(UnityEngine.Object.FindObjectOfType<ColosseumTrapHandler>().isServer);
            Assert.False(Ranking.scoreTeamObj.activeSelf);

            // A 5000 hit exceeds the guest car's HP, so one hit kills it.
            guest.TakeHit(5000);
            // The guest's car may already have been removed for its respawn, so a null car also
            // counts as dead.
            Assert.True(Host.RunUntil(() => guest.Car == null || guest.Car.countDead == 1, 2f));
            Assert.Equal("1", Me.playerMeInfoUI.numKilled.text);
            Assert.True(Host.RunUntil(() => Ranking.rankingObj.activeSelf, 40f));
            // Only the rows cloned from the template count. The template row is also a child of
            // the board, and its name has no "(Clone)".
            RankSlotUI[] rows = Ranking.rankingObj.GetComponentsInChildren<RankSlotUI>().Where(r => r.name.EndsWith("(Clone)")).ToArray();
            // The rows are ordered by kills: the player with 1 comes before the guest with 0.
            Assert.Equal(new[] { Me.nickName, "solo-guest" }, rows.Select(r => r.lbPlayername.text));
            Assert.Equal(new[] { "1", "0" }, rows.Select(r => r.lbKill.text));
        }

        [Fact]
        public void ACarOnAColosseumPlateLightsItsFlameTrapTowardItForAWhile()
        {
            StartMatch("match-trap", Solo, new[] { "trap-guest" }, 60);
            // Plate 0 is paired with its own trap object. Putting the host's car on the plate is
            // enough to wake it.
            ItemTrigger plate = UnityEngine.Object.FindObjectsOfType<ItemTrigger>().Single(p => p.index == 0);
            Me.transform.position = plate.transform.position;

            // The trap wakes after its delay and lights as soon as its ray finds the car.
            Host.Run(GameLogic.TimeDelayActiveFlameTrap - 0.5f);
            Assert.False(plate.TrapObj.activeSelf);
            Assert.True(Host.RunUntil(() => plate.TrapObj.activeSelf, 1f));
            Vector3 towardCar = (Me.transform.position - plate.TrapObj.transform.position).normalized;
            // Both vectors are unit length, so a distance under 0.01 means that the trap's forward
            // direction points at the car.
            Assert.True(Vector3.Distance(towardCar, plate.TrapObj.transform.forward) < 0.01f);
            // The flame goes out after TimeTriggerFlameTrap, allowing 0.5 s for frame timing.
            Assert.True(Host.RunUntil(() => !plate.TrapObj.activeSelf, GameLogic.TimeTriggerFlameTrap + 0.5f));
        }

        [Fact]
        public void AfterAWakingInVainTheTrapsNextFlameStillEndsItsWatch()
        {
            StartMatch("match-trap-again", Solo, new[] { "trap-again-guest" }, 60);
            ItemTrigger plate = UnityEngine.Object.FindObjectsOfType<ItemTrigger>().Single(p => p.index == 0);
            Vector3 center = UnityEngine.Object.FindObjectOfType<ColosseumTrapHandler>().transform.position;
            // away is a spot off to the side, nine units out on both axes from the centre. inLine
            // is the midpoint between the handler's centre and the plate, where the car stands in
            // the woken trap's ray.
            Vector3 away = center + new Vector3(9f, 0f, 9f), inLine = Vector3.Lerp(center, plate.transform.position, 0.5f);

            // The car wakes the trap and leaves before it looks: it watches its time out for nothing.
            Me.transform.position = plate.transform.position;
            Host.Run(0.5f);
            Me.transform.position = away;
            // The car waits out the wake delay and the whole watch time somewhere the ray cannot
            // find it, so the trap never lights.
            Host.Run(GameLogic.TimeDelayActiveFlameTrap + GameLogic.TimeActiveFlameTrap);
            Assert.False(plate.TrapObj.activeSelf);

            // Woken again, it lights at the car that drives into its ray, and stops watching: its flame
            // ends and does not come back.
            Me.transform.position = plate.transform.position;
            Host.Run(0.5f);
            Me.transform.position = away;
            // After the second wake the car stays away for the delay. It then drives into the ray
            // while the trap is watching.
            Host.Run(GameLogic.TimeDelayActiveFlameTrap);
            Me.transform.position = inLine;
            // The flame must start within half a second of the car entering the ray.
            Assert.True(Host.RunUntil(() => plate.TrapObj.activeSelf, 0.5f));
            Me.transform.position = away;
            // The car leaves, and the flame still has to end within its own time.
            Assert.True(Host.RunUntil(() => !plate.TrapObj.activeSelf, GameLogic.TimeTriggerFlameTrap + 0.5f));
            Me.transform.position = inLine;
            // One second back in the ray does not light the flame again, because lighting once
            // ended the watch.
            Host.Run(1f);
            Assert.False(plate.TrapObj.activeSelf);
        }

        [Fact]
        public void LeavingTheColosseumLeavesNoTrapHandlerOnThePlates()
        {
            StartMatch("match-trap-quit", Solo, new[] { "trap-quit-guest" }, 180);
            UnityEngine.Object.FindObjectOfType<GameOptionUI>().OnClickedQuit();

            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Garage, 20f));
            // TrapTrigger is static, so it must be cleared when the Colosseum is left. Otherwise a
            // handler from the old scene would outlive it.
            Assert.Null(ColosseumTrapHandler.TrapTrigger);
        }

        [Theory]
        [InlineData(1, 0, "VICTORY")]
        [InlineData(0, 1, "DEFEAT")]
        [InlineData(1, 1, "DRAW")]
        public void TheTeamWithMoreKillsWinsTheTeamDeathmatch(int playerKills, int guestKills, string banner)
        {
            // Each banner gets its own uid so that the profiles and their exp stay apart across
            // the three cases.
            MatchGuest guest = StartMatch("match-team-" + banner, Team, new[] { "team-guest-" + banner }, 20);
            Assert.True(Host.RunUntil(() => guest.Car != null, 3f));
            // TakeHit is a kill by the player on the guest, so it scores for team A. HitPlayer is
            // a kill by the guest on the player, so it scores for team B.
            if (playerKills > 0) guest.TakeHit(5000);
            if (guestKills > 0) guest.HitPlayer(5000);
            // Half a second lets the kills reach the score labels.
            Host.Run(0.5f);
            Assert.Equal(playerKills.ToString(), Ranking.lbScoreTeamA.text);
            Assert.Equal(guestKills.ToString(), Ranking.lbScoreTeamB.text);

            // The result banner is shown when the 20 s match ends. The wait of 25 s leaves room
            // for that.
            Assert.True(Host.RunUntil(() => Ranking.lbMatchResult.transform.parent.gameObject.activeSelf, 25f));
            Assert.Equal(banner, Ranking.lbMatchResult.text);
            // Then the team board: the player's team first.
            Assert.True(Host.RunUntil(() => Ranking.rankingObj.activeSelf, 3f));
            RankSlotUI[] rows = Ranking.rankingObj.GetComponentsInChildren<RankSlotUI>().Where(r => r.name.EndsWith("(Clone)")).ToArray();
            Assert.Equal(new[] { Me.nickName, "team-guest-" + banner }, rows.Select(r => r.lbPlayername.text));
            // A victory earns the full win bonus and a defeat earns none. A draw earns half, by
            // integer division, so a 1 to 1 draw gives ExpPerKill + ExpWinBonus / 2.
            int bonus = banner == "VICTORY" ? StandInServer.SfsServer.ExpWinBonus : banner == "DRAW" ? StandInServer.SfsServer.ExpWinBonus / 2 : 0;
            Assert.True(Host.RunUntil(() => SGPlayersManager.Instance.PlayerMe.Property.HasReward, 5f));
            // Only the player's own kills count in its exp. The 20 s match adds no whole minute.
            Assert.Equal(playerKills * StandInServer.SfsServer.ExpPerKill + bonus, TestHost.Profile("match-team-" + banner).Exp);
        }

        // A player back from a reconnect brings its time played (PlayerReconnectData.timeStart); the
        // reward counts (seconds + 10) / 60 minutes, at most ten.
        [Theory]
        [InlineData(290, 5)]
        [InlineData(3000, 10)]
        public void MinutesPlayedCountInTheRewardUpToTen(int secondsPlayed, int minutes)
        {
            StartMatch("match-minutes-" + secondsPlayed, Solo, new[] { "minutes-guest-" + secondsPlayed }, 3, false,
                () => SGPlayersManager.Instance.reConnectData.timeStart = (ushort)secondsPlayed);

            Assert.True(Host.RunUntil(() => SGPlayersManager.Instance.PlayerMe.Property.HasReward, 10f));
            // rewardEXP also holds the win bonus: the ranking wins the deathmatch, as at the end
            // of the match.
            Assert.Equal(minutes * StandInServer.SfsServer.ExpPerMinute + StandInServer.SfsServer.ExpWinBonus, ExpUI.rewardEXP);
        }

        [Fact]
        public void CaptureThePointCountsUpAndTheTeamThatHoldsItToTheLimitWins()
        {
            MatchGuest guest = StartMatch("match-capture", Capture, new[] { "capture-guest" }, 20);
            Assert.True(Host.RunUntil(() => guest.Car != null && CaptureThePoint.Instance != null, 3f));
            // Capture mode shows a capture bar in place of the countdown.
            Assert.False(Ranking.countdownObj.activeSelf);
            Assert.True(Ranking.captureBarObj.activeSelf);
            Host.Run(3f);
            // After 3 s timeStart reads 3, so in this mode it counts the seconds played.
            Assert.Equal(3, Me.timeStart);

            // The guest's car drives into the zone (the physics engine's trigger).
            guest.EnterCapturePoint();
            Host.Run(2.5f);
            // Halfway through capturing, after 2.5 s on the point, the bar is about half full.
            Assert.InRange(MainUI.Instance.Slider_Capture.fillImage.fillAmount, 0.4f, 0.6f);
            // syncTeamCaptured 1 is the guest's team, B. The point then belongs to that team.
            Assert.True(Host.RunUntil(() => CaptureThePoint.Instance.syncTeamCaptured == 1, 3f));
            // Holding the point raises team B's score by steps of 10%.
            Assert.True(Host.RunUntil(() => Ranking.lbCaptureTeamB.text == "10%", 11f));

            // The match ends when team B reaches 100%, not when the clock runs out. That is why
            // the wait is 100 s, longer than the 20 s clock.
            Assert.True(Host.RunUntil(() => Ranking.lbMatchResult.text != string.Empty, 100f));
            Assert.Equal("100%", Ranking.lbCaptureTeamB.text);
            Assert.Equal("DEFEAT", Ranking.lbMatchResult.text);
            Assert.True(Host.RunUntil(() => TestHost.Profile("capture-guest").Exp > 0, 3f));
            // The reward goes by the points too: the guest's team wins.
            int minutes = (Me.timeStart + 10) / 60;
            Assert.Equal(minutes * StandInServer.SfsServer.ExpPerMinute, TestHost.Profile("match-capture").Exp);
            // Only the guest, whose team held the point, also gets the win bonus.
            Assert.Equal(minutes * StandInServer.SfsServer.ExpPerMinute + StandInServer.SfsServer.ExpWinBonus, TestHost.Profile("capture-guest").Exp);
        }

        [Fact]
        public void APointLeftToTheOtherTeamTurnsNeutralBeforeItIsTakenAgain()
        {
            MatchGuest guest = StartMatch("match-neutral", Capture, new[] { "neutral-guest" }, 180);
            Assert.True(Host.RunUntil(() => guest.Car != null && CaptureThePoint.Instance != null, 3f));
            guest.EnterCapturePoint();
            // The guest captures the point for team B first.
            Assert.True(Host.RunUntil(() => CaptureThePoint.Instance.syncTeamCaptured == 1, 6f));

            // The guest drives off and the player stays on the point: after timeStopCaptured (10 s) it is nobody's.
            CaptureThePoint.Instance.SendMessage("OnTriggerExit", guest.Car.carProps.refColliders);
            guest.PlayerEntersCapturePoint();
            // With only team A on a point held by team B, the point turns neutral (-1) after
            // timeStopCaptured.
            Assert.True(Host.RunUntil(() => CaptureThePoint.Instance.syncTeamCaptured == -1, 11f));
            // Waiting another 0.2 s lets the sprite take its neutral colour before it is read.
            Host.Run(0.2f);
            Assert.Equal(new Color(0.5137255f, 0.5137255f, 0.5137255f), CaptureThePoint.Instance.GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void ADeadPlayerSeesTheKillFeedAndTheCountdownThenRespawnsAtItsStartPoint()
        {
            // The player takes the second seat of team B; the guest moves over to team A.
            MatchGuest guest = StartMatch("match-death", Team, new[] { "death-guest" }, 180, false, () =>
            {
                // Seat 3 is team B's second seat. Each seat change is given half a second to reach
                // the room before the next one.
                GarageSceneController.Instance.customRoomUI.OnClickedSeat(3);
                Host.Run(0.5f);
                GameObject.Find("death-guest").GetComponent<GuestClient>().ChangeTeam(0);
                Host.Run(0.5f);
            });
            Assert.True(Host.RunUntil(() => guest.Car != null, 3f));
            PlayerControllerNetwork first = Me;
            Vector3 start = first.transform.position;
            MainGameObserver.TeamNetworkStartPos sideB = MainGameObserver.Instance.listPosTeamB;
            // The start position matches the seat: team B's index 1 entry.
            Assert.Equal(new Vector3(sideB[1].posX, sideB[1].posY, sideB[1].posZ), start);

            guest.HitPlayer(5000);
            HudTextNotifyUI hud = HudTextNotifyUI.Instance;
            Assert.True(Host.RunUntil(() => hud.killNotifyObj.gameObject.activeSelf, 2f));
            // The kill feed names the guest as the one who killed. Only the part that does not
            // depend on the player's name is matched.
            Assert.Contains("death-guest</color></b></size> <i>has slain</i>", hud.killNotifyObj.text);
            Assert.Equal("1", Ranking.lbScoreTeamA.text);
            // The respawn countdown is shown from 5 while the car is dead.
            Assert.True(Host.RunUntil(() => hud.respawnObj.activeSelf && hud.lbTimeRespawn.text == "5", GameLogic.TimeRespawn));

            // A respawn creates a new car object, so Me is a different instance after it.
            Assert.True(Host.RunUntil(() => Me != first, GameLogic.TimeRespawn));
            Assert.Equal(start, Me.transform.position);
            // The death count is carried onto the new car, and its HP is full again.
            Assert.Equal(1, Me.countDead);
            Assert.Equal(Me.maxHP, Me.CurrentHP);
            Assert.Equal("1", Me.playerMeInfoUI.numDead.text);
        }

        [Fact]
        public void NoRewardWhenTheTeamsWereNotBalanced()
        {
            // Two guests and the player make three players in team mode. The teams are therefore
            // uneven, and confirm answers the warning.
            StartMatch("match-unbalanced", Team, new[] { "unbalanced-b", "unbalanced-a" }, 5, true);
            // The start with uneven teams marks the match as paying no reward.
            Assert.True(SFSUnetConnector.nonReward);

            // No reward dialog opens in the garage, and neither profile gains exp.
            Assert.Null(BackToGarage(15f));
            Assert.Equal(0, TestHost.Profile("match-unbalanced").Exp);
            Assert.Equal(0, TestHost.Profile("unbalanced-b").Exp);
            Assert.False(SGPlayersManager.Instance.PlayerMe.Property.HasReward);
        }

        [Fact]
        public void QuittingLeavesTheRoomAndStopsTheMatch()
        {
            StartMatch("match-quit", Team, new[] { "quit-guest" }, 180);
            // Quitting from the options menu in the middle of the match must undo all of the match
            // state.
            UnityEngine.Object.FindObjectOfType<GameOptionUI>().OnClickedQuit();

            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Garage, 20f));
            Assert.Null(MyGameRoom);
            Assert.False(NetworkServer.active);
            Assert.False(NetworkClient.active);
            // Quitting clears the players list, so Dispose has nothing to clear here.
            Assert.Empty(SGPlayersManager.Instance.unetPlayers);
        }
    }
}
