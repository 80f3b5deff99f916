/*
 * Drives the powerup tutorial overlay during play, shown for the powerup currently selected on the
 * game screen. startTutorial picks the label, the cancel button and the loading indicator for that
 * powerup, fades the overlay in and lines its icon up with the touched button. endTutorial fades
 * it out, or hides it at once when the game is over, and resumes time. For the replacer,
 * replaceTileOf fills a letter carousel that leaves out the current letter; onCellClick then hands
 * the picked letter to the game screen. The iTween callbacks updatePowerUpAlpha and removeTutorial
 * are found by name string, so renaming them stops the fades from reaching them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Zalretra.NGUI;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;

public class CIPowerupTutorial: MonoBehaviour {
	/// <summary>
	/// Static reference set in Awake and cleared in OnDestroy; Instance() falls back to a scene
	/// search when it is null.
	/// </summary>
	private static CIPowerupTutorial tutorialController;
	public GameObject mTutorialScreen;
	public GameObject mTutorialDescription1;
	public GameObject mTutorialDescription;
	public GameObject mFreezeAnimateObject;
	public GameObject mTutorialIcon;
	public GameObject mTopBackground;
	public GameObject mBottomWidget;
	public GameObject mReplaceSelectGrid;
	public GameObject mReplaceSelectGridPanel;
	public GameObject mLoadingIndicator;
	public GameObject mClickedButton;
	public GameObject mReplacerPointer;
	public GameObject mCancelButton;
	public ActivityIndicator  mActivityIndicator ;
	/// <summary>
	/// True from the end of startTutorial until endTutorial; while set, startTutorial only
	/// refreshes the label text.
	/// </summary>
	private bool mShowingTutorial;
	/// <summary>
	/// Letters for the replacer: replaceTileOf swaps out the first entry and onCellClick appends
	/// the chosen letter.
	/// </summary>
	public List<char> mReplaceTiles;
	/// <summary>
	/// Maps a grid button index to its letter, so index 0 is 'A' and index 25 is 'Z'.
	/// </summary>
	private string mReplaceLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	public bool mIsShowingHighlightAnim;
	/// <summary>
	/// Set in OnEnable so the first carousel settle after enabling recenters on a default cell;
	/// cleared after that recenter.
	/// </summary>
	private bool replacerRunning;
	public GameObject mPanelRotation;
	
	public bool mIsIntroHint;
	
	public CIPowerupTutorial() {
		
	}
	
	/// <summary>
	/// Awake sets the instance. If no component is awake yet, this looks up the component in the
	/// scene, which keeps its serialized references.
	/// </summary>
	public static CIPowerupTutorial Instance() {
		
		if(tutorialController == null) {
			tutorialController = FindObjectOfType<CIPowerupTutorial>();
		}
		
		return tutorialController;
	}
	
	/// <summary>
	/// Target of the fade tweens, which pass the current alpha from 0 to 1 or from 1 to 0.
	/// </summary>
	private void updatePowerUpAlpha(float inValue) {
		
		UIWidget widget = mTutorialScreen.GetComponent<UIWidget>();
		
		widget.alpha = inValue;
		
	}

	/// <summary>
	/// Rotates the labels, panel and icon to the game's inversion angle; when the angle is not
	/// zero, the secondary label sits at y -25 instead of 15.
	/// </summary>
	private void UIElementsOrientaion(){

			float angle=  CIGameManager.Instance().getAngleOfInversion ();
			Vector3 Angle =  new Vector3(0,0,angle);
			mTutorialDescription1.transform.localEulerAngles = Angle;
			mTutorialDescription.transform.localEulerAngles = Angle;
			mPanelRotation.transform.localEulerAngles = Angle;
			mTutorialIcon.transform.localEulerAngles = Angle;
			if(angle==0)
				mTutorialDescription1.transform.localPosition = new Vector3(0,15,0);
			else
				mTutorialDescription1.transform.localPosition = new Vector3(0,-25,0);


	}


	public void startTutorial(int inState = 0) {

		UIElementsOrientaion ();
		
		CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		
		// Update the sprite images.
		
		var imageString = powerUpManager.GetPowerupValue(PowerupType.kPowerupTypeStratergizer,(int)gameScreen.mPowerUpSelectionState,PowerupParam.kPowerupParamImage)as string;;
		
		string normalImageName = imageString + "_normal";
		
		int powerupId = powerUpManager.ConvertEnumToID(PowerupType.kPowerupTypeStratergizer,(int)gameScreen.mPowerUpSelectionState);
		
		string descriptionName = powerUpManager.getPowerupTutorialString(powerupId, inState);
		
		string localizedText = CILocalizationManager.Instance().Get(descriptionName);
		
		UILabel mTutorialDescriptionText = mTutorialDescription.GetComponent<UILabel>();
		
		// A second call while the overlay is up only changes the text, with no new fade or layout.
		if (isShowingTutorial()) {
			
			mTutorialDescriptionText.text = localizedText;
			return;
		}
		
		mReplacerPointer.SetActive(false);

		mIsIntroHint = false;
		
		// Shuffle, Refill, Time Freeze and the introductory hint cannot be cancelled; the intro
		// hint flag is used up here and kept in mIsIntroHint.
		if(gameScreen.mPowerUpSelectionState == PowerupStratergizerType.kPowerupStratergizerTypeShuffle
				||gameScreen.mPowerUpSelectionState == PowerupStratergizerType.kPowerupStratergizerTypeRefill 
				|| gameScreen.mPowerUpSelectionState == PowerupStratergizerType.kPowerupStratergizerTypeTimeFreeze 
				||	CIPowerupUsageHintController.Instance().mIsIntroductoryHint) {

			if(CIPowerupUsageHintController.Instance().mIsIntroductoryHint ){
				mIsIntroHint = true;
				CIPowerupUsageHintController.Instance().mIsIntroductoryHint = false;
			}


			mCancelButton.SetActive(false);
		} else {
			mCancelButton.SetActive(true);
		}
		
		// The label chosen here is the one that gets the final text below. Replacer and Refill use
		// the secondary label, and only Refill shows the spinning loading indicator.
		switch(gameScreen.mPowerUpSelectionState) {
			case PowerupStratergizerType.kPowerupStratergizerTypeReplacer: {
				mTutorialDescription.SetActive(false);
				mTutorialDescriptionText = mTutorialDescription1.GetComponent<UILabel>();
				mTutorialDescriptionText.text = localizedText;
				mTutorialDescription1.SetActive(true);
				mLoadingIndicator.SetActive(false);
				mActivityIndicator.StopAnimating();

				break;
			}
			case PowerupStratergizerType.kPowerupStratergizerTypeRefill:{
				
				mReplaceSelectGridPanel.SetActive(false);
				mTutorialDescriptionText = mTutorialDescription1.GetComponent<UILabel>();
				mTutorialDescriptionText.text = localizedText;
				mTutorialDescription.SetActive(false);
				mTutorialDescription1.SetActive(true);
				mLoadingIndicator.SetActive(true);
				mActivityIndicator.StartAnimating();
				break;
			}
			default: {
				
				mReplaceSelectGridPanel.SetActive(false);
				mTutorialDescription.SetActive(true);
				mTutorialDescription1.SetActive(false);
				mLoadingIndicator.SetActive(false);
				mActivityIndicator.StopAnimating();
				break;
			}
		}
		
		mShowingTutorial = true;
		NGUITools.SetActive(mTutorialScreen, true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.4, "onUpdate", "updatePowerUpAlpha"));
		
		// Aligns the icon with the touched button, or with mClickedButton when there is no touch.
		GameObject go = null;
		if (UICamera.currentTouch != null) {
			go = UICamera.currentTouch.current;
		}
		else {
			go = mClickedButton;
		}
		if (go != null)
		{
			Vector3 pos = mTutorialIcon.transform.position;
			// Example: icon y 2 and button y -1 give an offset of 3, so a bottom widget at 0 jumps
			// to -3 and slides back to 0 after the fade-in.
			float offset = pos.y - go.transform.position.y;
			pos.x = go.transform.position.x;
			mTutorialIcon.transform.position = pos;
		
			pos = mBottomWidget.transform.position;
			pos.y -= offset;
			mBottomWidget.transform.position = pos;
		
			pos.y += offset;
			iTween.MoveTo(mBottomWidget, iTween.Hash("position", pos, "time", 0.6, "delay", 0.4, "easeType", iTween.EaseType.linear));
		}
		
		UISprite tutorialSprite = mTutorialIcon.GetComponent<UISprite>();
		tutorialSprite.spriteName = normalImageName;
	   
		mTutorialIcon.transform.GetChild(0).localScale = Vector3.one;
		// The icon's child is reset to normal scale first, so the looping pulse between 1.5 and 1
		// does not build on a leftover scale.
		iTween.ScaleFrom(mTutorialIcon.transform.GetChild(0).gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 1.0, "looptype", "pingPong", "easeType", iTween.EaseType.linear, "delay", 0.4f));
	   
		mTutorialDescriptionText.text = localizedText;
		
	}
	
	/// <summary>
	/// Acts only when the tapped tile is the centered carousel cell and replaceTileOf has already
	/// stored a letter.
	/// </summary>
	private void onCellClick() {
		DebugUtility.Log("onCellClick - Powerup");
		GameObject selectedCell = mReplaceSelectGrid.GetComponent<UICenterOnChild>().centeredObject.transform.GetChild(0).gameObject;
		
		
		
		if ((mReplaceTiles.Count > 0) && (selectedCell == UICamera.currentTouch.current)) {
			GameObject go = UICamera.currentTouch.current;
			
			if (go == null) {
				return;
			}
			
			UIGridButton tile = go.GetComponent<UIGridButton>();
			
			
			if (tile == null) {
				return;
			}
			int tileIndex = tile.index;
			
			CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			
			// The button's index was set by replaceTileOf and already skips the current letter.
			mReplaceTiles.Add(mReplaceLetters[tileIndex]);
			
			if (mIsShowingHighlightAnim) {
				mIsShowingHighlightAnim = false;
			}
			
			gameScreen.replaceTiles();
		}
	}
	
	/// <summary>
	/// Shows the time freeze countdown in place of the top background; endTutorial swaps them back.
	/// </summary>
	public void updateTutorial(float inValue) {
		
		mFreezeAnimateObject.SetActive(true);
		mTopBackground.SetActive(false);
		UILabel timeFreezerRemainingTime = mFreezeAnimateObject.GetComponent<UILabel>();
		timeFreezerRemainingTime.text = inValue.ToString();
	}
	
	/// <summary>
	/// Gives back the one powerup of the selected type, then closes the overlay and tells the game
	/// screen.
	/// </summary>
	public void cancelTutorial() {
		CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		PowerupManager.SharedInstance().AddPowerup(PowerupType.kPowerupTypeStratergizer, (int)gameScreen.mPowerUpSelectionState, 1);
		Instance().endTutorial();
		gameScreen.postDismissPowerupTutorial();
	}
	
	public void endTutorial() {

		
		
		// Does nothing when no tutorial is showing.
		if (isShowingTutorial() == true) {
			
			iTween.Stop(mTutorialIcon, true);
			
			mShowingTutorial = false;
			
			// At game over the overlay is hidden at once with no fade; otherwise removeTutorial
			// runs when the fade-out ends.
			if (CIGamePlayer.Instance().mGameOver == true) {
				
				UIWidget widget = mTutorialScreen.GetComponent<UIWidget>();
				widget.alpha = 0.0f;
				
				removeTutorial();
			}
			else {
				iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.4, "onUpdate", "updatePowerUpAlpha", "oncomplete", "removeTutorial", "oncompletetarget", gameObject));
			}
			CIGameScreen gamescreen =UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
			// Time resumes and the freeze countdown is hidden on both paths, before any fade
			// finishes.
			gamescreen.resumeTime();
			mFreezeAnimateObject.SetActive(false);
			mTopBackground.SetActive(true);
			
		}
	}
	
	private void removeTutorial() {
		NGUITools.SetActive(mTutorialScreen, false);
	}
	public void replaceTileOf(char inChar) {
		
		// Drops the oldest entry before adding, so a list of one letter stays at one.
		if (mReplaceTiles.Count > 0) {
			
			mReplaceTiles.RemoveAt(0);
			mReplaceTiles.Add(inChar);
		}
		else {
			mReplaceTiles.Add(inChar);
		}
		
		CIGameScreen gameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		PowerupManager powerUpManager = PowerupManager.SharedInstance();
		
		int powerupId = powerUpManager.ConvertEnumToID(PowerupType.kPowerupTypeStratergizer, (int)gameScreen.mPowerUpSelectionState);
		string descriptionName = powerUpManager.getPowerupTutorialString(powerupId, 1);
		string localizedText = CILocalizationManager.Instance().Get(descriptionName);
		
		// The localized text takes the current letter as format argument {0}.
		localizedText = string.Format(localizedText, inChar);
		
		UILabel mTutorialDescriptionText = mTutorialDescription1.GetComponent<UILabel>();
		mTutorialDescriptionText.text = localizedText;
		
		mIsShowingHighlightAnim = true;
		
		int cellNumber = 0;
		
		// Builds the carousel without the current letter by stepping past it. Example: for 'C',
		// the cells get indices 0, 1, 3, 4 and show a, b, d, e.
		foreach (Transform child in mReplaceSelectGrid.transform) {
			
			if (inChar == mReplaceLetters[cellNumber]) {
				++cellNumber;
			}
			UIGridButton gridButton = child.GetChild(0).gameObject.GetComponent<UIGridButton>();
			gridButton.index = cellNumber;
			gridButton.mDeferredExecution = true;
			EventDelegate.Add(gridButton.onClick, new EventDelegate.Callback(onCellClick));
			UISprite backgroundSprite = child.GetChild(1).gameObject.GetComponent<UISprite>();

			backgroundSprite.spriteName = mReplaceLetters[cellNumber].ToString().ToLowerInvariant();
			
			++cellNumber;
		}

		mReplaceSelectGridPanel.SetActive(true);
	}
	protected void Awake() {
		
		tutorialController = this;
		
		mReplaceTiles = new List<char>();
		
		mShowingTutorial = false;
		// Cleared here, so startTutorial uses mClickedButton only if it is set after Awake.
		mClickedButton = null;
	}
	
	public bool isShowingTutorial() {
		
		return mShowingTutorial;
	}
	
	protected void OnDestroy() {
		// Clearing the reference makes Instance() search the scene again.
		if (tutorialController != null) {
			tutorialController = null;
		}
	}
	
	protected void OnDisable()
	{
	}
	
	protected void OnEnable()
	{
		replacerRunning=true;

		// Each time the carousel finishes centering, its sprites are re-tinted.
		mReplaceSelectGrid.GetComponent<UICenterOnChild>().onFinished = refreshTheReplacerSprites;
	}

	void refreshTheReplacerSprites()
	{
		mReplacerPointer.SetActive (true);
		// Taken before any recenter below, so the tint uses the cell that was centered when the
		// callback ran.
		GameObject currentCentralObject = mReplaceSelectGrid.GetComponent<UICenterOnChild>().centeredObject;
		if(replacerRunning)
		{

			UIRootAdjustment adjust=NGUITools.FindInParents<UIRootAdjustment>(this.gameObject);
			// Right after enabling, the carousel centers on child 3 when the root scale is not 1
			// and on child 5 otherwise.
			if(adjust.mScale!=1f){
				mReplaceSelectGrid.GetComponent<UICenterOnChild>().CenterOn(mReplaceSelectGrid.transform.GetChild(3));
			}else{
				mReplaceSelectGrid.GetComponent<UICenterOnChild>().CenterOn(mReplaceSelectGrid.transform.GetChild(5));
			}
			replacerRunning=false;
		}
		foreach (Transform child in mReplaceSelectGrid.transform) {
			
			// The centered cell is tinted white and every other cell grey at 0.588.
			if(child.gameObject==currentCentralObject)
			{
				(currentCentralObject.transform.GetChild(1).gameObject.GetComponent<UISprite>()).color = (new Color(1, 1, 1));
			}
			else
			{
				(child.GetChild(1).gameObject.GetComponent<UISprite>()).color = (new Color(0.588f, 0.588f, 0.588f));
			}
			
		}
	}
}
