/*
 * Runs a modal dialog for buying a powerup or a paywall unlock with in-game currency. A caller
 * first picks a product with SetPowerupId or SetPaywallId, which fill the labels, image and price,
 * and then calls Show. PurchaseAction starts a buy through the matching manager, and BuyHandler
 * reacts to the result. m_productId and m_productType are shared by every later lookup to choose
 * the manager and key. m_isUserPurchasing blocks repeat buys and closes while a buy is pending. A
 * close animation ends in Dismiss or DismissCloseButton, which hide the widgets, run the caller's
 * callback, reset fields and raise the visibility event.
 */
#pragma warning disable 114,108

using UnityEngine;
using System.Collections;
using Zalretra.GameManager;
using Zalretra.GamePlayer;
using System.Collections.Generic;
using System;
using L = Zalretra.LocalizationManager.CILocalizationManager;

public class VCPDialog : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to awaken wins; SharedInstance returns null before any
	/// Awake has run.
	/// </summary>
	private static VCPDialog s_globalRef = null;
	#region members

	/// <summary>
	/// Real-time seconds that CloseAfterDelay waits before closing.
	/// </summary>
	public float m_closeTime = 2.0f;

	// notifications
	public delegate void OnVCPDialogVisibilityChanged(bool isVisible);
	/// <summary>
	/// Raised with true from Show; the dismiss paths pass m_isVisible, which the close methods have
	/// already set to false.
	/// </summary>
	public static event OnVCPDialogVisibilityChanged VCPDialogVisibilityChanged;
	
	// variables
	public UILabel		m_titleLabel;
	public UILabel		m_usageLabel;
	public UILabel		m_descriptionLabel;
	public UILabel		m_statusLabel;
	
	public UIButton		m_purchaseButton;
	public UILabel		m_purchaseButtonLabel;
	
	public UISprite		m_image;

	public GameObject   mContinueButton;
	
	public ActivityIndicator	m_activityIndicator;
	
	public GameObject		m_dialogWidget;
	public UISprite			m_dialogBackground;
	private AlertBackgroundSpriteProvider	m_alertBackgroundProvider;
	
	/// <summary>
	/// True from Show until a close starts; both close methods return early while it is false.
	/// </summary>
	public bool				m_isVisible;
	
	public GameObject		mBadge;
	public UILabel			m_countLabel;
	
	public GameObject		mBoltMessage;

	public GameObject mPaywallLoader;
	
	// private variables
	private int				m_productId;
	
	int						mCount;
	
	/// <summary>
	/// Set by PurchaseAction and cleared by BuyHandler and Show; while set, repeat purchase taps
	/// and both close methods do nothing.
	/// </summary>
	bool					m_isUserPurchasing;
	
	/// <summary>
	/// Run once at dismissal and then cleared by ResetFields.
	/// </summary>
	IAPDialogDelegate		m_callback;
	
	/// <summary>
	/// Anything other than the powerup type is treated as a paywall in every branch below.
	/// </summary>
	VCPProductType			m_productType;
	#endregion
	#region engine_methods
	void Awake ()
	{
		s_globalRef = this;
	}
	public static VCPDialog SharedInstance() 
	{
		return s_globalRef;
	}
	/// <summary>
	/// Product id 204 takes the life labels. Labels are filled before UpdatePurchaseButton because
	/// its shortfall message reads m_usageLabel.text.
	/// </summary>
	public void SetPowerupId (int id)
	{
		m_productId = id;
		m_productType = VCPProductType.kVCPProductPowerup;
		
		PowerupManager db = PowerupManager.SharedInstance();
		if (m_productId == 204) {
			UpdateLabelsForLifePowerup();
		} else {
			UpdateLabelsForPowerup();
		}
		
		// The sprite name is the stored prefix plus "_normal", so prefix P gives "P_normal".
		string imagePrefix = db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamImage) as string;
		string imageName = imagePrefix + "_normal";
		
		m_image.spriteName = imageName;
		
		UpdatePurchaseButton();
	}
	
	/// <summary>
	/// m_usageLabel is not set here, so the shortfall message in UpdatePurchaseButton uses whatever
	/// text that label last held.
	/// </summary>
	public void SetPaywallId (int id)
	{
		m_productId = id;
		m_productType = VCPProductType.kVCPProductPaywall;
		
		PaywallManager db = PaywallManager.SharedInstance();
		
		m_titleLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("unlock_text");
		m_titleLabel.gameObject.SetActive(true);
		
		mCount = 0;
		if (mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		else
		{
			mBadge.SetActive(false);
		}
		
		string imagePrefix = db.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamImage) as string;
		string imageName = imagePrefix + "_normal";
		
		m_image.spriteName = imageName;
		m_descriptionLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("purchase_instant_access");
		
		UpdatePurchaseButton();
	}
		
	#endregion
	#region interface_methods
	
	/// <summary>
	/// Call after SetPowerupId or SetPaywallId. Alpha is forced to 1 before the show animation
	/// runs.
	/// </summary>
	public void Show(IAPDialogDelegate callback = null)
	{
		gameObject.GetComponent<boltAnimationOnPurchase>().UpdateBoltNumberLabel();
		gameObject.GetComponent<boltAnimationOnPurchase>().resetAnimationObjects();
		
		m_callback = callback;
		
		// update background
		UpdateBackground();
		
		// show all widgets
		m_dialogBackground.gameObject.SetActive(true);
		m_dialogWidget.SetActive(true);
		m_dialogWidget.GetComponent<UIWidget>().alpha = 1;
		
		// Both flags are reset, so a dialog reopened after an interrupted buy accepts taps again.
		m_isVisible = true;
		m_isUserPurchasing = false;
		
		AnimateShow();
		
		// Every Show adds a store listener that only the two close methods remove.
		NotifyVisibilityChange(m_isVisible);

		// add listeners
		VCStoreController.VCStoreVisibilityChanged += OnVCStoreVisibilityChanged;
	}
	
	/// <summary>
	/// The click sound plays even when a purchase is already pending. The buy is for a quantity of
	/// 1, and BuyHandler receives the result.
	/// </summary>
	public void PurchaseAction()
	{
		CIMainController.Instance().playClickSound();
		
		if (m_isUserPurchasing)
			return;
		
		m_isUserPurchasing = true;
		m_activityIndicator.StartAnimating();
		
		if (m_productType == VCPProductType.kVCPProductPowerup)
		{
			PowerupManager.SharedInstance().BuyPowerupUsingVirtualCurrency(m_productId, 1, BuyHandler);
		}
		else
		{
			PaywallManager.SharedInstance().BuyPaywallUsingVirtualCurrency((PaywallType)m_productId, BuyHandler);
		}
	}
	
	/// <summary>
	/// m_isVisible goes false before the animation finishes, so Dismiss reports false to listeners.
	/// </summary>
	public void CloseAction()
	{
		if(!m_isVisible)
			return;
		
		if (!m_isUserPurchasing)
		{
			CIMainController.Instance().playClickSound();
			DismissWithAnimation();
			m_isVisible = false;
		
			// remove listeners
			VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
		}
	}
	
	/// <summary>
	/// Same guards as CloseAction, but the animation completes into DismissCloseButton, which runs
	/// the callback and reset at once instead of through Invoke.
	/// </summary>
	public void CloseActionButtonFunc()
	{
		if(!m_isVisible)
			return;
		if (!m_isUserPurchasing)
		{
			CIMainController.Instance().playClickSound();
			CIGameManager.Instance().animateCloseDialog(m_dialogWidget,iTween.Hash("oncomplete","DismissCloseButton","oncompletetarget",this.gameObject));
			m_isVisible = false;
		
			// remove listeners
			VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
		}
	}
	
	#endregion
	#region private_methods
	
	/// <summary>
	/// Scans boosters, then savemes, then stratergizers for an entry whose "id" equals m_productId.
	/// The loops never break, so a later match overwrites an earlier one; a stratergizer match
	/// beats a booster match. With no match the result is empty, and callers fall back to their
	/// default text. An entry without "id" or "product_id" throws KeyNotFoundException.
	/// </summary>
	string GetDescription()
	{
		string description = string.Empty;
		
		Dictionary<string, object> powerUpDetails = Zalretra.GameEngine.CIGameEngine.Instance().mPowerUpDetails;
		List<object> stratergizers = powerUpDetails["stratergizers"] as List<object>;
		List<object> boosters = powerUpDetails["boosters"] as List<object>;
		List<object> saveme = powerUpDetails["savemes"] as List<object>;
		
		for (int i=0; i<boosters.Count; i++)
		{
			Dictionary<string, object> dict = boosters[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(dict["id"]);
			
			if (id == m_productId)
			{
				string productId = dict["product_id"] as string;
				description = L.Instance().Get(productId + "_description");
			}
		}
		
		for (int i=0; i<saveme.Count; i++)
		{
			Dictionary<string, object> dict = saveme[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(dict["id"]);
			
			if (id == m_productId)
			{
				string productId = dict["product_id"] as string;
				description = L.Instance().Get(productId + "_description");
			}
		}
		
		for (int i=0; i<stratergizers.Count; i++)
		{
			Dictionary<string, object> dict = stratergizers[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(dict["id"]);
			
			if (id == m_productId)
			{
				string productId = dict["product_id"] as string;
				description = L.Instance().Get(productId + "_description");
			}
		}
		return description;
	}
	
	/// <summary>
	/// A null identifier concatenates as empty, which yields the bare prefix string.
	/// </summary>
	string GetProductIdentifier()
	{
		string productIdentifier = null;
		if (m_productType == VCPProductType.kVCPProductPowerup)
		{
			// fetch product identifier
			PowerupManager db = PowerupManager.SharedInstance();
			productIdentifier = db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
		}
		else
		{
			PaywallManager db = PaywallManager.SharedInstance();
			productIdentifier = db.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;
		}
		
		string productId = @"com.example.zalretra."+productIdentifier;
		
		return productId;
	}
	
	/// <summary>
	/// Invoke finds the methods by name: the callback runs after 0.01 s and ResetFields after 0.02
	/// s. This keeps m_callback alive until Callback has used it.
	/// </summary>
	void Dismiss()
	{
		Invoke("delayedCallback",0.01f);
		Invoke("ResetFields",0.02f);

		CIGamePlayer.Instance().setAnimating(false);
		
		m_dialogWidget.SetActive(false);
		m_dialogBackground.gameObject.SetActive(false);
		m_titleLabel.gameObject.SetActive(false);
		mPaywallLoader.SetActive(true);
		
		m_dialogWidget.transform.localScale = Vector3.one;
		
		NotifyVisibilityChange(m_isVisible);
	}
	void delayedCallback()
	{
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		Callback();
	}
	/// <summary>
	/// Callback must run before ResetFields, because ResetFields nulls m_callback.
	/// </summary>
	void DismissCloseButton()
	{
		CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
		CIGamePlayer.Instance().setAnimating(false);
		
		m_dialogWidget.SetActive(false);
		m_dialogBackground.gameObject.SetActive(false);
		m_titleLabel.gameObject.SetActive(false);
		mPaywallLoader.SetActive(true);
		
		m_dialogWidget.transform.localScale = Vector3.one;
		
		Callback();
		ResetFields();
		
		NotifyVisibilityChange(m_isVisible);
	}
	
	void DismissWithAnimation()
	{
		CIGameManager.Instance().animateCloseDialog(m_dialogWidget,iTween.Hash("oncomplete","Dismiss","oncompletetarget",this.gameObject));
	}
	
	/// <summary>
	/// Uses realtimeSinceStartup, so the wait is not affected by Time.timeScale.
	/// </summary>
	IEnumerator AnimateDismiss(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
			yield return null;
	}

	/// <summary>
	/// The background keeps its current sprite when no provider or provider sprite is found.
	/// </summary>
	void UpdateBackground()
	{
		AlertBackgroundSpriteProvider provider = GetAlertBackgroundProvider();
		if (provider != null)
		{
			UISprite sprite = provider.GetBackgroundSprite();
			if (null != sprite)
			{
				m_dialogBackground.spriteName = sprite.spriteName;
			}
		}
	}
	
	/// <summary>
	/// The price goes through decimal and an int cast, which truncates: "12.9" becomes 12. With
	/// cost 50 and balance 30, the message gets "20" in slot {0} and the usage label text in {1}. A
	/// missing balance counts as 0, and an empty message is written when the player can afford the
	/// item.
	/// </summary>
	void UpdatePurchaseButton()
	{
		m_purchaseButton.gameObject.SetActive(true);
		
		int cost = 0;
		
		if (m_productType == VCPProductType.kVCPProductPowerup)
		{
			cost = (int)System.Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamVirtualPrice));
		}
		else
		{
			cost = (int)System.Convert.ToDecimal(PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamVirtualPrice));
		}
		
		m_purchaseButtonLabel.text = cost.ToString();
		
		int cashBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance",0);
		
		if (cashBalance < cost)
		{
			string message = L.Instance().Get("bolts_to_buy");
			message = string.Format(message, (cost - cashBalance).ToString(), m_usageLabel.text);
			mBoltMessage.GetComponent<UILabel>().text = message;
		}
		else
		{
			mBoltMessage.GetComponent<UILabel>().text = string.Empty;
		}
	}
	
	/// <summary>
	/// On success, the bolt animation gets CloseAction as its completion and the continue button is
	/// hidden. For paywalls, pending friend requests are removed only when the social session is
	/// valid. On failure, the store opens and the purchase button returns. Both paths stop the
	/// indicator and clear m_isUserPurchasing.
	/// </summary>
	void BuyHandler (bool buyStatus)
	{
		m_statusLabel.gameObject.SetActive(true);
		m_purchaseButton.gameObject.SetActive(false);
		
		// Show Bolts increment animation
		if (buyStatus)
		{	
			gameObject.GetComponent<boltAnimationOnPurchase>().animateBoltCount(CloseAction);
			m_statusLabel.text = L.Instance().Get("purchase_success");
			
			// clear payrequests
			if (m_productType == VCPProductType.kVCPProductPaywall)
			{
				if (FacebookInterface.SharedInstance().isSessionValid())
				{
					ServerInterface.SharedInstance().RemovePayWallRequests(FacebookInterface.SharedInstance().getInstalledFriendsIds(), null, true);
				}
			}
			
			mContinueButton.SetActive(false);
			LogPurchaseWithBoltsEvent();
		}
		else
		{
			VCStoreController.SharedInstance().Show();
			m_purchaseButton.gameObject.SetActive(true);
			m_statusLabel.gameObject.SetActive(false);
		}
			
		m_activityIndicator.StopAnimating();
		m_isUserPurchasing = false;
	}
	
	/// <summary>
	/// Caches the first AlertBackgroundSpriteProvider found on the main UI camera. While none
	/// exists, every call repeats the component scan.
	/// </summary>
	AlertBackgroundSpriteProvider GetAlertBackgroundProvider()
	{
		if (m_alertBackgroundProvider == null)
		{
			foreach (MonoBehaviour compo in UICamera.mainCamera.gameObject.GetComponents<MonoBehaviour>())
			{
				if (compo is AlertBackgroundSpriteProvider)
				{
					m_alertBackgroundProvider = compo as AlertBackgroundSpriteProvider;
					break;
				}
			}
		}
		return m_alertBackgroundProvider;
	}
	
	void Callback()
	{
		if (m_callback != null)
			m_callback();
	}
	
	/// <summary>
	/// Dismiss activates mPaywallLoader and this method deactivates it again after the delay.
	/// </summary>
	void ResetFields()
	{
		m_callback = null;
		
		m_usageLabel.gameObject.SetActive(false);
		m_statusLabel.gameObject.SetActive(false);
		mContinueButton.SetActive(false);
		
		mPaywallLoader.SetActive(false);
	}
	
	void AnimateShow()
	{
		CIGameManager.Instance().animateDialog(m_dialogWidget,iTween.Hash("x",0.3,"time",0.8));
	}


	/// <summary>
	/// The usage count comes from a string value. Convert.ToInt32 yields 0 for null and throws on
	/// non-numeric text. The badge shows only for a positive count on a non-save-me powerup, but
	/// the count label is written either way.
	/// </summary>
	void UpdateLabelsForPowerup()
	{
		m_titleLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("purchase_booster");
		PowerupManager db = PowerupManager.SharedInstance();
		
		string productName = db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		m_usageLabel.text = productName;
		m_usageLabel.gameObject.SetActive(true);
		
		mCount = System.Convert.ToInt32(db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamUsage) as string);
		if (mCount > 0 && (db.GetPowerupTypeFromID(m_productId) != PowerupType.kPowerupTypeSaveMe))
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		else
		{
			mBadge.SetActive(false);
			
			m_countLabel.text = mCount.ToString();
		}
		
		string format = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("purchase_continue_playing");
		// The product name fills slot {0}. Text from GetDescription replaces this text whenever it
		// is non-empty.
		string descriptionText = string.Format(format, productName);
		
		string descriptionTextWhenNoEnergyIsPresent = GetDescription();
		
		if(string.IsNullOrEmpty(descriptionTextWhenNoEnergyIsPresent))
        {
			m_descriptionLabel.text = descriptionText;
		}
        else
        {
			m_descriptionLabel.text = descriptionTextWhenNoEnergyIsPresent;
		}
		
	}
	/// <summary>
	/// Same flow as UpdateLabelsForPowerup, but the badge is always hidden and the format gets no
	/// arguments.
	/// </summary>
	void UpdateLabelsForLifePowerup()
	{
		m_titleLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("lives_booster");
		PowerupManager db = PowerupManager.SharedInstance();
		
		string productName = db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		m_usageLabel.text = productName;
		m_usageLabel.gameObject.SetActive(true);
		
		mCount = 0;
		if (mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		else
		{
			mBadge.SetActive(false);
			
		}
		string descriptionText = string.Format(Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("purchase_lives"), new object[]{});
		string descriptionTextWhenNoEnergyIsPresent = GetDescription();
		
		if(string.IsNullOrEmpty(descriptionTextWhenNoEnergyIsPresent))
        {
			m_descriptionLabel.text = descriptionText;
		}
        else
        {
			m_descriptionLabel.text = descriptionTextWhenNoEnergyIsPresent;
		}
		
	}
	
	
	/// <summary>
	/// Waits m_closeTime real seconds, then calls CloseAction, which still ignores the call while
	/// hidden or purchasing.
	/// </summary>
	IEnumerator CloseAfterDelay()
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + m_closeTime)
			yield return null;
		
		CloseAction();
	}
	
	void NotifyVisibilityChange (bool isVisible)
	{
		if (VCPDialogVisibilityChanged != null)
		{
			VCPDialogVisibilityChanged(isVisible);
		}
	}
	
	/// <summary>
	/// Reacts only when the store closes. The product check uses the unprefixed identifier, not
	/// GetProductIdentifier's prefixed form. If the product can be bought, the purchase is retried;
	/// otherwise the failure text is shown.
	/// </summary>
	void OnVCStoreVisibilityChanged (bool isVisible)
	{
		if (isVisible == false) {
			// check product is present
			
			string productIdentifier = null;
			if (m_productType == VCPProductType.kVCPProductPowerup)
			{
				// fetch product identifier
				PowerupManager db = PowerupManager.SharedInstance();
				productIdentifier = db.GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
			}
			else
			{
				PaywallManager db = PaywallManager.SharedInstance();
				productIdentifier = db.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;
			}
			
			bool isProductPresent = VCPInterface.SharedInstance().CanPurchaseProduct(productIdentifier, 1);
			if (isProductPresent == true)
			{
				PurchaseAction();
			}
			else
			{
				m_statusLabel.text = Zalretra.LocalizationManager.CILocalizationManager.Instance().Get("purchase_failed");
			}
		}
	}
	
	#endregion

	#region Flurry
	/// <summary>
	/// Logs two events that share one cleared dictionary. The first maps "Level 007" (for level 7,
	/// format "000") to the lower-cased product value, and the second uses the same pair with key
	/// and value swapped.
	/// </summary>
	void LogPurchaseWithBoltsEvent()
	{
		// purchasing with bolts
		FlurryInterface flurry = FlurryInterface.SharedInstance();
		int level = CIGamePlayer.Instance().mCurrentLevel;
		
		// add level param
		Dictionary<string, string> flurryParams = flurry.FlurryDict;
		flurryParams.Clear();
		string levelString = @"Level "+level.ToString("000");
		
		string value = string.Empty;
		
		if (m_productType == VCPProductType.kVCPProductPowerup)
		{
			value = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		}
		else
		{
			value = PaywallManager.SharedInstance().GetFlurryParameterForPaywall((PaywallType)m_productId);
		}
		
		// Throws if the looked-up name or paywall parameter is null.
		value = value.ToLower();
		
		flurryParams.Add(levelString, value);
		
		flurry.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter,
																				FlurryEvent.kFEPurchaseWithBolts,
																				level,
																				false);
		
		flurryParams.Clear();
		flurryParams.Add(value, levelString);
		
		flurry.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter,
		                                                      FlurryEvent.kFEN_Booster_with_Bolts,
		                                                      level,
		                                                      false);
	}
	#endregion
}
