/*
 * Keeps a locally stored list of followed and unfollowed player ids and syncs the followed set
 * with the server. Each entry in mFollowersList is a JSON-style dictionary with "fbid", "name" and
 * "status" (1 followed, 0 unfollowed), plus optional "newone" and "levels". The private
 * constructor loads the list from Followers.json, and SharedInstance hands out one shared
 * instance. followFid and unFollowFid edit entries and write the file immediately.
 * SaveFollowersDataToServer uploads when the followed ids differ from a snapshot, then posts a
 * following request for entries still marked new.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra;
using System.Text;
using Zalretra.GamePlayer;

/*

{"followers":
    [
        {fbid    : 1000000000
        , name   : followedName0
        , status : following/removed 1/0
        }
    ]
}

*/

public class FollowersManager : System.IDisposable {

	/// <summary>
	/// Raw entries as MiniJSON produces them; entries are edited in place and this same list object
	/// is serialized on every save.
	/// </summary>
	List<object> mFollowersList;

	/// <summary>
	/// 1 means a followed-set change may not have reached the server. It is read from the file,
	/// falls back to 1 when the key is missing or unconvertible, and is cleared only after a
	/// successful upload.
	/// </summary>
	int dirtyBit = 0;
	/// <summary>
	/// Followed ids as of load or the last successful upload, which followersListChanged diffs
	/// against. It stays null when no file existed, so that comparison throws and counts as a
	/// change.
	/// </summary>
	List<string> mIntialFollowersList;
	/// <summary>
	/// Cached followed count: recomputed from the list on load and in removeAllUnFollowedIds, and
	/// otherwise adjusted by hand in followFid and the one-argument unFollowFid.
	/// </summary>
	int mTotalNumberOfFollowers;
    
	FollowersManager() {
        string followersSetFilePath = Application.persistentDataPath + "/Followers.json";
        if (File.Exists(followersSetFilePath))
        {
            // The file must hold a JSON object with a "followers" array; anything else makes the
            // cast or key lookup throw out of the constructor.
            Dictionary<string, object> followersSetDictObj = (Dictionary<string, object>)MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(CIUtilities.Load(followersSetFilePath)));
            mFollowersList = (List<object>)followersSetDictObj["followers"];
			try{
				dirtyBit = System.Convert.ToInt16(followersSetDictObj["dirtyBit"]);
			}catch{
				dirtyBit = 1;
			}
			mIntialFollowersList = getCurrentFollowersId();
			updateFollowersCount();
        }
        else
        {
            mFollowersList = new List<object>();         
        }
      
	}

	static FollowersManager instance = null;
	/// <summary>
	/// The instance is built on the first call, and that is when the file is read.
	/// </summary>
	public static FollowersManager SharedInstance() {
		if (instance == null) {
			instance = new FollowersManager();
		}
		return instance;
	}

	public int getTotalNumberOfFollowers(){
		return mTotalNumberOfFollowers;
	}

	void updateFollowersCount(){
		mTotalNumberOfFollowers = getCurrentFollowersId().Count;
	}


	/// <summary>
	/// Each element must be a dictionary with "name" and "fbid". Each goes through the two-argument
	/// followFid, so each one writes the file, and ids of installed friends are skipped.
	/// </summary>
	public void UpdateFollowersList(List<object> inList)
	{
		// Update event updates the data locally & not on server.
		foreach (object field in inList) {
			Dictionary<string, object> followerDict = (Dictionary<string, object>)field;
			string followedName = followerDict["name"].ToString();
			string followedFid = followerDict["fbid"].ToString();
			followFid(followedFid, followedName);
		}
	}

	/// <summary>
	/// Returns followed ids only: status 1 and an fbid longer than four characters, so "12345" is
	/// kept and "1234" is not. Entries without "fbid" are skipped, but every entry must carry
	/// "status" or the lookup throws out of the method.
	/// </summary>
	public List<string> getCurrentFollowersId(){
		List<string> newFollowerList = new List<string> ();
		foreach (object field in mFollowersList){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)field;
			int status = System.Convert.ToInt32(followerDict["status"]);
			string fid = string.Empty;
			try{
				fid = followerDict["fbid"].ToString();
			}catch{
				continue;
			}
			
			if (status == 1 && fid.Length > 4) {
				newFollowerList.Add(fid);
			}
		}
		return newFollowerList;
	}

	/// <summary>
	/// Followed ids come first, then ids unfollowed during this level, each group in list order.
	/// </summary>
	public List<string> getCurrentAllOpponentsIds(int level){
		List<string> alllFids = new List<string> ();
		alllFids = getCurrentFollowersId();
		alllFids.AddRange( getCurrentUnFollowersIdForLevel(level));
		return alllFids;
	}

	/// <summary>
	/// Returns unfollowed entries (status 0, fbid longer than four characters) whose "levels" list
	/// holds this level; a missing "levels" key just means no match.
	/// </summary>
	public List<string> getCurrentUnFollowersIdForLevel(int level){
		List<string> newFollowerList = new List<string> ();
		foreach (object field in mFollowersList){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)field;
			List<object> levelsObject = null;

			bool containsLevel = false;
			try{
				levelsObject = (List<object>)followerDict["levels"];
			}catch{
				
			}
			if(levelsObject != null){
				// The comparison uses long because MiniJSON reads integers as long and unFollowFid
				// stores longs. A boxed int 7 does not equal a boxed long 7, so Contains would
				// miss it.
				long levelValue = System.Convert.ToInt64(level);
				if(levelsObject.Contains(levelValue)){
					containsLevel = true;
				}
			}
			int status = System.Convert.ToInt32(followerDict["status"]);
			string fid = string.Empty;
			try{
				fid = followerDict["fbid"].ToString();
			}catch{
				continue;
			}
			
			if (status == 0 && fid.Length > 4 && containsLevel) {
				newFollowerList.Add(fid);
			}
		}
		return newFollowerList;
	}
	
	public bool isAlreadyInFollwersList(string fid){
		return getCurrentFollowersId().Contains(fid);
	}

	/// <summary>
	/// Builds new two-key dictionaries rather than returning the stored entries, using a fixed
	/// default name when "name" is missing. The filter matches getCurrentFollowersId, so both lists
	/// have the same length and order.
	/// </summary>
	List<object> getCurrentFollowersIdObjects(){
		List<object> newFollowerList = new List<object> ();
		foreach (object field in mFollowersList){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)field;
			int status = System.Convert.ToInt32(followerDict["status"]);
			string fid = string.Empty;
			string uname = string.Empty;
			try{
				fid = followerDict["fbid"].ToString();
				uname = "Spellup";
				try{
					uname = followerDict["name"].ToString();
				}catch{
					
				}
			}catch{
				continue;
			}
			
			if (status == 1 && fid.Length > 4) {
				Dictionary<string, object> followerDictObj = new Dictionary<string, object>();
				followerDictObj["fbid"] = fid;
				followerDictObj["name"] = uname;
				newFollowerList.Add(followerDictObj);
			}
		}
		return newFollowerList;
	}

	/// <summary>
	/// Same filter, but only entries whose "newone" is 1. A missing or unconvertible "newone"
	/// counts as 1, so entries that never got the key are treated as new.
	/// </summary>
	List<object> getNewlyAddedFollowersIdObjects(){
		List<object> newFollowerList = new List<object> ();
		foreach (object field in mFollowersList){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)field;
			int status = System.Convert.ToInt32(followerDict["status"]);
			string fid = string.Empty;
			string uname = string.Empty;
			int newoneStatus = 1;
			try{
				fid = followerDict["fbid"].ToString();
				uname = "Spellup";
				try{
					uname = followerDict["name"].ToString();
				}catch{
					
				}
				try{
					newoneStatus = System.Convert.ToInt32(followerDict["newone"]);
				}catch{
					
				}

			}catch{
				continue;
			}
			
			if (status == 1 && fid.Length > 4 && newoneStatus == 1) {
				Dictionary<string, object> followerDictObj = new Dictionary<string, object>();
				followerDictObj["fbid"] = fid;
				followerDictObj["name"] = uname;
				followerDictObj["newone"] = 1;
				newFollowerList.Add(followerDictObj);
			}
		}
		return newFollowerList;
	}

	/// <summary>
	/// The array is sized from getCurrentFollowersId and filled from getCurrentFollowersIdObjects.
	/// Both apply the same filter, so index i names the same follower in each; a failure while
	/// counting gives an empty array.
	/// </summary>
	public FacebookUser[] getFollowersAsFacebookUserObject(){
		int totalFollowers=0;
		try{
			totalFollowers = getCurrentFollowersId().Count;
		}catch{
			
		}
		FacebookUser[] tempFBUser = new FacebookUser[totalFollowers];
		List<object> currnetFIDStrings = getCurrentFollowersIdObjects();
		for(int i = 0; i < totalFollowers; i++){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)currnetFIDStrings[i];
			tempFBUser[i] = new FacebookUser(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0 ,true, 0);
			tempFBUser[i].m_id = followerDict["fbid"].ToString();
			tempFBUser[i].m_name = followerDict["name"].ToString();
			// Only id and name are known here, so the name doubles as the first name.
			tempFBUser[i].m_firstName = tempFBUser[i].m_name;
		}
		
		return tempFBUser;
	}

	public List<string> getNewlyAddedFollowersIds(){
		List<string> newList = new List<string>();
		List<object> newList2 = getNewlyAddedFollowersIdObjects();
		for(int i = 0; i < newList2.Count; i++){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)newList2[i];
			newList.Add(followerDict["fbid"].ToString());
		}
		return newList;
	}
	/// <summary>
	/// Uploads only when the followed set differs from the snapshot or the dirty flag is set,
	/// sending the followed entries together with the installed friend ids. On success it posts the
	/// following request, then resets the snapshot and clears the flag. On failure both are kept,
	/// so the next call tries again.
	/// </summary>
	public void SaveFollowersDataToServer()
	{
		if(followersListChanged() || dirtyBit == 1){
			ServerInterface.SharedInstance().UpdateFollowersList (getCurrentFollowersIdObjects(), FacebookInterface.SharedInstance().getInstalledFriendsIds(),
			                                                      (ServerResponse response) => {
				if (response.m_status == eResponseStatus.Success) {
					
					DebugUtility.Log("Zalretra: Save Paywall Data Successful"); 
					
					// We will send the following request only if the followers are updated sucesfully.
					sendFollowingRequestToServer();
					mIntialFollowersList = getCurrentFollowersId();
					dirtyBit = 0;
				} else {
					DebugUtility.Log("Zalretra: Save Paywall Data Failure");
				}
			}, true);
		}
	}

	/// <summary>
	/// True when the counts differ or any current id is missing from the snapshot. For example,
	/// snapshot [A,B] against current [B,A] is unchanged, while [A,B] against [A,C] is changed. Any
	/// exception, such as from a null snapshot, counts as changed.
	/// </summary>
	bool followersListChanged(){
		bool hasc = false;
		List<string> allCurrnetIds = getCurrentFollowersId();
		try{
			if(mIntialFollowersList.Count != allCurrnetIds.Count){
				hasc = true;
			}else{
				foreach(string s in allCurrnetIds){
					if(!mIntialFollowersList.Contains(s)){
						hasc = true;
						break;
					}
				}	
			}
		}catch{
			hasc = true;
		}
		return hasc;
	}


	/// <summary>
	/// Builds one approved following item with count 1 for each entry still marked new. On success
	/// those entries lose the mark and the file is saved; on failure the file is saved with the
	/// marks intact, so they are sent again later. With nothing new it just saves.
	/// </summary>
	public void sendFollowingRequestToServer(){
		List<object> requestList = new List<object>();
		List<object> newList = getNewlyAddedFollowersIdObjects();
		for (int i = 0; i < newList.Count; ++i) {	
			Dictionary<string, object> newFollower = (Dictionary<string, object>)newList[i];
			string tempUID = newFollower["fbid"].ToString();
			string tempUname = newFollower["name"].ToString();
			Dictionary<string, System.Object> followingObj = new Dictionary<string, System.Object>
			{
				{ "id",  tempUID },
				{ "item_state", SocialItemState.kSocialItemStateAproved },
				{ "count", 1 },
				{ "type", SocialItemType.kSocialItemTypeFollowing},
				{ "name", tempUname},
			};
			requestList.Add (followingObj);
		}
		if(requestList != null && requestList.Count > 0){
			ServerInterface.SharedInstance().RequestSocialItem (requestList, (ServerResponse response) => {
				if (response.m_status == eResponseStatus.Success) {
					convertNewOnesToOldOnesUnFollowedIds();
					saveFollowersDetailsToFile();
				} else {
					
					saveFollowersDetailsToFile();
				}
			},false);
		}else{
			saveFollowersDetailsToFile();
		}
	}

	/// <summary>
	/// Removes entries whose fbid is shorter than four characters and every unfollowed entry, then
	/// recounts. The index advances only when nothing was removed, so RemoveAt does not skip the
	/// element that slides into slot i.
	/// </summary>
	bool removeAllUnFollowedIds(){
		bool hasChanged = false;
		for(int i = 0; i < mFollowersList.Count;){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
			if(followerDict["fbid"].ToString().Length < 4){
				mFollowersList.RemoveAt(i);		
				hasChanged = true;
				continue;
			}
			else if(System.Convert.ToInt32(followerDict["status"]) == 0){
				mFollowersList.RemoveAt(i);		
				hasChanged = true;
				continue;
			}
			i++;
		}
		updateFollowersCount();
		return hasChanged;
	}

	/// <summary>
	/// Drops entries with short fbids and sets "newone" to 0 on every followed entry; followFid
	/// never turns a 0 back into new.
	/// </summary>
	bool convertNewOnesToOldOnesUnFollowedIds(){
		bool hasChanged = false;
		for(int i = 0; i < mFollowersList.Count; ){
			Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
			if(followerDict["fbid"].ToString().Length < 4){
				mFollowersList.RemoveAt(i);			
				hasChanged = true;
				continue;
			}
			else if(System.Convert.ToInt32(followerDict["status"]) == 1){
				((Dictionary<string, object>)mFollowersList[i])["newone"] = 0;
				hasChanged = true;
			}
			i++;
		}
		return hasChanged;
	}

	/// <summary>
	/// Marks every entry with this fbid as unfollowed and adds the player's current level to its
	/// "levels" list, once per level. If no match was found, a new unfollowed entry with that level
	/// is appended. An exception ends the scan, and the append still happens if nothing had matched
	/// by then. The file is always saved.
	/// </summary>
	public bool unFollowFid(string fbid, string name){
		bool alreadyInList = false;
		try{
			for(int i = 0; i < mFollowersList.Count; i++){
				Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
				if(followerDict["fbid"].ToString() == fbid){
					((Dictionary<string, object>)mFollowersList[i])["status"] = 0;
					Dictionary<string, object> followerDict2 = (Dictionary<string, object>)mFollowersList[i];
					List<object> allLevels = followerDict2.ContainsKey("levels") ? (List<object>)followerDict2["levels"] : new List<object>();
					// add the new level if not alredy added.
					long levelValue = System.Convert.ToInt64(CIGamePlayer.Instance().mCurrentLevel);
					// Checked and stored as long, the type of values loaded from JSON.
					bool containsCheck = allLevels.Contains(levelValue);
					if(!containsCheck){
						allLevels.Add(levelValue);
					}
					((Dictionary<string, object>)mFollowersList[i])["levels"] = allLevels;
					alreadyInList = true;
				}
			}
		}catch{
		}
		if(!alreadyInList){
			Dictionary<string, object> followerDict = new Dictionary<string, object>();
			followerDict["fbid"] = fbid;
			followerDict["name"] = name;
			followerDict["status"] = 0;
			List<object> allLevels = new List<object>();
			allLevels.Add(System.Convert.ToInt64(CIGamePlayer.Instance().mCurrentLevel));
			followerDict["levels"] = allLevels;
			mFollowersList.Add(followerDict);
		}
		saveFollowersDetailsToFile();
		return alreadyInList;
	}

	/// <summary>
	/// Marks matching entries as unfollowed without touching "levels", lowers the cached count once
	/// per match, and saves only if something matched.
	/// </summary>
	public bool unFollowFid(string fbid){
		bool alreadyInList = false;
		try{
			for(int i = 0; i < mFollowersList.Count; i++){
				Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
				if(followerDict["fbid"].ToString() == fbid){
					((Dictionary<string, object>)mFollowersList[i])["status"] = 0;
					alreadyInList = true;
					mTotalNumberOfFollowers -- ;
				}
			}
		}catch{
		}
		if(alreadyInList){
			saveFollowersDetailsToFile();
		}
		return alreadyInList;
	}

	/// <summary>
	/// Split(null) splits on whitespace, so "First Last" is stored as "First". Ids returned by
	/// getInstalledFriendsIds are never added: nothing changes and false is returned, though the
	/// file is still written. An existing entry is set back to followed and gets newoneStatus
	/// unless its "newone" is already 0. A missing "newone" reads as -1 and is overwritten.
	/// Otherwise a new followed entry is appended.
	/// </summary>
	public bool followFid(string fbid, string name, int newoneStatus){
		string[] firstNames = name.Split(null);
		if(firstNames != null && firstNames.Length > 0){
			name = firstNames[0];
		}
		bool alreadyInList = false;
		
		List<string> facebokfriends = FacebookInterface.SharedInstance().getInstalledFriendsIds();
		if(!facebokfriends.Contains(fbid)){
			try{
				for(int i = 0; i < mFollowersList.Count; i++){
					Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
					if(followerDict["fbid"].ToString() == fbid){
						((Dictionary<string, object>)mFollowersList[i])["status"] = 1;
						int newoneValue = -1;
						try{
							newoneValue = System.Convert.ToInt32(((Dictionary<string, object>)mFollowersList[i])["newone"]);
						}catch{
							
						}
						if(newoneValue != 0){
							((Dictionary<string, object>)mFollowersList[i])["newone"] = newoneStatus;
						}
						alreadyInList = true;
						mTotalNumberOfFollowers ++ ;
					}
				}
			}catch{
			}
			if(!alreadyInList){
				Dictionary<string, object> followerDict = new Dictionary<string, object>();
				followerDict["fbid"] = fbid;
				followerDict["name"] = name;
				followerDict["status"] = 1;
				followerDict["newone"] = newoneStatus;
				mFollowersList.Add(followerDict);
				alreadyInList = true;
				mTotalNumberOfFollowers ++ ;
			}		
		}
		saveFollowersDetailsToFile();
		return alreadyInList;
	}
	
	/// <summary>
	/// Behaves like the three-argument overload with newoneStatus fixed at 1.
	/// </summary>
	public bool followFid(string fbid, string name){
		string[] firstNames = name.Split(null);
		if(firstNames != null && firstNames.Length > 0){
			name = firstNames[0];
		}
		bool alreadyInList = false;

		List<string> facebokfriends = FacebookInterface.SharedInstance().getInstalledFriendsIds();
		if(!facebokfriends.Contains(fbid)){
			try{
				for(int i = 0; i < mFollowersList.Count; i++){
					Dictionary<string, object> followerDict = (Dictionary<string, object>)mFollowersList[i];
					if(followerDict["fbid"].ToString() == fbid){
						((Dictionary<string, object>)mFollowersList[i])["status"] = 1;
						int newoneValue = -1;
						try{
							newoneValue = System.Convert.ToInt32(((Dictionary<string, object>)mFollowersList[i])["newone"]);
						}catch{
							
						}
						if(newoneValue != 0){
							((Dictionary<string, object>)mFollowersList[i])["newone"] = 1;
						}
						alreadyInList = true;
						mTotalNumberOfFollowers ++ ;
					}
				}
			}catch{
			}
			if(!alreadyInList){
				Dictionary<string, object> followerDict = new Dictionary<string, object>();
				followerDict["fbid"] = fbid;
				followerDict["name"] = name;
				followerDict["status"] = 1;
				followerDict["newone"] = 1;
				mFollowersList.Add(followerDict);
				alreadyInList = true;
				mTotalNumberOfFollowers ++ ;
			}		
		}
		saveFollowersDetailsToFile();
		return alreadyInList;
	}



	/// <summary>
	/// Only writes the file; nothing is uploaded.
	/// </summary>
	public void Dispose() {
		saveFollowersDetailsToFile();
	}

	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			saveFollowersDetailsToFile();
		}
	}

	/// <summary>
	/// Loops over a copy of the followed ids, so the status changes made by unFollowFid do not
	/// affect the iteration. Each call writes the file, and one more write follows.
	/// </summary>
	public void clearAllFollowersList(){
		List<string> allFollowers = getCurrentFollowersId();
		foreach(string s in allFollowers){
			unFollowFid(s);
		}
		saveFollowersDetailsToFile();
	}

	/// <summary>
	/// The file holds the "followers" list and the "dirtyBit".
	/// </summary>
	public void saveFollowersDetailsToFile() {
        Dictionary<string, object> followersSetDictObj = new Dictionary<string, object>();
        followersSetDictObj.Add("followers", mFollowersList);

		// The flag written is 1 when the followed set differs from the snapshot or the flag is
		// already set. The dirtyBit field itself is not changed here; the constructor reads the
		// written value back after a restart.
		if(followersListChanged() || dirtyBit == 1){
			followersSetDictObj.Add("dirtyBit", 1);
		}else{
			followersSetDictObj.Add("dirtyBit", 0);
		}
        CIUtilities.Save("Followers.json", Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(followersSetDictObj)));
	}

}
