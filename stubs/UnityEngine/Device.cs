// Stand-in for the Unity engine (UnityEngine.dll): Screen, Input and SystemInfo of one portrait phone
// (640x1136, 326 dpi, no touches; the host presses a key, turns or shakes it), Handheld, Social (no sign-in), Physics (no colliders hit),
// and the immediate-mode GUI, GL and Event members the game's code names.
using System;

namespace UnityEngine
{
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape = 27, A = 97 }

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static float dpi { get { return 326f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// What the host's device does this frame (Engine.PressKey, Turn, Shake).
		internal static KeyCode? sKeyDown;
		internal static Vector3 sAcceleration = new Vector3(0f, -1f, 0f);
		internal static DeviceOrientation sOrientation = DeviceOrientation.Portrait;

		/// <summary>
		/// No touches ever arrive here, unlike on a real device, so GetTouch throws for every
		/// index.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }
		public static bool GetKeyDown(KeyCode key) { return sKeyDown == key; }
		/// <summary>
		/// Never true here, since no key or mouse button is ever released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return sAcceleration; } }
		public static DeviceOrientation deviceOrientation { get { return sOrientation; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values here, the same on every run.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "3f2b8c41d05e7a96"; } }
		public static string deviceModel { get { return "Android Phone"; } }
		public static string deviceName { get { return "Phone"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		// As Unity 4 answers without a Pro licence.
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	public static class Social
	{
		public sealed class LocalUser
		{
			public bool authenticated { get; private set; }
			public string id { get { return "0"; } }
			public string userName { get { return "Lerpz"; } }
			/// <summary>No game service is reachable: sign-in answers failed.</summary>
			public void Authenticate(Action<bool> callback) { Debug.Log("Social.Authenticate"); callback?.Invoke(false); }
		}
		public static LocalUser localUser { get; } = new LocalUser();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public static void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public static void ShowAchievementsUI() { }
		public static void ShowLeaderboardUI() { }
	}

	public static class Physics
	{
		/// <summary>
		/// Never hits and leaves hitInfo at its default, since no colliders exist here.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = default(RaycastHit); return false; }
	}

	public static class GUI
	{
		/// <summary>
		/// Draws nothing and never reports a click.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public sealed class Event
	{
		public static Event current { get; } = new Event();
		public bool isMouse { get { return false; } }
	}
}
