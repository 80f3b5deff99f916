/*
 * Keeps the player's powerup inventory and catalogue as two JSON-backed dictionaries. Each maps a
 * type key ("boosters", "stratergizers", "savemes", "combopacks") to a 1-based list of entries,
 * and most reads and writes go through GetPowerupValue and SetPowerupValue, which use the
 * inventory for the count parameter and the catalogue for every other one. Integer ids encode type
 * and index as type*100+index, and the id overloads decode them through ConvertIDToEnum before
 * calling the typed versions. Purchases by real money or virtual currency grant counts inside
 * their completion callbacks, save Powerups.json, raise static events and log analytics through
 * FlurryInterface's parameter dictionary, which each logger clears before filling. The singleton
 * also tracks per-level powerup unlocks in PlayerPrefs, friend and follower hint lists fetched
 * from the server, a per-day list of friends already asked for hints, and the daily-bonus streak.
 */
using UnityEngine;
using Zalretra;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;
using MiniJSON;
using System;
using System.Collections.Generic;

/// <summary>
/// The numeric value of each type is the hundreds digit of a powerup id, so
/// ConvertEnumToID(kPowerupTypeSaveMe, 4) gives 204; GetPowerupTypeString maps the type to the JSON
/// key of its list.
/// </summary>
public enum PowerupType { kPowerupTypeBooster = 0, kPowerupTypeStratergizer = 1, kPowerupTypeSaveMe = 2, kPowerupTypeComboPack = 3 }
/// <summary>
/// Each parameter selects one key inside a powerup entry via GetPowerupParamString; only
/// kPowerupParamValue is read from and written to the inventory dictionary, all others use the
/// catalogue.
/// </summary>
public enum PowerupParam { kPowerupParamName, kPowerupParamProductID, kPowerupParamValue, kPowerupParamImage, kPowerupParamUsage, kPowerupParamPrice, kPowerupParamVirtualPrice, kPowerupParamUseVirtualPrice, kPowerupParamID, kPowerupParamBenefits }
/// <summary>
/// Level-begin and in-game configs are the two consulted when working out the level at which a
/// powerup unlocks; the combo-pack config makes ShowBuyDialogForPowerup open the booster offer
/// dialog.
/// </summary>
public enum PowerupConfigType { kPowerupConfigLevelBegin, kPowerupConfigInGame, kPowerupConfigLevelLost, kPowerupConfigComboPack }
/// <summary>
/// Values start at 1 because UsePowerup casts the 1-based boosters list index straight to this
/// enum; the combined types make UsePowerupBooster place two or three tiles.
/// </summary>
public enum PowerupBoosterType { kPowerupBoosterTypeGreenTile = 1, kPowerupBoosterTypeGoldTile, kPowerupBoosterTypeSuperTile, kPowerupBoosterTypeGreenGoldTile, kPowerupBoosterTypeGreenSuperTile, kPowerupBoosterTypeGoldSuperTile, kPowerupBoosterTypeGreenGoldSuperTile, kPowerupBoosterTypeWildCard }
/// <summary>
/// eNone takes 0 so that the remaining values line up with the 1-based stratergizers list index.
/// </summary>
public enum PowerupStratergizerType { eNone = 0, kPowerupStratergizerTypeReplacer, kPowerupStratergizerTypeShuffle, kPowerupStratergizerTypeDischarger, kPowerupStratergizerTypeShrinker, kPowerupStratergizerTypeSwapper, kPowerupStratergizerTypeTimeFreeze, kPowerupStratergizerTypeRefill }
public enum PowerupSaveMeType
{
	/// <summary>
	/// Index 4, kPowerupSaveMeTypeNewLife, is the life counter: AddPowerup caps it at 5, UsePowerup
	/// opens no buy dialog for it and RestorePowerupData keeps the local value.
	/// </summary>
	kPowerupSaveMeType3Moves = 1, kPowerupSaveMeType5Moves, kPowerupSaveMeTypeResetTimedTiles, kPowerupSaveMeTypeNewLife, kPowerupSaveMeType10Sec, kPowerupSaveMeType2Rows, kPowerupSaveMeTypeAddMovesToTile,
	/// <summary>
	/// These aliases share values with entries above, so a switch can name only one member of each
	/// pair as a case label.
	/// </summary>
	kPowerupSaveMeTypeRegular = kPowerupSaveMeType3Moves, kPowerupSaveMeTypeTimeTile = kPowerupSaveMeTypeResetTimedTiles, kPowerupSaveMeTypeTimeOut = kPowerupSaveMeType10Sec,
	kPowerupSaveMeTypeBoardFull = kPowerupSaveMeType2Rows, kPowerupSaveMeTypeMoveTile = kPowerupSaveMeTypeAddMovesToTile
}
public enum PowerupId { kPowerupId_SaveMe = 4 }
/// <summary>
/// Unlock lookups below return this when no powerup qualifies for a level.
/// </summary>
public static class CIConsts { public const int kInvalidID = Zalretra.Constants.CIConstants.kInvalidPowerupId; }
public delegate void IAPDialogDelegate();

/// <summary>
/// MonoBehaviour singleton reached through SharedInstance; all state lives in instance fields,
/// while the three events are static, so subscriptions do not depend on which instance exists.
/// </summary>
public class PowerupManager : MonoBehaviour
{
	
	/// <summary>
	/// Raised once per successful real-money or virtual-currency purchase, after the granted counts
	/// have been added.
	/// </summary>
	public static event OnPurchaseBuySuccess PurchaseBuySuccess;
	/// <summary>
	/// Raised from SetPowerupValue whenever a count is written, with the encoded id and the value
	/// after flooring at zero.
	/// </summary>
	public static event OnPowerupCountChanged PowerupCountChanged;
	/// <summary>
	/// Raised by AddPowerup when a negative quantity is applied to the life counter (save-me index
	/// 4), before the new count is written.
	/// </summary>
	public static event OnLifeCountReduced LifeCountReduced;
	
	/// <summary>
	/// Keys of the small dictionary ConvertIDToEnum returns: the PowerupType and the 1-based index
	/// within its list.
	/// </summary>
	private const string kPowerupType = "type";
	private const string kPowerupSubType = "subtype";
	public delegate void OnPurchaseBuySuccess();
	public delegate void OnPowerupCountChanged(int powerupId, int newValue);
	public delegate void OnLifeCountReduced();
	public const string kLoginBonus = "";
	
	/// <summary>
	/// Catalogue: per-type lists of entries carrying name, product_id, price, usage, benefits,
	/// tutorial and id fields; loaded from powerup_details.json and written back by SaveConfig.
	/// </summary>
	private Dictionary<string,object> m_configDict;
	/// <summary>
	/// Inventory: the same per-type layout, but each entry's "value" holds the owned count;
	/// SaveData writes it after every change made through AddPowerup or UsePowerup.
	/// </summary>
	private Dictionary<string,object> m_dataDict;
	/// <summary>
	/// Time of the last daily-bonus server request; canShowDailyBonusUI sends no request if fewer
	/// than five minutes have passed since it.
	/// </summary>
	private DateTime mDailyBonusAPICallTime;
	/// <summary>
	/// Powerup id remembered by RemoveLevelBeginPowerupFromCache so the argument-less
	/// preShowBuyDialog callback knows which buy dialog to open.
	/// </summary>
	private int mPowerUpId;
	/// <summary>
	/// Entries fetched from the server, each with "fbid" and "hints" keys; stays null until a fetch
	/// succeeds, which the getFriendsHintList overloads use to decide whether to fetch.
	/// </summary>
	private List<object> 		m_friendsHintList;
	/// <summary>
	/// Holds a "HintFriends" list of {ID, Time} records for friends already asked today; pruned to
	/// today's date on start and on pause or resume.
	/// </summary>
	private Dictionary<string,object>m_hintFriendsDict;
	/// <summary>
	/// Id of the friend whose hint is currently applied; TookHintFromFriend and ClearHintFriendId
	/// copy it into CIGamePlayer.mCurrentHintProviderId.
	/// </summary>
	private string m_hintFriendId;
	/// <summary>
	/// Powerup ids chosen before a level starts; only ids with a positive owned count are added,
	/// and the same id can be added more than once.
	/// </summary>
	private List<int> m_levelBeginPowerupCache;
	private List<int> m_levelFailPowerupCache;
	
	static PowerupManager s_globalRef = null;
	
	#region CIGameObject
	
	private void Awake()
	{	
		// Assigned before anything else so SharedInstance returns this component even when it was
		// placed in a scene rather than created there.
		s_globalRef = this;
		
		// Each file is read as UTF-8 bytes and parsed by MiniJSON into nested
		// Dictionary<string,object> and List<object>; numbers come back boxed, which is why values
		// are later passed through Convert.ToDecimal before the int cast.
		m_dataDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.Load(Application.persistentDataPath + "/Powerups.json")));
		DebugUtility.Log(string.Format("Powerup Data Dict Count {0}", m_dataDict.Count.ToString()));

		m_configDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.Load(Application.persistentDataPath + "/powerup_details.json")));

		DebugUtility.Log(string.Format("Powerup Config Dict Count {0}", m_configDict.Count.ToString()));

		m_hintFriendsDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.Load(Application.persistentDataPath + "/HintFriends.json")));
		DebugUtility.Log(string.Format("Hint Friends Dict Count {0}", m_hintFriendsDict.Count.ToString()));

		// Order matters: the saved dictionaries must be loaded before UpdateDictionariesIfRequired
		// appends new bundled entries to them, and the hint dictionary must be loaded before it is
		// pruned to today.
		UpdateDictionariesIfRequired();
		UpdateHintFriendsDict();
		// Starting one hour in the past lets the first canShowDailyBonusUI call pass its
		// five-minute throttle.
		mDailyBonusAPICallTime=System.DateTime.Now.AddHours(-1);
	}
	
	/// <summary>
	/// Unity calls this on both pause and resume. HintDate defaults to today's date string, so with
	/// no saved date the follower counter is left alone; once the saved day differs from today, the
	/// daily follower hint count is reset to zero.
	/// </summary>
	private void OnApplicationPause (bool pauseStatus)
	{
		// The comparison relies on TookHintFromFriend writing HintDate with the same
		// DateTime.Now.Date.ToString() format.
		string hintDate=PlayerPrefs.GetString("HintDate",System.DateTime.Now.Date.ToString());
		if( !hintDate.Equals( System.DateTime.Now.Date.ToString() ) ){
			//new day
			CIGamePlayer.Instance().SetIntInProgress("followers_hint" ,0);
		}
		// Also drops hint-friend records from earlier days, so a friend asked yesterday can be
		// asked again after the app resumes.
		UpdateHintFriendsDict();
	}
	
	#endregion
	
	/// <summary>
	/// Lazily creates a GameObject named PowerupManager under the shared interface parent and adds
	/// this component to it; later calls return that same component.
	/// </summary>
	public static PowerupManager SharedInstance()
	{
		if( s_globalRef == null )
		{
			
			GameObject parent = InterfaceUtility.GetInterfaceUtilityParent();
			
			GameObject obj = new GameObject("PowerupManager");
			obj.transform.parent = parent.transform;
			
			s_globalRef = obj.AddComponent<PowerupManager>();
		}
		
		return s_globalRef;
	}
	
	/// <summary>
	/// Indexes the type's list with powerupIndex - 1, so indices are 1-based: (kPowerupTypeBooster,
	/// 2, kPowerupParamProductID) reads m_configDict["boosters"][1]["product_id"]. Combo packs have
	/// no tracked count, so their count is reported as 0 without touching either dictionary. An
	/// index of 0 or past the list end throws ArgumentOutOfRangeException, and a missing key throws
	/// KeyNotFoundException.
	/// </summary>
	public object GetPowerupValue(PowerupType type, int powerupIndex, PowerupParam param)
	{
		Dictionary<string, object> retDict = null;
		if(param == PowerupParam.kPowerupParamValue)
		{
			retDict = m_dataDict;
			//return zero for combo pack we don't maintain these powerup available count
			if(type == PowerupType.kPowerupTypeComboPack) {
				return 0;
			}
		}
		else
		{
			retDict = m_configDict;
		}
		
		string typeKeyStr = GetPowerupTypeString(type);
		string paramKeyStr = GetPowerupParamString(param);
		
		List<object> powerupArray = retDict[typeKeyStr] as List<object>;
		Dictionary<string, object> powerupDict = null;
		
		powerupDict = powerupArray[powerupIndex - 1] as Dictionary<string, object>;

		return powerupDict[paramKeyStr];
	}
	
	/// <summary>
	/// Returns the cached list itself when one exists. Otherwise it starts a fetch, preferring
	/// Facebook friends when the session is valid and falling back to followers; the returned list
	/// is the same object the completion handler fills, so it gains entries only when that handler
	/// runs. With neither source it returns an empty list.
	/// </summary>
	public List<object> getFriendsHintList()
	{
		List<object> retVal=new List<object>();
		if(m_friendsHintList==null){
			//local hints list is null fetch from server
			if(FacebookInterface.SharedInstance().isSessionValid()){
				//user has logged in to facebook so lets show the friends hint list
				fetchFriendsHintListFromServer(FacebookInterface.SharedInstance().getInstalledFriendsIds(),(List<object> obj)=>{ if(obj!=null){ retVal.AddRange(obj); } });
			
			}else if(FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0){
			//user has not logged in to facebook. show followers hint list.
				fetchFollowersHintListFromServer(FollowersManager.SharedInstance().getCurrentFollowersId(),(List<object> obj)=>{ if(obj!=null){ retVal.AddRange(obj); } });
			}
		}else{
			// This hands out the cached list itself, so a caller that modifies it changes
			// m_friendsHintList too.
			retVal=m_friendsHintList;
		}
		return retVal;
	}
	
	/// <summary>
	/// Variant that also makes sure each new follower id appears with 3 hints. With no cached list,
	/// the followers go into the returned list at once, and after a successful fetch those absent
	/// from the fetched list are appended to it and the returned list is refilled from it. With a
	/// cached list, unseen followers are appended to the cache and the cache itself is returned.
	/// </summary>
	public List<object> getFriendsHintList(List<string> newFollowersIds)
	{
		List<object> retVal=new List<object>();
		// An empty cache counts as missing here, whereas the parameterless overload returns an
		// empty cached list as it is.
		if(m_friendsHintList==null || m_friendsHintList.Count==0){
			//local hints list is null fetch from server
				
			//first add the follower ids. and give max hints to them so that we dont fetch them from server
			if(newFollowersIds!=null && newFollowersIds.Count >0){
			for(int i=0;i<newFollowersIds.Count;i++){
				Dictionary<string,object> frndHint=new Dictionary<string,object>();
				frndHint["fbid"]=newFollowersIds[i];
				// 3 matches the cap TookHintFromFriend applies to follower hints.
				frndHint["hints"]=3;
				retVal.Add(frndHint);
			}
			}
			
			if(FacebookInterface.SharedInstance().isSessionValid()){
				//user has logged in to facebook so lets show the friends hint list
			
				fetchFriendsHintListFromServer(FacebookInterface.SharedInstance().getInstalledFriendsIds(),(List<object> obj)=>{ 
				// By now the fetch handler has replaced m_friendsHintList with the server list, so
				// isContainsId checks against fetched data and only followers the server did not
				// return are added.
				if(newFollowersIds!=null && newFollowersIds.Count >0 && m_friendsHintList!=null){
				for(int i=0;i<newFollowersIds.Count;i++){
					if( !isContainsId(newFollowersIds[i] ) ){
						Dictionary<string,object> frndHint=new Dictionary<string,object>();
						frndHint["fbid"]=newFollowersIds[i];
						frndHint["hints"]=3;
						m_friendsHintList.Add(frndHint);
					}
				}
				}
				if(m_friendsHintList!=null){
				// Clearing drops the follower entries seeded earlier; any the server omitted were
				// just appended to m_friendsHintList, so they reappear after AddRange.
				retVal.Clear();
				retVal.AddRange(m_friendsHintList);
				}
			
			});
			
			}else if(FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0){
			//user has not logged in to facebook. show followers hint list.
				fetchFollowersHintListFromServer(FollowersManager.SharedInstance().getCurrentFollowersId(),(List<object> obj)=>{ 
					if(newFollowersIds!=null && newFollowersIds.Count >0 && m_friendsHintList!=null){
					for(int i=0;i<newFollowersIds.Count;i++){
						if(!isContainsId(newFollowersIds[i])){
							Dictionary<string,object> frndHint=new Dictionary<string,object>();
							frndHint["fbid"]=newFollowersIds[i];
							frndHint["hints"]=3;
							m_friendsHintList.Add(frndHint);
						}
					}
					}
					if(m_friendsHintList!=null){
					retVal.Clear();
					retVal.AddRange(m_friendsHintList);
					}
				});
			}
		}else{
			//new hints list is not null we can return saved hints list
			if(newFollowersIds!=null && newFollowersIds.Count>0){
			for(int i =0 ; i<newFollowersIds.Count ;i++){
				if( !isContainsId(newFollowersIds[i] ) ){
					Dictionary<string,object> frndHint=new Dictionary<string,object>();
					frndHint["fbid"]=newFollowersIds[i];
					frndHint["hints"]=3;
					m_friendsHintList.Add(frndHint);
				}
			}
			}
			retVal=m_friendsHintList;
		}
		return retVal;
	}
	
	/// <summary>
	/// Linear scan of the cached list comparing each entry's "fbid" string; a null or empty cache
	/// gives false.
	/// </summary>
	private bool isContainsId(string newId){
		bool isPresent=false;
		if(m_friendsHintList==null || m_friendsHintList.Count < 1){
			isPresent=false;
		}else{
			for(int i=0;i< m_friendsHintList.Count ;i++){
				Dictionary<string,object> frndHint=m_friendsHintList[i] as Dictionary<string,object>;
				string fbId=frndHint["fbid"] as string;
				if(fbId == newId){
					isPresent=true;
					break;
				}
			}
		}
		
		return isPresent;
	}
	
	/// <summary>
	/// On success, replaces m_friendsHintList wholesale with the response's "player_hints" list and
	/// passes that list to the completion handler. On failure the cache is left as it was and the
	/// handler is not called.
	/// </summary>
	public void fetchFriendsHintListFromServer(List<string> frndsList,Action<List<object>> completionHandler = null)
	{
		Action<ServerResponse> responseHandler = delegate( ServerResponse response ){
		
					
			if( response.m_status == eResponseStatus.Success  )
			{
				if(m_friendsHintList==null){
					m_friendsHintList=new List<object>();
				}
				Dictionary<string,object> dataDict= response.m_data as Dictionary<string,object>;
				m_friendsHintList= dataDict["player_hints"] as List<object>;
				if(completionHandler != null){
					completionHandler(m_friendsHintList);
				}
			}
		};
		ServerInterface.SharedInstance().GetPlayersHints( frndsList ,responseHandler , false);
	}
	
	/// <summary>
	/// Stores the flag in PlayerPrefs as 1 or 0; the daily-bonus handlers set it to false whenever
	/// a streak is continued or restarted.
	/// </summary>
	public void setDailyBonusClaimedvalue(bool val){
		int setVal=val?1:0;
		PlayerPrefs.SetInt("daily_bonus_claimed",setVal);
	}
	
	/// <summary>
	/// Requests the bonus state without the five-minute throttle of canShowDailyBonusUI, but still
	/// resets the throttle clock, so a canShowDailyBonusUI call within the next five minutes sends
	/// no request. The callback gets true for any successful response, whatever login_bonus holds,
	/// and false on failure.
	/// </summary>
	public void checkForDailyBonus( Action<bool> callBack = null){
		int loginBonusValue=-1;
		DateTime logDateTime =new DateTime();
		long setTime=0;
		if(PlayerPrefs.HasKey("dailyBonusAPICallDate")){
			setTime=(long)Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusAPICallDate"));
			logDateTime=new DateTime(setTime);
			//For an unknown reason the bone time ticks are incorrect. Hence adjust the ticks here.
			DateTime dt = new DateTime(1970, 1, 1);
			long adjustTicks = (setTime * 10000000);//this will gives us true ticks
			DateTime currentTime = new DateTime(dt.Ticks + adjustTicks);
			logDateTime=currentTime;
		}
		DateTime currentDate=DateTime.Now;
		TimeSpan ts=currentDate.Subtract(mDailyBonusAPICallTime);
		
		mDailyBonusAPICallTime=DateTime.Now;
		Action<ServerResponse> responseHandler = delegate( ServerResponse response ){
			
					
			if( response.m_status == eResponseStatus.Success  )
			{
				Dictionary<string,object> dataDict= response.m_data as Dictionary<string,object>;
				loginBonusValue=Convert.ToInt32( dataDict["login_bonus"] );
				// Parsed through decimal so both integer and floating JSON numbers are accepted;
				// the value is stored as text and later read back as seconds since the Unix epoch.
				long streakStartTime=(long)Convert.ToDecimal(dataDict["time"]);
				// Any nonzero bonus state records the streak time and the local tick count and
				// acknowledges the bonus to the server; the acknowledgement's response is ignored.
				if(loginBonusValue!=0){
					PlayerPrefs.SetString("dailyBonusAPICallDate",streakStartTime.ToString());
					PlayerPrefs.SetString("dailyBonusLogTime",DateTime.Now.Ticks.ToString());
					ServerInterface.SharedInstance().AcknowledgeLoginBonus( delegate( ServerResponse resp){ 
					//just for info
					});
				}
				// A broken streak restarts the consecutive-day count at 1, while a continued one
				// increments it (from 0 when absent); both mark the bonus as unclaimed.
				if(loginBonusValue==2){
					//streak is lost
					PlayerPrefs.SetInt("app_launch_consecutive_days",1);
					setDailyBonusClaimedvalue(false);
				}
				else if(loginBonusValue==1){
					//streak contined.
					int tempVal=PlayerPrefs.GetInt("app_launch_consecutive_days",0);
					tempVal++;
					PlayerPrefs.SetInt("app_launch_consecutive_days",tempVal);
					setDailyBonusClaimedvalue(false);
				}
				if(callBack != null)
				{
					callBack(true);
				}
			}
			else
			{
				if(callBack != null)
				{
					callBack(false);
				}
			}
			
		};
			ServerInterface.SharedInstance().GetDailyBonusDetails(responseHandler);
	}
	
	/// <summary>
	/// Asks the server for the bonus state at most once per five minutes and reports through
	/// callBack whether the popup should show. When the throttle blocks the request or the response
	/// fails, callBack is not invoked at all. A successful response also updates the streak records
	/// the same way checkForDailyBonus does.
	/// </summary>
	public void canShowDailyBonusUI(Action<bool> callBack = null){
		bool callBackParam=false;
		int loginBonusValue=-1;
		//1 - streak continued
		//2 - streak broken
		//0 - no streak
		//-1 - error
		if(PlayerPrefs.HasKey("daily_bonus_claimed")){
		}else{
			// On first run a missing daily_bonus_claimed flag is initialised to claimed.
			setDailyBonusClaimedvalue(true);
		}
		DateTime logDateTime =new DateTime();
		long setTime=0;
		if(PlayerPrefs.HasKey("dailyBonusAPICallDate")){
			setTime=(long)Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusAPICallDate"));
			logDateTime=new DateTime(setTime);
			//For an unknown reason the bone time ticks are incorrect. Hence adjust the ticks here.
			DateTime dt = new DateTime(1970, 1, 1);
			long adjustTicks = (setTime * 10000000);//this will gives us true ticks
			DateTime currentTime = new DateTime(dt.Ticks + adjustTicks);
			logDateTime=currentTime;
		}
		
		DateTime currentDate=DateTime.Now;
		TimeSpan ts=currentDate.Subtract(mDailyBonusAPICallTime);
		
		// Measured from the last request time set by Awake, checkForDailyBonus or this method.
		if(ts.TotalMinutes > 5)
		{
			mDailyBonusAPICallTime=DateTime.Now;
			Action<ServerResponse> responseHandler = delegate( ServerResponse response ){
				
						
				if( response.m_status == eResponseStatus.Success  )
				{
					Dictionary<string,object> dataDict= response.m_data as Dictionary<string,object>;
					loginBonusValue=Convert.ToInt32( dataDict["login_bonus"] );
					long streakStartTime=(long)Convert.ToDecimal(dataDict["time"]);
					DateTime streakLogDate=new DateTime(streakStartTime);
					//For an unknown reason the bone time ticks are incorrect. Hence adjust the ticks here.
					DateTime dt = new DateTime(1970, 1, 1);
					// The server time is in seconds since the Unix epoch; multiplying by
					// 10,000,000 ticks per second and adding the epoch's ticks gives a DateTime,
					// so 86,400 becomes one day after the epoch.
					long adjustTicks = (streakStartTime * 10000000);//this will gives us true ticks
					DateTime currentTime = new DateTime(dt.Ticks + adjustTicks);
					streakLogDate=currentTime;
					long lastPopUpTime=0;
					// Read before the new value is stored below, so lastPopUpTime is the streak
					// time from the previous response, not from this one.
					if(PlayerPrefs.HasKey("dailyBonusAPICallDate")){
						lastPopUpTime=(long)Convert.ToDecimal(PlayerPrefs.GetString("dailyBonusAPICallDate"));
					}
					
					if(loginBonusValue!=0){
						PlayerPrefs.SetString("dailyBonusAPICallDate",streakStartTime.ToString());
						PlayerPrefs.SetString("dailyBonusLogTime",DateTime.Now.Ticks.ToString());
						ServerInterface.SharedInstance().AcknowledgeLoginBonus( delegate( ServerResponse resp){ 
						//just for info
						});
					}
					if(loginBonusValue==2){
						//streak is lost
						PlayerPrefs.SetInt("app_launch_consecutive_days",1);
						setDailyBonusClaimedvalue(false);
					}
					else if(loginBonusValue==1){
						//streak contined.
						int tempVal=PlayerPrefs.GetInt("app_launch_consecutive_days",0);
						tempVal++;
						PlayerPrefs.SetInt("app_launch_consecutive_days",tempVal);
						setDailyBonusClaimedvalue(false);
					}
				
				// With no earlier streak time recorded, the popup is not shown.
				if(lastPopUpTime==0){
					callBackParam=false;
				}else{
					DateTime currentPopUpDate;
					DateTime dtCurrent = new DateTime(1970, 1, 1);
					long ticks = (lastPopUpTime * 10000000);//this will gives us true ticks
					DateTime currentTimeCurrent = new DateTime(dtCurrent.Ticks + ticks);
					currentPopUpDate=currentTimeCurrent;
					// Whole days between the previous and the new streak start, both converted
					// from epoch seconds the same way; values 864,000 seconds apart give 10 days,
					// which shows the popup when getPaywallAutoUnlockDate returns 10 or less.
					TimeSpan popUpDif=streakLogDate.Subtract(currentPopUpDate);
					int days=popUpDif.Days;
					if(days>=CIGameManager.Instance().getPaywallAutoUnlockDate())
					{
						callBackParam=true;
					}
					}
				
				if(callBack != null)
				{
					callBack(callBackParam);
				}
			}
			else
			{
				//set -1 which means error
				//error could be because of network error or because of no new daily bonus
				//Not Enabling Daily Bonus
				loginBonusValue=-1;
			}
			
			};
			ServerInterface.SharedInstance().GetDailyBonusDetails(responseHandler);
		}
	}
	
	/// <summary>
	/// Same as fetchFriendsHintListFromServer but queries by follower ids; both replace the shared
	/// m_friendsHintList, so whichever response arrives last decides its contents.
	/// </summary>
	public void fetchFollowersHintListFromServer(List<string> frndsList,Action<List<object>> completionHandler = null)
	{
		Action<ServerResponse> responseHandler = delegate( ServerResponse response ){
		
					
			if( response.m_status == eResponseStatus.Success  )
			{
				if(m_friendsHintList==null){
					m_friendsHintList=new List<object>();
				}
				Dictionary<string,object> dataDict= response.m_data as Dictionary<string,object>;
				m_friendsHintList= dataDict["player_hints"] as List<object>;
				if(completionHandler != null){
					completionHandler(m_friendsHintList);
				}
			}
		};
		ServerInterface.SharedInstance().GetFollowersHints( frndsList ,responseHandler , false);
	}

	/// <summary>
	/// Decodes the id (203 becomes save-me index 3) and defers to the typed overload.
	/// </summary>
	public object GetPowerupValue(int powerupId, PowerupParam param)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		
		return GetPowerupValue(type, powerupIndex, param);
	}
	
	/// <summary>
	/// Reads the current count, adds quantity (negative to remove) and writes the sum back through
	/// SetPowerupValue, which floors it at zero and raises PowerupCountChanged, then saves
	/// Powerups.json. For the life counter the sum is capped at 5: 4 lives plus 3 stores 5.
	/// </summary>
	public void AddPowerup(PowerupType type, int powerupIndex, int quantity)
	{
		int val = (int)Convert.ToDecimal(GetPowerupValue( type, powerupIndex, PowerupParam.kPowerupParamValue));
		int newVal = val + quantity;
		if( type == PowerupType.kPowerupTypeSaveMe && powerupIndex == 4)
		{
			if(newVal > 5)
				newVal = 5;
			
			if(quantity < 0)
			{
				NotifyLifeReduced();
			}
		}
		SetPowerupValue( type, powerupIndex, PowerupParam.kPowerupParamValue, newVal );
		
		SaveData();
	}
	
	/// <summary>
	/// Same id decoding as the other id overloads, then defers to the typed AddPowerup.
	/// </summary>
	public void AddPowerup(int powerupId, int quantity)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		
		AddPowerup(type, powerupIndex, quantity);
	}
	
	/// <summary>
	/// Applies the effect first, then lowers the count by one and saves. Returns false when nothing
	/// is owned; in that case a buy dialog opens for every powerup except the life counter, leaving
	/// the caller to handle zero lives. The index is cast straight to the per-type enum, which is
	/// why those enums start at 1.
	/// </summary>
	public bool UsePowerup(PowerupType type, int powerupIndex)
	{
		bool canUsePowerup = true;
		
		int val = (int)Convert.ToDecimal(GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamValue));
		
		if(val > 0)
		{
			switch (type) {	
			case PowerupType.kPowerupTypeBooster:
				UsePowerupBooster((PowerupBoosterType) powerupIndex);
				break;
			case PowerupType.kPowerupTypeStratergizer:
				UsePowerupStratergizer((PowerupStratergizerType)powerupIndex);
				break;
			case PowerupType.kPowerupTypeSaveMe:
				UsePowerupSaveMe((PowerupSaveMeType) powerupIndex);
				break;
			// Not reached for combo packs, whose count always reads as 0, so UsePowerup sends them
			// to the buy dialog instead.
			default:
				DebugUtility.Log("Invalid powerup type!!");
				break;
			}
			
			int newVal = val - 1;
			SetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamValue, newVal);
			
			SaveData();
		}
		else
		{
			canUsePowerup = false;
			//when life count is zero don't show dialog (external screen will decide additional action)
			if (type != PowerupType.kPowerupTypeSaveMe || powerupIndex != 4) {
				int powerupId = ConvertEnumToID(type, powerupIndex);
				ShowBuyDialogForPowerup(powerupId, null);
			}
		}
		
		return canUsePowerup;
	}
	
	public void UsePowerup(int powerupId)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
	
		UsePowerup(type, powerupIndex);
	}
	
	/// <summary>
	/// Real-money purchase: builds the store product name from the catalogue product_id plus a
	/// fixed prefix, and does all granting inside the store callback. Regular powerups add quantity
	/// * usage, so 2 packs of usage 3 add 6. Combo packs record today's purchase date and grant
	/// either the single offered booster or each benefit entry. buyHandler receives the store's
	/// success flag in every case, after granting and notifications.
	/// </summary>
	public void BuyPowerup(PowerupType type, int powerupIndex, int quantity, Action<bool> buyHandler = null)
	{
		DebugUtility.Log("Buy Powerup "+type+" "+powerupIndex+" "+quantity);
		
		string productId = GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamProductID) as string;
		string productName = "com.garvitra.zalretra."+productId;
		IAPInterface.SharedInstance().PurchaseProduct( productName, quantity,
			(bool success, string transaction) => {
			if(success){
				if(success)
				{
					
					int powerupId = ConvertEnumToID(type, powerupIndex);
					
					if(type == PowerupType.kPowerupTypeComboPack)
					{
						
						//set the flurry offer count
						string currentDate = System.DateTime.Now.Date.ToString();
						PlayerPrefs.SetString("ComboPackPurchasedDate", currentDate);
						
						// Level-intro and reward offers grant the booster chosen by the offer
						// dialog, using that booster's own catalogue usage rather than the pack's
						// benefits; bolt offers skip both branches.
						if(BoosterOfferIAPDialog.SharedInstance().getOfferLocation() == OfferLocation.kOfferLocationLevelIntro && !BoosterOfferIAPDialog.SharedInstance().isBoltOffer())
						{
							int id = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();
							int usage = Convert.ToInt32(GetPowerupValue(id, PowerupParam.kPowerupParamUsage));
							AddPowerup(id, usage);
						}
						else if(BoosterOfferIAPDialog.SharedInstance().getOfferLocation() == OfferLocation.kOfferLocationReward && !BoosterOfferIAPDialog.SharedInstance().isBoltOffer())
						{
							int booster = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();
							int usage = Convert.ToInt32(GetPowerupValue(booster, PowerupParam.kPowerupParamUsage));
							AddPowerup(booster, usage);
						}
						else
						{
							// Benefits configured for the current location take precedence; the
							// pack's own catalogue benefits list is used only when none are
							// configured.
							List<object> benefits = GameConfigManager.SharedInstance().GetComboPackBenifitUsingCurrentLocation(powerupId);
							if(benefits == null || benefits.Count == 0)
							{
								benefits = GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamBenefits) as List<object>;
							}
							for(var i = 0; i < benefits.Count; i ++)
							{
								//bolt offer for combo pack
								if(BoosterOfferIAPDialog.SharedInstance().isBoltOffer())
								{
									Dictionary<string,object> boosterDict = benefits[i] as Dictionary<string,object>;
									int id = (int)Convert.ToDecimal(boosterDict["id"]);
									int totalBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
									int cashPackCount = (int)Convert.ToDecimal(VCPInterface.SharedInstance().GetCashPackValue((CashPackType)id, CashPackParam.kCashPackCount));
									CIGamePlayer.Instance().SetIntInProgress("cash_balance", (totalBalance + cashPackCount));
								}
								else
								{
									Dictionary<string,object> boosterDict = benefits[i] as Dictionary<string,object>;
									int id = (int)Convert.ToDecimal(boosterDict["id"]);
									int usage = (int)Convert.ToDecimal(boosterDict["usage"]);
									AddPowerup(id, usage);
								}
							}
						}
						LogOfferPackPurchasedEvent(powerupId,false);
					}
					else
					{
						int usage =(int)Convert.ToDecimal(GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamUsage));
						AddPowerup(type, powerupIndex, quantity*usage);
					}
					// Analytics for regular purchases only: purchase_count is incremented before
					// being read back, so the first purchase logs as count 1 and only purchases 1
					// to 3 get the first-three events.
					if(type != PowerupType.kPowerupTypeComboPack)
					{
						LogPurchaseEventToFlurry(type, powerupIndex);
						UpdateFlurryPurchaseCount();
						
						string purCount = CIGamePlayer.Instance().GetFlurryStringInProgress("purchase_count");
						int count = (int)Convert.ToDecimal(purCount);
						if(count <= 3)
						{
							LogFirstThreePuchaseToFlurry(type, powerupIndex, count);
						}
					}
				
					
				}
				else
				{
					DebugUtility.Log("Transaction id is different!!");
				}
				
				DebugUtility.Log("Purchase Successful");
				NotifyPurchaseSuccess();
				
			}
			else
			{
				DebugUtility.Log("Purchase Failure");
			}
			
			if (buyHandler != null)
			{
				buyHandler(success);
			}
			
		},
		CashPackType.kCashPackType1);
	}
	
	public void BuyPowerup(int powerupId, int quantity, Action<bool> buyHandler = null )
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		
		BuyPowerup(type, powerupIndex, quantity, buyHandler);
	}
	
	/// <summary>
	/// Virtual-currency counterpart of BuyPowerup. Level-intro and reward offers take the usage
	/// count from the offer dialog instead of the catalogue and have no bolt check, benefits are
	/// always added as powerups, and apart from the offer-pack event no purchase analytics are
	/// logged.
	/// </summary>
	public void BuyPowerupUsingVirtualCurrency(PowerupType type, int powerupIndex, int quantity, int proId, Action<bool> buyHandler = null)
	{
		DebugUtility.Log("Buy Powerup "+type+" "+powerupIndex+" "+quantity);
		
		string productId = GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamProductID) as string;
		string productName = "com.garvitra.zalretra." + productId;
		VCPInterface.SharedInstance().PurchaseProduct(productName, quantity, proId,
			(bool success) => {
			if(success)
			{
				if(type == PowerupType.kPowerupTypeComboPack)
				{
					int powerupId = ConvertEnumToID(type, powerupIndex);
					
					if(BoosterOfferIAPDialog.SharedInstance().getOfferLocation() == OfferLocation.kOfferLocationLevelIntro)
					{						
						int id = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();
						int usage = BoosterOfferIAPDialog.SharedInstance().getUsageCount();
						AddPowerup(id, usage);
					}
					else if(BoosterOfferIAPDialog.SharedInstance().getOfferLocation() == OfferLocation.kOfferLocationReward)
					{						
						int booster = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();						
						int usage = BoosterOfferIAPDialog.SharedInstance().getUsageCount();						
						AddPowerup(booster, usage);						
					}
					else
					{
						List<object> benefits = GameConfigManager.SharedInstance().GetComboPackBenifitUsingCurrentLocation(powerupId);
						if(benefits == null || benefits.Count == 0)
						{
							benefits = GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamBenefits) as List<object>;
						}
						for(var i = 0; i < benefits.Count; i ++)
						{
							
							Dictionary<string,object> boosterDict = benefits[i] as Dictionary<string,object>;
							int id = (int)Convert.ToDecimal(boosterDict["id"]);
							int usage = (int)Convert.ToDecimal(boosterDict["usage"]);
							AddPowerup(id, usage);
							
						}
					}
					LogOfferPackPurchasedEvent(powerupId,true);
				}
				else
				{
					int usage = (int)Convert.ToDecimal(GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamUsage));
					AddPowerup(type, powerupIndex, quantity*usage);
				}
				DebugUtility.Log("Purchase Successful");
				NotifyPurchaseSuccess();
			}
			else
			{
				DebugUtility.Log("Purchase Failure");
			}
			
			if (buyHandler != null)
			{
				buyHandler(success);
			}
		});
	}
	
	/// <summary>
	/// Passes the original id along as proId in addition to the decoded type and index.
	/// </summary>
	public void BuyPowerupUsingVirtualCurrency(int powerupId, int quantity, Action<bool> buyHandler = null)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType) (int) Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int) Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		
		BuyPowerupUsingVirtualCurrency(type, powerupIndex, quantity, powerupId, buyHandler);
	}
	
	/// <summary>
	/// True only when the owned count is positive; combo packs always give false since their count
	/// reads as 0.
	/// </summary>
	public bool CanUsePowerup(PowerupType type, int powerupIndex)
	{
		bool canUsePowerup = false;
		
		int val = (int)Convert.ToDecimal(GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamValue));
		
		if(val > 0)
		{
			canUsePowerup = true;
		}
		
		return canUsePowerup;
	}
	
	public bool CanUsePowerup(int powerupId)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
	
		return CanUsePowerup(type,powerupIndex);
	}
	
	/// <summary>
	/// Range-based: 0–99 boosters, 100–199 stratergizers, 200–299 save-mes, 300 and above combo
	/// packs; unlike ConvertIDToEnum it has no upper bound.
	/// </summary>
	public PowerupType GetPowerupType(int powerupId)
	{
		PowerupType type;
		
		if(powerupId >= 300) {
			type = PowerupType.kPowerupTypeComboPack;
		} else if(powerupId >= 200) {
			type = PowerupType.kPowerupTypeSaveMe;
		} else if(powerupId >= 100) {
			type = PowerupType.kPowerupTypeStratergizer;
		} else {
			type = PowerupType.kPowerupTypeBooster;
		}
		
		return type;
	}
	
	/// <summary>
	/// Inverse of ConvertIDToEnum for indices below 100: (kPowerupTypeStratergizer, 7) gives 107.
	/// </summary>
	public int ConvertEnumToID(PowerupType type, int powerupIndex)
	{
		int id = ((int)type) * 100 + powerupIndex;
		
		return id;
	}
	
	/// <summary>
	/// Shares the PlayerPrefs marking of GetUnlockedPowerupForConfig, so a second call for the same
	/// level returns kInvalidID.
	/// </summary>
	public int GetUnlockedPowerupForCurrentLevel()
	{
		int level = CIGamePlayer.Instance().mCurrentLevel;
		return GetUnlockedPowerupForLevel(level);
	}
	
	/// <summary>
	/// Only looks ahead when the next level exists and is beyond the levelprogress entries, e.g.
	/// current level 5 with 5 progress entries checks level 6; otherwise returns kInvalidID. It
	/// also marks unlocks in PlayerPrefs.
	/// </summary>
	public int GetUnlockedPowerupForNextLevel()
	{
		int retVal = CIConsts.kInvalidID;
		
		DebugUtility.Log("Max level count " + CIGameEngine.Instance().getMaxLevel());
		
		int level = CIGamePlayer.Instance().mCurrentLevel + 1;
		
		Dictionary<string, object> levelProgress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
		
		if((level <= CIGameEngine.Instance().getMaxLevel()) && (level > levelProgress.Count))		
		{
			retVal = GetUnlockedPowerupForLevel(level);
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Compares the powerup's first unlock level with the higher of completed levels and the
	/// current level: with 8 completed and current 9, a powerup first configured at level 9 counts
	/// as unlocked and one at level 10 does not.
	/// </summary>
	public bool isPowerupUnlocked(int inID)
	{
		bool retVal = true;
		
		int completedLevels  = CIGameManager.Instance().getNumberOfLevelsCompleted();
	
		completedLevels = CIGamePlayer.Instance().mCurrentLevel > completedLevels ? CIGamePlayer.Instance().mCurrentLevel : completedLevels;
		
		if(GetUnlockLevelForPowerup(inID) > completedLevels)
			retVal = false;
		
		return retVal;
	}
	
	/// <summary>
	/// Walks levels from 1 up to the engine's maximum and returns the first whose level-begin or
	/// in-game config lists the id; kInvalidID when no level lists it. Each step fetches that
	/// level's configs, so the cost grows with the level count.
	/// </summary>
	public int GetUnlockLevelForPowerup(int inID)
	{
		int retVal = CIConsts.kInvalidID;
		
		for(int i = 1; i <= CIGameEngine.Instance().getMaxLevel(); i ++)
		{
			if(IsPowerupUnlockedAtLevel(i,inID))
			{
				retVal = i;
				break;
			}
		}
		
		return retVal;
	}
	
	private bool IsPowerupUnlockedAtLevel(int inLevel, int inID)
	{
		bool retVal = false;
		
		retVal = isUnlockedPowerupForConfig(PowerupConfigType.kPowerupConfigLevelBegin, inID, inLevel);
		
		if(!retVal)
			retVal = isUnlockedPowerupForConfig(PowerupConfigType.kPowerupConfigInGame, inID, inLevel);
		
		return retVal;
	}
	
	/// <summary>
	/// Plain membership test over the level's config list; unlike GetUnlockedPowerupForConfig it
	/// does not touch PlayerPrefs.
	/// </summary>
	private bool isUnlockedPowerupForConfig(PowerupConfigType configType, int inID, int level)
	{
		bool retVal = false;
		
		List<object> levelPowerupConfig = CIGameEngine.Instance().getPowerupConfig(configType, level);
		
		for(int i = 0; i < levelPowerupConfig.Count; i ++)
		{
			int powerupId = (int)Convert.ToDecimal(levelPowerupConfig[i]);
			if(powerupId == inID)
			{
				retVal = true;
				break;
			}
		}
		
		return retVal;
	}
	
	/// <summary>
	/// The level-begin config is checked first; the in-game config only when that yields
	/// kInvalidID.
	/// </summary>
	public int GetUnlockedPowerupForLevel(int level)
	{
		int powerupId = CIConsts.kInvalidID;

		powerupId = GetUnlockedPowerupForConfig(PowerupConfigType.kPowerupConfigLevelBegin, level);

		if(powerupId == CIConsts.kInvalidID)
		{
			powerupId = GetUnlockedPowerupForConfig(PowerupConfigType.kPowerupConfigInGame, level);
		}
		return powerupId;
	}
	
	/// <summary>
	/// GameConfigManager's A/B choice for the product decides between the real-money IAP dialog and
	/// the virtual-currency dialog.
	/// </summary>
	public void ShowBuyDialogForPowerup(int powerupId, IAPDialogDelegate callback = null)
	{
		
		string productId = GetPowerupValue(powerupId, PowerupParam.kPowerupParamProductID) as string;
		ABTestType buyDialogType = GameConfigManager.SharedInstance().GetEffectiveABTestTypeToBuy(productId);
		if(buyDialogType == ABTestType.kABTestIAP)
		{
			ShowIAPBuyDialog(powerupId, callback);
		}
		else
		{
			ShowVCPBuyDialog(powerupId, callback);
		}
	}
	
	/// <summary>
	/// Same choice, except that the combo-pack config always opens the booster offer dialog, which
	/// receives the A/B type for its own purchase.
	/// </summary>
	public void ShowBuyDialogForPowerup(int powerupId, PowerupConfigType config, IAPDialogDelegate callback = null)
	{
		
		string productId = GetPowerupValue(powerupId, PowerupParam.kPowerupParamProductID) as string;
		ABTestType buyDialogType = GameConfigManager.SharedInstance().GetEffectiveABTestTypeToBuy(productId);
		
		if(config == PowerupConfigType.kPowerupConfigComboPack)
		{
			
			ShowBoosterOfferBuyDialog(powerupId, buyDialogType, callback);
		}
		else if(buyDialogType == ABTestType.kABTestIAP)
		{
			ShowIAPBuyDialog(powerupId, callback);
		}
		else
		{
			ShowVCPBuyDialog(powerupId, callback);
		}
	}
	
	/// <summary>
	/// Returns the live inventory dictionary, not a copy, so changes made through it skip
	/// SetPowerupValue's flooring, events and saving.
	/// </summary>
	public Dictionary<string, object> GetPowerupData()
	{
		return m_dataDict;
	}
	
	/// <summary>
	/// Overwrites inventory type lists with the given data but keeps the device's life count: it is
	/// read before the merge and written back after, so restored data never changes lives. Then
	/// saves and re-appends any bundled entries the restored lists lack.
	/// </summary>
	public void RestorePowerupData(Dictionary<string, object> data)
	{
		int lifeCount = (int)Convert.ToDecimal(GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
		
		foreach(string key in data.Keys)
		{
			m_dataDict[key] = data[key];
		}
		
		SetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue, lifeCount);
		
		SaveData();
		
		UpdateDictionariesIfRequired();
	}
	
	/// <summary>
	/// For savemes, boosters and stratergizers in both dictionaries, appends the bundled resource
	/// entries at positions beyond the saved list's length; existing saved entries, counts
	/// included, stay as they are. With 8 bundled boosters and 6 saved, bundled entries 7 and 8 are
	/// appended. Combo packs are not merged, and each type key must exist on both sides.
	/// </summary>
	private void UpdateDictionariesIfRequired()
	{
		Dictionary<string, object> PowerupsDict;
		List<object> PowerupsList;
		
		Dictionary<string, object> powerupsDict;
		List<object> powerupsList;
		
		PowerupsDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.LoadFileFromResources("Powerups.json")));
	
		PowerupsList = PowerupsDict["savemes"] as List<object>;	
		powerupsList = m_dataDict["savemes"] as List<object>;	
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall data dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveData();
		}
		
		PowerupsList = PowerupsDict["boosters"] as List<object>;	
		powerupsList = m_dataDict["boosters"] as List<object>;	
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall data dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveData();
		}
		
		PowerupsList = PowerupsDict["stratergizers"] as List<object>;	
		powerupsList = m_dataDict["stratergizers"] as List<object>;
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall data dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveData();
		}
		
		//Update config dict
		
		PowerupsDict = (Dictionary<string, object>)Json.Deserialize(System.Text.Encoding.UTF8.GetString(CIUtilities.LoadFileFromResources("powerup_details.json")));
	
		PowerupsList = PowerupsDict["savemes"] as List<object>;	
		powerupsList = m_configDict["savemes"] as List<object>;	
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall config dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveConfig();
		}
		
		PowerupsList = PowerupsDict["boosters"] as List<object>;	
		powerupsList = m_configDict["boosters"] as List<object>;	
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall config dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveConfig();
		}
		
		PowerupsList = PowerupsDict["stratergizers"] as List<object>;	
		powerupsList = m_configDict["stratergizers"] as List<object>;
		if(PowerupsList.Count > powerupsList.Count)
		{
			DebugUtility.Log("Updating paywall config dict…");
			for(int i = powerupsList.Count; i < PowerupsList.Count; ++i)
			{
				powerupsList.Add(PowerupsList[i]);
			}			
			SaveConfig();
		}
	}
	
	/// <summary>
	/// Searches every type list in the catalogue for the first entry whose product_id equals
	/// productId exactly and returns its id field, or -1 when nothing matches. Dictionary iteration
	/// order decides which type list is searched first.
	/// </summary>
	public int GetPowerupWithProductId(string productId)
	{
		int retVal = -1;
		
		foreach(KeyValuePair<string, object> entry in m_configDict)
		{
			List<object> idsList = entry.Value as List<object>;
			int found = idsList.FindIndex( config => {
					Dictionary<string, object> configDict = config as Dictionary<string, object>; 
					string id = configDict["product_id"] as string;
					return id.Equals(productId);
				} );
			
			if(found != -1)
			{
				Dictionary<string, object> configDict = idsList[found] as Dictionary<string, object>;
				retVal = (int)Convert.ToDecimal(configDict["id"]);
				
				break;
			}
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Replaces the catalogue object wholesale without saving it; it reaches disk only if a later
	/// merge calls SaveConfig.
	/// </summary>
	public void SetPowerupConfig(Dictionary<string,object> configDict)
	{
		m_configDict = configDict;
	}
	
	private string GetPowerupTypeString(PowerupType type)
	{
		string retVal = string.Empty;
		
		switch (type) {
		case PowerupType.kPowerupTypeBooster:
			retVal = "boosters";
			break;
		case PowerupType.kPowerupTypeStratergizer:
			retVal = "stratergizers";
			break;
		case PowerupType.kPowerupTypeSaveMe:
			retVal = "savemes";
			break;
		case PowerupType.kPowerupTypeComboPack:
			retVal = "combopacks";
			break;
		default:
			DebugUtility.Log("Invalid powerup type");
			break;
		}
		
		return retVal;
	}
	
	private string GetPowerupParamString(PowerupParam type)
	{
		string retVal = string.Empty;
		
		switch (type) {
		case PowerupParam.kPowerupParamName:
			retVal = "name";
			break;
		case PowerupParam.kPowerupParamProductID:
			retVal = "product_id";
			break;
		case PowerupParam.kPowerupParamValue:
			retVal = "value";
			break;
		case PowerupParam.kPowerupParamImage:
			retVal = "image";
			break;
		case PowerupParam.kPowerupParamUsage:
			retVal = "usage";
			break;
		case PowerupParam.kPowerupParamPrice:
			retVal = "price";
			break;
		case PowerupParam.kPowerupParamVirtualPrice:
			retVal = "virtual_price";
			break;
		case PowerupParam.kPowerupParamUseVirtualPrice:
			retVal = "use_virtual_price";
			break;
		case PowerupParam.kPowerupParamID:
			retVal = "id";
			break;
		case PowerupParam.kPowerupParamBenefits:
			retVal = "benefits";
			break;
		default:
			DebugUtility.Log("Invalid powerup booster");
			break;
		}
		
		return retVal;
	}
	
	
	private void SetPowerupValue(int powerupId, PowerupParam param, object val)
	{
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		SetPowerupValue(type, powerupIndex, param, val);
	}
	
	/// <summary>
	/// The count is floored at zero and written to the inventory, so AddPowerup with 1 owned and -3
	/// stores 0 and raises PowerupCountChanged with 0. Other parameters change the catalogue in
	/// memory only. Nothing here saves either dictionary, so callers persist the change.
	/// </summary>
	public void SetPowerupValue(PowerupType type, int powerupIndex, PowerupParam param, object val)
	{
		Dictionary<string, object> retDict = null;
		if(param == PowerupParam.kPowerupParamValue)
		{
			retDict = m_dataDict;
			//make sure value doesnt go negative 
			val = FloorValueToZero(val);
		}
		else
		{
			retDict = m_configDict;
		}
		
		string typeKeyStr = GetPowerupTypeString(type);
		string paramKeyStr = GetPowerupParamString(param);
		
		List<object> powerupArray = retDict[typeKeyStr] as List<object>;
		Dictionary<string, object> powerupDict = powerupArray[powerupIndex - 1] as Dictionary<string, object>;
		
		powerupDict[paramKeyStr] = val;
		
		//Notify if param is value
		
		if(param == PowerupParam.kPowerupParamValue)
		{
			int powerupId = ConvertEnumToID(type, powerupIndex);
			
			NotifyValueChange( powerupId, (int)Convert.ToDecimal(val));
		}
	}
	
	/// <summary>
	/// Combined booster types put their tiles one after another in green, gold, super order.
	/// </summary>
	private void UsePowerupBooster(PowerupBoosterType boosterType)
	{
		DebugUtility.Log("Using powerup booster "+boosterType);
		
		switch(boosterType)
		{
		case PowerupBoosterType.kPowerupBoosterTypeGreenTile:
			CIGameManager.Instance().putTile(CICellType.eGreenTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeGoldTile:
			CIGameManager.Instance().putTile(CICellType.eGoldTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeSuperTile:
			CIGameManager.Instance().putTile(CICellType.eSuperTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeGreenGoldTile:
			CIGameManager.Instance().putTile(CICellType.eGreenTile);
			CIGameManager.Instance().putTile(CICellType.eGoldTile);
 			break;
		case PowerupBoosterType.kPowerupBoosterTypeGreenSuperTile:
			CIGameManager.Instance().putTile(CICellType.eGreenTile);
			CIGameManager.Instance().putTile(CICellType.eSuperTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeGoldSuperTile:
			CIGameManager.Instance().putTile(CICellType.eGoldTile);
			CIGameManager.Instance().putTile(CICellType.eSuperTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeGreenGoldSuperTile:
			CIGameManager.Instance().putTile(CICellType.eGreenTile);
			CIGameManager.Instance().putTile(CICellType.eGoldTile);
			CIGameManager.Instance().putTile(CICellType.eSuperTile);
			break;
		case PowerupBoosterType.kPowerupBoosterTypeWildCard:
			CIGameManager.Instance().putTile(CICellType.eWildCardTile);
			break;
		default:
			DebugUtility.Log("Invalid powerup booster");
			break;
		}
	}
	
	private void UsePowerupStratergizer(PowerupStratergizerType stratergizerType)
	{
		DebugUtility.Log("Using powerup stratergizer "+stratergizerType);
		
		switch(stratergizerType)			
		{
		case PowerupStratergizerType.kPowerupStratergizerTypeDischarger:
			// Every stratergizer hands off to the CIGameScreen component on the main UI camera;
			// with no such component no effect runs, though UsePowerup still spends the item.
			CIGameScreen cIGameScreenRef = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef)
				cIGameScreenRef.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeDischarger);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeRefill:
			CIGameScreen cIGameScreenRef1 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef1)
				cIGameScreenRef1.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeRefill);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeReplacer:
			CIGameScreen cIGameScreenRef2 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef2)
				cIGameScreenRef2.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeReplacer);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeShrinker:
			CIGameScreen cIGameScreenRef3 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef3)
				cIGameScreenRef3.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeShrinker);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeShuffle:
			CIGameScreen cIGameScreenRef4 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef4)
				cIGameScreenRef4.shuffleGrid();
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeSwapper:
			CIGameScreen cIGameScreenRef5 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef5)
				cIGameScreenRef5.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeSwapper);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze:
			CIGameScreen cIGameScreenRef6 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef6)
				cIGameScreenRef6.initiatePowerUpOnUI(PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze);
			break;
			
		default:
			DebugUtility.Log("Invalid powerup booster");
			break;
		}
	}
	
	private void UsePowerupSaveMe(PowerupSaveMeType savemeType)
	{
		DebugUtility.Log("Using powerup saveme "+savemeType);
		
		switch(savemeType)
		{
			case PowerupSaveMeType.kPowerupSaveMeType10Sec:
			// Extra time is added before the timer resumes, so it is in place when the clock
			// restarts.
			CIGamePlayer.Instance().AddExtraTime(20);
			CIGameScreen cIGameScreenRef = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef)
				cIGameScreenRef.resumeTime();	
			break;
		case PowerupSaveMeType.kPowerupSaveMeType2Rows:
			CIGameScreen cIGameScreenRef1 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef1)
				cIGameScreenRef1.clearBottom2Rows();	
			break;
		case PowerupSaveMeType.kPowerupSaveMeType3Moves:
			CIGamePlayer.Instance().AddExtraMoves(3);
			break;
		case PowerupSaveMeType.kPowerupSaveMeType5Moves:
			CIGamePlayer.Instance().AddExtraMoves(5);
			break;
		case PowerupSaveMeType.kPowerupSaveMeTypeNewLife:
			//no implementation here we dont have the power up left 
			break;
		case PowerupSaveMeType.kPowerupSaveMeTypeResetTimedTiles:
			CIGameScreen cIGameScreenRef3 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			if(cIGameScreenRef3)
				cIGameScreenRef3.resetAllTimedTiles();
			break;
		case PowerupSaveMeType.kPowerupSaveMeTypeAddMovesToTile:
			CIGameScreen cIGameScreenRef2 = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			// The extra moves are granted only together with the move-tile reset, when the game
			// screen is found.
			if(cIGameScreenRef2) {
				CIGamePlayer.Instance().AddExtraMoves(5);
				cIGameScreenRef2.resetAllMoveTiles();
			}
			break;
		default:
			DebugUtility.Log("Invalid powerup booster");
			break;
		}
	}
	
	/// <summary>
	/// Writes the inventory as UTF-8 JSON under the file name Awake reads; SaveConfig and
	/// SaveHintFriendsData do the same for their dictionaries.
	/// </summary>
	private void SaveData()
	{
		CIUtilities.Save("Powerups.json", System.Text.Encoding.UTF8.GetBytes( Json.Serialize( m_dataDict ) ) );
	}
	
	private void SaveConfig()
	{
		CIUtilities.Save("powerup_details.json", System.Text.Encoding.UTF8.GetBytes( Json.Serialize( m_configDict ) ) );
	}

	private void SaveHintFriendsData()
	{
		CIUtilities.Save("HintFriends.json", System.Text.Encoding.UTF8.GetBytes( Json.Serialize( m_hintFriendsDict ) ) );
	}
	
	private void SaveDataToServer()
	{
		bool isLoggedInFB = false;
		
		FacebookInterface fbInterface = FacebookInterface.SharedInstance();
		isLoggedInFB = fbInterface.isSessionValid();
		
		if(isLoggedInFB)
		{
			Action<ServerResponse> setProfileDataCallBack = delegate( ServerResponse response )
			{
				if( response.m_status == eResponseStatus.Success )
				{
					DebugUtility.Log("Zalretra: Save Powerup Data Successful");
				}
				else
				{
					DebugUtility.Log("Zalretra: Save Powerup Data Failure");
				}
			};			
			
			ServerInterface.SharedInstance().SaveProfileData(SaveProfileDataType.Powerup, setProfileDataCallBack);
		}
	}
	
	/// <summary>
	/// Takes the type from the hundreds range and the index from id % 100, so 305 gives combo pack
	/// index 5. Ids of 400 or more yield null, and the callers here index the result directly. The
	/// type is stored as a boxed enum, which Convert.ToDecimal turns back into its number.
	/// </summary>
	private Dictionary<string, object> ConvertIDToEnum(int id)
	{
		Dictionary<string, object> retDict = null;
		if(id < 400) 
		{
			PowerupType type;
		
			if(id >= 300) {
				type = PowerupType.kPowerupTypeComboPack;
			} else if(id >= 200) {
				type = PowerupType.kPowerupTypeSaveMe;
			} else if(id >= 100) {
				type = PowerupType.kPowerupTypeStratergizer;
			} else {
				type = PowerupType.kPowerupTypeBooster;
			}
			int index = id % 100;
			
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add(kPowerupType, type);
			dict.Add(kPowerupSubType, index);
			
			retDict = dict;
		}
		return retDict;
	}
	
	/// <summary>
	/// Converts any boxed number to int and clamps negatives to 0; the int cast truncates
	/// fractions, so 2.7 becomes 2.
	/// </summary>
	private object FloorValueToZero(object inVal)
	{
		int retVal = (int)Convert.ToDecimal(inVal);
		
		retVal = (retVal < 0) ? 0 : retVal;
		
		return retVal;
	}
	
	private int GetUnlockedPowerupForConfig(PowerupConfigType configType)
	{
		int level = CIGamePlayer.Instance().mCurrentLevel;
		return GetUnlockedPowerupForConfig(configType, level);
	}
		
	/// <summary>
	/// Returns the first id in the level's config that is unlocked for the first time and whose
	/// first configured level is this one. Every not-yet-seen positive id it passes is still marked
	/// unlocked and saved, even when its first level is earlier, so each powerup is reported at
	/// most once. Id 107 is always skipped and never marked; zero or negative entries are ignored.
	/// </summary>
	private int GetUnlockedPowerupForConfig(PowerupConfigType configType, int level)
	{
		int powerupId = CIConsts.kInvalidID;
		
		List<object> levelPowerupConfig = CIGameEngine.Instance().getPowerupConfig(configType, level);

		for(int i = 0; i < levelPowerupConfig.Count; i ++)
		{
			int tempPoweupId = (int)Convert.ToDecimal(levelPowerupConfig[i]);
			if(tempPoweupId > 0)
			{
				if(tempPoweupId == 107)
					continue;
				// Unlock flags live in PlayerPrefs per id, e.g. powerup_203_unlock, and are saved
				// immediately.
				string unlockedString = string.Format("powerup_{0}_unlock", tempPoweupId.ToString());
				
				//Check if powerup is already unlocked
				if(PlayerPrefs.GetInt(unlockedString, 0) != 1)
				{
					DebugUtility.Log("Unlocked powerup "+tempPoweupId);
					PlayerPrefs.SetInt(unlockedString, 1);
					PlayerPrefs.Save();
					if( GetUnlockLevelForPowerup(tempPoweupId) == level)
					{
						powerupId = tempPoweupId;
						break;
					}
				}
			}
		}
		
		return powerupId;
	}
	
	/// <summary>
	/// Does nothing when the shared dialog is unavailable, and callback is then never called.
	/// </summary>
	private void ShowIAPBuyDialog(int powerupId, IAPDialogDelegate callback = null)
	{
		IAPDialog iapDialog = IAPDialog.SharedInstance();
		if(null!=iapDialog)
		{
			iapDialog.SetPowerupId(powerupId);
			iapDialog.Show(callback);
		}
	}
	
	private void ShowBoosterOfferBuyDialog(int powerupId,ABTestType testtype, IAPDialogDelegate callback = null)
	{
		BoosterOfferIAPDialog boosterOfferDialog = BoosterOfferIAPDialog.SharedInstance();
		if(null!=boosterOfferDialog)
		{
			boosterOfferDialog.SetPowerupId(powerupId);
			boosterOfferDialog.Show(testtype, callback);
			LogOfferPackShownEvent(powerupId);
		}
	}
	
	/// <summary>
	/// Logs two offer-shown events, clearing the shared parameter dictionary before each. The first
	/// maps the level label to the pack tag plus offer segment; the second swaps key and value and
	/// uses a longer lowercased tag of pack, offer contents, price, segment and location. Pack id
	/// 302 starts both tags with "c2".
	/// </summary>
	private void LogOfferPackShownEvent(int comboType)
	{
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		int level = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		// The level is zero-padded to three digits, so level 7 gives "Level 007".
		string levelPara = "Level "+level.ToString("000");
		string offerPara = SharedInstance ().GetFlurryParameterForComboPack (comboType);
		offerPara+= (BoosterOfferIAPDialog.SharedInstance().getOfferSegment());//we want the combo pack type here not the booster which is offered.
		offerPara = offerPara.ToLower();
		activeFlurryDict.Add(levelPara, offerPara);
		flurryRef.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEOfferPackShown, level);
		
		offerPara=SharedInstance().GetFlurryParameterForComboPack(comboType);
		offerPara += SharedInstance().getOffersForFlurry();
		offerPara +=(SharedInstance().GetPowerupValue(BoosterOfferIAPDialog.SharedInstance().getOfferID(), PowerupParam.kPowerupParamPrice));
	    offerPara+=(BoosterOfferIAPDialog.SharedInstance().getOfferSegment());
		offerPara+=(BoosterOfferIAPDialog.SharedInstance().getOfferLocationString());
		offerPara=offerPara.ToLower();
		activeFlurryDict.Clear();
		activeFlurryDict.Add (offerPara, levelPara);
		flurryRef.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Offer_Pack_Shown, level);
	}
	
	private void ShowVCPBuyDialog(int powerupId, IAPDialogDelegate callback = null)
	{
		VCPDialog vcpDialog = VCPDialog.SharedInstance();
		if(null!=vcpDialog)
		{
			vcpDialog.SetPowerupId(powerupId);
			vcpDialog.Show(callback);
		}
	}
	
	/// <summary>
	/// Defaults to 2 hints up to level 10 and 1 above it; game settings can override both numbers,
	/// and an exception while reading them keeps whatever was read before it. With settings level
	/// 15 and hintCount 3, level 12 gets 3 and level 16 gets 1.
	/// </summary>
	public int getDefaultHintCount(){
		int hintCount=2;
		int defaultCountDisableLevel=10;
		try{
		Dictionary<string,object>getGameSettings= CIGameEngine.Instance().mGameSettings["default_hint_config"] as Dictionary<string,object>;
		
		defaultCountDisableLevel=Convert.ToInt32(getGameSettings["level"]);
		hintCount=Convert.ToInt32(getGameSettings["hintCount"]);
		}catch{
			//empty for safety
		}
		if(CIGamePlayer.Instance().mCurrentLevel > defaultCountDisableLevel ){
			hintCount=1;
		}
		
		return hintCount;
	}
	
	/// <summary>
	/// False when the friend already appears in today's hint list; for a friend who is also a
	/// follower, also false once today's follower hint count reaches the player's follower limit.
	/// </summary>
	public bool CanTakeHintFromFriend(string fbId)
	{
	
		bool retVal=true;
		List<object> hlist=m_hintFriendsDict["HintFriends"] as List<object>;
		if(hlist.Exists( delegate(object item) { 
			string lfbId=(item as Dictionary<string,object>)["ID"] as string; 
			return (lfbId==fbId);
		}))
		{
			retVal=false;
		}
		
		if(retVal && FollowersManager.SharedInstance().getCurrentFollowersId().Contains(fbId)){
			//check if he already used up usage count.
			if(CIGamePlayer.Instance ().GetIntInProgress ("followers_hint", 0) >= CIGamePlayer.Instance ().getFollowersLimit()) {
				retVal = false;
			}
		}

		return retVal;
	}
	
	/// <summary>
	/// Records the friend for today, saves the list and sets the stratergizer at index 7 to
	/// hintCount, replacing rather than adding to the stored count. Follower hints are capped at 3
	/// and bump the daily follower counter and the HintDate read by OnApplicationPause. With an
	/// empty id nothing is recorded and the provider id becomes null, but the count is still set.
	/// </summary>
	public void TookHintFromFriend(string fbId,int hintCount)
	{
		m_hintFriendId = null;
		if(fbId != string.Empty)
		{
			Dictionary<string,object> dict = new Dictionary<string,object>();
			dict.Add("ID",fbId);
			// This date string is what UpdateHintFriendsDict compares against, so both must
			// produce the same DateTime.Now.Date.ToString() format.
			dict.Add("Time",DateTime.Now.Date.ToString());
		
			List<object> hlist=m_hintFriendsDict["HintFriends"] as List<object>;
			hlist.Add(dict);
			
			if(FollowersManager.SharedInstance().getCurrentFollowersId().Contains(fbId)){
				//we are dealing with follower hint.
				hintCount=hintCount>3?3:hintCount;

				//save the hint date
				PlayerPrefs.SetString("HintDate",System.DateTime.Now.Date.ToString());
				int currenHintsCount = CIGamePlayer.Instance ().GetIntInProgress ("followers_hint" , 0);
				currenHintsCount ++;
				CIGamePlayer.Instance().SetIntInProgress("followers_hint" , currenHintsCount);
			}
			
			SaveHintFriendsData();
			
			m_hintFriendId = fbId;
		}

		CIGamePlayer.Instance().mCurrentHintProviderId = m_hintFriendId;
		SetPowerupValue(PowerupType.kPowerupTypeStratergizer, 7, PowerupParam.kPowerupParamValue, hintCount);
	}
	
	/// <summary>
	/// Keeps only records stamped with today's date string; the loop runs backwards so RemoveAt
	/// does not shift entries still to be visited. The file is rewritten only when something was
	/// removed.
	/// </summary>
	private void UpdateHintFriendsDict()
	{
		bool shouldSave = false;
		string currentDate = DateTime.Now.Date.ToString();
		List<object> idsList = m_hintFriendsDict["HintFriends"] as List<object>;
		for(int  i = idsList.Count - 1; i >= 0; i--)
		{
			Dictionary<string,object> dict = idsList[i] as Dictionary<string,object>;
			string time = dict["Time"].ToString();
			if(currentDate != time)
			{
				idsList.RemoveAt(i);
				shouldSave = true;
			}
		}
		if(shouldSave)
		{
			SaveHintFriendsData();
		}
	}
	
	public string GetHintFriendId()
	{
		return m_hintFriendId;
	}
	
	public void SetHintFriendId(string id)
	{
		m_hintFriendId = id;
	}
	
	public void ClearHintFriendId()
	{
		m_hintFriendId = null;
		CIGamePlayer.Instance().mCurrentHintProviderId = m_hintFriendId;
	}
	
	public void ClearLevelBeginPowerupCache()
	{
		if(m_levelBeginPowerupCache != null)
		{ 
			m_levelBeginPowerupCache.Clear();
		}
	}
	
	/// <summary>
	/// Returns true and caches the id when at least one is owned; otherwise opens the buy dialog
	/// and returns false. Repeated calls add the id again.
	/// </summary>
	public bool CacheLevelBeginPowerup(int powerupId)
	{
		bool retVal = false;
		if(m_levelBeginPowerupCache == null)
		{
			m_levelBeginPowerupCache = new List<int>();
		}
		int val = (int)Convert.ToDecimal(GetPowerupValue(powerupId, PowerupParam.kPowerupParamValue));
		if(val > 0)
		{
			retVal = true;
			m_levelBeginPowerupCache.Add(powerupId);
		}
		else
		{
			retVal = false;
			ShowBuyDialogForPowerup(powerupId);
		}
		
		return retVal;
	}
	
	/// <summary>
	/// List.Remove drops only the first matching id. With buyIfNeeded and nothing owned, the buy
	/// dialog opens only after the screenshot blur is added, via preShowBuyDialog reading the id
	/// stored in mPowerUpId.
	/// </summary>
	public void RemoveLevelBeginPowerupFromCache(int powerupId, bool buyIfNeeded = false)
	{
		mPowerUpId = powerupId;
		if(m_levelBeginPowerupCache != null)
		{
			m_levelBeginPowerupCache.Remove(powerupId);
		}
		if(buyIfNeeded)
		{
			int val = (int)Convert.ToDecimal(GetPowerupValue(powerupId, PowerupParam.kPowerupParamValue));
			if( val <= 0 )
			{	
				CIScreenshotGrab.SharedInstance().addBlurBackground(preShowBuyDialog, 102);
			}
		}
	}
	
	private void preShowBuyDialog()
	{
		ShowBuyDialogForPowerup(mPowerUpId);
	}
	
	public List<int> GetLevelBeginPowerupCache()
	{
		return m_levelBeginPowerupCache;
	}
	
	public void ClearLevelFailPowerupCache()
	{
		if(m_levelFailPowerupCache != null)
		{ 
			m_levelFailPowerupCache.Clear();
		}
	}
	
	/// <summary>
	/// Unlike the level-begin variant it returns nothing; callers can check
	/// GetLevelFailPowerupCache for the result.
	/// </summary>
	public void CacheLevelFailPowerup(int powerupId)
	{
		if(m_levelFailPowerupCache == null)
		{
			m_levelFailPowerupCache = new List<int>();
		}
		
		int val = (int)Convert.ToDecimal(GetPowerupValue(powerupId, PowerupParam.kPowerupParamValue));
		if(val > 0)
		{
			m_levelFailPowerupCache.Add(powerupId);
		}
		else
		{
			ShowBuyDialogForPowerup(powerupId, null);
		}
	}
	
	/// <summary>
	/// Opens the buy dialog directly, without the blurred background used for level-begin powerups.
	/// </summary>
	public void RemoveLevelFailPowerupFromCache(int powerupId, bool buyIfNeeded = false)
	{
		if(m_levelFailPowerupCache != null)
		{ 
			m_levelFailPowerupCache.Remove(powerupId);
		}
		
		if(buyIfNeeded)
		{
			int val = (int)Convert.ToDecimal(GetPowerupValue(powerupId, PowerupParam.kPowerupParamValue));
			if(val <= 0)
			{
				ShowBuyDialogForPowerup(powerupId);
			}
		}
	}
	
	public List<int> GetLevelFailPowerupCache()
	{
		return m_levelFailPowerupCache;
	}
	
	/// <summary>
	/// Throws for ids of 400 or more, where ConvertIDToEnum gives null; GetPowerupType has no such
	/// limit.
	/// </summary>
	public PowerupType GetPowerupTypeFromID(int inID)
	{
		Dictionary<string, object> idDict = ConvertIDToEnum(inID);
		
		PowerupType powerType = (PowerupType ) (int)Convert.ToDecimal(idDict[kPowerupType]);		
		
		return powerType;
	}
	
	/// <summary>
	/// Only stratergizers and the three single-tile boosters have specific texts; every other
	/// powerup, and any without a key, falls back to the localized "congratulations" format filled
	/// with the localized catalogue name.
	/// </summary>
	public string GetPowerupUnlockDescription(int powerupId)
	{
		string retVal = null;
		
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
		
		switch (type) {
			case PowerupType.kPowerupTypeStratergizer:
				retVal = GetStratergizerPowerupUnlockDescription((PowerupStratergizerType)powerupIndex);
				break;
			case PowerupType.kPowerupTypeBooster:
				retVal = GetBoosterPowerupUnlockDescription((PowerupBoosterType)powerupIndex);
				break;
		}
		
		if(retVal == null)
		{
			string powerupName = GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamName) as string;

			retVal = CILocalizationManager.Instance().Get("congratulations");
			retVal = string.Format(retVal, CILocalizationManager.Instance().Get(powerupName));
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Inserts the raw catalogue name, not a localized one, into the localized template.
	/// </summary>
	public string GetPowerupUnlockShareMessage(int powerupId)
	{
		string retVal = CILocalizationManager.Instance().Get("booster_share_message");

		string name = GetPowerupValue(powerupId, PowerupParam.kPowerupParamName) as string;
			
		retVal = string.Format(retVal, name);
		
		return retVal;
	}
	
	/// <summary>
	/// Reads the catalogue entry's "tutorial" array directly rather than through GetPowerupValue;
	/// inState selects the message and must lie within the array.
	/// </summary>
	public string getPowerupTutorialString(int powerupId, int inState = 0)
	{		
		string retVal = null;
		Dictionary<string, object> idToEnumDict = ConvertIDToEnum(powerupId);
		PowerupType type = (PowerupType ) (int)Convert.ToDecimal(idToEnumDict[kPowerupType]);
		int powerupIndex = (int)Convert.ToDecimal(idToEnumDict[kPowerupSubType]);
	
		string typeKeyStr = GetPowerupTypeString(type);
		List<object> powerupArray = m_configDict[typeKeyStr] as List<object>;	
		Dictionary<string, object> powerupDict = powerupArray[powerupIndex - 1] as Dictionary<string, object>;			
		List<object> tutorialMsgs = (List<object>)powerupDict ["tutorial"]; 			
		retVal = (string)tutorialMsgs[inState]; 
		
		return retVal;
	}
	
	/// <summary>
	/// Discharger and refill have no share key and return null, as does any value outside the
	/// listed cases.
	/// </summary>
	public string GetStratergizerPowerupShareMessage(PowerupStratergizerType stratergizer)
	{
		string retVal = null;
		
		string key = null;
		
		switch (stratergizer) {
			case PowerupStratergizerType.kPowerupStratergizerTypeReplacer:
				key = "replacer_share";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeShrinker:
				key = "shrinker_share";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeShuffle:
				key = "shuffle_share";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeSwapper:
				key = "swapper_share";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze:
				key = "time_freeze_share";
				break;
			default:
				DebugUtility.Log("Invalid powerup stratergizer");
				break;
		}
		
		if(key != null)
		{
			string strKey = CILocalizationManager.Instance().Get(key);
			retVal = strKey;
		}
		
		return retVal;
	}
	
	public string GetStratergizerPowerupUnlockDescription(PowerupStratergizerType stratergizer)
	{
		string retVal = null;
		
		string key = null;
		
		switch (stratergizer) {
			case PowerupStratergizerType.kPowerupStratergizerTypeReplacer:
				key = "replacer_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeShrinker:
				key = "shrinker_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeShuffle:
				key = "shuffle_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeSwapper:
				key = "swapper_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze:
				key = "time_freeze_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeDischarger:
				key = "discharger_unlock";
				break;
			case PowerupStratergizerType.kPowerupStratergizerTypeRefill:
				key = "refill_unlock";
				break;
			default:
				DebugUtility.Log("Invalid powerup stratergizer");
				break;
		}
		
		if(key != null)
		{
			string strKey = CILocalizationManager.Instance().Get(key);
			retVal = strKey;
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Only green, gold and super tiles have unlock texts; combined boosters and the wild card
	/// return null, which GetPowerupUnlockDescription replaces with the generic text.
	/// </summary>
	public string GetBoosterPowerupUnlockDescription(PowerupBoosterType booster)
	{
		string retVal = null;
		
		string key = null;
		
		switch (booster) {
			case PowerupBoosterType.kPowerupBoosterTypeGoldTile:
				key = "gold_tile_unlock";
				break;
			case PowerupBoosterType.kPowerupBoosterTypeGreenTile:
				key = "green_tile_unlock";
				break;
			case PowerupBoosterType.kPowerupBoosterTypeSuperTile:
				key = "super_tile_unlock";
				break;
			default:
				DebugUtility.Log("Invalid powerup booster");
				break;
		}
		
		if(key != null)
		{
			string strKey = CILocalizationManager.Instance().Get(key);
			retVal = strKey;
		}

		return retVal;
	}
	
	public string GetBoosterPowerupShareDescription(PowerupBoosterType booster)
	{
		string retVal = null;
		
		string key = null;
		
		switch (booster) {
			case PowerupBoosterType.kPowerupBoosterTypeGoldTile:
				key = "gold_tile_share";
				break;
			case PowerupBoosterType.kPowerupBoosterTypeGreenTile:
				key = "green_tile_share";
				break;
			case PowerupBoosterType.kPowerupBoosterTypeSuperTile:
				key = "super_tile_share";
				break;
			default:
				DebugUtility.Log("Invalid powerup booster");
				break;
		}
		
		if(key != null)
		{
			string strKey = CILocalizationManager.Instance().Get(key);
			retVal = strKey;
		}
		
		return retVal;
	}
	
	/// <summary>
	/// The null check covers having no subscribers, where invoking the event would throw
	/// NullReferenceException.
	/// </summary>
	private void NotifyPurchaseSuccess()
	{
		if(PurchaseBuySuccess != null)
		{
			PurchaseBuySuccess();
		}
	}
	
	private void NotifyValueChange(int id, int newValue)
	{
		if(PowerupCountChanged != null)
		{
			PowerupCountChanged(id, newValue);
		}
	}
	
	private void NotifyLifeReduced()
	{
		if(LifeCountReduced != null)
		{
			LifeCountReduced();
		}
	}
	   
	/// <summary>
	/// Maps the purchase type to a category label and logs the lowercased catalogue name under it;
	/// buying the life counter also logs the separate extra-life event first. BuyPowerup calls this
	/// only for non-combo types; a combo pack would leave the label null, and Dictionary.Add
	/// rejects a null key.
	/// </summary>
	private void LogPurchaseEventToFlurry(PowerupType inType, int index)
	{
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		
		string pacType = null;
		switch (inType) {
			case PowerupType.kPowerupTypeBooster:
				pacType = "Boosters - Level Start";
				break;
			case PowerupType.kPowerupTypeSaveMe:
				if(index == 4) {
					pacType = "Life Fill";
					LogPurchaseLifeEventToFlurry();
				} else {
					pacType = "Boosters - Game Loss";
				}
				break;
			case PowerupType.kPowerupTypeStratergizer:
				pacType = "Boosters - In Game";
				break;
			default:
				break;
		}
		string boosterName = SharedInstance().GetPowerupValue(inType, index, PowerupParam.kPowerupParamName) as string;
		boosterName = boosterName.ToLower();
		activeFlurryDict.Add(pacType, boosterName);
		
		flurryRef.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPopularPacks);
	}
	
	/// <summary>
	/// A missing or empty counter starts from 0, so the first purchase stores "1".
	/// </summary>
	private void UpdateFlurryPurchaseCount() {
		
		string purCount = CIGamePlayer.Instance().GetFlurryStringInProgress("purchase_count");
		int count = 0;
		if(!string.IsNullOrEmpty(purCount)) {
			count = (int)Convert.ToDecimal(purCount);
		} 
		count++;
		
		CIGamePlayer.Instance().SetFlurryStringInProgress("purchase_count", count.ToString());
	}
															
	/// <summary>
	/// Logs two events for each of the first three real-money purchases: one keyed by ordinal and
	/// 50-level band with name_levelN, and one with the same key and name_dayN. A third purchase of
	/// an item named Gold Tile at level 73, 4 days after install, gives key "Third[Lvl 051 - 100]"
	/// with values "gold tile_level73" and "gold tile_day4".
	/// </summary>
	private void LogFirstThreePuchaseToFlurry(PowerupType type, int powerupIndex, int count) {
		
		//ignore more than 3 purchases
		if(count > 3) {
			return;
		}
	
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		
		string flurryParameterKey = null;
		switch(count) {
			case 1 :
			flurryParameterKey = GetLevelBasedFlurryFirstThreeParameter("First[Lvl {0} - {1}]", CIGamePlayer.Instance().mCurrentLevel);
			break;
			case 2:
			flurryParameterKey = GetLevelBasedFlurryFirstThreeParameter("Second[Lvl {0} - {1}]", CIGamePlayer.Instance().mCurrentLevel);
			break;
			case 3:
			flurryParameterKey = GetLevelBasedFlurryFirstThreeParameter("Third[Lvl {0} - {1}]", CIGamePlayer.Instance().mCurrentLevel);
			break;
		}
		
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		
		string pacType = SharedInstance().GetPowerupValue(type, powerupIndex, PowerupParam.kPowerupParamName) as string;						
		pacType = pacType.ToLower();		
		string flurryValue = string.Format("{0}_level{1}", pacType, CIGamePlayer.Instance().mCurrentLevel);
		
		activeFlurryDict.Add(flurryParameterKey, flurryValue);
		
		flurryRef.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPurchaseByLevel);								

		//Log by day 
		activeFlurryDict.Clear();
		
		string strTime = CIGamePlayer.Instance().GetFlurryStringInProgress("install_time");	
		long installTime = (long)Convert.ToDecimal(strTime);
		long currentTime = DateTime.Now.Ticks;	
		// The tick difference becomes a TimeSpan whose Days counts whole days only, so 36 hours
		// since install logs as day 1.
		TimeSpan result = new TimeSpan(currentTime - installTime);	
		int days = result.Days;
		string flurryDayValue = string.Format("{0}_day{1}", pacType, days);
		
		activeFlurryDict.Add(flurryParameterKey, flurryDayValue);
		
		flurryRef.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPurchaseByDay);			
	}
	
	/// <summary>
	/// Buckets the level into bands of 50 with padded bounds: 73 gives 051–100, and an exact
	/// multiple stays in the lower band, so 100 also gives 051–100.
	/// </summary>
	private string GetLevelBasedFlurryFirstThreeParameter(string parameterFormat, int level) {
		
		string retVal = string.Empty;
		
		if(level > 0) {	
			
			int tempVar = level / 50;
			
			if(level % 50 != 0) {
				retVal = string.Format(parameterFormat, (tempVar * 50 + 1).ToString("000"), ((tempVar + 1) * 50).ToString("000"));
			} else {
				retVal = string.Format(parameterFormat, ((tempVar - 1) * 50 + 1).ToString("000"), (tempVar * 50).ToString("000"));
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Logs the extra-life purchase keyed by its 100-level band, with the padded level as the
	/// value.
	/// </summary>
	private void LogPurchaseLifeEventToFlurry() {
		
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		
		int level = CIGamePlayer.Instance().mCurrentLevel;
		string keyVal = GetLevelBasedFlurryExtraLifeParameter(level);
		string valueVal = "Level "+level.ToString("000");
		
		activeFlurryDict.Add(keyVal, valueVal);
		
		flurryRef.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEExtraLife);			
	}
	
	/// <summary>
	/// Bands of 100: level 250 gives "Purchased [Lvl 201 - 300]", and 200 gives "Purchased [Lvl 101
	/// - 200]".
	/// </summary>
	private string GetLevelBasedFlurryExtraLifeParameter(int level) {
		
		string retVal = string.Empty;
		
		if(level > 0) {
			
			int tempVar = level / 100;
		
			string format = "Purchased [Lvl {0} - {1}]";
			
			if(level % 100 != 0) {
				retVal = string.Format(format, (tempVar * 100 + 1).ToString("000"), ((tempVar + 1) * 100).ToString("000"));
			} else {
				retVal = string.Format(format, ((tempVar - 1) * 100 + 1).ToString("000"), (tempVar * 100).ToString("000"));
			} 
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Combo-pack ids map to "c" plus the offset from 300, so 302 becomes "c2"; other ids return
	/// null, which the loggers' string concatenation treats as empty.
	/// </summary>
	public string GetFlurryParameterForComboPack(int id) 
	{		
		string value = null;
		PowerupType type = GetPowerupType(id);
		if(type == PowerupType.kPowerupTypeComboPack) {
			value = string.Format("c{0}", (id % 300).ToString ());
		}	
		return value;	
	}
	
	/// <summary>
	/// Mirrors LogOfferPackShownEvent with the purchased events, and additionally logs a per-pack
	/// purchase event named after the long tag before the final level-based event.
	/// </summary>
	private void LogOfferPackPurchasedEvent(int comboType,bool addVCTag)
	{
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		int level = CIGamePlayer.Instance().mCurrentLevel;	
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		
		string levelPara = "Level "+level.ToString("000");
		string offerPara = SharedInstance().GetFlurryParameterForComboPack(comboType);		
		offerPara+= (BoosterOfferIAPDialog.SharedInstance().getOfferSegment());//we want the combo pack type here not the booster which is offered.	
		offerPara = offerPara.ToLower();
		activeFlurryDict.Add(levelPara, offerPara);
		
		flurryRef.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEOfferPackPurchased, level);
	
		offerPara=SharedInstance().GetFlurryParameterForComboPack(comboType);
		offerPara += (getOffersForFlurry());
		offerPara += (SharedInstance().GetPowerupValue(BoosterOfferIAPDialog.SharedInstance().getOfferID(), PowerupParam.kPowerupParamPrice));
	    offerPara+=(BoosterOfferIAPDialog.SharedInstance().getOfferSegment());
		offerPara+=(BoosterOfferIAPDialog.SharedInstance().getOfferLocationString());
		offerPara=offerPara.ToLower();
		activeFlurryDict.Clear();
		activeFlurryDict.Add (offerPara, levelPara);
		//Added for Android interference of Flurry & Newrelic
		LogAndroidOfferPurchaseEvent(offerPara);
		flurryRef.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Offer_Pack_Purchased, level);
		
	}
	// Added for Android interference of Flurry & Newrelic
	private void LogAndroidOfferPurchaseEvent(string pack_id)
	{
		// The event name is the lowercased tag followed by "_Offer_Purchased", with a single
		// "Purchases" to "Count" parameter.
		FlurryInterface flurryRef = FlurryInterface.SharedInstance();
		Dictionary<string, string> activeFlurryDict = flurryRef.FlurryDict;
		activeFlurryDict.Clear();
		string packName = pack_id + "_Offer";
		activeFlurryDict.Add ("Purchases", "Count");
		string fKey = packName + "_Purchased";
		flurryRef.LogEvent(FlurryEventType.kFlurryEventWithParameter, fKey, false);
	}

	/// <summary>
	/// Describes the offer contents. For a bolt offer it returns the summed cash-pack counts of the
	/// benefits plus "bolt", so packs of 50 and 100 give "150bolt". Otherwise it returns the
	/// offered booster's usage followed by its catalogue name with spaces turned into underscores,
	/// so usage 3 and name "Gold Tile" give "3Gold_Tile".
	/// </summary>
	public string getOffersForFlurry(){
		string retValue=string.Empty;
		int retCount=0;
		if(BoosterOfferIAPDialog.SharedInstance().isBoltOffer()){
			//bolt offer is selected. so return bolt count
			List<object> benefits = GameConfigManager.SharedInstance().GetComboPackBenifitUsingCurrentLocation(BoosterOfferIAPDialog.SharedInstance().getOfferID());
			if(benefits == null || benefits.Count == 0)
			{
				benefits = GetPowerupValue(BoosterOfferIAPDialog.SharedInstance().getOfferID(), PowerupParam.kPowerupParamBenefits) as List<object>;
			}
			for(var i = 0; i < benefits.Count; i ++)
			{
				Dictionary<string,object> boosterDict = benefits[i] as Dictionary<string,object>;
				int id = (int)Convert.ToDecimal(boosterDict["id"]);
				retCount+=(int)Convert.ToDecimal(VCPInterface.SharedInstance().GetCashPackValue((CashPackType)id, CashPackParam.kCashPackCount));
			}
			retValue=retCount+"bolt";
		}else{
			//get the count of booster type indicated by segment
			int booster = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();						
			retCount =Convert.ToInt32(GetPowerupValue(booster, PowerupParam.kPowerupParamUsage));
			string pName=Convert.ToString(GetPowerupValue(booster, PowerupParam.kPowerupParamName));
			pName = pName.Replace(' ' ,'_' );
			retValue=retCount+pName;
		}
		return retValue;
	}
}
