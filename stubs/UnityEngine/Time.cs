// Stand-in for UnityEngine.Time (Unity is not available here): the clock that Host.Step advances
// by Host.FrameTime each frame (scaled by timeScale).
namespace UnityEngine
{
	public class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void ResetClock()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
