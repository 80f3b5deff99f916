/*
 * Holds the fields stored for one Facebook user and a set of event-name constants. The
 * three-argument constructor is used for score entries; it leaves the other strings null and
 * m_gender false. The nine-argument constructor defaults every string to empty and m_gender to
 * true. FaceBookKeys holds the same strings that FacebookInterface.GetEventNameForEvent returns
 * for the matching events.
 */
using UnityEngine;
using Zalretra.GamePlayer;

public class FacebookUser
{
	public string m_id;
	public string m_name;
	public string m_mailID;
	public string m_firstName;
	public string m_lastName;
	public string m_locale;
	public float m_timezone;
	/// <summary>
	/// Filled from the scores response by parseScoreListResponse, and also overwritten there for
	/// the logged-in user.
	/// </summary>
	public long m_score;
	public bool m_gender;//true=male false=female by default
	
	/// <summary>
	/// Used for score-list entries, which carry only id, name and score.
	/// </summary>
	public FacebookUser(string id,string name,long score)
	{
		m_id = id;
		m_name = name;
		m_score = score;
	}
	
	//for invite => only id , mail , name 
	public FacebookUser(string id = "", string name = "", string mailid = "", string fname = "", 
	                    string lname = "", string locale = "", float timezone = 0f, bool gender = true, long score = 0)
	{
		m_id = id;
		m_name = name;
		m_mailID = mailid;
		m_firstName = fname;
		m_lastName = lname;
		m_locale = locale;
		m_timezone = timezone;
		m_score = score;
		m_gender = gender;
	}
}

/// <summary>
/// The values must stay identical to those in GetEventNameForEvent for the same event names to be
/// logged through either path.
/// </summary>
public class FaceBookKeys
{
	//keys
	public const string kFbCompletedSessions = "Completed_Sessions";
	public const string kFbGamesPlayed = "Games_Played";
	public const string kFbIPadPlayers = "iPad_Players";
	public const string kFbIPhonePlayers = "iPhone_Players";
	public const string kFbLevelCompleted = "Level_Completed";
	public const string kFbPaywallCompletion = "Paywall_Completion";
	public const string kFbLoggedIn = "Logged_in";
	public const string kFbFriendsCount = "Friend_Count";
	public const string kBoltSink = "Bolt_Sinks";
	public const string kFbLifeRequest = "Life_Requests";
	public const string kFbMovesSent = "Moves_Sent";
	public const string kFbGameVersion = "Game_Version";
	public const string kFbOfferPackShown = "Offer_Pack_Shown";
	public const string kFbOfferPackPurchased="Offer_Pack_Purchased";
	public const string kFbFirstPurchase="First_Purchase";
	public const string kFbPurchases="Purchases";
	public const string kFbShares="Shares";
	public const string kFbLocationEnabled="Location_Enabled";
	public const string kFbTest="Test";
}
