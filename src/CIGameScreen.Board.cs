using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.NGUI;
using Zalretra.GameEngine;
using Zalretra.GamePlayer;
using Zalretra.DictionaryAPI;
using Zalretra.GameManager;
using PathologicalGames;

public partial class CIGameScreen : MonoBehaviour,AlertBackgroundSpriteProvider {
	
    //Functions
	
	private void updateAngleOfInversion(float inAngle) {
		
		// iTween ValueTo calls this on every update with the interpolated z angle, and the same
		// rotation goes to children 2, 11, 5 and 13 of every cell and to the power-up, hint,
		// score, target, move, gift, time and word HUD objects, so all of them turn together.
		Vector3 the_rotToVect = new Vector3(0, 0, inAngle);
		
		foreach (Transform the_GridTrans in mGridObject.transform) {
			the_GridTrans.GetChild(2).localEulerAngles = the_rotToVect;
			the_GridTrans.GetChild(11).localEulerAngles = the_rotToVect;
			the_GridTrans.GetChild(5).localEulerAngles = the_rotToVect;
            the_GridTrans.GetChild(13).localEulerAngles = the_rotToVect;
		}
		
		mPowerUp1Object.transform.localEulerAngles = the_rotToVect;
		mPowerUp2Object.transform.localEulerAngles = the_rotToVect;
		mPowerUp3Object.transform.localEulerAngles = the_rotToVect;
		mPowerUp4Object.transform.localEulerAngles = the_rotToVect;
		mHintPowerUpObject.transform.localEulerAngles = the_rotToVect;
		// The hint texture is disabled and then re-enabled right after its rotation changes, which
		// leaves it enabled.
		mHintPowerUpObject.GetComponent<UITexture>().enabled = false;
		mHintPowerUpObject.GetComponent<UITexture>().enabled = true;
		mPauseObject.transform.localEulerAngles = the_rotToVect;
		
		mGreenHint.transform.localEulerAngles = the_rotToVect;
		mGoldHint.transform.localEulerAngles = the_rotToVect;
		mScoreContainer.transform.localEulerAngles = the_rotToVect;
		mTargetContainer.transform.localEulerAngles = the_rotToVect;
        mMoveObject.transform.localEulerAngles = the_rotToVect;
        mGiftMovesContainer.transform.localEulerAngles = the_rotToVect;
		mGiftTimeContainer.transform.localEulerAngles = the_rotToVect;
		mTimeRotationContainer.transform.localEulerAngles = the_rotToVect;
		mWordObject.transform.localEulerAngles = the_rotToVect;
		mWordScoreObject.transform.localEulerAngles = the_rotToVect;
	}
	
	// cache the initial grid. 
	private void saveGridCellPositions() {
		// Stores each grid child's world position in the mCellData entry at the same index, so
		// mCellData needs at least as many entries as the grid has children. loadAnimForGrid calls
		// this right after UIGrid.Reposition, so the stored positions are the final layout
		// positions that its drop-in tweens aim for.
		int the_index = 0;
		foreach(Transform the_GridTrans in mGridObject.transform) {
			CIGameManager.Instance().mCellData[the_index].mTransformPos = the_GridTrans.position;
			the_index += 1;
		}
	}
	
	private void completeAngleOfInversion() {
		// This is the iTween oncomplete target of the angle tween started in
		// saveoldTrasPositionsForAnim. It clears mIsRotating and releases the animating flag that
		// the tween set, once the rotation has finished.
		this.mIsRotating = false;
		
		int the_index = 0;
		foreach (Transform the_GridTrans in mGridObject.transform) {
			// Only cells that draw a letter get the punch; empty and hidden cells are skipped, but
			// the index still advances so that it stays aligned with the grid children.
			if(CIGameManager.Instance().shouldDrawLetter(the_index)){
				iTween.PunchScale(the_GridTrans.GetChild(2).gameObject,
					iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
			}
			
			the_index += 1;
		}
		doTileInversionAction();
		// mRotated flips once for each completed tween, so it tracks whether the board is
		// currently shown inverted relative to its starting state.
		mRotated = !mRotated;
		CIUtilities.PlaySound(mStar3SFX);
		CIGamePlayer.Instance().setAnimating(false);
	}
	
	private void saveoldTrasPositionsForAnim() {
		// Only Portrait and PortraitUpsideDown are acted on, so face-up, face-down and landscape
		// readings leave the board as it is.
		if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown ||
			Input.deviceOrientation == DeviceOrientation.Portrait) {
			
			if(CIGameManager.Instance().mCurrentOrientation != Input.deviceOrientation) {
				// The stored orientation is updated before the angles are compared, so repeated
				// readings of the same orientation start no new tween.
				CIGameManager.Instance().mCurrentOrientation = Input.deviceOrientation;
				
				float the_newAngle = CIGameManager.Instance().getAngleOfInversion();
				
				// Cell 0's letter sprite (child 2) serves as the reference angle for the whole
				// board, because updateAngleOfInversion always sets every cell to the same value;
				// when it already matches the target, no tween starts and the animating flag stays
				// clear.
				if(the_newAngle != mGridObject.transform.GetChild(0).GetChild(2).localEulerAngles.z) {
					mIsRotating = true;
					CIGamePlayer.Instance().setAnimating(true);
					iTween.ValueTo(gameObject, 
						iTween.Hash ("from", mGridObject.transform.GetChild(0).GetChild (2).localEulerAngles.z, 
							"to", the_newAngle,
							"time", 0.5,
							"onUpdate", "updateAngleOfInversion",
							"oncomplete", "completeAngleOfInversion",
							"oncompletetarget", gameObject
						));
				}
			}
		}
	}
	
	
	public void resetSelection() {
		
		// Ignored while paused or animating. A non-empty path is cleared through the same routine
		// as a rejected word, which rebuilds the sprites, resets the selection data and resumes
		// the timer.
		if(IsGamePaused() || CIGamePlayer.Instance().isAnimating()) return;
		
		// make sure we have a selection.
		if(CIGameManager.Instance().mPathStack.Count > 0) {
			postInvalidWordSubmitAction();
		}
	}
	
	private void startNigthEffects() {
		// Any effect already showing is stopped first; a nonzero mIsShowingEffect is treated as
		// "an effect is running".
		CIWeatherEffectsManager the_WeatherControllerObject = gameObject.GetComponent<CIWeatherEffectsManager>();
		if(the_WeatherControllerObject.mIsShowingEffect != 0) {
			the_WeatherControllerObject.stopEffect(the_WeatherControllerObject.mIsShowingEffect);
		}
		UIWidget the_bkgWidget = mBackground.GetComponent<UIWidget>();
		// The red channel stands for the background's brightness, since updateBackground writes
		// the same value to r, g and b. After jumpAnimForGrid dims the background to 120, red is
		// 120/255 ≈ 0.47 < 0.5 and night stars start; at full brightness 255 a random effect is
		// chosen instead.
		if(the_bkgWidget.color.r < 0.5) {
			the_WeatherControllerObject.startEffect(CIWeatherEffectsManager.CIWeatherEffects.eNightStars);
		} else {
			the_WeatherControllerObject.startARandomEffect();
		}
	}
	
	
	private void changeBackgroundSpriteForSeason() {
		UISprite the_bkgSprite = mBackground.GetComponent<UISprite>();
		string bkgSprite = CIUtilities.Instance().getBackgroundSpriteForSeason();
		// Nothing happens when the season's sprite is already shown. Otherwise the new sprite
		// fades in from grey 100 to 255 over 0.5 s through updateBackground.
		if(!the_bkgSprite.spriteName.Equals(bkgSprite)) {
			the_bkgSprite.spriteName = bkgSprite;
			UIWidget the_bkgWidget = mBackground.GetComponent<UIWidget>();
			the_bkgWidget.color = new Color(100/255f, 100/255f, 100/255f, 1);
			// iTween.Stop halts every iTween on this GameObject, including an angle-of-inversion
			// tween that may be running on it.
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, 
				iTween.Hash ("from", 100, 
					"to", 255,
					"time", 0.5,
					"onUpdate", "updateBackground"
				));
		}
	}
	
	public void changeBackground() {
	}
	
	private void updateBackground(int inValue) {
		UIWidget the_bkgWidget = mBackground.GetComponent<UIWidget>();
		// inValue is a grey level from 0 to 255, applied equally to red, green and blue with full
		// alpha; for example, 100 gives about 0.39 on each channel.
		the_bkgWidget.color = new Color(inValue/255f, inValue/255f, inValue/255f, 1);
	}
	
	private void resetAllCells() {
		// Rebuilds every cell's visuals from CIGameManager's data in grid order. Across the loop
		// it gathers three flags that decide, after every cell has been seen, whether the ticking
		// sound restarts or stops and whether the device vibrates. It ends by placing the column
		// direction markers.
		int the_index = 0;
		bool shouldPlayTimeTileSFX = false;
		bool playMoveTileVibrate = false;
		// This starts true and is cleared as soon as any move tile has fewer than 3 moves. The
		// repeating tick is cancelled only when no such low tile exists and no tick was started on
		// this pass.
		bool playMoveOutToZeroVibrate = true;
		foreach(Transform the_GridTrans in mGridObject.transform) {
			// Every super-tile outline (child 7) is hidden here; refreshAllCells turns the
			// relevant ones back on after this reset.
			mGridObject.transform.GetChild(the_index).GetChild(7).gameObject.SetActive(false);
			UISprite the_BkgSprite = the_GridTrans.GetChild(0).gameObject.GetComponent<UISprite>();
			UIGridButton the_gridButton = the_GridTrans.GetChild(0).gameObject.GetComponent<UIGridButton>();
			the_BkgSprite.spriteName = CIGameManager.Instance().getGraphicsForCell(the_index);
			
			// we need to reset the gridbutton's normal and pressed sprites, as they are same when the user selects (clicks on) a cell,
			// and the gridbutton keeps went pressed attribute to true. This happens when the se clicks the button for very large duration.
			// so restting the sprites here.
			the_gridButton.normalSprite = the_BkgSprite.spriteName;
			the_gridButton.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(the_index);
			
			// tag that cell with index. 
			the_gridButton.index = the_index;
			
			UISprite the_LetterSprite = the_GridTrans.GetChild(2).gameObject.GetComponent<UISprite>();
			if(!CIGameManager.Instance().shouldDrawLetter(the_index)) {
				// A hidden letter only has its alpha set to 0; its sprite name keeps whatever it
				// held before.
				the_LetterSprite.alpha = 0;
			} else {
				the_LetterSprite.alpha = CIGameManager.Instance().getLetterAlphaForCell(the_index);
				the_LetterSprite.spriteName = CIGameManager.Instance().getCharecterAtIndex(the_index).ToLowerInvariant();
			}
			// if those cells respond to touch, then enable them, 
			if(CIGameManager.Instance().mCellData[the_index].mType == CICellType.eNoTile || CIGameManager.Instance().mCellData[the_index].mType == CICellType.eHiddenBlocker) {
				// No-tile and hidden-blocker cells lose their whole button object, so they neither
				// draw a background nor receive touches.
				the_gridButton.gameObject.SetActive(false);
			} else {
				the_gridButton.gameObject.SetActive(true);
			}
		
			UISprite the_TimeTileSprite = the_GridTrans.GetChild(3).gameObject.GetComponent<UISprite>();
			if(CIGameManager.Instance().mCellData[the_index].mType == CICellType.eTimedTile) {
				the_TimeTileSprite.gameObject.SetActive(true);
			} else {
				the_TimeTileSprite.gameObject.SetActive(false);
			}
			
			GameObject the_ParticleObj = the_GridTrans.GetChild(4).gameObject;
			the_ParticleObj.SetActive(false);
			
			// The scale and rotation are reset on every pass so that a cell whose glaze has gone
			// returns to full size; the glaze branch below then shrinks glazed cells to 0.8.
			the_gridButton.gameObject.transform.localScale = Vector3.one;
			the_TimeTileSprite.gameObject.transform.localScale = Vector3.one;
			the_gridButton.gameObject.transform.localRotation = Quaternion.identity;
			
			UISprite the_GlazeSprite = the_GridTrans.GetChild (6).gameObject.GetComponent<UISprite>();
			if (CIGameManager.Instance().hasGlazeForCell (the_index))
			{
				the_GlazeSprite.gameObject.SetActive (true);
				the_GlazeSprite.spriteName = CIGameManager.Instance().getGraphicsForCellType(CIGameManager.Instance ().mCellData[the_index].mGlazeType);
				Vector3 the_scaleFactor = new Vector3 (0.8f, 0.8f, 1);
				the_gridButton.gameObject.transform.localScale = the_scaleFactor;
				the_TimeTileSprite.gameObject.transform.localScale = the_scaleFactor;
			} else
			{
				the_GlazeSprite.gameObject.SetActive (false);
			}
			
			UIWidget the_cellWidget = the_GridTrans.GetChild (6).gameObject.GetComponent<UIWidget>();
			UIWidget the_gridButtonWidget = the_GridTrans.GetChild(0).gameObject.GetComponent<UIWidget>();
			// In NGUI the higher depth draws on top: normal cells draw the button (17) over the
			// glaze layer (15), and pass-through cells swap the two depths so the glaze draws over
			// the button.
			if (!CIGameManager.Instance().shouldPassthroughCell(the_index)) { 
				(the_cellWidget.depth) = 15;
				(the_gridButtonWidget.depth) = 17;
			} else {
				the_cellWidget.depth = 17;
				the_gridButtonWidget.depth = 15;
			}
			
			UILabel the_MoveCountLabel = the_GridTrans.GetChild(11).gameObject.GetComponent<UILabel>();
			if (CIGameManager.Instance ().mCellData [the_index].mMove > 0) {
				
				bool animatePunch = false;
				// A punch is wanted only when the displayed count differs from the stored one; for
				// example, label "2" with mMove 1 gives a punch and the new text "1".
				if(!the_MoveCountLabel.text.Equals(CIGameManager.Instance().mCellData[the_index].mMove.ToString())) {
					animatePunch = true;
				}
				
				// During a move-tile blast, a cell at 1 move is shown as "0". The first refresh
				// that turns it to "0" vibrates and punches, and later refreshes that already show
				// "0" do neither.
				if(CIGamePlayer.Instance().mMoveTileBlast && CIGameManager.Instance().mCellData[the_index].mMove == 1) {
					if(the_MoveCountLabel.text.Equals("0")) {
						animatePunch = false;
					} else {
						playMoveTileVibrate = true;
						animatePunch = true;
					}
					the_MoveCountLabel.text = "0";
				} else {
					the_MoveCountLabel.text = CIGameManager.Instance ().mCellData [the_index].mMove.ToString ();
				}
				
				if(CIGameManager.Instance().mCellData[the_index].mMove < 3) {
					playMoveOutToZeroVibrate = false;
				}
				
				the_MoveCountLabel.gameObject.SetActive (true);
				the_GridTrans.GetChild(11).localScale = Vector3.one;
				// The animations run only while the player still has moves left; otherwise only
				// the tier sprite is updated, without any motion.
				if (animatePunch && (CIGamePlayer.Instance().mMoveCount > 0)) {
					UISprite the_MoveSprite = the_GridTrans.GetChild(11).GetChild(0).gameObject.GetComponent<UISprite>();
					string the_moveCountSprite = getMoveCountSprite(CIGameManager.Instance().mCellData[the_index].mMove);
					// When the tier sprite changes, for example from 5 to 4 moves (move_tile_3 to
					// move_tile_2) the counter grows from zero over 0.6 s. From 3 to 2 moves
					// (move_tile_2 to move_tile_1) the label is "2", so a ping-pong punch loops
					// instead.
					if(!the_moveCountSprite.Equals(the_MoveSprite.spriteName)) {
						the_MoveSprite.spriteName = the_moveCountSprite;
						if(the_MoveCountLabel.text.Equals("1") || the_MoveCountLabel.text.Equals("2")) {
							iTween.PunchScale(the_GridTrans.GetChild(11).gameObject,
								iTween.Hash("x", 0.4, "y", 0.4, "time", 1.4, "looptype", "pingPong"));
						} else {
							the_GridTrans.GetChild(11).localScale = Vector3.zero;
							iTween.ScaleTo(the_GridTrans.GetChild(11).gameObject,
								iTween.Hash ("x",1, "y", 1, "time",0.6, "easetype", iTween.EaseType.linear));
						}
					} else if (the_MoveCountLabel.text.Equals("0")) {
						// A "0" counter may still carry the looping pulse from 1 or 2 moves, so
						// its tweens are stopped before the single punch.
						iTween.Stop(the_GridTrans.GetChild(11).gameObject);
						iTween.PunchScale(the_GridTrans.GetChild(11).gameObject,
							iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
						
					} else if (the_MoveCountLabel.text.Equals("1") || the_MoveCountLabel.text.Equals("2")) {
							iTween.PunchScale(the_GridTrans.GetChild(11).gameObject,
								iTween.Hash("x", 0.4, "y", 0.4, "time", 1.4, "looptype", "pingPong"));
					} else {
						iTween.PunchScale(the_GridTrans.GetChild(11).gameObject,
							iTween.Hash("x", 0.4, "y", 0.4, "time", 0.8));
					}
					// Any animated cell with fewer than 3 moves is enough to start the ticking
					// sound after the loop.
					if(!shouldPlayTimeTileSFX && CIGameManager.Instance().mCellData[the_index].mMove < 3) {
						shouldPlayTimeTileSFX = true;
					}
				} else if (animatePunch) {
					UISprite the_MoveSprite = the_GridTrans.GetChild(11).GetChild(0).gameObject.GetComponent<UISprite>();
					string the_moveCountSprite = getMoveCountSprite(CIGameManager.Instance().mCellData[the_index].mMove);
					the_MoveSprite.spriteName = the_moveCountSprite;
				}
			} else {
				the_MoveCountLabel.gameObject.SetActive (false);
			}
			
			// Children 8 and 12 are hidden on every pass; enableBoardDirections re-shows child 12
			// where it applies.
			the_GridTrans.GetChild (8).gameObject.SetActive (false);
			
			the_GridTrans.GetChild (12).gameObject.SetActive (false);
			if (CIGameManager.Instance ().mCellData [the_index].mType == CICellType.eCyclerTile) {
				the_GridTrans.GetChild (13).gameObject.SetActive (true);
			} else {
				the_GridTrans.GetChild (13).gameObject.SetActive (false);
			}
			
			the_index++;
		}
		
		if(shouldPlayTimeTileSFX) {
			// The tick plays once right away and then every 2.8 s. CancelInvoke comes first so
			// that repeated refreshes never stack several repeating ticks.
			CIUtilities.PlaySound(mTimeTileSFX);
			CancelInvoke("playTimeTileSFX");
			InvokeRepeating("playTimeTileSFX", 2.8f, 2.8f);
		} else if(playMoveOutToZeroVibrate) {
			CancelInvoke("playTimeTileSFX");
		}
		if(playMoveTileVibrate) {
			CIUtilities.vibrateDevice();
		}
		
		enableBoardDirections();
	}
	
	void enableBoardDirections() {
		// Only levels with an ingredient tile get markers. Each column i is scanned from the
		// highest row index upward, and the marker is shown only on the first visible tile found.
		// For gridSize 7 and column 2 the positions checked are 44, 37, 30, and so on down to 2;
		// if 44 is hidden and 37 is visible, only 37 gets a marker.
		if(CIGameManager.Instance().hasIngredientTile()) {
			int gridSize = CIGameManager.Instance().mGridSize;
			int pos = 0;
			for(int i = 0; i < gridSize; i++) {
				for(int j = gridSize -1; j >= 0; j--) {
					pos = gridSize * j+ i;
					if(CIGameManager.Instance().isVisibleTile(pos)) {
						mGridObject.transform.GetChild(pos).GetChild(12).gameObject.SetActive(true);
						break;
					}
				}
			}
		}
	}
	
	void playTimeTileSFX() {
		// The repeating invoke stops itself once the game is over; while the game screen object is
		// inactive, it keeps running but stays silent.
		if(CIGamePlayer.Instance().mGameOver) {
			CancelInvoke("playTimeTileSFX");
		} else if(mGameScreen.activeSelf){
			CIUtilities.PlaySound(mTimeTileSFX);
		}
	}
	
	string getMoveCountSprite(int inMoves) {
		// Sprite tiers: 5 or more moves gives move_tile_3, 3–4 gives move_tile_2, and anything
		// lower, including 0 or negative counts, falls through to move_tile_1.
		string the_moveCountSprite = "move_tile_1";
		if (inMoves >= 5) {
			the_moveCountSprite = "move_tile_3";
		} else if (inMoves >= 3) {
			the_moveCountSprite = "move_tile_2";
		}
		return the_moveCountSprite;
	}
	
	public void resetBoardTrans() {
		// Snaps the cells back to the grid layout and undoes the scale and rotation left by
		// earlier punches, resets the power-up depths to 15, and then rebuilds every cell.
		mGridObject.GetComponent<UIGrid>().Reposition();
		foreach(Transform the_GridTrans in mGridObject.transform) {
			GameObject the_ButtonObj = the_GridTrans.GetChild(0).gameObject;
			the_ButtonObj.gameObject.transform.localScale = Vector3.one;
			the_ButtonObj.gameObject.transform.localRotation = Quaternion.identity;
			the_GridTrans.localScale = Vector3.one;
			the_GridTrans.localRotation = Quaternion.identity;
		}
		
		mPowerUp1Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(15);
		mHintPowerUpObject.GetComponent<PowerupButton>().changePowerupComponentsDepth(15);
		mPowerUp2Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(15);
		mPowerUp3Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(15);
		mPowerUp4Object.GetComponent<PowerupButton>().changePowerupComponentsDepth(15);
		
		refreshAllCells();
	}
	
	public void refreshAllCells () {
		
		int the_index = 0;
		UIButton the_Button = null;
		
		// reset all.
		resetAllCells();
		
		// Iterate the path and set interaction for your cells. 
		for(the_index = 0; the_index < CIGameManager.Instance().mPathStack.Count; the_index++) {
			int the_value = CIGameManager.Instance().mPathStack[the_index].mPos;
			the_Button = mGridObject.transform.GetChild(the_value).GetChild(0).gameObject.GetComponent<UIButton>();
			// Swapping the normal and pressed sprites makes each cell on the current path look
			// held down, and lets it show the plain sprite while it is being pressed.
			the_Button.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(the_value);
			the_Button.pressedSprite = CIGameManager.Instance().getGraphicsForCell(the_value);
		}
		
		int the_ComboFactor = CIGameManager.Instance().getSuperTileCountInSelection();
		// Highlights appear only when the selection holds at least one super tile and the last
		// dictionary check (mIsLegal, set in onSubmitClick) passed. One super tile outlines the
		// rows of the selection; two or more outline both rows and columns.
		if(the_ComboFactor > 0 && CIGameManager.Instance().mIsLegal == true) {
			// highlight all that are allowed. 
			List<int> the_SuperPosList = null;
			// if we have more than 1 combo factor, then we break accentuate columns as well. 
			if(the_ComboFactor > 1) {
				the_SuperPosList = CIGameManager.Instance().getAllCellsofRowsAndColumnFromCurrentSelection();
			} else {
				the_SuperPosList = CIGameManager.Instance().getAllCellsofRowsFromCurrentSelection();
			}
			for(the_index = 0; the_index < the_SuperPosList.Count; the_index++) {
				UISprite the_OutlineSprite = mGridObject.transform.GetChild(the_SuperPosList[the_index]).GetChild(7).GetComponent<UISprite>();
				the_OutlineSprite.spriteName = "super_cell_outline";
				the_OutlineSprite.gameObject.SetActive(true);
			}
		}
	}
	
	IEnumerator loadAnimForGrid() {
		// A coroutine that drops the board in at level start. The target positions are recorded
		// first, each visible cell is then offset by 1.5 world units and tweened back in a
		// staggered order, and finally the top bar, tutorial or target panel is started, with
		// gameLoaded scheduled last.
		yield return new WaitForSeconds(0.5f);
		
		int the_GridSize = CIGameManager.Instance().mGridSize;
		
		// reset grid first.
		mGridObject.GetComponent<UIGrid>().Reposition();
		
		int the_endPos = the_GridSize * the_GridSize - 1;
		
		saveGridCellPositions();
		bool isInvertedFill = CIGameManager.Instance().isInvertedBoard();
		// The foreach is only a counter here: the_endPos walks from the last cell down to 0, and
		// the child at that index is the one moved. Letter and ingredient cells start 1.5 units
		// above their slot, or below it on an inverted board.
		foreach(Transform the_GridTrans in mGridObject.transform) {
			// move them one unit up the ladder. 
			if(CIGameManager.Instance().shouldDrawLetter(CIGameManager.Instance().mCellData[the_endPos].mPos) == true || CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mCellData[the_endPos].mType)) {
				Vector3 the_fromPos = CIGameManager.Instance().mCellData[the_endPos].mTransformPos;
				if(isInvertedFill) {
					mGridObject.transform.GetChild(the_endPos).position = new Vector3(the_fromPos.x, the_fromPos.y - 1.5f, the_fromPos.z);
				} else {
					mGridObject.transform.GetChild(the_endPos).position = new Vector3(the_fromPos.x, the_fromPos.y+1.5f, the_fromPos.z);
				}
			}
			the_endPos -= 1;
		}
		
		// make the mGridwidget visible, so that the cells with alpha 0 are invisible. 
		UIWidget the_gridWidget = mGridWidget.GetComponent<UIWidget>();
		the_gridWidget.alpha = 1;
		
		CIUtilities.PlaySound(mInitialGridAnimSFX);
		// The fill runs from the last row up to row 0, left to right within each row. On an
		// inverted board the index is mirrored; for size 7, the first index 42 becomes 49 − 42 − 1
		// = 6.
		for(int i = the_GridSize-1; i >= 0; i--) {
			for(int j = 0; j < the_GridSize; j++) {
				int the_index = the_GridSize * i + j;
				
				if(isInvertedFill) {
					the_index = the_GridSize *the_GridSize - the_index - 1;
				}
				
				if(CIGameManager.Instance().shouldDrawLetter(CIGameManager.Instance().mCellData[the_index].mPos) == true || CIGameManager.Instance().isIngredientTile(CIGameManager.Instance().mCellData[the_index].mType)) {
					
					// update the new position after the grid has been refreshed.
					Vector3 the_fromPos = 
						CIGameManager.Instance().mCellData[the_index].mTransformPos;
					
					// convert the world position to local. 
					the_fromPos = mGridObject.transform.InverseTransformPoint(the_fromPos);
					
					TweenPosition.Begin(mGridObject.transform.GetChild(the_index).gameObject, 
						0.3f, the_fromPos).method = UITweener.Method.BounceIn;
					
					if(CIGameManager.Instance().hasGlazeForCell(CIGameManager.Instance().mCellData[the_index].mPos)) {
						//Cell is a Glaze
						UISprite glaze_anim_sprite = mGridObject.transform.GetChild (CIGameManager.Instance ().mCellData[the_index].mPos).GetChild (6).gameObject.GetComponent<UISprite>();
						glaze_anim_sprite.transform.localScale = Vector3.zero;
						iTween.ScaleTo(glaze_anim_sprite.gameObject, 
							iTween.Hash("x", 1
							, "y", 1
							, "time", 0.6
							, "delay", 0.2
							, "easetype", iTween.EaseType.linear));
					}
					
					// Only cells that actually animate wait the 0.025 s stagger, so empty cells
					// add no delay.
					yield return new WaitForSeconds (0.025f);
				}
			}
		}
		
		// wait for the reposition to complete. 
		yield return new WaitForSeconds(0.5f);
		// The second Reposition runs after every 0.3 s tween has had time to finish, snapping each
		// cell exactly onto its layout slot.
		mGridObject.GetComponent<UIGrid>().Reposition();
		
		loadAnimForTopBar();
		
		// coach mark please. 
		if(CITutorialController.Instance().hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel)) {
			invokeTutorial();
			Invoke("gameLoaded", 1);
			//logic For glazed tiles
			Dictionary<string, System.Object> the_levelDetail = (Dictionary<string, System.Object>)CIGameEngine.Instance ().mLevelDetails ["level_" + CIGamePlayer.Instance ().mCurrentLevel];
			if(the_levelDetail.ContainsKey("grid_glaze_layout"))
			{
				CIGamePlayer.Instance().hasGlazeInTiles((List<System.Object>)the_levelDetail["grid_glaze_layout"]);
			}	
		} else {
			// Without a tutorial, the target text panel is shown and gameLoaded waits 2.4 s,
			// compared with 1 s after a tutorial.
			mDropPanelState = CIDropPanelState.eBegin;
			showPanelAnimationWithText(CIGamePlayer.Instance().getInGameTargetText());
			Invoke("gameLoaded", 2.4f);
		}
	}
	
	IEnumerator jumpAnimForGrid () {
		// A level-up coroutine. The background dims from 255 to 120 over 0.8 s, the music stops,
		// the racing friend is hidden, and then every real tile is punched in row order with a
		// 0.01 s stagger before the level-up text appears.
		iTween.ValueTo(gameObject, 
			iTween.Hash ("from", 255,
				"to", 120,
				"time", 0.8,
				"onUpdate", "updateBackground"
			));
		
		// wait for the column rising alert to disappear.
		yield return new WaitForSeconds(0.8f);
		CIMainController.Instance().playGameMusic(false);
		mRacingFriend.GetComponent<CompetitiveFriend>().enableDisplay(false);
		CIUtilities.PlaySound(mInitialGridAnimSFX);
		
		bool isInvertedFill = CIGameManager.Instance().isInvertedBoard();
		int the_GridSize = CIGameManager.Instance().mGridSize;
		for(int i = 0; i < the_GridSize; i++) {
			for(int j = 0; j < the_GridSize; j++) {
				int the_index = the_GridSize * i + j;
				
				if(isInvertedFill) {
					the_index = the_GridSize *the_GridSize - the_index - 1;
				}
				
				// No-tile and hidden-blocker cells are skipped, so they neither punch nor add to
				// the stagger.
				if(CIGameManager.Instance().mCellData[the_index].mType != CICellType.eNoTile && CIGameManager.Instance().mCellData[the_index].mType != CICellType.eHiddenBlocker) {
					iTween.PunchScale(mGridObject.transform.GetChild(the_index).gameObject, 
						iTween.Hash("x", 0.3, "y", 0.3, "time", 1.4, "easeType", iTween.EaseType.spring));
					yield return new WaitForSeconds (0.01f);
				}
			}
		}
		
		// wait for the reposition to complete. 
		yield return new WaitForSeconds(0.6f);
		
		showLevelUpText ();

	}
	
	private void gameLoaded() {
		// When setTilesFromBoosters reports that booster tiles were placed, postGameLoaded is
		// delayed by 0.8 s; otherwise it runs at once.
		isAlreadyInitialised = false;
		if(!setTilesFromBoosters()) {
			postGameLoaded();
		} else {
			Invoke("postGameLoaded", 0.8f);
		}
	}
	
	bool displayChallenge()
	{
		bool result = false;
		result = CIGamePlayer.Instance().canShowGameInChallenges();
		return result;
	}
	
	private void postGameLoaded() {
		CIMainController.Instance().levelMapMusic(false);
		CIMainController.Instance().playGameMusic(true);
		
		// resume the time timer and enable user interactions. 
		resumeTime();
		
		// Input is unblocked only here, after loading: the animating and paused flags are cleared
		// once the timer has resumed.
		CIGamePlayer.Instance().setAnimating(false);
		CIGamePlayer.Instance().mGamePaused = false;

        BoosterOfferIAPDialog.SharedInstance().setOfferLocation(OfferLocation.kOfferLocationGameScreen);
        BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
		
		// check if the offer timer time has expired. 
		bool active = false;
		// getOfferRemainingTime sets active through the ref argument. When the offer is active,
		// the combo pack grows from zero scale over 0.8 s; when it is not, the pack is hidden.
		BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref active);

		if (active) {
			Vector3 targetScale = new Vector3(0, 0, 0);
			mCombopackObject.transform.localScale = targetScale;
			iTween.ScaleTo(mCombopackObject, iTween.Hash("x", 1, "y", 1, "time", 0.8));
		} 

		mCombopackObject.SetActive(active);

		CIHintFinderController.Instance().findASimpleHint();
		invokePowerupUsageHint();
		mRacingFriend.GetComponent<CompetitiveFriend>().enableDisplay(displayChallenge());
	}
	
	public void onPauseGame() {
		// disallow if its being animated.
		if(CIGamePlayer.Instance().isAnimating() || CIGamePlayer.Instance().mGameOver) return;
		
		if(CITutorialController.Instance().isShowingTutorial()) {
			CITutorialController.Instance().hideTutorial();
		}
		CIUtilities.PlaySound(mClickSound);
		levelPause();
		if(IsGamePaused()) {
			unPauseGame();
		}
	}
	
	public void onSubmitClick() {
		
		if(IsGamePaused() || CIGamePlayer.Instance().isAnimating()) return;
		
		iTween.Stop(mWordObject);
		// The animating flag is raised before the dictionary check, so further taps are ignored
		// until the valid-word path or postInvalidWordSubmitAction clears it.
		CIGamePlayer.Instance().setAnimating(true);
		
		string the_Word = CIGameManager.Instance().mCurrentWord;
		// The result is kept in mIsLegal because refreshAllCells reads it to decide on super-tile
		// highlights.
		CIGameManager.Instance().mIsLegal = CIDictionaryAPI.Instance().isWordLegal(the_Word.ToLowerInvariant());
		
		if(CIGameManager.Instance().mIsLegal) {
			
			// The text animates for any word of 6 or more letters that is not a finder word, or
			// when a special tile was cleared. For example, "planet" animates, while "plane"
			// animates only with a special tile; on level 1, a tutorial word forces it at move
			// counts 2 and 3.
			bool shouldAnimateText = (!mIsFinderWord && CIGameManager.Instance().mCurrentWord.Length >= 6) || mIsSpecialTileCleared;
			if(CITutorialController.Instance().mIsTutorialWord && CIGamePlayer.Instance().mCurrentLevel == 1) {
				if(CIGamePlayer.Instance().mMoveCount == 2 || CIGamePlayer.Instance().mMoveCount == 3) {
					shouldAnimateText = true;
				}
			}
			
			if(shouldAnimateText) {
				CIGamePlayer.Instance().setAnimating(true);
				animateReinforcementText(CIGameManager.Instance().mCurrentWord.Length);
			}
			
			postSubmitAction();
			
		} else {
			CIUtilities.PlaySound(mInvalidWordSFX);
			// A rejected word plays the error sound and shakes every cell on its path for 0.8 s,
			// and the board is reset only after that delay.
			Invoke("postInvalidWordSubmitAction", 0.8f);
			
			for(int i = 0; i < CIGameManager.Instance().mPathStack.Count; i++) {
				iTween.PunchPosition(mGridObject.transform.GetChild(CIGameManager.Instance().mPathStack[i].mPos).gameObject, 
					iTween.Hash ("x", -0.02, "y", -0.02, "time", 0.8));
			}
		}
	}
	
	public void postInvalidWordSubmitAction() {
		
		// resume the speed timer. 
		resumeTime();
		CIGamePlayer.Instance().setAnimating(false);
		
		// reset all the sprites.
		resetAllCells();
		
		// reset all the internal cell data. 
		CIGameManager.Instance().inValidWordSubmitted();
		
		mIsFinderWord = false;
		mIsSpecialTileCleared = false;
		
		UILabel the_Label = mWordObject.GetComponent<UILabel>();
		UILabel the_wordScoreLabel = mWordScoreObject.GetComponent<UILabel>();
		
		the_Label.text = string.Empty;
		the_wordScoreLabel.text = string.Empty;
		// -1 is not a valid cell index, so after this no cell counts as the last one clicked.
		CIGameManager.Instance().mLastClickedCell = -1;
	}
	
	void toggleMoveAnim() {
		// Each call flips the move indicator between hidden and shown. The out-of-moves sound and
		// glaze animation play once, on the first switch to visible after mPlayOutOfMovesSFX is
		// set, and the flag is then cleared.
		UISprite the_MoveAnimSprite = mMoveAnimateObject.GetComponent<UISprite>();
		if(the_MoveAnimSprite.alpha == 1) {
			the_MoveAnimSprite.alpha = 0;
		} else {
			if(mPlayOutOfMovesSFX) {
				mPlayOutOfMovesSFX = false;
				CIUtilities.PlaySound(mTimeTileSFX);
				animateGlaze();
			}
			the_MoveAnimSprite.alpha = 1;
		}
	}
}
