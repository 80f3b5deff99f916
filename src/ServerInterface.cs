/*
 * Sends game requests to one HTTP endpoint and returns the parsed replies through callbacks. Each
 * public method builds a message_data dictionary and calls the private requestServer.
 * requestServer wraps that dictionary with device fields from getCommonData, JSON-encodes the
 * result into a form field next to the numeric message type, and starts a coroutine. The coroutine
 * polls the request each frame, gives up after timeOutPeriod seconds, optionally un-gzips the
 * body, parses the JSON and calls the handler with a ServerResponse. The outcome of each request
 * also updates a shared network-availability flag, and a lazily created singleton gives access to
 * the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

using System.Linq;
using System.Linq.Expressions;
using System.IO.Compression;
using System.Text;
using System.IO;
using Zalretra.Utilities;

/// <summary>
/// Status values are numeric: Success is 1 and FailedToConnect is 2. A parsed reply's status field
/// is cast straight to this type, and a reply without one leaves m_status at 0, which matches
/// neither member.
/// </summary>
public enum eResponseStatus { Success = 1, FailedToConnect }
/// <summary>
/// These flags combine with bitwise or; for example, Powerup | Progress is 5, which makes
/// GetCompressedProfileSaveData include powerup_data and progress_data and nothing else.
/// </summary>
[System.Flags]
public enum SaveProfileDataType { Powerup = 1, Achievement = 2, Progress = 4, PayWall = 8 }


/// <summary>
/// Each member is sent as its integer in the message_type form field, counting up from GameDetails
/// = 1. GameSettings therefore goes out as 16 and RedeemOffer as 35, and inserting or reordering
/// members changes the number of every member after it.
/// </summary>
public enum eRequestMessageType
{
	GameDetails=1,
	PostMessages,
	CreateLeaderboard,
	PostScore,
	GetLeaderboard,
	RequestWallStatus,
	IntroduccingDifferentVersion,
	VerifyReceipt,
	GetDailyBonusDetails,
	LoginBonusAcknowledgement,
	UpdateScore,
	PushNotification,
	TrackIAP,
	LeaderboardStatus,
	SetLeaderboardNew,
	GameSettings,
	GetScoreNew,
	GameSettingsOptimized,
	
	
	SetGameData,
	GetGameData,
	
	GetPlayersHints,
	GetFollowersHints,
	
	GetPlayersProgressNew,
	GetFollowersProgress,
	
	GetItems,
	RequestItem,
	UpdateItem,
	SocialItemCount,
	GetFriendsActivity,
	CreditAcknowledge,
	RemoveProduct,
	UpdateFollowersList,
	RemovePayWallRequests,
	BoosterUsageAnalytics,
	RedeemOffer
}

/// <summary>
/// This result is passed to the completion handler. m_data holds an error string on failure, the
/// reply's message_data dictionary on a parsed success, or null when the body was empty, could not
/// be read, or had no such dictionary.
/// </summary>
public class ServerResponse
{
	public eResponseStatus m_status;
	public object m_data;
}

public class ServerInterface : MonoBehaviour 
{
	/// <summary>
	/// Seconds the request coroutine waits for a reply before reporting FailedToConnect. It is
	/// measured by summing Time.deltaTime, so it follows scaled game time rather than wall-clock
	/// time.
	/// </summary>
	float timeOutPeriod = 15.0f;
	/// <summary>
	/// Written by checkIfNetworkIsAvailable and by each finished request: false after a timeout or
	/// transport error, true after any reply without an error.
	/// </summary>
	bool m_isNetworkAvailable = false;
	
	public bool m_IsNetworkAvailable{
		get{
			return m_isNetworkAvailable;
		}
		set
		{
			m_isNetworkAvailable = value;
		}
	}
	
	/// <summary>
	/// Set in Awake, so an instance already placed in a scene is the one SharedInstance returns; a
	/// later Awake on another instance replaces it.
	/// </summary>
	static ServerInterface GlobalRef = null;
	
	void Awake()
	{
		GlobalRef = this;
	}
	
	/// <summary>
	/// When no instance exists yet, creates a GameObject under the shared interface parent and adds
	/// this component; the component's Awake also stores the reference.
	/// </summary>
	public static ServerInterface SharedInstance()
	{
		if (GlobalRef == null)
		{
			GameObject parent = InterfaceUtility.GetInterfaceUtilityParent();
			GlobalRef = new GameObject("ServerInterface") { transform = { parent = parent.transform } }.AddComponent<ServerInterface>();
		}
		
		return GlobalRef;
	}
	
	
	/// <summary>
	/// The caller must start this coroutine. It clears the flag at once, and the flag turns true
	/// only if the test request finishes within maxTime seconds with no error. Time is added before
	/// each yield, so after a timeout timeTaken exceeds maxTime and the final check fails.
	/// </summary>
	public IEnumerator checkIfNetworkIsAvailable()
	{
		
		WWW testPing = new WWW("http://www.google.com");
		float timeTaken = 0f;
		float maxTime = 10.0f;
		m_isNetworkAvailable = false;
		while (!testPing.isDone)
		{
			timeTaken += Time.deltaTime;
			if (timeTaken > maxTime)
			{
				break;
			}
			yield return null;
		}
		
		if (string.IsNullOrEmpty(testPing.error) && timeTaken <= maxTime)
		{
			m_isNetworkAvailable = true;
		}	
	}
	
	/// <summary>
	/// Builds the common block that requestServer attaches to every request: device identifier,
	/// fixed app fields, platform and device details. With isCompressed true it adds compression
	/// set to gz, and the same flag makes the coroutine decompress the reply.
	/// </summary>
	Dictionary<string,object> getCommonData(bool isCompressed = false)
	{
		string uniqueidentifier = SystemInfo.deviceName;
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("unique_id", CIUtilities.Instance().GetDeviceIdentifier());
		data.Add("version", "1.04");
		data.Add("app_id", "com.garvitra.zalretra");
		data.Add("platform", Application.platform.ToString());
		data.Add("system_version", SystemInfo.operatingSystem);
		data.Add("device_model", SystemInfo.deviceModel);
		data.Add("device_name", uniqueidentifier);
		if(isCompressed)
		{
			data.Add("compression", "gz");
		}
		return data;
	}
	
	public void GetGameConfiguration(System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		
		// Passes null as message data, so only the common block and the message type are sent.
		requestServer(eRequestMessageType.GameSettings, null, completionhandler, true, isCompressed);
		
	}
	
	/// <summary>
	/// Reads the logged-in user and the current followers' IDs and sends them with the given score
	/// maps. No compression flag is passed, so the reply is read as plain text.
	/// </summary>
	public void postScoreToServer(List<string> notifyList, List<string> friendsList, long score, int levelNum, Dictionary<string, object> oldScores, Dictionary<string, object> levelScores, System.Action<ServerResponse> completionhandler )
	{
		FacebookUser user = FacebookInterface.SharedInstance().loggedInUser;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("name", string.Format("{0} {1}",user.m_firstName,user.m_lastName));
		data.Add("fbid",user.m_id);
		data.Add("level",levelNum);
		data.Add("score", score);
		data.Add("notify_users", notifyList);
		data.Add("friends", friendsList);
		data.Add("followers", FollowersManager.SharedInstance ().getCurrentFollowersId ());
		data.Add("old_scores", oldScores);
		data.Add("level_scores", levelScores);
		requestServer(eRequestMessageType.SetLeaderboardNew, data, completionhandler);
		
	}
	
	public void UpdateFollowersList(List<object> followersList, List<string> friendsList, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		
		// Sends nothing when the session is not valid, and in that case the completion handler is
		// never called.
		if (FacebookInterface.SharedInstance().isSessionValid())
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
			data.Add("followers",followersList);
			data.Add("friends",friendsList);
			requestServer(eRequestMessageType.UpdateFollowersList, data, completionHandler, true, isCompressed);
		}
	}
	
	public void UpdateBoosteAnalytics(Dictionary<string, object> boosterUsage, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("booster_usage",boosterUsage);
		requestServer(eRequestMessageType.BoosterUsageAnalytics, data, completionHandler, true, isCompressed);
	}
	
	
	/// <summary>
	/// Relative percentage example: a user score of 120 against a target of 100 gives 0.2. A
	/// negative result is clamped to 0, and the result stays 0 if either score is 0.
	/// </summary>
	public void GetLeaderBoard(int level, List<string> friendsList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		float relativePercentage = 0f;
		int friendScore = Zalretra.GameManager.CIGameManager.Instance().getTargetScoreForLevel(level);
		int userScore = Zalretra.GameManager.CIGameManager.Instance().getUserScoreForLevel(level);
		if (friendScore != 0 && userScore != 0)
		{
			relativePercentage = (float)(userScore - friendScore)/(float)friendScore;
		}
		if (relativePercentage < 0)
		{
			relativePercentage = 0;
		}
		// Adds the level's opponent IDs to the caller's list in place, so the list passed in grows
		// with each call.
		friendsList.AddRange(FollowersManager.SharedInstance().getCurrentAllOpponentsIds(level));
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("level", level);
		data.Add("percentage",relativePercentage);
		data.Add("fbid",FacebookInterface.SharedInstance().getCurrentUser().m_id);
		data.Add("friends",friendsList);
		requestServer(eRequestMessageType.GetLeaderboard, data, completionhandler, true, isCompressed);
	}	
	
	public void RemovePayWallRequests(List<string> friendsList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		// Like GetLeaderBoard, this appends follower IDs directly to the caller's friendsList.
		friendsList.AddRange(FollowersManager.SharedInstance().getCurrentFollowersId());
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("friends", friendsList);
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id );
		requestServer(eRequestMessageType.RemovePayWallRequests, data, completionhandler, true, isCompressed);
	}
	
	public void VerifyReceipt(string receipt, string productName, System.Action<ServerResponse> completionHandler)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("receipt", receipt);
		data.Add("productID", productName);
		requestServer(eRequestMessageType.VerifyReceipt, data, completionHandler);
	}
	
	public void GetDailyBonusDetails(System.Action<ServerResponse> completionHandler)
	{
		requestServer(eRequestMessageType.GetDailyBonusDetails, null, completionHandler);
	}
	
	public void AcknowledgeLoginBonus(System.Action<ServerResponse> completionHandler)
	{
		requestServer(eRequestMessageType.LoginBonusAcknowledgement, null, completionHandler);
	}
	
	public void APNSDeviceToken(string deviceToken, System.Action<ServerResponse> completionHandler)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("devicetoken", (deviceToken));
		requestServer(eRequestMessageType.PushNotification, data, completionHandler);
	}
	
	/// <summary>
	/// fbid is sent only when the session is valid. The package list and rooted flag are added only
	/// when the list is non-null and non-empty, and google_id additionally requires a valid Google
	/// Play session.
	/// </summary>
	public void TrackIAP(long installOffset, string productId, int levelNum, int levelAttempts, System.Action<ServerResponse> completionHandler, List<string> androidPackageList = null, bool isRootedDevice = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("install_offset", installOffset);
		if (FacebookInterface.SharedInstance().isSessionValid())
		{
			data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		}
		if (androidPackageList != null && androidPackageList.Count() != 0)
		{
			data.Add("android_packages", androidPackageList);
			data.Add("is_rooted", isRootedDevice);
			if (GameCenter.SharedInstance().isGooglePlaySessionValid())
			{
				string googlePlusId = GameCenter.SharedInstance().getGooglePlusId();
				data.Add("google_id", googlePlusId);
			}
		}
		data.Add("productID", productId);
		data.Add("level", levelNum);
		data.Add("level_attempt", levelAttempts);
	
		requestServer(eRequestMessageType.TrackIAP, data, completionHandler);
	}
	
	/// <summary>
	/// GetCompressedProfileSaveData JSON-encodes and gzips the chosen sections, and the result is
	/// URL-escaped before it is placed in the JSON form field. The compression key travels inside
	/// message_data next to profile_data, while the request's isCompressed stays false, so the
	/// reply is read as plain text.
	/// </summary>
	public void SaveProfileData(SaveProfileDataType type, System.Action<ServerResponse> completionHandler)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("profile_data", WWW.EscapeURL(GetCompressedProfileSaveData(type)));
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		data.Add("compression", "gz");
		requestServer(eRequestMessageType.SetGameData, data, completionHandler);
	}
	
	public void GetProfileData(System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		requestServer(eRequestMessageType.GetGameData, data, completionHandler, true, isCompressed);
	}
	
	public void GetPlayersHints(List<string> friendsList, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		// Follower IDs are appended to the caller's friendsList in place before it is sent.
		friendsList.AddRange(FollowersManager.SharedInstance().getCurrentFollowersId());
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("friends", friendsList);
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		requestServer(eRequestMessageType.GetPlayersHints, data, completionHandler, true, isCompressed);
	}
	
	public void GetFollowersHints(List<string> followersList, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("followers", followersList);
		requestServer(eRequestMessageType.GetFollowersHints, data, completionHandler, true, isCompressed);
	}
	
	public void GetPlayersProgress(List<string> friendsList, int userLevel, Dictionary<string, object> levelScores, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		FacebookUser user = FacebookInterface.SharedInstance().loggedInUser;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("fbid", user.m_id);
		data.Add("name", string.Format("{0} {1}", user.m_firstName, user.m_lastName));
		data.Add("friends", friendsList);
		data.Add("current_level", userLevel);
		data.Add("level_scores", levelScores);
		data.Add("followers", FollowersManager.SharedInstance().getCurrentFollowersId());
		requestServer(eRequestMessageType.GetPlayersProgressNew, data, completionHandler, true, isCompressed);
	}
	
	public void GetFollowersProgress(List<string> followersList, System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("followers", followersList);
		requestServer(eRequestMessageType.GetFollowersProgress, data, completionHandler, true, isCompressed);
	}
	
	/// <summary>
	/// Uses the same message type as GetOptimizedGameSettings but sends a level and a
	/// need_fingerprint flag instead of a config list.
	/// </summary>
	public void GetConfigFingerPrint(System.Action<ServerResponse> completionhandler, int inLevel, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("level", inLevel);
		data.Add("need_fingerprint", 1);
		requestServer(eRequestMessageType.GameSettingsOptimized, data, completionhandler, true, isCompressed);
		
	}
	
	public void GetOptimizedGameSettings(List<object> configList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("required_configs", configList);

		requestServer(eRequestMessageType.GameSettingsOptimized, data, completionhandler, true, isCompressed);
	}

	public void GetMyMessages(System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		requestServer(eRequestMessageType.GetItems, data, completionhandler, true, isCompressed);
	}
	
	public void RequestSocialItem(List<object> friendsList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary< string,object >();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		data.Add("name", FacebookInterface.SharedInstance().getCurrentUser().m_name);
		data.Add("friends", friendsList);
	
		requestServer(eRequestMessageType.RequestItem, data, completionhandler, true, isCompressed);
	}
	
	public void UpdateSocialItem(List<object> friendsList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary< string,object >();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		data.Add("friends", friendsList);

		requestServer(eRequestMessageType.UpdateItem, data, completionhandler, true, isCompressed);
	}
	
	public void GetFriendsActivity(List<object> friendsList, System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		data.Add("friends", friendsList);
		requestServer(eRequestMessageType.GetFriendsActivity, data, completionhandler, true, isCompressed);
	}
	
	public void GetMessageCount(System.Action<ServerResponse> completionhandler, bool isCompressed = false)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("fbid", FacebookInterface.SharedInstance().getCurrentUser().m_id);
		requestServer(eRequestMessageType.SocialItemCount, data, completionhandler, true, isCompressed);
	}
	
	public void AcknowledgeCredit(List<object> productList, System.Action<ServerResponse> completionhandler)
	{
		Dictionary<string, object> data = new Dictionary< string,object >();
		data.Add("credit_infos",productList);
		requestServer(eRequestMessageType.CreditAcknowledge, data, completionhandler);
	}

	public void RedeemOffer(int offerId, System.Action<ServerResponse> completionhandler)
	{
		Dictionary<string, object> data = new Dictionary< string,object >();
		data.Add("offer_id",offerId);
		requestServer(eRequestMessageType.RedeemOffer, data, completionhandler);
	}
	
	/// <summary>
	/// Always sends message_type. With hasData it also sends a data field holding JSON shaped as
	/// {common, message_data}, leaving out message_data when msgData is null. The coroutine it
	/// starts outlives this call, so the handler runs on a later frame.
	/// </summary>
	private void requestServer(eRequestMessageType msgType, Dictionary<string,object> msgData,System.Action<ServerResponse> completionHandler, bool hasData = true, bool isCompressed = false)
	{
		WWWForm formData = new WWWForm();
		formData.AddField("message_type",(int)msgType);
		if(hasData)
		{	
			Dictionary<string, object> data = new Dictionary<string, object>();	
			data.Add("common", getCommonData(isCompressed));	
			if(msgData != null)
			{
				data.Add("message_data",msgData);
			}	
		    string dataString = Prime31.Json.encode ( data ).ToString();
			DebugUtility.Log("Data dict: " + dataString);
			
			
			formData.AddField("data",dataString);
		}
		
		StartCoroutine(requestServer(formData, completionHandler, isCompressed));	
	}
	
	/// <summary>
	/// Polls once per frame. Time is added after each yield, so each check sees the time elapsed up
	/// to the previous frame. For example, with timeOutPeriod 15 and 0.5 s frames, the sum first
	/// exceeds 15 at 15.5 s, after 31 yields, and a timeout is reported.
	/// </summary>
	private IEnumerator requestServer(WWWForm formdata,System.Action<ServerResponse> completionHandler, bool isCompressed = false)
	{
		WWW httpRequest = new WWW("https://game-server.example/zalretra/clientside_php/common.php", formdata);
		
		float timeSinceRequest = 0.0f;
		
		bool timeOut = false;
        while (!httpRequest.isDone)
		{
			if (timeSinceRequest > timeOutPeriod)
			{
				timeOut = true;
				break;
			}
			
			yield return null;
			timeSinceRequest += Time.deltaTime;
		}
		
		ServerResponse response = new ServerResponse();
		if(timeOut)
		{
			response.m_status = eResponseStatus.FailedToConnect;
			response.m_data = "ServerRequest: Time out";
			m_isNetworkAvailable = false;
			// Dispose is called only on this path, where the request is abandoned while still
			// running.
			httpRequest.Dispose();
		}
		else if(!string.IsNullOrEmpty(httpRequest.error))
		{
			m_isNetworkAvailable = false;
			DebugUtility.Log("Error: "+httpRequest.error);
			response.m_status = eResponseStatus.FailedToConnect;
			response.m_data = "ServerRequest: Failed to connect server";
			
		}
		else
		{
			m_isNetworkAvailable = true;
			// An empty body leaves m_data null and m_status at 0.
			if(!string.IsNullOrEmpty(httpRequest.text))
			{
				string responseString = null;
				if(isCompressed)
				{
					// Compressed replies are read from the raw bytes, not the text, and are
					// Base64-encoded so the string-based GZip.DecompressBase64 can take them.
					string base64String = System.Convert.ToBase64String(httpRequest.bytes);
					responseString = GZip.DecompressBase64(base64String);
				}
				else
				{
					responseString = httpRequest.text;
				}
				
				if(responseString != null)
				{
					Dictionary<string, object> responseDictionary = MiniJSON.Json.Deserialize(responseString) as Dictionary<string, object>;
					
					Dictionary<string,object> responseData = null;
					// Only the reply's message_data object is kept; a reply that is not a JSON
					// object, or that lacks that key, leaves m_data null.
					if(responseDictionary != null && responseDictionary.ContainsKey("message_data"))
					{
						responseData = responseDictionary["message_data"] as Dictionary<string,object>;
					}
					response.m_data = responseData;
					if(responseData != null && responseData.ContainsKey("status"))
					{
						// MiniJSON returns numbers as long or double, so the value goes through
						// Convert.ToInt32 before the cast; for example, 1 becomes Success.
						response.m_status = (eResponseStatus)System.Convert.ToInt32(responseData["status"]);
					}
				}
			}
		}
		
		// The handler, when one is given, is called once per request, on every path above.
		if(completionHandler != null) completionHandler(response);
		yield return null;
	}
	
	/// <summary>
	/// Each set bit in type adds one section, so a type of 0 adds none. The dictionary is
	/// JSON-encoded, then passed to GZip.Compress, and its string result is returned.
	/// </summary>
	private string GetCompressedProfileSaveData(SaveProfileDataType type)
	{
		Dictionary<string, object> profileData = new Dictionary<string, object>();
		
		// powerup
		if ((type & SaveProfileDataType.Powerup) != 0) profileData.Add("powerup_data", PowerupManager.SharedInstance().GetPowerupData());
		
		// achievement
		if ((type & SaveProfileDataType.Achievement) != 0) profileData.Add("achievement_data", GCAchievementManager.SharedInstance().GetAchievementData()); 
		
		// progress
		if ((type & SaveProfileDataType.Progress) != 0) profileData.Add("progress_data", Zalretra.GamePlayer.CIGamePlayer.Instance().mLevelProgress);

		// paywall
		if ((type & SaveProfileDataType.PayWall) != 0) profileData.Add ("paywall_data", PaywallManager.SharedInstance().GetPaywallData()); 
		
		string encodedString = Prime31.Json.encode(profileData).ToString();
		string compressedString = GZip.Compress(encodedString);
		
		return compressedString;
	}
	
	
	/// <summary>
	/// Encodes as UTF-8, then Base64; for example, 'é' becomes bytes C3 A9 and the string w6k=.
	/// </summary>
	public static string ConvertToBase64(string utfString)
	{
		byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(utfString);
		string base64String = System.Convert.ToBase64String(encbuff);
		return base64String;
	}
	
	/// <summary>
	/// Reverses ConvertToBase64. Convert.FromBase64String throws FormatException on input that is
	/// not valid Base64.
	/// </summary>
	public static string ConvertFromBase64(string base64String)
	{
		byte[] apibytes = System.Convert.FromBase64String(base64String);
		string utfString = System.Text.Encoding.UTF8.GetString(apibytes, 0, apibytes.Length);
		return utfString;
	}
	
	/// <summary>
	/// True when any character is above 255, that is outside the Latin-1 range; 'é' (233) gives
	/// false, while '€' (8364) gives true.
	/// </summary>
	public static bool ContainsUnicodeCharacter(char[] input)
	{
		return input.Any(c => c > 255);
	}
	
	public byte[] Decompress(byte[] gzip)
	{
	    // Create a GZIP stream with decompression mode.
	    // ... Then create a buffer and write into while reading from the GZIP stream.
	    int bufferSize = gzip.Length + 1;
	    byte[] buffer = new byte[bufferSize];
	    
	    using (GZipStream stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
	    {
	
		    using (MemoryStream memory = new MemoryStream())
		    {
		        int count = 0;
		        do
		        {
		            // Read can return fewer bytes than requested before the stream ends, so only
		            // count bytes are copied, and the loop stops when Read returns 0; output
		            // longer than the buffer simply takes more passes.
		            count = stream.Read(buffer, 0, bufferSize);
		            if (count > 0)
		            {
		                memory.Write(buffer, 0, count);
		            }
		        }
		        while (count > 0);
		        return memory.ToArray();
		    }
		}
	}
	
	private byte[] Compress(byte[] raw)
	{
	    using (MemoryStream memory = new MemoryStream())
	    {
	        // leaveOpen true keeps memory usable after the GZipStream is disposed. The inner using
	        // must end before ToArray, because disposing the GZipStream writes the final
	        // compressed block and footer.
	        using (GZipStream gzip = new GZipStream(memory,
	        CompressionMode.Compress,true))
	        {
	            gzip.Write(raw,0,raw.Length);
	        }
	        return memory.ToArray();
	    }
	}
}
