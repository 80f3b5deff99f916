/*
 * Drives one power-up slot in the UI. SetButtonId takes an id; a negative id leaves the button
 * disabled unless ValidateButtonId finds the power-up unlocked. It then picks sprites from the
 * power-up data and decides whether the combo-offer badge is shown. A click can flip the toggle
 * state, is then routed by m_location to the level-begin, in-game or combo-pack handler, and on a
 * disabled button opens the booster tutorial instead. When canShowUnlockAnimation allows it, a
 * chain of iTween callbacks (named by string) plays a locker unlock animation that ends by
 * redrawing the button through UpdateUI. The static PowerupCountChanged event is subscribed in
 * OnEnable and dropped in OnDisable, so only active buttons redraw on count changes.
 */
using System;
using System.Collections;
using Zalretra;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using Zalretra.LocalizationManager;
using Zalretra.Utilities;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(UISprite))]
public class PowerupButton : MonoBehaviour
{
    /// <summary>
    /// Appended to the power-up's image name in InitUI to form the sprite name used when the button
    /// is enabled.
    /// </summary>
    private const string kNormalSuffix = "_normal";

    /// <summary>
    /// Appended to the image name to form the sprite shown while the button is disabled; UpdateUI
    /// also sets it as the button's normal sprite in that case.
    /// </summary>
    private const string kPressedSuffix = "_press";

    /// <summary>
    /// Selects which click handler runs and which offer location is passed to the booster offer
    /// dialog.
    /// </summary>
    public PowerupConfigType m_location;

    /// <summary>
    /// Set only through SetButtonId after ValidateButtonId; it stays negative while the power-up is
    /// locked, which makes SetButtonId disable the button. Helpers that look up power-up data use
    /// its absolute value.
    /// </summary>
    private int m_powerupId;

    public UISprite m_spriteComponent;

    public UIButton m_buttonComponent;

    public UISprite m_toggleComponent;

    public PowerupTag m_tagComponent;

    public UISprite m_addComponent;

    public UIBoosterTutorial mBoosterTutorialController;

    public AudioClip m_audioFX;

    public GameObject mCombopackObject;

    public GameObject mLocker;

    public GameObject mBoosterAnimateSprite;

    public AudioClip mUnlockSFX;

    public GameObject mSelectionLabel;

    public GameObject mSelectionPanel;

    public bool m_isToggleButton;

    /// <summary>
    /// Reset to Off on every SetButtonId for toggle buttons. OnClick flips it before the location
    /// handler runs, so handlers read the state after the click.
    /// </summary>
    private PowerupButton.ToggleButtonState m_toggleButtonState;

    /// <summary>
    /// Written only by SetIsEnabled. It chooses between the enabled and disabled branches of
    /// UpdateUI and OnClick.
    /// </summary>
    private bool m_isButtonEnabled;

    /// <summary>
    /// Filled by InitUI from the power-up image name; UpdateUI reads both sprite names, so InitUI
    /// must run first.
    /// </summary>
    private string m_normalSprite;

    private string m_pressSprite;

    /// <summary>
    /// When true, FadeOutLabel delays its fade so the label starts fading after the locker
    /// animation. Set by animateSpecificBooster or ToggleOnStartUp, and cleared in
    /// dismissAllAnimationSprites.
    /// </summary>
    private bool isBoosterUnlockAnimationRunning;

    public enum ToggleButtonState
    {
        kToggleButtonStateOff,
        kToggleButtonStateOn
    }

    private void OnEnable()
    {
        // Only buttons that have an animate sprite carry the locker; both start hidden and are
        // shown again below only when an unlock animation is due.
        if (mBoosterAnimateSprite != null)
        {
            mBoosterAnimateSprite.SetActive(false);
            mLocker.SetActive(false);
        }

        // Paired with the removal in OnDisable, so an inactive button receives no count updates.
        PowerupManager.PowerupCountChanged += OnPowerupCountChanged;
        // Outside the in-game bar, a button whose unlock animation is due starts in the locked
        // look: overlays hidden, locker shown with the closed sprite. It stays that way until
        // animateBooster runs the animation.
        if (mBoosterAnimateSprite != null && mLocker != null && m_location != PowerupConfigType.kPowerupConfigInGame && canShowUnlockAnimation())
        {
            m_toggleComponent.enabled = false;
            m_addComponent.enabled = false;
            mCombopackObject.SetActive(false);
            m_tagComponent.m_label.enabled = false;
            m_tagComponent.m_sprite.enabled = false;
            mBoosterAnimateSprite.gameObject.SetActive(true);
            mLocker.SetActive(true);
            mLocker.GetComponent<UISprite>().spriteName = "locker_lock";
        }
    }

    private void OnDisable()
    {
        PowerupManager.PowerupCountChanged -= OnPowerupCountChanged;
        // Stops tweens running on this GameObject, such as the label fade and the button scale and
        // shake; tweens started on mLocker or mBoosterAnimateSprite are on those objects instead.
        iTween.Stop(base.gameObject);

        if (mSelectionLabel != null)
        {
            mSelectionLabel.GetComponent<UILabel>().alpha = 0f;
            mSelectionLabel.GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Writes a summary of the boosters cached for level start into the selection label, then fades
    /// it from fully visible to invisible over 3 s. The localized format is chosen by cache count,
    /// with one, two or three power-up names as arguments. Any other count leaves the text empty
    /// but still runs the fade.
    /// </summary>
    private void FadeOutLabel()
    {
        if (mSelectionLabel != null && mSelectionPanel != null)
        {
            Hashtable args = new Hashtable();
            // The label stays invisible until the first fade update; with a delay set, that covers
            // the whole delay.
            mSelectionLabel.GetComponent<UILabel>().alpha = 0f;
            System.Collections.Generic.List<int> levelBeginPowerupCache = PowerupManager.SharedInstance().GetLevelBeginPowerupCache();

            if (levelBeginPowerupCache != null && levelBeginPowerupCache.Count > 0)
            {
                mSelectionLabel.GetComponent<UILabel>().text = string.Empty;
                string text = string.Empty;

                if (levelBeginPowerupCache.Count == 1)
                {
                    text = CILocalizationManager.Instance().Get("booster_selection_text");
                    // The one-name case passes the looked-up object straight to string.Format,
                    // which formats it the same way the ToString calls in the other branches do.
                    mSelectionLabel.GetComponent<UILabel>().text = string.Format(text, PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[0], PowerupParam.kPowerupParamName));
                }
                else if (levelBeginPowerupCache.Count == 2)
                {
                    text = CILocalizationManager.Instance().Get("booster2_selection_text");
                    string arg = PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[0], PowerupParam.kPowerupParamName).ToString();
                    string arg2 = PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[1], PowerupParam.kPowerupParamName).ToString();
                    mSelectionLabel.GetComponent<UILabel>().text = string.Format(text, arg, arg2);
                }
                else if (levelBeginPowerupCache.Count == 3)
                {
                    string arg3 = PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[0], PowerupParam.kPowerupParamName).ToString();
                    string arg4 = PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[1], PowerupParam.kPowerupParamName).ToString();
                    string arg5 = PowerupManager.SharedInstance().GetPowerupValue(levelBeginPowerupCache[2], PowerupParam.kPowerupParamName).ToString();
                    text = CILocalizationManager.Instance().Get("booster3_selection_text");
                    mSelectionLabel.GetComponent<UILabel>().text = string.Format(text, arg3, arg4, arg5);
                }

                mSelectionLabel.transform.localPosition = new Vector3(0f, 16f, 0f);
                args["from"] = 1f;
                args["to"] = 0f;
                args["time"] = 3f;
                // iTween sends each value from 1 down to 0 to animateLabelWithAlpha on this
                // GameObject by method name, so renaming that method silently stops the fade.
                args["onupdate"] = "animateLabelWithAlpha";

                if (isBoosterUnlockAnimationRunning)
                {
                    // The locker tweens take 0.4 + 1 + 1 = 2.4 s, so a 2.7 s delay starts the fade
                    // after the locker has been dismissed.
                    args["delay"] = 2.7f;
                }

                iTween.ValueTo(base.gameObject, args);
            }
        }
    }

    private void animateLabelWithAlpha(float val)
    {
        mSelectionLabel.GetComponent<UILabel>().alpha = val;
    }

    /// <summary>
    /// Public entry point for the unlock animation; when no animation is due, it just refreshes tag
    /// and sprites through resetOtherBoosterComponents.
    /// </summary>
    public void animateBooster()
    {
        if (canShowUnlockAnimation())
        {
            animateSpecificBooster(base.gameObject);
        }
        else
        {
            resetOtherBoosterComponents();
        }
    }

    /// <summary>
    /// True only when all of these hold: the id is non-zero, the current level is at or beyond the
    /// number of completed levels, the power-up's value is above 0, this level is the power-up's
    /// unlock level, and the attempt count is at most 0 (at most 1 in game). Example: current level
    /// 10, 9 completed, unlock level 10, value 2, attempts 1 gives false at level begin and true in
    /// game.
    /// </summary>
    private bool canShowUnlockAnimation()
    {
        bool result = false;

        if (Math.Abs(m_powerupId) == 0)
        {
            result = false;
        }
        else
        {
            int unlockLevelForPowerup = PowerupManager.SharedInstance().GetUnlockLevelForPowerup(Math.Abs(m_powerupId));
            string key = string.Format("level_attempt_{0}", CIGamePlayer.Instance().mCurrentLevel.ToString());
            int intInProgress = CIGamePlayer.Instance().GetIntInProgress(key, 0);
            // The power-up value comes back as an object; Convert.ToDecimal accepts numbers and
            // numeric strings, and the cast truncates toward zero.
            int num = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(m_powerupId), PowerupParam.kPowerupParamValue));

            if (CIGamePlayer.Instance().mCurrentLevel >= CIGameManager.Instance().getNumberOfLevelsCompleted() && num > 0)
            {
                int num2 = 0;

                if (m_location == PowerupConfigType.kPowerupConfigInGame)
                {
                    num2 = 1;
                }

                if (unlockLevelForPowerup == CIGamePlayer.Instance().mCurrentLevel && intInProgress <= num2)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Stacks the button's widgets above the base depth. Example with value 10: icon at 10, tag
    /// background and combo badge at 12, toggle, tag label, add marker and combo labels at 13,
    /// locker at 14, so the locker draws on top of everything.
    /// </summary>
    public void changePowerupComponentsDepth(int value)
    {
        m_spriteComponent.depth = value;
        m_toggleComponent.depth = value + 3;
        m_tagComponent.gameObject.GetComponent<UILabel>().depth = value + 3;
        m_tagComponent.gameObject.transform.parent.gameObject.GetComponent<UISprite>().depth = value + 2;
        m_addComponent.depth = value + 3;

        if (mLocker != null)
        {
            mLocker.GetComponent<UISprite>().depth = value + 4;
        }

        if (mCombopackObject != null)
        {
            mCombopackObject.GetComponent<UISprite>().depth = value + 2;
            // Expects the combo pack to have at least two children, each carrying a UILabel.
            mCombopackObject.transform.GetChild(0).gameObject.GetComponent<UILabel>().depth = value + 3;
            mCombopackObject.transform.GetChild(1).gameObject.GetComponent<UILabel>().depth = value + 3;
        }
    }

    /// <summary>
    /// Shows the locked look, activates the booster's fifth child and that child's first child as
    /// animation sprites, then starts the locker tween chain. It depends on the child order under
    /// the button.
    /// </summary>
    private void animateSpecificBooster(GameObject booster)
    {
        isBoosterUnlockAnimationRunning = true;
        m_toggleComponent.enabled = false;
        m_addComponent.enabled = false;
        mCombopackObject.SetActive(false);
        m_tagComponent.m_label.enabled = false;
        m_tagComponent.m_sprite.enabled = false;
        mLocker.SetActive(true);
        mLocker.GetComponent<UISprite>().spriteName = "locker_lock";
        GameObject gameObject = booster.transform.GetChild(4).gameObject;
        GameObject gameObject2 = gameObject.transform.GetChild(0).gameObject;
        gameObject.SetActive(true);
        gameObject2.SetActive(true);
        booster.SetActive(true);
        scaleUpLocker();
    }

    /// <summary>
    /// Starts from scale 1 so a repeated run does not begin at the 0 scale left by dismissLocker,
    /// then grows the locker to 1.2 in 0.4 s and chains to animateLocker.
    /// </summary>
    private void scaleUpLocker()
    {
        mLocker.transform.localScale = new Vector3(1f, 1f, 1f);
        mLocker.SetActive(true);
        Hashtable args = new Hashtable();
        args["time"] = 0.4f;
        args["x"] = 1.2f;
        args["y"] = 1.2f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.easeInQuad;
        args["oncomplete"] = "animateLocker";
        args["oncompletetarget"] = base.gameObject;
        iTween.ScaleTo(mLocker, args);
    }

    /// <summary>
    /// Wobbles the locker around z for 1 s, then changeLockerSprite plays the unlock sound and
    /// swaps in the open sprite.
    /// </summary>
    private void animateLocker()
    {
        Hashtable args = new Hashtable();
        args["time"] = 1f;
        args["z"] = 10f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.linear;
        args["oncomplete"] = "changeLockerSprite";
        args["oncompletetarget"] = base.gameObject;
        iTween.PunchRotation(mLocker, args);
    }

    private void changeLockerSprite()
    {
        CIUtilities.PlaySound(mUnlockSFX);
        mLocker.GetComponent<UISprite>().spriteName = "locker_unlock";
        dismissLocker();
    }

    /// <summary>
    /// Shrinks the locker to 0 over 1 s; on completion dismissAllAnimationSprites ends the sequence
    /// and redraws the button.
    /// </summary>
    private void dismissLocker()
    {
        mLocker.SetActive(true);
        Hashtable args = new Hashtable();
        args["time"] = 1f;
        args["x"] = 0f;
        args["y"] = 0f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.easeInQuad;
        args["oncomplete"] = "dismissAllAnimationSprites";
        args["oncompletetarget"] = base.gameObject;
        iTween.ScaleTo(mLocker, args);
    }

    private void animateBooosterSprite()
    {
        mLocker.SetActive(false);
        scaleUpBooster();
    }

    /// <summary>
    /// Enlarges the button to 1.4 in 0.3 s, then animateFillAnimation shakes it and drains the
    /// animate sprite.
    /// </summary>
    private void scaleUpBooster()
    {
        Hashtable args = new Hashtable();
        args["time"] = 0.3f;
        args["x"] = 1.4f;
        args["y"] = 1.4f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.easeInQuad;
        args["oncomplete"] = "animateFillAnimation";
        args["oncompletetarget"] = base.gameObject;
        iTween.ScaleTo(base.gameObject, args);
    }

    /// <summary>
    /// The shake runs on this GameObject, while the fill tween runs on mBoosterAnimateSprite but
    /// reports back here through onupdatetarget and oncompletetarget. The fill goes from 1 to 0
    /// over 2 s.
    /// </summary>
    private void animateFillAnimation()
    {
        Hashtable args = new Hashtable();
        args["time"] = 0.5f;
        args["z"] = 20f;
        args["to"] = 0f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.linear;
        args["looptype"] = iTween.LoopType.pingPong;
        iTween.ShakeRotation(base.gameObject, args);
        Hashtable args2 = new Hashtable();
        args2["time"] = 2f;
        args2["from"] = 1f;
        args2["to"] = 0f;
        args2["ignoretimescale"] = true;
        args2["easeType"] = iTween.EaseType.easeInQuad;
        args2["oncomplete"] = "resetBoosterAnimation";
        args2["oncompletetarget"] = base.gameObject;
        args2["onupdate"] = "changeAlpha";
        args2["onupdatetarget"] = base.gameObject;
        iTween.ValueTo(mBoosterAnimateSprite, args2);
    }

    private void changeAlpha(float value)
    {
        mBoosterAnimateSprite.GetComponent<UISprite>().fillAmount = value;
    }

    /// <summary>
    /// Stopping tweens here also ends the ping-pong shake, and the rotation is then reset because
    /// the stopped shake can leave the button tilted. Afterwards the button scales back to 1.
    /// </summary>
    private void resetBoosterAnimation()
    {
        iTween.Stop(base.gameObject);
        base.gameObject.transform.localRotation = Quaternion.identity;
        Hashtable args = new Hashtable();
        args["time"] = 0.3f;
        args["x"] = 1f;
        args["y"] = 1f;
        args["ignoretimescale"] = true;
        args["easeType"] = iTween.EaseType.easeInQuad;
        args["oncomplete"] = "dismissAllAnimationSprites";
        args["oncompletetarget"] = base.gameObject;
        iTween.ScaleTo(base.gameObject, args);
    }

    /// <summary>
    /// Final step of the animation chains: clears the running flag, hides the locker and animate
    /// sprite, restores the animate sprite's scale, and puts the normal overlays back through
    /// UpdateUI.
    /// </summary>
    private void dismissAllAnimationSprites()
    {
        isBoosterUnlockAnimationRunning = false;
        mLocker.SetActive(false);
        mBoosterAnimateSprite.SetActive(false);
        mBoosterAnimateSprite.transform.localScale = new Vector3(1f, 1f, 1f);
        resetOtherBoosterComponents();
    }

    /// <summary>
    /// Skips ids 0 and 1021. For others it rebinds the tag and runs UpdateUI, which shows the
    /// toggle and add markers again according to the current state. The combo badge is not restored
    /// here.
    /// </summary>
    public void resetOtherBoosterComponents()
    {
        if (m_powerupId != 0 && m_powerupId != 1021)
        {
            m_tagComponent.SetButtonId(m_powerupId);
            UpdateUI();
        }
    }

    /// <summary>
    /// Any location not listed, including the combo-pack location, maps to the level map.
    /// </summary>
    private OfferLocation getOfferLocationByCurrentLocation()
    {
        OfferLocation result = OfferLocation.kOfferLocationLevelMap;

        if (m_location == PowerupConfigType.kPowerupConfigInGame)
        {
            result = OfferLocation.kOfferLocationGameScreen;
        }
        else if (m_location == PowerupConfigType.kPowerupConfigLevelBegin)
        {
            result = OfferLocation.kOfferLocationLevelIntro;
        }
        else if (m_location == PowerupConfigType.kPowerupConfigLevelLost)
        {
            result = OfferLocation.kOfferLocationLevelFail;
        }

        return result;
    }

    /// <summary>
    /// Order matters: the id must be validated before the offer check compares against it, and
    /// InitUI must fill the sprite names before UpdateUI applies them. A negative id or 1021 leaves
    /// the button disabled.
    /// </summary>
    public void SetButtonId(int id)
    {
        m_powerupId = ValidateButtonId(id);
        displayComboOffer();
        if (m_powerupId < 0 || m_powerupId == 1021)
        {
            SetIsEnabled(false);
        }
        else
        {
            SetIsEnabled(true);
        }

        if (m_isToggleButton)
        {
            m_toggleButtonState = PowerupButton.ToggleButtonState.kToggleButtonStateOff;
        }

        InitUI();
        UpdateUI();

        if (null != m_tagComponent)
        {
            m_tagComponent.SetButtonId(m_powerupId);
        }
    }

    /// <summary>
    /// Shows the combo badge only when the offer dialog reports the offer as showable for this
    /// button's location and the offered booster id equals m_powerupId. The badge then pops from
    /// scale 0 to 1 over 0.8 s.
    /// </summary>
    public void displayComboOffer()
    {
        if (mCombopackObject != null)
        {
            bool showOffer = false;
            BoosterOfferIAPDialog.SharedInstance().setOfferLocation(getOfferLocationByCurrentLocation());
            BoosterOfferIAPDialog.SharedInstance().unAvailableGameBoosterId();
            // The dialog writes showOffer through the ref argument; it starts false so the badge
            // stays hidden if nothing sets it.
            BoosterOfferIAPDialog.SharedInstance().getOfferRemainingTime(ref showOffer);
            int offeredBoosterId = BoosterOfferIAPDialog.SharedInstance().getOfferedBoosterId();

            if (offeredBoosterId != m_powerupId)
            {
                showOffer = false;
            }

            if (showOffer)
            {
                Vector3 vector = new Vector3(0f, 0f, 0f);
                mCombopackObject.transform.localScale = vector;
                iTween.ScaleTo(mCombopackObject, iTween.Hash(new object[6]
                {
                    "x",
                    1,
                    "y",
                    1,
                    "time",
                    0.8
                }));
            }

            mCombopackObject.SetActive(showOffer);
        }
    }

    public void OnClick()
    {
        // Clicks are ignored while the player is animating, which InGameHandler sets while the buy
        // dialog is open, and after game over.
        if (CIGamePlayer.Instance().isAnimating() || CIGamePlayer.Instance().mGameOver)
        {
            return;
        }

        if (m_powerupId == 1021)
        {
            return;
        }

        if (m_isButtonEnabled)
        {
            PowerupManager powerupManager = PowerupManager.SharedInstance();

            // The flip happens before the switch, so LevelBeginHandler sees Off right after a
            // deselect and On right after a select. A toggle button whose power-up cannot be used
            // keeps its state.
            if (m_isToggleButton && powerupManager.CanUsePowerup(m_powerupId))
            {
                OnToggle();
            }

            switch (m_location)
            {
                case PowerupConfigType.kPowerupConfigLevelBegin:

                    LevelBeginHandler();
                    break;

                case PowerupConfigType.kPowerupConfigInGame:

                    InGameHandler();
                    break;

                case PowerupConfigType.kPowerupConfigLevelLost:

                    LevelLostHandler();
                    break;

                case PowerupConfigType.kPowerupConfigComboPack:

                    ComboPackHandler();
                    break;

                default:

                    break;
            }
        }
        else
        {
            DebugUtility.Log("Show Inactive Alert!!");
            // A disabled button shows the booster tutorial for that power-up instead.
            ShowPowerupLockedDialog();
        }

        // The click sound plays for enabled and disabled buttons alike, but not after the early
        // returns above.
        if (null != m_audioFX)
        {
            CIUtilities.PlaySound(m_audioFX);
        }
    }

    public void SetIsEnabled(bool isEnabled)
    {
        m_isButtonEnabled = isEnabled;
    }

    public bool IsEnabled()
    {
        return m_isButtonEnabled;
    }

    /// <summary>
    /// With a texture, the Facebook helper draws it on this object's UITexture and shows it; with
    /// null, the texture is cleared and hidden. Nothing happens if the object has no UITexture.
    /// </summary>
    public void SetButtonTexture(Texture2D tex)
    {
        UITexture uITexture = base.gameObject.GetComponent<UITexture>();

        if (null != uITexture)
        {
            if (null != tex)
            {
                DebugUtility.Log("**** Set Powerup Button Texture");
                FacebookInterface.SharedInstance().DisplayFBPicOnSquareUITexture(tex, uITexture);
                uITexture.enabled = true;
            }
            else
            {
                uITexture.mainTexture = null;
                uITexture.enabled = false;
            }
        }
    }

    public int GetButtonId()
    {
        return m_powerupId;
    }

    /// <summary>
    /// Selects a usable toggle booster automatically. The animation flag is set first so that
    /// OnClick → OnToggle (Off to On) → LevelBeginHandler → FadeOutLabel gets the 2.7 s delay when
    /// an unlock animation is due.
    /// </summary>
    public void ToggleOnStartUp()
    {
        if (m_isToggleButton && m_powerupId != 1021 && 0 < m_powerupId && PowerupManager.SharedInstance().CanUsePowerup(m_powerupId))
        {
            isBoosterUnlockAnimationRunning = canShowUnlockAnimation();
            OnClick();
        }
    }

    public PowerupButton.ToggleButtonState GetToggleButtonState()
    {
        return m_toggleButtonState;
    }

    /// <summary>
    /// The value is overwritten by InitUI the next time SetButtonId runs with an id other than
    /// 1021.
    /// </summary>
    public void SetPowerupButtonNormalSprite(string normalSprite)
    {
        m_normalSprite = normalSprite;
    }

    public void SetPowerupButtonPressedSprite(string pressedSprite)
    {
        m_pressSprite = pressedSprite;
    }

    private void OnToggle()
    {
        m_toggleButtonState = ((m_toggleButtonState != PowerupButton.ToggleButtonState.kToggleButtonStateOff) ? PowerupButton.ToggleButtonState.kToggleButtonStateOff : PowerupButton.ToggleButtonState.kToggleButtonStateOn);
        UpdateUI();
    }

    /// <summary>
    /// Starts a Facebook login with the last argument set to true when no session is valid; the
    /// callback only logs the outcome.
    /// </summary>
    private void LevelBeginRefillSpecialCaseHandler()
    {
        FacebookInterface facebookInterface = FacebookInterface.SharedInstance();

        if (!facebookInterface.isSessionValid())
        {
            facebookInterface.login(delegate(object fbLoginStateObj)
            {
                // The callback hands back a boxed int, so it is unboxed to int before being cast
                // to the enum.
                FbLoginState fbLoginState = (FbLoginState)(int)fbLoginStateObj;
                if (fbLoginState == FbLoginState.LoginSuccessfull)
                {
                    DebugUtility.Log("PowerupButton: FB Login Successful");
                }
                else
                {
                    DebugUtility.Log("PowerupButton: FB Login Failed");
                }
            }, true);
        }
    }

    /// <summary>
    /// Turns a negative id into its positive form when the power-up counts as unlocked: either its
    /// prefs key holds 1, or its unlock level is at or below the levels completed. Example: id -5
    /// with unlock level 10 becomes 5 after 12 completed levels and stays -5 after 8. Positive ids
    /// and 1021 pass unchanged.
    /// </summary>
    private int ValidateButtonId(int buttonId)
    {
        int result = buttonId;
        if (buttonId != 1021 && buttonId < 0)
        {
            string key = string.Format("powerup_{0}_unlock", Mathf.Abs(buttonId).ToString());
            int numberOfLevelsCompleted = CIGameManager.Instance().getNumberOfLevelsCompleted();
            if (PlayerPrefs.GetInt(key, 0) == 1 || PowerupManager.SharedInstance().GetUnlockLevelForPowerup(Mathf.Abs(buttonId)) <= numberOfLevelsCompleted)
            {
                result = Mathf.Abs(buttonId);
            }
        }
        return result;
    }

    private void InitUI()
    {
        if (m_powerupId != 1021)
        {
            // The absolute id is used so that locked (negative) ids still get image names for
            // their disabled sprite.
            string str = PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(m_powerupId), PowerupParam.kPowerupParamImage) as string;
            m_normalSprite = str + kNormalSuffix;
            m_pressSprite = str + kPressedSuffix;
            if (m_location == PowerupConfigType.kPowerupConfigLevelLost)
            {
                // At the level-lost location the pressed sprite equals the normal one, so pressing
                // does not change the icon.
                m_buttonComponent.pressedSprite = m_normalSprite;
            }
        }
    }

    /// <summary>
    /// Enabled: shows the normal sprite and displays the toggle marker only for a toggle button
    /// that is On; a positive id whose value is 0 shows the add marker instead and clears the
    /// texture. Disabled: hides the whole button in game, and otherwise shows the press sprite with
    /// combo, toggle and add hidden.
    /// </summary>
    private void UpdateUI()
    {
        if (m_powerupId != 1021)
        {
            if (m_isButtonEnabled)
            {
                m_spriteComponent.spriteName = m_normalSprite;
                m_buttonComponent.normalSprite = m_normalSprite;

                if (m_isToggleButton)
                {
                    if (m_toggleButtonState == PowerupButton.ToggleButtonState.kToggleButtonStateOn)
                    {
                        m_toggleComponent.enabled = true;
                    }
                    else
                    {
                        m_toggleComponent.enabled = false;
                    }
                }
                else
                {
                    m_toggleComponent.enabled = false;
                }

                if (null != m_addComponent)
                {
                    m_addComponent.enabled = false;
                }

                // Ids reaching here are at least 0, so this check only excludes id 0 from the
                // value lookup.
                if (m_powerupId > 0)
                {
                    int num = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(m_powerupId), PowerupParam.kPowerupParamValue));

                    if (num == 0)
                    {
                        if (null != m_addComponent)
                        {
                            m_addComponent.enabled = true;
                        }

                        m_toggleComponent.enabled = false;
                        SetButtonTexture(null);
                    }
                }
            }
            else
            {
                if (m_location == PowerupConfigType.kPowerupConfigInGame)
                {

                    base.gameObject.SetActive(false);
                }

                m_spriteComponent.spriteName = m_pressSprite;

                if (mBoosterAnimateSprite != null)
                {
                    mBoosterAnimateSprite.GetComponent<UISprite>().spriteName = m_pressSprite;
                }

                m_buttonComponent.normalSprite = m_pressSprite;
                mCombopackObject.SetActive(false);
                m_toggleComponent.enabled = false;

                if (null != m_addComponent)
                {
                    m_addComponent.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// For boosters, a deselect removes the id from the level-start cache and a select tries to add
    /// it. The label is refreshed after any removal, but after an add only when
    /// CacheLevelBeginPowerup returns true. The event is logged for boosters either way. Id 107
    /// instead starts the Facebook login and logs the special-case event.
    /// </summary>
    private void LevelBeginHandler()
    {
        PowerupManager powerupManager = PowerupManager.SharedInstance();

        if (powerupManager.GetPowerupType(m_powerupId) == PowerupType.kPowerupTypeBooster)
        {
            if (m_isToggleButton)
            {
                if (m_toggleButtonState == PowerupButton.ToggleButtonState.kToggleButtonStateOff)
                {
                    powerupManager.RemoveLevelBeginPowerupFromCache(m_powerupId, true);
                    FadeOutLabel();
                }
                else
                {
                    DebugUtility.Log("Cache booster " + m_powerupId.ToString());
                    bool flag = powerupManager.CacheLevelBeginPowerup(m_powerupId);

                    if (flag)
                    {
                        FadeOutLabel();
                    }
                }
            }

            LogLevelBeginFlurryEvent();
        }
        else if (m_powerupId == 107)
        {
            LevelBeginRefillSpecialCaseHandler();
            LogLevelBeginFlurryEvent(true);
        }
    }

    /// <summary>
    /// A usable power-up is spent at once. Otherwise the player is marked animating, which blocks
    /// further clicks, and a blurred background is added whose callback opens the buy dialog. The
    /// analytics event is logged in both cases.
    /// </summary>
    private void InGameHandler()
    {
        PowerupManager powerupManager = PowerupManager.SharedInstance();

        if (powerupManager.CanUsePowerup(m_powerupId))
        {
            powerupManager.UsePowerup(m_powerupId);
        }
        else
        {
            CIGamePlayer.Instance().setAnimating(true);
            CIScreenshotGrab.SharedInstance().addBlurBackground(postInGameHandler, 102);
        }

        LogInGameFlurryEvent();
    }

    private void postInGameHandler()
    {
        PowerupManager powerupManager = PowerupManager.SharedInstance();

        // Closing the buy dialog resumes the game screen's timer, if the main camera has one, and
        // clears the animating flag so clicks work again.
        powerupManager.ShowBuyDialogForPowerup(m_powerupId, delegate
        {
            DebugUtility.Log("Resume Game ****");
            CIGameScreen component = Camera.main.gameObject.GetComponent<CIGameScreen>();

            if ((bool)component)
            {
                component.resumeTime();
            }

            CIGamePlayer.Instance().setAnimating(false);
        });
    }

    private void LevelLostHandler()
    {
    }

    private void ComboPackHandler()
    {
        BoosterOfferIAPDialog.SharedInstance().mShow = true;
    }

    /// <summary>
    /// Uses the absolute id because a disabled button usually holds the negative form.
    /// </summary>
    private void ShowPowerupLockedDialog()
    {
        PowerupManager powerupManager = PowerupManager.SharedInstance();
        int num = Mathf.Abs(m_powerupId);

        if (num != 1021)
        {
            mBoosterTutorialController.AnimateShow(num);
        }
    }

    /// <summary>
    /// Builds one parameter for the level-start event from the level label (zero-padded to three
    /// digits, e.g. "Level 007") and the lowercased power-up name, or "facebook friend" in the
    /// special case. After the swap the dictionary holds name → level label, e.g. "facebook friend"
    /// → "Level 007".
    /// </summary>
    private void LogLevelBeginFlurryEvent(bool isFBFriendSpecialCase = false)
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        int mCurrentLevel = CIGamePlayer.Instance().mCurrentLevel;
        System.Collections.Generic.Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
        flurryDict.Clear();
        string key = "Level " + mCurrentLevel.ToString("000");
        string text = PowerupManager.SharedInstance().GetPowerupValue(m_powerupId, PowerupParam.kPowerupParamName) as string;

        if (isFBFriendSpecialCase)
        {
            text = "Facebook Friend";
        }

        // ToLower needs a non-null name, so the lookup must return a string for this id.
        text = text.ToLower();
        flurryDict.Add(key, text);
        flurryDict.Clear();
        string item = text;
        text = key;
        key = item;
        flurryDict.Add(key, text);
        flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFELevelStartBoosterNew, false);
    }

    /// <summary>
    /// Logs the in-game booster event with the same name → level label entry. If the usage hint
    /// tutorial was shown, it also logs a tips-purchased event keyed by level label, with value
    /// name_attempts_variant, e.g. "name_2_real"; the level-start tip selects the GS event and
    /// otherwise the GC event is sent.
    /// </summary>
    private void LogInGameFlurryEvent()
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();
        int mCurrentLevel = CIGamePlayer.Instance().mCurrentLevel;
        System.Collections.Generic.Dictionary<string, string> flurryDict = flurryInterface.FlurryDict;
        flurryDict.Clear();
        string key = "Level " + mCurrentLevel.ToString("000");
        string text = PowerupManager.SharedInstance().GetPowerupValue(m_powerupId, PowerupParam.kPowerupParamName) as string;
        text = text.ToLower();
        flurryDict.Add(key, text);
        flurryDict.Clear();
        string item = text;
        text = key;
        key = item;
        flurryDict.Add(key, text);
        flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEInGameBoosterNew, false);
        if (CIPowerupUsageHintController.Instance().mShownTutorial)
        {
            FlurryEvent fEvent = FlurryEvent.kFEN_GC_Tips_Purchased;
            if (CIPowerupUsageHintController.Instance().mLevelStartTip)
            {
                fEvent = FlurryEvent.kFEN_GS_Tips_Purchased;
            }

            flurryDict.Clear();
            ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();
            string text2 = "bolts";

            // Only the kABTestReal test type reports "real"; every other type reports "bolts".
            if (ABTestType == ABTestType.kABTestReal)
            {
                text2 = "real";
            }

            string key2 = string.Format("level_attempt_{0}", CIGamePlayer.Instance().mCurrentLevel.ToString());
            int intInProgress = CIGamePlayer.Instance().GetIntInProgress(key2, 0);
            key = "Level " + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
            text = item + "_" + intInProgress.ToString() + "_" + text2;
            flurryDict.Add(key, text);
            flurryInterface.LogEvent(FlurryEventType.kFlurryEventWithParameter, fEvent, false);
        }
    }

    /// <summary>
    /// Redraws only when the changed id equals this button's id, so a button still holding a
    /// negative locked id does not match a positive id.
    /// </summary>
    public void OnPowerupCountChanged(int powerupId, int newValue)
    {
        if (m_powerupId == powerupId)
        {
            UpdateUI();
        }
    }
}
