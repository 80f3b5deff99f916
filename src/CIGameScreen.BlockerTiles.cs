/*
 * Plays the on-screen side of the cell conversions queued in the game manager. processBlockerTiles
 * walks mBlockerTileConversions, writes each new cell type or glaze level into mCellData, swaps
 * sprites on that cell's child objects, and starts iTween animations whose oncomplete calls
 * blockerTileConversions. Each such callback hides the child 8 overlay of the entry at index 0 and
 * removes that entry, so the list shrinks from the front as animations finish. glowUpSpecialTiles
 * first gives positions to the queued special-tile conversions, then highlights each tile and
 * schedules processSpecialTiles 0.8 seconds later. The code relies on a fixed child layout in each
 * grid cell: 0 tile button, 2 letter, 4 hint, 6 glaze, 8 animation overlay, 11 move marker.
 */
using UnityEngine;
using MiniJSON;
using Zalretra.GameEngine;
using Zalretra.Utilities;
using Zalretra.GameManager;

public partial class CIGameScreen : MonoBehaviour, AlertBackgroundSpriteProvider
{
	/// <summary>
	/// Applies every queued blocker conversion in one pass and starts its animation. The list is
	/// not shortened during the loop, because iTween runs oncomplete handlers only after the tween
	/// time has passed, in later frames. An entry whose mType matches no case gets no model change
	/// or animation, but it still goes through the move-marker check below.
	/// </summary>
	void processBlockerTiles() {
		bool bGlazedTileFound=false;
		bool bBlockerTileFound=false;
		for(int i=0;i<CIGameManager.Instance().mBlockerTileConversions.Count;i++) {
			switch(CIGameManager.Instance().mBlockerTileConversions[i].mType) {
			case CICellType.eNormalTile:
				// The old type has to be read before the next line overwrites it, because the
				// inner switch picks the reveal animation from what the cell was before it became
				// normal.
				CICellType fromBlockerType = CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				switch(fromBlockerType) {
				case CICellType.ePinnedTile: {
					// A pinned cell that becomes free shows the pin animation on the overlay and
					// shakes it. The overlay is hidden again by the callback when the 0.8 second
					// shake ends.
					UISprite tilespr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
					tilespr.spriteName="pin_animation_cell";
					tilespr.gameObject.SetActive(true);
					iTween.ShakeScale(tilespr.gameObject, iTween.Hash("x", 0.2, "y", 0.2,"time",0.8, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
					bBlockerTileFound=true;
					break;
				}
				case CICellType.eBasicBlockerTile: {
					// A cleared basic blocker is pushed onto mPathStack only if it is not already
					// in the selection, so the same position is not added twice. The copy gets
					// mPos set explicitly after copyCell.
					if(CIGameManager.Instance().containsCellInSelection((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)==false) {
						CICellData cellData = new CICellData();
						cellData.copyCell(CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos]);
						cellData.mPos=(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos;
						CIGameManager.Instance().mPathStack.Add(cellData);
					}
					// Spins the tile image from -180 degrees on z back to its rest rotation over
					// 0.4 seconds.
					iTween.RotateFrom(mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild (0).gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
					bBlockerTileFound=true;
					break;
				}
				case CICellType.eMutantTile: {
					if(CIGameManager.Instance().containsCellInSelection((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)==false) {
						CICellData cellData = new CICellData();
						cellData.copyCell(CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos]);
						cellData.mPos=(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos;
						CIGameManager.Instance().mPathStack.Add(cellData);
					}
					// mType is already eNormalTile at this point, so getGraphicsForCell and
					// getPressedGraphicsForCell return the normal art for this position.
					UIButton tileBtn=mGridObject.transform.GetChild((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild (0).gameObject.GetComponent<UIButton>();
					tileBtn.normalSprite=CIGameManager.Instance().getGraphicsForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos);
					tileBtn.pressedSprite=CIGameManager.Instance().getPressedGraphicsForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos);
					UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
					slider.gameObject.SetActive(true);
					slider.spriteName="mutant_cell";
					// The overlay shrinks to zero scale. blockerTileConversions later resets it to
					// scale 1 and hides it, so it is ready for the next use.
					iTween.ScaleTo(slider.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
					break;
				}
				default:{
					// For any other former type, the whole cell, not just child 0, is spun back
					// from -180 degrees.
					iTween.RotateFrom(mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
					break;
				}
				}
				break;
			// Each crude stage follows the same pattern: it stores the new type, plays a
			// stage-specific animation sprite on the overlay, and puts the matching still sprite
			// on child 0. For example, eCrudeBlockerTile shows third_blocker_anim over a
			// second_blocker base.
			case CICellType.eCrudeBlockerTile: {
				bBlockerTileFound=true;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				// On glazed cells the overlay starts at 0.8 scale. The callback puts it back to 1
				// after the spin.
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="third_blocker_anim";
				iTween.RotateFrom(slider.gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="second_blocker";
				break;
			}
			case CICellType.eCrude2BlockerCell: {
				bBlockerTileFound=true;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="fourth_blocker_anim";
				iTween.RotateFrom(slider.gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="third_blocker";
				break;
			}
			case CICellType.eCrude3BlockerCell: {
				bBlockerTileFound=true;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="fifth_blocker_anim";
				iTween.RotateFrom(slider.gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="fourth_blocker";
				break;
			}
			case CICellType.eCrude4BlockerCell: {
				bBlockerTileFound=true;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="fifth_blocker_anim";
				iTween.RotateFrom(slider.gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="fifth_blocker";
				break;
			}
			// This is the first blocker stage. It shows second_blocker_anim over a first_blocker
			// base, with the same 0.8 overlay scale on glazed cells.
			case CICellType.eBasicBlockerTile: {
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				bBlockerTileFound=true;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="second_blocker_anim";
				iTween.RotateFrom(slider.gameObject, iTween.Hash ("z", -180, "time", 0.4, "easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="first_blocker";
				break;
			}
			// Removing a single glaze sets mGlazeType to eNoTile and hides the glaze sprite on
			// child 6. A copy of the glaze then shrinks away on the overlay. The tile on child 0
			// grows to full size after a 0.4 second delay. That tween has no oncomplete, so it
			// does not remove a list entry.
			case CICellType.eGlazedTile: {
				bGlazedTileFound=true;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType=CICellType.eNoTile;
				UISprite glazsprShaded=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(6).gameObject.GetComponent<UISprite>();
				glazsprShaded.gameObject.SetActive(false);
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				slider.gameObject.SetActive(true);
				slider.spriteName="glazed_cell";
				iTween.ScaleTo(slider.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
				GameObject go = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild (0).gameObject;
				iTween.ScaleTo(go, iTween.Hash("x", 1, "y", 1, "time", 0.3,"delay",0.4F,"easetype", iTween.EaseType.linear));
				break;
			}
			// Going from double to single glaze sets mGlazeType to eGlazedTile. Child 6 now shows
			// the single glaze, while the overlay shows the double glaze shrinking to nothing.
			case CICellType.eDoubleGlazedTile: {
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType=CICellType.eGlazedTile;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild (6).gameObject.GetComponent <UISprite> ();
				slider.spriteName="glazed_cell";
				UISprite glazsproverShaded=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				glazsproverShaded.gameObject.SetActive(true);
				glazsproverShaded.spriteName="double_glazed_cell";
				iTween.ScaleTo(glazsproverShaded.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				bGlazedTileFound=true;
				break;
			}
			// A new mutant overlay is set to zero scale and grows to 1 over 0.8 seconds. The
			// callback then hides it and resets its scale.
			case CICellType.eMutantTile: {
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				slider.gameObject.SetActive(true);
				slider.spriteName="mutant_cell";
				slider.gameObject.transform.localScale=new Vector3(0,0,0);
				iTween.ScaleTo(slider.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
				break;
			}
			// Special tiles store their type, flip the whole cell from 180 degrees on y with a
			// bounce, and refresh the button art from the type just written.
			case CICellType.eGreenTile:
			case CICellType.eGoldTile:
			case CICellType.eSuperTile:
			case CICellType.eWildCardTile:
			case CICellType.eTimedTile:{
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CIGameManager.Instance().mBlockerTileConversions[i].mType;
				int position = (int)CIGameManager.Instance().mBlockerTileConversions[i].mPos;
				iTween.RotateFrom(mGridObject.transform.GetChild (position).gameObject, iTween.Hash ("y", 180, "time", 0.6, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				UIButton tileBtn=mGridObject.transform.GetChild(position).GetChild (0).gameObject.GetComponent<UIButton>();
				tileBtn.normalSprite=CIGameManager.Instance().getGraphicsForCell(position);
				tileBtn.pressedSprite=CIGameManager.Instance().getPressedGraphicsForCell(position);
				break;
			}
			// Opening a shutter turns the cell into eNormalTile and leaves a glaze behind.
			// mCellData is written before hasGlazeForCell is called, so that check sees the new
			// glaze.
			case CICellType.eShutteredClickTile: {
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CICellType.eNormalTile;
				CICellType glazeType = CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType;
				// A double glaze is kept as it is. Any other value, including eNoTile, becomes
				// eGlazedTile. For example, eNoTile becomes eGlazedTile, and eDoubleGlazedTile
				// stays eDoubleGlazedTile.
				glazeType = glazeType==CICellType.eDoubleGlazedTile?CICellType.eDoubleGlazedTile:CICellType.eGlazedTile;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType=glazeType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="opened_shutter_cell";
				iTween.ScaleTo(slider.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="normal_cell";
				break;
			}
			// This is the same glaze handling as the clickable shutter, but it plays the closed
			// shutter sprite while the overlay shrinks.
			case CICellType.eShutteredNonClickTile: {
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mType=CICellType.eNormalTile;
				CICellType glazeType = CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType;
				glazeType = glazeType==CICellType.eDoubleGlazedTile?CICellType.eDoubleGlazedTile:CICellType.eGlazedTile;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mGlazeType=glazeType;
				UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
				if(CIGameManager.Instance().hasGlazeForCell((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					slider.transform.localScale = new Vector3(0.8f,0.8f,1);
				}
				slider.gameObject.SetActive(true);
				slider.spriteName="closed_shutter_cell";
				iTween.ScaleTo(slider.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
				UISprite blockerspr=mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).GetChild(0).gameObject.GetComponent<UISprite>();
				blockerspr.spriteName="normal_cell";
				break;
			}
			// A cycler that is part of the current selection keeps its letter and only scales the
			// cell back to 1. Otherwise cycleLetterAt changes the letter, and the letter sprite is
			// renamed to the new character in lower case.
			case CICellType.eCyclerTile: {
				if(CIGameManager.Instance().isPartOfCurrentSelection((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos)) {
					Transform getTransform = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos);
					iTween.ScaleTo(getTransform.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4,"easetype", iTween.EaseType.linear,"oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
				} else {
					CIGameManager.Instance().cycleLetterAt((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos);
					Transform getTransform = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos);
					UISprite tileLabel=getTransform.GetChild (2).gameObject.GetComponent<UISprite>();
					tileLabel.spriteName=CIGameManager.Instance().getCharecterAtIndex((int)CIGameManager.Instance().mBlockerTileConversions[i].mPos).ToLowerInvariant();
					// The letter starts at zero scale and grows to 1 over 0.8 seconds, while the
					// cell tilts back from 85 degrees on x. Only the grow tween fires the
					// callback.
					tileLabel.gameObject.transform.localScale=new Vector3(0,0,0);
					iTween.ScaleTo(tileLabel.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.8,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions","oncompletetarget", gameObject));
					iTween.RotateFrom(getTransform.gameObject, iTween.Hash("x",85, "time", 0.6, "easetype", iTween.EaseType.linear));
				}
				break;
			}
			}//main switch
			// This check runs for every entry, whatever its type. A positive move count is set to
			// -1, and the marker on child 11 shrinks away. That adds one more completion callback
			// for this entry.
			if(CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mMove>0) {
				int position=(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos;
				CIGameManager.Instance().mCellData[(int)CIGameManager.Instance().mBlockerTileConversions[i].mPos].mMove=-1;
				iTween.ScaleTo(mGridObject.transform.GetChild (position).GetChild (11).gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.6,"easetype", iTween.EaseType.linear, "oncomplete", "blockerTileConversions", "oncompletetarget", gameObject));
			}
		}//for loop
		// Each sound plays at most once per pass, however many tiles of that kind were found.
		if(bGlazedTileFound) {
			CIUtilities.PlaySound(mGlazeClearSFX);
		}
		if(bBlockerTileFound) {
			CIUtilities.PlaySound(mBlockerTileSFX);
		}
	}
	/// <summary>
	/// This is the oncomplete target for every animation started above. Each call clears one entry
	/// from the front of the queue, which is not necessarily the cell whose tween just ended.
	/// </summary>
	void blockerTileConversions() {
		// An entry can start more than one callback tween, for example a conversion plus a move
		// marker. The count check keeps later calls from indexing an empty list.
		if(CIGameManager.Instance().mBlockerTileConversions.Count>0) {
			UISprite slider = mGridObject.transform.GetChild ((int)CIGameManager.Instance().mBlockerTileConversions[0].mPos).GetChild(8).gameObject.GetComponent<UISprite>();
			slider.gameObject.SetActive(false);
			// This undoes the zero or 0.8 scale the overlay was left at, so the next conversion on
			// this cell starts from full size.
			slider.gameObject.transform.localScale=new Vector3(1,1,1);
			CIGameManager.Instance().mBlockerTileConversions.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Gives a board position to each queued conversion whose type is one of the five special tile
	/// types. Entries of other types keep the mPos they already had.
	/// </summary>
	void assignPositionToSpecialTiles() {
		for(int i=0;i<CIGameManager.Instance().mSpecialTileConversions.Count;i++) {
			switch(CIGameManager.Instance().mSpecialTileConversions[i].mType) {
			case CICellType.eGreenTile:
			case CICellType.eGoldTile:
			case CICellType.eSuperTile:
			case CICellType.eWildCardTile:
			case CICellType.eTimedTile:{
				// getPosForSpecialTile is called once per qualifying entry, in list order.
				CIGameManager.Instance().mSpecialTileConversions[i].mPos=CIGameManager.Instance().getPosForSpecialTile();
				break;
			}
			}
		}
	}
	
	/// <summary>
	/// glowUpSpecialTiles must run assignPositionToSpecialTiles first, because the loop below reads
	/// mPos to find the grid cell.
	/// </summary>
	void glowUpSpecialTiles() {
		assignPositionToSpecialTiles();
		for(int i=0;i<CIGameManager.Instance().mSpecialTileConversions.Count;i++) {
			int position=CIGameManager.Instance().mSpecialTileConversions[i].mPos;
			CICellType specialType = CIGameManager.Instance().mSpecialTileConversions[i].mType;
			UIButton tileBtn=mGridObject.transform.GetChild (position).GetChild (0).gameObject.GetComponent<UIButton>();
			// Normal and pressed sprites are swapped here, so the tile shows its pressed look
			// while the highlight plays.
			tileBtn.normalSprite=CIGameManager.Instance().getPressedGraphicsForCell(position);
			tileBtn.pressedSprite=CIGameManager.Instance().getGraphicsForCell(position);
			UISprite hintspr=mGridObject.transform.GetChild (position).GetChild (4).gameObject.GetComponent<UISprite>();
			// Despite its name, scale holds the hint sprite's world position. That position is
			// saved before the sprite is moved to the hint icon, so MoveTo can spring it back to
			// where it started.
			Vector3 scale=hintspr.transform.position;
			switch(specialType) {
			case CICellType.eGreenTile: {
				hintspr.spriteName="green_cell";
				hintspr.gameObject.SetActive(true);
				hintspr.transform.position=mGreenHint.transform.position;
				iTween.MoveTo(hintspr.gameObject, iTween.Hash("position",scale,"time",0.8,"easetype",iTween.EaseType.spring));
				CIUtilities.PlaySound(mGreenTileSFX);
				break;
			}
			case CICellType.eGoldTile: {
				hintspr.spriteName="gold_cell";
				hintspr.gameObject.SetActive(true);
				hintspr.transform.position=mGoldHint.transform.position;
				iTween.MoveTo(hintspr.gameObject, iTween.Hash("position",scale,"time",0.8,"easetype",iTween.EaseType.spring));
				CIUtilities.PlaySound(mGoldTileSFX);
				break;
			}
			// Super and wildcard tiles only play a sound and do not fly in a hint sprite. Timed
			// tiles get no sound and no hint, only the punch below.
			case CICellType.eSuperTile:
			case CICellType.eWildCardTile:
				CIUtilities.PlaySound(mSuperTileSFX);
				break;
			}
			// Every converted tile, of any type, gets a 0.8 second scale punch.
			iTween.PunchScale(mGridObject.transform.GetChild (position).gameObject, iTween.Hash("x", 0.4, "y", 0.4, "time",0.8));
		}
		// processSpecialTiles runs on a fixed 0.8 second timer that matches the tween lengths
		// above, not on any tween completion.
		Invoke("processSpecialTiles",0.8f);
	}
}
