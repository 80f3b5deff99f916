/*
 * Drives the level-begin screen. OnEnable resets the booster and target panels and records their
 * positions. levelBeginAction then fills the screen from the current level's details: leaderboard
 * or login prompt, the gift box, the combo offer, target text, stars and booster layout. It also
 * fades and slides the screen in. For levels without target tiles it moves the first target line
 * and the booster panel, and OnDisable puts them back. playAction leaves for the game screen and
 * closeButtonAction returns to the level map; both do nothing while the player is animating.
 * Subscriptions to the offer-dialog and profile-picture events connect outside dialogs and
 * downloads to this screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalretra.Utilities;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.LocalizationManager;

public class CILevelBeginController : MonoBehaviour
{
	public GameObject mStar1Graphic;
    public GameObject mStar2Graphic;
    public GameObject mStar3Graphic;
	public GameObject mLevelNumberLabel;
	public GameObject mTarget1Object;
	public GameObject mTarget2Object;
	public GameObject mTarget2TopLabel;
	public GameObject mTarget2Middle;
	public GameObject mTarget2Left;
	public GameObject mTarget2Right;
	public GameObject mGameScreenObject;
	public GameObject mLevelBeginObject;
	public GameObject mTopPanelObject;
	public GameObject mStartButton;
	public GameObject mTarget2;
	public GameObject mCombopackObject;
	public GameObject mBoosterTutorial;
    public PowerupButtonController mPowerupButtonController;
	/// <summary>
	/// Two-booster layout places the first two buttons at x = -50 and +50, with the third centred
	/// and hidden.
	/// </summary>
	private const float m2ButtonOffset = 50f;
	private const float m3ButtonOffset = 125f;
	public GameObject mMiddleBoosterPanel;
	public UIWidget mLevelBeginContainer;
	public GameObject mLevelMapObject;
	public GameObject mScrollViewObject;
	public GameObject mGiftObject;
	/// <summary>
	/// Captured in OnEnable and again just before levelBeginAction moves the panels, so OnDisable
	/// can restore the layout for the next level.
	/// </summary>
	private Vector3 oldPosBoosterPanel;
	private Vector3 oldPosTarget1;
	public GameObject mGiftMovesObject;
	public GameObject mGiftTimeObject;
	public GameObject mTutorialContents;
	public GameObject mBoltIcon;
	public GameObject mScrollViewContainer;
	//disaplay  leaderboard
	public GameObject mHighScoreLabel;
	public GameObject mBonusLabel;
	public GameObject mFollowerTipPanel;
	public GameObject mTipBackgroundOverlay;
	public UIRootAdjustment mRoot;
	/// <summary>
	/// Set by showFollowerTip; cleared by a panel click, by the offer dialog appearing, or on
	/// enable.
	/// </summary>
	private bool isDisplayingFollowerTip = false;
	
	/// <summary>
	/// Sender id for the current level's gift; the picture handler ignores downloads for any other
	/// id.
	/// </summary>
	private string mHelpedFriendId = string.Empty;

	/// <summary>
	/// onupdate target of the 0→1 value tween in levelBeginAction, fading the container's parent in
	/// over 0.8 s.
	/// </summary>
	void updateLevelBeginAlpha (float inValue)
	{
		mLevelBeginContainer.parent.alpha = inValue;
		return;
	}
	
	public void displayComboOffer ()
	{
        // Hidden first, so it stays hidden unless the offer dialog reports a running offer.
        mCombopackObject.SetActive (false);
        BoosterOfferIAPDialog.SharedInstance().setOfferLocation(OfferLocation.kOfferLocationLevelIntro);
        BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
        bool display = false;
        // Called after setting the location and booster state; it reports through the ref flag
        // whether the offer should show.
        BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref display);
        if (display)
        {
            // Starts from zero scale so the ScaleTo pops the pack in to full size.
            Vector3 oldScale = new Vector3(0, 0, 0);
            mCombopackObject.transform.localScale = oldScale;
            iTween.ScaleTo(mCombopackObject, iTween.Hash("x", 1, "y", 1, "time", 0.8));
            mCombopackObject.SetActive(display);            
        }
	}
	
	/// <summary>
	/// Lays out the three children of mMiddleBoosterPanel from the number of level-begin powerups.
	/// With 3 they sit at x = -100, 0, 100, all active. With 2 they sit at -50 and +50, and the
	/// third is centred and hidden. Any other count leaves positions and visibility as OnEnable set
	/// them (all three active).
	/// </summary>
	public void setLevelBeginBoosters ()
	{
		Vector3 oldPos = new Vector3 (0, 0, 0);
        List<object> mPowerupConfig = CIGameEngine.Instance().getPowerupConfig(PowerupConfigType.kPowerupConfigLevelBegin);
        if (mPowerupConfig.Count == 3)
        {
            //Get the powerup object
            oldPos = mMiddleBoosterPanel.transform.GetChild(0).gameObject.transform.localPosition;
            oldPos.x = -100f;
            mMiddleBoosterPanel.transform.GetChild(0).gameObject.transform.localPosition = oldPos;

            oldPos = mMiddleBoosterPanel.transform.GetChild(1).gameObject.transform.localPosition;
            oldPos.x = 0;
            mMiddleBoosterPanel.transform.GetChild(1).gameObject.transform.localPosition = oldPos;

            oldPos = mMiddleBoosterPanel.transform.GetChild(2).gameObject.transform.localPosition;
            oldPos.x = 100f;
            mMiddleBoosterPanel.transform.GetChild(2).gameObject.transform.localPosition = oldPos;

            mMiddleBoosterPanel.transform.GetChild(0).gameObject.SetActive(true);
            mMiddleBoosterPanel.transform.GetChild(1).gameObject.SetActive(true);
            mMiddleBoosterPanel.transform.GetChild(2).gameObject.SetActive(true);
        }
        else if (mPowerupConfig.Count == 2)
        {
            oldPos = mMiddleBoosterPanel.transform.GetChild(0).gameObject.transform.localPosition;
            oldPos.x = -m2ButtonOffset;
            mMiddleBoosterPanel.transform.GetChild(0).gameObject.transform.localPosition = oldPos;

            oldPos = mMiddleBoosterPanel.transform.GetChild(1).gameObject.transform.localPosition;
            oldPos.x = m2ButtonOffset;
            mMiddleBoosterPanel.transform.GetChild(1).gameObject.transform.localPosition = oldPos;

            oldPos = mMiddleBoosterPanel.transform.GetChild(2).gameObject.transform.localPosition;
            oldPos.x = 0;
            mMiddleBoosterPanel.transform.GetChild(2).gameObject.transform.localPosition = oldPos;

            mMiddleBoosterPanel.transform.GetChild(1).gameObject.SetActive(true);
            mMiddleBoosterPanel.transform.GetChild(2).gameObject.SetActive(false);
            mMiddleBoosterPanel.transform.GetChild(0).gameObject.SetActive(true);
        }
	}
	
	public void OnPanelClick ()
	{
		// Re-enables leaderboard scrolling, then dismisses the follower tip if it is showing.
		mScrollViewObject.GetComponent<UIScrollView> ().enabled = true;
		if (isDisplayingFollowerTip == true) {
			isDisplayingFollowerTip = false;
			mHighScoreLabel.SetActive (true);
			mTipBackgroundOverlay.SetActive (false);
			mFollowerTipPanel.SetActive (false);
			gameObject.GetComponent<LevelBeginLeaderBoardController> ().disableDownArrowForAll ();
		}
	}
	
	private void giftBoxDisplayLogic ()
	{
		// Removes the handler before adding it, so it is registered once; it is removed once a
		// matching picture arrives or the screen is disabled.
		FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
		//Reset gift object before starting
		mGiftObject.SetActive (false);
		CIGamePlayer playerInstance = CIGamePlayer.Instance ();
		List<object> giftitems = playerInstance.GetExtraMovesGiftInProgress ();
		if (null != giftitems) {
			// If several gifts match the current level, the last match decides mHelpedFriendId.
			for (int i = 0; i < giftitems.Count; i++) {
				Dictionary<string,object> gift = giftitems [i] as Dictionary<string,object>;
				// Converting through decimal accepts the level whether it is stored as an integer,
				// double or numeric string.
				int gLevel = (int)Convert.ToDecimal (gift ["level"]);
				if (gLevel == playerInstance.mCurrentLevel) {
					//Display gift object and who sent it from here
					try {
						string fromID = gift ["from"].ToString ();
						mHelpedFriendId = fromID;
					} catch {
						mHelpedFriendId = "100000000000001";	
					}
					setProfilePicForGift (mHelpedFriendId);
					Vector3 newPos = new Vector3 (0, 0, 0);
					newPos = mGiftObject.transform.localPosition;
					//MoveRight 2 px if the level is 3 digit
					if (playerInstance.mCurrentLevel > 99) {
						newPos.x = -68f;
					} else {
						newPos.x = -64f;
					}
					mGiftObject.transform.localPosition = newPos;
					mGiftObject.SetActive (true);
				}                                                                                                                                               
			} 
		}
	}

	/// <summary>
	/// A cached picture goes straight to the handler. Otherwise the cache is asked to download it,
	/// and the handler subscribed in giftBoxDisplayLogic applies the picture when the download
	/// event fires.
	/// </summary>
	void setProfilePicForGift (string userId)
	{
		Texture2D fbPic = FBProfilePicTextureCache.SharedInstance ().GetTextureInCache (userId);
		if (null == fbPic) {
			FBProfilePicTextureCache.SharedInstance ().AddTextureToCache (userId);
		} else {
			FBProfilePicDownlodHandler (userId, fbPic);
		}		
	}
	
	/// <summary>
	/// Null textures and other users' pictures from the shared cache event are ignored. The first
	/// match fills both the moves and time gift textures and then unsubscribes.
	/// </summary>
	void FBProfilePicDownlodHandler (string fbId, Texture2D texture)
	{
		UITexture mMovesTexture = mGiftMovesObject.GetComponent<UITexture> ();
		UITexture mGiftTimeTexture = mGiftTimeObject.GetComponent<UITexture> ();
		if ((null != texture) && (mHelpedFriendId == fbId)) {
			//Setting profile picture downloaded from server
			FacebookInterface.SharedInstance ().DisplayFBPicOnSquareUITexture (texture, mMovesTexture);
			FacebookInterface.SharedInstance ().DisplayFBPicOnSquareUITexture (texture, mGiftTimeTexture);
			FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
		}
	}

	//In level begin animate power button
    private void boosterunlockAnimation()
    {
        //in level begin animate power button
        CITutorialController.Instance().hideTutorial();
        // Animates all three panel children, including one hidden by the two-booster layout.
        mMiddleBoosterPanel.transform.GetChild(0).gameObject.GetComponent<PowerupButton>().animateBooster();
		mMiddleBoosterPanel.transform.GetChild (1).gameObject.GetComponent<PowerupButton> ().animateBooster ();
		mMiddleBoosterPanel.transform.GetChild (2).gameObject.GetComponent<PowerupButton> ().animateBooster ();
    }
	
	public void hideLeaderboardIfRequired ()
	{
		// All branches require the current level to be at or beyond the completed-level count and
		// no valid Facebook session. Levels up to 5 hide the leaderboard and prompt entirely.
		// Levels up to the hide level show the login prompt. Everything else shows the
		// leaderboard. Example: not logged in, 7 completed, hide level 10: level 5 hides all,
		// level 8 shows the prompt, level 12 shows the leaderboard. The ≤5 check must come first
		// because it overlaps the second range.
		if (CIGamePlayer.Instance ().mCurrentLevel >= CIGameManager.Instance ().getNumberOfLevelsCompleted () && CIGamePlayer.Instance ().mCurrentLevel <= 5 && false == FacebookInterface.SharedInstance ().isSessionValid ()) {
			mHighScoreLabel.SetActive (false);
			mTutorialContents.SetActive (false);
			mScrollViewContainer.SetActive (false);
		} else if (CIGamePlayer.Instance ().mCurrentLevel >= CIGameManager.Instance ().getNumberOfLevelsCompleted () && CIGamePlayer.Instance ().mCurrentLevel <= CIGameManager.Instance ().getLeaderBoardHideLevel () && false == FacebookInterface.SharedInstance ().isSessionValid ()) {
			mHighScoreLabel.SetActive (false);
			// Bonus label and bolt count appear only while the login offer is available.
			if (CIUtilities.isFbLoginOfferAvailable ()) {
				mBonusLabel.SetActive (true);
				mBoltIcon.SetActive (true);
				mBoltIcon.transform.GetChild (1).GetComponent<UILabel> ().text = CIUtilities.getFBLoginBonusCount ().ToString ();
			} else {
				mBonusLabel.SetActive (false);
				mBoltIcon.SetActive (false);
			}
			mTutorialContents.SetActive (true);
			// Only levels above 10 wobble the prompt. Stopping and resetting rotation first makes
			// each entry start the punch from rest instead of a mid-swing angle.
			if (CIGamePlayer.Instance ().mCurrentLevel > 10) {
				iTween.Stop (mTutorialContents.transform.GetChild (0).gameObject);
				mTutorialContents.transform.GetChild (0).gameObject.transform.localRotation = Quaternion.identity;
				iTween.PunchRotation (mTutorialContents.transform.GetChild (0).gameObject, iTween.Hash ("z", 5, "time", 1.5, "looptype", "pingPong", "delay", 0.8f));
			}
			mScrollViewContainer.SetActive (false);
		} else {
			mTutorialContents.SetActive (false);
			mScrollViewContainer.SetActive (true);
		}
	}
	
	public void showFollowerTip ()
	{
		// Persisted as soon as the tip is shown.
		PlayerPrefs.SetInt ("followerTipDisplayed", 1);
		mTipBackgroundOverlay.GetComponent<UISprite> ().spriteName = CIUtilities.Instance ().getBackgroundSpriteForSeason ();
		mTipBackgroundOverlay.SetActive (true);
		CIMainController.Instance ().playClickSound ();
		mHighScoreLabel.SetActive (false);
		isDisplayingFollowerTip = true;
		mFollowerTipPanel.SetActive (true);
		UILabel label = mFollowerTipPanel.transform.GetChild (0).transform.gameObject.GetComponent<UILabel> ();
		label.alpha = 1f;
		label.text = CILocalizationManager.Instance ().Get ("follower_tut");
		// When the punch finishes, setTipBackGround re-activates the overlay. The tip stays up
		// until OnPanelClick or the offer dialog dismisses it.
		iTween.PunchScale (mFollowerTipPanel, iTween.Hash ("x", 0.4, "y", 0.4, "time", 0.6, "oncomplete", "setTipBackGround", "oncompletetarget", gameObject));
	}
	
	void setTipBackGround ()
	{
		mTipBackgroundOverlay.SetActive (true);
	}

    public void levelBeginAction()
    {
        // Visibility and gift or offer setup run before the player level is initialised and the
        // text is filled in.
        hideLeaderboardIfRequired();
        //hide the first time gift box
        giftBoxDisplayLogic();
        displayComboOffer();
        CIGamePlayer.Instance().initLevelWithOutEvents();
		// Starts transparent; the value tween below fades it to 1, then boosterunlockAnimation
		// runs.
		mLevelBeginContainer.parent.alpha = 0f;
        CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eNone;
        // Top panel child 1 is shown only when no quest is active.
        if (CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestNone)
        {
            mTopPanelObject.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            mTopPanelObject.transform.GetChild(1).gameObject.SetActive(true);
        }
        CIGameManager.Instance().animateScreen(mLevelBeginObject, iTween.Hash("x", -1, "time", 0.8));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f, "onupdate", "updateLevelBeginAlpha", "oncomplete", "boosterunlockAnimation", "oncompletetarget", gameObject));
        // Stopping and resetting rotation stops the looping punch tweens from piling up across
        // repeated level entries.
        iTween.Stop(mStartButton);
        mStartButton.transform.localRotation = Quaternion.identity;
        iTween.PunchRotation(mStartButton, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong", "delay", 0.8f));
        // Power-up controller buttons 0 and 1 take the two-button positions (-50, +50).
        Vector3 oldPos = mPowerupButtonController.m_buttons[0].transform.localPosition;
        oldPos.x = -m2ButtonOffset;
        mPowerupButtonController.m_buttons[0].transform.localPosition = oldPos;
        oldPos = mPowerupButtonController.m_buttons[1].transform.localPosition;
        oldPos.x = m2ButtonOffset;
        mPowerupButtonController.m_buttons[1].transform.localPosition = oldPos;
        UILabel line2Label = mTarget2Object.GetComponent<UILabel>();
        line2Label.text = CIGamePlayer.Instance().getSecondTragetText();
        int targetScore = CIGameManager.Instance().getTargetScoreForLevel(CIGamePlayer.Instance().mCurrentLevel);
        UILabel line1Label = mTarget1Object.GetComponent<UILabel>();
        string formerText = CILocalizationManager.Instance().Get("traget1_message");
        // Adds group separators, e.g. 12500 becomes "12,500" in a comma-grouping culture and 0
        // stays "0".
        string scoreText = string.Format("{0:#,###0}", targetScore);
        line1Label.text = string.Format(formerText, scoreText);
        UILabel levelLabel = mLevelNumberLabel.GetComponent<UILabel>();
        levelLabel.text = CILocalizationManager.Instance().Get("level") + " " + CIGamePlayer.Instance().mCurrentLevel;
        UISprite entityImage = mTarget2Middle.transform.GetChild(0).GetComponent<UISprite>();
        UILabel entityScoreLabel = mTarget2Middle.transform.GetChild(2).GetComponent<UILabel>();
        // Level details are keyed "level_<n>"; the entry and its "target_tiles" list must exist
        // for this level.
        Dictionary<string, object> levelInfo = CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel] as Dictionary<string, object>;
        List<object> targetTiles = levelInfo["target_tiles"] as List<object>;
        mTarget2Middle.SetActive(true);
        mTarget2TopLabel.SetActive(false);
        // One target tile fills the middle slot. Two or more fill the left and right slots from
        // the first two tiles, and any further tiles are not shown. With no tiles, the second line
        // is folded into the first.
        if (targetTiles.Count > 0)
        {
            mTarget2TopLabel.SetActive(true);
            CICellType type = (CICellType)Convert.ToInt16((targetTiles[0] as Dictionary<string, object>)["type"]);
            if (targetTiles.Count > 1)
            {
                mTarget2Middle.SetActive(false);
                mTarget2Left.SetActive(true);
                mTarget2Right.SetActive(true);
                entityImage = mTarget2Left.transform.GetChild(0).GetComponent<UISprite>();
                type = (CICellType)Convert.ToInt16((targetTiles[0] as Dictionary<string, object>)["type"]);
                entityImage.spriteName = CIGameManager.Instance().getGraphicsForCellType(type);
                entityScoreLabel = mTarget2Left.transform.GetChild(2).GetComponent<UILabel>();
                entityScoreLabel.text = Convert.ToString((targetTiles[0] as Dictionary<string, object>)["count"]);
                entityImage = mTarget2Right.transform.GetChild(0).GetComponent<UISprite>();
                type = (CICellType)Convert.ToInt16((targetTiles[1] as Dictionary<string, object>)["type"]);
                entityImage.spriteName = CIGameManager.Instance().getGraphicsForCellType(type);
                entityScoreLabel = mTarget2Right.transform.GetChild(2).GetComponent<UILabel>();
                entityScoreLabel.text = Convert.ToString((targetTiles[1] as Dictionary<string, object>)["count"]);
            }
            else
            {
                CICellType entityId = (CICellType)Convert.ToInt16((targetTiles[0] as Dictionary<string, object>)["type"]);
                entityImage.spriteName = CIGameManager.Instance().getGraphicsForCellType(entityId);
                entityScoreLabel.text = Convert.ToString((targetTiles[0] as Dictionary<string, object>)["count"]);
            }
        }
        else
        {
            // A non-positive move target selects the timed message with target_duration. Both
            // messages receive the formatted score as the first argument, e.g. ("12,500", 30).
            int targetMoves = Convert.ToInt16(levelInfo["target_moves"]);
            if (targetMoves <= 0)
            {
                int duration = Convert.ToInt16(levelInfo["target_duration"]);
                formerText = CILocalizationManager.Instance().Get("target2_msg_seconds");
                scoreText = string.Format(formerText, scoreText, duration);
            }
            else
            {
                formerText = CILocalizationManager.Instance().Get("traget2_message");
                scoreText = string.Format(formerText, scoreText, targetMoves);
            }
            mTarget2.SetActive(false);
            // Positions are recorded before moving, so OnDisable can restore them: target line to
            // y = -20, booster panel to y = 150.
            oldPosTarget1 = mTarget1Object.transform.localPosition;
            Vector3 newPos = mTarget1Object.transform.localPosition;
            newPos.y = -20;
            mTarget1Object.transform.localPosition = newPos;
            oldPosBoosterPanel = mMiddleBoosterPanel.transform.localPosition;
            newPos = mMiddleBoosterPanel.transform.localPosition;
            newPos.y = 150;
            mMiddleBoosterPanel.transform.localPosition = newPos;
            line1Label.text = scoreText;
            line1Label.fontSize = 26;
            line1Label.overflowMethod = UILabel.Overflow.ResizeFreely;
            mTarget2Middle.SetActive(false);
        }
        int stars = CIGameManager.Instance().getStarsForLevel(CIGamePlayer.Instance().mCurrentLevel);
        UISprite star1 = mStar1Graphic.GetComponent<UISprite>();
        UISprite star2 = mStar2Graphic.GetComponent<UISprite>();
        UISprite star3 = mStar3Graphic.GetComponent<UISprite>();
        // All stars reset to empty first; star counts other than 1–3, such as 0, leave them empty.
        star1.spriteName = "empty_star";
        star2.spriteName = "empty_star";
        star3.spriteName = "empty_star";
        switch (stars)
        {
            case 1:
                star1.spriteName = "star_normal";
                star2.spriteName = "empty_star";
                star3.spriteName = "empty_star";
                break;
            case 2:
                star1.spriteName = "star_normal";
                star2.spriteName = "star_normal";
                star3.spriteName = "empty_star";
                break;
            case 3:
                star1.spriteName = "star_normal";
                star2.spriteName = "star_normal";
                star3.spriteName = "star_normal";
                break;
        }
        // Booster layout is applied last, over the reset OnEnable made.
        setLevelBeginBoosters();
    }

	private void resetPowerupAnim ()
	{
		// Only the first two controller buttons are reset.
		mPowerupButtonController.m_buttons [0].GetComponent<PowerupButton> ().resetOtherBoosterComponents ();
		mPowerupButtonController.m_buttons [1].GetComponent<PowerupButton> ().resetOtherBoosterComponents ();
	}
	
	public void playAction ()
	{
		// Ignored while the player is animating, so a tap cannot start the level mid-animation.
		if (CIGamePlayer.Instance ().isAnimating ()) {
			return;
		}
		resetPowerupAnim ();
		mLevelBeginObject.SetActive (false);
		mGameScreenObject.SetActive (true);
		FollowersManager.SharedInstance ().SaveFollowersDataToServer ();
		gameObject.GetComponent<LevelBeginLeaderBoardController> ().UpdateFriendHintUI ();
		//clear the cached images
		Resources.UnloadUnusedAssets ();
		// Expects the camera that dispatched the current UI event to carry the CIGameScreen
		// component.
		CIGameScreen gameScreenInst = UICamera.current.gameObject.GetComponent<CIGameScreen> ();
		gameScreenInst.initLevel ();
	}
	
	public void OnEnable ()
	{
		mTipBackgroundOverlay.SetActive (false);
		isDisplayingFollowerTip = false;
		// Removing before adding keeps repeated enables from registering the handler twice.
		VCPDialog.VCPDialogVisibilityChanged -= BoosterOfferDialogueVisibilityChanged;
		VCPDialog.VCPDialogVisibilityChanged += BoosterOfferDialogueVisibilityChanged;
		mFollowerTipPanel.SetActive (false);
		// On a root scaled above 1 the tip panel is placed at y = -238.
		if (mRoot.mScale > 1) {
			Vector3 newPos = mFollowerTipPanel.transform.localPosition;
			newPos.y = -238f;
			mFollowerTipPanel.transform.localPosition = newPos;
		}
		// Restores the default state that levelBeginAction and setLevelBeginBoosters then adjust:
		// all boosters active, target slots hidden and the second target row shown.
		mMiddleBoosterPanel.transform.GetChild (0).gameObject.SetActive (true);
		mMiddleBoosterPanel.transform.GetChild (1).gameObject.SetActive (true);
		mMiddleBoosterPanel.transform.GetChild (2).gameObject.SetActive (true);
		oldPosBoosterPanel = mMiddleBoosterPanel.transform.localPosition;
		oldPosTarget1 = mTarget1Object.transform.localPosition;
		mTarget2.SetActive (true);
		mTarget2Left.SetActive (false);
		mTarget2Middle.SetActive (false);
		mTarget2Right.SetActive (false);
		// Removed again in OnDisable.
		BoosterOfferIAPDialog.ComboOfferDialogVisibilityChanged += BoosterOfferDialogueVisibilityChanged;
	}
	
	public void OnDisable ()
	{
		// Undoes the moves made for levels without target tiles.
		mMiddleBoosterPanel.transform.localPosition = oldPosBoosterPanel;
		mTarget1Object.transform.localPosition = oldPosTarget1;
		BoosterOfferIAPDialog.ComboOfferDialogVisibilityChanged -= BoosterOfferDialogueVisibilityChanged;
		FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
	}
	
	private void BoosterOfferDialogueVisibilityChanged (bool isVisible)
	{
		// Hides the leaderboard while an offer dialog is visible and re-lays out its grid. A
		// dialog appearing also dismisses an open follower tip.
		mScrollViewObject.SetActive (!isVisible);
		mScrollViewObject.transform.GetChild (0).GetComponent<UIGrid> ().Reposition ();
		if (true == isVisible) {
			if (isDisplayingFollowerTip == true) {
				isDisplayingFollowerTip = false;
				mHighScoreLabel.SetActive (true);
				mTipBackgroundOverlay.SetActive (false);
				mFollowerTipPanel.SetActive (false);
				gameObject.GetComponent<LevelBeginLeaderBoardController> ().disableDownArrowForAll ();
			}
		}
	}
	
	public void closeButtonAction ()
	{
		// Ignored while the player is animating. Otherwise it sets mGoToLevelMap, returns to the
		// level map and clears the cached level-begin powerups.
		if (CIGamePlayer.Instance ().isAnimating ()) {
			return;
		}
		resetPowerupAnim ();
		CIMainController.Instance ().playClickSound ();
		gameObject.SetActive (false);
		CIGamePlayer.Instance ().mGoToLevelMap = true;
		CILevelMapController levelMapController = mLevelMapObject.GetComponent<CILevelMapController> ();
		levelMapController.showLevelMap (true, false, true);
		PowerupManager.SharedInstance ().ClearLevelBeginPowerupCache ();
	}
	
	private IEnumerator loadAnimForTopBar ()
	{
		yield return new WaitForSeconds (0.5f);
		mTopPanelObject.GetComponent<UIWidget> ().alpha = 1f;
		Vector3 toPos = mTopPanelObject.transform.position;
		// Subtracting -0.15 raises the panel by 0.15 world units; the tween then bounces it back
		// to where it started. Example: y 1.0 becomes 1.15 and returns to 1.0.
		toPos.y -= -0.15f;
		mTopPanelObject.transform.position = toPos;
		toPos = mTopPanelObject.transform.position;
		toPos.y += -0.15f;
		// TweenPosition works in the parent's local space, so the world target is converted first.
		toPos = mTopPanelObject.transform.parent.InverseTransformPoint (toPos);
		TweenPosition tpos = TweenPosition.Begin (mTopPanelObject, 0.5f, toPos);
		tpos.method = UITweener.Method.BounceIn;
	}
}
