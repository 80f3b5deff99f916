/*
 * Calls the SharedInstance accessor of each game service in a fixed sequence during Awake, so they
 * are touched before any Start method runs. It also initializes Android GZip support and clears
 * all Android local notifications at launch.
 */
using UnityEngine;

public class Initializer : MonoBehaviour
{
	void Awake() 
	{
		DebugUtility.Log("Initializing the singletons..");

        GameCenter.SharedInstance();
        GCAchievementManager.SharedInstance();
        TwitterInterface.SharedInstance();
        CIScreenshotGrab.SharedInstance();
        CIAdManager.SharedInstance();
        GZip.InitializeAndroidGZip();
        IAPInterface.SharedInstance();
        GameConfigManager.SharedInstance();
        NotificationInterface.SharedInstance();
        LocalNotificationInterface.SharedInstance();
        LocalNotificationAndroid.clearAllNotification();
        PaywallManager.SharedInstance();
        SocialItemManager.SharedInstance();
        FacebookInterface.SharedInstance();
        FollowersManager.SharedInstance();
        FlurryInterface.SharedInstance();
	}

    void OnApplicationPause(bool paused)
    {
        if (!paused) {
        }
    }
}
