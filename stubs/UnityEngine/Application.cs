// Stand-in for the Unity engine (UnityEngine.dll): Application (scene loading through the host),
// simulated Time, Debug, PlayerPrefs kept in a file, and Resources loaded from src/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Fixed answers here, unlike Unity, which reports the real platform and editor state.
	/// </summary>
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		static string sPersistentDataPath;

		/// <summary>The folder of the saved files and PlayerPrefs; the host sets it.</summary>
		public static string persistentDataPath
		{
			get
			{
				// Unity's path is a fixed per-app folder with no setter. Here an unset path
				// defaults to a persistentData folder under the system temp folder, and a new
				// value creates the folder and drops the loaded PlayerPrefs.
				if (sPersistentDataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "persistentData");
				return sPersistentDataPath;
			}
			set
			{
				if (sPersistentDataPath == value) return;
				sPersistentDataPath = value;
				Directory.CreateDirectory(value);
				PlayerPrefs.Unload();
			}
		}

		/// <summary>The system's temp folder, where a phone keeps its app cache.</summary>
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		/// <summary>Set by the host: builds the named scene's objects after a LoadLevel.</summary>
		public static Action<string> SceneBuilder;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(name); }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool HasProLicense() { return false; }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = 30;
		/// <summary>
		/// Only logged, unlike Unity, which hands the URL to the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }

		/// <summary>Writes a blank screen-sized PNG, as a phone writes the screenshot under persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			byte[] png = new Texture2D(Screen.width, Screen.height).EncodeToPNG();
			Engine.sNextFrame.Add(() => File.WriteAllBytes(Path.Combine(persistentDataPath, filename), png));
		}
	}

	public static class Time
	{
		internal const float kFrameTime = 1f / 30f;
		static float sTimeScale = 1f;
		/// <summary>
		/// Every frame lasts a fixed 1/30 s here, not the measured time Unity uses, so
		/// realtimeSinceStartup counts frames too. After 30 frames at timeScale 0.5, time is 0.5
		/// and realtimeSinceStartup is 1.
		/// </summary>
		public static float deltaTime { get { return kFrameTime * sTimeScale; } }
		public static float unscaledDeltaTime { get { return kFrameTime; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		internal static int frameCount { get; private set; }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = Math.Max(0f, value); } }
		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			realtimeSinceStartup += kFrameTime;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		/// <summary>
		/// The context object is ignored here, unlike Unity, which links the message to it.
		/// </summary>
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	/// <summary>Kept as JSON in PlayerPrefs.json under persistentDataPath; loaded on first use, written by Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> sValues;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Unload() { sValues = null; }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (sValues == null)
					sValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				return sValues;
			}
		}
		static void Set<T>(string key, T value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
		{
			return Values.TryGetValue(key, out value) && value.ValueKind == kind;
		}

		public static void SetInt(string key, int value) { Set(key, new Dictionary<string, int> { { "int", value } }); }
		public static void SetFloat(string key, float value) { Set(key, new Dictionary<string, float> { { "float", value } }); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return TryGet(key, JsonValueKind.Object, out JsonElement v) && v.TryGetProperty("int", out JsonElement i) ? i.GetInt32() : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return TryGet(key, JsonValueKind.Object, out JsonElement v) && v.TryGetProperty("float", out JsonElement f) ? f.GetSingle() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return TryGet(key, JsonValueKind.String, out JsonElement v) ? v.GetString() : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save()
		{
			if (sValues != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(sValues, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }
		public override string ToString() { return text; }
	}

	/// <summary>Text assets come from files under RootPath; every other asset is a blank placeholder.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		/// <summary>The folder that holds the Resources files (src/Resources); the host sets it.</summary>
		public static string RootPath = Path.Combine(Environment.CurrentDirectory, "src", "Resources");

		/// <summary>Optional, set by the host: fills a placeholder prefab (path, blank GameObject) with
		/// the components that the prefab holds.</summary>
		public static Action<string, GameObject> PrefabBuilder;

		/// <summary>
		/// Unity gives null for a path with no asset. Here a missing non-text asset comes back as a
		/// blank placeholder, cached per type and path.
		/// </summary>
		public static Object Load(string path) { return LoadText(path) ?? Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(TextAsset)) return LoadText(path);
			string key = type.FullName + ":" + path;
			if (sCache.TryGetValue(key, out Object cached)) return cached;
			string name = Path.GetFileName(path);
			Object asset;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new GameObject(name, true);
				PrefabBuilder?.Invoke(path, prefab);
				asset = type == typeof(GameObject) ? prefab : prefab.GetComponent(type) ?? Engine.CreateComponent(type, prefab, false);
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
			}
			return sCache[key] = asset;
		}
		static TextAsset LoadText(string path)
		{
			string key = "text:" + path;
			if (sCache.TryGetValue(key, out Object cached)) return (TextAsset)cached;
			string file = new[] { ".json", ".txt", ".bytes", "" }.Select(ext => Path.Combine(RootPath, path + ext)).FirstOrDefault(File.Exists);
			if (file == null) return null;
			var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			sCache[key] = asset;
			return asset;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		internal static void ClearCache() { sCache.Clear(); }
	}
}
