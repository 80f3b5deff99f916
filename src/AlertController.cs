/*
 * Drives one reusable modal alert. A caller stores text, buttons, an image, a sound and a callback
 * through Init or InitAlertWithImage, sets m_alertType and calls Show. Show picks the AlertWidget
 * whose index equals the alert type, copies the stored fields into it and tweens it in.
 * CancelAction and OtherAction record a close status and then either call the callback directly or
 * go through Dismiss. Dismiss scales the dialog up, waits 0.3 seconds of real time, hides it,
 * fires the callback and clears the stored content. Visibility changes go out on the static
 * AlertVisibilityChanged event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;
using Zalretra.GamePlayer;
using Zalretra.GameManager;

/// <summary>
/// Members are cast to int and used as indices into m_alertWidgets, so their order must match that
/// array; for example, kAlertTypeWithImage (1) shows m_alertWidgets[1].
/// </summary>
public enum AlertType { kAlertTypeSimple, kAlertTypeWithImage, KAlertTypeInviteFriends, KAlertTypeAchievementUnlock, KAlertTypeLikeUs, KAlertTypeRateNow, KAlertTypeAlertWithLifeIndicator, kAlertTypeFollower, kAlertTypeRewardVideo }
public enum AlertCloseStatus { kAlertCloseStatusOk, kAlertCloseStatusCancel }
/// <summary>
/// kDisplayClose shows the close button. The other two hide it, and kDisplayNoCloseNoAction also
/// makes CancelAction do nothing and makes the confirm path call the callback without dismissing.
/// </summary>
public enum AlertCloseButtonStatus { kDisplayClose, kDisplayNoClose, kDisplayNoCloseNoAction }
/// <summary>
/// Looked for among the main camera's components; its sprite supplies the name of the background
/// sprite shown behind the alert.
/// </summary>
public interface AlertBackgroundSpriteProvider { UISprite GetBackgroundSprite(); }

public class AlertController : MonoBehaviour
{

    /// <summary>
    /// Called with the close status after the close delay, or straight away on the no-close confirm
    /// path; it is cleared by ResetWidgetFields after a close.
    /// </summary>
    public AlertDelegate m_callback;

    /// <summary>
    /// Must be set before Show; it picks the widget index, the animation target child and the
    /// type-specific button handling.
    /// </summary>
    public AlertType m_alertType;
    public bool m_isVisible;
    public AlertWidget[] m_alertWidgets;
    public UISprite m_alertBackground;
    private AlertBackgroundSpriteProvider m_alertBackgroundProvider;
    /// <summary>
    /// Holds the instance whose Awake ran last; SharedInstance returns null before any Awake.
    /// </summary>
    private static AlertController s_globalRef = null;
    private string m_title;
    /// <summary>
    /// A width or height of 0 means the widget keeps its own image size, since UpdateWidget applies
    /// the size only when both are non-zero.
    /// </summary>
    private int m_width;
    private int m_height;
    private string m_message;
    private AlertCloseButtonStatus m_closebuttonstatus;
    private string m_cancelButtonText;
    private string m_otherButtonText;

    private string m_imageName;
    /// <summary>
    /// Shown as a badge by AlertWidget.SetCount; 0 or a negative value hides the badge.
    /// </summary>
    private int m_count;
    private string m_imageTitle;

    private AudioClip m_alertSFX;

    public delegate void OnAlertVisibilityChanged(bool isVisible);
    /// <summary>
    /// Subscribers get true from Show and false after the close finishes in postCloseDialog.
    /// </summary>
    public static event OnAlertVisibilityChanged AlertVisibilityChanged;

    /// <summary>
    /// Written by the button handlers before Dismiss and read only after the 0.3 s delay, so it
    /// must be set before Dismiss starts.
    /// </summary>
    private AlertCloseStatus m_closeStatus;
    private Color mButtonColor;

    void Awake()
    {
        // Each new instance overwrites the shared reference, and nothing in this class clears it.
        AlertController.s_globalRef = this;
    }

    public static AlertController SharedInstance()
    {
        return AlertController.s_globalRef;
    }

    /// <summary>
    /// Leaves the image name, image title, sound and count as they are, which after a close are the
    /// null or zero values set by ResetWidgetFields. It also resets the button colour to the
    /// default green.
    /// </summary>
    public void Init(string title, string message, AlertDelegate callback,
        string cancelBtnText, string otherBtnText, AlertCloseButtonStatus value = AlertCloseButtonStatus.kDisplayClose)
    {

        this.m_title = title;
        this.m_message = message;
        this.m_callback = callback;

        this.m_cancelButtonText = cancelBtnText;
        this.m_otherButtonText = otherBtnText;
        this.m_closebuttonstatus = value;
        this.mButtonColor = new Color(0.34f, 0.65f, 0.086f);
    }

    /// <summary>
    /// Takes effect only if called between Init and Show, because a close resets both sizes to 0.
    /// </summary>
    public void setImageSize(int width, int height)
    {
        m_width = width;
        m_height = height;
    }

    /// <summary>
    /// Must come after Init or InitAlertWithImage, because both overwrite mButtonColor with green.
    /// </summary>
    public void setButtonColor(Color c)
    {
        mButtonColor = c;
    }

    public void InitAlertWithImage(string title, string message, string imageName, string imageTitle,
        AlertDelegate callback, string cancelBtnText, string otherBtnText, AudioClip sfxClip = null, int count = 0,AlertCloseButtonStatus status = AlertCloseButtonStatus.kDisplayClose)
    {
        this.m_title = title;
        this.m_message = message;

        this.m_callback = callback;

        this.m_cancelButtonText = cancelBtnText;
        this.m_otherButtonText = otherBtnText;
        this.m_imageName = imageName;
        this.m_imageTitle = imageTitle;
        this.m_alertSFX = sfxClip;
        this.m_count = count;
        this.m_closebuttonstatus = status;
        this.mButtonColor = new Color(0.34f, 0.65f, 0.086f);
    }

    public void Show()
    {

        // An alert type past the end of m_alertWidgets is logged and not drawn, but the code below
        // still marks the alert visible and notifies listeners.
        if ((int)this.m_alertType < this.m_alertWidgets.Length)
        {

            // Runs before activation so the background's depth and sprite are set when it appears.
            UpdateBackground();
            this.m_alertBackground.gameObject.SetActive(true);
            AlertWidget alertWidget = this.m_alertWidgets[(int)this.m_alertType];
            this.UpdateWidget(alertWidget);
            alertWidget.gameObject.SetActive(true);
            alertWidget.gameObject.GetComponent<UIWidget>().alpha = 1;
            this.AnimateShow();
        }
        else
        {
            DebugUtility.Log("AlertController: Invalid alert type!!");
        }

        this.m_isVisible = true;
        NotifyVisibilityChange(m_isVisible);

    }

    public void CancelAction()
    {
        // With kDisplayNoCloseNoAction the cancel tap is dropped and m_closeStatus stays as it
        // was.
        if (m_closebuttonstatus == AlertCloseButtonStatus.kDisplayNoCloseNoAction)
            return;
        this.m_closeStatus = AlertCloseStatus.kAlertCloseStatusCancel;
        // An invite-friends alert closes only while the player reports no animation; otherwise the
        // tap is ignored.
        if (AlertType.KAlertTypeInviteFriends == m_alertType)
        {
            if (!CIGamePlayer.Instance().isAnimating())
            {
                Dismiss();

            }
        }
        else if (AlertType.KAlertTypeAchievementUnlock == m_alertType)
        {
            // Credits the bonus to cash_balance before dismissing. For example, a balance of 20
            // with a bonus of 5 stores 25, then passes Dismiss to the bolt animation on child 10,
            // the same child AnimateShow targets for this type.
            var l_lifeCount = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            int l_bonus = CIUtilities.getAchievementUnlockBonusCount();
            if (l_bonus > 0)
            {
                CIGamePlayer.Instance().SetIntInProgress("cash_balance", l_lifeCount + l_bonus);
                this.gameObject.transform.GetChild(10).gameObject.GetComponent<boltAnimationOnPurchase>().animateBoltCount(Dismiss);
            }
            else
                Dismiss();
        }
        else
            Dismiss();

    }

    /// <summary>
    /// The whole handler is skipped while the player reports an animation. CancelAction checks this
    /// only for invite-friends alerts.
    /// </summary>
    public void OtherAction()
    {
        if (!CIGamePlayer.Instance().isAnimating())
        {
            if (AlertType.KAlertTypeAchievementUnlock == m_alertType)
            {
                var l_lifeCount = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
                int l_bonus = CIUtilities.getAchievementUnlockBonusCount();
                if (l_bonus > 0)
                {
                    CIGamePlayer.Instance().SetIntInProgress("cash_balance", l_lifeCount + l_bonus);
                    this.gameObject.transform.GetChild(10).gameObject.GetComponent<boltAnimationOnPurchase>().animateBoltCount(achievementOtherActionCallBack);
                }
                else
                    achievementOtherActionCallBack();
            }
            else
            {
                this.m_closeStatus = AlertCloseStatus.kAlertCloseStatusOk;
                // On the no-close path the callback fires with Ok while the alert stays up and
                // m_isVisible remains true.
                if (m_closebuttonstatus == AlertCloseButtonStatus.kDisplayNoCloseNoAction)
                    Callback(m_closeStatus);
                else
                    Dismiss();
            }
        }
    }

    /// <summary>
    /// The Ok path for achievement alerts. It runs after the bolt animation, or at once when there
    /// is no bonus.
    /// </summary>
    private void achievementOtherActionCallBack()
    {
        this.m_closeStatus = AlertCloseStatus.kAlertCloseStatusOk;
        if (m_closebuttonstatus == AlertCloseButtonStatus.kDisplayNoCloseNoAction)
            Callback(m_closeStatus);
        else
            Dismiss();
    }

    /// <summary>
    /// m_isVisible drops to false here rather than after the animation, so further taps during the
    /// 0.3 s close return early at the guard.
    /// </summary>
    void Dismiss()
    {
        if (!m_isVisible) { return; }
        CIMainController.Instance().playClickSound();
        if ((int)this.m_alertType < this.m_alertWidgets.Length)
        {
            this.AnimateDestroy();
        }
        else
        {
            DebugUtility.Log("AlertController: Invalid alert type!!");
        }

        m_isVisible = false;
    }


    /// <summary>
    /// Every type passes the same tween parameters for the widget's parent. They differ only in
    /// which child of this object receives animateLabel on completion: RateNow 6, LifeIndicator 7,
    /// InviteFriends 8, Achievement 10, Follower 11, RewardVideo 12, all others 2. These indices
    /// depend on the child order in the hierarchy.
    /// </summary>
    void AnimateShow()
    {
        if ((int)this.m_alertType < this.m_alertWidgets.Length)
        {
            if (this.m_alertType == AlertType.KAlertTypeRateNow)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(6).gameObject));
            else if (this.m_alertType == AlertType.KAlertTypeInviteFriends)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(8).gameObject));
            else if (this.m_alertType == AlertType.KAlertTypeAlertWithLifeIndicator)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(7).gameObject));
            else if (this.m_alertType == AlertType.KAlertTypeAchievementUnlock)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(10).gameObject));

            else if (this.m_alertType == AlertType.kAlertTypeFollower)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(11).gameObject));
            else if (this.m_alertType == AlertType.kAlertTypeRewardVideo)
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject, iTween.Hash("x", 0.3, "time", 0.4,
                    "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(12).gameObject));
            else
                CIGameManager.Instance().animateDialog(m_alertWidgets[(int)this.m_alertType].transform.parent.gameObject,
                    iTween.Hash("x", 0.3, "time", 0.4, "oncomplete", "animateLabel", "oncompletetarget", gameObject.transform.GetChild(2).gameObject));
        }
    }

    void AnimateDestroy()
    {
        // The scale tween and the coroutine wait use the same 0.3 s, so the widget is hidden once
        // the scale-up ends.
        TweenScale.Begin(this.gameObject, 0.3f, new Vector3(1.3f, 1.3f, 1f));
        StartCoroutine(OnAnimateDestroyFinished(0.3f));

    }
    IEnumerator OnAnimateDestroyFinished(float time)
    {
        DebugUtility.Log("AlertController: OnAnimateDestroyFinished");
        // Time.realtimeSinceStartup is not affected by Time.timeScale, so the close still
        // completes while the game is paused.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + time)
        {
            yield return null;
        }
        DebugUtility.Log("AlertController: OnAnimateDestroyFinished Coroutine ****");

        postCloseDialog();
    }


    void postCloseDialog()
    {
        GL.Clear(false, true, Color.black);
        this.m_alertBackground.gameObject.SetActive(false);
        this.m_alertWidgets[(int)this.m_alertType].gameObject.SetActive(false);
        // The callback runs before ResetWidgetFields, so it still sees the stored fields. Any Init
        // made inside the callback is wiped by the reset that follows.
        Callback(m_closeStatus);
        //cleanup
        this.ResetWidgetFields();
        if (this.m_alertType == AlertType.KAlertTypeInviteFriends)
        {
            AlertWidget l_invitefriendsalertwidget = this.m_alertWidgets[(int)this.m_alertType];
            l_invitefriendsalertwidget.resetInviteFriendsSprite();
        }
        // m_isVisible was already set false by Dismiss, so listeners receive false.
        NotifyVisibilityChange(m_isVisible);
    }
    void UpdateWidget(AlertWidget alertWidget)
    {

        alertWidget.SetTitle(this.m_title);
        alertWidget.SetMessage(this.m_message);
        alertWidget.SetCount(m_count);
        alertWidget.SetCloseButton(m_closebuttonstatus == AlertCloseButtonStatus.kDisplayClose);
        alertWidget.SetCancelBtnText(this.m_cancelButtonText);
        alertWidget.SetOtherBtnText(this.m_otherButtonText);

        // InviteFriends, RateNow and LikeUs keep the image from their own widget; the other types
        // get m_imageName and, when it is non-zero, the stored size.
        if (this.m_alertType != AlertType.KAlertTypeInviteFriends
            && this.m_alertType != AlertType.KAlertTypeRateNow
            && this.m_alertType != AlertType.KAlertTypeLikeUs)
        {
            alertWidget.SetImage(this.m_imageName);
            if (m_width != 0 && m_height != 0)
                alertWidget.SetImageSize(this.m_width, this.m_height);
        }

        if (this.m_alertType == AlertType.KAlertTypeLikeUs)
        {
            Zalretra.ResolutionSwitchController.CIResolutionSwitchController.SharedInstance().loadFBSyncAtlas(false);
        }

        alertWidget.SetImageTitle(this.m_imageTitle);
        alertWidget.SetSFX(this.m_alertSFX);

        // LikeUs always gets a white button, overriding setButtonColor; in AlertWidget a white
        // button gets black label text.
        if (this.m_alertType == AlertType.KAlertTypeLikeUs)
        {
            mButtonColor = Color.white;
            alertWidget.SetButtonColor(mButtonColor);
        }
        else
        {
            alertWidget.SetButtonColor(mButtonColor);
        }
    }
    void ResetWidgetFields()
    {
        // Restores depth 1001, undoing the 1301 that UpdateBackground sets for reward-video
        // alerts.
        m_alertBackground.depth = 1001;
        m_title = null;
        m_width = 0;
        m_height = 0;
        m_message = null;
        m_count = 0;
        m_callback = null;
        m_cancelButtonText = null;
        m_otherButtonText = null;
        m_imageName = null;
        m_imageTitle = null;
        m_alertSFX = null;

        // The reset colour is white for InviteFriends, RateNow, LikeUs and Follower and green
        // otherwise. Init and InitAlertWithImage set green again, so this matters only for a Show
        // without a fresh Init.
        mButtonColor = Color.white;
        if(this.m_alertType != AlertType.KAlertTypeInviteFriends
            && this.m_alertType != AlertType.KAlertTypeRateNow
            && this.m_alertType != AlertType.KAlertTypeLikeUs
            && this.m_alertType != AlertType.kAlertTypeFollower)
        {
            mButtonColor = new Color(0.34f, 0.65f, 0.086f);
        }


        m_closebuttonstatus = AlertCloseButtonStatus.kDisplayClose;

        CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
    }

    void UpdateBackground()
    {
        if (m_alertType == AlertType.kAlertTypeRewardVideo)
            m_alertBackground.depth = 1301;

        AlertBackgroundSpriteProvider provider = this.GetAlertBackgroundProvider();
        // With no provider, or a provider returning a null sprite, the current sprite name is
        // kept.
        if (provider != null)
        {
            UISprite backgroundSprite = provider.GetBackgroundSprite();
            if (null != backgroundSprite)
            {
                m_alertBackground.spriteName = backgroundSprite.spriteName;
            }
        }
    }

    void Callback(AlertCloseStatus status)
    {
        if (m_callback != null)
        {
            m_callback(status);
        }
    }

    /// <summary>
    /// The provider is cached after the first match. Until one is found, every call searches the
    /// main camera's components again, and the first MonoBehaviour implementing the interface wins.
    /// </summary>
    AlertBackgroundSpriteProvider GetAlertBackgroundProvider()
    {
        if (m_alertBackgroundProvider == null)
        {
            var allComponents = Camera.main.gameObject.GetComponents<MonoBehaviour>();
            foreach (var behaviour in allComponents)
            {
                if (behaviour is AlertBackgroundSpriteProvider)
                {
                    this.m_alertBackgroundProvider = behaviour as AlertBackgroundSpriteProvider;
                    break;
                }
            }
        }
        return m_alertBackgroundProvider;
    }

    void NotifyVisibilityChange(bool isVisible)
    {
        // The event is null when nobody has subscribed, so it is checked before it is raised.
        if (AlertVisibilityChanged != null)
        {
            AlertVisibilityChanged(isVisible);
        }
    }

}
