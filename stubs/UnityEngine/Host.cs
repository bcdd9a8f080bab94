// Stand-in-only class (Unity is not available here): the host's handle on the engine stand-in.
// It plays the Unity player's part: scene and prefab tables, the frame loop that calls the
// scripts' messages in Unity's order, coroutines, Invoke timers, deferred destroys and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		// Fixed duration of one frame (seconds of game time per Step).
		public static float FrameTime = 0.02f;

		// When true, every Debug.Log* line is also written to stderr.
		public static bool Echo;

		// Every Debug.Log* line, prefixed "[I] ", "[W] " or "[E] ".
		public static readonly List<string> Logs = new List<string>();

		// True for the dedicated match server: SystemInfo.graphicsDeviceType is then Null.
		public static bool Headless;

		// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		// Called once per frame, before Update (stand-ins that tick: tweens, MEC timing, ...).
		public static event Action OnFrame;

		// Called by Reset, so that stand-ins can clear their static state.
		public static event Action OnReset;

		static bool s_InStep;
		static double s_Time, s_UnscaledTime, s_FixedTime;
		static int s_FixedCount;

		// One frame in Unity's order: pending scene load, Start, FixedUpdate (as fixed time allows),
		// frame hooks, Invoke timers and coroutines, Update, LateUpdate, end-of-frame coroutines, destroys.
		public static void Step()
		{
			if (s_InStep) throw new InvalidOperationException("Host.Step cannot run inside a frame.");
			s_InStep = true;
			try
			{
				Time.frameCount++;
				Time.unscaledDeltaTime = FrameTime;
				s_UnscaledTime += FrameTime;
				Time.unscaledTime = (float)s_UnscaledTime;
				Time.deltaTime = FrameTime * Time.timeScale;
				s_Time += Time.deltaTime;
				Time.time = (float)s_Time;

				ProcessSceneLoads();
				RunStarts();

				float delta = Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && s_FixedTime + Time.fixedDeltaTime <= s_Time + 1E-6)
				{
					s_FixedTime += Time.fixedDeltaTime;
					Time.fixedTime = (float)s_FixedTime;
					Time.deltaTime = Time.fixedDeltaTime;
					CallAll("FixedUpdate");
					s_FixedCount++;
					RunCoroutines(Phase.Fixed);
				}
				Time.deltaTime = delta;

				if (OnFrame != null)
					foreach (Action a in OnFrame.GetInvocationList()) Guard(a);
				RunInvokes();
				RunCoroutines(Phase.Normal);
				RunStarts();
				CallAll("Update");
				CallAll("LateUpdate");
				RunCoroutines(Phase.EndOfFrame);
				RunDestroys();
			}
			finally
			{
				s_InStep = false;
			}
		}

		// Runs frames for the given game time.
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1E-4);
			for (int i = 0; i < frames; i++) Step();
		}

		// Runs frames until the condition holds (true) or maxSeconds of game time passed (false).
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			double end = s_UnscaledTime + maxSeconds;
			while (true)
			{
				if (condition()) return true;
				if (s_UnscaledTime >= end - 1E-6) return false;
				Step();
			}
		}

		// The application goes to the background (true) or comes back (false): OnApplicationPause.
		public static void Pause(bool paused)
		{
			CallAllActive("OnApplicationPause", paused);
		}

		// Destroys every object (DontDestroyOnLoad ones too, without messages) and clears the scene
		// and prefab tables, PlayerPrefs, the log, the clock and the stand-ins' static state.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_TimedDestroys.Clear();
			s_Frames.Clear();
			s_Scenes.Clear();
			s_SceneOrder.Clear();
			s_PendingScene = null;
			s_AsyncLoads.Clear();
			s_ActiveScene = null;
			s_PrefabBuilders.Clear();
			s_AssetBuilders.Clear();
			s_Assets.Clear();
			Logs.Clear();
			PlayerPrefs.DeleteAll();
			QuitRequested = false;
			Headless = false;
			s_Time = s_UnscaledTime = s_FixedTime = 0;
			s_FixedCount = 0;
			Time.ResetClock();
			UnityEngine.SceneManagement.SceneManager.ClearEvents();
			if (OnReset != null)
				foreach (Action a in OnReset.GetInvocationList()) Guard(a);
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Log(string prefix, string message)
		{
			string line = prefix + message;
			Logs.Add(line);
			if (Echo) Console.Error.WriteLine(line);
		}
	}
}
