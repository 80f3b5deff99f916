// Stand-in for the Prime31 Facebook plugin (Facebook, FacebookCombo, FacebookAndroid, FacebookManager):
// no Facebook service here. Sign-in accepts one local player, who has no friends. The player's id
// and name come from the environment variables FACEBOOK_PLAYER_ID and FACEBOOK_PLAYER_NAME
// (defaults "100000000000100" and "Local Player"). The session is kept in the PlayerPrefs key
// "FacebookStandInSession" as the native SDK keeps its own, and only read permissions are granted.
// Graph requests answer with that player for "me" and with empty lists for anything else; feed,
// share and app-request dialogs and requests for publish permission answer as cancelled; app
// events are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }
	public enum FacebookSessionLoginBehavior { SSO_ONLY }
	public enum FacebookSessionDefaultAudience { EVERYONE }

	public static class FacebookManager
	{
		public static Action sessionOpenedEvent;
		public static Action<P31Error> loginFailedEvent;
		public static Action reauthorizationSucceededEvent;
		public static Action<P31Error> reauthorizationFailedEvent;
		public static Action<object> graphRequestCompletedEvent;
		public static Action<P31Error> graphRequestFailedEvent;
		public static Action<string> dialogCompletedWithUrlEvent;
	}

	public static class FacebookAndroid
	{
		public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
		{
		}
	}

	public static class FacebookCombo
	{
		const string kSessionKey = "FacebookStandInSession";

		internal static string PlayerId()
		{
			return Environment.GetEnvironmentVariable("FACEBOOK_PLAYER_ID") ?? "100000000000100";
		}

		internal static string PlayerName()
		{
			return Environment.GetEnvironmentVariable("FACEBOOK_PLAYER_NAME") ?? "Local Player";
		}

		public static void init()
		{
			Debug.Log("Facebook: init");
		}

		public static bool isSessionValid()
		{
			return PlayerPrefs.GetString(kSessionKey) == PlayerId();
		}

		public static string getAccessToken()
		{
			return isSessionValid() ? "local-session-" + PlayerId() : null;
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			Debug.Log("Facebook: login of the local player " + PlayerId());
			PlayerPrefs.SetString(kSessionKey, PlayerId());
			PlayerPrefs.Save();
			if (FacebookManager.sessionOpenedEvent != null)
				FacebookManager.sessionOpenedEvent();
		}

		public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
		{
			Debug.Log("Facebook: publish permission dialog cancelled");
			if (FacebookManager.reauthorizationFailedEvent != null)
				FacebookManager.reauthorizationFailedEvent(new P31Error("publish permission not granted", 2));
		}

		public static void logout()
		{
			PlayerPrefs.DeleteKey(kSessionKey);
			PlayerPrefs.Save();
		}

		public static void showDialog(string dialogType, Dictionary<string, string> parameters)
		{
			Debug.Log("Facebook: " + dialogType + " dialog cancelled");
			if (FacebookManager.dialogCompletedWithUrlEvent != null)
				FacebookManager.dialogCompletedWithUrlEvent("fbconnect://cancel");
		}

		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			Debug.Log("Facebook: share dialog cancelled");
		}

		public static void logEvent(string eventName, Dictionary<string, object> parameters)
		{
			Debug.Log("Facebook app event: " + eventName + (parameters == null ? string.Empty : " " + Json.encode(parameters)));
		}

		public static string getAppLaunchUrl()
		{
			return string.Empty;
		}
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public string accessToken;
		public string appAccessToken;

		public void graphRequest(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.GET, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		/// <summary>
		/// "me" (with any fields) gives the local player, "me/permissions" the granted read
		/// permissions, and every other path an empty "data" list.
		/// </summary>
		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook graph request: " + verb + " " + path);
			if (!FacebookCombo.isSessionValid())
			{
				completionHandler("no open session", null);
				return;
			}

			Dictionary<string, object> result = new Dictionary<string, object>();
			if (path == "me" || path.StartsWith("me?"))
			{
				string name = FacebookCombo.PlayerName();
				int space = name.IndexOf(' ');
				result.Add("id", FacebookCombo.PlayerId());
				result.Add("name", name);
				result.Add("first_name", space < 0 ? name : name.Substring(0, space));
				result.Add("last_name", space < 0 ? string.Empty : name.Substring(space + 1));
				result.Add("gender", null);
				result.Add("locale", null);
				result.Add("timezone", 0L);
			}
			else if (path == "me/permissions")
			{
				List<object> granted = new List<object>();
				foreach (string permission in new string[] { "public_profile", "user_friends" })
					granted.Add(new Dictionary<string, object> { { "permission", permission }, { "status", "granted" } });
				result.Add("data", granted);
			}
			else
			{
				result.Add("data", new List<object>());
			}
			completionHandler(null, result);
		}

		public void postMessage(string message, Action<string, object> completionHandler)
		{
			completionHandler("publish permission not granted", null);
		}

		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			completionHandler("publish permission not granted", null);
		}

		public void postImage(string imageUrl, string message, Action<string, object> completionHandler)
		{
			completionHandler("publish permission not granted", null);
		}

		public void tagFriendsToPhoto(string photoId, string friendIds, Action<string, object> completionHandler)
		{
			completionHandler("publish permission not granted", null);
		}
	}
}
