// Stand-in for the Prime31 Twitter plugin (TwitterCombo, TwitterManager): no Twitter account here.
// Calls are accepted and logged; nobody is logged in, and the login dialog answers with a failure.
using System;

namespace Prime31
{
	public static class TwitterCombo
	{
		public static void init(string consumerKey, string consumerSecret)
		{
			UnityEngine.Debug.Log("Twitter: init");
		}

		public static bool isLoggedIn()
		{
			return false;
		}

		public static void showLoginDialog()
		{
			UnityEngine.Debug.Log("Twitter: login dialog, no account available");
			if (TwitterManager.loginFailedEvent != null)
				TwitterManager.loginFailedEvent("no Twitter account on this device");
		}

		public static void postStatusUpdate(string status)
		{
			UnityEngine.Debug.Log("Twitter: status update not posted: " + status);
		}

		public static void postStatusUpdate(string status, string imagePath)
		{
			postStatusUpdate(status);
		}
	}

	public static class TwitterManager
	{
		public static Action<string> loginSucceededEvent;
		public static Action<string> loginFailedEvent;
		public static Action<object> requestDidFinishEvent;
		public static Action<string> requestDidFailEvent;
		public static Action<bool> tweetSheetCompletedEvent;
	}
}
