/*
 * Animates the letter grid after a word is accepted, and drives the score, move, timer and praise
 * displays around it. postTileConversionAction picks a sound, extends and sorts the path stack
 * shared through CIGameManager, and uses Invoke with growing delays to schedule the shrink, the
 * tile fall, any special-tile glow and postTileConversionComplete. showPostTileConversionAction
 * pulls cell data and grid children into the emptied cells and gives the vacated cells new
 * letters. postTileConversionComplete either restarts the sequence for ingredient clearing or
 * settles the score and a level win. The panel and praise slides chain through iTween oncomplete
 * callbacks named by string, so those method names must stay as they are.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	/// <summary>
	/// Runs after the word has shrunk. For each cell of the sorted path, it walks toward index 0
	/// one row (gridSize) at a time and copies the content of the cell one row lower in index into
	/// the current slot. The cell where the walk stops then gets a fresh letter and type. Grid
	/// children are indexed the same way as mCellData.
	/// </summary>
	void showPostTileConversionAction()
	{
		// Puts the selected cells back to full scale before their slots are refilled and moved.
		postShrinkLetterMade();
		if(CIGameManager.Instance().isInvertedBoard())
		{
			// Inverted boards use the opposite order and their own routine, and skip the fill
			// below.
			CIGameManager.Instance().mPathStack.Sort((p1, p2) => p2.mPos.CompareTo(p1.mPos)); // descending order
			showPostTileInversionAction();
			return;
		}
		// Ascending order, so cells with lower indices are filled first.
		CIGameManager.Instance().mPathStack.Sort((p1, p2) => p1.mPos.CompareTo(p2.mPos));
		// A preset_per_word value of 0 would make the modulo below throw a DivideByZeroException.
		int lPresetsPerWord = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["preset_per_word"]);
		
		bool lShowPresetLetters = false;
		string lPresetLetters = string.Empty;
		// Counts the move now being made. With preset_per_word 3 and mMoveCount 5, (5+1)%3 is 0,
		// so this word's new cells take preset letters.
		if((CIGamePlayer.Instance().mMoveCount+1) % lPresetsPerWord == 0)
		{
			lShowPresetLetters = true;
			lPresetLetters = CIGameManager.Instance().getPresetForCurrentWord();
		}
		int lGridSize = CIGameManager.Instance().mGridSize;
		int i = 0;
		int lEmptyCellMovedDown = 0;
		int newIndex = 0;
		// j can be stepped back inside the loop, so the same path entry may be processed again.
		for(int j=0; j<CIGameManager.Instance().mPathStack.Count; j++)
		{
			lEmptyCellMovedDown = 0;
			bool lShouldProcessPassedCell = true;
			i = CIGameManager.Instance().mPathStack[j].mPos;
			// Stops once i is in index row 0, or earlier when no passable source exists.
			for(; i>=lGridSize; i-=lGridSize)
			{
				int lNewIndex = i-lGridSize;
				List<Vector3> lMovePath = new List<Vector3>();
				lMovePath.Add(CIGameManager.Instance().mCellData[i].mTransformPos);
				// An empty cell is skipped and counted, and the copy below lands past the gap.
				// With gridSize 6 and i=20: cell 14 is empty, so the count becomes 1 and i becomes
				// 14. Cell 8 is not empty, so newIndex is 14+6=20 and cell 8 is copied into 20.
				if(CIGameManager.Instance().isEmptyTile(i-lGridSize))
				{
					lEmptyCellMovedDown++;
					continue;
					
				}
				else
				{
					// When the straight source can't be passed through, the diagonal neighbours
					// are tried, left first. If neither works, the column stops here and the final
					// cell is later marked as an empty tile.
					if(!CIGameManager.Instance().shouldPassthroughCell(i-lGridSize))
					{
						int lTopLeftCell = CIGameEngine.Instance().getTopLeft(i, lGridSize);
						int lTopRightCell = CIGameEngine.Instance().getTopRight(i, lGridSize);
						if(lTopLeftCell >=0 && CIGameManager.Instance().shouldPassthroughCell(lTopLeftCell))
						{
							lNewIndex = lTopLeftCell;
						}
						else if(lTopRightCell >=0 && CIGameManager.Instance().shouldPassthroughCell(lTopRightCell))
						{
							lNewIndex = lTopRightCell;
						}
						else
						{
							lShouldProcessPassedCell = false;
							break; // to outer for loop
						}
						
					}
					newIndex = i+lEmptyCellMovedDown*lGridSize;
					
					// A diagonal source was taken. If it belongs to the next selection, j is moved
					// back one so the loop increment revisits this entry. Setting i to lNewIndex +
					// gridSize makes the loop decrement continue from the diagonal cell.
					if(lNewIndex != i-lGridSize)
					{
						if(CIGameManager.Instance().isPartOfNextSelection(j, lNewIndex))
						{
							j = j>0? j-1:j;
						}
						i = lNewIndex + lGridSize;

					}
					// The path starts at cell i's position and ends at the destination's position.
					// Resetting the gap count ties any further gaps to the next copy.
					CICellData lNewIndexData = CIGameManager.Instance().mCellData[lNewIndex];
					CIGameManager.Instance().mCellData[newIndex].copyCell(lNewIndexData);
					lMovePath.Add(CIGameManager.Instance().mCellData[newIndex].mTransformPos);
					lEmptyCellMovedDown = 0;
					// The destination child jumps to the source child's spot, then tweens along
					// the path over 0.8s. Stopping it first cancels a tween still running from an
					// earlier step.
					if(CIGameManager.Instance().isVacantTile(newIndex) == false)
					{
						Vector3 oldTransformPos = mGridObject.transform.GetChild(lNewIndex).position;
						mGridObject.transform.GetChild(newIndex).position = oldTransformPos;
						iTween.Stop(mGridObject.transform.GetChild(newIndex).gameObject);
						iTween.MoveTo(mGridObject.transform.GetChild(newIndex).gameObject, iTween.Hash("path",lMovePath.ToArray(),"time",0.8));
					}
						
				}
			}

			// i is now the last cell the walk reached, so trailing gaps push the refill further
			// along the column. The letter is preset letter j when the preset string is long
			// enough, otherwise random.
			newIndex = i+lEmptyCellMovedDown * lGridSize;
			if(lShowPresetLetters && lPresetLetters.Length > j)
			{
				CIGameManager.Instance().mCellData[newIndex].mChar = lPresetLetters[j];
			}
			else
			{
				CIGameManager.Instance().setRandValToCell(newIndex);
			}

			CIGameManager.Instance().mCellData[newIndex].mMove = 0;
			// Tumble mode always marks the refilled cell as vacant. A blocked column becomes an
			// empty tile. Otherwise the oldest queued ingredient conversion is used up, or the
			// cell becomes a normal tile.
			if(CIGameManager.Instance().mGameMode == CIGameMode.eTumble)
			{
				CIGameManager.Instance().mCellData[newIndex].mType = CICellType.eTumbleVacantCell;
			}
			else if(!lShouldProcessPassedCell)
			{
				CIGameManager.Instance().mCellData[newIndex].mType = CICellType.eEmptyTile;
			}
			else
			{
				if(CIGameManager.Instance().mSpecialTileConversions.Count > 0 && CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mSpecialTileConversions[0].mType))
				{
					CIGameManager.Instance().mCellData[newIndex].mType = CIGameManager.Instance().mSpecialTileConversions[0].mType;
					CIGameManager.Instance().mSpecialTileConversions.RemoveAt(0);
					CIUtilities.PlaySound(mGreenTileSFX);
				}
				else
				{
					CIGameManager.Instance().mCellData[newIndex].mType = CICellType.eNormalTile;
				}
				// New tiles drop in from (j+1)*0.5 units higher, so later path entries fall from
				// further up. For j=2 the tile starts 1.5 units up and moves for 0.8s after a 0.2s
				// delay.
				if(CIGameManager.Instance().isVacantTile(newIndex) == false)
				{
					Vector3 newPosition = CIGameManager.Instance().mCellData[newIndex].mTransformPos;
					mGridObject.transform.GetChild(newIndex).position = new Vector3(newPosition.x,newPosition.y+(j+1) * 0.5f, newPosition.z);
					iTween.MoveTo(mGridObject.transform.GetChild(newIndex).gameObject, iTween.Hash("position",newPosition,"time",0.8,"delay",0.2));
				}
			}
			
		}
		resetAllCells();		
	}
	
	/// <summary>
	/// Invoked 0.9s after postShutterTilesAction, just after its 0.8s scale-down ends. It hides
	/// overlay child 8 on every shuttered cell and restores its scale, so the overlay can be shown
	/// again next time.
	/// </summary>
	void shutterTilesAnimComplete() 
	{
		for(int i=0;i<CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize;i++)
		{
			if(CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredClickTile || CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredNonClickTile)
			{
				GameObject shutterCell = mGridObject.transform.GetChild (i).GetChild (8).gameObject;
				UISprite shutterCellSprite = shutterCell.GetComponent<UISprite>();
				shutterCell.SetActive(false);
				shutterCellSprite.gameObject.transform.localScale = new Vector3(1f,1f,1f);
			}
		}
	}
	/// <summary>
	/// Flips every shuttered cell between the clickable and non-clickable types and returns whether
	/// any were found. Each flipped cell shows child 8 with a sprite for the new state and scales
	/// it to zero over 0.8s. Its button sprites are refreshed for the new type, and the letter
	/// child 2 is hidden when the cell becomes non-clickable and shown again when it becomes
	/// clickable.
	/// </summary>
	private bool postShutterTilesAction()
	{
		bool lHasShuttered = false;
		for(int i=0;i<CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize;i++)
		{
			if(CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredClickTile)
			{
				lHasShuttered = true;
				CIGameManager.Instance().mCellData[i].mType = CICellType.eShutteredNonClickTile;
				UISprite shutterCellSprite = mGridObject.transform.GetChild (i).GetChild (8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell(i))
				{
					shutterCellSprite.transform.localScale = new Vector3(0.8f,0.8f,1f);
				}
				shutterCellSprite.gameObject.SetActive(true);
				shutterCellSprite.spriteName = "opened_shutter_cell";
				shutterCellSprite.gameObject.transform.localScale = Vector3.one;
				iTween.ScaleTo(shutterCellSprite.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8, "easetype", iTween.EaseType.linear));
				UIButton lCellButton = (mGridObject.transform.GetChild(i).GetChild(0).gameObject).GetComponent<UIButton>();
				lCellButton.normalSprite = CIGameManager.Instance().getGraphicsForCell(i);
				lCellButton.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				UISprite cellChar = mGridObject.transform.GetChild(i).GetChild(2).gameObject.GetComponent<UISprite>();
				cellChar.alpha = 0f;
			}
			else if(CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredNonClickTile)
			{
				lHasShuttered = true;
				CIGameManager.Instance().mCellData[i].mType = CICellType.eShutteredClickTile;
				UISprite shutterCellSprite = mGridObject.transform.GetChild (i).GetChild (8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell(i))
				{
					shutterCellSprite.transform.localScale = new Vector3(0.8f,0.8f,1f);
				}
				shutterCellSprite.gameObject.SetActive(true);
				shutterCellSprite.spriteName = "closed_shutter_cell";
				shutterCellSprite.gameObject.transform.localScale = Vector3.one;
				iTween.ScaleTo(shutterCellSprite.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8, "easetype", iTween.EaseType.linear));
				UIButton lCellButton = (mGridObject.transform.GetChild(i).GetChild(0).gameObject).GetComponent<UIButton>();
				lCellButton.normalSprite = CIGameManager.Instance().getGraphicsForCell(i);
				lCellButton.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(i);
				UISprite cellChar = mGridObject.transform.GetChild(i).GetChild(2).gameObject.GetComponent<UISprite>();
				cellChar.alpha = 1f;
				cellChar.spriteName = CIGameManager.Instance().getCharecterAtIndex(i).ToLowerInvariant();
			}
		}
		// The sound plays once per call, not once per cell, and cleanup waits for the scale tween
		// to finish.
		if(lHasShuttered)
		{
			CIUtilities.PlaySound(mStar3SFX);
			
			Invoke("shutterTilesAnimComplete",0.9f);
		}
		return lHasShuttered;
	}
	
	/// <summary>
	/// Every cycler tile advances its letter through CIGameManager and redraws the letter sprite.
	/// The letter grows from zero while child 13 spins from 180 degrees, both over 0.6s, and then a
	/// punch-scale starts after a 0.6s delay.
	/// </summary>
	private void postCyclerAction()
	{
		bool lHasCyclers = false;
		for(int i=0;i<CIGameManager.Instance().mGridSize*CIGameManager.Instance().mGridSize;i++)
		{
			if(CIGameManager.Instance().mCellData[i].mType == CICellType.eCyclerTile)
			{
				lHasCyclers = true;
				CIGameManager.Instance().cycleLetterAt(i);
				Transform lChild = mGridObject.transform.GetChild(i);
				UISprite cellChar = lChild.GetChild(2).gameObject.GetComponent<UISprite>();
				cellChar.spriteName = CIGameManager.Instance().getCharecterAtIndex(i).ToLowerInvariant();
				Vector3 lOrigPos = cellChar.transform.position;
				Vector3 lOrigPosPunch = lOrigPos;
				bool lInversion = CIGameManager.Instance().isInvertedBoard();
				if(lInversion)
				{
					lOrigPos.y -= 0.04f;
					lOrigPosPunch.y += 0.04f;
				}
				else
				{
					lOrigPos.y += 0.04f;
					lOrigPosPunch.y -= 0.04f;
				}
				cellChar.gameObject.transform.localScale = new Vector3(1f,1f,1f);
				iTween.ScaleFrom(cellChar.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.6, "easetype", iTween.EaseType.linear));
				
				iTween.RotateFrom(lChild.GetChild(13).gameObject, iTween.Hash("z",180,"time",0.6));
				iTween.PunchScale(cellChar.gameObject, iTween.Hash("x", 0.6, "y", 0.6, "delay", 0.6f, "time", 0.6f));
			}
		}
	}
	
	/// <summary>
	/// Sound priority: several special tiles first, then one, then a call with mLastClickedCell set
	/// to -1 (as postTileConversionComplete does when ingredients clear), and finally a plain valid
	/// word.
	/// </summary>
	private void postTileConversionAction()
	{
		if(CIGameManager.Instance().getCountOfSpecialTilesInSelection() > 1)
		{
			CIUtilities.PlaySound(mBonusTileUsage2SFX);
		}
		else if(CIGameManager.Instance().getCountOfSpecialTilesInSelection() > 0)
		{
			CIUtilities.PlaySound(mBonusTileUsageSFX);
		}
		else if(CIGameManager.Instance().mLastClickedCell == -1)
		{
			CIUtilities.PlaySound(mIngredientIntroSFX);
		}
		else
		{
			CIUtilities.PlaySound(mValidWordSFX);
		}

		// Empty cells in the falling direction join the path stack, so they are refilled along
		// with the word's cells.
		bool lInvert = CIGameManager.Instance().isInvertedBoard();
		if(lInvert)
		{
			CIGameManager.Instance().addEmptyCellsUpFromWordToPathStack();
			CIGameManager.Instance().mPathStack.Sort((p1, p2) => p2.mPos.CompareTo(p1.mPos)); // descending order
		}
		else
		{
			CIGameManager.Instance().addEmptyCellsDownFromWordToPathStack();
			CIGameManager.Instance().mPathStack.Sort((p1, p2) => p1.mPos.CompareTo(p2.mPos)); // ascending order
		}

		// Running delay in seconds that orders every Invoke scheduled below.
		float lTimeToWaitForWordToShrink = 0;
		// Clears any tween left on the last tapped cell and resets its scale.
		if(CIGameManager.Instance().mLastClickedCell >= 0)
		{
			iTween.Stop(mGridObject.transform.GetChild(CIGameManager.Instance().mLastClickedCell).gameObject);
			mGridObject.transform.GetChild(CIGameManager.Instance().mLastClickedCell).localScale = new Vector3(1f,1.0f,1f);
		}

		// Board clears run in a coroutine and don't schedule the shrink or the fall. The wait is
		// 0.9s per cleared row plus 1.4s for each of the first three super-tile bonus scores above
		// zero, so the list needs at least three entries. For example, 2 rows with one bonus gives
		// 1.8+1.4=3.2s.
		if(CIGameManager.Instance().mClearBoard != CIClearBoardType.eClearNone)
		{
			int lClearingRowCount = CIGameManager.Instance().getRowCountCurrentSelection();
			lTimeToWaitForWordToShrink += lClearingRowCount * 0.9f;
			List<int> lSuperTileBonusScores = CIGameManager.Instance().getSuperTileBonusScores();
			if(lSuperTileBonusScores[0] > 0)
			{
				lTimeToWaitForWordToShrink += 1.4f;
			}
			if(lSuperTileBonusScores[1] > 0)
			{
				lTimeToWaitForWordToShrink += 1.4f;
			}
			if(lSuperTileBonusScores[2] > 0)
			{
				lTimeToWaitForWordToShrink += 1.4f;
			}
			if(lInvert)
			{
				StartCoroutine(showPostSuperTileInversionAction());
			}
			else
			{
				StartCoroutine(showPostSuperTileConversionAction());
			}
			
		}
		else
		{
			// Shrink starts now, the fall begins at 0.7s, and later steps wait until 1.9s.
			Invoke("shrinkLetterMade",lTimeToWaitForWordToShrink);
			lTimeToWaitForWordToShrink += 0.7f;
			Invoke("showPostTileConversionAction", lTimeToWaitForWordToShrink);
			lTimeToWaitForWordToShrink += 1.2f;
		}
		// Runs immediately, while the Invoke calls above are still pending.
		CIGameManager.Instance().wordSubmitted();
		// Counts one rotation per submitted word, however often the board was turned, and records
		// in PlayerPrefs that the player has rotated.
		if(mRotated == true)
		{
			CIGamePlayer.Instance().mTotalRotation++;
			PlayerPrefs.SetInt("userHasRotatedBoard",1);
			mRotated = false;
		}
		updateHints();

		// During the tutorial, queued conversions are discarded. Otherwise their glow runs after
		// the fall and adds 1.5s before completion.
		if(CITutorialController.Instance().isShowingTutorial())
		{
			CIGameManager.Instance().mSpecialTileConversions.Clear();
		}
		else if(CIGameManager.Instance().mSpecialTileConversions.Count > 0)
		{
			Invoke("glowUpSpecialTiles", lTimeToWaitForWordToShrink);
			lTimeToWaitForWordToShrink += 1.5f;
		}
		Invoke("postTileConversionComplete",lTimeToWaitForWordToShrink);
	}
	
	/// <summary>
	/// Undoes the scale-to-zero from shrinkLetterMade on every cell in the path stack.
	/// </summary>
	private void postShrinkLetterMade()
	{
		for(int i=0;i<CIGameManager.Instance().mPathStack.Count;i++)
		{
			int lSelectedCell = CIGameManager.Instance().mPathStack[i].mPos;
			mGridObject.transform.GetChild(lSelectedCell).localScale = Vector3.one;
		}
	}
	/// <summary>
	/// Scales each selected cell to zero over 0.6s, which ends before the fall at 0.7s.
	/// </summary>
	private void shrinkLetterMade()
	{
		for(int i=0;i<CIGameManager.Instance().mPathStack.Count;i++)
		{
			int lSelectedCell = CIGameManager.Instance().mPathStack[i].mPos;
			iTween.ScaleTo(mGridObject.transform.GetChild(lSelectedCell).gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.6, "easetype", iTween.EaseType.linear));
		}		
	}
	
	/// <summary>
	/// When ingredients cleared, the whole sequence restarts with mLastClickedCell set to -1.
	/// Otherwise the score is shown, and on a win the level-up sound and grid jump play and the
	/// screen refresh is delayed by 1.5s. The booster bars are shown or hidden in both cases.
	/// </summary>
	private void postTileConversionComplete()
	{
		if(CIGameManager.Instance().mClearBoard == CIClearBoardType.eClearBottom2Rows)
		{
			postClearingRows();
		}

		if(processIngredientClearing())
		{
			enableBoardDirections();
			CIGameManager.Instance().mLastClickedCell = -1;
			postTileConversionAction();
			updateScreenValues();
		}
		else
		{
			float lTimeTowait = 0f;
			if(CIGamePlayer.Instance().hasLevelWon())
			{
				if(CIPowerupTutorial.Instance().isShowingTutorial())
				{
					CIPowerupTutorial.Instance().endTutorial();
				}
				// The displayed score starts below the total by the level-up bonus, so that amount
				// is still left to be shown later.
				mDisplayScore = CIGamePlayer.Instance().mTotalScore;
				CIGamePlayer.Instance().setAnimating(true);
				lTimeTowait += 1.5f;
				CIUtilities.PlaySound(mLevelUpSFX);
				int lLevelUpBonus = CIGameManager.Instance().getBonusScores();
				mDisplayScore -= lLevelUpBonus;
				updateScoreTo(CIGameManager.Instance().mLastWord_Score);
				StartCoroutine(jumpAnimForGrid());
				
				Invoke("postUpdateScreenValues", lTimeTowait);
				lTimeTowait += 1.2f;
			}
			else
			{
				mDisplayScore = CIGamePlayer.Instance().mTotalScore;
				updateScoreTo(CIGameManager.Instance().mLastWord_Score);
				Invoke("postUpdateScreenValues", lTimeTowait);
				CIHintFinderController.Instance().findASimpleHint();
				CIPowerupUsageHintController.Instance().mShownTutorial = false;
			}
			// The tutorial check runs 0.5s after the screen refresh in both branches.
			Invoke ("invokeTutorial", lTimeTowait + 0.5f);
			// The clear-board type is reset only when no ingredient clearing restarted the
			// sequence.
			CIGameManager.Instance().mClearBoard = CIClearBoardType.eClearNone;
		}
		
		if (CITutorialController.Instance ().mShouldHideBoosters) 
		{
			mTopBarItems.GetComponent<UIWidget>().alpha = 0;
			mBottomBarItems.GetComponent<UIWidget>().alpha = 0;
		} 
		else
		{
			mTopBarItems.GetComponent<UIWidget>().alpha = 1;
			mBottomBarItems.GetComponent<UIWidget>().alpha = 1;
		}
	}
	
	/// <summary>
	/// Shows the localized level-up text, starts the leaderboard fetch for the level-complete
	/// panel, and calls levelComplete after 2.6s.
	/// </summary>
	private void showLevelUpText()
	{
		CIGamePlayer.Instance().setAnimating(true);
		string lWordPraises = CILocalizationManager.Instance().Get("levelup");//"LEVEL UP !!";
		mDropPanelState = CIDropPanelState.eLevelUp;
		showPanelAnimationWithText(lWordPraises);
		CIUtilities.PlaySound(mClickSound);
		LevelCompleteLeaderboardController lLevelCompleteController = mLevelComplete.GetComponent<LevelCompleteLeaderboardController>();
		lLevelCompleteController.fetchDetailsForGrid();
		Invoke("levelComplete", 2.6f);
	}
	
	/// <summary>
	/// The star count for the total score picks a pool of seven localization keys: more than 2
	/// stars, exactly 2, or fewer. Random.Range with ints excludes the maximum, so the index runs
	/// from 0 to 6.
	/// </summary>
	private void showLevelUpAnimation()
	{
		string lWordPraises = null;
		int lStarCount = CIGamePlayer.Instance().getStarForScore(CIGamePlayer.Instance().mTotalScore);
		List<string> lIntroPraises = new List<string>();
		if(lStarCount > 2)
		{
			lIntroPraises.Add("astounding");
			lIntroPraises.Add("fantastic");
			lIntroPraises.Add("staggering");
			lIntroPraises.Add("magnificent");
			lIntroPraises.Add("outstanding");
			lIntroPraises.Add("exceptional");
			lIntroPraises.Add("phenomenal");
		}
		else if(lStarCount > 1)
		{
			lIntroPraises.Add("excellent");
			lIntroPraises.Add("fabulous");
			lIntroPraises.Add("brilliant");
			lIntroPraises.Add("dazzling");
			lIntroPraises.Add("genius");
			lIntroPraises.Add("wonderful");
			lIntroPraises.Add("marvelous");
		}
		else
		{
			lIntroPraises.Add("awesome");
			lIntroPraises.Add("remarkable");
			lIntroPraises.Add("great");
			lIntroPraises.Add("superb");
			lIntroPraises.Add("impressive");
			lIntroPraises.Add("terrific");
			lIntroPraises.Add("splendid");		
		}
		lWordPraises = lIntroPraises[UnityEngine.Random.Range(0,lIntroPraises.Count)];
		lWordPraises = CILocalizationManager.Instance().Get(lWordPraises);
		mDropPanelState = CIDropPanelState.eCongrats;
		showPanelAnimationWithText(lWordPraises);
	}
	
	/// <summary>
	/// Tilts the text to the inversion angle and places the box 2 units off its resting spot. It
	/// then slides the box back with an overshoot over 0.8s, after which hideLevelUpText runs.
	/// </summary>
	private void showPanelAnimationWithText(string inString)
	{
		mLevelUpBox.GetComponent<UIButton>().enabled = true;
		Vector3 lPos = mLevelUpBox.transform.position;
		
		float lAngle = CIGameManager.Instance().getAngleOfInversion();
		Vector3 lEulerAngle = new Vector3(0,0,lAngle);
		mLevelUpText.transform.localEulerAngles = lEulerAngle;
		
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.y -= 2;
		}
		else
		{
			lPos.y += 2;
		}
		mLevelUpBox.transform.position = lPos;
		UILabel lLevelUpText = mLevelUpText.GetComponent<UILabel>();
		lLevelUpText.text = inString;
		mLevelUpBox.SetActive(true);
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.y += 2;
		}
		else
		{
			lPos.y -= 2;
		}
		iTween.MoveTo(mLevelUpBox, iTween.Hash("position", lPos, "islocal",true, "time", 0.8, "oncomplete", "hideLevelUpText", "oncompletetarget", this.gameObject,"easetype",iTween.EaseType.easeOutBack));
		CIUtilities.PlaySound(mDialogSound);
	}
	
	/// <summary>
	/// After a 1.2s pause, moves the box to y=-2 (y=2 when inverted) over 0.4s, then deactivates
	/// it.
	/// </summary>
	private void hideLevelUpText()
	{
		Vector3 lPos = mLevelUpBox.transform.position;
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.y = 2;
		}
		else
		{
			lPos.y = -2;
		}
		iTween.MoveTo(mLevelUpBox, iTween.Hash("position", lPos, "time", 0.4, "delay", 1.2, "oncomplete", "removeLevelUpPanel", "oncompletetarget", this.gameObject,"easeType",iTween.EaseType.linear));
	}
	
	private void removeLevelUpPanel()
	{
		mLevelUpBox.SetActive(false);
	}
	
	/// <summary>
	/// Adds the hint bonus to the displayed score and punches the hint icon. A "+N" label starts at
	/// the icon and rises 0.125 units over 0.8s after a 0.3s delay, then hideHintScore runs.
	/// </summary>
	private void animateHintsBonus()
	{
		CIUtilities.PlaySound(mClickSound);
		mDisplayScore += CIGameManager.Instance().mHintsBonus;
		updateScoreTo(CIGameManager.Instance().mHintsBonus);
		iTween.PunchScale(mHintPowerUpObject, iTween.Hash("x", 0.6, "y", 0.6, "time", 1.2f));
		mHintScoreAnimateObject.SetActive(true);
		UILabel lHintScoreText = mHintScoreAnimateObject.GetComponent<UILabel>();
		lHintScoreText.text = "+" + CIGameManager.Instance().mHintsBonus.ToString();
		mHintScoreAnimateObject.transform.position = mHintPowerUpObject.transform.position;
		Vector3 lEndPosition = mHintScoreAnimateObject.transform.position;
		lEndPosition.y += 0.125f;
		iTween.MoveTo(mHintScoreAnimateObject, iTween.Hash("position", lEndPosition, "time", 0.8, "delay", 0.3f, "easeType", iTween.EaseType.linear, "oncomplete", "hideHintScore", "oncompletetarget", this.gameObject));
		
	}
	
	/// <summary>
	/// Remaining moves are target_moves plus added moves minus the moves used. With 20, 5 and 12,
	/// the label shows 13. A limit of 0 or less hides the move counter. Values above Int16 range
	/// make Convert.ToInt16 throw.
	/// </summary>
	private void updateMoves()
	{
		Dictionary<string,System.Object> lLevelDetails = (Dictionary<string, System.Object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		UILabel lMoveText = mMoveObject.GetComponent<UILabel>();
		int lMaxMoves = Convert.ToInt16(lLevelDetails["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		if(lMaxMoves > 0)
		{
			mMoveObject.SetActive(true);
			mMoveTitleObject.SetActive(true);
			lMoveText.text = (lMaxMoves - CIGamePlayer.Instance().mMoveCount).ToString();
			// The reminder pulse starts only if it isn't already active, which stops repeated
			// calls from restarting it.
			if(CIGamePlayer.Instance().shouldRemindMoves() && mMoveAnimateObject.activeSelf == false)
			{
				iTween.Stop(mMoveAnimateObject);
				mMoveAnimateObject.SetActive(true);
				UISprite lAnimateCircle = mMoveAnimateObject.GetComponent<UISprite>();
				lAnimateCircle.alpha = 0f;
				iTween.ScaleFrom(mMoveAnimateObject, iTween.Hash("x", 1.5, "y", 1.5, "time", 1.0, "looptype", "pingPong", "oncomplete", "toggleMoveAnim", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
				
			}
			else if(!CIGamePlayer.Instance().shouldRemindMoves() && mMoveAnimateObject.activeSelf == true)
			{
				iTween.Stop(mMoveAnimateObject);
				mMoveAnimateObject.SetActive(false);
			}
		}
		else
		{
			mMoveObject.SetActive(false);
			mMoveTitleObject.SetActive(false);
		}
		
		if(CIGameManager.Instance().mGameMode == CIGameMode.eTimed)
		{
			// Remaining seconds are clamped at zero. Only minutes and seconds are shown, so 75
			// seconds reads "01:15" and whole hours are not displayed.
			int lTotalSeconds = (int)(Convert.ToInt16(lLevelDetails["target_duration"]) + CIGamePlayer.Instance().mAddedTime - CIGamePlayer.Instance ().mDuration);
			if(lTotalSeconds < 0)
			{
				lTotalSeconds = 0;
			}
			TimeSpan lDuration = new TimeSpan(0,0,lTotalSeconds);
			UILabel lTimerText = mTimeObject.GetComponent<UILabel>();
			mTimeObject.transform.parent.gameObject.SetActive(true);
			lTimerText.text = String.Format("{0:00}:{1:00}",lDuration.Minutes,lDuration.Seconds);

			// Under 20 seconds, the pulse starts on multiples of 3 (18, 15, ...) and is hidden on
			// any other value.
			if(lTotalSeconds < 20 && lTotalSeconds % 3 == 0)
			{
				if(mMoveAnimateObject.activeSelf == false)
				{
					iTween.Stop(mMoveAnimateObject);
					mMoveAnimateObject.SetActive(true);
					UISprite lAnimateCircle = mMoveAnimateObject.GetComponent<UISprite>();
					lAnimateCircle.alpha = 0f;
					iTween.ScaleFrom(mMoveAnimateObject, iTween.Hash("x", 1.5, "y", 1.5, "time", 1.0, "looptype", "pingPong", "oncomplete", "toggleMoveAnim", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
				}
			}
			else if(mMoveAnimateObject.activeSelf == true)
			{
				mMoveAnimateObject.SetActive(false);
			}
		}
		else
		{
			mTimeObject.transform.parent.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// The counter follows child order, which matches cell indices. Glazed cells animate the first
	/// child under their child 6.
	/// </summary>
	private void animateGlaze()
	{
		int lGridIndex = 0;
		foreach(Transform lChild in mGridObject.transform)
		{
			Transform lCellChild = lChild.GetChild(6);
			if(CIGameManager.Instance().hasGlazeForCell(lGridIndex))
			{
				(lCellChild.GetChild(0).gameObject).GetComponent<glazeEffectAnimation>().animateGlaze();
			}
			lGridIndex++;
		}
	}
	/// <summary>
	/// Picks one of 22 praise keys at random, localizes it and shows it in upper case.
	/// </summary>
	private void animateReinforcementText(int wordLength)
	{
		List<string> lWordPraises = new List<string>();
		lWordPraises.AddRange(new string[]{"astounding", "fantastic", "staggering", "magnificent", "outstanding", "excellent", "awesome","spectacular", "exceptional", "phenomenal",
			"fabulous","brilliant","dazzling","genius","wonderful","marvelous","remarkable","great","superb","impressive","terrific","splendid"});
		string lWordPraise = null;
		lWordPraise = lWordPraises[UnityEngine.Random.Range(0,lWordPraises.Count)];
		lWordPraise = CILocalizationManager.Instance().Get(lWordPraise);
		mReinforcementText.GetComponent<UILabel>().text = lWordPraise.ToUpper();
		showReinforcementAnimation();
	}

	/// <summary>
	/// The text starts 2 units to the left (right when inverted), slides back with an overshoot
	/// over 0.8s, and then hidemReinforcementText runs. It also marks the player as animating.
	/// </summary>
	private void showReinforcementAnimation()
	{
		Vector3 lPos = mReinforcementText.transform.position;
		
		float lAngle = CIGameManager.Instance().getAngleOfInversion();
		Vector3 lEulerAngle = new Vector3(0,0,lAngle);
		mReinforcementText.transform.localEulerAngles = lEulerAngle;
		CIGamePlayer.Instance().setAnimating(true);
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.x += 2;
		}
		else
		{
			lPos.x -= 2;
		}
		mReinforcementText.transform.position = lPos;
		mReinforcementText.SetActive(true);
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.x -= 2;
		}
		else
		{
			lPos.x += 2;
		}
		iTween.MoveTo(mReinforcementText, iTween.Hash("position", lPos, "islocal",true, "time", 0.8, "oncomplete", "hidemReinforcementText", "oncompletetarget", this.gameObject,"easetype",iTween.EaseType.easeOutBack));
		CIUtilities.PlaySound(mBoosterUnlock);
	}
	
	/// <summary>
	/// After 0.6s, moves the text to x=2, y=0 (x=-2 when inverted) over 0.4s, then
	/// removeReinforcementTextPanel runs.
	/// </summary>
	private void hidemReinforcementText()
	{
		Vector3 lPos = mLevelUpBox.transform.position;
		if(CIGameManager.Instance().isInvertedBoard())
		{
			lPos.x = -2;
			lPos.y = 0;
		}
		else
		{
			lPos.x = 2;
			lPos.y = 0;
		}
		iTween.MoveTo(mReinforcementText, iTween.Hash("position", lPos, "time", 0.4, "delay", 0.6, "oncomplete", "removeReinforcementTextPanel", "oncompletetarget", this.gameObject,"easeType",iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Moving it back to the origin gives the next slide a known starting point.
	/// </summary>
	private void removeReinforcementTextPanel()
	{
		mReinforcementText.SetActive(false);
		mReinforcementText.transform.position = Vector3.zero;
	}
	/// <summary>
	/// Treats the shown number as the moves left and sets mMoveCount from it. With a limit of 25
	/// and 10 shown, mMoveCount becomes 15.
	/// </summary>
	private void updateMovesDisplay(int inNumber)
	{
		UILabel lMoveText = mMoveObject.GetComponent<UILabel>();
		lMoveText.text = inNumber.ToString();
		
		iTween.PunchScale(mMoveObject, iTween.Hash("x", 0.4, "y", 0.4, "time", 0.4));
		
		Dictionary<string,System.Object> lLevelDetails = (Dictionary<string, System.Object>)CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel];
		int lMaxMoves = Convert.ToInt16(lLevelDetails["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		CIGamePlayer.Instance().mMoveCount = lMaxMoves - inNumber;
	}	
}
