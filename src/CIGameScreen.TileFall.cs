/*
 * Moves letter tiles after the cells in CIGameManager's mPathStack have been cleared, then refills
 * the cells left behind. The two coroutines first score and animate the super tile bonus, then
 * walk mPathStack entry by entry. Each walk shifts one column a row at a time (index plus or minus
 * mGridSize), steps diagonally around blocking cells and pauses at each row change.
 * showPostTileInversionAction does the same shift at once, with no bonus and no waits.
 * doTileInversionAction instead packs letters into vacant cells across the whole board and then
 * hands off to fillEmptyTiles; every method changes mCellData first and then tweens the child of
 * mGridObject with the same index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.Utilities;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider{
  
	/// <summary>
	/// Coroutine for the fall toward higher indices. getSuperTileBonusScores is read at indices 0
	/// to 2, and the sum is added to mTotalScore once. Each nonzero part gets its own animation and
	/// a 1.4 second wait, so with all three nonzero the shifting starts 4.2 seconds later.
	/// </summary>
	IEnumerator showPostSuperTileInversionAction(){
		var scores = CIGameManager.Instance().getSuperTileBonusScores();
		int score = scores[0]+scores[1]+scores[2];
		if(score>0){
			CIGamePlayer.Instance().mTotalScore += score;
			if(scores[0]>0){
				animateGreenBonusForSuperTile(scores[0]);
				yield return new WaitForSeconds(1.4f);
			}
			if(scores[1]>0){
				animateGoldBonusForSuperTile(scores[1]);
				yield return new WaitForSeconds(1.4f);
			}
			if(scores[2]>0){
				animateSuperTileBonusForSuperTile(scores[2]);
				yield return new WaitForSeconds(1.4f);
			}
		}
		// A preset word is used on every preset_per_word-th move. With a setting of 3 and
		// mMoveCount 5, (5+1)%3 is 0, so refilled cells take letters from getPresetForCurrentWord
		// instead of random values.
		int preset_per_word = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["preset_per_word"]);
		bool use_preset = false;
		string presetWord=string.Empty;
		if((CIGamePlayer.Instance().mMoveCount+1)%preset_per_word==0){
			use_preset = true;
			presetWord = CIGameManager.Instance().getPresetForCurrentWord();
		}
		int the_GridSize = CIGameManager.Instance().mGridSize;
		int j=0;
		int blockersOnTop=0;
		// row tracks the row of the entry being processed; starting it at the first entry's row
		// means no row update fires before the first column shift.
		int row = (CIGameManager.Instance().mPathStack[0].mPos)/the_GridSize;
		for(int i=0;i<CIGameManager.Instance().mPathStack.Count;i++){
			blockersOnTop=0;
			bool pathAvailable = true;
			// When the selection moves to another row, the finished row goes to updateRow with a
			// sound and a 0.9 second pause before shifting continues, so rows settle one after
			// another.
			if(row!=(CIGameManager.Instance().mPathStack[i].mPos)/the_GridSize){
				CIUtilities.PlaySound(mRowClearSFX);
				updateRow(row);
				row = (CIGameManager.Instance().mPathStack[i].mPos)/the_GridSize;
				yield return new WaitForSeconds(0.9f);
			}
			// Walks from the cleared cell toward higher indices one row per step and stops before
			// the last row, because each step reads the cell mGridSize further on.
			for(j=CIGameManager.Instance().mPathStack[i].mPos;j<(the_GridSize*(the_GridSize-1));j+=the_GridSize)
			{
				int destIndex = j+the_GridSize;
				List<Vector3> path = new List<Vector3>();
				path.Add(CIGameManager.Instance().mCellData[j].mTransformPos);
				// Empty tiles are passed over, not moved: blockersOnTop counts them so the next
				// real tile is pulled back past them into the cell still waiting to be filled.
				if(CIGameManager.Instance().isEmptyTile(j+the_GridSize)){
					blockersOnTop++;
					continue;
				}
				else if(!CIGameManager.Instance().shouldPassthroughCell(j+the_GridSize)){
					int bottomLeft = CIGameEngine.Instance().getBottomLeft(j,the_GridSize);
					int bottomRight = CIGameEngine.Instance().getBottomRight(j,the_GridSize);
					if(bottomLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomLeft)){
						destIndex = bottomLeft;
					}else if(bottomRight>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomRight)){
						// When the bottom-right cell lies in the row being cleared, its type is
						// set to eNormalTile before it serves as the source.
						if(row==bottomRight/the_GridSize){
							if(CIGameManager.Instance().isSpecialTile(CIGameManager.Instance().mCellData[bottomRight].mType)){

							}
							CIGameManager.Instance().mCellData[bottomRight].mType = CICellType.eNormalTile;
						}
						destIndex = bottomRight;
					}
					else{//no need to check for inverted board. that is handled above.
						// With no way around the blocker the column stops here, and the cell left
						// at the end becomes an empty tile below.
						pathAvailable=false;
						break;
					}
				}
				// Example with mGridSize 5: from j 7, cell 12 is empty, so blockersOnTop becomes 1
				// and j moves to 12; cell 17 is a normal tile, so sourceIndex is 12-5 = 7 and cell
				// 7 receives the data of cell 17.
				int sourceIndex = j - blockersOnTop * the_GridSize;
				if(destIndex != j+the_GridSize){
					// After a diagonal step j is set one row before destIndex, so the loop's
					// increment lands on destIndex and the walk continues in the diagonal cell's
					// column.
					j=destIndex - the_GridSize;
				}
				// copyCell fills the receiving cell from its argument, as the swap in
				// doTileInversionAction relies on, so the data moves from destIndex into
				// sourceIndex. The object at sourceIndex is then placed where the destIndex object
				// sits and tweened along the path over 0.8 seconds.
				CIGameManager.Instance().mCellData[sourceIndex].copyCell(CIGameManager.Instance().mCellData[destIndex]);
				path.Add(CIGameManager.Instance().mCellData[sourceIndex].mTransformPos);
				if(!CIGameManager.Instance().isVacantTile(sourceIndex))
				{
					Vector3 the_TmpPos = mGridObject.transform.GetChild(destIndex).position;
					mGridObject.transform.GetChild(sourceIndex).position = the_TmpPos;
					// Stopping running tweens first keeps an earlier move on the same object from
					// competing with this one.
					iTween.Stop(mGridObject.transform.GetChild(sourceIndex).gameObject);
					iTween.MoveTo(mGridObject.transform.GetChild(sourceIndex).gameObject, iTween.Hash("path", path.ToArray(), "time",0.8f));
				}
				blockersOnTop = 0;
			}
			// domo is the cell left vacant at the end of the walk, moved back over trailing empty
			// tiles the same way as sourceIndex.
			int domo = j - blockersOnTop*the_GridSize;
			// The i-th letter of the preset goes to the refill for the i-th selected cell; a
			// preset shorter than the selection leaves random letters for the rest.
			if(use_preset==true && presetWord.Length>i)
				CIGameManager.Instance().mCellData[domo].mChar = presetWord[i];
			else
				CIGameManager.Instance().setRandValToCell(domo);
			CIGameManager.Instance().mCellData[domo].mMove = 0;
			// The refill's type is chosen in order: Tumble mode leaves a tumble vacant cell, a
			// blocked column leaves an empty tile, and otherwise the head of
			// mSpecialTileConversions is placed if it is an ingredient, else a normal tile.
			if(CIGameManager.Instance().mGameMode==CIGameMode.eTumble)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eTumbleVacantCell;
			else if(!pathAvailable)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eEmptyTile;
			else{
				if(CIGameManager.Instance().mSpecialTileConversions.Count>0 &&
					CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mSpecialTileConversions[0].mType)){
					CIGameManager.Instance().mCellData[domo].mType = CIGameManager.Instance().mSpecialTileConversions[0].mType;
					// Removing the head places each queued ingredient once; only the head is
					// checked, so a non-ingredient head stays in place and no later entry is used
					// here.
					CIGameManager.Instance().mSpecialTileConversions.RemoveAt(0);
					CIUtilities.PlaySound(mIngredientIntroSFX);
				} 
				else
					CIGameManager.Instance().mCellData[domo].mType = CICellType.eNormalTile;
				if(!CIGameManager.Instance().isVacantTile(domo))
				{
					Vector3 the_FromPos = CIGameManager.Instance().mCellData[domo].mTransformPos;
					// New tiles start half a unit lower in y and tween up into their cell over 0.8
					// seconds.
					mGridObject.transform.GetChild(domo).position = new Vector3(the_FromPos.x,the_FromPos.y-0.5f,the_FromPos.z);
					iTween.Stop(mGridObject.transform.GetChild(domo).gameObject);
					iTween.MoveTo(mGridObject.transform.GetChild(domo).gameObject, iTween.Hash("position",the_FromPos, "time",0.8f));
				}
			}
			
		}
		// The closing sound marks the end of the shifting; resetAllCells then runs on the fully
		// shifted grid.
		CIUtilities.PlaySound(mRowClearSFX);
		resetAllCells();
	}
	
	/// <summary>
	/// Mirror of showPostSuperTileInversionAction for the fall toward lower indices. The walk steps
	/// by -mGridSize and uses the top diagonals, and refilled tiles start half a unit higher in y.
	/// </summary>
	IEnumerator showPostSuperTileConversionAction(){
		var scores = CIGameManager.Instance().getSuperTileBonusScores();
		int score = scores[0]+scores[1]+scores[2];
		if(score>0){
			CIGamePlayer.Instance().mTotalScore += score;
			if(scores[0]>0){
				animateGreenBonusForSuperTile(scores[0]);
				yield return new WaitForSeconds(1.4f);
			}
			if(scores[1]>0){
				animateGoldBonusForSuperTile(scores[1]);
				yield return new WaitForSeconds(1.4f);
			}
			if(scores[2]>0){
				animateSuperTileBonusForSuperTile(scores[2]);
				yield return new WaitForSeconds(1.4f);
			}
		}
		int preset_per_word = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["preset_per_word"]);
		bool use_preset = false;
		string presetWord=string.Empty;
		if((CIGamePlayer.Instance().mMoveCount+1)%preset_per_word==0){
			use_preset = true;
			presetWord = CIGameManager.Instance().getPresetForCurrentWord();
		}
		int the_GridSize = CIGameManager.Instance().mGridSize;
		int j=0;
		int blockersOnTop=0;
		int row = (CIGameManager.Instance().mPathStack[0].mPos)/the_GridSize;
		for(int i=0;i<CIGameManager.Instance().mPathStack.Count;i++){
			blockersOnTop=0;
			bool pathAvailable = true;
			if(row!=(CIGameManager.Instance().mPathStack[i].mPos)/the_GridSize){
				CIUtilities.PlaySound(mRowClearSFX);
				updateRow(row);
				row = (CIGameManager.Instance().mPathStack[i].mPos)/the_GridSize;
				yield return new WaitForSeconds(0.9f);
			}
			// Stops at the first row, because each step reads the cell mGridSize before j.
			for(j=CIGameManager.Instance().mPathStack[i].mPos;j>=(the_GridSize);j-=the_GridSize)
			{
				int destIndex = j-the_GridSize;
				List<Vector3> path = new List<Vector3>();
				path.Add(CIGameManager.Instance().mCellData[j].mTransformPos);
				if(CIGameManager.Instance().isEmptyTile(j-the_GridSize)){
					blockersOnTop++;
					continue;
				}
				else if(!CIGameManager.Instance().shouldPassthroughCell(j-the_GridSize)){
					int topLeft = CIGameEngine.Instance().getTopLeft(j,the_GridSize);
					int topRight = CIGameEngine.Instance().getTopRight(j,the_GridSize);
					if(topLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(topLeft)){
						destIndex = topLeft;
					}else if(topRight>=0 && CIGameManager.Instance().shouldPassthroughCell(topRight)){
						if(row==topRight/the_GridSize){
							if(CIGameManager.Instance().isSpecialTile(CIGameManager.Instance().mCellData[topRight].mType)){

							}
							CIGameManager.Instance().mCellData[topRight].mType = CICellType.eNormalTile;
						}
						destIndex = topRight;
					}
					else{//no need to check for inverted board. that is handled above.
						pathAvailable=false;
						break;
					}
				}
				// sourceIndex moves forward past skipped empty tiles, the reverse of the other
				// direction. From j 12 with cell 7 empty and cell 2 normal, sourceIndex is 7+5 =
				// 12.
				int sourceIndex = j + blockersOnTop*the_GridSize;
				if(destIndex != j-the_GridSize){
					// When the diagonal source belongs to the next selection, i is stepped back.
					if(CIGameManager.Instance().isPartOfNextSelection(i,destIndex))
						i = i>0 ? i-1 : i;
					// j is set one row past destIndex so the loop's decrement lands on destIndex.
					j=destIndex + the_GridSize;
				}
				CIGameManager.Instance().mCellData[sourceIndex].copyCell(CIGameManager.Instance().mCellData[destIndex]);
				path.Add(CIGameManager.Instance().mCellData[sourceIndex].mTransformPos);
				if(!CIGameManager.Instance().isVacantTile(sourceIndex))
				{
					Vector3 the_TmpPos = mGridObject.transform.GetChild(destIndex).position;
					mGridObject.transform.GetChild(sourceIndex).position = the_TmpPos;
					iTween.Stop(mGridObject.transform.GetChild(sourceIndex).gameObject);
					iTween.MoveTo(mGridObject.transform.GetChild(sourceIndex).gameObject, iTween.Hash("path", path.ToArray(), "time",0.8f));
				}
				blockersOnTop = 0;
			}
			// domo is the last vacant cell reached, shifted back over trailing empty tiles.
			int domo = j + blockersOnTop*the_GridSize;
			if(use_preset==true && presetWord.Length>i)
				CIGameManager.Instance().mCellData[domo].mChar = presetWord[i];
			else
				CIGameManager.Instance().setRandValToCell(domo);
			CIGameManager.Instance().mCellData[domo].mMove = 0;
			if(CIGameManager.Instance().mGameMode==CIGameMode.eTumble)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eTumbleVacantCell;
			else if(!pathAvailable)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eEmptyTile;
			else{
				if(CIGameManager.Instance().mSpecialTileConversions.Count>0 &&
					CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mSpecialTileConversions[0].mType)){
					CIGameManager.Instance().mCellData[domo].mType = CIGameManager.Instance().mSpecialTileConversions[0].mType;
					CIGameManager.Instance().mSpecialTileConversions.RemoveAt(0);
					CIUtilities.PlaySound(mIngredientIntroSFX);
				} 
				else
					CIGameManager.Instance().mCellData[domo].mType = CICellType.eNormalTile;
				if(!CIGameManager.Instance().isVacantTile(domo))
				{
					Vector3 the_FromPos = CIGameManager.Instance().mCellData[domo].mTransformPos;
					// Refilled tiles start half a unit higher in y and tween down into place.
					mGridObject.transform.GetChild(domo).position = new Vector3(the_FromPos.x,the_FromPos.y+0.5f,the_FromPos.z);
					iTween.Stop(mGridObject.transform.GetChild(domo).gameObject);
					iTween.MoveTo(mGridObject.transform.GetChild(domo).gameObject, iTween.Hash("position",the_FromPos, "time",0.8f));
				}
			}
			
		}
		CIUtilities.PlaySound(mRowClearSFX);
		resetAllCells();
	}

	/// <summary>
	/// Immediate form of the shift toward higher indices: no bonus scoring, no per-row updateRow
	/// calls, no waits, and a bottom-right source keeps its type.
	/// </summary>
	void showPostTileInversionAction(){
		int preset_per_word = System.Convert.ToInt16(CIGameEngine.Instance().mGameSettings["preset_per_word"]);
		bool use_preset = false;
		string presetWord=string.Empty;
		if((CIGamePlayer.Instance().mMoveCount+1)%preset_per_word==0){
			use_preset = true;
			presetWord = CIGameManager.Instance().getPresetForCurrentWord();
		}
		int the_GridSize = CIGameManager.Instance().mGridSize;
		int j=0;
		int blockersOnTop=0;
		for(int i=0;i<CIGameManager.Instance().mPathStack.Count;i++){
			blockersOnTop=0;
			bool pathAvailable = true;
			for(j=CIGameManager.Instance().mPathStack[i].mPos;j<(the_GridSize*(the_GridSize-1));j+=the_GridSize)
			{
				int destIndex = j+the_GridSize;
				List<Vector3> path = new List<Vector3>();
				path.Add(CIGameManager.Instance().mCellData[j].mTransformPos);
				if(CIGameManager.Instance().isEmptyTile(j+the_GridSize)){
					blockersOnTop++;
					continue;
				}
				else if(!CIGameManager.Instance().shouldPassthroughCell(j+the_GridSize)){
					int bottomLeft = CIGameEngine.Instance().getBottomLeft(j,the_GridSize);
					int bottomRight = CIGameEngine.Instance().getBottomRight(j,the_GridSize);
					if(bottomLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomLeft)){
						destIndex = bottomLeft;
					}else if(bottomRight>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomRight)){
						destIndex = bottomRight;
					}
					else{//no need to check for inverted board. that is handled above.
						pathAvailable=false;
						break;
					}
				}
				int sourceIndex = j - blockersOnTop * the_GridSize;
				if(destIndex != j+the_GridSize){
					j=destIndex - the_GridSize;
				}
				CIGameManager.Instance().mCellData[sourceIndex].copyCell(CIGameManager.Instance().mCellData[destIndex]);
				path.Add(CIGameManager.Instance().mCellData[sourceIndex].mTransformPos);
				if(!CIGameManager.Instance().isVacantTile(sourceIndex))
				{
					Vector3 the_TmpPos = mGridObject.transform.GetChild(destIndex).position;
					mGridObject.transform.GetChild(sourceIndex).position = the_TmpPos;
					iTween.Stop(mGridObject.transform.GetChild(sourceIndex).gameObject);
					iTween.MoveTo(mGridObject.transform.GetChild(sourceIndex).gameObject, iTween.Hash("path", path.ToArray(), "time",0.8f));
				}
				blockersOnTop = 0;
			}
			int domo = j - blockersOnTop*the_GridSize;
			if(use_preset==true && presetWord.Length>i)
				CIGameManager.Instance().mCellData[domo].mChar = presetWord[i];
			else
				CIGameManager.Instance().setRandValToCell(domo);
			
			CIGameManager.Instance().mCellData[domo].mMove = 0;
			if(CIGameManager.Instance().mGameMode==CIGameMode.eTumble)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eTumbleVacantCell;
			else if(!pathAvailable)
				CIGameManager.Instance().mCellData[domo].mType = CICellType.eEmptyTile;
			else{
				if(CIGameManager.Instance().mSpecialTileConversions.Count>0 &&
					CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mSpecialTileConversions[0].mType)){
					CIGameManager.Instance().mCellData[domo].mType = CIGameManager.Instance().mSpecialTileConversions[0].mType;
					CIGameManager.Instance().mSpecialTileConversions.RemoveAt(0);
					// Ingredient placement here plays mGreenTileSFX rather than the ingredient
					// intro sound used by the coroutines.
					CIUtilities.PlaySound(mGreenTileSFX);
				} 
				else
					CIGameManager.Instance().mCellData[domo].mType = CICellType.eNormalTile;
				if(!CIGameManager.Instance().isVacantTile(domo))
				{
					Vector3 the_FromPos = CIGameManager.Instance().mCellData[domo].mTransformPos;
					// The drop distance grows with the selection index. The refill for entry 0
					// starts 0.5 lower and entry 2 starts 1.5 lower, so later refills travel
					// further in the same 0.8 seconds.
					mGridObject.transform.GetChild(domo).position = new Vector3(the_FromPos.x,the_FromPos.y-(i+1)*0.5f,the_FromPos.z);
					iTween.MoveTo(mGridObject.transform.GetChild(domo).gameObject, iTween.Hash("position",the_FromPos, "time",0.8f));
				}
			}
			
		}
		resetAllCells();
	}
	

	/*
	 * The functions makes the tiles fall down or up.
	 * The +1 is used to shift the column to next so that
	 * the column fall doesnt go beyond a step.
	 */
	void doTileInversionAction(){
		// For each vacant cell j the rows on the far side are scanned, and each letter found is
		// swapped into j; the freed cell k then becomes the new j, so letters cascade one cell at
		// a time.
		int the_GridSize = CIGameManager.Instance().mGridSize;
		int j,k;
		bool inverted = CIGameManager.Instance().isInvertedBoard();
		if(inverted){
			// On an inverted board cells are visited from the last index back, and letters are
			// pulled from higher rows.
			for(int i=the_GridSize*the_GridSize-1;i>=0;i--)
			{
				j=i;
				int col=i;
				if(CIGameManager.Instance().isVacantTile(j)){
					// Scanning starts in the row after i: for mGridSize 5 and i 12 (row 2), l runs
					// 3 then 4.
					for(int l=i/the_GridSize+1; l<the_GridSize; l++)
					{
						k = (col%the_GridSize)+l*the_GridSize;
						// An empty tile is routed through a passable bottom diagonal; with none,
						// that row is skipped and the scan goes on.
						if(CIGameManager.Instance().isEmptyTile(k) ){
							int bottomLeft = CIGameEngine.Instance().getBottomLeft(k,the_GridSize);
							int bottomRight = CIGameEngine.Instance().getBottomRight(k,the_GridSize);
							if(bottomLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomLeft)){
								k=bottomLeft;
							}else if(bottomRight>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomRight)){
								k=bottomRight;
							}
							else{
								continue;
							}
						}
						else if(!CIGameManager.Instance().shouldPassthroughCell(k)){
							int topLeft = CIGameEngine.Instance().getTopLeft(k,the_GridSize);
							int topRight = CIGameEngine.Instance().getTopRight(k,the_GridSize);
							if(topLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(topLeft)){
								k=topLeft;
							}else if(topRight>=0 && CIGameManager.Instance().shouldPassthroughCell(topRight)){
								k=topRight;
							}
							else{
								break;
							}
						}
						// Following a diagonal moves the scan into the new column for the
						// remaining rows.
						if(k%the_GridSize!=col%the_GridSize)
							col=k%the_GridSize;
						// Only a cell showing a letter is moved, and only while j is still vacant.
						// The data are swapped through a fresh CICellData copy so neither cell is
						// overwritten before it is read.
						if(CIGameManager.Instance().shouldDrawLetter(k) && CIGameManager.Instance().isVacantTile(j)){
							var tmpA = CIGameManager.Instance().mCellData[k];
							var tmpColl = new CICellData();
							tmpColl.copyCell(tmpA);
							tmpColl.mPos = tmpA.mPos;
							var tmpB = CIGameManager.Instance().mCellData[j];
							CIGameManager.Instance().mCellData[k].copyCell(tmpB);
							CIGameManager.Instance().mCellData[j].copyCell(tmpColl);

							var a = CIGameManager.Instance().mCellData[k].mTransformPos;
							var b = CIGameManager.Instance().mCellData[j].mTransformPos;
							// The object at j is placed at k's position and tweened to j's, so the
							// letter is seen travelling from where it came from.
							mGridObject.transform.GetChild(j).position = a;
							iTween.Stop(mGridObject.transform.GetChild(j).gameObject);
							iTween.MoveTo(mGridObject.transform.GetChild(j).gameObject, iTween.Hash("position",b, "time",0.8f));
							// A diagonal step that stays in j's row undoes the loop's step, so the
							// same row index is scanned again in the new column.
							if((k/the_GridSize)==(j/the_GridSize)){
								l--;
							}
							// k now holds the vacant data, so it becomes the next cell to fill.
							j=k;
						}
					}
				}
				
			}

		}else{
			// Regular boards visit cells from index 0 upward and pull letters from lower rows.
			for(int i=0;i<the_GridSize*the_GridSize;i++)
			{
				j=i;
				int col=i;
				if(CIGameManager.Instance().isVacantTile(j)){
					// l starts at (i+1)/mGridSize - 1. For mGridSize 5, i 7 gives 0, so only row 0
					// is scanned, while i 9, the last column of row 1, gives 1 and the scan starts
					// in row 1.
					for(int l=(i+1)/the_GridSize-1; l>=0; l--)
					{
						k = (col%the_GridSize)+l*the_GridSize;
						// Here an empty tile is routed through a passable top diagonal, and a
						// blocker through a passable bottom diagonal.
						if(CIGameManager.Instance().isEmptyTile(k) ){
							int topLeft = CIGameEngine.Instance().getTopLeft(k,the_GridSize);
							int topRight = CIGameEngine.Instance().getTopRight(k,the_GridSize);
							if(topLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(topLeft)){
								k = topLeft;
							}else if(topRight>=0 && CIGameManager.Instance().shouldPassthroughCell(topRight)){
								k=topRight;
							}
							else{
								continue;
							}
						}
						else if(!CIGameManager.Instance().shouldPassthroughCell(k)){
							int bottomLeft = CIGameEngine.Instance().getBottomLeft(k,the_GridSize);
							int bottomRight = CIGameEngine.Instance().getBottomRight(k,the_GridSize);
							if(bottomLeft>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomLeft)){
								k = bottomLeft;
							}else if(bottomRight>=0 && CIGameManager.Instance().shouldPassthroughCell(bottomRight)){
								k=bottomRight;
							}
							else{
								break;
							}
						}
						if(k%the_GridSize!=col%the_GridSize)
							col=k%the_GridSize;
						if(CIGameManager.Instance().shouldDrawLetter(k) && CIGameManager.Instance().isVacantTile(j)){
							var tmpA = CIGameManager.Instance().mCellData[k];
							var tmpColl = new CICellData();
							tmpColl.copyCell(tmpA);
							tmpColl.mPos = tmpA.mPos;
							var tmpB = CIGameManager.Instance().mCellData[j];
							CIGameManager.Instance().mCellData[k].copyCell(tmpB);
							CIGameManager.Instance().mCellData[j].copyCell(tmpColl);

							var a = CIGameManager.Instance().mCellData[k].mTransformPos;
							var b = CIGameManager.Instance().mCellData[j].mTransformPos;
							mGridObject.transform.GetChild(j).position = a;
							iTween.Stop(mGridObject.transform.GetChild(j).gameObject);
							iTween.MoveTo(mGridObject.transform.GetChild(j).gameObject, iTween.Hash("position",b, "time",0.8f));
							if((k/the_GridSize)==(j/the_GridSize)){
								l++;
							}
							j=k;
						}
					}
				}
				
			}

		}
		// Leftover vacant cells are refilled before refreshAllCells redraws the grid.
		fillEmptyTiles();
		refreshAllCells();
	}

	/*
	 * Creates empty tiles where required to do the tile inversion.
	 * Following terminology is used
	 * 
	 * V- Vacant. represents a cell where just the alphabet was moved. Thru drag or click.
	 * E- Cell having Empty tile. Normally a empty cell. But just V indicates that the empty tiles abide to gravitational laws while 
	 * blank holes made due to empty cell is immovable.
	 * 
	 * the consequences are as follows
	 * Normal mode: when ever empty tiles are encountered in the final part of fall. complete fall is considered.
	 * 	i.e an empty cell 5 levels above is brought down to the des
	 * Tumble mode: Also the empty tile is considered tumble solid. meaning no holes are left behind.
	 * 	i.e when an empty tile is part of the destination the top empty tile fals into the hole

	 In all the below operations; except otherwise stated.
	 It is assumed that there is atleast one blank space.
	 Some traps to catch unwanted scenarios might be used.

	 */
	void fillEmptyTiles(){
		// Collects the vacant cells at the start of each column, counted from row 0 on a regular
		// board and from the last row on an inverted one. Empty tiles are passed over, and the
		// first cell that is neither empty nor vacant ends that column's scan.
		List<int> vindices = new List<int>();
		bool invert = CIGameManager.Instance().isInvertedBoard();
		int the_GridSize = CIGameManager.Instance().mGridSize;
		int id = 0;
		if(!invert){
			for(int j=0;j<the_GridSize;j++){
				for(int k=0;k<the_GridSize;k++){
					// id walks down column j: with mGridSize 5 and j 2 it visits 2, 7, 12, 17, 22.
					id = j+k*the_GridSize;
					if(CIGameManager.Instance().isEmptyTile(id)){
						continue;
					}
					if(CIGameManager.Instance().isVacantTile(id))//VE Configyration
						vindices.Add(id);
					else //EE or EV configuration so break the loop. this is definetly the last conflict. 
						break;
				}
			}
		}	
		else{
			for(int j=0;j<the_GridSize;j++){
				for(int k=the_GridSize-1;k>=0;k--){
					id = j+k*the_GridSize;
					if(CIGameManager.Instance().isEmptyTile(id)){
						continue;
					}
					if(CIGameManager.Instance().isVacantTile(id))//VE Configyration
						vindices.Add(id);
					else //EE or EV configuration so break the loop. this is definetly the last conflict. 
						break;
				}
			}
		}
		// In Tumble mode the collected cells stay vacant; otherwise each gets a random letter and
		// the normal type.
		if(CIGameManager.Instance().mGameMode!=CIGameMode.eTumble){
			for(int i=0;i<vindices.Count;i++)
			{
				CIGameManager.Instance().setRandValToCell(vindices[i]);
				CIGameManager.Instance().mCellData[vindices[i]].mType = CICellType.eNormalTile;
				var tostrpos = CIGameManager.Instance().mCellData[vindices[i]].mTransformPos;
				var frompos = tostrpos;
				// The new tile starts half a unit offset in y, above its cell on a regular board
				// and below it on an inverted one, and tweens in over 0.8 seconds.
				if(!invert)
					frompos.y+=0.5f;
				else
					frompos.y-=0.5f;

				mGridObject.transform.GetChild(vindices[i]).position = frompos;
				iTween.Stop(mGridObject.transform.GetChild(vindices[i]).gameObject);
				iTween.MoveTo(mGridObject.transform.GetChild(vindices[i]).gameObject, iTween.Hash("position",tostrpos, "time",0.8f));
			}
		}

	}
}
