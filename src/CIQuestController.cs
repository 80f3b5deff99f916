/*
 * Runs the three-quest dialog a player clears to get past the current paywall. It marks which
 * quests are done, sets the target score for the next quest level, and counts down the wait
 * between quests. showQuestAction fills the dialog and slides it in, then calls postQuestAction
 * 0.8 s later to reveal the target, continue or timer widgets and possibly a push-notification
 * prompt. While the dialog is open in eQuestEnd, Update refreshes the countdown each frame and
 * calls showQuestAction again once the wait ends. The quest buttons set mSelectedLevel, which
 * levelBeginAction uses to start play; shared state is the player's mQuestState and the paywall's
 * progress and timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zalretra;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.Utilities;
using Zalretra.LocalizationManager;

public class CIQuestController : MonoBehaviour
{
	public GameObject mQuestDescription;
	public GameObject mQuestTitleLabel;
	public GameObject mQuest1;
	public GameObject mQuest2;
	public GameObject mQuest3;
	public GameObject mQuestObject;	
	public GameObject mUnlockMoreLevels;
	public GameObject mContinue;
	public GameObject mTarget;
	public GameObject mTime;
	public GameObject mTimeWidget;
	public UISprite	mBackground;
	public AudioClip mClickSound;
	public GameObject mNotificatonUI;
	/// <summary>
	/// Set by showQuestAction from the quest state at call time and read later by postQuestAction,
	/// so the prompt decision uses the state from before the delay.
	/// </summary>
	private bool mShowNotificationUI;
    /// <summary>
    /// Level number taken from the paywall's quest level list at the current progress index;
    /// levelBeginAction starts this level.
    /// </summary>
    int mSelectedLevel;

	// Use this for initialization
	void Start () 
	{
		mBackground.spriteName = Zalretra.Utilities.CIUtilities.Instance().getBackgroundSpriteForSeason();
	}

	/// <summary>
	/// Called through Invoke 0.8 s after showQuestAction, the same length as the dialog slide, so
	/// the widgets pop in once it has arrived. In eQuestBegin the target and continue buttons
	/// appear; otherwise continue shows only when all three quests are done (progress 3), else the
	/// countdown widget shows.
	/// </summary>
	void postQuestAction()
	{
		if(CIGamePlayer.Instance().mQuestState == CIQuestState.eQuestBegin)
		{
			mTarget.SetActive(true);
			mContinue.SetActive(true);
			iTween.PunchScale(mTarget, iTween.Hash("x", 0.6, "y", 0.6, "time", 0.8));
			iTween.PunchScale(mContinue, iTween.Hash("x", 0.6, "y", 0.6, "time", 0.8));
		}
		else
		{
			int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
			if(questProgress > 2)
			{
				mContinue.SetActive(true);
			}
			else
			{
				mTimeWidget.SetActive(true);
			}
			iTween.PunchScale(mTimeWidget, iTween.Hash("x", 0.6, "y", 0.6, "time", 0.8));
			 
			// Show the notification UI according to Notification status.
			if(mShowNotificationUI)
			{
				// Show the Push notification UI
				showNotificationUI();
			}

		}
	}
	
	/// <summary>
	/// Shown only while the stored preference is 0, which is also the default when it was never
	/// saved.
	/// </summary>
	void showNotificationUI()
	{
		// If notifications are enabled, don't show it.
		if(PlayerPrefs.GetInt("enableRemoteNotification", 0) == 0)
		{
		    // show the UI
			Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadPushNotificationAtlas(false);
			
			// The "000" format pads to three digits: level 7 gives "Level 007", level 123 stays
			// "Level 123".
			string levelString = "Level " + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
			mNotificatonUI.gameObject.GetComponent<PushNotificationAnimation>().mPushEventName = levelString;
			
			FlurryInterface flurry = FlurryInterface.SharedInstance();
			// The shared dictionary is cleared and refilled before LogEvent, which takes no
			// dictionary argument, so the event carries only the parameter added here.
			Dictionary<string, string> data = flurry.FlurryDict;
			data.Clear();
			data.Add("Impressions", levelString);
			flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPushNotificationDialogue, false);
	
			// When the prompt closes, notificationUIClosed undoes the blur depth and reloads the
			// atlas with true, the reverse of the false call above.
			mNotificatonUI.gameObject.GetComponent<PushNotificationAnimation>().currentCallback = new NotificationDelegate(notificationUIClosed);
			mNotificatonUI.SetActive(true);
		}
	}

	void notificationUIClosed()
	{
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadPushNotificationAtlas(true);
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// Only does work while the dialog is visible and the quest is waiting in eQuestEnd.
		if(mQuestObject.activeSelf)
		{
			if(CIGamePlayer.Instance().mQuestState == CIQuestState.eQuestEnd)
			{
				int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
				// Progress above 2 means all three quests are finished, so no countdown is shown.
				if(questProgress > 2)
				{
					UILabel questDescriptionLabel = mQuestDescription.GetComponent<UILabel>();
					questDescriptionLabel.text = CILocalizationManager.Instance().Get("unlocked_levels");
					return;
				}
				// Stored time is in ticks (100 ns units), matching DateTime.Now.Ticks, so the
				// difference is the time elapsed since it was recorded.
				long diffTicks = PaywallManager.SharedInstance().getQuestTimeStamp(PaywallManager.SharedInstance().mCurrentPaywall);
				long  currentTicks = DateTime.Now.Ticks;
				TimeSpan diffTime = new TimeSpan(currentTicks - diffTicks);
				
				// Wait length in seconds, read from game settings.
				int dueTimePeriod = Convert.ToInt32(CIGameEngine.Instance().mGameSettings["quest_fill_time"]);
				
				if(diffTime.TotalSeconds < dueTimePeriod)
				{
					// Example: wait 3600 s, elapsed 600.4 s gives (int)2999.6 = 2999 s, shown as
					// "00:49:59". Only Hours, Minutes and Seconds are printed, so whole days are
					// not shown.
					diffTime = new TimeSpan(0, 0, (int)(dueTimePeriod - diffTime.TotalSeconds));
					CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestEnd;
					UILabel timeLabel = mTime.GetComponent<UILabel>();
					timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
					UILabel questDescriptionLabel = mQuestDescription.GetComponent<UILabel>();
					questDescriptionLabel.text = CILocalizationManager.Instance().Get("completed_quests");
				}
				else
				{
					// Once the wait has passed, the state switches to eQuestBegin a single time
					// and the dialog is rebuilt; since the state is no longer eQuestEnd, Update
					// stops ticking.
					if(CIGamePlayer.Instance().mQuestState != CIQuestState.eQuestBegin)
					{
						CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestBegin;
						showQuestAction();
					}
				}	
			}
		}
	}
	
	
	public void showQuestAction()
	{
		if(CIGamePlayer.Instance().mQuestState == CIQuestState.eQuestEnd)
		{
			mShowNotificationUI = true;
		}
		else
		{
			mShowNotificationUI = false;
		}
		
		
		// Invoke takes the method by name. The widgets are hidden right after so they only appear
		// when postQuestAction runs.
		Invoke("postQuestAction", 0.8f);
		mContinue.SetActive(false);
		mTimeWidget.SetActive(false);
		mTarget.SetActive(false);
		CIGameManager.Instance().animateDialog(mQuestObject, iTween.Hash("x", -1, "time", 0.8));

		List<object> questLevels = (List<object>)PaywallManager.SharedInstance().GetPaywallValue (PaywallManager.SharedInstance ().mCurrentPaywall, PaywallParam.kPaywallParamQuestLevels);
		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		UISprite questSprite1 = mQuest1.GetComponent<UISprite>();
		UISprite questSprite2 = mQuest2.GetComponent<UISprite>();
		UISprite questSprite3 = mQuest3.GetComponent<UISprite>();
		// Finished quests get "unlock_three", the current one "unlock_one", later ones
		// "unlock_two"; e.g. progress 1 marks quest one done and quest two current. Values outside
		// 0–3 leave the sprites as they were.
		switch(questProgress)
		{
			case 0:
				questSprite1.spriteName = "unlock_one";
				questSprite2.spriteName = "unlock_two";
				questSprite3.spriteName = "unlock_two";
				break;
			case 1:
				questSprite1.spriteName = "unlock_three";
				questSprite2.spriteName = "unlock_one";
				questSprite3.spriteName = "unlock_two";
				break;
			case 2:
				questSprite1.spriteName = "unlock_three";
				questSprite2.spriteName = "unlock_three";
				questSprite3.spriteName = "unlock_one";
				break;
			case 3:
				questSprite1.spriteName = "unlock_three";
				questSprite2.spriteName = "unlock_three";
				questSprite3.spriteName = "unlock_three";
				break;
			default:
				break;		
		}
		// All quests done: moves continue down, enables the current paywall, logs success (plus an
		// extra event for test group B), and returns before the target label is set.
		if(questProgress > 2)
		{
			Vector3 position = mContinue.transform.localPosition;
			position.y = -150;
			mContinue.transform.localPosition = position;
			if(FacebookInterface.SharedInstance().isSessionValid())
			{
				// With a valid social session, paywall requests tied to the friends who have the
				// game installed are removed.
				ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(), null, true);
			}
			PaywallManager.SharedInstance().EnablePaywall(PaywallManager.SharedInstance().mCurrentPaywall);
			FlurryInterface flurry = FlurryInterface.SharedInstance();
			Dictionary<string, string> data = flurry.FlurryDict;
			data.Clear();
			string paramPaywall = PaywallManager.SharedInstance().GetFlurryParameterForPaywall(PaywallManager.SharedInstance().mCurrentPaywall);
			data.Add(paramPaywall, "Played 3 Levels");
			flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPaywallSuccess, false);
			if(GameConfigManager.SharedInstance().GetABTestType() == ABTestType.kTypeB)
			{
				flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCPaywallSuccess, false);
			}
			UILabel questDescriptionLabel = mQuestDescription.GetComponent<UILabel>();
			questDescriptionLabel.text = CILocalizationManager.Instance().Get("unlocked_next_level");

			return;
		}
		// For progress 1 or 2 the wait since the last quest applies. Within it the state becomes
		// eQuestEnd so Update keeps the timer running; after it the "unlock more levels" text
		// shows. Progress 0 skips this and leaves the description as it was.
		if(questProgress > 0)
		{
			long diffTicks = PaywallManager.SharedInstance().getQuestTimeStamp(PaywallManager.SharedInstance().mCurrentPaywall);
			long currentTicks = DateTime.Now.Ticks;
			TimeSpan diffTime = new TimeSpan(currentTicks - diffTicks);

			int dueTimePeriod = Convert.ToInt32(CIGameEngine.Instance().mGameSettings["quest_fill_time"]);

			if(diffTime.TotalSeconds < dueTimePeriod)
			{
				diffTime = new TimeSpan(0, 0, (int)(dueTimePeriod - diffTime.TotalSeconds));
				CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestEnd;
				UILabel timeLabel = mTime.GetComponent<UILabel>();
				timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
				UILabel questDescriptionLabel = mQuestDescription.GetComponent<UILabel>();
				questDescriptionLabel.text = CILocalizationManager.Instance().Get("completed_quests");
			}
			else
			{
				UILabel questDescriptionLabel = mQuestDescription.GetComponent<UILabel>();
				questDescriptionLabel.text = CILocalizationManager.Instance().Get("unlock_more_levels");
			}
		}
		// Reached only for progress 0–2 here, so the index picks the next quest's level from the
		// list.
		mSelectedLevel = Convert.ToInt16(questLevels[questProgress]);
		int targetScore = CIGameManager.Instance().getTargetScoreForLevel(mSelectedLevel);
		UILabel label = mTarget.transform.GetChild(0).GetComponent<UILabel>();
		// "{0:#,###0}" adds group separators from the current culture, e.g. 12500 gives "12,500"
		// and 0 gives "0".
		label.text = CILocalizationManager.Instance().Get("target") + ": " + string.Format("{0:#,###0}", targetScore);
	}
	
	/// <summary>
	/// The click sound plays first; the rest runs only when this button's quest is the current one,
	/// so tapping a finished or future quest does nothing else.
	/// </summary>
	public void quest1Action()
	{
		CIMainController.Instance().playClickSound();
		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		if(questProgress != 0) return;
		List<object> questLevels = (List<object>)PaywallManager.SharedInstance().GetPaywallValue (PaywallManager.SharedInstance().mCurrentPaywall, PaywallParam.kPaywallParamQuestLevels);
		mSelectedLevel = Convert.ToInt16(questLevels[0]);
		int targetScore = CIGameManager.Instance().getTargetScoreForLevel(mSelectedLevel);
		UILabel label = mTarget.transform.GetChild(0).GetComponent<UILabel>();
		string strTarget = CILocalizationManager.Instance().Get("target");
		label.text = strTarget + ": " +  string.Format("{0:#,###0}", targetScore);
		LogDetailedPaywallFlurryEvent("1 Quest");
	}
	
	/// <summary>
	/// Same pattern as quest1Action for the second quest, list index 1.
	/// </summary>
	public void quest2Action()
	{
		CIMainController.Instance().playClickSound();
		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		if(questProgress != 1) return;
		List<object> questLevels = (List<object>)PaywallManager.SharedInstance().GetPaywallValue (PaywallManager.SharedInstance().mCurrentPaywall, PaywallParam.kPaywallParamQuestLevels);
		mSelectedLevel = Convert.ToInt16(questLevels[1]);
		int targetScore = CIGameManager.Instance().getTargetScoreForLevel(mSelectedLevel);
		UILabel label = mTarget.transform.GetChild(0).GetComponent<UILabel>();
		string strTarget = CILocalizationManager.Instance().Get("target");
		label.text = strTarget + ": " +  string.Format("{0:#,###0}", targetScore);
		LogDetailedPaywallFlurryEvent("2 Quest");
	}
	
	/// <summary>
	/// Same pattern for the third quest, list index 2.
	/// </summary>
	public void quest3Action()
	{
		CIMainController.Instance().playClickSound();
		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		if(questProgress != 2) return;
		List<object> questLevels = (List<object>)PaywallManager.SharedInstance().GetPaywallValue (PaywallManager.SharedInstance().mCurrentPaywall, PaywallParam.kPaywallParamQuestLevels);
		mSelectedLevel = Convert.ToInt16(questLevels[2]);
		int targetScore = CIGameManager.Instance().getTargetScoreForLevel(mSelectedLevel);
		UILabel label = mTarget.transform.GetChild(0).GetComponent<UILabel>();
		string strTarget = CILocalizationManager.Instance().Get("target");
		label.text = strTarget + ": " +  string.Format("{0:#,###0}", targetScore);
		LogDetailedPaywallFlurryEvent("3 Quest");
	}
	
	/// <summary>
	/// Ignored while the player is animating. It has three outcomes: no powerup left, all quests
	/// done, or start the selected level.
	/// </summary>
	public void levelBeginAction()
	{
		CIMainController.Instance().playClickSound();
		if(CIGamePlayer.Instance().isAnimating()) return;
		
		// If no powerups available, dismiss it.
		if((int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(PowerupType.kPowerupTypeSaveMe, 4, PowerupParam.kPowerupParamValue)) <= 0)
		{
			// The powerup value read above is 0 or less, so the quest is dropped and the unlock
			// dialog is shown and closed with its out-of flag set.
			CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestNone;
			NGUITools.SetActive(mQuestObject, false);
			NGUITools.SetActive(mUnlockMoreLevels, true);
			UnlockMoreLevelsUIController unlockMoreLevelsController = mUnlockMoreLevels.GetComponent<UnlockMoreLevelsUIController>();
			
			// This path sets the flag before Close; the all-quests-done path below closes without
			// it.
			unlockMoreLevelsController.mShowOutOfDialog = true;
			unlockMoreLevelsController.Close();
			return;
		}

		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		// All quests done: the current level is set to the number of completed levels before the
		// unlock dialog closes.
		if(questProgress > 2)
		{
			CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestNone;
			NGUITools.SetActive(mQuestObject, false);
			NGUITools.SetActive(mUnlockMoreLevels, true);
			UnlockMoreLevelsUIController unlockMoreLevelsController = mUnlockMoreLevels.GetComponent<UnlockMoreLevelsUIController>();
			int highestUnlockedLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
			CIGamePlayer.Instance().mCurrentLevel = highestUnlockedLevel;
			unlockMoreLevelsController.Close();
			return;
		}
	 	CIGamePlayer.Instance().mCurrentLevel = mSelectedLevel;
		// The game screen is found on UICamera.current, the camera handling the click, so this
		// method relies on being called from a UI event.
		CIGameScreen gameScreen = UICamera.current.gameObject.GetComponent<CIGameScreen>();
		// The dialog is hidden before levelBegin runs.
		gameObject.SetActive(false);
		gameScreen.levelBegin();
	}
	
	/// <summary>
	/// Resetting the state to eQuestNone stops Update from running the countdown; the unlock dialog
	/// then slides in instead.
	/// </summary>
	public void questCloseAction()
	{
		if(CIGamePlayer.Instance().isAnimating()) return;
		CIGamePlayer.Instance().mQuestState = CIQuestState.eQuestNone;
		CIUtilities.PlaySound(mClickSound);
		NGUITools.SetActive(mQuestObject, false);
		NGUITools.SetActive(mUnlockMoreLevels, true);
		CIGameManager.Instance().animateDialog(mUnlockMoreLevels, iTween.Hash("x", -1, "time", 0.8));

	}

	/// <summary>
	/// Logs one detailed paywall event whose single parameter maps the paywall's parameter name to
	/// val, e.g. "2 Quest".
	/// </summary>
	void LogDetailedPaywallFlurryEvent(string val)
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		Dictionary<string, string> data = flurry.FlurryDict;
		data.Clear();
		string paramPaywall = PaywallManager.SharedInstance().GetFlurryParameterForPaywall(PaywallManager.SharedInstance().mCurrentPaywall);
		data.Add(paramPaywall, val);
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPaywallDetailed, false);
	}
}
