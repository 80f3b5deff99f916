using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Zalretra.GamePlayer;

// The game's singletons are shared by all tests, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's singletons over the run-time data of src/Resources, with a fresh save folder and a
/// fresh folder for what the game-server stand-in keeps.
/// </summary>
static class TestGame
{
	static TestGame()
	{
		Resources.RootPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "src", "Resources");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "zalretra-tests-" + Guid.NewGuid().ToString("N"));
		FreshServer();
		CIGamePlayer.Instance().loadGameConfigs();
	}

	public static void Load()
	{
	}

	/// <summary>
	/// Points the game-server stand-in at a new folder of its own, where it keeps nothing yet.
	/// </summary>
	public static string FreshServer()
	{
		string folder = Path.Combine(Path.GetTempPath(), "zalretra-tests-server-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SERVER_FOLDER", folder);
		return folder;
	}

	/// <summary>
	/// A launch of the game on the test data folder, run until the level map's scene is up, with the
	/// first launch's weather alert, gift of lives and push prompt already seen.
	/// </summary>
	public static void StartGameScreen()
	{
		PlayerPrefs.SetInt("weatherAlertShowed", 1);
		PlayerPrefs.SetInt("LifeGifted", 1);
		Launch();
	}

	/// <summary>
	/// A launch of the game on the test data folder, with the push prompt already seen, run for ten
	/// seconds.
	/// </summary>
	public static void Launch()
	{
		// Each launch shows its launch image again, and only then leaves the loading scene.
		CIGamePlayer.Instance().mIsLaunchImageLoaded = false;
		PlayerPrefs.SetInt("enableRemoteNotification", 1);
		Scenes.Start(Application.persistentDataPath);
		Engine.Run(10);
	}

	/// <summary>
	/// The game screen as StartGameScreen brings it up, with the level begun from its level-begin
	/// panel and its tutorial skipped, for a player who has won the levels before it.
	/// </summary>
	public static CIGameScreen BeginLevel(int level)
	{
		PlayerPrefs.SetInt("skip_tutorial" + level, 1);
		CIGamePlayer.Instance().mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		CIGamePlayer.Instance().unlockLevelsFromTo(1, level - 1);
		StartGameScreen();
		CIGamePlayer.Instance().mCurrentLevel = level;
		CIGameScreen game = UICamera.mainCamera.GetComponent<CIGameScreen>();
		game.levelBegin();
		Engine.Run(1);
		Scenes.Tap("CILevelBeginController", "playAction", null);
		Engine.Run(8);
		return game;
	}

	static string ThisFile([CallerFilePath] string path = "")
	{
		return path;
	}
}
