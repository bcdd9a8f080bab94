// The host's part: plays Unity's role for the game's scripts. It registers the scene tables,
// loads the first scene, runs the frame loop, and reads typed commands on stdin that stand for a
// player's clicks (see README.md).
//   dotnet run --project example                 the client, from the login scene
//   dotnet run --project example -- -uid <uid>   the same, logging in as another guest
//   dotnet run --project example -- -offline     the garage offline (practice only), connecting nothing
//   -log                                          also prints the game's Debug log to stderr
//   dotnet run --project example -- -port <port> -room <room> -pass <password> -sec <secret>
//                                                 the dedicated match server (scene_server_only)
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-uid") Scenes.Uid = args[i + 1];
            }
            Host.Echo = Array.IndexOf(args, "-log") >= 0;
            Scenes.Offline = Array.IndexOf(args, "-offline") >= 0;
            if (Array.TrueForAll(new[] { "-port", "-room", "-pass", "-sec" }, a => Array.IndexOf(args, a) >= 0))
                return RunServer(args);
            Start(SceneName.Login);
            if (Scenes.Offline)
            {
                // The login screen's offline choice: the garage without a connection.
                SGSceneManager.LoadLevel(SceneName.Garage);
                Host.Run(3f);
            }
            Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Commands.Execute(line, Console.Out);
            }
            return 0;
        }

        /// <summary>
        /// The dedicated match server, started as the game's server starts it: a headless player
        /// (SystemInfo.graphicsDeviceType Null) from scene_server_only, whose SFSUnetConnector reads the
        /// command line. It runs in real time until the game's code calls Application.Quit. Typed
        /// commands work as for the client; "guest &lt;uid&gt; join|leave" lets a player of the
        /// stand-in SmartFox server join or leave the match room.
        /// </summary>
        static int RunServer(string[] args)
        {
            Host.Headless = true;
            Start(Scenes.ServerOnly);
            Host.RunUntil(() => NetworkServer.active || Host.QuitRequested, 10f);
            Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
                + (NetworkServer.active ? ", listening on port " + NetworkServer.listenPort : ""));
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() => { string typed; while ((typed = Console.ReadLine()) != null) lines.Add(typed); }) { IsBackground = true }.Start();
            while (!Host.QuitRequested)
            {
                if (!lines.TryTake(out string line, (int)(Host.FrameTime * 1000))) Host.Step();
                else if (line.Trim() == "quit") break;
                else if (line.TrimStart().StartsWith("guest ")) Scenes.Guest(line, Arg(args, "-room"), Arg(args, "-pass"), Console.Out);
                else Commands.Execute(line, Console.Out);
            }
            Console.WriteLine(Host.QuitRequested ? "the server quit" : "stopped");
            return 0;
        }

        static string Arg(string[] args, string name)
        {
            int i = Array.IndexOf(args, name);
            return i + 1 < args.Length ? args[i + 1] : "";
        }

        /// <summary>Registers the scene tables and loads the first scene, as Unity does at start.</summary>
        public static void Start(string firstScene)
        {
            Scenes.Register();
            // The stand-in server keeps the game's clock, and goes with everything else on a reset.
            StandInServer.SfsServer.Clock = () => Time.time;
            Host.OnReset -= StandInServer.SfsServer.ResetAll;
            Host.OnReset += StandInServer.SfsServer.ResetAll;
            // The client's online match runs its server in this process (MatchHost).
            if (firstScene != Scenes.ServerOnly) MatchHost.Install();
            UnityEngine.SceneManagement.SceneManager.LoadScene(firstScene);
            Host.Run(3f);
        }
    }
}
