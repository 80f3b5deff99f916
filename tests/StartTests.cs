using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zalretra.GamePlayer;
using Xunit;

/// <summary>
/// The game started as the README starts it: the host builds the first scene and the game switches
/// scenes by itself; the typed lines reach it as a player's taps.
/// </summary>
public class StartTests
{
	/// <summary>
	/// The host started on a data folder and a fresh game-server folder, its input and output open.
	/// </summary>
	public static Process Launch(string dataPath, [CallerFilePath] string here = "")
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\" \"" + dataPath + "\"")
		{
			WorkingDirectory = Path.Combine(Path.GetDirectoryName(here), ".."),
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["GAME_SERVER_FOLDER"] = TestGame.FreshServer();
		return Process.Start(start);
	}

	static string Run(string dataPath, string input)
	{
		using (Process host = Launch(dataPath))
		{
			host.StandardInput.WriteLine(input);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	static string[] Lines(string output)
	{
		return output.Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
	}

	[Fact]
	public void FirstLaunchShowsThePushPromptThenReachesTheMenuAndTheNextTheLevelMap()
	{
		string dataPath = Path.Combine(Path.GetTempPath(), "zalretra-start-" + Guid.NewGuid().ToString("N"));
		// The loading scene holds the first launch on the push prompt until it is closed.
		string[] first = Lines(Run(dataPath, "wait 10\nPushNotificationAnimation closeNotificationAction\nwait 3"));
		Assert.Contains("Flurry event: Push Notification Dialogue {\"Impressions\":\"On Launch\"}", first);
		Assert.Equal(new[] { "Scene: Bootstrap", "Scene: CISplashScene", "Scene: CILoadingScene", "Scene: CILoadingScene", "Scene: CIMainMenu" }, first.Where(line => line.StartsWith("Scene: ")));
		Assert.Contains("Exceptions: 0", first);
		string[] second = Lines(Run(dataPath, "wait 10"));
		Assert.Equal("Scene: CIGameScreen", second.Last(line => line.StartsWith("Scene: ")));
		Assert.Contains("Exceptions: 0", second);
	}

	/// <summary>
	/// The README's first game: the tutorial's word, read off the board with show and tapped cell by
	/// cell, is taken and spends a move.
	/// </summary>
	[Fact]
	public void FirstGameTakesTheWordTappedOnTheBoard()
	{
		string dataPath = Path.Combine(Path.GetTempPath(), "zalretra-start-" + Guid.NewGuid().ToString("N"));
		string[] output = Lines(Run(dataPath, "wait 10\nPushNotificationAnimation closeNotificationAction\nwait 3\nCIMenuController singlePlayerAction\nwait 10\nshow\n"
			+ "tap tutorial22.0\ntap tutorial23.0\ntap tutorial24.0\ntap tutorial25.0\nwait 3\nshow"));
		// Row 3 of the board, the fourth line after the level's.
		Assert.Matches("^  [A-Z] W O R D [A-Z] [A-Z]$", output[Array.IndexOf(output, "Level 1") + 4]);
		string[] scores = output.Where(line => line.StartsWith("Score ")).ToArray();
		Assert.Equal(2, scores.Length);
		Assert.Contains("Moves 10", scores[0]);
		Assert.Contains("Moves 9", scores[1]);
		Assert.Contains("Exceptions: 0", output);
	}
}

/// <summary>
/// The main menu as a launch builds it, its buttons tapped in the game's own process.
/// </summary>
public class MenuTests
{
	static MenuTests()
	{
		TestGame.Load();
	}

	/// <summary>
	/// The About page, opened from the menu, closes back to the menu.
	/// </summary>
	[Fact]
	public void AboutClosesBackToTheMenu()
	{
		// A launch with no unfinished game and no weather alert seen opens the menu.
		CIGamePlayer.Instance().deleteGame();
		PlayerPrefs.DeleteKey("weatherAlertShowed");
		try
		{
			TestGame.Launch();
			CIMenuController menu = UnityEngine.Object.FindObjectOfType<CIMenuController>();
			int faults = Engine.ExceptionCount;
			menu.aboutAction();
			Engine.Run(2);
			Assert.True(menu.mAboutObject.activeSelf);
			menu.aboutCloseAction();
			Engine.Run(2);
			Assert.True(menu.mMenuObject.activeSelf);
			Assert.False(menu.mSettingsObject.activeSelf);
			Assert.Equal(faults, Engine.ExceptionCount);
		}
		finally
		{
			Engine.Reset();
			Scenes.Stop();
		}
	}
}
