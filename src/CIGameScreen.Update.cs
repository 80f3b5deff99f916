/*
 * Runs the game screen's per-frame logic and the level setup, pause, restart and out-of-lives
 * flows that feed it. Update first manages screen auto-rotation and returns early while the game
 * is paused, animating, over, off screen or held by a tutorial. Otherwise it measures wall-clock
 * time in whole seconds between mOldTimeInterval and mNewTimeInterval and uses each elapsed second
 * to drive freeze time, hint pulses, the timed-mode countdown, timed tiles, tumble cells and the
 * loss check. resumeTime sets both tick fields to now, and initLevel, unPauseGame and
 * postResumeGame use it so that time spent paused or loading never reaches the countdowns. The
 * restart paths all end in levelBegin, either directly or after the out-of-lives or first-gift
 * alert succeeds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.NGUI;
using Zalretra.GamePlayer;
using Zalretra.Constants;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;
using P31.Integration;

public partial class CIGameScreen : MonoBehaviour , AlertBackgroundSpriteProvider {

	void Update()
	{
        if(mRacingFriend != null) {
            mRacingFriend.GetComponent<CompetitiveFriend>().UIElementsOrientation();
        }
		
		// With the invertible-board preference on, rotation is locked only while the game screen
		// is visible and a blur background sits at depth -100 or lower, which is the depth
		// ShowOutOfLives uses; in every other case auto-rotation stays enabled.
		if(PlayerPrefs.GetInt("enableInverteBoard",0) == 1)
		{

			if(mGameScreen.activeSelf)
			{
				if(CIScreenshotGrab.SharedInstance().getBlurBackgroundDepth() <= -100)
				{
					CIMainController.Instance().setAutoScreenOrientaion(false);
				}
				else
				{

					CIMainController.Instance().setAutoScreenOrientaion(true);
	
				}
			}
			else
			{
				CIMainController.Instance().setAutoScreenOrientaion(true);

			}
		}


		// Gates run in order: paused or animating stops everything, including the idle selection
		// timer below.
		if( IsGamePaused() || CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		// A powerup tutorial whose freeze time has run out blocks the frame, so the countdown only
		// resumes after the tutorial ends.
		if(CIPowerupTutorial.Instance().isShowingTutorial() && mFreezeTime <= 0.0f)
		{return;}
		
		if(CIPowerupUsageHintController.Instance().isShowingTutorial())
		{return;}
		
		mCellClickTime+= Time.deltaTime;
		
		// Frame time builds up in mCellClickTime, and once it passes 5 seconds the pending cell
		// selection is cleared and the timer starts again.
		if(mCellClickTime > 5.0f)
		{
			mCellClickTime = 0.0f;
			resetSelection();
		}
		
		
		if(CIGamePlayer.Instance().mGameOver || CIGamePlayer.Instance().mGamePaused)
		{
			return;	

		}

		if(!mGameScreen.activeSelf)
		{
			return;
		}

		#region Shake code
		// Unity reports acceleration in g, so a squared magnitude above 7 means a total
		// acceleration of roughly 2.65 g or more.
		if(Input.acceleration.sqrMagnitude > 7.0f)	
		{
			shakeHandler();
		}
		#endregion
		
		if(PlayerPrefs.GetInt("enableInverteBoard",0) == 1)
		{
			// Starting positions are saved only when the device orientation differs from the one
			// the manager holds and no rotation is already running, so one rotation saves them
			// only once.
			if(CIGameManager.Instance().mCurrentOrientation != Input.deviceOrientation && mIsRotating == false)
			{
				saveoldTrasPositionsForAnim();
			}
		}
		#region Time calc
		// The delta is taken before mNewTimeInterval is refreshed, so it measures the span up to
		// the previous frame's sample.
		TimeSpan delta = new System.TimeSpan((long)(mNewTimeInterval - mOldTimeInterval));
		mNewTimeInterval = DateTime.Now.Ticks;
		
		// TimeSpan.Seconds is the seconds component of the span, not its total. mOldTimeInterval
		// only moves forward inside this branch, so ticks build up across frames until a whole
		// second is reached. For example, 1.4 s elapsed counts as 1, and the 0.4 s remainder is
		// dropped when the baseline jumps to the new sample.
		if(delta.Seconds > 0)
		{
			// While frozen, the freeze time counts down and the method returns, so duration, timed
			// tiles and tumble cells all stand still.
			if(mFreezeTime > 0.0f)
			{
				mFreezeTime -= delta.Seconds;
				mOldTimeInterval = mNewTimeInterval;
								
				CIPowerupTutorial.Instance().updateTutorial(mFreezeTime);
				
				// When the freeze reaches zero during the powerup tutorial, the tutorial ends and
				// resumeTime zeroes the next delta.
				if(CIPowerupTutorial.Instance().isShowingTutorial() && mFreezeTime <= 0.0f)
				{
					CIPowerupTutorial.Instance().endTutorial();
					resumeTime();
				}
				
				return;	
			}

			mTimeSinceLastHintAnim += delta.Seconds;
			mTimeSinceLastWord += delta.Seconds;
			
			UILabel word_score = mWordScoreObject.GetComponent<UILabel>();
			
			// Seconds between hint pulses: 6 unless the settings provide "hint_display_time".
			int cooldown = 6;
			if(CIGameEngine.Instance().mGameSettings.ContainsKey("hint_display_time"))
			{
				cooldown = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["hint_display_time"]);
			}
			
			// A hint pulses only when the word-score label is empty, meaning no word is being
			// built, and the hint finder has a word to show.
			if(shouldShowSimpleHint() && mTimeSinceLastHintAnim > cooldown && word_score.text.Length == 0 && CIHintFinderController.Instance().isFoundASimpleHint())
			{
				mTimeSinceLastHintAnim = 0;
				
				StartCoroutine(animateSimpleHint());
				
				iTween.Stop(mHintPowerUpObject);
				mHintPowerUpObject.transform.localScale = Vector3.one;
				// The hint powerup button is reset to unit scale before its punch so repeated
				// pulses do not compound its size.
				iTween.PunchScale(mHintPowerUpObject,
				                  iTween.Hash(	
				            	"x", 0.4f,
				            	"y", 0.4f,
				            	"time", 2.5f));
			}
			
			// The player's duration grows by whole seconds only, and it feeds the timed countdown
			// below.
			CIGamePlayer.Instance().mDuration += delta.Seconds;
			mOldTimeInterval = mNewTimeInterval;
			
			Dictionary<string, object> level_data = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
			
			if(CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
			{
				// Remaining time is target_duration plus any added time, minus duration, clamped
				// at 0. For example, 120 + 10 - 95 = 35 shows "00:35".
				int time_diff = (int)(Convert.ToInt16(level_data["target_duration"]) + CIGamePlayer.Instance().mAddedTime - CIGamePlayer.Instance().mDuration);
				if(time_diff <= 0)
					time_diff = 0;
				
				System.TimeSpan t = new System.TimeSpan(0, 0, time_diff);
				
				
				UILabel time = mTimeObject.GetComponent<UILabel>();
				
				mTimeObject.transform.parent.gameObject.SetActive(true);
				
				time.text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
				
				mPlayOutOfMovesSFX = true;
				
				// Under 20 seconds left, the warning animation starts on multiples of 3 (18, 15, …
				// 0) unless it is already active, and it is hidden on the other seconds.
				if(time_diff < 20 && time_diff % 3 == 0)
				{
					if(mMoveAnimateObject.activeSelf == false)
					{
						iTween.Stop(mMoveAnimateObject);
						
						
						mMoveAnimateObject.SetActive(true);
				
						UISprite move_sprite = mMoveAnimateObject.GetComponent<UISprite>();
						move_sprite.alpha = 0.0f;
					
						
						iTween.ScaleFrom(mMoveAnimateObject, iTween.Hash(	"x", 1.5f, 
						                                  			"y", 1.5f,
						                                  			"time", 1.0f,
						                                  			"looptype", "pingPong", 
						                                  			"oncomplete",  "toggleMoveAnim",
						                                  			"oncompletetarget",  this.gameObject,
						                                  			"easetype", iTween.EaseType.linear
						    										));
					}
				}
				else
				{
					if(mMoveAnimateObject.activeSelf == true)
					{
						mMoveAnimateObject.SetActive(false);
					}
				}
			}
			else
			{
				mTimeObject.transform.parent.gameObject.SetActive(false);
			}
			
			bool shouldPlayTimeTileSFX = false;
			
			//Timed tile animation
			for(int i=0; i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++)
			{
				// Each timed tile gains one count per elapsed second, and its fill is mTime / 90,
				// so mTime 45 shows half full.
				if(CIGameManager.Instance().mCellData[i].mType == CICellType.eTimedTile)
				{
					CIGameManager.Instance().mCellData[i].mTime += delta.Seconds;
					
					// Past 80 seconds (fewer than 10 remaining out of 90) the tile pulses every
					// tick. The sound plays once per tick, however many tiles qualify.
					if((90.0 - CIGameManager.Instance().mCellData[i].mTime) < 10)
					{
						shouldPlayTimeTileSFX = true;
						
						iTween.ScaleFrom(mGridObject.transform.GetChild(i).gameObject,
				             iTween.Hash(	"x", 1.2f,
				            				"y", 1.2f,
				            				"time", 0.8f
				            				));   
						
					}
					
					// At mTime 90 or more the fill reaches 1.0, which sets the blast flag in
					// updateFillAmountInCell.
					updateFillAmountInCell(i, (float)(CIGameManager.Instance().mCellData[i].mTime / 90.0));
					
				}
			}
			
			if(shouldPlayTimeTileSFX)
			{
				CIUtilities.PlaySound(mTimeTileSFX);	
			}
			
			#region Tumble cell stuff

			// mShouldIntroduceTumbleCell counts down elapsed seconds; when it reaches zero in
			// tumble mode, outside a tutorial, one new cell is dropped in.
			if(CIGameManager.Instance().mGameMode == CIGameMode.eTumble && mShouldIntroduceTumbleCell <= 0 && !CITutorialController.Instance().isShowingTutorial())
			{
				string difficulty = CIUtilities.getDifficultyLevel(CIGameManager.Instance().mLevelDifficulty);
				
				// The delay is the "tumble_time" setting for the current difficulty, minus one.
				// For example, a value of 5 gives 4 seconds.
				int tumble_check_move =  Convert.ToInt16(((Dictionary<string,object>)CIGameEngine.Instance().mGameSettings["tumble_time"])[difficulty])- 1;
				
				CIGameManager.Instance().mFinalCellIndex = CIGameManager.Instance().getVacantTumbleCell();
				
				int gridSize = CIGameManager.Instance().mGridSize;
				// The manager returns an index of gridSize² or more when no vacant tumble cell
				// exists, and in that case nothing is animated or generated.
				if(CIGameManager.Instance().mFinalCellIndex < gridSize * gridSize)
				{
					int cell_index = CIGameManager.Instance().mFinalCellIndex;
					
					List<Vector3> path = getPathToCell(cell_index);
					
					iTween.MoveTo(mGridObject.transform.GetChild(cell_index).gameObject, 
                                                  iTween.Hash(    "path", path.ToArray(),
                                                                    "time", 0.6f,
                                                                    "easeType",iTween.EaseType.linear
                                                ));
					CIGameManager.Instance().generateTumbleCell(cell_index);
                 
					refreshAllCells();
					
					
					CIUtilities.PlaySound(mTumbleSFX);
				}
                 
                 //Ease off incase cells are already on the top row
                 if(CIGameManager.Instance().getTopTumbleCellsCount() <= 4)
                 {
                    // With 4 or fewer cells counted on the top row, the next drop waits 2 seconds
                    // longer, so 4 becomes 6.
                    tumble_check_move += 2;
                 }
                 
                 mShouldIntroduceTumbleCell = tumble_check_move;
			}
			else
			{
				// This branch runs on every whole-second tick outside tumble mode as well, so the
				// counter keeps going below zero there.
				mShouldIntroduceTumbleCell--;
			}
			
			#endregion

			// setAnimating(true) makes the first gate in Update return from the next frame on, so
			// the loss sound and levelPreFail are scheduled only once.
			if(CIGamePlayer.Instance().hasLevelLost())
			{
				CIUtilities.PlaySound(mLevelLostSFX);
				CIGamePlayer.Instance().setAnimating(true);
				
				Invoke("levelPreFail", 0.8f);
			}
			
			if(CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
			{
				invokePowerupUsageHint();	
			}
		}
		else if(CIGamePlayer.Instance().hasLevelLost())
		{
			// The same loss check runs on frames that did not complete a whole second, so a loss
			// is caught on the frame it happens.
			CIUtilities.PlaySound(mLevelLostSFX);
			CIGamePlayer.Instance().setAnimating(true);
			
			Invoke("levelPreFail", 0.8f);
		}
		#endregion
		
	}
	
	/// <summary>
	/// The progress bar is hidden in both cases; the star panel shows only past the
	/// leaderboard-hide level.
	/// </summary>
	void hideStarAndProgressBar()
	{
		if(CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel())
		{
			mProgressBarPanel.SetActive(false);
			mStarProgressPanel.SetActive(false);	
		}
		else
		{
			mProgressBarPanel.SetActive(false);
			mStarProgressPanel.SetActive(true);	
		}
		
	}
	
	/// <summary>
	/// Cells in the hint word pulse one after another, 0.25 s apart. On early levels, up to the
	/// leaderboard-hide level, they also switch to their "_press" sprite, which resetCellSprites
	/// restores.
	/// </summary>
	IEnumerator animateSimpleHint()
	{
		for(int i=0; i<CIHintFinderController.Instance().mFinderWordIndex.Count; i++)
		{
			int index = CIHintFinderController.Instance().mFinderWordIndex[i];
			
			UISprite cell_sprite = mGridObject.transform.GetChild(index).GetChild(0).gameObject.GetComponent<UISprite>();
			
			if(CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel())
			{
				cell_sprite.spriteName = cell_sprite.spriteName + "_press";
			}
			
			iTween.PunchScale(mGridObject.transform.GetChild(index).gameObject,
				                  iTween.Hash(   "x", 0.4f,
                                                 "y", 0.4f,
                                                 "time", 0.8f
                                                 ));
			
			// Each pause here delays the next cell in the hint word, which produces the staggered
			// pulse.
			yield return new WaitForSeconds(0.25f);
		}
		
		if(CIGamePlayer.Instance().mCurrentLevel <= CIGameManager.Instance().getLeaderBoardHideLevel())
		{
			StartCoroutine(resetCellSprites());	
		}
	}
	
	/// <summary>
	/// Splitting on "_press" and keeping the first piece turns "tile_a_press" back into "tile_a".
	/// It reads the hint index list again, so it expects the list to be unchanged since
	/// animateSimpleHint.
	/// </summary>
	IEnumerator resetCellSprites()
	{
		yield return new WaitForSeconds(0.25f);

		string[] stringSeparators = new string[] {"_press"};
		
		for(int i=0; i<CIHintFinderController.Instance().mFinderWordIndex.Count; i++)
		{
			int index = CIHintFinderController.Instance().mFinderWordIndex[i];
			
			UISprite cell_sprite = mGridObject.transform.GetChild(index).GetChild(0).gameObject.GetComponent<UISprite>();
			
			cell_sprite.spriteName = cell_sprite.spriteName.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries)[0];
			
		}
	}

	//Gets a path for a tile to fall to
	List<Vector3> getPathToCell(int inCell)
	{
		// Walks from inCell one row at a time: toward index 0 on a normal board and toward the
		// last row on an inverted one. It steps straight ahead while that cell is vacant,
		// otherwise it moves to a vacant left or then right diagonal, and it stops when neither is
		// vacant or a cell repeats.
		List<Vector3> path = new List<Vector3>();
		
		bool canBuildPath = false;
		
		int chosenCell = -1;
		
		int gridSize = CIGameManager.Instance().mGridSize;
		
		int cellCheck = inCell;
		
		List<int> visitedCells = new List<int>();
		
		// The first point is inCell's stored data position; the other points come from the grid
		// children's world transforms.
		path.Add(CIGameManager.Instance().mCellData[inCell].mTransformPos);
		
		bool isBoardVertical = CIGameManager.Instance().isInvertedBoard();
		
		if(isBoardVertical)
		{
			// With gridSize 5, the loop runs until cellCheck reaches the last row (index 20 or
			// higher).
			while(cellCheck < gridSize*(gridSize-1))
			{
				chosenCell = (cellCheck + gridSize);
				
				if(!visitedCells.Contains(chosenCell))	
				{

					// Only straight steps are recorded in visitedCells and the path; a diagonal
					// step just moves cellCheck to the diagonal cell.
					if(CIGameManager.Instance().isVacantTile(cellCheck + gridSize))
					{
						visitedCells.Add(chosenCell);
						path.Add(mGridObject.transform.GetChild(chosenCell).gameObject.transform.position);
					}
					else
					{
						int left_index = CIGameEngine.Instance().getBottomLeft(cellCheck, gridSize);
						int right_index = CIGameEngine.Instance().getBottomRight(cellCheck, gridSize);
						
						if(left_index >= 0 && CIGameManager.Instance().isVacantTile(left_index))
						{
							chosenCell = left_index;		
						}
						else if(right_index >= 0 && CIGameManager.Instance().isVacantTile(right_index))
						{
							chosenCell = right_index;		
						}	
						else
						{
							canBuildPath = true;
							
							break;
						}
						
					}
					
					// After a diagonal choice, cellCheck is set so that adding gridSize lands
					// exactly on the chosen cell.
					if(cellCheck + gridSize != chosenCell)
					{
						cellCheck = chosenCell - gridSize;
					}
					
					cellCheck += gridSize;
				}
				else
				{
					break;	
				}
			}
		}
		else
		{
			// Non-inverted example with gridSize 5 and inCell 17, all vacant: 17 → 12 → 7 → 2, and
			// the walk stops because 2 is in row 0.
			while(cellCheck >= gridSize)
			{
				chosenCell = (cellCheck - gridSize);
				
				if(!visitedCells.Contains(chosenCell))	
				{
					if(CIGameManager.Instance().isVacantTile(cellCheck - gridSize))
					{
						visitedCells.Add(chosenCell);
						path.Add(mGridObject.transform.GetChild(chosenCell).gameObject.transform.position);
					}
					else
					{
						int left_index = CIGameEngine.Instance().getTopLeft(cellCheck, gridSize);
						int right_index = CIGameEngine.Instance().getTopRight(cellCheck, gridSize);
						
						if(left_index >= 0 && CIGameManager.Instance().isVacantTile(left_index))
						{
							chosenCell = left_index;		
						}
						else if(right_index >= 0 && CIGameManager.Instance().isVacantTile(right_index))
						{
							chosenCell = right_index;		
						}	
						else
						{
							canBuildPath = true;
							
							break;
						}
						
					}
					
					if(cellCheck - gridSize != chosenCell)
					{
						cellCheck = chosenCell + gridSize;
					}
					
					cellCheck -= gridSize;
				}
				else
				{
					break;	
				}
			}
		}
			
		// Vector3 is a struct, so the path keeps this end-cell position even after end_position is
		// shifted below.
		Vector3 end_position = mGridObject.transform.GetChild(cellCheck).gameObject.transform.position;
		
		path.Add(end_position);
		
		// After reversal the path runs from the far end cell back to inCell. In the example above
		// it becomes 2, 7, 12, 17, so the tile moves toward its target.
		path.Reverse();
		
		if(isBoardVertical)
		{
			
			// The tile is placed one unit beyond the end cell, on the side away from the walk, so
			// it appears to slide in from outside the board before following the path.
			end_position.y -= 1;
		}
		else
		{
			end_position.y += 1;
		}
		
		mGridObject.transform.GetChild(inCell).position = end_position;
		
		
		
		return path;
	}
	
	void updateFillAmountInCell(int inIndex, float inAmount)
	{
		if(!CITutorialController.Instance().isShowingTutorial() && inAmount >= 1.0f)
		{
			CIGamePlayer.Instance().mTimedTileBlast = true;	
		}
		
		// Child 3 of each cell is the fill sprite for the timed-tile countdown.
		UISprite fillSprite = mGridObject.transform.GetChild(inIndex).GetChild(3).gameObject.GetComponent<UISprite>();
		
		
		
		fillSprite.fillAmount = inAmount;
		
		
		
	}
	
	/// <summary>
	/// Only the time scale is recorded here; Update's first gate uses mGamePaused.
	/// </summary>
	private void pauseGame()
	{
		mSavedTimeScale = Time.timeScale;
		
		mGamePaused = true;
	}
	
	/// <summary>
	/// resumeTime resets the tick baseline, so the whole paused span adds nothing to duration or
	/// countdowns.
	/// </summary>
	private void unPauseGame()
	{
		Time.timeScale = mSavedTimeScale;
		resumeTime();
		mGamePaused = false;
	}

	/// <summary>
	/// Setting both ticks to now makes the next Update compute a zero delta.
	/// </summary>
	public void resumeTime()
	{
		
		mOldTimeInterval = DateTime.Now.Ticks;
		mNewTimeInterval = DateTime.Now.Ticks;	
	}

	public bool IsGamePaused()
	{
		return mGamePaused;	
	}
	
	public void powerUp1Action()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{return;}
		
		StartCoroutine(finderAction());
	}
	
	/// <summary>
	/// The hint button and the first powerup both run the same finder coroutine, and both ignore
	/// taps while animations play.
	/// </summary>
	public void hintAction()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{return;}
		
		StartCoroutine(finderAction());
	}
	
	public void powerUp2Action()
	{
		if(CIGamePlayer.Instance().isAnimating())
		{return;}
		
		// The integer Range excludes its upper bound, so 0–5 picks one of the six effects with
		// equal chance.
		int random_power = UnityEngine.Random.Range(0, 6);
		
		switch(random_power)
		{
			case 0:
				//Shuffle
				shuffleGrid();
				break;
			
			case 1:
				//Clear cluster
				clearACluster();

				break;
				
			case 2:
				//replace 5 tiles with letters
				replaceAllTileWithLetter();
				break;
				
			case 3:
				//Reset all timed tiles
				resetAllTimedTiles();
				break;
				
			case 4:
				//Clear bottom 2 rows
				clearBottom2Rows();
				break;
				
			case 5:
				shrinkATileAt(25);
				break;
		}
	}
	
	public void gotoNextLevel()
	{	
		if(CIGamePlayer.Instance().isAnimating())
		{return;}
		CIUtilities.PlaySound(mClickSound);
		
		if(IsGamePaused())
		{
			onPauseGame();
		}
		
		// Advances only while the level count exceeds the current level number. With 50 levels at
		// level 50, nothing happens.
		if(CIGameEngine.Instance().mLevelDetails.Count > CIGamePlayer.Instance().mCurrentLevel)
		{
			CIGamePlayer.Instance().mCurrentLevel++;
			
			levelBegin();
		}
			
	} 
	
	/// <summary>
	/// Only the OK button restarts; any other close status leaves the level as it is.
	/// </summary>
	private void restartAlertClicked ( AlertCloseStatus inState ) 
	{
		if ( inState == AlertCloseStatus.kAlertCloseStatusOk ) 
		{
			int maxMove = 5;
			if(CIGameEngine.Instance().mGameSettings.ContainsKey("moves_per_fail"))
			{
				maxMove = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["moves_per_fail"]);
			}
			
			// A restart counts as a failure only after at least "moves_per_fail" moves (5 by
			// default), so restarting straight away does not raise the fail count.
			if (CIGamePlayer.Instance().mMoveCount >= maxMove ) 
			{
				CIGamePlayer.Instance().UpdateLevelFailCount();
			}	
			
			// The restart takes -1 from the Save Me powerup before its value is read. If the value
			// is then zero or less, the out-of-lives flow runs instead of the restart.
			PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, -1);
			PowerupManager.SharedInstance().ClearHintFriendId();
			// Check Save Me powerup value for restart
			if ((int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue)) <= 0) {
				mPauseScreen.SetActive(false);
				this.Invoke ("ShowOutOfLives", 0.2f);
			} else {
				// Deleting the saved game before levelBegin makes the level start fresh rather
				// than resume.
				CIGamePlayer.Instance().deleteGame();
				if (IsGamePaused()) {
					if(CITutorialController.Instance().isShowingTutorial())
					{
						CITutorialController.Instance().endTutorial(true);	
					}
		
					CITutorialController.Instance().resetTutorialIfNeeded();
					
					endWeatherUpdate();
					
					animatePausMenu();
					unPauseGame();
				}
				levelBegin();
			}
		}
	}

	/// <summary>
	/// Callback from the out-of-lives controller. A failed purchase restores the blur depth and the
	/// pause screen; a successful one restarts like the OK path, minus the tutorial cleanup.
	/// </summary>
	void restartAfterPurchase(VCOutOfLivesPurchaseStatus status)
	{
		if (status != VCOutOfLivesPurchaseStatus.kPurchaseSuccessful) {
			CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();	
			mPauseScreen.SetActive(true);
			return;
		}

		CIGamePlayer.Instance().deleteGame();
		if (IsGamePaused()) {	
			endWeatherUpdate();
			animatePausMenu();
			unPauseGame();
		}

		levelBegin();		
	}

	/// <summary>
	/// Before "LifeGifted" is stored, a blurred background at depth -100 opens the free-life gift
	/// instead of the out-of-lives store.
	/// </summary>
	void ShowOutOfLives()
	{	
		if (!PlayerPrefs.HasKey("LifeGifted"))
		{
			CIScreenshotGrab.SharedInstance().addBlurBackground(giftLifeForFirstTime, -100);
			return;
		}
		VCOutOfLivesController.SharedInstance().showOutOfLives (outOfLifeAlert, restartAfterPurchase);
	}

	void giftLifeForFirstTime()
	{
		AlertController _alertController = AlertController.SharedInstance();
		PowerupManager powerupManager = PowerupManager.SharedInstance();
		string msg = CILocalizationManager.Instance().Get("gifted_life_desc");
		string titleText = CILocalizationManager.Instance().Get("gifted_life_title");
		string buttonText = CILocalizationManager.Instance().Get("continue");
		int savemePowerupId = 204;
		
        if( _alertController )
		{
			string bottomMsg = string.Empty;
			
			string imageName = powerupManager.GetPowerupValue(savemePowerupId, PowerupParam.kPowerupParamImage) as string;
			
			int giftDerivationValue = 5;
			imageName += "_normal";
		
			// Five of powerup 204 are granted before the alert is shown, and the same number is
			// passed to the alert for display.
			powerupManager.AddPowerup(savemePowerupId, giftDerivationValue);

			_alertController.InitAlertWithImage(titleText, msg, imageName, bottomMsg, giftLifeAlertCompleted, null, buttonText, mGreenTileSFX, giftDerivationValue , AlertCloseButtonStatus.kDisplayNoClose);
			_alertController.m_alertType = AlertType.kAlertTypeWithImage;
			_alertController.Show();
		}
	}

	/// <summary>
	/// Storing "LifeGifted" ensures the gift appears only once; the restart then goes through the
	/// successful-purchase path.
	/// </summary>
	void giftLifeAlertCompleted(AlertCloseStatus closeStatus)
	{
		CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;

		PlayerPrefs.SetInt("LifeGifted",1);
		restartAfterPurchase(VCOutOfLivesPurchaseStatus.kPurchaseSuccessful);
	}
	
	/// <summary>
	/// Closing the out-of-lives alert in any way returns to the pause screen with the blur depth
	/// restored.
	/// </summary>
	void outOfLifeAlert(AlertCloseStatus inState)
	{
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();	
		mPauseScreen.SetActive(true);
	}
	
	/// <summary>
	/// Works only while paused. The restart confirmation is skipped if an alert is already visible,
	/// but the restart analytics event is logged either way.
	/// </summary>
	public void replayLevel()
	{
		if(!IsGamePaused())
		{return;}
		
		CIMainController.Instance().playClickSound();
		
		AlertController AlertController = AlertController.SharedInstance();
		string title = CILocalizationManager.Instance().Get("restart");
		string message = CILocalizationManager.Instance().Get("loselifewarning");
		string buttonText = CILocalizationManager.Instance().Get("restart");
		string imageName = "restart_icon";
		string bottomMsg = string.Empty;
		if ( AlertController )
		{
			if( !AlertController.m_isVisible)
			{
				AlertController.InitAlertWithImage(title + "?", message, imageName, bottomMsg,restartAlertClicked, null, buttonText, null, 0, AlertCloseButtonStatus.kDisplayClose);
				AlertController.setImageSize(150, 50);
				Color spriteColor = new Color(0.9f, 0.9f, 0.9f);
				AlertController.setButtonColor(spriteColor);
				AlertController.m_alertType = AlertType.KAlertTypeAlertWithLifeIndicator;
				AlertController.Show();
			}
		}
		
		FlurryInterface _flurryInterface = FlurryInterface.SharedInstance();
		
		int levelNumber = CIGamePlayer.Instance().mCurrentLevel;
		Dictionary<string, string> flurryDict = _flurryInterface.FlurryDict;
		flurryDict.Clear();
		
		// The "000" format pads the level number, so level 7 becomes "Level 007".
		string parameterKey = "Level " + levelNumber.ToString("000");
		flurryDict.Add(parameterKey, "Count");
		
		_flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEGameRestart, levelNumber, false);
		
	}
	
	void setGiftObject()
	{
		if(CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{
			mGiftObject = mGiftTimeObject; 
		}
		else
		{
			mGiftObject = mGiftMovesObject;
		}
	}
	
	/// <summary>
	/// The body runs only while isAlreadyInitialised is false, and the flag is set first, so a
	/// second call does nothing until the flag is cleared.
	/// </summary>
	public void initLevel()
	{
		if(isAlreadyInitialised == false)
		{
			isAlreadyInitialised = true;
			
			mDisplayScore = 0;
			mPowerUpSelectionState = PowerupStratergizerType.eNone;
	
			LevelCompleteLeaderboardController _leaderBoardController = mLevelComplete.GetComponent<LevelCompleteLeaderboardController>();
			
			// clear and purge scrollView
			_leaderBoardController.ClearScrollView();
			
			mEarlierProgress = 0;
			
			CIUtilities.PlaySound(mClickSound);
			
			CancelInvoke ("playTimeTileSFX");
			
			mTopBarItems.GetComponent<UIWidget>().alpha = 0.0f;
			mBottomBarItems.GetComponent<UIWidget>().alpha = 0.0f;
			
			mMoveAnimateObject.SetActive(false);
			
			// Resetting the tick baseline keeps the first Update from counting time from before
			// the level.
			mOldTimeInterval = DateTime.Now.Ticks;
			mNewTimeInterval = DateTime.Now.Ticks;	
			
			// The manager is initialised before gifts and board reset, because setGiftObject reads
			// the game mode it sets.
			CIGameManager.Instance().initLevel();
		
			addGiftMoves();
			
			setGiftObject();
			
			resetBoardTrans();
			
			mIsBoosterUnlockAnimate = true;

			CIPowerupUsageHintController.Instance().initLevel();
			CITutorialController.Instance().initLevel();
		
			iTween.Stop(mGridObject, true);
			iTween.Stop(mMoveObject, true);
			
			// Leftover TweenPosition components from a previous level are destroyed so they cannot
			// move cells in the new grid.
			foreach (Transform child in mGridObject.transform)
			{
				if(child.gameObject.GetComponent<TweenPosition>())
				{
					Destroy(child.gameObject.GetComponent<TweenPosition>());
				}
			}
			
		
			UILabel word = mWordObject.GetComponent<UILabel>();
			
			UILabel word_score = mWordScoreObject.GetComponent<UILabel>();
			
			word.text = string.Empty;

			word_score.text = string.Empty;
		
			
			updateScreenValues();
			
			UIWidget p_gridWidget = mGridWidget.GetComponent<UIWidget>();
			
			p_gridWidget.alpha = 0.0f;
		
			
			
			// Marking the player as animating holds Update at its first gate until the grid load
			// animation clears it.
			CIGamePlayer.Instance().setAnimating(true);

			// The racing-friend prefab is created only when the container is empty; an existing
			// one is reused and, on iPhone, moved to (-60,220,0).
			if (mRacingFriendContainer.transform.childCount <= 0)
			{
                if(isIphone) {
					mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriendIPhone")) as GameObject;
					mRacingFriend.transform.parent = mRacingFriendContainer.transform;
                    mRacingFriend.transform.localPosition = new Vector3(-100,220,0);
					mRacingFriend.transform.localScale = new Vector3(1,1,1);
					mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
				}
                else {
					mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriend")) as GameObject;
					mRacingFriend.transform.parent = mRacingFriendContainer.transform;
					mRacingFriend.transform.localPosition = new Vector3(0,0,0);
					mRacingFriend.transform.localScale = new Vector3(1,1,1);
					mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
				}
			}
			else
			{
                if(isIphone) {
                    mRacingFriend.transform.localPosition = new Vector3(-60,220,0);
                    mRacingFriend.transform.localScale = new Vector3(1,1,1);
                }
			}

			mRacingFriend.GetComponent<CompetitiveFriend>().setCompetitiveFriendCell(0, false);
	
			// Calculate board offset
			UIHoneycombGrid grid = mGridObject.GetComponent<UIHoneycombGrid>();
			Vector3 offsetVector = new Vector3(0,0,0);
			// Even row or column counts shift the grid by half a cell so it stays centred. For
			// example, 6 rows with cellHeight 80 give y = -40.
			if (CIGameManager.Instance().getVisibleRows()%2 == 0)
				offsetVector.y = (-grid.cellHeight/2);
			if (CIGameManager.Instance().getVisibleColumns()%2 == 0)
				offsetVector.x = (-grid.cellWidth/2);
			mGridObject.transform.localPosition = offsetVector;
			
			mReinforcementText.SetActive(false);

							
			StartCoroutine(loadAnimForGrid());		
			
			updateHints();
			
			UpdateScoreDisplay(0);
			
			filledProgressBar.GetComponent<UISprite>().fillAmount = 0.0f;
			
			intializeStarSprites(0);
			
			UISprite star_sprite;
			
			star_sprite = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
			star_sprite.spriteName = "copper_star_normal";
			
			star_sprite = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
			star_sprite.spriteName = "copper_star_normal";
			
			star_sprite = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
			star_sprite.spriteName = "copper_star_normal";
			
			star_sprite = mStar1Progress.GetComponent<UISprite>();
			star_sprite.spriteName = "empty_star";
			
			star_sprite = mStar2Progress.GetComponent<UISprite>();
			star_sprite.spriteName = "empty_star";
			
			star_sprite = mStar3Progress.GetComponent<UISprite>();
			star_sprite.spriteName = "empty_star";
			
			// Every timed tile starts the level with an empty countdown fill.
			for(int i=0; i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++)
			{
				if(CIGameManager.Instance().mCellData[i].mType == CICellType.eTimedTile)
				{
					updateFillAmountInCell(i, 0.0f);
				}
			}
			
			FlurryInterface _flurryInterface = FlurryInterface.SharedInstance();
			
			int levelNumber = CIGamePlayer.Instance().mCurrentLevel;
			Dictionary<string, string> flurryDict = _flurryInterface.FlurryDict;
			flurryDict.Clear();
			
			string levelKey = GetLevelBasedFlurryGamesPlayedParameter(levelNumber);
			string levelValue = "Level " + levelNumber.ToString("000"); 
			flurryDict.Add(levelKey, levelValue);
			
			FacebookInterface _fbInterface = FacebookInterface.SharedInstance();
			
			_fbInterface.LogEvent(FacebookEventType.kFbEventSimple, FacebookEvent.kFbGamesPlayed, (Dictionary<string, string>)null);
			
			// The extra games-played event is logged only for players in A/B group B.
			if (GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB) {
								_flurryInterface.LogLevelBasedEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCGamesPlayed, levelNumber, false);
						}

			OnFlurryGameInit();
		}
	}
	
	/// <summary>
	/// Shows the grid, records cell positions and redraws cells, score and the racing friend for
	/// the player's current total score, then resets the tick baseline so load time is not counted.
	/// </summary>
	void postResumeGame()
	{
		UIWidget p_gridWidget = mGridWidget.GetComponent<UIWidget>();
		
		p_gridWidget.alpha = 1.0f;
		
		mGridObject.GetComponent<UIGrid>().Reposition();
		
		saveGridCellPositions();
		
		
		
		refreshAllCells();
		
		updateHints();
		
		UpdateScoreDisplay((int)CIGamePlayer.Instance().mTotalScore);
		
		if (mRacingFriendContainer.transform.childCount <= 0)
		{
            if(isIphone) {
				mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriendIPhone")) as GameObject;
				mRacingFriend.transform.parent = mRacingFriendContainer.transform;
				mRacingFriend.transform.localPosition = new Vector3(-100,220,0);
				mRacingFriend.transform.localScale = new Vector3(1,1,1);
				mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
			}
            else {
				mRacingFriend = Instantiate(Resources.Load("Prefabs/RacingFriend")) as GameObject;
				mRacingFriend.transform.parent = mRacingFriendContainer.transform;
				mRacingFriend.transform.localPosition = new Vector3(0,0,0);
				mRacingFriend.transform.localScale = new Vector3(1,1,1);
				mRacingFriend.GetComponent<CompetitiveFriend>().setLeaderBoardForCell(mLevelBeginLeaderBoard);
			}
		}

		mRacingFriend.GetComponent<CompetitiveFriend>().setCompetitiveFriendCell((int)CIGamePlayer.Instance().mTotalScore, false);

		
		resumeTime();
		
		
		UILabel word = mWordObject.GetComponent<UILabel>();
		
		UILabel word_score = mWordScoreObject.GetComponent<UILabel>();
		
		word.text = string.Empty;
			
		word_score.text = string.Empty;
		
		updateScreenValues();
		 
		if(CITutorialController.Instance().hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel))
		{
			invokeTutorial();
			
		}

		// gameLoaded runs after 0.5 s, and for a level already won, showLevelUpText follows at 0.6
		// s.
		Invoke("gameLoaded", 0.5f);

		if(CIGamePlayer.Instance().hasLevelWon()) {
			Invoke("showLevelUpText", 0.6f);
		}
			 
		
		
	}
}
