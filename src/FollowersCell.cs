/*
 * Drives one row of the followers leaderboard for a Facebook id. setFollowersStatus picks a status
 * by comparing the id with the player's stored id, Facebook friends, bot ids, the current
 * followers list and the follower limit. updateFollowerUI turns that status into which icon is
 * shown. OnFollowerCellClick flips the status and forwards follow or unfollow requests to the
 * FollowersLeaderBoardController passed to setFollowersLeaderBoard. That controller must therefore
 * be set before a row in a follow state is clicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;

/// <summary>
/// kMySelf shows neither icon, kNone shows only the Facebook icon, and kLimitReached looks the same
/// as kFollow.
/// </summary>
public enum FollowerCellStatus { kNone, kFollow, kUnFollow, kLimitReached, kMySelf }
public class FollowersCell : MonoBehaviour {
	private FollowerCellStatus mStatus;
	private string mFbId;
	private string mFirstName;
	public GameObject mCheckBox;
	public GameObject mFacebookIcon;
	public AudioClip mFollowSFX;
	public AudioClip mUnFollowSFX;
	private FollowersLeaderBoardController mFollowersLeaderboard;
	public void setFollowersLeaderBoard(FollowersLeaderBoardController b){
		mFollowersLeaderboard = b;
	}
	public FollowerCellStatus getFollowersCellStatus(){
		return mStatus;
	}
	public void changeStatus(FollowerCellStatus status){
		mStatus = status;
	}
	/// <summary>
	/// The checks run in order: self (an id under 4 characters or equal to "PlayerFbId"), then
	/// friend or bot, then already followed, then the limit. follower_status does not change the
	/// result, because both last branches choose kFollow or kLimitReached the same way: with a
	/// limit of 10, 9 followers gives kFollow and 10 gives kLimitReached.
	/// </summary>
	public void setFollowersStatus(string fid,string name, int follower_status){
		mFbId = fid;
		mFirstName = name;
		bool bIsFriend = FacebookInterface.SharedInstance().isFbFriend(fid);
		// Check the fbid
		if(fid.Length <4 || PlayerPrefs.GetString("PlayerFbId", "Invalid") == fid){
			// Set status
			mStatus = FollowerCellStatus.kMySelf;
		}else if(bIsFriend||CIUtilities.isBotId(fid)){
			// Friends and bots are taken off the followers list and shown with the Facebook icon
			// instead.
			FollowersManager.SharedInstance().unFollowFid(mFbId, name);
			mStatus = FollowerCellStatus.kNone;
		}else if(FollowersManager.SharedInstance().isAlreadyInFollwersList(fid)){
			mStatus = FollowerCellStatus.kUnFollow;
		}else if(follower_status == 0){
			int followers_limit = Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLimit();
			if(followers_limit > FollowersManager.SharedInstance().getTotalNumberOfFollowers()){
				mStatus = FollowerCellStatus.kFollow;
			}else{
				mStatus = FollowerCellStatus.kLimitReached;
			}
			FollowersManager.SharedInstance().unFollowFid(mFbId, name);
		}
		else{
			int followers_limit = Zalretra.GamePlayer.CIGamePlayer.Instance().getFollowersLimit();
			if(followers_limit > FollowersManager.SharedInstance().getTotalNumberOfFollowers()){
				mStatus = FollowerCellStatus.kFollow;
			}else{
				mStatus = FollowerCellStatus.kLimitReached;
			}
			FollowersManager.SharedInstance().unFollowFid(mFbId, name);
		}
		updateFollowerUI();
	}
	/// <summary>
	/// Shows the unfollowed checkbox without changing mStatus. animateCheckBox then switches to
	/// "following_icon" and scales the checkbox from 2.5x back to its current size over 0.6 s.
	/// </summary>
	public void setFirstFollowerCheckBoxForAnimation() {
		mCheckBox.SetActive(true);
		mFacebookIcon.SetActive(false);
		mCheckBox.GetComponent<UISprite>().spriteName = "follow_icon";
	}
	public void animateCheckBox() {
		CIMainController.Instance().playClickSound();
		mCheckBox.GetComponent<UISprite>().spriteName = "following_icon";
		Hashtable hash = new Hashtable();
		hash["x"]=2.5f;
		hash["y"]=2.5f;
		hash["time"]=0.6f;
		hash["easetype"]=iTween.EaseType.easeInOutExpo;
		iTween.ScaleFrom(mCheckBox,hash);
	}
	public void updateFollowerUI(){
		switch (mStatus) {
			case FollowerCellStatus.kNone:
				mCheckBox.SetActive(false);
				mFacebookIcon.SetActive(true);
				break;
			case FollowerCellStatus.kFollow:
				mCheckBox.SetActive(true);
				mFacebookIcon.SetActive(false);
				mCheckBox.GetComponent<UISprite>().spriteName = "follow_icon";
				break;
			case FollowerCellStatus.kUnFollow:
				mCheckBox.SetActive(true);
				mFacebookIcon.SetActive(false);
				mCheckBox.GetComponent<UISprite>().spriteName = "following_icon";
				break;
		case FollowerCellStatus.kLimitReached:
				mCheckBox.SetActive(true);
				mFacebookIcon.SetActive(false);
				mCheckBox.GetComponent<UISprite>().spriteName = "follow_icon";
				break;
			case FollowerCellStatus.kMySelf:
				mCheckBox.SetActive(false);
				mFacebookIcon.SetActive(false);
				break;
		}
	}

    /// <summary>
    /// Walks six parents up, through the page, grid and scroll view, to find a
    /// CILevelBeginController and call OnPanelClick. It depends on that exact hierarchy depth; if
    /// the component is missing at that level, nothing happens.
    /// </summary>
    private void hideFollowTip() {
        GameObject parent = this.gameObject.transform.parent.gameObject;
        if (parent != null) {
            GameObject FollowerPageGameObject = parent.transform.parent.gameObject;
            if(FollowerPageGameObject!=null){
                GameObject page1 = FollowerPageGameObject.transform.parent.gameObject;
                if(page1!=null){
                    GameObject grid = page1.transform.parent.gameObject;
                    if(grid!=null){
                        GameObject scrollview = grid.transform.parent.gameObject;
                        if(scrollview!=null){
                            GameObject levelbegincontroller = scrollview.transform.parent.gameObject;
                            if(levelbegincontroller!=null) {
                                if(levelbegincontroller.GetComponent<CILevelBeginController>()!=null){
                                    levelbegincontroller.GetComponent<CILevelBeginController>().OnPanelClick();
                                }
                            }
                        }
                    }
                }
            }
        }
    } 

	/// <summary>
	/// kFollow becomes kUnFollow with a follow request, and kUnFollow becomes kFollow with an
	/// unfollow request. kLimitReached keeps its status but still sends a follow request. kNone and
	/// kMySelf do nothing. updateFollowerUI is not called here.
	/// </summary>
	public void OnFollowerCellClick() {
		
		switch (mStatus) {
			case FollowerCellStatus.kNone:
				break;
			case FollowerCellStatus.kFollow:
                hideFollowTip();
				mStatus = FollowerCellStatus.kUnFollow;
				CIUtilities.PlaySound(mFollowSFX);
                // Logs before followFid runs, so the count in the key is read before this follow
                // is passed on.
                LogFollowEvent();
				mFollowersLeaderboard.followFid(mFbId, mFirstName);
				break;
			case FollowerCellStatus.kUnFollow:
				mStatus = FollowerCellStatus.kFollow;
				CIUtilities.PlaySound(mUnFollowSFX);
                LogUnFollowEvent();
				mFollowersLeaderboard.unFollowFid(mFbId);
				break;
		case FollowerCellStatus.kLimitReached:
				CIUtilities.PlaySound(mFollowSFX);
				mFollowersLeaderboard.followFid(mFbId, mFirstName);
				break;
		}
	}
    /// <summary>
    /// Builds the key "Follow_" plus the follower total: 3 followers at level 12 gives "Follow_3" :
    /// "Level012". With 0 followers the dictionary is still cleared, but no event is logged.
    /// </summary>
    private void LogFollowEvent() {
        FlurryInterface pFlurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> FlurryDict = pFlurryInterface.FlurryDict;

        FlurryDict.Clear();
        string followKey = "Follow_";
        
        int numberOfFollowers = FollowersManager.SharedInstance().getTotalNumberOfFollowers();

        if(numberOfFollowers>0){
            followKey += numberOfFollowers.ToString();
            string levelValue = "Level" +  Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel.ToString("000");
            FlurryDict.Add(followKey,levelValue);

            pFlurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFollowing, false);
        }
    }

    /// <summary>
    /// Always logs the fixed key "UnFollow" with the current level, for example "Level012".
    /// </summary>
    private void LogUnFollowEvent() {
        FlurryInterface pFlurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> FlurryDict = pFlurryInterface.FlurryDict;

        FlurryDict.Clear();

        string followKey = "UnFollow";
        string levelValue = "Level" +  Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel.ToString("000");
        FlurryDict.Add(followKey,levelValue);

        pFlurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kUnFollowing, false);
    }
}
