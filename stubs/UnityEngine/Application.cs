// Stand-in for UnityEngine's Application, Screen, SystemInfo, QualitySettings, RenderSettings and
// Input (Unity is not available here): plain values; Quit tells the host (Host.QuitRequested).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void Quit()
		{
			if (Host.QuitRequested) return;
			Host.QuitRequested = true;
			Host.CallAllActive("OnApplicationQuit", null);
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public class SystemInfo
	{
		// Null on a headless server (Host.Headless), as the dedicated match server runs
		public static GraphicsDeviceType graphicsDeviceType { get { return Host.Headless ? GraphicsDeviceType.Null : GraphicsDeviceType.OpenGLCore; } }
	}

	public class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	public enum KeyCode
	{
		None = 0,
		C = 99,
		E = 101,
		J = 106,
		K = 107,
		L = 108,
		Q = 113
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}
}
