using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zalretra.GameManager;
using Zalretra.GamePlayer;

/// <summary>
/// The game's readers of what the game server keeps: the daily bonus and the days without play
/// follow the date of the last acknowledged bonus, a player's uploaded profile comes back on
/// another device, and a credit placed for the device is granted.
/// </summary>
public class GameServerTests
{
	static GameServerTests()
	{
		TestGame.Load();
		GameServerStandIn.Register();
		new GameObject("Bootstrap").AddComponent<Initializer>();
		Engine.Frame();
	}

	/// <summary>
	/// Moves the date that the server keeps for the device's last acknowledged bonus back by days.
	/// </summary>
	static void MoveKeptDateBack(string server, int days)
	{
		string path = Path.Combine(server, "login_bonus.json");
		File.WriteAllText(path, File.ReadAllText(path).Replace(DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd")));
	}

	/// <summary>
	/// The first check of a day offers the first day's bonus; once it is collected, a second check
	/// that day offers nothing, and on the day after the last acknowledged bonus the streak goes on.
	/// </summary>
	[Fact]
	public void DailyBonusIsOfferedOnceADayAndTheStreakGoesOnTheNextDay()
	{
		string server = TestGame.FreshServer();
		PlayerPrefs.DeleteKey("app_launch_consecutive_days");
		PowerupManager powerups = PowerupManager.SharedInstance();

		powerups.checkForDailyBonus();
		Engine.Run(1);
		Assert.Equal(1, PlayerPrefs.GetInt("app_launch_consecutive_days"));
		Assert.Equal(0, PlayerPrefs.GetInt("daily_bonus_claimed"));
		// Collect, as DailyBonusController.claimDailyBonus marks it.
		powerups.setDailyBonusClaimedvalue(true);

		powerups.checkForDailyBonus();
		Engine.Run(1);
		Assert.Equal(1, PlayerPrefs.GetInt("app_launch_consecutive_days"));
		Assert.Equal(1, PlayerPrefs.GetInt("daily_bonus_claimed"));

		MoveKeptDateBack(server, 1);
		powerups.checkForDailyBonus();
		Engine.Run(1);
		Assert.Equal(2, PlayerPrefs.GetInt("app_launch_consecutive_days"));
		Assert.Equal(0, PlayerPrefs.GetInt("daily_bonus_claimed"));
	}

	/// <summary>
	/// When the last day played lies more than paywall_auto_unlock_days days back, on the device and
	/// on the server, the next launch's check tells the level map to open the locked gate.
	/// </summary>
	[Fact]
	public void DaysWithoutPlayPastTheAutoUnlockDaysOpenTheGate()
	{
		string server = TestGame.FreshServer();
		PowerupManager.SharedInstance().checkForDailyBonus();
		Engine.Run(1);
		int days = CIGameManager.Instance().getPaywallAutoUnlockDate() + 1;
		PlayerPrefs.SetString("dailyBonusAPICallDate", (long.Parse(PlayerPrefs.GetString("dailyBonusAPICallDate")) - days * 86400L).ToString());
		MoveKeptDateBack(server, days);

		bool unlock = false;
		new GameObject("PowerupManager").AddComponent<PowerupManager>().canShowDailyBonusUI(result => unlock = result);
		Engine.Run(1);
		Assert.True(unlock);
	}

	/// <summary>
	/// A level won on one device is uploaded when the player signs in there, and restored when the
	/// same player signs in on a fresh device.
	/// </summary>
	[Fact]
	public void SignInRestoresTheLevelsUploadedFromAnotherDevice()
	{
		TestGame.FreshServer();
		FacebookInterface facebook = FacebookInterface.SharedInstance();
		CIGamePlayer player = CIGamePlayer.Instance();
		facebook.logout();
		player.mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		player.unlockLevelsFromTo(1, 1);
		facebook.login(state => { }, true);
		Engine.Run(1);

		facebook.logout();
		player.mLevelProgress = new Dictionary<string, object> { { "levelprogress", new Dictionary<string, object>() } };
		facebook.login(state => { }, true);
		Engine.Run(1);
		Assert.Equal(1, CIGameManager.Instance().getNumberOfLevelsCompleted());
	}

	/// <summary>
	/// A credit of bolts placed for the device comes with the next fingerprint and is granted once:
	/// the fingerprint after it no longer offers it.
	/// </summary>
	[Fact]
	public void ACreditPlacedForTheDeviceIsGrantedOnce()
	{
		string server = TestGame.FreshServer();
		Directory.CreateDirectory(server);
		File.WriteAllText(Path.Combine(server, "credits.json"), "{\"" + SystemInfo.deviceUniqueIdentifier + "\": [{\"iap_id\": \"com.garvitra.zalretra.bolts_50\", \"value\": 50, \"from\": 0, \"to\": 0}]}");
		int balance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);

		GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
		Engine.Run(2);
		Assert.Equal(balance + 50, CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0));

		GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
		Engine.Run(2);
		Assert.Equal(balance + 50, CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0));
	}
}
