using System;
using UnityEngine;
using com.microeyes.admob;

public class AdMobInterface : MonoBehaviour
{
	private InterstitialAd mCurrentInterstitial;

	private int mLoadCount = 0;
	private Action<bool> mOnCompleteCallback;

	private string mADUnitID;

	#region MonoBehaviour Methods
	private static AdMobInterface s_globalRef = null;

	void Awake()
	{
		// Must be set before initAddLocation, which writes the ad through s_globalRef.
		s_globalRef = this;
		initAddLocation();
		if (s_globalRef != null && !s_globalRef.mCurrentInterstitial.IsLoaded)
		{
			s_globalRef.RequestInterstitial();
		}
	}
	#endregion

	private void initAddLocation()
	{
		// init the interstitial ad
		s_globalRef.mCurrentInterstitial = AdmobManager.PrepareInterstitialAd("on_launch");
		s_globalRef.mCurrentInterstitial.AdUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
		s_globalRef.mCurrentInterstitial.Create();
	}

	/// <summary>
	/// Returns the instance whose Awake ran last; null until one has.
	/// </summary>
	public static AdMobInterface SharedInstance()
	{
		return s_globalRef;
	}

	/// <summary>
	/// Kick off a background request to load the at least one ad (in case the interstitial ad is empty)
	/// </summary>
	public void RequestInterstitial()
	{
		// Does nothing while an ad is already loaded, so repeated calls do not stack requests.
		if (!s_globalRef.mCurrentInterstitial.IsLoaded)
		{
			var interstitial = AdmobManager.Get<InterstitialAd>("on_launch");
			interstitial.Load();
			s_globalRef.mCurrentInterstitial.Load();
		}
	}

	/// <summary>
	/// try to show the interstitial ad, callback will only happen if ad successfully showed
	/// the callback function will be invoked at the end of mCurrentInterstitial is closed
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void ShowInterstitial(Action<bool> callback = null)
	{
		// The callback is stored even when no ad is loaded; it replaces any earlier one and fires
		// on the next close.
		mOnCompleteCallback = callback;

		if (s_globalRef.mCurrentInterstitial.IsLoaded)
		{
			s_globalRef.mCurrentInterstitial.Show();
		}
	}

	/// <summary>
	/// Returns true if the interstitial ad is loaded
	/// </summary>
	/// <returns><c>true</c> if has interstitial; otherwise, <c>false</c>.</returns>
	public bool hasInterstitial()
	{
		bool result = false;
		result = s_globalRef.mCurrentInterstitial.IsLoaded;
		return result;
	}

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded(string on_launch)
	{
		// The count rises on every load, but only loads seen at count 0, 2, 4 and so on (the 1st,
		// 3rd, 5th) are logged to Flurry.
		if (mLoadCount++ % 2 == 0)
		{
			DebugUtility.Log("HandlemCurrentInterstitialLoaded event received.");

			// For analytics, log the quantity of ad request
			logRequestInterstitialEventToFlurry();
		}
	}

	public void HandleInterstitialOpened(string on_launch)
	{
		DebugUtility.Log("HandlemCurrentInterstitialOpened event received");

		logInterstitialShownEventToFlurry();
	}

	private void HandleInterstitialClosing(string on_launch)
	{
		DebugUtility.Log("HandlemCurrentInterstitialClosing event received");
	}

	public void HandleInterstitialClosed(string on_launch)
	{
		DebugUtility.Log("HandlemCurrentInterstitialClosed event received");

		// Reloads right after each close so a later ShowInterstitial can find an ad ready.
		RequestInterstitial();

		// invoke callback
		if (mOnCompleteCallback != null)
		{
			mOnCompleteCallback(true);
		}
	}

	public void HandleInterstitialLeftApplication(string on_launch)
	{
		DebugUtility.Log("HandlemCurrentInterstitialLeftApplication event received");
	}
	#endregion

	#region OnEnable, OnDisable

	/// <summary>
	/// Unity calls Awake before OnEnable, so mCurrentInterstitial already exists when these
	/// handlers are attached.
	/// </summary>
	void OnEnable()
	{
		// Listen to all mCurrentInterstitial events
		// Raised when an ad is loaded into the mCurrentInterstitial.
		s_globalRef.mCurrentInterstitial.OnAdLoaded += HandleInterstitialLoaded;
		// Raised when the system's activities take over the screen, such as when the user touch
		// on an ad to open a browser.
		s_globalRef.mCurrentInterstitial.OnAdOpened += HandleInterstitialOpened;
		// Raised when the user has finished from a mCurrentInterstitial and the interstitial closes.
		s_globalRef.mCurrentInterstitial.OnAdClosed += HandleInterstitialClosed;
		// Raised when the ad is estimated to have caused the user to leave the application (e.g. tapping an ad that opens in the Browser).
		s_globalRef.mCurrentInterstitial.OnAdLeftApplication += HandleInterstitialLeftApplication;
	}

	void OnDisable()
	{
		// Unlisten to all mCurrentInterstitial events
		// Raised when an ad is loaded into the mCurrentInterstitial.
		s_globalRef.mCurrentInterstitial.OnAdLoaded -= HandleInterstitialLoaded;
		// Raised when the system's activities take over the screen, such as when the user touch
		// on an ad to open a browser.
		s_globalRef.mCurrentInterstitial.OnAdOpened -= HandleInterstitialOpened;
		// Raised when the user has finished from a mCurrentInterstitial and the interstitial closes.
		s_globalRef.mCurrentInterstitial.OnAdClosed -= HandleInterstitialClosed;
		// Raised when the ad is estimated to have caused the user to leave the application (e.g. tapping an ad that opens in the Browser).
		s_globalRef.mCurrentInterstitial.OnAdLeftApplication -= HandleInterstitialLeftApplication;
	}

	#endregion

	#region Methods Related To Analytics
	void logRequestInterstitialEventToFlurry()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventSimple, FlurryEvent.kFEAdMobRequest, false);
	}

	void logInterstitialClickEventToFlurry()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventSimple, FlurryEvent.kFEAdMobClicks, false);
	}

	void logInterstitialShownEventToFlurry()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventSimple, FlurryEvent.kFEAdMobImpressions, false);
	}
	#endregion
}
