// Stand-in for the Apsalar analytics plugin: no analytics service here; events are accepted and logged.
using System.Collections.Generic;

public static class Apsalar
{
	public static void SendEvent(string eventName)
	{
		UnityEngine.Debug.Log("Apsalar event: " + eventName);
	}

	public static void SendEvent(Dictionary<string, object> parameters, string eventName)
	{
		SendEvent(eventName + " " + MiniJSON.Json.Serialize(parameters));
	}
}
