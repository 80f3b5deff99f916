/*
 * Drives a modal combo-pack offer dialog that sells either a booster or a bolt pack to the player,
 * paid with real money (IAP) or with the in-game virtual currency (VCP), depending on the A/B test
 * type. Callers pick a location with setOfferLocation, find a booster the player has run out of
 * with unAvailableGameBoosterId, check eligibility with isRetentionOffer or getOfferRemainingTime,
 * and configure the product with SetPowerupId or SetPaywallId before Show. Every lookup reads the
 * first combo offer that GameConfigManager returns for the stored location. Prices arrive through
 * IAPInterface callbacks that fill the labels, and purchase results come back through
 * BuyHandlerIAP or BuyHandlerVCP. Closing runs an iTween animation whose completion calls Dismiss,
 * which then invokes the caller's delegate and resets the fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zalretra;
using Zalretra.GamePlayer;
using Zalretra.GameEngine;
using Zalretra.GameManager;
using Zalretra.LocalizationManager;

/// <summary>
/// Values 0 to 3 are visited in order by isRetentionOffer, which casts its loop index to this enum,
/// so reordering these members changes which locations are checked; kOfferLocationReward is never
/// reached by that loop.
/// </summary>
public enum OfferLocation { kOfferLocationGameScreen = 0, kOfferLocationLevelIntro = 1, kOfferLocationLevelFail = 2, kOfferLocationLevelMap = 3, kOfferLocationReward = 4 }

/**
 * Booster Offer IAP Dialog is a dialog which gets shown when the user has finished all his boosters, so instead
 * of the standard popup the user is presented with a graphics presentation
 */ 
public class BoosterOfferIAPDialog : MonoBehaviour
{
    /// <summary>
    /// Raised by NotifyVisibilityChange with true from Show and with the current m_isVisible
    /// (already false after CloseAction) from Dismiss.
    /// </summary>
    public static event comboOffferDialogVisibilityChanged ComboOfferDialogVisibilityChanged;
	// minimum time to present the dialog before auto closing it.
	public float m_closeTime = 2.0f;
    public UILabel m_countLabel;
    public UILabel m_titleLabel;
    public UILabel m_usageLabel;
    public UILabel m_descriptionLabel;
    public UILabel m_statusLabel;
    public GameObject mContinueButton;
    public UIButton m_purchaseButton;
    public UILabel m_purchaseButtonLabel;
    public UISprite m_image;
    public ActivityIndicator m_activityIndicator;

    public GameObject m_dialogWidget;
    public UISprite m_dialogBackground;
    public GameObject mTime;
    /// <summary>
    /// Cached by GetAlertBackgroundProvider after its first successful search of the UI camera's
    /// components.
    /// </summary>
    private AlertBackgroundSpriteProvider m_alertBackgroundProvider;
    /// <summary>
    /// Gates Update's timer refresh and CloseAction; set in Show and cleared in CloseAction before
    /// the close animation finishes.
    /// </summary>
    private bool m_isVisible;
    public GameObject mComboPackButton;
    public GameObject mBadge1;
    public GameObject mBadge2;
    public GameObject mBadge3;
    public GameObject mBoltMessage;
    /// <summary>
    /// Only getOfferRemainingTime changes this, lowering it to 2 once less than an hour remains; no
    /// code in the class sets it back to 5.
    /// </summary>
    private float mFlipTime = 5.0f;
	
    // booster id to be presented to the user.
    private int mOfferedBoosterId;
    // Booster Count
    private int mCount;

    // The location from where this dialog is opened
    private OfferLocation mOfferLocation;

	// stores the current product identifier
	private int m_productId;

	// flag signaling a purchase is running
	private bool m_isUserPurchasing;

	// external notification dialog
	private IAPDialogDelegate m_callback;
	
	// flag indicating the product type
	private VCPProductType m_productTypeVCP;
    private IAPProductType m_productTypeIAP;

    //Offers
    public UILabel mActualPriceLabel;
    public UILabel mDiscountedPriceLabel;
    public bool mShow;
    //Bolts

    public GameObject mBolts1;
    public GameObject mBolts2;

	/// <summary>
	/// Audience segment read from the offer's "user_type" entry in setImage; getOfferSegment turns
	/// it into a stats suffix.
	/// </summary>
	private int mOfferSegment;

    /*
     * Reference to the sole instance.
     */
    private static BoosterOfferIAPDialog s_globalRef = null;

	/**
	 * Initializes the shared instance
	 */	
	void Awake()
	{
        // Whichever instance wakes last becomes the shared one, including an instance that
        // SharedInstance creates with AddComponent.
        s_globalRef = this;
	}
    /// <summary>
    /// Clearing both cached prices makes getActualPrice and getDiscountedPrice query IAPInterface
    /// again for the new location's offer instead of returning a price from the previous one.
    /// </summary>
    public void setOfferLocation(OfferLocation location)
    {
        mActualPrice = string.Empty;
        mDiscountedPrice = string.Empty;
        mOfferLocation = location;

    }

    /// <summary>
    /// Starts at 5; it drops to 2 after getOfferRemainingTime has formatted a time under one hour.
    /// </summary>
    public float getFlipTimeForLabel()
    {
        return mFlipTime;
    }
    /// <summary>
    /// Picks the badge background by the digit count of value, and the count label is hidden for 0,
    /// negative values and exactly 1. Example: 250 divides to 25, 2, 0, so it has 3 digits and
    /// mBadge3 shows at normal width; 1500 has 4 digits, so mBadge3 is stretched 1.5 times
    /// horizontally.
    /// </summary>
    void UpdateNumberLabel(int value)
    {
        m_usageLabel.gameObject.SetActive(true);


        if (value > 0)
        {
            // A single use gets no count badge at all, so only the usage label is visible.
            if (value == 1)
            {
                m_countLabel.gameObject.SetActive(false);
                mBadge1.SetActive(false);
                mBadge2.SetActive(false);
                mBadge3.SetActive(false);
            }
            else
            {
                m_countLabel.gameObject.SetActive(true);
                // The digit count comes from repeated integer division by 10; value is positive
                // here, so the loop ends with at least 1.
                int digitCount = 0;
                int iValue = value;
                while (iValue != 0)
                {
                    iValue /= 10;
                    digitCount++;
                }

                switch (digitCount)
                {
                    case 1:
                        mBadge1.SetActive(true);
                        mBadge2.SetActive(false);
                        mBadge3.SetActive(false);
                        break;

                    case 2:
                        mBadge1.SetActive(false);                    
                        mBadge2.SetActive(true);
                        mBadge3.SetActive(false);
                        break;
                    
                    case 3:
                        mBadge1.SetActive(false);
                        mBadge2.SetActive(false);
                        // The scale is reset explicitly because the 4-digit case stretches the
                        // same badge, and that stretch would otherwise persist.
                        mBadge3.transform.localScale = new Vector3(1f, 1f, 1);
                        mBadge3.SetActive(true);
                        break;
                    case 4:
                        mBadge1.SetActive(false);
                        mBadge2.SetActive(false);
                        mBadge3.transform.localScale = new Vector3(1.5f, 1f, 1);
                        mBadge3.SetActive(true);
                        break;
                    // Five or more digits fall back to the small single-digit badge.
                    default:
                        mBadge1.SetActive(true);
                        mBadge2.SetActive(false);
                        mBadge3.SetActive(false);
                        break;
                }
            }
        }
        else
        {
            m_countLabel.gameObject.SetActive(false);
            mBadge1.SetActive(false);
            mBadge2.SetActive(false);
            mBadge3.SetActive(false);
        }
        // The text is written even when the label is hidden, so it always holds the last value
        // passed in.
        m_countLabel.text = value.ToString();
    }
    public OfferLocation getOfferLocation()
    {
        return mOfferLocation;
    }
    public int getOfferedBoosterId()
    {
        return mOfferedBoosterId;
    }
    public int getOfferID()
    {
        return m_productId;
    }
    /*
	 * Gets the reference to the shared instance.
	 */
    public static BoosterOfferIAPDialog SharedInstance()
	{
		// Lazily creates a bare GameObject under the interface utility parent when no instance has
		// woken yet. A component added this way has none of its public UI references assigned, so
		// the dialog's methods that touch labels or widgets need the scene-configured instance.
		if (s_globalRef == null) 
		{
			GameObject interfaceUtilityGameObject = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject gameObject = new GameObject("BoosterIAPDialogue");
			gameObject.transform.parent = interfaceUtilityGameObject.transform;
			s_globalRef = gameObject.AddComponent<BoosterOfferIAPDialog> ();
		}
		return s_globalRef;
	}
    
    public int getUsageCount()
    {
        
        // Returns 0 when no combo offer exists at the stored location. Otherwise it reads the
        // "usage" value of the first benefit of the offer's pack.
        int count = 0;
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos.Count > 0)
        {
            Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
            // Config numbers may arrive as any numeric or string type, so Convert.ToDecimal
            // normalises them before the int cast truncates.
            int pack_id = (int)Convert.ToDecimal(innerDict["pack_id"]);
            List<object> benifitList = GameConfigManager.SharedInstance().GetComboPackBenifit(pack_id);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)benifitList[0];
            count = Convert.ToInt32(dictionary["usage"]);
        }
        return count;
    }

    /// <summary>
    /// Stores in mOfferedBoosterId and returns a booster from the current level's config that the
    /// player has none of. On the level map nothing is looked up and the stored id is returned
    /// unchanged.
    /// </summary>
    public int unAvailableGameBoosterId()
    {
        
        List<object> listInGameBoosters = null;
        int intBoosterId = 0;
        Dictionary<string, object> dictionary = null;

        // Level-fail and reward locations also fall through the else branch without matching
        // either inner case, so they leave mOfferedBoosterId as it was.
        if (mOfferLocation == OfferLocation.kOfferLocationLevelMap)
        {
        }
        else
        {
            // Clamps the player's current level to at least 1 and writes the value back to
            // CIGamePlayer, so a level of 0 reads the "level_1" config.
            CIGamePlayer.Instance().mCurrentLevel = (CIGamePlayer.Instance().mCurrentLevel > 0) ? CIGamePlayer.Instance().mCurrentLevel : 1;
            dictionary = (Dictionary<string, object>)(CIGameEngine.Instance().mLevelDetails["level_" + CIGamePlayer.Instance().mCurrentLevel.ToString()]);
            if (mOfferLocation == OfferLocation.kOfferLocationGameScreen)
            {
                // Each booster with zero or negative stock overwrites mOfferedBoosterId, so the
                // last such booster in the list wins. Example: list [101, -102] with counts 3 and
                // 0 stores -102. The field is not cleared first, so when every booster still has
                // stock, the previous value carries over.
                listInGameBoosters = (List<object>)dictionary["in_game_boosters"];
                for (int i = 0; i < listInGameBoosters.Count; i++)
                {
                    intBoosterId = Convert.ToInt32(listInGameBoosters[i]);
                    // Stock is looked up by the absolute id, but the signed id from the config is
                    // the one stored.
                    int boosterCount = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(intBoosterId), PowerupParam.kPowerupParamValue));
                    if (boosterCount <= 0)
                    {
                        mOfferedBoosterId = intBoosterId;
                    }
                    else
                    {
                        intBoosterId = 0;
                    }
                }
            }
            else if (mOfferLocation == OfferLocation.kOfferLocationLevelIntro)
            {
                // Same selection as the in-game branch, but drawn from the level-intro booster
                // list.
                listInGameBoosters = (List<object>)dictionary["level_screen_boosters"];
                for (int i = 0; i < listInGameBoosters.Count; i++)
                {
                    intBoosterId = Convert.ToInt32(listInGameBoosters[i]);
                    int boosterCount = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(Mathf.Abs(intBoosterId), PowerupParam.kPowerupParamValue));
                    if (boosterCount <= 0)
                    {
                        mOfferedBoosterId = intBoosterId;
                    }
                    else
                    {
                        intBoosterId = 0;
                    }
                }
            }
        }
        return mOfferedBoosterId;
    }
	/// <summary>
	/// Only does work when an offer exists at the stored location. It shows mOfferedBoosterId's
	/// sprite and name, requests that booster's IAP price into the actual-price label, and records
	/// the audience segment. In non-IAP test types it then writes the virtual price into that same
	/// label.
	/// </summary>
	public void setImage(ABTestType ABTestType)
	{
		int boosterId = 0;
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos.Count > 0)
        {
            PowerupManager powerupManager = PowerupManager.SharedInstance();
            // The image comes from the booster picked by unAvailableGameBoosterId, not from
            // m_productId, so for SetPowerupId this overrides the sprite and usage text set just
            // before it.
            boosterId = mOfferedBoosterId;
            string sprite = powerupManager.GetPowerupValue(boosterId, PowerupParam.kPowerupParamImage) as string;
            string normalSprite = sprite + "_normal";
            m_image.spriteName = normalSprite;

            m_usageLabel.text = powerupManager.GetPowerupValue(boosterId, PowerupParam.kPowerupParamName) as string;
            // The identifier depends on m_productTypeIAP or m_productTypeVCP, so SetPowerupId or
            // SetPaywallId must have set those flags before this runs.
            string productId = GetProductIdentifier(ABTestType, boosterId);
            IAPInterface.SharedInstance().GetPriceForProduct(productId, new Action<string>(GotActualPriceStringHandler));
            Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
            mOfferSegment = 0;
            // A missing or non-numeric "user_type" leaves the segment at 0, which getOfferSegment
            // reports as "_all".
            try
            {
                mOfferSegment = (int)Convert.ToDecimal(innerDict["user_type"]);
            }
            catch
            {
                mOfferSegment = 0;
            }

        }

        // boosterId is still 0 here when no offer exists, so the virtual-price lookup then runs
        // for id 0.
        if (ABTestType != ABTestType.kABTestIAPOnly)
        {
            int usageIntVal = 0;
            if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
            {
                usageIntVal = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(boosterId, PowerupParam.kPowerupParamVirtualPrice));
            }
            else
            {
                // The booster id is cast to PaywallType when the VCP type flag says paywall.
                usageIntVal = (int)Convert.ToDecimal(PaywallManager.SharedInstance().GetPaywallValue((PaywallType)boosterId, PaywallParam.kPaywallParamVirtualPrice));
            }
            mActualPriceLabel.text = usageIntVal.ToString();
            mActualPriceLabel.gameObject.SetActive(true);
        }
	}

    public string getOfferSegment()
    {
        // Maps segment codes 1 to 10 to stats suffixes; 0 and any other code give "_all".
        string sigmentStat = "_all";
        switch (mOfferSegment)
        {
             case 1:
                sigmentStat = "_minnow";
                break;
            case 2:
                sigmentStat = "_dolphin";
                break;
            case 3:
                sigmentStat = "_whale";
                break;
            case 4:
                sigmentStat = "_no_spend_struggle";
                break;
            case 5:
                sigmentStat = "_no_spend_skilled";
                break;
            case 6:
                sigmentStat = "_inactive_1_day";
                break;
            case 7:
                sigmentStat = "_inactive_3_day";
                break;
            case 8:
                sigmentStat = "_inactive_7_day";
                break;
            case 9:
                sigmentStat = "_fb_login";
                break;
            case 10:
                sigmentStat = "_fb_no_login";
                break;
        }
        return sigmentStat;
    }
    public string getOfferLocationString()
    {
        // Game screen and reward both fall to the default "_inlvl" suffix.
        string offerLocationStat = "_inlvl";
        switch (mOfferLocation)
        {
            case OfferLocation.kOfferLocationLevelFail:
                offerLocationStat = "_lvlloss";
                break;
            case OfferLocation.kOfferLocationLevelIntro:
                offerLocationStat = "_lvlstrt";
                break;
            case OfferLocation.kOfferLocationLevelMap:
                offerLocationStat = "_lvlmap";
                break;
        }
        return offerLocationStat;
    }
    public void Update()
    {
        // Refreshes the countdown label every frame while visible. The detailed getter calls
        // CloseAction once the offer has run out, which clears m_isVisible and stops the refresh
        // unless a purchase is running.
        if (m_isVisible)
        {
            bool isValid = false;
            mTime.GetComponent<UILabel>().text = getOfferRemainingTimeDetailed(out isValid);
        }
    }
	/*
	 * Checks if the current retention offer is valid and ready to show. Should return false in the 
	 * following cases:
	 * 1) Offer has already expired.
	 * 2) Use has rejected the offer or hit the close button.
	 * 3) Currently no offer photo available at this location
	 * 4) No in-game/level-intro booster available to offer (not valid for bolts locaiton)
	 * 5) Offer is not enabled for player's level
	 */ 
	public bool isRetentionOffer()
	{
		// Checks the locations 0 to 3 in turn and returns true for the first one whose offer is
		// unexpired, is not a bolt offer under IAP-only, has a booster to offer (level map
		// excepted) and meets the level gate. Every failing path sets isValid to false or
		// continues, so reaching the end returns false.
		bool isValid = false;
        OfferLocation offerLocation = OfferLocation.kOfferLocationGameScreen;

        // The loop variable sets offerLocation, but the booster check below reads
        // mOfferedBoosterId, which was computed for mOfferLocation.
        for (int i = 0; i < 4; i++)
        {
            offerLocation = (OfferLocation)i;
            isValid = false;
            // validate the offer remaining time
            List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(offerLocation);
            if (comboPhotos != null)
            {
                if (comboPhotos.Count > 0)
                {
                    Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                    string offerId = innerDict["offer_id"] as string;
                    // The player's progress must hold an "offer_packs" entry keyed by the offer
                    // id; the indexer throws when the key is missing.
                    Dictionary<string, object> retentionPackDictionary = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
                    Dictionary<string, object> retentionOffer = retentionPackDictionary[offerId] as Dictionary<string, object>;
                    // The stored "time" is a DateTime tick count kept as a string, and it is
                    // parsed through decimal to keep all of its digits.
                    long initialTime = (long)Convert.ToDecimal(retentionOffer["time"] as string);
                    // Ticks are 100 ns units. Example: an offer started 10 minutes ago gives a
                    // difference of 6,000,000,000 ticks, which is 600 seconds; with a "duration"
                    // of 3600, 3000 seconds remain and the offer is valid.
                    int diffInSeconds = (int)(new TimeSpan(DateTime.Now.Ticks - initialTime)).TotalSeconds;
                    int totalInSeconds = (int)Convert.ToDecimal(innerDict["duration"]);
                    if (totalInSeconds - diffInSeconds > 0)
                    {
                        isValid = true;
                    }
                }
            }
            if (!isValid)
            {
                continue;
            }

            // check the resources we can offer (booster, not for offer over bolts!)
            ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();

            // continue checks - special handling if offer is over bolts
            if (ABTestType == ABTestType.kABTestIAPOnly && isBoltOffer(offerLocation))
            {
                // Under IAP-only, a bolt offer at the level map is never shown, since the bolt
                // offer is only meaningful with virtual currency.
                isValid = false;
            }
            else
            {

                // The level map sells bolts rather than a booster, so it is the one location
                // exempt from needing an out-of-stock booster.
                if ((mOfferedBoosterId == 0) && (offerLocation != OfferLocation.kOfferLocationLevelMap))
                {
                    isValid = false;
                }
                else
                {
                    // depending on the player level
                    int offerLevel = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["offer_start_level"]);
                    int completedLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
                    // The offer is gated on levels completed against the game setting
                    // "offer_start_level".
                    if (completedLevel < offerLevel)
                    {
                        isValid = false;
                    }
                    else if (isValid)
                    {
                        // Returns on the first location that passes every check.
                        return true;
                    }
                }
            }
        }
		return isValid;
	}
	
	/*
	 * Checks if the current retention offer is valid and ready to show. Should return false in the 
	 * following cases:
	 * 1) Offer has already expired.
	 * 2) Use has rejected the offer or hit the close button.
	 * 3) Currently no offer photo available at this location
	 * 4) No in-game/level-intro booster available to offer (not valid for bolts locaiton)
	 * 5) Offer is not enabled for player's level
	 * Also give the string for time remaining
	 */ 
	public string getOfferRemainingTime(ref bool outIsValid)
	{
		// Works on mOfferLocation only and returns a coarse remaining-time string, with validity
		// reported through outIsValid. It has side effects: it closes a visible dialog when the
		// offer has expired, lowers mFlipTime under an hour, and for a valid offer it sets
		// m_productId to the pack id and refreshes the cached prices.
		string outOfferRemainingTime = string.Empty;
		
		// Starts false, and each later check can only lower it, with one exception: the
		// unexpired-offer branch is the only place that sets it true.
		outIsValid = false;
		int combo_id = 0;
		// validate the offer remaining time
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos != null)
        {
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                string offerId = innerDict["offer_id"] as string;
                combo_id = (int)Convert.ToDecimal(innerDict["pack_id"]);
                Dictionary<string, object> retentionPackDictionary = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
                Dictionary<string, object> retentionOffer = retentionPackDictionary[offerId] as Dictionary<string, object>;
                long initialTime = (long)Convert.ToDecimal(retentionOffer["time"] as string);
                int diffInSeconds = (int)(new TimeSpan(DateTime.Now.Ticks - initialTime)).TotalSeconds;
                int totalInSeconds = (int)Convert.ToDecimal(innerDict["duration"]);
                if (totalInSeconds - diffInSeconds > 0)
                {
                    // show calculation
                    string timeFormat = null;
                    // The remaining seconds become a TimeSpan so they can be split into days,
                    // hours, minutes and seconds.
                    TimeSpan ts = new TimeSpan(0, 0, totalInSeconds - diffInSeconds);
                    // The localized word is spliced into a custom numeric format, so it prints as
                    // literal text after the number. For example, 1 day 5 h remaining gives Days 1
                    // with the singular word.
                    if (ts.TotalDays > 1)
                    {
                        if (ts.Days == 1)
                            timeFormat = "{0:0"+ CILocalizationManager.Instance().Get("day")+"}";
                        else
                            timeFormat = "{0:0" + CILocalizationManager.Instance().Get("days") + "}";

                        outOfferRemainingTime = string.Format(timeFormat, ts.Days);
                  
                    }
                    else
                        if (ts.TotalHours > 1)
                        {
                            // Hours are rounded to the nearest hour, and the half hour is rounded
                            // down. Example: 1 h 10 m shows 1 with the singular word; 1 h 30 m has
                            // TotalMinutes 90, and 90 % 60 = 30 is not over 30, so it shows 1 with
                            // the plural word; 1 h 40 m has 100 % 60 = 40, so it shows 2.
                            if (ts.Hours == 1 && ts.Minutes < 30)
                            {
                                timeFormat = "{0:0" + CILocalizationManager.Instance().Get("hr") + "}";
                                outOfferRemainingTime = string.Format(timeFormat, ts.Hours);
                            }
                            else if (ts.TotalMinutes % 60 > 30)
                            {
                                timeFormat = "{0:0" + CILocalizationManager.Instance().Get("hrs") + "}";
                                outOfferRemainingTime = string.Format(timeFormat, ts.Hours + 1);
                            }
                            else
                            {
                                timeFormat = "{0:0" + CILocalizationManager.Instance().Get("hrs") + "}";
                                outOfferRemainingTime = string.Format(timeFormat, ts.Hours);
                            }
                        }
                        else
                        {
                            // Under an hour the label shows a mm:ss countdown, and callers reading
                            // getFlipTimeForLabel then get the shorter 2-second interval.
                            mFlipTime = 2.0f;
                            outOfferRemainingTime = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
                        }
                    // This line is reached only for an unexpired offer; the checks that follow can
                    // still revoke it.
                    outIsValid = true;
                }
                else if (m_isVisible)
                {
                    // An expired offer closes the dialog if it is on screen; CloseAction itself
                    // does nothing while a purchase is running.
                    CloseAction();
                }
            }
        }
		// continue checks - special handling if offer is over bolts
		ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();
        // The checks below run even when no offer was found, but they can only turn a true result
        // false.
        if (ABTestType == ABTestType.kABTestIAPOnly && isBoltOffer())
		{
			outIsValid = false;
		}

        // Outside the level map there must be an out-of-stock booster to offer.
        if ((mOfferedBoosterId == 0) &&  (mOfferLocation != OfferLocation.kOfferLocationLevelMap))
        {
            outIsValid = false;
        }

        // The level map only ever shows bolt offers.
        if ((mOfferLocation == OfferLocation.kOfferLocationLevelMap) && (!isBoltOffer()))
        {
            outIsValid = false;
        }

			// depending on the player level
        int offerLevel = Convert.ToInt16(CIGameEngine.Instance().mGameSettings["offer_start_level"]);
        // This level gate matches the one in isRetentionOffer.
        int completedLevel = CIGameManager.Instance().getNumberOfLevelsCompleted();
        if (completedLevel < offerLevel)
        {
            outIsValid = false;
        }

        // A combo pack bought today blocks the offer until the date changes. The stored string
        // must use the same DateTime.ToString format as this comparison, or the two never match.
        if (PlayerPrefs.HasKey("ComboPackPurchasedDate"))
        {
            string dateTime = PlayerPrefs.GetString("ComboPackPurchasedDate");
            // Compares date strings, so the block lasts from the purchase until midnight local
            // time.
            if (DateTime.Now.Date.ToString() == dateTime)
            { 
                outIsValid = false;
            }
        }
        if (outIsValid)
        {
            // A valid offer rebinds m_productId to the combo pack id, which is the id
            // PurchaseAction later buys for bolt offers.
            m_productId = combo_id;
            mActualPrice = getActualPrice();
            mDiscountedPrice = getDiscountedPrice();


        }
        // The offer stays hidden until the store price list has been fetched. This check runs
        // after the prices are cached, so a cached price may still be empty.
        if (!IAPInterface.SharedInstance().isProductPriceListFetched())
        {
            outIsValid = false;
        }
        
		// The string is filled whenever the offer is unexpired, even if a later check made it
		// invalid.
		return outOfferRemainingTime;
	}

	/*
	 * Checks if the current retention offer is valid and ready to show. Should return false in the 
	 * following cases:
	 * 1) Offer has already expired.
	 * 2) Use has rejected the offer or hit the close button.
	 * 3) Currently no offer photo available at this location
	 * 4) No in-game/level-intro booster available to offer (not valid for bolts locaiton)
	 * 5) Offer is not enabled for player's level
	 * Also give the string for time remaining
	 */ 
	String getOfferRemainingTimeDetailed(out bool outIsValid)
	{
		// Variant used by Update for the on-screen countdown. It has the same expiry and bolt/IAP
		// checks but skips the booster, level, purchase-date and price-list checks and sets no
		// product id.
		string outOfferRemainingTime = string.Empty;
		
		outIsValid = false;
		// validate the offer remaining time
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos != null)
        {
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                string offerId = innerDict["offer_id"] as string;
                Dictionary<string, object> retentionPackDictionary = CIGamePlayer.Instance().GetDictionaryInProgress("offer_packs");
                Dictionary<string, object> retentionOffer = retentionPackDictionary[offerId] as Dictionary<string, object>;
                long initialTime = (long)Convert.ToDecimal(retentionOffer["time"] as string);
                int diffInSeconds = (int)(new TimeSpan(DateTime.Now.Ticks - initialTime)).TotalSeconds;
                int totalInSeconds = (int)Convert.ToDecimal(innerDict["duration"]);
                if (totalInSeconds - diffInSeconds > 0)
                {
                    // show calculation
                    string timeFormat = null;
                    TimeSpan ts = new TimeSpan(0, 0, totalInSeconds - diffInSeconds);
                    // Days format the same way as in getOfferRemainingTime; under a day the label
                    // shows a full clock.
                    if (ts.TotalDays > 1)
                    {
                        if (ts.Days == 1)
                            timeFormat = "{0:0" + CILocalizationManager.Instance().Get("day") + "}";
                        else
                            timeFormat = "{0:0" + CILocalizationManager.Instance().Get("days") + "}";
                        outOfferRemainingTime = string.Format(timeFormat, ts.Days);
                    }
                    else
                        if (ts.Hours > 0)
                        {
                            // Example: 5400 s remaining shows "1:30:00"; 95 s shows "1:35" through
                            // the branch below.
                            timeFormat = "{0:0}:{1:00}:{2:00}";
                            outOfferRemainingTime = string.Format(timeFormat, ts.Hours, ts.Minutes, ts.Seconds);
                        }
                        else
                        {
                            timeFormat = "{0:0}:{1:00}";
                            outOfferRemainingTime = string.Format(timeFormat, ts.Minutes, ts.Seconds);
                        }
                    outIsValid = true;
                }
                else if (m_isVisible)
                {
                    // Because Update calls this every frame, a visible dialog closes itself on the
                    // first frame after expiry.
                    CloseAction();
                }

            }
        }
		// continue checks - special handling if offer is over bolts
		ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();
        // Under IAP-only, a bolt offer reports invalid here as well, while the time string is
        // still returned.
        if (ABTestType == ABTestType.kABTestIAPOnly && isBoltOffer())
		{
			outIsValid = false;
		}
		return outOfferRemainingTime;
	}
    /// <summary>
    /// Reads the "is_bolt_offer" flag of the first offer at mOfferLocation; no offer, a missing key
    /// or an unconvertible value all give false.
    /// </summary>
    public bool isBoltOffer()
    {
        bool isValidBoltLocation = false;
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos != null)
        {
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                bool isBoltOffer = false;
                try
                {
                   isBoltOffer = Convert.ToBoolean(innerDict["is_bolt_offer"]);
                }
                catch
                {
                    isValidBoltLocation = false;
                }
               // After a caught conversion error, isBoltOffer is still false, so this assignment
               // yields false.
               isValidBoltLocation = isBoltOffer;
            }
        }
        return isValidBoltLocation;
    }
     /// <summary>
     /// Location-specific variant used by isRetentionOffer: only the level map can be a bolt offer,
     /// and every other location returns false without reading the config.
     /// </summary>
     public bool isBoltOffer(OfferLocation loc)
    {
        bool isValidBoltLocation = false;
        {
            if (loc == OfferLocation.kOfferLocationLevelMap)
            {
                List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(loc);
                if (comboPhotos != null)
                {
                    if (comboPhotos.Count > 0)
                    {
                        Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                        bool isBoltOffer = false;
                        try
                        {
                          isBoltOffer  = Convert.ToBoolean(innerDict["is_bolt_offer"]);
                        }
                        catch
                        {
                            isValidBoltLocation = false;
                        }
                        isValidBoltLocation = isBoltOffer;
                    }
                }
            }
        }
        return isValidBoltLocation;
    }
  
    /// <summary>
    /// Cached real-money price string of the bolt cash pack; setOfferLocation clears it, and
    /// getOfferRemainingTime refreshes it for a valid offer.
    /// </summary>
    private string mActualPrice = string.Empty;


    
    /// <summary>
    /// Returns the cached price when one is set. Otherwise it finds the cash pack whose id matches
    /// the first benefit of the current offer's pack and asks IAPInterface for that product's
    /// price.
    /// </summary>
    public string getActualPrice()
    {
        string actualPrice = string.Empty;
        // The lookup result is assigned inside the price callback, so it is returned only if
        // IAPInterface calls back before GetPriceForProduct returns; otherwise the empty string is
        // returned.
        if (string.IsNullOrEmpty(mActualPrice))
        {
            int id = 0;
            List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                int pack_id = (int)Convert.ToDecimal(innerDict["pack_id"]);
                List<object> benifitList = GameConfigManager.SharedInstance().GetComboPackBenifit(pack_id,mOfferLocation);
                Dictionary<string, object> dictionary = (Dictionary<string, object>)benifitList[0];
                // With no offer at the location, id stays 0 and only a cash pack with id 0 can
                // match.
                id = (int)Convert.ToDecimal(dictionary["id"]);
            }

            // "cash_packs" must exist in mInAppDetails; a value that is not a list yields null
            // here and skips the search.
            List<object> cashPacks = CIGameEngine.Instance().mInAppDetails["cash_packs"] as List<object>;

            if (cashPacks != null)
            {
                for (int i = 0; i < cashPacks.Count; i++)
                {
                    Dictionary<string, object> innerDictionary = cashPacks[i] as Dictionary<string, object>;
                    int cashPackId = (int)Convert.ToDecimal(innerDictionary["id"]);
                    int cashPackType = (int)Convert.ToDecimal(innerDictionary["id"]);
                    if (cashPackId == id)
                    {
                        string productId = VCPInterface.SharedInstance().GetCashPackValue((CashPackType)cashPackType, CashPackParam.kCashPackProductID) as string;
                        string identifier = "com.garvitra.zalretra." + productId;
                        // The store identifier is the fixed reverse-domain prefix plus the cash
                        // pack's product id.
                        IAPInterface.SharedInstance().GetPriceForProduct(identifier, (Price) =>
                        {
                            actualPrice = Price;
                        });
                        break;
                    }
                }

            }
        }
        else
        {
            actualPrice = mActualPrice;
        }
        return actualPrice;
    }
    /// <summary>
    /// Configures the dialog for a bolt offer. It finds the matching cash pack, stores its bolt
    /// count in mCount, shows the cash pack's regular price in the actual-price label, switches to
    /// the bolt image, and then requests the combo product's price for the purchase button.
    /// </summary>
    private void updateBoltsLabels(string combo_id)
    {
        m_usageLabel.text = CILocalizationManager.Instance().Get("Bolts");
        int id = 0;
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos.Count > 0)
        {
            Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
            int pack_id = (int)Convert.ToDecimal(innerDict["pack_id"]);
            List<object> benifitList = GameConfigManager.SharedInstance().GetComboPackBenifit(pack_id, mOfferLocation);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)benifitList[0];
            id = (int)Convert.ToDecimal(dictionary["id"]);
        }

        List<object> cashPacks = CIGameEngine.Instance().mInAppDetails["cash_packs"] as List<object>;

        if (cashPacks != null)
        {
            for (int i = 0; i < cashPacks.Count; i++)
            {
                Dictionary<string, object> innerDictionary = cashPacks[i] as Dictionary<string, object>;
                int cashPackId = (int)Convert.ToDecimal(innerDictionary["id"]);
                int cashPackType = (int)Convert.ToDecimal(innerDictionary["id"]);
                if (cashPackId == id)
                {
                    // mCount is updated only when a matching cash pack exists; otherwise it keeps
                    // its previous value, which updateBoltImage is not called to show.
                    mCount = (int)Convert.ToDecimal(innerDictionary["count"]);
                    string productId = VCPInterface.SharedInstance().GetCashPackValue((CashPackType)cashPackType, CashPackParam.kCashPackProductID) as string;
                    string identifier = "com.garvitra.zalretra."+productId;
                    // GotActualPriceStringHandler fills the crossed-out regular price from the
                    // cash pack.
                    IAPInterface.SharedInstance().GetPriceForProduct(identifier, new Action<string>(GotActualPriceStringHandler));
                    updateBoltImage(mCount);
                    break;
                }
            }

        }
        // GotPriceStringHandler shows the combo product's price and enables the purchase button,
        // or shows a connection failure when the price is null.
        IAPInterface.SharedInstance().GetPriceForProduct(combo_id, new Action<string>(GotPriceStringHandler));
    }

    /// <summary>
    /// Same cash-pack lookup as updateBoltsLabels, but it only returns the pack's bolt count, or 0
    /// when nothing matches, without touching the UI.
    /// </summary>
    public int getBoltCount()
    {
        int id = 0;
        int count = 0;
        List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
        if (comboPhotos.Count > 0)
        {
            Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
            int pack_id = (int)Convert.ToDecimal(innerDict["pack_id"]);
            List<object> benifitList = GameConfigManager.SharedInstance().GetComboPackBenifit(pack_id, mOfferLocation);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)benifitList[0];
            id = (int)Convert.ToDecimal(dictionary["id"]);
        }

        List<object> cashPacks = CIGameEngine.Instance().mInAppDetails["cash_packs"] as List<object>;

        if (cashPacks != null)
        {
            for (int i = 0; i < cashPacks.Count; i++)
            {
                Dictionary<string, object> innerDictionary = cashPacks[i] as Dictionary<string, object>;
                int cashPackId = (int)Convert.ToDecimal(innerDictionary["id"]);
                int cashPackType = (int)Convert.ToDecimal(innerDictionary["id"]);
                if (cashPackId == id)
                {
                    count = (int)Convert.ToDecimal(innerDictionary["count"]);
                    break;
                }
            }

        }
        return count;
    }
    /// <summary>
    /// Hides both bolt icons and shows the count badge with the bolt sprite. The badge reads mCount
    /// rather than the argument; its only caller passes mCount.
    /// </summary>
    void updateBoltImage(int count)
    {

        mBolts1.SetActive(false);
        mBolts2.SetActive(false);
        
        UpdateNumberLabel(mCount);
        
        m_image.spriteName = "bolt";
    }

    // sets the id of the powerup to handle
	public void SetPowerupId(int id)
	{
        // A bolt offer at the current location takes precedence over the booster flow, whatever
        // A/B type applies.
        if (isBoltOffer())
        {
            // For bolts, m_productId is the powerup id passed in, and its product id is used to
            // request the combo purchase price.
            m_productId = id;
            string productId = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
            string identifier = "com.garvitra.zalretra." + productId;
              updateBoltsLabels(identifier);
        }
        else
        {
            string productId = PowerupManager.SharedInstance().GetPowerupValue(id, PowerupParam.kPowerupParamProductID) as string;
            // The A/B type is resolved per product here, while PurchaseAction and CloseAction read
            // the global type, so they can route differently for the same product.
            ABTestType ABTestType = GameConfigManager.SharedInstance().GetEffectiveABTestTypeToBuy(productId);

            // IAP-only hides the bolt icons and waits for a real-money price; the VCP branch shows
            // the bolt icons and a virtual price immediately.
            if (ABTestType == ABTestType.kABTestIAPOnly)
            {
                m_productId = id;
                m_productTypeIAP = IAPProductType.kIAPProductPowerup;
                PowerupManager powerupManager = PowerupManager.SharedInstance();

                mBolts1.SetActive(false);
                mBolts2.SetActive(false);

                // Powerup id 204 takes the separate labels from UpdateLabelsForLifePowerup.
                if (m_productId == 204)
                {
                    UpdateLabelsForLifePowerup();
                }
                else
                {
                    UpdateLabelsForPowerup();
                }
                string sprite = powerupManager.GetPowerupValue(m_productId, PowerupParam.kPowerupParamImage) as string;
                string normalSprite = sprite + "_normal";
                m_image.spriteName = normalSprite;

                // The spinner is stopped by GotPriceStringHandler when the price arrives.
                m_activityIndicator.StartAnimating();
                string iapProductId = GetProductIdentifier(ABTestType);
                IAPInterface.SharedInstance().GetPriceForProduct(iapProductId, new Action<string>(GotPriceStringHandler));
            }
            else
            {
                // m_productTypeIAP is left untouched in this branch, so GetProductIdentifier keeps
                // whatever IAP type an earlier call set.
                m_productId = id;
                m_productTypeVCP = VCPProductType.kVCPProductPowerup;
                mBolts1.SetActive(true);
                mBolts2.SetActive(true);
                PowerupManager powerupManager = PowerupManager.SharedInstance();
                if (m_productId == 204)
                {
                    UpdateLabelsForLifePowerup();
                }
                else
                {
                    UpdateLabelsForPowerup();
                }
                string sprite = powerupManager.GetPowerupValue(m_productId, PowerupParam.kPowerupParamImage) as string;
                string normalSprite = sprite + "_normal";
                m_image.spriteName = normalSprite;

                // UpdatePurchaseButton depends on m_productTypeVCP, which is set just above.
                UpdatePurchaseButton();
            }
            // setImage runs last in both branches, so when an offer exists its booster sprite and
            // name replace the ones set above.
            setImage(ABTestType);
        }
	}

	// called when the user decides to purchase
	public void PurchaseAction()
	{
		// The click sound plays even when a purchase is already running and the tap is ignored.
		CIMainController.Instance().playClickSound();

		ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();
        
        // make sure we do not purchase twice
		if (m_isUserPurchasing)
		{
			// Repeated taps during a purchase are ignored; the buy handlers clear the flag when
			// the result arrives.
			return;
		}
		// The flag also makes CloseAction do nothing until the purchase ends.
		m_isUserPurchasing = true;

		// update interface
		m_purchaseButton.gameObject.SetActive(false);
		m_activityIndicator.StartAnimating();

		// power up to buy
		if (isBoltOffer())
		{
			// The bolt offer is always bought with real money through BuyPowerup, using
			// m_productId as set by SetPowerupId or getOfferRemainingTime.
			PowerupManager.SharedInstance().BuyPowerup(m_productId, 1, BuyHandlerIAP);
		}
		else
		{
			// The A/B type and the product-type flag together choose among four buy calls: powerup
			// or paywall, each paid by IAP or by virtual currency.
			if (ABTestType == ABTestType.kABTestIAPOnly)
			{
				if( m_productTypeIAP == IAPProductType.kIAPProductPowerup)
				{
					PowerupManager.SharedInstance().BuyPowerup(m_productId, 1, BuyHandlerIAP);
				}
				else
				{
					PaywallManager.SharedInstance().BuyPaywall((PaywallType)m_productId, BuyHandlerIAP);
				}
			}
			else
			{
				// A VCP failure in BuyHandlerVCP opens the virtual currency store instead of
				// showing an error.
				if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
				{
					PowerupManager.SharedInstance().BuyPowerupUsingVirtualCurrency(m_productId, 1, BuyHandlerVCP);
				}
				else
				{
					PaywallManager.SharedInstance().BuyPaywallUsingVirtualCurrency((PaywallType)m_productId, BuyHandlerVCP);
				}
			}
		}	
	}

    // called when the user decides to purchase from store
    public void BoltStorePurchaseAction(Action<bool> buyHandler)
    {
        // Buys m_productId with the caller's handler. It bypasses the m_isUserPurchasing guard and
        // the dialog's own buy handlers.
        PowerupManager.SharedInstance().BuyPowerup(m_productId, 1, buyHandler);
    }

	// called when the user wants to quit the dialog
	public void CloseAction()
	{
		// Closes only when visible and no purchase is running; a call during a purchase is
		// ignored, so the dialog stays open. When the bolt animation completes after a successful
		// purchase, it calls this method again to close the dialog.
		CIMainController.Instance().playClickSound();

		ABTestType ABTestType = GameConfigManager.SharedInstance().GetABTestType();
		if (!m_isVisible)
		{
			return;
		}
		if(!m_isUserPurchasing)
		{
			DismissWithAnimation(ABTestType);
			// The flag is cleared immediately, before the close animation finishes, so
			// isOfferPanelVisible and Update treat the dialog as closed at once.
			m_isVisible = false;
			// This unsubscribe matches the subscription that Show makes for the same non-IAP
			// condition.
			if (ABTestType != ABTestType.kABTestIAPOnly)
			{
				VCStoreController.VCStoreVisibilityChanged -= OnVCStoreVisibilityChanged;
			}
		}
	}
	
	// Retrieves a product identifier.
	string GetProductIdentifier(ABTestType testtype)
	{
        // Builds the store identifier for m_productId from the powerup or paywall table, chosen by
        // the type flag that belongs to the given A/B type.
        string tempPowerupName = null;
        
		if (testtype == ABTestType.kABTestIAPOnly)
		{
			if( m_productTypeIAP == IAPProductType.kIAPProductPowerup)
			{
				tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
			}
			else
			{
				tempPowerupName = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;
				
			}
		}
		else
		{
			if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
			{
				tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
			}
			else
			{
				tempPowerupName = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;
				
			}
		}
        // The identifier is the fixed reverse-domain prefix followed by the table's product id.
        string identifier = "com.garvitra.zalretra."+tempPowerupName;
        return identifier;

	}

    /// <summary>
    /// Same as the overload above, but for an explicit id; setImage uses it for the offered booster
    /// rather than m_productId.
    /// </summary>
    string GetProductIdentifier(ABTestType testtype,int id)
    {
        string tempPowerupName = null;

        if (testtype == ABTestType.kABTestIAPOnly)
        {
            if (m_productTypeIAP == IAPProductType.kIAPProductPowerup)
            {
                tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(id, PowerupParam.kPowerupParamProductID) as string;
            }
            else
            {
                tempPowerupName = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)id, PaywallParam.kPaywallParamProductID) as string;

            }
        }
        else
        {
            if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
            {
                tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(id, PowerupParam.kPowerupParamProductID) as string;
            }
            else
            {
                tempPowerupName = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)id, PaywallParam.kPaywallParamProductID) as string;

            }
        }
        string identifier = "com.garvitra.zalretra." + tempPowerupName;
        return identifier;

    }

	// dismisses the view with an animation
	void DismissWithAnimation(ABTestType testtype)
	{
        // iTween sends the "Dismiss" message to this GameObject with the test type once the close
        // animation finishes, so Dismiss runs only after the animation.
        Hashtable options = iTween.Hash("oncomplete", "Dismiss", "oncompleteparams", testtype, "oncompletetarget", this.gameObject);
        CIGameManager.Instance().animateCloseDialog(m_dialogWidget, options);
	}
	
	// animates the dismissal of the dialog
	IEnumerator AnimateDismiss(float time, ABTestType testtype)
	{
		// Uses real time, so the wait is unaffected by Time.timeScale, for example while the game
		// is paused.
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return 0;
		}
		Dismiss(testtype);
	}
    /// <summary>
    /// Handles the price of the product actually being sold. A null price hides the purchase button
    /// and shows the localized connection failure; either way the spinner stops.
    /// </summary>
    private void GotPriceStringHandler(string priceString)
    {
        if (priceString != null)
        {
            m_statusLabel.gameObject.SetActive(false);
            mContinueButton.SetActive(false);
            // The discounted price label shows the real purchase price.
            mDiscountedPriceLabel.text = priceString;
            mDiscountedPriceLabel.gameObject.SetActive(true);
            m_purchaseButton.gameObject.SetActive(true);
            m_purchaseButtonLabel.text = CILocalizationManager.Instance().Get("purchase_buytext");
        }
        else
        {
            m_statusLabel.gameObject.SetActive(true);
            m_statusLabel.text = CILocalizationManager.Instance().Get("connection_failed");
            mDiscountedPriceLabel.text = string.Empty;
            m_purchaseButton.gameObject.SetActive(false);
        }
        m_activityIndicator.StopAnimating();
    }
    string mDiscountedPrice = string.Empty;
    /// <summary>
    /// Returns the cached discounted price, or asks IAPInterface for the price of m_productId's
    /// powerup product.
    /// </summary>
    public string getDiscountedPrice()
    {
        string discountedPrice = string.Empty;
        // As in getActualPrice, the value comes from the callback and is returned only if the
        // callback runs before GetPriceForProduct returns.
        if (string.IsNullOrEmpty(mDiscountedPrice))
        {
            string productId = "com.garvitra.zalretra." + PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
            IAPInterface.SharedInstance().GetPriceForProduct(productId, (price) =>
           {
               discountedPrice = price;
           });
        }
        else
        {
            discountedPrice = mDiscountedPrice;
        }
        return discountedPrice;
    }
	// handles the display of the prices retrieved
    private void GotActualPriceStringHandler(string priceString)
	{
		// Fills the regular price label. A null price is treated as a connection failure and hides
		// the purchase button, even if a later successful price would show it again.
		if (priceString != null)
		{
            mActualPriceLabel.gameObject.SetActive(true);
            mActualPriceLabel.text = priceString;
		}
		else
		{
			m_statusLabel.gameObject.SetActive(true);
			m_statusLabel.text = CILocalizationManager.Instance().Get("connection_failed");
			m_purchaseButton.gameObject.SetActive(false);
		}
		m_activityIndicator.StopAnimating();
	}
	
	// handles the status display while buying
	void BuyHandlerIAP(bool buyStatus)
	{
		
		// The status label is shown and the purchase button hidden before branching; the failure
		// branch shows the button again.
		m_statusLabel.gameObject.SetActive(true);
		m_purchaseButton.gameObject.SetActive(false);

		if (buyStatus)
		{
            (gameObject.GetComponent("boltAnimationOnPurchase") as boltAnimationOnPurchase).animateBoltCount(new boltAnimationCompleted(CloseAction));
            // On success the offer is marked expired in config, so it is not offered again, and
            // the combo pack button shrinks to nothing over 0.8 s before hideComboPack deactivates
            // it.
            m_purchaseButton.gameObject.SetActive(false);
            m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_successIAP");
			
            // After an IAP success the continue button is shown; the VCP handler hides it instead.
            mContinueButton.SetActive(true);
            List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                // Only the first offer at the stored location is expired, the same one every
                // lookup in the class reads.
                GameConfigManager.SharedInstance().setOfferExpired(innerDict); 
            }
            
            iTween.ScaleTo(mComboPackButton, iTween.Hash("x", 0, "y", 0, "time", 0.8, "oncomplete", "hideComboPack", "oncompletetarget", this.gameObject));
		}
		else
		{
			m_purchaseButton.gameObject.SetActive(true);
			
			m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_failed");
		}
		
		// The spinner stops and the flag clears on both outcomes. CloseAction does nothing while
		// the flag is set, so this reset lets the close requested by the bolt animation go ahead.
		m_activityIndicator.StopAnimating();
		m_isUserPurchasing = false;
        
        
	}
    
	
	/// <summary>
	/// Same flow as BuyHandlerIAP for success, plus an analytics event. On failure it opens the
	/// virtual currency store, and OnVCStoreVisibilityChanged retries the purchase when that store
	/// closes.
	/// </summary>
	void BuyHandlerVCP(bool buyStatus)
	{
		
		m_statusLabel.gameObject.SetActive(true);
		m_purchaseButton.gameObject.SetActive(false);

		if (buyStatus)
		{
            (gameObject.GetComponent("boltAnimationOnPurchase") as boltAnimationOnPurchase).animateBoltCount(new boltAnimationCompleted(CloseAction));
			// The success text reuses the IAP success key.
			m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_successIAP");
			
			
				// flash moves to next upsell
				mContinueButton.SetActive(false);
			
			List<object> comboPhotos = GameConfigManager.SharedInstance().GetComboPackOffers(mOfferLocation);
            if (comboPhotos.Count > 0)
            {
                Dictionary<string, object> innerDict = comboPhotos[0] as Dictionary<string, object>;
                GameConfigManager.SharedInstance().setOfferExpired(innerDict); 
            }
         iTween.ScaleTo(mComboPackButton, iTween.Hash("x", 0, "y", 0, "time", 0.8, "oncomplete", "hideComboPack", "oncompletetarget", this.gameObject));
            // Logs only after a successful virtual-currency purchase; real-money purchases log
            // nothing here.
            LogPurchaseWithBoltsEvent();

		}
		else
		{
            // The purchase button stays hidden after a failure; a retry happens only through the
            // store-closed handler.
            VCStoreController.SharedInstance().Show();
		}
		
		m_activityIndicator.StopAnimating();
		// Clearing the flag here lets the retry from OnVCStoreVisibilityChanged pass
		// PurchaseAction's guard.
		m_isUserPurchasing = false;
        
	}
    public bool isOfferPanelVisible()
    {
        return m_isVisible;
    }
    /// <summary>
    /// Invoked by name as the iTween oncomplete target after the combo pack button has shrunk.
    /// </summary>
    void hideComboPack()
    {
        mComboPackButton.SetActive(false);
    }
	// retrieves the background provider from the main camera
	AlertBackgroundSpriteProvider GetAlertBackgroundProvider()
	{
		// A failed search leaves the cache null, so the search repeats on every call until a
		// provider exists.
		if (m_alertBackgroundProvider == null)
		{
			// Takes the first AlertBackgroundSpriteProvider among the components on the UI main
			// camera's GameObject.
			foreach (MonoBehaviour monoBehaviour in UICamera.mainCamera.gameObject.GetComponents<MonoBehaviour>())
			{
				if (monoBehaviour is AlertBackgroundSpriteProvider)
				{
					m_alertBackgroundProvider = (AlertBackgroundSpriteProvider)monoBehaviour;
					break;
				}
			}
		}
		return m_alertBackgroundProvider;
	}
	
	// calls back the dialog listener
	void Callback()
	{
		// The delegate is optional; Show accepts null.
		if (m_callback != null)
		{
			m_callback();
		}
	}
	
	// animates the displacement of the dialog
	void AnimateShow()
	{
        // Passes an x value of 0.3 and a duration of 0.8 s to the shared dialog animation helper.
        Hashtable options = iTween.Hash("x", 0.3, "time", 0.8);
        CIGameManager.Instance().animateDialog(m_dialogWidget, options);
	}

	// updates the display for the type PowerupType
	void UpdateLabelsForPowerup()
	{
		// The localized description is a format string whose {0} receives the powerup's display
		// name.
		m_titleLabel.text = CILocalizationManager.Instance().Get("offer_period");
		string tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
        m_usageLabel.text = tempPowerupName;
        // The badge count comes from the combo pack's benefit usage, not from the powerup's own
        // data.
        mCount = getUsageCount();
        UpdateNumberLabel(mCount);
        
		string description = CILocalizationManager.Instance().Get("purchase_continue_playing");
        string newDescription = string.Format(description, tempPowerupName);
        m_descriptionLabel.text = newDescription;
	}

	void UpdateLabelsForLifePowerup()
	{
		m_titleLabel.text = CILocalizationManager.Instance().Get("lives_booster");
        // first get usage from combo count
        mCount = getUsageCount();
        UpdateNumberLabel(mCount);
        // The name is fetched after the count badge is updated; the description takes no
        // arguments.
        string tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
		m_usageLabel.text = tempPowerupName;
		string description = string.Format(CILocalizationManager.Instance().Get("purchase_lives"));
		m_descriptionLabel.text = description;
	}
	
	/// <summary>
	/// The testtype argument is not used; listeners only receive the visibility flag.
	/// </summary>
	void NotifyVisibilityChange(bool isVisible, ABTestType testtype)
	{
        if (ComboOfferDialogVisibilityChanged !=null)
        {
            ComboOfferDialogVisibilityChanged(isVisible);
        }
	}

	// sets the id of the paywall to handle
	public void SetPaywallId(int id, ABTestType testtype)
	{
		// Paywall ids share m_productId with powerups; the type flags set below tell later lookups
		// which table to use.
		m_productId = id;

        // The non-IAP branch shows a virtual price at once, while the IAP branch starts the
        // spinner and waits for the store price.
        if (testtype != ABTestType.kABTestIAPOnly)
		{
			m_productTypeVCP = VCPProductType.kVCPProductPaywall;
			PaywallManager PaywallManager = PaywallManager.SharedInstance();
            m_titleLabel.text = CILocalizationManager.Instance().Get("unlock_text");
			string sprite = PaywallManager.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamImage) as string;
			string normalSprite = sprite + "_normal";
			m_image.spriteName = normalSprite;

            mCount = getUsageCount();
            UpdateNumberLabel(mCount);
			m_descriptionLabel.text = CILocalizationManager.Instance().Get("purchase_instant_access");
			// UpdatePurchaseButton reads m_productTypeVCP, which was set to paywall above, so it
			// prices the paywall.
			UpdatePurchaseButton();
		}
		else
		{
			m_productTypeIAP = IAPProductType.kIAPProductPaywall;
			PaywallManager PaywallManager = PaywallManager.SharedInstance();
            m_titleLabel.text = CILocalizationManager.Instance().Get("unlock_text");
            string sprite = PaywallManager.GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamImage) as string;
            string NormalSprite = sprite + "_normal";
            m_image.spriteName = NormalSprite;

            mCount = getUsageCount();
            UpdateNumberLabel(mCount);
            m_descriptionLabel.text = CILocalizationManager.Instance().Get("purchase_instant_access");
				
			// The spinner is stopped by GotPriceStringHandler.
			m_activityIndicator.StartAnimating();
			string iapProductId = GetProductIdentifier(testtype);
            IAPInterface.SharedInstance().GetPriceForProduct(iapProductId, new Action<string>(GotPriceStringHandler));
		}
	}


	// displays the store interface for a immediate purchase
	public void Show(ABTestType testtype, IAPDialogDelegate callback = null)
	{
        // Show needs a boltAnimationOnPurchase component on the same GameObject; the string lookup
        // returns null when it is missing, and the next calls then throw.
        m_callback = callback;
        (gameObject.GetComponent("boltAnimationOnPurchase") as boltAnimationOnPurchase).UpdateBoltNumberLabel();
        (gameObject.GetComponent("boltAnimationOnPurchase") as boltAnimationOnPurchase).resetAnimationObjects();
		// Visibility and the purchase flag are set before the dialog appears, so Update starts the
		// countdown refresh and PurchaseAction is not blocked by a stale flag.
		m_isVisible = true;
		m_isUserPurchasing = false;
		NotifyVisibilityChange(m_isVisible, testtype);
		// Only non-IAP types listen for the virtual currency store closing, so they can retry a
		// purchase that failed for lack of currency.
		if (testtype != ABTestType.kABTestIAPOnly)
		{
			VCStoreController.VCStoreVisibilityChanged += OnVCStoreVisibilityChanged;
		}
        // The dialog appears only after a blurred background exists; otherwise postShow runs as
        // the callback once the blur has been added.
        if (CIScreenshotGrab.SharedInstance().isBlurBackgroundAvailable())
        {
            postShow();
        }
        else
        {
            CIScreenshotGrab.SharedInstance().addBlurBackground(postShow, 102);
        }
	}

    /// <summary>
    /// Sets the background sprite, activates the widgets with full opacity and starts the show
    /// animation.
    /// </summary>
    private void postShow()
    {
        UpdateBackground();
        m_dialogBackground.gameObject.SetActive(true);
        m_dialogWidget.SetActive(true);
        m_dialogWidget.GetComponent<UIWidget>().alpha = 1.0f;
        AnimateShow();
    }
	
	// dismisses the dialog
	void Dismiss(ABTestType testtype)
	{
		// Runs as the iTween completion of DismissWithAnimation after the close animation.
		m_dialogWidget.SetActive(false);
		m_dialogBackground.gameObject.SetActive(false);
		CIGamePlayer.Instance().setAnimating(false);
		// The caller's delegate is invoked before ResetFields clears it; swapping these two steps
		// would drop the notification.
		Callback();
		// ResetFields also restores the blur background depth that Show set up.
		ResetFields();
		// m_isVisible was already cleared by CloseAction, so listeners receive false.
		NotifyVisibilityChange(m_isVisible, testtype);
	}
	
	// update the background for the dialog
	void UpdateBackground()
	{
		// The dialog background copies the sprite name from the camera's provider; with no
		// provider or sprite, the previous background stays.
		AlertBackgroundSpriteProvider alertBackgroundProvider = GetAlertBackgroundProvider();
		if (alertBackgroundProvider != null)
		{
			UISprite sprite = alertBackgroundProvider.GetBackgroundSprite();
			if(null != sprite)
			{
				m_dialogBackground.spriteName = sprite.spriteName;
             
			}
		}
	}

	// updates the display of the purchase button
	void UpdatePurchaseButton()
	{
        // Shows the virtual price on the purchase button area and, when the balance is too low, a
        // message with the shortfall.
        m_purchaseButton.gameObject.SetActive(true);
        int usageIntVal = 0;
        if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
        {
            usageIntVal = (int)Convert.ToDecimal(PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamVirtualPrice));
        }
        else
        {
            usageIntVal = (int)Convert.ToDecimal(PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamVirtualPrice));
        }
        // The balance is read from player progress under "cash_balance", defaulting to 0.
        int currentBalance = CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
        if (currentBalance < usageIntVal)
        {
            string message = CILocalizationManager.Instance().Get("bolts_to_buy");
            // Example: price 50, balance 30 gives a shortfall of 20, formatted with the current
            // usage label text as the item name.
            message = string.Format(message, (usageIntVal - currentBalance).ToString(), m_usageLabel.text);
            mBoltMessage.GetComponent<UILabel>().text = message;
        }
        else
        {
            mBoltMessage.GetComponent<UILabel>().text = string.Empty;
        }
        // The virtual price appears in the discounted price label, the same label that the IAP
        // flow uses for the store price.
        mDiscountedPriceLabel.text = usageIntVal.ToString();
        mDiscountedPriceLabel.gameObject.SetActive(true);
	}

	// resets the fields, the delegate and indicator
	void ResetFields()
	{
		// The delegate is cleared so a later Show without a callback does not call the old one.
		m_callback = null;
		m_usageLabel.gameObject.SetActive(false);
		m_statusLabel.gameObject.SetActive(false);
        mContinueButton.SetActive(false);
        // Restores the depth used by the blur background that Show requested.
        CIScreenshotGrab.SharedInstance().revertBlurBackgroundDepth();
	}
	// closes the dialog after some delay
	IEnumerator CloseAfterDelay(ABTestType testtype)
	{
		// Uses real time so the delay is unaffected by time scaling; CloseAction then does nothing
		// if a purchase is running or the dialog is hidden.
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + m_closeTime)
		{
			yield return 0;
		}
		CloseAction();
	}
	
	// handles the notification when the vc store item get's purchased
	void OnVCStoreVisibilityChanged(bool isVisible)
	{
		// Reacts only to the store closing; the store opening is ignored.
		if (!isVisible)
		{
			string tempPowerupName = null;
			if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
			{
				tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamProductID) as string;
			}
			else
			{
				tempPowerupName = PaywallManager.SharedInstance().GetPaywallValue((PaywallType)m_productId, PaywallParam.kPaywallParamProductID) as string;
			}
			// Checks whether one unit of the product can now be paid for with virtual currency. If
			// so, the purchase restarts through PurchaseAction; otherwise the failure text is
			// shown.
			bool canBuy = VCPInterface.SharedInstance().CanPurchaseProduct(tempPowerupName, 1);
			if (canBuy)
			{
				PurchaseAction();
			}
			else
			{
				m_statusLabel.text = CILocalizationManager.Instance().Get("purchase_failed");
			}
		}
	}

    /// <summary>
    /// Sends two analytics events for a virtual-currency purchase, reusing the analytics
    /// interface's shared parameter dictionary, which is cleared before each event.
    /// </summary>
    void LogPurchaseWithBoltsEvent()
    {
        FlurryInterface flurryInterface = FlurryInterface.SharedInstance();             
        int level = CIGamePlayer.Instance().mCurrentLevel;
        Dictionary<string, string> parameters = flurryInterface.FlurryDict;
        // The dictionary is shared, so it is cleared before use to drop parameters left by other
        // events.
        parameters.Clear();

        // The level is padded to three digits: level 7 gives "Level 007".
        string levelParameter = "Level " + level.ToString("000");

        // Get powerup name
        string tempPowerupName = String.Empty;

        if (m_productTypeVCP == VCPProductType.kVCPProductPowerup)
        {
            tempPowerupName = PowerupManager.SharedInstance().GetPowerupValue(m_productId, PowerupParam.kPowerupParamName) as string;
        }
        else
        {
            tempPowerupName = PaywallManager.SharedInstance().GetFlurryParameterForPaywall((PaywallType)m_productId);
        }
        // For a paywall the name comes from the paywall's analytics parameter, and the lowercasing
        // expects a non-null name.
        tempPowerupName = tempPowerupName.ToLower();

        // Purchase with bolts event
        parameters.Add(levelParameter, tempPowerupName);
        // The first event maps the level label to the product name.
        flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEPurchaseWithBolts, level, false);

        // Power up purchase with bolts event
        parameters.Clear();
        // The second event reverses the pair, mapping the product name to the level label.
        parameters.Add(tempPowerupName, levelParameter);
        flurryInterface.LogLevelBasedEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_Booster_with_Bolts, level, false);  
    }

	/// <summary>
	/// Signature of the static ComboOfferDialogVisibilityChanged event, which receives the dialog's
	/// visibility.
	/// </summary>
	public delegate void comboOffferDialogVisibilityChanged(bool isVisible);
	
}
