using UnityEngine;
using System;
using System.Collections.Generic;
using Zalretra.Constants;
using Zalretra.GameEngine;
using Zalretra.GameManager;

/// <summary>
/// Decides when ads are shown. Interstitials come from AdMobInterface; each location counts the
/// chances it let pass and shows an ad on every "frequency"-th one. Reward videos are capped per day.
/// The limits are read from game_settings "ad_settings"; without them no ad is shown. Counters are
/// kept in PlayerPrefs.
/// </summary>
public class CIAdManager : MonoBehaviour
{
	public enum GameAddLocation { eOnLaunch, eLevelCompleted, eLevelFail }

	static CIAdManager s_globalRef = null;

	void Awake()
	{
		s_globalRef = this;

		GameObject adMobObject = new GameObject("AdMobInterface");
		adMobObject.transform.parent = InterfaceUtility.GetInterfaceUtilityParent().transform;
		adMobObject.AddComponent<AdMobInterface>();
	}

	public static CIAdManager SharedInstance()
	{
		if (s_globalRef == null)
		{
			GameObject go = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject cs = new GameObject("CIAdManager");
			cs.transform.parent = go.transform;
			s_globalRef = cs.AddComponent<CIAdManager>();
		}

		return s_globalRef;
	}

	#region Settings

	Dictionary<string, object> GetAddSettings()
	{
		Dictionary<string, object> gameSettings = CIGameEngine.Instance().mGameSettings;
		return gameSettings.ContainsKey(CIConstants.kAddSettings) ? gameSettings[CIConstants.kAddSettings] as Dictionary<string, object> : null;
	}

	Dictionary<string, object> GetLocationSettings(GameAddLocation location)
	{
		Dictionary<string, object> addSettings = GetAddSettings();
		Dictionary<string, object> locations = (addSettings != null && addSettings.ContainsKey(CIConstants.kAddLocations)) ? addSettings[CIConstants.kAddLocations] as Dictionary<string, object> : null;
		string key = GetLocationKey(location);
		return (locations != null && locations.ContainsKey(key)) ? locations[key] as Dictionary<string, object> : null;
	}

	int GetSetting(Dictionary<string, object> settings, string key, int defaultValue)
	{
		return (settings != null && settings.ContainsKey(key)) ? Convert.ToInt32(settings[key]) : defaultValue;
	}

	string GetLocationKey(GameAddLocation location)
	{
		switch (location)
		{
			case GameAddLocation.eLevelCompleted:
				return CIConstants.kAddOnLevelComplete;
			case GameAddLocation.eLevelFail:
				return CIConstants.kAddOnLevelFail;
			default:
				return CIConstants.kAddOnLaunch;
		}
	}

	string GetLocationCountKey(GameAddLocation location)
	{
		return CIConstants.kAddLocationCount + "_" + GetLocationKey(location);
	}

	#endregion

	#region Interstitials

	/// <summary>
	/// True when ads are on, enough levels are completed, the location is on, and this chance
	/// completes the location's frequency (for frequency 3, every third chance).
	/// </summary>
	public bool canShowAdd(GameAddLocation location)
	{
		Dictionary<string, object> addSettings = GetAddSettings();
		Dictionary<string, object> locationSettings = GetLocationSettings(location);

		return GetSetting(addSettings, CIConstants.kAddEnabled, 0) == 1
			&& CIGameManager.Instance().getNumberOfLevelsCompleted() >= GetSetting(addSettings, CIConstants.kAddLevel, 0)
			&& GetSetting(locationSettings, CIConstants.kEnabled, 0) == 1
			&& PlayerPrefs.GetInt(GetLocationCountKey(location), 0) + 1 >= GetSetting(locationSettings, CIConstants.kFrequency, 1);
	}

	public bool isAddAvailable()
	{
		return AdMobInterface.SharedInstance().hasInterstitial();
	}

	public void showAdd(GameAddLocation location)
	{
		PlayerPrefs.SetInt(GetLocationCountKey(location), 0);
		AdMobInterface.SharedInstance().ShowInterstitial();
	}

	public void IncrementAddCount(GameAddLocation location)
	{
		string countKey = GetLocationCountKey(location);
		PlayerPrefs.SetInt(countKey, PlayerPrefs.GetInt(countKey, 0) + 1);
	}

	#endregion

	#region Reward video

	public bool isRewardVideoEnabled()
	{
		return GetSetting(GetAddSettings(), CIConstants.kVideoEnabled, 0) == 1;
	}

	/// <summary>
	/// True while reward videos are on, enough levels are completed and today's videos are under
	/// the daily limit.
	/// </summary>
	public bool canShowVideoAdd()
	{
		Dictionary<string, object> addSettings = GetAddSettings();
		return isRewardVideoEnabled()
			&& CIGameManager.Instance().getNumberOfLevelsCompleted() >= GetSetting(addSettings, CIConstants.kVideoAddLevel, 0)
			&& getVideoWatchedCount() < GetSetting(addSettings, CIConstants.kVideoAddLimit, 0);
	}

	public bool isRewardVideoAvailable()
	{
		return RewardVideo.IsAvailable();
	}

	/// <summary>
	/// The number of videos watched today; the count restarts on a new day.
	/// </summary>
	public int getVideoWatchedCount()
	{
		if (PlayerPrefs.GetString(CIConstants.kLastVideoAdsShownDate, string.Empty) != DateTime.Now.Date.ToString())
		{
			return 0;
		}
		return PlayerPrefs.GetInt(CIConstants.kVideoAdsShownCount, 0);
	}

	public int getVideoReward()
	{
		return GetSetting(GetAddSettings(), CIConstants.kVideoReward, 0);
	}

	/// <summary>
	/// The callback gets true only when the video was watched to the end, which is then counted.
	/// </summary>
	public void showRewardVideo(Action<bool> onCompletion)
	{
		FlurryInterface.SharedInstance().LogEvent(FlurryEventType.kFlurryEventSimple, FlurryEvent.kFESupersonicRequest, false);
		RewardVideo.Show(delegate(bool watched) {
			if (watched)
			{
				PlayerPrefs.SetInt(CIConstants.kVideoAdsShownCount, getVideoWatchedCount() + 1);
				PlayerPrefs.SetString(CIConstants.kLastVideoAdsShownDate, DateTime.Now.Date.ToString());
				FlurryInterface.SharedInstance().LogEvent(FlurryEventType.kFlurryEventSimple, FlurryEvent.kFESupersonicCompletedViews, false);
			}
			if (onCompletion != null)
			{
				onCompletion(watched);
			}
		});
	}

	#endregion
}
