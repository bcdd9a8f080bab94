// The dedicated match server's scene, scene_server_only: the NetworkManager (OverloadUnet, on the
// object tagged "Unet", made first), the SmartFox client (OverloadSFS), the connector that reads the
// command line and runs the server (SFSUnetConnector), and the match observer (MainGameObserver).
// As in a built UNet scene, the observer's networked object stays disabled until the server spawns
// the scene's objects (NetworkServer.SpawnObjects in StartServer); its Start then runs as the server's.
// The map pieces it loads are prefabs (Prefabs.Online.cs).
using System;
using System.Collections.Generic;
using System.IO;
using Sfs2X;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Networking;

namespace Example
{
    public static partial class Scenes
    {
        public const string ServerOnly = "scene_server_only";

        static partial void RegisterServerScene()
        {
            Host.RegisterScene(ServerOnly, BuildServerOnly);
        }

        static void BuildServerOnly()
        {
            GameObject unet = Obj("NetworkManager");
            unet.tag = "Unet";
            unet.AddComponent<OverloadUnet>();
            Obj("OverloadSFS").AddComponent<OverloadSFS>();
            Obj("SFSUnetConnector").AddComponent<SFSUnetConnector>();
            GameObject observer = Obj("MainGameObserver");
            observer.AddComponent<NetworkIdentity>();
            observer.AddComponent<MainGameObserver>();
            observer.SetActive(false);
        }

        /// <summary>
        /// The server command's stand-in for a player of this stand-in SmartFox server:
        /// "guest &lt;uid&gt; join" logs the guest in and joins the match room with its password,
        /// "guest &lt;uid&gt; leave" leaves it. Then the game runs for a moment, or until it quits.
        /// </summary>
        public static void Guest(string line, string room, string pass, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 3 || (words[2] != "join" && words[2] != "leave"))
            {
                output.WriteLine("usage: guest <uid> join|leave");
                return;
            }
            if (!guests.TryGetValue(words[1], out SmartFox sfs)) guests[words[1]] = sfs = new SmartFox();
            if (words[2] == "join")
            {
                sfs.Connect("127.0.0.1", 9933);
                sfs.ProcessEvents();
                sfs.Send(new LoginRequest(words[1], "", "BaseExample"));
                sfs.Send(new JoinRoomRequest(room, pass));
            }
            else sfs.Send(new LeaveRoomRequest());
            sfs.ProcessEvents();
            output.WriteLine(words[1] + (sfs.LastJoinedRoom != null ? " is in " + sfs.LastJoinedRoom.Name : " is in no room"));
            Host.RunUntil(() => Host.QuitRequested, 2f);
        }

        static readonly Dictionary<string, SmartFox> guests = new Dictionary<string, SmartFox>();
    }
}
