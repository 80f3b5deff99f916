/*
 * Collects the fixed values the game shares across its code into one internal static class. These
 * are board and word-rule numbers, field names for server request and response messages, keys for
 * locally stored player data and game config, text lookup keys, third-party ids, and two in-app
 * purchase product id lists. All members except the two arrays are const, so the compiler copies
 * each value into every place that uses it. The two product id arrays are static readonly fields
 * read at run time. Several constants share one string value, and any value containing {0} must
 * pass through string.Format before it is used as a key.
 */
using Zalretra.GameEngine;
using UnityEngine;

namespace Zalretra.Constants
{
    /// <summary>
    /// Being static and internal, the class can't be instantiated or reached outside its assembly,
    /// and members are read as CIConstants.Name; changing a value changes every key or message
    /// built from it at once.
    /// </summary>
    internal static class CIConstants
    {
        /// <summary>
        /// Used as the unset marker: CICellData and CISpecialCellData start mPos, mMove and mTime
        /// at this value. So -1 in those fields means "no value" rather than cell index 0. Because
        /// mTime is a double, it holds -1.0.
        /// </summary>
        public const int INV_CELL = -1;
        public const int MAX_WORD_LEN = 13;
        public const int NUM_VARIANTS = 4;
        /// <summary>
        /// Integer thresholds, one for each special kind that CICellType also names and
        /// CIWordHistory counts; they rise from 3 to 6, and the time threshold equals the wild one.
        /// </summary>
        public const int mLengthForGreen = 4;
        public const int mLengthForGold = 5;
        public const int mLengthForSuper = 6;
        public const int mLengthForTime = 3;

        // Added for wild card tile...

        public const int mLengthForWild = 3;
        /// <summary>
        /// Word counts for six kinds, including ingredients; all are 3, yet each can be tuned
        /// alone, and CIWordHistory keeps one short counter per kind.
        /// </summary>
        public const int mWordCountForGreen = 3;
        public const int mWordCountForGold = 3;
        public const int mWordCountForSuper = 3;
        public const int mWordCountForTime = 3;
        public const int mWordCountForWild = 3;
        public const int mWordCountForIngredient = 3;
        /// <summary>
        /// Declared float, unlike the int constants above, so expressions mixing them with ints are
        /// computed in floating point rather than by integer division.
        /// </summary>
        public const float mTimerBurstTime = 90f;
        public const float mShakeThreshold = 7f;
        public const float mFreezeDuration = 10f;
        /// <summary>
        /// A character-count threshold kept apart from the tile length thresholds, although its
        /// value 6 equals mLengthForSuper.
        /// </summary>
        public const int mReinforcementTextMinLength = 6;

        public const string kInterfaceUtilityParent = "InterfaceUtility";
        /// <summary>
        /// These hold key names, not token values; whatever stores tokens under them must read them
        /// back with the same exact strings.
        /// </summary>
        public const string kFBAccessToken = "FBAccessToken";
        public const string kFBAppAccessToken = "FBAppAccessToken";
        /// <summary>
        /// Kept as literal display text, unlike the snake_case values further down that act as
        /// lookup keys for text.
        /// </summary>
        public const string kFBTellAFriendMsg = "Play the new SpellUp game!!";
        public const string kFBTellAFriendDownloadLink = "www.studio.example";
        public const string kFAQLink = "http://studio.example/spellup/faq/";
        /// <summary>
        /// Composite format string needing three arguments for {0}, {1} and {2}; string.Format with
        /// fewer throws FormatException, and Format(kFBPostResultMsg, a, b, c) places a, then b,
        /// then c.
        /// </summary>
        public const string kFBPostResultMsg = "{0} has blazed past {1} score in #Dhoom3TheGame ! Think you can do better? Prove it! {2}";
        /// <summary>
        /// Arguments appear out of order and with a line break: Format(kFBPostBeatFriendMsg, x, y,
        /// z) gives x, the fixed words, a newline, then z, then y; it still needs three arguments.
        /// </summary>
        public const string kFBPostBeatFriendMsg = "{0} could beat the score of\n {2} in{1}#Dhoom3Game";
        public const string kFBAppId = "YOUR_FACEBOOK_APP_ID";
        public const string kFBAppSecret = "YOUR_FACEBOOK_APP_SECRET";
        /// <summary>
        /// Matched as exact strings, so the mixed case of these values is part of the key.
        /// </summary>
        public const string kFBAllFriends = "AllFriends";
        public const string kFBFriendsScoreAboveMe = "FriendsScoreAboveMe";
        /// <summary>
        /// Snake_case values such as these read as lookup keys rather than the text shown to the
        /// player.
        /// </summary>
        public const string kFBInviteFriendMessageTitle = "invite_friends";
        public const string kFBInviteFriendMessage = "play_this_game";

        public const string kProductName = "SpellUp";
	    public const string kAndroidLicenseKey = "YOUR_ANDROID_LICENSE_KEY";
	    public const string kAndroidTestKey = "YOUR_ANDROID_TEST_LICENSE_KEY";

	    public const string kProductPlayStoreID = "YOUR_PLAY_STORE_PROJECT_ID";
	    public const string kProductPushIOID = "YOUR_PUSH_API_KEY";
	    public const string kBundleIdentifier = "com.garvitra.zalretra";
	    /// <summary>
	    /// Two separate version strings with different values; changing one leaves the other as it
	    /// is, so each must be updated on its own.
	    /// </summary>
	    public const string kBundleVersion = "1.04";
        public const string kBundleVersionForDisplay = "1.0.2";


        #region Config string for various userInfo
	    //Power up configs
	    public const string kPowerupBoosters = "boosters";
	    /// <summary>
	    /// Top-level group names for power-up config; as exact keys they must match the config data
	    /// character for character, spelling included.
	    /// </summary>
	    public const string kPowerupStratergizers = "stratergizers";
	    public const string kPowerupSaveMes = "savemes";
	    public const string kPowerupComboPacks = "combopacks";

	    /// <summary>
	    /// Field names inside each power-up entry. Values such as name, id, price and image repeat
	    /// in the achievement, paywall and cash pack groups, which works only because each is
	    /// looked up inside its own parent object.
	    /// </summary>
	    public const string kPowerupName = "name";
	    public const string kPowerupProductID = "product_id";
	    public const string kPowerupValue = "value";
	    public const string kPowerupImage = "image";
	    public const string kPowerupUsage = "usage";
	    public const string kPowerupPrice = "price";
	    public const string kPowerupVirtualPrice = "virtual_price";
	    public const string kPowerupUseVirtualPrice = "use_virtual_price";
	    public const string kPowerupID = "id";
	    public const string kPowerupBenefits = "benefits";
	    /// <summary>
	    /// kAchievement names the achievement list, while the constants below name fields inside
	    /// each entry. kAchievementID ("id") and kAchievementAID ("achievement_id") are two
	    /// distinct fields.
	    /// </summary>
	    public const string kAchievement = "achievements";

        //achievement configs
	    public const string kAchievementName = "name";
	    public const string kAchievementDescription = "description";
	    public const string kAchievementCompletedDescription = "description_complete";
	    public const string kAchievementAID = "achievement_id";
	    public const string kAchievementTarget = "target";
	    public const string kAchievementID = "id";
	    public const string kAchievementProgress = "progress";
	    public const string kAchievementIsCompleted = "iscompleted";
	    public const string kAchievementImagePath = "image_path";
	    public const string kAchievementHeaderID = "header_id";
	    public const string kAchievementDetailID = "detail_id";
	    public const string kAchievementIsClaimed = "claimed";

	    //PayWall configs
	    public const string kPaywall = "pay_walls";
	    public const string kPaywallId = "id";
	    public const string kPaywallImage = "image";
	    public const string kPaywallIsEnabled = "is_enabled";
	    public const string kPaywallName = "name";
	    public const string kPaywallPrice = "price";
	    public const string kPaywallProductId = "product_id";
	    public const string kPaywallStatus = "status";
	    public const string kPaywallAfterLevel = "after_level";
	    public const string kPaywallQuestLevels = "quest_levels";
	    public const string kPaywallQuestTimeStamp = "quest_timestamp";
	    public const string kPaywallQuestProgress = "quest_progress";
	    public const string kPaywallVirtualPrice = "virtual_price";
	    public const string kPaywallFrndsDetails = "frnds_details";

	    /// <summary>
	    /// Cash pack fields follow the power-up pattern, except that the image key is "img" rather
	    /// than "image" and entries add discount and count fields.
	    /// </summary>
	    public const string kCashPacks = "cash_packs";
	    public const string kCashPackId = "id";
	    public const string kCashPackImage = "img";
	    public const string kCashPackDiscount = "discount";
	    public const string kCashPackName = "name";
	    public const string kCashPackPrice = "price";
	    public const string kCashPackProductId = "product_id";
	    public const string kCashPackCount = "count";

        //Booster analytics
	    public const string kBoosterAnalyticsBoosterUsage = "booster_usage";
	    public const string kBoosterAnalyticsBoltSpend = "bolt_count";
        #endregion
        #region Server Constant
        #region Server Addresses
        /// <summary>
        /// Three environment addresses. kServerBaseAddress repeats the live value as its own
        /// literal instead of referring to kServerLiveServer, so editing kServerLiveServer does not
        /// change kServerBaseAddress.
        /// </summary>
        public const string kServerDevelopmentServer = "http://dev.studio.example/zalretra/clientside_php/common.php";
        public const string kServerLiveServer = "https://live.studio.example/zalretra/clientside_php/common.php";
        public const string kServerStageServer = "http://stage.studio.example/zalretra/clientside_php/common.php";
        public const string kServerBaseAddress = "https://live.studio.example/zalretra/clientside_php/common.php";
        #endregion

        
        //Request paramters
	    public const string kServerMessgeType = "message_type";
	    public const string kServerData = "data";

	    public const string kZodiacConfigDescriptionTrivia = "description_trivia";
	    public const string kZodiacConfigDescriptionUnlockLevel = "unlock_level";
	    public const string kZodiacConfigDescriptionUnlockText = "unlock_text";
	    /// <summary>
	    /// kServerCommonData names the shared block sent with a request, and the keys after it are
	    /// that block's fields describing the app and device.
	    /// </summary>
	    public const string kServerCommonData = "common";
	    public const string kServerCommonDataUniqueId = "unique_id";
	    public const string kServerCommonDataVersion = "version";
	    public const string kServerCommonDataAppId = "app_id";
	    public const string kServerCommonDataPlatform = "platform";
	    public const string kServerCommonDataDeviceName = "device_name";
	    public const string kServerCommonDataSystemVersion = "system_version";
	    public const string kServerCommonDataDeviceModel = "device_model";
	    public const string kServerCommonDataCompression = "compression";		
	    /// <summary>
	    /// Field names inside message_data. Several are generic words (name, score, type, count,
	    /// id), so each has meaning only within the request that carries it.
	    /// </summary>
	    public const string kServerMessageData = "message_data";	
	    public const string kServerMessageDataLevel = "level";
	    public const string kServerMessageDataFBID = "fbid";
	    public const string kServerMessageDataBoosterAnalyticsBoosterUsage = "booster_usage";
	    public const string kServerMessageDataFriends = "friends";
	    public const string kServerMessageDataName = "name";
	    public const string kServerMessageDataScore = "score";
	    public const string kServerMessageDataPercentage = "percentage";
	    public const string kServerMessageNotifyUsers = "notify_users";
	    /// <summary>
	    /// The value "productID" is camelCase while almost all other keys are snake_case; since
	    /// keys match exactly, the case must stay as written.
	    /// </summary>
	    public const string kServerMessageDataProductID = "productID";
	    public const string kServerMessageDataReceipt = "receipt";
	    public const string kServerMessageDataDeviceToken = "devicetoken";
	    public const string kServerMessageDataLevelAttempts = "level_attempt";
	    public const string kServerMessageDataInstallOffset = "install_offset";
	    public const string kServerMessageDataProfileData = "profile_data";
	    public const string kServerMessageDataPowerupData = "powerup_data";
	    public const string kServerMessageDataAchievementData = "achievement_data";
	    public const string kServerMessageDataProgressData = "progress_data";
	    public const string kServerMessageDataPaywallData = "paywall_data";
	    public const string kServerMessageDataFollowersData = "followers_data";
	    public const string kServerMessageDataFollowers = "followers";
	    public const string kServerMessageDataOldScores = "old_scores";
	    public const string kServerMessageDataNeedFingerprint = "need_fingerprint";
	    public const string kServerMessageDataRequiredConfigs = "required_configs";
	    public const string kServerMessageDataItemType = "type";
	    public const string kServerMessageDataItemState = "item_state";
	    public const string kServerMessageDataItemCount = "count";
	    public const string kServerMessageDataFriendId = "id";
	    public const string kServerMessageDataCreditInfo = "credit_infos";
	    public const string kServerMessageDataCurrentLevel = "current_level";
	    public const string kServerMessageDataOfferId = "offer_id";
	    public const string kServerMessageDataLevelsAndScores = "level_scores";
	    public const string kServerMessageDataPackageList = "android_packages";
	    public const string kServerMessageDataRootedDevice = "is_rooted";
	    public const string kServerMessageDataGoogleID = "google_id";


	    //kServerResponseConstants
	    public const string kServerResponseData = "message_data";
	    public const string kServerResponseType = "message_type";
	    public const string kServerResponseStatus = "status";
	    public const string kServerResponseMyScore = "myscore";
	    public const string kServerResponseOthersScore = "scores";
	    public const string kServerResponseGameConfig = "game_config";
	    public const string kServerResponseName = "name";
	    public const string kServerResponseFbId = "fbid";
	    public const string kServerResponseRank = "rank";
	    public const string kServerResponseScore = "score";
	    public const string kServerResponseFollower = "follower";
	    public const string kServerResponsePlayerHints = "player_hints";
	    public const string kServerResponseHints = "hints";
	    public const string kServerResponseLevel = "level";
	    public const string kServerResponseProgress = "progress";
	    public const string kServerResponseCrown = "crown";
	    public const string kServerResponseFingerPrint = "fingerprint";
	    public const string kServerResponseItems = "items";
	    public const string kServerResponseFrom = "from";
	    public const string kServerResponseItemCount = "ietms_count";
	    public const string kServerResponsePayWallHelpsCount = "paywall_helps";
        public const string kServerResponseActivity = "fb_activity";
        public const string kServerResponseSeconds = "seconds";
        public const string kServerResponseMaxLevel = "max_level";
        public const string kServerResponseSameDevice = "same_device";
        public const string kServerResponseABTestType = "abtest_type";
        public const string kServerResponseABTestCase = "abtest_case";
        public const string kServerResponseUserType = "user_type";
        public const string kServerResponseValue = "value";
        public const string kServerResponseIAPId = "iap_id";
        /// <summary>
        /// kServerResponseBenifits, kPowerupBenefits and kBenefits all hold "benefits".
        /// </summary>
        public const string kServerResponseBenifits = "benefits";
        public const string kServerResponsePackId = "pack_id";
        public const string kServerResponseFbLoginOffer = "fb_bonus";
        public const string kServerResponseHasGame = "has_game";
        /// <summary>
        /// "login_bonus" is a response field, while kDailyBonusList and kDailyBonusClaimed below
        /// are separate config and stored keys with other values.
        /// </summary>
        public const string kServerResponseDailyBonus = "login_bonus";
        public const string kServerResponseTime = "time";
        #endregion

        #region share constants
        //twitter	 share  production constants
        public const string kTwitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        public const string kTwitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
        public const string kAndroidTwitterConsumerKey = "YOUR_ANDROID_TWITTER_CONSUMER_KEY";
		public const string kAndroidTwitterConsumerSecret = "YOUR_ANDROID_TWITTER_CONSUMER_SECRET";	
		
		/// <summary>
		/// Lower-case language name; an ordinal comparison against it fails for "English".
		/// </summary>
		public const string kEnglishLanguage = "english";

        /// <summary>
        /// Text lookup keys for sharing; the Android and Google variants are separate keys with
        /// separate values.
        /// </summary>
        public const string kShareText = "share_text_Android";
		public const string kShareTextGoogle = "share_text_google";

        /// <summary>
        /// The unlock keys cover ten items, including discharger and refill, while the share keys
        /// below cover eight, with no discharger or refill entry.
        /// </summary>
        public const string kUnlockedReplacer = "replacer_unlock";
        public const string kUnlockedShuffle = "shuffle_unlock";
        public const string kUnlockedShrinker = "shrinker_unlock";
        public const string kUnlockedSwapper = "swapper_unlock";
        public const string kUnlockedTimeFreeze = "time_freeze_unlock";
		public const string kUnlockedDischarger = "discharger_unlock";
		
		public const string kUnlockedRefill = "refill_unlock";
        public const string kUnlockedGreenTile = "green_tile_unlock";
        public const string kUnlockedGoldTile = "gold_tile_unlock";
        public const string kUnlockedSuperTile = "super_tile_unlock";

		public const string kAskPaywallShareText = "ask_paywall_text"; //for sharing on Facebook
        public const string kAskLivesShareText = "ask_lives_text";

        public const string kAskPaywallHeaderText = "ask_paywall_header";//for posting headers on FB	
        public const string kAskLivesHeaderText = "ask_lives_header";

        public const string kShareReplacer = "replacer_share";
        public const string kShareShuffle = "shuffle_share";
        public const string kShareShrinker = "shrinker_share";
        public const string kShareSwapper = "swapper_share";
        public const string kShareTimeFreeze = "time_freeze_share";
        public const string kShareGreenTile = "green_tile_share";
        public const string kShareGoldTile = "gold_tile_share";
        public const string kShareSuperTile = "super_tile_share";

		//Local data store constants
		public const string kLDLevelNumber = "level_{0}";
		public const string kLDLevelScreenBoosters = "level_screen_boosters";
        public const string kLDInGameBoosters = "in_game_boosters";
		public const string kLDLevelLostBoosters = "out_game_boosters";

        #region Game Config Constant
        /// <summary>
        /// Game config field names, matched exactly, so the spelling in a value such as
        /// "intial_booster_count" must match the config data as written.
        /// </summary>
        public const string kTipsOnlyForFbUsers = "tips_only_for_fb_users";
        public const string kFriendsInviteLimit = "friends_count";
        public const string kLoginTipAttempts = "login_tip_attempts";
		public const string kIntialBoosterCount = "intial_booster_count";
        public const string kDefaultBoltStoreOffer = "show_default_bolt_store_offer";
        public const string kFollowersLimit = "followers_limit";
        public const string kFbFollowersLimit = "fb_followers_limit";
        public const string kFbFollowersLeaderBoardLimit = "fb_followers_leaderboard_limit";
        public const string kFollowersLeaderBoardLimit = "followers_leaderboard_limit";
        public const string kDailyBonusList = "daily_bonus_list";
        public const string kBoltAnalyticsThreshold = "bolt_threshold";
        public const string kPaywallAutoUnlockDays = "paywall_auto_unlock_days";
        public const string kLevelCompleteSocialFeature = "social_feature_level";
		public const string kDefaultHintConfig = "default_hint_config";
        public const string kChartBoostAdEnable = "enable_chartboost";
        public const string kChartBoostAdLevel = "chartboost_level";
        public const string kHideLeaderboardTillLevel = "hide_leaderboard_till_level";
        /// <summary>
        /// "follower_tip_levels" is a config field, distinct from kFollowerTipDisplayed
        /// ("followerTipDisplayed") declared below.
        /// </summary>
        public const string kFollowerTipDisplayLevel = "follower_tip_levels";
        #endregion
        

        /// <summary>
        /// Hint record keys use the capitalised values "ID" and "Time". Under default ordinal key
        /// comparison these do not match the lower-case "id" and "time" used by other groups.
        /// </summary>
        public const string kHintFriends = "HintFriends";
        public const string kHintFriendId = "ID";
        public const string kHintFriendTime = "Time";
        /// <summary>
        /// Numeric ids held as int constants, unlike the string product ids; each value is compiled
        /// into every comparison that uses it.
        /// </summary>
        public const int kInvalidPowerupId = 1021;
        public const int kRefillPowerupId = 107;
        public const int kLivesPowerupId = 204;
        /// <summary>
        /// Template with {0} in the middle: string.Format(kPowerupUnlockKey, 5) gives
        /// "powerup_5_unlock".
        /// </summary>
        public const string kPowerupUnlockKey = "powerup_{0}_unlock";
        public const int kAlertDepth = 100;
        public const int kMaxNewLifePowerup = 5;

        //Local data store constants
        public const string kCrashTime = "crash_time";
        public const string kGameCloseTime = "game_close_time";
		        
        public const string kTotalFollowersHint = "followers_hint";
		public const string kIsAlreadyLaunched = "is_launched_more_than_once";
        public const string kIsAlreadyLevelLost = "is_level_lost_once";
		/// <summary>
		/// Per-level templates that take the level in {0}, giving one key per level; for example,
		/// Format(kLevelAttempt, 7) gives "level_attempt_7".
		/// </summary>
		public const string kLevelFailCount = "level_fail_count_{0}";
        public const string kLevelAttempt = "level_attempt_{0}";
        /// <summary>
        /// kInstallTime and kFlurryInstallTime both hold "install_time", so within one key-value
        /// store they name the same entry.
        /// </summary>
        public const string kInstallTime = "install_time";
		public const string kLastPostLevel = "last_post_level";
		public const string kWinStreakLevel = "win_streak_level";
		public const string kWinStreakCount = "win_streak_count";
		
		/// <summary>
		/// kExtraMovesGift names an entry whose fields use the generic keys level, count and from
		/// declared just below it.
		/// </summary>
		public const string kGiftMovesTime = "giftmoves_time";
        public const string kCashBalance = "cash_balance";
        public const string kFreeBoltCredited = "free_bolt_credit";
        public const string kExtraMovesGift = "extramoves_gift";
        public const string kExtraMovesLevel = "level";
        public const string kExtraMovesCount = "count";
        public const string kExtraMovesFrom = "from";
        
        public const string kRedeemOffers = "redeem_offers";

		//Social interface constants
        public const string kDailyBonusClaimed = "daily_bonus_claimed";
        public const string kConsecutiveDaysAppLaunch = "app_launch_consecutive_days";
        public const string kDailyBonusAPICallDate = "dailyBonusAPICallDate";
        public const string kDailyBonusLogTime = "dailyBonusLogTime";
        public const string kScoresUpdated = "scoresUpdate";
        public const string kSetBoltCreditCheck = "setBoltCreditCheck";
        public const string kDisplayCrownDetails = "firstCrown";
        public const string kFollowerTipDisplayed = "followerTipDisplayed";
        //About Tab constants
        public const string kAboutFacebookURL = "https://www.facebook.com/playspellup";
        public const string kAboutFacebookURLFB = "fb://profile/1461561347428616";
        public const string kAboutTwitterURL = "http://www.twitter.com/playspellup";
        public const string kAboutgarviTraURL = "http://www.studio.example";

        /// <summary>
        /// Image address templates. {0} is replaced with an image name to form a .png address, so a
        /// name already ending in ".png" produces ".png.png".
        /// </summary>
        public const string kBoosterImageRepository = "http://www.studio.example/ci/booster/{0}.png";
        public const string kAchievementImageRepository = "http://www.studio.example/ci/achievement/{0}.png";

        //flurry		
		public const string kFlurryTestID = "YOUR_FLURRY_TEST_ID";
        public const string kFlurryLiveID = "YOUR_FLURRY_LIVE_ID";
        public const string kFlurryAndroidTestID = "YOUR_FLURRY_ANDROID_TEST_ID";
		public const string kFlurryAndroidLiveID = "YOUR_FLURRY_ANDROID_LIVE_ID";
        public const string kFlurry = "flurry";
		/// <summary>
		/// kFlurryAttemptToClear and kFlurryLevelCompleted take a level in {0}; for example,
		/// kFlurryLevelCompleted with 3 gives "level_3_completed". kFlurryAttempt with 2 gives
		/// "Attempt 2".
		/// </summary>
		public const string kFlurryAttemptToClear = "attempt_to_clear_level_{0}";
		public const string kFlurryAttempt = "Attempt {0}";
		public const string kFlurryInstallTime = "install_time";
		public const string kFlurryPurchaseCount = "purchase_count";
		public const string kFlurryPaywallPurchaseCount = "paywall_purchase_count";
		
		/// <summary>
		/// One key per event kind, so each posted flag is set and read independently of the others.
		/// </summary>
		public const string kFlurryIsLocationEventPosted = "is_location_event_posted";
		public const string kFlurryIsNotificationEventPosted = "is_notification_event_posted";
		public const string kFlurryIsPlayEventPosted = "is_play_event_posted";
		public const string kFlurryIsFBLoginEventPosted = "is_fblogin_event_posted";
		public const string kFlurryIsGCLoginEventPosted = "is_gc_login_event_posted";

		public const string kFlurryLevelCompleted = "level_{0}_completed";

		//Flurry				
		public const string kFlurryIsDeviceInfoLogged = "is_device_info_logged";
		/// <summary>
		/// Differs from kFlurryIsDeviceInfoLogged only by the "_new" suffix, which keeps the two
		/// flags independent.
		/// </summary>
		public const string kApsalarIsDeviceInfoLogged = "is_device_info_logged_new";

		private const string kApplicationAndroidURL = "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra";
		private const string kApplicationIOSURL = "https://itunes.apple.com/app/spellup/id862401931";
		/// <summary>
		/// Repeats the Android value as a literal rather than referencing kApplicationAndroidURL;
		/// the two private constants are reachable only inside this class.
		/// </summary>
		public const string kApplicationURL = "https://play.google.com/store/apps/details?id=com.ZaldaLia.zalretra";

		//leaderboard constants
		public const string kIsLBPwrUpBtnPressed = "is_lb_pwrup_btn{0}_pressed";

        /// <summary>
        /// Profile picture templates that take a user id in {0}; the two differ only in the
        /// requested height, 160 versus 100.
        /// </summary>
        public const string kFBProfilePicLinkRetina = "http://graph.facebook.com/{0}/picture?height=160";
		public const string kFBProfilePicLinkNonRetina = "http://graph.facebook.com/{0}/picture?height=100";

        /// <summary>
        /// Mail text lookup keys, not the text itself.
        /// </summary>
        public const string kMailSubject = "talk_us";
		public const string kMailNotEnjoying = "not_enjoying_spellup";
        public const string kMailMessage = "email_message";

        //CHARTBOOST
        public const string kCBAppId = "YOUR_CHARTBOOST_APP_ID";
        public const string kCBAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

        //SupersonicAds keys
        public const string kSSAndroidTestAppKey = "YOUR_SUPERSONIC_APP_KEY";
        public const string kSSAndroidLiveAppKey = "YOUR_SUPERSONIC_APP_KEY";

        //AdMob Keys
        public const string kAdMobAndroidID = "YOUR_ADMOB_AD_UNIT_ID";

        //Social Interface Keys..
        public const string kSIGotExtraMovesTitle = "got_extra_moves";
        public const string kSIGotExtraMovesDescription = "friend_extra_moves";
        public const string kSISendExtraMovesTitle = "send_extra_moves";
        public const string kSISendExtraMovesDescription = "help";
        public const string kSIStartedFollowingDescription = "started_following";
        public const string kSIStartToFollowDescription = "start_to_follow";
        /// <summary>
        /// These two values differ only by the final "s": "stuck_for_days" versus "stuck_for_day".
        /// </summary>
        public const string kSISendExtraMovesDescription2 = "stuck_for_days";
        public const string kSISendExtraMovesDescription3 = "stuck_for_day";
        public const string kSIGotLivesTitle = "got_extra_life";
        public const string kSIGotLivesDescription = "gave_life";
        public const string kSISendLivesTitle = "send_life";
        public const string kSIStartToFollowTitle = "start_to_follow_title";
        public const string kSIStartedFollowingTitle = "started_following_title";
        public const string kSISendLivesDescription = "help";
        public const string kSISendPaywallTitle = "send_paywall";
        public const string kSIGotPaywallTitle = "get_paywall";
        public const string kSISendPaywallDescription = "help";
        public const string kSIGotPaywallDescription = "friend_paywall_help";

        //Additional constant
        public const string kSIExtraMovesIcon = "3_moves_normal";
        public const string kSILivesIcon = "life_normal";
        public const string kSIFollowerIcon = "power_ups_normal";
        public const string kSIPaywallIcon = "ticket_lock_icon_normal";

		#endregion

        #region OfferConstants
        
        /// <summary>
        /// static readonly fixes only the array reference, so any code in the assembly can still
        /// reassign the elements. These fifteen entries spell the prefix "garviTra", while
        /// kAndroidIAPProductIDs uses "garvitra". An ordinal comparison between matching combo pack
        /// or cash pack entries of the two lists fails.
        /// </summary>
        public static readonly string[] kIAPProductIDs = {
                                                                       "com.garviTra.zalretra.combopack_pc1", "com.garviTra.zalretra.combopack_pc2", "com.garviTra.zalretra.combopack_pc3",
                                                                       "com.garviTra.zalretra.combopack_pc4", "com.garviTra.zalretra.combopack_pc5", "com.garviTra.zalretra.combopack_bolts_pc3",
                                                                       "com.garviTra.zalretra.combopack_bolts_pc4", "com.garviTra.zalretra.combopack_bolts_pc5",
                                                                       "com.garviTra.zalretra.combopack_bolts_pc6",
                                                                       "com.garviTra.zalretra.cash_pack_1", "com.garviTra.zalretra.cash_pack_2", "com.garviTra.zalretra.cash_pack_3",
                                                                       "com.garviTra.zalretra.cash_pack_4", "com.garviTra.zalretra.cash_pack_5", "com.garviTra.zalretra.cash_pack_6",
                                                                   };

        /// <summary>
        /// Holds 47 entries in groups: 8 ending pb0 to pb7, 7 ending ps0 to ps6, 6 ending pl0 to
        /// pl5, 9 combo packs, 11 paywalls and 6 cash packs. Array position fixes each id's index,
        /// so inserting one in the middle shifts every later index; the trailing comma adds no
        /// element.
        /// </summary>
        public static readonly string[] kAndroidIAPProductIDs = {
                                                                       "com.garvitra.zalretra.greentile_pb0", "com.garvitra.zalretra.goldtile_pb1",
                                                                       "com.garvitra.zalretra.supertile_pb2", "com.garvitra.zalretra.greengoldtile_pb3",
                                                                       "com.garvitra.zalretra.greensupertiles_pb4", "com.garvitra.zalretra.goldsupertiles_pb5",
                                                                       "com.garvitra.zalretra.greengoldsupertiles_pb6", "com.garvitra.zalretra.wildcard_pb7",
                                                                       "com.garvitra.zalretra.replacer_ps0", "com.garvitra.zalretra.shuffle_ps1",
                                                                       "com.garvitra.zalretra.discharger_ps2", "com.garvitra.zalretra.shrinker_ps3",
                                                                       "com.garvitra.zalretra.swapper_ps4", "com.garvitra.zalretra.refill_ps5",
                                                                       "com.garvitra.zalretra.timefreezes_ps6", "com.garvitra.zalretra.3moves_pl0",
                                                                       "com.garvitra.zalretra.5moves_pl1", "com.garvitra.zalretra.resettimedtiles_pl2",
                                                                       "com.garvitra.zalretra.newlife_pl3", "com.garvitra.zalretra.10sec_pl4",
                                                                       "com.garvitra.zalretra.2rows_pl5",

                                                                       "com.garvitra.zalretra.combopack_pc1", "com.garvitra.zalretra.combopack_pc2", "com.garvitra.zalretra.combopack_pc3",
                                                                       "com.garvitra.zalretra.combopack_pc4", "com.garvitra.zalretra.combopack_pc5", "com.garvitra.zalretra.combopack_bolts_pc3",
                                                                       "com.garvitra.zalretra.combopack_bolts_pc4", "com.garvitra.zalretra.combopack_bolts_pc5",
                                                                       "com.garvitra.zalretra.combopack_bolts_pc6",

                                                                       "com.garvitra.zalretra.paywall_1", "com.garvitra.zalretra.paywall_2", "com.garvitra.zalretra.paywall_3",
                                                                       "com.garvitra.zalretra.paywall_4", "com.garvitra.zalretra.paywall_5", "com.garvitra.zalretra.paywall_6",
                                                                       "com.garvitra.zalretra.paywall_7", "com.garvitra.zalretra.paywall_8", "com.garvitra.zalretra.paywall_9",
                                                                       "com.garvitra.zalretra.paywall_10", "com.garvitra.zalretra.paywall_11",
                                                                        
                                                                       "com.garvitra.zalretra.cash_pack_1", "com.garvitra.zalretra.cash_pack_2", "com.garvitra.zalretra.cash_pack_3",
                                                                       "com.garvitra.zalretra.cash_pack_4", "com.garvitra.zalretra.cash_pack_5", "com.garvitra.zalretra.cash_pack_6",
                                                                   };
        #endregion

        #region OfferConstants

        /// <summary>
        /// Offer entry fields. Several values repeat keys above (pack_id, benefits, count,
        /// discount, offer_id, time), which works because they are read inside an offer entry.
        /// </summary>
        public const string kOfferPacks = "offer_packs";
        public const string kDuration = "duration";
        public const string kPackId = "pack_id";
        public const string kBenefits = "benefits";
        public const string kCount = "count";
        public const string kLocation = "location";
        public const string kDiscount = "discount";
        public const string kOfferId = "offer_id";
        public const string kOfferTime = "time";
        public const string kOfferIsExpired = "is_expired"; 
        #endregion

        #region Video Ads Constants
        /// <summary>
        /// kAddSettings and kAddLocations name containers, while kVideoAddLimit and kVideoReward
        /// hold video-specific values; each is matched exactly.
        /// </summary>
        public const string kAddSettings = "ad_settings";
        public const string kAddLocations = "ad_locations";
        public const string kVideoAddLimit = "video_ad_limit";
        public const string kVideoReward = "video_reward";
        public const string kAddDistribution = "ad_distribution";
        public const string kFrequency = "frequency";
        public const string kAddNetwork = "ad_network";

        /// <summary>
        /// kEnabled ("enable"), kVideoEnabled and kAddEnabled are three distinct keys, so an enable
        /// check must use the one for the section it reads.
        /// </summary>
        public const string kEnabled = "enable";
        public const string kVideoEnabled = "video_enable";
        public const string kAddEnabled = "ad_enable";
        public const string kAddLevel = "ad_level";
        public const string kVideoAddLevel = "video_ad_level";

        /// <summary>
        /// Location names. kAddOnLaunch is camelCase ("onLaunch") while the other two are
        /// snake_case, and each must match the config text exactly.
        /// </summary>
        public const string kAddOnLaunch = "onLaunch";
        public const string kAddOnLevelComplete = "level_complete";
        public const string kAddOnLevelFail = "level_fail";
        /// <summary>
        /// Count and last-shown-date keys in two pairs, one pair for video ads and one for other
        /// ads, so each kind keeps its own tally.
        /// </summary>
        public const string kVideoAdsShownCount = "VideoAdsCount";
        public const string kLastVideoAdsShownDate = "VideoAdsShownDate";
        public const string kAdsShownCount = "AdsCount";
        public const string kLastAdsShownDate = "AdsShownDate";
        public const string kAddLocationCount = "addLocationCount";
        #endregion
        #region Leader board IDs for android
        /// <summary>
        /// Twelve separate string ids, one per sign. Because they are not an array, they can't be
        /// indexed by sign number, and a lookup must name each constant; the values are passed on
        /// as given.
        /// </summary>
        public const string kAriesLeaderBoardID = "CgkIw6mE3s4TEAIQNQ";
        public const string kTaurusLeaderBoardID = "CgkIw6mE3s4TEAIQNg";
        public const string kGeminiLeaderBoardID = "CgkIw6mE3s4TEAIQNw";
        public const string kCancerLeaderBoardID = "CgkIw6mE3s4TEAIQOA";
        public const string kLeoLeaderBoardID = "CgkIw6mE3s4TEAIQOQ";
        public const string kVirgoLeaderBoardID = "CgkIw6mE3s4TEAIQOg";
        public const string kLibraLeaderBoardID = "CgkIw6mE3s4TEAIQOw";
        public const string kScorpioLeaderBoardID = "CgkIw6mE3s4TEAIQLg";
        public const string kSagittariusLeaderBoardID = "CgkIw6mE3s4TEAIQMg";
        public const string kCapricornLeaderBoardID = "CgkIw6mE3s4TEAIQMQ";
        public const string kAquariusLeaderBoardID = "CgkIw6mE3s4TEAIQLw";
        public const string kPiscesLeaderBoardID = "CgkIw6mE3s4TEAIQLQ";
        #endregion

    }

}
