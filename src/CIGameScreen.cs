/*
 * Runs the word-grid game screen: Start fits the layout to the root scale, spawns a racing-friend
 * widget, and then resumes a half-finished game, shows the level map or begins a level. Every cell
 * button calls onCellClick, which drops the tap while paused, animating, after game over or with
 * no moves left. It then hands the cell to cellClickedAtIndex, which edits CIGameManager's shared
 * mPathStack, and checks the resulting mCurrentWord against the dictionary to update labels,
 * sounds and special-tile effects. The gift-moves animation is a chain of iTween callbacks named
 * as strings. Time tracking adds whole seconds between a tick marker and now.
 */
using Zalretra.DictionaryAPI;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.NGUI;
using Zalretra.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	CIGameScreen.CIDropPanelState mDropPanelState;
	float mSavedTimeScale;
	public AudioClip mClickSound;
	public AudioClip mDialogSound;
	public AudioClip mValidWordSFX;
	public AudioClip mInvalidWordSFX;
	public AudioClip mLevelUpSFX;
	public AudioClip mLevelLostSFX;
	public AudioClip mTumbleSFX;
	public AudioClip mGreenTileSFX;
	public AudioClip mSuperTileSFX;
	public AudioClip mGoldTileSFX;
	public AudioClip mStar1SFX;
	public AudioClip mStar2SFX;
	public AudioClip mStar3SFX;
	public AudioClip mGlazeClearSFX;
	public AudioClip mTimeTileSFX;
	public AudioClip mMutantCloneSFX;
	public AudioClip mInitialGridAnimSFX;
	/// <summary>
	/// Clip chosen by path length minus one, so the third selected letter plays element 2; paths
	/// longer than this list play no letter sound.
	/// </summary>
	public List<AudioClip> mLetterSelectSFX;
	public AudioClip mIngredientIntroSFX;
	public AudioClip mBlockerTileSFX;
	public AudioClip mGoalAchievedTileSFX;
	public AudioClip mRowClearSFX;
	public AudioClip mBonusTileUsageSFX;
	public AudioClip mBonusTileUsage2SFX;
	public AudioClip mScoreUpdateSFX;
	public AudioClip mBoosterUnlock;

	public GameObject mGridObject;
	public GameObject mScoreObject;
	public GameObject mTargetObject;
	public GameObject mWordObject;
	public GameObject mWordScoreObject;
	public GameObject mFPSLabel;
	public GameObject mTimeObject;
	public GameObject mGoalObject;
	public GameObject mMoveObject;
	public GameObject mPauseObject;
	public GameObject mWeatherObject;
	public GameObject mMoveTitleObject;
	public GameObject mGridWidget;
	public GameObject mTopBarItems;
	public GameObject mBottomBarItems;
	public GameObject mScoreAnimateObject;
	public GameObject mHintScoreAnimateObject;
	public GameObject mTimeScoreAnimateObject;
	public GameObject mMoveScoreAnimateObject;
	public GameObject mGreenScoreAnimateObject;
	public GameObject mSuperScoreAnimateObject;
	public GameObject mGoldScoreAnimateObject;
	public GameObject mLevelMapObject;
	public UIRootAdjustment mRoot;

	bool isIphone;

	public GameObject mGreenHint;
	public GameObject mGoldHint;
	public GameObject mSuperHint;
	public GameObject mBackground;
	public GameObject mHintsContainer;
	
	public GameObject mPowerUp1Object;
	public GameObject mPowerUp2Object;
	public GameObject mPowerUp3Object;
	public GameObject mPowerUp4Object;
	public GameObject mHintPowerUpObject;
	
	public GameObject mStar1Progress;
	public GameObject mStar2Progress;
	public GameObject mStar3Progress;
	
	public GameObject mLevelUpText;
	public GameObject mLevelUpBox;
	
	public GameObject mMoveAnimateObject;
	public GameObject mTargetRightPlaceHolderObject;
	public GameObject mCombopackObject;
	
	public GameObject mGameScreen;
	public GameObject mLevelBegin;
	public GameObject mLevelComplete;
	public GameObject mLevelFail;
	public GameObject mLevelPreFail;
	public GameObject mPauseScreen;
	
	public GameObject mSFXGraphic;
	public GameObject mMusicGraphic;

	public UILabel mLeveNumberLabel;
	
	public GameObject mGiftMovesObject;
	public GameObject mGiftTimeObject;
	
	GameObject mGiftObject;
	
	public bool mPlayOutOfMovesSFX;
	int mEarlierProgress;
	
	long mOldTimeInterval;
	long mNewTimeInterval;
	
	/// <summary>
	/// Set back to zero at the start of every cell tap, including taps that are then ignored.
	/// </summary>
	int mTimeSinceLastHintAnim;
	public int mTimeSinceLastWord;
	
	StarAnimationState mStarState = StarAnimationState.eAnimatingStar1; 
	
	int mDisplayScore;
	
	int mShouldIntroduceTumbleCell = 1;
	
	/// <summary>
	/// While this is anything other than eNone, a tapped cell goes to usePowerUpOnUI instead of
	/// extending the word path.
	/// </summary>
	public PowerupStratergizerType mPowerUpSelectionState;
	/// <summary>
	/// Allocated in Awake, before Start runs.
	/// </summary>
	List<int> mSwapTiles;
	
	public float mFreezeTime;

	bool mIsRotating;
	bool mRotated;
	bool mGamePaused;
	bool isAlreadyInitialised;
	bool mIsBoosterUnlockAnimate = false;
	
	//Flurry
	long mStartMarker;
	/// <summary>
	/// Whole seconds only: each update truncates the elapsed span and moves the marker to now, so
	/// the fractional part of each span is dropped.
	/// </summary>
	int mTimeSpent;
	List<int> mFinderWordIndex;
	bool mFinderActionComplete;
	bool mIsFinderWord;
	bool mIsSpecialTileCleared;
	
	
	GameObject mRacingFriend;
	public GameObject mRacingFriendContainer;
	public LevelBeginLeaderBoardController mLevelBeginLeaderBoard;
	
	public GameObject mSubmitContainer;
	public GameObject mTargetContainer;
	public GameObject mScoreContainer;
	public GameObject mGiftMovesContainer;
	public GameObject mGiftTimeContainer;
	public GameObject mTimeRotationContainer;

	public GameObject mReinforcementText;
	
	public GameObject mTutorialObject;
	public GameObject mTutorialGrid;
	public UIScrollBar mTutorialScroller;

	// Progress bars
	public GameObject emptyProgressBar;
	public GameObject filledProgressBar;
	public GameObject mProgressBarPanel;
	public GameObject mStarProgressPanel;

	// Autosubmit
	float mCellClickTime;

	/// <summary>
	/// Must run before the first UpdateFlurryTimeSpent, because a zero marker would make that
	/// update measure from DateTime tick zero.
	/// </summary>
	void OnFlurryGameInit()
	{
		mStartMarker = System.DateTime.Now.Ticks;
		mTimeSpent = 0;
	}

	/// <summary>
	/// Pause banks the elapsed time and the matching resume only moves the marker, so time spent
	/// paused is never added.
	/// </summary>
	void OnFlurryTimeGamePaused()
	{
		UpdateFlurryTimeSpent();
	}

	void OnFlurryTimeGameResumed()
	{
		mStartMarker = System.DateTime.Now.Ticks;
	}
	
	/// <summary>
	/// Updates first, so the total includes the span from the last marker up to this call.
	/// </summary>
	public int GetFlurryTotalTimeSpent()
	{
		UpdateFlurryTimeSpent();
		DebugUtility.Log("** Total time spent in game " + mTimeSpent);
		return mTimeSpent;
	}
	
	void UpdateFlurryTimeSpent()
	{
		long endTicks = DateTime.Now.Ticks;
		// Example: a difference of 25,000,000 ticks is 2.5 s; the cast adds 2 and the marker still
		// moves to endTicks, so 0.5 s is lost.
		mTimeSpent += (int)new TimeSpan(endTicks - mStartMarker).TotalSeconds;
		mStartMarker = endTicks;
	}
    // Use this for initialization
	void Start ()
	{
		isIphone = false;



		// A scale of exactly 1.0 nudges the word labels and the submit area down, a scale above 1
		// selects the iPhone layout, and a scale below 1 leaves both flags off.
		if (mRoot.mScale == 1.0f)
		{
			// A time of 0 applies the offset at once instead of animating it.
			iTween.MoveBy(mWordObject,iTween.Hash("y",-0.03,"time",0));
			iTween.MoveBy(mWordScoreObject,iTween.Hash("y",-0.03,"time",0));
			// The collider centre and the container's local y both become -40, so the tap area
			// moves with the submit container.
			mSubmitContainer.transform.parent.gameObject.GetComponent<BoxCollider>().center = new Vector3(0,-40,0);
			
			Vector3 pos = mSubmitContainer.transform.localPosition;
			pos.y = -40;
			mSubmitContainer.transform.localPosition = pos;
		}
		else if (mRoot.mScale > 1.0f)
		{
			isIphone = true;
		}
		
		// The prefab is instantiated only when the container has no children yet.
		if (mRacingFriendContainer.transform.childCount <= 0)
		{
			if (isIphone)
			{
				mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriendIPhone")) as GameObject;
				mRacingFriend.transform.parent = mRacingFriendContainer.transform;
				// The iPhone y of 220 is the same y that hideInGameFriendUI returns to;
				// showInGameFriendUI raises it to 100.
				mRacingFriend.transform.localPosition = new Vector3(-60, 220, 0);
				mRacingFriend.transform.localScale = new Vector3(1, 1, 1);
				mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
			}
			else
			{
				mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriend")) as GameObject;
				mRacingFriend.transform.parent = mRacingFriendContainer.transform;
				mRacingFriend.transform.localPosition = new Vector3(0, 0, 0);
				mRacingFriend.transform.localScale = new Vector3(1, 1, 1);
				mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
			}
		}

		CILevelMapController levelMapController = mLevelMapObject.GetComponent<CILevelMapController>();
		levelMapController.loadCurrentZodiac(true);
		
		// If a game was left half complete, resume it
		if (CIGamePlayer.Instance().hasHalfCompleteGame())
		{
			levelBegin();
		}
		else
		{
			// A stored value of 1 means a level has been started from here before, so the level
			// map is shown and play is paused; otherwise this is a first run and a level starts
			// straight away.
			if (PlayerPrefs.GetInt("isFirstLaunch", 0) == 1)
			{
				levelMapController.showLevelMap(true,false,true);
				CIGamePlayer.Instance().mGamePaused = true;
			}
			else
			{
				if (GameConfigManager.SharedInstance().canShowHasGameDialogue())
				{
					GameConfigManager.SharedInstance().showFacebookLogin();
				}
				
				// Set before levelBegin so that every later launch takes the level-map branch.
				PlayerPrefs.SetInt("isFirstLaunch",1);
				levelBegin();
			}
		}

		// Register the click handlers
		setCellAction (mGridObject);

		// Change the background sprite if its a new season
		string characterSpriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();
		UISprite backgroundSprite = mBackground.GetComponent<UISprite>();
		// The sprite is reassigned only when its name differs from the seasonal one.
		if (!backgroundSprite.spriteName.Equals(characterSpriteName))
		{
			backgroundSprite.spriteName = characterSpriteName;		  
		}
		
		endWeatherUpdate();
		// Rotation flags start cleared for each new screen.
		mIsRotating = false;
		mRotated = false;
    }
	
	/// <summary>
	/// Each direct child of inObject is treated as one cell whose first child holds the UIButton.
	/// The callback takes no arguments, so onCellClick finds the pressed cell through
	/// UICamera.currentTouch and its UIGridButton index.
	/// </summary>
	public void setCellAction(GameObject inObject)
	{
		// Attach the event handler to each cell button
		foreach (Transform row in inObject.transform) 
		{
			UIButton uiButton = row.GetChild(0).gameObject.GetComponent<UIButton>();
			
			EventDelegate.Add(uiButton.onClick,new EventDelegate.Callback(onCellClick));
		}
	}
	
	/// <summary>
	/// Awake runs before Start, so the game configs are loaded and the selection lists exist before
	/// any level begins or cell is tapped.
	/// </summary>
	void Awake()
	{
		CIGamePlayer.Instance().loadGameConfigs();
		
		mSwapTiles = new List<int>();
		mFinderWordIndex = new List<int>();
	}
	
	/// <summary>
	/// Both modes fly the gift badge to local (-6, -70) over 2 s, and iTween then calls
	/// incrementMovesAnimate on this object by name. Before the flight, the timer or move label is
	/// reset to its base value so that the count-up can add the gift on top.
	/// </summary>
	void animateGiftMovesToDisplay()
	{
		mGiftObject.SetActive(true);
		
		Hashtable args = new Hashtable();
		if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{
			args["x"] = -6f;
			args["y"] = -70f;
		}
		else
		{
			args["x"] = -6f;
			args["y"] = -70f;
		}
		
		args["z"] = 0f;
		args["time"] = 2f;
		args["islocal"] = true;
		args["oncomplete"] = "incrementMovesAnimate";
		args["oncompletetarget"] = gameObject;
		
		if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{
			(mGiftObject.transform.GetChild(0).GetChild(0)).GetComponent<UILabel>().text = "+" + CIGamePlayer.Instance().mAddedTime.ToString();
	
			// Level settings are looked up under the key "level_" plus the current level number.
			Dictionary<string,object> levelDetails = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			
			// For timeed game mode
			int timeToDisplay = (int)(Convert.ToInt16(levelDetails["target_duration"]) - CIGamePlayer.Instance().mDuration);
			if (timeToDisplay < 0)
				timeToDisplay = 0;
			
			TimeSpan elapsedTime = new TimeSpan(0,0,timeToDisplay);
			UILabel timer = mTimeObject.GetComponent<UILabel>();
			mTimeObject.transform.parent.gameObject.SetActive(true);
			timer.text = string.Format("{0:00}:{1:00}", elapsedTime.Minutes, elapsedTime.Seconds);
		}
		else 
		{	
			(mGiftObject.transform.GetChild(0).GetChild(0)).GetComponent<UILabel>().text = "+" + CIGamePlayer.Instance().mAddedMoves.ToString();
			
			Dictionary<string,object> levelDetails = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			// The gift is not added here; incrementMoves adds it during the count-up.
			int moveToDisplay = Convert.ToInt16(levelDetails["target_moves"]);
			mMoveObject.GetComponent<UILabel>().text = moveToDisplay.ToString();
		}

		iTween.MoveTo(mGiftObject,args);
	}

	/// <summary>
	/// Tweens a value from 0 to the added time or moves over 0.8 s, passing the current value each
	/// frame to incrementTime or incrementMoves, and then hides the badge.
	/// </summary>
	void incrementMovesAnimate()
	{
		Hashtable args = new Hashtable();
		args["from"] = 0;
		args["time"] = 0.8f;
		args["oncomplete"] = "animateGiftMovesHide";
		args["oncompletetarget"] = gameObject;
		
		// For timeed game mode
		if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{	
			args["onupdate"] = "incrementTime";
			args["to"] = CIGamePlayer.Instance().mAddedTime;
		}
		else
		{
			args["onupdate"] = "incrementMoves";
			args["to"] = CIGamePlayer.Instance().mAddedMoves;
		}
		
		iTween.ValueTo(gameObject,args);
	}
	

	void incrementTime(float value)
	{
		Dictionary<string,object> levelDetails = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		
		// For timeed game mode
		int timeToDisplay = (int)(Convert.ToInt16(levelDetails["target_duration"]) - CIGamePlayer.Instance().mDuration + value);
		if (timeToDisplay < 0)
			timeToDisplay = 0;
		
		TimeSpan elapsedTime = new TimeSpan(0,0,timeToDisplay);
		UILabel timer = mTimeObject.GetComponent<UILabel>();
		mTimeObject.transform.parent.gameObject.SetActive(true);
		timer.text = string.Format("{0:00}:{1:00}", elapsedTime.Minutes, elapsedTime.Seconds);
	}
	
	void incrementMoves(float value)
	{		
		Dictionary<string,object> levelDetails = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		int moveToDisplay = Convert.ToInt16(levelDetails["target_moves"]);
		// The value is floored, so with 20 target moves and a tween value of 4.7 the label shows
		// 24.
		mMoveObject.GetComponent<UILabel>().text = (moveToDisplay + Mathf.FloorToInt(value)).ToString();
	}

	/// <summary>
	/// Slides the badge left over 2 s, to x -120 in timed mode and x -100 otherwise. No completion
	/// callback is set, so the object stays active after the slide.
	/// </summary>
	void animateGiftMovesHide()
	{
		Hashtable args = new Hashtable();
		if(CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{
			args["x"] = -120f;
			args["y"] = -70f;
		}
		else
		{
			args["x"] = -100f;
			args["y"] = -70f;
		}

		args["z"] = 0f;
		args["time"] = 2f;
		args["islocal"] = true;
		
		iTween.MoveTo(mGiftObject,args);
	}
	
	void UpdateScoreDisplay(int newScore)
	{
		int goal = CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel);

		UILabel label = mScoreObject.GetComponent<UILabel>();
		// "#,###0" adds group separators, so 12345 becomes "12,345" (the separator follows the
		// current culture); the [b] tags are NGUI bold markup.
		label.text = "[b]" + string.Format("{0:#,###0}", newScore) + "[/b]";
		
		label = mTargetObject.GetComponent<UILabel>();
		label.text = string.Format("{0:#,###0}", goal);
		
		// The progress bar is refreshed after the score and target labels are written.
		updateProgressBar();
	}
	
	/// <summary>
	/// Activates the friend widget, raises it to local y 100 over 0.4 s, and passes the flag
	/// through oncompleteparams to checkForInGameFriendAnimation.
	/// </summary>
	void showInGameFriendUI(bool value)
	{
		Hashtable args = new Hashtable();
		args["y"] = 100;
		args["time"] = 0.4f;
		args["islocal"] = true;
		args["oncomplete"] = "checkForInGameFriendAnimation";
		args["oncompletetarget"] = gameObject;
		args["oncompleteparams"] = value;
		mRacingFriend.SetActive(true);
		iTween.MoveTo(mRacingFriend,args);
	}
	
	void checkForInGameFriendAnimation(bool value)
	{
		// Sends the current total score and the flag, with hideInGameFriendUI as the callback to
		// run afterwards.
		mRacingFriend.GetComponent<CompetitiveFriend>().CheckForAnimation(CIGamePlayer.Instance().mTotalScore,value,hideInGameFriendUI);
	}
	
	void hideInGameFriendUI(object obj)
	{
		// Only the iPhone layout lowers the widget back to y 220, after a 2 s delay; the other
		// layout leaves it where it is.
		if (isIphone)
		{
			Hashtable args = new Hashtable();
			args["y"] = 220;
			args["islocal"] = true;
			args["time"] = 0.4f;
			args["delay"] = 2.0f;
			iTween.MoveTo(mRacingFriend,args);
		}
	}

	// --------------------------------------------------------------------------------

	public void onCellClick()
	{
		// The timers are reset before the gate below, so even a rejected tap counts as activity.
		mCellClickTime = 0;
		
		// Dismiss on cell click during tutorial
		CITutorialController.Instance().excecuteDismissOnCellClickCheck();

		mTimeSinceLastHintAnim = 0;
		mTimeSinceLastWord = 0;
		
		// No more clicks untill the game isn't over
		if(IsGamePaused() || CIGamePlayer.Instance().isAnimating() || CIGamePlayer.Instance().mGameOver)
			return;

		// Check if there are no moves left
		Dictionary<string,object> levelDetails = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		// Moves left are target_moves plus mAddedMoves minus mMoveCount. For example 20 + 5 with
		// 25 moves used leaves 0, so the tap is dropped. A total of zero or less skips the check
		// entirely.
		int moveToDisplay = Convert.ToInt16(levelDetails["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		if(moveToDisplay > 0)
		{
			if(moveToDisplay - CIGamePlayer.Instance().mMoveCount <= 0)
			{
				return;
			}
		}
		
		GameObject currentTouch = UICamera.currentTouch.current;
		
		if(currentTouch == null)
			return;

		UIGridButton gridButton = currentTouch.GetComponent<UIGridButton>();
		
		if(gridButton == null)
			return;

		int index = gridButton.index;
		
		// Remove the previous selection
		if(CIGameManager.Instance().mLastClickedCell == index)
		{
			// Post tutorial check
			string currentWord = CIGameManager.Instance().mCurrentWord;
			if(CITutorialController.Instance().isShowingTutorial())
			{
				// In the tutorial, finishing on the proposed word submits it after 0.8 s.
				if(currentWord.Equals(CITutorialController.Instance().mProposedWord))
				{
					Invoke("onSubmitClick",0.8f);
					return;
				}
				else
				{	
					// Dont remove this block, that may lead to deselection in tutorial
					if(CIGameManager.Instance().mPathStack.Count > 1)
					{
						return;
					}
					
					if (!Input.GetMouseButtonUp(0) && gridButton.is_drag)
					{
						// A touch can be a simple select or drag.
						// Untill you remove your finger and release the touch, ignore the drags.
						// this is done in the touch's un-do state.
						return;
					}
				}
			}
			else
			{
				// Releasing a drag on the last cell submits the word that was built.
				if (Input.GetMouseButtonUp(0) && gridButton.is_drag)
				{
					onSubmitClick();
					return;
				}
				
				if(CIGameManager.Instance().mPathStack.Count > 1)
				{
					return;
				}
				
				if (!Input.GetMouseButtonUp(0) && gridButton.is_drag)
				{
					// A touch can be a simple select or drag.
					// Untill you remove your finger and release the touch, ignore the drags.
					// this is done in the touch's un-do state.
					return;
				}
			}
			
		}

		// Cleared before the word is rebuilt, so a word that is empty or one letter long never
		// keeps a legal flag from an earlier state.
		CIGameManager.Instance().mIsLegal = false;

		// When the manager rejects the tap, the whole selection is wiped and the word is rebuilt
		// as empty.
		if(!CIGameManager.Instance().shouldConsiderClick(index))
		{
			// Remove all values and start on a fresh note
			resetAllCells();
			CIGameManager.Instance().mPathStack.Clear();
			CIGameManager.Instance().updateCurrentWord();
		}
		else
		{
			cellClickedAtIndex(index);
			
			// Play sounds if valid or invalid
			if (CIGameManager.Instance().mPathStack.Count > 0
			    &&
			    CIGameManager.Instance().mPathStack.Count <= mLetterSelectSFX.Count)
			{
				CIUtilities.PlaySound(mLetterSelectSFX[CIGameManager.Instance().mPathStack.Count-1]);
			}
			
			// Punch scale it
			iTween.PunchScale(mGridObject.transform.GetChild(index).gameObject,iTween.Hash("x",0.4,"y",0.4,"time",0.8));
		}
		
		string currentWordAfterAppending = CIGameManager.Instance().mCurrentWord;

		UILabel wordLabel = mWordObject.GetComponent<UILabel>();
		UILabel scoreLabelForTheWord = mWordScoreObject.GetComponent<UILabel>();
		
		// Display the word
		wordLabel.text = currentWordAfterAppending;	
		
		// Hide the score
		scoreLabelForTheWord.text = string.Empty;

		// Only words of two or more letters are checked, in invariant lower case; a single letter
		// stays on the label with an empty score.
		if(currentWordAfterAppending.Length >= 2)
		{
			// Check with dictionary whether the word is valid			
			CIGameManager.Instance().mIsLegal = CIDictionaryAPI.Instance().isWordLegal(currentWordAfterAppending.ToLowerInvariant());
				
			if(CIGameManager.Instance().mIsLegal == true)
			{
				// Update wildcard tiles
				if (currentWordAfterAppending.Contains("*"))
				{
					// A word containing the "*" wildcard is shown as the dictionary's
					// mLastValidWord rather than as the raw pattern.
					currentWordAfterAppending = CIDictionaryAPI.Instance().mLastValidWord;
				}
				
				wordLabel.text = currentWordAfterAppending;				
								
				// Show the score
				CIGameManager.Instance().updateCurrentScore();
				showCurrentWordScore();

				// Update the cleared words (time / hint / moves tile)
				if(CIGameManager.Instance().getCountOfSpecialTilesInSelection() > 0)
				{
					// Do a screen shake presently
					bool shouldVibrate = CIGameManager.Instance().getCountOfSpecialTilesInSelection() > 1;
					if(shouldVibrate)
					{
						CIUtilities.vibrateDevice();
						mIsSpecialTileCleared = true;
						iTween.ValueTo(
						          gameObject,
						          iTween.Hash(
						          	"from",150,
						          	"to",255,
						          	"time",0.3,
						          	"onUpdate","updateBackground"
						          	));
					}

					// The special tiles which are getting claimed
					for (int i = 0; i<CIGameManager.Instance().mPathStack.Count; i++)
					{
						// Every cell in the path plays the fade-out through child 9 of its grid
						// cell, using its pressed sprite, and not only the special ones.
						CISpecialCellCombineAnimations specialTileCombineAnim = mGridObject.transform.GetChild(CIGameManager.Instance().mPathStack[i].mPos).GetChild(9).GetComponent<CISpecialCellCombineAnimations>();
						specialTileCombineAnim.animateFadeOut(CIGameManager.Instance().getPressedGraphicsForCell(CIGameManager.Instance().mPathStack[i].mPos),shouldVibrate);
					}
				}
				else
					mIsSpecialTileCleared = false;
			}
		}
		else if(currentWordAfterAppending.Length == 0)
		{
			wordLabel.text = string.Empty;
			scoreLabelForTheWord.text = string.Empty;
		}
		
		// Show/Hide the glow and arrow
		if(CITutorialController.Instance().isShowingTutorial())
		{
			// For the rest of the tutorial reset the onces that were greyed out
			// Only will be called once per select presently
			CITutorialController.Instance().refreshAllCells();
			
			CITutorialController.Instance().removeHighlight();
			
			if(currentWordAfterAppending.Equals(CITutorialController.Instance().mProposedWord))
			{		
				Invoke("onSubmitClick",0.8f);
				return;
			}
		}
		
		// Refresh all cells
		if(mPowerUpSelectionState == PowerupStratergizerType.eNone)
		{
			// Cells are refreshed only outside power-up selection, when nothing is animating and
			// at least one super tile exists.
			if(false == CIGamePlayer.Instance().isAnimating())
			{
				if(CIGameManager.Instance().getSuperTileCount() > 0)
					refreshAllCells();
			}
		}
	}
	
	public void cellClickedAtIndex(int inIndex)
	{
		CICellData cell = new CICellData();
		cell.copyCell(CIGameManager.Instance().mCellData[inIndex]);
		cell.mPos = inIndex;
		UIButton buttonToFlip = null;

		// Update last selected tile
		CIGameManager.Instance().mLastClickedCell = inIndex;
		
		// We are selecting the powerup
		if(mPowerUpSelectionState != PowerupStratergizerType.eNone)
		{
			// In power-up mode the word path is left as it is.
			usePowerUpOnUI();
			
			return;
		}
		
		// No previous selection and hence just select it
		if(CIGameManager.Instance().mPathStack.Count == 0)
		{
			// No previous select
			CIGameManager.Instance().mPathStack.Add(cell);

			buttonToFlip = mGridObject.transform.GetChild(inIndex).GetChild(0).gameObject.GetComponent<UIButton>();
			// Selection swaps the normal and pressed sprites so that the cell keeps its pressed
			// look after release; deselection swaps them back.
			buttonToFlip.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(inIndex);
			buttonToFlip.pressedSprite = CIGameManager.Instance().getGraphicsForCell(inIndex);
			
			CIGameManager.Instance().updateCurrentWord();
			return;
		}
		else if(
		        CIGameManager.Instance().mPathStack.Count == 1
				&&
				CIGameManager.Instance().mPathStack[0].mPos == inIndex
				)
		{
			// A lone selected cell tapped again without a drag is deselected, and mLastClickedCell
			// returns to -1; if a drag had started, the selection stays.
			if(UICamera.currentTouch.dragStarted == false)
			{
				// The deselect of previous selection was not working, ultra stupid act !
				// Last selction edge case to unselect dude
				buttonToFlip = mGridObject.transform.GetChild(inIndex).GetChild(0).gameObject.GetComponent<UIButton>();
				buttonToFlip.normalSprite = CIGameManager.Instance().getGraphicsForCell(inIndex);
				buttonToFlip.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(inIndex);
				
				// Remove the last cell
				CIGameManager.Instance().mPathStack.RemoveAt(0);
				
				// Cleanup
				CIGameManager.Instance().mLastClickedCell = -1;
			}
			
			CIGameManager.Instance().updateCurrentWord();
			return;
		}
		else
		{
			// See if the click index was part of the path
			// If yes, remove all of them after that
			
			// Find where is the click
			int indexOfClick = -1;
			
			// With no break, the last matching position wins. Example: path positions [3, 4, 9,
			// 10] and a tap on 4 give indexOfClick 1; 10 and then 9 are popped, leaving [3, 4]
			// with the tapped cell still selected.
			for(int counter = 0;counter < CIGameManager.Instance().mPathStack.Count;counter ++)
			{
				if(CIGameManager.Instance().mPathStack[counter].mPos == inIndex)
				{
					indexOfClick = counter;
				}
			}
		
			// Get the index to deselect everything after that
			if(indexOfClick != -1)
			{
				while(CIGameManager.Instance().mPathStack.Count > indexOfClick+1)
				{
					int index = CIGameManager.Instance().mPathStack[CIGameManager.Instance().mPathStack.Count-1].mPos;
					
					// Reset the cell
					buttonToFlip = mGridObject.transform.GetChild(index).GetChild(0).gameObject.GetComponent<UIButton>();
					buttonToFlip.normalSprite = CIGameManager.Instance().getGraphicsForCell(index);
					buttonToFlip.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(index);
					
					// Remove the last cell
					CIGameManager.Instance().mPathStack.RemoveAt(CIGameManager.Instance().mPathStack.Count-1);
				}
				
				CIGameManager.Instance().updateCurrentWord();
				
				return;
			}
		}
		
		// This is to skip wild card selection
		if(CIGameManager.Instance().mPathStack.Count >= 13)
		{
			// Remove all values and start on a fresh note
			resetAllCells();
			CIGameManager.Instance().mPathStack.Clear();
			CIGameManager.Instance().updateCurrentWord();
			return;
		}
		
		// The 2 positions that were selected
		int numToTake = 0;

		numToTake = CIGameManager.Instance().mPathStack.Count;

		if(numToTake == 2 && CIGameEngine.Instance().cellIsAdjacent(CIGameManager.Instance().mPathStack[0].mPos,CIGameManager.Instance().mPathStack[1].mPos,CIGameManager.Instance().mGridSize) == true)
			numToTake = 1;
		else
			numToTake = 0;
		
		// Update the last cell not adjacent
		int newCountNeeded = 0;
		// The tap is not on the path: cells are popped from the end and reset until one lies next
		// to the tapped cell, and that cell is pushed back and kept. Example: path [0, 1, 2] and a
		// tap beside 1 but not 2 pops 2, then pops 1 and re-adds it, giving [0, 1] before the tap
		// is appended. If no popped cell lies next to the tap, the path empties and the tap starts
		// a new word.
		while(CIGameManager.Instance().mPathStack.Count != 0)
		{
			// Click didnt coincide with the selected ones
			int index = CIGameManager.Instance().mPathStack[CIGameManager.Instance().mPathStack.Count-1].mPos;
			
			// Reset the cell
			buttonToFlip = mGridObject.transform.GetChild(index).GetChild(0).gameObject.GetComponent<UIButton>();
			buttonToFlip.normalSprite = CIGameManager.Instance().getGraphicsForCell(index);
			buttonToFlip.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(index);
			
			// Remove the last cell
			CIGameManager.Instance().mPathStack.RemoveAt(CIGameManager.Instance().mPathStack.Count-1);
			
			// Try finding a happy adjacent one to not apply residual
			// This is for simulating a drag effect when down player doesnt notice it
			if(CIGameEngine.Instance().cellIsAdjacent(inIndex,index,CIGameManager.Instance().mGridSize))
			{
				// Add this cell temporarily to the path
				CICellData cellInGrid = new CICellData();
				cellInGrid.copyCell(CIGameManager.Instance().mCellData[index]);
				cellInGrid.mPos = index;

				CIGameManager.Instance().mPathStack.Add(cellInGrid);			
				
				// Change graphic to indicate selection
				newCountNeeded = CIGameManager.Instance().mPathStack[CIGameManager.Instance().mPathStack.Count-1].mPos;
				buttonToFlip = mGridObject.transform.GetChild(newCountNeeded).GetChild(0).gameObject.GetComponent<UIButton>();
				buttonToFlip.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(newCountNeeded);
				buttonToFlip.pressedSprite = CIGameManager.Instance().getGraphicsForCell(newCountNeeded);

				break;
			}
		}

		// Add the selected cell
		CICellData cell2 = new CICellData();
		cell2.copyCell(CIGameManager.Instance().mCellData[inIndex]);
		cell2.mPos = inIndex;
		CIGameManager.Instance().mPathStack.Add(cell2);			

		
		// Change graphic to indicate selection
		newCountNeeded = CIGameManager.Instance().mPathStack[CIGameManager.Instance().mPathStack.Count-1].mPos;
		buttonToFlip = mGridObject.transform.GetChild(newCountNeeded).GetChild(0).gameObject.GetComponent<UIButton>();
		buttonToFlip.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(newCountNeeded);
		buttonToFlip.pressedSprite = CIGameManager.Instance().getGraphicsForCell(newCountNeeded);

		CIGameManager.Instance().updateCurrentWord();
	}
}
