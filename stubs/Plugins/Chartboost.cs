// Stand-in for the Chartboost interstitial plugin (CBInterface): no ad network here, so no
// interstitial is ever shown; requests are accepted and logged.
using System;

public class CBInterface
{
	static CBInterface sInstance = new CBInterface();

	public static CBInterface SharedInstance()
	{
		return sInstance;
	}

	public void ShowInterstitial(Action<bool> onClosed)
	{
		UnityEngine.Debug.Log("Chartboost: no interstitial available");
	}
}
