// Stand-in for the Facebook SDK (not available here): app events are not sent anywhere.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class AppEventName
	{
		public const string AchievedLevel = "fb_mobile_level_achieved";
	}

	public static class FB
	{
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
	}
}
