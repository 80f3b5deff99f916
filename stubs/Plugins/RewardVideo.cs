// Stand-in for the reward video ad network that the game's CIAdManager shows videos from: no ad
// network here, so no video is ever available and a request to show one answers not watched.
using System;

public static class RewardVideo
{
	public static bool IsAvailable()
	{
		return false;
	}

	public static void Show(Action<bool> onFinished)
	{
		UnityEngine.Debug.Log("Reward video: none available");
		onFinished(false);
	}
}
