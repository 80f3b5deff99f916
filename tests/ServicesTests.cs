using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;

/// <summary>
/// The game's wrappers of outside services, over their stand-ins: the bootstrap creates the
/// wrappers, the store takes no money, no ad is ever there, the Facebook login syncs the profile
/// with the game server, and the server answers the config fingerprint check.
/// </summary>
public class ServicesTests
{
	static ServicesTests()
	{
		TestGame.Load();
		GameServerStandIn.Register();
		new GameObject("Bootstrap").AddComponent<Initializer>();
		Engine.Frame();
	}

	[Fact]
	public void InitializerCreatesTheSingletonsItNames()
	{
		Engine.Reset();
		new GameObject("Bootstrap").AddComponent<Initializer>();
		Engine.Frame();

		Transform services = InterfaceUtility.GetInterfaceUtilityParent().transform;
		foreach (Type type in new Type[] { typeof(GameCenter), typeof(GCAchievementManager), typeof(TwitterInterface), typeof(CIAdManager), typeof(AdMobInterface),
			typeof(IAPInterface), typeof(GameConfigManager), typeof(SocialItemManager), typeof(FacebookInterface), typeof(FlurryInterface) })
		{
			Assert.Same(services, ((Component)Assert.Single(UnityEngine.Object.FindObjectsOfType(type))).transform.parent);
		}
		Assert.True(IAPInterface.SharedInstance().isProductPriceListFetched());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void StoreDialogPurchaseAnswersUnpaidAndGrantsNothing()
	{
		PowerupManager powerups = PowerupManager.SharedInstance();
		int count = Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamValue));
		IAPDialog dialog = Scenes.Add<IAPDialog>();
		dialog.SetPowerupId(101);
		Assert.Equal("$0.99", dialog.m_purchaseButtonLabel.text);

		dialog.PurchaseAction();
		Assert.Equal(CILocalizationManager.Instance().Get("purchase_failed"), dialog.m_statusLabel.text);
		Assert.False(dialog.mContinueButton.activeSelf);
		Assert.Equal(count, Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamValue)));

		// Only a test's own call makes the store take the money: then the pack is granted.
		BillingStore.SetNextPurchasePaid(true);
		dialog.PurchaseAction();
		Assert.True(dialog.mContinueButton.activeSelf);
		Assert.Equal(count + Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamUsage)), Convert.ToInt32(powerups.GetPowerupValue(101, PowerupParam.kPowerupParamValue)));
	}

	/// <summary>
	/// On level 1's game screen (boosters -101, -102, -105 and 107) the booster offered is a used-up
	/// one, the last of the list too.
	/// </summary>
	[Fact]
	public void GameScreenOfferNamesTheUsedUpBoosterWhereverItStandsInTheList()
	{
		PowerupManager powerups = PowerupManager.SharedInstance();
		BoosterOfferIAPDialog offer = BoosterOfferIAPDialog.SharedInstance();
		int[] ids = { 101, 102, 105, 107 };
		Func<int, int> countOf = id => Convert.ToInt32(powerups.GetPowerupValue(id, PowerupParam.kPowerupParamValue));
		int[] counts = Array.ConvertAll(ids, id => countOf(id));
		CIGamePlayer.Instance().mCurrentLevel = 1;
		offer.setOfferLocation(OfferLocation.kOfferLocationGameScreen);
		try
		{
			foreach (int usedUp in new[] { 105, 107 })
			{
				for (int i = 0; i < ids.Length; i++)
				{
					powerups.AddPowerup(ids[i], (ids[i] == usedUp ? 0 : 1) - countOf(ids[i]));
				}
				Assert.Equal(usedUp == 105 ? -105 : 107, offer.unAvailableGameBoosterId());
			}
		}
		finally
		{
			for (int i = 0; i < ids.Length; i++)
			{
				powerups.AddPowerup(ids[i], counts[i] - countOf(ids[i]));
			}
		}
	}

	/// <summary>
	/// With ads switched on by the game settings, each launch is a chance for an ad; the network
	/// never has one, so none is shown and the chances are only counted.
	/// </summary>
	[Fact]
	public void NoAdShowsAtLaunch()
	{
		Dictionary<string, object> settings = CIGameEngine.Instance().mGameSettings;
		settings["ad_settings"] = new Dictionary<string, object> { { "ad_enable", 1 }, { "ad_level", 0 },
			{ "ad_locations", new Dictionary<string, object> { { "onLaunch", new Dictionary<string, object> { { "enable", 1 }, { "frequency", 1 } } } } } };
		PlayerPrefs.SetInt("isFirstLaunch", 1);
		PlayerPrefs.SetInt("addLocationCount_onLaunch", 0);

		CIMainController main = Scenes.Add<CIMainController>();
		Assert.True(CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eOnLaunch));
		Assert.False(CIAdManager.SharedInstance().isAddAvailable());
		Assert.Equal(1, PlayerPrefs.GetInt("addLocationCount_onLaunch"));

		settings.Remove("ad_settings");
		UnityEngine.Object.Destroy(main.gameObject);
		Engine.Frame();
	}

	/// <summary>
	/// The local player logs in through FacebookInterface, and the profile sync that follows asks
	/// the game server, which holds no newer profile, so this device's levels are to be synced.
	/// </summary>
	[Fact]
	public void FacebookLoginSyncsTheProfileWithTheServer()
	{
		FacebookInterface facebook = FacebookInterface.SharedInstance();
		facebook.logout();
		CIGamePlayer.Instance().mLevelProgress["levelprogress"] = new Dictionary<string, object>();
		object state = null;
		int faults = Engine.ExceptionCount;

		facebook.login(result => state = result, true);
		Assert.Equal(FbLoginState.LoginSuccessfull, state);
		Assert.False(facebook.mShouldSyncLevels);
		Engine.Run(1);
		Assert.True(facebook.mShouldSyncLevels);
		Assert.Equal(faults, Engine.ExceptionCount);
	}

	/// <summary>
	/// The settings' Facebook button acts on its own label: signed out it signs in, and the label
	/// it then shows (logout_text) has it sign out, back to the sign-in label.
	/// </summary>
	[Fact]
	public void SettingsFacebookButtonSignsInThenOut()
	{
		FacebookInterface facebook = FacebookInterface.SharedInstance();
		facebook.logout();
		CISettingsController settings = Scenes.Add<CISettingsController>();
		CIGamePlayer.Instance().setAnimating(false);
		Assert.Equal(CILocalizationManager.Instance().Get("loginfb_text"), settings.m_fbLogoutButtonLabel.text);
		int faults = Engine.ExceptionCount;

		settings.fbLogoutAction();
		Assert.True(facebook.isSessionValid());
		settings.fbLogoutAction();
		Assert.False(facebook.isSessionValid());
		Assert.Equal(CILocalizationManager.Instance().Get("loginfb_text"), settings.m_fbLogoutButtonLabel.text);
		Assert.Equal(faults, Engine.ExceptionCount);
	}

	[Fact]
	public void ConfigFingerprintCheckSavesTheServersAnswer()
	{
		string saved = Path.Combine(Application.persistentDataPath, "configFingerPrint.json");
		File.Delete(saved);
		GameConfigManager config = GameConfigManager.SharedInstance();
		int faults = Engine.ExceptionCount;
		config.UpdateGameConfigIfRequired();
		Engine.Run(1);
		Assert.Equal(faults, Engine.ExceptionCount);

		Assert.True(File.Exists(saved));
		Assert.Equal(ABTestType.kTypeB, config.GetPaywallTestType());
		Assert.Equal(UserType.kNonSpender, config.GetUserType());
		// The server offers the bonus of the first Facebook sign-in.
		PlayerPrefs.DeleteKey("fbLogin");
		Assert.True(Zalretra.Utilities.CIUtilities.isFbLoginOfferAvailable());
	}
}
