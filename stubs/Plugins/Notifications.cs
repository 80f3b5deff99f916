// Stand-in for the push and local notification plugins (NotificationInterface,
// LocalNotificationInterface, LocalNotificationAndroid): no notification service here; the calls
// are accepted and logged.
public class NotificationInterface
{
	static NotificationInterface sInstance;

	public static NotificationInterface SharedInstance()
	{
		if (sInstance == null)
		{
			sInstance = new NotificationInterface();
			UnityEngine.Debug.Log("Push notifications: registered");
		}
		return sInstance;
	}
}

public class LocalNotificationInterface
{
	static LocalNotificationInterface sInstance;

	public static LocalNotificationInterface SharedInstance()
	{
		if (sInstance == null)
		{
			sInstance = new LocalNotificationInterface();
			UnityEngine.Debug.Log("Local notifications: registered");
		}
		return sInstance;
	}
}

public static class LocalNotificationAndroid
{
	public static void clearAllNotification()
	{
		UnityEngine.Debug.Log("Local notifications: cleared");
	}
}
