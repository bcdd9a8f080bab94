// The host's part: plays Unity's role for the game's scripts. It registers the scene tables,
// loads the first scene, runs the frame loop, and reads typed commands on stdin that stand for a
// player's clicks (see README.md).
//   dotnet run --project example                 the client, from the login scene
//   dotnet run --project example -- -uid <uid>   the same, logging in as another guest
//   -log                                          also prints the game's Debug log to stderr
using System;
using System.IO;
using UnityEngine;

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
            Start(SceneName.Login);
            Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Commands.Execute(line, Console.Out);
            }
            return 0;
        }

        /// <summary>Registers the scene tables and loads the first scene, as Unity does at start.</summary>
        public static void Start(string firstScene)
        {
            Scenes.Register();
            // The stand-in server keeps the game's clock, and goes with everything else on a reset.
            StandInServer.SfsServer.Clock = () => Time.time;
            Host.OnReset -= StandInServer.SfsServer.ResetAll;
            Host.OnReset += StandInServer.SfsServer.ResetAll;
            UnityEngine.SceneManagement.SceneManager.LoadScene(firstScene);
            Host.Run(3f);
        }
    }
}
