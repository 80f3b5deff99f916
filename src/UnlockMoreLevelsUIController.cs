using UnityEngine;
using Zalretra.GamePlayer;
using Zalretra.Utilities;

/// <summary>
/// The "unlock more levels" panel that the level map opens at a locked gate
/// (PaywallManager.mCurrentPaywall). It offers the gate's unlock routes: the quest, asking friends,
/// and a purchase in the buy dialog that the A/B test picks, as for boosters. Close goes back to
/// the map; with mShowOutOfDialog set, the map then opens the out-of-lives dialog.
/// </summary>
public class UnlockMoreLevelsUIController : MonoBehaviour
{
	public AudioClip	mClickSound;
	public GameObject	mLevelMapObject;
	public GameObject	mQuestObject;
	public GameObject	mAskFriendsObject;

	public bool			mShowOutOfDialog;

	/// <summary>
	/// Opens the quest dialog: a quest not yet begun starts, one under way shows its countdown.
	/// </summary>
	public void questButtonAction()
	{
		CIUtilities.PlaySound(mClickSound);
		int questProgress = PaywallManager.SharedInstance().getQuestProgress(PaywallManager.SharedInstance().mCurrentPaywall);
		CIGamePlayer.Instance().mQuestState = (questProgress > 0) ? CIQuestState.eQuestEnd : CIQuestState.eQuestBegin;
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(mQuestObject, true);
		mQuestObject.GetComponent<CIQuestController>().showQuestAction();
	}

	public GameObject getAskFriendsObject()
	{
		return mAskFriendsObject;
	}

	public void askFriendsAction()
	{
		CIUtilities.PlaySound(mClickSound);
		NGUITools.SetActive(gameObject, false);
		NGUITools.SetActive(mAskFriendsObject, true);
	}

	public void purchaseAction()
	{
		CIUtilities.PlaySound(mClickSound);
		int paywall = (int)PaywallManager.SharedInstance().mCurrentPaywall;
		string productId = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)paywall, PaywallParam.kPaywallParamProductID) as string;
		if (GameConfigManager.SharedInstance().GetEffectiveABTestTypeToBuy(productId) == ABTestType.kABTestIAP)
		{
			IAPDialog.SharedInstance().SetPaywallId(paywall);
			IAPDialog.SharedInstance().Show(purchaseDialogClosed);
		}
		else
		{
			VCPDialog.SharedInstance().SetPaywallId(paywall);
			VCPDialog.SharedInstance().Show(purchaseDialogClosed);
		}
	}

	void purchaseDialogClosed()
	{
		if (PaywallManager.SharedInstance().IsPaywallEnabled(PaywallManager.SharedInstance().mCurrentPaywall))
		{
			Close();
		}
	}

	public void Close()
	{
		if (CIGamePlayer.Instance().isAnimating())
		{
			return;
		}
		CIUtilities.PlaySound(mClickSound);

		if (mShowOutOfDialog)
		{
			mShowOutOfDialog = false;
			CIGamePlayer.Instance().mShowNextLevelAnim = LevelMapState.eShowOutOfLives;
		}
		NGUITools.SetActive(gameObject, false);
		mLevelMapObject.SetActive(true);
		CIScreenshotGrab.SharedInstance().removeBlurBackground();
		mLevelMapObject.GetComponent<CILevelMapController>().showLevelMap();
	}
}
