/*
 * Animates score gains on the game screen and handles leaving a level through the back button.
 * Each bonus routine first adds its amount to mDisplayScore, then calls updateScoreTo, which
 * counts the score label up from the old total to the new one, punches the score object and checks
 * the racing-friend UI. Floating "+N" labels appear over the moves or time counters or over
 * special grid cells, and are hidden later by iTween oncomplete callbacks or by a delayed Invoke
 * of hideSpecialTileScores. Confirming the exit alert may record a level fail, resets tutorial and
 * powerup state, and opens the level map after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider {
	
	/// <summary>
	/// Order matters here: mDisplayScore is raised before updateScoreTo, which tweens from
	/// mDisplayScore - inValue up to mDisplayScore. For example, 1000 plus a bonus of 250 gives
	/// 1250 and a count from 1000 to 1250.
	/// </summary>
	void animateMovesBonus(){
		CIUtilities.PlaySound(mClickSound);
		mDisplayScore += CIGameManager.Instance().mMovesBonus;
        // updateScoreTo calls iTween.Stop on this gameObject, so the moves-counter ValueTo below
        // must be started after this call or it would be cancelled at once.
        updateScoreTo(CIGameManager.Instance().mMovesBonus);
		mMoveScoreAnimateObject.SetActive(true);
		UILabel tempLabelObject = mMoveScoreAnimateObject.GetComponent<UILabel>();
		tempLabelObject.text = "+" + CIGameManager.Instance().mMovesBonus.ToString();
		mMoveScoreAnimateObject.transform.position = mMoveObject.transform.position;
		Vector3 endPosition = mMoveScoreAnimateObject.transform.position;
		endPosition.y += 0.125f;
		// The label rises 0.125 units over 0.8 seconds after a 0.3 second delay. hideMoveScore,
		// called by name on this gameObject, deactivates it at the end.
		iTween.MoveTo(mMoveScoreAnimateObject, iTween.Hash("position", endPosition, "time",0.8, "delay", 0.3f,"easeType", iTween.EaseType.linear, "oncomplete","hideMoveScore","oncompletetarget",gameObject));

		// The level entry is looked up under "level_" plus the current level number. A missing key
		// throws, and the value must be a Dictionary<string,object> or the cast fails.
		Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_" +CIGamePlayer.Instance().mCurrentLevel];
		// Remaining moves are the target plus the added moves, minus the moves used. For example,
		// a target of 20 with 5 added and 18 used gives 7, so the counter animates from 7 down to
		// 0. ToInt16 throws if the configured target is outside the short range.
		int tempMove      = System.Convert.ToInt16(tempDictionary["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		//animate the moves counter
		iTween.ValueTo(gameObject, iTween.Hash("from", tempMove - CIGamePlayer.Instance().mMoveCount , "to", 0, "time", 1.5,
		                "onUpdate", "updateMovesDisplay"));
	}

    /// <summary>
    /// Called by name through Invoke from updateScoreTo. The 0.1 second Invoke delay matches the
    /// delay on the score count-up, so the sound starts with it.
    /// </summary>
    void playScoreUpdateSFX()
    {
        CIUtilities.PlaySound(mScoreUpdateSFX);
    }

    /// <summary>
    /// inValue is the amount just added. The caller must already have added it to mDisplayScore,
    /// because the count-up starts from mDisplayScore - inValue.
    /// </summary>
    void updateScoreTo(int inValue) {
        updateProgressBar();
        
        // Cancels every iTween running on this gameObject, including an unfinished count-up from
        // an earlier bonus, so two ValueTo tweens never drive UpdateScoreDisplay at the same time.
        iTween.Stop(this.gameObject);
		
		Invoke("playScoreUpdateSFX", 0.1f);
        
        //score punch
		iTween.PunchScale(mScoreObject, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.8f, "delay", 0.7));
        
        //update score
		iTween.ValueTo(this.gameObject, iTween.Hash("from", mDisplayScore - inValue, "to", mDisplayScore, "time", 0.6f,
		                "onUpdate", "UpdateScoreDisplay", "delay",0.1f));

        // Because of short-circuiting, overTookAFriend is only checked on iPhone, and
        // displayChallenge only after an overtake. Every other case, including an overtake where
        // displayChallenge is false, falls through to the else branch.
        if (isIphone && mRacingFriend.GetComponent<CompetitiveFriend>().overTookAFriend(CIGamePlayer.Instance().mTotalScore) && displayChallenge())
        {
            if (mRacingFriend.GetComponent<CompetitiveFriend>().isShowChallengeFriendUI())
            {
                showInGameFriendUI(true);
            }
        }
        else
        {
            checkForInGameFriendAnimation(displayChallenge());
        }
        
    }

    /// <summary>
    /// Sets the label straight to mTotalScore, with no count-up and no delay on the punch. Unlike
    /// the bonus routines, it leaves mDisplayScore unchanged and does not stop running tweens.
    /// </summary>
    void updateScoreWithoutAnim()
    {
        iTween.PunchScale(mScoreObject, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.8f));

        UpdateScoreDisplay(CIGamePlayer.Instance().mTotalScore);
        if (isIphone && mRacingFriend.GetComponent<CompetitiveFriend>().overTookAFriend(CIGamePlayer.Instance().mTotalScore) && displayChallenge())
        {
            if (mRacingFriend.GetComponent<CompetitiveFriend>().isShowChallengeFriendUI())
            {
                showInGameFriendUI(true);
            }
        }
        else
        {
            checkForInGameFriendAnimation(displayChallenge());
        }
    }

	/// <summary>
	/// Works like animateMovesBonus but has no counter to drain. The label goes to the time object
	/// and then rises 0.125 units, and hideTimeScore deactivates it when it finishes.
	/// </summary>
	void animateTimesBonus() {
		mDisplayScore += CIGameManager.Instance().mTimeBonus;
		updateScoreTo(CIGameManager.Instance().mTimeBonus);
		CIUtilities.PlaySound(mClickSound);
		mTimeScoreAnimateObject.SetActive(true);
		UILabel tempLabelObject = mTimeScoreAnimateObject.GetComponent<UILabel>();
		tempLabelObject.text = "+" + CIGameManager.Instance().mTimeBonus.ToString();
		mTimeScoreAnimateObject.transform.position = mTimeObject.transform.position;
		// The end point is read from mTimeObject. The label was placed at that same position on
		// the line before, so the rise starts where the label is.
		Vector3 endPosition = mTimeObject.transform.position;
		endPosition.y += 0.125f;
		iTween.MoveTo(mTimeScoreAnimateObject, iTween.Hash("position", endPosition, "time",0.8, "delay", 0.3f,"easeType", iTween.EaseType.linear, 
		                "oncomplete","hideTimeScore","oncompletetarget",gameObject));
	}

	/// <summary>
	/// Scans all gridSize * gridSize cells. mGridObject must therefore have at least that many
	/// children, each with a button and sprite at child 0 and a label at child 5. Each green tile
	/// shows the per-tile score_value from mScoreConfig, while the amount added to the score is
	/// mGreenBonus.
	/// </summary>
	void animateGreenBonus() {
		CIUtilities.PlaySound(mGreenTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++) {   
			UILabel tempLabel = null;
			CICellType tempCellType = CIGameManager.Instance().mCellData[i].mType;
			if (tempCellType == CICellType.eGreenTile) {
				UIButton tempButton = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIButton>();			
				// Swaps the cell's normal and pressed graphics, so the cell is drawn in its
				// pressed state while it shows its score.
				tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(i);
				tempLabel = mGridObject.transform.GetChild(i).GetChild(5).gameObject.GetComponent<UILabel>();				
				Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
				tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
				tempLabel.color = Color.green;
				if (tempLabel) {
					tempLabel.gameObject.SetActive(true);	
					tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(i).transform.position; 
					Vector3 endPosition = tempLabel.gameObject.transform.position;
					endPosition.y += 0.125f;
					iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2));	
					// RotateFrom starts the cell at a 180 degree turn about y and spins it back to
					// its current rotation over 0.8 seconds.
					iTween.RotateFrom(mGridObject.transform.GetChild(i).gameObject, iTween.Hash("y", 180, "time", 0.8f));
					mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "normal_cell";
					// Turning the cell back into a normal tile stops a later scan from awarding or
					// animating it again.
					CIGameManager.Instance().mCellData[i].mType = CICellType.eNormalTile;
				}		
			}
		}
		mDisplayScore += CIGameManager.Instance().mGreenBonus;
		updateScoreTo(CIGameManager.Instance().mGreenBonus);
		// The 1.2 second wait matches the 1.2 second rise of the green labels.
		// hideSpecialTileScores then deactivates every cell's score label.
		Invoke("hideSpecialTileScores", 1.2f);
	}
	
	/// <summary>
	/// Same flow as animateGreenBonus, but for gold tiles, with yellow labels, the "gold_tile"
	/// score_value and mGoldBonus. Its label rise is delayed by 0.2 seconds.
	/// </summary>
	void animateGoldBonus() {
		CIUtilities.PlaySound(mGoldTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++) {   
			UILabel tempLabel = null;
			CICellType tempCellType = CIGameManager.Instance().mCellData[i].mType;
			if (tempCellType == CICellType.eGoldTile) {
				UIButton tempButton = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIButton>();
				tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(i);
				tempLabel = mGridObject.transform.GetChild(i).GetChild(5).gameObject.GetComponent<UILabel>();				
				Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
				tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
				tempLabel.color = Color.yellow;
				if (tempLabel) {
					tempLabel.gameObject.SetActive(true);
					tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(i).transform.position; 
					Vector3 endPosition = tempLabel.gameObject.transform.position;
					endPosition.y += 0.125f;
					// The label delays are 0 for green, 0.2 for gold and 0.4 for super tiles,
					// which staggers the rises when several bonuses play together.
					iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2, "delay", 0.2));	
					iTween.RotateFrom(mGridObject.transform.GetChild(i).gameObject, iTween.Hash("y", 180, "time", 0.8f));
					mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "normal_cell";
					CIGameManager.Instance().mCellData[i].mType = CICellType.eNormalTile;
				}		
			}
		}
		mDisplayScore += CIGameManager.Instance().mGoldBonus;
		updateScoreTo(CIGameManager.Instance().mGoldBonus);
		Invoke("hideSpecialTileScores", 1.2f);
	}

	/// <summary>
	/// Same flow as animateGreenBonus, but for super tiles, with red labels, the "super_tile"
	/// score_value and mSuperTileBonus. Its label rise is delayed by 0.4 seconds.
	/// </summary>
	void animateSuperTileBonus() {
		CIUtilities.PlaySound(mSuperTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++) {   
			UILabel tempLabel = null;
			CICellType tempCellType = CIGameManager.Instance().mCellData[i].mType;
			if (tempCellType == CICellType.eSuperTile) {
				UIButton tempButton = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIButton>();			
				tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(i);
				tempLabel = mGridObject.transform.GetChild(i).GetChild(5).gameObject.GetComponent<UILabel>();	
				Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
				tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
				tempLabel.color = Color.red;
				if (tempLabel) {
					tempLabel.gameObject.SetActive(true);
					tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(i).transform.position;
					Vector3 endPosition = tempLabel.gameObject.transform.position;
					endPosition.y += 0.125f;
					iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2, "delay", 0.4f));	
					iTween.RotateFrom(mGridObject.transform.GetChild(i).gameObject, iTween.Hash("y", 180, "time", 0.8f));
					mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UISprite>().spriteName = "normal_cell";
					CIGameManager.Instance().mCellData[i].mType = CICellType.eNormalTile;
				}		
			}
		}
		mDisplayScore += CIGameManager.Instance().mSuperTileBonus;
		updateScoreTo(CIGameManager.Instance().mSuperTileBonus);
		Invoke("hideSpecialTileScores", 1.2f);
	}

	/// <summary>
	/// Walks only the cells in mPathStack, whose mPos values are grid indices, and skips any cell
	/// in the current selection. It punches the cell instead of rotating it, leaves the cell type
	/// unchanged, and adds the inValue passed in rather than a manager bonus field.
	/// </summary>
	void animateGreenBonusForSuperTile(int inValue) {
		CIUtilities.PlaySound(mGreenTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mPathStack.Count; i++) {   
			int tempSelectedCell = CIGameManager.Instance().mPathStack[i].mPos;
			if (!CIGameManager.Instance().isPartOfCurrentSelection(tempSelectedCell)) {
				UILabel tempLabel = null;
				CICellType tempCellType = CIGameManager.Instance().mCellData[tempSelectedCell].mType;
				if (tempCellType == CICellType.eGreenTile) {
					UIButton tempButton = mGridObject.transform.GetChild(tempSelectedCell).GetChild(0).gameObject.GetComponent<UIButton>();			
					tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(tempSelectedCell);
					tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(tempSelectedCell);
					tempLabel = mGridObject.transform.GetChild(tempSelectedCell).GetChild(5).gameObject.GetComponent<UILabel>();			
					Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["green_tile"];
					tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
					tempLabel.color = Color.green;
					if (tempLabel) {
						tempLabel.gameObject.SetActive(true);
						tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(tempSelectedCell).transform.position; 
						Vector3 endPosition = tempLabel.gameObject.transform.position;
						endPosition.y += 0.125f;
						iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2));
						iTween.PunchScale(mGridObject.transform.GetChild(tempSelectedCell).gameObject, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f));
					}		
				}
			} else {
				// Do nothing if part of current selection. 
			}
		}
		mDisplayScore += inValue;
		updateScoreTo(inValue);
		Invoke("hideSpecialTileScores", 1.2f);
	}
	
	/// <summary>
	/// Gold counterpart of animateGreenBonusForSuperTile, with yellow labels, the "gold_tile"
	/// score_value and a 0.2 second label delay.
	/// </summary>
	void animateGoldBonusForSuperTile(int inValue) {
		CIUtilities.PlaySound(mGoldTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mPathStack.Count; i++) {   
			int tempSelectedCell = CIGameManager.Instance().mPathStack[i].mPos;
			if (!CIGameManager.Instance().isPartOfCurrentSelection(tempSelectedCell)) {
				UILabel tempLabel = null;
				CICellType tempCellType = CIGameManager.Instance().mCellData[tempSelectedCell].mType;
				if (tempCellType == CICellType.eGoldTile) {
					UIButton tempButton = mGridObject.transform.GetChild(tempSelectedCell).GetChild(0).gameObject.GetComponent<UIButton>();			
					tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(tempSelectedCell);
					tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(tempSelectedCell);
					tempLabel = mGridObject.transform.GetChild(tempSelectedCell).GetChild(5).gameObject.GetComponent<UILabel>();				
					Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["gold_tile"];
					tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
					tempLabel.color = Color.yellow;
					if (tempLabel) {
						tempLabel.gameObject.SetActive(true);
						tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(tempSelectedCell).transform.position; 
						Vector3 endPosition = tempLabel.gameObject.transform.position;
						endPosition.y += 0.125f;
						iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2, "delay", 0.2));	
						iTween.PunchScale(mGridObject.transform.GetChild(tempSelectedCell).gameObject, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f));
					}		
				}
			} else {
			// Do nothing if part of current selection. 
			}
		}
		mDisplayScore += inValue;
		updateScoreTo(inValue);
		Invoke("hideSpecialTileScores", 1.2f);
	}

	
	/// <summary>
	/// Super-tile counterpart of animateGreenBonusForSuperTile, with red labels, the "super_tile"
	/// score_value and a 0.4 second label delay.
	/// </summary>
	void animateSuperTileBonusForSuperTile(int inValue) {
		CIUtilities.PlaySound(mSuperTileSFX);
		for (int i = 0; i < CIGameManager.Instance().mPathStack.Count; i++) {   
			int tempSelectedCell = CIGameManager.Instance().mPathStack[i].mPos;
			if (!CIGameManager.Instance().isPartOfCurrentSelection(tempSelectedCell)) {
				UILabel tempLabel = null;
				CICellType tempCellType = CIGameManager.Instance().mCellData[tempSelectedCell].mType;
				if (tempCellType == CICellType.eSuperTile) {
					UIButton tempButton = mGridObject.transform.GetChild(tempSelectedCell).GetChild(0).gameObject.GetComponent<UIButton>();			
					tempButton.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(tempSelectedCell);
					tempButton.pressedSprite = CIGameManager.Instance().getGraphicsForCell(tempSelectedCell);
					tempLabel = mGridObject.transform.GetChild(tempSelectedCell).GetChild(5).gameObject.GetComponent<UILabel>();	
					Dictionary<string,object> tempDictionary = (Dictionary<string,object>)CIGameEngine.Instance().mScoreConfig["super_tile"];
					tempLabel.text = "+" + System.Convert.ToString(tempDictionary["score_value"]);
					tempLabel.color = Color.red;
					if (tempLabel) {
						tempLabel.gameObject.SetActive(true);
						tempLabel.gameObject.transform.position = mGridObject.transform.GetChild(tempSelectedCell).transform.position; 
						Vector3 endPosition = tempLabel.gameObject.transform.position;
						endPosition.y += 0.125f;
						iTween.MoveTo(tempLabel.gameObject, iTween.Hash("position", endPosition, "time",1.2, "delay", 0.4f));	
						iTween.PunchScale(mGridObject.transform.GetChild(tempSelectedCell).gameObject, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f));
					}		
				}
			} else {
				// Do nothing if part of current selection. 
			}
		}
		mDisplayScore += inValue;
		updateScoreTo(inValue);
		Invoke("hideSpecialTileScores", 1.2f);
	}


	/// <summary>
	/// The word score label shrinks from twice its size with a bounce over 0.8 seconds, and
	/// enableScoreAnim runs when that finishes. The word score's text and color are copied to
	/// mScoreAnimateObject, which is moved onto it but not activated here.
	/// </summary>
	void animateScore() {
		UILabel tempLabel = mWordScoreObject.GetComponent<UILabel>();
		iTween.ScaleFrom(tempLabel.gameObject, iTween.Hash("x", 2, "y", 2, "time", 0.8f, 
							"easeType", iTween.EaseType.easeOutBounce, "oncomplete", "enableScoreAnim", "oncompletetarget", this.gameObject));
		UILabel tempAnimateLabel = mScoreAnimateObject.GetComponent<UILabel>();
		tempAnimateLabel.text = tempLabel.text; tempAnimateLabel.color = tempLabel.color;
		mScoreAnimateObject.transform.position = mWordScoreObject.transform.position; 
	}
	
	/// <summary>
	/// Runs as the oncomplete of animateScore's ScaleFrom and clears both the word label and the
	/// word score label, so they are empty once the bounce ends.
	/// </summary>
	void enableScoreAnim() {
		UILabel tempLabel = mWordObject.GetComponent<UILabel>();
		tempLabel.text = string.Empty;
		UILabel tempScoreLabel = mWordScoreObject.GetComponent<UILabel>();
		tempScoreLabel.text = string.Empty;
		
	}
	
	/// <summary>
	/// Each of these hide helpers deactivates one floating label and can be named as an iTween
	/// oncomplete or Invoke target. In this file, only hideMoveScore and hideTimeScore are
	/// referenced.
	/// </summary>
	void hideScoreAnim() {
		mScoreAnimateObject.SetActive(false);
	}
	
	void hideHintScore() {
		mHintScoreAnimateObject.SetActive(false);
	}
	
	void hideMoveScore() {
		mMoveScoreAnimateObject.SetActive(false);
	}
	
	void hideTimeScore() {
		mTimeScoreAnimateObject.SetActive(false);
	}
	
	void hideGreenScore() {
		mGreenScoreAnimateObject.SetActive(false);
	}
	
	void hideGoldScore() {
		mGoldScoreAnimateObject.SetActive(false);
	}

	void hideSuperTileScore() {
		mSuperScoreAnimateObject.SetActive(false);
	}
	
	/// <summary>
	/// Deactivates the child 5 label of every grid cell, whether or not it was shown.
	/// </summary>
	void hideSpecialTileScores() {
		for (int i = 0; i < CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize; i++) {
			GameObject tempLabel = mGridObject.transform.GetChild(i).GetChild(5).gameObject;
			if (tempLabel) {
				tempLabel.SetActive(false);
			}
		}
	}
	
	
    /// <summary>
    /// Runs when the exit alert closes. Any status other than Ok leaves the level running
    /// unchanged.
    /// </summary>
    void backAlertClicked(AlertCloseStatus inState)
    {
        if (inState == AlertCloseStatus.kAlertCloseStatusOk)
        {
            // Uses 5 moves unless the game settings hold "moves_per_fail". For example, with a
            // setting of 3 and 2 moves made, no fail is recorded.
            int tempMovesPerFail = 5;
            if (CIGameEngine.Instance().mGameSettings.ContainsKey("moves_per_fail")) {
                    tempMovesPerFail = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["moves_per_fail"]);
            }
            if (CIGamePlayer.Instance().mMoveCount >= tempMovesPerFail) {
                CIGamePlayer.Instance().UpdateLevelFailCount();
            }
            // An active tutorial is ended before leaving, and resetTutorialIfNeeded is called in
            // every case.
            if (CITutorialController.Instance().isShowingTutorial()) {
                CITutorialController.Instance().endTutorial(false);
            }
            CITutorialController.Instance().resetTutorialIfNeeded();
            // A paused game has its weather updates ended and the pause menu animated before it is
            // resumed.
            if (IsGamePaused())
            {
                endWeatherUpdate();

                animatePausMenu();
                unPauseGame();
            }
            // Costs one life (SaveMe index 4) on every confirmed exit.
            PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeSaveMe, 4, -1);
            PowerupManager.SharedInstance().ClearHintFriendId();
            // Clearing mShowNextLevelAnim means the map opens without a next-level animation.
            CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
            switchToMap();
        }
    }

    /// <summary>
    /// Hides the game screen and combo pack and sets the player's map and paused flags. The map
    /// itself is shown 0.1 seconds later through Invoke of delayedShowlevelMap.
    /// </summary>
    void switchToMap()
    {
		mGameScreen.SetActive(false);
        mCombopackObject.SetActive(false);
        CIGamePlayer.Instance().mGoToLevelMap = true;
        CIGamePlayer.Instance().mGamePaused = true;
        
        CILevelMapController tempLevelMapController = mLevelMapObject.GetComponent<CILevelMapController>();
        Invoke("delayedShowlevelMap", 0.1f);        
    }
    
    void delayedShowlevelMap()
    {
        CILevelMapController tempLevelMapController = mLevelMapObject.GetComponent<CILevelMapController>();
        tempLevelMapController.showLevelMap(true, false, true);
    }

    /// <summary>
    /// Does nothing unless the game is paused. The alert opens only if the alert controller exists
    /// and is not already visible, so repeated taps do not stack alerts.
    /// </summary>
    public void onBackClick()
    {
		if (!IsGamePaused()) {
				return;
		}
		CIMainController.Instance().playClickSound();
        
        AlertController tempAlertController = AlertController.SharedInstance();
        if (tempAlertController && !tempAlertController.m_isVisible)
        {
            string tempTitle = CILocalizationManager.Instance().Get("exitgame");
            string tempMessage = CILocalizationManager.Instance().Get("loselifewarning");
            string tempImage = "restart_icon";
            // Title is the localized "exitgame" text with "?" appended. backAlertClicked receives
            // the result, and only the Ok status (the exit button) leads to leaving the level.
            tempAlertController.InitAlertWithImage(tempTitle+"?", tempMessage, tempImage, 
                                                   string.Empty, backAlertClicked,
                                                   null, tempTitle, null, 0, AlertCloseButtonStatus.kDisplayClose);
            // The image size, button color and alert type are set after InitAlertWithImage and
            // before Show, so the alert is drawn with them.
            tempAlertController.setImageSize(150, 50);
            Color tempColor = new Color(0.9f, 0.9f, 0.9f);
            tempAlertController.setButtonColor(tempColor);
            tempAlertController.m_alertType = AlertType.KAlertTypeAlertWithLifeIndicator;
            tempAlertController.Show();
        }
    }
}
