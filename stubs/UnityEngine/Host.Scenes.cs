// Stand-in-only runtime (Unity is not available here): the scene table and scene loading
// (destroy what is not DontDestroyOnLoad, build the named scene, OnLevelWasLoaded, sceneLoaded).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly List<AsyncOperation> s_AsyncLoads = new List<AsyncOperation>();
		static string s_PendingScene;
		static string s_ActiveScene;

		// SceneManager.LoadScene(name) builds the scene with this (see CONTRACT: Host API).
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		internal static string ActiveSceneName { get { return s_ActiveScene ?? ""; } }

		internal static int SceneIndex(string name) { return s_SceneOrder.IndexOf(name); }

		internal static bool RequestLoad(string name, AsyncOperation op)
		{
			if (!s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			if (op == null) s_PendingScene = name;
			else
			{
				op.m_SceneName = name;
				s_AsyncLoads.Add(op);
			}
			return true;
		}

		static void ProcessSceneLoads()
		{
			if (s_PendingScene != null)
			{
				string name = s_PendingScene;
				s_PendingScene = null;
				LoadNow(name);
			}
			foreach (AsyncOperation op in s_AsyncLoads.ToArray())
			{
				// Progress here rises by a fixed 0.3 per frame whatever the scene holds, where
				// Unity's reflects the actual loading; as in Unity, it holds at 0.9 until
				// allowSceneActivation.
				if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
				else if (op.allowSceneActivation)
				{
					s_AsyncLoads.Remove(op);
					LoadNow(op.m_SceneName);
					op.Complete();
				}
			}
		}

		static void LoadNow(string name)
		{
			foreach (GameObject go in SceneObjects())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_ActiveScene = name;
			Build<object>(() => { s_Scenes[name](); return null; }, false);
			CallAllActive("OnLevelWasLoaded", SceneIndex(name));
			SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
		}
	}
}
