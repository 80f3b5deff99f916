/*
 * Runs a modal purchase dialog for one powerup or paywall item. The caller picks the item with
 * SetPowerupId or SetPaywallId, which fill the labels and image and start an asynchronous price
 * lookup, and then calls Show, which displays the dialog and stores an optional callback.
 * GotPriceStringHandler swaps the spinner for a priced purchase button or a connection-failure
 * message. PurchaseAction sends the buy to the matching manager, and BuyHandler shows the result.
 * CloseAction plays a close animation whose completion runs Dismiss, which hides the widgets,
 * fires the callback, resets fields and raises the visibility event, while m_isUserPurchasing
 * blocks repeat purchases and closing during a pending buy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.LocalizationManager;
using Zalretra.GamePlayer;
using Zalretra.GameManager;
using Zalretra.GameEngine;

public class IAPDialog : MonoBehaviour
{
	public UILabel      	m_countLabel;
	public GameObject		mBadge;
	public UILabel			m_titleLabel;
	public UILabel			m_usageLabel;
	public UILabel			m_descriptionLabel;
	public UILabel			m_statusLabel;
	public GameObject		mContinueButton;
	public UIButton			m_purchaseButton;
	public UILabel			m_purchaseButtonLabel;
	public UISprite			m_image;
	public ActivityIndicator m_activityIndicator;
	public GameObject		m_dialogWidget;
	public UISprite			m_dialogBackground;
	public float			m_closeTime = 2.0f;
	
	/// <summary>
	/// Holds whichever IAPDialog ran Awake last; SharedInstance returns null until some instance
	/// has woken.
	/// </summary>
	private static IAPDialog	s_globalRef = null;
		
	private AlertBackgroundSpriteProvider m_alertBackgroundProvider;

	// Visibility state tracking
	public bool	m_isVisible = false;

	// Internal members
	private int				mCount = 0;
	/// <summary>
	/// Holds a powerup id or a paywall id (cast to PaywallType when used); m_productType tells
	/// which one it is.
	/// </summary>
	private int				m_productId;
	/// <summary>
	/// Set by PurchaseAction and cleared by BuyHandler and Show; while it is true, PurchaseAction
	/// returns early and CloseAction leaves the dialog open.
	/// </summary>
	private bool			m_isUserPurchasing = false;
	private IAPDialogDelegate 	m_callback;
	private IAPProductType	m_productType;

	public delegate void OnIAPDialogVisibilityChanged(bool isVisible);
	/// <summary>
	/// Raised with true from Show, and from Dismiss with whatever m_isVisible holds at that moment.
	/// </summary>
	public static event OnIAPDialogVisibilityChanged IAPDialogVisibilityChanged;
	
	void Awake()
	{		
		s_globalRef = this;
	}
	
	public static IAPDialog SharedInstance()
	{
		return s_globalRef;
	}
	
	public void SetPowerupId(int id)
	{
		m_productId = id;
		m_productType = IAPProductType.kIAPProductPowerup;
		
		PowerupManager mgr = PowerupManager.SharedInstance();
		
		// Id 204 takes the lives wording; every other powerup id takes the general booster
		// wording.
		if(m_productId == 204)
		{
			UpdateLabelsForLifePowerup();
		}
		else
		{
			UpdateLabelsForPowerup();

		}
		
		// The usage value arrives as a string; Convert.ToInt32 turns a null string into 0 and
		// throws FormatException on non-numeric text.
		mCount = System.Convert.ToInt32(PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamUsage) as string);	
		
		if(mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
			
		string image = mgr.GetPowerupValue(m_productId, PowerupParam.kPowerupParamImage) as string;
		// The sprite name is the image value plus a suffix, so an image value of "shield" gives
		// "shield_normal".
		string imageName = image + "_normal";
		m_image.spriteName = imageName;


		// The spinner keeps running until GotPriceStringHandler stops it when the price reply
		// arrives.
		m_activityIndicator.StartAnimating();
		// Get the actual price from itunes
		string productIdentifier = GetProductIdentifier();
		IAPInterface.SharedInstance().GetPriceForProduct(productIdentifier, GotPriceStringHandler );
	}
	
	public void SetPaywallId(int id)
	{
		m_productId = id;
		m_productType = IAPProductType.kIAPProductPaywall;
		
		PaywallManager mgr = PaywallManager.SharedInstance();
		
		m_titleLabel.text = CILocalizationManager.Instance().Get("unlock_text");
		m_titleLabel.gameObject.SetActive(true);
		// A paywall shows no count, so mCount is forced to 0 and the branch below always hides the
		// badge.
		mCount = 0;

		if(mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		else
		{
			mBadge.SetActive(false);
		}
		
		string image = mgr.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamImage) as string;
		string imageName = image + "_normal";
		m_image.spriteName = imageName;

        m_descriptionLabel.text = CILocalizationManager.Instance().Get("purchase_instant_access");
		m_activityIndicator.StartAnimating();
		// Get the actual price from itunes
		string productIdentifier = GetProductIdentifier();
		IAPInterface.SharedInstance().GetPriceForProduct(productIdentifier, GotPriceStringHandler );

		
	}
	
	/// <summary>
	/// PurchaseAction relies on the product chosen earlier by SetPowerupId or SetPaywallId, so one
	/// of them should run before this. The callback stored here fires once in Dismiss and is then
	/// cleared by ResetFields.
	/// </summary>
	public void Show(IAPDialogDelegate callback = null)
	{
		m_callback = callback;
		
		UpdateBackground();
		m_dialogBackground.gameObject.SetActive (true);
		m_dialogWidget.SetActive(true);
		m_dialogWidget.GetComponent<UIWidget>().alpha = 1;
		m_isVisible = true;
		// Each showing starts with purchasing allowed.
		m_isUserPurchasing = false;
		
		AnimateShow();
	    NotifyVisibilityChange (m_isVisible);
	}
	
	public void PurchaseAction()
	{		
		// Extra taps while a purchase is pending are ignored until BuyHandler clears the flag.
		if(m_isUserPurchasing){
			return;
		}
		
		// Catch multiple purchase clicks		
		m_isUserPurchasing = true;
		m_activityIndicator.StartAnimating();
		
		
		// Execute the actual purchase
		if(m_productType == IAPProductType.kIAPProductPowerup)
		{
			// Powerups are bought one at a time, and both managers report back through BuyHandler.
			PowerupManager.SharedInstance().BuyPowerup(m_productId, 1, BuyHandler);
		}
		else
		{
			PaywallManager.SharedInstance().BuyPaywall((PaywallType)m_productId, BuyHandler);
		}
	}
	
	public void CloseAction()
	{
		// Does nothing when the dialog is already hidden; during a purchase it also keeps
		// m_isVisible true.
		if(!m_isVisible)
			return;
		
		if(!m_isUserPurchasing)
		{
			DismissWithAnimation();
			// Dismiss reports m_isVisible to listeners, so the flag has to be false by the time
			// the close animation completes.
			m_isVisible = false;
		}
	}
	
	private string GetProductIdentifier()
	{
		string storeId = null;
		if(m_productType == IAPProductType.kIAPProductPowerup)
		{
			storeId = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
		}
		else
		{
			storeId = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;				
		}
		
	    // Joins a fixed reverse-domain prefix with the manager's product id; a null id leaves only
	    // the prefix, because string concatenation treats null as empty.
	    return "com.garvitra.zalretra." + storeId;
	}
	
	/// <summary>
	/// iTween calls this by its name through the "oncomplete" string, so renaming it stops the
	/// dialog from closing.
	/// </summary>
	private void Dismiss()
	{
		
		CIGamePlayer.Instance().setAnimating (false);
		
			m_dialogWidget.SetActive(false);
            m_dialogBackground.gameObject.SetActive(false);
		    m_titleLabel.gameObject.SetActive(false);
	    	// The callback has to run before ResetFields, because that method sets m_callback to
	    	// null.
	    	Callback();
		    ResetFields();
            NotifyVisibilityChange (m_isVisible);
	}
	
	private void DismissWithAnimation()
	{
		// When the close animation ends, iTween sends the "Dismiss" message to this gameObject.
		CIGameManager.Instance ().animateCloseDialog (m_dialogWidget,iTween.Hash("oncomplete","Dismiss",
																				 "oncompletetarget",gameObject));
	}
	
	IEnumerator AnimateDismiss(float time)
	{
		// realtimeSinceStartup ignores Time.timeScale, so the wait still runs out while the game
		// is paused.
		var start = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
		
		Dismiss();
	}
	
	private void UpdateBackground()
	{
		// Check to see if we can find an alert background sprite provider => ex:PauseMenu
		AlertBackgroundSpriteProvider provider = GetAlertBackgroundProvider();
		// When no provider or sprite is found, the background keeps its current sprite.
		if(provider != null)
		{
			UISprite alertBG = provider.GetBackgroundSprite();
			if(null != alertBG)
			{
				m_dialogBackground.spriteName = alertBG.spriteName;
			}
		}
	}

	void GotPriceStringHandler(string priceString)
	{
		// A null price means the lookup failed: the status shows a connection failure and the
		// purchase button stays hidden. On success, the continue button is hidden and the button
		// shows the price text.
		if(priceString != null)
		{
		    m_statusLabel.gameObject.SetActive(false);
            mContinueButton.SetActive (false);
            m_purchaseButton.gameObject.SetActive(true);
			m_purchaseButtonLabel.text = priceString;
		}
		else
		{
		    m_statusLabel.gameObject.SetActive(true);
		    m_statusLabel.text =  CILocalizationManager.Instance().Get("connection_failed");
		    m_purchaseButton.gameObject.SetActive(false);
		}
		
		m_activityIndicator.StopAnimating();
	}

	/// <summary>
	/// Scans boosters, then savemes, then stratergizers for entries whose id equals m_productId,
	/// and looks up the text under product_id plus "_description". Each match overwrites the last,
	/// so an id found in both boosters and stratergizers gets the stratergizers text. Returns an
	/// empty string when nothing matches.
	/// </summary>
	string GetDescription()
	{
		string description = string.Empty;

		var powerUpDetails = CIGameEngine.Instance().mPowerUpDetails;
		var stratergizers  = powerUpDetails["stratergizers"] as List<object>;
		var boosters  = powerUpDetails["boosters"] as List<object>;
		var saveMes = powerUpDetails["savemes"] as List<object>;
		
		
		for(int i = 0; i < boosters.Count; i++ )
		{
			var booster = boosters[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(booster["id"]);
			
			if(id== m_productId)
			{
				string product_id = booster["product_id"] as string;
				description = CILocalizationManager.Instance().Get(product_id + "_description");
			}
		}
		
		for(int i = 0; i < saveMes.Count; i++ )
		{
			var saveMe = saveMes[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(saveMe["id"]);
			
			if(id== m_productId)
			{
				string product_id = saveMe["product_id"] as string;
				description = CILocalizationManager.Instance().Get(product_id + "_description");
			}
		}


		for(int i = 0; i < stratergizers.Count; i++ )
		{
			var strat = stratergizers[i] as Dictionary<string, object>;
			int id = System.Convert.ToInt32(strat["id"]);
			
			if(id == m_productId)
			{
				string product_id = strat["product_id"] as string;
				description = CILocalizationManager.Instance().Get(product_id + "_description");
			}
		}
	
		
		
		return description;
	}
	void BuyHandler(bool buyStatus)
	{
        // Either outcome replaces the purchase button with the status label; the continue button
        // appears only after a successful buy.
        m_statusLabel.gameObject.SetActive(true);
        m_purchaseButton.gameObject.SetActive(false);
		if(buyStatus)
		{
		    m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_success");
		    mContinueButton.SetActive (true);
		}
		else
		{
		    m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_failed");
		}
		
		m_activityIndicator.StopAnimating();
		// Clearing the flag lets CloseAction and PurchaseAction work again.
		m_isUserPurchasing = false;
	}
	
	private AlertBackgroundSpriteProvider GetAlertBackgroundProvider()
	{				
		// The provider is cached after the first successful search; if none is found, every call
		// searches again.
		if(m_alertBackgroundProvider == null)
		{
			// Get the first MonoBehavior that implements the AlertBackgroundSpriteProvider interface
			MonoBehaviour[] components = UICamera.mainCamera.gameObject.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour component in components)
			{
				if(component is AlertBackgroundSpriteProvider)
				{
					m_alertBackgroundProvider = component as AlertBackgroundSpriteProvider;	
					break;
				}
			}	
		}
		
		return m_alertBackgroundProvider;
	}


	private void Callback()
	{
		if(m_callback!= null)
		{
			m_callback();
		}
	}
	
	private void ResetFields()
	{
		m_callback 		  =  null;
        m_usageLabel.gameObject.SetActive(false);
		m_statusLabel.gameObject.SetActive(false);
        mContinueButton.SetActive(false);
		CIScreenshotGrab.SharedInstance ().revertBlurBackgroundDepth ();
	}
	
	private void AnimateShow()
	{
        CIGameManager.Instance().animateDialog(m_dialogWidget,iTween.Hash("x", 0.3,
                                                                          "y", 0.3,
                                                                          "time", 0.8));
	}
	private void UpdateLabelsForPowerup()
	{
        m_titleLabel.text = CILocalizationManager.Instance().Get("purchase_booster");		
		string usage = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		mCount = System.Convert.ToInt32(PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamUsage) as string);	
		
		if(mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		
		m_usageLabel.text = usage;
		m_usageLabel.gameObject.SetActive(true);
		
        string str1 = CILocalizationManager.Instance().Get("purchase_continue_playing");		
		// The localized text's {0} placeholder takes the powerup name; for example "Keep playing
		// with {0}" becomes "Keep playing with Shield".
		string usageDescription = string.Format(str1,usage);	
			
		string description = GetDescription();
		
		// The catalogue description takes priority, and the generic usage text is used only when
		// GetDescription finds nothing.
		if(string.IsNullOrEmpty(description))
		{
			m_descriptionLabel.text = usageDescription;
		}
		else
		{
			m_descriptionLabel.text = description; 
		}
		
	}
	
	private void UpdateLabelsForLifePowerup()
	{
        m_titleLabel.text = CILocalizationManager.Instance().Get("lives_booster");		
		string usage = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		mCount = System.Convert.ToInt32(PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamUsage) as string);	
		
		if(mCount > 0)
		{
			mBadge.SetActive(true);
			m_countLabel.text = mCount.ToString();
		}
		
		m_usageLabel.text = usage;
		m_usageLabel.gameObject.SetActive(true);
		
		string eachDescription = string.Format(CILocalizationManager.Instance().Get("purchase_lives"));
		
		string description = GetDescription();
		
		// As in the general case, the lives wording is a fallback used only when the catalogue has
		// no description for this id.
		if(string.IsNullOrEmpty(description))
		{
			m_descriptionLabel.text = eachDescription;
		}
		else
		{
			m_descriptionLabel.text = description; 
		}
		
	}
	
	private IEnumerator CloseAfterDelay()
	{
		float start = Time.realtimeSinceStartup;
		// Waits m_closeTime real seconds (2 by default) before closing; CloseAction still refuses
		// to close while a purchase is pending.
		while(Time.realtimeSinceStartup < start + m_closeTime)
		{
			yield return null;
		}
		
		CloseAction();	
	}

	private void NotifyVisibilityChange(bool isVisible)
	{
		// The event is null while it has no subscribers, so calling it without this check would
		// throw.
		if(IAPDialogVisibilityChanged != null)
		{
			IAPDialogVisibilityChanged(isVisible);	
		}
	}


}
