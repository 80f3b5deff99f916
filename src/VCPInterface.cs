/*
    Virtual Content Provider: This class is wrapper over the purchase functionality. From a game point of view it allows purchase of varius 
    items using the game currency called cash. It also handles the initial bonus provided.
 */

  using UnityEngine;
  using System;
  using System.Collections.Generic;

/// <summary>
/// The CashPackType ordinals index the "cash_packs" list in GetCashPackValue, so their order has to
/// match that list.
/// </summary>
public enum CashPackType { kCashPackType1 = 0, kCashPackType2, kCashPackType3, kCashPackType4, kCashPackType5, kCashPackType6 }
public enum CashPackParam { kCashPackCount, kCashPackDiscount, kCashPackID, kCashPackImage, kCashPackName, kCashPackPrice, kCashPackProductID }
public enum VCPProductType { kVCPProductPowerup, kVCPProductPaywall }
public enum VCPurchaseStatus { kVCPurchaseStatusStart, kVCPurchaseStatusFinishedSuccess, kVCPurchaseStatusFinishedFailed }

public class VCPInterface : MonoBehaviour {

    private const int m_initialBonus = 0;

    #region "Class methods"

    static VCPInterface s_globalRef = null;

    void Awake()
    {
        s_globalRef = this;
    }

    /// <summary>
    /// Creates a GameObject under the interface utility parent the first time it is called. Later
    /// calls, or an instance already placed in a scene whose Awake has run, get the stored
    /// reference.
    /// </summary>
    public static VCPInterface SharedInstance()
    {
        if (s_globalRef == null)
        {
			GameObject go = InterfaceUtility.GetInterfaceUtilityParent();
			GameObject cs = new GameObject("VCPInterface");
			cs.transform.parent = go.transform;
			s_globalRef = cs.AddComponent<VCPInterface>();
        }

        return s_globalRef;
    }

    /// <summary>
    /// Spends the in-game cash balance on a product priced by GetVirtualPriceForProduct. When the
    /// price fits the balance, it is subtracted, the new balance is saved, and the purchase is
    /// recorded against the current level and inProductId; otherwise nothing changes.
    /// completionHandler, if given, receives the outcome either way. An unknown product costs
    /// Int32.MaxValue, so it is refused unless the balance equals that value.
    /// </summary>
    public void PurchaseProduct(string productID, int quantity, int inProductId, Action<bool> completionHandler)
    {
        bool retVal = false;

        int currentBalance = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
		int productPrice = GetVirtualPriceForProduct(productID);

        if (productPrice <= currentBalance)
        {
            currentBalance -= productPrice;
            Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("cash_balance", currentBalance);
            retVal = true;
            Zalretra.GameManager.CIGameManager.Instance().recordInBoosterAnalytics(Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel, inProductId, productPrice);
        }

        if (completionHandler != null)
            completionHandler(retVal);
    }

    /// <summary>
    /// Buys a real-money cash pack through IAPInterface, using the full store product ID built from
    /// the pack's "product_id" and passing type on as well. On success, the pack's count is added
    /// to the balance, a non-spender becomes a minnow and four analytics events are logged in
    /// sequence. buyHandler then receives the store result.
    /// </summary>
    public void BuyCashPack(CashPackType type, Action<bool> buyHandler = null)
    {
        DebugUtility.Log("Buy CashPack " + type);

        string kProductID = this.GetCashPackValue(type, CashPackParam.kCashPackProductID) as string;
        string zalretraProductId = "com.garvitra.zalretra." + kProductID;
        IAPInterface.SharedInstance().PurchaseProduct(zalretraProductId, 1, delegate(bool success, string transaction)
        {
            if (success)
            {
                if (success)
                {
                    // Update balance
                    int balance = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
                    // Convert.ToDecimal accepts whichever numeric or numeric-string type the
                    // parsed details hold for "count"; a count of 100 on a balance of 40 stores
                    // 140.
                    int count = (int)(System.Convert.ToDecimal(GetCashPackValue(type, CashPackParam.kCashPackCount)));
                    Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("cash_balance", balance + count);

                    // Set user type
                    if (GameConfigManager.SharedInstance().GetUserType() == UserType.kNonSpender)
                        GameConfigManager.SharedInstance().setUserType(UserType.kMinnow);

                    // Log event to flurry
                    LogPurchaseEventToFlurry(type);
                    // Each logger clears and refills the one shared FlurryDict before logging, so
                    // these calls have to run one after another rather than overlap.
                    LogPurchaseByLevelEventToFlurry(type);
                    LogPurchaseByLevelEventToFlurryNew(type);
                    LogAndroidPurchaseEvent(type);
                }
                else
                    DebugUtility.Log("CashPack --> Transaction id is different!!");

                DebugUtility.Log("CashPack --> Purchase Successful");
            }
            else
            {
                DebugUtility.Log("CashPack --> Purchase Failure");
            }

            if (buyHandler != null)
                buyHandler(success);
        }, type);
    }

    /// <summary>
    /// Maps param to its JSON key and reads it from the pack at index (int)type in the "cash_packs"
    /// list of the in-app details; kCashPackType3, for instance, reads element 2. An index past the
    /// end of the list, or a key absent from the pack, throws instead of returning a default.
    /// </summary>
    public object GetCashPackValue(CashPackType type, CashPackParam param)
    {
        string paramKey = GetCashPackParamString(param);

        List<object> cashPackList = Zalretra.GameEngine.CIGameEngine.Instance().mInAppDetails["cash_packs"] as List<object>;
        var cashPackDict = cashPackList[(int)type] as Dictionary<string, object>;
        return cashPackDict[paramKey];
    }

    /// <summary>
    /// Applies the same price test as PurchaseProduct but leaves the balance untouched.
    /// </summary>
    public bool CanPurchaseProduct(string productID, int quantity)
    {
        bool retVal = false;

        int currentBalance = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", 0);
		int productPrice = GetVirtualPriceForProduct(productID);

        if (productPrice <= currentBalance)
        {
            retVal = true;
        }

        return retVal;
    }

    /// <summary>
    /// Uses -1 as the default to detect that "cash_balance" was never stored. Only then is it set
    /// to 0 and a device-group event logged, so later calls do nothing. A device model containing
    /// "iPad" in any letter case goes to the iPad group, and every other device goes to the iPhone
    /// group.
    /// </summary>
    public void AddInitialBonus()
    {
        int initialBonus = Zalretra.GamePlayer.CIGamePlayer.Instance().GetIntInProgress("cash_balance", -1);
        if (initialBonus == -1)
        {
            Zalretra.GamePlayer.CIGamePlayer.Instance().SetIntInProgress("cash_balance", 0);

            // Log event to flurry
            FlurryInterface flurryInst = FlurryInterface.SharedInstance();
            Dictionary<string, string> flurryDict = flurryInst.FlurryDict;
            flurryDict.Clear();

            string deviceGroup = string.Empty;

            if (SystemInfo.deviceModel.IndexOf("iPad", StringComparison.OrdinalIgnoreCase) == -1)
                deviceGroup = "VC_iPhone";
            else
                deviceGroup = "VC_iPad";

            flurryDict.Add("Group Name", deviceGroup);
            flurryInst.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEGroupDevice);
        }
    }

    #endregion

    #region "Helper methods"

    /// <summary>
    /// Removes the store prefix from the ID if it appears, then prices IDs containing "paywall"
    /// through PaywallManager and all others through PowerupManager. A lookup result of -1 leaves
    /// the price at Int32.MaxValue, so an unknown product never fits a realistic balance.
    /// </summary>
    private int GetVirtualPriceForProduct(string iapProductId)
    {
        int price = Int32.MaxValue;

        // We get iapProductId from IAPInterface. So we need to extract actual productID 
        // from that
        string kPurchasePrefix = ("com.garvitra.zalretra." );
        int index = iapProductId.IndexOf(kPurchasePrefix);
        string kProductID = index < 0 ? iapProductId : iapProductId.Remove(index, kPurchasePrefix.Length);

        if (kProductID.Contains("paywall"))
        {
            PaywallManager manager = PaywallManager.SharedInstance();
            int paywallType = manager.GetPaywallWithProductId(kProductID);

            if (paywallType != -1)
                price = (int)Convert.ToDecimal(manager.GetPaywallValue((PaywallType)paywallType, PaywallParam.kPaywallParamVirtualPrice));
        }
        else
        {
            PowerupManager manager = PowerupManager.SharedInstance();
            int powerupType = manager.GetPowerupWithProductId(kProductID);

            if (powerupType != -1)
                price = (int)Convert.ToDecimal(manager.GetPowerupValue(powerupType, PowerupParam.kPowerupParamVirtualPrice));
        }

        return price;
    }

    /// <summary>
    /// Translates a CashPackParam into its key in a cash-pack dictionary; an unmapped value logs
    /// and returns string.Empty.
    /// </summary>
    private string GetCashPackParamString(CashPackParam param)
    {
        string paramStr = string.Empty;

        switch (param)
        {
            case CashPackParam.kCashPackCount:
                paramStr = "count";
                break;

            case CashPackParam.kCashPackDiscount:
                paramStr = "discount";
                break;

            case CashPackParam.kCashPackID:
                paramStr = "id";
                break;
                
            case CashPackParam.kCashPackImage:
                paramStr = "img";
                break;
                
            case CashPackParam.kCashPackName:
                paramStr = "name";
                break;
                
            case CashPackParam.kCashPackPrice:
                paramStr = "price";
                break;
                
            case CashPackParam.kCashPackProductID:
                paramStr = "product_id";
                break;

            default:
                DebugUtility.Log("Invalid cash pack param");
                break;

        }
        return paramStr;
    }

    public string GetFlurryParameterForCashPack(CashPackType type)
    {
        // as the index starts from zero in iTunesConnect
        string flurryValue = string.Format("Bolt Pack {0}", ((int)type + 1).ToString());
        return flurryValue;
    }

    /// <summary>
    /// Logs one parameter whose key is the pack name and whose value is the fixed word "Count".
    /// </summary>
    private void LogPurchaseEventToFlurry(CashPackType type)
    {
        FlurryInterface flurryInst = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryDict = flurryInst.FlurryDict;
        flurryDict.Clear();

        string paramKey = GetFlurryParameterForCashPack(type);
        flurryDict.Add( paramKey, "Count");
        flurryInst.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEVCPopularPacks);

    }

    /// <summary>
    /// Here the pack goes into the event name itself, for example "Bolt Pack 2_Purchased", while
    /// the single parameter stays fixed.
    /// </summary>
    private void LogAndroidPurchaseEvent(CashPackType pack_id)
    {
        FlurryInterface flurryInst = FlurryInterface.SharedInstance();
        Dictionary<string, string> flurryDict = flurryInst.FlurryDict;
        flurryDict.Clear();

        string bolts_pack_id = GetFlurryParameterForCashPack(pack_id);
        flurryDict.Add("Purchases", "Count");
        string eventQualifier = bolts_pack_id + "_Purchased";
        flurryInst.LogEvent(FlurryEventType.kFlurryEventWithParameter, eventQualifier);
    }

    private void LogPurchaseByLevelEventToFlurry(CashPackType type)
    {
        FlurryInterface flurryInst = FlurryInterface.SharedInstance();
        int levelIndex = Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel;

        Dictionary<string, string> flurryDict = flurryInst.FlurryDict;
        flurryDict.Clear();
        // The "000" format pads the level to three digits, so level 7 gives "Level 007" and level
        // 123 stays "Level 123".
        string levelKey = "Level " + levelIndex.ToString("000");

        string paramKey = GetFlurryParameterForCashPack(type);
        flurryDict.Add(levelKey, paramKey);
        flurryInst.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEBoltPurchase);
    }

    private void LogPurchaseByLevelEventToFlurryNew(CashPackType type)
    {
        FlurryInterface flurryInst = FlurryInterface.SharedInstance();

        // Falls back to the number of completed levels when mCurrentLevel is 0 or below.
        int levelIndex = Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel > 0 ? 
            Zalretra.GamePlayer.CIGamePlayer.Instance().mCurrentLevel : Zalretra.GameManager.CIGameManager.Instance().getNumberOfLevelsCompleted();
        
        Dictionary<string, string> facebookDict = flurryInst.FlurryDict;

        facebookDict.Clear();
        string levelKey = "Level " + levelIndex.ToString("000");

        string paramKey = GetFlurryParameterForCashPack(type);
        // The key and value are swapped relative to LogPurchaseByLevelEventToFlurry, mapping pack
        // name to level, and the same filled dictionary goes first to FacebookInterface and then
        // to the Flurry event.
        facebookDict.Add(paramKey, levelKey);
        FacebookInterface faceBookInst = FacebookInterface.SharedInstance();
        faceBookInst.LogEvent(FacebookEventType.kFbEventWithParameter, FacebookEvent.kPurchases, facebookDict);

        flurryInst.LogEvent(FlurryEventType.kFlurryEventWithParameter, FlurryEvent.kFEN_IAP_Purchases);
    }

    #endregion
}
