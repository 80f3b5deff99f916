/*
 * Drives the dialog shown just before a level is finally lost. It fills in the goal summary, fail
 * reason, tip and target score, then offers a save-me powerup, either alone or bundled with a
 * random booster in a combo pack, so the player can keep playing. levelFailAction is the entry
 * point: it lays out goals through SecondaryGoalUpdate, which finishes with GlazeGoalUpdate, sets
 * up the powerup section, may raise a free-powerup alert, and slides the dialog in, running
 * animatePlayOnButton when the slide completes. Whether m_comboOffer is active is the shared state
 * that decides which id is bought (GetBuyPowerupId) and which save-me is consumed
 * (GetSaveMePowerupId). Play-on resumes the board through UsePowerupAndPlayOn, while ending the
 * game hands over to CILevelFailController and deletes the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.LocalizationManager;


public class CILevelPreFailureController : MonoBehaviour {
	
	#region Public Variables
	
	/// <summary>
	/// Its UILabel gets the fail reason in levelFailAction; mFailReasonLabel below gets the
	/// pre-failure tip instead.
	/// </summary>
	public		GameObject		mLevelFailReasonLabel;
	public      GameObject		mScorePanel;
	/// <summary>
	/// Holds the UILabel that shows the formatted target score.
	/// </summary>
	public      GameObject      mScoreObject;
	/// <summary>
	/// Final fail view that endGameActionAnimation switches to after hiding mPreLevelFailObject.
	/// </summary>
	public      GameObject      mLevelFailObject;
	public      GameObject      mPreLevelFailObject;
	public		GameObject		mGameScreenObject;
	public		UIButton		mPlayOnButton;
	public		UISprite		mGoalStatusSprite;
	/// <summary>
	/// Container for the tile goals; the left, right and glaze goal objects are read by child
	/// index: 0 is the tile sprite, 2 the count label, 3 the done or not-done status sprite.
	/// </summary>
	public		GameObject		mSecondaryGoalObject;
	public		GameObject		mSecondaryGoalLeft;
	public		GameObject		mSecondaryGoalRight;
	public		GameObject		mGlazeGoalObject;
	public		UISprite		mBackground;
	public		GameObject		mPowerupObject;
	/// <summary>
	/// Single save-me button; its id is the default for both the purchase id and the save-me id
	/// when no combo offer is shown.
	/// </summary>
	public      PowerupButton   mPowerupButton;
	public      UILabel         mPowerupLabel;
	public      UILabel         mFailReasonLabel;
	public      GameObject      mBottomPanel;
	public      GameObject      mObjectivePanel;
	public		GameObject		mCloseButton;
	public		GameObject		mPlayOnObject;
	public		GameObject		mEndGameObject;
	/// <summary>
	/// A scale above 1 switches Awake to the compact layout.
	/// </summary>
	public		UIRootAdjustment mRoot;
	public		GameObject		mLevelMapObject;
	public      UILabel         mBoosterDescription;
	
	/// <summary>
	/// Popped in from zero scale by displayComboOffer.
	/// </summary>
	public		GameObject		mCombopackObject;
	/// <summary>
	/// Its activeSelf is the switch read by GetBuyPowerupId, GetSaveMePowerupId, playOnAction and
	/// CheckFreeAlertOnEnable to choose between combo and single-powerup behaviour.
	/// </summary>
	public      GameObject      m_comboOffer;
	public      PowerupButton   m_comboPowerupButton1;
	public      PowerupButton   m_comboPowerupButton2;
	public      UILabel         m_comboPowerupLabel1;
	public      UILabel         m_comboPowerupLabel2;
	
	#endregion
	
	#region Private variables
	
	/// <summary>
	/// Sentinel returned when no powerup could be picked; GetComboPowerup compares against it to
	/// try a second config.
	/// </summary>
	private const int kPowerupIdNone = 1021;
	
	/// <summary>
	/// Pack id of the combo offer set in UpdatePowerupButtonSection; used as the purchase id and to
	/// look up the pack's benefits in playOnAction.
	/// </summary>
	private int m_comboId;
	
	#endregion
	
	/// <summary>
	/// SecondaryGoalUpdate may have hidden these containers on an earlier showing with no target
	/// tiles, so each showing starts with all of them visible before the layout code decides again.
	/// </summary>
	private void OnEnable() 
	{
		//re-activate the children
		mSecondaryGoalObject.SetActive(true);
		mSecondaryGoalLeft.SetActive(true);
		mSecondaryGoalRight.SetActive(true);
	}
	
	/// <summary>
	/// Falls back to the generic booster description when GetDescription finds no matching config
	/// entry.
	/// </summary>
	private void setDescription() {
		string description = GetDescription ();
		if (string.IsNullOrEmpty(description)) {
			mBoosterDescription.text = CILocalizationManager.Instance().Get("prefail_booster_desc");
		} else {
			mBoosterDescription.text = description;
		}
	}
	
	/// <summary>
	/// Scans the boosters, savemes and stratergizers lists of the powerup config for an entry whose
	/// id equals GetBuyPowerupId and builds the key "&lt;product_id&gt;_description"; with no match
	/// the result stays empty, and a missing list key makes the cast throw.
	/// </summary>
	private string GetDescription()
	{
		string description = string.Empty;
		Dictionary<string, object> configuration = (Dictionary<string, object>)CIGameEngine.Instance().mPowerUpDetails;
		List<object> powerupStratergizers = (List<object>)configuration["stratergizers"];
		List<object> boosters = (List<object>)configuration["boosters"];
		List<object> saveme = (List<object>)configuration["savemes"];
		for(int index = 0; index < boosters.Count; index++)
		{
			Dictionary<string, object> booster = (Dictionary<string, object>)boosters[index];
			int currentBoosterId = Convert.ToInt32(booster["id"]);
			// GetBuyPowerupId is evaluated on every pass, so with the combo panel active the combo
			// pack id is what gets matched.
			if(currentBoosterId == GetBuyPowerupId())
			{
				string boosterName = booster["product_id"] as string;
				description = CILocalizationManager.Instance().Get(boosterName+"_description");
			}
		}
		for(int index = 0; index < saveme.Count; index++)
		{
			Dictionary<string, object> booster = (Dictionary<string, object>)saveme[index];
			int currentBoosterId = Convert.ToInt32(booster["id"]);
			if(currentBoosterId == GetBuyPowerupId())
			{
				string boosterName = booster["product_id"] as string;
				description = CILocalizationManager.Instance().Get(boosterName+"_description");
			}
		}
		// This list is searched last, so if the same id appears in several lists, a match here
		// overwrites earlier ones.
		for(int index = 0; index < powerupStratergizers.Count; index++)
		{
			Dictionary<string, object> powerupStratergizer = (Dictionary<string, object>)powerupStratergizers[index];
			int currentPowerupStratergizerId = Convert.ToInt32(powerupStratergizer["id"]);
			if(currentPowerupStratergizerId == GetBuyPowerupId())
			{
				string boosterName = powerupStratergizer["product_id"] as string;
				description = CILocalizationManager.Instance().Get(boosterName+"_description");
			}
		}
		return description;
	}
	
	private void Awake() 
	{
		// In the compact layout the play-on object is moved to x 0, y 60, and the close button
		// takes the place of the end-game button.
		if (mRoot.mScale > 1f) { //when using the iPad1 adjustment - we don't have space to display the animating play on button
			//move it up
			Vector3 localPos = new Vector3(0f,0f,0f);
			localPos = mPlayOnObject.transform.localPosition;
			localPos.x = 0; //HACK : workaroud for alignment issue in iPad1 in multi reason fails
			localPos.y = 60f;
			mPlayOnObject.transform.localPosition = localPos;
			//activate the close button
			mCloseButton.SetActive(true);
			mEndGameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start() 
	{
		//Set the correct backgroung for the level fail screen
		mBackground.spriteName = Zalretra.Utilities.CIUtilities.Instance().getBackgroundSpriteForSeason();
	}
	
	private void ShowFreePowerupAlert() 
	{
		PowerupManager manager = PowerupManager.SharedInstance();
		// name is a localization key; it is passed through Get when the alert is built.
		string name = manager.GetPowerupValue(mPowerupButton.GetButtonId(), PowerupParam.kPowerupParamName) as string;
		string image = manager.GetPowerupValue(mPowerupButton.GetButtonId(), PowerupParam.kPowerupParamImage) as string;
		string powerupImageSprite =  image + "_normal";
		
		AlertController alert = AlertController.SharedInstance();
		// With no alert instance, nothing is shown and the game stays on this dialog.
		if (null != alert){
			string title = CILocalizationManager.Instance().Get("soclose");
			string message = CILocalizationManager.Instance().Get("continue_playing");
			string buttonName = CILocalizationManager.Instance().Get("continue");
			// Only the OK status of this alert leads to play-on, through OnAlertClosed.
			alert.InitAlertWithImage(title, message, powerupImageSprite, CILocalizationManager.Instance().Get(name), 
				                     new AlertDelegate(OnAlertClosed), null, buttonName, null, 0, AlertCloseButtonStatus.kDisplayClose);
			alert.m_alertType = AlertType.kAlertTypeWithImage;
			alert.Show();
		}		
	}
	
    /// <summary>
    /// Decides whether the player was close enough to winning for the play-on button to wobble. A
    /// multi-reason fail never animates; otherwise any one of these is enough: 1 to 50 points short
    /// (30 short animates, 0 or 51 does not), exactly one tile left, or the glaze check failing
    /// with exactly one glaze remaining.
    /// </summary>
    private bool canAnimatePlayOnButton()
	{
		bool 	canAnimate = false;
		int 	scoreLeft = CIGamePlayer.Instance().getScoreLeft();
		bool 	isMultiReason = CIGamePlayer.Instance().isMultiReasonFail();
		
		if (isMultiReason)
		{
			canAnimate = false;
		}
		else if (scoreLeft > 0 && scoreLeft <= 50)
		{
			canAnimate = true;
		}
		else if (CIGamePlayer.Instance().getTilesLeft() == 1)
		{
			canAnimate = true;
		}
		else if (!CIGameManager.Instance().canPassGalzeTileCheck() &&
					CIGameManager.Instance().numberOfGlazes() == 1)
		{
			canAnimate = true;
		}
		
		return canAnimate;
	}
	
	public void displayComboOffer()
	{
		// The pack object is hidden first and only shown again when getOfferRemainingTime sets
		// isExpired to true through the ref argument.
		mCombopackObject.SetActive (false);
		BoosterOfferIAPDialog.SharedInstance().setOfferLocation(OfferLocation.kOfferLocationLevelMap);
		BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
		bool isExpired = false;
		
		BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref isExpired);
		
		if (isExpired) {
			Vector3 localPos = new Vector3(0f, 0f, 0f);
			// Starting from zero scale makes the tween grow the pack to full size over 0.8
			// seconds.
			mCombopackObject.transform.localScale = localPos;
			iTween.ScaleTo(mCombopackObject, iTween.Hash("x", 1, "y", 1, "time", 0.8));
			mCombopackObject.SetActive (isExpired);
		}
	}
	
	
	private void OnAlertClosed(AlertCloseStatus closeStatus) 
	{
		// Any other close status leaves the dialog up and the flag unset, so the free alert can
		// appear on a later fail.
		if (AlertCloseStatus.kAlertCloseStatusOk == closeStatus)
		{
			UsePowerupAndPlayOn();
			// CheckFreeAlertOnEnable reads this flag and skips the alert once it is true.
			CIGamePlayer.Instance().SetBoolInProgress("is_level_lost_once", true); //So that it does not appear next time the fail is triggerred
		}
	}
	
	private void postLevelFailAction() 
	{
		//Display the Objective and booster now
		mBottomPanel.SetActive(true);
		// Both panels are revealed before the slide-in starts.
		mObjectivePanel.SetActive(true);
		
	}
	
	//invoked when the iTween on "moveDialog" method finishes. 
	//This is needed to make sure the iTween does not override this.
	private void animatePlayOnButton()
	{
		//Stop any Itween associated with the play on object
		iTween.Stop(mPlayOnObject);
		//reset the rotation, sine itween does not handle resetting itself
		mPlayOnObject.transform.localRotation = Quaternion.identity;
		// Clearing the animating flag at the end of the slide-in is what lets playOnAction,
		// endGameAction and levelFailCloseAction respond; until then they return early.
		CIGamePlayer.Instance().setAnimating(false);
		//Add the animation to the PlayOnButton
		if(canAnimatePlayOnButton())
		{
			// Wobbles the button 5 degrees on z for 1.5 seconds, looping back and forth, after a
			// 0.5 second delay.
			iTween.PunchRotation(mPlayOnObject, iTween.Hash("z",5, "time", 1.5, "looptype", "pingPong", "delay", 0.5f));
		}
	}
	
	public void levelFailAction()
	{
		//Display the Objective and booster now
		postLevelFailAction();	
		// Slides the dialog in over 0.8 seconds; when the tween completes it calls
		// animatePlayOnButton on this object, which also clears the animating flag.
		CIGameManager.Instance().animateDialog(mPreLevelFailObject, iTween.Hash("x",-1, "time", 0.8, "oncomplete", "animatePlayOnButton", "oncompletetarget", this.gameObject));
		// Level config is keyed "level_<number>"; the first entry of target_score is compared with
		// the total score to pick the goal status sprite.
		Dictionary<string,object>configuration = (Dictionary<string,object>)CIGameEngine.Instance().mLevelDetails["level_"+CIGamePlayer.Instance().mCurrentLevel];
		
		SecondaryGoalUpdate();
		
		//Set the goal status
		mGoalStatusSprite.spriteName = GetStatusSprite ((CIGamePlayer.Instance().mTotalScore >= (int)Convert.ToDecimal(((List<object>)configuration["target_score"])[0])));
		
		//update the fail reason lable
		UILabel failReasonComponent = mLevelFailReasonLabel.GetComponent<UILabel>();
		failReasonComponent.text = CIGamePlayer.Instance().levelFailReason();
		
		//Update the target score
		UILabel targetScoreComponent = mScoreObject.GetComponent<UILabel>();
		// The score is formatted with group separators, so 12500 becomes "12,500" under a culture
		// using commas, followed by the localized word for points.
		int ts = CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel);
		targetScoreComponent.text = string.Format("{0:#,###0}", ts) + " " + CILocalizationManager.Instance().Get("points");
		
		
		mFailReasonLabel.text = CIGamePlayer.Instance().preFailureTip();
		
		// Must run before CheckFreeAlertOnEnable, which reads the combo panel state and the button
		// id set here.
		UpdatePowerupButtonSection();
		
		CheckFreeAlertOnEnable();
		
		//Combo offer
		displayComboOffer();
		
	}
	
	//This method is invoked when the player taps on the close button displayed on the left upper corner of the screen.
	//This is enabled only for ipad devices.
	public void levelFailCloseAction()
	{           
		//If the level has not finished animating, don't do the animation
		if (CIGamePlayer.Instance().isAnimating())
		{
			// Ignored until animatePlayOnButton clears the animating flag.
			return;
		}
		
		//make the engage panel inactive
		gameObject.SetActive(false);
		
		//If the player has not read the pre failure story line, set this variable. This will then load the map to cloud on level selection
		CIGamePlayer.Instance().mGoToLevelMap = true;
		
		//trigget the level map construct
		CILevelMapController levelMapController = mLevelMapObject.GetComponent<CILevelMapController>();
		levelMapController.showLevelMap(true, false, true);
	}
	
	public void endGameAction()
	{
		// The click sound plays even when the tap is then ignored because of the animating flag.
		CIMainController.Instance().playClickSound();
		
		//If the level has not finished animating, don't do the animation
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		
		//Need to trigger this animation from here, since we do not know which among paths pandas/soda will end up in level fail condition
		//So this is only way to trigger it. There are other method call than endGame that gets invoked when the player has run out of steps
		endGameActionAnimation();
		
	}
	
	/// <summary>
	/// Swaps this dialog for the final fail view, resumes music, clears the powerup cached by
	/// UsePowerupAndPlayOn and deletes the game in progress.
	/// </summary>
	private void endGameActionAnimation()
	{
		//Drop the Pre level failure controller view and show the level fail view
		mPreLevelFailObject.SetActive(false);
		mLevelFailObject.SetActive(true);
		CILevelFailController levelFailController = mLevelFailObject.GetComponent<CILevelFailController>();
		levelFailController.levelFailAction();
		
		//Game ENded - Resume the game music
		CIMainController.Instance().playGameMusic(false);
		PowerupManager.SharedInstance().ClearLevelFailPowerupCache();//Clear cache on level fail
		CIGamePlayer.Instance().deleteGame();
	}
	
	/// <summary>
	/// Three paths: a usable save-me (or combo pack) is used at once; without the combo panel the
	/// buy dialog opens and buyDialogCallback runs afterwards; with the combo panel the pack's
	/// benefits are added to the inventory and buyDialogCallback is called directly.
	/// </summary>
	public void playOnAction()
	{	
		CIMainController.Instance().playClickSound();
		
		//If the level has not finished animating, don't do the animation
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		PowerupManager manager = PowerupManager.SharedInstance();
		// With the combo panel active this is m_comboId, so CanUsePowerup is asked about the pack
		// rather than the save-me.
		int powerupId = GetBuyPowerupId();
		if (manager.CanUsePowerup(powerupId)){
			UsePowerupAndPlayOn();
		} else {
			if(!m_comboOffer.activeSelf) {
				//Trigger Purchase
				manager.ShowBuyDialogForPowerup(powerupId, new IAPDialogDelegate(buyDialogCallback));
			} else {
				List<object> powerupsInPack = GameConfigManager.SharedInstance().GetComboPackBenifitUsingCurrentLocation(m_comboId);
				
				// When the location lookup gives nothing, the pack's own benefits list from the
				// powerup data is used; UpdatePowerupButtonSection wrote a save-me and a booster,
				// one use each, into the first offer's benefits.
				if (null == powerupsInPack || powerupsInPack.Count == 0){
					powerupsInPack = manager.GetPowerupValue(m_comboId, PowerupParam.kPowerupParamBenefits) as List<object>;
				}
				
				for (int i=0; i < powerupsInPack.Count; i++){
					Dictionary<string, object> powerupInfo = powerupsInPack[i] as Dictionary<string, object>;
					// Convert.ToDecimal accepts whichever numeric type the parsed config holds;
					// the cast then truncates to int.
					int comboPowerupId = (int) Convert.ToDecimal(powerupInfo["id"]);
					int comboPowerupUsage = (int) Convert.ToDecimal(powerupInfo["usage"]);
					DebugUtility.Log ("** Added combo pack item "+comboPowerupId);
					manager.AddPowerup(comboPowerupId, comboPowerupUsage);
				}
				buyDialogCallback();
			}
		}
	}
	
	//Called after purchase
	private void buyDialogCallback() {
		// Checks the save-me id rather than the pack id, so play-on happens only if a save-me is
		// now usable; otherwise it returns and the dialog stays up.
		PowerupManager manager = PowerupManager.SharedInstance();
		int powerupId = GetSaveMePowerupId();
		if (!manager.CanUsePowerup(powerupId)) return;
		
		UsePowerupAndPlayOn();
	}
	
	
	private void UsePowerupAndPlayOn() {
		// The id is cached so endGameActionAnimation can clear it if the level is later lost for
		// good.
		int saveMeIdUsed = GetSaveMePowerupId();
		PowerupManager.SharedInstance().CacheLevelFailPowerup(saveMeIdUsed);
		LogGameLossFlurryEvent(saveMeIdUsed);
		
		
		
		// Unpauses and clears the game-over flag before the board is shown again.
		CIGamePlayer.Instance().mGamePaused = false;
		mGameScreenObject.SetActive(true);
		mPreLevelFailObject.SetActive(false);
		CIGamePlayer.Instance().mGameOver = false;
		
		//Get the game screen component
		CIGameScreen giGameScreen = UICamera.mainCamera.gameObject.GetComponent<CIGameScreen>();
		
		//Clear the path stack
		CIGameManager.Instance().mPathStack.Clear();
		
		//Clear the score panel information
		UILabel wordScore = giGameScreen.mWordScoreObject.GetComponent<UILabel>();
		UILabel word = giGameScreen.mWordObject.GetComponent<UILabel>();
		wordScore.text = string.Empty;
		word.text = string.Empty;
		
		
		giGameScreen.refreshAllCells();
		
		giGameScreen.useSaveMePowerup();
	}
	
	/// <summary>
	/// Sets only the x positions of the goal widgets for glaze levels, by number of target tiles:
	/// two or more gives score -150, left -20, right 70, glaze 150; one gives -100, 25 and glaze
	/// 120; none gives score -40 and glaze 70.
	/// </summary>
	private void GlazeGoalPositioning() 
	{
		
		//Get the current level configuration
		Dictionary<string, object> configuration = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_"+CIGamePlayer.Instance().mCurrentLevel];
		List<object> targetTilesList = (List<object>)configuration["target_tiles"];
		if(targetTilesList.Count > 0)
		{
			if (targetTilesList.Count > 1)
			{
				//Set the changebale portion of UI
				Vector3 localPos = new Vector3(0f, 0f, 0f);
				localPos = mScorePanel.transform.localPosition;
				localPos.x = -150f;
				mScorePanel.transform.localPosition = localPos;
				localPos = mSecondaryGoalLeft.transform.localPosition;
				localPos.x = -20f;
				mSecondaryGoalLeft.transform.localPosition = localPos;
				localPos = mSecondaryGoalRight.transform.localPosition;
				localPos.x = 70f;
				mSecondaryGoalRight.transform.localPosition = localPos;
				localPos = mGlazeGoalObject.transform.localPosition;
				localPos.x = 150f;
				mGlazeGoalObject.transform.localPosition = localPos;
				
			}
			else
			{				
				//Set the changebale portion of UI
				Vector3 localPos = new Vector3(0f, 0f, 0f);
				localPos = mScorePanel.transform.localPosition;
				localPos.x = -100f;
				mScorePanel.transform.localPosition = localPos;
				localPos = mSecondaryGoalLeft.transform.localPosition;
				localPos.x = 25f;
				mSecondaryGoalLeft.transform.localPosition = localPos;
				localPos = mGlazeGoalObject.transform.localPosition;
				localPos.x = 120f;
				mGlazeGoalObject.transform.localPosition = localPos;
			}
		}
		else
		{					
			//Set the changebale portion of UI
			Vector3 localPos = new Vector3(0f, 0f, 0f);
			localPos = mScorePanel.transform.localPosition;
			localPos.x = -40f;
			mScorePanel.transform.localPosition = localPos;
			localPos = mGlazeGoalObject.transform.localPosition;
			localPos.x = 70f;
			mGlazeGoalObject.transform.localPosition = localPos;
		}
		
	}
	
	/// <summary>
	/// Shows the glaze goal only on glaze levels; since it runs after SecondaryGoalUpdate, it may
	/// reactivate the goal container that method hid.
	/// </summary>
	private void GlazeGoalUpdate()
	{
		//Set the goals
		if(CIGamePlayer.Instance().mIsGlazeLevel)
		{
			mGlazeGoalObject.SetActive(true);
			mSecondaryGoalObject.SetActive(true);
			
			// Runs after SecondaryGoalUpdate set positions, so on glaze levels these positions are
			// the ones that remain.
			GlazeGoalPositioning();
			
			//Load the sprite associated with the glaze block 
			UISprite targetSpriteComponent = mGlazeGoalObject.transform.GetChild(0).GetComponent<UISprite>();
			targetSpriteComponent.spriteName = CIGameManager.Instance().getGraphicsForCellType(CICellType.eGlazedTile);
			
			//Label for the number of blocks
			UISprite targetRequiredSpriteComponent;
			UILabel targetLabelComponent = mGlazeGoalObject.transform.GetChild(2).GetComponent<UILabel>();
			string targetLabel = Convert.ToString(CIGamePlayer.Instance().getTotalNumberOfGlazeInLevel(CIGamePlayer.Instance().mCurrentLevel));
			targetLabelComponent.text = targetLabel;
			targetLabelComponent.text = string.Empty;
			
			//The status of completion
			targetRequiredSpriteComponent = mGlazeGoalObject.transform.GetChild(3).GetComponent<UISprite>();
			// Counts glazes still on the board; zero means the glaze goal is met and gets the done
			// sprite.
			int count = CIGameManager.Instance().numberOfGlazes();
			if (count == 0)
			{
				targetRequiredSpriteComponent.spriteName = GetStatusSprite(true);
			}
			else
			{
				targetRequiredSpriteComponent.spriteName = GetStatusSprite(false);
			}
		}
		else
		{
			mGlazeGoalObject.SetActive(false);
		}
		
	}
	
	
	/// <summary>
	/// Reads target_tiles from the level config, each entry with a "type" and a "count". With two
	/// or more entries only the first two are shown; with one only the left widget; with none every
	/// goal container is hidden and the score panel centred at x 0. It ends by calling
	/// GlazeGoalUpdate, which can override the layout.
	/// </summary>
	private void SecondaryGoalUpdate()
	{
				
		
		UISprite targetSpriteComponent = null;
		UILabel targetLabelComponent = null;
		UISprite targetRequiredSpriteComponent;
		
		//Get the current level configuration
		Dictionary<string, object> configuration = (Dictionary<string, object>)CIGameEngine.Instance().mLevelDetails["level_"+CIGamePlayer.Instance().mCurrentLevel];
		List<object> targetTilesList = (List<object>)configuration["target_tiles"];
		if(targetTilesList.Count > 0)
		{
			// Entries past the second are never displayed.
			if (targetTilesList.Count > 1)
			{
				//Set the active status
				mSecondaryGoalLeft.SetActive(true);
				mSecondaryGoalRight.SetActive(true);
				
				//Set the changebale portion of UI
				Vector3 localPos = new Vector3(0f, 0f, 0f);
				localPos = mScorePanel.transform.localPosition;
				localPos.x = -100f;
				mScorePanel.transform.localPosition = localPos;
				localPos = mSecondaryGoalLeft.transform.localPosition;
				localPos.x = 25f;
				mSecondaryGoalLeft.transform.localPosition = localPos;
				localPos = mSecondaryGoalRight.transform.localPosition;
				localPos.x = 120f;
				mSecondaryGoalRight.transform.localPosition = localPos;

				
				//Left Target-1
				targetSpriteComponent =  mSecondaryGoalLeft.transform.GetChild(0).GetComponent<UISprite>();
				// The type number is converted through Int16 into a CICellType to pick its sprite.
				CICellType type = (CICellType)Convert.ToInt16(((Dictionary<string,object>)targetTilesList[0])["type"]);
				targetSpriteComponent.spriteName = CIGameManager.Instance().getGraphicsForCellType(type);
				
				//Label for the number of blocks
				targetLabelComponent = mSecondaryGoalLeft.transform.GetChild(2).GetComponent<UILabel>();
				string targetLabel = Convert.ToString(((Dictionary<string,object>)targetTilesList[0])["count"]);
				targetLabelComponent.text = targetLabel;
				targetRequiredSpriteComponent = mSecondaryGoalLeft.transform.GetChild(3).GetComponent<UISprite>();
				// Done when the collected count reaches the target, so 18 collected against a
				// count of 20 shows the not-done sprite.
				targetRequiredSpriteComponent.spriteName = GetStatusSprite(CIGamePlayer.Instance().mTargetTiles1 >= (int)Convert.ToDecimal(((Dictionary<string,object>)targetTilesList[0])["count"])); 
				
				//Right Target-1
				targetSpriteComponent =  mSecondaryGoalRight.transform.GetChild(0).GetComponent<UISprite>();
				type = (CICellType)Convert.ToInt16(((Dictionary<string,object>)targetTilesList[1])["type"]);
				targetSpriteComponent.spriteName = CIGameManager.Instance().getGraphicsForCellType(type);
				
				//Label for the number of blocks
				targetLabelComponent = mSecondaryGoalRight.transform.GetChild(2).GetComponent<UILabel>();
				targetLabel = Convert.ToString(((Dictionary<string,object>)targetTilesList[1])["count"]);
				targetLabelComponent.text = targetLabel;
				
				//The status of completion
				targetRequiredSpriteComponent = mSecondaryGoalRight.transform.GetChild(3).GetComponent<UISprite>();
				targetRequiredSpriteComponent.spriteName = GetStatusSprite(CIGamePlayer.Instance().mTargetTiles2 >= (int)Convert.ToDecimal(((Dictionary<string,object>)targetTilesList[1])["count"])); 
				
			}
			else
			{				
				//Set the changebale portion of UI
				Vector3 localPos = new Vector3(0f, 0f, 0f);
				localPos = mScorePanel.transform.localPosition;
				localPos.x = -40f;
				mScorePanel.transform.localPosition = localPos;
				localPos = mSecondaryGoalLeft.transform.localPosition;
				localPos.x = 70f;
				mSecondaryGoalLeft.transform.localPosition = localPos;
				
				//Set the active status
				mSecondaryGoalLeft.SetActive(true);
				mSecondaryGoalRight.SetActive(false);
				
				//Left Target-1
				targetSpriteComponent =  mSecondaryGoalLeft.transform.GetChild(0).GetComponent<UISprite>();
				CICellType type = (CICellType)Convert.ToInt16(((Dictionary<string,object>)targetTilesList[0])["type"]);
				targetSpriteComponent.spriteName = CIGameManager.Instance().getGraphicsForCellType(type);
				
				//Label for the number of blocks
				targetLabelComponent = mSecondaryGoalLeft.transform.GetChild(2).GetComponent<UILabel>();
				string targetLabel = Convert.ToString(((Dictionary<string,object>)targetTilesList[0])["count"]);
				targetLabelComponent.text = targetLabel;
				
				//The status of completion
				targetRequiredSpriteComponent = mSecondaryGoalLeft.transform.GetChild(3).GetComponent<UISprite>();
				targetRequiredSpriteComponent.spriteName = GetStatusSprite(CIGamePlayer.Instance().mTargetTiles1 >= (int)Convert.ToDecimal(((Dictionary<string,object>)targetTilesList[0])["count"])); 
				
			}
		}
		else
		{			
			// OnEnable reactivates these on the next showing, and GlazeGoalUpdate may reactivate
			// the container on glaze levels.
			mSecondaryGoalObject.SetActive(false);
			mSecondaryGoalLeft.SetActive(false);
			mSecondaryGoalRight.SetActive(false);
						
			//Set the changebale portion of UI
			Vector3 localPos = new Vector3(0f, 0f, 0f);
			localPos = mScorePanel.transform.localPosition;
			localPos.x = 0;
			mScorePanel.transform.localPosition = localPos;
		}
		
		GlazeGoalUpdate();
		
	}
	
	/// <summary>
	/// Maps a goal result to its sprite: true gives "objective_select", false gives
	/// "objective_cancel".
	/// </summary>
	private string GetStatusSprite(bool status)
	{
		string requireSprite = null;
		
		//The status of completion
		if (status)
		{
			requireSprite = "objective_select";
		}
		else
		{
			requireSprite = "objective_cancel";
		}
		
		return requireSprite;
	}
	
	/// <summary>
	/// Chooses between the combo panel and the single save-me button. The combo panel is used only
	/// when the save-me for this fail reason is not usable and at least one level-fail combo offer
	/// exists; the first offer's benefits are then replaced by that save-me plus one random
	/// booster, one use each.
	/// </summary>
	private void UpdatePowerupButtonSection() {
		PowerupManager manager = PowerupManager.SharedInstance();
		int save_me_power_up_id = GetLevelLostPowerup();
		bool save_me_power_up_enabled = manager.CanUsePowerup(save_me_power_up_id);
		List<object> offers = GameConfigManager.SharedInstance().GetComboPackOffers(OfferLocation.kOfferLocationLevelFail);
		
		if (!save_me_power_up_enabled && offers.Count > 0) {
			// May still be the sentinel id when neither config has an unlocked powerup.
			int booster_id = GetComboPowerup();
			
			
			
			Dictionary<string, object> buildingBlock1 = new Dictionary<string, object>() {
				{"id", save_me_power_up_id},
				{"usage", 1}
			};
			
			Dictionary<string, object> buildingBlock2 = new Dictionary<string, object>() {
				{"id", booster_id},
				{"usage", 1}
			};
			
			//Add these building blocks
			List<object> buildingBlocks = new List<object>(){buildingBlock1, buildingBlock2};
			// Only the first offer is used and edited in place.
			Dictionary<string, object> comboOffer = offers[0] as Dictionary<string, object>;
			//replace the benefits from the combopack
			comboOffer["benefits"] = buildingBlocks;
			m_comboId = (int) Convert.ToDecimal(comboOffer["pack_id"]);
			
			//Display the combo offer section
			m_comboOffer.SetActive(true);
			mPowerupObject.SetActive(false);
			
			//Save me
			m_comboPowerupButton1.SetIsEnabled(true);
			m_comboPowerupButton1.m_location = PowerupConfigType.kPowerupConfigLevelLost;
			m_comboPowerupButton1.SetButtonId(save_me_power_up_id);
			string name = manager.GetPowerupValue(save_me_power_up_id, PowerupParam.kPowerupParamName) as string;
			// A null name leaves whatever text the label already had.
			if (name != null) {
				m_comboPowerupLabel1.text = name;
			}
			
			//Booster
			m_comboPowerupButton2.SetIsEnabled(true);
			m_comboPowerupButton2.m_location = PowerupConfigType.kPowerupConfigLevelLost;
			m_comboPowerupButton2.SetButtonId(booster_id);
			string name2 = manager.GetPowerupValue(booster_id, PowerupParam.kPowerupParamName) as string;
			if (name2 != null) {
				m_comboPowerupLabel2.text = name2;
			}
		
		} else {
			m_comboOffer.SetActive(false);
			mPowerupObject.SetActive(true);
			mPowerupButton.SetIsEnabled(true);
			mPowerupButton.m_location = PowerupConfigType.kPowerupConfigLevelLost;
			mPowerupButton.SetButtonId(save_me_power_up_id);
			
			string name = manager.GetPowerupValue(save_me_power_up_id, PowerupParam.kPowerupParamName) as string;
			if (name != null) {
				mPowerupLabel.text = name;
			}
		}
		
		// Runs last because GetDescription depends on the combo panel state set above.
		setDescription();
	}
	
	private int GetComboPowerup() {
		// The parity of the current tick count picks the order: even tries in-game powerups first,
		// odd tries level-begin powerups first.
		int roll = (int) (DateTime.Now.Ticks % 2);
		PowerupConfigType primary, secondary;
		if (roll == 0) {
			primary = PowerupConfigType.kPowerupConfigInGame;
			secondary = PowerupConfigType.kPowerupConfigLevelBegin;
		
		} else {
			primary = PowerupConfigType.kPowerupConfigLevelBegin;
			secondary = PowerupConfigType.kPowerupConfigInGame;
		}
		
		int powerId = GetUnlockedPowerupForConfig(primary);
		// Falls back to the other config only when the first yields no powerup; the result can
		// still be the sentinel.
		if (powerId == kPowerupIdNone) {
			powerId = GetUnlockedPowerupForConfig(secondary);	
		}
	
		return powerId;
	}
	
	/// <summary>
	/// Config entries are powerup ids; positive ids always count as usable, while zero or negative
	/// ids count only when PlayerPrefs holds 1 under "powerup_&lt;absolute id&gt;_unlock". One
	/// usable entry is chosen uniformly and its absolute value returned, so config [5, -7, -9] with
	/// only powerup_7_unlock set returns 5 or 7.
	/// </summary>
	private int GetUnlockedPowerupForConfig(PowerupConfigType configType) {
		int powerupId = kPowerupIdNone;
		List<int> usableIndex = new List<int>();
		
		List<object> powerUpConfiguration = CIGameEngine.Instance().getPowerupConfig(configType);
		for (int index = 0; index < powerUpConfiguration.Count; index++)
		{
			int tmpPowerupID = (int)Convert.ToDecimal(powerUpConfiguration[index]);
			string unlockKey = string.Format("powerup_{0}_unlock", Mathf.Abs(tmpPowerupID).ToString());
			if(tmpPowerupID > 0 || PlayerPrefs.GetInt(unlockKey, 0) == 1)//If powerup's unlock status is saved
			{
				usableIndex.Add(index); //Save usable index
			}
		}
		if (usableIndex.Count > 0) {
			// The upper bound is exclusive, so every usable index can be chosen and none past the
			// end.
			int arrayIndex = UnityEngine.Random.Range(0, usableIndex.Count);
			int powerUpIndex = usableIndex[arrayIndex];
			powerupId = Mathf.Abs((int)Convert.ToDecimal(powerUpConfiguration[powerUpIndex]));
		}
		return powerupId;
	}
	
	private int GetLevelLostPowerup() {
		LevelPlayStatus status = CIGamePlayer.Instance().mLevelPlayStatus;
			int powerId = kPowerupIdNone;
			// Each fail status maps to its own save-me subtype; any status not listed gets the
			// regular save-me.
			switch (status)
			{
				case LevelPlayStatus.eBoardFillup:
					powerId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, (int)PowerupSaveMeType.kPowerupSaveMeTypeBoardFull);
					break;
				case LevelPlayStatus.eTimedTileBurst:
					powerId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, (int)PowerupSaveMeType.kPowerupSaveMeTypeTimeTile);
					break;
				case LevelPlayStatus.eNotClearedMoveTile:
					powerId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, (int)PowerupSaveMeType.kPowerupSaveMeTypeMoveTile);
					break;
				case LevelPlayStatus.eTimeOver:
					powerId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, (int)PowerupSaveMeType.kPowerupSaveMeTypeTimeOut);
					break;
				default:
					powerId = PowerupManager.SharedInstance().ConvertEnumToID(PowerupType.kPowerupTypeSaveMe, (int)PowerupSaveMeType.kPowerupSaveMeTypeRegular);
					break;
			}
		return powerId;
	}
	
	private int GetBuyPowerupId() {
		int powerupId = mPowerupButton.GetButtonId();
		// With the combo panel shown the player is buying the pack, so its id replaces the single
		// button's.
		if (m_comboOffer.activeSelf) {
			powerupId = m_comboId;
		}
		return powerupId;
	}
	
	private int GetSaveMePowerupId() {
		int powerupId = mPowerupButton.GetButtonId();
		if (m_comboOffer.activeSelf) {
			// In combo mode button 1 carries the save-me id set in UpdatePowerupButtonSection, so
			// both branches resolve to a save-me.
			powerupId = m_comboPowerupButton1.GetButtonId();
		}
		return powerupId;
	}
	
	private void CheckFreeAlertOnEnable() {
		bool isComboOffer = m_comboOffer.activeSelf;
		bool isSaveMeFree = PowerupManager.SharedInstance().CanUsePowerup(mPowerupButton.GetButtonId());
		bool isDisplayedOnce = CIGamePlayer.Instance().GetBoolInProgress("is_level_lost_once",false);
		// The alert appears only for the single-button layout, when the save-me is usable, and
		// before the player has accepted it once.
		if (!isComboOffer && isSaveMeFree && !isDisplayedOnce) {
			ShowFreePowerupAlert();
		}
	}
	
	private void LogGameLossFlurryEvent(int powerupId) {
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		int levelId = CIGamePlayer.Instance().mCurrentLevel;
		
		//Switch to cache dictionary to prevent garbage
		Dictionary<string, string> gameLossDictionary = flurry.FlurryDict;
		gameLossDictionary.Clear();
		
		// The level number is padded to three digits, so level 7 gives "Level 007" and level 123
		// gives "Level 123".
		string levelName = "Level " + levelId.ToString("000");
		string boosterName = PowerupManager.SharedInstance().GetPowerupValue(powerupId, PowerupParam.kPowerupParamName) as string; 
		boosterName = boosterName.ToLower();
		//Dictionary value has to be in lowercase per earlier flurry log format
		gameLossDictionary.Add(levelName, boosterName);

		
		//Reversed param order because of the flurry required format
		gameLossDictionary.Clear();
		
		// After the swap the single entry is keyed by the lower-cased booster name with the level
		// name as its value.
		string key = boosterName;
		boosterName = levelName;
		levelName = key;
		gameLossDictionary.Add(levelName, boosterName);

		//New preferable format
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEGameLossBoosterNew, false);
	}
}
