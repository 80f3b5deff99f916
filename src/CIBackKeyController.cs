/*
 * Routes the device back key (Escape) to whichever menu or gameplay dialog is on top, closing it
 * through that dialog's own close method. Each frame Update works out the scene kind from which
 * inspector references are assigned. On a key press it walks an ordered else-if chain in which the
 * first visible dialog wins. An open alert blocks most dialog branches and is cancelled instead.
 * With nothing open in the menu scene, showExitGameAlert sets up a localized confirm alert that
 * postExitAlert later shows, and exitGameAlertClicked quits on OK.
 */
using UnityEngine;

public class CIBackKeyController : MonoBehaviour {

	//================ Menu SC ==============//
	public GameObject mMenuObject;
	public GameObject mAboutObject;
	public GameObject mSettingsObject;
	public GameObject mTropiesObject;
	public GameObject mTutorialObject;
	public GameObject mMenuBoosterTutorial;
	public GameObject mAlertMenuController;

	//================ GamePlay SC ==========//
	public GameObject mLevelBeginObject;
	public GameObject mLevelCompleteObject;
	public GameObject mLevelFailObject;
	public GameObject mLevelPauseObject;
	public GameObject mIAPDialogueObject;
	public GameObject mOutOfLifePanelObject;
	public GameObject mVCPDialogueObject;
	public GameObject mVCStoreObject;
	public GameObject mBoosterOfferDialogueObject;
	public GameObject mQuestAskFriendsObject;
	public GameObject mMyMessagesPanelObject;
	public GameObject mUnlockMoreLevelObject;
	public GameObject mAskFriendsObject;
	public GameObject mQuestControllerObject;
	public GameObject mGiftMovesObject;
	public GameObject mVCOutOfLifeAlertObject;
	public GameObject mPushNotificationUIObject;
	public GameObject mPowerUpTutorialObject;
	public GameObject mFbSyncUIObject;
	public GameObject mZodiacViewObject;
	public GameObject mTropiesGameScreenObject;
	public GameObject mDailyBonusUIObject;
	public GameObject mGameScreenTutorialObject;
	public GameObject mLevelMapObject;
	public GameObject mGameScreenObject;
	public GameObject mGameSceneBoosterTutorial;
	public GameObject mAlertGameScreenController;
	public GameObject mINGameTutorialController;
	public GameObject mFreeBoltsUIDialogue;
	public GameObject mRotateBoardDialogue;


	// Update is called once per frame
	void Update () {

		// A scene counts as the menu scene when any menu reference is assigned, yet the menu
		// branch below reads every menu reference directly.
		bool isMenuScene = mMenuObject != null || mAboutObject != null || mSettingsObject != null || 
			mTropiesObject != null || mMenuBoosterTutorial != null || mAlertMenuController != null || mTutorialObject != null;

		// Only consulted when the menu test fails, so a scene with references in both groups is
		// handled as the menu scene.
		bool isGamePlayScene = mLevelBeginObject != null || mLevelCompleteObject != null || 
			mLevelFailObject != null || mLevelPauseObject != null || mIAPDialogueObject != null || 
				mOutOfLifePanelObject != null || mVCPDialogueObject != null || mVCStoreObject != null || 
				mBoosterOfferDialogueObject != null || mQuestAskFriendsObject != null || mMyMessagesPanelObject != null || 
				mUnlockMoreLevelObject != null || mAskFriendsObject != null || mQuestControllerObject != null || 
				mGiftMovesObject != null || mVCOutOfLifeAlertObject != null || mPushNotificationUIObject != null ||
				mFbSyncUIObject != null || mZodiacViewObject != null || mTropiesGameScreenObject != null ||
				mDailyBonusUIObject != null || mGameScreenTutorialObject != null || mLevelMapObject != null||
				mGameScreenObject != null || mGameSceneBoosterTutorial != null || mAlertGameScreenController != null||
				mPowerUpTutorialObject != null || mINGameTutorialController != null || mFreeBoltsUIDialogue != null ||
				mRotateBoardDialogue != null;


		
		// GetKeyDown is true only on the frame the key goes down, so one press runs at most one
		// action.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// While the game screen exists, a running board animation or either powerup tutorial
			// makes the press be ignored before any dialog check.
			if(mGameScreenObject != null)
			{
				if(Zalretra.GamePlayer.CIGamePlayer.Instance().isAnimating())
				{
					return;
				}

				if(CIPowerupTutorial.Instance().isShowingTutorial())
				{
					return;
				}

				if(CIPowerupUsageHintController.Instance().isShowingTutorial())
				{
					return;
				}

			}

			if(isMenuScene)
			{
				// An active child at index 1 of the alert marks an alert on screen, so
				// hideBackButton is true when no alert shows. Every menu branch except trophies
				// requires it, which lets an alert take priority over the panel beneath.
				bool hideBackButton = !mAlertMenuController.transform.GetChild(1).gameObject.activeSelf;



				// Branch order sets priority when several panels are active at once; the booster
				// tutorial's visibility is read from its child 0, not its root.
				if(mAboutObject.activeSelf && hideBackButton)
				{
					gameObject.GetComponent<CIMenuController>().aboutCloseAction();
				}
				else if(mMenuBoosterTutorial.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mMenuBoosterTutorial.GetComponent<UIBoosterTutorial>().closeButtonAction();
				}
				else if(mSettingsObject.activeSelf && hideBackButton )
				{
					gameObject.GetComponent<CIMenuController>().settingsCloseAction();
				}
				else if(mTutorialObject.activeSelf && hideBackButton)
				{
					gameObject.GetComponent<CIMenuController>().tutorialCloseAction();
				}
				else if(mTropiesObject.activeSelf)
				{
					// Trophies close even while an alert is up, because this branch does not test
					// hideBackButton.
					mTropiesObject.GetComponent<CIAchievementsController>().tropiesCloseAction();
				}
				else if(!hideBackButton)
				{
					// Reached only with an alert visible and no earlier panel matched, so back
					// acts as the alert's cancel.
					mAlertMenuController.GetComponent<AlertController>().CancelAction();
				}
				else
				{
					showExitGameAlert();
				}
			}
			else if(isGamePlayScene)
			{
				bool hideBackButton = !mAlertGameScreenController.transform.GetChild(1).gameObject.activeSelf;
				// True only when neither the booster tutorial (child 0) nor the game-screen
				// tutorial is visible; only the pause branch uses it.
				bool inValidState = !mGameSceneBoosterTutorial.transform.GetChild(0).gameObject.activeSelf && !mGameScreenTutorialObject.activeSelf;

				if(mFreeBoltsUIDialogue.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mFreeBoltsUIDialogue.GetComponent<CIFreeBoltCreditUI>().closeAction();
				}
				else if(mAskFriendsObject.activeSelf && hideBackButton )
				{
					mAskFriendsObject.GetComponent<AskFriendsDialog>().Close();
				}
				else if(mLevelBeginObject.activeSelf && hideBackButton && !mVCPDialogueObject.transform.GetChild(1).gameObject.activeSelf && 
					!mGameSceneBoosterTutorial.transform.GetChild(0).gameObject.activeSelf)
				{
					// The level-begin panel closes only while the VCP dialog's child 1 and the
					// booster tutorial's child 0 are both inactive; otherwise a later branch
					// closes that overlay first.
					mLevelBeginObject.GetComponent<CILevelBeginController>().closeButtonAction();
				}
				else if(mPushNotificationUIObject.activeSelf && hideBackButton )
				{
					mPushNotificationUIObject.GetComponent<PushNotificationAnimation>().closeNotificationAction();			
				}
				else if(mRotateBoardDialogue.activeSelf && hideBackButton )
				{
					mRotateBoardDialogue.GetComponent<CIInvertBoardUI>().closeAction();
				}
				else if(mLevelCompleteObject.activeSelf && hideBackButton)
				{
					mLevelCompleteObject.GetComponent<CILevelCompleteController>().goToLevelMap();
				}
				else if(mLevelFailObject.activeSelf && hideBackButton)
				{
					mLevelFailObject.GetComponent<CILevelFailController>().levelFailCloseAction();
				}
				else if(mLevelPauseObject.activeSelf && hideBackButton && inValidState)
				{
					// Example: pause panel and booster tutorial both visible, no alert.
					// inValidState is false, this branch is skipped, the booster-tutorial branch
					// below closes the tutorial, and the next press pauses.
					gameObject.GetComponent<CIGameScreen>().onBackClick();
				}
				else if(mIAPDialogueObject.activeSelf && hideBackButton)
				{
					mIAPDialogueObject.GetComponent<IAPDialog>().CloseAction();
				}



				else if(mVCPDialogueObject.transform.GetChild(1).gameObject.activeSelf && hideBackButton)
				{
					// A VC store open on top of the VCP dialog closes first, so one press backs
					// out one layer.
					if(mVCStoreObject.transform.GetChild(0).gameObject.activeSelf)
					{
						mVCStoreObject.GetComponent<VCStoreController>().CloseAction();
					}
					else
					{
						mVCPDialogueObject.GetComponent<VCPDialog>().CloseActionButtonFunc();
					}
				}
				else if(mVCStoreObject.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mVCStoreObject.GetComponent<VCStoreController>().CloseAction();
				}
				else if(mGameSceneBoosterTutorial.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mGameSceneBoosterTutorial.GetComponent<UIBoosterTutorial>().closeButtonAction();
				}
				else if(mBoosterOfferDialogueObject.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mBoosterOfferDialogueObject.GetComponent<BoosterOfferIAPDialog>().CloseAction();
				}
				else if(mDailyBonusUIObject.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mDailyBonusUIObject.GetComponent<DailyBonusController>().closeAction();
				}
				else if(mLevelMapObject.activeSelf && hideBackButton)
				{
					mLevelMapObject.GetComponent<CILevelMapController>().closeButtonAction();
				}
				else if(mQuestAskFriendsObject.activeSelf && hideBackButton)
				{
					mQuestAskFriendsObject.GetComponent<PaywallAskFriendsController>().Close();
				}
				else if(mMyMessagesPanelObject.activeSelf)
				{
					// Closes even with an alert showing, since hideBackButton is not tested here.
					mMyMessagesPanelObject.GetComponent<MyMessagesController>().Close();
				}
				else if(mUnlockMoreLevelObject.activeSelf && hideBackButton)
				{
					mUnlockMoreLevelObject.GetComponent<UnlockMoreLevelsUIController>().Close();
				}
				else if(mQuestControllerObject.activeSelf && hideBackButton)
				{
					mQuestControllerObject.GetComponent<CIQuestController>().questCloseAction();
				}
				else if(mGiftMovesObject.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mGiftMovesObject.GetComponent<GiftMovesController>().Close();
				}
				else if(mVCOutOfLifeAlertObject.transform.GetChild(0).gameObject.activeSelf && hideBackButton)
				{
					mVCOutOfLifeAlertObject.GetComponent<VCOutOfLivesController>().outOfLivesCloseAction();
				}
				else if(mFbSyncUIObject.activeSelf && hideBackButton)
				{
					mFbSyncUIObject.GetComponent<UIFbSyncScript>().closeAction();
				}
				else if(mZodiacViewObject.activeSelf && hideBackButton)
				{
					mZodiacViewObject.GetComponent<CILevelZodiacsView>().closeLevelZodiacView(false);
				}
				else if(mTropiesGameScreenObject.activeSelf && hideBackButton)
				{
					mTropiesGameScreenObject.GetComponent<CIAchievementsController>().tropiesCloseAction();
				}
				else if(mGameScreenTutorialObject.activeSelf && hideBackButton)
				{
					gameObject.GetComponent<CIGameScreen>().tutorialCloseAction();
				}
				else if(!hideBackButton)
				{
					// With an alert up, every earlier branch except my-messages and trophies
					// fails, so the alert is cancelled here.
					mAlertGameScreenController.GetComponent<AlertController>().CancelAction();
				}
				else if(mGameScreenObject.activeSelf && hideBackButton && !mINGameTutorialController.activeSelf)
				{
					// With no dialog or alert left, back on the bare game screen pauses the level;
					// with the in-game tutorial active, the next branch pauses and then hides that
					// tutorial.
					gameObject.GetComponent<CIGameScreen>().levelPause();
				}
				else if(mINGameTutorialController.activeSelf && hideBackButton)
				{
					gameObject.GetComponent<CIGameScreen>().levelPause();
					mINGameTutorialController.SetActive(false);
				}
				else
				{
					DebugUtility.Log("Back button pressed but function was not called");
				}

			}
			else
			{
				DebugUtility.Log("Back button function is not present in the current scene");
			}
		}
	}

	/// <summary>
	/// Does nothing when no shared alert exists. Init only configures texts and the callback; Show
	/// happens in postExitAlert, which is handed to addBlurBackground as its callback.
	/// </summary>
	void showExitGameAlert()
	{
		AlertController newAlert = AlertController.SharedInstance();
		if(newAlert)
		{
			string exitGameTitle = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("exitgame");
			string exitGameDesc = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("exitgame_description");
			string cancelText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("cancel");
			string continueText = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("continue");

			newAlert.Init(exitGameTitle, 
			              exitGameDesc,  
			              exitGameAlertClicked, 
			              cancelText , 
			              continueText, 
			              AlertCloseButtonStatus.kDisplayClose);
			
			newAlert.m_alertType = AlertType.kAlertTypeSimple;
			
			CIScreenshotGrab.SharedInstance().addBlurBackground(postExitAlert, -100);
		}
	}

	/// <summary>
	/// Only the OK status quits; any other status just logs.
	/// </summary>
	void exitGameAlertClicked(AlertCloseStatus inState)
	{
		if(inState == AlertCloseStatus.kAlertCloseStatusOk)
		{
			Application.Quit();
		}
		else
		{
			DebugUtility.Log ("Game exit cancelled");
		}
	}

	void postExitAlert()
	{
		// Reuses the shared alert, so Init from showExitGameAlert must already have run on it.
		AlertController newAlert = AlertController.SharedInstance();
		
		newAlert.Show();
	}
}
