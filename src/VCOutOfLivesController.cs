using UnityEngine;
using System;
using Zalretra.GameManager;
using L = Zalretra.LocalizationManager.CILocalizationManager;

public enum VCOutOfLivesPurchaseStatus { kPurchaseSuccessful, kPurchaseFailed }

/// <summary>
/// The out-of-lives dialog. It sells a refill of lives (powerup 204) for bolts, as VCPDialog sells
/// boosters: when the bolts are short the bolt store opens, and closing the store tries the
/// purchase again. A purchase that went through closes the dialog. Closing hands the close status
/// to the AlertDelegate, and then kPurchaseSuccessful to the purchase handler, only when lives were
/// bought.
/// </summary>
public class VCOutOfLivesController : MonoBehaviour
{
	private const int kLivesPowerupId = 204;

	// The dialog's first child: CIBackKeyController reads its activeSelf as the dialog's visibility.
	public GameObject			m_dialogWidget;
	public UILabel				m_purchaseButtonLabel;
	public UILabel				m_statusLabel;
	public ActivityIndicator	m_activityIndicator;

	private static VCOutOfLivesController s_globalRef = null;

	private AlertDelegate		m_closeCallback;
	private Action<VCOutOfLivesPurchaseStatus> m_purchaseCallback;
	private VCOutOfLivesPurchaseStatus m_purchaseStatus;
	private bool				m_isVisible;
	private bool				m_isUserPurchasing;

	void Awake()
	{
		s_globalRef = this;
	}

	public static VCOutOfLivesController SharedInstance()
	{
		return s_globalRef;
	}

	/// <summary>
	/// onPurchase may be null.
	/// </summary>
	public void showOutOfLives(AlertDelegate onClose, Action<VCOutOfLivesPurchaseStatus> onPurchase)
	{
		m_closeCallback = onClose;
		m_purchaseCallback = onPurchase;
		m_purchaseStatus = VCOutOfLivesPurchaseStatus.kPurchaseFailed;
		m_isUserPurchasing = false;

		int cost = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(kLivesPowerupId, PowerupParam.kPowerupParamVirtualPrice));
		m_purchaseButtonLabel.text = cost.ToString();
		m_statusLabel.gameObject.SetActive(false);

		m_dialogWidget.SetActive(true);
		m_isVisible = true;
		CIGameManager.Instance().animateDialog(m_dialogWidget, iTween.Hash("x", 0.3, "time", 0.8));

		VCStoreController.VCStoreVisibilityChanged += OnVCStoreVisibilityChanged;
	}

	public bool isVisible()
	{
		return m_isVisible;
	}

	public void PurchaseAction()
	{
		CIMainController.Instance().playClickSound();

		if (m_isUserPurchasing)
			return;

		m_isUserPurchasing = true;
		m_activityIndicator.StartAnimating();
		PowerupManager.SharedInstance().BuyPowerupUsingVirtualCurrency(kLivesPowerupId, 1, BuyHandler);
	}

	/// <summary>
	/// Closing is refused while a purchase is running.
	/// </summary>
	public void outOfLivesCloseAction()
	{
		if (!m_isVisible || m_isUserPurchasing)
			return;

		m_isVisible = false;
		VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
		m_dialogWidget.SetActive(false);

		bool purchased = (m_purchaseStatus == VCOutOfLivesPurchaseStatus.kPurchaseSuccessful);
		if (m_closeCallback != null)
			m_closeCallback(purchased ? AlertCloseStatus.kAlertCloseStatusOk : AlertCloseStatus.kAlertCloseStatusCancel);
		if (purchased && m_purchaseCallback != null)
			m_purchaseCallback(m_purchaseStatus);
	}

	void BuyHandler(bool buyStatus)
	{
		m_activityIndicator.StopAnimating();
		m_isUserPurchasing = false;

		if (buyStatus)
		{
			m_purchaseStatus = VCOutOfLivesPurchaseStatus.kPurchaseSuccessful;
			outOfLivesCloseAction();
		}
		else
		{
			VCStoreController.SharedInstance().Show();
		}
	}

	/// <summary>
	/// When the bolt store closes, the purchase runs again if the bolts now cover it.
	/// </summary>
	void OnVCStoreVisibilityChanged(bool isVisible)
	{
		if (isVisible == false)
		{
			string productIdentifier = PowerupManager.SharedInstance().GetPowerupValue(kLivesPowerupId, PowerupParam.kPowerupParamProductID) as string;
			if (VCPInterface.SharedInstance().CanPurchaseProduct(productIdentifier, 1))
			{
				PurchaseAction();
			}
			else
			{
				m_statusLabel.text = L.Instance().Get("purchase_failed");
				m_statusLabel.gameObject.SetActive(true);
			}
		}
	}
}
