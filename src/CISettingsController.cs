/*
 * Drives the settings screen: toggle buttons flip PlayerPrefs flags and then redraw their sprites
 * from those flags, while the tutorial buttons swap between the settings and tutorial panels
 * behind a shared animating flag. Facebook login and logout run through one button whose label
 * text selects the branch. UpdateFBLogout keeps that label, the bonus label and the profile
 * picture in step with the session, and it runs on enable, on resume and after each login or
 * logout. A successful login may grant a configured first-login bonus, crediting bolts or a
 * power-up before an image alert is shown. Profile restore pulls server data into the power-up,
 * paywall, achievement, progress and followers managers, and most actions log an analytics event
 * through a shared parameter dictionary that is cleared before each use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
    using Zalretra;
using Zalretra.GamePlayer;
using Zalretra.Utilities;
using Zalretra.GameManager;
using Zalretra.GameEngine;
using Zalretra.ResolutionSwitchController;
using LocalizationManager = Zalretra.LocalizationManager;

public class CISettingsController : MonoBehaviour
{
    public AudioClip mClickSound;
	public UILabel mDebugText;
	public AudioClip mDialogSound;
	public GameObject mSFXGraphic;
    public GameObject mTutorialGraphic;
    public GameObject mMusicGraphic;
    /// <summary>
    /// mSettingsObject and mTutorialObject are the two panels that tutorialAction and
    /// tutorialCloseAction swap, so only one of them is active after either call.
    /// </summary>
    public GameObject mSettingsObject;
    public GameObject mTutorialObject;
    public GameObject mTutorialGrid;
    public UIScrollBar mTutorialScroller;
    public ActivityIndicator m_activityIndicator;
    public GameObject m_eventBlocker;
    public UIScrollView mBackgroundMapView;
    public UIScrollBar mScrollBar;
    public GameObject mPanel;
    public GameObject mBonusLabel;
    public GameObject mAutoHint;
    public GameObject mInGameTip;
    public GameObject mGooglePlay;
    /// <summary>
    /// Its text picks the branch in fbLogoutAction, so it must hold the localized logout_text while
    /// a session is valid.
    /// </summary>
    public UILabel m_fbLogoutButtonLabel;
    public UILabel m_fbUserName;
    /// <summary>
    /// Expected to carry both a UITexture for the picture and a UISprite placeholder, which
    /// UpdateUserProfilePic switches between.
    /// </summary>
    public GameObject m_fbUserProfilePic;
    void Start ()
    {
        updateGraphics();
        
    }
    /// <summary>
    /// Redraws every toggle from PlayerPrefs. Any value above 0 counts as on, and a missing key
    /// reads as 1, so all four toggles start on. Sound and music set both the sprite and the
    /// button's normal sprite, so the button does not bring back the old image when it returns to
    /// its normal state. Hints and tips show or hide the first child of their object.
    /// </summary>
    void updateGraphics()
    {
        if(PlayerPrefs.GetInt("shouldPlaySFX", 1) > 0)
        {
            mSFXGraphic.GetComponent<UISprite>().spriteName = "sound_enable_button";
            mSFXGraphic.GetComponent<UIButton>().normalSprite = "sound_enable_button";
        }
        else
        {
            mSFXGraphic.GetComponent<UISprite>().spriteName = "sound_disable_button";
            mSFXGraphic.GetComponent<UIButton>().normalSprite = "sound_disable_button";
           
        }
        if(PlayerPrefs.GetInt("shouldPlayMusic", 1) > 0)
        {
            mMusicGraphic.GetComponent<UISprite>().spriteName = "music_enable_button";
            mMusicGraphic.GetComponent<UIButton>().normalSprite = "music_enable_button";
         
        }
        else
        {
            mMusicGraphic.GetComponent<UISprite>().spriteName = "music_disable_button";
            mMusicGraphic.GetComponent<UIButton>().normalSprite = "music_disable_button";
            
        }

        if(PlayerPrefs.GetInt("shouldShowHints", 1) > 0)
        {
            mAutoHint.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            mAutoHint.transform.GetChild(0).gameObject.SetActive(false);
        }

        if(PlayerPrefs.GetInt("shouldShowInGameTip", 1) > 0)
        {
            mInGameTip.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            mInGameTip.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the Google Play button once a session exists; with no session the button is left as it
    /// is.
    /// </summary>
    void hideGooglePlaySignIn()
    {
        if (GameCenter.SharedInstance().isGooglePlaySessionValid() == true)
        {
            mGooglePlay.SetActive(false);
        }
        else
        {
            
        }
    }

    /// <summary>
    /// With no Google Play session this starts a login; otherwise it opens the achievements screen.
    /// </summary>
    public void googlePlaySignIn()
    {
        if(GameCenter.SharedInstance().isGooglePlaySessionValid() == false)
            GameCenter.SharedInstance().LoginGooglePlay();
        else
            GameCenter.ShowAchievementUI();
    }

    /// <summary>
    /// (val + 1) % 2 flips 1 to 0 and 0 to 1. The graphics are redrawn from the new value before it
    /// is saved to disk.
    /// </summary>
    public void hintAction()
    {
        int val = PlayerPrefs.GetInt("shouldShowHints", 1);
        val = (val + 1)%2;
        PlayerPrefs.SetInt("shouldShowHints", val);
        updateGraphics();
        PlayerPrefs.Save();
        CIUtilities.PlaySound(mClickSound);
    }

    /// <summary>
    /// Same flip as hintAction, applied to the in-game tip flag.
    /// </summary>
    public void inGameTipAction()
    {
        int val = PlayerPrefs.GetInt("shouldShowInGameTip", 1);
        val = (val + 1)%2;
        PlayerPrefs.SetInt("shouldShowInGameTip", val);
        updateGraphics();
        PlayerPrefs.Save();
        CIUtilities.PlaySound(mClickSound);
    }

    /// <summary>
    /// Compares with 0 rather than flipping arithmetically, so any positive stored value becomes 0
    /// and 0 becomes 1.
    /// </summary>
    public void sfxAction()
    {
        if(PlayerPrefs.GetInt("shouldPlaySFX",1) > 0)
            PlayerPrefs.SetInt("shouldPlaySFX", 0);
        else
            PlayerPrefs.SetInt("shouldPlaySFX", 1);
        updateGraphics();
        PlayerPrefs.Save();
        CIUtilities.PlaySound(mClickSound);
        // FlurryDict is a shared dictionary, so it is cleared before this event's single parameter
        // is added.
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDictionary = flurryInterface.FlurryDict;
		flurryDictionary.Clear();
		flurryDictionary.Add("Settings","Sound Off");
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter,FlurryEvent.kFESettings,false);
    }

    /// <summary>
    /// Music state is toggled by CIMainController, not here. updateGraphics then reads
    /// shouldPlayMusic, so the graphic only changes if that call has already updated the flag.
    /// </summary>
    public void musicAction()
    {
        CIUtilities.PlaySound(mClickSound);
        CIMainController.Instance().musicAction();
        updateGraphics();
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
		Dictionary<string, string> flurryDictionary = flurryInterface.FlurryDict;
		flurryDictionary.Clear();
		flurryDictionary.Add("Settings","Music Off");
		flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings,false);
    }

    /// <summary>
    /// Ignored while a screen animation is running. Loads the tutorial atlas, hides settings, shows
    /// the tutorial panel, repositions its grid and scrolls it to the start before sliding it in.
    /// The animating flag is set before the slide starts, so any further taps return early.
    /// </summary>
    public void tutorialAction()
    {
        if(CIGamePlayer.Instance().isAnimating() == true)
        {
            return ;
        }
        CIResolutionSwitchController.SharedInstance().loadTutorialsAtlas(false);
        CIUtilities.PlaySound(mClickSound);
        // Assumes the camera that received the current touch carries a CIMenuController.
        CIMenuController c = UICamera.current.gameObject.GetComponent<CIMenuController>();
        c.applyBackgroundChanges();
        NGUITools.SetActive(mSettingsObject, false);
        NGUITools.SetActive(mTutorialObject, true);
        mTutorialGrid.GetComponent<UIGrid>().Reposition();
        mTutorialScroller.value = 0.0f;
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().animateScreen(mTutorialObject, iTween.Hash("x", 1, "time", 0.8));
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryDictionary = flurryInterface.FlurryDict;
        flurryDictionary.Clear();
        flurryDictionary.Add("Settings", "Tutorials ON");
        flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings, false);
    }

    /// <summary>
    /// Reports the power-up granted as the login bonus, keyed by the player's furthest level, which
    /// is the larger of levels completed and current level. With 12 completed and current level 14,
    /// the key is "Level 014" and the value is the lowercase power-up name.
    /// </summary>
    void LogLoginBonusEvent (int puId)
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
        level = CIGamePlayer.Instance().mCurrentLevel > level ? CIGamePlayer.Instance().mCurrentLevel : level;
        Dictionary<string, string> flurryParameters = flurryInterface.FlurryDict;
        flurryParameters.Clear ();
        string levelStr = "Level " + level.ToString ("000");
        string powerUp = PowerupManager.SharedInstance().GetPowerupValue(puId,PowerupParam.kPowerupParamName) as string;
        powerUp = powerUp.ToLower();
        flurryParameters.Add (levelStr, powerUp);
        flurryInterface.LogLevelBasedEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLoginBonus, level, false);
    }

    /// <summary>
    /// Reverse of tutorialAction with the same animating guard. It restores the settings panel and
    /// reloads the atlas with true instead of false.
    /// </summary>
    public void tutorialCloseAction()
    {
        if(CIGamePlayer.Instance().isAnimating() == true)
        {
            return ;
        }
        CIResolutionSwitchController.SharedInstance().loadTutorialsAtlas(true);
        CIUtilities.PlaySound(mClickSound);
        NGUITools.SetActive(mTutorialObject, false);
        NGUITools.SetActive(mSettingsObject, true);
        CIGamePlayer.Instance().setAnimating(true);
        CIGameManager.Instance().animateScreen(mSettingsObject, iTween.Hash("x", 1, "time", 0.8));
    }

    /// <summary>
    /// Blocks input with the event blocker and starts the spinner; nothing in this method turns
    /// either of them off.
    /// </summary>
    public void restorePurchaseAction()
    {
        if(CIGamePlayer.Instance().isAnimating() == true)
        {
            return ;
        }
        CIUtilities.PlaySound(mClickSound);
        BlockEvents(true);
        m_activityIndicator.StartAnimating();
    }

    /// <summary>
    /// Requests profile data only when the Facebook session is valid, and RestoreProfileHandler
    /// receives the reply. Without a session it only logs.
    /// </summary>
    public void restoreProfileAction()
    {
        bool fbSessionValid = false;
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        fbSessionValid = fbInterface.isSessionValid();
        if(fbSessionValid)
        {
            ServerInterface.SharedInstance().GetProfileData(RestoreProfileHandler, true);
        }
        else
        {
            DebugUtility.Log("User Needs to LogIn to FB!!");
        }
    }

    void BlockEvents(bool block)
    {
        m_eventBlocker.SetActive(block);
    }

    /// <summary>
    /// Sets up the connection-error alert. The alert is shown only by postShowUnableToConnectAlert,
    /// after the background blur has been captured.
    /// </summary>
    void showUnableToConnectAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        if (alertController != null)
        {
            string title = LocalizationManager.CILocalizationManager.Instance().Get("connect_error_header");
            string body = LocalizationManager.CILocalizationManager.Instance().Get("connect_error_desc");
            string btn1Text = LocalizationManager.CILocalizationManager.Instance().Get("ok");
            alertController.Init(title, body, null, null, btn1Text, AlertCloseButtonStatus.kDisplayClose);
            // add blur effect on background
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowUnableToConnectAlert, 1001);
        }
    }

    void postShowUnableToConnectAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        alertController.m_alertType = AlertType.kAlertTypeSimple;
        alertController.Show();
    }

    /// <summary>
    /// On success, each section of profile_data is optional and is restored only if present.
    /// Progress replaces the player's whole progress dictionary and is saved at once. A failed
    /// connection shows an alert, and any other status is ignored. When the status is Success,
    /// m_data is assumed to be a dictionary.
    /// </summary>
    void RestoreProfileHandler(ServerResponse response)
    {
        if(response.m_status == eResponseStatus.Success)
        {
            Dictionary<string, object> responseData = response.m_data as Dictionary<string, object>;
            if(responseData.ContainsKey("profile_data"))
            {
                Dictionary<string, object> profileData = responseData["profile_data"] as Dictionary<string, object>;
                if(profileData.ContainsKey("powerup_data"))
                {
                    PowerupManager.SharedInstance().RestorePowerupData(profileData["powerup_data"] as Dictionary<string, object>);
                }
                if(profileData.ContainsKey("paywall_data"))
                {
                    PaywallManager.SharedInstance().RestorePaywallData(profileData["paywall_data"] as Dictionary<string, object>);
                }
                if(profileData.ContainsKey("achievement_data"))
                {
                    GCAchievementManager.SharedInstance().RestoreAchievementData(profileData["achievement_data"] as Dictionary<string, object>);
                }
                if(profileData.ContainsKey("progress_data"))
                {
                    CIGamePlayer.Instance().mLevelProgress = profileData["progress_data"] as Dictionary<string, object>;
                    CIGamePlayer.Instance().saveProgress();
                }
                if(profileData.ContainsKey("followers_data"))
                {
                    List<object> followersData = profileData["followers_data"] as List<object>;
                    FollowersManager.SharedInstance().UpdateFollowersList(followersData);
                }
            }
        }
        else if (response.m_status == eResponseStatus.FailedToConnect) {
            showUnableToConnectAlert();
        }
    }

    /// <summary>
    /// The label text decides the branch, not the session. A label containing Logout logs out and
    /// redraws at once. Otherwise a login starts; on success its callback updates the screen, sets
    /// isFirstLaunch, logs a login event and may grant the first-login bonus, and on failure it
    /// shows an alert for denied permission or no network.
    /// </summary>
    public void fbLogoutAction()
    {
        if(CIGamePlayer.Instance().isAnimating() == true)
        {
            return ;
        }
        CIUtilities.PlaySound(mClickSound);
        if (m_fbLogoutButtonLabel.text.Contains("Logout"))
        {
            FacebookInterface.SharedInstance().logout();
            UpdateFBLogout();
        }
        else
        {
            FacebookInterface.SharedInstance().login(delegate(object obj) {
                // The callback receives a boxed integer, which is unboxed as int and then cast to
                // FbLoginState.
                FbLoginState loginState = (FbLoginState)(int)obj;
                if (loginState == FbLoginState.LoginSuccessfull)
                {
                    UpdateFBLogout();
                    PlayerPrefs.SetInt("isFirstLaunch", 1);

                    Dictionary<string, string> loginDictionary = new Dictionary<string, string>();

					loginDictionary.Add("LOGIN", "Facebook" );
					FacebookInterface fsInterface = FacebookInterface.SharedInstance();
					fsInterface.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kFbLoggedIn, loginDictionary);

                    DebugUtility.Log ("CISettingsController: FB Login Successful");
                    firstTimeLogin();
                }
                else
                {
                    if (loginState == FbLoginState.LoginFailedPermissionDenied)
                    {
                        showFbLoginPermissionFailedAlert();
                    }
                    else if (loginState == FbLoginState.LoginFailedNoNetwork)
                    {
                        showFbLoginFailedNoNetworkAlert();
                    }
                    DebugUtility.Log ("CISettingsController: FB Login Failed");
                }

            },true);
        }

        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryDictionary = flurryInterface.FlurryDict;
        flurryDictionary.Clear();
        string str = null;
        if (m_fbLogoutButtonLabel.text.Contains("Logout"))
        {
            str = "Logout of Facebook";
        }
        else
        {
            str = "Login with Facebook";
        }
        flurryDictionary.Add("Settings", str);
        flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFESettings, false);

    }

    /// <summary>
    /// Both login-failure alerts reuse the bonus alert's show callback, which only calls Show, and
    /// its close callback, which only logs.
    /// </summary>
    void showFbLoginPermissionFailedAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        if (null != alertController)
        {
            string body = LocalizationManager.CILocalizationManager.Instance().Get("fb_app_permission_denied");
            string title = LocalizationManager.CILocalizationManager.Instance().Get("permission_denied");
            string btn1Text = LocalizationManager.CILocalizationManager.Instance().Get("ok");
            alertController.Init(title, body, showFbBonusComplete, null, btn1Text, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType = AlertType.kAlertTypeSimple;
            // add blur effect on background
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }

    void showFbLoginFailedNoNetworkAlert()
    {
        AlertController alertController = AlertController.SharedInstance();
        if (null != alertController)
        {
            string body = LocalizationManager.CILocalizationManager.Instance().Get("login_failed_no_network");
            string title = LocalizationManager.CILocalizationManager.Instance().Get("login_failed");
            string btn1Text = LocalizationManager.CILocalizationManager.Instance().Get("ok");
            alertController.Init(title, body, showFbBonusComplete, null, btn1Text, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType = AlertType.kAlertTypeSimple;
            // add blur effect on background
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }

    /// <summary>
    /// Grants the bonus only while the login offer is available, and records fbLogin = 1 before
    /// granting it.
    /// </summary>
    void firstTimeLogin()
    {
        if (CIUtilities.isFbLoginOfferAvailable())
        {
            PlayerPrefs.SetInt("fbLogin", 1);
            fbBonus();
        }
    }

    /// <summary>
    /// Only the first entry of the fb_login_bonus game setting is used. It goes ahead when pack_id
    /// maps to a known power-up or contains bolts; a pack that is neither is skipped with no
    /// message. The event is logged only for power-ups, because a bolts pack yields id -1.
    /// </summary>
    void fbBonus()
    {
        List<object> fb_pu_list = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
        if (fb_pu_list.Count > 0)
        {
            Dictionary<string, object> pu_dict = (Dictionary<string, object>)fb_pu_list[0];
            string productId = pu_dict["pack_id"] as string;
            int id = PowerupManager.SharedInstance().GetPowerupWithProductId(productId);
            if (id != -1 || productId.Contains("bolts"))
            {
                int count = Convert.ToInt32(pu_dict["count"]);
                showFbBonus(id, count);
                if (id != -1) LogLoginBonusEvent (id);
            }
        }
        else
        {
        }

    }

    /// <summary>
    /// Reads the same first entry again and decides the bonus kind. is_bolt_offer is used when it
    /// converts to a bool, false is used when it is missing or cannot be converted, and true is
    /// used whenever pack_id contains bolts. Bolts are added to cash_balance in the player's
    /// progress; otherwise count power-ups of the given id are added. The grant happens before the
    /// alert is built, so it stands even if the alert is never shown.
    /// </summary>
    void showFbBonus(int id, int count)
    {
        List<object> fb_pu_list = (List<object>)CIGameEngine.Instance().mGameSettings["fb_login_bonus"];
        Dictionary<string, object> pu_dict = (Dictionary<string, object>)fb_pu_list[0];
        bool isBoltOffer = false;
        string productId = pu_dict["pack_id"] as string;
        string title = null;
        string body = null;
        string imageName = null;
        string imageText = null;
        string btnText = null;

        try {
            isBoltOffer = Convert.ToBoolean(pu_dict["is_bolt_offer"]);
        }
        catch {
            isBoltOffer = false;
        }
        if (productId.Contains("bolts")) {
            isBoltOffer = true;
        }

        title = LocalizationManager.CILocalizationManager.Instance().Get("login_bonus");
        btnText = LocalizationManager.CILocalizationManager.Instance().Get("continue");

        if (isBoltOffer)
        {
            string alertBody = LocalizationManager.CILocalizationManager.Instance().Get("fb_login_message");
            // fb_login_message is a format string: {0} receives the count and {1} the localized
            // item name, for example 5 and Bolts.
            body = string.Format(alertBody, count, LocalizationManager.CILocalizationManager.Instance().Get("Bolts"));
            imageText = "Bolts_header";
            imageName = "bolt";
            int bal = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            CIGamePlayer.Instance().SetIntInProgress("cash_balance", bal + count);
            CIGamePlayer.Instance().mCreditFBBonus = true;
        }
        else
        {
            PowerupManager pumgr = PowerupManager.SharedInstance();
            imageText = pumgr.GetPowerupValue(id,PowerupParam.kPowerupParamName) as string;
            string powerUp = pumgr.GetPowerupValue(id,PowerupParam.kPowerupParamImage) as string;
            // The alert image is the power-up's image name with _normal appended.
            imageName = powerUp + "_normal";

            string alertBody = LocalizationManager.CILocalizationManager.Instance().Get("fb_login_message");
            body = string.Format(alertBody, count, LocalizationManager.CILocalizationManager.Instance().Get(imageText));
            pumgr.AddPowerup(id, count);
            CIGamePlayer.Instance().mCreditFBBonus = true;
        }
        AlertController alertController = AlertController.SharedInstance();
        if (null != alertController)
        {
            alertController.InitAlertWithImage(title, body, imageName, LocalizationManager.CILocalizationManager.Instance().Get(imageText), showFbBonusComplete, null, btnText, null, count, AlertCloseButtonStatus.kDisplayClose);
            alertController.m_alertType = AlertType.kAlertTypeWithImage;
            // add blur effect on background
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShowFbBonus, 1001);
        }
    }

    void postShowFbBonus()
    {
        AlertController alertController = AlertController.SharedInstance();
        alertController.Show();
    }

    void showFbBonusComplete(AlertCloseStatus closeStatus)
    {
        DebugUtility.Log("BONUS COMPLETED");
    }

    /// <summary>
    /// With a valid session, the button reads logout and the bonus label is hidden. If the first
    /// name has at most one character, the details are treated as not loaded yet and this method
    /// runs again after 2 seconds, repeating until a longer name arrives. Without a session, the
    /// button reads login, the bonus text is refreshed and shown, and the name and picture are
    /// cleared.
    /// </summary>
    void UpdateFBLogout()
    {
        bool fbSessionValid = false;
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        fbSessionValid = fbInterface.isSessionValid();
        if(fbSessionValid)
        {
            m_fbLogoutButtonLabel.text = LocalizationManager.CILocalizationManager.Instance().Get("logout_text");
            mBonusLabel.SetActive(false);
            
            if (fbInterface.getCurrentUser().m_firstName.Length <= 1){
                DebugUtility.Log("Could not get my desc "+fbInterface.getCurrentUser().m_firstName.Length);
                StartCoroutine(UpdateFBLogoutAfterDelay(2.0f));
            }else{
                ShowLoggedInUserDetails();
            }
        }
        else
        {
            m_fbLogoutButtonLabel.text = LocalizationManager.CILocalizationManager.Instance().Get("loginfb_text");
            setBonusLabelDescription();
            mBonusLabel.SetActive(true);
            m_fbUserName.text = string.Empty;
            UpdateUserProfilePic(null);
        }
    }

    /// <summary>
    /// A null texture hides the picture and shows the placeholder sprite; a texture does the
    /// opposite.
    /// </summary>
    void UpdateUserProfilePic(Texture tex)
    {
        UITexture fbPic = m_fbUserProfilePic.GetComponent<UITexture>();
        UISprite spriteImg = m_fbUserProfilePic.GetComponent<UISprite>();

        if (tex == null){
            fbPic.enabled = false;
            FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(null, fbPic);
            spriteImg.enabled = true;
        }else{
            fbPic.enabled = true;
            FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(tex, fbPic);
            spriteImg.enabled = false;
        }
    }

    /// <summary>
    /// While the login offer is available, the label promotes saving progress; otherwise it shows
    /// the generic bonus text.
    /// </summary>
    void setBonusLabelDescription()
    {
        if(Zalretra.Utilities.CIUtilities.isFbLoginOfferAvailable())
        {
            mBonusLabel.GetComponent<UILabel>().text = LocalizationManager.CILocalizationManager.Instance().Get("fb_save_progress");
        }
        else
        {
            mBonusLabel.GetComponent<UILabel>().text = LocalizationManager.CILocalizationManager.Instance().Get("bonus_label");
        }
    }

    /// <summary>
    /// These subscriptions are removed in OnDisable, so the download event reaches this panel only
    /// while it is enabled. The bonus label is hidden first, and UpdateFBLogout shows it again only
    /// when there is no session.
    /// </summary>
    void OnEnable()
    {
        FBProfilePicTextureCache.OnFBProfilePicDownloded += FBProfilePicDownlodHandler;
        AlertController.AlertVisibilityChanged += HandleAlertVisibilityChanged;
        setBonusLabelDescription();
        mBonusLabel.SetActive(false);
        UpdateFBLogout();
    }

    void  HandleAlertVisibilityChanged (bool value)
    {
    }

    void OnDisable()
    {
        FBProfilePicTextureCache.OnFBProfilePicDownloded -= FBProfilePicDownlodHandler;
        AlertController.AlertVisibilityChanged -= HandleAlertVisibilityChanged;
    }

    /// <summary>
    /// pauseStatus false means the app has resumed, and the Facebook section is then redrawn from
    /// the current session.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus == false)
        {
            UpdateFBLogout();
        }
    }

    /// <summary>
    /// fbId is ignored, so any downloaded picture is shown. A null texture leaves the current
    /// picture in place.
    /// </summary>
    void FBProfilePicDownlodHandler(string fbId, UnityEngine.Texture2D texture)
    {
        if(null != texture)
        {
            UpdateUserProfilePic(texture);
        }
    }

    /// <summary>
    /// Uses the cached picture at once if it is present. Otherwise it asks the cache to add the
    /// picture, and the picture is expected later through the download event handled by
    /// FBProfilePicDownlodHandler.
    /// </summary>
    void ShowLoggedInUserDetails()
    {
        FacebookInterface fbInterface = FacebookInterface.SharedInstance();
        m_fbUserName.text = fbInterface.getCurrentUser().m_firstName;
        string id = fbInterface.getCurrentUser().m_id;
        Texture2D fbTexture = FBProfilePicTextureCache.SharedInstance().GetTextureInCache(id);
        if(null == fbTexture){
            FBProfilePicTextureCache.SharedInstance().AddTextureToCache(id);
        }else{
            FBProfilePicDownlodHandler(id, fbTexture);
        }
    }

    private IEnumerator UpdateFBLogoutAfterDelay ( float delay)
    {
        yield return new WaitForSeconds(delay);
        UpdateFBLogout();
    }

    /// <summary>
    /// Logs a Facebook login from the settings page, tagged with the furthest level formatted like
    /// Level 007.
    /// </summary>
    void LogFacebookLoginEvent ()
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryParameters = flurryInterface.FlurryDict;
        flurryParameters.Clear ();
        int level = CIGameManager.Instance().getNumberOfLevelsCompleted();
        level = CIGamePlayer.Instance().mCurrentLevel > level ? CIGamePlayer.Instance().mCurrentLevel : level;
        string levelStr = "Level " + level.ToString ("000");
        flurryParameters.Add ("Settings_Page", levelStr);
        flurryInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEFacebookLogin, false);
    }

    /// <summary>
    /// Test purchase whose outcome is written only to the debug label.
    /// </summary>
    public void purchase() {
        IAPInterface.SharedInstance().PurchaseProduct("android.test.purchased", 1, delegate(bool success, string transaction) {
            if (success) {
                mDebugText.text = "sample success";
            } else {
                mDebugText.text = "sample unsuccess";
            }
        }, CashPackType.kCashPackType1);
    }

    public void realpurchase() {
        IAPInterface.SharedInstance().PurchaseProduct("com.garvitra.zalretra.greentile_pb0", 1, delegate(bool success, string transaction) {
            if (success) {
                mDebugText.text = "greentile success";
            } else {
                mDebugText.text = "greentile unsuccess";
            }
        }, CashPackType.kCashPackType1);
    }

    /// <summary>
    /// Shows the listed price of the product in the debug label.
    /// </summary>
    public void requestpurchase() {
        mDebugText.text = IAPInterface.SharedInstance().GetPriceForProductInProductList("com.garvitra.zalretra.greentile_pb0");
    }

    /// <summary>
    /// Logs the event before the app hands the address to the system browser.
    /// </summary>
    public void openFAQURL()
    {
        LogFAQURlOpenedEvent();
        Application.OpenURL("http://garvitra.in/spellup/faq/");
    }

    /// <summary>
    /// The level string has no space, so a current level of 12 gives Level012.
    /// </summary>
    void LogFAQURlOpenedEvent()
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryParameters = flurryInterface.FlurryDict;
        flurryParameters.Clear ();
        string eventName = "Url_Opened";
        string levelStr = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString ("000");
        flurryParameters.Add (eventName, levelStr);
        flurryInterface.LogEvent (FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFAQUrl, false);
    }

}
