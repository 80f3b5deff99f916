// Stand-in for NGUI's helpers (NGUITools, NGUIMath, RealTime, Localization): the members that the game's code
// calls. Files are read from and written to Application.persistentDataPath; sounds are not played.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Turns the object on or off.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>The first T on the object or one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return (go != null) ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>A copy of prefab placed under parent at its origin, unrotated and at scale 1.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>Sends funcName to every active object, which may have no such method.</summary>
	public static void Broadcast(string funcName)
	{
		foreach (Object obj in Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject go = obj as GameObject;
			if (go != null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Nothing is heard here: the call is accepted and no sound plays.</summary>
	public static void PlaySound(AudioClip clip) { }

	/// <summary>The bytes of the file under persistentDataPath, or null when it doesn't exist.</summary>
	public static byte[] Load(string fileName)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	/// <summary>Writes the file under persistentDataPath (null bytes delete it); false when it can't be written.</summary>
	public static bool Save(string fileName, byte[] bytes)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		try
		{
			if (bytes == null)
			{
				if (File.Exists(path)) File.Delete(path);
				return true;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
			return true;
		}
		catch (IOException) { return false; }
		catch (System.UnauthorizedAccessException) { return false; }
	}
}

public static class NGUIMath
{
	/// <summary>
	/// How far a velocity that dies away at rate strength carries in deltaTime seconds; the velocity
	/// is reduced to what is left of it.
	/// </summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		float keep = Mathf.Exp(-strength * deltaTime);
		Vector3 offset = velocity * ((1f - keep) / strength);
		velocity = velocity * keep;
		return offset;
	}
}

/// <summary>Time that runs on while the game's time scale is changed.</summary>
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
}

/// <summary>The languages given to the UI and the one in use.</summary>
public static class Localization
{
	static Dictionary<string, Dictionary<string, string>> mDictionaries = new Dictionary<string, Dictionary<string, string>>();

	public static string language { get; set; }

	/// <summary>The names of the languages given so far.</summary>
	public static string[] knownLanguages { get { return new List<string>(mDictionaries.Keys).ToArray(); } }

	/// <summary>Keeps the language's key/value pairs and makes it the one in use.</summary>
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		mDictionaries[languageName] = dictionary;
		language = languageName;
	}
}
