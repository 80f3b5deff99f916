/*
 * Wraps Unity's Social API with Google Play Games as the active platform for sign-in, achievements
 * and leaderboards. One component is kept in s_globalRef, either created under the shared
 * interface parent by SharedInstance or picked up from the scene in Awake. Score and achievement
 * reports do nothing while the local user is unauthenticated, and the UI calls sign in first.
 * postToGoogleLeaderBoard sums the player's scores across the zodiac range containing a level and
 * posts the total to that range's leaderboard.
 */
using UnityEngine; 
using System.Collections.Generic;
using GooglePlayGames;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;

public class GameCenter : MonoBehaviour
{
	/// <summary>
	/// Set as a side effect of GetScoreToBePosted and read by postToGoogleLeaderBoard. It keeps its
	/// previous value when the zodiac name matches no case.
	/// </summary>
	string mLeaderBoardID;
	public bool showAchievementBanners = true;

	public GameCenter()
	{		
		
	}

	static GameCenter s_globalRef=null;

	void Awake() 
	{
		// Set here as well, so a GameCenter placed in a scene becomes the shared instance without
		// creating another; either way Play Games becomes Social's platform before any sign-in.
		s_globalRef = this;
		PlayGamesPlatform.Activate();
	}

	// Use this for initialization
	void Start() 
	{
		
	}
	public bool isGooglePlaySessionValid(){
		return Social.localUser.authenticated;
	}

	public string getGooglePlusId(){
		return Social.localUser.id;
	}

	/// <summary>
	/// The else branch also runs when sign-in succeeded but showAchievementBanners is false, so in
	/// that case no login event is posted.
	/// </summary>
	public void LoginGooglePlay() 
	{
		Social.localUser.Authenticate((bool success) => 
		                              {
			if (success && showAchievementBanners) 
			{
				DebugUtility.Log("Authenticated " + Social.localUser.userName);
				LogGCLoginToFlurry();
			}
			else 
			{
				DebugUtility.Log("Failed to authenticate "+Social.localUser.userName);
			}
		});
	}
	/// <summary>
	/// Creates the component on first use under the shared interface parent; its Awake activates
	/// Play Games.
	/// </summary>
	public static GameCenter SharedInstance()
	{
		if (s_globalRef == null) {
			GameObject gameObject=InterfaceUtility.GetInterfaceUtilityParent();
			GameObject gcObject=new GameObject("GameCenterInterface");
			gcObject.transform.parent=gameObject.transform;
			s_globalRef = gcObject.AddComponent<GameCenter>() ;
		}
		return s_globalRef;
	}


	
	public static void Achievement(string name, double score) 
	{
		// Calls made while unauthenticated are dropped without signing in or queuing.
		if (Social.localUser.authenticated) 
		{
			Social.ReportProgress(name, score, (bool success) => 
			                      {
				if (success) 
				{
					DebugUtility.Log("Achievement "+name+" reported successfully");
				}
				else 
				{
					DebugUtility.Log("Failed to report achievement "+name);
				}
			});
		}
	}

	public static void ReportScore(string leaderBoardID, long score) 
	{
		if (Social.localUser.authenticated) 
		{
			Social.ReportScore(score, leaderBoardID, (bool success) => 
			                   {
				if (success) 
				{
					DebugUtility.Log("Posted "+score+" on leaderboard "+leaderBoardID);
				}
				else 
				{
					DebugUtility.Log("Failed to post "+score+" on leaderboard "+leaderBoardID);
				}
			});
		}
	}

	/// <summary>
	/// Returns true only when the user was signed in at call time. Otherwise it starts sign-in and
	/// calls itself again on success. The callback's assignment to retVal changes the result only
	/// if it runs before Authenticate returns.
	/// </summary>
	public static bool ShowAchievementUI() 
	{
		bool retVal = false;
		if (Social.localUser.authenticated) 
		{
			retVal = true;
			Social.ShowAchievementsUI();
		}
		else 
		{
			Social.localUser.Authenticate((bool success) => 
			                              {
				if (success) 
				{
					retVal = true;
					ShowAchievementUI();
				}
			});
		}
		return retVal;
	}

	public static bool ShowLeaderBoardUI() 
	{
		bool retVal = false;
		if (Social.localUser.authenticated) 
		{
			retVal = true;
			Social.ShowLeaderboardUI();
		}
		else 
		{
			Social.localUser.Authenticate((bool success) => 
			                              {
				if (success) 
				{
					retVal = true;
					ShowLeaderBoardUI();
				}
			});
		}
		return retVal;
	}

	/// <summary>
	/// Finds the zodiac range holding currentLevel, sets mLeaderBoardID from its name, then adds up
	/// "Score" from "level&lt;from&gt;" onward, stopping at the first level missing from progress.
	/// For example, range 1 to 30 with level1 to level5 each scored 100 gives 500. Each score is
	/// cut to an int, so 99.9 counts as 99. A level in no range yields an empty dictionary, and the
	/// "from" lookup throws.
	/// </summary>
	long GetScoreToBePosted(int currentLevel) {
		Dictionary<string, System.Object> localLevelProgress = new Dictionary<string, System.Object>();
		Dictionary<string, System.Object> levelProgress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, System.Object>;
		Dictionary<string, object> zodiacObject = getZodiacObjectFromLevel(currentLevel);
		long score = 0;
		int fromLevel = System.Convert.ToInt32(zodiacObject["from"]);
		int toLevel = System.Convert.ToInt32(zodiacObject["to"]);
		string zodiacName= zodiacObject["name"].ToString() ;
		switch(zodiacName){
		case "Aries":
			mLeaderBoardID = "LEADERBOARD_ID_ARIES";
			break;		
		case "Taurus":
			mLeaderBoardID = "LEADERBOARD_ID_TAURUS";
			break;		
		case "Gemini":
			mLeaderBoardID = "LEADERBOARD_ID_GEMINI";
			break;		
		case "Cancer":
			mLeaderBoardID = "LEADERBOARD_ID_CANCER";
			break;		
		case "Leo":
			mLeaderBoardID = "LEADERBOARD_ID_LEO";
			break;		
		case "Virgo":
			mLeaderBoardID = "LEADERBOARD_ID_VIRGO";
			break;		
		case "Libra":
			mLeaderBoardID = "LEADERBOARD_ID_LIBRA";
			break;		
		case "Scorpius":
			mLeaderBoardID = "LEADERBOARD_ID_SCORPIUS";
			break;		
		case "Sagittarius":
			mLeaderBoardID = "LEADERBOARD_ID_SAGITTARIUS";
			break;		
		case "Capricorn":
			mLeaderBoardID = "LEADERBOARD_ID_CAPRICORN";
			break;		
		case "Aquarius":
			mLeaderBoardID = "LEADERBOARD_ID_AQUARIUS";
			break;		
		case "Pisces":
			mLeaderBoardID = "LEADERBOARD_ID_PISCES";
			break;
		}
		for(int i = fromLevel; i <= toLevel; i++){
			string key = "level" + i;
			if(levelProgress.ContainsKey(key)){
				Dictionary<string, System.Object> levelInfo = levelProgress[key] as Dictionary<string, System.Object>;
				int scoreNumber = (int)System.Convert.ToDecimal(levelInfo["Score"]);
				score += scoreNumber;
			}else{
				break;
			}
		}
		return score;
	}
	/// <summary>
	/// Returns the first config entry whose inclusive from-to range contains level, or an empty
	/// dictionary when none does.
	/// </summary>
	Dictionary<string, object> getZodiacObjectFromLevel(int level){
		Dictionary<string, object> zodiacConfig = new Dictionary<string, object>();
		Dictionary<string, object> tempZodiacConfig = null;
		for(int i = 0; i < CIGameEngine.Instance().mZodiacConfig.Count; i++ ){
			tempZodiacConfig = CIGameEngine.Instance().mZodiacConfig[i] as Dictionary<string, object>;
			if(level >= System.Convert.ToInt32(tempZodiacConfig["from"]) && level <= System.Convert.ToInt32(tempZodiacConfig["to"])){
				zodiacConfig = tempZodiacConfig;
				break;
			}
		}
		return zodiacConfig;
	}
	/// <summary>
	/// GetScoreToBePosted must run first, because it is what sets mLeaderBoardID.
	/// </summary>
	public void postToGoogleLeaderBoard(int levelNumber){
		long scoreToBePosted= GetScoreToBePosted(levelNumber);
		ReportScore(mLeaderBoardID, scoreToBePosted);	
	}

	void LogGCLoginToFlurry()
	{
		// Posts the login events once per player: the progress flag is checked here and set only
		// after both the Flurry and Facebook events are logged.
		string gcStatus=CIGamePlayer.Instance().GetFlurryStringInProgress("is_gc_login_event_posted");
		if(string.IsNullOrEmpty(gcStatus))
		{
			// Flurry Log
			FlurryInterface flurryInterface=FlurryInterface.SharedInstance();
			Dictionary<string, string>tempDict=flurryInterface.FlurryDict;
			
			// The shared dictionary is emptied before LOGIN is added, so entries left from earlier
			// use do not remain alongside it.
			tempDict.Clear();
			tempDict.Add("LOGIN","SUCCESS");
			flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEGCLogin);
			
			// Facebook Log
			Dictionary<string, string> loginParameters = new Dictionary<string, string>();
			string platform = "Game Center";
			platform = "Play Game Services"; 
			loginParameters.Add("LOGIN", platform);
			FacebookInterface facebook = FacebookInterface.SharedInstance();
			facebook.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, loginParameters);
			
			CIGamePlayer.Instance().SetFlurryStringInProgress("is_gc_login_event_posted", "true");
		}
	}

}
