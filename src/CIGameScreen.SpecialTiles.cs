/*
 * Drives the board visuals of the game screen: converting tiles into special tiles, showing green
 * and gold multiplier labels, filling the three star progress sprites, and redrawing cells after
 * clears. processSpecialTiles applies each queued conversion from the game manager and starts one
 * 0.6 second tween for each handled entry. Each tween's completion calls specialTileConversions,
 * which finishes and removes the front entry of that same shared list. processIngredientClearing
 * and processSuperTileClearing both rebuild the manager's path stack from copies of cells before
 * calling processSuperCellClearingRules. updateRow redraws a block of rows from cell data,
 * scanning in a direction that depends on whether the board is inverted.
 */
using UnityEngine;
using System.Collections.Generic;

using Zalretra.Utilities;
using Zalretra.NGUI;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	/// <summary>
	/// Writes each pending conversion's new type into the cell data right away, but leaves the
	/// conversion list intact. The button sprites are refreshed later, one entry at a time, when
	/// each tween's completion callback runs specialTileConversions. Types without a case here
	/// start no tween.
	/// </summary>
	void processSpecialTiles ()
	{
		// Flags rather than direct calls, so each sound plays at most once per pass however many
		// tiles convert.
		bool lTimeTileSFX = false;
		bool lMutantCloneSFX = false;

		for(int  i=0; i < CIGameManager.Instance ().mSpecialTileConversions.Count; i++)
		{
			switch (CIGameManager.Instance ().mSpecialTileConversions [i].mType) 
			{
				case CICellType.eGreenTile:
				case CICellType.eGoldTile:		
				case CICellType.eSuperTile:
				case CICellType.eTimedTile:
				
					if(CIGameManager.Instance ().mSpecialTileConversions [i].mType == CICellType.eTimedTile)
					{
						lTimeTileSFX = true;
					}
					// The cell type changes before the animation ends, so game logic already sees
					// the new type while the flip is still playing.
					CIGameManager.Instance().mCellData [CIGameManager.Instance().mSpecialTileConversions [i].mPos].mType= CIGameManager.Instance().mSpecialTileConversions [i].mType ;
					// RotateFrom snaps the cell to 180 degrees about y and bounces it back to its
					// current rotation. On completion, iTween calls specialTileConversions by name
					// on this object.
					iTween.RotateFrom (mGridObject.transform.GetChild(CIGameManager.Instance().mSpecialTileConversions [i].mPos).gameObject, iTween.Hash 
					                   ("y", 180, 
					                 "time", 0.6, 
					                 "easetype", iTween.EaseType.easeOutBounce,
					                 "oncomplete", "specialTileConversions", 
					                 "oncompletetarget", this.gameObject)
					                 );
				break;

				case CICellType.eMutantTile :
					CIGameManager.Instance().mCellData [CIGameManager.Instance().mSpecialTileConversions [i].mPos].mType= CIGameManager.Instance().mSpecialTileConversions [i].mType ;
					lMutantCloneSFX = true ;
					// Child 8 is the overlay sprite; it grows from zero scale to full over 0.6
					// seconds, and specialTileConversions hides it again and restores its scale to
					// one.
					UISprite lSprite = mGridObject.transform.GetChild(CIGameManager.Instance().mSpecialTileConversions [i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
					lSprite.gameObject.SetActive (true);
					lSprite.spriteName="mutant_cell"; 
					lSprite.gameObject.transform.localScale = new Vector3(0,0,0);
					iTween.ScaleTo(lSprite.gameObject, iTween.Hash("x",1,"y",1,"time",0.6,"easetype",
		                   iTween.EaseType.linear,"oncomplete","specialTileConversions","oncompletetarget",this.gameObject));
					// Hides the letter sprite under the mutant overlay; specialTileConversions
					// does not restore it, and only updateRow resets its alpha.
					UISprite lTile = mGridObject.transform.GetChild(CIGameManager.Instance().mSpecialTileConversions [i].mPos).GetChild(2).gameObject.GetComponent<UISprite>();
					lTile.alpha = 0;
					break ;

				case CICellType.eWildCardTile:
					CIGameManager.Instance().mCellData [CIGameManager.Instance().mSpecialTileConversions [i].mPos].mType= CIGameManager.Instance().mSpecialTileConversions [i].mType ;
					// A wildcard keeps its position but its letter becomes '*'.
					CIGameManager.Instance().mCellData [CIGameManager.Instance().mSpecialTileConversions [i].mPos].mChar= '*' ;
					iTween.RotateFrom (mGridObject.transform.GetChild(CIGameManager.Instance().mSpecialTileConversions [i].mPos).gameObject, iTween.Hash ("y", 180, 
					                                                                                                                          "time", 0.6, 
					                                                                                                                          "easetype", iTween.EaseType.easeOutBounce,
					                                                                                                                          "oncomplete", "specialTileConversions", 
					                                                                                                                          "oncompletetarget", this.gameObject)
					                   );
					break ;

				// The type is not written for a normal tile; its new letter value is assigned in
				// specialTileConversions through setRandValToCell once this z-axis flip ends.
				case CICellType.eNormalTile:
					iTween.RotateFrom (mGridObject.transform.GetChild(CIGameManager.Instance().mSpecialTileConversions [i].mPos).gameObject, iTween.Hash ("z", -180, 
					                                                                                                                          "time", 0.6, 
					                                                                                                                          "easetype", iTween.EaseType.linear,
					                                                                                                                          "oncomplete", "specialTileConversions", 
					                                                                                                                          "oncompletetarget", this.gameObject)
					                   );
					break ;
			}
		}
		if (lTimeTileSFX) {
			CIUtilities.PlaySound (mTimeTileSFX);
		}
		if (lMutantCloneSFX) {
			CIUtilities.PlaySound (mMutantCloneSFX);
		}
		// Snapshots the current green and gold word lists into the cached fields before the hints
		// are rebuilt.
		CIGamePlayer.Instance ().mWordHistory.mCachedGreenTileWords = CIGamePlayer.Instance ().mWordHistory.mGreenTileWords;
		CIGamePlayer.Instance ().mWordHistory.mCachedGoldTileWords = CIGamePlayer.Instance ().mWordHistory.mGoldTileWords;
		updateHints ();
	}
	
	/// <summary>
	/// Completion callback for the tweens started in processSpecialTiles. It always handles the
	/// front entry, not the entry whose tween fired. It relies on every tween lasting 0.6 seconds
	/// and being started in list order. The Count check makes a callback with an empty list do
	/// nothing.
	/// </summary>
	void specialTileConversions ()
	{
		if(CIGameManager.Instance ().mSpecialTileConversions.Count  > 0)
		{
			int mPos = CIGameManager.Instance().mSpecialTileConversions  [0].mPos;
			UIGridButton lButton = mGridObject.transform.GetChild(mPos).GetChild(0).gameObject.GetComponent<UIGridButton>();
			
			// Sprites come from the cell data, which already holds the converted type.
			lButton.normalSprite =CIGameManager.Instance ().getGraphicsForCell (mPos);
			lButton.pressedSprite =CIGameManager.Instance ().getPressedGraphicsForCell (mPos);
			
			UISprite lTime = null;
			// A new timed tile starts with a time of 0 and an empty timer fill on child 3, which
			// is then shown.
			if (CIGameManager.Instance ().mSpecialTileConversions [0].mType == CICellType.eTimedTile) {
				CIGameManager.Instance ().mCellData [mPos].mTime = 0;
				lTime = mGridObject.transform.GetChild (mPos).GetChild (3).gameObject.GetComponent<UISprite> ();
				lTime.fillAmount = 0;
				lTime.gameObject.SetActive (true);
			}
			else if (CIGameManager.Instance ().mSpecialTileConversions [0].mType == CICellType.eNormalTile) {
				CIGameManager.Instance ().setRandValToCell (mPos);
			} 
			else {
				// For the remaining types (green, gold, super, wildcard, mutant), child 4 is
				// hidden instead; updateRow also hides that child.
				lTime = mGridObject.transform.GetChild (mPos).GetChild (4).gameObject.GetComponent<UISprite> ();
				lTime.gameObject.SetActive (false);
			}
			
			// Runs for every type, so the overlay is hidden and its scale reset to 1 after each
			// conversion, undoing the zero scale set for mutant tiles.
			lTime = mGridObject.transform.GetChild (mPos).GetChild (8).gameObject.GetComponent<UISprite>();
			lTime.gameObject.SetActive (false);
			lTime.gameObject.transform.localScale = new Vector3(1,1,1);

			// Removing the front entry only after the visuals are updated keeps the list and the
			// pending tweens in step, one entry per callback.
			CIGameManager.Instance ().mSpecialTileConversions.RemoveAt (0);
		}
	}		
	
	/// <summary>
	/// Shows a floating " X n" label on each green or gold cell in the current path and returns
	/// true if at least one was shown. The word score label is updated and hideSpecialTileScores is
	/// scheduled on every call, even when no multiplier appears.
	/// </summary>
	bool showMultiplierForTiles ()
	{
		bool isMultiplierShown = false;

		// Both config entries are read and cast on every call, even when the path has no green or
		// gold tile.
		Dictionary<string,object> lGreenTileScore = (Dictionary<string,object>)CIGameEngine.Instance ().mScoreConfig ["green_tile"];
		Dictionary<string,object> lGoldTileScore = (Dictionary<string,object>)CIGameEngine.Instance ().mScoreConfig ["gold_tile"];
		for (int i=0; i < CIGameManager.Instance().mPathStack.Count; i++)
		{
			UILabel lLabel = null;
			int mPos = CIGameManager.Instance().mPathStack[i].mPos;
			switch ( CIGameManager.Instance().mCellData [mPos].mType)
			{
				case CICellType.eGreenTile:
					isMultiplierShown = true;
					lLabel = mGridObject.transform.GetChild(mPos).GetChild(5).gameObject.GetComponent<UILabel>();
					lLabel.text = " X " +  System.Convert.ToString(lGreenTileScore ["tile_multiplier"]);
					lLabel.color = Color.green;
					if(lLabel)
					{
						lLabel.gameObject.SetActive (true);
						// The label starts at the cell's world position and rises 0.125 units over
						// 0.8 seconds.
						lLabel.gameObject.transform.position = mGridObject.transform.GetChild(mPos).transform.position;
						Vector3 height = lLabel.gameObject.transform.position;
						height.y +=0.125f;
						iTween.MoveTo(lLabel.gameObject,iTween.Hash("position", height,"time", 0.8));
					}
				break;
				case CICellType.eGoldTile:
					isMultiplierShown = true;
					lLabel = mGridObject.transform.GetChild(mPos).GetChild(5).gameObject.GetComponent<UILabel>();
					lLabel.text = " X " +  System.Convert.ToString(lGoldTileScore ["tile_multiplier"]);
					lLabel.color = Color.yellow;
					if(lLabel)
					{
						lLabel.gameObject.SetActive (true);
						lLabel.gameObject.transform.position = mGridObject.transform.GetChild(mPos).transform.position;
						Vector3 height = lLabel.gameObject.transform.position;
						height.y +=0.125f;
						iTween.MoveTo(lLabel.gameObject,iTween.Hash("position", height,"time", 0.8));
					}		
				break;
			}			
		}
		
		showCurrentWordScore();
		// The 0.8 second delay matches the rise time of the labels, so they are hidden once the
		// move ends.
		Invoke ("hideSpecialTileScores",0.8f);			
		
		return isMultiplierShown;
	}
	/// <summary>
	/// Updates the three star progress sprites for a score. The integer part of the progress picks
	/// the sprite names, and the fraction picks the fill amounts. mEarlierProgress stores the last
	/// integer part, so the names change only when the integer part rises above the previous value.
	/// </summary>
	void intializeStarSprites(int score){
		
		float progress = CIGamePlayer.Instance().getStarProgressForScore(score);
		int lStarIntProgress = (int)progress;
		
		UISprite star = null;
		
		// Stars up to the reached count get "star_normal" and the rest "copper_star_normal". Every
		// background is "empty_star". An integer part of 0, or above 3, changes no names.
		if(mEarlierProgress < lStarIntProgress)
		{
			switch(lStarIntProgress)
			{
			case 1:
				
				star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();	
				star.spriteName = "star_normal";
				star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "copper_star_normal";
				star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "copper_star_normal";
				
				
				star = mStar1Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar2Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar3Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				break;
				
			case 2:
				
				star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "star_normal";
				star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "star_normal";
				star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "copper_star_normal";
				
				star = mStar1Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar2Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar3Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				break;
			case 3:
				
				star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "star_normal";
				star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "star_normal";
				star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
				star.spriteName = "star_normal";
				
				star = mStar1Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar2Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				star = mStar3Progress.GetComponent<UISprite>();
				star.spriteName = "empty_star";
				break;
			}
		}
		
		// Example: progress 2.5 fills 1, 1, 0.5; progress 1.4 fills 1, 0.4, 0; progress exactly 2
		// falls to the middle branch and fills 1, 1, 0; progress 0.7 fills 0.7, 0, 0.
		if(progress > 2)
		{
			star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 1;
			star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 1;
			star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = progress - 2;
		}
		else if(progress > 1)
		{
			star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 1;
			star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = progress - 1;
			star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 0;
		}
		else
		{
			star = mStar1Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = progress;
			star = mStar2Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 0;
			star = mStar3Progress.transform.GetChild(0).GetComponent<UISprite>();
			star.fillAmount = 0;
		}
		// Stored even when it falls, so a later rise swaps the sprite names again.
		mEarlierProgress = lStarIntProgress;
	}
	void showCurrentWordScore ()
	{
		UILabel lLabel = mWordScoreObject.GetComponent<UILabel>();
		
		lLabel.text = CIGameManager.Instance ().mCurrent_Score.ToString ();
		lLabel.color = CIGameManager.Instance ().getColorForWordScore ();
	}
	
	/// <summary>
	/// On a board that is not inverted, collects the lowest non-empty tile of each column when that
	/// tile is an ingredient, then clears it through processSuperCellClearingRules(true). Returns
	/// whether any such tile was found. An inverted board skips the scan and returns false. The
	/// path stack is emptied first in either case.
	/// </summary>
	bool processIngredientClearing ()
	{
		CIGameManager.Instance ().mPathStack.Clear ();
		bool isIngredientCellFound = false;
		bool isInvertedBoard = CIGameManager.Instance ().isInvertedBoard ();
		if (!isInvertedBoard) {
			// With gridSize 5, i = 1 starts at index 24 and steps 24, 19, 14, 9, 4 up the
			// rightmost column; i = 5 starts at 20 and steps up the leftmost column.
			for (int i=1; i <=CIGameManager.Instance().mGridSize; i++) {
				for (int mPos = (CIGameManager.Instance().mGridSize  * CIGameManager.Instance().mGridSize ) -i ; mPos >= 0; mPos-=CIGameManager.Instance().mGridSize ) {
					// Empty tiles are skipped, so a column's bottom tile is its lowest non-empty
					// cell.
					if (CIGameManager.Instance().isEmptyTile (mPos)) {
						continue;
					} else if (CIGameManager.Instance().isIngredientTile (CIGameManager.Instance().mCellData [mPos].mType)) {
						// A tile already in the selection is not added again, but it still sets
						// the found flag.
						if (!CIGameManager.Instance().containsCellInSelection (mPos)) {
							CICellData copyCell = new CICellData ();
							copyCell.copyCell (CIGameManager.Instance().mCellData [mPos]);
							copyCell.mPos = mPos;
							CIGameManager.Instance().mPathStack.Add (copyCell);		
						}
						isIngredientCellFound = true;	
						break;
					} else {
						break;
					}
				}
			}
		}
		if (isIngredientCellFound) {
			CIUtilities.PlaySound (mRowClearSFX);
			// The path stack now holds only the collected ingredient cells; it is copied as the
			// current selection before the clearing rules run.
			CIGameManager.Instance ().copyCurrentSelection ();
			CIGameManager.Instance ().processSuperCellClearingRules (true);
		}		
		return isIngredientCellFound;
	}
	
	/// <summary>
	/// Handles a pending board clear. The rows, or the rows and columns, touched by the current
	/// selection fill the path stack, which is then cleared through
	/// processSuperCellClearingRules(false). Returns 0.2 when a clear ran and 0 otherwise.
	/// </summary>
	float processSuperTileClearing ()
	{
		float mDelay = 0;
		if (CIGameManager.Instance ().mClearBoard != CIClearBoardType.eClearNone) {
			List<int> mAllRowAndColumnList = null;
			// Only these two clear types build a list; any other non-none value leaves it null and
			// returns 0 without clearing.
			if (CIGameManager.Instance ().mClearBoard == CIClearBoardType.eClearRowsAndColumn) {
				mAllRowAndColumnList = CIGameManager.Instance ().getAllCellsofRowsAndColumnFromCurrentSelection ();
			} else if (CIGameManager.Instance ().mClearBoard == CIClearBoardType.eClearRows) {
				mAllRowAndColumnList = CIGameManager.Instance ().getAllCellsofRowsFromCurrentSelection ();
			}
			if (mAllRowAndColumnList != null) {
				CIGameManager.Instance ().mPathStack.Clear ();			
				CIGameManager.Instance ().updateLetterDistributionMatrix ();
				for (int i=0; i < mAllRowAndColumnList.Count; i++) {
					// Each cell is stored as a copy that carries its board index in mPos.
					CICellData copyCell = new CICellData ();
					copyCell.copyCell (CIGameManager.Instance ().mCellData [mAllRowAndColumnList [i]]);
					copyCell.mPos = mAllRowAndColumnList [i];
					CIGameManager.Instance ().mPathStack.Add (copyCell);
				}
				mDelay = 0.2f;
				CIGameManager.Instance ().processSuperCellClearingRules (false);
			}
		}
		return mDelay;
	}
	
	/// <summary>
	/// Redraws every child of a block of cells from the current cell data, then refreshes the board
	/// direction controls. The block covers row inRow and every row from it toward the far end of
	/// the board. A board that is not inverted uses the rows above it, and an inverted board uses
	/// the rows below it.
	/// </summary>
	void updateRow (int inRow)
	{
		CIGameManager.Instance ().updateLetterDistributionMatrix ();
		
		bool isInvertedBoard = CIGameManager.Instance ().isInvertedBoard (); 

		if (isInvertedBoard) {
			// With gridSize 6 and inRow 2, the loop runs from index 35 down to 12, covering rows 2
			// to 5.
			for (int index=(CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize )-1; index >= (CIGameManager.Instance().mGridSize * inRow); index--) {
				Transform lCurrentCell = mGridObject.transform.GetChild (index);
				
				lCurrentCell.GetChild (7).gameObject.SetActive (false);
				
				UIGridButton lCurrentButton = lCurrentCell.GetChild (0).gameObject.GetComponent<UIGridButton>();
				lCurrentButton.normalSprite =CIGameManager.Instance ().getGraphicsForCell (index);
				lCurrentButton.pressedSprite =CIGameManager.Instance ().getPressedGraphicsForCell (index);
				lCurrentButton.index = index;
				
				
				
				UISprite letter = lCurrentCell.GetChild (2).gameObject.GetComponent<UISprite>();
				// When shouldDrawLetter is false, only the alpha is set, so the old sprite name
				// stays on the hidden letter.
				if (!CIGameManager.Instance().shouldDrawLetter (index))
				{
					letter.alpha=0;
				} else {
					letter.alpha=CIGameManager.Instance().getLetterAlphaForCell (index);
					letter.spriteName=CIGameManager.Instance().getCharecterAtIndex (index).ToLowerInvariant();
				}
				
				
				// No-tile and hidden-blocker cells hide their button entirely.
				if (CIGameManager.Instance ().mCellData [index].mType == CICellType.eNoTile || CIGameManager.Instance().mCellData[index].mType == CICellType.eHiddenBlocker) {
					lCurrentButton.gameObject.SetActive (false);
				} else {
					lCurrentButton.gameObject.SetActive (true);
				}
				
				UISprite lCurrentTimedTileBack = lCurrentCell.GetChild (3).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance ().mCellData[index].mType == CICellType.eTimedTile)
				{
					lCurrentTimedTileBack.gameObject.SetActive (true);
				}
				else
				{
					lCurrentTimedTileBack.gameObject.SetActive (false);
				}
				
				GameObject lScore = lCurrentCell.GetChild (4).gameObject;
				lScore.SetActive (false);
				
				UISprite lGlazeSprite = lCurrentCell.GetChild (6).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance ().hasGlazeForCell (index))
				{
					lGlazeSprite.gameObject.SetActive (true);
					lGlazeSprite.spriteName = CIGameManager.Instance ().getGraphicsForCellType(CIGameManager.Instance ().mCellData[index].mGlazeType);
				}
				else
				{
					lGlazeSprite.gameObject.SetActive (false);
				}
				UIWidget lGlazeWidget = lCurrentCell.GetChild (6).gameObject.GetComponent<UIWidget>();
				UIWidget lButtonWidget = lCurrentCell.GetChild (0).gameObject.GetComponent<UIWidget>();
				// NGUI draws higher depth on top. Normally the button at 17 sits above the glaze
				// at 15; a passthrough cell swaps them so the glaze covers the button.
				if(!CIGameManager.Instance ().shouldPassthroughCell (index))
				{
					lGlazeWidget.depth = 15;
					lButtonWidget.depth = 17;
				}
				else
				{
					lGlazeWidget.depth = 17;
					lButtonWidget.depth = 15;
				}
				
				UILabel moveLabel = lCurrentCell.GetChild (11).gameObject.GetComponent<UILabel>();
				moveLabel.text =CIGameManager.Instance ().mCellData[index].mMove.ToString ();
				if(CIGameManager.Instance ().mCellData[index].mMove > 0)
				{
					// With mMoveTileBlast set, a tile whose move count is 1 displays "0". Counts
					// of 0 or less hide the label.
					if(CIGamePlayer.Instance ().mMoveTileBlast && CIGameManager.Instance ().mCellData[index].mMove == 1)
					{
						moveLabel.text = "0";
					}
					moveLabel.gameObject.SetActive (true);
				}
				else
				{
					moveLabel.gameObject.SetActive (false);
				}
				lCurrentCell.GetChild(8).gameObject.SetActive (false);
			}
		}
		else {
			// With gridSize 6 and inRow 2, the loop covers indices 0 to 17, rows 0 to 2.
			for (int index=0; index < CIGameManager.Instance().mGridSize * (inRow+1); index++) {
				Transform lCurrentCell = mGridObject.transform.GetChild (index);
				
				lCurrentCell.GetChild (7).gameObject.SetActive (false);
				
				UIGridButton lCurrentButton = lCurrentCell.GetChild (0).gameObject.GetComponent<UIGridButton>();
				lCurrentButton.normalSprite =CIGameManager.Instance ().getGraphicsForCell (index);
				lCurrentButton.pressedSprite =CIGameManager.Instance ().getPressedGraphicsForCell (index);
				lCurrentButton.index = index;			
				
				UISprite letter = lCurrentCell.GetChild (2).gameObject.GetComponent<UISprite>();
				if (!CIGameManager.Instance().shouldDrawLetter (index))
				{
					letter.alpha=0;
				} else {
					letter.alpha=CIGameManager.Instance().getLetterAlphaForCell (index);
					letter.spriteName=CIGameManager.Instance().getCharecterAtIndex (index).ToLowerInvariant();
				}
				
				
				if (CIGameManager.Instance ().mCellData [index].mType == CICellType.eNoTile || CIGameManager.Instance().mCellData[index].mType == CICellType.eHiddenBlocker) {
					lCurrentButton.gameObject.SetActive (false);
				} else {
					lCurrentButton.gameObject.SetActive (true);
				}
				
				UISprite lCurrentTimedTileBack = lCurrentCell.GetChild (3).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance ().mCellData[index].mType == CICellType.eTimedTile)
				{
					lCurrentTimedTileBack.gameObject.SetActive (true);
				}
				else
				{
					lCurrentTimedTileBack.gameObject.SetActive (false);
				}
				
				GameObject lScore = lCurrentCell.GetChild (4).gameObject;
				lScore.SetActive (false);
				
				UISprite lGlazeSprite = lCurrentCell.GetChild (6).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance ().hasGlazeForCell (index))
				{
					lGlazeSprite.gameObject.SetActive (true);
					lGlazeSprite.spriteName = CIGameManager.Instance ().getGraphicsForCellType(CIGameManager.Instance ().mCellData[index].mGlazeType);
				}
				else
				{
					lGlazeSprite.gameObject.SetActive (false);
				}
				UIWidget lGlazeWidget = lCurrentCell.GetChild (6).gameObject.GetComponent<UIWidget>();
				UIWidget lButtonWidget = lCurrentCell.GetChild (0).gameObject.GetComponent<UIWidget>();
				if(!CIGameManager.Instance ().shouldPassthroughCell (index))
				{
					lGlazeWidget.depth = 15;
					lButtonWidget.depth = 17;
				}
				else
				{
					lGlazeWidget.depth = 17;
					lButtonWidget.depth = 15;
				}
				
				UILabel moveLabel = lCurrentCell.GetChild (11).gameObject.GetComponent<UILabel>();
				moveLabel.text =CIGameManager.Instance ().mCellData[index].mMove.ToString ();
				if(CIGameManager.Instance ().mCellData[index].mMove > 0)
				{
					if(CIGamePlayer.Instance ().mMoveTileBlast && CIGameManager.Instance ().mCellData[index].mMove == 1)
					{
						moveLabel.text = "0";
					}
					moveLabel.gameObject.SetActive (true);
				}
				else
				{
					moveLabel.gameObject.SetActive (false);
				}
				lCurrentCell.GetChild(8).gameObject.SetActive (false);
			}
		}
		// Called once after the whole block is redrawn, not per cell.
		enableBoardDirections ();
	}
}
