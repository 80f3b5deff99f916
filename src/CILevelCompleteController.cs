/*
 * Runs the level-complete dialog: when a level is won it saves and posts the score, updates
 * achievements and analytics, fills the star-based header texts and opens the dialog. Opening the
 * dialog starts a timed chain: the player's leaderboard row is centered, bonus labels slide in one
 * after another, the profile-picture fill animation plays and the retry and next buttons slide in,
 * with a tap able to jump to the end state. Leaving the dialog walks a chain of follow-up popups
 * chosen by mLevelCompleteDialogues (achievement unlock, booster unlock, rate-us, Facebook sync or
 * like-us), and the chain ends in showLevelMap. The share buttons capture the screen and post it
 * to Facebook, Twitter or a Google intent, each guarded by its own in-progress flag. The UIButton
 * on this object acts as shared state: its isEnabled value marks whether the intro may still be
 * interrupted by a tap.
 */
using UnityEngine;

using System;

using System.Collections;

using Zalretra.GameManager;

using Zalretra.GameEngine;

using System.Collections.Generic;

using Zalretra.LocalizationManager;

using Zalretra.GamePlayer;

using MiniJSON;

using System.IO;

using Zalretra.Utilities;

using Zalretra.ResolutionSwitchController;

/// <summary>
/// Expects a UIButton and, in most paths, a LevelCompleteLeaderboardController on the same
/// GameObject; both are fetched with GetComponent each time they are needed rather than cached, and
/// the UIButton's isEnabled is read by the fade, the button slide-in and the tap handler.
/// </summary>
public class CILevelCompleteController : MonoBehaviour {
	public GameObject mLevelNumberLabel;
	public GameObject mGridObject;
	public GameObject mLevelUpObject;
	public GameObject mGameScreenObject;
	public GameObject mLevelCompleteObject;
	public GameObject mShareObject;
	public GameObject mNextLevelObject;
	public GameObject mRetryObject;
	public GameObject mLevelUpDescription;
	public UISprite mBackground;
	public AudioClip mUnlockedSFX;
	public AudioClip mDialogShowSFX;
	public AudioClip mTapSound;
	public AudioClip mDialogueSlide;
	public UIRootAdjustment mRoot;
	public GameObject mLevelMapObject;
	public GameObject mBonusLabel;
	/// <summary>
	/// Grid child holding the player's row. centeringGrid, userProfilePicAnimation and
	/// stopAllAnimations set it from the leaderboard's position index; it is null until one of them
	/// has run, which the try/catch in OnEnable tolerates.
	/// </summary>
	private GameObject mUserCellInGrid;
	public ActivityIndicator m_activityIndicator;
	/// <summary>
	/// Panel that showFBSync activates in place of this dialog when the sync criteria are met but
	/// there is no Facebook session.
	/// </summary>
	public GameObject mFBSynch;
	//Levelup specific objects
	public GameObject mTileBonus;
	/// <summary>
	/// mTileBonus, mHintBonus and mTimeBonus are three reusable slide-in labels; OnEnable loads
	/// them into mBonusLabelsArray in that order, and the bonus chain fills them by free slot, not
	/// by bonus kind.
	/// </summary>
	public GameObject mHintBonus;
	public GameObject mTimeBonus;
	public GameObject mBonusLabelContainer;
	public GameObject mShareFeedBackLabel;
	private GameObject[] mBonusLabelsArray;
	/// <summary>
	/// Next free slot in mBonusLabelsArray and mBonusLabelPositions. OnEnable and
	/// animateSpecialTileBonus reset it to 0, and a bonus step advances it only after it has shown
	/// a label, so the rows stack with no gaps.
	/// </summary>
	private int mCurrentBonusLabelIndex;
	public GameObject mAchievementBonusContainer;
	/// <summary>
	/// Re-entry guards for the share buttons. The Facebook and Twitter flags are cleared on their
	/// completion and failure paths; OnEnable clears all three on each showing.
	/// </summary>
	private bool isFBSharingUnderProgress = false;
	private bool isTwitterSharingUnderProgress = false;
	private bool isGoogleSharingUnderProgress = false;
	/// <summary>
	/// Set by firstTimeLogin when a login bonus is on offer during a Facebook share. resetAfterPost
	/// then calls fbBonus instead of clearing isFBSharingUnderProgress, and showFbBonusComplete
	/// resets both.
	/// </summary>
	private bool displayFBloginBonus = false;

	/// <summary>
	/// Steps of the intro driven by postLevelCompleteAction. Each timed step sets the next one and
	/// re-invokes the method, and eMoveAll is both the step that levelCompleteAction sets and the
	/// one eAnimateButtons returns to.
	/// </summary>
	private enum LevelUPAnimStates
	{
		eAnimateScoreStars,
		eAnimateLevelUp,
		eAnimateLevelUpDescription,
		eAnimateUserCellContainer,
		eAnimateFBTwitter,
		eAnimateButtons,
		eAnimateHighScores,
		eMoveAll
	};

	/// <summary>
	/// Selects the popup that showOtherDialogues shows next. Each popup's handler sets it before
	/// calling or invoking showOtherDialogues, and the exit buttons reset it to the achievement
	/// step.
	/// </summary>
	LevelCompleteCloseDialoguesStates mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowAchievementUnlockDialogue;

	/// <summary>
	/// The chain normally runs in declaration order: achievements, booster unlock, rate-us, then
	/// the Facebook sync step, which always ends in showLevelMap or the sync panel.
	/// </summary>
	private enum LevelCompleteCloseDialoguesStates
	{
		eShowAchievementUnlockDialogue,
		eShowBoosterUnlockDialogue,
		eShowRateUsDialogue,
		eShowFbSyncDialogue
	};

	/// <summary>
	/// Holds the last value Unity passed to OnApplicationPause; OpenFacebookPage reads it to tell
	/// whether the first URL took the user out of the app.
	/// </summary>
	bool leftApp = false;

	/// <summary>
	/// Child index of the player's row inside mGridObject. It is read again from the leaderboard
	/// controller before each use, and 1 is only the starting value.
	/// </summary>
	private int userPositionInLeaderBoard = 1;
	/// <summary>
	/// Starts at eMoveAll, and levelCompleteAction sets it back to eMoveAll before every opening.
	/// </summary>
	private LevelUPAnimStates mAnimState = LevelUPAnimStates.eMoveAll;
	/// <summary>
	/// Resting local positions of the three bonus rows, 40 units apart (y = -20, -60, -100);
	/// OnEnable assigns them.
	/// </summary>
	private Vector3[] mBonusLabelPositions = new Vector3[3];
	/// <summary>
	/// Booster id found by the most recent ShowBoosterUnlockDialog, used there to check the
	/// booster's type; -1 until that runs.
	/// </summary>
	private int unlockedBoosterId = -1;
	static System.Action <ServerResponse> mp;


	void Start () 
	{
	}
	
	/// <summary>
	/// Hides the leaderboard grid while an AlertController popup is visible and shows it again
	/// afterwards. OnEnable subscribes and OnDisable unsubscribes, so an inactive dialog does not
	/// react.
	/// </summary>
	void HandleAlertVisibilityChanged(bool isVisible)
	{
		mGridObject.SetActive(!isVisible);
	}
	
	void OnDisable()
	{
		AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
	}
	
	/// <summary>
	/// Dispatcher for the exit chain. A handler either shows its popup and advances the state from
	/// its close callback, or advances the state and calls back here at once, so one call can
	/// cascade through several steps in one frame. Invoke also calls it by name, so its name must
	/// stay in step with those strings.
	/// </summary>
	void showOtherDialogues()
	{
		switch(mLevelCompleteDialogues)
		{
			case LevelCompleteCloseDialoguesStates.eShowAchievementUnlockDialogue:
				ShowAchievementUnockDialog();
				break;
			case LevelCompleteCloseDialoguesStates.eShowBoosterUnlockDialogue:
				ShowBoosterUnlockDialog();
				break;
			case LevelCompleteCloseDialoguesStates.eShowRateUsDialogue:
				showRateNowDialog();
				break;
			case LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue:
				showFBSync();
				break;
		}
	}
	
	/// <summary>
	/// Resets per-showing state each time the object becomes active: it stops leftover bonus
	/// tweens, clears the share flags and feedback text, re-subscribes to alert visibility, hides
	/// the grid until centeringGrid shows it, and rebuilds the label slots and their positions.
	/// </summary>
	void OnEnable()
   	{
		disableAllITweens();
		displayFBloginBonus = false;
		isTwitterSharingUnderProgress = false;
		isGoogleSharingUnderProgress = false;
		isFBSharingUnderProgress = false;
		animateShareFeedBackLabel(string.Empty);
		AlertController.AlertVisibilityChanged += HandleAlertVisibilityChanged;
		mCurrentBonusLabelIndex = 0;
		mGridObject.SetActive(false);
		mBonusLabelsArray = new GameObject[3];
		mBonusLabelsArray[0] = mTileBonus;
		mBonusLabelsArray[1] = mHintBonus;
		mBonusLabelsArray[2] = mTimeBonus;
		mBonusLabelPositions[0] = new Vector3(0,-20,0);
		mBonusLabelPositions[1] = new Vector3(0,-60,0);
		mBonusLabelPositions[2] = new Vector3(0,-100,0);
		// Disarms tap-to-skip; setTapValue, the open animation's oncomplete, arms it again.
		gameObject.GetComponent<UIButton>().isEnabled = false;

		// On the first showing mUserCellInGrid is still null because no row has been picked yet;
		// the empty catch swallows that and a missing LeaderboardCell.
		try{
			mUserCellInGrid.GetComponent<LeaderboardCell>().resetStars();
			mUserCellInGrid.GetComponent<LeaderboardCell>().setStarsVisibility(true);
		}catch{}
		// Labels are emptied and reactivated so that text or hidden state from the previous
		// showing cannot appear before the bonus chain refills them.
		mHintBonus.GetComponent<UILabel>().text = string.Empty;
		mTileBonus.GetComponent<UILabel>().text = string.Empty;
		mTimeBonus.GetComponent<UILabel>().text = string.Empty;
		mHintBonus.SetActive(true);
		mTileBonus.SetActive(true);
		mTimeBonus.SetActive(true);
		mBonusLabelContainer.SetActive(true);
		mBonusLabelContainer.GetComponent<UIWidget>().alpha = 1.0f;
	}
	
	/// <summary>
	/// Stopping the slide tweens also drops their oncomplete callbacks, so a chain left from a
	/// previous showing cannot continue into this one. Clearing the player's animating flag matters
	/// because retry, map and FB sync all return early while it is set.
	/// </summary>
	private void disableAllITweens()
	{
		iTween.Stop(mTileBonus);
		iTween.Stop(mHintBonus);
		iTween.Stop(mTimeBonus);
		CIGamePlayer.Instance().setAnimating(false);
	}
	
	/// <summary>
	/// Lays out the share row by child index: 1 is used as Twitter, 2 as Facebook and 3 as Google.
	/// Facebook is forced active and the other two are placed 70 units to either side of center, so
	/// the prefab must keep this child order.
	/// </summary>
	private void positioningShareContainerElements()
	{
		GameObject twitter = mShareObject.transform.GetChild(1).gameObject;
		GameObject fb = mShareObject.transform.GetChild(2).gameObject;
		GameObject google = mShareObject.transform.GetChild(3).gameObject;
		Vector3 actualPoint = new Vector3(0,0,0);
		fb.SetActive(true);
		
		actualPoint = twitter.transform.localPosition;
		actualPoint.x = -70f;
		twitter.transform.localPosition = actualPoint;
		
		actualPoint = google.transform.localPosition;
		actualPoint.x = 70f;
		google.transform.localPosition = actualPoint;
	}

	/// <summary>
	/// One-time layout chosen by UI scale, run before OnEnable. When mRoot.mScale is above 1 the
	/// retry and next buttons are stacked at x = 0 (y = 27 and y = -65) and the share row, feedback
	/// label, spinner, bonus container and header are moved; otherwise only the feedback label
	/// moves, to y = -250. Later MoveFrom tweens return to these positions.
	/// </summary>
	void Awake()
	{
		if(mRoot.mScale > 1.0f)
		{
			//All iphones
			Vector3 actualPoint = new Vector3(0,0,0);
			actualPoint = mRetryObject.transform.localPosition;
			actualPoint.x = 0f;
			actualPoint.y = 27f;
			mRetryObject.transform.localPosition = actualPoint;
			
			actualPoint = mNextLevelObject.transform.localPosition;
			actualPoint.x = 0f;
			actualPoint.y = -65f;
			mNextLevelObject.transform.localPosition = actualPoint;
      
			actualPoint = mShareObject.transform.localPosition;
			actualPoint.y = -70f;
			mShareObject.transform.localPosition = actualPoint;
			
			actualPoint = mShareFeedBackLabel.transform.localPosition;
			actualPoint.y = -130f;
			mShareFeedBackLabel.transform.localPosition = actualPoint;
			
			actualPoint = m_activityIndicator.gameObject.transform.localPosition;
			actualPoint.y = -100f;
			m_activityIndicator.gameObject.transform.localPosition = actualPoint;
			
			mBonusLabelContainer.SetActive(true);
			actualPoint = mBonusLabelContainer.transform.localPosition;
			actualPoint.y = -70;
			mBonusLabelContainer.transform.localPosition = actualPoint;
			
			actualPoint = mLevelUpObject.transform.localPosition;
			actualPoint.y = 270;
			mLevelUpObject.transform.localPosition = actualPoint;

			// The feedback label is positioned twice in this branch; this later assignment wins,
			// so it ends at y = -170.
			actualPoint = mShareFeedBackLabel.transform.localPosition;
			actualPoint.y = -170f;
			mShareFeedBackLabel.transform.localPosition = actualPoint;
		}
		else
		{
			Vector3 actualPoint = new Vector3(0,0,0);
			actualPoint = mShareFeedBackLabel.transform.localPosition;
			actualPoint.y = -250f;
			mShareFeedBackLabel.transform.localPosition = actualPoint;
		}
		positioningShareContainerElements();
	}

	/// <summary>
	/// First step of the bonus chain. The special-tile bonus is green + gold + super-tile. When the
	/// sum is positive it fills the current slot and the tween's oncomplete calls
	/// animateHintsBonus; otherwise the chain moves on in the same call. For example, special 0,
	/// hints 0 and moves 3 puts the moves label in slot 0.
	/// </summary>
	void animateSpecialTileBonus()
	{
		mCurrentBonusLabelIndex = 0;
		mBonusLabelContainer.SetActive(true);
		int specialtileBonus =  CIGameManager.Instance().mGreenBonus + CIGameManager.Instance().mGoldBonus + CIGameManager.Instance().mSuperTileBonus;

		if(specialtileBonus > 0)
		{
			GameObject tempBonusLabel = mBonusLabelsArray[mCurrentBonusLabelIndex];
	  		CIUtilities.PlaySound(mDialogueSlide);
			tempBonusLabel.SetActive(true);
			iTween.Stop(tempBonusLabel);
			string stringToAdd = CILocalizationManager.Instance().Get("specialtile_bonus");		
			tempBonusLabel.GetComponent<UILabel>().text = stringToAdd + " +" + specialtileBonus.ToString();
			tempBonusLabel.transform.localPosition = mBonusLabelPositions[mCurrentBonusLabelIndex];
			// Slide-in pattern shared by all four steps: the label is placed 400 units right of
			// its slot and tweened back by 400 over 0.4 s, e.g. slot 0 moves from (400, -20) to
			// (0, -20).
			Vector3 nextPosition = tempBonusLabel.transform.localPosition;
			nextPosition.x = nextPosition.x + 400;
			tempBonusLabel.transform.localPosition = nextPosition;
			nextPosition.x = nextPosition.x - 400;
			// iTween resolves oncomplete by method name on oncompletetarget, so renaming the next
			// step breaks the chain without a compile error.
			iTween.MoveTo(tempBonusLabel,iTween.Hash("position",nextPosition, "time", 0.4f,"islocal",true,
                                                     "oncomplete","animateHintsBonus","oncompletetarget", gameObject));
			// Advanced only after a label is used, so the next positive bonus takes the following
			// row.
			mCurrentBonusLabelIndex ++;
		}
		else
		{
			animateHintsBonus();
		}
	}
	
	/// <summary>
	/// Second step: the hint bonus alone, same slot and slide rules, continuing to
	/// animateMovesBonus whether or not it shows anything.
	/// </summary>
	void animateHintsBonus()
	{
		int hintBonus =  CIGameManager.Instance().mHintsBonus;
		if(hintBonus > 0)
		{
			GameObject tempBonusLabel = mBonusLabelsArray[mCurrentBonusLabelIndex];
			tempBonusLabel.SetActive(true);
			iTween.Stop(tempBonusLabel);
			string stringToAdd = CILocalizationManager.Instance().Get("hint_bonus");
			tempBonusLabel.GetComponent<UILabel>().text = stringToAdd + " +" + hintBonus.ToString();
			tempBonusLabel.transform.localPosition = mBonusLabelPositions[mCurrentBonusLabelIndex];
			Vector3 nextPosition = tempBonusLabel.transform.localPosition;
			nextPosition.x = nextPosition.x + 400;
			tempBonusLabel.transform.localPosition = nextPosition;
			nextPosition.x = nextPosition.x - 400;
	  		CIUtilities.PlaySound(mDialogueSlide);
			iTween.MoveTo(tempBonusLabel,iTween.Hash("position", nextPosition, 
                                                     "islocal",true, "time", 0.4f, 
                                                     "oncomplete","animateMovesBonus","oncompletetarget", gameObject));
			mCurrentBonusLabelIndex ++;
		}
		else
		{
			animateMovesBonus();
		}
	}
	
	/// <summary>
	/// Third step: the moves bonus, continuing to animateTimesBonus.
	/// </summary>
	void animateMovesBonus()
	{
		int moveBonus =  CIGameManager.Instance().mMovesBonus;
		if(moveBonus > 0)
		{

			GameObject tempBonusLabel = mBonusLabelsArray[mCurrentBonusLabelIndex];
			tempBonusLabel.SetActive(true);
			iTween.Stop(tempBonusLabel);
			string stringToAdd = CILocalizationManager.Instance().Get("moves_bonus");
			tempBonusLabel.GetComponent<UILabel>().text = stringToAdd + " +" + moveBonus.ToString();
			tempBonusLabel.transform.localPosition = mBonusLabelPositions[mCurrentBonusLabelIndex];
			Vector3 nextPosition = tempBonusLabel.transform.localPosition;
			nextPosition.x = nextPosition.x + 400;
			tempBonusLabel.transform.localPosition = nextPosition;
			nextPosition.x = nextPosition.x - 400;
	  		CIUtilities.PlaySound(mDialogueSlide);
			iTween.MoveTo(tempBonusLabel,iTween.Hash("position", nextPosition, "islocal",true, "time", 0.4f, "oncomplete","animateTimesBonus","oncompletetarget", gameObject));
			mCurrentBonusLabelIndex ++;
		}
		else
		{
			animateTimesBonus();
		}
	}
	
	/// <summary>
	/// Last step: the time bonus. It does not advance the slot index because no label follows, and
	/// it hands over to startFillAnimation.
	/// </summary>
	void animateTimesBonus()
	{
		int timeBonus =  CIGameManager.Instance().mTimeBonus;
		if(timeBonus > 0)
		{

			GameObject tempBonusLabel = mBonusLabelsArray[mCurrentBonusLabelIndex];
			tempBonusLabel.SetActive(true);
			iTween.Stop(tempBonusLabel);
			string stringToAdd = CILocalizationManager.Instance().Get("time_bonus");
			tempBonusLabel.GetComponent<UILabel>().text = stringToAdd + " +" + timeBonus.ToString();
			tempBonusLabel.transform.localPosition = mBonusLabelPositions[mCurrentBonusLabelIndex];
			Vector3 nextPosition = tempBonusLabel.transform.localPosition;
			nextPosition.x = nextPosition.x + 400;
			tempBonusLabel.transform.localPosition = nextPosition;
			nextPosition.x = nextPosition.x - 400;
	  		CIUtilities.PlaySound(mDialogueSlide);
			// oncompleteparams passes 0.8 through to startFillAnimation as its delay, matching the
			// default used when this bonus is zero.
			iTween.MoveTo(tempBonusLabel, iTween.Hash("position", nextPosition, "islocal",true, "time", 0.4f, "oncomplete", "startFillAnimation", "oncompleteparams", 0.8 , "oncompletetarget", gameObject));
		}
		else
		{
			startFillAnimation();
		}
	}
	
	/// <summary>
	/// Sums all six bonus fields into the star total that the player's cell animates into the
	/// profile picture, and at the same time fades the bonus container from 1 to 0 over 2.3 s after
	/// the delay. animationCompleted is the cell's completion delegate and continues to the
	/// buttons. userProfilePicAnimation passes 0 when there are no bonuses, so the fade starts at
	/// once.
	/// </summary>
	void startFillAnimation(float delay = 0.8f)
	{
		int totalCombinedBonus =  CIGameManager.Instance().mGreenBonus + CIGameManager.Instance().mGoldBonus + CIGameManager.Instance().mSuperTileBonus;
		totalCombinedBonus += CIGameManager.Instance().mHintsBonus;
		totalCombinedBonus += CIGameManager.Instance().mMovesBonus;
		totalCombinedBonus += CIGameManager.Instance().mTimeBonus;
		// onUpdate is sent to changeAlphaOfBonusLabelContainer on this object every frame of the
		// tween, with values going from 1 down to 0.
		iTween.ValueTo(gameObject,iTween.Hash("delay", delay, "from",1,"to", 0, "time",2.3f,"onUpdate","changeAlphaOfBonusLabelContainer"));	
		mUserCellInGrid.GetComponent<LeaderboardCell>().animateProfilePic(totalCombinedBonus, new LeaderboardDelegate(animationCompleted));
	}
	
	/// <summary>
	/// Applies the fade only while tap-to-skip is still armed. After a tap or the buttons' slide-in
	/// disarms it, the container keeps the alpha that stopAllAnimations or animationCompleted gave
	/// it.
	/// </summary>
	private void changeAlphaOfBonusLabelContainer(float value)
	{
		if(gameObject.GetComponent<UIButton>().isEnabled)
		{
			mBonusLabelContainer.GetComponent<UIWidget>().alpha = value;
		}
	}
	
	/// <summary>
	/// End of the fill animation. The share row is shown only when the leaderboard is online and
	/// the player has completed at least social_feature_level levels; the bonus container is then
	/// hidden with its alpha reset for the next showing, and the buttons come in.
	/// </summary>
	void animationCompleted()
	{
		// Cancels any delayed call of this method still queued by name, so the button slide cannot
		// be started a second time that way.
		CancelInvoke("animationCompleted");
		LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		if(leaderBoardController)
		{
			int socialFBlevel = 10;
			try
			{
				socialFBlevel = System.Convert.ToInt32 (CIGameEngine.Instance().mGameSettings["social_feature_level"]);
			}
			catch{}
			// social_feature_level defaults to 10 when missing or not numeric; e.g. with 10 and 9
			// levels completed the row stays hidden, and with 10 completed it appears.
			if(leaderBoardController.isLeaderBoardOffline() || socialFBlevel > CIGameManager.Instance().getNumberOfLevelsCompleted())
			{
				mShareObject.SetActive(false);
			}
			else
			{
				mShareObject.SetActive(true);
			}
		}
		mBonusLabelContainer.SetActive(false);
		mBonusLabelContainer.GetComponent<UIWidget>().alpha = 1.0f;
		animateButtons();
	}
	
	/// <summary>
	/// Clears the level-up running flag, stops the grid's first-time centering and activates retry
	/// and next. The slide-in from x = ±500 runs only if tap-to-skip is still armed, meaning the
	/// player has not tapped through, and it then disarms it so later taps do nothing.
	/// </summary>
	void animateButtons()
	{
		CIGamePlayer.Instance().mLevelUpAnimationRunning = false;
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(false);
		CIUtilities.PlaySound(mDialogueSlide);
		mNextLevelObject.SetActive(true);
		mRetryObject.SetActive(true);
		if(gameObject.GetComponent<UIButton>().isEnabled)
		{
			Hashtable hashValue = new Hashtable();
			hashValue["time"] = 0.4f;
			hashValue["easetype"] = iTween.EaseType.linear;
			hashValue["islocal"] = true;
			Vector3 temp = mNextLevelObject.transform.localPosition;
			temp.x = 500;
			hashValue["position"] = temp;
			// MoveFrom jumps to the given position and tweens back to where the object stood, so
			// next enters from the right and retry from the left. The same hashtable is reused
			// with only position changed.
			iTween.MoveFrom(mNextLevelObject,hashValue);
		  	temp = mRetryObject.transform.localPosition;
			temp.x = -500;
			hashValue["position"] = temp;
			iTween.MoveFrom(mRetryObject,hashValue);
			gameObject.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Intro state machine, entered from the open animation's onstart. Each timed step sets the
	/// next state and re-invokes itself by name after 0.8–1 s; eAnimateButtons only resets to
	/// eMoveAll. The eMoveAll branch, which levelCompleteAction selects, reveals the header texts,
	/// shows the leaderboard, logs completion analytics and hands over to centeringGrid.
	/// </summary>
	public void postLevelCompleteAction() {
		
		switch(mAnimState)
		{
		case LevelUPAnimStates.eAnimateScoreStars:
			CIGamePlayer.Instance().setAnimating(true);
			mAnimState = LevelUPAnimStates.eAnimateLevelUp;
			Invoke("postLevelCompleteAction",1.0f);
			break;
			
		case LevelUPAnimStates.eAnimateLevelUp:
			CIUtilities.PlaySound(mTapSound);
			mLevelUpObject.SetActive(true);
			mLevelNumberLabel.SetActive(true);
			iTween.PunchScale(mLevelUpObject, iTween.Hash("x", 0.2, "y", 0.2, "time", 1));
			iTween.PunchScale(mLevelNumberLabel, iTween.Hash("x", 0.2, "y", 0.2, "time", 1));			
			mAnimState = LevelUPAnimStates.eAnimateLevelUpDescription;
			Invoke("postLevelCompleteAction",1.0f);
			break;
			
		case LevelUPAnimStates.eAnimateLevelUpDescription:
			CIUtilities.PlaySound(mTapSound);
			mLevelUpDescription.SetActive(true);
			iTween.PunchScale(mLevelUpDescription, iTween.Hash("x", 0.2, "y", 0.2, "time", 1));
			// With a valid Facebook session the sequence jumps to the high-score step, otherwise
			// to the user-cell step; both paths rejoin at eAnimateFBTwitter.
			bool isValid = false;
			FacebookInterface fb = FacebookInterface.SharedInstance();
			isValid = fb.isSessionValid();
			if(isValid == false)
			{
				mAnimState = LevelUPAnimStates.eAnimateUserCellContainer;
			}
			else
			{
				mAnimState = LevelUPAnimStates.eAnimateHighScores;
			}
			Invoke("postLevelCompleteAction",1.0f);
			break;
			
		case LevelUPAnimStates.eAnimateUserCellContainer:
			CIUtilities.PlaySound(mTapSound);
			mAnimState = LevelUPAnimStates.eAnimateFBTwitter;
			Invoke("postLevelCompleteAction",1.000f);
			break;
		case LevelUPAnimStates.eAnimateFBTwitter:
			CIUtilities.PlaySound(mTapSound);
			mShareObject.SetActive(true);
			iTween.PunchScale(mShareObject, iTween.Hash("x", 0.2, "y", 0.2, "time", 1));
			mAnimState = LevelUPAnimStates.eAnimateButtons;
			Invoke("postLevelCompleteAction",1.0f);
			break;
		case LevelUPAnimStates.eAnimateButtons:
			mAnimState = LevelUPAnimStates.eMoveAll;
			break;
		case LevelUPAnimStates.eAnimateHighScores:
			CIUtilities.PlaySound(mTapSound);
			LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			if(leaderBoardController)
			{
				leaderBoardController.hideUnhideLeadrboard(true);
			}
			CIGamePlayer.Instance().setAnimating(false);
			mAnimState = LevelUPAnimStates.eAnimateFBTwitter;
			Invoke("postLevelCompleteAction",0.8000000f);
			break;
		// The share row is hidden here; animationCompleted or stopAllAnimations decides later
		// whether it appears.
		case LevelUPAnimStates.eMoveAll:
			mLevelUpObject.SetActive(true);
			mLevelNumberLabel.SetActive(true);
			mLevelUpDescription.SetActive(true);
			mShareObject.SetActive(false);
			mBonusLabel.SetActive(false);
			LevelCompleteLeaderboardController leaderBoardController1 = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			leaderBoardController1.hideUnhideLeadrboard(true);
			// Stays true until animateButtons clears it at the end of the intro.
			CIGamePlayer.Instance().mLevelUpAnimationRunning = true;
			CIGamePlayer.Instance().setAnimating(false);
			// centeringGrid runs 0.4 s later and keeps re-invoking itself at that interval until
			// the player's row can be found.
			Invoke("centeringGrid", 0.4f);
			// The attempt and one-time completion events guard against repeats through stored
			// progress keys, so re-entering this branch for the same level does not log them
			// twice.
			UpdateFlurryAttempts();
			CIGamePlayer.Instance().LogLevelTargetFlurryEvent();
			LogLevelCompletedOneTimeEvent();
			break;
		}	
	}
	
	/// <summary>
	/// Finds the player's row from the leaderboard's grid index, writes the total score and the
	/// bonus-star total into that cell, hides its outline, shows and centers the grid, then starts
	/// the profile animation 0.2 s later. Reposition runs both before and after CenterOn.
	/// </summary>
	void centeringGrid()
	{
		LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		try
		{
			if(board)
			{
				userPositionInLeaderBoard = board.getUserPositionInGrid();
			}
			mUserCellInGrid = mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject;
			int levelUPStars = CIGameManager.Instance().mGreenBonus + CIGameManager.Instance().mGoldBonus + CIGameManager.Instance().mSuperTileBonus + CIGameManager.Instance().mHintsBonus + CIGameManager.Instance().mMovesBonus + CIGameManager.Instance().mTimeBonus;
			mUserCellInGrid.GetComponent<LeaderboardCell>().SetScore(CIGamePlayer.Instance().mTotalScore.ToString(), levelUPStars.ToString());
			mUserCellInGrid.GetComponent<LeaderboardCell>().resetStars();
			mUserCellInGrid.GetComponent<LeaderboardCell>().SetOutLineVisibility(false);
			// The grid is laid out while still hidden, then activated just below.
			mGridObject.GetComponent<UIGrid>().Reposition();
			mGridObject.SetActive (true);
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOn(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
			mGridObject.GetComponent<UIGrid>().Reposition();
			Invoke("userProfilePicAnimation", 0.2f);
		}
		catch{
			board.leaderboardExceptionHandling();
			Invoke("centeringGrid", 0.4f);
		}
	}
	
	/// <summary>
	/// Reads the row index from the leaderboard again instead of reusing userPositionInLeaderBoard,
	/// re-centers on it, refreshes the cell's score and stars, then starts either the bonus chain
	/// or the fill directly.
	/// </summary>
	void userProfilePicAnimation()
	{
		int position = 1;
		LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		if(board)
		{
			position = board.getUserPositionInGrid();
		}
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOn(mGridObject.transform.GetChild(position).gameObject.transform);
		mUserCellInGrid = mGridObject.transform.GetChild(position).gameObject;
		// Same six-field sum that startFillAnimation later passes to the cell.
		int levelUPStars = CIGameManager.Instance().mGreenBonus + CIGameManager.Instance().mGoldBonus + CIGameManager.Instance().mSuperTileBonus + CIGameManager.Instance().mHintsBonus + CIGameManager.Instance().mMovesBonus + CIGameManager.Instance().mTimeBonus;
		mUserCellInGrid.GetComponent<LeaderboardCell>().SetScore(CIGamePlayer.Instance().mTotalScore.ToString(), levelUPStars.ToString());
		mUserCellInGrid.GetComponent<LeaderboardCell>().resetStars();
		// No bonus stars at all means no labels, so the fill starts with no delay.
		if (levelUPStars <= 0)
		{
			startFillAnimation(0.0f);
		}
		else
		{
			animateSpecialTileBonus();
		}
	}
	
	/// <summary>
	/// A tap on the dialog disarms tap-to-skip first, which stops the fade callback and the button
	/// slide from animating, then jumps everything to its end state.
	/// </summary>
	public void onPanelClick()
	{
		gameObject.GetComponent<UIButton>().isEnabled = false;
		stopAllAnimations();
	}
	
	/// <summary>
	/// Skip-to-end: applies the same share-row rule as animationCompleted, hides the bonus
	/// container at alpha 0, shows the buttons without sliding, clears the animating flag and asks
	/// the player's cell to finish its animation at once.
	/// </summary>
	void stopAllAnimations()
	{
		{	int socialFBlevel = 10;
			try
			{
				socialFBlevel = System.Convert.ToInt32 (CIGameEngine.Instance().mGameSettings["social_feature_level"]);
			}
			catch{}
			LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			if(leaderBoardController.isLeaderBoardOffline() || socialFBlevel > CIGameManager.Instance().getNumberOfLevelsCompleted())
			{
				mShareObject.SetActive(false);
			}
			else
			{
				mShareObject.SetActive(true);
			}
		}
		// Alpha 0 here, not 1 as in animationCompleted, so a later fade frame cannot show it; the
		// UIButton is already disabled, so changeAlphaOfBonusLabelContainer ignores such frames
		// anyway.
		mBonusLabelContainer.SetActive(false);
		mBonusLabelContainer.GetComponent<UIWidget>().alpha = 0.0f;
		mNextLevelObject.SetActive(true);
		mRetryObject.SetActive(true);
		CIGamePlayer.Instance().setAnimating(false);
		
		LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		if(board)
		{
			userPositionInLeaderBoard = board.getUserPositionInGrid();
			mUserCellInGrid = mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject;
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOn(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
			mGridObject.GetComponent<UIGrid>().Reposition();
		}
		// Uses the row found just above, or the one from an earlier centeringGrid when there is no
		// leaderboard controller.
		mUserCellInGrid.GetComponent<LeaderboardCell>().animationAbruptlyCompleted();
	}
	
	/// <summary>
	/// oncomplete of the open animation: arms tap-to-skip and clears the animating flag that retry,
	/// map and FB sync check.
	/// </summary>
	void setTapValue(){
		gameObject.GetComponent<UIButton>().isEnabled = true;
		CIGamePlayer.Instance().setAnimating(false);
	}
	
	/// <summary>
	/// Entry point when a level is won. The score is saved and posted and achievements updated
	/// before the dialog opens, and mAnimState is reset to eMoveAll before animateDialog schedules
	/// postLevelCompleteAction as its onstart, so the intro begins at the eMoveAll branch.
	/// </summary>
	public void levelCompleteAction()
	{
		CIUtilities.PlaySound(mDialogShowSFX);
		CIGameManager.Instance().updateBoosterAnalyticsToServer();
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(true);
		m_activityIndicator.StopAnimating();
		LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		// If the object was inactive, this runs OnEnable immediately, so its resets happen before
		// the labels are filled below.
		gameObject.SetActive(true);
		if(leaderBoardController)
			leaderBoardController.hideUnhideLeadrboard(false);
		// Saves the score locally before anything else reads it, then posts it to the server if a
		// Facebook session exists.
		TryPostScore();
		GameCenter.SharedInstance().postToGoogleLeaderBoard(CIGamePlayer.Instance().mCurrentLevel);
		UpdateLevelFailCount ();
		ProcessAchievements ();

		//Reset states
		mAnimState = LevelUPAnimStates.eMoveAll;
		mLevelUpObject.SetActive(false);
		mLevelNumberLabel.SetActive(false);
		mLevelUpDescription.SetActive(false);
		mShareObject.SetActive(false);

		// Open animation: it starts after 0.4 s and lasts 0.2 s; its onstart starts the intro and
		// its oncomplete arms tap-to-skip.
		Hashtable hashValue = new Hashtable();
		hashValue["x"] = -1;
		hashValue["time"] = 0.2;
		hashValue["delay"] = 0.4;
		hashValue["onstart"] = "postLevelCompleteAction";
		hashValue["onstarttarget"] = gameObject;
		hashValue["oncomplete"] = "setTapValue";
		hashValue["oncompletetarget"] = gameObject;
		mNextLevelObject.SetActive(false);
		mRetryObject.SetActive(false);
		CIGameManager.Instance().animateDialog(mLevelCompleteObject, hashValue);
		
		UILabel tempLabel = mLevelNumberLabel.GetComponent<UILabel>();
		tempLabel.text = "Level " + CIGamePlayer.Instance().mCurrentLevel;

		// Star rating of the final score picks which header and sub-header lists are used.
		int totalStars = CIGamePlayer.Instance().getStarForScore(CIGamePlayer.Instance().mTotalScore);

		//dialogue lable integration
		string descriptionKey = string.Empty;
		string subDescriptionKey = string.Empty;

		// Picks one random entry for the rating from star_header_descriptions and
		// star_sub_descriptions, e.g. 2 stars reads the "2" list in each table, and localizes it.
		// Random.Range with int bounds excludes the upper bound, so every index is valid for a
		// non-empty list.
		try
		{
			Dictionary<string, object> allHeaderDialogues = (Dictionary<string, object>)CIGameEngine.Instance().mLevelCompleteDialogues["star_header_descriptions"];
     		List<object> headerDialogues = (List<object>)allHeaderDialogues[totalStars.ToString()];
			int index = UnityEngine.Random.Range(0, headerDialogues.Count);
			descriptionKey = CILocalizationManager.Instance().Get(headerDialogues[index].ToString());
			Dictionary<string, object> allSubDialogues = (Dictionary<string, object>)CIGameEngine.Instance().mLevelCompleteDialogues["star_sub_descriptions"];
     		List<object> subDialogues = (List<object>)allSubDialogues[totalStars.ToString()];
			index = UnityEngine.Random.Range(0, subDialogues.Count);
			subDescriptionKey = CILocalizationManager.Instance().Get(subDialogues[index].ToString());
		}
		catch{
			// A missing table or list, a failed cast or an empty list lands here and falls back to
			// fixed keys per rating; a rating outside 1–3 leaves both keys empty.
			switch(totalStars)
			{
				case 1:
					descriptionKey = "star1header_description";
					subDescriptionKey = "star1_description";
					break;
				case 2:
					descriptionKey = "star2header_description";
					subDescriptionKey = "star2_description";
					break;
				case 3:
					descriptionKey = "star3header_description";
					subDescriptionKey = "star3_description";
					break;
			}
		}
		UILabel tempLabel1 = mLevelUpDescription.GetComponent<UILabel>();
		mLevelUpObject.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get(descriptionKey);
		tempLabel1.text = CILocalizationManager.Instance().Get(subDescriptionKey);
		LogGameGridRotationEvent();
		// flurry log for Level Rank
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		int current_level=  CIGamePlayer.Instance().mCurrentLevel;
		// Event parameters are staged in FlurryDict, which belongs to FlurryInterface and is
		// shared by every logger here. Each logger clears it before adding its entries, since Add
		// throws on a duplicate key.
		Dictionary<string,string> flurryParams = flurry_instance.FlurryDict;
		flurryParams.Clear();
		int starRank =  CIGamePlayer.Instance().getStarForScore(CIGamePlayer.Instance().mTotalScore);
		// Zero-padded level, e.g. level 7 gives "Level 007", and a 2-star rating gives "2 Star".
		string levelval = "Level "+current_level.ToString("000");
		string starval = starRank.ToString() + " Star";
		flurryParams.Add(levelval, starval);
		flurry_instance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelRanking, current_level, false);
		
		//for new s2s flurry events
		flurryParams.Clear();
		// The newer event swaps key and value, so the entry becomes "2 Star" → "Level 007".
		string temp = starval;
		starval = levelval;
		levelval = temp;
		flurryParams.Add(levelval, starval);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelRankingNew, false);

		LogFlurrySuccessTiming();
		
		//Facebook log event for Level Completed
		FacebookInterface facebook_instance = FacebookInterface.SharedInstance();
		// The Facebook event gets its own dictionary rather than the shared analytics one.
		Dictionary<string,string> fbParams = new Dictionary<string, string>();
		string levelvalue = "Level "+current_level.ToString("000");
		fbParams.Add("LEVEL", levelvalue);
		facebook_instance.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLevelCompleted, fbParams);
	}
	
	/// <summary>
	/// Replay button: first the ad step and click sound, then nothing more while an animation runs.
	/// Otherwise it grants the booster that unlocks for the next level, sends the player to
	/// showLevelMap when the kPowerupTypeSaveMe value is zero or less, and else closes the dialog
	/// and restarts through retryActionAnimation.
	/// </summary>
	public void retryAction()
	{
		showAdd();
		CIMainController.Instance().playClickSound();
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}			

		PowerupManager ref_powerupManager = PowerupManager.SharedInstance();
		int unlockedPowerUPForNextLevel = ref_powerupManager.GetUnlockedPowerupForNextLevel();
		
		// Any id other than 1021 is granted here, using the same count lookup as
		// ShowBoosterUnlockDialog.
		if(unlockedPowerUPForNextLevel != 1021)
		{
			int count = 0;
			try{
				
				Dictionary<string, object> mProduct = (Dictionary<string, object>)CIGameEngine.Instance().mGameSettings["intial_booster_count"];
	      		// A missing table, a missing key or a non-numeric value all fall to the catch, and
	      		// the grant uses 2.
	      		count = System.Convert.ToInt16(mProduct[unlockedPowerUPForNextLevel.ToString()]);
			}
			catch
			{
				count = 2 ;	
			}
			ref_powerupManager.AddPowerup(unlockedPowerUPForNextLevel, count);
		}		

		// The value comes back as an object and is converted through decimal, so a value such as
		// "3.0" also reads as 3.
		int nStandardLifes = (int)System.Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue));
		if(nStandardLifes <= 0)
		{
            showLevelMap();
			return;
		}

		CIGameManager.Instance().animateCloseDialog(mLevelCompleteObject,iTween.Hash("oncomplete", "retryActionAnimation",	"oncompletetarget", gameObject));
	}

	/// <summary>
	/// Close-animation callback shared by retry and next: hides the dialog and calls levelBegin on
	/// the main camera's CIGameScreen for mCurrentLevel as it now stands, unchanged for retry and
	/// already incremented for next.
	/// </summary>
	private void retryActionAnimation()
	{
		CIGamePlayer.Instance().setAnimating(false);
		mLevelCompleteObject.SetActive(false);
		CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		gameScreen.levelBegin();
	}

	/// <summary>
	/// Records the answer in the hasRated preference: 1 after accepting and opening the store page,
	/// 2 after declining. Only 1 stops canShowRateNowDialog from offering again. Either answer
	/// moves the chain on to the Facebook sync step.
	/// </summary>
	private void rateNowAlertClicked(AlertCloseStatus inState)
	{
		if(inState == AlertCloseStatus.kAlertCloseStatusOk)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.wordpuzzle");
			PlayerPrefs.SetInt("hasRated", 1);
		}else{
			PlayerPrefs.SetInt("hasRated", 2);
		}
		LogRateNowEvent (inState);
		mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue;
		showOtherDialogues();
	}
	
	/// <summary>
	/// Logs OK or CANCEL against the level, e.g. "Level007", written without the space the other
	/// events use.
	/// </summary>
	private void LogRateNowEvent(AlertCloseStatus inState)
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		string cond = (inState == AlertCloseStatus.kAlertCloseStatusOk)?("OK"):("CANCEL");
		string value = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		flurryDict.Add (cond, value);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kRateNowClicked, false);
	}
	
	/// <summary>
	/// Same shape as LogRateNowEvent, sent as the like-us event.
	/// </summary>
	private void LogLikeUsEvent(AlertCloseStatus inState)
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		string cond = (inState == AlertCloseStatus.kAlertCloseStatusOk)?("OK"):("CANCEL");
		string value = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		flurryDict.Add (cond, value);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kLikeUsClicked, false);
	}	

	/// <summary>
	/// Next button. When mCurrentLevel is below the completed count, meaning an earlier level was
	/// replayed, it increments the level and restarts directly; e.g. replaying 4 with 9 completed
	/// starts 5. Otherwise it asks the map to play the next-level animation and starts the exit
	/// chain from achievements.
	/// </summary>
	public void nextLevelAction()
	{
		showAdd();
		CIMainController.Instance().playClickSound();

        // Comparing with the completed count keeps the newest unlocked level out of this branch,
        // so a fresh clear always goes through the popups.
        if (CIGamePlayer.Instance().mCurrentLevel < CIGameManager.Instance().getNumberOfLevelsCompleted())
        {
            CIGamePlayer.Instance().mCurrentLevel++;
			CIGameManager.Instance().animateCloseDialog(mLevelCompleteObject,iTween.Hash("oncomplete", "retryActionAnimation",	"oncompletetarget", gameObject));
			return;
        }
        CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eShowNextLevelAnimAndProceed;

		mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowAchievementUnlockDialogue;
		showOtherDialogues();
	}
	
	/// <summary>
	/// True when the player has not accepted (hasRated != 1) and the level is at least
	/// rate_now.from_level and a multiple of level_interval; e.g. with from 10 and interval 5,
	/// levels 10, 15 and 20 pass and 12 does not. A missing rate_now throws, and an interval of 0
	/// throws on the modulo.
	/// </summary>
	bool canShowRateNowDialog()
	{
		bool canShowRateNow = false;
		int alreadyRated = PlayerPrefs.GetInt("hasRated",0);
		Dictionary<string,object> tmp = (Dictionary<string,object>)CIGameEngine.Instance().mGameSettings["rate_now"];
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		int level = System.Convert.ToUInt16(tmp["from_level"]);
		int interval = System.Convert.ToUInt16(tmp["level_interval"]);
		
		// Declining stores 2, which still passes the != 1 test, so the prompt can come back at a
		// later qualifying level.
		if(alreadyRated != 1 && currentLevel >= level && currentLevel % interval == 0)
		{
			canShowRateNow = true;
		}
		return canShowRateNow;
	}
	
	/// <summary>
	/// Runs the same test as canShowRateNowDialog. When it passes and an alert controller exists,
	/// it shows the rate prompt, hides the leaderboard and returns true; rateNowAlertClicked then
	/// moves the chain on. When it fails it shows nothing and does not change
	/// mLevelCompleteDialogues.
	/// </summary>
	public bool showRateNowDialog()
	{ 
		bool isValidScenario = false;
		 int alreadyRated = PlayerPrefs.GetInt("hasRated",0);
		 Dictionary<string,object> tmp = (Dictionary<string,object>)CIGameEngine.Instance().mGameSettings["rate_now"];
		 int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		 int level = System.Convert.ToUInt16(tmp["from_level"]);
		 int interval = System.Convert.ToUInt16(tmp["level_interval"]);
		
		 if(alreadyRated != 1 && currentLevel >= level && currentLevel % interval == 0)
		 {		
			AlertController alertController = AlertController.SharedInstance ();
			if (alertController) 
			{
				string enjoyingZalretra= CILocalizationManager.Instance().Get("enjoyingcipher");
				string reviewText =CILocalizationManager.Instance().Get("review");
				string okayString =CILocalizationManager.Instance().Get("ratenow");
				string imageName = "rateus_icon";
				string closeButtonText = string.Empty;
				// rateNowAlertClicked receives the close status whichever way the prompt is
				// dismissed.
				alertController.InitAlertWithImage(enjoyingZalretra, reviewText, imageName, closeButtonText, rateNowAlertClicked, null, okayString, null, 0, AlertCloseButtonStatus.kDisplayClose);
				alertController.setImageSize(250, 200);
				alertController.m_alertType = AlertType.KAlertTypeRateNow;
				LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		 		if(leaderBoardController)
		 		{
					leaderBoardController.hideUnhideLeadrboard(false);
				}
		  		alertController.Show ();
				isValidScenario = true;
			}
		}
	  return isValidScenario;
	}

	/// <summary>
	/// Facebook sync step of the chain. With a session it offers like-us 0.8 s later unless
	/// PageLiked is set; without one it hides this dialog and shows mFBSynch instead. Every other
	/// path, including a level outside the schedule, ends in showLevelMap.
	/// </summary>
	public void showFBSync()
	{
		CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas (false);
		// While an animation runs this returns without acting, leaving the chain where it is.
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}	
		CIUtilities.PlaySound(mTapSound);
		bool isSessionValid = false;
		FacebookInterface fb = FacebookInterface.SharedInstance ();
		isSessionValid = fb.isSessionValid ();
		List<object> lFBsyncConfig = null;
		// A missing or wrongly typed entry leaves the list null; the next try then fails on the
		// index and keeps the defaults.
		try {
			lFBsyncConfig = (List<object>)CIGameEngine.Instance().mGameSettings["fb_sync_config"];

		}
		catch{}
		// Defaults used when fb_sync_config is absent; if the list has only one element, start is
		// read from it and interval stays 8.
		int start = 2;
		int interval = 8;
		try
		{
			start = Convert.ToInt16(lFBsyncConfig[0]);
			interval = Convert.ToInt16(lFBsyncConfig[1]);
		}
		catch{}
		bool isinterval = CIGamePlayer.Instance().mCurrentLevel % interval == 0;
		bool isaboveFirst = CIGamePlayer.Instance().mCurrentLevel >= start;
		bool isFirst = CIGamePlayer.Instance().mCurrentLevel == start;
		// The step fires on the start level, or on a multiple of interval at or above start; e.g.
		// start 2 and interval 8 qualify levels 2, 8 and 16, not 3 or 12.
		bool criteriaMeet = ((isinterval && isaboveFirst) || isFirst);
		if(criteriaMeet)
		{
			int liked = PlayerPrefs.GetInt("PageLiked",0);
			// fbSyncValue is set to 1 before the sync panel takes over from this dialog.
			if(!isSessionValid)
			{
				PlayerPrefs.SetInt("fbSyncValue",1);
				Resources.UnloadUnusedAssets();
				gameObject.SetActive(false);
				mFBSynch.SetActive (true);
			}
			else
			{
				if(liked == 0)
				{
					CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas (false);
					Invoke("showLikeUs", 0.8f);
				}
				else
				{
					showLevelMap();
				}
			}
		}
		else
		{
			showLevelMap();
		}
	}
	
	/// <summary>
	/// Shown 0.8 s after showFBSync when a session exists and PageLiked is still 0; LikeUsCompleted
	/// receives the answer.
	/// </summary>
	void showLikeUs()
	{
		AlertController alertController = AlertController.SharedInstance ();
		alertController.m_alertType = AlertType.KAlertTypeLikeUs;
		string message =  CILocalizationManager.Instance().Get("likeuson");
		string headerText = CILocalizationManager.Instance().Get("likeUsHeader");
		alertController.InitAlertWithImage(headerText, message, string.Empty, string.Empty, LikeUsCompleted,string.Empty, string.Empty, null, 0, AlertCloseButtonStatus.kDisplayClose);
		alertController.Show ();
	}
	
	/// <summary>
	/// Restores the sync atlas that showFBSync released, logs the answer and, on OK, opens the
	/// page. Both answers end at showLevelMap.
	/// </summary>
	void LikeUsCompleted(AlertCloseStatus status)
	{
		CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas (true);
		LogLikeUsEvent (status);
		if(status == AlertCloseStatus.kAlertCloseStatusOk)
		{
			// This screen is already hidden here, so the persistent main controller runs the coroutine.
			CIMainController.Instance().StartCoroutine(OpenFacebookPage());
			showLevelMap();
		}
		else
		{
			showLevelMap();
		}
	}

	/// <summary>
	/// Tries the first URL, waits one second, and opens the web address only if leftApp has not
	/// become true in that time.
	/// </summary>
	private IEnumerator OpenFacebookPage()
	{
		Application.OpenURL("fb://profile/100000000000001");
		yield return new WaitForSeconds(1f);
		if(!leftApp)
			Application.OpenURL("https://www.facebook.com/examplegamepage");
	}

	/// <summary>
	/// Unity passes true when the app is paused and false when it resumes.
	/// </summary>
	void OnApplicationPause (bool pauseStatus) {
		leftApp = pauseStatus;
	}
	
	/// <summary>
	/// Credits getLikeUsBonusCount bolts to cash_balance before the alert appears, shows the bolt
	/// image and amount, and sets PageLiked when the alert closes.
	/// </summary>
	void showLikeUsBonus()
	{
		string message = null;
		string headerText =  CILocalizationManager.Instance().Get("likeus_bonus");
		string buttonText = CILocalizationManager.Instance().Get("continue");
		string imagePath;
		string powerUpheader = null;
		
		int bonusCount = CIUtilities.getLikeUsBonusCount();
		
		string powerUpStore = CILocalizationManager.Instance().Get("like_us_bonus_granted");
		message = string.Format(powerUpStore,bonusCount, CILocalizationManager.Instance().Get("Bolts"));
		powerUpheader = "Bolts_header";
		imagePath = "bolt";
		
		// e.g. a balance of 40 and a bonus of 5 stores 45.
		int creditedAmount = CIGamePlayer.Instance ().GetIntInProgress ("cash_balance", 0);
		CIGamePlayer.Instance().SetIntInProgress("cash_balance", creditedAmount + bonusCount);
		
		AlertController ref_alert = AlertController.SharedInstance();
		if(null != ref_alert)
		{
			ref_alert.InitAlertWithImage(headerText, message, imagePath, CILocalizationManager.Instance().Get(powerUpheader),
			     likeUsBonusCompleted, null, buttonText,null, bonusCount, AlertCloseButtonStatus.kDisplayClose);
			ref_alert.m_alertType = AlertType.kAlertTypeWithImage;
			ref_alert.Show();
		}
		
	}

	/// <summary>
	/// Setting PageLiked keeps showFBSync from offering like-us again, then continues to
	/// showLevelMap.
	/// </summary>
	void likeUsBonusCompleted(AlertCloseStatus status)
	{
		PlayerPrefs.SetInt("PageLiked",1);
		showLevelMap();
	}
	
	
	/// <summary>
	/// Map button: after the ad step and the animation check, it picks the map animation. A first
	/// clear (level_attempt_N at most 1) plays the next-level animation and later clears play none;
	/// the exit chain then starts from achievements.
	/// </summary>
	public void goToLevelMap()
	{
		showAdd();
		CIMainController.Instance().playClickSound();
		if(CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		string flurryAttemptKey = string.Format ("level_attempt_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
		int value = CIGamePlayer.Instance ().GetIntInProgress (flurryAttemptKey, 0);
		// e.g. level_attempt_5 of 1 or less sets eJustShowNextLevelAnim, and 3 sets eNone.
		if (value <= 1) {
			CIGamePlayer.Instance ().mShowNextLevelAnim = LevelMapState.eJustShowNextLevelAnim;
		} else {
			CIGamePlayer.Instance ().mShowNextLevelAnim = LevelMapState.eNone;
		}
		mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowAchievementUnlockDialogue;
		showOtherDialogues();
	}

	/// <summary>
	/// Shows the level-complete interstitial when the ad manager allows this placement and one is
	/// loaded; otherwise it increments that placement's counter.
	/// </summary>
	private void showAdd()
	{
		if(CIAdManager.SharedInstance().canShowAdd(CIAdManager.GameAddLocation.eLevelCompleted) &&
		   CIAdManager.SharedInstance().isAddAvailable())
		{
			CIAdManager.SharedInstance().showAdd(CIAdManager.GameAddLocation.eLevelCompleted);
		}
		else
		{
			CIAdManager.SharedInstance().IncrementAddCount(CIAdManager.GameAddLocation.eLevelCompleted);
		}
	}
	
	/// <summary>
	/// End of the exit chain. It hides the dialog and flags a map transition, but for early levels
	/// it starts the next level instead: if mCurrentLevel + 1 is beyond the completed count and no
	/// higher than maxLevel, the level is incremented and started. E.g. having just cleared 3 with
	/// 3 completed, level 4 begins; after clearing 10, the map opens.
	/// </summary>
	private void showLevelMap()
	{
		DebugUtility.Log("LevelComplete showLevelMap call");
		Resources.UnloadUnusedAssets();
		CIGamePlayer.Instance().setAnimating(false);	
		CIGamePlayer.Instance().mGoToLevelMap = true;	
		gameObject.SetActive(false);
		int maxLevel = 10 ; 
		// maxLevel drops from 10 to 5 while canShowFreeBoltsCredit is true.
		if(CIGameManager.Instance().canShowFreeBoltsCredit()) // if true for new users.. we need sync only till free bolts screen
		{
			maxLevel = 5 ;
		}
		int trueLevel = CIGamePlayer.Instance().mCurrentLevel + 1 ;
		// Replaying an earlier level fails the first test, so it always returns to the map.
		if( trueLevel > CIGameManager.Instance().getNumberOfLevelsCompleted() && trueLevel <= maxLevel )
		{
			CIGameScreen gameScreen = Camera.main.gameObject.GetComponent<CIGameScreen>();
			CIGamePlayer.Instance().mCurrentLevel++;
			gameScreen.levelBegin();
		}
		else
		{
			GameObject mLevelMapPage =  mLevelMapObject;
			CILevelMapController lLevelMapController = mLevelMapPage.GetComponent<CILevelMapController>();
			lLevelMapController.showLevelMap(true, false, true);
		}
	}
	
	/// <summary>
	/// Closes the dialog with its animation, then calls showLevelMap by name from the oncomplete.
	/// </summary>
	void showLevelMapAnimation()
	{
		CIGameManager.Instance().animateCloseDialog(mLevelCompleteObject, iTween.Hash("oncomplete", "showLevelMap", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Saves the score locally when it beats the stored one. With a Facebook session it then posts
	/// the current score together with every level since last_post_level that has a stored score,
	/// and saves the progress profile whether or not a score post was sent.
	/// </summary>
	void TryPostScore()
	{
		// isBetteredScore is asked again further down, after this save, for the server decision.
		if(CIGameManager.Instance().isBetteredScore(CIGamePlayer.Instance().mTotalScore))
		{
			CIGameManager.Instance ().addValidScoreToLevelsScore (CIGamePlayer.Instance ().mTotalScore);
		}
	
		//proceed for post to server if facebook is valid
		FacebookInterface fb = FacebookInterface.SharedInstance ();
		if (true == fb.isSessionValid ()) {
			///debug logs
			DebugUtility.Log("Zalretra: Posting Score ****");
			///debug logs ends
			int levelNumber = CIGamePlayer.Instance().mCurrentLevel;
			int userscore = CIGamePlayer.Instance().mTotalScore;
			Dictionary<string, object> missedLevelsScore = GetOldScoreDict(levelNumber);

			// Post only when there is something new: a better score, or earlier levels not yet
			// posted.
			if(CIGameManager.Instance().isBetteredScore(userscore) || missedLevelsScore.Count > 0)
			{
				LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
				ServerInterface.SharedInstance().postScoreToServer(leaderBoardController.mNotifyUsersList, fb.getInstalledFriendsIds(), userscore, levelNumber, missedLevelsScore, CIGameManager.Instance().getLevelsScoresDict(), delegate(ServerResponse response) {
					// On success the pending level-score store is cleared and last_post_level only
					// moves forward, so a response for a lower level cannot move it back.
					if (response.m_status == eResponseStatus.Success)
					{
						CIGameManager.Instance().clearLevelsScoreDict ();
						int lastPostedLevel = CIGamePlayer.Instance().GetIntInProgress("last_post_level", 0);
						if(levelNumber > lastPostedLevel)
						{
							CIGamePlayer.Instance().SetIntInProgress("last_post_level", levelNumber);
						}

						///debug logs
						DebugUtility.Log("Zalretra: Post Score Successful");
						///debug logs end
					} else {
						///debug logs						
						DebugUtility.Log("Zalretra: Post Score Failure");
						///debug logs end
					}
				});
			}
			// The progress save is sent independently of the score post, and its result is only
			// logged.
			ServerInterface.SharedInstance().SaveProfileData(SaveProfileDataType.Progress, delegate(ServerResponse response) {
				if (response.m_status == eResponseStatus.Success)
				{
					///debug logs
					DebugUtility.Log("Zalretra: Save Data Successful");
					///debug logs end
				} else {
					///debug logs
					DebugUtility.Log("Zalretra: Save Data Failure");
					///debug logs end
				}
			});
		}
	}

	/// <summary>
	/// Collects stored scores for levels last_post_level + 1 through currentLevel from
	/// levelprogress, keyed by the level number as a string; e.g. last posted 3 and current 6 reads
	/// level4 to level6 and skips any with no entry. Returns an empty dictionary when nothing is
	/// pending.
	/// </summary>
	Dictionary<string, object> GetOldScoreDict ( int currentLevel )
	{
		Dictionary<string, object> allLevelsTobePosted = new Dictionary<string, object>();

		//Get the level data 
		int savedLevel = CIGamePlayer.Instance().GetIntInProgress("last_post_level", 0);
		
		Dictionary<string, object> levelProgress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
		
		// When last_post_level is already at or above currentLevel the loop does not run.
		for (int i = savedLevel + 1; i <= currentLevel; i++)
		{
			string levelKey = "level" + i;
			if (levelProgress.ContainsKey(levelKey))
			{
				Dictionary<string, object> levelProgressDict = levelProgress[levelKey] as Dictionary<string, object>;
				// Score goes through decimal and is truncated to int, e.g. "1250.0" gives 1250.
				int score = ((int)Convert.ToDecimal(levelProgressDict["Score"]));
				allLevelsTobePosted.Add(i.ToString(), score);
			}
		}
		
		return allLevelsTobePosted;
	}
	
	/// <summary>
	/// Callback for the Facebook photo post. A non-null response counts as success: it shows the
	/// success label and, when a post id comes back, tags the entries ranked next to the player. A
	/// null response shows the failure label. Either way the share row returns and the spinner
	/// stops.
	/// </summary>
	void resetAfterPost(string s, object responseData)
	{
		string postId = string.Empty;
		if(responseData != null)
		{
			animateShareFeedBackLabel(CILocalizationManager.Instance().Get("shareFeedBackSuccess"));
			Dictionary<string, object> dict = (Dictionary<string, object>)responseData;
			postId = dict["id"].ToString();
			if(!string.IsNullOrEmpty(postId))
			{
				FacebookInterface fb = FacebookInterface.SharedInstance();
				LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
				// getUserIndex is zero-based, so userPosition is one more; neighbours are looked
				// up with userPosition - 1 and userPosition + 1, e.g. index 2 looks up 2 and 4.
				int userPosition = leaderBoardController.getUserIndex() + 1;
				List<object> obj = new List<object>();
				string temp = leaderBoardController.getFBIdByRank(userPosition - 1);
				if(!string.IsNullOrEmpty(temp))
				{
					obj.Add(temp);
				}
				temp = leaderBoardController.getFBIdByRank(userPosition + 1);
				if(!string.IsNullOrEmpty(temp))
				{
					obj.Add(temp);
				}
				
				List<object> ojbarr = new List<object>();
				if(null != obj)
				{
					foreach(object id in obj)
					{
						Dictionary<string, object> dict2 = new Dictionary<string, object>();
						string keyname = id.ToString();
						dict2["tag_uid"] = keyname;
						ojbarr.Add(dict2);
					}
					
					// Tags are serialized as a JSON array of tag_uid objects, then backslashes
					// become spaces and double quotes become single quotes before the string is
					// passed to tagFriendsToPhoto.
					string s1 = MiniJSON.Json.Serialize(ojbarr);
					s1 = s1.Replace('\\',' ');
					s1 = s1.Replace('"','\'');
					
					// Tagging is skipped when neither neighbour has an id.
					if(obj.Count > 0)
					{
						fb.tagFriendsToPhoto(postId, s1, photoTagCompleted);
					}
				}
			}
		}
		else
		{
			animateShareFeedBackLabel(CILocalizationManager.Instance().Get("shareFeedBackFailed"));
		}
		mShareObject.SetActive(true);
		m_activityIndicator.StopAnimating();
		// With a login bonus pending, the sharing flag stays set until showFbBonusComplete, which
		// blocks another share while the bonus alert is open.
		if(displayFBloginBonus)
		{
			fbBonus();
		}
		else
		{
			isFBSharingUnderProgress = false;
		}
		
	}
	
	void photoTagCompleted(string s, object obj)
	{
	}
	
	/// <summary>
	/// Builds the share text. The base message only has the level. When the entry below the player
	/// (userPosition + 1) is a friend with a name and not a bot, the text names them: the crown
	/// message when the player is first, otherwise a message that also gives the player's ordinal
	/// place.
	/// </summary>
	string getFacebookPhotoShareMessage()
	{
		string photoContextMsg = string.Empty;
		string msgString = CILocalizationManager.Instance().Get("level_complete_post_message");
		msgString = CILocalizationManager.Instance().Get("level_complete_post_message_Android");
		photoContextMsg = string.Format(msgString, CIGamePlayer.Instance().mCurrentLevel.ToString());
		
		LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		int userPosition = leaderBoardController.getUserIndex() + 1;
		// userPosition 1 means the player is at the top, so the neighbour named is the one ranked
		// just below.
		if(userPosition == 1)
		{
			string temp = leaderBoardController.getFBIdByRank(userPosition + 1);
			string tempName = string.Empty;
			if(!string.IsNullOrEmpty(temp) && !leaderBoardController.isBotId(temp))
			{
				tempName = leaderBoardController.getFriendNameByFBId(temp);
			}
			
			if(!string.IsNullOrEmpty(tempName))
			{
				msgString = CILocalizationManager.Instance().Get("level_complete_post_message_crown");
				msgString = CILocalizationManager.Instance().Get("level_complete_post_message_crown_Android");
				photoContextMsg = string.Format(msgString, CIGamePlayer.Instance().mCurrentLevel.ToString(), tempName);
			}
		}
		else
		{
			string temp = leaderBoardController.getFBIdByRank(userPosition + 1);
			string tempName = string.Empty;
			if(!string.IsNullOrEmpty(temp) && !leaderBoardController.isBotId(temp))
			{
				tempName = leaderBoardController.getFriendNameByFBId(temp);
			}
			
			if(!string.IsNullOrEmpty(tempName))
			{
				msgString = CILocalizationManager.Instance().Get("level_complete_post_message_Frnd");
				msgString = CILocalizationManager.Instance().Get("level_complete_post_message_Frnd_Android");
				string intPart = userPosition.ToString();
				// 11–13 take "th" based on the last two digits; otherwise the last digit picks st,
				// nd or rd, e.g. 2 → 2nd, 12 → 12th, 21 → 21st, 113 → 113th.
				int lastTwoDigits = userPosition % 100;
				if(lastTwoDigits >= 11 && lastTwoDigits <= 13)
					intPart += "th";
				else if((userPosition)%10 == 1)
					intPart += "st";
				else if((userPosition)%10 == 2)
					intPart += "nd";
				else if((userPosition)%10 == 3)
					intPart += "rd";
				else
					intPart += "th";
				photoContextMsg = string.Format(msgString, CIGamePlayer.Instance().mCurrentLevel.ToString(), tempName, intPart);
			}
		}
		return photoContextMsg;
	}
	
	/// <summary>
	/// Waits for the end of the frame so ReadPixels reads the finished frame, copies a window of
	/// the screen into a texture and encodes it as PNG for postImage. The spinner runs while the
	/// post is in flight.
	/// </summary>
	IEnumerator takeScreenshotFB()
	{
		yield return new WaitForEndOfFrame ();
		int textureWidth = 0;
		int textureHeight = 0;
		float captureWindowWidth = 0;
		float captureWindowHeight = 0;
		float captureWindowIntialXPosition = 0;
		float captureWindowIntialYPosition = 0;
		// ReadPixels measures from the bottom-left, so both windows start a quarter up and cover
		// the top three quarters; at scale 1 or less the width is the middle 3/4. E.g. 640×960 at
		// scale 1 reads 480×720 from (80, 240).
		if(mRoot.mScale <= 1)
		{
			//Standard iphones
			captureWindowIntialXPosition = Screen.width/8;
			captureWindowIntialYPosition = Screen.height/4;
			captureWindowWidth = 3*Screen.width/4;
			captureWindowHeight = 3*Screen.height/4;
			textureWidth = (int)captureWindowWidth;
			textureHeight = (int)captureWindowHeight;
		}
		else if(mRoot.mScale > 1)
		{
			captureWindowIntialXPosition = 0;
			captureWindowIntialYPosition = Screen.height/4;
			captureWindowWidth = Screen.width;
			captureWindowHeight = 3*Screen.height/4;
			textureWidth = (int)captureWindowWidth;
			textureHeight = (int)captureWindowHeight;
		}
		
		Rect CaptureWindow = new Rect(captureWindowIntialXPosition,
		                              captureWindowIntialYPosition,
		                              captureWindowWidth,
		                              captureWindowHeight);
		
		FacebookInterface fb = FacebookInterface.SharedInstance();

		Texture2D tex2d = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
		RenderTexture screenshotRenderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.Default);
		
		int destX = 0;
		int destY = 0;
		// The texture is sized to the window, so the read writes it fully from (0, 0).
		tex2d.ReadPixels(CaptureWindow, destX, destY);
		animateShareFeedBackLabel(CILocalizationManager.Instance().Get("shareFeedBack"));

		screenshotRenderTexture.Release();
		screenshotRenderTexture = null;
		// The PNG bytes are taken before the texture reference is dropped; postImage receives only
		// the bytes.
		byte[] image = tex2d.EncodeToPNG();
		tex2d = null;
		string message = getFacebookPhotoShareMessage();
		m_activityIndicator.StartAnimating();
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(false);
		// Without a session at this point the share ends here: the failure label shows, the
		// spinner stops and the flag is cleared.
		if(fb.isSessionValid())
		{
			fb.postImage(image, message, resetAfterPost);
		}
		else
		{
			animateShareFeedBackLabel(CILocalizationManager.Instance().Get("fbLoginFailed"));
			m_activityIndicator.StopAnimating();
			isFBSharingUnderProgress = false;
		}
	}

	/// <summary>
	/// Shows the text at full alpha and fades it to 0 over 2 s. OnEnable and the capture methods
	/// pass an empty string to reset it.
	/// </summary>
	void animateShareFeedBackLabel(string inText)
	{
		mShareFeedBackLabel.SetActive(true);
		mShareFeedBackLabel.GetComponent<UILabel>().text = inText;
		mShareFeedBackLabel.GetComponent<UILabel>().alpha = 1f;
		// The tween runs on the label but sends its onUpdate to this object's
		// changeAlphaOfFeedBackLabel.
		iTween.ValueTo(mShareFeedBackLabel,iTween.Hash("time",2f,"from",1,"to", 0, "onUpdate","changeAlphaOfFeedBackLabel", "onUpdateTarget",gameObject));	
	}
	
	void changeAlphaOfFeedBackLabel(float value)
	{
		mShareFeedBackLabel.GetComponent<UILabel>().alpha = value;
	}



	/// <summary>
	/// Polls every 0.1 s for the PNG that Application.CaptureScreenshot writes, giving up after
	/// about 2 s, then shows the sharing label and shares 0.4 s later. After a timeout it still
	/// goes on with whatever the path holds.
	/// </summary>
	IEnumerator takeScreenshotGoogle()
	{
		string pathToImage = Application.persistentDataPath + "/LevelCompleteScreen.png";

		float elaspesedTime = 0;
		// The file is written after the frame renders, so it does not exist yet when
		// captureScreenShotGoogle starts this coroutine.
		while (false == File.Exists(pathToImage))
		{
			elaspesedTime += 0.1f;
			if (elaspesedTime > 2)
				break;

			yield return new WaitForSeconds(0.1f);
		}
		animateShareFeedBackLabel(CILocalizationManager.Instance().Get("shareFeedBack"));
		Invoke("shareOnGoogle", 0.4f);
	}
	
	/// <summary>
	/// Outside the editor this builds an Android ACTION_SEND intent carrying the screenshot's file
	/// URI and the localized level text, restricts it to one target package and starts it from
	/// Unity's current activity. In the editor it sends nothing.
	/// </summary>
	void shareOnGoogle()
	{

		string path = Application.persistentDataPath + "/LevelCompleteScreen.png";
		string msgString = CILocalizationManager.Instance().Get("share_text_google");
		string tempString = msgString;
  		string strMessage = string.Format(tempString, CIGamePlayer.Instance().mCurrentLevel.ToString());
		if(!Application.isEditor)
		{
			
			// Each call goes through the JNI bridge, so the Java method and constant names must
			// match exactly.
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
			
			intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"), strMessage);
			intentObject.Call<AndroidJavaObject>("setType","image/jpeg");
			intentObject.Call<AndroidJavaObject>("setPackage","com.google.android.apps.plus");
			
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject);  
		}
	}
	
	/// <summary>
	/// Clears the feedback label, starts takeScreenshotFB by name, and logs the share with the same
	/// level parameter to both analytics and Facebook.
	/// </summary>
	void captureScreenShotFB()
	{
		animateShareFeedBackLabel(string.Empty);
		m_activityIndicator.StopAnimating();
		StartCoroutine("takeScreenshotFB");
		//Flurry Event Needs to be logged
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		flurryDict.Add ("FB_LevelUp", str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVirality,false);
		//Facebook Event Needs to be logged
		FacebookInterface facebook_instance = FacebookInterface.SharedInstance();
		// The Facebook event is passed the shared analytics dictionary just filled above.
		facebook_instance.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbEShares,flurryDict);
	}


	
	/// <summary>
	/// Facebook share button, which the flag keeps from running twice. It centers the player's row
	/// without animation; with a session it captures 0.8 s later. Without one it logs in first,
	/// refreshes the grid and captures through startCapturingScreen, possibly queuing the
	/// first-login bonus. If login fails, it reports the failure and clears the flag.
	/// </summary>
	public void PostToFBAction()
	{
		if(!isFBSharingUnderProgress)
		{
			isFBSharingUnderProgress = true;
			LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			userPositionInLeaderBoard = board.getUserPositionInGrid();
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(true);
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOnWithOutAnimation(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
			m_activityIndicator.StartAnimating();
			FacebookInterface fb = FacebookInterface.SharedInstance();
			if(fb.isSessionValid())
			{
				Invoke("captureScreenShotFB", 0.8f);
				
			}
			else
			{
				fb.login(delegate(object state) {
					// The login callback's state arrives boxed as an int and is cast to
					// FbLoginState.
					FbLoginState loginState = (FbLoginState)((int)state);
					if(loginState == FbLoginState.LoginSuccessfull)
					{
						board.RefreshGridOnceLoggedIn(startCapturingScreen);
						firstTimeLogin();
					}
					else
					{
						animateShareFeedBackLabel(CILocalizationManager.Instance().Get("fbLoginFailed"));
						m_activityIndicator.StopAnimating();
						isFBSharingUnderProgress = false;
					}
			   	}, true);
			}
		}
	}

	/// <summary>
	/// Callback given to RefreshGridOnceLoggedIn: reads the player's row index from the refreshed
	/// grid and repeats the un-animated centering before the delayed capture.
	/// </summary>
	void startCapturingScreen()
	{
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(true);
		LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
		userPositionInLeaderBoard = board.getUserPositionInGrid();
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOnWithOutAnimation(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
		Invoke("captureScreenShotFB", 0.8f);
	}
	
	/// <summary>
	/// Only flags the bonus and records fbLogin; resetAfterPost grants it once the post returns.
	/// </summary>
	void firstTimeLogin()
	{
		if(CIUtilities.isFbLoginOfferAvailable())
		{
			LogFacebookLoginEvent();
			PlayerPrefs.SetInt("fbLogin",1);	
			//For Fblogin Bonus
			displayFBloginBonus = true;
			
		}
	}
	
	/// <summary>
	/// Reads the first fb_login_bonus entry; when its pack_id maps to a powerup or contains
	/// "bolts", it shows the bonus with the entry's count and logs it for powerups. An empty list
	/// just ends the share.
	/// </summary>
	void fbBonus()
	{
		List<object> fbLoginBonus = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		if(fbLoginBonus.Count > 0)
		{
			Dictionary<string, object> parameters = (Dictionary<string,object>) fbLoginBonus[0];
			string productId = parameters["pack_id"] as string;
			int powerupId = PowerupManager.SharedInstance().GetPowerupWithProductId(productId);
			// GetPowerupWithProductId gives -1 for a bolts pack, so the bolts test is what lets
			// such packs through.
			if(powerupId != -1 || (true == productId.Contains("bolts")))
			{
				int count =  Convert.ToInt32(parameters["count"]);
				showFbBonus(powerupId,count);
				if (powerupId != -1) LogLoginBonusEvent(powerupId);
			}
		}
		else
		{
			isFBSharingUnderProgress = false;
		}
	}
	
	/// <summary>
	/// Chooses bolts or powerup: is_bolt_offer (false when missing or unparseable), forced true by
	/// a pack_id containing "bolts". Bolts are added to cash_balance and a powerup through
	/// PowerupManager; both set mCreditFBBonus before the alert, and closing the alert ends the
	/// share through showFbBonusComplete.
	/// </summary>
	void showFbBonus(int id, int count)
	{
		List<object> fbLoginBonus = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
		Dictionary<string, object> parameters = (Dictionary<string,object>) fbLoginBonus[0];
		bool isBolt = false;
		string productId = parameters["pack_id"] as string;
		try
		{
			// Convert.ToBoolean accepts a bool or a "true"/"false" string; anything else falls to
			// the catch.
			isBolt = Convert.ToBoolean(parameters["is_bolt_offer"]);
		}
		catch
		{
			isBolt = false;
		}
		
		if(productId.Contains("bolts"))
		{
			isBolt = true;
		}
		
		string message = null;
		string headerText =  CILocalizationManager.Instance().Get("login_bonus");
		string buttonText = CILocalizationManager.Instance().Get("continue");
		string imagePath;
		string powerUpheader = null;
		if(isBolt)
		{
			string powerUpStore = CILocalizationManager.Instance().Get("fb_login_message");
			message = string.Format(powerUpStore,count, CILocalizationManager.Instance().Get("Bolts"));
			powerUpheader = "Bolts_header";
			imagePath = "bolt";
			// e.g. a balance of 40 and a count of 10 stores 50.
			int creditedAmount = CIGamePlayer.Instance ().GetIntInProgress ("cash_balance", 0);
			CIGamePlayer.Instance().SetIntInProgress("cash_balance", creditedAmount + count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		else
		{
			PowerupManager ref_PowerupManager = PowerupManager.SharedInstance();
			powerUpheader = ref_PowerupManager.GetPowerupValue(id,PowerupParam.kPowerupParamName) as string;
			string powerupNameImage =  ref_PowerupManager.GetPowerupValue(id,PowerupParam.kPowerupParamImage) as string;
			imagePath = powerupNameImage +"_normal";
			string powerUpStore = CILocalizationManager.Instance().Get("fb_login_message");
			message = string.Format(powerUpStore,count, CILocalizationManager.Instance().Get(powerUpheader));
			ref_PowerupManager.AddPowerup(id, count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		
		// The credit is already applied before this point, so if no alert controller exists the
		// reward is still granted but nothing ends the share.
		AlertController ref_alert = AlertController.SharedInstance();
		if(null != ref_alert)
		{
			ref_alert.InitAlertWithImage(headerText, message, imagePath, CILocalizationManager.Instance().Get(powerUpheader),
			     showFbBonusComplete, null, buttonText,null, count, AlertCloseButtonStatus.kDisplayClose);
			ref_alert.m_alertType = AlertType.kAlertTypeWithImage;
			ref_alert.Show();
		}
	}

	/// <summary>
	/// Ends a Facebook share that carried a login bonus, reopening the share button.
	/// </summary>
	void showFbBonusComplete(AlertCloseStatus closeStatus)
	{
		displayFBloginBonus = false;
		DebugUtility.Log("BONUS COMPLETED");
		isFBSharingUnderProgress = false;
	}
	
	/// <summary>
	/// Logs against the higher of the current level and the completed count, with the powerup name
	/// lower-cased; e.g. replaying 3 with 12 completed logs "Level 012".
	/// </summary>
	void LogLoginBonusEvent(int puId)
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		int levelCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		// Takes the current level when it is ahead of the completed count, otherwise the completed
		// count.
		levelCompleted = CIGamePlayer.Instance().mCurrentLevel > levelCompleted ? 
							CIGamePlayer.Instance().mCurrentLevel: levelCompleted; 
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		string levelAttempt = "Level "+levelCompleted.ToString("000");
		string powerupname = PowerupManager.SharedInstance().GetPowerupValue(puId,PowerupParam.kPowerupParamName) as string;
		powerupname = powerupname.ToLower();
		flurryDict.Add (levelAttempt, powerupname);
		flurry_instance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLoginBonus, levelCompleted,false);
	}

	/// <summary>
	/// Same file poll as takeScreenshotGoogle, but it restarts the spinner and continues to
	/// twitterShare.
	/// </summary>
	IEnumerator takeScreenshotTwitter()
	{
		string pathToImage = Application.persistentDataPath + "/LevelCompleteScreen.png";

		float elaspesedTime = 0;
		while (false == File.Exists(pathToImage))
		{
			elaspesedTime += 0.1f;
			if (elaspesedTime > 2)
				break;
			
			yield return new WaitForSeconds(0.1f);
		}
		animateShareFeedBackLabel(CILocalizationManager.Instance().Get("shareFeedBack"));
		m_activityIndicator.StartAnimating();
		Invoke("twitterShare", 0.4f);
	}
	
	/// <summary>
	/// Tweets the saved screenshot with the localized level text, or with the friend-ranking
	/// message when a Facebook session exists; twitterShareCompleted receives the result.
	/// </summary>
	void twitterShare()
	{
		string path = Application.persistentDataPath + "/LevelCompleteScreen.png";
		string msgString = CILocalizationManager.Instance().Get("share_text_Android");
		string tempString = msgString;
  		string strMessage = string.Format(tempString, CIGamePlayer.Instance().mCurrentLevel.ToString());
		//to replace facebook message also with firend ranking.
		FacebookInterface fb = FacebookInterface.SharedInstance();
		// Without a session the friend names behind the ranking message are not looked up, and the
		// plain text is used.
		if (fb.isSessionValid()) {
			strMessage = getFacebookPhotoShareMessage();
		}

		TwitterInterface.SharedInstance().tweet(strMessage, path, twitterShareCompleted);
	}
	
	/// <summary>
	/// Ends a Twitter share: clears its flag, stops the spinner and shows success or failure text.
	/// </summary>
	void twitterShareCompleted(bool value)
	{
		string message = string.Empty;
		if(value == true)
		{
			message = CILocalizationManager.Instance().Get("shareFeedBackSuccess");
		}
		else
		{
			message = CILocalizationManager.Instance().Get("shareFeedBackFailed");
		}
		isTwitterSharingUnderProgress = false;
		m_activityIndicator.StopAnimating();
		animateShareFeedBackLabel(message);
	}
	
	/// <summary>
	/// Removes the old file first so that takeScreenshotTwitter waits for the new capture instead
	/// of finding the previous one, then requests the capture, starts the poll and logs the share.
	/// </summary>
	void captureScreenShotTwitter()
	{
		animateShareFeedBackLabel(string.Empty);
		m_activityIndicator.StopAnimating();
		//-------the screen capturing method and taking screenshot
		File.Delete(Application.persistentDataPath + "/LevelCompleteScreen.png");
		// A bare file name is written under persistentDataPath on device, which is where the poll
		// looks.
		Application.CaptureScreenshot ("LevelCompleteScreen.png");
		StartCoroutine("takeScreenshotTwitter");	 	

		//Flurry Event Needs to be logged
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		flurryDict.Add ("TW_LevelUp", str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVirality,false);
		//Facebook Event Needs to be logged
		FacebookInterface facebook_instance = FacebookInterface.SharedInstance();
		facebook_instance.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbEShares,flurryDict);
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(false);
	}
	
	/// <summary>
	/// Same flow as captureScreenShotTwitter, polling with takeScreenshotGoogle; only the analytics
	/// event is logged, with no Facebook event.
	/// </summary>
	void captureScreenShotGoogle()
	{
		animateShareFeedBackLabel(string.Empty);
		m_activityIndicator.StopAnimating();
		//-------the screen capturing method and taking screenshot
		File.Delete(Application.persistentDataPath + "/LevelCompleteScreen.png");
		Application.CaptureScreenshot ("LevelCompleteScreen.png"); 
		StartCoroutine("takeScreenshotGoogle");	 	
		
		//Flurry Event Needs to be logged
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		flurryDict.Add ("GP_LevelUp", str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVirality,false);
		mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(false);
	}
	
	
	/// <summary>
	/// Twitter share button, which its flag keeps from running twice: centers the player's row with
	/// animation and captures 0.2 s later. No login is needed.
	/// </summary>
	public void PostToTwitterAction()
	{
		if(!isTwitterSharingUnderProgress)
		{
			isTwitterSharingUnderProgress = true;
			LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			userPositionInLeaderBoard = board.getUserPositionInGrid();
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(true);
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOn(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
			Invoke("captureScreenShotTwitter", 0.2f);
		}
	}
	
	/// <summary>
	/// Google share button, same pattern as PostToTwitterAction.
	/// </summary>
	public void PostToGoogle()
	{
		if(!isGoogleSharingUnderProgress)
		{
			isGoogleSharingUnderProgress = true;
			LevelCompleteLeaderboardController board = gameObject.GetComponent<LevelCompleteLeaderboardController>();
			userPositionInLeaderBoard = board.getUserPositionInGrid();
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().setFirstTimeCenterOn(true);
			mGridObject.GetComponent<LevelCompleteCenterOnChild>().CenterOn(mGridObject.transform.GetChild(userPositionInLeaderBoard).gameObject.transform);
			Invoke("captureScreenShotGoogle", 0.2f);
		}
	}
	/// <summary>
	/// Shows the most recently unlocked achievement, the last list entry, unless the list is empty
	/// or the free-bolts credit is pending; in that case the chain moves to the booster step. A
	/// positive bonus fills the reward labels and claims the reward before display. The entry is
	/// removed after Show, and the close callback comes back here while entries remain.
	/// </summary>
	bool ShowAchievementUnockDialog()
	{
		bool isValidScenario = false;
		List<int> list =  GCAchievementManager.SharedInstance().mUnlockedAchievements;
		int count = list.Count;
		
		int achievementUnlockBonusCoins = CIUtilities.getAchievementUnlockBonusCount();
		// Children of the bonus container by index: 2 holds the credit amount, its child 1 being
		// the label, and 1 holds the message.
		GameObject creditContainer =  mAchievementBonusContainer.transform.GetChild(2).gameObject;
		GameObject creditMessage =  mAchievementBonusContainer.transform.GetChild(1).gameObject;
		
		string bonusMessage =  CILocalizationManager.Instance().Get("achievement_bonusText");
		
		bool canShowFreeBoltDialog = CIGameManager.Instance ().canShowFreeBoltsCredit ();
		// While the free-bolts credit is pending the achievement popups are skipped, and the list
		// is left as it is.
		if(  0 != count && false == canShowFreeBoltDialog)
		{
			CIResolutionSwitchController.SharedInstance().loadAchievementAtlas (false);
			// List entries are converted through Int16 to GCAchievementTriggeringCondition to look
			// up the name, image and completed description.
			string tempAchievementId = GCAchievementManager.SharedInstance().GetAchievementParameterValue( ((GCAchievementTriggeringCondition)Convert.ToInt16(list[count - 1])) , AchievementParam.kAchievementParamName) as string;
			string tempAchievementImage = GCAchievementManager.SharedInstance().GetAchievementParameterValue( ((GCAchievementTriggeringCondition)Convert.ToInt16(list[count -  1]))  , AchievementParam.kAchievementParamImagePath) as string;
			string lastObj = tempAchievementImage;
			
			AlertController ref_alert = AlertController.SharedInstance();
			if(null != ref_alert)
			{
				
				// e.g. a bonus of 5 shows "5" in the credit label and formats the message with 5
				// and the localized bolts name.
				if(achievementUnlockBonusCoins > 0)
				{
					creditContainer.SetActive(true);
					creditMessage.SetActive(true);
					creditContainer.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = achievementUnlockBonusCoins.ToString();
					creditMessage.GetComponent<UILabel>().text = string.Format(bonusMessage,achievementUnlockBonusCoins.ToString(),CILocalizationManager.Instance().Get("Bolts"));
					GCAchievementManager.SharedInstance().RewardClaimed(((GCAchievementTriggeringCondition)Convert.ToInt16(list[count - 1])));
				}
				else
				{
					creditContainer.SetActive(false);
					creditMessage.SetActive(false);			
				}
				LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
				if(leaderBoardController)
				{
					leaderBoardController.hideUnhideLeadrboard(false);
				}
				string message = GCAchievementManager.SharedInstance().GetAchievementParameterValue(((GCAchievementTriggeringCondition)Convert.ToInt16(list[count - 1])),AchievementParam.kAchievementParamCompletedDescription) as string;
				string headerText = CILocalizationManager.Instance().Get("achievementunlocked");
				string buttonText = CILocalizationManager.Instance().Get("collect");
				
				ref_alert.InitAlertWithImage(headerText, message, lastObj, 
				                             CILocalizationManager.Instance().Get(tempAchievementId),
				                             achievementUnlockDialogComplete, null, buttonText,mUnlockedSFX, 0, AlertCloseButtonStatus.kDisplayClose);
				ref_alert.m_alertType = AlertType.KAlertTypeAchievementUnlock;
		  		ref_alert.Show ();
				isValidScenario = true;
				// Removing the entry after Show is what makes each close move on to the next entry
				// rather than repeat this one.
				GCAchievementManager.SharedInstance().mUnlockedAchievements.RemoveAt(count - 1);
			}
		}
		else
		{
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowBoosterUnlockDialogue;
			showOtherDialogues();
		}
		return isValidScenario;
	}

	/// <summary>
	/// Leaves a 0.8 s gap between popups, returning to the achievement step while entries remain
	/// and otherwise moving to the booster step.
	/// </summary>
	void achievementUnlockDialogComplete(AlertCloseStatus closeStatus)
	{
		LogClaimEvent ();
		if (GCAchievementManager.SharedInstance ().mUnlockedAchievements.Count != 0) {
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowAchievementUnlockDialogue;
			Invoke ("showOtherDialogues", 0.8f);
		} else {
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowBoosterUnlockDialogue;
			Invoke ("showOtherDialogues", 0.8f);
		}
	}

	/// <summary>
	/// Grants the booster that unlocks for the next level (count from intial_booster_count, default
	/// 2) and shows its unlock alert. An id of 1021 skips both, and a kPowerupTypeStratergizer
	/// booster is granted without the alert; both then move to rate-us if canShowRateNowDialog
	/// passes, else to Facebook sync.
	/// </summary>
	bool ShowBoosterUnlockDialog()
	{
		bool isValidScenario = false;
		PowerupManager ref_powerupManager = PowerupManager.SharedInstance();
		int unlockedPowerUp = ref_powerupManager.GetUnlockedPowerupForNextLevel();
		unlockedBoosterId = unlockedPowerUp;
		
		// retryAction runs the same grant, so a retry followed by this step adds the booster once
		// on each path.
		if(unlockedPowerUp != 1021)
		{
			int count = 0;
			try{
				
				Dictionary<string, object> mProduct = (Dictionary<string, object>)CIGameEngine.Instance().mGameSettings["intial_booster_count"];
	      		count = System.Convert.ToInt16(mProduct[unlockedPowerUp.ToString()]);
			}
			catch
			{
				count = 2 ;	
			}
			ref_powerupManager.AddPowerup(unlockedPowerUp, count);
			
			//Here we can add condition if Dialogue to be skipped for particular powerup
			if(ref_powerupManager.GetPowerupTypeFromID(unlockedBoosterId) == PowerupType.kPowerupTypeStratergizer)
			{
				// Rate-us is entered only after its test, because showRateNowDialog does not
				// advance the chain when the test fails.
				if( canShowRateNowDialog())
				{
					mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowRateUsDialogue;
					showOtherDialogues();
				}
				else
				{
					mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue;
					showOtherDialogues();
				}
				return false;
			}
			string ref_str = ref_powerupManager.GetPowerupValue(unlockedPowerUp, PowerupParam.kPowerupParamName) as string;
			string powerupNameImage =  ref_powerupManager.GetPowerupValue(unlockedPowerUp, PowerupParam.kPowerupParamImage) as string;
			string imagePath = powerupNameImage +"_normal";
			
			AlertController ref_alert = AlertController.SharedInstance();
			if(null != ref_alert)
			{
				LevelCompleteLeaderboardController leaderBoardController = gameObject.GetComponent<LevelCompleteLeaderboardController>();
				if(leaderBoardController)
				{
					leaderBoardController.hideUnhideLeadrboard(false);
				}
				string message = ref_powerupManager.GetPowerupUnlockDescription(unlockedPowerUp);
				string headerText = CILocalizationManager.Instance().Get("boosterunlocked");
				string buttonText = CILocalizationManager.Instance().Get("continue");
				
				ref_alert.InitAlertWithImage(headerText, message, imagePath, 
				                             CILocalizationManager.Instance().Get(ref_str),
				                             boosterUnlockDialogComplete, null, buttonText,mUnlockedSFX, count, AlertCloseButtonStatus.kDisplayClose);
				ref_alert.m_alertType = AlertType.kAlertTypeWithImage;
				ref_alert.setButtonColor(Color.white);
		  		ref_alert.Show ();
				isValidScenario = true;
			}
		}
		else
		{
			if( canShowRateNowDialog())
			{
				mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowRateUsDialogue;
				showOtherDialogues();
			}
			else
			{
				mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue;
				showOtherDialogues();
			}
		}
		return isValidScenario;
	}
	
	/// <summary>
	/// Simple OK alert; successfulShareAlertCompleted continues the chain when it closes.
	/// </summary>
	void shareSuccessfulAlert()
	{
		AlertController alertController = AlertController.SharedInstance();
		if(alertController != null)
		{
			string headerText = CILocalizationManager.Instance().Get("share_success_header");
			string okayString = CILocalizationManager.Instance().Get("ok");
			string description = CILocalizationManager.Instance().Get("share_successful");
			alertController.Init(headerText, description, successfulShareAlertCompleted, okayString, null, AlertCloseButtonStatus.kDisplayClose);
			alertController.m_alertType = AlertType.kAlertTypeSimple;
			alertController.Show();
		}
	}
	
	/// <summary>
	/// Same follow-up as boosterUnlockDialogComplete: hides this dialog, then goes to rate-us after
	/// 0.8 s or to Facebook sync at once.
	/// </summary>
	void successfulShareAlertCompleted(AlertCloseStatus closeStatus)
	{
		gameObject.SetActive(false);
		int alreadyRated = PlayerPrefs.GetInt("hasRated",0);
		Dictionary<string,object> tmp = (Dictionary<string,object>)CIGameEngine.Instance().mGameSettings["rate_now"];
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		int level = System.Convert.ToUInt16(tmp["from_level"]);
		int interval = System.Convert.ToUInt16(tmp["level_interval"]);
		
		string flurryAttemptKey = string.Format ("level_attempt_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
		int value = CIGamePlayer.Instance ().GetIntInProgress (flurryAttemptKey, 0);

		// Rate-us also follows when the player has not accepted and has more than 10 attempts at
		// this level, e.g. level 7 with 11 attempts passes even off the level interval.
		if((alreadyRated != 1 && currentLevel >= level && currentLevel % interval == 0) || (alreadyRated != 1 && value > 10 ))
		{
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowRateUsDialogue;
			Invoke("showOtherDialogues", 0.8f);
		}
		else
		{
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue;
			showOtherDialogues();
		}
	}
	
	/// <summary>
	/// Shows the share-success alert 0.8 s after the photo callback.
	/// </summary>
	void onSharePhotoCompletion(string s, object obj)
	{
		Invoke("shareSuccessfulAlert", 0.8f);
	}
	/// <summary>
	/// Close callback of the booster alert. It hides this dialog before the rest of the chain runs.
	/// Rate-us follows 0.8 s later when canShowRateNowDialog's test passes or when the player has
	/// not accepted and has made more than 10 attempts here; otherwise the Facebook sync step runs
	/// at once.
	/// </summary>
	void boosterUnlockDialogComplete(AlertCloseStatus closeStatus)
	{
		gameObject.SetActive(false);
		int alreadyRated = PlayerPrefs.GetInt("hasRated",0);
		Dictionary<string,object> tmp = (Dictionary<string,object>)CIGameEngine.Instance().mGameSettings["rate_now"];
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		int level = System.Convert.ToUInt16(tmp["from_level"]);
		int interval = System.Convert.ToUInt16(tmp["level_interval"]);
		
		string flurryAttemptKey = string.Format ("level_attempt_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
		int value = CIGamePlayer.Instance ().GetIntInProgress (flurryAttemptKey, 0);
		
		// e.g. from 5, interval 5, level 7: the first test fails, but 11 attempts at level 7 pass
		// the second.
		if((alreadyRated != 1 && currentLevel >= level && currentLevel % interval == 0)  || (alreadyRated != 1 && value > 10 ))
		{
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowRateUsDialogue;
			Invoke("showOtherDialogues", 0.8f);
		}
		else
		{
			mLevelCompleteDialogues = LevelCompleteCloseDialoguesStates.eShowFbSyncDialogue;
			showOtherDialogues();
		}
	}
	/// <summary>
	/// A win resets this level's fail counter to 0.
	/// </summary>
	void UpdateLevelFailCount ()
	{
		string flurryAttemptKey = string.Format ("level_fail_count_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
		CIGamePlayer.Instance ().SetIntInProgress (flurryAttemptKey, 0);
	}
	
	/// <summary>
	/// Feeds achievement progress: a clear on the last move, four-letter words only, a win streak
	/// counted once per new level with 5 or more qualifying, and crown tiers. Crowns count only
	/// with a Facebook session or at least one follower.
	/// </summary>
	void ProcessAchievements ()
	{
		if (CIGamePlayer.Instance ().mClearedWithLastMove) 
			GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kLastHope, 1);
		if(CIGameManager.Instance().mIsOnlyFourLetteredWordUsed)
			GCAchievementManager.SharedInstance().UpdateAchievementProgress(GCAchievementTriggeringCondition.kFantasticFour,1);
		// Replaying a level already won does not extend the streak; e.g. with win_streak_level 8,
		// winning 6 changes nothing, while winning 9 adds one and stores 9.
		if (CIGamePlayer.Instance ().GetIntInProgress ("win_streak_level", 0) < CIGamePlayer.Instance ().mCurrentLevel) {
			int winStreakCount = CIGamePlayer.Instance ().GetIntInProgress ("win_streak_count", 0);
			winStreakCount += 1;
			CIGamePlayer.Instance ().SetIntInProgress ("win_streak_count", winStreakCount);
			if (winStreakCount >= 5)
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.kWinningStreak, 1);
			CIGamePlayer.Instance ().SetIntInProgress ("win_streak_level", CIGamePlayer.Instance ().mCurrentLevel);
		}
		// Crown achievements need some social network: a Facebook session or at least one
		// follower.
		bool isValidNetwork = FacebookInterface.SharedInstance ().isSessionValid () || FollowersManager.SharedInstance().getTotalNumberOfFollowers() > 0;
		if (isValidNetwork) {
			// Tiers are cumulative, each branch also updating every lower tier; e.g. 60 crowns
			// updates 10, 25 and 50.
			if (CIGamePlayer.Instance ().getNumberofCrowns () >= 100) {
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k10Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k25Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k50Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k75Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k100Crown, 1);
			}  else if (CIGamePlayer.Instance ().getNumberofCrowns () >= 75) {
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k10Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k25Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k50Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k75Crown, 1);
			} else if (CIGamePlayer.Instance ().getNumberofCrowns () >= 50) {
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k10Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k25Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k50Crown, 1);
			}  else if (CIGamePlayer.Instance ().getNumberofCrowns () >= 25) {
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k25Crown, 1);
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k10Crown, 1);
			} else if (CIGamePlayer.Instance ().getNumberofCrowns () >= 10) {
				GCAchievementManager.SharedInstance ().UpdateAchievementProgress (GCAchievementTriggeringCondition.k10Crown, 1);
			}
		}
		
	}
	
	/// <summary>
	/// Logs the Facebook login from the level-complete share, keyed by a fixed parameter name.
	/// </summary>
	void LogFacebookLoginEvent()
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		flurryDict.Add ("Level_Completion_Share", str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin,false);
	}
	
	/// <summary>
	/// Logs a claim from the achievement popup, with the level as the value.
	/// </summary>
	void LogClaimEvent()
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		flurryDict.Add ("Claims_LevelUp_PopUp", str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETrophies,false);
	}
	
	/// <summary>
	/// Buckets mTotalRotation for analytics: 0 or less gives "0", 1–20 are logged exactly, then
	/// ranges up to 100; e.g. 23 gives "21to25" and 150 keeps the initial "0".
	/// </summary>
	void LogGameGridRotationEvent()
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		string str_lvl = "Level "+l_currentLevel.ToString("000");
		string shortRotationEvent = "0";
		int totalRotation = CIGamePlayer.Instance().mTotalRotation;
		// Rotation counts of zero or below share the "0" key.
		if(totalRotation <= 0)
		{
			shortRotationEvent = "0";
		}
		else if(totalRotation <= 20)
		{
			shortRotationEvent = totalRotation.ToString();
		}
		else if(totalRotation <= 25)
		{
			shortRotationEvent = "21to25";
		}
		else if(totalRotation <= 30)
		{
			shortRotationEvent = "25to30";
		}
		else if(totalRotation <= 40)
		{
			shortRotationEvent = "31to40";
		}
		else if(totalRotation <= 50)
		{
			shortRotationEvent = "41to50";
		}
		else if(totalRotation <= 100)
		{
			shortRotationEvent = "51to100";
		}
		flurryDict.Add (shortRotationEvent, str_lvl);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Grid_Rotations,false);
	}
	
	/// <summary>
	/// Logs the attempt count for this level once. The stored value stays numeric until it is
	/// logged, then it is replaced by its bucket label; that label contains "Attempt", which blocks
	/// a second log. E.g. "7" becomes "Attempt 7" and "14" becomes "Attempt 11 - 15". Days since
	/// install are logged in the same pass.
	/// </summary>
	void UpdateFlurryAttempts()
	{
		string flurryAttemptKey = string.Format ("attempt_to_clear_level_{0}", CIGamePlayer.Instance ().mCurrentLevel.ToString ());
		string attempt = CIGamePlayer.Instance().GetFlurryStringInProgress(flurryAttemptKey, null);
		// A null or empty value, or one already turned into a label, skips all logging.
		if(!string.IsNullOrEmpty(attempt) && false == attempt.Contains("Attempt"))
		{
			int tempAttepmt = (int)Convert.ToDecimal(attempt);
			string attemptString = null;
			// Buckets from the top: above 20, 16–20, 11–15, else the exact count.
			if(tempAttepmt > 20)
			{
				attemptString = "Attempt > 21";	
			}
			else if(tempAttepmt > 15)
			{
				attemptString = "Attempt 16 - 20";
			}
			else if(tempAttepmt > 10)
			{
				attemptString = "Attempt 11 - 15";
			}
			else
			{
				attemptString = string.Format("Attempt {0}", attempt);
			}
			LogFlurryLevelPassedEvent(attemptString);
			LogFlurryLevelCompleteByDay();
			CIGamePlayer.Instance().SetFlurryStringInProgress(flurryAttemptKey,attemptString);
		}	
	}
	
	/// <summary>
	/// Picks the easy, medium or, for anything else, hard event from the difficulty string and logs
	/// level → attempt, then the newer event with key and value swapped. When mLetterDifficulty is
	/// 3 a further event appends the difficulty to the level, e.g. "Level 007_hard".
	/// </summary>
	void LogFlurryLevelPassedEvent(string attemptString)
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		int l_currentLevel =  CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		string levelval = "Level "+l_currentLevel.ToString("000");
		string temp = "" + attemptString;
		flurryDict.Add (levelval, temp);
		FlurryEvent eventtype;
		// Any string other than "easy" or "medium" selects the hard events.
		string diff = Zalretra.Utilities.CIUtilities.getDifficultyLevel(CIGameManager.Instance().mLevelDifficulty);
		if(diff == "easy")
		{
			eventtype = FlurryEvent.kFELevelPassedEasy;
		}
		else if (diff == "medium")
		{
			eventtype = FlurryEvent.kFELevelPassedMedium;
		}
		else
		{
			eventtype = FlurryEvent.kFELevelPassedHard;
		}
		flurry_instance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, eventtype, l_currentLevel, false);
		
		//for s2s new events
		flurryDict.Clear ();
		// After this swap the key is the attempt label and the value the level, so the extra event
		// below appends to the level text.
		string newKey = temp;

		temp = levelval;
		levelval = newKey;
		flurryDict.Add (levelval, temp);
		if(diff == "easy")
		{
			eventtype = FlurryEvent.kFELevelPassedEasyNew;
		}
		else if (diff == "medium")
		{
			eventtype = FlurryEvent.kFELevelPassedMediumNew;
		}
		else
		{
			eventtype = FlurryEvent.kFELevelPassedHardNew;
		}
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, eventtype,false);
		// Only mLetterDifficulty 3 triggers the extra event.
		if(CIGameManager.Instance().mLetterDifficulty == 3)
		{
			flurryDict.Clear();
			temp = temp + "_" + diff;
			flurryDict.Add (levelval, temp);
			flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Games_Passed_VHard,false);
		}
	}
	
	/// <summary>
	/// install_time is stored as DateTime ticks in a string; the days since then are bucketed, e.g.
	/// 20 days gives "Day 16 - 30" and 5 gives "Day 5". A negative difference logs nothing. In the
	/// B test group the same parameters are also sent under a second event.
	/// </summary>
	void LogFlurryLevelCompleteByDay()
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		
		string installedDate = CIGamePlayer.Instance().GetFlurryStringInProgress("install_time", null);
		// Convert.ToDecimal returns 0 for a null string, so a missing install_time gives a very
		// large gap and the "Day > 61" bucket.
		long startTime = (long)Convert.ToDecimal(installedDate);
		long endTime = System.DateTime.Now.Ticks;
		TimeSpan ts = new TimeSpan(endTime - startTime);
		int daysDiff  = ts.Days;
		string attempt = null;
		if(daysDiff > 60)
		{
			attempt = "Day > 61";	
		}
		else if(daysDiff > 30)
		{
			attempt = "Day 31 - 60";
		}
		else if(daysDiff > 15)
		{
			attempt = "Day 16 - 30";
		}
		else if (daysDiff < 0) {
			DebugUtility.Log ("Flurry: Negative time diff!! Not posting");
			return;
		}
		else
		{
			attempt = "Day " + daysDiff.ToString ();
		}	
		DebugUtility.Log ("** flurry time diff in days " + attempt);
		string levelval = "Level "+CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		flurryDict.Add (attempt, levelval);
		flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelCompleteByDay,false);

		// The second event reuses the dictionary already filled above.
		if (GameConfigManager.SharedInstance ().GetABTestType () == ABTestType.kTypeB) {
			flurry_instance.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCLevelCompleteByDay,false);
		}
	}
	
	/// <summary>
	/// Buckets GetFlurryTotalTimeSpent against thresholds matching the labels, e.g. 250 gives
	/// "4min-5min" and 45 gives "31s-1min". Zero, a negative value or a missing CIGameScreen logs
	/// an empty value.
	/// </summary>
	void LogFlurrySuccessTiming()
	{
		FlurryInterface flurry_instance = FlurryInterface.SharedInstance();
		int levelno =  CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
		flurryDict.Clear();
		string levelval = "Level "+levelno.ToString("000");
		string timeVal = string.Empty;
		// Read from the main camera's CIGameScreen, the same object retry and next restart.
		CIGameScreen gameClass = Camera.main.gameObject.GetComponent<CIGameScreen>();
		if(gameClass != null)
		{
			int timeCount = gameClass.GetFlurryTotalTimeSpent();
			if(timeCount > 3600)
			{
				timeVal =  "> 1hr";
			}
			else if(timeCount > 2700)
			{
				timeVal =  "45min-1hr";
			}
			else if(timeCount > 1800)
			{
				timeVal =  "30min-45min";
			}
			else if(timeCount > 1200)
			{
				timeVal =  "20min-30min";
			}
			else if(timeCount > 600)
			{
				timeVal =  "10min-20min";
			}
			else if(timeCount > 300)
			{
				timeVal =  "5min-10min";
			}
			else if(timeCount > 240)
			{
				timeVal =  "4min-5min";
			}
			else if(timeCount > 180)
			{
				timeVal =  "3min-4min";
			}
			else if(timeCount > 120)
			{
				timeVal =  "2min-3min";
			}
			else if(timeCount > 60)
			{
				timeVal =  "1min-2min";
			}
			else if(timeCount > 30)
			{
				timeVal =  "31s-1min";
			}
			else if(timeCount > 0)
			{
				timeVal =  "0s-30s";
			}
		}
		// timeVal is still empty when no threshold matched, and it is logged as it is.
		flurryDict.Add (levelval, timeVal);
		flurry_instance.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESuccessTiming,levelno, false);
	}
	
	/// <summary>
	/// Sends the level-complete event at most once per level, for levels 1–30 and the milestones
	/// 35, 40, 45, 60, 75, 90 and 100; e.g. level 12 logs on its first win and never again.
	/// </summary>
	void LogLevelCompletedOneTimeEvent()
	{
		bool boolLogEvent = false;
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		switch(currentLevel)
		{
			case 35:
			case 40:
			case 45:
			case 60:
			case 75:
			case 90:
			case 100:
				boolLogEvent = true;
				break;
			default:
				if(currentLevel <= 30 && currentLevel > 0)
				{
					boolLogEvent = true;
				}
				break;
		}
		
		// The progress key level_N_completed records the send, so a replay finds it set and skips
		// the event.
		if(boolLogEvent)
		{
			string levelCompletedKey = string.Format ("level_{0}_completed", currentLevel);
			// The key is written before the event is sent, so a failed send is not retried.
			if(string.IsNullOrEmpty(CIGamePlayer.Instance().GetFlurryStringInProgress(levelCompletedKey, null)))
			{
				CIGamePlayer.Instance().SetFlurryStringInProgress(levelCompletedKey,"logged");
			}
			else
			{
				boolLogEvent = false;
			}
		}

		if (boolLogEvent) {
			FlurryInterface flurry_instance = FlurryInterface.SharedInstance ();
			Dictionary<string,string> flurryDict = flurry_instance.FlurryDict;
			flurryDict.Clear ();
			flurryDict.Add ("Complete", "Count");
			flurry_instance.LogLevelCompletedEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelComplete, currentLevel, false);	
		}
	}

}
