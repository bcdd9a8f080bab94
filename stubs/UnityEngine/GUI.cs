// Stand-in for UnityEngine's immediate-mode GUI (Unity is not available here): inert; OnGUI is
// never called by the Host, so these draw nothing and report no clicks.
namespace UnityEngine
{
	public class GUI
	{
		/// <summary>
		/// This is a blank skin whose label style holds only default values, shared for the whole
		/// run, unlike the built-in skin that Unity supplies.
		/// </summary>
		public static GUISkin skin { get; set; } = new GUISkin();

		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect, string text, string style) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { }
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent(string text) { this.text = text; }
	}

	public sealed class GUISkin
	{
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
