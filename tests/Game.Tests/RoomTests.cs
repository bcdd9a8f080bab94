// The garage's rooms against the stand-in server: choosing a mode, quick play, custom rooms (list,
// join, seats, teams, map, chat, start), invitations, buddies and the pre-match screen, with other
// players logged in as guests (plain SmartFox clients) on the same server.
using System.Linq;
using Sfs2X.Entities;
using Example;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RoomTests
    {
        static SfsServer Server { get { return SfsServer.Find(9933); } }
        /// <summary>
        /// Text of the shared message box; the refusal, confirmation and error tests compare their
        /// expected wording against it.
        /// </summary>
        static string Message { get { return UIManager.messageBox.contentMessage.text; } }
        /// <summary>
        /// The first joined room flagged IsGame, or null when the player is only in non-game rooms;
        /// the tests assert null to show that the player has left or never got in.
        /// </summary>
        static Room MyGameRoom { get { return OverloadSFS.Instance.SFS.JoinedRooms.Find(r => r.IsGame); } }

        /// <summary>
        /// Creates a scene object named after the uid, logs it in as a guest and waits up to 5
        /// seconds for the login and for a first joined room, so the guest is usable as soon as
        /// this returns. If the wait runs out, the test fails.
        /// </summary>
        static GuestClient Guest(string uid)
        {
            GuestClient guest = new GameObject(uid).AddComponent<GuestClient>();
            guest.Login(uid);
            Assert.True(Host.RunUntil(() => guest.LoggedIn && guest.Sfs.LastJoinedRoom != null, 5f));
            return guest;
        }

        /// <summary>The player creates a custom room from the list screen's form (mode 0 solo, 1 team, 2 capture).</summary>
        static CustomLobbyHandler CreateRoom(GarageSceneController garage, int mode, string pass = "")
        {
            // Walks the same path as the player: the play button, then the custom tab of the mode
            // screen, then the create button of the room list.
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedBtnCustom();
            // The create button is pressed through the UI button's pointer handler. The null event
            // data is enough for this click.
            GameObject.Find("GarageUI/ListCustomRoomUI/BtnCreateRoom").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            // Lets a tenth of a second pass so the create form is open before its mode and
            // password are set.
            Host.Run(0.1f);
            garage.createRoomUI.OnClickedSelectMode(mode);
            garage.createRoomUI.inputPass.text = pass;
            garage.createRoomUI.OnClickedCreateRoom();
            // Waits for the server's answer to open the custom room screen; on timeout the host's
            // logs become the failure message.
            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f), string.Join("\n", Host.Logs));
            return garage.customRoomUI;
        }

        /// <summary>
        /// Turns seat slots into their name labels in slot order, with an empty string for a free
        /// seat, so whole seat rows can be compared in one assert.
        /// </summary>
        static string[] Seats(System.Collections.Generic.List<SlotActivePlayer> seats)
        {
            return seats.Select(s => s.lbName.text).ToArray();
        }

        /// <summary>
        /// Needs a joined game room whose mapId variable is set. The mapId is looked up in the map
        /// config, and the wait lasts until the loading controller is asked for that map's online
        /// scene.
        /// </summary>
        static void RunsToTheMap(GarageSceneController garage)
        {
            string scene = SGConfigManager.configMaps.GetMapByID(MyGameRoom.GetVariable("mapId").GetIntValue()).sceneNameOnline;
            // The limit is 30 seconds because a prepare-screen countdown (00:15 in the start test)
            // runs before the scene load.
            Assert.True(Host.RunUntil(() => LoadingSceneController.sceneLoad == scene, 30f), string.Join("\n", Host.Logs));
        }

        [Fact]
        public void TeamDeathmatchButtonOpensACustomTeamRoomOnTheCity()
        {
            // The argument becomes the player's name, as the seat assert below shows.
            GarageSceneController garage = TestHost.StartInGarage("room-mode");
            garage.OnClickedButtonPlay();
            Assert.True(garage.gameModeUI.activeSelf);

            // This button skips quick play and puts the player straight into a custom team room,
            // hosted by the player.
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedTeamDeathmatch();
            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f));

            // The room's group decides the mode: customteam here, quicksolo for quick play.
            Assert.Equal("customteam", MyGameRoom.GroupId);
            Assert.Equal("TEAM DEATHMATCH", garage.lbGameMode.text);
            Assert.Equal("CITY", garage.customRoomUI.lbMapName.text);
            Assert.True(garage.customRoomUI.btnStartGame.gameObject.activeSelf);
            // The creator takes the first seat of team A.
            Assert.Equal("room-mode", garage.customRoomUI.teamA[0].lbName.text);
        }

        [Fact]
        public void QuickPlayMatchesTwoPlayersAndTakesTheClientToTheMapsOnlineScene()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-quick");
            // The guest queues first and 0.2 seconds pass, so a waiting room already exists when
            // the player asks for quick play, and both end up in it.
            GuestClient guest = Guest("room-quick-guest");
            guest.QuickPlay();
            Host.Run(0.2f);

            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedQuickPlay();
            Assert.True(Host.RunUntil(() => garage.prepareBattleUI.gameObject.activeSelf, 5f));

            Assert.Equal(guest.GameRoom.Name, MyGameRoom.Name);
            Assert.Equal("quicksolo", MyGameRoom.GroupId);
            RunsToTheMap(garage);
            // The client's match address is copied from the room's host and port variables before
            // the scene load.
            Assert.Equal(MyGameRoom.GetVariable("host").GetStringValue(), OverloadSFS.uServerHost);
            Assert.Equal(MyGameRoom.GetVariable("port").GetIntValue(), OverloadSFS.uServerPort);
        }

        [Fact]
        public void QuickPlayIntoARunningMatchCountsDownByItselfToTheMap()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-quick-late");
            // Two guests fill a quick-play room and start it without the player.
            GuestClient first = Guest("late-first"), second = Guest("late-second");
            first.QuickPlay();
            second.QuickPlay();
            // Waits up to 30 seconds until the room reports a started game whose prepare phase is
            // over, so the player arrives at a match already under way.
            Assert.True(Host.RunUntil(() => first.GameRoom != null && first.GameRoom.GetVariable("gameStarted").GetBoolValue()
                && !first.GameRoom.GetVariable("prepareBattle").GetBoolValue(), 30f));

            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedQuickPlay();
            Assert.True(Host.RunUntil(() => garage.prepareBattleUI.gameObject.activeSelf, 5f));

            Assert.Equal(first.GameRoom.Name, MyGameRoom.Name);
            // A late joiner's prepare screen counts down on its own rather than waiting for the
            // server.
            Assert.True(garage.prepareBattleUI.isManualCountdown);
            Assert.Equal(first.GameRoom.GetVariable("port").GetIntValue(), OverloadSFS.uServerPort);
            RunsToTheMap(garage);
        }

        [Fact]
        public void CancellingQuickPlayLeavesTheWaitingRoom()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-quick-cancel");
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedQuickPlay();
            Assert.True(Host.RunUntil(() => garage.quickPlayUI.gameObject.activeSelf, 5f));
            // Two seconds of searching show as 00:02 on the count-up label.
            Host.Run(2f);
            Assert.Equal("00:02", garage.quickPlayUI.lbTimeCountUp.text);

            garage.quickPlayUI.OnClickedBtnCancelSearchPlayer();
            Host.Run(0.5f);

            // After the cancel, the client is in no game room, no quicksolo room is left on the
            // server and the request flag is cleared.
            Assert.Null(MyGameRoom);
            Assert.DoesNotContain(Server.Rooms, r => r.GroupId == "quicksolo");
            Assert.False(garage.quickPlayUI.isRequestQuickPlay);
        }

        [Fact]
        public void TheListShowsAGuestsLockedRoomAndItsPasswordLetsThePlayerIn()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-list");
            GuestClient owner = Guest("list-owner");
            // The guest's room has mode 1 (team) and the password pw, so the list item should show
            // the team icon and a lock.
            owner.CreateCustomRoom(1, "pw");
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedBtnCustom();
            Host.Run(0.1f);

            // Single fails unless the list holds exactly this one room.
            CustomRoomItem item = garage.listCustomRoomUI.roomContent.GetComponentsInChildren<CustomRoomItem>().Single();
            Assert.Equal(owner.GameRoom.Id.ToString(), item.lbHostId.text);
            // One player out of the team room's six seats (three per team).
            Assert.Equal("1/6", item.lbPlayers.text);
            Assert.True(item.lockIcon.activeSelf);
            // The mode icons are children of one parent, and the child at index 1 matches mode 1.
            Assert.True(item.modeParentObj.transform.GetChild(1).gameObject.activeSelf);
            item.OnClickedItem();
            Assert.True(garage.listCustomRoomUI.roomPassUI.activeSelf);
            garage.listCustomRoomUI.inputEnterRoomPass.text = "pw";
            garage.listCustomRoomUI.OnClickedJoinRoomPass();

            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f));
            Assert.False(garage.listCustomRoomUI.gameObject.activeSelf);
            // The owner sits in team A; the joining player is put in the first seat of team B.
            Assert.Equal(new[] { "list-owner", "", "" }, Seats(garage.customRoomUI.teamA));
            Assert.Equal(new[] { "room-list", "", "" }, Seats(garage.customRoomUI.teamB));
            // Only the room's host sees the start button.
            Assert.False(garage.customRoomUI.btnStartGame.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(102, "The game has already started!")]
        [InlineData(103, "Room Require Password")]
        [InlineData(104, "Wrong Pass")]
        [InlineData(105, "Can't join room!")]
        public void JoiningIsRefusedWithTheServersCode(int code, string message)
        {
            GarageSceneController garage = TestHost.StartInGarage("room-refuse-" + code);
            GuestClient owner = Guest("owner-" + code);
            // Codes 103 and 104 need a room with a password; the other codes use an open room.
            if (code == 103 || code == 104) owner.CreateCustomRoom(0, "pw");
            else owner.CreateCustomRoom(0);
            Host.Run(0.1f);
            // The id is kept before the owner may leave, because for code 105 the room no longer
            // exists when the join is sent.
            int roomId = owner.GameRoom.Id;
            if (code == 102)
            {
                // A second guest makes two players, since starting alone is refused (see the test
                // further down), and the start then makes the join fail with 102.
                Guest("second-" + code).JoinCustomRoom(roomId);
                Host.Run(0.1f);
                owner.StartGame();
            }
            if (code == 105) owner.Leave();
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedBtnCustom();
            Host.Run(0.1f);

            // The room as an item click leaves it selected (105: the room has gone since the list showed it).
            ListCustomRoomUI.roomIdSelected = roomId;
            // Only the 104 case marks the room as protected and sends the wrong password. The 103
            // case sends a plain join to the locked room.
            ListCustomRoomUI.roomPassProtected = code == 104;
            garage.listCustomRoomUI.inputEnterRoomPass.text = "wrong";
            if (code == 104) garage.listCustomRoomUI.OnClickedJoinRoomPass();
            else garage.listCustomRoomUI.OnClickedJoinRoom();
            Host.Run(0.5f);

            // Each server code shows its own message box text, and the player stays out of the
            // room and off the custom room screen.
            Assert.Equal(message, Message);
            Assert.Null(MyGameRoom);
            Assert.False(garage.customRoomUI.gameObject.activeSelf);
        }

        [Fact]
        public void InACustomRoomThePlayerSeesTheSeatsAndWhomToInviteChatsAndLeaves()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-inside");
            CustomLobbyHandler room = CreateRoom(garage, 0);
            GuestClient guest = Guest("inside-guest");
            // This guest stays out of the room, so it is the one user offered for invitation.
            Guest("inside-lobby");
            guest.JoinCustomRoom();
            // The joining guest takes seat index 1, next to the host in a solo room's six-seat
            // row.
            Assert.True(Host.RunUntil(() => room.listSoloPlayers[1].lbName.text == "inside-guest", 5f));

            Assert.Equal(new[] { "room-inside", "inside-guest", "", "", "", "" }, Seats(room.listSoloPlayers));
            // The host key marks the creator's seat.
            Assert.True(room.listSoloPlayers[0].hostKey.activeSelf);
            // A solo room starts on ZEN GARDEN. Team rooms in these tests show CITY.
            Assert.Equal("ZEN GARDEN", room.lbMapName.text);
            Assert.Equal(new[] { "inside-lobby" }, room.contentInvitee.GetComponentsInChildren<InviteCustomRoomItem>().Select(i => i.lbUsername.text));
            room.inputChat.text = "hello";
            room.OnSendChat();
            Host.Run(0.1f);
            // The local chat line carries color markup after the sender's name; the guest receives
            // the plain sender: message form.
            Assert.Contains("room-inside:</color> hello", room.lbMsg.text);
            Assert.Equal("room-inside: hello", guest.lbReply.text);

            // Closing the room takes the player back to the room list, and the room stays on the
            // server with the remaining guest recorded as its creator.
            room.OnCloseCustomGame();
            Host.Run(0.1f);
            Assert.Null(MyGameRoom);
            Assert.True(garage.listCustomRoomUI.gameObject.activeSelf);
            Assert.Equal("inside-guest", Server.FindRoom(guest.GameRoom.Id).StringVar("creator"));
        }

        [Fact]
        public void ClickingASeatOfTheOtherTeamChangesTeamUnlessItIsTaken()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-team");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            // The guest joins the team room and lands in the first seat of team B.
            Guest("team-guest").JoinCustomRoom();
            Assert.True(Host.RunUntil(() => room.teamB[0].lbName.text == "team-guest", 5f));

            // Seat 1 counts as taken and only shows the message. Seat 3 moves the player into team
            // B behind the guest and sets the player's team variable to 1.
            room.OnClickedSeat(1);
            Host.Run(0.1f);
            Assert.Equal("USER HAS ALREADY SIT", Message);
            room.OnClickedSeat(3);
            Host.Run(0.1f);

            Assert.Equal(new[] { "", "", "" }, Seats(room.teamA));
            Assert.Equal(new[] { "team-guest", "room-team", "" }, Seats(room.teamB));
            Assert.Equal(1, OverloadSFS.Instance.SFS.MySelf.GetVariable("team").GetIntValue());
        }

        [Fact]
        public void TheHostsNextMapFollowsTheRoomsMap()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-map");
            CustomLobbyHandler room = CreateRoom(garage, 0);
            // The solo room starts on ZEN GARDEN.
            Assert.Equal("ZEN GARDEN", room.lbMapName.text);

            // Selecting map index 1 changes the label to CITY, while the room's mapId variable
            // stays at 0, and the test checks both.
            room.OnClickedSelectMap(1);
            Host.Run(0.1f);

            Assert.Equal(0, MyGameRoom.GetVariable("mapId").GetIntValue());
            Assert.Equal("CITY", room.lbMapName.text);
        }

        [Fact]
        public void TheHostStartsACustomRoomAndThePlayersGoThroughThePrepareScreenToTheMap()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-start");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            // One guest against the host makes a one-against-one team room, so the start is
            // balanced.
            GuestClient guest = Guest("start-guest");
            guest.JoinCustomRoom();
            Assert.True(Host.RunUntil(() => room.teamB[0].lbName.text == "start-guest", 5f));

            room.OnClickStartGame();
            Assert.True(Host.RunUntil(() => garage.prepareBattleUI.gameObject.activeSelf, 5f));

            // The prepare countdown starts at 15 seconds.
            Assert.Equal("00:15", garage.prepareBattleUI.lbTimeCountdown.text);
            // With one player per team, the room is not marked unbalanced.
            Assert.False(MyGameRoom.GetVariable("teamNoBalance").GetBoolValue());
            RunsToTheMap(garage);
            // The match scene's OverloadUnet reads the UNet server's address from the room.
            Assert.Equal(SfsServer.UnetHost, MyGameRoom.GetVariable("host").GetStringValue());
            Assert.True(MyGameRoom.GetVariable("port").GetIntValue() >= SfsServer.FirstUnetPort);
        }

        [Fact]
        public void StartingACustomRoomAloneIsRefusedForTooFewPlayers()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-alone");
            CustomLobbyHandler room = CreateRoom(garage, 0);

            // A solo room with only the host is refused by the server, and the room stays
            // unstarted.
            room.OnClickStartGame();
            Host.Run(0.5f);

            Assert.Equal("Require at least 2 users to start game", Message);
            Assert.False(MyGameRoom.GetVariable("gameStarted").GetBoolValue());
            Assert.False(garage.prepareBattleUI.gameObject.activeSelf);
        }

        [Fact]
        public void AnUnbalancedStartConfirmedByTheHostStartsWithoutRewards()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-unbalanced");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            // The first guest goes to team B and the second to team A after the host, which makes
            // two against one.
            Guest("unbalanced-b").JoinCustomRoom();
            Guest("unbalanced-a").JoinCustomRoom();
            Assert.True(Host.RunUntil(() => room.teamA[1].lbName.text == "unbalanced-a", 5f));

            room.OnClickStartGame();
            Host.Run(0.5f);
            // An unbalanced start first asks the host, and the room is not started before the
            // answer.
            Assert.Equal("Two teams are not balance, all players can't get EXP and Coin. Continue?", Message);
            Assert.False(MyGameRoom.GetVariable("gameStarted").GetBoolValue());
            // Button 0 confirms, and the room is then started with teamNoBalance set, which is the
            // variable the server's reward rule reads.
            UIManager.messageBox.OnBtnClick(0);

            Assert.True(Host.RunUntil(() => garage.prepareBattleUI.gameObject.activeSelf, 5f));
            Assert.True(MyGameRoom.GetVariable("teamNoBalance").GetBoolValue());
        }

        [Fact]
        public void TheHostsInvitationIsAcceptedAndTheGuestJoinsTheRoom()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-invite");
            // The guest logs in before the room is made, so it already appears among the invitees
            // when the room screen opens.
            GuestClient guest = Guest("invite-guest");
            CustomLobbyHandler room = CreateRoom(garage, 1);

            InviteCustomRoomItem item = room.contentInvitee.GetComponentsInChildren<InviteCustomRoomItem>().Single();
            Assert.Equal("invite-guest", item.lbUsername.text);
            item.OnSendInvite();
            Assert.True(Host.RunUntil(() => guest.Invitations.Count == 1, 5f));
            // The invitation text names the number, the host, the mode and the map of the room.
            Assert.Equal("invitation 1 from room-invite: Team Deatchmatch, CITY", guest.lbInvitation.text);
            guest.AcceptInvitation();

            Assert.True(Host.RunUntil(() => room.teamB[0].lbName.text == "invite-guest", 5f));
            // Once the guest is seated, its invitee entry, found by its name, is gone from the
            // list.
            Assert.Null(room.contentInvitee.transform.Find("invite-guest"));
        }

        [Fact]
        public void AnInvitationReceivedIsListedAndAcceptedWithTheRoomsPassword()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-invited");
            GuestClient inviter = Guest("inviter");
            // The inviter's room is capture mode 2 with the password pw.
            inviter.CreateCustomRoom(2, "pw");
            Host.Run(0.1f);
            inviter.Invite("room-invited");
            // The invitation is kept by the garage, and its count shows on the badge and in the
            // popup line.
            Assert.True(Host.RunUntil(() => garage.dictInvitations.Count == 1, 5f));
            Assert.Equal("1", garage.lbNumInvitation.text);
            Assert.Equal("<color=#00ff00>1</color> Invitation(s)", garage.lbPopupInvitation.text);

            garage.OnClickedInviteList();
            Host.Run(0.1f);
            InviteItem item = garage.inviteListUI.GetComponentsInChildren<InviteItem>().Single();
            Assert.Contains("inviter", item.lbRoomDescription.text);
            Assert.Contains("Capture The Flag", item.lbRoomDescription.text);
            Assert.Contains("DESERT", item.lbRoomDescription.text);
            // Accepting an invitation to a room with a password opens the password input instead
            // of joining at once.
            item.OnClickedOK();
            InviteListUI list = garage.inviteListUI.GetComponent<InviteListUI>();
            Assert.True(item.inputPassEnterRoomUI.activeSelf);
            list.inputPass.text = "pw";
            list.OnClickedJoinRoomPass();

            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f));
            Assert.Equal(inviter.GameRoom.Id, MyGameRoom.Id);
            Assert.Equal("CAPTURE THE FLAG", garage.lbGameMode.text);
        }

        [Fact]
        public void AnInvitationRefusedTellsTheInviterAndLeavesTheList()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-refuser");
            GuestClient inviter = Guest("refused");
            inviter.CreateCustomRoom(1);
            Host.Run(0.1f);
            inviter.Invite("room-refuser");
            Assert.True(Host.RunUntil(() => garage.dictInvitations.Count == 1, 5f));
            garage.OnClickedInviteList();
            Host.Run(0.1f);

            // Declining sends REFUSE back to the inviter, removes the invitation, hides the badge,
            // empties the list and leaves the player outside any room.
            garage.inviteListUI.GetComponentsInChildren<InviteItem>().Single().OnClickedDecline();
            Host.Run(0.1f);

            Assert.Equal("room-refuser replied REFUSE", inviter.lbInvitation.text);
            Assert.Empty(garage.dictInvitations);
            Assert.False(garage.lbNumInvitation.transform.parent.gameObject.activeSelf);
            Assert.Empty(garage.inviteListUI.GetComponentsInChildren<InviteItem>());
            Assert.Null(MyGameRoom);
        }

        [Fact]
        public void AFriendRequestAcceptedMakesTheGuestABuddyAndThePlayerGoesOnline()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-buddy");
            GuestClient guest = Guest("buddy-guest");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            // The same invite button also brings the guest an invitation that it can answer as a
            // friend request.
            room.contentInvitee.GetComponentsInChildren<InviteCustomRoomItem>().Single().OnSendInvite();
            Assert.True(Host.RunUntil(() => guest.Invitations.Count == 1, 5f));

            guest.AcceptAsFriend();
            Host.Run(0.2f);

            Assert.NotNull(OverloadSFS.Instance.SFS.BuddyManager.GetBuddyByName("buddy-guest"));
            // Accepting makes the guest a buddy and puts the player's buddy state online.
            Assert.True(OverloadSFS.Instance.SFS.BuddyManager.MyOnlineState);

            // The next login's buddy list, loaded once at login, holds the buddy.
            OverloadSFS.Instance.ForceBackToLogin();
            // NextGarage runs the login again after the forced return, so the buddy asserts below
            // read a newly loaded list.
            StartTests.NextGarage(garage);
            Assert.NotNull(OverloadSFS.Instance.SFS.BuddyManager.GetBuddyByName("buddy-guest"));
            Assert.True(OverloadSFS.Instance.SFS.BuddyManager.MyOnlineState);
        }

        [Fact]
        public void AFriendRequestFromTheNextGarageIsAnsweredOnce()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-buddy-again");
            // The player is sent back to the login and into a new garage before the request, so an
            // earlier garage may still be listening.
            OverloadSFS.Instance.ForceBackToLogin();
            garage = StartTests.NextGarage(garage);
            GuestClient guest = Guest("buddy-again-guest");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            room.contentInvitee.GetComponentsInChildren<InviteCustomRoomItem>().Single().OnSendInvite();
            Assert.True(Host.RunUntil(() => guest.Invitations.Count == 1, 5f));

            // Only the live garage asks the server for the buddy: a second request would be refused.
            guest.AcceptAsFriend();
            Host.Run(0.2f);

            Assert.NotNull(OverloadSFS.Instance.SFS.BuddyManager.GetBuddyByName("buddy-again-guest"));
            Assert.DoesNotContain(Host.Logs, l => l.Contains("BuddyError"));
        }

        [Fact]
        public void AfterADropTheNextGarageRejoinsTheRoomButNotOnceLeft()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-rejoin");
            CreateRoom(garage, 1);
            GuestClient mate = Guest("rejoin-mate");
            // The mate's object survives scene loads, so it stays in the room while the player's
            // garage reloads.
            Object.DontDestroyOnLoad(mate);
            mate.JoinCustomRoom();
            Host.Run(0.2f);

            // The kick drops the player without leaving the room, then button 0 dismisses the kick
            // message before the next garage starts.
            Server.Kick("room-rejoin", "kick");
            Host.Run(0.1f);
            UIManager.messageBox.OnBtnClick(0);
            // The new garage rejoins the room it was in before the drop, with the player back in
            // team A and the mate in team B.
            garage = StartTests.NextGarage(garage);
            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f), string.Join("\n", Host.Logs));
            Assert.Equal("TEAM DEATHMATCH", garage.lbGameMode.text);
            Assert.Equal(new[] { "room-rejoin", "rejoin-mate" }, new[] { garage.customRoomUI.teamA[0].lbName.text, garage.customRoomUI.teamB[0].lbName.text });

            // Leaving the room on purpose before the second kick means that the next garage, given
            // a second, rejoins nothing.
            garage.customRoomUI.OnCloseCustomGame();
            Host.Run(0.2f);
            Server.Kick("room-rejoin", "kick");
            Host.Run(0.1f);
            UIManager.messageBox.OnBtnClick(0);
            StartTests.NextGarage(garage);
            Host.Run(1f);
            Assert.Null(MyGameRoom);
        }

        [Fact]
        public void ThePrepareScreenShowsTheTeamTheCountdownChatAndAsksBeforeQuitting()
        {
            GarageSceneController garage = TestHost.StartInGarage("room-prepare");
            CustomLobbyHandler room = CreateRoom(garage, 1);
            // The join order makes two against two: b1 and b2 in team B, the mate next to the host
            // in team A.
            Guest("prep-b1").JoinCustomRoom();
            GuestClient mate = Guest("prep-mate");
            mate.JoinCustomRoom();
            Guest("prep-b2").JoinCustomRoom();
            Assert.True(Host.RunUntil(() => room.teamB[1].lbName.text == "prep-b2", 5f));
            room.OnClickStartGame();
            Assert.True(Host.RunUntil(() => garage.prepareBattleUI.gameObject.activeSelf, 5f));
            PrepareBattleUI prepare = garage.prepareBattleUI;
            // After 2.1 seconds the 15-second countdown reads 00:13.
            Host.Run(2.1f);

            // The prepare screen lists only the player's own team, host first.
            Assert.Equal(new[] { "room-prepare", "prep-mate" }, prepare.teamSlots.Take(2).Select(s => s.lbNickname.text));
            Assert.True(prepare.bgTeamA.activeSelf);
            Assert.Equal("00:13", prepare.lbTimeCountdown.text);
            // The mate leaving hides its slot within about a second.
            mate.Leave();
            Host.Run(1.1f);
            Assert.False(prepare.teamSlots[1].gameObject.activeSelf);
            prepare.inputChat.text = "gl";
            prepare.OnSendChat();
            Host.Run(0.1f);
            Assert.Contains("room-prepare:</color> gl", prepare.lbMsgContent.text);

            // Leaving the prepare screen asks first; button 0 confirms, and the player leaves the
            // room and the screen closes.
            prepare.OnClickedBackPrepareBattleUI();
            Assert.Equal("Are you sure to quit match?", Message);
            UIManager.messageBox.OnBtnClick(0);
            Host.Run(0.1f);
            Assert.Null(MyGameRoom);
            Assert.False(prepare.gameObject.activeSelf);
        }
    }
}
