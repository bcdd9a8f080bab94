// The dedicated match server: scene_server_only started headless with the game server's command
// line (-port -room -pass -sec), as example/Program.cs starts it. The command line is the process's:
// each test stands for a process started with its own arguments.
using System;
using System.Reflection;
using Example;
using Sfs2X;
using Sfs2X.Requests;
using StandInServer;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes an instance for each test and calls Dispose afterwards, so each test's changes
    /// to static state are undone before the next test.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// The private static field of Environment that holds the arguments; each test writes its
        /// own command line into it.
        /// </summary>
        static readonly FieldInfo commandLine = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Taken when the instance is made, before the test starts the server, so Dispose can put
        /// back the real arguments and the game's timing values.
        /// </summary>
        readonly string[] processArgs = Environment.GetCommandLineArgs();
        readonly int gameTime = GameLogic.GameTime, quitTime = GameLogic.RequireTimeToQuitGame;

        public void Dispose()
        {
            // Puts back every static value a server start can change: the arguments, the two
            // timings, gravity, the headless and no-reward flags and the config manager. The host
            // is reset last.
            commandLine.SetValue(null, processArgs);
            GameLogic.GameTime = gameTime;
            GameLogic.RequireTimeToQuitGame = quitTime;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            OverloadSFS.isServerHeadless = false;
            SFSUnetConnector.nonReward = false;
            SGConfigManager.Instance = new SGConfigManager();
            Host.Reset();
        }

        /// <summary>A clean engine and stand-in server; openRoom may make the game room the server is started for.</summary>
        static void StartServer(string[] args, Action<SfsServer> openRoom = null)
        {
            Host.Reset();
            SfsServer.ResetAll();
            SGConfigManager.Instance = new SGConfigManager();
            openRoom?.Invoke(SfsServer.GetOrStart(9933));
            commandLine.SetValue(null, args);
            Host.Headless = true;
            Program.Start(Scenes.ServerOnly);
        }

        static string[] Args(string room, int port) { return new[] { "Example", "-port", port.ToString(), "-room", room, "-pass", "pw", "-sec", SfsServer.MatchServerSecret }; }

        [Fact]
        public void ServerLogsInJoinsItsRoomListensAndQuitsWhenTheLastPlayerLeaves()
        {
            StartServer(Args("Match1", 7801));

            Assert.True(Host.RunUntil(() => NetworkServer.active, 10f), string.Join("\n", Host.Logs));
            Assert.Equal(7801, NetworkServer.listenPort);
            Assert.Equal(SGConfigManager.configCharacter.Records.Count, NetworkManager.singleton.spawnPrefabs.Count);
            ServerRoom room = SfsServer.Find(9933).FindRoom("Match1");
            // The match server joins its room as its only spectator, named from the room and port.
            Assert.Equal("Match1_7801", Assert.Single(room.Spectators).Name);

            // A plain SmartFox client plays the one player; its login and join pass the room
            // password.
            SmartFox guest = new SmartFox();
            guest.Connect("127.0.0.1", 9933);
            guest.ProcessEvents();
            guest.Send(new LoginRequest("server-guest", "", "BaseExample"));
            guest.Send(new JoinRoomRequest("Match1", "pw"));
            Host.Run(2f);
            Assert.False(Host.QuitRequested);
            Assert.DoesNotContain(Host.Logs, l => l.StartsWith("[E]"));

            guest.Send(new LeaveRoomRequest());
            // When the last player leaves, the server asks to quit and the room is removed.
            Assert.True(Host.RunUntil(() => Host.QuitRequested, 3f));
            Assert.True(room.Removed);
        }

        [Fact]
        public void ServerQuitsWithoutLoggingInWhenAnArgumentHasNoValue()
        {
            StartServer("Example -port 7802 -room Match2 -pass pw -sec".Split(' '));

            Assert.True(Host.QuitRequested);
            Assert.Contains(Host.Logs, l => l.StartsWith("[E] Cannot parse command line args"));
            Assert.Null(SfsServer.Find(9933));
            Assert.False(NetworkServer.active);
        }

        [Fact]
        public void GetConfigsAnswerFillsTheServersPropertyArraysFromTheDataFiles()
        {
            StartServer(Args("Match3", 7803));
            Assert.True(Host.RunUntil(() => NetworkServer.active, 10f), string.Join("\n", Host.Logs));

            SGConfigManager configs = SGConfigManager.Instance;
            Assert.Equal(SGConfigManager.configGun.Records.Count, configs.gunProps.Length);
            Assert.Equal(SGConfigManager.configGun.Records[0].name, configs.gunProps[0].name);
            // followTarget is a string in the data file and a bool in the property array.
            Assert.Equal(bool.Parse(SGConfigManager.configGun.Records[0].followTarget), configs.gunProps[0].followTarget);
            Assert.Equal(SGConfigManager.configStats.Records.Count, configs.statProps.Length);
            Assert.Equal(SGConfigManager.configStats.Records[1].maxHP, (int)configs.statProps[1].maxHP);
            Assert.Equal(SGConfigManager.configItem.Records.Count, configs.itemProps.Length);
            Assert.Equal(SGConfigManager.configItem.Records[0].hpRestore, (int)configs.itemProps[0].hpRestore);
            Assert.Equal(SGConfigManager.configSpecialSkill.Records.Count, configs.specialSkillProps.Length);
            Assert.Equal(SGConfigManager.configSpecialSkill.Records[0].name, configs.specialSkillProps[0].name);
            Assert.True(configs.configCapturePoint.timeRequireCapture > 0f);
        }

        [Theory]
        [InlineData(0, GameMode.TeamDeathMatch, "PlayersSpawnPos")]
        [InlineData(1, GameMode.CaptureThePoint, "CapturePoint")]
        [InlineData(2, GameMode.SoloDeathMatch, "ColosseumTrap")]
        public void ModeAndMapPiecesComeFromTheRoomsMapId(int mapId, GameMode mode, string piece)
        {
            StartServer(Args("Match4", 7804), server =>
            {
                // Opens the match room with the theory's mapId before the server logs in, and sets
                // the game time, quit time and unbalanced flag that the server copies into its own
                // state.
                ServerRoom room = server.OpenMatchRoom("Match4", "pw", 7804, mapId);
                server.SetRoomVars(room, "gameTime", 240, "quitTime", 30, "teamNoBalance", true);
            });
            Assert.True(Host.RunUntil(() => NetworkServer.active, 10f), string.Join("\n", Host.Logs));

            Assert.Equal(mode, MainGameObserver.gameMode);
            Assert.Equal(((MapName)mapId).ToString(), SFSUnetConnector.mapName);
            Assert.NotNull(GameObject.Find(piece));
            Assert.NotNull(GameObject.Find("ItemRespawnPos"));
            Host.Run(0.1f);
            // Team A has three spawn positions in the team modes and none in the solo mode.
            Assert.Equal(mode == GameMode.SoloDeathMatch ? 0 : 3, MainGameObserver.Instance.listPosTeamA.Count);
            Assert.DoesNotContain(Host.Logs, l => l.StartsWith("[E]"));
            Assert.Equal(240, GameLogic.GameTime);
            Assert.Equal(30, GameLogic.RequireTimeToQuitGame);
            Assert.True(SFSUnetConnector.nonReward);
        }
    }
}
