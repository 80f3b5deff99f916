/*
 * Runs the loading screen. When the launch image has not yet been shown this session, it fades the
 * background in after a one-second delay and, once the fade ends, picks the next scene. Otherwise
 * it only hides the plain background, and the scene routing below is not reached from here. The
 * route depends on a half-finished game, a first-run PlayerPrefs key and a push-reminder game
 * setting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneLoader : MonoBehaviour 
{
	public UISprite mLoadingProgress;
	public UISprite mLoadingProgressEmpty;
	public UISprite mBackground;	
	public UIWidget mBackgroundWidget;
	public GameObject mPlainBackgroundObject;
	public ActivityIndicator m_activityIndicator;
	public UILabel mPercent;
	public GameObject mPushNotificationUI;
	
	void Start ()
	{
		mBackground.spriteName = Zalretra.Utilities.CIUtilities.Instance().getBackgroundSpriteForSeason();
		
		if(!Zalretra.GamePlayer.CIGamePlayer.Instance().mIsLaunchImageLoaded)
		{
            mBackgroundWidget.alpha = 0;

            // The flag is set before the fade starts, so loading this scene again in the same
            // session takes the else branch and skips both the fade and hideBackground.
            Zalretra.GamePlayer.CIGamePlayer.Instance().mIsLaunchImageLoaded = true;
			Invoke("showLogoAnim", 1);       
		}
		else
		{
			mPlainBackgroundObject.SetActive(false);
		}
			
		m_activityIndicator.StartAnimating();
	}
	
	private void showLogoAnim()
	{
		// Tweens the background alpha from 0 to 1 over one second through updateBackground, then
		// calls hideBackground on this object.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.0, "onUpdate", "updateBackground", "oncomplete", "hideBackground", "oncompletetarget", gameObject ));
	}

    private void validateAndUpdateScores() {
        // The PlayerPrefs flag makes the free bolt a one-time check. The credit is granted only if
        // a level is already complete at that moment, and the flag is set either way.
        int boltFlagCheck = PlayerPrefs.GetInt("setBoltCreditCheck", 0);

        if (boltFlagCheck == 0)
        {
            // Check if the player has completed at least 1 level
            if (Zalretra.GameManager.CIGameManager.Instance().getNumberOfLevelsCompleted() > 0)
            {
                // Add 1 Free Bolt to player
                Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("free_bolt_credit", 1);
            }

            // Update the flag to indicate that we have processed the free bolt credit.
            PlayerPrefs.SetInt("setBoltCreditCheck", 1);
        }
    }

	private void hideBackground()
	{		
		Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadSplashSceneAtlas(true);          
		mPlainBackgroundObject.SetActive(false);
        
        validateAndUpdateScores();

        if (Zalretra.GamePlayer.CIGamePlayer.Instance().hasHalfCompleteGame())
        {
            CIMainController.SwitchScene("CIGameScreen", true );
        }
        else if(!PlayerPrefs.HasKey("weatherAlertShowed"))
		{
			PlayerPrefs.SetInt("weatherAlertShowed", 0);
            
            List<object> curSettings = null;
                   
            try
            {
                curSettings = (List<object>)Zalretra.GameEngine.CIGameEngine.Instance().mGameSettings["push_reminder"];
            }catch(Exception ex)
            {
            }
            
            // If push_reminder is missing or too short, either the cast or the index throws, the
            // flag stays 0 and the player goes to the main menu.
            int enableOtherGamesFlag = 0;

            try
            {
                 enableOtherGamesFlag = Convert.ToInt16(curSettings[2]);
            }catch(Exception ex)
            {
            }
            
            if((PlayerPrefs.GetInt("enableRemoteNotification",0) == 0 && enableOtherGamesFlag == 1))
			{
				m_activityIndicator.StopAnimating();
                
                // load global push notification atlas
                Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadPushNotificationAtlas(false);
				
				// switchScene becomes the notification UI's callback, so the main menu loads only
				// when that UI invokes it.
				updateCallback(switchScene);
                
                // Show the push notification window.
                mPushNotificationUI.SetActive(true);
				mPushNotificationUI.GetComponent<PushNotificationAnimation>().logOnLaunchEvent();
			}
			else
			{
				CIMainController.SwitchScene("CIMainMenu", true );
			}
		}
        else
		{
			GameConfigManager.SharedInstance().UpdateGameConfigIfRequired();
			
			Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel = PlayerPrefs.GetInt("lastPlayedLevel", -1);
			
			// get the point where the player left off from the previous session
			Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel = (Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel == -1) ?	Zalretra.GameManager.CIGameManager.Instance().getNumberOfLevelsCompleted() : Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;
			
			CIMainController.SwitchScene("CIGameScreen", true );
		}
	}
	
	private void switchScene()
	{		
		m_activityIndicator.StartAnimating();
		CIMainController.SwitchScene("CIMainMenu", true );
	}
	
	private void updateCallback( NotificationDelegate callback)
	{
		mPushNotificationUI.GetComponent<PushNotificationAnimation>().currentCallback = callback;
	} 
	
	private void updateBackground(float inValue)
	{
		mBackgroundWidget.alpha = inValue;
	}
}
