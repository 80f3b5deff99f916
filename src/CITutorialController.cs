/*
 * Runs the in-game tutorials shown over the puzzle grid. Each TutorialState value is a 1-based id
 * into CIGameEngine's mTutorials collection, whose entries supply the text, the word to trace,
 * cell positions and types, a level and a next_tutorial link. showNextTutorial asks
 * hasTutorialForLevel whether the entry after CIGamePlayer.mCompletedTutorial belongs to the
 * current level. startTutorial then fills the panel, clears every grid cell index and calls
 * refreshAllCells, which writes the lesson word into the board data and raises only the usable
 * cells above the overlay. A repeating highlight loop moves a hand over those cells until
 * mIsShowingHighlightAnim is cleared. endTutorial, tapAnyWhereToSkipTutorial and skipTutorial
 * store progress in mCompletedTutorial and PlayerPrefs "tutorialState", and endTutorial chains to
 * the next entry when play_next is nonzero.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.NGUI;
using Zalretra.Utilities;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;

/// <summary>
/// A MonoBehaviour that keeps one static instance. The grid cell children are read by fixed child
/// index: 0 is the button, 2 the letter, 3 the timed-tile overlay, 4 the special-tile sprite, 6 the
/// glaze and 13 the cycler marker.
/// </summary>
public class CITutorialController : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Instance() and isShowingTutorial read it.
	/// </summary>
	private static CITutorialController tutorialController;
	/// <summary>
	/// The tutorial now on screen, or eTutorial_None. Many methods index mTutorials with
	/// (int)mTutorialState-1, so they need this to be non-None when they run.
	/// </summary>
	[HideInInspector]
	public CITutorialController.TutorialState mTutorialState;
	public AudioClip mClickSound;
	public AudioClip mGreenTileSFX;
	public AudioClip mSuperTileSFX;
	public AudioClip mGoldTileSFX;
	public GameObject mTutorialScreen;
	public GameObject mGameScreen;
	public GameObject mGridObject;
	public GameObject mTutorialDescription;
	public GameObject mTutorialDescriptionWithImage;
	public GameObject mTutorialIcon;
	public GameObject mTapLabel;
	public GameObject mSkipButton;
	public GameObject mPointerButton;
	public UISprite mBackground;
	public bool mIsTutorialWord;
	public bool mIsShowingHighlightAnim;
	public GameObject mHint;
	public UISprite mHintAnim;
	[HideInInspector]
	public string mProposedWord = string.Empty;
	public GameObject mTutorialHand;
	public GameObject mObjectives;
	/// <summary>
	/// One world position per letter of the lesson word. highlightAnimForCells rebuilds it on every
	/// cycle, and the hand methods read it.
	/// </summary>
	private List<Vector3> mHandPositions;
	/// <summary>
	/// startTutorial never reads this. showNextTutorial sets it true when the started tutorial id
	/// is 1, 24, 25 or 27.
	/// </summary>
	public bool mShouldHideBoosters = false;
	/// <summary>
	/// Only showAllElements sets this true, after a special-tile reveal. showNextTutorial resets it
	/// to false each time a tutorial starts.
	/// </summary>
	public bool isTutorialDisplayCompleted =false; 
	
	public UISprite mPauseButton;
	/// <summary>
	/// The numeric value of each member is the tutorial id, and the entry for id N is
	/// mTutorials[N-1]. For example, eTutoraial4_1 is 20, so its data is mTutorials[19]. After the
	/// explicit values 26, 25 and 27, the count continues at 28 with eTutoraial14_1.
	/// </summary>
	public enum TutorialState{
		eTutorial_None = 0,
		eTutoraial1_1,
		eTutoraial1_2,
		eTutoraial2_1,
		eTutoraial2_2,
		eTutoraial3_1,
		eTutoraial3_2,
		eTutoraial3_3,
		eTutoraial3_4,
		eTutoraial3_5,
		eTutoraial5_1,
		eTutoraial5_2,
		eTutoraial5_3,
		eTutoraial5_4,
		eTutoraial5_5,
		eTutoraial8_1,
		eTutoraial8_2,
		eTutoraial8_3,
		eTutoraial12_1,
		eTutoraial13_1,
		eTutoraial4_1,
		eTutoraial4_2, 
		eTutoraial7_1,
		eTutoraial7_2,
		eTutoraial256_1 = 26,
		eTutoraial1_3 = 25,
		eTutoraial1_4 = 27,
		eTutoraial14_1,
		eTutoraial56,
		eTutoraial63_1,
		eTutoraial63_2,
		eTutoraial76_1,
		eTutoraial76_2,
		eTutoraial136,
		eTutoraial211
	}
	
	/// <summary>
	/// Returns the instance that Awake registered. When none is registered, it creates one with
	/// new.
	/// </summary>
	public static CITutorialController Instance(){
		if(tutorialController == null){
			tutorialController = new CITutorialController();
		}
		return tutorialController;
	}
	
	/// <summary>
	/// The onUpdate target for iTween ValueTo fades. It sets the alpha of the whole tutorial screen
	/// widget.
	/// </summary>
	private void updateAlpha(float inValue){
		UIWidget myWidget = mTutorialScreen.GetComponent<UIWidget>();
		myWidget.alpha = inValue;
	}

	public void hideTutorial(){
		mTutorialScreen.SetActive(false);
	}

	public void unHideTutorial(){
		mTutorialScreen.SetActive(true);
	}
	/// <summary>
	/// Forces the completed tutorial to eTutoraial3_5 after exactly 3 completed levels, or to
	/// eTutoraial5_5 after exactly 6. These are the same fallback states that hasTutorialForLevel
	/// uses for levels 4 and 7.
	/// </summary>
	public void initLevel(){
		int levelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		if(levelsCompleted == 3){
			CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial3_5;
		}else if(levelsCompleted == 6){
			CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial5_5;
		}
	}
	/// <summary>
	/// Does nothing while another tutorial is showing. Callers such as endTutorial must therefore
	/// reset mTutorialState to None first.
	/// </summary>
	public void startTutorial(TutorialState nextTutorial){
		if(isShowingTutorial())
			return;
		// For these three tutorials, the objective widgets are raised to depths 22–24 so they show
		// above the overlay. endTutorial and the skip paths put them back to 8–10.
		if(nextTutorial==TutorialState.eTutoraial4_1 || nextTutorial==TutorialState.eTutoraial7_1 || nextTutorial==TutorialState.eTutoraial63_1){
			mSkipButton.SetActive(false);
			mPointerButton.SetActive(true);
			mObjectives.transform.GetChild(0).GetComponent<UIWidget>().depth = 22;
			mObjectives.transform.GetChild(1).GetComponent<UIWidget>().depth= 22;
			mObjectives.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UIWidget>().depth = 24;
			mObjectives.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<UIWidget>().depth = 23;
			
		}else{
			mSkipButton.SetActive(false);
			mPointerButton.SetActive(false);
		}

		if(nextTutorial==TutorialState.eTutoraial14_1){
			mPauseButton.color = new Color(150/255f,150/255f,150/255f);
		}

		UIHoneycombGrid myGrid = mGridObject.GetComponent<UIHoneycombGrid>();
		
		// Offsets the grid by half a cell on each axis whose visible count is even. For example, 6
		// visible rows with cellHeight 80 give y = -40. With an odd count that axis stays 0.
		Vector3 inPos = new Vector3(0, 0, 0);
		
		if(CIGameManager.Instance().getVisibleRows() % 2 == 0)
		{
			inPos.y = -myGrid.cellHeight/2;
		}
		
		if(CIGameManager.Instance().getVisibleColumns() % 2 == 0)
		{
			inPos.x = -myGrid.cellWidth/2;
		}
		
		mGridObject.transform.localPosition = inPos;
		
		mTutorialState = nextTutorial;

		NGUITools.SetActive(mTutorialScreen, true);
		
		Dictionary<string, object> detail = null;
		
		// Fades the panel in only when the previously completed tutorial's play_next is 0, or when
		// none is completed yet. When a chained tutorial follows with play_next nonzero, the
		// screen is already visible and does not fade again.
		int shouldAppearAfter = 0;
		if((int)CIGamePlayer.Instance().mCompletedTutorial != 0){
			detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)CIGamePlayer.Instance().mCompletedTutorial - 1];
			shouldAppearAfter = System.Convert.ToInt32(detail["play_next"]);

		}
		
		if(shouldAppearAfter == 0){
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,"time",0.4f,"onUpdate", "updateAlpha"));
		}
		
		detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
		UILabel detailLabel = null;
		string text = null;
		int displayTileType = System.Convert.ToInt32(detail["display_tile_type"]);
		// A display_tile_type of -1 uses the text-only panel. eTutoraial2_1 always uses the image
		// panel instead and shows a "normal_cell" sprite with child 1 pulsing.
		if(displayTileType == -1 && mTutorialState != TutorialState.eTutoraial2_1){
			mTutorialIcon.SetActive(false);
			mTutorialDescription.SetActive(true);
			mTutorialDescriptionWithImage.SetActive(false);
			text = detail["texts"].ToString();
			detailLabel = mTutorialDescription.transform.GetChild(0).GetComponent<UILabel>();
			detailLabel.text = text;
		}else{
			mTutorialDescription.SetActive(false);
			mTutorialDescriptionWithImage.SetActive(true);
			CICellType displayType = (CICellType)System.Convert.ToInt32(detail["display_tile_type"]);
			if( displayType!= CICellType.eNoTile){
				string imageName = CIGameManager.Instance().getGraphicsForCellType(displayType);
				text = detail["texts"].ToString();
				
				detailLabel = mTutorialDescriptionWithImage.transform.GetChild(0).GetComponent<UILabel>();
				detailLabel.text = text;
				UISprite spr = mTutorialIcon.transform.GetChild(0).GetComponent<UISprite>();
				if(mTutorialState == TutorialState.eTutoraial2_1){
					imageName = "normal_cell";
					mTutorialIcon.transform.GetChild(1).gameObject.SetActive(true);
					
					iTween.ScaleFrom(mTutorialIcon.transform.GetChild(1).gameObject,iTween.Hash("x",1.2,"y",1.2,"time",0.3,"delay",0.2,"looptype","pingpong"));
					
				}else{
					mTutorialIcon.transform.GetChild(1).gameObject.SetActive(false);
				}
				
				spr.spriteName = imageName;
				
				mTutorialIcon.transform.GetChild(0).GetComponent<UISprite>().enabled = false;
				mTutorialIcon.transform.GetChild(0).GetComponent<UISprite>().enabled = true;
				mTutorialIcon.SetActive(true);
				mTutorialDescription.SetActive(false);
			}else{
				mTutorialIcon.SetActive(false);
			}
		}
		// The tap label only becomes active when show_tap is nonzero. tapAnyWhereToSkipTutorial
		// checks this to decide whether a tap dismisses the tutorial.
		int showTap = System.Convert.ToInt32(detail["show_tap"]);
		if(showTap == 0)
		{
			mTapLabel.SetActive(false);
		}else{ 
			mTapLabel.SetActive(true);
			UILabel detailslabel = mTapLabel.GetComponent<UILabel>();
			detailslabel.text = string.Empty;
		}
		// Sets every cell index to -1 so that refreshAllCells shows only the cells it assigns
		// again. All other cells are hidden behind the overlay.
		foreach(Transform cell in mGridObject.transform)
		{
			UIGridButton buttonCell = cell.GetChild(0).gameObject.GetComponent<UIGridButton>();
			buttonCell.index = -1;
		}
		


		// The highlight repeats every word length × 0.2 + 2.8 seconds. A 4-letter word gives 3.6
		// s, starting after 2 s. eTutoraial1_3 and 1_4 wait 10 s before the first pass. Other
		// states with an empty word get no highlight.
		string expectedWord = detail["word"].ToString();
		if(mTutorialState != TutorialState.eTutoraial1_3 && mTutorialState!= TutorialState.eTutoraial1_4 && expectedWord.Length>0){
			InvokeRepeating("highlightAnimForCells", 2.0f,expectedWord.Length * 0.2f+2.8f);
		}else if(mTutorialState == TutorialState.eTutoraial1_3 || mTutorialState== TutorialState.eTutoraial1_4 ){
			InvokeRepeating("highlightAnimForCells", 10.0f,expectedWord.Length * 0.2f+2.8f);
		}
		
		// set the refresh for the grid
		refreshAllCells();
		Dictionary<string, object> level = (Dictionary<string,object> ) CIGameEngine.Instance().mLevelDetails["level_"+ CIGamePlayer.Instance().mCurrentLevel];

		int targetScore = CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel);
		// Moves left = level target_moves + mAddedMoves - mMoveCount. For example, 20 + 5 - 3 =
		// 22, which goes into the eTutoraial1_2 text.
		int targetMoves = System.Convert.ToInt16(level["target_moves"]) + CIGamePlayer.Instance().mAddedMoves;
		targetMoves -= CIGamePlayer.Instance().mMoveCount;
		
		int nPos = getSpecialTilePos();
		string hint = string.Empty;
		switch(mTutorialState)
		{
		
		case TutorialState.eTutoraial1_2:
			detailLabel.text = string.Format(text,targetMoves);
			break;
		// The hint counts down from 3. For example, 1 green-tile word already made gives "2" plus
		// the localized "more". With none made, it is just "3".
		case TutorialState.eTutoraial4_1:
			if (CIGamePlayer.Instance().mWordHistory.mGreenTileWords > 0)
			{
				hint = (3 - CIGamePlayer.Instance().mWordHistory.mGreenTileWords).ToString() + CILocalizationManager.Instance().Get("more");
			}else {
				hint = 3.ToString();
			}

			detailLabel.text = string.Format(text,hint);
			break;
		case TutorialState.eTutoraial7_1:
			hint = string.Empty;
			if (CIGamePlayer.Instance().mWordHistory.mGoldTileWords> 0)
			{
				hint = (3 - CIGamePlayer.Instance().mWordHistory.mGoldTileWords).ToString() + CILocalizationManager.Instance().Get("more");
			}else {
				hint = 3.ToString();
			}
			detailLabel.text = string.Format(text,hint);
			break;
		case TutorialState.eTutoraial3_5:
		case TutorialState.eTutoraial5_5:
		case TutorialState.eTutoraial2_2:
			// The target score gets thousands separators. For example, 12500 becomes "12,500".
			detailLabel.text = string.Format(text,string.Format("{0:#,###0}", targetScore));
			break;
		// Reveal sequence: the special-tile sprite (child 4) starts at the CIGameScreen green hint
		// and springs back to the cell over 0.8 s. While it moves, the cell data is set to a
		// normal tile. At 0.8 s processSpecialTiles gives the cell its lesson type and flips it.
		case TutorialState.eTutoraial3_4:
			if(nPos>=0)
			{
				CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				UISprite cellSprite = mGridObject.transform.GetChild(nPos).GetChild(4).gameObject.GetComponent<UISprite>();
				
				Vector3 originalPos = cellSprite.transform.position;
				cellSprite.spriteName = "green_cell";
				cellSprite.gameObject.SetActive(true);
				cellSprite.transform.position = myScreen.mGreenHint.transform.position;
				
				iTween.MoveTo(cellSprite.gameObject,iTween.Hash("position",originalPos,"time",0.8f,"easetype",iTween.EaseType.spring));
				
				CIUtilities.PlaySound(mGreenTileSFX);
				Invoke("processSpecialTiles",0.8f);
				
				UIGridButton button = mGridObject.transform.GetChild(nPos).GetChild(0).gameObject.GetComponent<UIGridButton>();
				CIGameManager.Instance().mCellData[nPos].mType = CICellType.eNormalTile;
				button.normalSprite =  CIGameManager.Instance().getGraphicsForCell(nPos);
				button.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(nPos);
				hideAndShowElementsLater();
			}
			break;
		case TutorialState.eTutoraial5_4:
			if(nPos>=0)
			{
				CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				UISprite cellSprite = mGridObject.transform.GetChild(nPos).GetChild(4).gameObject.GetComponent<UISprite>();
				
				Vector3 originalPos = cellSprite.transform.position;
				cellSprite.spriteName = "gold_cell";
				cellSprite.gameObject.SetActive(true);
				cellSprite.transform.position = myScreen.mGoldHint.transform.position;
				
				iTween.MoveTo(cellSprite.gameObject,iTween.Hash("position",originalPos,"time",0.8f,"easetype", iTween.EaseType.spring));
				
				CIUtilities.PlaySound(mGoldTileSFX);
				Invoke("processSpecialTiles",0.8f);
				
				UIGridButton button = mGridObject.transform.GetChild(nPos).GetChild(0).gameObject.GetComponent<UIGridButton>();
				CIGameManager.Instance().mCellData[nPos].mType = CICellType.eNormalTile;
				button.normalSprite =  CIGameManager.Instance().getGraphicsForCell(nPos);
				button.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(nPos);
				hideAndShowElementsLater();
			}
			break;
		// The super tile has no travelling sprite. The cell only changes after 0.2 s, and the
		// panel is hidden for 1.6 s.
		case TutorialState.eTutoraial8_2:
			if(nPos>=0)
			{
				CIUtilities.PlaySound(mSuperTileSFX);
				Invoke("processSpecialTiles",0.2f);
				hideAndShowElementsLater();
			}
			break;
		default:
			break;
		}
		// This must be true before the first InvokeRepeating callback (at least 2 s later).
		// Otherwise highlightAnimForCells would cancel itself at once.
		mIsShowingHighlightAnim = true;
	}
	
	/// <summary>
	/// Gives the lesson's first gold, green or super cell its lesson type and redraws it. It then
	/// turns the cell from 180° on y and hides the child 4 sprite that travelled in. It relies on
	/// mTutorialState still being set.
	/// </summary>
	private void processSpecialTiles(){
		int nPos = getSpecialTilePos();
		CIGameManager.Instance().mCellData[nPos].mType = getSpecialTileType();
		UIButton button = mGridObject.transform.GetChild(nPos).GetChild(0).gameObject.GetComponent<UIGridButton>();
		button.normalSprite =  CIGameManager.Instance().getGraphicsForCell(nPos);
		button.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(nPos);
		iTween.RotateFrom(mGridObject.transform.GetChild(nPos).gameObject,iTween.Hash("y", 180,"time",0.6f,"easetype",iTween.EaseType.easeOutBounce));
		
		GameObject suspenseCell = mGridObject.transform.GetChild(nPos).GetChild(4).gameObject;
		suspenseCell.SetActive(false);
		
	}
	
	private void playSound(){
		CIUtilities.PlaySound(mClickSound);
	}
	
	/// <summary>
	/// Clearing mIsShowingHighlightAnim and calling this method is how every end path stops the
	/// loop: it cancels the repeat and hides the hand. Otherwise it punches each word cell in turn,
	/// 0.2 s apart, with a click sound for each, and the hand starts after 0.2 s. "pos" must hold
	/// at least as many entries as the word has letters.
	/// </summary>
	private void highlightAnimForCells(){
		
		if(!mIsShowingHighlightAnim){
			CancelInvoke("highlightAnimForCells");
			mTutorialHand.SetActive(false);
			return;
		}

		if(mTutorialState != TutorialState.eTutorial_None)
		{
			Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
			string expectedWord = detail["word"].ToString();
			List<object> pos = (List<object>)detail["pos"];
			int numPos = pos.Count;
			mHandPositions = new List<Vector3>();
			
			Invoke("handAnimationBegin",0.2f);
			
			for(int i=0; i < expectedWord.Length; i++)
			{
				int nPos = System.Convert.ToInt32(pos[i]);
				
				GameObject cellObj = mGridObject.transform.GetChild(nPos).gameObject;
				// The hand is drawn slightly right of and below each cell centre, so it does not
				// cover the cell.
				mHandPositions.Add(cellObj.transform.position + new Vector3(0.06f,-0.06f,0));
				if(mTutorialState == TutorialState.eTutoraial2_1)
				{
					// For eTutoraial2_1 only the letter sprite (child 2) pulses, not the whole
					// cell.
					cellObj = mGridObject.transform.GetChild(nPos).GetChild(2).gameObject;
						GameObject motherCellObj = mGridObject.transform.GetChild(nPos).gameObject;				
						iTween.PunchScale(cellObj, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f, "delay", (i+1)*0.2f));
				}else{
					iTween.PunchScale(cellObj, iTween.Hash("x", 0.4f, "y", 0.4f, "time", 0.8f, "delay", (i+1)*0.2f));

				}
				Invoke("playSound",(i+1) * 0.2f);
			}
		}
		
	}
	
	/// <summary>
	/// Runs after the hand fades out. It puts the hand back on the first cell and fades it in over
	/// 0.8 s after a 0.8 s delay. It does not move the hand; the next highlight cycle calls
	/// handAnimationBegin again.
	/// </summary>
	private void fadeInHand(){
		mTutorialHand.transform.position = mHandPositions[0];
		updateHandAlpha(0.0f);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time",0.8f,"delay",0.8f,"onUpdate", "updateHandAlpha"));
	}
	
	private void updateHandAlpha(float alpha){
		mTutorialHand.GetComponent<UISprite>().alpha = alpha;
	}
	
	private void handAnimationBegin(){
		mTutorialHand.transform.position =mHandPositions[0];
		mTutorialHand.SetActive(true);
		moveTheHand();
	}
	
	/// <summary>
	/// Moves the hand along all positions at 0.2 s per "pos" entry, using linear speed.
	/// handAnimationComplete then starts the fade out. For a 4-cell lesson the move lasts 0.8 s.
	/// </summary>
	private void moveTheHand(){
		if(mTutorialState != TutorialState.eTutorial_None)
		{
			Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
			List<object> pos = (List<object>)detail["pos"];
			int numPos = pos.Count;
			updateHandAlpha(1.0f);
			iTween.MoveTo(mTutorialHand, iTween.Hash("path", mHandPositions.ToArray(),"time",numPos * 0.2f,"easetype",iTween.EaseType.linear,"oncomplete","handAnimationComplete","oncompletetarget",gameObject));
		}
	}
	
	/// <summary>
	/// Fades the hand out over 0.5 s, then calls fadeInHand.
	/// </summary>
	private void handAnimationComplete(){
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time",0.5f,"onUpdate", "updateHandAlpha","oncomplete","fadeInHand","oncompletetarget",gameObject));
	}

	/// <summary>
	/// Applies only when the current level is the first one not yet completed. In that case
	/// progress rewinds to the last tutorial of the completed levels, so the new level's tutorials
	/// play again. For example, with 3 completed and level 4 current, it keeps the last tutorial
	/// whose level is 3 or less.
	/// </summary>
	public void resetTutorialIfNeeded(){
		int numberOfLevelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		if(numberOfLevelsCompleted == CIGamePlayer.Instance().mCurrentLevel-1 ){
			CIGamePlayer.Instance().mCompletedTutorial = getLastTutorialIDForLevel(numberOfLevelsCompleted);
			PlayerPrefs.SetInt("tutorialState", (int)CIGamePlayer.Instance().mCompletedTutorial);
		}
	}
	
	public void endTutorial(bool repeat = false){
		// Stops the highlight loop and hides the hand, using the pattern described in
		// highlightAnimForCells.
		if(mIsShowingHighlightAnim){
			mIsShowingHighlightAnim = false;
			highlightAnimForCells();
		}
		if(isShowingTutorial()){
			mHintAnim.gameObject.SetActive(false);
			mObjectives.transform.GetChild(0).GetComponent<UIWidget>().depth = 8;
			mObjectives.transform.GetChild(1).GetComponent<UIWidget>().depth= 8;
			mObjectives.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UIWidget>().depth = 10;
			mObjectives.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<UIWidget>().depth = 9;
			mTutorialHand.SetActive(false);
			// Records the finished tutorial as completed and saves it, so the next session's Awake
			// continues from it.
			CIGamePlayer.Instance().mCompletedTutorial = mTutorialState;
			PlayerPrefs.SetInt("tutorialState", (int)CIGamePlayer.Instance().mCompletedTutorial);
			CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			myScreen.refreshAllCells();
			// play_next is read before mTutorialState is cleared, because the index into
			// mTutorials depends on it. Clearing must come before showNextTutorial, because
			// startTutorial returns early while a tutorial is showing.
			Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
			int shouldAppearAfter = System.Convert.ToInt32(detail["play_next"]);
			mTutorialState = TutorialState.eTutorial_None;
			
			
			if(shouldAppearAfter == 0){
				UIWidget myWidget = mTutorialScreen.GetComponent<UIWidget>();
				myWidget.alpha = 0.0f;
				removeTutorial();
			}else{
				// When play_next is nonzero, the overlay stays up for the next entry. It is only
				// removed if hasTutorialForLevel declines and no tutorial starts.
				showNextTutorial();
				if(!isShowingTutorial()){
					removeTutorial();
				}
			}
			mPauseButton.color = new Color(255,255,255);
		}
		
	}
	private void removeTutorial(){
		NGUITools.SetActive(mTutorialScreen, false);
	}
	/// <summary>
	/// A tap dismisses the tutorial only when the tap label is visible, with a 0.4 s fade before
	/// removeTutorial. Otherwise the tap is handed to CIGameScreen as an invalid word submission,
	/// and the grid is redrawn.
	/// </summary>
	public void tapAnyWhereToSkipTutorial(){
		if(mTapLabel.activeSelf){

			if(mIsShowingHighlightAnim){
				mIsShowingHighlightAnim = false;
				highlightAnimForCells();
			}
			if(isShowingTutorial()){
				mHintAnim.gameObject.SetActive(false);
				mObjectives.transform.GetChild(0).GetComponent<UIWidget>().depth = 8;
				mObjectives.transform.GetChild(1).GetComponent<UIWidget>().depth= 8;
				mObjectives.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UIWidget>().depth = 10;
				mObjectives.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<UIWidget>().depth = 9;
				CIUtilities.PlaySound(mClickSound);
				CIGamePlayer.Instance().mCompletedTutorial = mTutorialState;
				mTutorialState = TutorialState.eTutorial_None;
				iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f,"time",0.4f,"onUpdate", "updateAlpha", "oncomplete","removeTutorial","oncompletetarget",gameObject));
				PlayerPrefs.SetInt("tutorialState", (int)CIGamePlayer.Instance().mCompletedTutorial);
				CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				myScreen.refreshAllCells();
			}
		}else{
			CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			myScreen.postInvalidWordSubmitAction();
			refreshAllCells();
		}
		
	}

/// <summary>
/// Ignored while the player is animating. The per-level "skip_tutorial" flag makes
/// hasTutorialForLevel decline for this level later on. Progress jumps to the last tutorial whose
/// level is at or below the current level, so the remaining lessons of this level count as done.
/// </summary>
public void skipTutorial(){
	if(CIGamePlayer.Instance().isAnimating()){
		return;
	}
	CIUtilities.PlaySound(mClickSound);
	PlayerPrefs.SetInt("skip_tutorial"+CIGamePlayer.Instance().mCurrentLevel,1);

	mTutorialState = getLastTutorialIDForLevel(CIGamePlayer.Instance().mCurrentLevel);
	if(mIsShowingHighlightAnim){
		mIsShowingHighlightAnim = false;
		highlightAnimForCells();
	}
		mHintAnim.gameObject.SetActive(false);
		mObjectives.transform.GetChild(0).GetComponent<UIWidget>().depth = 8;
		mObjectives.transform.GetChild(1).GetComponent<UIWidget>().depth= 8;
		mObjectives.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<UIWidget>().depth = 10;
		mObjectives.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<UIWidget>().depth = 9;
		CIUtilities.PlaySound(mClickSound);
		CIGamePlayer.Instance().mCompletedTutorial = mTutorialState;
		mTutorialState = TutorialState.eTutorial_None;
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f,"time",0.4f,"onUpdate", "updateAlpha", "oncomplete","removeTutorial","oncompletetarget",gameObject));
		PlayerPrefs.SetInt("tutorialState", (int)CIGamePlayer.Instance().mCompletedTutorial);
		CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		myScreen.refreshAllCells();	
	}

	
	/// <summary>
	/// Registers the static instance and restores saved progress. A missing key gives 0, which
	/// means no tutorial completed.
	/// </summary>
	protected void Awake(){
		tutorialController = this;
		mTutorialState = TutorialState.eTutorial_None;
		CIGamePlayer.Instance().mCompletedTutorial = (TutorialState)PlayerPrefs.GetInt("tutorialState", 0);
	}
	
	/// <summary>
	/// Returns true only if all of these hold: inLevel is not yet completed, the game is not over,
	/// the current level has no skip flag, and the entry after mCompletedTutorial has "level" equal
	/// to inLevel. With nothing completed it checks the first entry. For levels 4 and 7 it may
	/// rewrite mCompletedTutorial, which changes the next_tutorial that showNextTutorial reads.
	/// </summary>
	public bool hasTutorialForLevel(int inLevel){
		
		bool returnValue = false;
		int numberOfLevelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
		if(inLevel > numberOfLevelsCompleted && !CIGamePlayer.Instance ().mGameOver){
			int skip_tut = PlayerPrefs.GetInt ("skip_tutorial" + CIGamePlayer.Instance ().mCurrentLevel, 0);
			if (skip_tut == 0) 
			{
				Dictionary<string, object> lesson = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)CIGamePlayer.Instance().mCompletedTutorial == 0 ?0:(int)CIGamePlayer.Instance().mCompletedTutorial-1];
				// This is a zero-based index into mTutorials. next_tutorial holds a 1-based id, so
				// 1 is subtracted.
				int tutorialID = (int)CIGamePlayer.Instance().mCompletedTutorial == 0? 0: System.Convert.ToInt32(lesson["next_tutorial"])-1;			
				if(CIGameEngine.Instance().mTutorials.Count> tutorialID){
					lesson = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[tutorialID];
					int level = System.Convert.ToInt32(lesson["level"]);
					if(level == inLevel){
					
						switch(inLevel){
						// If the target-tile check already passes, progress moves to eTutoraial4_2
						// and the method returns false. Otherwise, a green tile on the board
						// selects eTutoraial4_1 as completed. If there is none and the last word
						// was not 4 letters long, it falls back to eTutoraial3_5.
						case 4:
							if(CIGamePlayer.Instance ().canPassTargetTileCheck()){
								CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial4_2;
							}else{
								int greenTile = CIGameManager.Instance().getAGreenTile();
								if(greenTile>=0){
									CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial4_1;
									returnValue = true;	
								}else if(CIGameManager.Instance().mLastWord.Length !=4){
									CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial3_5;
									returnValue = true;
								}
							}
							break;
						// Same pattern as level 4, but with gold tiles and the 7_x states. The
						// fallback is eTutoraial5_5 when the last word had fewer than 5 letters.
						case 7:
							if(CIGamePlayer.Instance ().canPassTargetTileCheck()){
								CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial7_2;
							}else {
								int goldTile = CIGameManager.Instance().getAGoldTile();
								if(goldTile>=0){
									CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial7_1;
									returnValue = true;	
								}else if(CIGameManager.Instance().mLastWord.Length <5){
									CIGamePlayer.Instance().mCompletedTutorial = TutorialState.eTutoraial5_5;
									returnValue = true;	
								}
							}
						
							break;
						
						
						default:
							returnValue = true;
							break;
						}
					}
					
				}		
			}
		}
		return returnValue;
	}
	public void showNextTutorial(){
		if(hasTutorialForLevel(CIGamePlayer.Instance().mCurrentLevel)){
			isTutorialDisplayCompleted = false;
			Dictionary<string, object> lesson = (Dictionary<string, object>) CIGameEngine.Instance().mTutorials[(int) CIGamePlayer.Instance().mCompletedTutorial == 0 ?0: (int)CIGamePlayer.Instance().mCompletedTutorial-1];

			// A 1-based id: 1 when nothing is completed, otherwise the completed entry's
			// next_tutorial. It starts only when the id is within mTutorials.Count.
			int tutorialID = (int)CIGamePlayer.Instance().mCompletedTutorial == 0?1: System.Convert.ToInt32(lesson["next_tutorial"]);
			mShouldHideBoosters= (tutorialID == 1 || tutorialID == 24 || tutorialID == 25 || tutorialID == 27)?true:false;
			if(CIGameEngine.Instance().mTutorials.Count>=tutorialID){
				Instance().startTutorial((TutorialState) tutorialID);
			}			
			
		}
	}
	/// <summary>
	/// Walks the chain from id 1 along next_tutorial for at most Count steps. It keeps the id of
	/// each entry whose level is at or below inLevel and stops at the first higher one. For
	/// example, chain levels 1, 1, 2, 3 with inLevel 2 give the third entry's id. If even the first
	/// entry's level is higher, it returns 0 (None).
	/// </summary>
	private TutorialState getLastTutorialIDForLevel(int inLevel){
		Dictionary<string, object> temp = null;
		int tempT  = 0;
		int toReturn = 0;
		int index = 1;
		for(int i=0;i<CIGameEngine.Instance().mTutorials.Count;i++){
			temp = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[index-1];
			index = System.Convert.ToInt32(temp["next_tutorial"]);
			tempT = System.Convert.ToInt32(temp["id"]);
			if(inLevel >= System.Convert.ToInt32(temp["level"])){
				toReturn = tempT;
			}else{
				break;
			}
		}
		return (TutorialState)toReturn;
	}
	public bool isShowingTutorial(){
		return (Instance().mTutorialState == TutorialState.eTutorial_None)?false:true;
	}
	/// <summary>
	/// Returns the board position paired with the first gold, green or super type in the lesson's
	/// "type" list, or -1 if there is none. "pos" and "type" are read at the same index.
	/// </summary>
	private int getSpecialTilePos(){
		Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
		List<object> pos = (List<object>)detail["pos"];
		List<object> cellType = (List<object>)detail["type"];
		int nPos = -1;
		for(int i=0;i<cellType.Count;i++){
			int _pos = System.Convert.ToInt32(pos[i]);
			CICellType _cellType = (CICellType)System.Convert.ToInt32(cellType[i]);
			if(_cellType ==CICellType.eGoldTile || _cellType ==CICellType.eGreenTile || _cellType== CICellType.eSuperTile){
				nPos = _pos;
				break;
			}

		}
		return nPos;
		

	}
	/// <summary>
	/// Runs the same scan as getSpecialTilePos but returns the matching type, or eNormalTile when
	/// nothing matches.
	/// </summary>
	private CICellType getSpecialTileType(){
		Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
		List<object> cellType = (List<object>)detail["type"];
		
		CICellType returnTye = CICellType.eNormalTile;
		for(int i=0;i<cellType.Count;i++){
			CICellType _cellType = (CICellType)System.Convert.ToInt32(cellType[i]);
			if(_cellType ==CICellType.eGoldTile || _cellType ==CICellType.eGreenTile || _cellType== CICellType.eSuperTile){
				returnTye = _cellType;
				break;
			}
			
		}
		return returnTye;
	}
	/// <summary>
	/// During a tutorial, this first writes the lesson word and types into mCellData and sets the
	/// index of the cells the lesson allows. It then draws every grid child. Children with index -1
	/// are hidden, and the others are raised to depths 22–24 above the overlay and drawn from cell
	/// data. Outside a tutorial, only the indices already set by earlier code decide what is shown.
	/// </summary>
	public void refreshAllCells(){
		UIGridButton buttonCell = null;
		if(isShowingTutorial())
		{
			Dictionary<string, object> detail = (Dictionary<string, object>)CIGameEngine.Instance().mTutorials[(int)mTutorialState-1];
			string expectedWord = detail["word"].ToString();
			mProposedWord = expectedWord;
			List<object> pos = (List<object>)detail["pos"];
			List<object> cellType = (List<object>)detail["type"];
			for(int i=0; i < expectedWord.Length; i++)
			{
				int nPos = System.Convert.ToInt32(pos[i]);
				CIGameManager.Instance().mCellData[nPos].mChar = expectedWord[i];
				CIGameManager.Instance().mCellData[nPos].mType = (CICellType)System.Convert.ToInt32(cellType[i]);
			
				// Glazed types are stored as a normal tile with the glaze kept in mGlazeType, so
				// the cell gets a normal base and a glaze overlay.
				switch(CIGameManager.Instance().mCellData[nPos].mType){
				case CICellType.eDoubleGlazedTile:
					CIGameManager.Instance().mCellData[nPos].mType =  CICellType.eNormalTile;
					CIGameManager.Instance().mCellData[nPos].mGlazeType = CICellType.eDoubleGlazedTile;
					break;
				case CICellType.eGlazedTile:
					CIGameManager.Instance().mCellData[nPos].mType =  CICellType.eNormalTile;
					CIGameManager.Instance().mCellData[nPos].mGlazeType = CICellType.eGlazedTile;
					break;
				}
				GameObject cellObj = mGridObject.transform.GetChild(nPos).gameObject;
				buttonCell = cellObj.transform.GetChild(0).gameObject.GetComponent<UIGridButton>();
				
				// A lesson cell only becomes interactive when CIGameManager says it passes
				// through. The other lesson cells keep index -1 and stay hidden.
				if(CIGameManager.Instance().shouldPassthroughCell(nPos))
				{
					buttonCell.index = nPos;
				}

				
			}
			// Some states also open cells that are not on the lesson word. The 4_2, 7_2 and 63_2
			// states open one green, gold or ingredient tile found on the board. The remaining
			// branches scan every cell of the mGridSize × mGridSize board for one tile kind.
			if(mTutorialState == TutorialState.eTutoraial4_2){
				int greenTile = CIGameManager.Instance().getAGreenTile();
				if(greenTile>=0){
					GameObject cellObj = mGridObject.transform.GetChild(greenTile).gameObject;
					buttonCell = cellObj.transform.GetChild(0).gameObject.GetComponent<UIGridButton>();
					
					if(CIGameManager.Instance().shouldPassthroughCell(greenTile))
					{
						buttonCell.index = greenTile;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial7_2){
				int goldTile = CIGameManager.Instance().getAGoldTile();
				if(goldTile>=0){
					GameObject cellObj = mGridObject.transform.GetChild(goldTile).gameObject;
					buttonCell = cellObj.transform.GetChild(0).gameObject.GetComponent<UIGridButton>();
					
					if(CIGameManager.Instance().shouldPassthroughCell(goldTile))
					{
						buttonCell.index = goldTile;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial63_2){
				int ingridentTile = CIGameManager.Instance().getAIngridentTile();
				if(ingridentTile>=0){
					GameObject cellObj = mGridObject.transform.GetChild(ingridentTile).gameObject;
					buttonCell = cellObj.transform.GetChild(0).gameObject.GetComponent<UIGridButton>();
					
					if(CIGameManager.Instance().shouldPassthroughCell(ingridentTile))
					{
						buttonCell.index = ingridentTile;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial256_1){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.eCyclerTile){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial211){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredNonClickTile || CIGameManager.Instance().mCellData[i].mType == CICellType.eShutteredClickTile ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial136){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mMove>0 ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial76_1){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.eMutantTile ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
					}
				}
			}else if(mTutorialState == TutorialState.eTutoraial1_3 || mTutorialState== TutorialState.eTutoraial1_4 ){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.eNormalTile ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
						
					}
					
				}
			}else if(mTutorialState == TutorialState.eTutoraial13_1){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.eBasicBlockerTile ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
						
					}
					
				}
			}else if(mTutorialState == TutorialState.eTutoraial56){
				for(int i=0;i<CIGameManager.Instance().mGridSize * CIGameManager.Instance().mGridSize;i++){
					if(CIGameManager.Instance().mCellData[i].mType == CICellType.ePinnedTile ){
						UIGridButton btn = mGridObject.transform.GetChild(i).GetChild(0).gameObject.GetComponent<UIGridButton>();
						btn.index = i;
						
					}
					
				}
			}
			
		}
		mGridObject.GetComponent<UIGrid>().Reposition();
		// count is the child's order in the grid and is used as the cell index. This depends on
		// the grid children being in the same order as mCellData.
		int count = 0;
		foreach(Transform cell in mGridObject.transform)
		{
			buttonCell = cell.GetChild(0).gameObject.GetComponent<UIGridButton>();
			
			if(buttonCell.index != -1)
			{
				UIWidget widget =  cell.GetChild(0).gameObject.GetComponent<UIWidget>();
				cell.GetChild(0).gameObject.SetActive(true);
				widget.depth = 22;
				
				widget = cell.GetChild(2).gameObject.GetComponent<UIWidget>();
				cell.GetChild(2).gameObject.SetActive(true);
				widget.depth = 24;

				widget = cell.GetChild(6).gameObject.GetComponent<UIWidget>();
				cell.GetChild(6).gameObject.SetActive(true);
				widget.depth = 23;
				
				widget = cell.GetChild(4).gameObject.GetComponent<UIWidget>();
				cell.GetChild(6).gameObject.SetActive(true);
				widget.depth = 23;
				widget = cell.GetChild(13).GetChild(0).gameObject.GetComponent<UIWidget>();
				widget.depth = 23;


				UISprite spriteCell = cell.GetChild(0).gameObject.GetComponent<UISprite>();
				//do for the cell sprite
				spriteCell.spriteName = CIGameManager.Instance().getGraphicsForCell(count);
				buttonCell.normalSprite = spriteCell.spriteName;
				buttonCell.pressedSprite = CIGameManager.Instance().getPressedGraphicsForCell(count);
				buttonCell.index = count;
				//drawing the letter on the cell depending on the cellData
				UISprite spriteLetter = cell.GetChild(2).gameObject.GetComponent<UISprite>();
				if(!CIGameManager.Instance().shouldDrawLetter(count))
				{
					spriteLetter.alpha = 0;
				}else{
					spriteLetter.alpha = CIGameManager.Instance().getLetterAlphaForCell(count);
					spriteLetter.spriteName = CIGameManager.Instance().getCharecterAtIndex(count).ToLowerInvariant();
				}
				
				//drawing the timed tile sprite
				UISprite spriteIce = cell.GetChild(3).gameObject.GetComponent<UISprite>();
				
				if(CIGameManager.Instance().mCellData[count].mType == CICellType.eTimedTile)
				{
					spriteIce.gameObject.SetActive(true);
				}else{
					spriteIce.gameObject.SetActive(false);
				}
				
				
				//Drawing the glazed tile sprite
				UISprite spriteGlazed = cell.GetChild(6).gameObject.GetComponent<UISprite>();
				buttonCell.gameObject.transform.localScale =Vector3.one;
				if(CIGameManager.Instance().hasGlazeForCell(count))
				{
				
					// Glazed cells have their button shrunk to 80% so the glaze sprite frames it.
					Vector3 wordScale = new Vector3(0.8f,0.8f,1.0f);
					buttonCell.gameObject.transform.localScale =wordScale;
					spriteGlazed.gameObject.SetActive(true);
					spriteGlazed.spriteName = CIGameManager.Instance().getGraphicsForCellType(CIGameManager.Instance().mCellData[count].mGlazeType);
				}else{
					spriteGlazed.gameObject.SetActive(false);
				}
				
				CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
				// Hides the letter of the same cell in the CIGameScreen grid. That is a separate
				// grid from the one this controller draws.
				spriteLetter = myScreen.mGridObject.transform.GetChild(buttonCell.index).GetChild(2).gameObject.GetComponent<UISprite>();				
				spriteLetter.alpha = 0;
				
				// For non-passthrough cells, the depths of the glaze (child 6) and button (child
				// 0) are swapped, which reverses which one is drawn on top.
				if(!CIGameManager.Instance().shouldPassthroughCell(count))
				{
					UIWidget widget1 =  cell.GetChild(6).gameObject.GetComponent<UIWidget>();
					UIWidget widget2 =  cell.GetChild(0).gameObject.GetComponent<UIWidget>();
					int depth = widget1.depth;
					widget1.depth = widget2.depth;
					widget2.depth = depth;
				}
				
				
				if(CIGameManager.Instance().mCellData[count].mType == CICellType.eCyclerTile){
					
					cell.GetChild(13).gameObject.SetActive(true);
				}else{
					cell.GetChild(13).gameObject.SetActive(false);
				}
				
				
			}else{
				
				cell.GetChild(0).gameObject.SetActive(false);
				cell.GetChild(2).gameObject.SetActive(false);
				cell.GetChild(6).gameObject.SetActive(false);
			}
			count++;
		}
		
		// Cells in the current selection path get their normal and pressed sprites swapped, so
		// they keep the pressed look.
		for(int i=0; i<CIGameManager.Instance().mPathStack.Count; i++)
		{
			int pos = CIGameManager.Instance().mPathStack[i].mPos;
			GameObject cellObj = mGridObject.transform.GetChild(pos).gameObject;
			
			buttonCell = cellObj.transform.GetChild(0).gameObject.GetComponent<UIGridButton>();
			
			buttonCell.normalSprite = CIGameManager.Instance().getPressedGraphicsForCell(pos);
			buttonCell.pressedSprite = CIGameManager.Instance().getGraphicsForCell(pos);
		}
		
	}
	
	/// <summary>
	/// In eTutoraial1_3 and 1_4 the highlight keeps running. Other tutorials stop the highlight
	/// loop here.
	/// </summary>
	public void removeHighlight(){
		if(mTutorialState == TutorialState.eTutoraial1_3 || mTutorialState== TutorialState.eTutoraial1_4)
			return;
		if(mIsShowingHighlightAnim){
			mIsShowingHighlightAnim = false;
			highlightAnimForCells();
		}
	}
	
	protected void OnDestroy() {
		if(tutorialController != null){
			tutorialController = null;
		}
	}

	protected void OnDisable() {
	}
	
	protected void OnEnable() {
	}
	
	/// <summary>
	/// Sets the seasonal background, lets CIGameScreen attach cell actions to this grid, and draws
	/// the grid once.
	/// </summary>
	private void Start () {
		mBackground.spriteName = CIUtilities.Instance().getBackgroundSpriteForSeason();

		CIGameScreen myScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		myScreen.setCellAction(mGridObject);
		refreshAllCells();
	}
	
	/// <summary>
	/// Hides the description panel and background during the 1.6 s special-tile reveal, then calls
	/// showAllElements.
	/// </summary>
	private void hideAndShowElementsLater(){
		mTutorialDescriptionWithImage.SetActive(false);
		mSkipButton.SetActive(false);
		mBackground.gameObject.SetActive(false);
		Invoke("showAllElements",1.6f);
	}
	/// <summary>
	/// Fades the tutorial screen back in from alpha 0 over 0.4 s and marks the display as complete.
	/// </summary>
	private void showAllElements(){
		mTutorialScreen.GetComponent<UIWidget>().alpha = 0;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,"time",0.4f,"onUpdate", "updateAlpha"));
		mTutorialDescriptionWithImage.SetActive(true);
		mSkipButton.SetActive(false);
		mBackground.gameObject.SetActive(true);
		isTutorialDisplayCompleted = true;
	}

	/// <summary>
	/// In eTutoraial4_2 or 7_2, a cell click ends the tutorial through endTutorial.
	/// </summary>
	public void excecuteDismissOnCellClickCheck () {
		if(CITutorialController.Instance ().isShowingTutorial ()){
			if(mTutorialState == CITutorialController.TutorialState.eTutoraial4_2 || mTutorialState == CITutorialController.TutorialState.eTutoraial7_2){
				CITutorialController.Instance ().endTutorial (false);
			}
		}
	}
}
