using System;
using System.IO;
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
}
