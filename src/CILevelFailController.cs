/*
 * Runs the screen shown when a level is failed. levelFailAction fills it in: level number, target
 * score, tile and glaze objectives with met or missed marks, a failure reason and one tip. It then
 * shows the widgets and logs analytics events. The retry and close buttons both go through
 * displayNotificationAlert, which may first show a push-notification or board-rotation prompt and
 * then calls the given continuation. Retry checks the remaining lives and, with none left, goes to
 * a one-time free-life gift or to the out-of-lives screen; otherwise it restarts the level. The
 * order of steps depends on iTween completion callbacks and Invoke, both of which name methods by
 * string, and on the player's shared animating flag, which makes the button handlers ignore clicks
 * while it is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;
using Zalretra.ResolutionSwitchController;

/// <summary>
/// Takes the AlertCloseStatus that an alert reports when it closes; the alert-close handlers in
/// this class (inviteBonusCompleted, giftLifeAlertCompleted, outOfLifeAlert, showFbBonusComplete)
/// have this same shape.
/// </summary>
public delegate void AlertDelegate(AlertCloseStatus closeStatus);

/// <summary>
/// Controller for the level-failed dialog. It is a MonoBehaviour, so iTween "oncomplete" messages
/// and Invoke calls must name its methods exactly, with gameObject as the target.
/// </summary>
public class CILevelFailController : MonoBehaviour
{
	
	/// <summary>
	/// Scene references set in the Inspector. Nothing here checks them for null, so every one must
	/// be assigned for the code paths that use it.
	/// </summary>
	public GameObject mLevelFailReasonGraphic = null;
	public GameObject mLevelFailReasonLabel = null;
	public GameObject mLevelNumberLabel = null;
	public GameObject mScoreObject = null;
	public GameObject mLevelFailureContainer = null;
	public GameObject mObjectivePanel = null;
	public GameObject mGameScreenObject = null;
	public GameObject mLevelFailObject = null;
	public GameObject mRetryButton = null;
	public UISprite mBackground = null;
	public GameObject mFailureTipLabel = null;
	public GameObject mFailurePanel = null;
	/// <summary>
	/// The life display. Its second child (GetChild(1)) must carry a UISprite, because its
	/// fillAmount is passed to CILifeUpdater.updateLifeSprites each time the lives are redrawn.
	/// </summary>
	public GameObject mLifeUpdater = null;
	public GameObject mObjective1 = null;
	public GameObject mObjective2 = null;
	public GameObject mObjective3 = null;
	public GameObject mTickMarkScore = null;
	public GameObject mTickMarkObjective1 = null;
	public GameObject mTickMarkObjective2 = null;
	public GameObject mTickMarkObjective3 = null;
	public GameObject mLevelMapObject = null;
	public GameObject mLoginTipContainer = null;
	public GameObject mLoginTip = null;
	public GameObject mLoginButton = null;
    public GameObject mPushNotificationPanel = null;
    public GameObject mRotateBoardUI = null;

	/// <summary>
	/// Played when the first-time free-life alert is shown; it is the only alert in this class
	/// given a sound.
	/// </summary>
	public AudioClip mAlertSound = null;
	/// <summary>
	/// Its mScale is read in Awake; a value above 1 moves the invite widgets into a different
	/// layout.
	/// </summary>
	public UIRootAdjustment mRoot = null;
	public GameObject mInviteFriendsContainer = null;
	public GameObject mInviteLabel = null;
	public GameObject mInviteButton = null;
	/// <summary>
	/// Supplies the friends' high-score list for the current level, which decides whether the
	/// invite-friends panel appears.
	/// </summary>
	public LevelBeginLeaderBoardController m_levelBeginLeaderboard = null;
	
	/// <summary>
	/// The steps of the staged reveal. The order the steps run in is set by the transitions inside
	/// postLevelFailAnimation, not by the order they are declared in: LevelNumber, LifeUpdater,
	/// LevelFailReason, ObjectivePanel, Objectives, RetryButton, FailureTips, then All.
	/// </summary>
	enum LevelFailAnimStates
	{
		eAnimateLevelNumber,
		eAnimateFailureTips,
		eAnimateLevelFailReason,
		eAnimateLifeUpdater,
		eAnimateObjectivePanel,
		eAnimateObjectives,
		eAnimateRetryButton,
		eAnimateAll
	}
	
    /// <summary>
    /// Says why a push-notification prompt is shown. displayNotificationAlert picks the value and
    /// LogPushNotificationEventToFlurry turns it into the analytics label.
    /// </summary>
    enum PushEventTypes{
        eOutOfLife,
        eFirstLifeLost,
        eLevelNumber
    }

	
	/// <summary>
	/// The next step postLevelFailAnimation will run. eAnimateAll is the final step, which shows
	/// everything at once and clears the animating flag.
	/// </summary>
	private LevelFailAnimStates mAnimState = LevelFailAnimStates.eAnimateAll;
	
    // Use this for initialization
    void Start() 
	{
		// The background sprite name depends on the season, as returned by CIUtilities; it is set
		// once, when the component first starts.
		mBackground.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
    }

	/// <summary>
	/// Runs each time the dialog object is activated. It hides the optional widgets so that nothing
	/// left over from the previous failure shows before levelFailAction decides what to display.
	/// </summary>
	void OnEnable() 
	{
		// Hides the tip panel, the invite panel, all three objective icons and the login tip.
		// levelFailAction and tickMarksEnableLogic turn on again only the ones that apply.
		mFailurePanel.SetActive(false);
		mInviteFriendsContainer.SetActive(false);
		mObjective1.SetActive(false);
		mObjective2.SetActive(false);
		mObjective3.SetActive(false);
		mLoginTipContainer.SetActive(false);
	}
	
	/// <summary>
	/// Unity calls Awake before OnEnable and Start, so these layout offsets are in place before the
	/// first reveal animation.
	/// </summary>
	void Awake()
	{
		Vector3 pos = new Vector3(0,0,0);
		// The invite label and invite container are moved only on roots scaled above 1. The
		// fail-reason label (y = 230) and the life updater (y = 60) are moved on every device.
		if(mRoot.mScale > 1)
		{
			pos = mInviteLabel.transform.localPosition;
			pos.y = 70;
			mInviteLabel.transform.localPosition = pos;
			
			pos = mInviteFriendsContainer.transform.localPosition;
			pos.y = -20;
			mInviteFriendsContainer.transform.localPosition = pos;
		}
		
		pos = mLevelFailReasonLabel.transform.localPosition;
		pos.y = 230;
		mLevelFailReasonLabel.transform.localPosition = pos;
		
		pos = mLifeUpdater.transform.localPosition;
		pos.y = 60;
		mLifeUpdater.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Redraws the hearts every frame while the fail dialog is open and the player reports a
	/// life-count change, so a life regenerating behind the dialog shows up right away.
	/// </summary>
	void Update () 
	{
		if(mLevelFailObject.activeSelf && CIGamePlayer.Instance().updateLifeCount())
		{
			mLifeUpdater.GetComponent<CILifeUpdater>().updateLifeSprites(mLifeUpdater.transform.GetChild(1).GetComponent<UISprite>().fillAmount);
		}
	}
	
	/// <summary>
	/// Entry point for revealing the widgets. It sets the final state first, so this path skips the
	/// step-by-step chain and shows everything in a single call.
	/// </summary>
	private void postLevelFailAction()
	{
		mAnimState = LevelFailAnimStates.eAnimateAll;
		
		postLevelFailAnimation();
	}

	/// <summary>
	/// A state machine driven by a timer. Each case punches one group of widgets, moves mAnimState
	/// to the next step and uses Invoke to call this method again by name after 0.8 s. Renaming the
	/// method would stop the chain.
	/// </summary>
	private void postLevelFailAnimation()
	{
		switch(mAnimState)
		{
		case LevelFailAnimStates.eAnimateLevelNumber:
		{
			mLevelNumberLabel.SetActive(true);
			iTween.PunchScale(mLevelNumberLabel, iTween.Hash("x", 0.6, "time", 0.8));
			
			mAnimState = LevelFailAnimStates.eAnimateLifeUpdater;

			// The 0.8 s delay matches the 0.8 s punch time, so each element finishes before the
			// next one starts.
			Invoke("postLevelFailAnimation", 0.8f);
			
			break;
		}
		
		case LevelFailAnimStates.eAnimateLifeUpdater:
		{
			mLifeUpdater.SetActive(true);
			iTween.PunchScale(mLifeUpdater, iTween.Hash("x", 0.6, "time", 0.8));

			mAnimState = LevelFailAnimStates.eAnimateLevelFailReason;

			Invoke("postLevelFailAnimation", 0.8f);
			
			break;
		}
			
		case LevelFailAnimStates.eAnimateLevelFailReason:
		{
			mLevelFailReasonLabel.SetActive(true);
			iTween.PunchScale(mLevelFailReasonLabel, iTween.Hash("x", 0.6, "time", 0.8));
			iTween.PunchScale(mLevelFailReasonGraphic, iTween.Hash("x", 0.6, "time", 0.8));
			
			mAnimState = LevelFailAnimStates.eAnimateObjectivePanel;

			Invoke("postLevelFailAnimation", 0.8f);
			
			break;
		}
			
		case LevelFailAnimStates.eAnimateObjectivePanel:
		{
			mObjectivePanel.SetActive(true);
			iTween.PunchScale(mObjectivePanel, iTween.Hash("x", 0.6, "time", 0.8));
			
			mAnimState = LevelFailAnimStates.eAnimateObjectives;

			Invoke("postLevelFailAnimation", 0.8f);
			break;
		}
			
		case LevelFailAnimStates.eAnimateObjectives:
		{
			mScoreObject.SetActive(true);
			iTween.PunchScale(mScoreObject, iTween.Hash("x", 0.6, "time", 0.8));
			iTween.PunchScale(mObjective1, iTween.Hash("x", 0.6, "time", 0.8));
			iTween.PunchScale(mObjective2, iTween.Hash("x", 0.6, "time", 0.8));
			iTween.PunchScale(mObjective3, iTween.Hash("x", 0.6, "time", 0.8));
			mAnimState = LevelFailAnimStates.eAnimateRetryButton;

			Invoke("postLevelFailAnimation", 0.8f);
			break;
		}
			
		case LevelFailAnimStates.eAnimateRetryButton:
		{
			mRetryButton.SetActive(true);
			// Stops any running tween and resets the rotation before starting a new looping
			// wobble. Otherwise the ping-pong rotations would stack and the button would drift off
			// its upright angle.
			iTween.Stop(mRetryButton);
			mRetryButton.transform.localRotation = Quaternion.identity;
			iTween.PunchScale(mRetryButton, iTween.Hash("x", 0.6, "time", 0.8));
			iTween.PunchRotation(mRetryButton, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong"));
			
			mAnimState = LevelFailAnimStates.eAnimateFailureTips;

			Invoke("postLevelFailAnimation", 0.8f);
			
			break;
		}
		
		case LevelFailAnimStates.eAnimateFailureTips:
		{
			mLevelFailureContainer.SetActive(true);
			// ScaleFrom starts the tip container at 0.6 of its size and grows it back over 2 s.
			// The next call still comes after 0.8 s, so the final step begins while this grow is
			// still running.
			iTween.ScaleFrom(mLevelFailureContainer, iTween.Hash("x", 0.6, "y", 0.6, "time", 2));
			
			mAnimState = LevelFailAnimStates.eAnimateAll;
			
			Invoke("postLevelFailAnimation", 0.8f);
			
			break;
		}		
		
		// The final state, and also the state postLevelFailAction starts in. It activates every
		// main widget at once, restarts the retry-button wobble after a 0.5 s delay and clears the
		// player's animating flag so the buttons respond.
		case LevelFailAnimStates.eAnimateAll:
		{
			// Calls AddPowerup on the save-me powerup with the arguments 4 and -1, then clears the
			// stored hint friend id.
			PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, -1);
            PowerupManager.SharedInstance().ClearHintFriendId();
			
			mLevelNumberLabel.SetActive(true);
			mLevelFailReasonLabel.SetActive(true);
			mLifeUpdater.SetActive(true);
			mObjectivePanel.SetActive(true);
			mScoreObject.SetActive(true);
			mRetryButton.SetActive(true);
			iTween.Stop(mRetryButton);
			mRetryButton.transform.localRotation = Quaternion.identity;
			iTween.PunchRotation(mRetryButton, iTween.Hash("z", 5, "time", 1.5, "delay", 0.5f, "looptype", "pingPong"));
			
			CIGamePlayer.Instance().setAnimating(false);
			
			// Syncs the heart sprites with the life updater's current fill once the life updater
			// is visible.
			mLifeUpdater.GetComponent<CILifeUpdater>().updateLifeSprites(mLifeUpdater.transform.GetChild(1).GetComponent<UISprite>().fillAmount);
			break;
		}
		}
	}

	public void onPanelClick()
	{
	}

    /// <summary>
    /// Chooses a met or missed mark for the score and for each objective, and sets horizontal
    /// offsets so the visible icons sit together. The layout is picked by the number of tile
    /// objectives (0, 1 or 2) and then changed again if the level also has a glaze objective.
    /// </summary>
    public void tickMarksEnableLogic(){
        // special condition when score is less than the 1 star limit
        if (CIGamePlayer.Instance().mTotalScore >= CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel))
        {
            mTickMarkScore.GetComponent<UISprite>().spriteName = "objective_select";
        }
        else
        {
            mTickMarkScore.GetComponent<UISprite>().spriteName = "objective_cancel";
        }
        // The level data comes from mLevelDetails under the key "level_<n>", for example
        // "level_12". Its "target_tiles" list holds one dictionary per tile objective, each with a
        // required "count".
        Dictionary<string, object> levelDict = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
        List<object> objectiveList = (List<object>)levelDict["target_tiles"];

        // A tile objective counts as met when the required count is no more than what the player
        // collected. For example, a count of 30 with mTargetTiles1 = 32 gives "objective_select".
        // Both outcomes activate the icon; only the mark sprite differs.
        if (objectiveList.Count == 2)
        {
            int tileCount = Convert.ToInt32(((Dictionary<string, object>)objectiveList[0])["count"]);
            if (tileCount <= CIGamePlayer.Instance().mTargetTiles1)
            {
                mTickMarkObjective1.GetComponent<UISprite>().spriteName = "objective_select";
                mObjective1.SetActive(true);
            }
            else
            {
                mTickMarkObjective1.GetComponent<UISprite>().spriteName = "objective_cancel";
                mObjective1.SetActive(true);
            }

            tileCount = Convert.ToInt32(((Dictionary<string, object>)objectiveList[1])["count"]);
            if (tileCount <= CIGamePlayer.Instance().mTargetTiles2)
            {
                mTickMarkObjective2.GetComponent<UISprite>().spriteName = "objective_select";
                mObjective2.SetActive(true);
            }
            else
            {
                mTickMarkObjective2.GetComponent<UISprite>().spriteName = "objective_cancel";
                mObjective2.SetActive(true);
            }
            
            // Layout for two tile objectives: the objective parents sit at x = -100 and x = 0, and
            // the score moves to x = -100.
            Vector3 pos = new Vector3(0, 0, 0);
            pos = mObjective1.transform.parent.gameObject.transform.localPosition;
            pos.x = -100;
            mObjective1.transform.parent.gameObject.transform.localPosition = pos;

            pos = mObjective2.transform.parent.gameObject.transform.localPosition;
            pos.x = 0;
            mObjective2.transform.parent.gameObject.transform.localPosition = pos;

            pos = mScoreObject.transform.localPosition;
            pos.x = -100;
            mScoreObject.transform.localPosition = pos;
        }
        else if (objectiveList.Count == 1)
        {
            // Layout for one tile objective: the score sits at x = -40 and the objective's parent
            // at x = -50.
            Vector3 pos = new Vector3(0, 0, 0);
            pos = mScoreObject.transform.localPosition;
            pos.x = -40;
            mScoreObject.transform.localPosition = pos;

            pos = mObjective1.transform.parent.gameObject.transform.localPosition;
            pos.x = -50;
            mObjective1.transform.parent.gameObject.transform.localPosition = pos;
            
            int tileCount = Convert.ToInt32(((Dictionary<string, object>)objectiveList[0])["count"]);
            if (tileCount <= CIGamePlayer.Instance().mTargetTiles1)
            {
                mTickMarkObjective1.GetComponent<UISprite>().spriteName = "objective_select";
                mObjective1.SetActive(true);
            }
            else
            {
                mTickMarkObjective1.GetComponent<UISprite>().spriteName = "objective_cancel";
                mObjective1.SetActive(true);
            }
        }
        else if (objectiveList.Count == 0)
        {
            // With no tile objectives, the score label alone is centred at x = 0.
            Vector3 pos = new Vector3(0, 0, 0);
            pos = mScoreObject.transform.localPosition;
            pos.x = 0;
            mScoreObject.transform.localPosition = pos;
        }

        // On a glaze level the third objective is met only when numberOfGlazes() returns 0. The
        // positions below then replace the ones set above, making room for a third icon.
        if (CIGamePlayer.Instance().mIsGlazeLevel)
        {
            int numberOfGlaze = CIGameManager.Instance().numberOfGlazes();
            if (numberOfGlaze == 0)
            {
                mTickMarkObjective3.GetComponent<UISprite>().spriteName = "objective_select";
                mObjective3.SetActive(true);
            }
            else
            {
                mTickMarkObjective3.GetComponent<UISprite>().spriteName = "objective_cancel";
                mObjective3.SetActive(true);
            }
            
            if (objectiveList.Count == 2)
            {
                // With two tile objectives plus glaze, the three parents sit at x = -140, -45 and
                // 40, and the score at x = -150.
                Vector3 pos = new Vector3(0, 0, 0);
                pos = mObjective1.transform.parent.gameObject.transform.localPosition;
                pos.x = -140;
                mObjective1.transform.parent.gameObject.transform.localPosition = pos;

                pos = mObjective2.transform.parent.gameObject.transform.localPosition;
                pos.x = -45;
                mObjective2.transform.parent.gameObject.transform.localPosition = pos;

                pos = mObjective3.transform.parent.gameObject.transform.localPosition;
                pos.x = 40;
                mObjective3.transform.parent.gameObject.transform.localPosition = pos;

                pos = mScoreObject.transform.localPosition;
                pos.x = -150;
                mScoreObject.transform.localPosition = pos;
            }
            else if (objectiveList.Count == 1)
            {
                Vector3 pos = new Vector3(0, 0, 0);

                pos = mObjective1.transform.parent.gameObject.transform.localPosition;
                pos.x = -100;
                mObjective1.transform.parent.gameObject.transform.localPosition = pos;

                pos = mObjective3.transform.parent.gameObject.transform.localPosition;
                pos.x = 0;
                mObjective3.transform.parent.gameObject.transform.localPosition = pos;

                pos = mScoreObject.transform.localPosition;
                pos.x = -100;
                mScoreObject.transform.localPosition = pos;
            }
            else
            {
                // With no tile objectives, the glaze icon takes the single-objective place (parent
                // at x = -50, score at x = -40).
                Vector3 pos = new Vector3(0, 0, 0);
                pos = mScoreObject.transform.localPosition;
                pos.x = -40;
                mScoreObject.transform.localPosition = pos;

                pos = mObjective3.transform.parent.gameObject.transform.localPosition;
                pos.x = -50;
                mObjective3.transform.parent.gameObject.transform.localPosition = pos;
            }
        }
        else
        {
            // Non-glaze levels always hide the third icon, even if levelFailAction had shown it.
            mObjective3.SetActive(false);
        }  
    }
    
    /// <summary>
    /// Decides whether to put a push-notification prompt or a board-rotation prompt in front of the
    /// continuation. callback is run right away when no prompt is needed; otherwise it is handed to
    /// the prompt to run later. Every branch uses it, so callers must pass one.
    /// </summary>
    void displayNotificationAlert(NotificationDelegate callback = null)
    {
        // ENABLE THE INVERT BOARD ICON AT FRIEND SCROLL
        if(CIGamePlayer.Instance().mCurrentLevel >= 11){
            
            // From level 11 on, this flag stays set, and the invert-board icon is shown in the
            // friend scroll.
            PlayerPrefs.SetInt("enableInverteBoard", 1);
        }
        
        PushEventTypes pushType = PushEventTypes.eLevelNumber;
        
        // get life value
        PowerupManager ciPM = PowerupManager.SharedInstance();
        // Reads the current value of the save-me powerup, asked for with the argument 4. It comes
        // back as an object and is converted through decimal to an int.
        int currentLifeCount =  (int)Convert.ToDecimal(ciPM.GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
        
        // The push type is chosen in this order: out of lives first, then the first time exactly 4
        // lives remain (remembered in PlayerPrefs so it happens once), and otherwise the
        // level-number reminder.
        if(currentLifeCount <= 0)
        {
            pushType = PushEventTypes.eOutOfLife;
        }
        else if(currentLifeCount == 4 && PlayerPrefs.GetInt("firstLifeLost",0) != 1) {
            
            pushType = PushEventTypes.eFirstLifeLost;
            
            PlayerPrefs.SetInt("firstLifeLost", 1);
        }
        else{
            pushType = PushEventTypes.eLevelNumber;
        }
        
        // preload for the push notification popup 
        CIResolutionSwitchController.SharedInstance().loadPushNotificationAtlas();
        
        List<object> pushReminder = null;
        List<object> rotateReminder = null;
        
        // Settings that are missing or have the wrong type leave the lists null. Indexing a null
        // list in the next try block throws, and the catch keeps whatever defaults have not been
        // overwritten yet. For example, if push_reminder is present but rotate_board_reminder is
        // missing, the push values are read and the rotation defaults stay.
        try{
            pushReminder = (List<object>)CIGameEngine.Instance().mGameSettings["push_reminder"]; // [2,8]
            rotateReminder = (List<object>)CIGameEngine.Instance().mGameSettings["rotate_board_reminder"]; // [11,6]
        } catch {}
        
        int startPushAtLevel = 2;
        int recyclePushIntervalLevel = 8;
        int startRotateAtLevel = 11;
        int recycleRotateIntervalLevel = 6;
        
        try{
            startPushAtLevel = Convert.ToInt16(pushReminder[0]); // 2
            recyclePushIntervalLevel = Convert.ToInt16(pushReminder[1]); // 8
            
            startRotateAtLevel = Convert.ToInt16(rotateReminder[0]); // 11
            recycleRotateIntervalLevel = Convert.ToInt16(rotateReminder[1]); // 6
        } catch {}
        
        // The push prompt is considered on every multiple of the interval at or above the start
        // level, on the start level itself, when out of lives, or on the first loss of a life.
        // With the defaults 2 and 8, levels 2, 8, 16 and 24 qualify.
        if((CIGamePlayer.Instance().mCurrentLevel % recyclePushIntervalLevel == 0 && // push interval of 8 levels.Min Level - 2
            CIGamePlayer.Instance().mCurrentLevel >= startPushAtLevel ) ||
            CIGamePlayer.Instance().mCurrentLevel == startPushAtLevel ||
            currentLifeCount <= 0 || 
            pushType == PushEventTypes.eFirstLifeLost)
        { // 1st time life loss
            
            // The prompt appears only while remote notifications have not been enabled. Otherwise
            // the continuation runs straight away.
            if(PlayerPrefs.GetInt("enableRemoteNotification",0) == 0){
                mPushNotificationPanel.GetComponent<PushNotificationAnimation>().currentCallback = callback;
                mPushNotificationPanel.SetActive(true);
                LogPushNotificationEventToFlurry(pushType);
            } else {
                
                callback();
            }
        }
        else if(currentLifeCount == 2 && 
            PlayerPrefs.GetInt("userHasRotatedBoard",0) ==  0 && // user is invert board is disabled
            CIGamePlayer.Instance().mCurrentLevel > startRotateAtLevel) {
            
            // If the prompt has been shown before, it comes back only on multiples of the rotation
            // interval, for example levels 12 and 18 with an interval of 6. A player who has never
            // seen it gets it on any qualifying level.
            if(
                PlayerPrefs.GetInt("showedTheInvertBoardUI",0) == 1 && // Was the UI shown to the user
                CIGamePlayer.Instance().mCurrentLevel % recycleRotateIntervalLevel == 0){
                
                mRotateBoardUI.GetComponent<CIInvertBoardUI>().currentCallback = callback;
                
                mRotateBoardUI.SetActive(true);
            }
            // if the level number is more than 11 and the user has NOT seen the popup at all
            else if(
                PlayerPrefs.GetInt("showedTheInvertBoardUI",0) == 0
                ){
                mRotateBoardUI.GetComponent<CIInvertBoardUI>().currentCallback = callback;
                
                mRotateBoardUI.SetActive(true);
            }
            else
            {
                callback();
            }
        }
        else
        {
            callback();
        }
    }
    
    /// <summary>
    /// Opens the invite dialog; inviteFriendsCallBack receives the result.
    /// </summary>
    public void inviteFriendsButton()
    {
        CIMainController.Instance().playClickSound();
		FacebookInterface.SharedInstance().showInviteFriendsDialogue(new Action<object>(inviteFriendsCallBack));
    }
    
    /// <summary>
    /// The result is read as the number of friends selected. Each one earns the configured bonus.
    /// For example, invite_bonus[0].count = 5 with 3 friends selected adds 15 to cash_balance.
    /// Nothing is granted when no friends were chosen or the offer is not available.
    /// </summary>
    private void inviteFriendsCallBack(object obj)
    {
        int selectedFriends = Convert.ToInt16(obj);
        
        if(selectedFriends > 0)
        {
            if(CIUtilities.isInviteFriendsOfferAvailable())
            {
                // Stores today's date as a string under "InvitedDate".
                PlayerPrefs.SetString("InvitedDate", DateTime.Now.Date.ToString());
                List<object> inviteBonus = (List<object>)CIGameEngine.Instance().mGameSettings["invite_bonus"];
                Dictionary<string, object> bonusDict = (Dictionary<string, object>)inviteBonus[0];
                int count = Convert.ToInt32(bonusDict["count"]);
                int currentBolts = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
                count = count * selectedFriends; 
                
                CIGamePlayer.Instance().SetIntInProgress("cash_balance", (currentBolts + count));
                
                showInviteFrndsBonus(count);
            }
        }
    }
    
    /// <summary>
    /// Fills a localized message with the bolt amount and shows it as an image alert with a close
    /// button. It does nothing when no AlertController instance exists.
    /// </summary>
    private void showInviteFrndsBonus(int count)
    {
        string message = null;
        string alertTitle = CILocalizationManager.Instance().Get("invite_bonus");
        string continueLabel = CILocalizationManager.Instance().Get("continue");
        string headerLabel;
        string imageName = null;
        string bonusMessage = CILocalizationManager.Instance().Get("invite_bonus_message");
        
        message = string.Format(bonusMessage, count, CILocalizationManager.Instance().Get("Bolts"));
        imageName = "bolt";
        headerLabel = "Bolts_header";
        
        AlertController alertController = AlertController.SharedInstance();
        
        if (null != alertController)
        {
            // inviteBonusCompleted receives the close event; the alert is only set up here and is
            // shown by postShowInviteBonus.
            alertController.InitAlertWithImage(alertTitle, message, imageName, CILocalizationManager.Instance().Get(headerLabel), inviteBonusCompleted, null, continueLabel, null, count, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType = AlertType.kAlertTypeWithImage;
            
            postShowInviteBonus();
        }
    }
    
    private void inviteBonusCompleted(AlertCloseStatus closeStatus)
    {
		DebugUtility.Log("BONUS COMPLETED");
    }
    
    private void postShowInviteBonus()
    {
        AlertController alertController = AlertController.SharedInstance();
        alertController.Show();
    }
	
	/// <summary>
	/// The iTween completion target of the slide-in started in levelFailAction. It grows the tip
	/// container and clears the animating flag. The method name is passed as a string there, so it
	/// must not be renamed.
	/// </summary>
	private void postAnimateDialog()
	{
		mLevelFailureContainer.SetActive(true);
		iTween.ScaleFrom(mLevelFailureContainer, iTween.Hash("x", 0.6, "y", 0.6, "time", 2));
		
		// MUST SET ANIMATING TO FALSE AFTER ALL TWEENS
		CIGamePlayer.Instance().setAnimating(false);
	}
	
    /// <summary>
    /// Prepares and shows the dialog for the current level. It records the failure, resets the win
    /// streak, sets every label and icon from the level data and the player state, picks the tip,
    /// and logs the analytics events. It must run after the player state for the failed attempt is
    /// final, because every value shown is read from it.
    /// </summary>
    public void levelFailAction()
    {
        CIGamePlayer.Instance().UpdateLevelFailCount();
		
		// ACHIEVEMENTS - reset the win streak
		ProcessAchievements();
		
		// Hides the main widgets. postLevelFailAction, called next, starts at the final state and
		// activates them again during this same call.
		mLifeUpdater.SetActive(false);
		mRetryButton.SetActive(false);
		iTween.Stop(mRetryButton);
		mRetryButton.transform.localRotation = Quaternion.identity;
		iTween.PunchRotation(mRetryButton, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong"));
		
		mLevelFailureContainer.SetActive(false);
		mObjectivePanel.SetActive(false);
		mLevelNumberLabel.SetActive(false);
		mScoreObject.SetActive(false);
		mLevelFailReasonLabel.SetActive(false);
        
        postLevelFailAction();
        
		// Slides the dialog in. The "oncomplete"/"oncompletetarget" pair makes iTween call
		// postAnimateDialog on this object when the slide ends.
		CIGameManager.Instance().animateDialog(mLevelFailObject, iTween.Hash("x", -1, "time", 0.8, "oncomplete", "postAnimateDialog", "oncompletetarget", gameObject));
		
		UISprite levelFailSprite  = mLevelFailReasonGraphic.GetComponent<UISprite>();
        Dictionary<string, object> levelDict = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		// Adds the level's "target_duration" to the player's mAddedTime. The total is only used to
		// choose a branch when the fail-reason graphic is set below.
		int duration = Convert.ToInt16(levelDict["target_duration"]) + CIGamePlayer.Instance().mAddedTime;
        List<object> objectiveList = (List<object>)levelDict["target_tiles"];
		
        int score = CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel);
		// Shows the target score followed by the localized word for points, for example "2500
		// points".
		mScoreObject.GetComponent<UILabel>().text = score + " " + CILocalizationManager.Instance().Get("points");
		
		if(CIGamePlayer.Instance().mIsGlazeLevel)
		{
            mObjective3.SetActive(true);
            // The third objective uses the glazed-tile graphic. Its label is given the level's
            // glaze total and is then set to an empty string, so it ends up showing no text.
            mObjective3.GetComponent<UISprite>().spriteName = CIGameManager.Instance().getGraphicsForCellType(CICellType.eGlazedTile);
            mObjective3.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = Convert.ToString(CIGamePlayer.Instance().getTotalNumberOfGlazeInLevel(CIGamePlayer.Instance().mCurrentLevel));
            mObjective3.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			mObjective3.SetActive(false);
		}
		
		// The tile objectives get their sprite from the cell type in each entry's "type" field and
		// their label from its "count". With no objectives, mObjective1 and mObjective2 are left
		// unchanged here.
		if (objectiveList.Count == 2)
		{
			CICellType cellType;
			cellType = (CICellType)Convert.ToInt16(((Dictionary<string, object>)objectiveList[0])["type"]);
			mObjective1.GetComponent<UISprite>().spriteName = CIGameManager.Instance().getGraphicsForCellType(cellType);
			mObjective1.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = Convert.ToString(((Dictionary<string, object>)objectiveList[0])["count"]);

			cellType = (CICellType)Convert.ToInt16(((Dictionary<string, object>)objectiveList[1])["type"]);
			mObjective2.GetComponent<UISprite>().spriteName = CIGameManager.Instance().getGraphicsForCellType(cellType);
			mObjective2.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = Convert.ToString(((Dictionary<string, object>)objectiveList[1])["count"]);
		}
		else if (objectiveList.Count == 1)
		{
			CICellType cellType;
			cellType = (CICellType)Convert.ToInt16(((Dictionary<string, object>)objectiveList[0])["type"]);
			mObjective1.GetComponent<UISprite>().spriteName = CIGameManager.Instance().getGraphicsForCellType(cellType);
			mObjective1.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = Convert.ToString(((Dictionary<string, object>)objectiveList[0])["count"]);
		}

		// If there objective list > 0, then get the first type of icon and put that at the top
		if (objectiveList.Count > 0)
		{
			// The large fail-reason graphic repeats the first objective's tile. On levels without
			// tile objectives it is hidden.
			mLevelFailReasonGraphic.SetActive(true);
			CICellType cellType;
			cellType = (CICellType)Convert.ToInt16(((Dictionary<string, object>)objectiveList[0])["type"]);
			levelFailSprite.spriteName = CIGameManager.Instance().getGraphicsForCellType(cellType);
		}
		else if (duration > 0)
		{
			mLevelFailReasonGraphic.SetActive(false);
		}
		else
		{
			mLevelFailReasonGraphic.SetActive(false);
		}

		// UPDATE LEVEL FAIL REASON
		UILabel levelFailLabel = mLevelFailReasonLabel.GetComponent<UILabel>();
		
		// Levels that failed because glaze was not cleared show the player's own fail reason;
		// every other failure shows the generic "fail_message" text.
		if (CIGamePlayer.Instance().mLevelPlayStatus == LevelPlayStatus.eNotClearedGlaze)
        {
			levelFailLabel.text = CIGamePlayer.Instance().levelFailReason();
        }
        else
        {
            levelFailLabel.text = CILocalizationManager.Instance().Get("fail_message");
        }
		
        UILabel failureTipLabel = mFailureTipLabel.GetComponent<UILabel>();
		
		bool showLoggedInTip = false;
		// levelFailureTip returns a tip key, or an empty value when there is no tip, and sets
		// showLoggedInTip when the tip should come with a login button.
		string failureTip = CIGamePlayer.Instance().levelFailureTip(out showLoggedInTip);
        if (String.IsNullOrEmpty(failureTip))
        {
			failureTipLabel.text = string.Empty;
            mFailurePanel.SetActive(false);
			
			// SHOW AN INVITE FRIENDS PANEL IF YOU ARE LOGGED IN. SHOW THIS ALWAYS REGARDLESS OF THE DEFAULT MESSAGE
			bool isLoggedIn = false;
			FacebookInterface fbController = FacebookInterface.SharedInstance();
			isLoggedIn = fbController.isSessionValid();	
			
			int friendsOnZalretra = 0;
			int friendsHighScoreSize = 0;
			
			// The leaderboard count minus one becomes the comparison value. If the list cannot be
			// read, 0 is used.
			try
			{
				friendsHighScoreSize = m_levelBeginLeaderboard.GetFriendsHighScoreList(CIGamePlayer.Instance().mCurrentLevel).Count - 1;
			}catch{
				friendsHighScoreSize = 0;
			}
						
			// The "friends_count" threshold comes from the failure-tips data, with 20 as the
			// fallback when it is missing or cannot be converted.
			try
			{
				friendsOnZalretra = Convert.ToInt32(CIGameEngine.Instance().mFailureTips["friends_count"]);
			} catch {
				friendsOnZalretra = 20;
			}
			
			// The invite panel appears for logged-in players when the threshold is at least the
			// comparison value. For example, with a threshold of 20 and 6 leaderboard entries, 20
			// >= 5 and the panel is shown.
			if(isLoggedIn && friendsOnZalretra >= friendsHighScoreSize)
			{
				string[] tips = {"invite_tip1", "invite_tip2"};
				// Range(0, 1000) returns 0 to 999 for ints, and % 2 turns that into index 0 or 1,
				// picking one of the two invite tips.
				mInviteLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get(tips[UnityEngine.Random.Range(0,1000)% 2]);
				mInviteButton.transform.GetChild(0).GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("invite_friends_label");
				mInviteFriendsContainer.SetActive(true);
			}
        }
		else if (showLoggedInTip)
		{
			// Login tips show the localized tip next to a login button inside the failure panel.
			// The plain tip label and the invite panel are hidden.
			mLoginTip.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get(failureTip);
			failureTipLabel.gameObject.SetActive(false);
			
			mLoginButton.SetActive(true);
			mLoginTip.SetActive(true);
			mLoginTipContainer.SetActive(true);
			mFailurePanel.SetActive(true);
			mInviteFriendsContainer.SetActive(false);
		}
        else
        {
            failureTipLabel.text = CILocalizationManager.Instance().Get(failureTip);	
			failureTipLabel.gameObject.SetActive(true);
            
			mFailurePanel.SetActive(true);
			mInviteFriendsContainer.SetActive(false);
			
			mLoginButton.SetActive(false);
			mLoginTip.SetActive(false);
			mLoginTipContainer.SetActive(false);
        }
		
		UILabel levelNumberLabel = mLevelNumberLabel.GetComponent<UILabel>();
        // During the eQuestBegin quest state the level title is left empty. Otherwise it reads,
        // for example, "Level 12 Failed" in the current language.
        if (CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestBegin)
        {
			string levelText = CILocalizationManager.Instance().Get("level");
			levelNumberLabel.text = levelText + " " + CIGamePlayer.Instance().mCurrentLevel + " " + CILocalizationManager.Instance().Get("Failed");
        }
        else
        {
			levelNumberLabel.text = string.Empty;
        }
		
		// Has to run after the objective sprites and counts above are set, because it only sets
		// marks, visibility and positions.
		tickMarksEnableLogic();
		
		// Flurry - Fail level
		CIGamePlayer.Instance().LogLevelTargetFlurryEvent();
		logDetailedFailureEventToFlurry();
		LogFlurryFailureTiming();
		
		// The attempt counter key has the form "level_attempt_<n>". A value of 1 is treated as the
		// first attempt by the tumble-mode check below.
		String attemptID = string.Format("level_attempt_{0}", CIGamePlayer.Instance().mCurrentLevel.ToString());
		int attemptValue = CIGamePlayer.Instance().GetIntInProgress(attemptID, 0);
		
		// These two tip overrides run last, so they replace any tip chosen above. When both apply,
		// the tumble-mode tip wins.
		if(PlayerPrefs.GetInt("userHasRotatedBoard",0) == 0 && CIGamePlayer.Instance().mCurrentLevel >= 11)
		{
			mLoginTipContainer.SetActive(false);
			mFailureTipLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("rotate_tip");
			mFailureTipLabel.SetActive(true);
		}

        if (CIGameManager.Instance().mGameMode == CIGameMode.eTumble && attemptValue == 1)
        {
			mLoginTipContainer.SetActive(false);
			mFailureTipLabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("tumble_mode_tip");
			mFailureTipLabel.SetActive(true);
        }
    }
    
    /// <summary>
    /// Retry button handler. Clicks are ignored while a tween is still running, any tutorial is
    /// closed and reset, and then the optional notification prompt runs before postRetryAction.
    /// </summary>
    public void retryAction()
    {
		// HANDLE CLICK SOUND
		CIMainController.Instance().playClickSound();
		
		if (CIGamePlayer.Instance().isAnimating() == true)
		{
			return;
		}
        
        if (CITutorialController.Instance().isShowingTutorial())
        {
           CITutorialController.Instance().endTutorial(false);
        }
        
        CITutorialController.Instance().resetTutorialIfNeeded();
        
        displayNotificationAlert(postRetryAction);
    }
    
    /// <summary>
    /// The continuation after the retry prompt. Without lives it opens the out-of-lives flow
    /// instead of restarting. Otherwise it may show an ad and then closes the dialog, with
    /// retryActionAnimation as the iTween completion target.
    /// </summary>
    private void postRetryAction()
    { 
        int lifeCount =  (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
		
		if(lifeCount <= 0)
		{
			ShowOutOfLives();
			return;
		}
		
		showAdd();
        
        CIGameManager.Instance().animateCloseDialog(mLevelFailObject, iTween.Hash("oncomplete", "retryActionAnimation", "oncompletetarget", gameObject)); 
    }
    
    /// <summary>
    /// The key "LifeGifted" is written only after the free-life alert closes, so the blurred
    /// free-life gift appears until the first gift is accepted. After that the out-of-lives screen
    /// is used.
    /// </summary>
    private void ShowOutOfLives()
	{
		if(!PlayerPrefs.HasKey("LifeGifted"))
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(giftLifeForFirstTime, -100);
		}
		else
		{
			VCOutOfLivesController.SharedInstance().showOutOfLives(outOfLifeAlert, restartAfterPurchase);
		}
	}
	
	/// <summary>
	/// Adds 5 of powerup 204 and announces it with that powerup's image, using the "_normal" sprite
	/// variant. The alert has no close button, so it ends only through its continue action.
	/// </summary>
	private void giftLifeForFirstTime()
	{
		AlertController alertController = AlertController.SharedInstance();
		PowerupManager  ciPM = PowerupManager.SharedInstance();
		
        string alertText = CILocalizationManager.Instance().Get("gifted_life_desc");
        string alertTitle = CILocalizationManager.Instance().Get("gifted_life_title");
        string continueText = CILocalizationManager.Instance().Get("continue");
		
		int saveMeId = 204;
		
		if (alertController)
		{
			string headerText = string.Empty;
			string imageName = ciPM.GetPowerupValue(saveMeId, PowerupParam.kPowerupParamImage)  as string;

			int count = 5;
			string imageKeyName = imageName + "_normal";
			
			ciPM.AddPowerup(saveMeId, count);
			
			// giftLifeAlertCompleted restarts the level once the player continues.
			alertController.InitAlertWithImage(alertTitle, alertText, imageKeyName, headerText, giftLifeAlertCompleted, null, continueText, mAlertSound, count, AlertCloseButtonStatus.kDisplayNoClose);
			alertController.m_alertType = AlertType.kAlertTypeWithImage;
			alertController.Show();
		}
	}
	
	/// <summary>
	/// Resets the map animation state, marks the gift as given and reuses the purchase-success
	/// restart path.
	/// </summary>
	private void giftLifeAlertCompleted(AlertCloseStatus closeStatus)
	{
		// UPDATE THE BOARD TO THE CORRECT SEED
		CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
		
		PlayerPrefs.SetInt("LifeGifted", 1);
		restartAfterPurchase(VCOutOfLivesPurchaseStatus.kPurchaseSuccessful);
	}
	
	/// <summary>
	/// Called when the out-of-lives alert closes. It redraws the hearts, which may have changed
	/// through a purchase, and removes the blur.
	/// </summary>
	private void outOfLifeAlert(AlertCloseStatus inState) 
	{
		mLifeUpdater.GetComponent<CILifeUpdater>().updateLifeSprites(mLifeUpdater.transform.GetChild(1).GetComponent<UISprite>().fillAmount);
		
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
	}
	
	/// <summary>
	/// On a successful purchase or gift it deletes the saved game, clears the animating flag, shows
	/// the game screen, hides this dialog and starts the level through the CIGameScreen on the UI
	/// camera. Any other status only removes the blur.
	/// </summary>
	private void restartAfterPurchase(VCOutOfLivesPurchaseStatus status)
	{
		if (status == VCOutOfLivesPurchaseStatus.kPurchaseSuccessful)
		{
			CIGamePlayer.Instance().deleteGame();
		
			CIGamePlayer.Instance().setAnimating(false);
			mGameScreenObject.SetActive(true);
			CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			mLevelFailObject.SetActive(false);
			gameScreen.levelBegin();
		}
		else
		{
			CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		}
	}
	
	/// <summary>
	/// The iTween completion target of the retry close animation. It follows the same restart steps
	/// as a successful purchase, but keeps the saved game.
	/// </summary>
	private void retryActionAnimation()
	{
        CIGamePlayer.Instance().setAnimating(false);
        mGameScreenObject.SetActive(true);
        CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		mLevelFailObject.SetActive(false);
        gameScreen.levelBegin();
    }
    
    /// <summary>
    /// If an ad may be shown at the level-fail spot and one is loaded, it is shown. Otherwise the
    /// ad manager's counter for that spot is increased.
    /// </summary>
    private void showAdd()
    {
        // Check if an ad can be shown. If so, try to request it from network.
        if (CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eLevelFail) && CIAdManager.SharedInstance().isAddAvailable())
        {
            CIAdManager.SharedInstance().showAdd(CIAdManager.GameAddLocation.eLevelFail);
        }
        else
        {
            CIAdManager.SharedInstance().IncrementAddCount(CIAdManager.GameAddLocation.eLevelFail);
        }
    }
    
    /// <summary>
    /// Close button handler. The ad check runs before the animating check, so it runs on every
    /// click, including clicks ignored below. Tutorial cleanup and the notification prompt follow,
    /// then postLevelFailCloseAction.
    /// </summary>
    public void levelFailCloseAction()
    {
        showAdd();
		
		// HANDLE CLICK SOUND
		CIMainController.Instance().playClickSound();
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
        
        if (CITutorialController.Instance().isShowingTutorial())
        {
           CITutorialController.Instance().endTutorial(false);
        }
        
        CITutorialController.Instance().resetTutorialIfNeeded();
        
        displayNotificationAlert(postLevelFailCloseAction);
    }
    
    private void postLevelFailCloseAction()
    {
         // Closes the dialog; iTween then calls levelFailCloseActionAnimation on this object by
         // name.
         CIGameManager.Instance().animateCloseDialog(mLevelFailObject, iTween.Hash("oncomplete", "levelFailCloseActionAnimation", "oncompletetarget", gameObject));
    }
    
    /// <summary>
    /// The final step of closing. With no lives left the quest state is cleared. This object is
    /// deactivated and the level map is shown, with mGoToLevelMap set first.
    /// </summary>
    private void levelFailCloseActionAnimation()
    {
		// GO TO LEVEL MAP AND DISABLE LEVEL FAIL
		CIGamePlayer.Instance().setAnimating(false);
		
        int lifeCount =  (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
        if (lifeCount <= 0)
        {
            CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestNone;
        }
		
		gameObject.SetActive(false);

		CIGamePlayer.Instance().mGoToLevelMap = true;
		
		CILevelMapController levelMapController = mLevelMapObject.GetComponent<CILevelMapController>();
		levelMapController.showLevelMap(true, false, true);
    }
	
	// This function must be called on level fail
	// This will reset the appropriate achievement counters
	private void ProcessAchievements()
	{
		// Resets the "win_streak_count" value in the player's progress to 0.
		CIGamePlayer.Instance().SetIntInProgress("win_streak_count", 0);
	}
	
	/*
	**	FACEBOOK CODE
	*/
	public void loginToFacebookAction()
	{
		// The login callback passes the state as an object holding an int, which is cast to
		// FbLoginState. Only the permission-denied and no-network failures show an alert; other
		// failures are only written to the debug log.
		FacebookInterface.SharedInstance().login(new System.Action<object>((obj) => 
		{
			FbLoginState loginState = (FbLoginState)((int)obj);
			
			if (loginState == FbLoginState.LoginSuccessfull)
			{
				Dictionary<string, string> events = new Dictionary<string, string>();
				events.Add("LOGIN", "Facebook");
				
				FacebookInterface fbController = FacebookInterface.SharedInstance();
				fbController.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, events);
				
				DebugUtility.Log("CIMenuController: FB Login Successful");
				
				// Hides the failure panel holding the login tip once login succeeds, then checks
				// for the first-login bonus.
				mFailurePanel.SetActive(false);
				firstTimeLogin();
			}
			else
			{
				if (loginState == FbLoginState.LoginFailedPermissionDenied)
				{
					showFbLoginPermissionFailedAlert();
				}
				else if (loginState == FbLoginState.LoginFailedNoNetwork)
				{
					showFbLoginFailedNoNetworkAlert();
				}

				DebugUtility.Log("CIMenuController: FB Login Failed");
			}
		}), true);
	}
	
	/// <summary>
	/// The bonus is granted only while CIUtilities reports the login offer as available. Setting
	/// the "fbLogin" pref to 1 records the login.
	/// </summary>
	private void firstTimeLogin()
	{
		if (CIUtilities.isFbLoginOfferAvailable())
		{
			LogFacebookLoginEvent();
			PlayerPrefs.SetInt("fbLogin", 1);
			
			fbBonus();
		}
	}
	
	private void fbBonus()
	{
		// Only the first entry of "fb_login_bonus" is used. An empty list grants nothing. The
		// settings key must exist, because the cast and lookup here are not guarded.
		List<object> fbBonus = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		
		if (fbBonus.Count > 0)
		{
			Dictionary<string, object> fbBonusDict = (Dictionary<string, object>)fbBonus[0];
			string packId = fbBonusDict["pack_id"] as string;
			int puId = PowerupManager.SharedInstance().GetPowerupWithProductId(packId);
			
			// The bonus is granted either when the pack maps to a known powerup or when it is a
			// bolts pack. In the bolts case puId can be -1, and then nothing is logged.
			if (puId != -1 || packId.Contains("bolts"))
			{
				int count = Convert.ToInt32(fbBonusDict["count"]);
				showFbBonus(puId, count);
				if (puId != -1) LogLoginBonusEvent(puId);
			}
		}
	}
	
	/// <summary>
	/// Reads the same first bonus entry again to decide between bolts and a powerup.
	/// "is_bolt_offer" falls back to false when it is missing or cannot be converted, and a pack id
	/// containing "bolts" forces the bolt path.
	/// </summary>
	private void showFbBonus(int id, int count)
	{
		List<object> fbBonus = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		Dictionary<string, object> fbBonusDict = (Dictionary<string, object>)fbBonus[0];
		
		bool isBolt = false;
		string packId = fbBonusDict["pack_id"] as string;
		
		try
		{
			isBolt = Convert.ToBoolean(fbBonusDict["is_bolt_offer"]);
		}
		catch
		{
			isBolt = false;
		}
		
		if (packId.Contains("bolts"))
		{
			isBolt = true;	
		}
		
		string message = null;
		string alertTitle = CILocalizationManager.Instance().Get("login_bonus");
		string continueLabel = CILocalizationManager.Instance().Get("continue");
		string imageName;
		string labels = null;
		if (isBolt)
		{
			string bonusMessage = CILocalizationManager.Instance().Get("fb_login_message");
			// Bolt bonuses are added straight to "cash_balance" and shown with the bolt image and
			// the "Bolts_header" label key.
			message = string.Format(bonusMessage, count, CILocalizationManager.Instance().Get("Bolts"));			
			labels = "Bolts_header";
			imageName = "bolt";
			
			// add bolt count to user account
            int currentBolts = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            CIGamePlayer.Instance().SetIntInProgress("cash_balance", (currentBolts + count));
			
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		else
		{
	        PowerupManager puManager = PowerupManager.SharedInstance();
	        
			// Powerup bonuses use the powerup's name as the label key and its image with
			// "_normal". The count is added through PowerupManager.
			labels = puManager.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
			string image = puManager.GetPowerupValue(id, PowerupParam.kPowerupParamImage) as string;
			imageName = image + "_normal";
			
			string bonusMessage = CILocalizationManager.Instance().Get("fb_login_message");
			message = string.Format(bonusMessage, count, CILocalizationManager.Instance().Get(labels));
			
			puManager.AddPowerup(id, count);
			
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		
		// The alert is shown only when an AlertController exists. The balance or powerup change
		// above has already been made either way.
		AlertController alertController = AlertController.SharedInstance();
        
        if (null != alertController)
        {
            alertController.InitAlertWithImage(alertTitle, message, imageName, CILocalizationManager.Instance().Get(labels), showFbBonusComplete, null, continueLabel, null, count, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType = AlertType.kAlertTypeWithImage;
            
            postShowFbBonus();
        }
	}
	
	private void postShowFbBonus()
    {
        AlertController alertController = AlertController.SharedInstance();
        alertController.Show();
    }
	
    private void showFbBonusComplete(AlertCloseStatus closeStatus)
    {
		DebugUtility.Log("BONUS COMPLETED");
    }
	
	/// <summary>
	/// A simple alert with one OK button and no callback, used when the player refused the Facebook
	/// permissions.
	/// </summary>
	private void showFbLoginPermissionFailedAlert()
	{
		AlertController alertController = AlertController.SharedInstance();
		
		if (null != alertController)
		{
			string alertText = CILocalizationManager.Instance().Get("fb_app_permission_denied");
			string alertTitle = CILocalizationManager.Instance().Get("permission_denied");
			string okLabel = CILocalizationManager.Instance().Get("ok");

			alertController.Init(alertTitle, alertText, null, null, okLabel, AlertCloseButtonStatus.kDisplayClose);
			alertController.m_alertType = AlertType.kAlertTypeSimple;
			
			alertController.Show();
		}
	}
	
	/// <summary>
	/// The same alert layout as the permission alert, with the no-network texts.
	/// </summary>
	private void showFbLoginFailedNoNetworkAlert()
	{
		AlertController alertController = AlertController.SharedInstance();
		
		if (null != alertController)
		{
			string alertText = CILocalizationManager.Instance().Get("login_failed_no_network");
			string alertTitle = CILocalizationManager.Instance().Get("login_failed");
			string okLabel = CILocalizationManager.Instance().Get("ok");

			alertController.Init(alertTitle, alertText, null, null, okLabel, AlertCloseButtonStatus.kDisplayClose);
			alertController.m_alertType = AlertType.kAlertTypeSimple;
			
			alertController.Show();
		}
	}
	
	/// <summary>
	/// FlurryDict is a single dictionary owned by the analytics interface. Each logger clears it
	/// before adding entries, because Add throws on a key that is already there. The level is
	/// padded to three digits, for example level 7 becomes "Level 007".
	/// </summary>
	private void LogFacebookLoginEvent()
    {
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        Dictionary<string, string> eventDict = fInt.FlurryDict;
		eventDict.Clear();
        int levelId = CIGamePlayer.Instance().mCurrentLevel;
        
        string level = "Level " + levelId.ToString("000");
        
        eventDict.Add("Level_Failure_Tip", level);
		
        fInt.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin);
    }
	
	/// <summary>
	/// Logs the level with the lowercased name of the granted powerup as a level-based event. The
	/// name lookup must return a string, because ToLower is called on it.
	/// </summary>
	private void LogLoginBonusEvent(int puId)
    {
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        int levelId = CIGamePlayer.Instance().mCurrentLevel;
        Dictionary<string, string> eventDict = fInt.FlurryDict;
        eventDict.Clear();
        
        string level = "Level " + levelId.ToString("000");
		
        string puName = PowerupManager.SharedInstance().GetPowerupValue(puId, PowerupParam.kPowerupParamName) as string;
        puName = puName.ToLower();
        
        eventDict.Add(level, puName);
        
        fInt.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLoginBonus, levelId);
    }
	
	/// <summary>
	/// Logs the failure twice: first as level -&gt; reason, then with the key and value swapped
	/// (reason -&gt; level) under the second event name.
	/// </summary>
	private void logFailureEventToFlurry()
    {
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        int levelId = CIGamePlayer.Instance().mCurrentLevel;
        Dictionary<string, string> eventDict = fInt.FlurryDict;
        eventDict.Clear();
        
        string level = "Level " + levelId.ToString("000");
		
        string levelFailText = CIGamePlayer.Instance().levelFailReason();
        
        eventDict.Add(level, levelFailText);
        
        fInt.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelFailure, levelId);
		
		eventDict.Clear();
		
		string tmp = levelFailText;
		levelFailText = level;
		level = tmp;
		eventDict.Add(level, levelFailText);
		fInt.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelFailureNew);
    }
    
    /// <summary>
    /// Sorts the failure into a bucket. Glaze failures report the number of glazes left, for
    /// example "3_glaze_not_cleared". Score failures report how far short of the target the player
    /// fell.
    /// </summary>
    private void logDetailedFailureEventToFlurry()
    {
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        int levelId = CIGamePlayer.Instance().mCurrentLevel;

        string result = null;
		
		LevelPlayStatus playStatus = CIGamePlayer.Instance().mLevelPlayStatus;
		if (playStatus == LevelPlayStatus.eNotClearedGlaze)
        {
			result = string.Format("{0}_glaze_not_cleared", CIGameManager.Instance().numberOfGlazes());
        }
		else
        {
            Dictionary<string, object> levelDict = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + levelId];
            List<object> targetScore = (List<object>)levelDict["target_score"];
            int scoreTarget =  Convert.ToInt32(targetScore[0]);
            int scoreCurrent = CIGamePlayer.Instance().mTotalScore;

            if(scoreCurrent < scoreTarget)
            {
                // The shortfall is a percentage of the target, rounded. For example, target 1000
                // and score 920 give 8, so "target_missed_6to10%"; a score of 996 gives 0.4, which
                // rounds to 0, so "target_missed_lessthan1%". If the target was reached, result
                // stays null and nothing is logged.
                float scoreFloat =  ((float)(scoreTarget - scoreCurrent)/(float)scoreTarget) * 100;
                int percentage = Mathf.RoundToInt(scoreFloat);

                if(percentage >= 50)
                {
                    result = "target_missed_50%+";
                }
                else if(percentage > 10)
                {
                    result = "target_missed_11to49%";
                }
                else if(percentage > 5)
                {
                    result = "target_missed_6to10%";
                }
                else if(percentage >= 1)
                {
                    result = "target_missed_1to5%";
                }
                else
                {
                    result = "target_missed_lessthan1%";
                }
            }
        }

        if(result != null)
        {
            Dictionary<string, string> eventDict = fInt.FlurryDict;
            eventDict.Clear();
            string level = "Level " + levelId.ToString("000");
            eventDict.Add(level, result);
            
            // The event that is finally logged has the bucket as its key and the padded level as
            // its value.
            eventDict.Clear();
            string tmp = result;
		    result = level;
		    level = tmp;	
            eventDict.Add(level, result);
			fInt.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelFailureDetailedNew);
        }
    }
    
    /// <summary>
    /// Buckets the time spent, in seconds, reported by the game screen on Camera.main. For example,
    /// 200 s falls in "3min-4min". With no game screen, or 0 seconds or fewer, an empty string is
    /// logged.
    /// </summary>
    private void LogFlurryFailureTiming()
    {
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        int levelId = CIGamePlayer.Instance().mCurrentLevel;
        Dictionary<string, string> eventDict = fInt.FlurryDict;
        eventDict.Clear();
        
        string level = "Level " + levelId.ToString("000");
        string result = string.Empty;

        CIGameScreen gameScreen = Camera.main.gameObject.GetComponent<CIGameScreen>();
        if(gameScreen != null)
        {
            int seconds = gameScreen.GetFlurryTotalTimeSpent();
            
            if(seconds > 3600.0f)
            {
                result = "> 1hr";
            }
            else if(seconds > 2700.0f)
            {
                result = "45min-1hr";
            }
            else if(seconds > 1800.0f)
            {
                result = "30min-45min";
            }
            else if(seconds > 1200.0)
            {
                result = "20min-30min";
            }
            else if(seconds > 600.0f)
            {
                result = "10min-20min";
            }
            else if(seconds > 300.0f)
            {
                result = "5min-10min";
            }
            else if(seconds > 240.0f)
            {
                result = "4min-5min";
            }
            else if(seconds > 180.0f)
            {
                result = "3min-4min";
            }
            else if(seconds > 120.0f)
            {
                result = "2min-3min";
            }
            else if(seconds > 60.0f)
            {
                result = "1min-2min";
            }
            else if(seconds > 30.0f)
            {
                result = "31s-1min";
            }
            else if(seconds > 0.0f)
            {
                result = "0s-30s";
            }
        }

        eventDict.Add(level, result);
        fInt.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFailureTiming, levelId);
    }
    
    /// <summary>
    /// Turns the push reason into a label, "First Life Loss", "All Life Loss" or a padded level
    /// such as "Level 016". It stores the label on the push panel and logs it as an impression.
    /// </summary>
    private void LogPushNotificationEventToFlurry(PushEventTypes impressionType)
    {
        string impressionTypeStr = null;

        int levelId = CIGamePlayer.Instance().mCurrentLevel;
        
        switch(impressionType)
        {
            case PushEventTypes.eFirstLifeLost:
             impressionTypeStr = "First Life Loss"; 
            break;
            case PushEventTypes.eOutOfLife:
            impressionTypeStr = "All Life Loss"; 
            break;
		    case PushEventTypes.eLevelNumber:
		    {
                string level = "Level ";
                level += levelId.ToString("000");
                impressionTypeStr = level;
			break;
		    }
        }
        
        mPushNotificationPanel.gameObject.GetComponent<PushNotificationAnimation>().mPushEventName = impressionTypeStr;
        
        FlurryInterface fInt = FlurryInterface.SharedInstance();
        Dictionary<string, string> eventDict = fInt.FlurryDict;
        eventDict.Clear();
        eventDict.Add("Impressions",impressionTypeStr);
        
        fInt.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPushNotificationDialogue);
    }
} 
