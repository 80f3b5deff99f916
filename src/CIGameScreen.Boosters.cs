/*
 * Runs the game screen's boosters and power-ups, along with pause and focus handling, tutorials,
 * sound and music toggles, and analytics logging. Tile work goes through the shared CIGameManager
 * singleton: methods push selected cells onto its mPathStack, change cell data and then call
 * refreshAllCells. Power-ups that need a tile choice run in two phases. initiatePowerUpOnUI or
 * showIntroductoryPowerUp stores the type in mPowerUpSelectionState, and usePowerUpOnUI then acts
 * on mLastClickedCell and resets the state once the effect is done. Delayed steps are chained with
 * MonoBehaviour.Invoke using method names as strings, so those methods must keep their names.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.DictionaryAPI;
using Zalretra.LocalizationManager;
using Zalretra.ResolutionSwitchController;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	/// <summary>
	/// Marks every non-empty tile in two adjacent rows, pushes them onto the path stack and hands
	/// them to the manager as the bottom-two-rows board clear. The later steps run through Invoke
	/// after fixed delays.
	/// </summary>
	public void clearBottom2Rows()
	{
		// Cannot tap while actions are playing
		CIGamePlayer.Instance().setAnimating(true);
		int currentState = 0;
		// Random.Range with ints excludes the upper bound, so the value is 0..1999 and exactly
		// half of those are even. currentState becomes 1 with even odds, and getNonEmptyRow
		// receives true only when currentState stays 0.
		if (Random.Range(0, 2000) % 2 == 0)
		{
			currentState = 1;
		}
		
		int row = getNonEmptyRow(currentState == 0);
		// The range spans two whole rows starting at row: with mGridSize 7 and row 3, indices 21
		// through 34.
		for (int i = CIGameManager.Instance().mGridSize * row; i < (CIGameManager.Instance().mGridSize * (row+2)); ++i)
		{
			// Empty tiles are skipped, so they are neither pushed onto the path stack nor redrawn.
			if(CIGameManager.Instance().isEmptyTile(CIGameManager.Instance().mCellData[i].mType))
			{
				continue;
			}
			// A fresh copy goes on the stack instead of the grid's own cell object, and mPos
			// records the grid index so later steps can find the tile.
			CICellData selectedCell = new CICellData();
			selectedCell.copyCell(CIGameManager.Instance().mCellData[i]);
			selectedCell.mPos = i;
			CIGameManager.Instance().mPathStack.Add(selectedCell);
			// Change graphics for the selected cell.
			if (CIGameManager.Instance().shouldDrawLetter(i))
			{
				// Swapping the two sprites makes the tile show its pressed look at rest, which
				// marks it as selected. Cells where shouldDrawLetter is false keep their graphics.
				UIButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIButton>();
				btn.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				btn.pressedSprite = CIGameManager.Instance().getGraphicsForCell(i);
			}
		}
		
		// The clear kind is recorded on the manager before the clearing rules are processed for
		// the path stack built above.
		CIGameManager.Instance().mClearBoard = CIClearBoardType.eClearBottom2Rows;
		CIGameManager.Instance().processSuperCellClearingRules(true);
		// Timing: with no blocker conversions, postTileConversionAction runs after 0.8 s. With
		// any, processBlockerTiles runs at 0.8 s and postTileConversionAction waits until 2.2 s,
		// so it always comes after processBlockerTiles.
		float delay = 0.8f;
		if (CIGameManager.Instance().mBlockerTileConversions.Count > 0)
		{
			Invoke ("processBlockerTiles", delay);
			delay += 1.4f;
		}
		Invoke("postTileConversionAction", delay);
	}
	
	private void postClearingRows()
	{
		CIGameManager.Instance().mFinalCellIndex = CIGameManager.Instance().getVacantTumbleCell();
	}
	
	/// <summary>
	/// Unity passes true when the app goes to the background and false when it returns. On pause
	/// the game is saved only if the game screen is showing, then unused assets are unloaded and a
	/// garbage collection is forced before the pause is logged. On resume the stored save is
	/// deleted and both tick stamps are set to the same moment, so the gap between them starts from
	/// zero.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if (mGameScreen.activeSelf)
			{
				CIGamePlayer.Instance().saveGame();
			}
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			OnFlurryTimeGamePaused();
		}
		else
		{
			CIGamePlayer.Instance().deleteGame();
			
			mOldTimeInterval = System.DateTime.Now.Ticks;
			mNewTimeInterval = System.DateTime.Now.Ticks;
			
			OnFlurryTimeGameResumed();
		}
	}
	
	/// <summary>
	/// Losing focus resets both tick stamps to the same moment, so the gap between them starts
	/// again from zero.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if (!focusStatus)
		{
			mOldTimeInterval = System.DateTime.Now.Ticks;
			mNewTimeInterval = System.DateTime.Now.Ticks;
		}
	}
	
	/// <summary>
	/// Does nothing while the game screen is inactive. If the level has a scripted tutorial, it
	/// shows the next step. Otherwise it tries a power-up usage hint. Either way it sets
	/// mIsTutorialWord to match. The booster bars are then hidden or shown by alpha, following
	/// mShouldHideBoosters.
	/// </summary>
	private void invokeTutorial()
	{
		if (!mGameScreen.activeSelf)
			return;
		if (CITutorialController.Instance().hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel))
		{
			// The tutorial overlay's background takes the same sprite name as the game background,
			// so both show the same art.
			UISprite tempSprite = mBackground.GetComponent<UISprite>();
			string spriteName = tempSprite.spriteName;
			tempSprite = CITutorialController.Instance().mBackground.GetComponent<UISprite>();
			tempSprite.spriteName = spriteName;
			
			CITutorialController.Instance().mIsTutorialWord = true;
			CITutorialController.Instance().showNextTutorial();
		}
		else
		{
			invokePowerupUsageHint();
			CITutorialController.Instance().mIsTutorialWord = false;
		}
		if (CITutorialController.Instance().mShouldHideBoosters)
		{
			// Alpha 0 hides the bars from view but leaves their objects active.
			mTopBarItems.GetComponent<UIWidget>().alpha = 0.0f;
			mBottomBarItems.GetComponent<UIWidget>().alpha = 0.0f;
		}
		else
		{
			mTopBarItems.GetComponent<UIWidget>().alpha = 1.0f;
			mBottomBarItems.GetComponent<UIWidget>().alpha = 1.0f;
		}
	}
	
	/// <summary>
	/// The conditions short-circuit in order. showNextTutorial on the usage-hint controller is only
	/// called, and so can only start a hint, when the level has no tutorial and neither tutorial is
	/// on screen. When it returns true, all five power-up buttons are raised to draw depth 22.
	/// </summary>
	private void invokePowerupUsageHint()
	{
		if (!mGameScreen.activeSelf)
			return;
		if (!CITutorialController.Instance().hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel) && !CITutorialController.Instance().isShowingTutorial()
		    && !CIPowerupTutorial.Instance().isShowingTutorial() && CIPowerupUsageHintController.Instance().showNextTutorial())
		{
			mPowerUp1Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(22);
			mHintPowerUpObject.GetComponent<PowerupButton>().changePowerupComponentsDepth(22);
			mPowerUp2Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(22);
			mPowerUp3Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(22);
			mPowerUp4Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(22);
		}
	}

	/// <summary>
	/// Tells dropPanelClicked what to schedule after the panel leaves: eBegin schedules gameLoaded,
	/// eLevelUp schedules levelComplete, and eCongrats schedules nothing.
	/// </summary>
	public enum CIDropPanelState
	{
		eBegin		=	0,
		eCongrats	,
		eLevelUp	,
	}
	
	enum StarAnimationState
	{
		eNone = 0,
		eAnimatingStar1,
		eAnimatingStar2,
		eAnimatingStar3
	}
	
	/// <summary>
	/// Spends every power-up chosen before the level, animates the tiles they converted and reports
	/// whether any were spent. The level-begin cache is cleared whether or not it held anything, so
	/// the same boosters are not applied twice. The cells are refreshed in every case.
	/// </summary>
	private bool setTilesFromBoosters()
	{
		bool isBoosterUsed = false;
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		List<int> powerUps = powerUpManager.GetLevelBeginPowerupCache();
		if (powerUps != null)
		{
			// isBoosterUsed becomes true only for a cache with at least one entry. A null or empty
			// cache leaves it false and skips the animations.
			for (int i = 0; i < powerUps.Count; ++i)
			{
				powerUpManager.UsePowerup(powerUps[i]);
				isBoosterUsed = true;
			}
		}
		powerUpManager.ClearLevelBeginPowerupCache();
		if (isBoosterUsed)
		{
			bool hasSuperTile = false;
			bool hasGoldTile = false;
			bool hasGreenTile = false;
			// Each recorded conversion's mPos is used directly as the child index of the grid
			// object.
			List<CISpecialCellData> conversions = CIGameManager.Instance().mSpecialTileConversions;
			for (int i = 0; i < conversions.Count; ++i)
			{
				GameObject tileObject = mGridObject.transform.GetChild(conversions[i].mPos).gameObject;
				switch (conversions[i].mType)
				{
				case CICellType.eGreenTile:
					hasGreenTile = true;
					// Each green, gold, super or wildcard tile flips in from a half turn about the
					// y axis over 0.8 s. Other types get no animation.
					iTween.RotateFrom(tileObject, iTween.Hash("y", 180, "time", 0.8, "easetype", iTween.EaseType.easeOutBounce));
					break;
				case CICellType.eGoldTile:
					hasGoldTile = true;
					iTween.RotateFrom(tileObject, iTween.Hash("y", 180, "time", 0.8, "easetype", iTween.EaseType.easeOutBounce));
					break;
				case CICellType.eSuperTile:
				case CICellType.eWildCardTile:
					hasSuperTile = true;
					iTween.RotateFrom(tileObject, iTween.Hash("y", 180, "time", 0.8, "easetype", iTween.EaseType.easeOutBounce));
					break;
				default:
					break;
				}
			}
			// Only one sound plays, chosen by rank: super or wildcard first, then gold, then
			// green. For example, a gold and a green conversion together play only the gold sound.
			if (hasSuperTile)
			{
				CIUtilities.PlaySound(mSuperTileSFX);
			}
			else if (hasGoldTile)
			{
				CIUtilities.PlaySound(mGoldTileSFX);
			}
			else if (hasGreenTile)
			{
				CIUtilities.PlaySound(mGreenTileSFX);
			}
			// Clearing the shared list after animating keeps these conversions from being replayed
			// when it is read again.
			conversions.Clear();
		}
		refreshAllCells();
		return isBoosterUsed;
	}
	
	/// <summary>
	/// Applies at most one pending extra-moves gift, the first whose level matches the current
	/// level, then removes it. Convert.ToDecimal accepts whatever numeric type or numeric string
	/// the dictionary holds, and the int cast drops any fraction.
	/// </summary>
	private void addGiftMoves()
	{
		CIGamePlayer gamePlayer = CIGamePlayer.Instance();
		List<object> gifts = gamePlayer.GetExtraMovesGiftInProgress();
		if (gifts != null)
		{
			for (int i = 0; i < gifts.Count; ++i)
			{
				Dictionary<string, object> gift = gifts[i] as Dictionary<string, object>;
				int giftLevel = (int)System.Convert.ToDecimal(gift["level"]);
				if (giftLevel != gamePlayer.mCurrentLevel)
				{
					continue;
				}
				int giftCount = (int)System.Convert.ToDecimal(gift["count"]);
				// In timed mode the gift turns into extra time: count times time_per_move, which
				// defaults to 10, so a count of 3 adds 30. ToInt16 throws for a setting outside
				// the short range.
				if (CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
				{
					int timePerMove = 10;
					if (CIGameEngine.Instance().mGameSettings.ContainsKey("time_per_move"))
					{
						timePerMove = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["time_per_move"]);
					}
					gamePlayer.AddExtraTime(giftCount * timePerMove);
				}
				else
				{
					gamePlayer.AddExtraMoves(giftCount);
				}
				updateMoves();
				// The loop breaks right after removing index i, so the shifted list is never
				// iterated further.
				gamePlayer.RemoveExtraMovesGiftInProgress(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Spends every power-up queued when the level failed, clears that queue and then updates the
	/// moves shown.
	/// </summary>
	public void useSaveMePowerup()
	{
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		List<int> powerUps = powerUpManager.GetLevelFailPowerupCache();
		if (powerUps != null)
		{
			for (int i = 0; i < powerUps.Count; ++i)
			{
				powerUpManager.UsePowerup(powerUps[i]);
			}
		}
		powerUpManager.ClearLevelFailPowerupCache();
		updateMoves();
	}
	
	/// <summary>
	/// Alert callback. Only the OK button continues: after 0.2 s, postUseShuffle logs the choice
	/// and spends the shuffle power-up. Any other close status does nothing.
	/// </summary>
	private void useShuffle(AlertCloseStatus inState)
	{
		if (inState == AlertCloseStatus.kAlertCloseStatusOk)
		{
			Invoke("postUseShuffle", 0.2f);
		}
	}
	
	/// <summary>
	/// The dictionary is cleared again before logging, so the event carries one pair: the
	/// lower-cased power-up name as key and the zero-padded level, such as "Level 007", as value.
	/// When showShuffleTutorial returns true, no power-up is spent here.
	/// </summary>
	private void postUseShuffle()
	{
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		int currentLevel = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		string category = "Level " + currentLevel.ToString("000");
		string level = PowerupManager.SharedInstance().GetPowerupValue(102, PowerupParam.kPowerupParamName) as string;
		level = level.ToLower();
		flurryDict.Add(category, level);
		
		flurryDict.Clear();
		flurryDict.Add(level, category);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEInGameBoosterNew, false);
		
		if (!CIPowerupUsageHintController.Instance().showShuffleTutorial())
		{
			PowerupManager.SharedInstance().UsePowerup(PowerupType.kPowerupTypeStratergizer, 2);
		}
	}
	
	private void postShakeHandler()
	{
		AlertController alertController = AlertController.SharedInstance();
		if (alertController && !alertController.m_isVisible)
		{
			string title = CILocalizationManager.Instance().Get("shuffle");
			string message = CILocalizationManager.Instance().Get("shuffleboardwarning");
			string closeString = CILocalizationManager.Instance().Get("cancel");
			string okString = CILocalizationManager.Instance().Get("ok");
			alertController.Init(title + "?", message, useShuffle, closeString, okString, AlertCloseButtonStatus.kDisplayClose);
			alertController.m_alertType = AlertType.kAlertTypeSimple;
			alertController.Show();
		}
	}
	
	/// <summary>
	/// Offers a board shuffle through a confirmation alert over a blurred background, but only
	/// while moves remain and at least 10 levels are completed.
	/// </summary>
	private void shakeHandler()
	{
		// Postpone until player has reached atleast level 1 and he has used his extra moves, if any
		Dictionary<string, object> dirCellSet = (Dictionary<string, object>) CIGameEngine.Instance().mLevelDetails["level_"+CIGamePlayer.Instance().mCurrentLevel];
		int totalMoves = (int)System.Convert.ToInt16(dirCellSet["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		// When the total is zero or less, the remaining-moves check is skipped. Otherwise nothing
		// happens once the move count reaches the total. For example, 20 target moves plus 5
		// added, with 25 used, gives delta 0 and returns.
		if (totalMoves > 0)	// ie, for non-static games
		{
			int delta = totalMoves - CIGamePlayer.Instance().mMoveCount;
			if (delta <= 0)
				return;
		}
		
		int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		if (levelsCompleted >= 10)
		{
			// postShakeHandler is passed to the blur call as its callback. It opens the alert only
			// when an alert controller exists and no alert is visible.
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShakeHandler, -100);
		}
	}
	
	/// <summary>
	/// True when the in-game power-up config lists the id that PowerupManager maps this strategizer
	/// type to. Entries are converted through decimal, so integer and floating values compare
	/// alike.
	/// </summary>
	private bool canUseStrategizer(PowerupStratergizerType inType)
	{
		bool canUse = false;
		List<object> upgradeablePowerUps = CIGameEngine.Instance().getPowerupConfig(PowerupConfigType.kPowerupConfigInGame);
		int shufflePowerupId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeStratergizer, (int)inType);
		if (upgradeablePowerUps.Exists(item => (int)System.Convert.ToDecimal(item) == shufflePowerupId))
		{
			canUse = true;
		}
		return canUse;
	}
	
	/// <summary>
	/// Starts the on-screen phase of a strategizer power-up. It stores the type so usePowerUpOnUI
	/// knows which effect to apply, closes any usage hint on screen and starts the power-up
	/// tutorial at step 0.
	/// </summary>
	public void initiatePowerUpOnUI(PowerupStratergizerType inState)
	{
		postInvalidWordSubmitAction();
		mPowerUpSelectionState = inState;
		
		if (CIPowerupUsageHintController.Instance().isShowingTutorial())
		{
			CIPowerupUsageHintController.Instance().endTutorial();
		}
		CIPowerupTutorial.Instance().startTutorial(0);
		switch (inState)
		{
		case PowerupStratergizerType.eNone:
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeDischarger:
			if (CIPowerupTutorial.Instance().mIsIntroHint)
			{
				// During the intro hint, grid child 24 pulses back and forth until usePowerUpOnUI
				// stops it when the discharger is applied.
				iTween.PunchScale(mGridObject.transform.GetChild(24).gameObject, iTween.Hash("x", 0.4, "y", 0.4, "time", 1.4, "looptype", "pingPong"));
			}
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeReplacer:
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeShrinker:
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeSwapper:
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze:
			// Time freeze needs no tile choice, so it sets mFreezeTime to 10 and clears the
			// selection state at once.
			mFreezeTime = 10.0f;
			mPowerUpSelectionState = PowerupStratergizerType.eNone;
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeRefill:
			// Refill ends any running level tutorial, lowers that tutorial's hint sprite to depth
			// 15 and runs hintAction 1.2 s later.
			if (CITutorialController.Instance().isShowingTutorial())
			{
				CITutorialController.Instance().endTutorial(false);
				CITutorialController.Instance().mHint.GetComponent<UISprite>().depth = 15;
			}
			Invoke("hintAction", 1.2f);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Calls refreshAllCells before marking anything. For the replacer, every drawn cell with the
	/// same letter as the last clicked cell is marked, and all of them except the clicked one are
	/// pulsed: tapping an A marks every A on the board. Other types mark only the clicked cell.
	/// Marking swaps the normal and pressed sprites and activates child 7 of the tile.
	/// </summary>
	private void selectThePowerUpCell()
	{
		refreshAllCells();
		if (mPowerUpSelectionState == PowerupStratergizerType.kPowerupStratergizerTypeReplacer)
		{
			for (int i = 0; i < (CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize); ++i)
			{
				if (CIGameManager.Instance().shouldDrawLetter(i) && CIGameManager.Instance().mCellData[i].mChar == CIGameManager.Instance().mCellData[CIGameManager.Instance().mLastClickedCell].mChar)
				{
					UIButton buttonObj = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIButton>();
					buttonObj.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
					buttonObj.pressedSprite = CIGameManager.Instance().getGraphicsForCell(i);
					mGridObject.transform.GetChild(i).GetChild(7).gameObject.SetActive(true);
					if (CIGameManager.Instance().mLastClickedCell != i)
					{
						iTween.PunchScale(mGridObject.transform.GetChild(i).gameObject, iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
					}
				}
			}
		}
		else
		{
			UIButton	buttonObj = mGridObject.transform.GetChild(CIGameManager.Instance().mLastClickedCell).GetChild(0).gameObject.GetComponent<UIButton>();
			buttonObj.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(CIGameManager.Instance().mLastClickedCell);
			buttonObj.pressedSprite = CIGameManager.Instance().getGraphicsForCell(CIGameManager.Instance().mLastClickedCell);
			mGridObject.transform.GetChild(CIGameManager.Instance().mLastClickedCell).GetChild(7).gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Applies the selected power-up to mLastClickedCell. Discharger and shrinker act on a single
	/// tap and then clear the state. The replacer marks matching tiles and passes their letter to
	/// the tutorial, leaving the state set until replaceTiles finishes.
	/// </summary>
	public void usePowerUpOnUI()
	{
		// Only for local operations with swap state, after swap operation the type becomes eNone
		switch (mPowerUpSelectionState)
		{
		case PowerupStratergizerType.kPowerupStratergizerTypeDischarger:
			if (CIPowerupTutorial.Instance().mIsIntroHint)
			{
				iTween.Stop(mGridObject.transform.GetChild(24).gameObject);
			}
			CIPowerupTutorial.Instance().endTutorial();
			selectThePowerUpCell();
			clearACluster();
			mPowerUpSelectionState = PowerupStratergizerType.eNone;
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeReplacer:
			selectThePowerUpCell();
			CIPowerupTutorial.Instance().replaceTileOf(CIGameManager.Instance().mCellData[CIGameManager.Instance().mLastClickedCell].mChar);
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeShrinker:
			CIPowerupTutorial.Instance().endTutorial();
			selectThePowerUpCell();
			shrinkATileAt(CIGameManager.Instance().mLastClickedCell);
			mPowerUpSelectionState = PowerupStratergizerType.eNone;
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeSwapper:
			// Swapper collects taps in mSwapTiles. The first tap marks the cell and moves the
			// tutorial to step 1, and a second tap on a different cell swaps the pair and clears
			// the state. Tapping the same cell twice refreshes the cells and keeps one entry, so
			// the next tap counts as the second. For example, taps 12, 12, 15 swap 12 and 15.
			mSwapTiles.Add(CIGameManager.Instance().mLastClickedCell);
			if (mSwapTiles.Count > 1)
			{
				if (mSwapTiles[0] != mSwapTiles[1])
				{
					CIPowerupTutorial.Instance().endTutorial();
					swapTiles();
					mPowerUpSelectionState = PowerupStratergizerType.eNone;	
				}
				else
				{
					refreshAllCells();
					mSwapTiles.RemoveAt(0);
				}
			}
			else
			{
				selectThePowerUpCell();
				CIPowerupTutorial.Instance().startTutorial(mSwapTiles.Count);
			}
			break;
		case PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze:
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Finishes the replacer. It needs at least two letters in the tutorial's mReplaceTiles, passes
	/// the first two to the manager and pulses every cell then on the path stack. It completes
	/// through postReplaceTiles, and the selection state is cleared last.
	/// </summary>
	public void replaceTiles()
	{
		CIPowerupTutorial.Instance().endTutorial();
		CIGamePlayer.Instance().setAnimating(true);
		CIUtilities.PlaySound(mClickSound);
		
		CIGameManager.Instance().replaceAllTileWithLetter(CIPowerupTutorial.Instance().mReplaceTiles[0], CIPowerupTutorial.Instance().mReplaceTiles[1]);
		for (int i = 0; i < CIGameManager.Instance().mPathStack.Count; ++i)
		{
			int	index = CIGameManager.Instance().mPathStack[i].mPos;
			iTween.PunchScale(mGridObject.transform.GetChild(index).gameObject, iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
		}
		postReplaceTiles();
		mPowerUpSelectionState = PowerupStratergizerType.eNone;
	}
	
	private void postReplaceTiles()
	{
		// The target letter is read before the list is cleared. Each path-stack cell is then given
		// that letter, the cells are refreshed, time resumes and animating is switched off.
		char inChar = CIPowerupTutorial.Instance().mReplaceTiles[1];
		CIPowerupTutorial.Instance().mReplaceTiles.Clear();
		for (int i = 0; i < CIGameManager.Instance().mPathStack.Count; ++i)
		{
			int	index = CIGameManager.Instance().mPathStack[i].mPos;
			CIGameManager.Instance().mCellData[index].mChar = inChar;
		}
		refreshAllCells();
		resumeTime();
		
		CIGamePlayer.Instance().setAnimating(false);
		postInvalidWordSubmitAction();
	}
	
	/// <summary>
	/// Serves the alert background provider: returns the game background's sprite, or null when
	/// mBackground is not set.
	/// </summary>
	public UISprite GetBackgroundSprite()
	{
		UISprite backgroundSprite = null;
		if (null != mBackground)
		{
			backgroundSprite = mBackground.GetComponent<UISprite>();
		}
		return backgroundSprite;
	}
	
	/// <summary>
	/// Only while the game screen is active, the SaveMe power-up count is changed by minus one on
	/// pause and plus one on resume, so a pause-resume pair leaves it unchanged.
	/// </summary>
	private void AdjustLifeOnGamePause(bool pauseStatus)
	{
		DebugUtility.Log("GameScreen OnApplicationPause");
		if (mGameScreen.activeSelf)
		{
			int factor = 1;
			if (pauseStatus)
			{
				factor = -1;
			}
			DebugUtility.Log("Adjusting life by factor " + factor);
			PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, factor);
		}
	}
	
	/// <summary>
	/// Missing preference keys default to 1, so sound and music show as enabled until turned off.
	/// </summary>
	private void updateGraphics()
	{
		if (PlayerPrefs.GetInt("shouldPlaySFX", 1) > 0)
		{
			mSFXGraphic.GetComponent<UISprite>().spriteName = "sound_enable_button";
			mSFXGraphic.GetComponent<UIButton>().normalSprite  = "sound_enable_button";
		}
		else
		{
			mSFXGraphic.GetComponent<UISprite>().spriteName = "sound_disable_button";
			mSFXGraphic.GetComponent<UIButton>().normalSprite  = "sound_disable_button";
		}
		if (PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
		{
			mMusicGraphic.GetComponent<UISprite>().spriteName = "music_enable_button";
			mMusicGraphic.GetComponent<UIButton>().normalSprite  = "music_enable_button";
		}
		else
		{
			mMusicGraphic.GetComponent<UISprite>().spriteName = "music_disable_button";
			mMusicGraphic.GetComponent<UIButton>().normalSprite  = "music_disable_button";
		}
	}
	
	/// <summary>
	/// Flips the stored sound flag between 0 and 1, redraws both toggles and saves the preferences
	/// before playing the click and logging the change.
	/// </summary>
	public void sfxAction()
	{
		if (PlayerPrefs.GetInt("shouldPlaySFX", 1) > 0)
		{
			PlayerPrefs.SetInt("shouldPlaySFX", 0);
		}
		else
		{
			PlayerPrefs.SetInt("shouldPlaySFX", 1);
		}
		updateGraphics();
		PlayerPrefs.Save();
		CIUtilities.PlaySound(mClickSound);
		
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		string category = "Pause Scene";
		string level = "Sound Off";
		flurryDict.Add(category, level);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings, false);
	}
	
	/// <summary>
	/// The music toggle itself is left to the main controller. The button graphics are read back
	/// from the preference afterwards, and then playGameMusic is called.
	/// </summary>
	public void musicAction()
	{
		CIUtilities.PlaySound(mClickSound);
		CIMainController.Instance().musicAction();
		updateGraphics();
		CIMainController.Instance().playGameMusic(true);
		
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		string category = "Pause Scene";
		string level = "Music Off";
		flurryDict.Add(category, level);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings, false);
	}
	
	/// <summary>
	/// Groups levels into hundreds for analytics labels. Level 250 gives "Games Played [201 -
	/// 300]", and exact multiples fall in the group they end, so 300 also gives [201 - 300]. Level
	/// zero or below returns an empty string.
	/// </summary>
	public string GetLevelBasedFlurryGamesPlayedParameter(int level)
	{
		string category = string.Empty;
		if (level > 0)
		{
			int groupModulo = level / 100;
			string param = "Games Played [{0} - {1}]";
			if (level % 100 != 0)
			{
				category = string.Format(param, ((groupModulo * 100) + 1).ToString("000"), ((groupModulo+1) * 100).ToString("000"));
			}
			else
			{
				category = string.Format(param, (((groupModulo - 1) * 100) + 1).ToString("000"), (groupModulo * 100).ToString("000"));
			}
		}
		return category;
	}
	
	/// <summary>
	/// Slides the panel to y −2 over 0.4 s, with removeLevelUpPanel called on completion, and
	/// disables its button so a second tap cannot restart the exit. The follow-up uses the same 0.4
	/// s delay, and CancelInvoke first leaves only one pending call.
	/// </summary>
	public void dropPanelClicked()
	{
		// drop panel disappear
		CIUtilities.PlaySound(mClickSound);
		iTween.Stop(mLevelUpBox);
		
		Vector3 itemPosition = mLevelUpBox.transform.position;
		itemPosition.y = -2;
		
		iTween.MoveTo(mLevelUpBox, iTween.Hash("position", itemPosition, "time", 0.4, "oncomplete", "removeLevelUpPanel", "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear));
		mLevelUpBox.GetComponent<UIButton>().enabled = false;
		switch (mDropPanelState)
		{
		case CIDropPanelState.eBegin:
			{
				CancelInvoke("gameLoaded");
				Invoke("gameLoaded", 0.4f);
			}
			break;
		case CIDropPanelState.eCongrats:
			{
			}
			break;
		case CIDropPanelState.eLevelUp:
			{
				CancelInvoke("levelComplete");
				Invoke("levelComplete", 0.4f);
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Ignored while the power-up tutorial is showing. Buttons are matched by id 100 plus the type
	/// value, so type 3 matches id 103. They are checked in a fixed order, and the first match
	/// becomes the tutorial's clicked button. With no match, the earlier value stays. The power-up
	/// is spent 0.1 s later.
	/// </summary>
	public void showIntroductoryPowerUp(int inState)
	{
		if (!CIPowerupTutorial.Instance().isShowingTutorial())
		{
			mPowerUpSelectionState = (PowerupStratergizerType)inState;
			
			if (mPowerUp1Object.GetComponent<PowerupButton>().GetButtonId() == (100+inState))
			{
				CIPowerupTutorial.Instance().mClickedButton = mPowerUp1Object;
			}
			else if (mHintPowerUpObject.GetComponent<PowerupButton>().GetButtonId() == (100+inState))
			{
				CIPowerupTutorial.Instance().mClickedButton = mHintPowerUpObject;
			}
			else if (mPowerUp2Object.GetComponent<PowerupButton>().GetButtonId() == (100+inState))
			{
				CIPowerupTutorial.Instance().mClickedButton = mPowerUp2Object;
			}
			else if (mPowerUp3Object.GetComponent<PowerupButton>().GetButtonId() == (100+inState))
			{
				CIPowerupTutorial.Instance().mClickedButton = mPowerUp3Object;
			}
			else if (mPowerUp4Object.GetComponent<PowerupButton>().GetButtonId() == (100+inState))
			{
				CIPowerupTutorial.Instance().mClickedButton = mPowerUp4Object;
			}
			Invoke("initiatePowerUpUI", 0.1f);
		}
	}
	
	private void initiatePowerUpUI()
	{
		postInitiatePowerUpUI();
	}
	
	/// <summary>
	/// When UsePowerup returns false, the selection state is cleared so no pending power-up remains
	/// selected.
	/// </summary>
	private void postInitiatePowerUpUI()
	{
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		if (!powerUpManager.UsePowerup(PowerupType.kPowerupTypeStratergizer, (int)mPowerUpSelectionState))
		{
			mPowerUpSelectionState = PowerupStratergizerType.eNone;
		}
	}
	
	/// <summary>
	/// A simple hint is blocked while either tutorial is showing. It is also blocked on levels 4
	/// and 7 when completed levels do not exceed the current level, for example 4 completed while
	/// on level 4, and whenever shouldShowHints is not 1.
	/// </summary>
	bool shouldShowSimpleHint()
	{
		bool shouldShow = true;
		if (CITutorialController.Instance().isShowingTutorial())
		{
			shouldShow = false;
		}
		else if (CIPowerupUsageHintController.Instance().isShowingTutorial())
		{
			shouldShow = false;
		}
		else if (CIGameManager.Instance().getNumberOfLevelsCompleted() <= CIGamePlayer.Instance().mCurrentLevel && (CIGamePlayer.Instance().mCurrentLevel == 4))
		{
			shouldShow = false;
		}
		else if (CIGameManager.Instance().getNumberOfLevelsCompleted() <= CIGamePlayer.Instance().mCurrentLevel && (CIGamePlayer.Instance().mCurrentLevel == 7))
		{
			shouldShow = false;
		}
		int iswordsEnabled = PlayerPrefs.GetInt("shouldShowHints", 1);
		if (iswordsEnabled != 1)
		{
			shouldShow = false;
		}
		return shouldShow;
	}
	
	/// <summary>
	/// Ignored while animating. Loads the tutorials atlas, swaps the pause screen for the tutorial
	/// panel, repositions its grid and scrolls to the top, then logs two analytics events. The
	/// shared dictionary is cleared between the events, so each carries only its own pair.
	/// </summary>
	public void tutorialAction()
	{
		if (CIGamePlayer.Instance().isAnimating())
			return;
		
		CIResolutionSwitchController.SharedInstance().loadTutorialsAtlas(false);
		CIUtilities.PlaySound(mClickSound);
		NGUITools.SetActive(mPauseScreen, false);
		NGUITools.SetActive(mTutorialObject, true);
		mTutorialGrid.GetComponent<UIGrid>().Reposition();
		mTutorialScroller.value = 0f;
		
		CIGameManager.Instance().animateDialog(mTutorialObject, iTween.Hash("x", 1, "time", 0.8));
		
		FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		string key = "Taps";
		string value = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
		flurryDict.Clear();
		flurryDict.Add(key, value);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings, false);
		
		// noting where the user looked
		flurryDict.Clear();
		key = "Locations";
		value = "Pause_Screen";
		flurryDict.Add(key, value);
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFETutorial, false);
	}
	
	/// <summary>
	/// Reverses tutorialAction unless an animation is running: hides the panel, shows the pause
	/// screen and animates it in.
	/// </summary>
	public void tutorialCloseAction()
	{
		if (CIGamePlayer.Instance().isAnimating())
			return;
		CIUtilities.PlaySound(mClickSound);
		NGUITools.SetActive(mTutorialObject, false);
		NGUITools.SetActive(mPauseScreen, true);
		
		CIGameManager.Instance().animateDialog(mPauseScreen, iTween.Hash("x", 1, "time", 0.8));
	}
	
	/// <summary>
	/// Opens the FAQ page through Unity's Application.OpenURL.
	/// </summary>
	public void openFAQURL()
	{
		Application.OpenURL("http://faq-site.example/spellup/faq/");
	}
}
