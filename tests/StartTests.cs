using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// The game started as the README starts it: the host builds the first scene and the game switches
/// scenes by itself.
/// </summary>
public class StartTests
{
	static string Run(string dataPath, string input, [CallerFilePath] string here = "")
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\" \"" + dataPath + "\"")
		{
			WorkingDirectory = Path.Combine(Path.GetDirectoryName(here), ".."),
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		using (Process host = Process.Start(start))
		{
			host.StandardInput.WriteLine(input);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void FirstLaunchShowsThePushPromptThenReachesTheMenuAndTheNextTheLevelMap()
	{
		string dataPath = Path.Combine(Path.GetTempPath(), "zalretra-start-" + Guid.NewGuid().ToString("N"));
		// The loading scene holds the first launch on the push prompt until it is closed.
		string[] first = Run(dataPath, "wait 10\nPushNotificationAnimation closeNotificationAction\nwait 3").Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
		Assert.Contains("Flurry event: Push Notification Dialogue {\"Impressions\":\"On Launch\"}", first);
		Assert.Equal(new[] { "Scene: Bootstrap", "Scene: CISplashScene", "Scene: CILoadingScene", "Scene: CILoadingScene", "Scene: CIMainMenu" }, first.Where(line => line.StartsWith("Scene: ")));
		Assert.Contains("Exceptions: 0", first);
		string[] second = Run(dataPath, "wait 10").Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
		Assert.Equal("Scene: CIGameScreen", second.Last(line => line.StartsWith("Scene: ")));
		Assert.Contains("Exceptions: 0", second);
	}
}
