// Stand-in for UnityEngine.SceneManagement (Unity is not available here): scenes are the host's
// table (Host.RegisterScene); a load is applied at the start of the next Host.Step.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		/// <summary>
		/// In Unity isLoaded reports whether the scene is actually loaded. In this stub, any Scene
		/// value with a non-empty name counts as loaded.
		/// </summary>
		public bool isLoaded { get { return !string.IsNullOrEmpty(name); } }
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene { name = Host.ActiveSceneName, buildIndex = Host.SceneIndex(Host.ActiveSceneName) };
		}

		public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			return Host.RequestLoad(sceneName, op) ? op : null;
		}

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded == null) return;
			foreach (UnityAction<Scene, LoadSceneMode> a in sceneLoaded.GetInvocationList())
			{
				try
				{
					a(scene, mode);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void ClearEvents() { sceneLoaded = null; }
	}
}
