using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Zalretra.GamePlayer;

// The game's singletons are shared by all tests, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's singletons over the run-time data of src/Resources, with a fresh save folder.
/// </summary>
static class TestGame
{
	static TestGame()
	{
		Resources.RootPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "src", "Resources");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "zalretra-tests-" + Guid.NewGuid().ToString("N"));
		CIGamePlayer.Instance().loadGameConfigs();
	}

	public static void Load()
	{
	}

	static string ThisFile([CallerFilePath] string path = "")
	{
		return path;
	}

	/// <summary>
	/// Adds T to a new object and fills its empty references with blank objects, as a scene wires
	/// them; each blank has a label, a sprite and a first child with a label. A frame then starts them.
	/// </summary>
	public static T Wired<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.GetValue(component) == null && (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)))
			{
				GameObject blank = new GameObject(field.Name);
				blank.AddComponent<UILabel>();
				blank.AddComponent<UISprite>();
				GameObject child = new GameObject(field.Name + "Child");
				child.AddComponent<UILabel>();
				child.transform.parent = blank.transform;
				field.SetValue(component, field.FieldType == typeof(GameObject) ? blank : (blank.GetComponent(field.FieldType) ?? blank.AddComponent(field.FieldType)));
			}
		}
		go.SetActive(true);
		Engine.Frame();
		return component;
	}
}
