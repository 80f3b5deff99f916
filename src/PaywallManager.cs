using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;
using Zalretra.Constants;
using Zalretra.GameEngine;
using Zalretra.Utilities;

public enum PaywallType { }
public enum PaywallParam { kPaywallParamAfterLevel, kPaywallParamIsEnabled, kPaywallParamStatus, kPaywallParamFrndsDetails, kPaywallParamImage, kPaywallParamProductID, kPaywallParamQuestLevels, kPaywallParamVirtualPrice }

/// <summary>
/// The level gates of inapp_details "pay_walls". A PaywallType is the gate's index in that list.
/// A gate stands on the map just before the level its after_level names, and keeps that level
/// locked while it is enabled and its status is false. It opens (EnablePaywall) by purchase, with
/// bolts, by a quest of three levels, by three helping friends, by a server credit or after
/// paywall_auto_unlock_days. The config comes from inapp_details; the player's state of each gate
/// (status, quest progress and time stamp, helping friends) is kept in Paywalls.json, and is the
/// paywall_data of the cloud save.
/// </summary>
public class PaywallManager
{
	public PaywallType mCurrentPaywall;

	private const string kPaywallDataFile = "Paywalls.json";
	// JSON key of each PaywallParam, in the enum's order.
	private static readonly string[] kParamKeys = { CIConstants.kPaywallAfterLevel, CIConstants.kPaywallIsEnabled, CIConstants.kPaywallStatus, CIConstants.kPaywallFrndsDetails,
		CIConstants.kPaywallImage, CIConstants.kPaywallProductId, CIConstants.kPaywallQuestLevels, CIConstants.kPaywallVirtualPrice };

	private Dictionary<string, object> m_configDict;
	private Dictionary<string, object> m_dataDict;

	static PaywallManager s_globalRef = null;

	PaywallManager()
	{
		m_configDict = CIGameEngine.Instance().mInAppDetails;

		string filePath = Application.persistentDataPath + "/" + kPaywallDataFile;
		if (File.Exists(filePath))
		{
			m_dataDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.Load(filePath)));
		}
		else
		{
			m_dataDict = new Dictionary<string, object>();
			m_dataDict.Add(CIConstants.kPaywall, new List<object>());
		}
	}

	public static PaywallManager SharedInstance()
	{
		if (s_globalRef == null)
		{
			s_globalRef = new PaywallManager();
		}
		return s_globalRef;
	}

	/// <summary>
	/// Receives the whole inapp_details config; the gates' state is kept.
	/// </summary>
	public void SetPaywallConfig(Dictionary<string, object> configDict)
	{
		m_configDict = configDict;
	}

	public int GetPaywallsCount()
	{
		return GetPaywallList().Count;
	}

	/// <summary>
	/// Status and the helping friends are the player's state; the other params are config.
	/// </summary>
	public object GetPaywallValue(PaywallType type, PaywallParam param)
	{
		Dictionary<string, object> paywallDict = (param == PaywallParam.kPaywallParamStatus || param == PaywallParam.kPaywallParamFrndsDetails) ? GetPaywallState(type) : GetPaywallConfig(type);
		return paywallDict[kParamKeys[(int)param]];
	}

	/// <summary>
	/// The gate whose after_level is this level, or -1.
	/// </summary>
	public int GetPaywallTypeAfterLevel(int level)
	{
		List<object> paywalls = GetPaywallList();
		return paywalls.FindIndex(config => Convert.ToInt32((config as Dictionary<string, object>)[CIConstants.kPaywallAfterLevel]) == level);
	}

	public int GetPaywallWithProductId(string productId)
	{
		List<object> paywalls = GetPaywallList();
		return paywalls.FindIndex(config => productId.Equals((config as Dictionary<string, object>)[CIConstants.kPaywallProductId] as string));
	}

	/// <summary>
	/// True while an enabled gate that is not yet unlocked stands before this level.
	/// </summary>
	public bool isLevelLocked(int level)
	{
		int type = GetPaywallTypeAfterLevel(level);
		return type != -1 && Convert.ToBoolean(GetPaywallValue((PaywallType)type, PaywallParam.kPaywallParamIsEnabled)) && !IsPaywallEnabled((PaywallType)type);
	}

	/// <summary>
	/// True once the gate is unlocked.
	/// </summary>
	public bool IsPaywallEnabled(PaywallType type)
	{
		return Convert.ToBoolean(GetPaywallValue(type, PaywallParam.kPaywallParamStatus));
	}

	/// <summary>
	/// Unlocks the gate, so the level after it can be played.
	/// </summary>
	public void EnablePaywall(PaywallType type)
	{
		DebugUtility.Log("Paywall unlocked " + (int)type);
		GetPaywallState(type)[CIConstants.kPaywallStatus] = true;
		SaveData();
	}

	public int getQuestProgress(PaywallType type)
	{
		return Convert.ToInt32(GetPaywallState(type)[CIConstants.kPaywallQuestProgress]);
	}

	public void setQuestProgress(PaywallType type, int progress)
	{
		GetPaywallState(type)[CIConstants.kPaywallQuestProgress] = progress;
		SaveData();
	}

	/// <summary>
	/// DateTime ticks of the last quest level won.
	/// </summary>
	public long getQuestTimeStamp(PaywallType type)
	{
		return Convert.ToInt64(GetPaywallState(type)[CIConstants.kPaywallQuestTimeStamp]);
	}

	public void setQuestTimeStamp(PaywallType type, long timeStamp)
	{
		GetPaywallState(type)[CIConstants.kPaywallQuestTimeStamp] = timeStamp;
		SaveData();
	}

	/// <summary>
	/// Adds a friend's paywall help (a social item: id, type, item_state, from, name, level). A
	/// friend who has already helped at this gate is not added again, and false is returned.
	/// </summary>
	public bool addHelpedFriendsDetails(PaywallType type, Dictionary<string, object> friendDetails)
	{
		List<object> friends = GetPaywallState(type)[CIConstants.kPaywallFrndsDetails] as List<object>;
		string friendId = friendDetails["from"] as string;
		if (friends.Exists(friend => friendId.Equals((friend as Dictionary<string, object>)["from"] as string)))
		{
			return false;
		}
		friends.Add(friendDetails);
		SaveData();
		return true;
	}

	/// <summary>
	/// The number of gates that generateLevelNumber doubles a map slot for before this level, in
	/// the chapter from..to: it walks the slots as that method does. The chapter's first and last
	/// slots are never doubled.
	/// </summary>
	public int GetNumberOfPaywallBefore(int from, int to, int level)
	{
		int numPaywalls = 0;
		int itemCount = (to - from) + 2;
		for (int i = 0; i <= itemCount && (from - numPaywalls + i) < level; i++)
		{
			if (GetPaywallTypeAfterLevel(from - numPaywalls + i) != -1 && i != 0 && i != itemCount)
			{
				numPaywalls++;
				i++;
			}
		}
		return numPaywalls;
	}

	public void BuyPaywall(PaywallType type, Action<bool> buyHandler = null)
	{
		string productName = "com.garvitra.zalretra." + GetPaywallValue(type, PaywallParam.kPaywallParamProductID);
		IAPInterface.SharedInstance().PurchaseProduct(productName, 1,
			(bool success, string transaction) => {
			PurchaseFinished(type, success, buyHandler);
		},
		CashPackType.kCashPackType1);
	}

	public void BuyPaywallUsingVirtualCurrency(PaywallType type, Action<bool> buyHandler = null)
	{
		string productName = "com.garvitra.zalretra." + GetPaywallValue(type, PaywallParam.kPaywallParamProductID);
		int paywallId = Convert.ToInt32(GetPaywallConfig(type)[CIConstants.kPaywallId]);
		VCPInterface.SharedInstance().PurchaseProduct(productName, 1, paywallId,
			(bool success) => {
			PurchaseFinished(type, success, buyHandler);
		});
	}

	public string GetFlurryParameterForPaywall(PaywallType type)
	{
		return GetPaywallConfig(type)[CIConstants.kPaywallName] as string;
	}

	public Dictionary<string, object> GetPaywallData()
	{
		return m_dataDict;
	}

	public void RestorePaywallData(Dictionary<string, object> data)
	{
		foreach (string key in data.Keys)
		{
			m_dataDict[key] = data[key];
		}
		SaveData();
	}

	private void PurchaseFinished(PaywallType type, bool success, Action<bool> buyHandler)
	{
		if (success)
		{
			DebugUtility.Log("Purchase Successful");
			EnablePaywall(type);
		}
		else
		{
			DebugUtility.Log("Purchase Failure");
		}

		if (buyHandler != null)
		{
			buyHandler(success);
		}
	}

	private List<object> GetPaywallList()
	{
		return m_configDict[CIConstants.kPaywall] as List<object>;
	}

	private Dictionary<string, object> GetPaywallConfig(PaywallType type)
	{
		return GetPaywallList()[(int)type] as Dictionary<string, object>;
	}

	/// <summary>
	/// The player's state of a gate. A gate that a newer config adds starts from the state its
	/// config entry gives.
	/// </summary>
	private Dictionary<string, object> GetPaywallState(PaywallType type)
	{
		List<object> states = m_dataDict[CIConstants.kPaywall] as List<object>;
		for (int i = states.Count; i < GetPaywallsCount(); i++)
		{
			Dictionary<string, object> config = GetPaywallConfig((PaywallType)i);
			Dictionary<string, object> state = new Dictionary<string, object>();
			state.Add(CIConstants.kPaywallStatus, config[CIConstants.kPaywallStatus]);
			state.Add(CIConstants.kPaywallQuestProgress, config[CIConstants.kPaywallQuestProgress]);
			state.Add(CIConstants.kPaywallQuestTimeStamp, config[CIConstants.kPaywallQuestTimeStamp]);
			state.Add(CIConstants.kPaywallFrndsDetails, new List<object>(config[CIConstants.kPaywallFrndsDetails] as List<object>));
			states.Add(state);
		}
		return states[(int)type] as Dictionary<string, object>;
	}

	private void SaveData()
	{
		CIUtilities.Save(kPaywallDataFile, System.Text.Encoding.UTF8.GetBytes(Json.Serialize(m_dataDict)));
	}
}
