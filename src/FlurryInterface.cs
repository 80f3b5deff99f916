/*
 * Routes gameplay analytics to Flurry and, when mirroring is on, also to Apsalar. A caller picks a
 * FlurryEvent value, and GetEventNameForEvent turns it into a name string from FlurryKeys. The
 * level helpers fill that string's {0}/{1} placeholders with zero-padded level numbers, and
 * LogEvent sends the finished name to both services, with or without the shared FlurryDict
 * parameters. Before Apsalar receives a name, any leading bracketed level range is cut off. Access
 * goes through the SharedInstance singleton, which creates the component on first use; Awake
 * stores the instance and starts the Flurry session.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Chooses whether LogEvent and EndTimedEvent send only the event name, or the name plus the
/// current contents of FlurryDict.
/// </summary>
public enum FlurryEventType { kFlurryEventSimple, kFlurryEventWithParameter }
/// <summary>
/// These are the logical events callers pass in. Each becomes a string only through the switch in
/// GetEventNameForEvent, so a value with no case there resolves to an empty name.
/// </summary>
public enum FlurryEvent
{
	kFETest, kFELaunchPlay, kFESettings, kFELevelRanking, kFEGamesPlayed, kFELevelFailure, kFEPopularPacks, kFEVirality, kFEAbout, kFELevelProgression, kFELevelPassedEasy, kFELevelPassedMedium, kFELevelPassedHard, kFELevelCompleteByDay, kFEPurchaseByLevel, kFEPurchaseByDay, kFETrophies, kFELevelFailureDetailed, kFELocation, kFEPaywallAttempts, kFEPaywallSuccess, kFEExtraLife, kFELevelTarget, kFEPaywallPurchaseByDay, kFELifeRequest, kFEMovesSent, kFEPushNotification, kFEPushNotificationDialogue, kFESuccessTiming, kFEFailureTiming, kFEVCPaywallSuccess, kFEVCLevelCompleteByDay, kFEVCGamesPlayed, kFEVCPopularPacks, kFEPaywallDetailed, kFEGameRestart, kFELevelComplete, kFEiPadPlayer, kFEiPhonePlayer, kFEGroupDevice, kFEPurchaseWithBolts, kFEBoltPurchase, kFEOfferPackShown, kFEOfferPackPurchased, kFEFacebookOffer, kFEFacebookLoginBonus, kThemes, kFEGCLogin, kFEFacebookLogin, kFEInvite, kFELevelRankingNew, kFELevelStartBoosterNew, kFEInGameBoosterNew, kFELevelFailureNew, kFELevelPassedEasyNew, kFELevelPassedMediumNew, kFELevelPassedHardNew, kFELevelFailureDetailedNew, kFEGameLossBoosterNew, kFELevelTargetNew, kFEN_IAP_Purchases, kFEN_GS_Tips_Shown, kFEN_GC_Tips_Shown, kFEN_GS_Tips_Purchased, kFEN_GC_Tips_Purchased, kFE_Level_Vs_Bolts, kFollowing, kUnFollowing, kLevelMapTaps, kFEN_Daily_Bonus, kFreeBoltCredit, kFAQUrl, kFEN_Grid_Rotations, kZodiacButtonTaps, kFETutorialTaps, kFETutorial, kRateNowClicked, kLikeUsClicked, kOutOfLifeShown, kFEN_Offer_Pack_Shown, kFEN_Offer_Pack_Purchased, kFEN_Booster_with_Bolts, kFEN_Games_Passed_VHard, kFEChartboostRequest, kFEChartboostClicks, kFEChartboostImpressions, kFEAdMobRequest, kFEAdMobImpressions, kFEAdMobClicks, kFESupersonicRequest, kFESupersonicClicked, kFESupersonicShown, kFESupersonicCompletedViews, kFEBoltStoreOpen
}

/// <summary>
/// These are the event name strings sent to the analytics services. Names containing {0} and {1}
/// are templates for a level range and are filled only by LogLevelBasedEvent; sent through the
/// plain enum overload, the braces go out literally.
/// </summary>
public class FlurryKeys 
{
	public const string kFKTest					= "Test";
	public const string kFKLaunchPlay			= "Launch: Play";
	public const string kFKSettings				= "Settings";
	/// <summary>
	/// The "[Levels {0} to {1}]" prefix is filled with a 15-level bucket, for example "[Levels 016
	/// to 030]". TrimEventNameForApsalar removes it again before the Apsalar copy is sent.
	/// </summary>
	public const string kFKLevelRanking			= "[Levels {0} to {1}] Game Balance: Level Ranking";
	public const string kFKGamesPlayed			= "[Levels {0} to {1}] Games Played";
	public const string kFKLevelFailure			= "[Levels {0} to {1}] Failures";
	public const string kFKPopularPacks			= "IAP Purchase - Popular Packs";
	public const string kFKVirality				= "Virality: Shares Per Level";
	public const string kFKAbout				= "Launch: About";
	public const string kFKLevelProgression		= "Game Progression: Level Progression";
	public const string kFKLevelPassedEasy		= "[Levels {0} to {1}] Games Passed Easy";
	public const string kFKLevelPassedMedium	= "[Levels {0} to {1}] Games Passed Medium";
	public const string kFKLevelPassedHard		= "[Levels {0} to {1}] Games Passed Hard";
	public const string kFKLevelCompleteByDay	= "Level Complete vs Day of Install";
	public const string kFKPurchaseByLevel		= "IAP Purchase By Level";
	public const string kFKPurchaseByDay		= "IAP Purchase By Day";
	public const string kFKTrophies				= "Trophies";
	public const string kFKLevelFailureDetailed	= "[Levels {0} to {1}] Failures Detailed";
	public const string kFKLocation				= "Launch: Location";
	public const string kFKPaywallAttempts		= "Paywall Attempts";
	public const string kFKPaywallSuccess		= "Paywall Success";
	public const string kFKExtraLife			= "Extra Life";
	public const string kFKLevelTarget			= "[Levels {0} to {1}] Game Balance: Level Targets";
	public const string kFKPaywallPurchaseByDay	= "IAP Paywall Purchase By Day";
	public const string kFKLifeRequest			= "[Levels {0} to {1}] Life Requests";
	public const string kFKMovesSent			= "[Levels {0} to {1}] Moves Sent";
	public const string kFKPushNotification		= "Push Notification";
	public const string kFKPushNotificationDialogue	= "Push Notification Dialogue";
	public const string kFKSuccessTiming		= "Game Balance: Success Timing";
	public const string kFKFailureTiming		= "Game Balance: Failure Timing";
	public const string kFKVCPaywallSuccess		= "VC Paywall Success";
	public const string kFKVCLevelCompleteByDay	= "VC Level Complete vs. Day of Install";
	public const string kFKVCGamesPlayed		= "[Levels {0} to {1}] VC Games Played";
	public const string kFKVCPopularPacks		= "VC Purchases - Popular Packs";
	public const string kFKPaywallDetailed		= "Paywalls Detailed";
	public const string kFKGameRestart			= "[Levels {0} to {1}] Game Restart Button";
	/// <summary>
	/// Has a single placeholder, which LogLevelCompletedEvent fills with the level padded to three
	/// digits, as in "Level 007 Completed".
	/// </summary>
	public const string kFKLevelComplete		= "Level {0} Completed";
	public const string kFKiPadPlayer			= "iPad Players";
	public const string kFKiPhonePlayer			= "iPhone Players";
	public const string kFKGroupDevice			= "AB Test Group and Device";
	public const string kFKPurchaseWithBolts	= "[Levels {0} to {1}] VC Booster with Bolts";
	public const string kFKBoltPurchase			= "[Levels {0} to {1}] VC IAP Purchase by Level";
	public const string kFKOfferPackShown		= "[Levels {0} to {1}] Offer Pack Shown";
	public const string kFKOfferPackPurchased	= "[Levels {0} to {1}] Offer Pack Purchased";
	public const string kFKFacebookOffer		= "[Levels {0} to {1}] Facebook Offer Claims";
	public const string kFKFacebookLoginBonus	= "[Levels {0} to {1}] Facebook Login Bonus";
	public const string kThemes					= "Backgrounds";
	public const string kFKGCLogin				= "Enabled Game Center";
	public const string kFkInvite				= "Facebook_Invite";
	public const string kFKFacebookLogin		= "Facebook_Login";
	public const string kRateNowClicked 		= "Rate_Us_Dialog";
	public const string kFollowing  			= "Follow_Players";
	public const string kUnFollowing 			= "UnFollow_Players";
	public const string kLevelMapTaps  			= "LevelMap_Button_Taps";
	public const string kDailyBonus 			= "Daily_Login_Bonus";
	public const string kFreeBoltCredit 		= "Free_bolt_Credit";
	public const string kFAQUrl 	 			= "FAQ_Url";
	public const string kGridRotation 			= "Game_Grid_Rotation";
	public const string kZodiacButtonTaps 		= "Zodiac_Button_Taps";
	public const string kFKTutorialTaps 		= "Tutorial_Button_Taps";
	public const string kFKTutorial 			= "Tutorial";
	public const string kLikeUsClicked  	    = "Facebook_Likes";
    /// <summary>
    /// These N_-prefixed names have no level placeholder, so they are logged as they are. Since
    /// they contain no '[', they also reach Apsalar unchanged.
    /// </summary>
    public const string kFKLevelRankingNew      = "N_Game Balance: Level Ranking";
    public const string kFKLevelStartBoosterNew = "N_Balance: Boosters - Level Start";
    public const string kFKInGameBoosterNew     = "N_Balance: Boosters - In Game";
    public const string kFKLevelFailureNew      = "N_Failures";
    public const string kFKLevelPassedEasyNew   = "N_Games Passed Easy";
    public const string kFKLevelPassedMediumNew = "N_Games Passed Medium";
    public const string kFKLevelPassedHardNew   = "N_Games Passed Hard";
    public const string kFKLevelFailureDetailedNew   = "N_Failures Detailed";
    public const string kFKGameLossBoosterNew         = "N_Balance: Boosters - Game Loss";
	public const string kFKLevelTargetNew       = "N_Game Balance: Level Targets";
    public const string kFKN_IAP_Purchases      = "N_IAP Purchases";
    public const string kFKN_GS_Tips_Shown = "Game Start - Tips Shown";
    public const string kFKN_GC_Tips_Shown = "Game Completion - Tips Shown";
    public const string kFKN_GS_Tips_Purchased = "Game Start - Tips Purchased";
    public const string kFKN_GC_Tips_Purchased = "Game Completion - Tips Purchased";
    public const string kFK_Level_Vs_Bolts = "Level vs. Bolts";
    public const string kFKOutOfLifeShown       = "Out of Lives";
    public const string kFKN_Offer_Pack_Shown = "N_Offer_Pack_Shown";
    public const string kFKN_Offer_Pack_Purchased = "N_Offer_Pack_Purchased";
    public const string kFKN_Booster_with_Bolts = "N_Booster_with_Bolts";
    public const string kFKN_Games_Passed_VHard = "N_Games_Passed_VHard";

    /// <summary>
    /// Ad-network request, impression and click counters. GetEventNameForEvent maps the matching
    /// FlurryEvent values onto these.
    /// </summary>
    public const string kFKChartboostRequest = "Chartboost_Requests";
    public const string kFKChartboostImpressions = "Chartboost_Impressions";
    public const string kFKChartboostClicks = "Chartboost_Clicks";

    public const string kFKAdMobRequest = "AdMob_Requests";
    public const string kFKAdMobImpressions = "AdMob_Impressions";
    public const string kFKAdMobClicks = "AdMob_Clicks";

    public const string kFKSupersonicClicks = "Supersonic_Clicks";
    public const string kFKSupersonicShown = "Supersonic_Shown";
    public const string kFKSupersonicRequest = "Supersonic_Request";
    public const string kFKSupersonicCompletedViews = "Supersonic_CompletdViews";

    public const string kFKBoltsStore = "BoltsStore_Open";
}


public class FlurryInterface : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it and it can be switched per object in the inspector. When
    /// false, only Flurry receives events and the timed-event warnings are not logged.
    /// </summary>
    public bool                             m_postEventsToAppsalar = true;
    
    /// <summary>
    /// Backing store for FlurryDict. It is created lazily on first access and then reused for every
    /// parameterised event.
    /// </summary>
    Dictionary<string, string>              m_flurryParamDict;
    /// <summary>
    /// A shared, mutable parameter set. Callers fill it before logging a kFlurryEventWithParameter
    /// event, and this class never clears it, so entries stay in place for later events unless the
    /// caller removes them.
    /// </summary>
    public Dictionary<string, string> FlurryDict   { get { if (null == m_flurryParamDict) { m_flurryParamDict = new Dictionary<string, string>(); } return m_flurryParamDict; } }


    /// <summary>
    /// Runs both for an instance placed in a scene and for one created by SharedInstance, because
    /// Unity calls Awake inside AddComponent on an active object.
    /// </summary>
    void        Awake()
    {
        // The most recently awakened instance becomes the shared one; a second instance would
        // replace the stored reference.
        s_globalRef     = this;
        // The session starts here, before any LogEvent call can reach Flurry; the second argument
        // is passed as false.
        FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false); 
	}

    /// <summary>
    /// Reports whether an event is in the fixed list below. The enum overload of LogEvent drops
    /// such events and sends nothing to either service.
    /// </summary>
    bool isRedundantEvent(FlurryEvent eventName)
    {
        // The array is rebuilt on every call. It holds 21 events, including kFETest and several
        // bracketed level-range events such as kFELevelFailure.
        FlurryEvent[] events = {
                                                    FlurryEvent.kFEN_GS_Tips_Shown,
                                                    FlurryEvent.kFEN_GS_Tips_Purchased,
                                                    FlurryEvent.kFEAbout,
                                                    FlurryEvent.kFELaunchPlay,
                                                    FlurryEvent.kFELevelTarget,
                                                    FlurryEvent.kFELevelRanking,
                                                    FlurryEvent.kFELevelPassedHard,
                                                    FlurryEvent.kFEVCPopularPacks,
                                                    FlurryEvent.kFEBoltPurchase,
                                                    FlurryEvent.kFEOfferPackShown,
                                                    FlurryEvent.kFELevelFailureDetailed,
                                                    FlurryEvent.kFELevelFailure,
                                                    FlurryEvent.kFEGamesPlayed,
                                                    FlurryEvent.kFEVCLevelCompleteByDay,
                                                    FlurryEvent.kFELevelPassedEasy,
                                                    FlurryEvent.kFELevelPassedMedium,
                                                    FlurryEvent.kFELocation,
                                                    FlurryEvent.kFEPurchaseWithBolts,
                                                    FlurryEvent.kFEOfferPackPurchased,
                                                    FlurryEvent.kFEGroupDevice,
                                                    FlurryEvent.kFETest
                                                };

        // A linear LINQ Contains search over the enum values.
        return events.Contains(eventName);
    }

    /// <summary>
    /// Both Awake and SharedInstance set this, so after either path the same reference is returned.
    /// </summary>
    static FlurryInterface  s_globalRef     = null;
    /// <summary>
    /// Creates the analytics object on the first call if no instance has awakened yet; every later
    /// call returns the stored reference.
    /// </summary>
    public static FlurryInterface   SharedInstance()
    {
        if (null == s_globalRef)
        {
            // The new object is parented under the shared interface-utility GameObject, so it is
            // destroyed along with that parent.
            GameObject interfaceUtilityParent = InterfaceUtility.GetInterfaceUtilityParent();

            GameObject	Temp	            = new GameObject("FlurryInterface");
			Temp.transform.parent			= interfaceUtilityParent.transform;

			// AddComponent triggers Awake, which already stores the instance and starts the
			// session; this assignment stores the same reference.
			s_globalRef = Temp.AddComponent<FlurryInterface>();
        }
        
        return s_globalRef;
    }


    /// <summary>
    /// Sends an already resolved name. Unlike the enum overload, it skips the redundancy filter, so
    /// the level helpers and direct string callers always reach the services.
    /// </summary>
    public void LogEvent(FlurryEventType eventType, string eventName, bool isTimed = false)
    {
        DebugUtility.Log("Analytics event name " + eventName);

        // Any value outside the two enum members falls through to default and sends nothing, but
        // the timed warning below still runs.
        switch (eventType)
        {
            case FlurryEventType.kFlurryEventSimple :
                {
                    // isTimed goes only to Flurry; Apsalar receives a plain one-off event whatever
                    // the flag is.
                    FlurryAnalytics.logEvent(eventName, isTimed);

                    if(m_postEventsToAppsalar)
                    {
                        // Apsalar receives the trimmed name, so "[Levels 001 to 015] Failures"
                        // becomes "Failures".
                        Apsalar.SendEvent(TrimEventNameForApsalar(eventName));
                    }
                }
                break;
            case FlurryEventType.kFlurryEventWithParameter :
                {
                    // Sends the current FlurryDict contents. If the dictionary is empty, the event
                    // is still logged, just without parameters.
                    FlurryAnalytics.logEvent(eventName, FlurryDict, isTimed);

                    if(m_postEventsToAppsalar)
                    {
						// Copies the string values into a new object-valued dictionary, the type
						// the Apsalar call takes. Later edits to FlurryDict do not affect this
						// copy.
						Dictionary<string, object> dict = FlurryDict.ToDictionary(item => item.Key, item => (object) item.Value);
                        Apsalar.SendEvent(dict, TrimEventNameForApsalar(eventName));
                    }
                }
                break;
            default :
                {
                    DebugUtility.Log("Unknown Flurry Event Type!!");
                }
                break;
        }

        // Logged after sending, because the Apsalar copy of a timed event carries no duration.
        if(m_postEventsToAppsalar && isTimed)
        {
            DebugUtility.Log("Cant post timed event to Apsalar!!");
        }
    }

    /// <summary>
    /// Closes a timed Flurry event by name. The name is sent as it is, so it has to match the
    /// logged one, including any level range already filled in.
    /// </summary>
    public void EndTimedEvent(FlurryEventType eventType, string eventName)
    {
        switch (eventType)
        {
            case FlurryEventType.kFlurryEventSimple :
                {
                    FlurryAnalytics.endTimedEvent(eventName);
                }
                break;
            case FlurryEventType.kFlurryEventWithParameter :
                {
                    // Sends FlurryDict again as the closing parameters. These differ from the
                    // opening ones if the caller changed the dictionary in between.
                    FlurryAnalytics.endTimedEvent(eventName, FlurryDict);
                }
                break;
            default :
                {
                    DebugUtility.Log("Unknown Flurry Event Type!!");
                }
                break;
        }

        // Apsalar is never called here; this message is logged whenever mirroring is enabled.
        if(m_postEventsToAppsalar)
        {
            DebugUtility.Log("Cant post timed event to Apsalar!!");
        }
    }

    /// <summary>
    /// Filters out events listed by isRedundantEvent, then resolves the name and forwards it. A
    /// filtered event produces not even the debug log line.
    /// </summary>
    public void LogEvent(FlurryEventType eventType, FlurryEvent flrryEvt, bool isTimed = false)
    {
        if(!isRedundantEvent(flrryEvt))
        {
        string eventName = GetEventNameForEvent(flrryEvt);
        LogEvent(eventType, eventName, isTimed);
    }
    }
    /// <summary>
    /// There is no redundancy check here, so a timed event is closed even if it is in the filtered
    /// list.
    /// </summary>
    public void EndTimedEvent(FlurryEventType eventType, FlurryEvent flrryEvt)
    {
        string eventName = GetEventNameForEvent(flrryEvt);
        EndTimedEvent(eventType, eventName);
    }

    /// <summary>
    /// For templates with the "[Levels {0} to {1}]" prefix: puts the level into a bucket of fifteen
    /// and formats both bounds with three digits before sending.
    /// </summary>
    public void LogLevelBasedEvent(FlurryEventType eventType, FlurryEvent flrryEvt, int level, bool isTimed = false)
    {
        string eventName = string.Empty;
        // For a level of zero or below the name stays empty, and LogEvent is still called with the
        // empty string.
        if (level > 0)
        {
			// n counts complete buckets of fifteen; the remainder test below decides whether this
			// level closes its bucket.
			int n = level / 15;
            string eventNameTemp = GetEventNameForEvent(flrryEvt);
            if (level % 15 != 0)
            {
                // Level not a multiple of 15, for example 16: n = 1, so the bounds are 1*15+1 = 16
                // and 2*15 = 30, formatted as "016" and "030".
                eventName = string.Format(eventNameTemp, ((n * 15) + 1).ToString("000"), ((n + 1) * 15).ToString("000"));
            }
            else
            {
                // A multiple of 15 belongs to the bucket it closes. For 15: n = 1, so the bounds
                // are 0*15+1 = 1 and 15, giving "001" to "015" rather than a new bucket starting
                // at 16.
                eventName = string.Format(eventNameTemp, (((n - 1) * 15) + 1).ToString("000"), (n * 15).ToString("000"));
            }
        }

        // Goes through the string overload, so the isRedundantEvent filter does not apply to
        // level-based events.
        LogEvent(eventType, eventName, isTimed);

    }

    /// <summary>
    /// Fills a single-placeholder {0} template with the level.
    /// </summary>
    public void LogLevelCompletedEvent(FlurryEventType eventType, FlurryEvent flrryEvt, int level, bool isTimed = false)
    {
		string eventName				= string.Empty;
		if (level > 0)
        {
            string eventNameTemp		= GetEventNameForEvent(flrryEvt);
            // For example, level 7 with kFKLevelComplete gives "Level 007 Completed". The "000"
            // format only sets a minimum width, so level 1200 prints all four digits.
            eventName				    = string.Format(eventNameTemp, level.ToString("000"));
        }

        // As in the bucketed helper, a level of zero or less leaves the name empty but still logs
        // it.
        LogEvent(eventType, eventName, isTimed);
    }

    /// <summary>
    /// A pure lookup from enum to FlurryKeys string. It returns templates unformatted and leaves
    /// placeholder filling to the callers.
    /// </summary>
    string GetEventNameForEvent(FlurryEvent flrryEvt)
    {
		string eventName					= string.Empty;

        // Some cases map to keys with differently named constants, for example kFEN_Daily_Bonus to
        // kDailyBonus and kFEN_Grid_Rotations to kGridRotation, so the mapping has to be read here
        // rather than inferred from the names.
        switch (flrryEvt)
        {
			case FlurryEvent.kFETest :
				eventName = FlurryKeys.kFKTest;
			break;

			case FlurryEvent.kFELaunchPlay :
				eventName = FlurryKeys.kFKLaunchPlay;
			break;

			case FlurryEvent.kFESettings :
				eventName = FlurryKeys.kFKSettings;
			break;

			case FlurryEvent.kFELevelRanking :
				eventName = FlurryKeys.kFKLevelRanking;
			break;

			case FlurryEvent.kFEGamesPlayed :
				eventName = FlurryKeys.kFKGamesPlayed;
			break;

			case FlurryEvent.kFELevelFailure :
				eventName = FlurryKeys.kFKLevelFailure;
			break;

			case FlurryEvent.kFEPopularPacks :
				eventName = FlurryKeys.kFKPopularPacks;
			break;

			case FlurryEvent.kFEVirality :
				eventName = FlurryKeys.kFKVirality;
			break;

			case FlurryEvent.kFEAbout :
				eventName = FlurryKeys.kFKAbout;
			break;

			case FlurryEvent.kFELevelProgression :
				eventName = FlurryKeys.kFKLevelProgression;
			break;

			case FlurryEvent.kFELevelPassedEasy :
				eventName = FlurryKeys.kFKLevelPassedEasy;
			break;

			case FlurryEvent.kFELevelPassedMedium :
				eventName = FlurryKeys.kFKLevelPassedMedium;
			break;

			case FlurryEvent.kFELevelPassedHard :
				eventName = FlurryKeys.kFKLevelPassedHard;
			break;

			case FlurryEvent.kFELevelCompleteByDay :
				eventName = FlurryKeys.kFKLevelCompleteByDay;
			break;

			case FlurryEvent.kFEPurchaseByLevel :
				eventName = FlurryKeys.kFKPurchaseByLevel;
			break;

			case FlurryEvent.kFEPurchaseByDay :
				eventName = FlurryKeys.kFKPurchaseByDay;
			break;

			case FlurryEvent.kFETrophies :
				eventName = FlurryKeys.kFKTrophies;
			break;

			case FlurryEvent.kFELevelFailureDetailed :
				eventName = FlurryKeys.kFKLevelFailureDetailed;
			break;

			case FlurryEvent.kFELocation :
				eventName = FlurryKeys.kFKLocation;
			break;

			case FlurryEvent.kFEPaywallAttempts :
				eventName = FlurryKeys.kFKPaywallAttempts;
			break;

			case FlurryEvent.kFEPaywallSuccess :
				eventName = FlurryKeys.kFKPaywallSuccess;
			break;

			case FlurryEvent.kFEExtraLife :
				eventName = FlurryKeys.kFKExtraLife;
			break;

			case FlurryEvent.kFELevelTarget :
				eventName = FlurryKeys.kFKLevelTarget;
			break;

			case FlurryEvent.kFEPaywallPurchaseByDay :
				eventName = FlurryKeys.kFKPaywallPurchaseByDay;
			break;

			case FlurryEvent.kFELifeRequest :
				eventName = FlurryKeys.kFKLifeRequest;
			break;

			case FlurryEvent.kFEMovesSent :
				eventName = FlurryKeys.kFKMovesSent;
			break;

			case FlurryEvent.kFEPushNotification :
				eventName = FlurryKeys.kFKPushNotification;
			break;

			case FlurryEvent.kFEPushNotificationDialogue :
				eventName = FlurryKeys.kFKPushNotificationDialogue;
			break;

			case FlurryEvent.kFESuccessTiming :
				eventName = FlurryKeys.kFKSuccessTiming;
			break;

			case FlurryEvent.kFEFailureTiming :
				eventName = FlurryKeys.kFKFailureTiming;
			break;

			case FlurryEvent.kFEVCPaywallSuccess :
				eventName = FlurryKeys.kFKVCPaywallSuccess;
			break;

			case FlurryEvent.kFEVCLevelCompleteByDay :
				eventName = FlurryKeys.kFKVCLevelCompleteByDay;
			break;

			case FlurryEvent.kFEVCGamesPlayed :
				eventName = FlurryKeys.kFKVCGamesPlayed;
			break;

			case FlurryEvent.kFEVCPopularPacks :
				eventName = FlurryKeys.kFKVCPopularPacks;
			break;

			case FlurryEvent.kFEPaywallDetailed :
				eventName = FlurryKeys.kFKPaywallDetailed;
			break;

			case FlurryEvent.kFEGameRestart :
				eventName = FlurryKeys.kFKGameRestart;
			break;

			case FlurryEvent.kFELevelComplete :
				eventName = FlurryKeys.kFKLevelComplete;	
			break;

			case FlurryEvent.kFEiPadPlayer :
				eventName = FlurryKeys.kFKiPadPlayer;
			break;

			case FlurryEvent.kFEiPhonePlayer :
				eventName = FlurryKeys.kFKiPhonePlayer;
			break;

			case FlurryEvent.kFEGroupDevice :
				eventName = FlurryKeys.kFKGroupDevice;
			break;

			case FlurryEvent.kFEPurchaseWithBolts :
				eventName = FlurryKeys.kFKPurchaseWithBolts;
			break;

			case FlurryEvent.kFEBoltPurchase :
				eventName = FlurryKeys.kFKBoltPurchase;
			break;

			case FlurryEvent.kFEOfferPackShown :
				eventName = FlurryKeys.kFKOfferPackShown;
			break;

			case FlurryEvent.kFEOfferPackPurchased :
				eventName = FlurryKeys.kFKOfferPackPurchased;
			break;

			case FlurryEvent.kFEFacebookOffer :
				eventName = FlurryKeys.kFKFacebookOffer;
			break;

			case FlurryEvent.kFEFacebookLoginBonus :
				eventName = FlurryKeys.kFKFacebookLoginBonus;
			break;
            
            case FlurryEvent.kThemes:
                eventName = FlurryKeys.kThemes;
            break;

            case FlurryEvent.kFEGCLogin:
                eventName = FlurryKeys.kFKGCLogin;
            break;
                
            case  FlurryEvent.kFEFacebookLogin:
                eventName = FlurryKeys.kFKFacebookLogin;
            break;

            case FlurryEvent.kFEInvite:
                eventName = FlurryKeys.kFkInvite;
            break;

            case	FlurryEvent.kFELevelRankingNew:
                eventName = FlurryKeys.kFKLevelRankingNew;
            break;

            case	FlurryEvent.kFELevelStartBoosterNew:
                eventName = FlurryKeys.kFKLevelStartBoosterNew;
            break;

            case	FlurryEvent.kFEInGameBoosterNew:
                eventName = FlurryKeys.kFKInGameBoosterNew;
            break;

            case	FlurryEvent.kFELevelFailureNew:
                eventName = FlurryKeys.kFKLevelFailureNew;
            break;

            case	FlurryEvent.kFELevelPassedEasyNew:
                eventName = FlurryKeys.kFKLevelPassedEasyNew;
            break;

            case	FlurryEvent.kFELevelPassedMediumNew:
                eventName = FlurryKeys.kFKLevelPassedMediumNew;
            break;

            case	FlurryEvent.kFELevelPassedHardNew:
                eventName = FlurryKeys.kFKLevelPassedHardNew;
            break;

            case	FlurryEvent.kFELevelFailureDetailedNew:
                eventName = FlurryKeys.kFKLevelFailureDetailedNew;
            break;

            case	FlurryEvent.kFEGameLossBoosterNew:
                eventName = FlurryKeys.kFKGameLossBoosterNew;
            break;

            case	FlurryEvent.kFELevelTargetNew:
                eventName = FlurryKeys.kFKLevelTargetNew;
            break;

            case	FlurryEvent.kFEN_IAP_Purchases:
                eventName = FlurryKeys.kFKN_IAP_Purchases;
                break;

            case FlurryEvent.kFEN_GS_Tips_Shown:
                eventName = FlurryKeys.kFKN_GS_Tips_Shown;
            break;

            case FlurryEvent.kFEN_GC_Tips_Shown:
                eventName = FlurryKeys.kFKN_GC_Tips_Shown;
            break;

            case FlurryEvent.kFEN_GS_Tips_Purchased:
                eventName = FlurryKeys.kFKN_GS_Tips_Purchased;
            break;

            case FlurryEvent.kFEN_GC_Tips_Purchased:
                eventName = FlurryKeys.kFKN_GC_Tips_Purchased;
            break;

            case FlurryEvent.kFE_Level_Vs_Bolts:
                eventName = FlurryKeys.kFK_Level_Vs_Bolts;
            break;

            case FlurryEvent.kFollowing:
                eventName = FlurryKeys.kFollowing;
                break;

            case FlurryEvent.kUnFollowing:
                eventName = FlurryKeys.kUnFollowing;
                break;

            case FlurryEvent.kLevelMapTaps:
                eventName = FlurryKeys.kLevelMapTaps;
                break;

            case FlurryEvent.kFEN_Daily_Bonus:
                eventName = FlurryKeys.kDailyBonus;
                break;

            case FlurryEvent.kFreeBoltCredit:
                eventName = FlurryKeys.kFreeBoltCredit;
                break;

            case FlurryEvent.kFAQUrl:
                eventName = FlurryKeys.kFAQUrl;
                break;

            case FlurryEvent.kFEN_Grid_Rotations:
                eventName = FlurryKeys.kGridRotation;
                break;

            case FlurryEvent.kZodiacButtonTaps:
                eventName = FlurryKeys.kZodiacButtonTaps;
                break;

            case FlurryEvent.kFETutorialTaps:
                eventName = FlurryKeys.kFKTutorialTaps;
                break;

            case FlurryEvent.kFETutorial:
                eventName = FlurryKeys.kFKTutorial;
                break;

            case FlurryEvent.kRateNowClicked :
                eventName = FlurryKeys.kRateNowClicked;
                break;

            case FlurryEvent.kLikeUsClicked :
                eventName = FlurryKeys.kLikeUsClicked;
            break;

            case FlurryEvent.kOutOfLifeShown:
                eventName = FlurryKeys.kFKOutOfLifeShown;
            break;

            case FlurryEvent.kFEN_Offer_Pack_Shown:
                eventName = FlurryKeys.kFKN_Offer_Pack_Shown;
            break;

            case FlurryEvent.kFEN_Offer_Pack_Purchased:
                eventName = FlurryKeys.kFKN_Offer_Pack_Purchased;
            break;

            case FlurryEvent.kFEN_Booster_with_Bolts:
                eventName = FlurryKeys.kFKN_Booster_with_Bolts;
            break;

            case FlurryEvent.kFEN_Games_Passed_VHard:
                eventName = FlurryKeys.kFKN_Games_Passed_VHard;
            break;

            case FlurryEvent.kFEChartboostRequest:
                eventName = FlurryKeys.kFKChartboostRequest;
            break;

            case FlurryEvent.kFEChartboostClicks:
                eventName = FlurryKeys.kFKChartboostClicks;
            break;

            case FlurryEvent.kFEChartboostImpressions:
                eventName = FlurryKeys.kFKChartboostImpressions;
            break;

            case FlurryEvent.kFEAdMobRequest:
                eventName = FlurryKeys.kFKAdMobRequest;
            break;

            case FlurryEvent.kFEAdMobImpressions:
                eventName = FlurryKeys.kFKAdMobImpressions;
            break;

            case FlurryEvent.kFEAdMobClicks:
                eventName = FlurryKeys.kFKAdMobClicks;
            break;

            case FlurryEvent.kFESupersonicRequest:
                eventName = FlurryKeys.kFKSupersonicRequest;
            break;

            case FlurryEvent.kFESupersonicClicked:
                eventName = FlurryKeys.kFKSupersonicClicks;
            break;

            case FlurryEvent.kFESupersonicShown:
                eventName = FlurryKeys.kFKSupersonicShown;
            break;

            case FlurryEvent.kFESupersonicCompletedViews:
                eventName = FlurryKeys.kFKSupersonicCompletedViews;
            break;

            case FlurryEvent.kFEBoltStoreOpen:
                eventName = FlurryKeys.kFKBoltsStore;
            break;

			// Unmapped values are logged and return the empty string set above.
			default :
				DebugUtility.Log("Unknown Flurry Event!!");
			break;
        }

        // An empty result still flows on to LogEvent through every caller.
        return eventName;
    }

    /// <summary>
    /// If the name contains a '[' anywhere, cuts everything up to the first ']' plus the one
    /// character after it, so the Apsalar name no longer varies by level range.
    /// </summary>
    string TrimEventNameForApsalar(string inEventName)
    {
        string eventName    = inEventName;
        // Names without '[' pass through unchanged.
        if (inEventName.IndexOf('[') != -1)
        {
            int closeIndex      = inEventName.IndexOf(']');
            // If there is a '[' but no ']', the name is also left unchanged.
            if (closeIndex != -1)
            {
                // Skips the ']' and the space after it. In "[Levels 001 to 015] Games Played" the
                // ']' sits at index 18, so the result starts at index 20 and reads "Games Played".
                int trimmedLength  = inEventName.Length - (closeIndex + 2);
                eventName   = inEventName.Substring(closeIndex + 2, trimmedLength);
            }
        }
        DebugUtility.Log("Apsalar event " + eventName);
        return eventName;
    }
}
