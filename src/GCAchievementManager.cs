/*
 * Tracks player achievements in two JSON documents: a per-player data store holding progress,
 * completion and claimed flags, and a config store holding names, targets and IDs. Awake loads
 * both from the persistent data path and appends any entries found only in the bundled resource
 * copies. Gameplay calls UpdateAchievementProgress, which updates the data store, saves it,
 * reports a percentage to GameCenter and, on completion, logs analytics and records the ID in
 * mUnlockedAchievements until initLevel clears it. Each enum value is used directly as an index
 * into both "achievements" lists, so both files must list entries in enum order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The numeric value of each member matters: it is the list index used for lookups and is cast back
/// from each entry's stored "id". Inserting a member anywhere but the end shifts every later index.
/// </summary>
public enum GCAchievementTriggeringCondition
{
	kWordWithGreenTiles, kWordWithGoldTiles, kWordWithSuperTiles, kWordWithGreenGoldSuperTile, kWordSix, kWordSeven, kWordEight, kWordNine, kWordTen, kLoginFB, kDestroyer, kGreenParadise, kGoldMiner, kSuperStriker, kVoweless, kPalindromist, kSixer, kWinningStreak, kLastHope, kFantasticFour, kTopNotch, kCompleteAries, kCompleteTaurus, kCompleteGemini, kCompleteCancer, kCompleteLeo, kCompleteVirgo, kCompleteLibra, kCompleteSagittarius, kCompleteScorpius, kCompleteCapricorn, kCompleteAquarius, kCompletePisces, k10Crown, k25Crown, k50Crown, k75Crown, k100Crown
}
/// <summary>
/// GetAchievementParamString turns each member into a JSON key. Progress, IsCompleted and IsClaimed
/// are read and written in the data store; every other member goes to the config store.
/// </summary>
public enum AchievementParam { kAchievementParamName, kAchievementParamDescription, kAchievementParamCompletedDescription, kAchievementParamAID, kAchievementParamID, kAchievementParamIsCompleted, kAchievementParamProgress, kAchievementParamTarget, kAchievementParamImagePath, kAchievementParamHeaderID, kAchievementParamDetailID, kAchievementParamIsClaimed }

public class GCAchievementManager : MonoBehaviour
{
	/// <summary>
	/// Read-mostly definitions. SetAchievementConfig can replace it, and
	/// UpdateDictionariesIfRequired can append to it.
	/// </summary>
	private Dictionary<string, object> m_configDict;

	/// <summary>
	/// Mutable per-player state. GetAchievementData hands out this same instance, so outside edits
	/// change it directly.
	/// </summary>
	private Dictionary<string, object> m_dataDict;

	/// <summary>
	/// Enum values cast to int, added when an achievement completes. Entries accumulate until
	/// initLevel clears them.
	/// </summary>
	public List<int> mUnlockedAchievements;
	
	/// <summary>
	/// Assigned in Awake, so any GCAchievementManager component becomes the shared instance once it
	/// wakes.
	/// </summary>
	private static GCAchievementManager	s_globalRef = null;
	
	void Awake()
	{
		GCAchievementManager.s_globalRef = this;
		mUnlockedAchievements = new List<int>();

		// Get created data dict store and deserialize values
		m_dataDict = (Dictionary<string,object>) Json.Deserialize(Encoding.UTF8.GetString(CIUtilities.Load(Application.persistentDataPath+"/Achievements.json")));
		// If the file does not deserialize to a dictionary, m_dataDict is null and this Count call
		// throws, so Awake stops before the config is loaded.
		DebugUtility.Log("Achievement Data Dict Count " + m_dataDict.Count);

		// Store config dict and deserialize values
		m_configDict = (Dictionary<string,object>) Json.Deserialize(Encoding.UTF8.GetString(CIUtilities.Load(Application.persistentDataPath + "/" + "achievement_infos.json")));
		DebugUtility.Log("Achievement Config Dict Count " + m_configDict.Count);

		// Must run after both stores are loaded, because it appends bundled entries to both lists.
		UpdateDictionariesIfRequired();
	}

	public void initLevel()
	{
		mUnlockedAchievements.Clear ();
	}

	/// <summary>
	/// The first call creates a GameObject under the interface parent. AddComponent runs Awake
	/// immediately, which loads the stores and sets s_globalRef before it is returned.
	/// </summary>
	public static GCAchievementManager	SharedInstance()
	{
		if (GCAchievementManager.s_globalRef == null)
		{			
			GameObject		interfaceUtilityParent = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject		globalRefGameObject = new GameObject("GCAchievementManager");
			globalRefGameObject.transform.parent = interfaceUtilityParent.transform;
			GCAchievementManager.s_globalRef = globalRefGameObject.AddComponent<GCAchievementManager>();
		}
		return (GCAchievementManager.s_globalRef);
	}

	/// <summary>
	/// Maps each condition to the fixed platform ID string sent to GameCenter. A value with no case
	/// returns an empty string.
	/// </summary>
	private string GetAchievementIDForAndroid (GCAchievementTriggeringCondition achievementEnum)
	{
		string s_AID = string.Empty;

		switch(achievementEnum) {
		case GCAchievementTriggeringCondition.kWordWithGreenTiles:
			s_AID = "ACHIEVEMENT_ID_WORD_WITH_GREEN_TILES";
			break;
		case GCAchievementTriggeringCondition.kWordWithGoldTiles:
			s_AID = "ACHIEVEMENT_ID_WORD_WITH_GOLD_TILES";
			break;
		case GCAchievementTriggeringCondition.kWordWithSuperTiles:
			s_AID = "ACHIEVEMENT_ID_WORD_WITH_SUPER_TILES";
			break;
		case GCAchievementTriggeringCondition.kWordWithGreenGoldSuperTile:
			s_AID = "ACHIEVEMENT_ID_WORD_WITH_GREEN_GOLD_SUPER_TILE";
			break;
		case GCAchievementTriggeringCondition.kWordSix:
			s_AID = "ACHIEVEMENT_ID_WORD_SIX";
			break;
		case GCAchievementTriggeringCondition.kWordSeven:
			s_AID = "ACHIEVEMENT_ID_WORD_SEVEN";
			break;
		case GCAchievementTriggeringCondition.kWordEight:
			s_AID = "ACHIEVEMENT_ID_WORD_EIGHT";
			break;
		case GCAchievementTriggeringCondition.kWordNine:
			s_AID = "ACHIEVEMENT_ID_WORD_NINE";
			break;
		case GCAchievementTriggeringCondition.kWordTen:
			s_AID = "ACHIEVEMENT_ID_WORD_TEN";
			break;
		case GCAchievementTriggeringCondition.kLoginFB:
			s_AID = "ACHIEVEMENT_ID_LOGIN_FB";
			break;
		case GCAchievementTriggeringCondition.kDestroyer:
			s_AID = "ACHIEVEMENT_ID_DESTROYER";
			break;
		case GCAchievementTriggeringCondition.kGreenParadise:
			s_AID = "ACHIEVEMENT_ID_GREEN_PARADISE";
			break;
		case GCAchievementTriggeringCondition.kGoldMiner:
			s_AID = "ACHIEVEMENT_ID_GOLD_MINER";
			break;
		case GCAchievementTriggeringCondition.kSuperStriker:
			s_AID = "ACHIEVEMENT_ID_SUPER_STRIKER";
			break;
		case GCAchievementTriggeringCondition.kVoweless:
			s_AID = "ACHIEVEMENT_ID_VOWELESS";
			break;
		case GCAchievementTriggeringCondition.kPalindromist:
			s_AID = "ACHIEVEMENT_ID_PALINDROMIST";
			break;
		case GCAchievementTriggeringCondition.kSixer:
			s_AID = "ACHIEVEMENT_ID_SIXER";
			break;
		case GCAchievementTriggeringCondition.kWinningStreak:
		s_AID = "ACHIEVEMENT_ID_WINNING_STREAK";
			break;
		case GCAchievementTriggeringCondition.kLastHope:
			s_AID = "ACHIEVEMENT_ID_LAST_HOPE";
			break;
		case GCAchievementTriggeringCondition.kFantasticFour:
			s_AID = "ACHIEVEMENT_ID_FANTASTIC_FOUR";
			break;
		case GCAchievementTriggeringCondition.kTopNotch:
			s_AID = "ACHIEVEMENT_ID_TOP_NOTCH";
			break;
		case GCAchievementTriggeringCondition.kCompleteAries:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_ARIES";
			break;
		case GCAchievementTriggeringCondition.kCompleteTaurus:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_TAURUS";
			break;
		case GCAchievementTriggeringCondition.kCompleteGemini:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_GEMINI";
			break;
		case GCAchievementTriggeringCondition.kCompleteCancer:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_CANCER";
			break;
		case GCAchievementTriggeringCondition.kCompleteLeo:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_LEO";
			break;
		case GCAchievementTriggeringCondition.kCompleteVirgo:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_VIRGO";
			break;
		case GCAchievementTriggeringCondition.kCompleteLibra:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_LIBRA";
			break;
		case GCAchievementTriggeringCondition.kCompleteSagittarius:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_SAGITTARIUS";
			break;
		case GCAchievementTriggeringCondition.kCompleteScorpius:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_SCORPIUS";
			break;
		case GCAchievementTriggeringCondition.kCompleteCapricorn:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_CAPRICORN";
			break;
		case GCAchievementTriggeringCondition.kCompleteAquarius:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_AQUARIUS";
			break;
		case GCAchievementTriggeringCondition.kCompletePisces:
			s_AID = "ACHIEVEMENT_ID_COMPLETE_PISCES";
			break;
		case GCAchievementTriggeringCondition.k10Crown:
			s_AID = "ACHIEVEMENT_ID_10_CROWN";
			break;
		case GCAchievementTriggeringCondition.k25Crown:
			s_AID = "ACHIEVEMENT_ID_25_CROWN";
			break;
		case GCAchievementTriggeringCondition.k50Crown:
			s_AID = "ACHIEVEMENT_ID_50_CROWN";
			break;
		case GCAchievementTriggeringCondition.k75Crown:
			s_AID = "ACHIEVEMENT_ID_75_CROWN";
			break;
		case GCAchievementTriggeringCondition.k100Crown:
			s_AID = "ACHIEVEMENT_ID_100_CROWN";
			break;
		}

		return s_AID;
	}


	/// <summary>
	/// Reads each data-store entry's "id", casts it to the enum and looks the flags up by that
	/// index. A stored id that differs from the entry's position therefore reads another entry.
	/// Only completed achievements are reported, each at 100 percent.
	/// </summary>
	public void reportAllAchievements ()
	{
		List<object> data = m_dataDict["achievements"] as List<object>;
		
		for(int i=0;i<data.Count;i++)
		{
			Dictionary<string,object> dict = data[i] as Dictionary<string,object>;
			
			int l_id = Convert.ToInt32(dict[GetAchievementParamString(AchievementParam.kAchievementParamID)]);
			
			GCAchievementTriggeringCondition achievementEnum = (GCAchievementTriggeringCondition)l_id;
			// A missing "iscompleted" key yields false from GetAchievementParameterValue, so the
			// cast does not fail.
			bool l_isComlpeted = (bool)GetAchievementParameterValue(achievementEnum, AchievementParam.kAchievementParamIsCompleted);
			
			if(l_isComlpeted)
			{
				string s_AID = GetAchievementParameterValue(achievementEnum, AchievementParam.kAchievementParamAID) as string;
				s_AID = GetAchievementIDForAndroid (achievementEnum);

				GameCenter.Achievement(s_AID, 100f);
			}
		}
	}
	
	public void UpdateAchievementProgress(GCAchievementTriggeringCondition achievementID, int update = 1)
	{
		// Words played in the tutorial never advance achievements.
		if (CITutorialController.Instance().mIsTutorialWord)
		{
			return;
		}

		bool		isCompleted = (bool)GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamIsCompleted);
		if (!isCompleted)
		{
			// Convert.ToDecimal accepts whatever numeric type the JSON parser produced for stored
			// numbers before narrowing to int.
			int		progress = (int)Convert.ToDecimal(GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamProgress));
			int		target = (int)Convert.ToDecimal(GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamTarget));
			string sAID = GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamAID) as string;

			int		newProgress = progress + update;
			
			// The float cast avoids integer division. For example, progress 3, update 1 and target
			// 5 give newProgress 4 and 4f / 5 * 100 = 80. A target of 0 gives a non-finite ratio,
			// but any non-negative newProgress then passes the check below, which sets it to 100.
			float l_Per = (float)newProgress / target * 100;
			// Completion happens once newProgress reaches or passes target. The stored progress
			// may end up above target.
			if (target <= newProgress)
			{
				SetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamIsCompleted, true);
				// Clearing the claimed flag makes the reward pending, so TotalAchievementsToClaim
				// counts it until RewardClaimed sets it.
				SetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamIsClaimed, false);
				l_Per = 100f;
                
                LogTrophyEventToFlurry(achievementID);

                mUnlockedAchievements.Add((int)achievementID);
			}
			// Progress is written whether or not the achievement completed. SaveData then persists
			// it together with any flag changes before GameCenter is told.
			SetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamProgress, newProgress);
			SaveData();

			sAID = GetAchievementIDForAndroid (achievementID);
			// Partial progress is reported too, as the percentage computed above.
			GameCenter.Achievement(sAID, l_Per);
		}
	}


	
	#region GAMEDATA

	/// <summary>
	/// Picks the store by parameter, then indexes the "achievements" list by the enum value. A
	/// missing key or a non-dictionary entry is caught and returns false, but an index beyond the
	/// list length is outside the try and throws.
	/// </summary>
	public object GetAchievementParameterValue(GCAchievementTriggeringCondition achievementID, AchievementParam parameter)
	{
		Dictionary<string,object> dict = null;
		if (parameter == AchievementParam.kAchievementParamProgress ||
		    parameter == AchievementParam.kAchievementParamIsCompleted || parameter == AchievementParam.kAchievementParamIsClaimed)
		{
			dict = m_dataDict;
		}
		else
		{
			dict = m_configDict;
		}
		
		string		param = GetAchievementParamString(parameter);

		List<object>	data = dict["achievements"] as List<object>;
		Dictionary<string,object>	achievement = data[(int)achievementID] as Dictionary<string,object>;
		object		val;

		try
		{
			val = achievement[param];
		}
		catch
		{
			val = false;
		}
		
		return (val);
	}

	public Dictionary<string, object> GetAchievementData()
	{
		return (m_dataDict);
	}

	/// <summary>
	/// Overwrites only the top-level keys present in data and keeps the others. The merged store is
	/// saved, then bundled entries missing from it are appended.
	/// </summary>
	public void RestoreAchievementData(Dictionary<string, object> data)
	{
		foreach(string key in data.Keys)
		{
			m_dataDict[key] = data[key];
		}
		SaveData();
		UpdateDictionariesIfRequired();
	}
	
	/// <summary>
	/// Replaces the config store in memory only. Nothing is saved or merged with bundled entries
	/// here.
	/// </summary>
	public void SetAchievementConfig(Dictionary<string, object> configDict)
	{
		m_configDict = configDict;
	}
	#endregion
	
	/// <summary>
	/// Unknown values are logged and give an empty string, which then fails every key lookup.
	/// </summary>
	private string			GetAchievementParamString(AchievementParam type)
	{
		string		param = string.Empty;
		switch (type)
		{
		case AchievementParam.kAchievementParamName:
			param = "name";
			break;
		case AchievementParam.kAchievementParamDescription:
			param = "description";
			break;
        case AchievementParam.kAchievementParamCompletedDescription:
            param = "description_complete";
            break;
		case AchievementParam.kAchievementParamAID:
			param = "achievement_id";
			break;
		case AchievementParam.kAchievementParamID:
			param = "id";
			break;
		case AchievementParam.kAchievementParamIsCompleted:
			param = "iscompleted";
			break;
		case AchievementParam.kAchievementParamProgress:
			param = "progress";
			break;
		case AchievementParam.kAchievementParamTarget:
			param = "target";
			break;
		case AchievementParam.kAchievementParamImagePath:
			param = "image_path";
			break;
		case AchievementParam.kAchievementParamHeaderID:
			param = "header_id";
			break;
		case AchievementParam.kAchievementParamDetailID:
			param = "detail_id";
			break;
		case AchievementParam.kAchievementParamIsClaimed:
			param = "claimed";
			break;
		default:
			DebugUtility.Log("Invalid achievement parameter");
			break;
		}
		
		return (param);
	}

	/// <summary>
	/// Uses the same store routing as the getter, but nothing is caught, so a bad index or entry
	/// throws. Changes stay in memory until a caller runs SaveData or SaveConfig.
	/// </summary>
	private void	SetAchievementParameterValue(GCAchievementTriggeringCondition achievementID, AchievementParam parameter, object val)
	{

		Dictionary<string,object> dict = null;

		if (parameter == AchievementParam.kAchievementParamProgress || 
		    parameter == AchievementParam.kAchievementParamIsCompleted || parameter == AchievementParam.kAchievementParamIsClaimed)
		{
			dict = m_dataDict;
		}
		else
		{
			dict = m_configDict;
		}
		
		string		param = GetAchievementParamString(parameter);
		
		List<object>	data = dict["achievements"] as List<object>;
		Dictionary<string,object>	achievement = data[(int)achievementID] as Dictionary<string,object>;
		achievement[param] = val;
	}

	public void		RewardClaimed(GCAchievementTriggeringCondition achievementID)
	{
		SetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamIsClaimed, true);
		SaveData();
	}

	/// <summary>
	/// Walks the config list held by CIGameEngine rather than m_configDict, using each entry's "id"
	/// to read flags from the data store. An entry counts when completed is true and claimed is
	/// false; an entry whose lookups throw is skipped.
	/// </summary>
	public int		TotalAchievementsToClaim()
	{
		int count = 0;
		Dictionary<string, object> config = CIGameEngine.Instance().mAchievementInfos;

		List<object>	data = (List<object>) config["achievements"];

		for (int i = 0; i < data.Count; ++i)
		{
			Dictionary<string, object> achievement = (Dictionary<string, object>)data[i];
			bool claimed = false;
			bool completed = false;

			try
			{
				// Convert.ToBoolean turns the false returned for a missing key into false, so an
				// entry without "claimed" counts as unclaimed.
				claimed = Convert.ToBoolean(GetAchievementParameterValue((GCAchievementTriggeringCondition) Convert.ToInt16(achievement[GetAchievementParamString(AchievementParam.kAchievementParamID)]), AchievementParam.kAchievementParamIsClaimed));
			}
			catch
			{
				continue;
			}

			try
			{
				completed = Convert.ToBoolean(GetAchievementParameterValue((GCAchievementTriggeringCondition) Convert.ToInt16(achievement[GetAchievementParamString(AchievementParam.kAchievementParamID)]), AchievementParam.kAchievementParamIsCompleted));
			}
			catch
			{
				continue;
			}

			if (!claimed && completed)
			{
				count++;
			}
		}

		return count;
	}

	private void		SaveData()
	{
		// Serializes the whole data store, not just changed entries.
		CIUtilities.Save("Achievements.json", Encoding.UTF8.GetBytes(Json.Serialize(m_dataDict)));
	}

	private void		SaveConfig()
	{
		CIUtilities.Save("achievement_infos.json", Encoding.UTF8.GetBytes(Json.Serialize(m_configDict)));
	}

	/// <summary>
	/// Saving to the server happens only when there is a valid Facebook session. The callback just
	/// logs success or failure.
	/// </summary>
	private void		SaveDataToServer()
	{
		bool l_valid = false;
		FacebookInterface fbInterface = FacebookInterface.SharedInstance();
		
		l_valid = fbInterface.isSessionValid();
		
		//If player Logged in using Facebook, we will save data to server
		if(l_valid)
		{
			Action<ServerResponse> serverAchievementSaveResponse = delegate(ServerResponse response) {
				if (response.m_status == eResponseStatus.Success) {
					DebugUtility.Log("Zalretra: Save Achievement Data Successful");
				}
				else {
					DebugUtility.Log("Zalretra: Save Achievement Data Failure");
				}
			};
			
			ServerInterface.SharedInstance().SaveProfileData(SaveProfileDataType.Achievement, serverAchievementSaveResponse);
		}
	}

	/// <summary>
	/// Compares only list lengths. When the bundled copy is longer, its trailing entries are
	/// appended; for example, 33 saved entries against 38 bundled ones copies indices 33 to 37.
	/// Existing entries are never altered, and a file is saved only when something was added.
	/// </summary>
	private void		UpdateDictionariesIfRequired()
	{
		// Update the `updatableDict` achievements to be the union of they keys between `updatableDict` and `updateFromDict`
		var updateFromDict = (Dictionary<string,object>) Json.Deserialize(Encoding.UTF8.GetString(CIUtilities.LoadFileFromResources("Achievements.json")));

		var updatableData = m_dataDict["achievements"] as List<object>;
		var updateFromData = updateFromDict["achievements"] as List<object>;
		if (updateFromData.Count > updatableData.Count)
		{
			DebugUtility.Log("Updating achievement data dict…");
			for (int d = updatableData.Count; d < updateFromData.Count; ++d)
			{
				updatableData.Add(updateFromData[d]);
			}
			SaveData();
		}

		// Update the `updatableDict` configs to be the union of they keys between `updatableDict` and `updateFromDict`
		var updateFromConfig = (Dictionary<string,object>) Json.Deserialize(Encoding.UTF8.GetString(CIUtilities.LoadFileFromResources("achievement_infos.json")));

		var updatableConfig = m_configDict["achievements"] as List<object>;
		var updateFromConfigData = updateFromConfig["achievements"] as List<object>;;
		if (updateFromConfigData.Count > updatableConfig.Count)
		{
			DebugUtility.Log("Updating achievement config dict…" );
			for (int d = updatableConfig.Count; d < updateFromConfigData.Count; ++d)
			{
				updatableConfig.Add(updateFromConfigData[d]);
			}
			SaveConfig();
		}
	}
    
    private void     LogTrophyEventToFlurry(GCAchievementTriggeringCondition achievementID)
    {
        FlurryInterface fi = FlurryInterface.SharedInstance();
        
        Dictionary<string, string>  dict;
        
        dict = fi.FlurryDict;
        
        // FlurryDict is shared, so it is cleared before each event; Add would throw on a key left
        // from an earlier use.
        dict.Clear();
        string      name = GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamAID) as string;
        // The first event sends the config ID under the fixed key "Achievements".
        dict.Add("Achievements", name);
        fi.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETrophies, false);
        
        dict.Clear();
        name = GetAchievementParameterValue(achievementID, AchievementParam.kAchievementParamName) as string;
        string      level = "Level " + CIGamePlayer.Instance().mCurrentLevel; 
        // The second event uses the achievement's name as the key and the player's current level
        // as the value.
        dict.Add(name, level);
        fi.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETrophies, false);
    }
}
