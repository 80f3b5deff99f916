// Stand-in for the Google Play Games plugin (PlayGamesPlatform): no Play Games service here; the
// activation is accepted and logged.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void Activate()
		{
			UnityEngine.Debug.Log("Google Play Games: activated");
		}
	}
}
