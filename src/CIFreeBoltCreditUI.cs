/*
 * Shows a one-time free bolts dialog that grants the starting cash amount from the engine's
 * initial profile. Show announces visibility through the static FreeBoltDialogVisibilityChanged
 * event, fills the labels and animates the dialog in. claimFreeBolts pays once and sets a
 * "free_bolt_credit" flag, and after the close animation Dismiss hides the dialog and announces
 * that it closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zalretra.LocalizationManager;
using Zalretra.ResolutionSwitchController;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.GameManager;

public class CIFreeBoltCreditUI : MonoBehaviour
{
    public GameObject mDescriptionObject;
    public UILabel mHeaderLabel;
    public UIButton mAcceptButton;

    public UISprite m_dialogBackground;
    public GameObject m_dialogWidget;

    public UILabel mCountLabel;

    public delegate void freeBoltsDialogVisibilityChanged(bool isVisible);

    public static event freeBoltsDialogVisibilityChanged FreeBoltDialogVisibilityChanged;

    /// <summary>
    /// Raises the static event only when it has at least one subscriber, since invoking a null
    /// event would throw.
    /// </summary>
    private void NotifyVisibilityChange(bool isVisible)
    {
        if (FreeBoltDialogVisibilityChanged != null)
        {
            FreeBoltDialogVisibilityChanged(isVisible);
        }
    }

    public void Show()
    {
		PowerupManager.SharedInstance().canShowDailyBonusUI(null);
		
		NotifyVisibilityChange(true);
		
        // Stopping running tweens and resetting the rotation before the looping punch keeps
        // repeated Show calls from stacking wobbles.
        iTween.Stop(mAcceptButton.gameObject);
        mAcceptButton.gameObject.transform.localRotation = Quaternion.identity;
        iTween.PunchRotation(mAcceptButton.gameObject, iTween.Hash("z", 5, "time", 1.5, "looptype", "pingPong", "delay", 0.2f));

        GetComponent<boltAnimationOnPurchase>().UpdateBoltNumberLabel();
        GetComponent<boltAnimationOnPurchase>().resetAnimationObjects();
		
		mCountLabel.text = Convert.ToInt32(CIGameEngine.Instance().mInitialProfile["cash"]).ToString();
		
		mDescriptionObject.GetComponent<UILabel>().text = CILocalizationManager.Instance().Get("freeBoltsDescription");
		mDescriptionObject.SetActive(true);
		mHeaderLabel.text = CILocalizationManager.Instance().Get("free_bolts_header");
		
		m_dialogBackground.gameObject.SetActive(true);
		m_dialogWidget.SetActive(true);
		
		CIGameManager.Instance().animateDialog(gameObject,
														iTween.Hash("x",0.3, "time",0.8));
	}

    public void claimFreeBolts()
    {
		CIMainController.Instance().playClickSound();
        int amountToClaim = Convert.ToInt32(CIGameEngine.Instance().mInitialProfile["cash"]);
        // Any nonzero "free_bolt_credit" value means the bonus was already used.
        bool outUsageStatus = (CIGamePlayer.Instance().GetIntInProgress("free_bolt_credit", 0) == 0) ? false : true;

        // Pays only a positive amount that was not claimed before, then marks the credit as used
        // so a later claim just closes. closeAction is handed to the bolt count animation as its
        // callback.
        if (amountToClaim > 0 && !outUsageStatus)
        {
            LogFreeBoltCreditClaimEvent();
            int cashBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
            CIGamePlayer.Instance().SetIntInProgress("cash_balance", cashBalance + amountToClaim);
            CIGamePlayer.Instance().SetIntInProgress("free_bolt_credit", 1);

            GetComponent<boltAnimationOnPurchase>().animateBoltCount(closeAction);
        }
        else
        {
			closeAction();
        }
    }

	private void LogFreeBoltCreditClaimEvent()
	{
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		Dictionary<string, string> dict = flurry.FlurryDict;
		dict.Clear();
		string param = "Claimed";
		string lvl = "Level" + CIGamePlayer.Instance().mCurrentLevel.ToString("000");
		dict.Add(param, lvl);
		flurry.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFreeBoltCredit, false);
	}

    public void closeAction()
    {
		CIMainController.Instance().playClickSound();
		
		// When the close animation completes, it calls Dismiss on this object.
		CIGameManager.Instance().animateCloseDialog(gameObject,
													iTween.Hash("oncomplete","Dismiss","oncompletetarget",gameObject));
    }
	
	private void Dismiss()
	{
		m_dialogBackground.gameObject.SetActive(false);
		m_dialogWidget.SetActive(false);
		
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		NotifyVisibilityChange(false);
	}
}
