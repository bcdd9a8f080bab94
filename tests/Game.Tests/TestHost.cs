// Starts the program as the host does, once per test: a clean engine, the example's scene tables,
// and the login scene with a guest uid of the test's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestHost
    {
        // The game's static fields as a new process has them, taken before any test runs.
        static Dictionary<FieldInfo, object> fresh;

        [ModuleInitializer]
        internal static void TakeFreshStatics()
        {
            fresh = typeof(GlobalData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral)
                .ToDictionary(f => f, f => f.GetValue(null) is ICollection c && c.Count > 0 ? null : f.GetValue(null));
        }

        /// <summary>
        /// The game's statics outlive the engine reset (GlobalData's cache, static events, the chosen
        /// car...): each test starts from what a new process holds.
        /// </summary>
        static void RestoreStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> f in fresh)
            {
                if (f.Value is IDictionary d) d.Clear();
                else if (f.Value is IList l && !(f.Value is Array)) l.Clear();
                if (!f.Key.IsInitOnly && (f.Value != null || !(f.Key.GetValue(null) is ICollection c) || c.Count == 0)) f.Key.SetValue(null, f.Value);
            }
        }

        public static void StartClient(string uid)
        {
            Host.Reset();
            RestoreStatics();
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
