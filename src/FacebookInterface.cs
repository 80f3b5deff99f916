/*
 * A single scene-persistent component that wraps the Facebook plugin: login and logout, permission
 * checks, profile sync with the game server, share and invite dialogs, friend and score queries,
 * and event logging. The login method stores the caller's callback and sets a pending flag. The
 * plugin's session-opened or login-failed event then runs responseHandler once, which saves the
 * token, fetches the user's details and can start synProfileData. That sync compares the server's
 * highest level with the local one and either restores the server profile or uploads local
 * progress. Every publishing call first passes through AskForRightPermission, which reads the
 * granted permissions and requests publish_actions when it is missing. Callback fields, the
 * pending flag and the cached friend lists are shared across these asynchronous paths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using Zalretra.GamePlayer;
using Zalretra.GameManager;

public enum FbLoginState { LoginSuccessfull, LoginFailedGeneric, LoginFailedNoNetwork, LoginFailedPermissionDenied, LoginFailedLoginCancelled }
public enum FbUserState { Online, Offline }
public enum FbRequestType { Login, GetFriends, GetFriendsDetails, GetFriendsInstalled, GetMyDetails, GetUserState, SubmitScore, PostScoreWithScreenShot, TellAFriend }
public enum FacebookEventType { kFbEventSimple, kFbEventWithParameter }
public enum FacebookEvent { kFbCompletedSessions, kFbGamesPlayed, kFbIPadPlayers, kFbIPhonePlayers, kFbLevelCompleted, kFbPaywallCompletion, kFbLoggedIn, kFbFriendsCount, kBoltSinks, kFbELifeRequests, kFbEMovesSent, kGameVersion, kFbEOfferPackShown, kFbOfferPackPurchased, kFbFirstPurchase, kPurchases, kFbEShares, kLocationEnabled, kFbETest }

//This class handles all Facebook specific functionality like Login,PostingScore and LogEvents.

public class FacebookInterface : MonoBehaviour
{
	// Singleton Instance
	private static FacebookInterface GlobalRef = null;
	// Singleton Accessor
	public static FacebookInterface SharedInstance()
	{
		// Creates the component on first use, on a new GameObject under the interface parent.
		// Awake also assigns GlobalRef, so an instance placed in a scene replaces this one.
		if(GlobalRef == null)
		{
			GameObject interfaceParent = InterfaceUtility.GetInterfaceUtilityParent();
			GlobalRef = new GameObject("FacebookInterface").AddComponent<FacebookInterface>();
			GlobalRef.transform.parent = interfaceParent.transform;
		}
		return GlobalRef;
	}

	/// <summary>
	/// Set true after a successful profile restore, or when the server reports the same level count
	/// from the same device. Cleared by Awake and logout.
	/// </summary>
	public bool mShouldSyncLevels = false;
	/// <summary>
	/// Chosen by each login call; when true, a successful login also runs synProfileData.
	/// </summary>
	private bool mSyncProfileAfterLogin = true;
	#region Members - Properties

	private FacebookUser m_loggedInUser;
	public FacebookUser loggedInUser
	{
		set
		{
			m_loggedInUser = value;
		}
		get
		{
			return m_loggedInUser;
		}
	}

	/// <summary>
	/// Holds the most recent friends response, wrapped as {"AllFriends": FacebookUser[]}. It is
	/// reset to null when the app resumes.
	/// </summary>
	private object mInstalledFriends = null;
	/// <summary>
	/// Accumulates installed friends merged across requests. Once it is non-null,
	/// GetInstalledFriends returns it without asking Facebook again, and logout clears it.
	/// </summary>
	private Dictionary<string, object> mInstalledFriendsDetailsArray = null;
	private FacebookUser[] m_myFriends;
	/// <summary>
	/// Filled by parseScoreListResponse with the entries that come before the user's own entry in
	/// the scores list.
	/// </summary>
	private FacebookUser[] m_myFriendsWhoScoredAboveMe;
	private bool m_isLoggedIn = false;
	public bool m_IsLoggedIn
	{
		set
		{
			m_isLoggedIn = value;
		}
		
		get
		{
			return m_isLoggedIn;
		}
	}
	/// <summary>
	/// The login caller's callback, run with an FbLoginState once the login result is known.
	/// </summary>
	private System.Action<object> m_loginCompletionHandler = null;
	/// <summary>
	/// AskForRightPermission points this and the failed handler at the same callback, so it
	/// receives true on success and false on failure.
	/// </summary>
	private System.Action<object> m_reauthorisationCompletionHandler = null;
	private System.Action<object> m_reauthorisationFailedHandler = null;
	System.Action<object> mInviteCompletionCallBack = null;
	/// <summary>
	/// Starts true and is set true again by login and logout. The first session-opened or
	/// login-failed event clears it, so each login request is answered only once.
	/// </summary>
	private bool m_isLoginResponsePending = true;
	/// <summary>
	/// Refreshed from the granted permissions after session open, after reauthorization and in
	/// AskForRightPermission. submitMyScore relies on it when a post is not compulsory.
	/// </summary>
	private bool m_hasPublishActions = false;
	/// <summary>
	/// Shared by synProfileData and both server handlers that follow it; each new sync call
	/// overwrites it.
	/// </summary>
	System.Action<object> onSyncCompletion = null;

	#endregion
	
	private Dictionary<string,object> m_fbParamDict = null;
	/// <summary>
	/// Created on first access and reused afterwards.
	/// </summary>
	public Dictionary<string,object> FbDict
	{
		get
		{
			if (m_fbParamDict == null)
			{
				m_fbParamDict = new Dictionary<string,object>();
			}
			return m_fbParamDict;
		}
	}
	
	#region Methods - General

	/// <summary>
	/// Fetching the user's details here does anything only when the session is already valid. A
	/// saved access token is put back into the plugin before login behaviour is set and the plugin
	/// is initialised.
	/// </summary>
	private void Awake()
	{
		GlobalRef = this;
		mShouldSyncLevels = false;
		m_loggedInUser = getDefaultFbUser();
		
		getMyDetails( delegate(object response)
		{
		});
		
		string facebookAccessToken = PlayerPrefs.GetString("FBAccessToken");
		if (!string.IsNullOrEmpty(facebookAccessToken))
		{
			Facebook.instance.accessToken = facebookAccessToken ;
			Facebook.instance.appAccessToken = PlayerPrefs.GetString("FBAppAccessToken");
		}
		FacebookAndroid.setSessionLoginBehavior( FacebookSessionLoginBehavior.SSO_ONLY );
		FacebookCombo.init();
	}

	/// <summary>
	/// Unknown values log a message and return an empty event name.
	/// </summary>
	string GetEventNameForEvent(FacebookEvent fbEvent)
	{
		string eventName = string.Empty;
		
		switch(fbEvent)
		{
		case FacebookEvent.kFbCompletedSessions:
			eventName = "Completed_Sessions";
			break;
		case FacebookEvent.kFbGamesPlayed:
			eventName = "Games_Played";
			break;
		case FacebookEvent.kFbIPadPlayers:
			eventName = "iPad_Players";
			break;
		case FacebookEvent.kFbIPhonePlayers:
			eventName = "iPhone_Players";
			break;
		case FacebookEvent.kFbLevelCompleted:
			eventName = "Level_Completed";
			break;
		case FacebookEvent.kFbPaywallCompletion:
			eventName = "Paywall_Completion";
			break;
		case FacebookEvent.kFbLoggedIn:
			eventName = "Logged_in";
			break;
		case FacebookEvent.kFbFriendsCount:
			eventName = "Friend_Count";
			break;
		case FacebookEvent.kBoltSinks:
			eventName = "Bolt_Sinks";
			break;
		case FacebookEvent.kFbELifeRequests:
			eventName = "Life_Requests";
			break;
		case FacebookEvent.kFbEMovesSent:
			eventName = "Moves_Sent";
			break;
		case FacebookEvent.kGameVersion:
			eventName = "Game_Version";
			break;
		case FacebookEvent.kFbEOfferPackShown:
			eventName = "Offer_Pack_Shown";
			break;
		case FacebookEvent.kFbOfferPackPurchased:
			eventName = "Offer_Pack_Purchased";
			break;
		case FacebookEvent.kFbFirstPurchase:
			eventName = "First_Purchase";
			break;
		case FacebookEvent.kPurchases:
			eventName = "Purchases";
			break;
		case FacebookEvent.kFbEShares:
			eventName = "Shares";
			break;
		case FacebookEvent.kLocationEnabled:
			eventName = "Location_Enabled";
			break;
		case FacebookEvent.kFbETest:
			eventName = "Test";
			break;
		default:
			DebugUtility.Log("Unknown Facebook Event!!");
			break;
		}
		return eventName;
	}

	/// <summary>
	/// With no valid session the callback gets false at once. Otherwise the message-count request
	/// decides, in GetMessageCountHandler, whether to restore or upload the profile.
	/// </summary>
	public void synProfileData(System.Action<object> onSyncCompleted = null)
	{
		onSyncCompletion = onSyncCompleted;
		if (isSessionValid())
		{
			ServerInterface.SharedInstance().GetMessageCount(GetMessageCountHandler, false);
		}
		else
		{
			if(onSyncCompletion != null)
			{
				onSyncCompletion(false);
			}
		}
	}

	void restoreProfileAction()
	{
		if (isSessionValid())
		{
			ServerInterface.SharedInstance().GetProfileData(RestoreProfileHandler, true);
		}
		else
		{
			if(onSyncCompletion != null)
			{
				onSyncCompletion(false);
			}
			DebugUtility.Log("User Needs to LogIn to FB!!");
		}
	}

	/// <summary>
	/// Each section of the server profile replaces local data only when its key is present, so
	/// missing sections keep their current local values. Achievements are reported whether the
	/// request succeeds or fails.
	/// </summary>
	void RestoreProfileHandler( ServerResponse response )
	{
		if (response.m_status == eResponseStatus.Success)
		{
			Dictionary<string, object> responseDict = response.m_data as Dictionary<string, object>;
			if (responseDict.ContainsKey("profile_data"))
			{
				Dictionary<string, object> profileData = responseDict["profile_data"] as Dictionary<string, object>;

				// Progress Data //
				if (profileData.ContainsKey("progress_data"))
				{
					CIGamePlayer.Instance ().mLevelProgress = profileData["progress_data"] as Dictionary<string,object>;
					CIGamePlayer.Instance().saveProgress();
				}
				
				// Powerup Data //
				if (profileData.ContainsKey("powerup_data"))
				{
					PowerupManager.SharedInstance().RestorePowerupData(profileData["powerup_data"] as Dictionary<string, object>);
				}
				
				// Paywall Data //
				if (profileData.ContainsKey("paywall_data"))
				{
					PaywallManager.SharedInstance().RestorePaywallData(profileData["paywall_data"] as Dictionary<string, object>);
				}
				
				//achievementdata  //
				if(profileData.ContainsKey("achievement_data"))
				{
					GCAchievementManager.SharedInstance().RestoreAchievementData(profileData["achievement_data"] as Dictionary<string, object>);

				}
				
				if(profileData.ContainsKey("followers_data"))
				{
					List<object> followerData = profileData["followers_data"] as List<object>;
					FollowersManager.SharedInstance().UpdateFollowersList(followerData);
				}
				SharedInstance().mShouldSyncLevels = true;
				
			}
			
			if(onSyncCompletion != null)
			{
				onSyncCompletion(true);
			}
			// Both flags are written only after a successful restore.
			CIGamePlayer.Instance().SetIntInProgress("free_bolt_credit", 1);
			PlayerPrefs.SetInt("setBoltCreditCheck",1);
			
			// Invoke finds the method by its name string, so renaming restoreLevelsScores would
			// silently stop the scores being restored. The 0.2 second delay runs it after this
			// handler has finished.
			Invoke ("restoreLevelsScores",0.2f);

		}else
		{
			if(onSyncCompletion != null)
				onSyncCompletion(false);
		}
		
		GCAchievementManager.SharedInstance().reportAllAchievements();
		
	}

	void restoreLevelsScores()
	{
		CIGameManager.Instance().restoreLevelsScoresDict();
	}

	void GetMessageCountHandler(ServerResponse response)
	{
		if (response.m_status == eResponseStatus.Success)
		{
			DebugUtility.Log("Got Msg Count");
			Dictionary<string, object> responseDict = response.m_data as Dictionary<string, object>;
			// Converted through decimal so that any numeric JSON type is accepted.
			int serverMaxLevel = (int) Convert.ToDecimal(responseDict["max_level"]);
			bool serverSameDevice = Convert.ToBoolean(responseDict["same_device"]);
			
			Dictionary<string, object> local_progress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
			// The local maximum level is the number of entries in the "levelprogress" dictionary.
			// With the server at 12 and the local count at 10, local scores are cleared and the
			// server profile is restored. With the server at 8 and the local count at 10, local
			// progress is uploaded. With equal counts, the profile is restored only when the
			// server reports a different device.
			int localMaxLevel = local_progress.Count;
			
			if(serverMaxLevel > localMaxLevel)
			{
				CIGameManager.Instance().clearLevelsScoreDict();
				restoreProfileAction();
			}
			else if(serverMaxLevel < localMaxLevel)
			{
				// The callback reports success before the upload starts; the upload's own result
				// is only logged.
				if(onSyncCompletion != null)
					onSyncCompletion(true);
				ServerInterface.SharedInstance().SaveProfileData(SaveProfileDataType.Progress, delegate (ServerResponse response_content) {
					if (response_content.m_status == eResponseStatus.Success)
					{
						DebugUtility.Log("Zalretra: Save Data Successful");
					}
					else
					{
						DebugUtility.Log("Zalretra: Save Data Failure");
					}
				});
			}
			else if(serverMaxLevel == localMaxLevel)
			{
				if (!serverSameDevice)
				{
					CIGameManager.Instance().clearLevelsScoreDict();
					restoreProfileAction();
				}
				else
				{
					 if(onSyncCompletion != null)
					    onSyncCompletion(true);
					SharedInstance().mShouldSyncLevels = true;
				}
			}
		}
		else
		{
			if(onSyncCompletion != null)
				onSyncCompletion(false);
		}
	}
	
	void LogEvent(FacebookEvent fbEvent)
	{
		string eventName = GetEventNameForEvent(fbEvent);
		FacebookCombo.logEvent(eventName, null);
	}

	/// <summary>
	/// details must not be null. If any value fails to convert, the method returns without logging
	/// the event at all.
	/// </summary>
	void LogEventWithParameters(FacebookEvent fbEvent, Dictionary<string,string> details)
	{
		string eventName = GetEventNameForEvent(fbEvent);
		Dictionary<string,object> convertedDict = new Dictionary<string,object>();
		foreach (KeyValuePair<string,string> paramPair in details) 
		{	
			object value = null;
			try {
				value = Convert.ChangeType(paramPair.Value, typeof(object));
				convertedDict.Add(paramPair.Key, value);
			}
			catch (InvalidCastException)
			{
				return;
			}
		}
		FacebookCombo.logEvent(eventName,convertedDict);
	}
	
	/// <summary>
	/// Entry point for other classes. details is only read for parameterised events.
	/// </summary>
	public void LogEvent(FacebookEventType eventType,FacebookEvent eventName, Dictionary<string,string> details = null)
	{
		switch(eventType)
		{
		case FacebookEventType.kFbEventSimple:
			LogEvent(eventName);
			break;
		case FacebookEventType.kFbEventWithParameter:
			LogEventWithParameters(eventName,details);
			break;
		default:
			DebugUtility.Log("Unknown Facebook Event Type!!");
			break;
		}
	}
	
	#endregion
	
	#region Methods - FB SDK Delegates
	
	/// <summary>
	/// OnDisable removes these same handlers, which keeps a disable and re-enable from attaching
	/// them twice.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impression events
		FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
		FacebookManager.loginFailedEvent += loginFailedEvent;
		FacebookManager.reauthorizationFailedEvent += reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent += reauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent += graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent += graphRequestFailed;
		
	}

	void OnDisable()
	{
		// Remove all event handlers
		FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
		FacebookManager.loginFailedEvent -= loginFailedEvent;
		FacebookManager.reauthorizationFailedEvent -= reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent -= reauthorizationSucceededEvent;
		FacebookManager.graphRequestCompletedEvent -= graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent -= graphRequestFailed;
	}
	
	#endregion

	#region Methods - Public

	//There are multiple request each with its individual selector Handlers(methods to handle response)
	//The following three delegate methods also inform what to do when facebook redirects.
	//Here we check if facebook has redirected with permission and depending on that we do or update the user.

	private void sessionOpenedEvent()
	{
		DebugUtility.Log( "FacebookInterface: login successfull" );
		// The permission check is asynchronous, so m_hasPublishActions may still hold its old
		// value while the login response below is being handled.
		GetSessionPermissions(delegate(List<object> permissionList) {
			if (permissionList != null)
			{
				m_hasPublishActions = permissionList.Contains("publish_actions");
			}
			else
			{
				DebugUtility.Log("Could not retrieve session permission");
			}
		});
		
		// The login result is passed on only while a login request is pending, so later session
		// events do not run the login callback again.
		if(m_isLoginResponsePending)
		{
			m_isLoginResponsePending = false;
			string facebookAccessToken = null;
			facebookAccessToken = FacebookCombo.getAccessToken();
			// The access token is passed as the response data. If it is null, responseHandler
			// treats the login as failed.
			responseHandler(FbRequestType.Login, facebookAccessToken, null, m_loginCompletionHandler);
			GCAchievementManager.SharedInstance().UpdateAchievementProgress(GCAchievementTriggeringCondition.kLoginFB, 1);
		}
	}

	private void loginFailedEvent(P31Error error)
	{
		DebugUtility.Log( "FacebookInterface: login failed" );
		if(m_isLoginResponsePending)
		{
			m_isLoginResponsePending = false;
			responseHandler(FbRequestType.Login, null, error, m_loginCompletionHandler);
		}
	}
	
	private void graphRequestCompletedEvent(object obj)
	{
		DebugUtility.Log( "FacebookInterface: graph request successfull" );
	}
	
	private void graphRequestFailed(P31Error error)
	{
		DebugUtility.Log( "FacebookInterface: graph request failed" );
	}
	
	private void reauthorizationSucceededEvent()
	{
		DebugUtility.Log( "reauthorizationSucceededEvent" );
		// Permissions are re-read so that m_hasPublishActions reflects the newly granted publish
		// permission.
		GetSessionPermissions(delegate(List<object> permissionList) {
			if (permissionList != null)
			{
				m_hasPublishActions = permissionList.Contains("publish_actions");
			}
			else
			{
				DebugUtility.Log("Could not retrieve session permission");
			}
		});
		
		if(m_reauthorisationCompletionHandler != null)
		{
			m_reauthorisationCompletionHandler(true);
		}
	}
	
	private void reauthorizationFailedEvent(P31Error error)
	{
		if(m_reauthorisationFailedHandler != null)
		{
			m_reauthorisationFailedHandler(false);
		}
	}

	//A user needs to login to continue.
	public void login( System.Action<object> onCompletion,bool inSyncProfile = true )
	{
		DebugUtility.Log("FacebookInterface: requesting login");
		mSyncProfileAfterLogin = inSyncProfile;
		m_loginCompletionHandler = onCompletion;
		m_isLoginResponsePending = true;
		var permissions = new string[] { "user_friends","public_profile"};
		FacebookCombo.loginWithReadPermissions( permissions );
	}

	/// <summary>
	/// Clears cached users, friends, callbacks and the saved tokens. It stores "Invalid" as the
	/// player id and re-arms the pending flag, so the next session event counts as a fresh login.
	/// </summary>
	public void logout()
	{
		FacebookCombo.logout();
		PlayerPrefs.SetString("PlayerFbId","Invalid");
		m_IsLoggedIn = false;
		mShouldSyncLevels = false;
		FollowersManager.SharedInstance().clearAllFollowersList();
		m_loggedInUser = getDefaultFbUser();
		m_myFriends = null;
		m_myFriendsWhoScoredAboveMe = null;
		m_isLoginResponsePending = true;
		m_hasPublishActions = false;
		
		mInstalledFriends = null;
		mInstalledFriendsDetailsArray = null;
		m_loginCompletionHandler = null;
		m_reauthorisationCompletionHandler = null;
		m_reauthorisationFailedHandler = null;

		PlayerPrefs.SetString("FBAccessToken", string.Empty);
		PlayerPrefs.SetString("FBAppAccessToken", string.Empty);
		PlayerPrefs.Save();
	}

	//used in achievement manager to share player's acheivements.
	public void postImageWithMessageAndLinkToImage(string message,string Name, string linkToImage,string description, System.Action<string,object> completionHandler)
	{
		string linkURL = "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra";

		string shareCaption = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("caption");
		
		var dict = new Dictionary<string,string>()
		{
			{ "message", message },
			{ "link", linkURL },
			{ "name",Name},
			{ "picture", linkToImage },
			{ "caption",shareCaption},
			{ "actions", "[{'name':'garviTra','link':'http://www.garvitra.example'}]"},
			{ "description",description}
		};
		FacebookCombo.showDialog ("feed", dict);
	}

	public void shareDialog(string postMsg,string picture,string caption,  System.Action<object> onCompletion)
	{
		DebugUtility.Log("FacebookInterface: requesting tellAFriend");
		
		if(!isSessionValid())
		{
			login (delegate(object obj) {
				// The login callback gets a boxed FbLoginState, which is converted through int
				// before it is compared.
				FbLoginState loginStatus = (FbLoginState)((int)(obj));
				if(loginStatus == FbLoginState.LoginSuccessfull)
				{
					tellAFriend(postMsg,onCompletion);
				}
				else
				{
					DebugUtility.Log("FBInterface tellAFriend: FB Login Failed");
				}
			}, true);
		}
		else
		{
			Dictionary<string, object> photoParams = new Dictionary<string, object>()
			{
				{ "link", "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra" },
				{ "name", "SpellUp" },
				{ "picture", picture },
				{ "caption", caption },
				{ "description",postMsg}
			};
			FacebookCombo.showFacebookShareDialog(photoParams);
		}
	}

	/// <summary>
	/// When there is no session it logs in first and then calls itself again with
	/// isLevelCompleteScreen false. The login event is logged only in that login path.
	/// </summary>
	public void tellAFriend( string postMsg, System.Action<object> onCompletion,bool isLevelCompleteScreen = false)
	{
		DebugUtility.Log("FacebookInterface: requesting tellAFriend");
		
		if(!isSessionValid())
		{
			login (delegate(object obj) {
				FbLoginState loginStatus = (FbLoginState)((int)(obj));
				if(loginStatus == FbLoginState.LoginSuccessfull)
				{
					if(isLevelCompleteScreen)
					{
						LogFacebookLoginEvent();
					}
					tellAFriend(postMsg,onCompletion,false);
				}
				else
				{
					DebugUtility.Log("FBInterface tellAFriend: FB Login Failed");
				}
			}, true);
		}
		else
		{
			Dictionary<string, object> photoParams = new Dictionary<string, object>()
			{
				{ "link", "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra" },
				{ "name", "SpellUp" },
				{ "picture", "http://www.garvitra.example/ci/icon.png" },
				{ "description",postMsg}
			};
			FacebookCombo.showFacebookShareDialog(photoParams);
		}
	}

	/// <summary>
	/// Logs in first when needed and then calls itself again, so the dialog opens once a session
	/// exists.
	/// </summary>
	public void sharePhoto(string url,string description, System.Action<object> onCompletion)
	{
		if(!isSessionValid())
		{
			login (delegate(object obj) {
				FbLoginState loginStatus = (FbLoginState)((int)(obj));
				if(loginStatus == FbLoginState.LoginSuccessfull)
				{
					sharePhoto(url,description,onCompletion);
				}
				else
				{
					DebugUtility.Log("FBInterface tellAFriend: FB Login Failed");
				}
			}, true);
		}
		else
		{
			Dictionary<string, object> photoParams = new Dictionary<string, object>()
			{
				{ "link", "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra" },
				{ "name", "SpellUp" },
				{ "picture", url },
				{ "message",description},
			};
			FacebookCombo.showFacebookShareDialog(photoParams);
		}
	}

	//posts the user's score on the wall.
	public void postScoreOnWall( long score, System.Action<object> onCompletion)
	{
		// Builds a fixed English message from the user's name and the score, then posts it through
		// PostMessage.
		DebugUtility.Log("FacebookInterface: requesting postScoreOnWall");
		string linkUrl = string.Empty;
		linkUrl = "www.garvitra.example";
		
		string postMsg = string.Format("{0} has blazed past {1} score in #Dhoom3TheGame ! Think you can do better? Prove it! {2}",
		                               m_loggedInUser.m_name, score, linkUrl);
		PostMessage(postMsg,onCompletion);
	}
	
	//posts the friends' scores on the wall.
	public void postBeatMessageOnWall( string friendName, System.Action<object> onCompletion)
	{	
		DebugUtility.Log("FacebookInterface: requesting postScoreOnWall");
		string postMsg = string.Format("{0} could beat the score of\n {2} in{1}#Dhoom3Game",
		                               m_loggedInUser.m_name, " ", friendName );
		PostMessage( postMsg, onCompletion);
	}
	
	public string getLaunchUrl()
	{
		string url = FacebookCombo.getAppLaunchUrl();
		return url;
	}

	public bool isSessionValid()
	{
		return FacebookCombo.isSessionValid();
	}
	
	//fetches facebook friends.
	public void getFriends(System.Action<object> completionHandler)
	{
		if(!isSessionValid())
		{
			return;
		}
		
		DebugUtility.Log("FacebookInterface: requesting getFriends");
		const string path = "me/friends";
		Facebook.instance.graphRequest (path, HTTPVerb.GET,delegate(string str, object obj) {
			responseHandler(FbRequestType.GetFriends, obj, str,completionHandler);
		});
	}
	
	/// <summary>
	/// The response is split into all scored users and those listed before the user's own entry.
	/// The handler receives a dictionary with "AllFriends" and "FriendsScoreAboveMe".
	/// </summary>
	public void getFriendsScore(System.Action<object> completionHandler)
	{
		if(!isSessionValid())
		{
			return;
		}
		
		DebugUtility.Log("FacebookInterface: requesting getFriendsScore");
		var path = string.Format("{0}/scores", "YOUR_FACEBOOK_APP_ID");
		
		Facebook.instance.graphRequest (path, HTTPVerb.GET,delegate(string str, object obj) {
			responseHandler(FbRequestType.GetFriendsDetails, obj, str,completionHandler);
		});
	}
	
	public void getMyDetails(System.Action<object> oncompletion)
	{
		if(!isSessionValid())
		{
			return;
		}
		
		DebugUtility.Log("FacebookInterface: requesting getMyDetails");
		Facebook.instance.graphRequest("me", delegate(string str, object obj) {
			DebugUtility.Log("FacebookInterface: got my details " + str);
			responseHandler(FbRequestType.GetMyDetails, obj, str, oncompletion);
		});
	}
	
	/// <summary>
	/// Checks no session first. Any non-null graph response reports Online, and a null response
	/// reports Offline through onError.
	/// </summary>
	public void isUserOnline(System.Action<object> oncompletion)
	{
		Facebook.instance.graphRequest("me?fields=id", delegate(string str, object obj) {
			responseHandler(FbRequestType.GetUserState, obj, str, oncompletion);
		});
	}
	
	public FacebookUser getCurrentUser()
	{
		return m_loggedInUser;
	}
	
	/// <summary>
	/// The handler gets "AuthorizationFailed" when permission is refused or cannot be read. It is
	/// not called when there is no session, because GetSessionPermissions returns early.
	/// </summary>
	public void postImage(byte[] image, string message, System.Action<string, object> completionHandler)
	{
		AskForRightPermission (delegate(object response) {
			if (response != null && (bool)response == true) {
				Facebook.instance.postImage(image,message,completionHandler);
			} else if (response != null && (bool)response == false) {
				completionHandler("AuthorizationFailed", null);
			} else {
				completionHandler("AuthorizationFailed", null);
			}
		});
	}

	/// <summary>
	/// The user's own id counts as a match, because getInstalledFriendsIds adds it.
	/// </summary>
	public bool isFbFriend(string fid)
	{
		bool val = false;
		val = getInstalledFriendsIds().Contains(fid);
		return val;
	}

	/// <summary>
	/// Returns an empty list until installed friends have been fetched. After that it returns every
	/// cached friend id plus the user's own id.
	/// </summary>
	public List<string> getInstalledFriendsIds()
	{
		List<string> inFriendList = new List<string>();
		if(mInstalledFriendsDetailsArray != null)
		{
			Dictionary<string, object> responseData = mInstalledFriendsDetailsArray;
			FacebookUser[] m_myFriends = responseData["AllFriends"] as FacebookUser[];
			foreach (FacebookUser uFriend in m_myFriends)
			{
				inFriendList.Add(uFriend.m_id);
			}
			inFriendList.Add(getCurrentUser().m_id);
		}
		return inFriendList;
	}

	/// <summary>
	/// The handler is called only through the plugin after permission is granted; on refusal it is
	/// never called.
	/// </summary>
	public void postImage(string imageUrl, string message, System.Action<string, object> completionHandler)
	{
		AskForRightPermission (delegate(object response) {
			if (response != null && (bool)response == true) {
				Facebook.instance.postImage(imageUrl,message,completionHandler);
			}

		});
	}
	
	public void tagFriendsToPhoto(string photoId,string friendsId, System.Action<string, object> completionHandler)
	{
		Facebook.instance.tagFriendsToPhoto(photoId,friendsId	,completionHandler);
	}
	
	//posts score to facebook
	public void submitMyScore(long score, System.Action<object> completionHandler,bool isCompulsory = true)
	{
		DebugUtility.Log("FacebookInterface: requesting submitMyScore");
		
		const string path = "me/scores";
		string appAccessToken = Facebook.instance.appAccessToken;
		string accessToken = Facebook.instance.accessToken;
		
		var parameters = new Dictionary<string, object>()
		{
			{ "score", score.ToString() },
			{ "app_access_token", appAccessToken },
			{ "access_token", accessToken }
		};
		
		if(isCompulsory == true)
		{			
			//Ask for permission to publish
			AskForRightPermission (delegate(object response) {
				
				if (response != null && (bool)response == true) {
					Facebook.instance.graphRequest (path, HTTPVerb.POST, parameters, delegate(string error, object obj) {
						responseHandler (FbRequestType.SubmitScore, obj, error, completionHandler);
					});
				}
			});
		}
		else if(m_hasPublishActions)
		{			
			Facebook.instance.graphRequest (path, HTTPVerb.POST, parameters, delegate(string error, object obj) {
				responseHandler (FbRequestType.SubmitScore, obj, error, completionHandler);
			});
		}
	}
	
	/// <summary>
	/// Shows the invite dialog when no "InvitedDate" is stored, or when the stored text differs
	/// from today's date in DateTime.ToString format. This method never writes that key itself.
	/// </summary>
	public void showInviteFriendsDialogueIfValid()
	{
		if(isSessionValid())
		{
			if(PlayerPrefs.HasKey("InvitedDate"))
			{
				string lastInviteDateStr = PlayerPrefs.GetString("InvitedDate");
				//if 1 day has passed from the last invite date then invite again
				if(DateTime.Now.Date.ToString() != lastInviteDateStr)
				{
					showInviteFriendsDialogue();
				}
			}
			else
			{
				showInviteFriendsDialogue();
			}
		}
	}
	
	public void showInviteFriendsDialogue(System.Action<object> inviteCallback = null)
	{
		if(inviteCallback != null)
		{
			mInviteCompletionCallBack = inviteCallback	;
		}
		else
		{
			mInviteCompletionCallBack = null;
		}
		
		var dict = new Dictionary<string,string>()
		{
			{ "app_id", "YOUR_FACEBOOK_APP_ID" },
			{ "message", Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("invite_details") },
			{ "title", Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("invite_title") },
			{ "filters", "app_non_users" },
			{ "callback", "onInviteComplete" }
		};
		// Subscribes on every call. onInviteComplete unsubscribes as its first step, so one
		// completed dialog runs it once.
		FacebookManager.dialogCompletedWithUrlEvent += onInviteComplete;
		FacebookCombo.showDialog ("apprequests", dict);
	}
	
	/// <summary>
	/// Reuses the analytics interface's shared dictionary. The level used is the higher of the
	/// completed count and the current level.
	/// </summary>
	void LogInviteFriendsEvent(int count)
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance ();
		Dictionary<string,string> dict = flurry.FlurryDict;
		dict.Clear ();

		int levelNumber = CIGameManager.Instance().getNumberOfLevelsCompleted();
		levelNumber = (CIGamePlayer.Instance().mCurrentLevel > levelNumber)?(CIGamePlayer.Instance().mCurrentLevel):(levelNumber);
		string numString = "Level " + levelNumber.ToString("000");
		string levelsString = "Sent_";
		
		// Invite counts are grouped into buckets: 3 gives "Sent_3", 7 gives "Sent_5_10" and 600
		// gives "Sent_501_infinity". The bucket is the key and the padded level (for example
		// "Level 007") is the value.
		if(count <= 4)
		{
			levelsString = "Sent_"+count.ToString();
		}
		else if(count >= 5 && count <= 10)
		{
			levelsString = "Sent_5_10";
		}
		else if(count >= 11 && count <= 20)
		{
			levelsString = "Sent_11_20";
		}
		else if(count >= 21 && count <= 50)
		{
			levelsString = "Sent_21_50";
		}
		else if(count >= 51 && count <= 100)
		{
			levelsString = "Sent_51_100";
		}
		else if(count >= 101 && count <= 200)
		{
			levelsString = "Sent_101_200";
		}
		else if(count >= 201 && count <= 500)
		{
			levelsString = "Sent_201_500";
		}
		else if(count  >= 501)
		{
			levelsString = "Sent_501_infinity";
		}
		
		dict.Add(levelsString,numString);
		flurry.LogEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEInvite, false);
	}
	
	void onInviteComplete(string response)
	{
		FacebookManager.dialogCompletedWithUrlEvent -= onInviteComplete;
		string requestID = string.Empty;
		// In the success path the part after "request" is read up to the first '&'. When no
		// request id is found, neither an event nor the callback runs.
		if (response.Contains("fbconnect://success"))
		{
			int loc = response.IndexOf("request");
            if (loc > 0)
            {
				loc = loc + 8; // for 'request='

				int locEnd = response.IndexOf("&");
                requestID = response.Substring(loc, locEnd - loc);
			}
			if (!string.IsNullOrEmpty(requestID))
            {
				string tempString = response;
				
				// Counts the 'D' characters in the response, and one id is extracted per 'D'.
				int Count = response.Split('D').Length - 1;
				string[] requestIDs = new string[Count];
				for(int i = 0; i < Count; i++)
				{
					// Each pass drops the text up to and including the next 'D', skips one more
					// character, and reads up to the next '&' or to the end.
					tempString = tempString.Substring(tempString.IndexOf('D') + 1);
					int locEndTemp = tempString.IndexOf("&");
					
					//check if it is the last requestID
					if(locEndTemp > 0)
					{
						requestIDs[i] = tempString.Substring(1, locEndTemp - 1);
					}
					else
					{
						requestIDs[i] = tempString.Substring(1, tempString.Length - 1);
					}
				}
				
				int count;
				try {
					count = requestIDs.Length;
				}catch 
				{
					count = 0;
				}
        		if(count > 0)
				{
					LogInviteFriendsEvent(count);
				}
				
				if(requestIDs != null)
				{
					if(mInviteCompletionCallBack != null)
					{
						mInviteCompletionCallBack(requestIDs.Length);
						mInviteCompletionCallBack = null;
					}
				}
				else
				{
					mInviteCompletionCallBack(0);
					mInviteCompletionCallBack = null;
				}
            }
		}
		else if(!string.IsNullOrEmpty(response))
		{
			//cancel from close button - format D<userid>D<userid>
			int Count = response.Split('D').Length - 1;
			
			int count;
			try {
				count = Count;
			}catch 
			{
				count = 0;
			}
    		if(count > 0)
			{
				LogInviteFriendsEvent(count);
			}
			
			if(mInviteCompletionCallBack != null)
			{
				mInviteCompletionCallBack(Count);
				mInviteCompletionCallBack = null;
			}
		}
	}
	
	/// <summary>
	/// Logs in first when there is no session. The dialog opens only if that login succeeds.
	/// </summary>
	public void InviteFriends()
	{
		if(isSessionValid())
		{
			FBInviteFriends();
		}
		else
		{
			login(delegate(object responseData) {
				var loginState = (FbLoginState)responseData;
				if(loginState == FbLoginState.LoginSuccessfull) {
					FBInviteFriends();
				}
			}, true);
		}
	}
	
	void FBInviteFriends()
	{
		string title = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("invite_friends");
		string message = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("play_this_game");
		var dict = new Dictionary<string,string>()
		{
			{ "title", title },
			{ "message", message }
		};	
		FacebookCombo.showDialog ("apprequests", dict);
	}
	
	/// <summary>
	/// The handler receives the names of permissions whose status is "granted". It gets null on a
	/// graph error, and an empty list when the response is neither a Dictionary nor a JsonObject.
	/// With no session it is never called, which also stalls AskForRightPermission.
	/// </summary>
	public void GetSessionPermissions(System.Action<List<object>> completionHandler)
	{
		if(!isSessionValid())
		{
			return;
		}
		const string Path = "me/permissions";
		Facebook.instance.graphRequest (Path, delegate(string str, object obj) {
			if (str == null)
			{
				List<object>permissionsList = new List<object>();
				DebugUtility.Log ("obj type "+obj.GetType().ToString());
				List<object> responseList = null;
				// A JsonObject response is turned back into text and parsed with MiniJSON, so both
				// branches read the same "data" list.
				if (obj.GetType() == typeof(Dictionary<string, object>))
				{
					responseList = (obj as Dictionary<string, object>)["data"] as List<object>;
				}
				else if (obj.GetType() == typeof(JsonObject))
				{
					string str3 = obj.ToString();
					var googleResponseDict = MiniJSON.Json.Deserialize(str3);
					var responseData = googleResponseDict as Dictionary<string, object>;
					responseList = responseData["data"] as List<object>;
				}
				
				if (responseList != null)
				{
					for (int i = 0; i < responseList.Count; i++)
					{
						Dictionary<string, object> tempObj = responseList[i] as Dictionary<string, object>;
						DebugUtility.Log ("User permission "+tempObj["permission"]);
						string name = tempObj["permission"] as string;
						string status = tempObj["status"] as string;
						if (name != null && status != null && status == "granted")
						{
							permissionsList.Add(name);
						}
					}
				}
				if (completionHandler != null)
				{
					completionHandler(permissionsList);
				}
			}
			else
			{
				DebugUtility.Log ("GetSessionPermissions error "+str);
				if (completionHandler!= null)
				   completionHandler(null);
			}
		}
		);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
		}
		else
		{
			// Only the latest friends response is dropped on resume; the merged list in
			// mInstalledFriendsDetailsArray is kept.
			mInstalledFriends = null;
		}
	}
	
	public void GetInstalledFriends( System.Action<object> completionHandler)
	{
		if(!isSessionValid())
		{
			return;
		}
		
		// A cached list is returned synchronously, so the handler can run before this method
		// returns.
		if(mInstalledFriendsDetailsArray != null)
		{
			completionHandler(mInstalledFriendsDetailsArray);
		}
		else
		{
			DebugUtility.Log("OpenGraph GetFriends");
			const string path = "me/friends?fields=name,installed,first_name,last_name";
			Facebook.instance.graphRequest(path, delegate(string str, object obj) {
				responseHandler(FbRequestType.GetFriendsInstalled, obj, str, completionHandler);
			});
		}
	}

	/// <summary>
	/// Shows an app-request dialog with fixed title and message text, only when a session is valid.
	/// </summary>
	public void SendAppRequestToFriends(List<string> friendsList, System.Action<object> completionHandler)
	{
		if(!isSessionValid())
		{
			return;
		}

		var dict = new Dictionary<string,string>()
		{
			{ "title", "This Is The Title" },
			{ "message", "message goes here" }
		};	
		FacebookCombo.showDialog ("apprequests", dict);
	}
	
	/// <summary>
	/// The picture is cropped to its centered square only when it is at least as large as the
	/// widget in both dimensions; smaller pictures are assigned unchanged. A null picture clears
	/// the widget's texture.
	/// </summary>
	public void DisplayFBPicOnSquareUITexture(Texture fbPic,UITexture uiTex)
	{
		if(null != uiTex)
		{
			if(null != fbPic)
			{
				int inWidth = fbPic.width;
				int inHeight = fbPic.height;
				int uiWidth = uiTex.width;
				int uiHeight = uiTex.height;
				if((uiWidth <= inWidth)&&(uiHeight <= inHeight))
				{
					fbPic = GetSmallTextureBasedOnMinDim(fbPic);
				}
			}
			uiTex.mainTexture = fbPic;
		}
	}
	
	/// <summary>
	/// Returns the centered square crop under the same size rule, or the original texture. It
	/// returns null when the source is not a Texture2D and gets cropped.
	/// </summary>
	public Texture GetCircularFBPicForSquareUITexture(Texture fbPic,UITexture uiTex)
	{
		Texture fbCirclePic = fbPic;
		if ((null != uiTex) && (null != fbPic))
		{
			int inWidth = fbPic.width;
            int inHeight = fbPic.height;
            int uiWidth = uiTex.width;
            int uiHeight = uiTex.height;
            if ((uiWidth <= inWidth) && (uiHeight <= inHeight))
            {
				DebugUtility.Log("**** GetCircularFBPicForSquareUITexture");
                fbCirclePic = GetSmallTextureBasedOnMinDim(fbPic);
            }
		}
		return fbCirclePic;
	}
	
	private Texture GetSmallTextureBasedOnMinDim(Texture tex)
	{
		Texture returnTex = null;
		Texture2D tex2D = tex as Texture2D;
		// For a 200x100 texture, the crop side is 100, the x offset is (200-100)/2 = 50 and the y
		// offset is 0. The call is then GetPixels(50, 0, 100, 100).
		int textureDim = Math.Min(tex.width,tex.height);
		int yPosition = (tex.width - textureDim) / 2;
		int xPosition = (tex.height - textureDim) / 2;
		if(null != tex2D)
		{
			Color[] pixelColorsOfTex = tex2D.GetPixels(yPosition,xPosition,textureDim,textureDim);
			Texture2D newTex2D = new Texture2D(textureDim,textureDim);
			newTex2D.SetPixels(pixelColorsOfTex);
			newTex2D.Apply();
			returnTex = newTex2D;
		}
		return returnTex;
	}
	
	/// <summary>
	/// The post is sent only after the publish permission is confirmed. On refusal onCompletion is
	/// never called.
	/// </summary>
	public void PostMessage( string postMsg, System.Action<object> onCompletion)
	{
		DebugUtility.Log("Post message: "+postMsg);
		AskForRightPermission (delegate(object response) {
			if (response != null && (bool)response == true) {
				Facebook.instance.postMessage(postMsg, delegate(string str, object obj) {
					responseHandler(FbRequestType.PostScoreWithScreenShot, obj, str,onCompletion);
				});
			}
		});	
	}
	
	#endregion
	#region Methods - Private
	
	/// <summary>
	/// Central handler for every request type. A null response goes to onError, and only login
	/// passes its error object on. The logged-in flag is set true before the error check and set
	/// false again only for errors that are not permission errors.
	/// </summary>
	private void responseHandler(FbRequestType type, object responseData, object exception, System.Action<object> onCompletionHandler)
	{
		if(responseData == null)
		{
			if(type == FbRequestType.Login)
			{
				onError(type, onCompletionHandler,exception);
			}
			else
			{
				onError(type, onCompletionHandler);
			}
			return;
		}
		DebugUtility.Log("FacebookInterface: responseHandler " + type + " rd: " + (type == FbRequestType.Login ? "<hidden>" : responseData.ToString()) + " ex: " + exception);
		Type rType = responseData.GetType() ;
		DebugUtility.Log("FacebookInterface: responsetype " + rType);
		
		m_isLoggedIn = true;
		if(rType == typeof(Dictionary<string,object>) && (responseData as Dictionary<string, object>).ContainsKey("error"))
		{
			bool isErrorDueToPermission = false;
			Dictionary<string, object> errorDict = (responseData as Dictionary<string, object>)["error"] as Dictionary<string, object>;
			if (errorDict.ContainsKey("code"))
			{
				int errorCode = Convert.ToInt32(errorDict["code"]);
				// Error code 506 is the one code treated as a permission error, which keeps the
				// user logged in.
				if(errorCode == 506)
				{
					isErrorDueToPermission = true;
				}
			}
			if(!isErrorDueToPermission)
				m_isLoggedIn = false; // user needs to login again.
			
			if(type == FbRequestType.PostScoreWithScreenShot || type == FbRequestType.TellAFriend)
			{
				if(!isErrorDueToPermission)
				{
					// For post and share requests, any other error clears the saved token and
					// starts a new login with profile sync. The caller still receives failure
					// right away.
					PlayerPrefs.SetString("FBAccessToken",string.Empty);
					login (delegate(object obj) {
					}, true);
				}
				onError(type, onCompletionHandler);
			}
			else
			{
				onError(type, onCompletionHandler);
			}
			return;
		}
		
		// For login, responseData is the access token string, and the token is saved to
		// PlayerPrefs before the user's details are requested.
		if (type == FbRequestType.Login)
		{
			if(exception == null)
			{
				DebugUtility.Log( "FBInterface: login successfull" );
				Facebook.instance.accessToken = responseData as string;
				
				//Store FB Session in the playerPref
				PlayerPrefs.SetString("FBAccessToken",responseData as string);
				PlayerPrefs.SetString("FBAppAccessToken",Facebook.instance.appAccessToken);
				PlayerPrefs.Save();
				
				getMyDetails(delegate(object response) {
					// A null details response counts as a network failure: the session is logged
					// out and the caller gets LoginFailedNoNetwork.
					if (response == null)
					{
						logout();
						if (onCompletionHandler != null)
							onCompletionHandler(FbLoginState.LoginFailedNoNetwork);
					}
					else
					{
						if(mSyncProfileAfterLogin )
						{
							synProfileData(null);
						}
						
						// The user's own id is removed from the followed list before it is saved
						// as "PlayerFbId".
						FollowersManager.SharedInstance().unFollowFid(getCurrentUser().m_id);
						PlayerPrefs.SetString("PlayerFbId",getCurrentUser().m_id);
						if (onCompletionHandler != null)
							onCompletionHandler(FbLoginState.LoginSuccessfull);
					}
				});
			}
			else
			{
				DebugUtility.Log("FBInterface: login failed");
				m_loggedInUser = getDefaultFbUser();
				m_isLoggedIn = false;
				if (onCompletionHandler != null)
					onCompletionHandler(FbLoginState.LoginFailedGeneric);
			}
		}
		else if(type == FbRequestType.GetFriendsDetails)
		{
			DebugUtility.Log("FacebookInterface: response submit my score "+ exception);
			
			// An error or an unknown response type leaves both lists empty. The handler is then
			// called with no null check, so it must not be null.
			if(exception == null)
			{
				if (responseData.GetType() == typeof(Dictionary<string, object>))        
				{
					List<object> responseList = (responseData as Dictionary<string, object>)["data"] as List<object>;
					parseScoreListResponse(responseList);
				}
				else if (responseData.GetType() == typeof(JsonObject))
				{
					string str3 = responseData.ToString();
					var googleResponseDict = MiniJSON.Json.Deserialize(str3);
					var responseData2 = googleResponseDict as Dictionary<string, object>;
					List<object> responseList = responseData2["data"] as List<object>;
					parseScoreListResponse(responseList);
				}
				else
				{
					m_myFriends = new FacebookUser[0];
					m_myFriendsWhoScoredAboveMe = new FacebookUser[0];
				}
			}
			else
			{
				m_myFriends = new FacebookUser[0];
				m_myFriendsWhoScoredAboveMe = new FacebookUser[0];
			}
			
			Dictionary<string, object> responseDict = new Dictionary<string, object>();
			responseDict.Add("FriendsScoreAboveMe", m_myFriendsWhoScoredAboveMe);
			responseDict.Add("AllFriends", m_myFriends);
			
			onCompletionHandler(responseDict);
		}
		// Graph API Update
		else if(type == FbRequestType.GetFriends || type == FbRequestType.GetFriendsInstalled)
		{
			DebugUtility.Log("FacebookInterface: response GetFriends "+ exception + " END ");
			
			if(exception == null)
			{
				if (responseData.GetType() == typeof(Dictionary<string, object>))        
				{
					List<object> responseList = (responseData as Dictionary<string, object>)["data"] as List<object>;
					DebugUtility.Log("FacebookInterface: GetFriends count"+ responseList.Count + " END ");
					parseFriendsListResponse(responseList);
				}
				else if (responseData.GetType() == typeof(JsonObject))
				{
					string str3 = responseData.ToString();
					var googleResponseDict = MiniJSON.Json.Deserialize(str3);
					var responseData2 = googleResponseDict as Dictionary<string, object>;
					List<object> responseList = responseData2["data"] as List<object>;
					DebugUtility.Log("FacebookInterface: GetFriends count" + responseList.Count + " END ");
					parseFriendsListResponse(responseList);
				}
				else
				{
					m_myFriends = new FacebookUser[0];
				}
			}
			else
			{
				m_myFriends = new FacebookUser[0];
			}
			
			Dictionary<string, object> responseDict = new Dictionary<string, object>();
			responseDict.Add("AllFriends", m_myFriends);
			
			
			// The new response becomes mInstalledFriends and is then merged into the cached
			// installed-friends list.
			mInstalledFriends = responseDict;
			
			syncInstalledFriendsObjectWithList(onCompletionHandler);
		}
		// Graph API Update
		else if(type == FbRequestType.GetMyDetails)
		{
			Dictionary<string, object> responseData2 = null;
			if (responseData.GetType() == typeof(Dictionary<string, object>))        
			{
				responseData2 = responseData as Dictionary<string, object>;
				parseCurrentLoggedInUserDetails(responseData2);
			}
			else if (responseData.GetType() == typeof(JsonObject))
			{
				string str3 = responseData.ToString();
				var googleResponseDict = MiniJSON.Json.Deserialize(str3);
				responseData2 = googleResponseDict as Dictionary<string, object>;
				parseCurrentLoggedInUserDetails(responseData2);
			}
			else
			{
				// Here `as` yields null, so nothing is parsed and the handler receives null, which
				// the login path treats as a failure.
				responseData2 = responseData as Dictionary<string, object>;
				parseCurrentLoggedInUserDetails(responseData2);
			}
			
			if (onCompletionHandler != null)
				onCompletionHandler(responseData2);
		}
		else if(type == FbRequestType.SubmitScore)
		{
			if(exception == null)
			{
				DebugUtility.Log("FacebookInterface: submitted score successfully");
				// Called without a null check, so score submitters must pass a handler.
				onCompletionHandler(true);
			}
			else
			{
				DebugUtility.Log("FacebookInterface: submitted score failed");
				onCompletionHandler(false);
			}
		}
		else if(type == FbRequestType.GetUserState)
		{
			if (onCompletionHandler != null)
				onCompletionHandler(FbUserState.Online);
		}
		else
		{
			DebugUtility.Log("FacebookInterface: "+type+responseData);
			if(type == FbRequestType.PostScoreWithScreenShot||type == FbRequestType.TellAFriend)
			{
				bool isSuccess = false;
				if(exception == null)
				{
					isSuccess = true;
				}
				if(onCompletionHandler != null)
				{
					onCompletionHandler(isSuccess);
				}
			}
		}
	}
	
	/// <summary>
	/// The first call adopts the latest response dictionary itself. Later calls append only friends
	/// whose id is not already cached; for example, a cache of [A, B] plus a response of [B, C]
	/// gives [A, B, C]. The handler always runs, and it gets null if nothing has been fetched yet.
	/// </summary>
	private void syncInstalledFriendsObjectWithList(System.Action<object> completionHandler)
	{
		
		bool isEmpty = true;
		
		if(mInstalledFriendsDetailsArray != null)
		{
			isEmpty = false;
		}
		if(mInstalledFriends != null)
		{
			Dictionary<string, object> responseData = mInstalledFriends as Dictionary<string, object>;
			FacebookUser[] uFriendList = responseData["AllFriends"] as FacebookUser[];
			if(isEmpty == true)
			{
				mInstalledFriendsDetailsArray = new Dictionary<string, object>();
			
				mInstalledFriendsDetailsArray = responseData;
			}
			else
			{
				FacebookUser[] existingList = mInstalledFriendsDetailsArray["AllFriends"] as FacebookUser[];
				for(int i =0;i<uFriendList.Length;i++)
				{
					FacebookUser candidateFriend = uFriendList[i];
					bool newFriendFound = false;
					for(int j=0;j<existingList.Length;j++)
					{
						
						if(existingList[j].m_id == candidateFriend.m_id)
						{
							// Set when a friend with the same id is already cached, which skips
							// adding that friend.
							newFriendFound = true;
							break;
						}
					}
					if(newFriendFound == false)
					{
						List<FacebookUser> mergedList = new List<FacebookUser>(mInstalledFriendsDetailsArray["AllFriends"] as FacebookUser[]);
						mergedList.Add(candidateFriend);
						mInstalledFriendsDetailsArray["AllFriends"] = mergedList.ToArray();
					}
				}
			}
		}
		completionHandler(mInstalledFriendsDetailsArray);
	}
	
	/// <summary>
	/// A placeholder user with id and name "-". Debug builds also put "-" in the mail and
	/// first-name fields, while release builds leave them empty.
	/// </summary>
	private FacebookUser getDefaultFbUser()
	{
		if(Debug.isDebugBuild)
			return new FacebookUser("-","-","-","-",string.Empty, string.Empty, 0f, true);
		else
			return new FacebookUser("-","-",String.Empty,string.Empty, string.Empty, string.Empty, 0f, true);
	}
	
	/// <summary>
	/// Every entry that comes before the user's own entry is collected as scoring above the user;
	/// if the user's id is absent, every entry is collected. The user's own entry updates their
	/// name and score and is also kept in the full list.
	/// </summary>
	private void parseScoreListResponse(List<object> responseList)
	{
		List<FacebookUser> myFriends = new List<FacebookUser>();
		List<FacebookUser> myFriendsWhoScoredMore = new List<FacebookUser>();
		bool foundMyDetails = false;
		for(int i =0;i<responseList.Count;i++)
		{
			Dictionary<string, object> responseListEty = responseList[i] as Dictionary<string, object>;
			Dictionary<string, object> user = responseListEty["user"] as Dictionary<string, object>;
			string id = user["id"] as string;
			string name = user["name"] as string;
			// Convert.ToInt64 accepts any numeric type from the parsed response.
			long score = Convert.ToInt64(responseListEty["score"]);
			FacebookUser fUser = new FacebookUser(id,name,score);
			
			if( foundMyDetails == false)
			{
				if(id == m_loggedInUser.m_id)
				{
					m_loggedInUser.m_name = name;
					m_loggedInUser.m_score = score;
					foundMyDetails = true;
				}
				else
				{
					myFriendsWhoScoredMore.Add(fUser);
				}
			}
			DebugUtility.Log("FacebookInterface: parseScoreListResponse add user" + fUser.m_id);
			myFriends.Add(fUser);
		}
		
		m_myFriends = myFriends.ToArray();
		m_myFriendsWhoScoredAboveMe = myFriendsWhoScoredMore.ToArray();
	}

	private void parseFriendsListResponse(List<object> responseList)
	{	
		List<FacebookUser> myFriends = new List<FacebookUser>();
		DebugUtility.Log("FacebookInterface: parseFriendsListResponse count " + responseList.Count + " END ");
		for(int i =0;i<responseList.Count;i++)
		{
			Dictionary<string, object> responseListEty = responseList[i] as Dictionary<string, object>;
			string id = responseListEty["id"] as string;
			string name = responseListEty["name"] as string;
			string first_name = responseListEty["first_name"] as string;
			string last_name = responseListEty["last_name"] as string;
			
			FacebookUser fUser = new FacebookUser(id,name,string.Empty,first_name,last_name,string.Empty,0.0f,true);
			
			// A friends list that includes the user's own id refreshes only the user's name.
			if(id == m_loggedInUser.m_id)
			{
				m_loggedInUser.m_name = name;
			}
			DebugUtility.Log("FacebookInterface: parseFriendsListResponse add user" + name + " " + fUser.m_id);
			myFriends.Add(fUser);
		}
		
		m_myFriends = myFriends.ToArray();
	}
	
	private void parseCurrentLoggedInUserDetails(Dictionary<string, object> responseData)
	{
		if (responseData == null)
			return;
		
		// Any missing field throws KeyNotFoundException, because the indexer is used directly. A
		// gender other than "male", including null, gives false.
		string gender = responseData["gender"] as string;
		bool isMale = gender == "male" ? true : false;
		
		m_loggedInUser = new FacebookUser(responseData["id"] as string,
		                                  responseData["name"] as string,
		                                  string.Empty,
		                                  responseData["first_name"] as string,
		                                  responseData["last_name"] as string,
		                                  responseData["locale"] as string, 
		                                  (float)(Convert.ToDouble(responseData["timezone"])),
		                                  isMale);
		
		DebugUtility.Log("FacebookInterface: parseCurrentLoggedInUserDetails" + m_loggedInUser.m_id);
	}
	
	/// <summary>
	/// Login errors are mapped by code: 2 gives LoginFailedPermissionDenied, 0 gives
	/// LoginFailedLoginCancelled and anything else gives LoginFailedGeneric. A failed
	/// installed-friends request still returns the cached list, and other requests return null.
	/// </summary>
	private void onError( FbRequestType type, System.Action<object> onCompletionHandler, object exception = null)
	{
		if(type == FbRequestType.Login)
		{
			P31Error error = (P31Error)exception;
			FbLoginState fbLoginState = FbLoginState.LoginFailedGeneric;
			if(error.code == 2)
			{
				fbLoginState = FbLoginState.LoginFailedPermissionDenied;
			}
			else if(error.code == 0)
			{
				fbLoginState = FbLoginState.LoginFailedLoginCancelled;
			}
			if (onCompletionHandler != null)
				onCompletionHandler(fbLoginState);
		}
		else if(type == FbRequestType.PostScoreWithScreenShot || type == FbRequestType.TellAFriend)
		{
			if (onCompletionHandler != null)
				onCompletionHandler(false);
		}
		else if(type == FbRequestType.GetUserState)
		{
			if (onCompletionHandler != null)
				onCompletionHandler(FbUserState.Offline);
		}
		else
		{
			if (onCompletionHandler != null)
			{
				if(type == FbRequestType.GetFriendsInstalled)
				{
					onCompletionHandler(mInstalledFriendsDetailsArray);
				}
				else
				{
					onCompletionHandler(null);
				}
			}
		}
	}
	
	/// <summary>
	/// Both reauthorization handlers are set to oncompletion, so a reauthorization prompt ends in
	/// true or false. If the permission is already granted, the callback gets true at once, and if
	/// permissions cannot be read it gets false.
	/// </summary>
	private void AskForRightPermission(System.Action<object> oncompletion)
	{
		GetSessionPermissions(delegate(List<object> permissionList) {
			
			if (permissionList != null)
			{
				m_hasPublishActions = permissionList.Contains("publish_actions");
				
				if(!m_hasPublishActions)
				{
					DebugUtility.Log("AskForRightPermission: requesting");
					m_reauthorisationCompletionHandler = oncompletion;
					m_reauthorisationFailedHandler = oncompletion;
					
					var permissinos = new string[] { "publish_actions" };
					FacebookCombo.reauthorizeWithPublishPermissions( permissinos, FacebookSessionDefaultAudience.EVERYONE );
				}
				else
				{
					DebugUtility.Log("AskForRightPermission: has been provided already");
					if(oncompletion != null)
					{
						oncompletion(true);
					}
				}
			}
			else
			{
				DebugUtility.Log("Could not retrieve session permission");
				m_hasPublishActions = false;
				if(oncompletion != null)
				{
					oncompletion(false);
				}
			}
		});
	}

	/// <summary>
	/// Reuses the shared analytics dictionary, so it is cleared first. Level 7 is logged as "Level
	/// 007".
	/// </summary>
	void LogFacebookLoginEvent()
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance ();
		Dictionary<string,string> dict = flurry.FlurryDict;
		dict.Clear ();
		
		int levelNumber = CIGamePlayer.Instance().mCurrentLevel;
		string numString = "Level " + levelNumber.ToString("000");
		
		dict.Add ("Level_Completion_Share",numString);
		flurry.LogEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin, false);
	}
	
	#endregion
}
