// Stand-in for the Prime31 Flurry analytics plugin (FlurryAnalytics): no analytics service here;
// sessions and events are accepted and logged.
using System.Collections.Generic;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			UnityEngine.Debug.Log("Flurry: session started");
		}

		public static void logEvent(string eventName, bool isTimed)
		{
			UnityEngine.Debug.Log("Flurry event: " + eventName + (isTimed ? " (timed)" : string.Empty));
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			logEvent(eventName + " " + Json.encode(parameters), isTimed);
		}

		public static void endTimedEvent(string eventName)
		{
			UnityEngine.Debug.Log("Flurry timed event ended: " + eventName);
		}

		public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
		{
			endTimedEvent(eventName + " " + Json.encode(parameters));
		}
	}
}
