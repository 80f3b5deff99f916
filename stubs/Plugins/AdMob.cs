// Stand-in for the AdMob plugin (com.microeyes.admob: AdmobManager, InterstitialAd): no ad network
// here, so no interstitial ever loads; requests and the game's asks for a loaded one are logged.
using System;
using System.Collections.Generic;

namespace com.microeyes.admob
{
	public static class AdmobManager
	{
		static Dictionary<string, object> sAds = new Dictionary<string, object>();

		public static InterstitialAd PrepareInterstitialAd(string name)
		{
			InterstitialAd ad = new InterstitialAd();
			sAds[name] = ad;
			return ad;
		}

		public static T Get<T>(string name) where T : class
		{
			object ad;
			sAds.TryGetValue(name, out ad);
			return ad as T;
		}
	}

	public class InterstitialAd
	{
		public string AdUnitId;
		public event Action<string> OnAdLoaded;
		public event Action<string> OnAdOpened;
		public event Action<string> OnAdClosed;
		public event Action<string> OnAdLeftApplication;

		public bool IsLoaded
		{
			get
			{
				UnityEngine.Debug.Log("AdMob: asked for a loaded interstitial, none available");
				return false;
			}
		}

		public void Create()
		{
		}

		public void Load()
		{
			UnityEngine.Debug.Log("AdMob: interstitial requested, none available");
		}

		public void Show()
		{
		}
	}
}
