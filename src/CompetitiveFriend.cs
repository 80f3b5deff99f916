/*
 * Shows the nearest friend whose leaderboard score is above the player's, then animates the player
 * passing that friend and each further friend they pass. setLeaderBoardForCell and
 * setCompetitiveFriendCell load a list of score entries (keys "fbid", "name", "score"), sorted
 * highest first. intialize then picks the lowest entry that still beats the given score and shows
 * its picture, first name, rank and score. CheckForAnimation tweens the remaining gap. A gap of
 * zero flips the picture and moves up the list in flipAnimeComplete, until a friend is still ahead
 * or the player is first. Completion is reported through the callback stored in mCallBack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;

public class CompetitiveFriend : MonoBehaviour {

	//---------------------------------------------------------         
	public GameObject mPictureObject;
	public GameObject mScoreObject;
	public GameObject mNameObject;
	public GameObject mRankObject;
	public GameObject mCrownObject;
	public GameObject mCustomMessage;
	public GameObject mChallengePanel;
	public UITexture mFriendsTexture;
	public GameObject mContainerPanel;
	//---
	string mFriendId="100000000000001";
	LevelBeginLeaderBoardController mLevelBeginLeaderBoard;
	System.Action<object> mCallBack;
	/// <summary>
	/// Score of the friend being shown, which the player has to pass.
	/// </summary>
	int mScore = 0;
	/// <summary>
	/// Number last put on the score label; score tweens start from it.
	/// </summary>
	int currentDisplay = 0;
	int mCurrentPlayerScore;
	/// <summary>
	/// Index in mFriendsDetailsList of the friend being shown; below zero means the player has
	/// passed every entry.
	/// </summary>
	int mValue=1;
	/// <summary>
	/// Score entries as dictionaries; the upward scans in intialize and flipAnimeComplete assume
	/// index 0 holds the highest score.
	/// </summary>
	List<object> mFriendsDetailsList;
	//----------------------------------------------------------
	// Use this for initialization
	void Start() {
	}


	/// <summary>
	/// Must run before setCompetitiveFriendCell, which calls into mLevelBeginLeaderBoard without a
	/// null check.
	/// </summary>
	public void setLeaderBoardForCell(LevelBeginLeaderBoardController c)
	{
		mLevelBeginLeaderBoard= c;
		mFriendsDetailsList = mLevelBeginLeaderBoard.GetInGameFriendsList();
	}

	/// <summary>
	/// Always hides the cell first; ZoomThePic reactivates it only when the UI is allowed,
	/// ValueType is true and friend data exists.
	/// </summary>
	public void enableDisplay(bool ValueType)
	{
		gameObject.SetActive(false);

		bool enable = isShowChallengeFriendUI() && ValueType;

		if(mFriendsDetailsList == null || mFriendsDetailsList.Count == 0)
			enable = false;

		if(enable)
		   ZoomThePic();
	}

	/// <summary>
	/// Removing before adding keeps exactly one subscription, because removing a handler that is
	/// not attached does nothing.
	/// </summary>
	void OnEnable()
	{
		FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
	}

	/// <summary>
	/// True only when the level is above the limit, no quest is running, the level has no tutorial
	/// and friend entries are loaded.
	/// </summary>
	public bool isShowChallengeFriendUI()
	{
		bool visible = false;
		int minLmit = 10;
		try{
			// Any missing key or failed conversion is swallowed, leaving the limit at 10.
			minLmit = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["Challenge_Frnd_display_limit"]);
		}catch{}

		visible = CIGamePlayer.Instance().mCurrentLevel > minLmit;
		visible = visible && CIGamePlayer.Instance().mQuestState == CIQuestState.eQuestNone;
		visible = visible && !CITutorialController.Instance().hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel);
		visible = visible && mFriendsDetailsList != null && mFriendsDetailsList.Count > 0;

		return visible;
	}

	/// <summary>
	/// Refreshes the list from the leaderboard controller; when that returns null, fetches scores
	/// from the server before filling the cell.
	/// </summary>
	public void setCompetitiveFriendCell(int score, bool visible=false)
	{
		FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
		gameObject.SetActive(isShowChallengeFriendUI() && visible);
		mFriendsDetailsList = mLevelBeginLeaderBoard.GetInGameFriendsList();

		// While the request is pending the cell stays hidden; a response callback calls intialize
		// again with the new list.
		if (mFriendsDetailsList == null) {

			gameObject.SetActive(false);
        bool isValid = FacebookInterface.SharedInstance().isSessionValid();
        if(isValid)
        {
            FacebookInterface.SharedInstance().GetInstalledFriends((object fbFriends) => {
                    List<string> friendsIDsList = null;
                    List<object> m_friendsHighScoreList;
                        if (fbFriends != null) {
                            friendsIDsList = new List<string>();
                            Dictionary<string, object> fbFriendsVerb = fbFriends as Dictionary<string, object>;
                            FacebookUser[] fbFriendListTemp = fbFriendsVerb["AllFriends"] as FacebookUser[];
                            foreach (FacebookUser e in fbFriendListTemp) {
                                friendsIDsList.Add(e.m_id);
                            }
                            //Add the current FB user to the friends list
                            friendsIDsList.Add(FacebookInterface.SharedInstance().getCurrentUser().m_id);
                            // The id list always holds at least the current user, so the
                            // leaderboard request is made for every non-null friend result.
                            if (friendsIDsList != null && friendsIDsList.Count > 0) {
                                int currentLvl = CIGamePlayer.Instance().mCurrentLevel;
                                ServerInterface.SharedInstance().GetLeaderBoard(currentLvl, friendsIDsList, (ServerResponse response) => {

                                    if (response.m_status == eResponseStatus.Success) {
                                        Dictionary<string, object> responseDictionary = response.m_data as Dictionary<string, object>;
                                        m_friendsHighScoreList = responseDictionary["scores"] as List<object>;
                                        if (m_friendsHighScoreList != null && m_friendsHighScoreList.Count > 0) {
                                            // Sorts scores in descending order, so index 0 is rank 1.
                                            m_friendsHighScoreList.Sort((object p1, object p2) => { Dictionary<string, object> p1Temp = (Dictionary<string, object>)p1; Dictionary<string, object> p2Temp = (Dictionary<string, object>)p2; return Convert.ToInt32(p2Temp["score"]).CompareTo(Convert.ToInt32(p1Temp["score"])); });
                                        }
                                        // Trims the sorted list to the followers leaderboard
                                        // limit, then it becomes the shared list the animations
                                        // walk through.
                                        m_friendsHighScoreList =  mLevelBeginLeaderBoard.filterFriendsHighScore(m_friendsHighScoreList, CIGamePlayer.Instance().getFollowersLeaderBoardLimit());
                                        mFriendsDetailsList = m_friendsHighScoreList;
                                    }
                                    
                                    // Runs whether or not the request succeeded, so a failure
                                    // falls back to whatever list is already stored.
                                    intialize(score,visible);

                                },true);

                            }
                          
                        }
                        else
                        {
                            intialize(score,visible);
                        }

                    }); 
        }
        else
        {
            int currentLvl = CIGamePlayer.Instance().mCurrentLevel;
            // With no valid session the request is sent with an empty id list.
            ServerInterface.SharedInstance().GetLeaderBoard(currentLvl, new List<string>(), (ServerResponse response) =>
            {
                if (response.m_status == eResponseStatus.Success)
                {
                    List<object> m_friendsHighScoreList;
                    Dictionary<string, object> responseDictionary = response.m_data as Dictionary<string, object>;
                    m_friendsHighScoreList = responseDictionary["scores"] as List<object>;
                    if (m_friendsHighScoreList != null && m_friendsHighScoreList.Count > 0)
                    {
                        m_friendsHighScoreList.Sort((object p1, object p2) => { Dictionary<string, object> p1Temp = (Dictionary<string, object>)p1; Dictionary<string, object> p2Temp = (Dictionary<string, object>)p2; return Convert.ToInt32(p2Temp["score"]).CompareTo(Convert.ToInt32(p1Temp["score"])); });
                    }
                    m_friendsHighScoreList = mLevelBeginLeaderBoard.filterFriendsHighScore(m_friendsHighScoreList, CIGamePlayer.Instance().getFollowersLeaderBoardLimit());
                    mFriendsDetailsList = m_friendsHighScoreList;
                    intialize(score, visible);

                }
                else
                {
                    intialize(score, visible);
                }

            },true);
        }



		}
		// Runs right away on every path; when the list is still null it only hides the cell until
		// a server callback arrives.
		intialize(score, visible);
	}




	/// <summary>
	/// Removes the player's own entry, matched by id and then by the name "Me", so the player is
	/// never offered as a friend to overtake.
	/// </summary>
	void intialize(int score, bool visible)
	{
		if(mFriendsDetailsList != null)
		{
			int idx = mFriendsDetailsList.FindIndex(item => {
				Dictionary<string,object> jsonObject = item as Dictionary<string,object>;
				string s = jsonObject["fbid"] as string;
				return s.Equals(FacebookInterface.SharedInstance().getCurrentUser().m_id);
			});
			
			if(idx > -1)
			{
				mFriendsDetailsList.RemoveAt(idx);
			}
			
			idx = mFriendsDetailsList.FindIndex(item => {
				Dictionary<string,object> jsonObject = item as Dictionary<string,object>;
				string s = jsonObject["name"] as string;
				return s.Equals("Me");
			});
			
			if(idx > -1)
			{
				mFriendsDetailsList.RemoveAt(idx);
			}
			

		}
		

		if(mFriendsDetailsList == null || mFriendsDetailsList.Count == 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(isShowChallengeFriendUI() && visible);
			// Walks from the lowest score up and stops at the first entry above the player's
			// score, which is the closest friend still ahead.
			for(int i=mFriendsDetailsList.Count - 1; i>=0; i--){

				Dictionary<string,object> responseDictionary = (Dictionary<string,object>) mFriendsDetailsList[i];
				
				int scorefromListValue= Convert.ToInt32(responseDictionary["score"]);

				// Example: scores [900, 500, 300] and score 400; index 2 (300) is skipped, index 1
				// (500) wins, so mValue is 1 and rank shows "2".
				if(scorefromListValue > score)
				{
					mScore = scorefromListValue;
					setScore(scorefromListValue);

					string userName= responseDictionary["name"] as string;
					// Split with no arguments splits on whitespace, so only the first name is
					// shown.
					string[] name_strings=userName.Split();
					if(null!=name_strings && name_strings.Length>0)
					{
						userName=name_strings[0];
					}
					mValue = i;
					setName(userName);
					setRank((i+1).ToString());
					
					mFriendId= responseDictionary["fbid"].ToString();
					setProfilePic(mFriendId);
					break;
				}

			}

		}

	}

	/// <summary>
	/// Stores a non-null callback for every later completion; the callback runs at once when the
	/// cell is not shown or has no data.
	/// </summary>
	public void CheckForAnimation(int curScore, bool val= false, System.Action<object> callback=null)
	{
		bool toShow = isShowChallengeFriendUI () && val;
		if (callback != null)
			mCallBack = callback;

		if(mFriendsDetailsList == null)
		{
			gameObject.SetActive(false);
			animationCompleted();
			return;
		}
		gameObject.SetActive (toShow);
		if(toShow)
		{
			mCurrentPlayerScore = curScore;
			// A gap at or below zero tweens to 0, and that triggers the flip sequence in
			// animateScore.
			if(mValue>=0)
			{
				if(mScore-curScore <=0)
				{
					animateScore(0);
				}
				else
				{
					animateScore(mScore-curScore);
				}
			}
			else
			{
				// With no friend left to beat, the cell is hidden while the tween still runs to
				// report completion.
				gameObject.SetActive(false);
				animateScore(curScore);
			}

		}else
		{
			animationCompleted();
		}
	}


	void OnDisable()
	{
	}
	

	/// <summary>
	/// Unsubscribes after the first matching picture, so later downloads update the cell only after
	/// setProfilePic or OnEnable subscribes again.
	/// </summary>
	void FBProfilePicDownlodHandler(string fbId, Texture2D texture) 
	{
		if(null != texture && mFriendId == fbId)
		{
			FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture (texture, mFriendsTexture);
			FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture (texture, mFriendsTexture);
			FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		}
	}
	
	/// <summary>
	/// Clears the old picture first so the previous friend's face does not stay up while a download
	/// is pending.
	/// </summary>
	void setProfilePic(string userId)
	{
		mFriendsTexture.mainTexture = null;
		Texture2D fbPicTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(userId);
		// A null result covers both an uncached id and one still downloading; AddTextureToCache
		// starts a fetch only for ids it has not seen.
		if(null == fbPicTexture)
		{
			FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
			FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
			FBProfilePicTextureCache.SharedInstance().AddTextureToCache(userId);
		}
		else
		{
			FBProfilePicDownlodHandler(userId, fbPicTexture);
		}
	}
	
	void setChallengePanelVisibility(bool val)
	{
		mChallengePanel.SetActive(val);
	}
	
	
	
	/// <summary>
	/// iTween calls the named oncomplete and onUpdate methods on this GameObject by name, so
	/// renaming those methods breaks the chain.
	/// </summary>
	void animateScore(int to)
	{
		
		Hashtable args = new Hashtable();
		args["time"] = 0.8f;
		args["from"] = (int)currentDisplay;
		args["to"] = to;
		if(to == 0)
		{
			args["oncomplete"] = "flipThePicture";
			args["oncompletetarget"] = this.gameObject;
		}else
		{
			// Stored before the tween runs so the next tween starts from this number; the zero
			// branch leaves currentDisplay unchanged.
			currentDisplay = to;
			args["oncomplete"] = "animationCompleted";
			args["oncompletetarget"] = this.gameObject;
		}
		
		args["onUpdate"] = "calculateScore";
		args["onUpdatetarget"] = this.gameObject;
		iTween.ValueTo(mScoreObject, args);
	}
	
	void animationCompleted()
	{
		if(mCallBack != null)
		{
			mCallBack.Invoke(null);
		}
	}
	
	void calculateScore(float value){
	}
	
	
	
	/// <summary>
	/// Two 0.4-second half turns add up to the 0.8-second picture flip, so the name label turns
	/// away and back while the picture turns.
	/// </summary>
	void flipTheLabel()
	{
		Hashtable args = new Hashtable();
		args["time"] = 0.4f;
		args["x"] = 180f;
		args["oncomplete"] ="flipLabelBack";
		args["oncompletetarget"] = this.gameObject;
		args["islocal"] = true;
		args["easetype"] = iTween.EaseType.linear;
		iTween.RotateTo(mNameObject, args);
	}
	void flipLabelBack()
	{
		Hashtable args = new Hashtable();
		args["time"] = 0.4f;
		args["x"] = 0f;
		args["islocal"] = true;
		args["easetype"] = iTween.EaseType.linear;
		iTween.RotateTo(mNameObject, args);
	}

	/// <summary>
	/// Skipped when no friend is left to show.
	/// </summary>
	void challengePanelAnimation()
	{
		if(mValue >= 0)
		{
			mChallengePanel.SetActive(true);
			Vector3 startScale = new Vector3(0f, 1f, 1f);
			mChallengePanel.transform.localScale = startScale;

			Hashtable args = new Hashtable();
			args["from"] = 0;
			args["to"] = 1;
			args["time"] = 0.8f;
			args["onUpdate"] = "MoveAndScalePanel";
			args["onUpdatetarget"] = this.gameObject;
			iTween.ValueTo(mChallengePanel, args);
		}
	}
	
	/// <summary>
	/// Fades the cell's UIWidget alpha from 1 to 0; the completion handler reports to the callback
	/// and deactivates the cell.
	/// </summary>
	void disappearAnimation()
	{
		setChallengePanelVisibility(false);

		Hashtable args = new Hashtable();
		args["from"] = 1;
		args["to"] = 0;
		args["oncomplete"] = "disappearAnimationCompleted";
		args["oncompletetarget"] = this.gameObject;
		args["onUpdate"] = "disappearAnimationUpdate";
		args["onUpdatetarget"] = this.gameObject;

		iTween.ValueTo(this.gameObject, args);
	}

	void disappearAnimationUpdate(float val)
	{
		gameObject.GetComponent<UIWidget>().alpha = val;
	}

	void disappearAnimationCompleted()
	{
		if(mCallBack != null)
		{
			mCallBack.Invoke(null);
		}
		// Restores full alpha so the cell is visible the next time it is activated.
		gameObject.GetComponent<UIWidget>().alpha = 1;
		gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// True when the score equals or exceeds the shown friend's score.
	/// </summary>
	public bool overTookAFriend(int score)
	{
		if(mScore - score > 0)
			return false;
		else
			return true;
	}
	
	
	/// <summary>
	/// Value goes from 0 to 1: the panel moves from x 0 to x -100 while its width scale grows from
	/// 0 to 1.
	/// </summary>
	void MoveAndScalePanel(float value)
	{
		Vector3 ChallengePanelPos12 = new Vector3(0f, 0, 0f);
		ChallengePanelPos12.x = 0f - 100f * value;
		mChallengePanel.transform.localPosition = ChallengePanelPos12;
		
		Vector3 ChallengePanelPosScale = new Vector3(1f,1f,1f);
		ChallengePanelPosScale.x = value;
		mChallengePanel.transform.localScale = ChallengePanelPosScale;
	}
	
	/// <summary>
	/// ScaleFrom grows the cell from zero to its current scale, and the challenge panel appears
	/// only after that finishes.
	/// </summary>
	void ZoomThePic()
	{
		gameObject.SetActive(true);
		mChallengePanel.SetActive(false);
		
		Hashtable args = new Hashtable();
		args["x"] = 0.0f;
		args["y"] = 0f;
		args["z"] = 0f;
		args["time"] = 0.8f;
		args["oncomplete"] = "challengePanelAnimation";
		args["oncompletetarget"] = this.gameObject;
		iTween.ScaleFrom(this.gameObject, args);
	}
	
	/// <summary>
	/// The picture turns 180 degrees about x; flipAnimeComplete swaps in the next friend and resets
	/// the rotation.
	/// </summary>
	void flipThePicture()
	{
		Hashtable args = new Hashtable();
		args["time"] = 0.8f;
		args["x"] = 180f;
		args["oncomplete"] = "flipAnimeComplete";
		args["oncompletetarget"] = this.gameObject;
		args["islocal"] = true;
		args["easetype"] = iTween.EaseType.linear;
		iTween.RotateTo(mPictureObject, args);
		
		flipTheLabel();
	}

	void setScore(int score)
	{
		currentDisplay = score;
		mScoreObject.GetComponent<UILabel>().text = currentDisplay.ToString();
	}
	
	
	/// <summary>
	/// Both child labels get the same text; UIElementsOrientation decides which one is visible for
	/// the board orientation.
	/// </summary>
	void setName(string name, bool val = true)
	{
		setChallengePanelVisibility(val);

		string text = "[b]Challenge[/b]\nOvertake [b]{0}[/b]";
		text = string.Format(text, name);

		mNameObject.transform.GetChild (0).GetComponent<UILabel> ().text = text;
		mNameObject.transform.GetChild (1).GetComponent<UILabel> ().text = text;
	}

	/// <summary>
	/// Rotates the container and picture by the inversion angle around z, and shows the second
	/// label only on an inverted board.
	/// </summary>
	public void UIElementsOrientation()
	{
		float Angle = CIGameManager.Instance().getAngleOfInversion();
		Vector3 EulerValues = new Vector3(0, 0, Angle);
		mContainerPanel.transform.localEulerAngles = EulerValues;
		mPictureObject.transform.localEulerAngles = EulerValues;
		if(CIGameManager.Instance().isInvertedBoard())
		{
			mNameObject.transform.GetChild (1).gameObject.SetActive (true);
			mNameObject.transform.GetChild (0).gameObject.SetActive (false);
		}
		else
		{
			mNameObject.transform.GetChild (0).gameObject.SetActive (true);
			mNameObject.transform.GetChild (1).gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The crown appears only for rank "1".
	/// </summary>
	void setRank(string rank)
	{
		if(rank == "1")
		{
			mCrownObject.SetActive(true);
		}else
		{
			mCrownObject.SetActive(false);
		}

		mRankObject.GetComponent<UILabel>().text = rank;
	}
	
	/// <summary>
	/// Moves one place up the list after each flip; when no entry is left, it shows the player as
	/// rank 1 and fades the cell out.
	/// </summary>
	void flipAnimeComplete()
	{
		mValue--;
		if(mValue >= 0)
		{
			Dictionary<string,object> mDictionary = (Dictionary<string,object>)mFriendsDetailsList[mValue];
			
			int xScore = Convert.ToInt32(mDictionary["score"]);
			int scoreDifference = xScore - mCurrentPlayerScore;

			// Example: list [900, 500] with player score 950; index 0 (900) is also passed, so the
			// recursion reaches -1 and the player is shown as first.
			if (scoreDifference <= 0) {
					flipAnimeComplete();
			} else {
					mScore = Convert.ToInt32(mDictionary["score"]);
					setScore(xScore);

					string userName = mDictionary["name"] as string;
					string[] name_strings = userName.Split ();
					if (null != name_strings && name_strings.Length > 0) {
							userName = name_strings [0];
					}

					setName(userName);
					setRank ((mValue + 1).ToString ());
			
					mFriendId = mDictionary ["fbid"].ToString ();
					setProfilePic (mFriendId);
				animationCompleted();
			}
		}
		else
		{
			disappearAnimation();
			mScore = CIGamePlayer.Instance().mTotalScore;
			setScore(CIGamePlayer.Instance().mTotalScore);
			string userName =FacebookInterface.SharedInstance().getCurrentUser().m_firstName;
			
			string[] name_strings=userName.Split();
			
			if(null!=name_strings && name_strings.Length>0)
			{
				userName=name_strings[0];
			}
			// A first name of zero or one character is replaced by "Me".
			if(userName.Length <= 1)
			{
				userName = "Me";
			}
			setName(userName, false);
			setRank("1");
			
			mFriendId = FacebookInterface.SharedInstance().getCurrentUser().m_id;
			setProfilePic(mFriendId);
		}
		// Resets the picture from its 180-degree flip so the new face appears upright.
		mPictureObject.transform.localRotation = Quaternion.identity;
	}
}
