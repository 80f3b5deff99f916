/*
 * Keeps a server-driven "fingerprint" dictionary that holds A/B test settings, user segment,
 * Facebook flags and per-key config versions, persisted as configFingerPrint.json.
 * UpdateGameConfigIfRequired asks the server for the current fingerprint, and
 * ConfigFingerPrintHandler merges it in memory. Keys whose version changed are requested again,
 * and UpdateGameConfigHandler routes each returned config blob into a CIGameEngine field and a
 * per-key JSON file. The same handler also triggers forced-upgrade alerts, delayed IAP credit
 * grants and the Facebook login prompt. The offer methods filter CIGameEngine.mOfferPacks by user
 * segment, Facebook session, days since last play, location and per-offer expiry kept in the
 * player's progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.GameManager;
using Zalretra.LocalizationManager;

/// <summary>
/// kTypeA is 0 and kTypeB is 1, testTypeLevelMenuHashPagerTest takes the next implicit value 2, and
/// the three kABTest aliases all equal kTypeA (0).
/// </summary>
public enum ABTestType { kTypeA = 0, kTypeB = 1, testTypeLevelMenuHashPagerTest, kABTestIAP = kTypeA, kABTestReal = kTypeA, kABTestIAPOnly = kTypeA }
public enum ABTestCase { kBoltOrReal = 1 }
/// <summary>
/// kAll takes the implicit value 5. These numbers are compared directly with OfferType values by
/// casting, so kMinnow (1) and kNonSpender (4) line up with the OfferType entries of the same
/// number.
/// </summary>
public enum UserType { kUnknown = 0, kMinnow = 1, kDolphin = 2, kWhale = 3, kNonSpender = 4, kAll }
/// <summary>
/// Offer kinds read from each offer pack's "user_type". Values 1 and 4 share numbers with UserType,
/// 5 falls on UserType.kAll, and 6–10 are decided by retention and Facebook checks rather than by
/// segment.
/// </summary>
public enum OfferType { kAll = 0, kMinnow = 1, kNonSpenderStruggler = 4, kNonSpenderSkilled = 5, k1DayRetention = 6, k3DayRetention = 7, k7DayRetention = 8, kFBLoggedIn = 9, kFBNotLoggedIn = 10 }
public static class LetterDifficultyTestType { public const ABTestType kNormalTestCase = ABTestType.kTypeA; }

public class GameConfigManager : MonoBehaviour
{
	/// <summary>
	/// Singleton reference, set by Awake and by SharedInstance.
	/// </summary>
	static GameConfigManager s_globalRef = null;

	// Dictionary to store fingerprint and AB Test
	Dictionary<string, object> m_fingerPrintDict;

	// Update infos
	int gift_type;
	/// <summary>
	/// gift_type, gift_value and boltGift are filled by ShowNewUpdateAlert and read later by
	/// updateAlertCompleted when the player closes that alert.
	/// </summary>
	int gift_value;
	bool boltGift;

	/// <summary>
	/// Set from the "force_upgrade" response entry just before ShowNewUpdateAlert is scheduled by
	/// Invoke, which then reads it.
	/// </summary>
	Dictionary<string,object> upgradeDetails;
	/// <summary>
	/// Location of the last offer added by GetComboPackOffers, later used by
	/// GetComboPackBenifitUsingCurrentLocation.
	/// </summary>
	OfferLocation m_currentOfferLocation ;
	
	void Awake()
	{
		// AddComponent runs Awake right away, so the lazily created instance is registered here
		// too. An instance placed in a scene registers itself here without loading the fingerprint
		// file, and ConfigFingerPrintHandler loads it later if the dictionary is still null.
		s_globalRef = this;
	}

//-------------------------------------------------------------------------
// Load the config finger print.
//-------------------------------------------------------------------------
	
	void loadConfigFingerPrint()
	{
		// Runs before the file is read, on every load of the fingerprint.
		VCPInterface.SharedInstance().AddInitialBonus();
		
		string filePath = Application.persistentDataPath + "/" + "configFingerPrint.json";
		byte[] loadData = CIUtilities.Load(filePath);
		string jsonString = System.Text.Encoding.UTF8.GetString(loadData);
		
		// The whole stored JSON object becomes the in-memory fingerprint dictionary that every
		// getter below reads.
		m_fingerPrintDict = (Dictionary<string, object>)Json.Deserialize(jsonString);
	}

//-------------------------------------------------------------------------
// SharedInstance
//-------------------------------------------------------------------------
	
	public static GameConfigManager SharedInstance()
	{
		if (null == s_globalRef)
		{
			// Creates a hidden host object under the shared interface parent, attaches this
			// component, and loads the stored fingerprint once so the getters have data before any
			// server reply arrives.
			GameObject parent =  InterfaceUtility.GetInterfaceUtilityParent();
			s_globalRef = (new GameObject("GameConfigManager")).AddComponent<GameConfigManager>() as GameConfigManager;
			s_globalRef.transform.parent = parent.transform;
			s_globalRef.loadConfigFingerPrint();
		}
		return s_globalRef;
	}

//-------------------------------------------------------------------------
// Update game config if required
//-------------------------------------------------------------------------

	public void UpdateGameConfigIfRequired()
	{
		// A player with zero completed levels is reported as level 1. For example, 0 becomes 1 and
		// 5 stays 5.
		int currentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
		// Value for level used for testAB testing.
		currentLevel = currentLevel > 0 ? currentLevel : 1;
		// ConfigFingerPrintHandler receives the reply; everything else in the update flow starts
		// from there.
		ServerInterface.SharedInstance().GetConfigFingerPrint(ConfigFingerPrintHandler, currentLevel, true);		// Level Is Set inside.
	}

	/// <summary>
	/// Returns kTypeB regardless of the stored "abtest_type".
	/// </summary>
	public ABTestType GetABTestType()
	{
		ABTestType curTestType = ABTestType.kTypeB;
		
		return curTestType;
	}

	/// <summary>
	/// Returns false when the dictionary is null, the "fb_bonus" key is absent, or its value cannot
	/// be converted to a boolean.
	/// </summary>
	public bool isFbLoginFlagSet()
	{
		bool isSet = false;
		if(m_fingerPrintDict !=null)
		{
			if (m_fingerPrintDict.ContainsKey("fb_bonus"))
			{
				try{
					isSet = System.Convert.ToBoolean(m_fingerPrintDict["fb_bonus"]);
				} 
				  catch(Exception e)
				{
					isSet = false;
				}
			}
		}
		return isSet;
		
	}

	/// <summary>
	/// Pins the paywall experiment group. While the stored case is 1, the server's "abtest_type"
	/// wins and is copied to PlayerPrefs. For any other case the pinned PlayerPrefs value is
	/// returned, with a default of 0 (kTypeA). So a player who later moves to case 2 keeps their
	/// earlier paywall group.
	/// </summary>
	public ABTestType GetPaywallTestType()
	{
		ABTestType curTestType = ABTestType.kTypeA;
		// Reads "abtest_case" whenever "abtest_type" exists; ConfigFingerPrintHandler writes both
		// keys together, which keeps that indexer from missing.
		if (m_fingerPrintDict.ContainsKey("abtest_type"))
		{
			int testCase = 0;
			testCase = Convert.ToInt16(m_fingerPrintDict["abtest_case"]);

			// Bolt or Real Money testing.
			if(testCase == 1)
			{
				curTestType = (ABTestType) Convert.ToDecimal(m_fingerPrintDict["abtest_type"]);
				// Save in your prefs so that the experiment not interfered with.
				PlayerPrefs.SetInt("kTypePayWallCheck",(int)curTestType);
			}
			else {
				curTestType = (ABTestType) PlayerPrefs.GetInt("kTypePayWallCheck",0);
			}

		}
		return curTestType;
	}


	/// <summary>
	/// Works like GetPaywallTestType but for case 2, pinned under its own PlayerPrefs key so the
	/// two experiments do not overwrite each other.
	/// </summary>
	public ABTestType GetLetterDifficultyTestType()
	{
		ABTestType curTestType = ABTestType.kTypeA;
		if (m_fingerPrintDict.ContainsKey("abtest_type"))
		{
			int testCase = 0;
			testCase = Convert.ToInt16(m_fingerPrintDict["abtest_case"]);
			
			// Letter difficulty testing.
			if(testCase == 2)
			{
				curTestType = (ABTestType) Convert.ToDecimal(m_fingerPrintDict["abtest_type"]);
				// Save in your prefs so that the experiment not interfered with.
				PlayerPrefs.SetInt("kTypeLetterDifficultyCheck",(int)curTestType);
			}
			else {
				curTestType = (ABTestType) PlayerPrefs.GetInt("kTypeLetterDifficultyCheck",0);
			}
			
		}
		return curTestType;
	}


	/// <summary>
	/// Defaults to kNonSpender when the server has not sent a segment. The stored number is cast
	/// straight to the enum, so 3 gives kWhale.
	/// </summary>
	public UserType GetUserType()
	{
		UserType userType = UserType.kNonSpender;
		if (m_fingerPrintDict.ContainsKey("user_type"))
		{
			userType = (UserType) Convert.ToDecimal(m_fingerPrintDict["user_type"]);
		}
		return userType;
	}
	
	/// <summary>
	/// Upgrades a kTypeA result to kTypeB when VCPInterface reports the product can be bought with
	/// a quantity of 1.
	/// </summary>
	public ABTestType GetEffectiveABTestTypeToBuy(string productId)
	{
		ABTestType effectiveTestType = GetABTestType ();
		if (effectiveTestType == ABTestType.kTypeA)
		{
			if (VCPInterface.SharedInstance().CanPurchaseProduct(productId, 1))
			{
				effectiveTestType = ABTestType.kTypeB;
			}
		}
		return effectiveTestType;
	}
	
	private void SaveConfig()
	{
		string fingerPrintFileName = "configFingerPrint.json";
		// Serializes the full fingerprint dictionary, including the A/B flags and the config
		// version map.
		CIUtilities.Save(fingerPrintFileName, 
		                         System.Text.Encoding.UTF8.GetBytes(Json.Serialize(m_fingerPrintDict)));
	}

	void UpdateGameConfig(List<object> configList)
	{
		// Sends the changed config key names; the reply is handled by UpdateGameConfigHandler.
		ServerInterface.SharedInstance().GetOptimizedGameSettings(configList, UpdateGameConfigHandler, true);
	}

	/// <summary>
	/// Looks up the bolt segment list keyed by the numeric segment string, for example kWhale gives
	/// "3". It returns null when mBoltSegments is unset, lacks that key, or holds something that is
	/// not a list, because the exception is swallowed.
	/// </summary>
	public List<object> getBoltSegementsFromUserType()
	{
		UserType userType=GetUserType();
		List<object>  boltUserSegement=null;
		
		try{
			boltUserSegement  = CIGameEngine.Instance().mBoltSegments[convertUserTypeEnumToString(userType)] as List<object>;
		} catch (Exception e) {
		}
		
		return boltUserSegement;
	}
		
	/// <summary>
	/// Maps each segment to its numeric string. kAll, or any value not listed, falls back to "0",
	/// the same as kUnknown.
	/// </summary>
	string convertUserTypeEnumToString(UserType type)
	{
		string retType = "0";
		if(type ==UserType.kUnknown) {
			retType = "0";
		} else if(type == UserType.kMinnow) {
			retType = "1";
		} else if(type == UserType.kDolphin) {
			retType = "2";
		} else if(type == UserType.kWhale) {
			retType = "3";
		} else if(type  == UserType.kNonSpender) {
			retType = "4";
		}
		return retType;
	}

//-------------------------------------------------------------------------
// ConfigFingerPrintHandler
//-------------------------------------------------------------------------

	void ConfigFingerPrintHandler(ServerResponse response)
	{
		// Covers the scene-placed instance that never went through SharedInstance.
		if (null == m_fingerPrintDict)
		{
			loadConfigFingerPrint();
		}
		
		if (response.m_status == eResponseStatus.Success)
		{
			DebugUtility.Log("Zalretra: FingerPrint Successful");
			var configList = new List<object>();
			
			// A forced-upgrade entry short-circuits the handler. The details are saved to
			// version_upgrade.json, the alert is scheduled 0.6 s later, and the return skips every
			// flag and config update below. If the entry is not a dictionary, the cast throws and
			// processing continues normally.
			var dataDict = response.m_data as Dictionary<string,object>;
			if(dataDict.ContainsKey("force_upgrade")==true){
				try{
					upgradeDetails = (Dictionary<string,object>)dataDict["force_upgrade"];
					string jsonString = Json.Serialize(upgradeDetails);
					string fileName = "version_upgrade.json";
					CIUtilities.Save(fileName,
					                 System.Text.Encoding.UTF8.GetBytes(jsonString));
					Invoke("ShowNewUpdateAlert", 0.6f);
					return;
				} catch (Exception e) {}
			}
			
			// AB Test
			ABTestType abTestType = ABTestType.kTypeB;
			// The "abtest_type" and "abtest_case" keys must be present in the response (null
			// values are fine), because these indexers are not wrapped in try like the user_type,
			// fb_bonus and has_game reads below.
			var tmpObj = dataDict["abtest_type"];
			if(null != tmpObj)
			{
				// Numbers arrive as JSON numerics, so they go through decimal before the enum
				// cast; any fraction is dropped.
				abTestType = (ABTestType)Convert.ToDecimal(tmpObj);
			}
			// Add initial bonus only to test Type B
			if (abTestType == ABTestType.kTypeB)
			{
				VCPInterface.SharedInstance().AddInitialBonus();
			}
			
			// The same upsert pattern repeats for each flag, so the dictionary ends up holding
			// every key the getters read.
			if (m_fingerPrintDict.ContainsKey("abtest_type"))
			{
				m_fingerPrintDict["abtest_type"] = (int)(ABTestType)abTestType;
			}
			else
			{
				m_fingerPrintDict.Add("abtest_type", (int)(ABTestType)abTestType);
			}
			
			// Paywall case. 1. bolt or real money. 2. letter difficulty change.
			ABTestCase testCase = ABTestCase.kBoltOrReal;
			var testCaseObj = dataDict["abtest_case"];
			if(null != testCaseObj)
			{
				testCase = (ABTestCase)Convert.ToDecimal(testCaseObj);
			}
			
			if (m_fingerPrintDict.ContainsKey("abtest_case"))
			{
				m_fingerPrintDict["abtest_case"] = (int)(ABTestCase)testCase;
			}
			else
			{
				m_fingerPrintDict.Add("abtest_case", (int)(ABTestCase)testCase);
			}

			// User Type - Segmentation
			UserType userType = UserType.kNonSpender;
			object userTypeObj = null;
			try{
				userTypeObj = dataDict["user_type"];
			}catch(Exception e)
			{
			}


			
			if(null != userTypeObj)
			{
				userType = (UserType)Convert.ToDecimal(userTypeObj);
			}			
			if (m_fingerPrintDict.ContainsKey("user_type"))
			{
				m_fingerPrintDict["user_type"] = (int)(UserType)userType;
			}
			else
			{
				m_fingerPrintDict.Add("user_type", (int)(UserType)userType);
			}

			// FB Login Flag.
			bool fbLoginFlag = false;
			object fbLoginFlagObj = null;
			try{
			fbLoginFlagObj = dataDict["fb_bonus"];
			}catch(Exception e)
			{
			}
			
			if(null != fbLoginFlagObj)
			{
				fbLoginFlag = Convert.ToBoolean(fbLoginFlagObj);
			}			

			if (m_fingerPrintDict.ContainsKey("fb_bonus"))
			{
				m_fingerPrintDict["fb_bonus"] = fbLoginFlag;
			}
			else
			{
				m_fingerPrintDict.Add("fb_bonus", fbLoginFlag);
			}

			// has_game flag
			bool hasGameFlag = false;
			object hasGameFlagObj = null;
			try{
				hasGameFlagObj = dataDict["has_game"];
			}catch(Exception e)
			{
			}
			
			if(null != hasGameFlagObj)
			{
				hasGameFlag = Convert.ToBoolean(hasGameFlagObj);
			}			
			
			if (m_fingerPrintDict.ContainsKey("has_game"))
			{
				m_fingerPrintDict["has_game"] = hasGameFlag;
			}
			else
			{
				m_fingerPrintDict.Add("has_game", hasGameFlag);
			}

		    // Persists the flags now. The fingerprint versions merged below are written to disk
		    // only by a later SaveConfig, such as the one in UpdateGameConfigHandler after the
		    // changed configs arrive.
		    SaveConfig();

			// Process credit container.
		    var creditInfos = dataDict["credit_infos"] as List<object>;
		    if (null != creditInfos && creditInfos.Count > 0)
		    {
				StartCoroutine(CreditAfterDelay(creditInfos));
		    }
			// Show FB Login Alert after a delay of 0.6 seconds.
			Invoke("showFacebookLogin",0.6f);
			var fingerprintData = dataDict["fingerprint"] as Dictionary<string, object>;
			// Versions are compared as strings. A key is queued for download when it is new or its
			// value differs. For example, stored "3" and incoming "4" queue the key and update the
			// version to "4"; equal values queue nothing.
			foreach (KeyValuePair<string, object> pair in fingerprintData)
			{
				string key = pair.Key;
				if (m_fingerPrintDict.ContainsKey(key))
				{
					string value = pair.Value as string;
					string existingValue = m_fingerPrintDict[key] as string;
					if (false == value.Equals(existingValue))
					{
						configList.Add(key);
						// update fingerprint with the latest value.
						m_fingerPrintDict[key] = value;
					}
				}
				else
				{
					configList.Add(key);
					// New entry.
					m_fingerPrintDict.Add(pair.Key, pair.Value);
				}
			}			

			// When nothing changed, no second request is made and the cached configs stay in use.
			if (configList.Count > 0)
			{
				UpdateGameConfig(configList);
			}
		}
		else
		{
			DebugUtility.Log("Zalretra: FingerPrint Failure");
		}
	}
	
	//-------------------------------------------------------------------------
	// UpdateGameConfigHandler
	//-------------------------------------------------------------------------
	void UpdateGameConfigHandler(ServerResponse response)
	{
		if (response.m_status == eResponseStatus.Success)
		{
			var dataDict = response.m_data as Dictionary<string,object>;		
			// Each entry of "game_config" is decoded, applied and saved on its own; the
			// fingerprint file is written only after all of them.
			var configList = dataDict["game_config"] as Dictionary<string, object>;
			
			foreach (KeyValuePair<string, object> gameConfig in configList)
			{
				UpdateGameConfigAndSave(gameConfig);
			}
			SaveConfig();
		}
	}
	
	//-------------------------------------------
	// Debug Feature. Set the user type.
	// -----------------------------------------
	
	public void setUserType(UserType userType)
	{
		if (m_fingerPrintDict.ContainsKey("user_type"))
		{
			m_fingerPrintDict["user_type"] = (int)(UserType)userType;
		}
		else
		{
			m_fingerPrintDict.Add("user_type", (int)(UserType)userType);
		}
		SaveConfig();
	}

	void UpdateGameConfigAndSave(KeyValuePair<string, object> gameConfig)
	{
		string key = gameConfig.Key;
		object obj = null;
		var str = gameConfig.Value as string;
		
		// The value is first treated as base64-encoded gzip. If decompression gives null, the raw
		// value is used as it stands, which lets the server send either packed strings or plain
		// JSON objects.
		var decompressedString = GZip.DecompressBase64(str);
		if (decompressedString != null)
		{
			obj = Json.Deserialize(decompressedString);
		}
		else
		{
			obj = gameConfig.Value;
		}
		
		if (null != obj)
		{
			// Each known key replaces one CIGameEngine field. A shape mismatch in the "as" casts
			// stores null instead of throwing. Some keys also push the new data into their
			// manager.
			if (key.Equals("preset_words"))
			{
				CIGameEngine.Instance().mPresetWords = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("weather_poetry"))
			{
				CIGameEngine.Instance().mWeatherWords = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("localization_details"))
			{
				CIGameEngine.Instance().mLocalizationDetails = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("inapp_details"))
			{
				CIGameEngine.Instance().mInAppDetails = obj as Dictionary<string, object>;
				PaywallManager.SharedInstance().SetPaywallConfig(obj as Dictionary<string, object>);
			}
			else if (key.Equals("powerup_details"))
			{
				CIGameEngine.Instance().mPowerUpDetails = obj as Dictionary<string, object>;
				PowerupManager.SharedInstance().SetPowerupConfig(obj as Dictionary<string, object>);
			}
			else if (key.Equals("achievement_infos"))
			{
				CIGameEngine.Instance().mAchievementInfos = obj as Dictionary<string, object>;
				GCAchievementManager.SharedInstance().SetAchievementConfig(obj as Dictionary<string, object>); 
			}
			else if (key.Equals("letter_distributions"))
			{
				CIGameEngine.Instance().mLetter_distribution = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("initial_profile"))
			{
				CIGameEngine.Instance().mInitialProfile = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("tutorials"))
			{
				CIGameEngine.Instance().mTutorials = obj as List<object>; 
			}
			else if (key.Equals("new_age_words"))
			{
				CIGameEngine.Instance().mNewAgeWords = obj as List<object>; 
			}
			else if (key.Equals("two_letter_dict"))
			{
				CIGameEngine.Instance().m2LetterWords = obj as List<object>; 
			}
			else if (key.Equals("level_details"))
			{
				CIGameEngine.Instance().mLevelDetails = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("game_settings"))
			{
				CIGameEngine.Instance().mGameSettings = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("version_upgrade"))
			{
				CIGameEngine.Instance().mVersionUpgrade = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("letter_classification"))
			{
				CIGameEngine.Instance().mLetterClassification = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("score_config"))
			{
				CIGameEngine.Instance().mScoreConfig = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("failure_tips"))
			{
				CIGameEngine.Instance().mFailureTips = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("level_complete_dialogue"))
			{
				CIGameEngine.Instance().mLevelCompleteDialogues = obj as Dictionary<string, object>; 
			}
			else if (key.Equals("offer_packs"))
			{
				CIGameEngine.Instance().mOfferPacks = obj as List<object>; 
				// Drops saved progress for offers that are not in the new list.
				UpdateOfferDictInProgress();
			}
			else if (key.Equals("bolt_segments"))
			{
				CIGameEngine.Instance().mBoltSegments = obj as Dictionary<string, object>;
			}
			else if (key.Equals("powerup_use_hints"))
			{
				CIGameEngine.Instance().mPowerupUsageHints = obj as Dictionary<string, object>;
			}
			else if (key.Equals("comeback_notifs"))
			{
				CIGameEngine.Instance().mComebackNotifs = obj as List<object>;
			}
			else if (key.Equals("zodiac_config"))
			{
				CIGameEngine.Instance().mZodiacConfig = obj as List<object>;
			}
			else
			{
				// Unknown keys are still written to disk below; they just are not applied to the
				// engine.
				DebugUtility.Log("Could not upgrade " + key);
			}
			
			// The cache file is named after the key, for example "tutorials" is saved as
			// tutorials.json.
			string fileName = key +".json";
			CIUtilities.Save(fileName, 
			                 System.Text.Encoding.UTF8.GetBytes(Json.Serialize(obj)));
		}
	}
	
	//-------------------------------------------------------------------------
	// ShowUpdateAlert
	//-------------------------------------------------------------------------
	
	void ShowNewUpdateAlert()
	{
		// Each field is read separately with its own fallback, so a missing or malformed entry
		// only resets that field (to 0, false or empty text).
		var dictionary = upgradeDetails;
		
		try{
			boltGift = System.Convert.ToBoolean(dictionary["is_bolt_offer"]);
		} catch(Exception e) {
			boltGift=false;
		}
		
		try{
			gift_type = System.Convert.ToInt32(dictionary["gift_type"].ToString());
		} catch (Exception ex) {
			gift_type = 0;
		}
		try{
			gift_value = System.Convert.ToInt32(dictionary["gift_value"].ToString());
		} catch (Exception ex) {
			gift_value = 0;
		}
		
		int upgradeType=0;
		try{
			upgradeType = System.Convert.ToInt32(dictionary["upgrade_type"].ToString());
		} catch (Exception ex) {
			upgradeType = 0;
		}
		
		string upgradeText;
		try{
			upgradeText = dictionary["upgrade_text"].ToString();
		} catch (Exception ex) {
			upgradeText = string.Empty;
		}
		
		// When the one-time upgrade gift was already granted, an upgrade_type 1 alert is not shown
		// again. Other upgrade types still show.
		if(PlayerPrefs.HasKey("1.04") && 
		   (PlayerPrefs.GetInt("1.04") == 1) && (upgradeType == 1))
		{
			return;
		}
		
		AlertController alert = AlertController.SharedInstance();
		
		// When another alert is visible, this upgrade alert is dropped rather than queued.
		if(!alert.m_isVisible)
		{
			AlertCloseButtonStatus alertStatus = AlertCloseButtonStatus.kDisplayClose;
			// upgrade_type 2 removes the close button in every branch. The bolt gift takes
			// priority over a powerup gift, and a plain text alert is used when neither gift has a
			// nonzero value.
			if(boltGift && gift_value!=0){
				if(upgradeType == 2)
				{
					alertStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
				}
				var upgradeText1 = CILocalizationManager.Instance().Get(upgradeText);
				var header = CILocalizationManager.Instance().Get("new_update");
				
				var giftType = "bolt";
				var giftAmountText = CILocalizationManager.Instance().Get("Bolts_header");
				var buttonText = CILocalizationManager.Instance().Get("download");
				
				alert.InitAlertWithImage(header, 
				                         upgradeText1, 
				                         giftType, 
				                         giftAmountText, 
				                         updateAlertCompleted, 
				                         null, 
				                         buttonText, 
				                         null,
				                         gift_value,alertStatus);
				
				alert.m_alertType = AlertType.kAlertTypeWithImage ;
				alert.Show();
				
			} else if( gift_type!=0 && gift_value!=0){	
				PowerupManager powerUpManager = PowerupManager.SharedInstance();
				
				if (alert)
				{
					if(upgradeType == 2)
					{
						alertStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
					}
					
					var upgradeText1 = CILocalizationManager.Instance().Get(upgradeText);
					var header = CILocalizationManager.Instance().Get("new_update");
					// The powerup's name and image come from PowerupManager by gift_type;
					// "_normal" is appended to build the image name.
					var giftAmountText = powerUpManager.GetPowerupValue(gift_type,PowerupParam.kPowerupParamName)as string;
					var powerupImage = powerUpManager.GetPowerupValue(gift_type,PowerupParam.kPowerupParamImage)as string;
					var giftType = powerupImage + "_normal";
					var buttonText = CILocalizationManager.Instance().Get("download");
					
					alert.InitAlertWithImage( header, 
					                         upgradeText1, 
					                         giftType, 
					                         giftAmountText, 
					                         updateAlertCompleted, 
					                         null, 
					                         buttonText, 
					                         null,
					                         gift_value,alertStatus);
					
					alert.m_alertType = AlertType.kAlertTypeWithImage;
					alert.Show();
					
				}
			}
			else {
				var upgradeText1 = CILocalizationManager.Instance().Get(upgradeText) ;
				var header = CILocalizationManager.Instance().Get("new_update");
				var buttonText = CILocalizationManager.Instance().Get("download");
				
				if (alert)
				{
					if(upgradeType == 2)
					{
						alertStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
					}
					
					alert.Init(header,upgradeText1,updateAlertCompleted,null,buttonText,alertStatus);
					alert.m_alertType = AlertType.kAlertTypeSimple;
					alert.Show();
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------
	// updateAlertCompleted
	//-------------------------------------------------------------------------
	
	void updateAlertCompleted(AlertCloseStatus closeStatus)
	{
		// On OK, the gift is granted at most once, guarded by the same PlayerPrefs flag
		// ShowNewUpdateAlert checks. The download link is opened whether or not a gift was given.
		if (closeStatus == AlertCloseStatus.kAlertCloseStatusOk)
		{
			if(PlayerPrefs.HasKey("1.04") && 
			   (PlayerPrefs.GetInt("1.04") == 1))
			{
				// Gift already granted.
			} else if(boltGift && gift_value!=0){
				var giftBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance",0);
				// Bolts are added to the progress "cash_balance" value; powerup gifts go through
				// PowerupManager instead.
				CIGamePlayer.Instance().SetIntInProgress("cash_balance",giftBalance + gift_value);
				PlayerPrefs.SetInt("1.04",1);
			} else if( gift_value != 0 && gift_type!=0){
				PlayerPrefs.SetInt("1.04",1);
				PowerupManager powerUpManager = PowerupManager.SharedInstance();
				powerUpManager.AddPowerup(gift_type,gift_value);
			}
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra");

		}
		
	}
	
	
	//-------------------------------------------------------------------------
	// CreditAfterDelay
	//-------------------------------------------------------------------------
	
	IEnumerator CreditAfterDelay(List<object> creditDetails) 
	{
		// delay to let the fingerprint alert
		yield return new WaitForSeconds(.6f);
		
		// Collects every "iap_id" and acknowledges them in one request. The closure keeps the
		// original credit list so the handler can read each credit's value and level range.
		if (creditDetails.Count > 0)
		{
			List<object> productList = new List<object>();
			for (int i = 0; i < creditDetails.Count; i++) 
			{
				var credit = creditDetails[i] as Dictionary<string,object>;
				var creditId = credit["iap_id"] as string;
				productList.Add(creditId);
			}
			
			ServerInterface.SharedInstance().AcknowledgeCredit(productList,
			                                                   (ServerResponse response)=> {
				creditAcknowledgeHandler(response,creditDetails);
			});
		}
	}
	
	/// <summary>
	/// Grants each acknowledged credit by matching substrings of its product id after the prefix is
	/// removed. "paywall" is tested first, then "bolts", then "levels", and anything else is looked
	/// up as a powerup. A name containing both "paywall" and "bolts" is therefore handled as a
	/// paywall.
	/// </summary>
	private void creditAcknowledgeHandler(ServerResponse response,List<object> creditDetails)
	{
		if (response.m_status == eResponseStatus.Success)
		{
			int count = creditDetails.Count;
			
			for (int i = 0; i < count; i++) 
			{
				var credit = creditDetails[i] as Dictionary<string,object>;
				var creditId = credit["iap_id"] as string;
				
				int value=0;
				try{
					// A missing or unconvertible "value" leaves 0.
					value = (int) Convert.ToDecimal(credit["value"]);
				} catch (Exception e)
				{
				}
				
				var PREF_STRING = "com.garvitra.zalretra.";
				var iFoundTheCredit = creditId.IndexOf(PREF_STRING);
				// Strips the first occurrence of the package prefix from the product id. Example:
				// "com.garvitra.zalretra.bolts_10" becomes "bolts_10".
				var originalPowerupName = iFoundTheCredit < 0 ? creditId : creditId.Remove(iFoundTheCredit,PREF_STRING.Length);
				// Power up id and paywall id are same
				if(originalPowerupName.Contains("paywall"))
				{
					PaywallManager paywallManager = PaywallManager.SharedInstance();

					// -1 means no paywall uses this product id, and the credit is skipped.
					int paywallId = paywallManager.GetPaywallWithProductId(originalPowerupName);
					if(paywallId != -1)
					{
                        if(FacebookInterface.SharedInstance().isSessionValid() == true) {
                          ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(), null, true);
                        }

						paywallManager.EnablePaywall((PaywallType)paywallId);
						showPaywallUnlockedAlert();
					}
				} 
				else if(originalPowerupName.Contains("bolts"))
				{
					ShowBoltsOfferedAlert(value);
				}
				else if(originalPowerupName.Contains("levels"))
				{	
					int pToLevel=0;
					int pFromLevel=0;
					
					// Level credits must carry "to" and "from"; both must be non-negative before
					// levels are unlocked.
					pToLevel = (int) Convert.ToDecimal(credit["to"]);
					pFromLevel = (int) Convert.ToDecimal(credit["from"]);
					
					if(pFromLevel >= 0 && pToLevel >=0){
						CIGamePlayer.Instance().unlockLevelsFromTo(pFromLevel,pToLevel);
						showLevelsUnlocked();
					}
					
				}
				else {
					PowerupManager powerUpManager = PowerupManager.SharedInstance();
					// -1 means no powerup matches the product id, so nothing is granted.
					int powerUpId =  powerUpManager.GetPowerupWithProductId(originalPowerupName);
					if( powerUpId != -1)
					{
						ShowCongratulationAlert(powerUpId,value);
					}
				}
			}
		}
	}
	
	private void ShowBoltsOfferedAlert(int count)
	{
		string giftType = "bolt";
		string rewardText = "Bolts";
		// The balance is credited before the visibility check, so bolts are granted even when the
		// alert cannot be shown.
		var currentBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
		CIGamePlayer.Instance().SetIntInProgress("cash_balance", currentBalance + count);
			
		AlertController alert = AlertController.SharedInstance();
		if (null != alert && false == alert.m_isVisible)
		{
			var alertContent = CILocalizationManager.Instance().Get("fb_login_message");
			var giftAmountText = string.Format(alertContent, count, CILocalizationManager.Instance().Get(rewardText));
			var header = CILocalizationManager.Instance().Get("congrats");
			var buttonText = CILocalizationManager.Instance().Get("ok");
			alert.InitAlertWithImage(header, 
			                         giftAmountText, 
			                         giftType, 
			                         CILocalizationManager.Instance().Get(rewardText), 
			                         null, 
			                         null, 
			                         buttonText, 
			                         null,
			                         count,AlertCloseButtonStatus.kDisplayClose);
			// The alert is prepared now but shown by postCongratualationAlert after the blurred
			// background is ready.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postCongratualationAlert,
			                                                    1001);
		}
	}
	
	private void showPaywallUnlockedAlert()
	{
		AlertController alert = AlertController.SharedInstance();
		
		if (alert)
		{
			//Show Fingerprint message always. saying paywall removed from the game.
			var giftAmountText = CILocalizationManager.Instance().Get("paywall_unlocked");
			var giftType = CILocalizationManager.Instance().Get("paywall_unlock_description");
			var header = CILocalizationManager.Instance().Get("ok");
			alert.Init(giftAmountText, giftType, null, null, header,AlertCloseButtonStatus.kDisplayClose);
			// postPaywallUnlockedAlert shows the prepared alert once the blur is in place.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postPaywallUnlockedAlert,
			                                                    1001);
		}
		
	}
	
	private void showLevelsUnlocked()
	{
		AlertController alert = AlertController.SharedInstance();
		
		if (alert)
		{
			var giftAmountText = CILocalizationManager.Instance().Get("levels_unlocked");
			var giftType = CILocalizationManager.Instance().Get("levels_unlock_description");
			var header = CILocalizationManager.Instance().Get("ok");
			alert.Init(giftAmountText, giftType,showLevelsUnlockedCallback ,null, header,AlertCloseButtonStatus.kDisplayClose);
			// Reuses the paywall post-blur step, since it only shows the prepared alert as a
			// simple one.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postPaywallUnlockedAlert,
			                                                    1001);
		}
		
	}
	
	private void showLevelsUnlockedCallback(AlertCloseStatus status)
	{
		// Refreshes the level map when one is tagged in the scene, so newly unlocked levels appear
		// without reloading.
		GameObject map =GameObject.FindGameObjectWithTag("levelMap");
		if(map!=null){
			var curLevelController = map.GetComponent<CILevelMapController>();
			if(curLevelController!=null)
				curLevelController.refreshLevels();
			
		}
		
	}

	/// <summary>
	/// True only when the server's "has_game" flag is true, the prompt has not been answered (local
	/// "has_game" pref is 0), and no Facebook session is active. A missing server key counts as
	/// false.
	/// </summary>
	public bool canShowHasGameDialogue()
	{
		bool adDone = false;
		// Flag from the backend.
		bool valueFromServer = false;
		try{
			 valueFromServer = System.Convert.ToBoolean(m_fingerPrintDict["has_game"]);
		} catch {}
		
		adDone = PlayerPrefs.GetInt("has_game", 0) == 0 && 
			     !FacebookInterface.SharedInstance().isSessionValid();

		adDone = valueFromServer && adDone;
		return adDone;
	}

	public void showFacebookLogin()
	{
		// Flag from the backend.
		bool valueFromServer = false;
		try{
			valueFromServer = System.Convert.ToBoolean(m_fingerPrintDict["has_game"]);
		} catch {}

		// Uses the same three conditions as canShowHasGameDialogue.
		if (PlayerPrefs.GetInt("has_game", 0) == 0 && 
            !FacebookInterface.SharedInstance().isSessionValid() &&
			valueFromServer)
		{
			AlertController alert = AlertController.SharedInstance();
			
			if (alert)
			{
				var alertTitle = CILocalizationManager.Instance().Get("facebook_hasgame_login");
				var alertDesc = CILocalizationManager.Instance().Get("facebook_hasgame_login_desc");
				
				var buttonText = CILocalizationManager.Instance().Get("login");
				alert.Init(alertTitle, alertDesc, loginTofacebook, null, buttonText,AlertCloseButtonStatus.kDisplayClose);
				alert.m_alertType = AlertType.kAlertTypeSimple;
				// Facebook like button color
				alert.setButtonColor(new UnityEngine.Color(0.2314f,0.349f,0.596f));
				CIScreenshotGrab.SharedInstance().addBlurBackground(postHasGameLoginAlert,
				                                                    1001);
			}
		}
	}

	void loginTofacebook(AlertCloseStatus status)
	{
		// Set before the status check, so the prompt is not offered again whichever button closed
		// it.
		PlayerPrefs.SetInt("has_game", 1);
		if (AlertCloseStatus.kAlertCloseStatusOk == status)
		{
			FacebookInterface.SharedInstance().login((obj) => {
				var result1 = (FbLoginState)((int)obj);
				if (result1 == FbLoginState.LoginSuccessfull)
				{
					// Only a successful login sets these first-launch flags.
					PlayerPrefs.SetInt("isFirstLaunch",1);
					PlayerPrefs.SetInt("isFirstPlay",1);
				}
			},true);
		}
	}
	
	
	private void postPaywallUnlockedAlert()
	{
		AlertController alert = AlertController.SharedInstance();		
		alert.m_alertType = AlertType.kAlertTypeSimple;
		alert.Show();
	}
	
	private void postHasGameLoginAlert()
	{
		// Show facebook login only once.
		if (PlayerPrefs.GetInt("has_game", 0) == 0)
		{
			AlertController alert = AlertController.SharedInstance();
			alert.m_alertType = AlertType.kAlertTypeSimple;
			alert.Show();
		}
	}
	
	private void ShowCongratulationAlert(int id, int count)
	{
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		var rewardName = powerUpManager.GetPowerupValue(id,PowerupParam.kPowerupParamName) as string;
		var powerupImage = powerUpManager.GetPowerupValue(id,PowerupParam.kPowerupParamImage) as string;
		var posterImage = powerupImage+"_normal";
		// The powerup is added before the visibility check, so the reward is kept even if the
		// alert is skipped.
		powerUpManager.AddPowerup(id, count);
		
		AlertController alert = AlertController.SharedInstance();
		if (null != alert && false == alert.m_isVisible)
		{
			var alertContent = CILocalizationManager.Instance().Get("fb_login_message");
			var giftAmountText = string.Format(alertContent, count, CILocalizationManager.Instance().Get(rewardName));
			var header = CILocalizationManager.Instance().Get("congrats");
			var buttonText = CILocalizationManager.Instance().Get("ok");
			alert.InitAlertWithImage(header, 
			                         giftAmountText, 
			                         posterImage, 
			                         CILocalizationManager.Instance().Get(rewardName), 
			                         null, 
			                         null, 
			                         buttonText, 
			                         null,
			                         count,AlertCloseButtonStatus.kDisplayClose);
			CIScreenshotGrab.SharedInstance().addBlurBackground(postCongratualationAlert,
			                                                    1001);
		}
	}
	
	private void postCongratualationAlert()
	{
		AlertController alert = AlertController.SharedInstance();
		alert.m_alertType = AlertType.kAlertTypeWithImage;
		alert.Show();
	}

	//------------------------------------------------
	// Offer getting
	//----------------------------------------------

	private bool isFBOffer(OfferType inType)
	{
		bool enable = false;
		if (FacebookInterface.SharedInstance().isSessionValid() && 
		    inType == OfferType.kFBLoggedIn)
		{
			enable = true;
		}
		else if(!FacebookInterface.SharedInstance().isSessionValid() && 
		        inType == OfferType.kFBNotLoggedIn)
		{
			enable = true;
		}
		return enable;
	}
	
	/// <summary>
	/// The OfferType number is cast to UserType, so kMinnow (1) matches a kMinnow player and
	/// kNonSpenderStruggler (4) matches kNonSpender. kNonSpenderSkilled (5) maps to UserType.kAll,
	/// so it is enabled only through the inner non-spender check, when isStrugglingUser is false.
	/// kAll offers are enabled for everyone.
	/// </summary>
	private bool hasUserTypeOffer(OfferType inType)
	{
		bool enable = false;
		var userType = UserType.kAll;
		try{
		    userType = (UserType)((int) Convert.ToDecimal(inType));
		} catch(Exception e)
		{			
		}
		if (inType == OfferType.kAll)
		{
			enable = true;
		}
		else
		{
			enable = (userType == GetUserType());
			
			//need to check for stragglers and skilled users
			if(GetUserType() == UserType.kNonSpender){
				if(inType == OfferType.kNonSpenderSkilled
				   || inType == OfferType.kNonSpenderStruggler)
				{
					if(inType == OfferType.kNonSpenderStruggler && isStrugglingUser())
					{
						enable = true;
					}
					else if(inType == OfferType.kNonSpenderSkilled && !isStrugglingUser())
					{
						enable = true;
					}
				}
			}
		}
		return enable;
	}
	
	
	/// <summary>
	/// Buckets days since last play: 1–2 days matches k1DayRetention, 3–6 days k3DayRetention, and
	/// 7 or more k7DayRetention. 0 days matches none.
	/// </summary>
	private bool isRetentionOffer(OfferType inType)
	{
		bool enable = false;
		
		if (CIGamePlayer.Instance().getLastPlayedDays() >= 7 && inType == OfferType.k7DayRetention)
		{
			enable = true;
		}
		else if(CIGamePlayer.Instance().getLastPlayedDays() >= 3 && CIGamePlayer.Instance().getLastPlayedDays() < 7 && inType == OfferType.k3DayRetention)
		{
			enable = true;
		}
		else if(CIGamePlayer.Instance().getLastPlayedDays() >= 1 && CIGamePlayer.Instance().getLastPlayedDays() < 3 && inType == OfferType.k1DayRetention)
		{
			enable = true;
		}
		return enable;
	}
	
	/// <summary>
	/// An offer is kept when it is eligible, not expired and at the requested location. Because of
	/// &amp;&amp; short-circuiting, CheckExpiryInProgress, which starts an offer's timer the first
	/// time it sees it, runs only for offers that pass isValidOffer. The result is reordered by
	/// priority when it has more than one entry.
	/// </summary>
	public List<object> GetComboPackOffers(OfferLocation location = OfferLocation.kOfferLocationGameScreen)
	{
		var comboList = new List<object>();
		var offerPacksList = CIGameEngine.Instance().mOfferPacks;
		for (int index = 0; index < offerPacksList.Count; index++)
		{
			var packItem = offerPacksList[index] as Dictionary<string, object>;
			
			if(isValidOffer(packItem) && !CheckExpiryInProgress(packItem))
			{
				var localtion = (OfferLocation) Convert.ToDecimal(packItem["location"]);
				
				var offerType = OfferType.kAll;
				
				//This is to handle a wired scenario. where the fingerprint is created but no users were active in the previous span
				//of the fingerprint, thereby having no offers.Initially the offers count will be set to zero, thereby handling the exception 
				//on game start.
				//Another wired scenario is where we get UserType as null.
				
				try{
					// A missing or unreadable "user_type" treats the pack as kAll, offered to
					// everyone.
					offerType = (OfferType)Convert.ToDecimal(packItem["user_type"]);
				} catch(Exception e) {
					offerType = OfferType.kAll;
				}
				
				var isOfferIsForThisUser = false;
				
				if (isFBOffer(offerType))
				{
					isOfferIsForThisUser = true;
				}
				else if( isRetentionOffer(offerType)){
					isOfferIsForThisUser = true;
				}
				else if (hasUserTypeOffer(offerType))
				{
					isOfferIsForThisUser = true;
				}
				if (localtion == location && isOfferIsForThisUser == true)
				{
					comboList.Add(packItem);
					// Always equals the requested location, since only matching packs reach this
					// line.
					m_currentOfferLocation = localtion;	// Remebering this is used in Combo popup to give benefits
				}

				
			}
			
		}
		
		if(comboList.Count > 1)
		{
			comboList = sortOfferListBasedOnPriority(comboList);
		}

		return comboList;
	}
	
	/// <summary>
	/// Moves at most one item for each of kAll, kFBLoggedIn and kMinnow, in that order, to the
	/// front, then appends the rest in their remaining order. Example: [Minnow A, All B, All C]
	/// gives [B, A, C]. It empties the input list as it goes, and every item must carry a numeric
	/// "user_type".
	/// </summary>
	List<object> sortOfferListBasedOnPriority(List<object> inList)
	{
		OfferType[] arrayOfOfferType = new OfferType[] {OfferType.kAll,  
			OfferType.kFBLoggedIn,OfferType.kMinnow}  ;
		
		List<object> sortedList = new List<object>();
		for (int  j = 0; j < arrayOfOfferType.Length; j++) 
		{
			for (int i = 0; i < inList.Count; i++) 
			{
				var packItem = inList[i] as Dictionary<string, object>;
				var userType = (OfferType) Convert.ToDecimal(packItem["user_type"]);
				if (arrayOfOfferType[j] == userType)
				{
					sortedList.Add(packItem);
					// The break right after RemoveAt keeps the index from skipping the shifted
					// item, and limits each priority type to one move.
					inList.RemoveAt(i);
					break;
				}
			}
		}
		
		if (inList.Count > 0)
		{
			for (int i = 0; i < inList.Count; i++) 
			{
				sortedList.Add(inList[i]);
			}
		}
		return sortedList;
		
	}
	
	/// <summary>
	/// Only a non-spender can be struggling. The optimal attempt count is read from the
	/// "skill_attempts" list at the current level difficulty. More attempts than that on the
	/// current level means struggling; for example, optimal 3 with 4 attempts is struggling, and 3
	/// attempts is not.
	/// </summary>
	bool isStrugglingUser()
	{
		bool strugglingUser = false;
		
		if(GetUserType() == UserType.kNonSpender)
		{
			var optimalAttemptData= CIGameEngine.Instance().mBoltSegments["skill_attempts"] as List<object>;
			
			var levelDifficulty = CIGameManager.Instance().mLevelDifficulty;
			
			var optimalCount = System.Convert.ToInt32(optimalAttemptData[levelDifficulty]);
			var finePlayerData= string.Format("level_attempt_{0}",CIGamePlayer.Instance().mCurrentLevel.ToString ());
			var curUserLevelAttempt = 0;
			curUserLevelAttempt = CIGamePlayer.Instance().GetIntInProgress(finePlayerData,0);
			
			if(curUserLevelAttempt>optimalCount){
				strugglingUser = true;
			} else {
				strugglingUser = false;
			}
		}
		
		return strugglingUser;
	}

	
	/// <summary>
	/// Returns the "benefits" list of the first pack with this pack_id that passes the same
	/// eligibility tests, or null when none matches. Location and expiry are not checked here.
	/// </summary>
	public List<object> GetComboPackBenifit(int comboId)
	{
		List<object> benefitList = null;
		var offerPacksList = CIGameEngine.Instance().mOfferPacks;
		for (int index = 0; index < offerPacksList.Count; index++)
		{
			var packItem = offerPacksList[index] as Dictionary<string, object>;
			var id = (int) Convert.ToDecimal(packItem["pack_id"]);
			var offerType = OfferType.kAll;

			try{
				offerType = (OfferType)Convert.ToDecimal(packItem["user_type"]);
			} catch(Exception e) {
				offerType = OfferType.kAll;
			}
			
			var isOfferIsForThisUser = false;
			if (isFBOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (isRetentionOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (hasUserTypeOffer(offerType ))
			{
				isOfferIsForThisUser = true;
			}
			
			if (id == comboId && isOfferIsForThisUser == true)
			{
				benefitList = packItem["benefits"] as List<object>;
				break;
			}
		}		
		return benefitList;
	}

	/// <summary>
	/// Matches on the string "offer_id" instead of "pack_id"; otherwise it works like
	/// GetComboPackBenifit.
	/// </summary>
	public List<object> GetOfferBenifit(string offerId)
	{
		List<object> benefitList = null;
		var offerPacksList = CIGameEngine.Instance().mOfferPacks;
		for (int index = 0; index < offerPacksList.Count; index++)
		{
			var packItem = offerPacksList[index] as Dictionary<string, object>;
			var id = packItem["offer_id"] as string;
			var offerType = OfferType.kAll;
			
			try{
				offerType = (OfferType)Convert.ToDecimal(packItem["user_type"]);
			} catch(Exception e) {
				offerType = OfferType.kAll;
			}
			
			var isOfferIsForThisUser = false;
			if (isFBOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (isRetentionOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (hasUserTypeOffer(offerType ))
			{
				isOfferIsForThisUser = true;
			}
			
			if (id == offerId && isOfferIsForThisUser == true)
			{
				benefitList = packItem["benefits"] as List<object>;
				break;
			}
		}		
		return benefitList;
	}

	
	/// <summary>
	/// Adds a location match to the pack_id and eligibility tests, for packs whose id is shared
	/// across several locations.
	/// </summary>
	public List<object> GetComboPackBenifit(int comboId, OfferLocation location)
	{
		List<object> benefitList = null;
		var offerPacksList = CIGameEngine.Instance().mOfferPacks;
		for (int index = 0; index < offerPacksList.Count; index++)
		{
			var packItem = offerPacksList[index] as Dictionary<string, object>;
			var id = (int) Convert.ToDecimal(packItem["pack_id"]);
			var localtion = (OfferLocation) Convert.ToDecimal(packItem["location"]);
			var offerType = OfferType.kAll;
			
			try{
				offerType = (OfferType)Convert.ToDecimal(packItem["user_type"]);
			} catch(Exception e) {
				offerType = OfferType.kAll;
			}
			
			var isOfferIsForThisUser = false;
			if (isFBOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (isRetentionOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (hasUserTypeOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			
			if (id == comboId && location == localtion && isOfferIsForThisUser == true)
			{
				benefitList = packItem["benefits"] as List<object>;
				break;
			}
		}		
		return benefitList;
	}

	// Always uses location the offer was accepted.
	public List<object> GetComboPackBenifitUsingCurrentLocation(int comboId)
	{
		List<object> benefitList = null;
		var offerPacksList = CIGameEngine.Instance().mOfferPacks;
		for (int index = 0; index < offerPacksList.Count; index++)
		{
			var packItem = offerPacksList[index] as Dictionary<string, object>;
			var id = (int) Convert.ToDecimal(packItem["pack_id"]);
			var localtion = (OfferLocation) Convert.ToDecimal(packItem["location"]);
			var offerType = OfferType.kAll;
			
			try{
				offerType = (OfferType)Convert.ToDecimal(packItem["user_type"]);
			} catch(Exception e) {
				offerType = OfferType.kAll;
			}
			
			var isOfferIsForThisUser = false;
			if (isFBOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (isRetentionOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			else if (hasUserTypeOffer(offerType))
			{
				isOfferIsForThisUser = true;
			}
			
			// Depends on a previous GetComboPackOffers call having set m_currentOfferLocation.
			if (id == comboId && m_currentOfferLocation == localtion && isOfferIsForThisUser == true)
			{
				benefitList = packItem["benefits"] as List<object>;
				break;
			}
		}		
		return benefitList;
	}

	/// <summary>
	/// Same eligibility tests as the loops above, with an unreadable "user_type" treated as kAll.
	/// </summary>
	private bool isValidOffer(Dictionary<string,object> comboItem)
	{
		bool isOfferForMe = false;
		
		var offerType = OfferType.kAll;
		
		try{
			offerType = (OfferType)Convert.ToDecimal(comboItem["user_type"]);
		} catch(Exception e) {
			offerType = OfferType.kAll;
		}
		
		if (isFBOffer(offerType))
		{
			isOfferForMe = true;
		}
		else if (isRetentionOffer(offerType))
		{
			isOfferForMe = true;
		}
		else if (hasUserTypeOffer(offerType ))
		{
			isOfferForMe = true;
		}
		
		return isOfferForMe;
		
	}

	// offers logic
	private bool CheckExpiryInProgress(Dictionary<string,object> comboItem)
	{
		bool isPackExpiredInProgress = false;
		
		var offerId = comboItem["offer_id"] as string;
		var offerDetailsInProgress = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
		
		// If not available in game player file, then add offer id and insert current time stamp
		if (null == offerDetailsInProgress || offerDetailsInProgress.ContainsKey(offerId) == false)
		{
			var offerValueForKey = new Dictionary<string, object>();
			offerValueForKey.Add("time", System.DateTime.Now.Ticks.ToString());
			offerValueForKey.Add("is_expired", false);
			var offerInProgressForKey = offerValueForKey;
			
			var offerToAdd = new Dictionary<string, object>();
			offerToAdd.Add(offerId, offerInProgressForKey);
			var finalDictionaryToAdd = offerToAdd;
			CIGamePlayer.Instance().AddItemToDictionaryInProgress("offer_packs", finalDictionaryToAdd);
		}
		
			else if (isOfferExpired(comboItem) == true)
			{
				isPackExpiredInProgress = true;
			}
				//If already available, check if the difference between current time and saved time stamp
			else
		{
			var offerInProgress = offerDetailsInProgress[offerId] as Dictionary<string, object>;
			var lastSavedTime = (long) Convert.ToDecimal((offerInProgress["time"] as string));
			var difference = new TimeSpan(DateTime.Now.Ticks - lastSavedTime);
			var totalDifferenceInSecs = (int)difference.TotalSeconds;

			var offerDuration =  (int) Convert.ToDecimal(comboItem["duration"]);


			if (offerDuration < totalDifferenceInSecs || 0 > totalDifferenceInSecs)
			{
				isPackExpiredInProgress = true;
				offerInProgress["is_expired"] = true;
			}
		}
		
		return isPackExpiredInProgress;
	}
	/// <summary>
	/// Sets the offer expired.
	/// </summary>
	/// <param name="comboItem">Combo item.</param>
	public void setOfferExpired(Dictionary<string,object> comboItem)
	{
		var offerId = comboItem["offer_id"] as string;
		var offerDetailsInProgress = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
		if (null != offerDetailsInProgress)
		{
			// The offer must already be registered in "offer_packs", as CheckExpiryInProgress does
			// on first sight, because this indexer is not guarded.
			var offerInProgress = offerDetailsInProgress[offerId] as Dictionary<string, object>;
			offerInProgress["is_expired"] = true;
		}
		
	}

	/// <summary>
	/// Reached from CheckExpiryInProgress only after ContainsKey succeeded, so the lookup below
	/// finds the entry there.
	/// </summary>
	private bool isOfferExpired(Dictionary<string,object> comboItem)
	{
		bool isPackExpiredInProgress = false;
		
		var offerId = comboItem["offer_id"] as string;
		var offerDetailsInProgress = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
		if (null != offerDetailsInProgress)
		{
			var offerInProgress = offerDetailsInProgress[offerId] as Dictionary<string, object>;
			isPackExpiredInProgress = Convert.ToBoolean(offerInProgress["is_expired"]);
		}
		
		return isPackExpiredInProgress;
	}
	
	private void UpdateOfferDictInProgress()
	{
		var fingerPrintOfferList = CIGameEngine.Instance().mOfferPacks;
		var offerDictInProgress = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
		if (offerDictInProgress != null)
		{
			// The keys are copied first because removing from a Dictionary while enumerating it
			// would throw. Any saved offer id missing from the new server list is removed.
			var offerKeys = new List<string>(offerDictInProgress.Keys);
			for (int offerDictIndex = 0; offerDictIndex < offerKeys.Count; offerDictIndex ++)
			{
				var offerId = offerKeys[offerDictIndex];
				var offerListIndex = fingerPrintOfferList.FindIndex(item => {
					var comboItem = item as Dictionary<string, object>;
					var currentOfferId = comboItem["offer_id"] as string;
					return currentOfferId == offerId;
				});
				if (-1 == offerListIndex)
				{
					// ID not found in the offer received from server, remove the ID
					offerDictInProgress.Remove(offerId);
				}
			}
		}
	}
}
