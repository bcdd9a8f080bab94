// Stand-in for UnityEngine.Debug (Unity is not available here): log lines go to Host.Logs
// ("[I] ", "[W] ", "[E] ") and, when Host.Echo is set, to stderr.
using System;

namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message) { Host.Log("[I] ", Text(message)); }
		/// <summary>
		/// The context is dropped here; in Unity it only links the log entry to that object in the
		/// Editor console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Host.Log("[W] ", Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Host.Log("[E] ", Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Host.Log("[E] ", exception.ToString()); }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
