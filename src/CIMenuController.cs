/*
 * Drives the main menu scene: on Start it either plays a step-by-step intro animation or jumps
 * straight to the final layout, then answers button taps that swap between the menu, settings,
 * about, trophies and tutorial screens. The intro runs as a small state machine in animateMenu,
 * where each step chains to the next through Invoke, an iTween oncomplete callback or a direct
 * call. While the intro runs, CIGamePlayer's animating flag is set, and most handlers check it and
 * ignore taps. Screens and alerts that need a blurred backdrop are set up first and then opened or
 * shown in the callback passed to CIScreenshotGrab.addBlurBackground. The single shared
 * AlertController is configured and shown for exit, update, Facebook login failure and login-bonus
 * messages. PlayerPrefs keys carry state between runs: whether weather was shown, Facebook login,
 * and whether the update gift was claimed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.ResolutionSwitchController;
using Zalretra.LocalizationManager;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.WeatherMachine;


/// <summary>
/// The public fields are scene references assigned in the inspector. Most methods use them with no
/// null check, so each referenced object must be assigned before the scene runs.
/// </summary>
public class CIMenuController : MonoBehaviour, AlertBackgroundSpriteProvider,Zalretra.WeatherMachine.IWeatherCommunicator
{
    /// <summary>
    /// mClickSound plays on most button taps, mDialogSound on each intro step and weather error,
    /// and mMenuPanelSound when the menu panel is toggled.
    /// </summary>
    public AudioClip mClickSound;
    public AudioClip mDialogSound;
    public AudioClip mMenuPanelSound;
    public AudioClip mGlazeClearSound;
    
    /// <summary>
    /// Root objects of the screens the action handlers switch between. Showing one usually goes
    /// with hiding mMenuObject.
    /// </summary>
    public GameObject mMenuObject;
    public GameObject mAboutObject;
    public GameObject mLevelMapObject;
    public GameObject mTropiesObject;
    public GameObject mSettingsObject;
    
    /// <summary>
    /// mMenuOpenButton and the three buttons after it are stopped, placed at fixed local positions
    /// and tweened by openCloseMenuPanel.
    /// </summary>
    public GameObject mMenuPanel;
    public GameObject mMenuOpenButton;
    public GameObject mTropiesOpenButton;
    public GameObject mAboutOpenButton;
    public GameObject mSettingsOpenButton;
    public GameObject mPlayButton;
    public GameObject mWeatherObject;
    public GameObject mLocationRequestObject;
    
    /// <summary>
    /// Must carry a UISprite whose sprite name is kept in step with CIUtilities' seasonal
    /// background.
    /// </summary>
    public GameObject mBackground;

    /// <summary>
    /// The header needs at least two children. Child 1 is scaled in by the game-name step, and
    /// child 0 must carry a UILabel, because the tagline step and eMoveAll set its font size.
    /// </summary>
    public GameObject mHeader;
    public GameObject mButtonsContainer;
    public GameObject mBonuslabel;
    /// <summary>
    /// Child 1 of the gift icon must carry a UILabel; OnEnable writes the Facebook login bonus
    /// count into it.
    /// </summary>
    public GameObject mGiftIcon;
    
    public UILabel mVersionLabel;
    public UILabel mAboutZalretra;
    
    public GameObject mTutorialObject;
    public GameObject mTutorialGrid;
    public GameObject mBottomButtonsContainer;
    /// <summary>
    /// Reset to 0 each time the tutorial opens, so the tutorial always starts at the same end of
    /// its scroll range.
    /// </summary>
    public UIScrollBar mTutorialScroller;
    public GameObject mGooglePlay;
    
    /// <summary>
    /// Intro steps, in the order animateMenu runs them. Each case sets the next state before the
    /// step's delay or tween ends. eMoveAll is a shortcut: it shows everything at once and then
    /// runs eAnimateMenuOver.
    /// </summary>
    private enum MenuAnimStates
    {
        eAnimateWeather,
        eAnimateIcon,
        eAnimateGameName,
        eAnimateTagline,
        eAnimateAllAbove,
        eAnimateButtons,
        eAnimateMenuOver,
        eMoveAll
    }

    /// <summary>
    /// The step that the next call to animateMenu will run, not the step that is currently playing.
    /// </summary>
    private MenuAnimStates mAnimState;
    
    /// <summary>
    /// Written only inside openCloseMenuPanel. Other actions read it and call openCloseMenuPanel to
    /// close the panel before they leave the menu.
    /// </summary>
    private bool mMenuPanelOpen = false;
    /// <summary>
    /// ShowNewUpdateAlert fills these three fields, and updateAlertCompleted reads them when the
    /// alert closes. They must keep their values between those two calls, because the alert
    /// callback gets only the close status.
    /// </summary>
    private int gift_type;
    private int gift_value;
    private bool boltGift;

    /// <summary>
    /// mUnityActivityContext is read from UnityPlayer in Start and passed to the Twitter launcher
    /// in postInTwitterApp. The other two handles are created in postInTwitterApp.
    /// </summary>
    private AndroidJavaObject mTwitterActivityObject;
    private AndroidJavaObject mUnityActivityContext;
    private AndroidJavaClass mTwitterPluginClass;
    /// <summary>
    /// Set from OnApplicationPause. OpenFacebookPage reads it one second after opening the app link
    /// to tell whether another app took focus.
    /// </summary>
    private bool leftApp;

    void Awake()
    {
        // Passing false here pairs with unloadMenuAtlas, which passes true once the game scene has
        // been requested. Because Awake runs before Start, the atlas is set before any menu sprite
        // is shown.
        CIResolutionSwitchController.SharedInstance().loadMenuSettingsAtlas(false);
        mGooglePlay.SetActive(true);
    }

    /// <summary>
    /// onUpdate target of the iTween ValueTo in eAnimateButtons. inValue runs from 0 to 1 over 0.8
    /// s, so the whole button container fades in. At 0.4 s it is half transparent.
    /// </summary>
    void updateButtonContainer(float inValue)
    {
        UIWidget aWidget = mButtonsContainer.GetComponent<UIWidget>();
        aWidget.alpha = inValue;
    }

    void setBonusLabelDescription()
    {
        // Shows the Facebook save-progress text while the login offer is available, and the
        // generic bonus text otherwise.
        if (CIUtilities.isFbLoginOfferAvailable())
        {
            mBonuslabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("fb_save_progress");
        }
        else
        {
            mBonuslabel.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("bonus_label");
        }
    }

    /// <summary>
    /// Runs one intro step per call. With weather on, the full chain is: 0.8 s wait, header scale
    /// tween, game-name scale tween, tagline slide plus a 0.8 s Invoke, header lift plus a 0.6 s
    /// Invoke, a 0.8 s button fade, then the final step. Invoke and the iTween callbacks look the
    /// method up by its name string, so renaming animateMenu silently breaks the chain.
    /// </summary>
    private void animateMenu()
    {
        switch (mAnimState)
        {
            case MenuAnimStates.eAnimateWeather:
                // Blocks the guarded button handlers until eAnimateMenuOver clears the flag at the
                // end of the chain.
                CIGamePlayer.Instance().setAnimating(true);
                // A value of 1 is written by endWeatherUpdate, and singlePlayerAction resets it to
                // 0. Only with 1 does the intro add the weather component and give it 0.8 s.
                // Otherwise the recursive call moves on to the icon step at once.
                if (PlayerPrefs.GetInt("weatherAlertShowed", 0) == 1)
                {
                    CIMainController.Instance().addWeatherComponent();
                    mAnimState = MenuAnimStates.eAnimateIcon;
                    Invoke("animateMenu", 0.8f);
                }
				else
				{
					mAnimState = MenuAnimStates.eAnimateIcon;
					animateMenu();
				}
                break;

            case MenuAnimStates.eAnimateIcon:
                mHeader.SetActive(true);
                // ScaleFrom starts the header at 2.5 times its set scale and shrinks it back over
                // 0.6 s after a 0.1 s delay. oncompletetarget makes iTween call animateMenu on
                // this object, not on the header.
                iTween.ScaleFrom(mHeader, iTween.Hash(new object[] { "x", 2.5, "y", 2.5, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "delay", 0.1f, "oncomplete", "animateMenu", "oncompletetarget", gameObject }));
                mAnimState = MenuAnimStates.eAnimateGameName;
                CIUtilities.PlaySound(mDialogSound);
                break;

            case MenuAnimStates.eAnimateGameName:
                mHeader.transform.GetChild(1).gameObject.SetActive(true);
                // Same 2.5× scale-in for the game name, with no delay. Its completion starts the
                // tagline step.
                iTween.ScaleFrom(mHeader.transform.GetChild(1).gameObject, iTween.Hash(new object[] { "x", 2.5, "y", 2.5, "time", 0.6, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "animateMenu", "oncompletetarget", gameObject }));
                mAnimState = MenuAnimStates.eAnimateTagline;
                CIUtilities.PlaySound(mDialogSound);
                break;

            case MenuAnimStates.eAnimateTagline:
                mHeader.transform.GetChild(0).gameObject.SetActive(true);
                mHeader.transform.GetChild(0).gameObject.GetComponent<UILabel>().fontSize = 24;

                // The tagline is first moved 1.5 units left of where it stands. It then tweens
                // over 0.8 s to a target that keeps the original x and uses -152 for y. For
                // example, a label at x 2.0 jumps to 0.5 and slides back to 2.0.
                Vector3 aOldPos = mHeader.transform.GetChild(0).position;
                aOldPos.x -= 1.5f;
                mHeader.transform.GetChild(0).position = aOldPos;
                aOldPos.x += 1.5f;
                aOldPos.y = -152;

                TweenPosition aTween = TweenPosition.Begin(mHeader.transform.GetChild(0).gameObject, 0.8f, aOldPos);
                aTween.method = UITweener.Method.EaseInOut;

                mAnimState = MenuAnimStates.eAnimateAllAbove;
                Invoke("animateMenu", 0.8f);
                CIUtilities.PlaySound(mDialogSound);
                break;
            case MenuAnimStates.eAnimateAllAbove:
                // Lifts the header 0.25 world units and converts the point with the header's own
                // InverseTransformPoint before passing it to TweenPosition. The next step follows
                // after the same 0.6 s as the tween.
                Vector3 aOldPosition = mHeader.transform.position;
                aOldPosition.y += 0.25f;
                aOldPosition = mHeader.transform.InverseTransformPoint(aOldPosition);
                TweenPosition.Begin(mHeader, 0.6f, aOldPosition);
                Invoke("animateMenu", 0.6f);
                mAnimState = MenuAnimStates.eAnimateButtons;
                break;
            case MenuAnimStates.eAnimateButtons:
                // The container is activated while its alpha may still be at full value. The
                // ValueTo below sets it to 0 on its first update and fades it in.
                mButtonsContainer.SetActive(true);	
                mMenuPanel.SetActive(true);
                mBottomButtonsContainer.SetActive(true);
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8, "onUpdate", "updateButtonContainer", "oncomplete", "animateMenu", "oncompletetarget", gameObject));
                mAnimState = MenuAnimStates.eAnimateMenuOver;
                break;
            case MenuAnimStates.eAnimateMenuOver:
                // Ends the intro. The play button starts a looping wobble after 0.8 s.
                // checkForVersionUpdate runs here, so both the full intro and the eMoveAll
                // shortcut reach the version check.
                CIGamePlayer.Instance().setAnimating(false);
                iTween.PunchRotation(mPlayButton, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong", "delay", 0.8f));
				checkForVersionUpdate();
                break;
            case MenuAnimStates.eMoveAll:
                // Shows the same objects as the animated steps, without tweens. The tagline is
                // turned on only when the weather object is inactive; otherwise it stays as it
                // was.
                mHeader.SetActive(true);
                mHeader.transform.GetChild(1).gameObject.SetActive(true);
                if (!mWeatherObject.activeSelf)
                {
                    mHeader.transform.GetChild(0).gameObject.SetActive(true);
                }
                mHeader.transform.GetChild(0).gameObject.GetComponent<UILabel>().fontSize = 24;
                mButtonsContainer.SetActive(true);
                mBottomButtonsContainer.SetActive(true);
                mMenuPanel.SetActive(true);
                mAnimState = MenuAnimStates.eAnimateMenuOver;
                animateMenu();
                break;
        }
    }

    /// <summary>
    /// Skips the intro and shows the final layout directly. Start uses this path when returning to
    /// the level map.
    /// </summary>
    public void showMenu()
    {
        mAnimState = MenuAnimStates.eMoveAll;
        animateMenu();
    }

    // Use this for initialization
    void Start()
    {
		// The using block releases the UnityPlayer class handle, while the currentActivity object
		// it returns is kept for the Twitter plugin call later.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			mUnityActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}

         // settingsMailAction writes the same version number in its own string, so both places
         // change together.
         mVersionLabel.text = "v 1.0.2";
        setBonusLabelDescription();
       
        // The label is hidden once a Facebook login has been recorded. It is also hidden while the
        // weatherAlertShowed key has never been written, whatever its value; HasKey checks only
        // that the key exists.
        mBonuslabel.SetActive(!PlayerPrefs.HasKey("fbLogin"));
        if (!PlayerPrefs.HasKey("weatherAlertShowed"))
        {
            mBonuslabel.SetActive(false);
        }

        // Configs are loaded before mGoToLevelMap is read, so the branch below sees the loaded
        // flag.
        CIGamePlayer.Instance().loadGameConfigs();
        
        if (CIGamePlayer.Instance().mGoToLevelMap)
        {
            // Returning to the level map slides the menu screen in and shows the final layout. The
            // flag is then cleared, so the next Start plays the full intro. The header is nudged
            // up 0.075 world units to match where the intro's lift step would leave it.
            CIGameManager.Instance().animateScreen(mMenuObject, iTween.Hash("x", -1, "time", 0.8));
            showMenu();
            CIGamePlayer.Instance().mGoToLevelMap = false;
            Vector3 aPos = mHeader.transform.position;
            aPos.y += 0.075f;
            mHeader.transform.position = aPos;
        }
        else
        {
            mAnimState = MenuAnimStates.eAnimateWeather;
            animateMenu();
        }
        
        string aBackgroundSprite = CIUtilities.Instance().getBackgroundSpriteForSeason();
        UISprite aMenuBackground = mBackground.GetComponent<UISprite>();
        // The sprite name is assigned only when the season's sprite differs from the current one.
        // Unlike applyBackgroundChanges, this does not reload the background atlas first.
        if (!aMenuBackground.spriteName.Equals(aBackgroundSprite))
        {
            aMenuBackground.spriteName = aBackgroundSprite;
        }
        
        mLocationRequestObject.SetActive(false);
        CIGamePlayer.Instance().deleteGame();
    }

    /// <summary>
    /// The alert is configured here but not shown. The blur callback postTropiesAction calls Show
    /// once the blurred backdrop exists.
    /// </summary>
    void showExitGameAlert()
    {
        AlertController aController = AlertController.SharedInstance();
        if (aController)
        {
            string aTitle = CILocalizationManager.Instance().Get("exitgame");
            string aDescription = CILocalizationManager.Instance().Get("exitgame_description");
            string aActionTitle1 = CILocalizationManager.Instance().Get("cancel");
            string aActionTitle2 = CILocalizationManager.Instance().Get("continue");
            
            aController.Init(aTitle, aDescription, exitGameAlertClicked, aActionTitle1, aActionTitle2, AlertCloseButtonStatus.kDisplayClose);
            
            aController.m_alertType = AlertType.kAlertTypeSimple;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postTropiesAction, -100);
        }
    }

    void exitGameAlertClicked(AlertCloseStatus inState)
    {
        // Only an OK close quits the application; any other close status just logs.
        if (inState == AlertCloseStatus.kAlertCloseStatusOk)
        {
            Application.Quit();
        }
        else
        {
            DebugUtility.Log("Game exit cancelled");
        }
    }

    /// <summary>
    /// Unlike the other alerts, this one is shown at once, with no blur backdrop.
    /// </summary>
    void showWeatherAlert()
    {
        AlertController aController = AlertController.SharedInstance();
        if (aController)
        {
            string aTitle = CILocalizationManager.Instance().Get("location_details");
            string aDescription = CILocalizationManager.Instance().Get("location_description");
            string aActionTitle1 = CILocalizationManager.Instance().Get("cancel");
            string aActionTitle2 = CILocalizationManager.Instance().Get("ok");
            
            aController.Init(aTitle, aDescription, weatherAlertClicked, aActionTitle1, aActionTitle2, AlertCloseButtonStatus.kDisplayClose);
            
            aController.m_alertType = AlertType.kAlertTypeSimple;
            aController.Show();
        }
    }

    void weatherAlertClicked(AlertCloseStatus inState)
    {
        if (inState == AlertCloseStatus.kAlertCloseStatusOk)
        {
            // Weather alert answer: 0 is saved when OK is clicked, 1 otherwise.
            PlayerPrefs.SetInt("weatherAlertCancelled", 0);
            updateWeather();
        }
        else
        {
            PlayerPrefs.SetInt("weatherAlertCancelled", 1);
        }
    }

	/// <summary>
	/// Runs only when no alert is on screen. The server dictionary must hold a "versions" list;
	/// each entry is compared as a string with "1.04". Only when that version is listed and
	/// upgrade_type reads "2" is the update alert shown. Otherwise the Facebook login dialog may
	/// appear if the config manager allows it. Any exception, such as a missing key or a bad cast,
	/// ends the check with nothing shown.
	/// </summary>
	void checkForVersionUpdate()
	{
		AlertController aController = AlertController.SharedInstance();
		if (!aController.m_isVisible)
		{
			try
			{
				Dictionary <string, object> aDict = CIGameEngine.Instance().mVersionUpgrade;
				List<object> aVersions = (List<object>)aDict["versions"];

				bool contains = false;
				foreach (var obj in aVersions)
				{
					if ("1.04" == obj.ToString())
					{
						contains = true;
						break;
					}
				}

				if (contains && aDict["upgrade_type"].ToString() == "2")
				{
					ShowNewUpdateAlert(aDict);
				
				}
				else if (GameConfigManager.SharedInstance().canShowHasGameDialogue())
				{
					GameConfigManager.SharedInstance().showFacebookLogin();
				}
			}
			catch {}
		}
	}

	/// <summary>
	/// Each field is read in its own try block with a fallback of false, 0 or an empty string, so
	/// one missing field does not stop the others. For example, is_bolt_offer given as the text "1"
	/// fails Convert.ToBoolean and falls back to false, while the text "true" yields true.
	/// </summary>
	void ShowNewUpdateAlert(Dictionary<string,object> details)
	{
		try
		{
			boltGift = System.Convert.ToBoolean(details["is_bolt_offer"]);
		}
		catch
		{
			boltGift = false;
		}

		try 
		{	
			gift_type = System.Convert.ToInt32(details["gift_type"].ToString());
		}
		catch 
		{	
			gift_type = 0;	
		}
		
		try 
		{	
			gift_value = System.Convert.ToInt32(details["gift_value"].ToString());	
		}
		catch 
		{	
			gift_value = 0;	
		}
		
		int aUpgradeType;
		
		try 
		{	
			aUpgradeType = System.Convert.ToInt32(details["upgrade_type"].ToString());	
		}
		catch 
		{	
			aUpgradeType = 0;	
		}
		
		string aUpgradeText;
		try 
		{	
			aUpgradeText = details["upgrade_text"].ToString();
		}
		catch 
		{	
			aUpgradeText = string.Empty;	
		}
		
		
		// With upgrade type 1, the alert is skipped entirely once the gift for this version has
		// been claimed; the claim flag is the PlayerPrefs key "1.04" set to 1.
		if (PlayerPrefs.HasKey("1.04")
			&& (PlayerPrefs.GetInt("1.04") == 1)
			&& (aUpgradeType == 1))
		{
			return;
		}

		AlertController aController = AlertController.SharedInstance();
		// Never replaces an alert that is already visible. The gift fields above are still cached
		// even when this returns.
		if (aController.m_isVisible)
		{
			return;
		}
		
		// Type 2 shows no close button in all three layouts below. Any other type keeps the close
		// button.
		AlertCloseButtonStatus aStatus = AlertCloseButtonStatus.kDisplayClose;
		// A bolt offer with a nonzero value wins over a powerup gift, even when gift_type is also
		// set. updateAlertCompleted uses the same precedence when crediting.
		if (boltGift && (gift_value != 0))
		{
			if (aUpgradeType == 2)
			{
				aStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
			}
	
			// upgrade_text is used as a localization key, not shown as it arrives.
			string aTitle = CILocalizationManager.Instance().Get(aUpgradeText);
			string aHeadTitle = CILocalizationManager.Instance().Get("new_update");
			string aName = CILocalizationManager.Instance().Get("Bolts");
			string aSpriteKey = "bolt";
			string aActionTitle1 = CILocalizationManager.Instance().Get("download");
			
			aController.InitAlertWithImage(aHeadTitle, aTitle, aSpriteKey, aName, updateAlertCompleted, null, 
														aActionTitle1, null, 
														gift_value, aStatus);
			
			aController.m_alertType = AlertType.kAlertTypeWithImage;
			aController.Show();
			
		}
		else if (gift_type != 0
			&& gift_value != 0)
		{
			PowerupManager aManager = PowerupManager.SharedInstance();
			if (aController)
			{
				if (aUpgradeType == 2)
				{
					aStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
				}
				
				string aTitle = CILocalizationManager.Instance().Get(aUpgradeText);
				string aHeadTitle = CILocalizationManager.Instance().Get("new_update");
				// The powerup's name and image come from PowerupManager by gift_type. The image
				// name gets the "_normal" suffix to pick the sprite, so gift_type 3 with image
				// "hint" would show "hint_normal".
				string aName = aManager.GetPowerupValue(gift_type, PowerupParam.kPowerupParamName) as string;
				string aSpriteKey = aManager.GetPowerupValue(gift_type, PowerupParam.kPowerupParamImage) as string;
				string aImageNormal = aSpriteKey + "_normal";
				string aActionTitle1 = CILocalizationManager.Instance().Get("download");
				
				aController.InitAlertWithImage(aHeadTitle, aTitle, aImageNormal, aName, updateAlertCompleted, null, 
																aActionTitle1, null, 
																gift_value, aStatus);
				
				aController.m_alertType = AlertType.kAlertTypeWithImage;
				aController.Show();
			}
		}
		else
		{
			// The fallback is a plain text alert with no image or gift count. It is used when
			// neither a bolt nor a powerup gift has a nonzero value.
			string aTitle = CILocalizationManager.Instance().Get(aUpgradeText);
			string aHeadTitle = CILocalizationManager.Instance().Get("new_update");
			string aActionTitle1 = CILocalizationManager.Instance().Get("download");
			if (aController)
			{
				if (aUpgradeType == 2)
				{
					aStatus = AlertCloseButtonStatus.kDisplayNoCloseNoAction;
				}
				aController.Init(aHeadTitle, aTitle, updateAlertCompleted, null, aActionTitle1, aStatus);
				
				aController.m_alertType = AlertType.kAlertTypeSimple;
				aController.Show();
			}
		}
	}

	
	/// <summary>
	/// Only an OK close acts. The gift is credited at most once, guarded by the "1.04" flag. Bolts
	/// are added to cash_balance; for example, 120 plus a gift of 50 gives 170. A powerup gift goes
	/// through AddPowerup. The store page then opens on every OK, including when the gift was
	/// already claimed.
	/// </summary>
	void updateAlertCompleted(AlertCloseStatus closeStatus)
	{
		if (closeStatus == AlertCloseStatus.kAlertCloseStatusOk)
		{
			if (PlayerPrefs.HasKey("1.04") && (PlayerPrefs.GetInt("1.04")==1))
			{
				// Already received the bonus for this version.
			}
			else if (this.boltGift && this.gift_value != 0)
			{
				int aBoltCount = CIGamePlayer.Instance ().GetIntInProgress ("cash_balance", 0);
				CIGamePlayer.Instance ().SetIntInProgress ("cash_balance", aBoltCount + this.gift_value);

				PlayerPrefs.SetInt ("1.04", 1);
			
			}
			else if ((this.gift_type != 0) && (this.gift_value != 0))
			{		
				PlayerPrefs.SetInt ("1.04", 1);

				PowerupManager aManager = PowerupManager.SharedInstance();
				aManager.AddPowerup(this.gift_type, this.gift_value);

			}

			Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra");
			
		}
	}

    void OnDestroy()
    {
        if (CIMainController.Instance() != null)
        {
        }
    }

    public void singlePlayerAction()
    {
        // Resetting to 0 means the next menu intro skips the weather step unless endWeatherUpdate
        // writes 1 again. The key still exists afterwards, so Start's HasKey check no longer hides
        // the bonus label.
        PlayerPrefs.SetInt("weatherAlertShowed", 0);
        mLocationRequestObject.SetActive(false);
        CIUtilities.PlaySound(mClickSound);
        
        if (mMenuPanelOpen)
        {
            openCloseMenuPanel();
        }
        
        // On a first launch (flag 0 or missing), play starts at level 1. Otherwise it uses
        // lastPlayedLevel. If that key is missing, the -1 fallback is replaced by the number of
        // levels completed: with no saved level and 7 completed, mCurrentLevel becomes 7.
        if (PlayerPrefs.GetInt("isFirstLaunch", 0) == 0)
        {
            NGUITools.Broadcast("End");
            CIMainController.SwitchScene("CIGameScreen", true);
            CIGamePlayer.Instance().mCurrentLevel = 1;
        }
        else
        {
            mMenuObject.SetActive(false);
            NGUITools.Broadcast("End");
            CIMainController.SwitchScene("CIGameScreen", true);
            CIGamePlayer.Instance().mCurrentLevel = PlayerPrefs.GetInt("lastPlayedLevel", -1);
            CIGamePlayer.Instance().mCurrentLevel = (CIGamePlayer.Instance().mCurrentLevel == -1) ? CIGameManager.Instance().getNumberOfLevelsCompleted() : CIGamePlayer.Instance().mCurrentLevel;
        }
        LogLaunchPlayPlayToFlurry();

		// The atlas is released 0.1 s later through Invoke. The method name string must stay in
		// step with unloadMenuAtlas.
		Invoke ("unloadMenuAtlas", 0.1f);
    }

	private void unloadMenuAtlas()
	{
		CIResolutionSwitchController.SharedInstance().loadMenuSettingsAtlas(true);
	}

    private void FinishFade()
    {
    }

    /// <summary>
    /// Within this class, only the intro's final step clears the animating flag. The flag set below
    /// before the slide must be cleared by whatever finishes the slide, or every guarded menu
    /// action stays blocked.
    /// </summary>
    public void settingsAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        
        CIUtilities.PlaySound(mClickSound);
        
        if (mMenuPanelOpen)
        {
            openCloseMenuPanel();
        }
        
        mMenuObject.SetActive(false);
        mSettingsObject.SetActive(true);
        
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().animateScreen(mSettingsObject, iTween.Hash("x", -1, "time", 0.8));
    }
    
    public void tropiesAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
		CIResolutionSwitchController.SharedInstance().loadAchievementAtlas(false);
		// The trophy atlas loads before the blur, and the panel opens in the blur callback. Taps
		// while animating are ignored before the blur is added.
		CIScreenshotGrab.SharedInstance().addBlurBackground(postTropiesPanelDisplay, -100);
    }

	/// <summary>
	/// The check is repeated because this runs later, from the blur callback. Unlike aboutAction,
	/// the menu object stays active underneath the trophies dialog.
	/// </summary>
	private void postTropiesPanelDisplay()
	{
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}

		CIUtilities.PlaySound(mClickSound);
		
		if (mMenuPanelOpen)
		{
			openCloseMenuPanel();
		}

		NGUITools.SetActive(mTropiesObject, true);
		CIGameManager.Instance().animateDialog(mTropiesObject, iTween.Hash("x", -1, "time", 0.8));
	}

    /// <summary>
    /// Blur callback for showExitGameAlert. It only shows the alert that the caller already
    /// configured.
    /// </summary>
    private void postTropiesAction()
    {
        AlertController aController = AlertController.SharedInstance();
        aController.Show();
    }
    
    public void trophyAlertCompleted(AlertCloseStatus trophy)
    {
    }
    
    /// <summary>
    /// The background atlas is reloaded only when the season's sprite differs, and before the new
    /// name is assigned, so the sprite is looked up in the fresh atlas. tutorialAction calls this
    /// on the component found on the UI camera.
    /// </summary>
    public void applyBackgroundChanges()
    {
        string aBackgroundSprite = CIUtilities.Instance().getBackgroundSpriteForSeason();
        UISprite aMenuBackground = mBackground.GetComponent<UISprite>();
        if (!aMenuBackground.spriteName.Equals(aBackgroundSprite))
        {
            CIMainController.Instance().loadBackgroundAtlast();
            aMenuBackground.spriteName = aBackgroundSprite;
        }
    }
    /// <summary>
    /// Not guarded by the animating flag. It sets the flag again before sliding the menu back in
    /// from the opposite direction to settingsAction.
    /// </summary>
    public void settingsCloseAction()
    {
        CIUtilities.PlaySound(mClickSound);
        applyBackgroundChanges();
        NGUITools.SetActive(mSettingsObject, false);
        NGUITools.SetActive(mMenuObject, true);
        
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().animateScreen(mMenuObject, iTween.Hash("x", 1, "time", 0.8));
    }

    /// <summary>
    /// Runs every time the object is enabled, so the gift icon and its count reflect the current
    /// offer whenever the menu reappears.
    /// </summary>
    public void OnEnable()
    {
        if (CIUtilities.isFbLoginOfferAvailable())
        {
            mGiftIcon.SetActive(true);
            mGiftIcon.transform.GetChild(1).GetComponent<UILabel>().text = CIUtilities.getFBLoginBonusCount().ToString();
        }
        else
        {
            mGiftIcon.SetActive(false);
        }
    }

    public void menuPanelAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        // The panel sound plays here, but openCloseMenuPanel checks the animating flag again, so
        // the sound can only play while the panel is free to move.
        CIUtilities.PlaySound(mMenuPanelSound);
        
        openCloseMenuPanel();
    }

    /// <summary>
    /// Any running tweens are stopped first and each button is snapped to a fixed start position,
    /// so repeated taps cannot leave drift. Closing places the buttons at their open height (menu y
    /// 47, others 16) and moves them down 0.1. Opening hides the three buttons, places them lower
    /// (y 10 and -21), then shows them and moves them up 0.1 with 0.1, 0.2 and 0.3 s delays. The
    /// fixed positions must match the scene layout.
    /// </summary>
    private void openCloseMenuPanel()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        if (mMenuPanelOpen)
        {
            mMenuPanelOpen = false;
            mMenuOpenButton.GetComponent<UISprite>().spriteName = "menu_button_normal";
            mMenuOpenButton.GetComponent<UIButton>().normalSprite = "menu_button_normal";
            mMenuOpenButton.GetComponent<UIButton>().pressedSprite = "menu_button_normal";
            mMenuOpenButton.transform.GetChild(0).gameObject.GetComponent<UILabel>().color = Color.white;
            
            // While animating, this method returns early. A caller that closes the panel during a
            // transition then leaves mMenuPanelOpen true.
            iTween.Stop(mMenuOpenButton);
            iTween.Stop(mTropiesOpenButton);
            iTween.Stop(mAboutOpenButton);
            iTween.Stop(mSettingsOpenButton);
            
            mMenuOpenButton.transform.localPosition = new Vector3(-35, 47, 0);
            mTropiesOpenButton.transform.localPosition = new Vector3(-160, 16, 0);
            mAboutOpenButton.transform.localPosition = new Vector3(0, 16, 0);
            mSettingsOpenButton.transform.localPosition = new Vector3(160, 16, 0);
            
            iTween.MoveBy(mMenuOpenButton, iTween.Hash("y", -0.1, "time", 0.4, "easetype", iTween.EaseType.spring));
            iTween.MoveBy(mTropiesOpenButton, iTween.Hash("y", -0.1, "time", 0.4, "easetype", "spring"));
            iTween.MoveBy(mAboutOpenButton, iTween.Hash("y", -0.1, "time", 0.4, "easetype", "spring"));
            iTween.MoveBy(mSettingsOpenButton, iTween.Hash("y", -0.1, "time", 0.4, "easetype", "spring"));
        }
        else
        {
            mSettingsOpenButton.SetActive(false);
            mTropiesOpenButton.SetActive(false);
            mAboutOpenButton.SetActive(false);
            iTween.Stop(mMenuOpenButton);
            iTween.Stop(mTropiesOpenButton);
            iTween.Stop(mAboutOpenButton);
            iTween.Stop(mSettingsOpenButton);
            
            mMenuOpenButton.transform.localPosition = new Vector3(-35, 10, 0);
            mTropiesOpenButton.transform.localPosition = new Vector3(-160, -21, 0);
            mAboutOpenButton.transform.localPosition = new Vector3(0, -21, 0);
            mSettingsOpenButton.transform.localPosition = new Vector3(160, -21, 0);
            
            iTween.MoveBy(mMenuOpenButton, iTween.Hash("y", 0.1, "time", 0.4, "easetype", iTween.EaseType.spring));
            mTropiesOpenButton.SetActive(true);
            iTween.MoveBy(mTropiesOpenButton, iTween.Hash("delay", 0.1f, "y", 0.1f, "time", 0.4, "easetype", "spring"));
            mAboutOpenButton.SetActive(true);
            iTween.MoveBy(mAboutOpenButton, iTween.Hash("delay", 0.2f, "y", 0.1f, "time", 0.4, "easetype", "spring"));
            mSettingsOpenButton.SetActive(true);
            iTween.MoveBy(mSettingsOpenButton, iTween.Hash("delay", 0.3f, "y", 0.1f, "time", 0.4, "easetype", "spring"));
            
            mMenuPanelOpen = true;
            mMenuOpenButton.GetComponent<UISprite>().spriteName = "menu_button_press";
            mMenuOpenButton.GetComponent<UIButton>().normalSprite = "menu_button_press";
            // In the open state the button's pressed sprite is the normal one, so a press shows
            // the reverse of its current look.
            mMenuOpenButton.GetComponent<UIButton>().pressedSprite = "menu_button_normal";
            mMenuOpenButton.transform.GetChild(0).gameObject.GetComponent<UILabel>().color = Color.black;
        }
    }

    public void aboutAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
        // The about screen opens only from the blur callback postAboutAction, which checks the
        // animating flag again.
        CIScreenshotGrab.SharedInstance().addBlurBackground(postAboutAction, -100);
    }

    private void postAboutAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }

        CIUtilities.PlaySound(mClickSound);
        
        if (mMenuPanelOpen)
        {
            openCloseMenuPanel();
        }

        if ("https://live.example/zalretra/clientside_php/common.php".Equals("http://stage.example/zalretra/clientside_php/common.php"))
        {
            mAboutZalretra.text = "SpellUp-Stage";
        }
        else if ("https://live.example/zalretra/clientside_php/common.php".Equals("http://dev.example/zalretra/clientside_php/common.php"))
        {
            mAboutZalretra.text = "SpellUp-Dev";
        }
        
        // The menu is hidden while the about dialog slides in. postAboutCloseAction reverses this.
        NGUITools.SetActive(mMenuObject, false);
        NGUITools.SetActive(mAboutObject, true);
        CIGameManager.Instance().animateDialog(mAboutObject, iTween.Hash("x", -1, "time", 0.8));
    }

    public void aboutCloseAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }

        CIUtilities.PlaySound(mClickSound);
        
        // Cleanup runs in postAboutCloseAction when the close tween completes. It activates the
        // menu object and restores the blur depth.
        CIGameManager.Instance().animateCloseDialog(mAboutObject, iTween.Hash("x", 1, "time", 0.8, "oncomplete", "postAboutCloseAction", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Runs from the close tween's oncomplete, by method name. The menu is activated before the
    /// about object is hidden, and the blur depth is restored last.
    /// </summary>
    private void postAboutCloseAction()
    {
        NGUITools.SetActive(mMenuObject, true);
        NGUITools.SetActive(mAboutObject, false);
        CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
    }
    
    public void loginToFacebookAction()
    {
        CIMainController.Instance().playClickSound();
        
        // The trailing true is the second argument of login. Only the login's result changes the
        // Facebook button: success hides its contents, and each failure shows them again.
        FacebookInterface.SharedInstance().login((fbLoginState) =>
        {
            // The callback value is cast through int into FbLoginState. Only LoginSuccessfull hides
            // the login button; every failure shows it again.
            FbLoginState aState = (FbLoginState)((int)fbLoginState);
            if (aState == FbLoginState.LoginSuccessfull)
            {
                Dictionary<string, string> aParams = new Dictionary<string, string>();
                aParams.Add("LOGIN", "Facebook");
                FacebookInterface anInterface = FacebookInterface.SharedInstance();
                anInterface.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, aParams);
                MenuFBButtonViewController aMenuFBButtonVC = mButtonsContainer.gameObject.GetComponent<MenuFBButtonViewController>();
                aMenuFBButtonVC.SetFBContentsVisible(false);
                DebugUtility.Log("CIMenuController: FB Login Successful");
                // A bonus is granted here only on success, and only while the login offer is still
                // available.
                firstTimeLogin();
            }
            else
            {
                if (aState == FbLoginState.LoginFailedPermissionDenied)
                {
                    showFbLoginPermissionFailedAlert();
                }
                else if (aState == FbLoginState.LoginFailedNoNetwork)
                {
                    showFbLoginFailedNoNetworkAlert();
                }
                
                DebugUtility.Log("CIMenuController: FB Login Failed");
                MenuFBButtonViewController aMenuFBButtonVC = mButtonsContainer.gameObject.GetComponent<MenuFBButtonViewController>();
                aMenuFBButtonVC.SetFBContentsVisible(true);
            }
        }, true);
        
        // Logged as soon as login is requested, whatever the later result. The log helper sends it
        // at most once per progress.
        LogLaunchPlayFBLoginToFlurry();
    }
    
    /// <summary>
    /// Both login-failure alerts are configured first and shown through the blur callback
    /// postShowFbBonus, at depth 1001 rather than the -100 used by the menu screens.
    /// </summary>
    private void showFbLoginPermissionFailedAlert()
    {
        AlertController aController = AlertController.SharedInstance();
        if (null != aController)
        {
            string aText = CILocalizationManager.Instance().Get("fb_app_permission_denied");
            string aTitle = CILocalizationManager.Instance().Get("permission_denied");
            string aOKText = CILocalizationManager.Instance().Get("ok");
            aController.Init(aTitle, aText, null, null, aOKText, AlertCloseButtonStatus.kDisplayClose);
            aController.m_alertType = AlertType.kAlertTypeSimple;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }
    
    private void showFbLoginFailedNoNetworkAlert()
    {
        AlertController aController = AlertController.SharedInstance();
        if (null != aController)
        {
            string aText = CILocalizationManager.Instance().Get("login_failed_no_network");
            string aTitle = CILocalizationManager.Instance().Get("login_failed");
            string aOKText = CILocalizationManager.Instance().Get("ok");
            aController.Init(aTitle, aText, null, null, aOKText, AlertCloseButtonStatus.kDisplayClose);
            aController.m_alertType = AlertType.kAlertTypeSimple;
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }
    
    private void firstTimeLogin()
    {
        if (CIUtilities.isFbLoginOfferAvailable())
        {
            LogFacebookLoginEvent();
            // Setting fbLogin makes Start hide the bonus label on later launches.
            PlayerPrefs.SetInt("fbLogin", 1);
            
            fbBonus();
        }
    }

    private void fbBonus()
    {
        // Only the first entry of fb_login_bonus is used. A grant needs a pack id that maps to a
        // powerup, or a pack id containing "bolts". An empty list hides the bonus label and grants
        // nothing.
        List<object> aFBBonuses = CIGameEngine.Instance().mGameSettings["fb_login_bonus"] as List<object>;
        
        if (aFBBonuses.Count > 0)
        {
            Dictionary<string, object> aDataSource = aFBBonuses[0] as Dictionary<string, object>;
            string aPackId = aDataSource["pack_id"] as string;
            int aPowerupId = PowerupManager.SharedInstance().GetPowerupWithProductId(aPackId);
            if ((aPowerupId != -1) || (aPackId.Contains("bolts")))
            {
                int aCount = System.Convert.ToInt32(aDataSource["count"]);
                
                showFbBonus(aPowerupId, aCount);
                // Bolt packs have powerup id -1, so only powerup grants log the bonus event.
                if (aPowerupId != -1) LogLoginBonusEvent(aPowerupId);
            }
        }
        else
        {
            mBonuslabel.SetActive(false);
        }
    }
    
    /// <summary>
    /// Reads the same first bonus entry again to choose bolts or a powerup. A pack id containing
    /// "bolts" forces the bolt path even when is_bolt_offer is false or missing. The reward is
    /// credited here, before the alert is shown, so it does not depend on the player dismissing the
    /// alert.
    /// </summary>
    private void showFbBonus(int id, int count)
    {
        List<object> aFBBonuses = CIGameEngine.Instance().mGameSettings["fb_login_bonus"] as List<object>;
        Dictionary<string, object> aDataSource = aFBBonuses[0] as Dictionary<string, object>;
        bool aIsBoltOffer = false;
        string aPackId = aDataSource["pack_id"] as string;
        try
        {
            aIsBoltOffer = System.Convert.ToBoolean(aDataSource["is_bolt_offer"]);
        }
        catch
        {
            aIsBoltOffer = false;
        }
	    
		if (aPackId.Contains("bolts")) 
		{
			aIsBoltOffer = true;
		}

	    string bodyText = null;
		string aHeadTitle = CILocalizationManager.Instance().Get("login_bonus");
		string aOKText = CILocalizationManager.Instance().Get("continue");
		string aSpriteName;
		string aName = null;
	    
		if (aIsBoltOffer)
		{
			string aText = CILocalizationManager.Instance().Get("fb_login_message");
			// The localized template takes the count as {0} and the item name as {1}. For bolts, a
			// count of 25 added to a balance of 200 leaves 225.
			bodyText = string.Format(aText, count, CILocalizationManager.Instance().Get("Bolts"));
			aName = "Bolts_header";
			aSpriteName = "bolt";
			int aBoltCount = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
			CIGamePlayer.Instance().SetIntInProgress("cash_balance", aBoltCount + count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		else
		{
			PowerupManager aManager = PowerupManager.SharedInstance();
			aName = aManager.GetPowerupValue(id, PowerupParam.kPowerupParamName) as string;
			string aImage = aManager.GetPowerupValue(id,PowerupParam.kPowerupParamImage) as string;
			// The powerup's image name gets "_normal" to pick its sprite, as in the update alert.
			aSpriteName = aImage + "_normal";
			string aText = CILocalizationManager.Instance().Get("fb_login_message");
			bodyText = string.Format(aText, count, CILocalizationManager.Instance().Get(aName));
			aManager.AddPowerup(id, count);
			CIGamePlayer.Instance().mCreditFBBonus = true;
		}
		AlertController aController = AlertController.SharedInstance();
		if (null != aController)
		{
			aController.InitAlertWithImage(aHeadTitle,bodyText,aSpriteName, CILocalizationManager.Instance().Get(aName), showFbBonusComplete, null, 
																		aOKText, null, 
																		count, AlertCloseButtonStatus.kDisplayClose);
			aController.m_alertType = AlertType.kAlertTypeWithImage;
			CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
		}
    }
    
    /// <summary>
    /// Shared blur callback for the bonus and both login-failure alerts. It shows whichever alert
    /// was configured last.
    /// </summary>
    private void postShowFbBonus()
    {
        AlertController aController = AlertController.SharedInstance();
        aController.Show();
    }
    
    private void showFbBonusComplete(AlertCloseStatus closeStatus)
    {
        DebugUtility.Log("BONUS COMPLETED");
    }
	
	private void updateWeather()
	{
	}

    public void startWeatherUpdate()
    {
    }
  
    /// <summary>
    /// After swapping the sprite, the background is tinted to 100/255 grey and faded to white over
    /// 0.5 s through updateBackground.
    /// </summary>
    private void changeBackgroundSpriteForSeason()
    {
        UISprite aSprite = mBackground.GetComponent<UISprite>();
        string aNewName = CIUtilities.Instance().getBackgroundSpriteForSeason();
        if (!aSprite.spriteName.Equals(aNewName))
        {
            aSprite.spriteName = aNewName;
            UIWidget aWidget = mBackground.GetComponent<UIWidget>();
            aWidget.color = new Color((100.0f / 255.0f), (100.0f / 255.0f), (100.0f / 255.0f), 1.0f);
            
            iTween.ValueTo(gameObject, iTween.Hash("from", 100, "to", 255, "time", 0.5, "onUpdate", "updateBackground"));
        }
    }
    
    /// <summary>
    /// inValue is a channel level on the 0–255 scale. For example, 178 gives about 0.70 on each of
    /// red, green and blue, with full alpha.
    /// </summary>
    void updateBackground(int inValue)
    {
        UIWidget aWidget = mBackground.GetComponent<UIWidget>();
        aWidget.color = new Color((inValue / 255.0f), (inValue / 255.0f), (inValue / 255.0f), 1.0f);
    }
    
    /// <summary>
    /// Maps a 0–100 value to label alpha, so 50 gives 0.5.
    /// </summary>
    void updateLocationRequest(int inValue)
    {
        UILabel aLabel = mLocationRequestObject.GetComponent<UILabel>();
        aLabel.alpha = inValue / 100.0f;
    }

    public void endWeatherUpdate()
    {
       
        // Writing 1 makes the next intro add the weather component and wait 0.8 s for it.
        PlayerPrefs.SetInt("weatherAlertShowed", 1);
    }

    /// <summary>
    /// On a weather error, the weather object is hidden and the tagline shown instead. The tagline
    /// jumps 1.5 units left, then eases back to its original position with easeOutBack after a 0.6
    /// s delay.
    /// </summary>
    public void errorWeatherUpdate(string error)
    {
		mWeatherObject.SetActive(false);
        mHeader.transform.GetChild(0).gameObject.SetActive(true);
        Vector3 aOldPos = mHeader.transform.GetChild(0).position;
        aOldPos.x -= 1.5f;
        mHeader.transform.GetChild(0).position = aOldPos;
        aOldPos.x += 1.5f;
        iTween.MoveTo(mHeader.transform.GetChild (0).gameObject, iTween.Hash(
			"position", aOldPos, "time", 0.8,"easetype", iTween.EaseType.easeOutBack,"delay",0.6f));
        CIUtilities.PlaySound(mDialogSound);
    }
    
    public void aboutgarviTraAction()
    {
        Application.OpenURL("http://www.studio.example");
    }
    
    public void aboutFacebookAction()
    {
        CIMainController.Instance().playClickSound();
        // The coroutine is started by name, so its name string must match OpenFacebookPage. Each
        // analytics call in this class clears the shared FlurryDict, adds its pairs, then calls
        // LogEvent.
        StartCoroutine("OpenFacebookPage");
        FlurryInterface anInterface = FlurryInterface.SharedInstance ();
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        aFlurryDict.Add ("About", "Facebook");
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEAbout, false);
    }

    /// <summary>
    /// Tries the Facebook app link first and waits one second. If the app did not pause in that
    /// time, leftApp is still false and the web page is opened instead.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        Application.OpenURL("fb://profile/1461561347428616");
        yield return new WaitForSeconds(1.0f);
        if(!leftApp)
        {
            Application.OpenURL ("https://www.facebook.com/playspellup");
        }
    }

    /// <summary>
    /// On pause, unused assets are unloaded and a collection is forced. leftApp follows the pause
    /// state, so resuming sets it back to false.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        leftApp = pauseStatus;
    }

    /// <summary>
    /// Needs the activity context that Start read, so it must not run before Start. openTwitterPost
    /// returns false when the Twitter app is missing, and the web profile is opened instead.
    /// </summary>
    void postInTwitterApp()
    {
        mTwitterPluginClass = new AndroidJavaClass("com.ZaldaLia.zalretra.AndroidTwitterPost.TwitterAppLauncher");
        mTwitterActivityObject = mTwitterPluginClass.CallStatic<AndroidJavaObject>("instance");
        bool aTwitterAppInstalled = mTwitterActivityObject.Call<bool>("openTwitterPost",mUnityActivityContext,"@garviTra");

        if (aTwitterAppInstalled)
        {
            DebugUtility.Log ("Twitter app exists");
        }
        else
        {
            Application.OpenURL("http://www.twitter.com/playspellup");
            DebugUtility.Log ("Twitter is not installed");
        }
    }

    public void aboutTwitterAction()
    {
        CIMainController.Instance().playClickSound();
        postInTwitterApp();
        FlurryInterface anInterface = FlurryInterface.SharedInstance ();
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        aFlurryDict.Add ("About", "Twitter");
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEAbout, false);
    }

    public void settingsTwitterAction()
    {
        CIMainController.Instance().playClickSound();
        // Unlike the about screen's Twitter button, this goes through TwitterInterface's share
        // sheet and not the Android plugin.
        TwitterInterface.SharedInstance().tweetUsingSheet("@garviTra:");
        FlurryInterface anInterface = FlurryInterface.SharedInstance ();
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        aFlurryDict.Add ("Settings", "Twitter");
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFESettings, false);
    }

    public void settingsMailAction()
    {
        CIMainController.Instance().playClickSound();
        
        // "Levels played" is the number of entries in the levelprogress dictionary. The Facebook
        // id stays empty when there is no valid session.
        Dictionary<string, object> aLevelProgress = CIGamePlayer.Instance().mLevelProgress["levelprogress"] as Dictionary<string, object>;
        int aLevelsPlayed = aLevelProgress.Count;
        
        string aId = string.Empty;
        if (FacebookInterface.SharedInstance().isSessionValid())
        {
            aId = FacebookInterface.SharedInstance().loggedInUser.m_id;
        }
        
        // The localized template must take its placeholders in this order: app name, version, OS,
        // device name, model, levels, width, height, language, Facebook id, device id.
        string aHelpMessage = string.Format(CILocalizationManager.Instance().Get("email_message"), 
                                            "SpellUp",
                                            "1.0.2",
                                            SystemInfo.operatingSystem,
                                            SystemInfo.deviceName,
                                            SystemInfo.deviceModel,
                                            aLevelsPlayed,
                                            Screen.width,
                                            Screen.height,
                                            Application.systemLanguage,
                                            aId,
                                            CIUtilities.Instance().GetDeviceIdentifier());
        
        string aTitle = CILocalizationManager.Instance().Get("talk_us");
        MailComposer.compose("support@studio.example", aTitle, aHelpMessage);
        
        FlurryInterface anInterface = FlurryInterface.SharedInstance ();
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        aFlurryDict.Add ("Settings", "Talk to Us");
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFESettings, false);
    }
    
    private string GetEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }

    public void tutorialAction()
    {
        if (CIGamePlayer.Instance().isAnimating())
        {
            return;
        }
		// The tutorials atlas is loaded before the tutorial object is activated, so its sprites
		// have an atlas when they first draw.
		CIResolutionSwitchController.SharedInstance().loadTutorialsAtlas(false);
        CIUtilities.PlaySound(mClickSound);
       
        if (mMenuPanelOpen)
        {
            openCloseMenuPanel();
        }
        
        // applyBackgroundChanges is called on the CIMenuController attached to the UI main camera,
        // which may be a different instance from this one.
        CIMenuController aComponent = UICamera.mainCamera.gameObject.GetComponent<CIMenuController>();
        aComponent.applyBackgroundChanges();
        NGUITools.SetActive(mMenuObject, false);
        NGUITools.SetActive(mTutorialObject, true);
        
        // The grid is repositioned before the scroll bar is reset, so the reset applies to the
        // laid-out content.
        mTutorialGrid.GetComponent<UIGrid>().Reposition();
        mTutorialScroller.value = 0.0f;
        CIGameManager.Instance().animateScreen(mTutorialObject, iTween.Hash("x", 1, "time", 0.8));
        
        FlurryInterface anInterface = FlurryInterface.SharedInstance ();
        string key = "Taps";
        // The level is padded to three digits, so level 7 logs "Level007". The first event is sent
        // under the settings event type, and the second under the tutorial type.
        string value = "Level"+CIGamePlayer.Instance().mCurrentLevel.ToString("000");
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        aFlurryDict.Add (key,value);
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFESettings, false);

        aFlurryDict.Clear ();
        key = "Locations";
        value = "Main_Menu";
        aFlurryDict.Add (key, value);
        
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFETutorial, false);
    }
    
    public void tutorialCloseAction()
    {
        CIUtilities.PlaySound(mClickSound);
        // Unlike settingsCloseAction, this does not set the animating flag before sliding the menu
        // back.
        NGUITools.SetActive(mTutorialObject, false);
        NGUITools.SetActive(mMenuObject, true);
        CIGameManager.Instance().animateScreen(mMenuObject, iTween.Hash("x", 1, "time", 0.8));
    }

    public UISprite GetBackgroundSprite()
    {
        // Returns null when no background object is assigned.
        UISprite aSprite = null; 
        
        if (null != mBackground)
        {
            aSprite = mBackground.GetComponent<UISprite>();
        }
        
        return aSprite;
    }

    private void LogFacebookLoginEvent()
    {
        FlurryInterface anInterface = FlurryInterface.SharedInstance();
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        int aLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
        // Logs the higher of levels completed and the current level. With 12 completed and current
        // 14, the value is "Level 014".
        aLevel = CIGamePlayer.Instance().mCurrentLevel > aLevel ? CIGamePlayer.Instance().mCurrentLevel : aLevel;
        
        string value = "Level "+ aLevel.ToString("000");
        aFlurryDict.Add("Home_Page",value);
        anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEFacebookLogin, false);
    }

    private void LogLaunchPlayPlayToFlurry()
    {
        // Sent at most once per progress: an empty or missing marker sends the event and then
        // stores "true".
        string aEventPosted = CIGamePlayer.Instance().GetFlurryStringInProgress("is_play_event_posted", null);
        if (string.IsNullOrEmpty(aEventPosted))
        {
            FlurryInterface anInterface = FlurryInterface.SharedInstance();
            Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
            aFlurryDict.Clear ();
            aFlurryDict.Add ("Play","Play Now");
            anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFELaunchPlay, false);
            
            CIGamePlayer.Instance().SetFlurryStringInProgress("is_play_event_posted", "true");
        }
    }
    
    private void LogLaunchPlayFBLoginToFlurry()
    {
        string aEventPosted = CIGamePlayer.Instance().GetFlurryStringInProgress("is_fblogin_event_posted", null);
        if (string.IsNullOrEmpty(aEventPosted))
        {
            FlurryInterface anInterface = FlurryInterface.SharedInstance();
            Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
            aFlurryDict.Clear ();
            aFlurryDict.Add ("Play","Login with Facebook");
            anInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFELaunchPlay, false);
            
            CIGamePlayer.Instance().SetFlurryStringInProgress("is_fblogin_event_posted", "true");
        }
    }
    
    private void LogLoginBonusEvent(int puId)
    {
        FlurryInterface anInterface = FlurryInterface.SharedInstance();
        int aCurrentLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
        // The same max rule as LogFacebookLoginEvent picks the level, which is also passed as a
        // number to the level-based log call.
        aCurrentLevel = CIGamePlayer.Instance().mCurrentLevel > aCurrentLevel ? CIGamePlayer.Instance().mCurrentLevel : aCurrentLevel; 
        Dictionary<string,string> aFlurryDict = anInterface.FlurryDict;
        aFlurryDict.Clear ();
        string level = "Level " + aCurrentLevel.ToString("000");
        string powerup = PowerupManager.SharedInstance().GetPowerupValue(puId, PowerupParam.kPowerupParamName) as string;
        // The level is the key and the powerup name the value. A powerup id with no name logs an
        // empty value.
        powerup = (powerup ?? string.Empty).ToLower();
        aFlurryDict.Add(level, powerup);
        anInterface.LogLevelBasedEvent (FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFEFacebookLoginBonus, aCurrentLevel, false);
    }
}
