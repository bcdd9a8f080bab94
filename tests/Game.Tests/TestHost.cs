// Starts the program as the host does, once per test: a clean engine, the example's scene tables,
// and the login scene with a guest uid of the test's own.
using System;
using System.Collections.Generic;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestHost
    {
        public static void StartClient(string uid)
        {
            Host.Reset();
            // GlobalData's by-name cache outlives the engine reset; a new process would start empty.
            ((Dictionary<string, GameObject>)typeof(GlobalData)
                .GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Scenes.Uid = uid;
            Program.Start(SceneName.Login);
        }

        /// <summary>Logs a guest in and runs until the garage shows the profile.</summary>
        public static GarageSceneController StartInGarage(string uid)
        {
            StartClient(uid);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Garage
                && GarageSceneController.Instance != null
                && GarageSceneController.Instance.playerPropComp.lbCoin.text != string.Empty, 20f),
                "the garage did not open: " + string.Join("\n", Host.Logs));
            return GarageSceneController.Instance;
        }

        public static StandInServer.Profile Profile(string uid)
        {
            return StandInServer.SfsServer.Find(9933).Profiles[uid];
        }
    }
}
