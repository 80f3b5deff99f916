/*
 * Records which friends have already been used for two social features, lives and paywall unlocks,
 * and saves that record as JSON in socialItems.json. All state is one dictionary,
 * m_socialItemDict, loaded in Awake. Its "paywall" key maps the current paywall's product ID to a
 * list of friend ID strings, and its "lives" key holds a list of entries, each a friend ID plus
 * the date it was added. GetValidFriends filters candidates against this record, UpdateFriendsList
 * appends new IDs and saves, and lives entries dated on any day but today are dropped on load and
 * on every pause or resume.
 */
using UnityEngine;
using System.Collections.Generic;

public enum SocialItemType { kSocialItemTypeExtraMoves, kSocialItemTypeLives, kSocialItemTypePaywall, kSocialItemTypeFollowing }
public enum SocialItemState { kSocialItemStateRequest, kSocialItemStateAproved, kSocialItemStateRequestSent }

public class SocialItemManager : MonoBehaviour
{
	private const string kSocialItemPaywall 			= "paywall";
	private const string kSocialItemLives 				= "lives";
	private const string kSocialItemLivesFriendId 		= "lives_friend_id";
	private const string kSocialItemLivesFriendTime 	= "lives_friend_time";

	private Dictionary<string, object> m_socialItemDict;
		
	void Awake()
	{
		s_globalRef = this;
		string filepath = Application.persistentDataPath + "/socialItems.json";
		if( System.IO.File.Exists(filepath) )
		{
			byte[] data = Zalretra.Utilities.CIUtilities.Load(filepath);
			string jsonString = System.Text.Encoding.UTF8.GetString(data);
			// MiniJSON yields objects as Dictionary<string, object> and arrays as List<object>,
			// which is the shape every lookup in this class casts to.
			m_socialItemDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonString);

			// Old lives entries are pruned straight after loading, so a friend used on an earlier
			// day is valid again today.
			AutoUpdateLivesFriendsList();
		}
		else
		{
			m_socialItemDict = new Dictionary<string, object>();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Unity calls this both when pausing and when resuming, so returning to the app on a new
		// day also clears the previous day's lives entries.
		AutoUpdateLivesFriendsList();
	}

    static SocialItemManager s_globalRef = null;
    public static SocialItemManager SharedInstance()
    {
        if (s_globalRef == null)
        {
			GameObject go = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject cs = new GameObject("SocialItemManager");
			cs.transform.parent = go.transform;
            s_globalRef = cs.AddComponent<SocialItemManager>();
        }

        return s_globalRef;
    }

	/// <summary>
	/// Returns the friends in friendsList not yet recorded for socialType; each element must be a
	/// FacebookUser. The paywall product ID is looked up once before the loop because every friend
	/// is checked against the same paywall. For any other type, each friend logs a message and none
	/// is returned.
	/// </summary>
	public List<object> GetValidFriends(List<object> friendsList, SocialItemType socialType)
	{
		// Paywall
		string paywallName = null;
		if( socialType == SocialItemType.kSocialItemTypePaywall )
		{
			PaywallManager paywallMgr = PaywallManager.SharedInstance();
			paywallName = paywallMgr.GetPaywallValue( paywallMgr.mCurrentPaywall, PaywallParam.kPaywallParamProductID ) as string;
		}

		List<object> validFriendsList = new List<object>();
		for(int i=0, length=friendsList.Count; i<length; i++)
		{
			bool validFriend = false;
			FacebookUser friend = friendsList[i] as FacebookUser;

			switch(socialType)
			{
				case SocialItemType.kSocialItemTypeLives:
				{
					validFriend = IsValidLivesFriend(friend.m_id);
					break;
				}
					
				case SocialItemType.kSocialItemTypePaywall:
				{
					validFriend = IsValidPaywallFriend(paywallName, friend.m_id);
					break;
				}
			
				default:
				DebugUtility.Log("SoicalItemManager: Unknown social item type!!");
				break;
			}

			if( validFriend )
				validFriendsList.Add(friend); 
		}

		return validFriendsList;
	}

	/// <summary>
	/// Records the given friends as used. Unlike GetValidFriends, the elements here are
	/// dictionaries carrying an "id" key. Types other than lives and paywall only log.
	/// </summary>
	public void UpdateFriendsList(List<object> friendsList, SocialItemType socialType)
	{
		switch(socialType)
		{
			case SocialItemType.kSocialItemTypeLives:
			UpdateLivesFriendsList(friendsList);
			break;
		
			case SocialItemType.kSocialItemTypePaywall:
			UpdatePaywallFriendsList(friendsList);
			break;
			
			default:
			DebugUtility.Log("SoicalItemManager: Unknown social item type!!");
			break;
		}
	}

	private void SaveConfig()
	{
		string jsonString = MiniJSON.Json.Serialize(m_socialItemDict);
		
		Zalretra.Utilities.CIUtilities.Save("socialItems.json",
		                                  System.Text.Encoding.UTF8.GetBytes(jsonString));
	}
	
	/// <summary>
	/// Creates the paywall map and the list for the current paywall when they are absent, then
	/// appends each friend's ID without a membership check. The file is written only if at least
	/// one ID was appended, so an empty friendsList leaves any newly created empty list in memory
	/// only.
	/// </summary>
	private void UpdatePaywallFriendsList(List<object> friendsList)
	{
		bool needSaveConfig = false;
		
		PaywallManager paywallMgr = PaywallManager.SharedInstance();
		string paywallName = paywallMgr.GetPaywallValue( paywallMgr.mCurrentPaywall, PaywallParam.kPaywallParamProductID ) as string;
		
		List<object> enabledFriendsList = null;
		if( m_socialItemDict.ContainsKey(kSocialItemPaywall) )
		{
			var paywallDict = m_socialItemDict[kSocialItemPaywall] as Dictionary<string, object>;
			if( paywallDict.ContainsKey(paywallName) )
			{
				enabledFriendsList = paywallDict[paywallName] as List<object>;
			}
			else
			{
				enabledFriendsList = new List<object>();
				paywallDict.Add(paywallName, enabledFriendsList);
			}
		}
		else
		{
			var paywallDict = new Dictionary<string, object>();
			enabledFriendsList = new List<object>();
			paywallDict.Add(paywallName, enabledFriendsList);
			m_socialItemDict.Add(kSocialItemPaywall, paywallDict);
		}
		
		// Sync up friends list
		if( enabledFriendsList != null )
		{
			for(int i=0, length=friendsList.Count; i<length; i++)
			{
				var friendDict = friendsList[i] as Dictionary<string, object>;
				string friendId = friendDict["id"] as string;
				enabledFriendsList.Add(friendId);
				needSaveConfig = true;
			}
		}

		if( needSaveConfig )
			SaveConfig();
	}

	private bool IsValidPaywallFriend(string paywallName, string friendId)
	{
		// A friend is valid unless their ID appears under this exact paywall product ID; with no
		// paywall record at all, every friend is valid.
		bool result = true;

		if( m_socialItemDict.ContainsKey(kSocialItemPaywall) )
		{
			var paywallDict = m_socialItemDict[kSocialItemPaywall] as Dictionary<string, object>;
			if( paywallDict.ContainsKey(paywallName) )
			{
				var enabledFriendsList = paywallDict[paywallName] as List<object>;
				if( enabledFriendsList.Contains(friendId) )
					result = false;
			}
		}

		return result;
	}

	private void AutoUpdateLivesFriendsList()
	{
		bool needSaveConfig = false;

		// Both this string and each stored time come from DateTime.Now.Date.ToString(), so
		// equality means the entry was made on today's local date and written in the same format.
		System.DateTime timeNow = System.DateTime.Now.Date;
		string nowString = timeNow.ToString();
		if( m_socialItemDict.ContainsKey(kSocialItemLives) )
		{
			var enabledFriendsList = m_socialItemDict[kSocialItemLives] as List<object>;
			// Walks backwards so that RemoveAt does not shift entries that are still to be
			// checked. For example, entries dated yesterday, today and yesterday lose indices 2
			// and 0 and keep the middle one.
			for(int i=enabledFriendsList.Count-1; i>=0; i--)
			{
				var friendInfoDict = enabledFriendsList[i] as Dictionary<string, object>;
				string friendTime = friendInfoDict[kSocialItemLivesFriendTime].ToString();
				if( nowString != friendTime )
				{
					enabledFriendsList.RemoveAt(i);
					needSaveConfig = true;
				}
			}
		}

		if( needSaveConfig )
			SaveConfig();
	}
	
	private bool IsValidLivesFriend(string friendId)
	{
		bool result = true;

		// Any entry with a matching ID makes the friend invalid, whatever its date, so only the
		// pruning in AutoUpdateLivesFriendsList frees a friend again.
		if( m_socialItemDict.ContainsKey(kSocialItemLives) )
		{
			var friendsList = m_socialItemDict[kSocialItemLives] as List<object>;
			int index = friendsList.FindIndex(
				delegate(object item) 
				{ 
					var friend = item as Dictionary<string, object>;
					string iterId = friend[kSocialItemLivesFriendId] as string;
					return iterId == friendId;
				}
			);

			if( index != -1 )
				result = false;
		}

		return result;
	}

	private void UpdateLivesFriendsList(List<object> friendsList)
	{
		bool needSaveConfig = false;
		
		List<object> enabledFriendsList = null;
		if( m_socialItemDict.ContainsKey(kSocialItemLives) )
		{
			enabledFriendsList = m_socialItemDict[kSocialItemLives] as List<object>;
		}
		else
		{
			enabledFriendsList = new List<object>();
			m_socialItemDict.Add(kSocialItemLives, enabledFriendsList);
		}
		
		// Sync up friends list
		if( enabledFriendsList != null )
		{
			for(int i=0, length=friendsList.Count; i<length; i++)
			{
				var friendInfo = friendsList[i] as Dictionary<string, object>;
				var friendId = friendInfo["id"] as string;
				// Each friend is stamped with today's date so that AutoUpdateLivesFriendsList can
				// release them once the day changes.
				var friendIdInfo = new Dictionary<string, object>
				{
					{ kSocialItemLivesFriendId, friendId },
					{ kSocialItemLivesFriendTime, System.DateTime.Now.Date.ToString() }
				};
				enabledFriendsList.Add(friendIdInfo);
				needSaveConfig = true;
			}
		}
		
		if( needSaveConfig )
			SaveConfig();
	}
}
