/*
 * Refreshes the in-game HUD after a move: the tile-goal counters, the overall progress bar and the
 * three star-progress meters, and runs the follow-up steps after a word is submitted.
 * updateScreenValues reads the current level's target tiles, shows one goal panel or two, counts
 * down the tiles still needed, and schedules updateProgressStars after a delay. The star meters
 * fill one at a time through a loop of iTween value tweens: updateProgressStars starts a tween,
 * updateFillAmount writes each frame's value and advances the shared mStarState, and the tween's
 * completion calls updateProgressStars again until no star lags behind the score. postSubmitAction
 * builds up a delay from the animations it triggers and schedules the tile-conversion and cycler
 * follow-ups with Invoke.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.Utilities;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	private void updateScreenValues()
	{
		// Level data is keyed "level_" plus the player's current level number, so the player's
		// level must already be set before this runs.
		Dictionary<string,object> levelDetails = ((Dictionary<string,object>)(CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel]));
		
		List<object> targetTiles = ((List<object>)levelDetails["target_tiles"]);
		// Child 0 of the goal object is the single-goal panel and children 1 and 2 are the two
		// panels of a two-goal level; inside each, children 0 to 3 are the count label, tile
		// sprite, tick sprite and glazed background.
		UILabel goalLabel = ((UILabel)mGoalObject.transform.GetChild(0).GetChild(0).gameObject.GetComponent<UILabel>());
		UISprite goalSprite = ((UISprite)mGoalObject.transform.GetChild(0).GetChild(1).gameObject.GetComponent<UISprite>());
		UISprite goalTickSprite = ((UISprite)mGoalObject.transform.GetChild(0).GetChild(2).gameObject.GetComponent<UISprite>());
        GameObject glazedNumberBG = mGoalObject.transform.GetChild(0).GetChild(3).gameObject;
		
		if (targetTiles.Count > 0)
		{
			int tileCount = Convert.ToInt16(((Dictionary<string,object>)targetTiles[0])["count"]);
			
			// The goal is shown only when the first target's count is positive; a zero count falls
			// through to the hidden-goal branch below.
			if (tileCount > 0)
			{
				CICellType tileType = ((CICellType)Convert.ToInt16(((Dictionary<string,object>)targetTiles[0])["type"]));
				
				if (targetTiles.Count == 1)
				{		
					mGoalObject.transform.GetChild(0).gameObject.SetActive(true);
					mGoalObject.transform.GetChild(1).gameObject.SetActive(false);
					mGoalObject.transform.GetChild(2).gameObject.SetActive(false);
					
					Vector3 position = (mTargetObject.transform.localPosition);
					position.x = -10;
					mTargetObject.transform.localPosition = position;
					
					position = (mGoalObject.transform.GetChild(0).gameObject.transform.localPosition);
					position.x = 20;
				
					// The single-goal panel sits at x 20, or at x 12 when the level's target score
					// is under 1000.
					if(CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel) < 1000)
					{
						position.x = 12;
					}
					
					mGoalObject.transform.GetChild(0).gameObject.transform.localPosition = position;
					
					if(tileType == CICellType.eGlazedTile || tileType == CICellType.eDoubleGlazedTile)
					{
						mGoalObject.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
					}
					else
					{
						mGoalObject.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
					}
					
					goalSprite.spriteName = CIGameManager.Instance().getGraphicsForCellType(tileType);
					
					mGoalObject.SetActive(true);
					
					// Tiles still needed. For example, a count of 10 with mTargetTiles1 at 3 gives
					// 7; at 10 or more the goal counts as met.
					int totalCount = tileCount - CIGamePlayer.Instance().mTargetTiles1;
					
					if(totalCount > 0)
					{
						int previousValue = 0;
						
						if(!goalLabel.text.Equals(string.Empty))
						{
							// The label holds only a number written below or an empty string, so
							// parsing the previous value is safe here; an empty label reads as 0.
							previousValue = Convert.ToInt16(goalLabel.text);
						}
						
						// The punch plays only when the count has dropped since the last refresh.
						// If the label showed 8 and totalCount is now 7, both the panel and the
						// tile sprite pulse; a first refresh from an empty label (0) never pulses.
						if(previousValue > totalCount)
						{
							iTween.PunchScale(mGoalObject.transform.GetChild(0).gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
				
						goalLabel.text = totalCount.ToString();
						goalTickSprite.gameObject.SetActive(false);
					}
					else
					{
						// The tick's active state guards the goal-reached effects, so the sound
						// and punch happen once even though this method runs after every move.
						if(!goalTickSprite.gameObject.activeSelf)
						{
							goalLabel.text = string.Empty;
							goalTickSprite.gameObject.SetActive(true);
							CIUtilities.PlaySound(mGoalAchievedTileSFX);
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
					}
				}
				else
				{
				
					// A two-goal level hides the single panel and uses panels 1 and 2, so the
					// label and sprite references are re-fetched from those panels below.
					mGoalObject.transform.GetChild(0).gameObject.SetActive(false);
					mGoalObject.transform.GetChild(1).gameObject.SetActive(true);
					mGoalObject.transform.GetChild(2).gameObject.SetActive(true);
					
					Vector3 position = (mTargetObject.transform.localPosition);
					position.x = -30;
					mTargetObject.transform.localPosition = position;
					
					position = (mGoalObject.transform.GetChild(2).gameObject.transform.localPosition);
					position.x = 30;
					mGoalObject.transform.GetChild(2).gameObject.transform.localPosition = position;
					
					if(tileType == CICellType.eGlazedTile || tileType == CICellType.eDoubleGlazedTile)
					{
						mGoalObject.transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
					}
					else
					{
						mGoalObject.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
					}
					
					goalLabel = ((UILabel)mGoalObject.transform.GetChild(1).GetChild(0).gameObject.GetComponent<UILabel>());
					goalSprite = ((UISprite)mGoalObject.transform.GetChild(1).GetChild(1).gameObject.GetComponent<UISprite>());
					goalTickSprite = ((UISprite)mGoalObject.transform.GetChild(1).GetChild(2).gameObject.GetComponent<UISprite>());

					goalSprite.spriteName = CIGameManager.Instance().getGraphicsForCellType(tileType);
					mGoalObject.SetActive(true);
					
					int totalCount = tileCount - CIGamePlayer.Instance().mTargetTiles1;
					
					if(totalCount > 0)
					{
						int previousValue = 0;
						
						if(!goalLabel.text.Equals(string.Empty))
						{
							previousValue = Convert.ToInt16(goalLabel.text);
						}
						
						if(previousValue > totalCount)
						{	
							iTween.PunchScale(mGoalObject.transform.GetChild(1).gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
						
						goalTickSprite.gameObject.SetActive(false);
						goalLabel.text = totalCount.ToString();
					}
					else
					{
						if(!goalTickSprite.gameObject.activeSelf)
						{
							goalLabel.text = string.Empty;
							goalTickSprite.gameObject.SetActive(true);
							CIUtilities.PlaySound(mGoalAchievedTileSFX);
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
					}
					
					// Only the first target's count was checked to be positive; the second
					// target's count and type are read as they are and counted against
					// mTargetTiles2.
					tileCount = Convert.ToInt16(((Dictionary<string,object>)targetTiles[1])["count"]);

					tileType = ((CICellType)Convert.ToInt16(((Dictionary<string,object>)targetTiles[1])["type"]));
					
					if(tileType == CICellType.eGlazedTile || tileType == CICellType.eDoubleGlazedTile)
					{
						mGoalObject.transform.GetChild(2).GetChild(3).gameObject.SetActive(true);
					}
					else
					{
						mGoalObject.transform.GetChild(2).GetChild(3).gameObject.SetActive(false);
					}
					
					goalLabel = ((UILabel)mGoalObject.transform.GetChild(2).GetChild(0).gameObject.GetComponent<UILabel>());
					goalSprite = ((UISprite)mGoalObject.transform.GetChild(2).GetChild(1).gameObject.GetComponent<UISprite>());
					goalTickSprite = ((UISprite)mGoalObject.transform.GetChild(2).GetChild(2).gameObject.GetComponent<UISprite>());

					goalSprite.spriteName = CIGameManager.Instance().getGraphicsForCellType(tileType);
						
					totalCount = tileCount - CIGamePlayer.Instance().mTargetTiles2;
						
					if(totalCount > 0)
					{
						int previousValue = 0;
						
						if(!goalLabel.text.Equals(string.Empty))
						{
							previousValue = Convert.ToInt16(goalLabel.text);
						}
						
						if(previousValue > totalCount)
						{
							
							iTween.PunchScale(mGoalObject.transform.GetChild(2).gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
						
						goalTickSprite.gameObject.SetActive(false);
						goalLabel.text = totalCount.ToString();
					}
					else
					{
						if(!goalTickSprite.gameObject.activeSelf)
						{
							goalLabel.text = string.Empty;
							goalTickSprite.gameObject.SetActive(true);
							CIUtilities.PlaySound(mGoalAchievedTileSFX);
							iTween.PunchScale(goalSprite.gameObject,iTween.Hash("x",0.6,"y",0.6,"time",0.8));
						}
					}
				}
			}
			else
			{
				// A zero first-target count clears and hides the goal without moving the target
				// object, unlike the empty-list case below, which also recentres it.
				mGoalObject.SetActive(false);
				goalLabel.text = string.Empty;
				glazedNumberBG.SetActive(false);
				goalSprite.spriteName = "move_icon";
				goalTickSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			mGoalObject.SetActive(false);
			goalLabel.text = string.Empty;
			glazedNumberBG.SetActive(false);
			goalSprite.spriteName = "move_icon";
			goalTickSprite.gameObject.SetActive(false);
			
			Vector3 position = (mTargetObject.transform.localPosition);
			position.x = 0;
			mTargetObject.transform.localPosition = position;
		}
		
		 // Star meters are refreshed after a fixed delay of 3.1415927 seconds, so they fill after
		 // this method's goal animations start.
		 Invoke("updateProgressStars",3.1415927f);
	}

    private void updateProgressBar()
    {
        int totalScore = CIGamePlayer.Instance().mTotalScore;
        // Star progress is cumulative across stars, so values above 1 are clamped for the single
        // bar.
        float progressValue = CIGamePlayer.Instance().getStarProgressForScore(totalScore);

        if (progressValue > 1)
        {
            progressValue = 1.0f;
        }

        Hashtable tweenParams = new Hashtable();
        tweenParams["time"] = 0.4f;
        // The tween runs on filledProgressBar, but its per-frame callback is sent to this screen's
        // object, where progressBarValue writes the fill.
        tweenParams["onupdate"] = "progressBarValue";
        tweenParams["onupdatetarget"] = gameObject;
        tweenParams["from"] = filledProgressBar.GetComponent<UISprite>().fillAmount;
        tweenParams["to"] = progressValue;
        iTween.ValueTo(filledProgressBar, tweenParams);
    }

    private void progressBarValue(float value)
    {
        filledProgressBar.GetComponent<UISprite>().fillAmount = value;
    }

    private void updateProgressStars()
    {
        int totalScore = CIGamePlayer.Instance().mTotalScore;
        float progressValue = CIGamePlayer.Instance().getStarProgressForScore(totalScore);


        // The integer part of the progress, for example 1 for a progress of 1.4, is stored in
        // mEarlierProgress at the end.
        int star100 = (int)progressValue;

        float progress_star1_fill = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount;
        float progress_star2_fill = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount;
        float progress_star3_fill = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount;

        // Whole stars are counted before the current star's fraction. With progress 1.4 and fills
        // 1, 0, 0, star 1 is skipped because it is full, 1.4 exceeds 1 + 0, so progress becomes
        // 0.4 and star 2 animates from 0 to 0.4. When that tween completes this method runs again,
        // 1.4 no longer exceeds 1 + 0.4, and the loop stops.
        if (progressValue > progress_star1_fill && progress_star1_fill < 1)
        {
            // Only this branch sets mStarState; the star 2 and star 3 branches rely on
            // updateFillAmount having advanced the state when the previous star filled.
            mStarState = StarAnimationState.eAnimatingStar1;

            if (progressValue > 1)
            {
                starAnimation(mStar1Progress, progress_star1_fill, 1, totalScore);

            }
            else
            {
                starAnimation(mStar1Progress, progress_star1_fill, progressValue, totalScore);
            }
        }
        else if (progressValue > (progress_star1_fill + progress_star2_fill) && progress_star2_fill < 1)
        {
            // Subtracting the first star leaves star 2's share; it is clamped to 1 if star 3 is
            // also reached.
            progressValue--;

            if (progressValue > 1)
            {
                starAnimation(mStar2Progress, progress_star2_fill, 1, totalScore);
            }
            else
            {
                starAnimation(mStar2Progress, progress_star2_fill, progressValue, totalScore);
            }
        }
        else if (progressValue > (progress_star1_fill + progress_star2_fill + progress_star3_fill) && progress_star3_fill < 1)
        {
            progressValue = progressValue -2;

            if (progressValue > 1)
            {
                starAnimation(mStar3Progress, progress_star3_fill, 1, totalScore);
            }
            else
            {
                starAnimation(mStar3Progress, progress_star3_fill, progressValue, totalScore);
            }
        }

        mEarlierProgress = star100;
    }

    /// <summary>
    /// Tweens from the star's current fill to the target over 0.2 s regardless of time scale, and
    /// on completion calls updateProgressStars again, which chains the stars one after another. The
    /// sprite is reset to the unfilled look until updateFillAmount reports the star full.
    /// </summary>
    private void starAnimation(GameObject star,float from,float to,int score)
    {
        Hashtable tweenParams = new Hashtable();
        tweenParams["time"] = 0.2f;
        tweenParams["from"] = from;
        tweenParams["to"] = to;
        tweenParams["ignoretimescale"] = true;
        tweenParams["onupdate"] = "updateFillAmount";
        tweenParams["oncomplete"] = "updateProgressStars";
        tweenParams["onupdatetarget"] = gameObject;
        tweenParams["oncompletetarget"] = gameObject;

        star.transform.GetChild(0).GetComponent<UISprite>().spriteName = "copper_star_normal";
        iTween.ValueTo(gameObject, tweenParams);
    }

    /// <summary>
    /// Receives each tween step and writes it to whichever star mStarState names; with state eNone
    /// no bar is written. A bar that is already full is never written again, and values above 1 are
    /// clamped.
    /// </summary>
    private void updateFillAmount(float value)
    {
        GameObject tempProgressBar = null;

        if (mStarState == StarAnimationState.eAnimatingStar1)
        {
            tempProgressBar = mStar1Progress;
        }

        if (mStarState == StarAnimationState.eAnimatingStar2)
        {
            tempProgressBar = mStar2Progress;
        }

        if (mStarState == StarAnimationState.eAnimatingStar3)
        {
            tempProgressBar = mStar3Progress;
        }

        if (tempProgressBar != null && tempProgressBar.transform.GetChild(0).GetComponent<UISprite>().fillAmount < 1)
        {
            if(value>1)
            {
                tempProgressBar.transform.GetChild(0).GetComponent<UISprite>().fillAmount = 1;
            }
            else
            {
                tempProgressBar.transform.GetChild(0).GetComponent<UISprite>().fillAmount = value;
            }
        }


        // A value of 1 or more means the current star just filled: it gets its effect, and then
        // the state moves on. The checks are separate ifs in order, so one call can move past
        // several stars that are already full, ending at eNone after star 3.
        if (value >= 1)
        {
            if(tempProgressBar != null)
            {
                // starFillAnimation picks its sound from mStarState, so it must run before the
                // state is advanced below.
                starFillAnimation(tempProgressBar);
            }

            if (mStarState == StarAnimationState.eAnimatingStar1 &&  mStar1Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount >= 1)
            {
                mStarState = StarAnimationState.eAnimatingStar2;
            }
            if (mStarState == StarAnimationState.eAnimatingStar2 && mStar2Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount >= 1)
            {
                mStarState = StarAnimationState.eAnimatingStar3;
            }

            if (mStarState == StarAnimationState.eAnimatingStar3 && mStar3Progress.transform.GetChild(0).GetComponent<UISprite>().fillAmount >= 1)
            {
                mStarState = StarAnimationState.eNone;
            }
        }
    }

    private void starFillAnimation(GameObject star)
    {
        if (mStarState == StarAnimationState.eAnimatingStar1)
        {
            CIUtilities.PlaySound(mStar1SFX);
        }

        if (mStarState == StarAnimationState.eAnimatingStar2)
        {
            CIUtilities.PlaySound(mStar2SFX);
        }

        if (mStarState == StarAnimationState.eAnimatingStar3)
        {
            CIUtilities.PlaySound(mStar3SFX);
        }

        // Switching from the unfilled sprite set in starAnimation marks the star as earned before
        // the punch.
        star.transform.GetChild(0).GetComponent<UISprite>().spriteName = "star_normal";

        iTween.PunchScale(star, iTween.Hash("x", 0.8, "y", 0.8, "time", 0.8));
    }

	private void postUpdateScreenValues()
	{
		// Clearing the path and super-tile selection before refreshing cells and counters means
		// the board and HUD redraw without the submitted word.
		CIGameManager.Instance().mPathStack.Clear();
		CIGameManager.Instance().mSuperTileSelection.Clear();
		refreshAllCells();
		updateScreenValues();
		mPlayOutOfMovesSFX = true;
		updateHints();
		resumeTime();
		CIGamePlayer.Instance().setAnimating(false);
		CIGameManager.Instance().mLastClickedCell = -1;
		// The game is saved only after animation is switched off and the per-word flags below are
		// cleared.
		CIGamePlayer.Instance().saveGame();
		mIsFinderWord = false;
		mIsSpecialTileCleared = false;
	}

	private void postSubmitAction()
	{
        if(CITutorialController.Instance().isShowingTutorial())
        {
            // Submitting ends any tutorial in progress before the rules and scores are processed.
            CITutorialController.Instance().endTutorial(false);
        }

		CIGameManager.Instance().processRules();
		CIGameManager.Instance().updateCurrentScore();
		showCurrentWordScore();
		
		// Delay builds up from the animations started here. For example, 0.2 plus 0.9 for a
		// multiplier, plus 0 from super-tile clearing, plus 0.9 for blocker conversions gives 2.0
		// s before postTileConversionAction runs.
		float delay = 0.2f;
		
		if(showMultiplierForTiles())
		{
			delay += 0.9f;
		}
		
		CIGameManager.Instance().copyCurrentSelection();
		
		// processSuperTileClearing returns extra seconds of its own, which are added to the delay.
		delay += processSuperTileClearing();
		processBlockerTiles();
		CIGameManager.Instance().processMoveTiles();
		bool blocked_shutter_cleared = postShutterTilesAction();
		
		// Both branches animate the score and schedule the tile conversion; the only difference is
		// the extra 0.9 s when blockers convert or a blocked shutter was cleared.
		if(CIGameManager.Instance().mBlockerTileConversions.Count > 0 || blocked_shutter_cleared)
		{
			animateScore();
			
			delay += 0.9f;
			Invoke("postTileConversionAction",delay);
		}
		else
		{
			animateScore();
			Invoke("postTileConversionAction",delay);			
		}
		
		// Goal counters update immediately, before the delayed follow-ups run.
		updateScreenValues();
		
		// The cycler step waits 1.8 s after the tile-conversion step; with a 2.0 s delay above,
		// postCyclerAction runs at 3.8 s.
		delay += 1.8f;
		
		if(CIGameManager.Instance().hasCycler())
		{
			Invoke("postCyclerAction", delay);
		}
	}
}
