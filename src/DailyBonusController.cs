/*
 * Runs a daily-bonus dialog that checks with the server, shows a five-slot day streak on two
 * stacked circles, animates today's slot filling in and credits bolts when the player collects.
 * Show resets the UI and passes updateLabelsBasedOnServerResponse as the callback to
 * PowerupManager.checkForDailyBonus. That callback reads the PlayerPrefs keys
 * "app_launch_consecutive_days" and "daily_bonus_claimed", draws both circles and, when the bonus
 * is unclaimed, starts an animation chain. The chain runs from method to method through iTween
 * "oncomplete" names. claimDailyBonus credits "cash_balance" and plays a bolt animation ending in
 * closeAction, whose close tween calls Dismiss by name. Awake stores the instance in a static
 * field, and a static event reports when the dialog opens and closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;
using Zalretra.GameEngine;
using Zalretra.ResolutionSwitchController;
using Zalretra.Utilities;

public class DailyBonusController : MonoBehaviour {
	
	public UILabel mHeaderLabel;
    public UILabel mDescriptionLabel;
    public UILabel mButtonLabel;

    public GameObject m_dialogWidget;
    public UISprite m_dialogBackground;
	public GameObject mForeGroundCircle;
	public GameObject mBackGroundCircle;
	public UIButton mAcceptButton;
    
    /// <summary>
    /// Day slots taken from the circles for the grow animation; the old pieces stay null when there
    /// is no earlier slot to shrink first.
    /// </summary>
    private GameObject mCurrentBackGroundPiece;
    private GameObject mCurrentForeGroundPiece;
    private GameObject mOldBackGroundPiece;
    private GameObject mOldForeGroundPiece;
    public GameObject mNetworkingLabel;
    public GameObject mBonusCreditingUI;
    public ActivityIndicator mActivityIndicator;
    public GameObject mBoltOnBUtton;
    public GameObject mBoltCountOnButton;
    public AudioClip mBonusAnimSFX;
    public GameObject mBoltStoreInfo;

    /// <summary>
    /// Raised with true by Show and with false by Dismiss, through NotifyVisibilityChange.
    /// </summary>
    public delegate void dailyBonusDialogVisibilityChanged(bool isVisible);
    /// <summary>
    /// Set in Show, cleared in Dismiss and read by isActive.
    /// </summary>
    private bool mActive = false;


    public static event dailyBonusDialogVisibilityChanged DailyBonusDialogVisibilityChanged;
	/// <summary>
	/// Written by Awake, so the most recent Awake wins, and it stays null until one has run.
	/// </summary>
	private static DailyBonusController s_globalRef = null;

    /// <summary>
    /// Invoked by name 0.4 s after an unclaimed response. It maps the streak to circle children:
    /// day 1 takes child 0 with no old piece, day 3 takes child 2 with child 1 as old, and day 6 or
    /// more takes child 4 with no old piece, so long streaks only grow the fifth slot. A streak of
    /// 0 returns before any animation starts.
    /// </summary>
    void intializeSpritesBeforeAnimation() {
        int current = PlayerPrefs.GetInt("app_launch_consecutive_days", 0);
        if(current==0)
            return;
        else if(current==1) {
            mCurrentBackGroundPiece = mBackGroundCircle.transform.GetChild(0).gameObject;
            mCurrentForeGroundPiece = mForeGroundCircle.transform.GetChild(0).gameObject;
            mOldBackGroundPiece = null;
            mOldForeGroundPiece = null;
        }
        else if(current>5) {
            // Index 4 assumes each circle has at least five children; both update methods make the
            // same assumption.
            mCurrentBackGroundPiece = mBackGroundCircle.transform.GetChild(4).gameObject;
            mCurrentForeGroundPiece = mForeGroundCircle.transform.GetChild(4).gameObject;
            mOldBackGroundPiece = null;
            mOldForeGroundPiece = null;
        } else {
            mCurrentBackGroundPiece = mBackGroundCircle.transform.GetChild(current-1).gameObject;
            mCurrentForeGroundPiece = mForeGroundCircle.transform.GetChild(current-1).gameObject;
            mOldBackGroundPiece = mBackGroundCircle.transform.GetChild(current-2).gameObject;
            mOldForeGroundPiece = mForeGroundCircle.transform.GetChild(current-2).gameObject;
        }
        updateOldBackGroundPiece();
        scaleOutOldForeGroundPiece();
    }

    void updateOldBackGroundPiece() {
    }

    /// <summary>
    /// The old piece is set to full size and the current piece to zero, and both are turned on. The
    /// old piece then shrinks over 0.8 s before the current one grows; without an old piece, the
    /// grow step starts at once.
    /// </summary>
    void scaleOutOldForeGroundPiece() {
        if(mOldForeGroundPiece!=null) {
            mOldForeGroundPiece.transform.localScale = new Vector3(1,1,1);
            mOldForeGroundPiece.SetActive(true);
        }
        if(mCurrentForeGroundPiece != null) {
            mCurrentForeGroundPiece.transform.localScale = new Vector3(0,0,0);
            mCurrentForeGroundPiece.SetActive(true);
        }
        if(mOldForeGroundPiece!=null) {
            CIUtilities.PlaySound(mBonusAnimSFX);
            Hashtable hash = new Hashtable();
            hash["time"] = 0.8f;
            // iTween calls this method name on oncompletetarget, so renaming the target method
            // breaks the chain without any compile error.
            hash["oncomplete"] = "scaleUpCurrentForeGroundPiece"; 
            hash["oncompletetarget"] = this.gameObject;
            hash["x"]=0.0f;
            hash["y"]=0.0f;
            iTween.ScaleTo(mOldForeGroundPiece,hash);
        } else {
            scaleUpCurrentForeGroundPiece();
        }
    }

    /// <summary>
    /// Grows the current slot from zero to full width and height over 0.8 s, then continues to
    /// finalizeSpritesAfterAnimation. If there is no current piece, it moves straight to that last
    /// step.
    /// </summary>
    void scaleUpCurrentForeGroundPiece() {
        if(mCurrentForeGroundPiece != null) {
            int current = PlayerPrefs.GetInt("app_launch_consecutive_days", 0);
            CIUtilities.PlaySound(mBonusAnimSFX);
            // Only x and y are tweened, so z is set to 1 here and keeps that value.
            mCurrentForeGroundPiece.transform.localScale = new Vector3(0,0,1);
            Hashtable hash = new Hashtable();
            hash["time"] = 0.8f;
            hash["oncomplete"] = "finalizeSpritesAfterAnimation"; 
            hash["oncompletetarget"] = this.gameObject;
            hash["x"]=1.0f;
            hash["y"]=1.0f;
            iTween.ScaleTo(mCurrentForeGroundPiece,hash);
        } else {
            finalizeSpritesAfterAnimation();
        }
    }

    void finalizeSpritesAfterAnimation() {
    }

	/// <summary>
	/// Returns the instance stored by the latest Awake, or null before any Awake has run.
	/// </summary>
	public static DailyBonusController SharedInstance()
	{
		return s_globalRef;
	}

    /// <summary>
    /// The null check is needed because raising an event that has no subscribers throws a
    /// NullReferenceException.
    /// </summary>
    private void NotifyVisibilityChange(bool isVisible)
    {
        if (DailyBonusDialogVisibilityChanged != null)
        {
            DailyBonusDialogVisibilityChanged(isVisible);
        }
    }

	void Awake()
	{
		s_globalRef = this;
	}

	/// <summary>
	/// Server callback, where val is true on success. Stopping the spinner comes first so both
	/// branches leave it stopped.
	/// </summary>
	void updateLabelsBasedOnServerResponse(bool val){
        mActivityIndicator.StopAnimating();
        if(val) {
            mBonusCreditingUI.SetActive(true);
            mNetworkingLabel.SetActive(false);

    		int current = PlayerPrefs.GetInt("app_launch_consecutive_days", 0);
            mDescriptionLabel.text = CILocalizationManager.Instance().Get("daily_bonus_desc");

            // A missing "daily_bonus_claimed" key reads as 1, so it counts as claimed.
            bool bonusClaimed = PlayerPrefs.GetInt("daily_bonus_claimed",1) == 0?false:true;
            if(bonusClaimed) {
			    updateForeGroundCircle(current);
			    updateBackGroundCircle(current);
            } else {
                updateForeGroundCircle(current-1);
                updateBackGroundCircle(current-1);
                Invoke("intializeSpritesBeforeAnimation",0.4f);
            }	

            if(bonusClaimed) {
                mDescriptionLabel.text = CILocalizationManager.Instance().Get("daily_bonus_desc_claimed");
                mBoltOnBUtton.SetActive(false);
                setWhiteColorForButton();
                mAcceptButton.gameObject.SetActive(true);
            } else {
                // A looping ping-pong wobble on the collect button; Show stops it and resets the
                // rotation before the dialog is reused.
                iTween.PunchRotation(mAcceptButton.gameObject,iTween.Hash("z",5,"time",1.5,"looptype","pingPong","delay",0.2f));
                mBoltOnBUtton.SetActive(true);
                setGreenColorForButton();
                // Shows the same amount that claimDailyBonus will credit for this streak day.
                int boltCount = getDailyBonusBoltCountForDay(PlayerPrefs.GetInt("app_launch_consecutive_days", 0));
                mBoltCountOnButton.GetComponent<UILabel>().text= boltCount.ToString();

			    mAcceptButton.enabled = true;
			    mAcceptButton.isEnabled = true;
			    mAcceptButton.state = UIButtonColor.State.Normal;
            }
            
        } else {
            // On failure, the crediting area is hidden and only a plain "ok" button is shown.
            mNetworkingLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("daily_bonus_connection_failed");
            mNetworkingLabel.SetActive(true);
            mBonusCreditingUI.SetActive(false);
            mBoltOnBUtton.SetActive(false);
            setWhiteColorForButton();
            mAcceptButton.gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Green "collect" style, with a darker green for the hover and pressed states, plus the bolt
    /// store info. It also makes the accept button visible.
    /// </summary>
    void setGreenColorForButton() {
        mAcceptButton.gameObject.SetActive(true);
        
        Color ColorOnButton = new Color(85/255.0f,166/255.0f,22/255.0f);
        Color ColorOnButtonDimmmed = new Color(58/255.0f,112/255.0f,13/255.0f);
        mAcceptButton.defaultColor = ColorOnButton;
        mAcceptButton.hover = ColorOnButtonDimmmed;
        mAcceptButton.pressed= ColorOnButtonDimmmed;

        mButtonLabel.text = CILocalizationManager.Instance().Get("collect");
        mButtonLabel.color = Color.white;

        mBoltStoreInfo.SetActive(true);
    }

    /// <summary>
    /// Neutral "ok" style with a black label; it hides the store info and leaves the button's
    /// visibility unchanged.
    /// </summary>
    void setWhiteColorForButton() {
        Color ColorOnButtonDimmmed = new Color(58/255.0f,112/255.0f,13/255.0f);
        mAcceptButton.defaultColor = Color.white;
        mAcceptButton.hover = Color.white;
        mAcceptButton.pressed= Color.white;
        mButtonLabel.text = CILocalizationManager.Instance().Get("ok");
        mButtonLabel.color = Color.black;

        mBoltStoreInfo.SetActive(false);
    }

	/// <summary>
	/// Resets the dialog into a waiting state before the server check. The accept button stays
	/// hidden until updateLabelsBasedOnServerResponse runs, which may be after the open animation.
	/// </summary>
	public void Show() {
        mActive = true;
        // The wobble tween must be stopped before the rotation reset, or it would keep turning the
        // button.
        iTween.Stop(mAcceptButton.gameObject);
        
        mAcceptButton.gameObject.transform.localRotation = Quaternion.identity;
        this.gameObject.GetComponent<boltAnimationOnPurchase>().UpdateBoltNumberLabel();
        this.gameObject.GetComponent<boltAnimationOnPurchase>().resetAnimationObjects();
        NotifyVisibilityChange(true);
		mActivityIndicator.StartAnimating();
        mBonusCreditingUI.SetActive(false);
        
        mNetworkingLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("daily_bonus_fetching");
        mNetworkingLabel.SetActive(true);
        mHeaderLabel.text = CILocalizationManager.Instance().Get("daily_bonus_header");
        mDescriptionLabel.text = CILocalizationManager.Instance().Get(string.Empty);
        mBoltOnBUtton.SetActive(false);
        setWhiteColorForButton();
        mAcceptButton.gameObject.SetActive(false);
        PowerupManager.SharedInstance().checkForDailyBonus(updateLabelsBasedOnServerResponse);

        m_dialogBackground.gameObject.SetActive(true);
        m_dialogWidget.SetActive(true);
        CIGameManager.Instance().animateDialog(this.gameObject, iTween.Hash("x", 0.3, "time", 0.8));
    }
	
	/// <summary>
	/// Child layout of each slot: child 0 is the day label, child 1 is the bolt badge with its
	/// count label at child 1/0/0, and child 2 is the reached marker. With day 0 or less, every
	/// slot is faded to 0.2 and shows its badge. Otherwise, slots with index up to day-1 show the
	/// marker at 0.5 and hide the badge. For day 3, slots 0 to 2 are marked and slots 3 and 4 keep
	/// their badges.
	/// </summary>
	public void updateBackGroundCircle(int day){
		if(day <= 0){
			for(int i = 0; i < mBackGroundCircle.transform.childCount; i++){
				//Set child game object
				GameObject childGameObject = mBackGroundCircle.transform.GetChild(i).gameObject;
                childGameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = getDailyBonusBoltCountForDay(i+1).ToString();
                childGameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day "+(i+1).ToString();
				
				childGameObject.transform.GetChild(1).gameObject.SetActive(true);
                childGameObject.transform.GetChild(0).GetComponent<UILabel>().alpha=0.2f;
                childGameObject.transform.GetChild(1).GetComponent<UISprite>().alpha = 0.2f;
				childGameObject.transform.GetChild(2).gameObject.SetActive(false);
			}
		}else{
            int currentDay = day;
            if(day>5)
                currentDay=5;
            for(int i = 0; i < mBackGroundCircle.transform.childCount; i++){
                GameObject childGameObject = mBackGroundCircle.transform.GetChild(i).gameObject;
                childGameObject.SetActive(true);
                childGameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = getDailyBonusBoltCountForDay(i+1).ToString();
                childGameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day "+(i+1).ToString();
                childGameObject.transform.GetChild(0).GetComponent<UILabel>().alpha=0.2f;
                childGameObject.transform.GetChild(1).GetComponent<UISprite>().alpha = 0.2f;
                // The comparison uses day itself, so any day of 5 or more marks all five slots.
                if(i>day-1){
                    childGameObject.transform.GetChild(1).gameObject.SetActive(true);
                    childGameObject.transform.GetChild(2).gameObject.SetActive(false);
                }else{
                    childGameObject.transform.GetChild(1).gameObject.SetActive(true);
                    childGameObject.transform.GetChild(0).GetComponent<UILabel>().alpha=0.5f;
                    childGameObject.transform.GetChild(1).gameObject.SetActive(false);
                    childGameObject.transform.GetChild(2).gameObject.GetComponent<UISprite>().alpha = 0.5f;
                    childGameObject.transform.GetChild(2).gameObject.SetActive(true);
                }
            }
        }
		// The fifth slot stands for every streak beyond five, so its label is overwritten after
		// the loop.
		mBackGroundCircle.transform.GetChild(4).gameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day 5+";
	}

    /// <summary>
    /// Clears the shared dictionary on the FlurryInterface singleton, then adds one key for the
    /// streak bucket. Day 3 at level 7 gives "Day_3_Bonus" : "Level007", and day 8 gives
    /// "Day_5+_Bonus".
    /// </summary>
    private void LogDailyBonusClaimEvent() {
        FlurryInterface pFlurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> FlurryDict = pFlurryInterface.FlurryDict;

        FlurryDict.Clear();
        string dayKey;
        int current = PlayerPrefs.GetInt("app_launch_consecutive_days", 0);
        if(current>5) {
            dayKey = "Day_5+_Bonus";
        } else {
            dayKey = "Day_"+current.ToString()+"_Bonus";
        }

        string levelValue = "Level" +  CIGamePlayer.Instance().mCurrentLevel.ToString("000");
        FlurryDict.Add(dayKey,levelValue);

        pFlurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Daily_Bonus, false);
    }

	/// <summary>
	/// With day 0 or less, every piece is hidden. Otherwise the day is clamped to 5 and only slot
	/// day-1 is shown, so day 7 shows slot 4. The scale is reset to 1 in both cases, which clears
	/// any zero scale left by an earlier animation.
	/// </summary>
	public void updateForeGroundCircle(int day){
		if(day <= 0){
			for(int i = 0; i < mForeGroundCircle.transform.childCount; i++){
				//Set child game object
				GameObject childGameObject = mForeGroundCircle.transform.GetChild(i).gameObject;
                childGameObject.SetActive(false);
				childGameObject.transform.localScale = new Vector3(1,1,1);
                childGameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day "+(i+1).ToString();
                childGameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = getDailyBonusBoltCountForDay(i+1).ToString();
			}
		}else{
            if(day>5)
                day=5;
			for(int i = 0; i < mForeGroundCircle.transform.childCount; i++){
				//Set child game object
				GameObject childGameObject = mForeGroundCircle.transform.GetChild(i).gameObject;
                childGameObject.transform.localScale = new Vector3(1,1,1);
				if(i==day-1) {
                    childGameObject.SetActive(true);
                    childGameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day "+(i+1).ToString();
                    childGameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = getDailyBonusBoltCountForDay(i+1).ToString();
                    childGameObject.transform.GetChild(1).gameObject.SetActive(true);
                }
				else {
                    childGameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day "+(i+1).ToString();
                    childGameObject.transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<UILabel>().text = getDailyBonusBoltCountForDay(i+1).ToString();
                    childGameObject.SetActive(false);
                }
			}
		}
		mForeGroundCircle.transform.GetChild(4).gameObject.transform.GetChild(0).GetComponent<UILabel>().text = "Day 5+";
	}
	
	public bool isActive() {
		return mActive;
	}

	/// <summary>
	/// The close tween calls Dismiss by name on this object once the dialog has animated out.
	/// </summary>
	public void closeAction() {
        CIMainController.Instance().playClickSound();
        CIGameManager.Instance().animateCloseDialog(this.gameObject, iTween.Hash("oncomplete", "Dismiss", "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// Undoes the open state: it clears mActive, reports the dialog as hidden, restores the blurred
	/// background depth and clears the player's animating flag.
	/// </summary>
	private void Dismiss() {
        mActive = false;
        CIResolutionSwitchController.SharedInstance().loadUnloadDailyBonusAtlas(true);
        m_dialogBackground.gameObject.SetActive(false);
        NotifyVisibilityChange(false);
        m_dialogWidget.SetActive(false);
        CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
        CIGamePlayer.Instance().setAnimating(false);
	}

    /// <summary>
    /// The day is 1-based into the "daily_bonus_list" setting, and days past the end use the last
    /// entry: with [5,10,15], day 2 gives 10 and day 7 gives 15. Day 0 or less gives 0. Any
    /// exception, such as a missing key, a wrong type or an empty list, is caught, logged and gives
    /// 0.
    /// </summary>
    int getDailyBonusBoltCountForDay(int day) {
        int boltCount = 0;
        if(day>0){
	        try {
		        List<object> mDailyBonusBoltCount =(List<object>) CIGameEngine.Instance().mGameSettings["daily_bonus_list"];
                if(day>=mDailyBonusBoltCount.Count)
                    boltCount = Convert.ToInt32(mDailyBonusBoltCount[mDailyBonusBoltCount.Count-1]);
                else
                    boltCount = Convert.ToInt32(mDailyBonusBoltCount[day-1]);
	        } catch {
	            DebugUtility.Log("Daily bonus Key doesn't exist");
	        }
        }
        return boltCount;
    }

	/// <summary>
	/// Credits only when the count is positive and the claimed flag is 0. Otherwise the same button
	/// just closes the dialog, which is how it works as "ok". The event is logged and the balance
	/// is raised before the claimed flag is set, and the bolt animation calls closeAction when it
	/// ends.
	/// </summary>
	public void claimDailyBonus() {
        CIMainController.Instance().playClickSound();
        int boltCount =getDailyBonusBoltCountForDay(PlayerPrefs.GetInt("app_launch_consecutive_days", 0));
        int bonusClaimed = PlayerPrefs.GetInt("daily_bonus_claimed",1);
        if(boltCount>0 && bonusClaimed==0) {
            LogDailyBonusClaimEvent();
            int cur_bucks = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            CIGamePlayer.Instance().SetIntInProgress("cash_balance", cur_bucks+boltCount);

            PowerupManager.SharedInstance().setDailyBonusClaimedvalue(true);
            this.gameObject.GetComponent<boltAnimationOnPurchase>().animateBoltCount(closeAction);
        } else {
            closeAction();
        }
	}
}
