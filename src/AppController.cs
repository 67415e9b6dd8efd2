/*
 * Central singleton controller for the game: it holds the resource paths, SecurePrefs keys,
 * tracker counter keys and store product ids, and reads and writes persisted progress such as
 * levels, stars, coins, hints and challenge completion. OnSecurePrefsInitialized has to run before
 * most of the rest. It registers the store products and the RemoteVars defaults, restores the last
 * known subscription flags and picks a language. Subscription state runs as a loop.
 * UpdateSubscription starts a server request coroutine, which moves the state to Ready or Error.
 * UpdateSubscriptionReward then combines the server data with IAPManager receipts to set
 * isSubscribing, pending daily rewards and ad behaviour, and Update and OnApplicationPause trigger
 * new refreshes. Validated receipts are routed by product id in OnReceiptValidated. The remaining
 * methods open additive scenes, pick free prizes from a saved shuffled cycle and gate interstitial
 * ads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Five;
using UnityEngine.Purchasing;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using Water.Items;
using Water.Flows;

namespace Water {
	public class AppController : Singleton<AppController> {

		/// <summary>
		/// Folder prefixes under Resources, joined with Path.Combine by the loaders below; for
		/// example GetLevelCount reads "Levels/" combined with the class and "count".
		/// </summary>
		public const string ResourcesLevelsPath = "Levels/";
		public const string ResourcesViewsPath = "Views/";
		public const string ResourcesItemsPath = "Items/";
		public const string ResourcesItemsChallengesPath = "Items/Challenges/";
		public const string ResourcesCosmeticsGlassPath = "Cosmetics/Glasses/";
		public const string ResourcesCosmeticsFacePath = "Cosmetics/Faces/";
		public const string ResourcesCosmeticsPencilPath = "Cosmetics/Pencils/";
		public const string ThumbnailPath = "Levels/main/Thumbs/";

		/// <summary>
		/// SecurePrefs bool keys set by OnReceiptValidated once a bundle's contents are granted;
		/// they stop the same bundle from being granted twice and feed HasBoughtAllBundles.
		/// </summary>
		public const string IAPBundle1Bought = "iap_bundle_1";
		public const string IAPBundleStarterBought = "iap_bundle_starter";
		public const string IAPBundleSuperBought = "iap_bundle_super";
		public const string IAPBundleSnowBought = "iap_bundle_snow";

		public const string DefaultThumbnailPrefix = "thumbs_";
		/// <summary>
		/// Plain SecurePrefs keys: the random player segment, rate-us state, the per-launch session
		/// counter and the saved free prize cycle with its position.
		/// </summary>
		public const string PlayerClassPrefsKey = "player_class";
		public const string RatePrefsKey = "rate";
		public const string RateCounterPrefsKey = "rate_counter";
		public const string SessionOrderPrefsKey = "session_order";
		public const string PromoOrderPrefsKey = "promo_order";

		public const string CloudDataPrefsKey = "data";
		public const string FreePrizeTutorialPrefsKey = "free_prize_tutorial";
		public const string FreePrizeCyclePrefsKey = "free_prize_cycle";
		public const string FreePrizeCycleIndexPrefsKey = "free_prize_cycle_index";
		public const string TutorialStarsPrefsKey = "tutorial_stars";
		public const string TutorialChallengesPrefsKey = "tutorial_challenges";
		public const string LanguagePrefsKey = "language";

		/// <summary>
		/// Subscription state that survives restarts: the active product id, whether the server
		/// ever answered, the last redeemed day, pending reward amounts, the subscribing flag, the
		/// first version seen subscribed, and whether a trial or introductory period was seen.
		/// </summary>
		public const string SubscriptionCurrentIdPrefsKey = "happy_subscription_current_id";
		public const string SubscriptionAvailablePrefsKey = "happy_subscription_available";
		public const string SubscriptionRedeemDayPrefsKey = "happy_subscription_redeem_day";
		public const string SubscriptionRewardCoinsPrefsKey = "happy_subscription_reward_coins";
		public const string SubscriptionRewardHintsPrefsKey = "happy_subscription_reward_hints";
		public const string SubscriptionIsSubscribingPrefsKey = "happy_subscription_is_subscribing";
		public const string SubscriptionVersionSubscribedPrefsKey = "happy_subscription_version_subscribed";
		public const string SubscriptionSubscribedPrefsKey = "happy_subscription_subscribed";
		public const string SubscriptionTrialPrefsKey = "happy_subscription_trial";

		public const string EventIdPopupShown = "event_id_popup_shown";
		public const string BundleIdPopupShown = "bundle_id_popup_shown";

		/// <summary>
		/// Chapter n holds levels 10(n-1)+1 through 10n, which GetLevelChapter and IsLevelUnlocked
		/// rely on.
		/// </summary>
		public const int LevelsPerChapter = 10;
		/// <summary>
		/// 10 * 3 - 6 = 24, the cumulative star step per chapter: GetStarsNeededInChapter returns
		/// (chapter - 1) * 24, so chapter 2 needs 24 total stars and chapter 3 needs 48, counted
		/// from any levels.
		/// </summary>
		public const int StarsNeededEachChapter = LevelsPerChapter * 3 - 6;

		// TK
		public const string TkCoinSpend = "tracker_coin_spend";
		/// <summary>
		/// Tk keys are SecurePrefs counters. AddCoins, AddHints, OpenShop and ShowRewardedAd add to
		/// some of them, and the onUserPropertiesUpdated hook in Start copies every one into the
		/// tracker's user properties.
		/// </summary>
		public const string TkCoinFromIAP = "tracker_coin_from_iap";
		public const string TkCoinFromSpin = "tracker_coin_from_spin";
		public const string TkCoinFromVideoStore = "tracker_coin_from_video_store";
		public const string TkHintUsage = "tracker_hint_usage";
		public const string TkHintFromIAP = "tracker_hint_from_iap";
		public const string TkHintFromSpin = "tracker_hint_from_spin";
		public const string TkClickNoAds = "tracker_click_no_ads";
		public const string TkOpenStore = "tracker_open_store";
		public const string TkSpinWheelIcon = "tracker_spinwheel_icon";
		public const string TkSpinWheelPush = "tracker_spinwheel_push";
		public const string TkSpinWheelWatch = "tracker_spinwheel_watch";
		public const string TkSpinWheelAgainPush = "tracker_spinwheel_again_push";
		public const string TkSpinWheelAgainWatch = "tracker_spinwheel_again_watch";
		public const string TkGachaIcon = "tracker_gacha_icon";
		public const string TkGachaPush = "tracker_gacha_push";
		public const string TkGachaWatch = "tracker_gacha_watch";
		public const string TkGachaAgainPush = "tracker_gacha_again_push";
		public const string TkGachaAgainWatch = "tracker_gacha_again_watch";
		public const string TkCollectStarIcon = "tracker_collect_star_icon";
		public const string TkCollectStarPush = "tracker_collect_star_push";
		public const string TkCollectStarWatch = "tracker_collect_star_watch";
		public const string TkWaterPrizeIcon = "tracker_water_prize_icon";
		public const string TkWaterPrizePush = "tracker_water_prize_push";
		public const string TkWaterPrizeWatch = "tracker_water_prize_watch";
		public const string TkGlassPrizeIcon = "tracker_glass_prize_icon";
		public const string TkGlassPrizePush = "tracker_glass_prize_push";
		public const string TkGlassPrizeWatch = "tracker_glass_prize_watch";
		public const string TkPencilPrizeIcon = "tracker_pencil_prize_icon";
		public const string TkPencilPrizePush = "tracker_pencil_prize_push";
		public const string TkPencilPrizeWatch = "tracker_pencil_prize_watch";
		public const string TkStoreVideoIcon = "tracker_store_video_icon";
		public const string TkStoreVideoPush = "tracker_store_video_push";
		public const string TkStoreVideoWatch = "tracker_store_video_watch";
		public const string TkHomePush = "tracker_home_push";
		public const string TkCollectionPush = "tracker_collection_push";
		public const string TkSkipLevelPush = "tracker_skip_level_push";
		public const string TkSkipLevelWatch = "tracker_skip_level_watch";
		public const string TkHintPush = "tracker_hint_push";
		public const string TkHintWatch = "tracker_hint_watch";

		// Subscription
		public const string IAPSubscriptionServerURL = "https://subscription-server.example";
		/// <summary>
		/// Product suffixes that IapId prefixes with the application identifier;
		/// UpdateSubscriptionReward checks all three, and any validated id starting with
		/// "subscription." forces a refresh.
		/// </summary>
		public const string IAPSubscriptionWeekly = "subscription.happy.weekly";
		public const string IAPSubscriptionMonthly = "subscription.happy.monthly";
		public const string IAPSubscriptionYearly = "subscription.happy.yearly";

		// IAP Bundle
		public const string IAPBundleStarter = "bundle.starter";
		/// <summary>
		/// Bundle product suffixes. OnReceiptValidated matches starter, super and snow by equality
		/// and the seasonal and valentine ones with Contains.
		/// </summary>
		public const string IAPBundleSuper = "bundle.super";
		public const string IAPBundleDracula = "bundle.dracula";
		public const string IAPBundleFrankenstein = "bundle.frankenstein";
		public const string IAPBundlePumpkin = "bundle.pumpkin";
		public const string IAPBundleGingerbread = "bundle.gingerbread";
		public const string IAPBundleGrinch = "bundle.grinch";
		public const string IAPBundleRudolph = "bundle.rudolph";
		public const string IAPBundleSanta = "bundle.santa";
		public const string IAPBundleSnowman = "bundle.snowman";
		public const string IAPBundleSnow = "bundle.snow";
		public const string IAPBundleValentine = "bundle.valentine";

		/// <summary>
		/// The integer values (Gacha 0 through CosmeticPen 4) are what RenewFreePrizeCycle writes
		/// and GetCurrentFreePrizeType parses back, so reordering members changes the meaning of
		/// cycles already saved in prefs.
		/// </summary>
		public enum FreePrizeType {
			Gacha,
			GachaBall,
			CosmeticWater,
			CosmeticGlass,
			CosmeticPen
		}
		/// <summary>
		/// Eighteen entries: twelve Gacha, three GachaBall and one of each cosmetic.
		/// RenewFreePrizeCycle reorders a copy, so one pass through a saved cycle yields each prize
		/// that many times.
		/// </summary>
		public static FreePrizeType[] freePrizeCycleTemplate = new FreePrizeType[] {
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.Gacha,
			FreePrizeType.GachaBall,
			FreePrizeType.GachaBall,
			FreePrizeType.GachaBall,
			FreePrizeType.CosmeticWater,
			FreePrizeType.CosmeticGlass,
			FreePrizeType.CosmeticPen
		};

		/// <summary>
		/// Builds the store product id by prefixing the application identifier, e.g. "coins.1"
		/// becomes "&lt;identifier&gt;.coins.1"; receipt and payload handlers strip the same prefix
		/// back off.
		/// </summary>
		public static string IapId(string id)
		{
			return Application.identifier + "." + id;
		}

		/// <summary>
		/// Playtime arrives in seconds and is reported in minutes before Albeza.Tracker.Decimal,
		/// e.g. 90 seconds becomes 1.5.
		/// </summary>
		public static Dictionary<string, object> PayloadLevel(int totalStar, double playtimeToSuccess) {
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("totalStar", totalStar);
			payload.Add("playtimeToSuccess", Albeza.Tracker.Decimal(playtimeToSuccess / 60.0));
			return payload;
		}
		/// <summary>
		/// Each Payload helper builds a new dictionary that callers pass to
		/// Albeza.Tracker.Instance.Log next to Albeza.Tracker.PayloadBasic(), as CompleteLevel and
		/// AddCoins do.
		/// </summary>
		public static Dictionary<string, object> PayloadRetryLevel()
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("retryOrder", Albeza.Tracker.AddOrder("retryOrder"));
			return payload;
		}
		public static Dictionary<string, object> PayloadFail(long levelFail)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("levelFail", levelFail);
			payload.Add("failOrder", Albeza.Tracker.AddOrder("failOrder"));
			return payload;
		}
		public static Dictionary<string, object> PayloadHint(int hintAmountSpendCoin)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("hintAmountSpendCoin", hintAmountSpendCoin);
			payload.Add("hintOrder", Albeza.Tracker.AddOrder("hintOrder"));
			return payload;
		}
		public static Dictionary<string, object> PayloadChallengeLevel(long levelChallenge)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("levelChallenge", levelChallenge);
			return payload;
		}
		public static Dictionary<string, object> PayloadCosmetic(string name, string type, int price)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("cosmeticName", name);
			payload.Add("cosmeticType", type);
			payload.Add("cosmeticSpendCoin", price);
			payload.Add("cosmeticOrder", Albeza.Tracker.AddOrder("cosmeticOrder"));
			return payload;
		}
		public static Dictionary<string, object> PayloadUnlockLevel(long levelUnlock)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("levelUnlock", levelUnlock);
			return payload;
		}
		public static Dictionary<string, object> PayloadGetCoin(long coin, string source)
		{
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("getCoinSource", source);
			payload.Add("coinGet", coin);
			return payload;
		}
		/// <summary>
		/// The amount is made positive so the spend is always reported as a positive number;
		/// AddCoins already passes -coins, so this only matters for other callers.
		/// </summary>
		public static Dictionary<string, object> PayloadSpendCoin(long coin, string source)
		{
			if (coin < 0) {
				coin = -coin;
			}
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload.Add("spendCoinSource", source);
			payload.Add("coinSpend", coin);
			return payload;
		}

		/// <summary>
		/// Formats a duration for countdown labels: above 60 seconds as zero-padded HH:MM:SS,
		/// otherwise as seconds with an "s" suffix.
		/// </summary>
		public static string SecondsToTimer(long seconds) {
			StringBuilder sb = new StringBuilder();

			// Exactly 60 yields "60s" and 61 yields "00:01:01". Hours are taken modulo 86400, so
			// whole days are dropped: 90000 seconds shows "01:00:00".
			if (seconds > 60) {
				long hour = ((seconds % 86400) / 3600);
				long minute = ((seconds % 3600) / 60);
				long sec = (seconds % 60);

				if (hour < 10) {
					sb.Append("0");
				}
				sb.Append(hour);
				sb.Append(":");
				if (minute < 10) {
					sb.Append("0");
				}
				sb.Append(minute);
				sb.Append(":");
				if (sec < 10) {
					sb.Append("0");
				}
				sb.Append(sec);
			} else {
				sb.Append(seconds);
				sb.Append("s");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Number of main levels, read once in Awake from the "count" text asset.
		/// </summary>
		private int levelCount = 0;
		/// <summary>
		/// 0 for a normal player. 1 when a player class was first assigned while already past level
		/// 1. GetCurrentFreePrizeType steps it 1 to 2 to 0, giving such a player one random
		/// cosmetic and then one GachaBall. It is not persisted, so it only applies in the launch
		/// where it was set.
		/// </summary>
		private int isOldUser = 0;

		// Subscription
		public enum SubscriptionInfoState
		{
			/// <summary>
			/// Update while the server request runs, Error after a failed or timed-out request, and
			/// Ready after a successful parse; Update() and UpdateSubscription branch on these.
			/// </summary>
			Update,
			Error,
			Ready
		}

		/// <summary>
		/// Filled by JsonUtility.FromJson from the server response, so the field names must match
		/// the JSON keys. r is multiplied by 10,000,000 ticks, i.e. treated as seconds, in
		/// SubscriptionNextRedeemDuration, and d is compared with the stored last redeemed day.
		/// </summary>
		public struct SubscriptionInfoData
		{
			public long d;
			public long r;
		}

		public struct SubscriptionReward
		{
			public long coins;
			public long hints;
		}

		/// <summary>
		/// Null until the restore in OnSecurePrefsInitialized; the SubscriptionId getter turns null
		/// into an empty string.
		/// </summary>
		private string subscriptionId = null;
		private bool isSubscribing = false;
		private TimeSpan subscriptionRemainingTime = TimeSpan.Zero;
		private DateTime subscriptionExpiredDate = DateTime.MinValue;
		private SubscriptionInfoState subscriptionInfoState;
		/// <summary>
		/// Non-null only while UpdateSubscriptionCoroutine runs, which is how UpdateSubscription
		/// avoids starting a second request.
		/// </summary>
		private Coroutine updateSubscriptionCoroutine = null;
		/// <summary>
		/// UTC ticks of the last successful server response. It drives the 30-second throttle in
		/// UpdateSubscription and the redeem countdown.
		/// </summary>
		private long updateSubscriptionLastUpdated = 0;
		/// <summary>
		/// UTC ticks of the last retry from the Error state. It starts at 0, so the first Error
		/// retry happens on the next frame.
		/// </summary>
		private long updateSubscriptionLastRetried = 0;
		private SubscriptionInfoData subscriptionInfoData;
		public AudioClip soundClick;
		public Localization localization;
		/// <summary>
		/// Time.time of the last completed rewarded ad. Starting at -60 means that at Time.time 0
		/// the gap is 60, which is not below the default 60-second rewarded_delay, so interstitials
		/// are not blocked at launch.
		/// </summary>
		private float lastRewardedAdWatched = -60;

		/// <summary>
		/// Counts launches; OnSecurePrefsInitialized adds 1 each time it runs, and
		/// ShowInterstitialAd compares it with interstitial.min_session.
		/// </summary>
		public long SessionOrder {
			get {
				return SecurePrefs.GetLong(SessionOrderPrefsKey);
			}
		}

		public int LevelCount {
			get {
				return levelCount;
			}
		}

		/// <summary>
		/// Rounds up so a partial last chapter counts, e.g. 95 levels gives 10 chapters.
		/// </summary>
		public int ChapterCount {
			get {
				return Mathf.CeilToInt((float)levelCount / LevelsPerChapter);
			}
		}

		/// <summary>
		/// Goes through GetLevelCurrent, so the first read on a fresh install also stores level 1.
		/// </summary>
		public long CurrentLevel {
			get {
				return GetLevelCurrent("main");
			}
		}

		public long CurrentStars {
			get {
				return SecurePrefs.GetLong("star");
			}
		}

		public long Coins {
			get {
				return SecurePrefs.GetLong("coins");
			}
		}

		public long Hints {
			get {
				return SecurePrefs.GetLong("hints");
			}
		}

		public bool HasBoughtBundle1 {
			get {
				return SecurePrefs.GetBool(IAPBundle1Bought);
			}
		}

		public bool HasBoughtBundleStarter {
			get {
				return SecurePrefs.GetBool(IAPBundleStarterBought);
			}
		}

		public bool HasBoughtBundleSuper {
			get {
				return SecurePrefs.GetBool(IAPBundleSuperBought);
			}
		}

		public bool HasBoughtBundleSnow {
			get {
				return SecurePrefs.GetBool(IAPBundleSnowBought);
			}
		}

		/// <summary>
		/// True only when all four one-time bundles have been granted; OpenShop uses it to skip the
		/// first shop tab.
		/// </summary>
		public bool HasBoughtAllBundles {
			get {
				return HasBoughtBundle1 && HasBoughtBundleStarter && HasBoughtBundleSuper && HasBoughtBundleSnow;
			}
		}

		/// <summary>
		/// Lazily replaces null with an empty string, so callers never receive null.
		/// </summary>
		public string SubscriptionId {
			get {
				if (subscriptionId == null) {
					subscriptionId = string.Empty;
				}
				return subscriptionId;
			}
		}

		public bool IsSubscribing {
			get {
				return isSubscribing;
			}
		}

		/// <summary>
		/// Absolute UTC time when the next daily reward becomes available, derived from the
		/// countdown below.
		/// </summary>
		public DateTime SubscriptionNextRedeemDate {
			get {
				return DateTime.UtcNow.Add(SubscriptionNextRedeemDuration);
			}
		}

		/// <summary>
		/// Server-given seconds converted to ticks, minus the ticks elapsed since the last
		/// successful update. With r = 3600 and 600 seconds elapsed, 3000 seconds remain. The value
		/// goes negative once the time passes, which Update() uses to force a refresh.
		/// </summary>
		public TimeSpan SubscriptionNextRedeemDuration {
			get {
				return new TimeSpan(subscriptionInfoData.r * 10000000L - (DateTime.UtcNow.Ticks - updateSubscriptionLastUpdated));
			}
		}

		public TimeSpan SubscriptionRemainingTime {
			get {
				return subscriptionRemainingTime;
			}
		}

		public SubscriptionInfoState CurrentSubscriptionInfoState {
			get {
				return subscriptionInfoState;
			}
		}

		public bool HasSubscribedTrial {
			get {
				return SecurePrefs.GetBool(SubscriptionTrialPrefsKey);
			}
		}

		// public property
		public float CoinMultiplier {
			// Non-subscribers always get 1.0. Subscribers get the remote
			// happy_subscription.coins_multiplier, whose default is 1.3.
			get {
				if (!isSubscribing) {
					return 1.0f;
				}
				return RemoteVars.Get<float>("happy_subscription", "coins_multiplier");
			}
		}

		public bool IsSubscriptionEnabled {
			get {
				// && binds tighter than ||, so this is true if the remote switch is 1 and the
				// server has answered at least once, or if the player has ever been seen
				// subscribed.
				return RemoteVars.Get<int>("happy_subscription", "enabled") == 1 && SecurePrefs.GetBool(SubscriptionAvailablePrefsKey) || SecurePrefs.GetBool(SubscriptionSubscribedPrefsKey);
			}
		}

		public bool IsChallengeEnabled {
			get {
				return RemoteVars.Get<int>("ui", "challenge_enabled") == 1;
			}
		}
		// property - end

		#region Control
		protected override void Awake() {
			base.Awake();

			// Loaded in Awake so LevelCount is ready before any Start or scene code reads it.
			levelCount = GetLevelCount("main");
		}

		private void Start() {
			// Limits input to a single touch across the app.
			Input.multiTouchEnabled = false;

			// Validated store receipts are routed to OnReceiptValidated, which grants contents by
			// product id.
			IAPManager.Instance.onReceiptValidated += OnReceiptValidated;

			// Turns tracker events named like "unlockLevel.12" into a Facebook level-achieved
			// event carrying "12"; names without a dot part are ignored.
			Albeza.Tracker.onEventLogged += (eventId, payload) => {
				if (eventId.StartsWith("unlockLevel")) {
					string[] ss = eventId.Split(new char[] { '.' });
					if (ss.Length >= 2) {
						string level = ss[1];
						FB.LogAppEvent(
							"fb_mobile_level_achieved",
							0f,
							new Dictionary<string, object>() {
						{ "fb_level", level }
							}
						);
						Debug.Log("AppEventName.AchievedLevel " + level);
					}
				}
			};
			// Runs whenever the tracker refreshes user properties; every value is read live from
			// SecurePrefs, so it reflects the counters at that moment.
			Albeza.Tracker.onUserPropertiesUpdated += (userProperties) => {
				// common
				userProperties["user.level"] = CurrentLevel.ToString();
				userProperties["user.coinCurrent"] = Coins.ToString();
				userProperties["user.coinSpend"] = SecurePrefs.GetLong(TkCoinSpend).ToString();
				userProperties["user.coinFromIAP"] = SecurePrefs.GetLong(TkCoinFromIAP).ToString();
				userProperties["user.coinFromSpin"] = SecurePrefs.GetLong(TkCoinFromSpin).ToString();
				userProperties["user.coinFromVideoStore"] = SecurePrefs.GetLong(TkCoinFromVideoStore).ToString();
				userProperties["user.hint"] = Hints.ToString();
				userProperties["user.hintUsage"] = SecurePrefs.GetLong(TkHintUsage).ToString();
				userProperties["user.hintFromIAP"] = SecurePrefs.GetLong(TkHintFromIAP).ToString();
				userProperties["user.hintFromSpin"] = SecurePrefs.GetLong(TkHintFromSpin).ToString();
				userProperties["user.totalStar"] = CurrentStars.ToString();
				userProperties["user.clickNoAds"] = SecurePrefs.GetLong(TkClickNoAds).ToString();
				userProperties["user.ui.openStore"] = SecurePrefs.GetLong(TkOpenStore).ToString();
				userProperties["user.segmentClass"] = SecurePrefs.GetString(PlayerClassPrefsKey);
				userProperties["user.ui.spinwheelsVideo.icon"] = SecurePrefs.GetLong(TkSpinWheelIcon).ToString();
				userProperties["user.ui.spinwheelsVideo.pushIcon"] = SecurePrefs.GetLong(TkSpinWheelPush).ToString();
				userProperties["user.ui.spinwheelsVideo.watchVideo"] = SecurePrefs.GetLong(TkSpinWheelWatch).ToString();
				userProperties["user.ui.spinwheelsAgainVideo.pushIcon"] = SecurePrefs.GetLong(TkSpinWheelAgainPush).ToString();
				userProperties["user.ui.spinwheelsAgainVideo.watchVideo"] = SecurePrefs.GetLong(TkSpinWheelAgainWatch).ToString();
				userProperties["user.ui.gachaVideo.icon"] = SecurePrefs.GetLong(TkGachaIcon).ToString();
				userProperties["user.ui.gachaVideo.pushIcon"] = SecurePrefs.GetLong(TkGachaPush).ToString();
				userProperties["user.ui.gachaVideo.watchVideo"] = SecurePrefs.GetLong(TkGachaWatch).ToString();
				userProperties["user.ui.gachaAgainVideo.pushIcon"] = SecurePrefs.GetLong(TkGachaAgainPush).ToString();
				userProperties["user.ui.gachaAgainVideo.watchVideo"] = SecurePrefs.GetLong(TkGachaAgainWatch).ToString();
				userProperties["user.ui.collectStarVideo.icon"] = SecurePrefs.GetLong(TkCollectStarIcon).ToString();
				userProperties["user.ui.collectStarVideo.pushIcon"] = SecurePrefs.GetLong(TkCollectStarPush).ToString();
				userProperties["user.ui.collectStarVideo.watchVideo"] = SecurePrefs.GetLong(TkCollectStarWatch).ToString();
				userProperties["user.ui.pencilPrizeVideo.icon"] = SecurePrefs.GetLong(TkPencilPrizeIcon).ToString();
				userProperties["user.ui.pencilPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkPencilPrizePush).ToString();
				userProperties["user.ui.pencilPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkPencilPrizeWatch).ToString();
				userProperties["user.ui.waterPrizeVideo.icon"] = SecurePrefs.GetLong(TkWaterPrizeIcon).ToString();
				userProperties["user.ui.waterPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkWaterPrizePush).ToString();
				userProperties["user.ui.waterPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkWaterPrizeWatch).ToString();
				userProperties["user.ui.glassPrizeVideo.icon"] = SecurePrefs.GetLong(TkGlassPrizeIcon).ToString();
				userProperties["user.ui.glassPrizeVideo.pushIcon"] = SecurePrefs.GetLong(TkGlassPrizePush).ToString();
				userProperties["user.ui.glassPrizeVideo.watchVideo"] = SecurePrefs.GetLong(TkGlassPrizeWatch).ToString();
				userProperties["user.ui.storeVideo.icon"] = SecurePrefs.GetLong(TkStoreVideoIcon).ToString();
				userProperties["user.ui.storeVideo.pushIcon"] = SecurePrefs.GetLong(TkStoreVideoPush).ToString();
				userProperties["user.ui.storeVideo.watchVideo"] = SecurePrefs.GetLong(TkStoreVideoWatch).ToString();
				userProperties["user.ui.homePage"] = SecurePrefs.GetLong(TkHomePush).ToString();
				userProperties["user.ui.collectionIcon"] = SecurePrefs.GetLong(TkCollectionPush).ToString();
				// "1" once total stars reach three per main level, e.g. 300 stars with 100 levels.
				userProperties["user.maxStar"] = CurrentStars < LevelCount * 3 ? "0" : "1";
				userProperties["user.ui.skipLevel.pushIcon"] = SecurePrefs.GetLong(TkSkipLevelPush).ToString();
				userProperties["user.ui.skipLevel.watchVideo"] = SecurePrefs.GetLong(TkSkipLevelWatch).ToString();
				userProperties["user.ui.hint.pushIcon"] = SecurePrefs.GetLong(TkHintPush).ToString();
				userProperties["user.ui.hint.watchVideo"] = SecurePrefs.GetLong(TkHintWatch).ToString();
			};

			// Every basic payload carries the current main level and total stars, read when the
			// payload is built.
			Albeza.Tracker.onPayloadBasicCreated += (payload) => {
				payload["level"] = CurrentLevel;
				payload["currentTotalStar"] = CurrentStars;
			};

			// Adds the coin and hint amounts of a purchase to IAP payloads, using the same prefix
			// stripping and RemoteVars keys as OnReceiptValidated; other products report 0 and 0.
			Albeza.Tracker.onPayloadIAPCreated += (payload) => {
				object value;
				if (payload.TryGetValue("iapID", out value)) {
					string id = (string)value;
					id = id.Replace(Application.identifier + ".", string.Empty);
					int iapCoin = 0;
					int iapHint = 0;
					if (id.StartsWith("coins.")) {
						iapCoin = RemoteVars.Get<int>("iap", id);
					} else if (id == "bundle.1") {
						iapCoin = RemoteVars.Get<int>("iap", id + ".coins");
						iapHint = RemoteVars.Get<int>("iap", id + ".hints");
					}
					payload["iapCoin"] = iapCoin;
					payload["iapHint"] = iapHint;
				}
			};

			// Re-evaluated on each remote vars update: interstitial_mode 0 selects the counter
			// method and any other value selects the timer; the registered default 1 selects the
			// timer.
			Singleton<Albeza.AlbezaController>.Instance.onRemoteVarsUpdated.AddListener(() => {
				int mode = RemoteVars.Get<int>("ads", "interstitial_mode");
				if (mode == 0) {
					Singleton<Albeza.AlbezaController>.Instance.interstitialMethod = Albeza.AlbezaController.InterstitialMethod.Counter;
				} else {
					Singleton<Albeza.AlbezaController>.Instance.interstitialMethod = Albeza.AlbezaController.InterstitialMethod.Timer;
				}
			});
		}

		private void Update() {
			// Only handled when exactly one scene is loaded, so Escape does nothing while an
			// additive overlay such as Shop or Settings is open. Confirming saves progress before
			// the process is ended.
			if (Input.GetKeyUp(KeyCode.Escape) && SceneManager.sceneCount == 1) {
				MNPopup popup = new MNPopup(Localization.GetText("quit"), Localization.GetText("quit_confirm"));
				popup.AddAction(Localization.GetText("no").ToUpper(), () => {
				});
				popup.AddAction(Localization.GetText("yes").ToUpper(), () => {
					Singleton<Albeza.AlbezaController>.Instance.SaveProgress();
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				});
				popup.Show();
			}

			if (Time.frameCount % 30 == 0) {
				GC.Collect();
			}

			// In Ready, a refresh is forced once the redeem countdown passes zero. In Error, a
			// forced retry is made at most once every 60 seconds.
			if (CurrentSubscriptionInfoState == SubscriptionInfoState.Ready) {
				if (SubscriptionNextRedeemDuration.Ticks < 0) {
					UpdateSubscription(true);
				}
			} else if (CurrentSubscriptionInfoState == SubscriptionInfoState.Error) {
				// 60 * 1000 * 1000 * 10 ticks is 600,000,000 ticks, i.e. 60 seconds.
				if (DateTime.UtcNow.Ticks - updateSubscriptionLastRetried > 60 * 1000 * 1000 * 10L) {
					UpdateSubscription(true);
					updateSubscriptionLastRetried = DateTime.UtcNow.Ticks;
				}
			}
		}

		private void OnApplicationPause(bool pause) {
			// When the app goes to the background, subscription data is refreshed, throttled by
			// UpdateSubscription, and a local reminder is scheduled for the next daily reward.
			if (pause) {
				if (UTNotifications.Manager.Instance.Initialized) {
					UpdateSubscription(false);

					// The reminder is only scheduled if the next reward time falls before the
					// subscription's expiry date. The delay is added to local time because the
					// notification API is given a local DateTime.
					if (isSubscribing && SubscriptionNextRedeemDate < subscriptionExpiredDate) {
						UTNotifications.Manager.Instance.ScheduleNotification(
							System.DateTime.Now.AddTicks(SubscriptionNextRedeemDuration.Ticks),
							Application.productName,
							"Claim your VIP daily bonus now!"
						);
					}
				}
			} else {
				// On resume, pending reminders are cancelled and hidden. A refresh is forced only
				// for current subscribers; others go through the 30-second throttle.
				if (UTNotifications.Manager.Instance.Initialized) {
					UTNotifications.Manager.Instance.CancelAllNotifications();
					UTNotifications.Manager.Instance.HideAllNotifications();

					UpdateSubscription(isSubscribing);
				}
			}
		}

        /// <summary>
        /// Runs once SecurePrefs is usable and sets up everything that reads or writes prefs.
        /// Products and the remove-ads hook come first, then defaults and the player segment, then
        /// the restored subscription flags, RemoteVars defaults, static systems and finally the
        /// language.
        /// </summary>
        public void OnSecurePrefsInitialized() {
			// iap init
			Singleton<Albeza.AlbezaController>.Instance.iapItems = new Albeza.AlbezaController.IAPItem[] {
				new Albeza.AlbezaController.IAPItem {
					// Four consumable coin packs, the non-consumable bundles and three
					// subscriptions; every id goes through IapId, so the store ids carry the
					// application identifier prefix.
					id = IapId("coins.1"),
					type = Albeza.AlbezaController.IAPType.Consumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId("coins.2"),
					type = Albeza.AlbezaController.IAPType.Consumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId("coins.3"),
					type = Albeza.AlbezaController.IAPType.Consumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId("coins.4"),
					type = Albeza.AlbezaController.IAPType.Consumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId("bundle.1"),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPSubscriptionWeekly),
					type = Albeza.AlbezaController.IAPType.Subscription
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPSubscriptionMonthly),
					type = Albeza.AlbezaController.IAPType.Subscription
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPSubscriptionYearly),
					type = Albeza.AlbezaController.IAPType.Subscription
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleStarter),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleSuper),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleDracula),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleFrankenstein),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundlePumpkin),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleGingerbread),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleGrinch),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleRudolph),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleSanta),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleSnowman),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleSnow),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				},
				new Albeza.AlbezaController.IAPItem {
					id = IapId(IAPBundleValentine),
					type = Albeza.AlbezaController.IAPType.NonConsumable
				}
			};
			// The lambda reads isSubscribing each time it is called, so ad removal follows the
			// subscription state as UpdateSubscriptionReward changes it.
			Singleton<Albeza.AlbezaController>.Instance.customHasRemoveAds = () => {
				// return true if we are subscribing.
				return isSubscribing;
			};

			// player prefs init
			if (!SecurePrefs.HasKey("coins")) {
				// Seeds the coin balance only on a fresh install.
				SecurePrefs.AddLong("coins", 0);
			}
			if (!SecurePrefs.HasKey(PlayerClassPrefsKey)) {
				// Random.Range with ints excludes the upper bound, so 0 to 4 map to the five
				// classes class_a to class_e, assigned once per install.
				int playerClass = UnityEngine.Random.Range(0, 5);
				string playerClassString = "class_a";
				switch (playerClass) {
				case 0:
					playerClassString = "class_a";
					break;
				case 1:
					playerClassString = "class_b";
					break;
				case 2:
					playerClassString = "class_c";
					break;
				case 3:
					playerClassString = "class_d";
					break;
				case 4:
					playerClassString = "class_e";
					break;
				}
				SecurePrefs.SetString(PlayerClassPrefsKey, playerClassString);

				// The class key is missing but the player is past level 1, i.e. progress exists
				// from before classes were assigned; this flags the player for the special free
				// prize sequence.
				if (CurrentLevel > 1) {
					isOldUser = 1;
				}
			}
			// Incremented on every call, so the first launch sees SessionOrder 1.
			SecurePrefs.AddLong(SessionOrderPrefsKey, 1);

			// subscription init
			subscriptionId = SecurePrefs.GetString(SubscriptionCurrentIdPrefsKey);
			// Restores the last known subscription state so ads and the coin multiplier behave
			// correctly before the server and store confirm it.
			isSubscribing = SecurePrefs.GetBool(SubscriptionIsSubscribingPrefsKey);

			// remote vars
			RemoteVars.Add("ads", "interstitial_mode", 1);
			// Defaults for RemoteVars keys read with RemoteVars.Get elsewhere, e.g. rewarded_delay
			// and min_session gate interstitials and daily_coins sets the subscription reward.
			RemoteVars.Add("ads", "rewarded_video", 100);
			RemoteVars.Add("ads", "free_prize_mode", 0);
			RemoteVars.Add("ads", "free_prize_duration", 24 * 60 * 60);
			RemoteVars.Add("ads", "free_prize_water_min_price", 0);
			RemoteVars.Add("ads", "free_prize_glass_min_price", 2000);
			RemoteVars.Add("ads", "free_prize_pencil_min_price", 1000);
			RemoteVars.Add("ads", "complete_stars", 1);
			RemoteVars.Add("ads", "double_up", 0);
			RemoteVars.Add("free_prize", "min_star", 3);
			RemoteVars.Add("free_prize", "prize_type", 0);
			RemoteVars.Add("hint", "mode", 0);
			RemoteVars.Add("hint", "price", 100);
			RemoteVars.Add("hint", "hand", 8);
			RemoteVars.Add("iap", "coins.1", 900);
			RemoteVars.Add("iap", "coins.2", 5000);
			RemoteVars.Add("iap", "coins.3", 11000);
			RemoteVars.Add("iap", "coins.4", 24000);
			RemoteVars.Add("iap", "bundle.1.coins", 3000);
			RemoteVars.Add("iap", "bundle.1.hints", 10);
			// The rate-us group is keyed by RatePrefsKey, so it shares the string "rate" with the
			// prefs flag.
			RemoteVars.Add(RatePrefsKey, "level", 33);
			RemoteVars.Add(RatePrefsKey, "iter", 20);
			RemoteVars.Add("ui", "challenge_enabled", 1);
			RemoteVars.Add("ui", "challenge_min_level", 31);
			RemoteVars.Add("shop", "button_watch_order", 1);
			RemoteVars.Add("skip", "mode", 0);
			RemoteVars.Add("interstitial", "min_level", 10);
			RemoteVars.Add("interstitial", "rewarded_delay", 60.0f);
			RemoteVars.Add("interstitial", "min_session", 0);
			// "_a" is treated by LoadLevel and GetLevelPreview as no postfix, so by default the
			// plain level assets are loaded.
			RemoteVars.Add("game", "level_postfix", "_a");
			RemoteVars.Add("game", "sim_max_duration", 5.0f);
			RemoteVars.Add("game", "sim_min_reset_duration", 3.0f);
			RemoteVars.Add("game", "dont_drop_hint", 100);
			RemoteVars.Add("game", "dont_drop_reward", 5);
			RemoteVars.Add("game", "dont_drop_reward_video", 15);
			RemoteVars.Add("game", "flip_revive", 100);
			RemoteVars.Add("game", "precise_revive", 100);
			// Comma-separated list stored as a single string value.
			RemoteVars.Add("tutorial_hint", "levels", "1,11,21,71,91");
			RemoteVars.Add("tutorial_free_prize", "prize_index", 2);
			RemoteVars.Add("happy_subscription", "enabled", 1);
			RemoteVars.Add("happy_subscription", "daily_coins", 150);
			RemoteVars.Add("happy_subscription", "daily_hints", 2);
			RemoteVars.Add("happy_subscription", "coins_multiplier", 1.3f);
			RemoteVars.Add("dracula", "start", 0);
			RemoteVars.Add("dracula", "finish", 0);
			RemoteVars.Add("frankenstein", "start", 0);
			RemoteVars.Add("frankenstein", "finish", 0);
			RemoteVars.Add("pumpkin", "start", 0);
			RemoteVars.Add("pumpkin", "finish", 0);
			RemoteVars.Add("gingerbread", "start", 0);
			RemoteVars.Add("gingerbread", "finish", 0);
			RemoteVars.Add("grinch", "start", 0);
			RemoteVars.Add("grinch", "finish", 0);
			RemoteVars.Add("rudolph", "start", 0);
			RemoteVars.Add("rudolph", "finish", 0);
			RemoteVars.Add("santa", "start", 0);
			RemoteVars.Add("santa", "finish", 0);
			RemoteVars.Add("snowman", "start", 0);
			RemoteVars.Add("snowman", "finish", 0);
			RemoteVars.Add("promo", "min_session", 3);
			RemoteVars.Add("promo", "min_level", 10);
			RemoteVars.Add("promo", "interval", 180);

			// init other static
			Events.Init();
			// Initialized here because they depend on SecurePrefs being ready.
			Cosmetics.Init();
			// OnApplicationPause checks Initialized before scheduling or cancelling notifications.
			UTNotifications.Manager.Instance.Initialize(false, 0, true);

			// default language if never be set explicitly
			if (SecurePrefs.HasKey(LanguagePrefsKey)) {
				// A saved language wins. Otherwise the system language maps to one of six codes,
				// falling back to EN, and the resolved name is stored so later launches skip the
				// mapping.
				Localization.ChangeLanguage(SecurePrefs.GetString(LanguagePrefsKey));
			} else {
				if (Application.systemLanguage == SystemLanguage.English) {
					Localization.ChangeLanguage("EN");
				} else if (Application.systemLanguage == SystemLanguage.French) {
					Localization.ChangeLanguage("FR");
				} else if (Application.systemLanguage == SystemLanguage.German) {
					Localization.ChangeLanguage("DE");
				} else if (Application.systemLanguage == SystemLanguage.Korean) {
					Localization.ChangeLanguage("KO");
				} else if (Application.systemLanguage == SystemLanguage.Japanese) {
					Localization.ChangeLanguage("JA");
				} else if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
					Localization.ChangeLanguage("ZH");
				} else {
					Localization.ChangeLanguage("EN");
				}
				SecurePrefs.SetString(LanguagePrefsKey, Localization.GetCurrentLanguageName());
			}
		}

		/// <summary>
		/// Only a successful store initialization triggers the first subscription check, because
		/// UpdateSubscriptionReward needs IAPManager to be initialized.
		/// </summary>
		public void OnInAppPurchaseInitialized(bool success) {
			if (success) {
				UpdateSubscription(false);
			}
		}

		// subscription reward is forced to update at application start. Because we have home
		// page that not able to have any reward UI, we force it to update at application start.
		// The coroutine by default won't run if it was updated in recent 30 seconds.
		public void UpdateSubscription(bool force) {
			// A request is already running, and its completion will apply the rewards.
			if (updateSubscriptionCoroutine != null) {
				return;
			}
			// A request goes out when forced, when more than 30 seconds (300,000,000 ticks) have
			// passed since the last success, or after an error. Otherwise only the cached server
			// data is re-applied.
			if (force || (DateTime.UtcNow.Ticks - updateSubscriptionLastUpdated > 30 * 1000 * 1000 * 10L || subscriptionInfoState == SubscriptionInfoState.Error)) {
				updateSubscriptionCoroutine = StartCoroutine(UpdateSubscriptionCoroutine());
			} else {
				UpdateSubscriptionReward();
			}
		}

		private IEnumerator UpdateSubscriptionCoroutine() {
			// Marks the request as in flight, so Update() neither retries nor counts down while it
			// runs.
			subscriptionInfoState = SubscriptionInfoState.Update;

			var www = new WWW(IAPSubscriptionServerURL);
			float timeout = 0;
			bool isTimeout = false;
			while (!www.isDone) {
				// Gives up after 10 seconds of unscaled time, so a paused timeScale still lets the
				// timeout expire; a timed-out request is disposed and treated as an error.
				if (timeout > 10f) {
					isTimeout = true;
					www.Dispose();
					break;
				}
				timeout += Time.unscaledDeltaTime;
				yield return null;
			}

			// Cleared before the result is handled, so a refresh requested from here on can start
			// a new request.
			updateSubscriptionCoroutine = null;

			if (www.error != null || isTimeout) {
				subscriptionInfoState = SubscriptionInfoState.Error;
			} else {
				// JsonUtility fills only matching fields, so missing keys leave d and r at 0.
				subscriptionInfoData = JsonUtility.FromJson<SubscriptionInfoData>(www.text);
                subscriptionInfoState = SubscriptionInfoState.Ready;
				updateSubscriptionLastUpdated = DateTime.UtcNow.Ticks;

				// Recorded after the first successful response and read by IsSubscriptionEnabled.
				SecurePrefs.SetBool(SubscriptionAvailablePrefsKey, true);

				UpdateSubscriptionReward();
			}
		}

		private void UpdateSubscriptionReward() {
			// can only be checked when IAP Service is initialized
			if (IAPManager.Instance.IsInitialized && subscriptionInfoState == SubscriptionInfoState.Ready) {
				// Receipt data is refreshed first. subscriptionId is reset so it ends up empty
				// when no product is active.
				IAPManager.Instance.RefreshSubscriptionInfo();
				subscriptionId = string.Empty;
				Debug.Log("UpdateSubscriptionReward()");

				// always reset to false every update because if subscription is canceled, we
				// need to revert it back to false
				isSubscribing = false;

				// checks currently subscribed product
				SubscriptionInfo currentSubscriptionInfo = null;

				// Weekly, monthly and yearly are checked in that order and each match overwrites
				// currentSubscriptionInfo, so the longest active plan wins if several report
				// subscribed.
				SubscriptionInfo weeklySubscriptionInfo = IAPManager.Instance.GetSubscriptionInfo(IapId(IAPSubscriptionWeekly));
				if (weeklySubscriptionInfo != null && weeklySubscriptionInfo.isSubscribed() == Result.True) {
					isSubscribing = true;
					currentSubscriptionInfo = weeklySubscriptionInfo;
				}

				SubscriptionInfo monthlySubscriptionInfo = IAPManager.Instance.GetSubscriptionInfo(IapId(IAPSubscriptionMonthly));
				if (monthlySubscriptionInfo != null && monthlySubscriptionInfo.isSubscribed() == Result.True) {
					isSubscribing = true;
					currentSubscriptionInfo = monthlySubscriptionInfo;
				}

				SubscriptionInfo yearlySubscriptionInfo = IAPManager.Instance.GetSubscriptionInfo(IapId(IAPSubscriptionYearly));
				if (yearlySubscriptionInfo != null && yearlySubscriptionInfo.isSubscribed() == Result.True) {
					isSubscribing = true;
					currentSubscriptionInfo = yearlySubscriptionInfo;
				}

				// perform updates
				if (isSubscribing) {
					// Expiry and remaining time are copied from the winning product and used by
					// OnApplicationPause and SubscriptionRemainingTime.
					subscriptionId = currentSubscriptionInfo.getProductId();
					subscriptionExpiredDate = currentSubscriptionInfo.getExpireDate();
					subscriptionRemainingTime = currentSubscriptionInfo.getRemainingTime();

					SecurePrefs.SetBool(SubscriptionSubscribedPrefsKey, true);
					// Only the first version in which the player was seen subscribed is kept.
					if (!SecurePrefs.HasKey(SubscriptionVersionSubscribedPrefsKey)) {
						SecurePrefs.SetString(SubscriptionVersionSubscribedPrefsKey, Application.version);
					}

					if (currentSubscriptionInfo.isFreeTrial() == Result.True || currentSubscriptionInfo.isIntroductoryPricePeriod() == Result.True) {
						// This is free trial, do something for free trial
						SecurePrefs.SetBool(SubscriptionTrialPrefsKey, true);
					}

					long lastRedeemedDay = SecurePrefs.GetLong(SubscriptionRedeemDayPrefsKey);
					// A new server day replaces the pending amounts instead of adding to them.
					// Unclaimed rewards from earlier days are lost. Example: stored day 5 and d =
					// 6 set 150 coins and 2 hints by default and store 6.
					if (lastRedeemedDay < subscriptionInfoData.d) {
						SecurePrefs.SetInt(SubscriptionRewardCoinsPrefsKey, RemoteVars.Get<int>("happy_subscription", "daily_coins"));
						SecurePrefs.SetInt(SubscriptionRewardHintsPrefsKey, RemoteVars.Get<int>("happy_subscription", "daily_hints"));
						SecurePrefs.SetLong(SubscriptionRedeemDayPrefsKey, subscriptionInfoData.d);
					}
					
					// this purpose is to determine when subscription should revert back to being non subscriber
					// for example, in ios sandbox mode, a monthly subscription will expired in 2 hours, there is
					// no case isSubscribed will be false for subscription, so one way is to store the date for
					// determining expired date locally, and if subscription application is reopened and detected
					// that subscription is expired, set the isSubscribing to flase again and ask user to subscribe
					// again.
					if (DateTime.UtcNow >= subscriptionExpiredDate) {
						isSubscribing = false;
					}
				} 

				// purpose is to avoid subscription id is set to null after new version is installed, because
				// Google Play requires a globally unique purchase identifier for subscriptions
				if (subscriptionId != null) {
					SecurePrefs.SetString(SubscriptionCurrentIdPrefsKey, subscriptionId);
				}

				// common update steps
				if (isSubscribing) {
					// Subscribers get banners hidden and the remove-ads effect; everyone else gets
					// all ads refreshed, which restores them after a lapsed subscription.
					Singleton<Albeza.AlbezaController>.Instance.HideBannerAd();
					Singleton<Albeza.AlbezaController>.Instance.ApplyRemoveAdsEffect();
				} else {
					Singleton<Albeza.AlbezaController>.Instance.RefreshAllAds();
				}

				// Persisted so the restore in OnSecurePrefsInitialized starts from this result on
				// the next launch.
				SecurePrefs.SetBool(SubscriptionIsSubscribingPrefsKey, isSubscribing);

				// notify not remove ad button
				Albeza.UI.ButtonRemoveAds.UpdateUI();
			} else {
				Debug.Log("IAP Manager is not initialized yet, skipping UpdateSubscription()...");
			}
		}

		/// <summary>
		/// Amount waiting to be claimed, written by UpdateSubscriptionReward.
		/// </summary>
		public int GetUnredeemedSubscriptionRewardCoins() {
			return SecurePrefs.GetInt(SubscriptionRewardCoinsPrefsKey);
		}

		/// <summary>
		/// Grants the pending coins with reason "subscription" and deletes the key, so a stored
		/// amount is paid once until the next server day writes a new one.
		/// </summary>
		public int RedeemSubscriptionRewardCoins() {
			int amount = GetUnredeemedSubscriptionRewardCoins();
			AddCoins(amount, "subscription");
			SecurePrefs.DeleteKey(SubscriptionRewardCoinsPrefsKey);
			return amount;
		}

		public int GetUnredeemedSubscriptionRewardHints() {
			return SecurePrefs.GetInt(SubscriptionRewardHintsPrefsKey);
		}

		/// <summary>
		/// Same claim-then-delete flow for hints.
		/// </summary>
		public int RedeemSubscriptionRewardHints() {
			int amount = GetUnredeemedSubscriptionRewardHints();
			AddHints(amount, "subscription");
			SecurePrefs.DeleteKey(SubscriptionRewardHintsPrefsKey);
			return amount;
		}

		/// <summary>
		/// Strips the application identifier prefix and dispatches by product id. Branch order
		/// matters because several branches use StartsWith or Contains. Every path ends in
		/// SaveProgress, including unknown ids.
		/// </summary>
		private void OnReceiptValidated(string id) {
			int coinToAdd = 0;
			id = id.Replace(Application.identifier + ".", string.Empty);
			// The pack size comes from the matching RemoteVars key, e.g. "coins.2" gives 5000 by
			// default. The coin effect starts at the last pointer position and only runs when a
			// PanelCoins instance exists.
			if (id.StartsWith("coins.")) {
				coinToAdd = RemoteVars.Get<int>("iap", id);
				AddCoins(coinToAdd, "iap");

				// get effect start position
				PanelCoins panelCoin = PanelCoins.Instance;
				if (panelCoin != null) {
					Singleton<CurrencyEffectController>.Instance.SpawnCoins(coinToAdd, Input.mousePosition, panelCoin);
				}
			} else if (id == "bundle.1") {
				// Contents are granted only once, guarded by the bought flag. ApplyRemoveAds below
				// runs on every validation of this product, including repeats.
				if (!SecurePrefs.GetBool(IAPBundle1Bought)) {
					coinToAdd = RemoteVars.Get<int>("iap", id + ".coins");
					int hintToAdd = RemoteVars.Get<int>("iap", id + ".hints");
					AddCoins(coinToAdd, "iap");
					AddHints(hintToAdd, "iap");

					// always save when receive reward from iap, because I am afraid
					// game saving event won't saved if user immediately exit (system killed?)
					// after complete
					Singleton<Albeza.AlbezaController>.Instance.SaveProgress();

					// get effect start position
					PanelCoins panelCoin = PanelCoins.Instance;
					if (panelCoin != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnCoins(coinToAdd, Input.mousePosition, panelCoin);
					}

					PanelHints panelHint = PanelHints.Instance;
					if (panelHint != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnHints(hintToAdd, Input.mousePosition, panelHint);
					}

					SecurePrefs.SetBool(IAPBundle1Bought, true);
				}
				Singleton<Albeza.AlbezaController>.Instance.ApplyRemoveAds();
			} else if (id.StartsWith("subscription.")) {
				UpdateSubscription(true);
			} else if (id == IAPBundleStarter) {
				if (!SecurePrefs.GetBool(IAPBundleStarterBought)) {
					// Fixed contents: 1000 coins, 5 hints, and the bird glass unlocked and
					// equipped. The bought flag is set after the grant, and the main scene
					// refreshes its objects and promo buttons if it is loaded.
					coinToAdd = 1000;
					int hintToAdd = 5;
					AddCoins(coinToAdd, "iap");
					AddHints(hintToAdd, "iap");

					// Add Exactly One Normal Cosmetic
					Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-bird01");
					Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-bird01");

					// Save
					Singleton<Albeza.AlbezaController>.Instance.SaveProgress();

					// Get effect start position
					PanelCoins panelCoin = PanelCoins.Instance;
					if (panelCoin != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnCoins(coinToAdd, Input.mousePosition, panelCoin);
					}

					PanelHints panelHint = PanelHints.Instance;
					if (panelHint != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnHints(hintToAdd, Input.mousePosition, panelHint);
					}

					SecurePrefs.SetBool(IAPBundleStarterBought, true);

					// update main scene
					if (SceneSingleton<MainController>.Instance != null) {
						SceneSingleton<MainController>.Instance.UpdateObjects();
						SceneSingleton<MainController>.Instance.UpdatePromoVisibility();
					}
				}
			} else if (id == IAPBundleSuper) {
				if (!SecurePrefs.GetBool(IAPBundleSuperBought)) {
					// Fixed contents: 12500 coins, 15 hints and two glasses, with the second one
					// equipped. Remove-ads is applied on every validation.
					coinToAdd = 12500;
					int hintToAdd = 15;
					AddCoins(coinToAdd, "iap");
					AddHints(hintToAdd, "iap");

					// Add Two Rare Cosmetic, Already Use One of Them
					Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-giraffe01");
					Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-person06");
					Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-person06");

					// Save
					Singleton<Albeza.AlbezaController>.Instance.SaveProgress();

					// Get effect start position
					PanelCoins panelCoin = PanelCoins.Instance;
					if (panelCoin != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnCoins(coinToAdd, Input.mousePosition, panelCoin);
					}

					PanelHints panelHint = PanelHints.Instance;
					if (panelHint != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnHints(hintToAdd, Input.mousePosition, panelHint);
					}

					SecurePrefs.SetBool(IAPBundleSuperBought, true);

					// update main scene
					if (SceneSingleton<MainController>.Instance != null) {
						SceneSingleton<MainController>.Instance.UpdateObjects();
						SceneSingleton<MainController>.Instance.UpdatePromoVisibility();
					}
				}
				Singleton<Albeza.AlbezaController>.Instance.ApplyRemoveAds();
			} else if (id.Contains(IAPBundleDracula)) {
				ProcessCosmeticBundle("dracula");
			} else if (id.Contains(IAPBundleFrankenstein)) {
				ProcessCosmeticBundle("frankenstein");
			} else if (id.Contains(IAPBundlePumpkin)) {
				ProcessCosmeticBundle("pumpkin");
			} else if (id.Contains(IAPBundleGingerbread)) {
				ProcessCosmeticBundle("gingerbread");
			} else if (id.Contains(IAPBundleGrinch)) {
				ProcessCosmeticBundle("grinch");
			} else if (id.Contains(IAPBundleRudolph)) {
				ProcessCosmeticBundle("rudolph");
			} else if (id.Contains(IAPBundleSanta)) {
				ProcessCosmeticBundle("santa");
			} else if (id.Contains(IAPBundleSnowman)) {
				ProcessCosmeticBundle("snowman");
			} else if (id == IAPBundleSnow) {
				// Fixed contents: 1000 coins and the bear glass, granted once. Remove-ads is
				// applied on every validation.
				if (!SecurePrefs.GetBool(IAPBundleSnowBought)) {
					coinToAdd = 1000;
					AddCoins(coinToAdd, "iap");

					// Add One Snow Cosmetic
					Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-bear01");
					Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-bear01");

					// Get effect start position
					PanelCoins panelCoin = PanelCoins.Instance;
					if (panelCoin != null) {
						Singleton<CurrencyEffectController>.Instance.SpawnCoins(coinToAdd, Input.mousePosition, panelCoin);
					}

					SecurePrefs.SetBool(IAPBundleSnowBought, true);

					// update main scene
					if (SceneSingleton<MainController>.Instance != null) {
						SceneSingleton<MainController>.Instance.UpdateObjects();
						SceneSingleton<MainController>.Instance.UpdatePromoVisibility();
					}
				}
				Singleton<Albeza.AlbezaController>.Instance.ApplyRemoveAds();
			} else if (id.Contains(IAPBundleValentine)) {
				// Unlocks and equips the valentine water and pencil, and unlocks two glasses with
				// only the first one equipped.
				Cosmetics.UnlockItem(Cosmetics.Type.Water, "water-valentine");
				Cosmetics.UseItem(Cosmetics.Type.Water, "water-valentine");

				Cosmetics.UnlockItem(Cosmetics.Type.Pencil, "pencil-valentine");
				Cosmetics.UseItem(Cosmetics.Type.Pencil, "pencil-valentine");

				Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-valentine-0");
				Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-valentine-1");
				Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-valentine-0");

				if (SceneSingleton<MainController>.Instance != null) {
					SceneSingleton<MainController>.Instance.UpdateObjects();
					SceneSingleton<MainController>.Instance.UpdatePromoVisibility();
				}
			}

			// Saved on every path so a grant survives an immediate exit.
			Singleton<Albeza.AlbezaController>.Instance.SaveProgress();
		}

		/// <summary>
		/// Item ids are built from the short name, e.g. "dracula" gives "water-dracula",
		/// "glass-dracula" and "pencil-dracula"; each is unlocked and then equipped.
		/// </summary>
		private void ProcessCosmeticBundle(string shortId) {
			Cosmetics.UnlockItem(Cosmetics.Type.Water, "water-" + shortId);
			Cosmetics.UseItem(Cosmetics.Type.Water, "water-" + shortId);

			Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-" + shortId);
			Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-" + shortId);

			Cosmetics.UnlockItem(Cosmetics.Type.Pencil, "pencil-" + shortId);
			Cosmetics.UseItem(Cosmetics.Type.Pencil, "pencil-" + shortId);

			// update main scene
			if (SceneSingleton<MainController>.Instance != null) {
				SceneSingleton<MainController>.Instance.UpdateObjects();
				SceneSingleton<MainController>.Instance.UpdatePromoVisibility();
			}
		}

		public void OnButtonExClicked(Transform transform) {
			// The punch is skipped while the transform is already tweening, so rapid taps do not
			// stack scale changes. The click sound plays on every tap.
			if (!DOTween.IsTweening(transform, true)) {
				transform.DOPunchScale(transform.localScale * -0.15f, 0.2f, 1, 1);
			}
			Singleton<AudioManager>.Instance.Play(soundClick);
		}

		public void ChooseLevel(long level) {
			ChooseLevel("main", level);
		}

		/// <summary>
		/// Stores the selected level under the class's base key, for main "legacy_level", which
		/// GetLevelCurrent reads.
		/// </summary>
		public void ChooseLevel(string levelClass, long level) {
			SecurePrefs.SetLong(GetLevelPrefsKey(levelClass), level);
		}

		/// <summary>
		/// A level is unlocked when its chapter has enough total stars and it is at most one past
		/// the highest starred level in that chapter. The first level of each chapter is unlocked
		/// whenever the chapter is.
		/// </summary>
		public bool IsLevelUnlocked(long level) {
			int chapter = GetLevelChapter(level);
			if (!IsChapterUnlocked(chapter)) {
				return false;
			}

			// the first one in each chapter is always unlocked when chapter is unlocked
			if (level % LevelsPerChapter == 1) {
				return true;
			}

			// Example, chapter 2: start 11, end 20. If levels 11 to 13 have stars,
			// lastCompletedLevel becomes 13, so 14 is unlocked and 15 is not. If level 11 has no
			// stars, it starts at 10 and nothing beyond 11 is unlocked.
			int chapterStartLevel = (chapter - 1) * LevelsPerChapter + 1;
			int chapterEndLevel = chapter * LevelsPerChapter;

			// level with no completion of a chapter is assumed have one star, this includes "level still not completed" and
			// "last level is not completed either", so goes backward is required
			int lastCompletedLevel = chapterStartLevel;
			if (GetLevelStars(lastCompletedLevel) == 0) {
				lastCompletedLevel--;
			}

			// determine how many levels completed for a chapter, the completion is search from the last 1-star level
			for (int l = chapterStartLevel; l <= chapterEndLevel; l++) {
				if (GetLevelStars(l) > 0) {
					lastCompletedLevel = Mathf.Max(l, lastCompletedLevel);
				}
			}

			// the "level n" that n is equals to "the last level you completed" plus one OR LESS is unlocked
			if (level > lastCompletedLevel + 1) {
				return false;
			}

			return true;
		}

		public bool IsChapterUnlocked(int chapter) {
			// Compares the total main stars with the cumulative threshold, e.g. chapter 3 needs at
			// least 48.
			return CurrentStars >= GetStarsNeededInChapter(chapter);
		}

		/// <summary>
		/// Custom previews are PNG files in the persistent data path named prefix + level, e.g.
		/// "thumbs_12.png".
		/// </summary>
		public bool HasCustomLevelPreview(long level, string filePrefix = DefaultThumbnailPrefix) {
			return File.Exists(Path.Combine(Singleton<Albeza.AlbezaController>.Instance.PersistentDataPath, filePrefix + level + ".png"));
		}

		public long GetLevelCurrent(string levelClass) {
			// 0 means the key was never set; the first read stores 1 and returns the value AddLong
			// gives back.
			long currentLevel = SecurePrefs.GetLong(GetLevelPrefsKey(levelClass));
			if (currentLevel == 0) {
				currentLevel = SecurePrefs.AddLong(GetLevelPrefsKey(levelClass), 1);
			}
			return currentLevel;
		}

		public int GetLevelCount(string levelClass) {
			// The class folder must contain a "count" text asset holding an integer; a missing
			// asset or non-numeric text throws here.
			TextAsset ta = Resources.Load<TextAsset>(Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass), "count"));
			return int.Parse(ta.text);
		}

		public TextAsset LoadLevel(string levelClass, long level) {
			// A postfix other than empty or "_a" selects variant assets, e.g. "_b" tries
			// "level_12_b" first and falls back to "level_12". The result is null if neither
			// exists.
			string postfix = RemoteVars.Get<string>("game", "level_postfix");
			if (string.IsNullOrEmpty(postfix) || postfix == "_a") {
				postfix = string.Empty;
			}
			TextAsset levelAsset = Resources.Load<TextAsset>(Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass), "level_" + level + postfix));
			if (levelAsset == null) {
				levelAsset = Resources.Load<TextAsset>(Path.Combine(Path.Combine(ResourcesLevelsPath, levelClass), "level_" + level));
			}
			return levelAsset;
		}

		public BaseFlow LoadFlow(string levelClass) {
			// Maps a level class to its flow object; null or unknown classes return null.
			if (levelClass != null) {
				switch (levelClass) {
				case "main":
					return new MainFlow();
				case "dont_drop":
					return new DontDropFlow();
				case "precise":
					return new PreciseFlow();
				case "turn_on":
					return new TurnOnFlow();
				case "flip":
					return new Water.Flows.FlipFlow();
				case "winter2018":
					return new WinterFlow();
				case "valentine2019":
					return new ValentineFlow();
				}
			}
			return null;
		}

		public Water.Flows.Views.BaseFlowView LoadView(string levelClass) {
			// The view prefab must be named exactly as the level class under Views/.
			return Resources.Load<Water.Flows.Views.BaseFlowView>(Path.Combine(ResourcesViewsPath, levelClass));
		}

		public Texture2D GetLevelPreview(long level, string filePrefix = DefaultThumbnailPrefix) {
			string path = Path.Combine(Singleton<Albeza.AlbezaController>.Instance.PersistentDataPath, filePrefix + level + ".png");
			if (File.Exists(path)) {
				byte[] data = File.ReadAllBytes(path);
				// The 4x4 size is only a starting size: LoadImage replaces it with the decoded
				// PNG's dimensions.
				Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				texture.LoadImage(data);
				return texture;
			} else {
				// Always get the default level thumbnails, full
				string postfix = RemoteVars.Get<string>("game", "level_postfix");
				if (string.IsNullOrEmpty(postfix) || postfix == "_a") {
					postfix = string.Empty;
				}
				// Same postfix rule and fallback as LoadLevel, applied to the bundled thumbnails.
				Texture2D texture = Resources.Load<Texture2D>(Path.Combine(ThumbnailPath, "level_" + level + postfix));
				if (texture == null) {
					texture = Resources.Load<Texture2D>(Path.Combine(ThumbnailPath, "level_" + level));
				}
				return texture;
			}
		}

		public void SaveLevelPreview(long level, Texture2D texture, string filePrefix = DefaultThumbnailPrefix) {
			// Overwrites any existing file with the same name, which is the file
			// HasCustomLevelPreview and GetLevelPreview look for.
			File.WriteAllBytes(Path.Combine(Singleton<Albeza.AlbezaController>.Instance.PersistentDataPath, filePrefix + level + ".png"), texture.EncodeToPNG());
		}

		public int GetLevelStars(long level) {
			return GetLevelStars("main", level);
		}

		public int GetLevelStars(string levelClass, long level) {
			// Best star count per level, stored under e.g. "legacy_level_12" for main or
			// "level_flip_3" for a challenge.
			return SecurePrefs.GetInt(GetLevelPrefsKey(levelClass, level.ToString()));
		}

		public int GetLevelChapter(long level) {
			// Level 10 is chapter 1 and level 11 is chapter 2, because 1.1 rounds up.
			return Mathf.CeilToInt((float)level / LevelsPerChapter);
		}

		public void CompleteLevel(long level, int stars, float totalActivePlaytime) {
			CompleteLevel("main", level, stars, totalActivePlaytime);
		}

		public void CompleteLevel(string levelClass, long level, int stars, float totalActivePlaytime) {
			// Only an improvement is stored. For main levels the total "star" grows by the
			// difference, so replaying a 1-star level with 3 stars adds 2, and a worse result
			// changes nothing.
			int oldStars = GetLevelStars(levelClass, level);
			if (stars > oldStars) {
				if (levelClass == "main") {
					SecurePrefs.AddLong("star", Mathf.Max(0, stars - oldStars));
				}
				SecurePrefs.SetInt(GetLevelPrefsKey(levelClass, level.ToString()), stars);
			}

			if (levelClass == "main") {
				// when level unlocked
				if (oldStars == 0) {
					// Logged when the level had no stars before this call. The first event name is
					// what the Start hook turns into a Facebook event, and the second reports
					// level + 1 as the newly unlocked level.
					Albeza.Tracker.Instance.Log("unlockLevel." + level, Albeza.Tracker.PayloadBasic());

					Albeza.Tracker.Instance.Log("player.unlockLevel", PayloadUnlockLevel(level + 1), Albeza.Tracker.PayloadBasic());
				}

				if (stars > 0) {
					Albeza.Tracker.Instance.Log("player.successLevel", Albeza.Tracker.PayloadBasic(), PayloadLevel(stars, totalActivePlaytime));
				}
			} else {
				// last level of this challenge is completed?
				if (level >= GetLevelCount(levelClass)) {
					// Reaching or passing the last level number of a challenge class marks it
					// completed, whatever the stars.
					SetChallengeCompleted(levelClass, true);
				}
			}
		}

		public void SetChallengeCompleted(string levelClass, bool completed) {
			// Stored under "level_<class>_completed".
			SecurePrefs.SetBool(GetLevelPrefsKey(levelClass, "completed"), completed);
		}

		public bool IsChallengeCompleted(string levelClass) {
			return SecurePrefs.GetBool(GetLevelPrefsKey(levelClass, "completed"));
		}

		public void LogPlayChallengeEvent() {
			// Reads the class and level from the GameController of the loaded game scene, so it
			// must only be called while that scene is loaded.
			Albeza.Tracker.Instance.Log("player.playChallenges." + SceneSingleton<GameController>.Instance.CurrentGameClass, Albeza.Tracker.PayloadBasic(), PayloadChallengeLevel(SceneSingleton<GameController>.Instance.CurrentLevel));
		}

		#region Admin Page
		private string GetLevelPrefsKey(string levelClass, string subKey = null) {
			// "main" maps to "legacy_level" and other classes to "level_<class>"; a non-empty
			// subKey adds "_" and the subKey. Example: main with "12_playtime" gives
			// "legacy_level_12_playtime".
			StringBuilder key = new StringBuilder();
			switch (levelClass) {
			case "main":
				key.Append("legacy_level");
				break;
			default:
				key.Append("level_" + levelClass);
				break;
			}

			if (!string.IsNullOrEmpty(subKey)) {
				key.Append("_");
				key.Append(subKey);
			}

			return key.ToString();
		}
		#endregion

		public int GetStarsNeededInChapter(int chapter) {
			// Chapter 1 needs 0 and each later chapter 24 more.
			return (chapter - 1) * StarsNeededEachChapter;
		}

		#region Coin
		public long AddCoins(long coins, string reason) {
			// A negative amount is a spend, added to the spend counter as a positive number. The
			// per-source counters below add the signed amount for their reason.
			if (coins < 0) {
				SecurePrefs.AddLong(TkCoinSpend, -coins);
			}

			if (reason == "iap") {
				SecurePrefs.AddLong(TkCoinFromIAP, coins);
			} else if (reason == "spin") {
				SecurePrefs.AddLong(TkCoinFromSpin, coins);
			} else if (reason == "watch_video") {
				SecurePrefs.AddLong(TkCoinFromVideoStore, coins);
			}

			// Events are logged only when the tracker exists. A zero amount logs nothing.
			if (Albeza.Tracker.IsInstantiated) {
				if (coins > 0) {
					Albeza.Tracker.Instance.Log("player.getCoin", Albeza.Tracker.PayloadBasic(), PayloadGetCoin(coins, reason));
				} else if (coins < 0) {
					Albeza.Tracker.Instance.Log("player.spendCoin", Albeza.Tracker.PayloadBasic(), PayloadSpendCoin(-coins, reason));
				}
			}
			// Returns what SecurePrefs.AddLong gives back for the coin key.
			return SecurePrefs.AddLong("coins", coins);
		}

		public long AddHints(long hints, string reason) {
			// Same counter pattern as AddCoins, but hints log no tracker event.
			if (hints < 0) {
				SecurePrefs.AddLong(TkHintUsage, -hints);
			}

			if (reason == "iap") {
				SecurePrefs.AddLong(TkHintFromIAP, hints);
			} else if (reason == "spin") {
				SecurePrefs.AddLong(TkHintFromSpin, hints);
			}

			return SecurePrefs.AddLong("hints", hints);
		}
		#endregion

		#region Collection
		public float IncrementLevelPlaytime(string levelClass, long level, float time) {
			// Accumulates playtime seconds per level under a "_playtime" sub-key and returns the
			// AddFloat result.
			return SecurePrefs.AddFloat(GetLevelPrefsKey(levelClass, level.ToString() + "_playtime"), time);
		}

		public void ResetLevelPlaytime(string levelClass, long level) {
			SecurePrefs.SetFloat(GetLevelPrefsKey(levelClass, level.ToString() + "_playtime"), 0);
		}
		#endregion

		public void OpenShop() {
			// Input is disabled during the fade and re-enabled in the fade callback just before
			// the Shop scene loads additively.
			Singleton<Albeza.AlbezaController>.Instance.DisableInput();
			PanelFade.Show(() => {
				Singleton<Albeza.AlbezaController>.Instance.EnableInput();
				// always set to coin tab is player has bought all bundles, except the initial
				if (ShopController.currentTabIndex == 0 && HasBoughtAllBundles) {
					ShopController.currentTabIndex = 1;
				}
				SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
			});

			// Counted when the open is requested, before the fade completes.
			SecurePrefs.AddLong(TkOpenStore, 1);
		}

		public void OpenCosmetic() {
			Singleton<Albeza.AlbezaController>.Instance.DisableInput();
			PanelFade.Show(() => {
				Singleton<Albeza.AlbezaController>.Instance.EnableInput();
				SceneManager.LoadScene("Cosmetic", LoadSceneMode.Additive);
			});
		}

		public void OpenCosmeticPromo(CosmeticItem item, string id, string iapId) {
			// The static fields are assigned before the scene load starts.
			CosmeticPromoController.cosmeticItem = item;
			CosmeticPromoController.id = id;
			CosmeticPromoController.iapId = iapId;
			SceneManager.LoadScene("CosmeticPromo", LoadSceneMode.Additive);
		}

		public void ShowNotEnoughCoins(Action callback) {
			StartCoroutine(ShowNotEnoughCoinsCoroutine(callback));
		}

		private IEnumerator ShowNotEnoughCoinsCoroutine(Action callback) {
			// LoadScene does not finish within the call, so the coroutine waits until the scene is
			// loaded before handing the callback to its controller.
			SceneManager.LoadScene("NotEnoughCoins", LoadSceneMode.Additive);

			while (!SceneManager.GetSceneByName("NotEnoughCoins").isLoaded) {
				yield return null;
			}
				
			SceneSingleton<NotEnoughCoinsController>.Instance.SetCallback(callback);
		}

		#region Gacha
		public void NewGacha() {
			// An existing Gacha scene is unloaded before a new one is loaded, so each call starts
			// a fresh instance.
			if (SceneManager.GetSceneByName("Gacha").isLoaded) {
				SceneManager.UnloadSceneAsync("Gacha");
			}
			SceneManager.LoadScene("Gacha", LoadSceneMode.Additive);
		}
		public void NewGachaBall() {
			if (SceneManager.GetSceneByName("GachaBall").isLoaded) {
				SceneManager.UnloadSceneAsync("GachaBall");
			}
			SceneManager.LoadScene("GachaBall", LoadSceneMode.Additive);
		}
		#endregion

		#region Settings
		public void ShowRateUs(Action<bool> callback = null) {
			// Both rate paths store true and call back with true. Declining stores false and calls
			// back with false. Remind later calls back with false and leaves the stored value
			// unchanged.
			Singleton<Albeza.AlbezaController>.Instance.ShowRateUs(
				"com.norvovex.lineandwater",
				Localization.GetText("rate_us_title"),
				Localization.GetText("rate_us_content"),
				Localization.GetText("rate_us_rate_now"),
				Localization.GetText("rate_us_decline"),
				Localization.GetText("rate_us_remind"),
				() => {
					// Rate us
					SecurePrefs.SetBool(RatePrefsKey, true);

					if (callback != null) {
						callback(true);
					}
				},
				() => {
					// Rate us, try native
					SecurePrefs.SetBool(RatePrefsKey, true);

					if (callback != null) {
						callback(true);
					}
				},
				() => {
					// Decline to rate us
					SecurePrefs.SetBool(RatePrefsKey, false);

					if (callback != null) {
						callback(false);
					}
				},
				() => {
					// Remind me later.
					if (callback != null) {
						callback(false);
					}
				}
			);
		}

		public void OpenSettings() {
			// Same fade-and-input sequence as OpenShop.
			Singleton<Albeza.AlbezaController>.Instance.DisableInput();
			PanelFade.Show(() => {
				Singleton<Albeza.AlbezaController>.Instance.EnableInput();
				SceneManager.LoadScene("Settings", LoadSceneMode.Additive);
			});
		}
		#endregion

		#region Ad
		public void ShowInterstitialAd() {
			// Default min_session 0 never blocks, because SessionOrder is at least 1.
			if (SessionOrder < RemoteVars.Get<int>("interstitial", "min_session")) {
				return;
			}

			// Suppresses interstitials shortly after a rewarded ad, e.g. with the 60-second
			// default and a rewarded ad at Time.time 100, none show before 160.
			if (Time.time - lastRewardedAdWatched < RemoteVars.Get<float>("interstitial", "rewarded_delay")) {
				return;
			}

			Singleton<Albeza.AlbezaController>.Instance.ShowInterstitialAd();
		}

		public void ShowRewardedAd(Action callback, string source) {
			// Counts taps made while no rewarded ad is available; the show request is still passed
			// on.
			if (!Singleton<Albeza.AlbezaController>.Instance.IsRewardedAdAvailable) {
				SecurePrefs.AddLong(TkClickNoAds, 1);
			}
			Singleton<Albeza.AlbezaController>.Instance.ShowRewardedAd(() => {
				// Recorded only when the ad's completion callback fires, and before the caller's
				// callback.
				lastRewardedAdWatched = Time.time;
				callback();
			}, source);
		}
		#endregion

		#region Cloud Settings
		public void LoadFromCloud() {
			// Both cloud actions do nothing until SecurePrefs is initialized.
			if (!SecurePrefs.IsInitialized) {
				return;
			}

			byte[] data = Albeza.CloudPrefs.GetBytes(CloudDataPrefsKey);
			if (data != null && data.Length > 0) {
				MNPopup popup = new MNPopup(Localization.GetText("Load"), Localization.GetText("cloud_load_success"));
				popup.AddAction(Localization.GetText("ok"), () => {
					try {
						// Security Measure
						bool analytics = Singleton<Albeza.AlbezaController>.Instance.AnalyticsConsent;
						bool ads = Singleton<Albeza.AlbezaController>.Instance.AdsConsent;
						// Consent flags are read before the deserialize and written back after it,
						// under gdpr_analytics and gdpr_ads, so loaded data does not change them;
						// Main is then reloaded in single mode to rebuild state from the new
						// prefs.
						SecurePrefs.Deserialize(data);
						SecurePrefs.SetBool("gdpr_analytics", analytics);
						SecurePrefs.SetBool("gdpr_ads", ads);

						PanelFade.Show(() => {
							SceneManager.LoadScene("Main", LoadSceneMode.Single);
						});
					} catch (Exception ex) {
						Debug.LogError("Error parsing save file: " + ex.Message);
					}
				});
				popup.Show();
			} else {
				MNPopup popup = new MNPopup(Localization.GetText("Load"), Localization.GetText("cloud_load_no_data"));
				popup.AddAction(Localization.GetText("ok"), () => {
					// do nothing
				});
				popup.Show();
			}
		}

		public void SaveToCloud() {
			if (!SecurePrefs.IsInitialized) {
				return;
			}

			// The full SecurePrefs contents are stored under one cloud key; the popup reflects the
			// Synchronize result.
			Albeza.CloudPrefs.SetBytes(CloudDataPrefsKey, SecurePrefs.Serialize());
			if (Albeza.CloudPrefs.Synchronize()) {
				MNPopup popup = new MNPopup(Localization.GetText("save"), Localization.GetText("cloud_save_success"));
				popup.AddAction(Localization.GetText("ok"), () => {
					// do nothing
				});
				popup.Show();
			} else {
				MNPopup popup = new MNPopup(Localization.GetText("error"), Localization.GetText("cloud_save_error"));
				popup.AddAction(Localization.GetText("ok"), () => {
					// do nothing
				});
				popup.Show();
			}
		}
		#endregion

		#region Free Prize
		private string RenewFreePrizeCycle() {
			// Copies the template, swaps each position with a random index, stores the enum
			// integers as a comma-separated string and returns that string.
			List<FreePrizeType> cycle = new List<FreePrizeType>(freePrizeCycleTemplate);
			// shuffle
			for (int i = 0; i < cycle.Count; i++) {
				int randomIndex = UnityEngine.Random.Range(0, cycle.Count);
				var temp = cycle[i];
				cycle[i] = cycle[randomIndex];
				cycle[randomIndex] = temp;
			}

			// writeback to prefs
			string[] cycleString = new string[cycle.Count];
			for (int i = 0; i < cycle.Count; i++) {
				cycleString[i] = ((int)cycle[i]).ToString();
			}
			string cycleTemp = string.Join(",", cycleString);
			SecurePrefs.SetString(FreePrizeCyclePrefsKey, cycleTemp);

			return cycleTemp;
		}

		public FreePrizeType GetCurrentFreePrizeType() {
			// The old-user sequence takes priority over both modes, as described at isOldUser.
			if (isOldUser == 1) {
				isOldUser = 2;
				FreePrizeType[] cosmeticOnly = {
					FreePrizeType.CosmeticWater,
					FreePrizeType.CosmeticGlass,
					FreePrizeType.CosmeticPen
				};
				return cosmeticOnly[UnityEngine.Random.Range(0, cosmeticOnly.Length)];
			} else if (isOldUser == 2) {
				isOldUser = 0;
				return FreePrizeType.GachaBall;
			} else {
				// Mode 1 ignores the saved cycle and picks uniformly among the five types.
				if (RemoteVars.Get<int>("ads", "free_prize_mode") == 1) {
					FreePrizeType[] gachaVariant = {
						FreePrizeType.Gacha,
						FreePrizeType.GachaBall,
						FreePrizeType.CosmeticWater,
						FreePrizeType.CosmeticGlass,
						FreePrizeType.CosmeticPen
					};
					return gachaVariant[UnityEngine.Random.Range(0, gachaVariant.Length)];
				} else {
					string cycle = SecurePrefs.GetString(FreePrizeCyclePrefsKey);
					// A missing or empty saved cycle is created and saved on first use.
					if (string.IsNullOrEmpty(cycle)) {
						cycle = RenewFreePrizeCycle();
					}
					string[] cycleString = cycle.Split(new char[] { ',' });
					List<FreePrizeType> cycleList = new List<FreePrizeType>(cycleString.Length);
					for (int i = 0; i < cycleString.Length; i++) {
						int value = 0;
						// Entries that fail to parse become 0, which is Gacha.
						if (!int.TryParse(cycleString[i], out value)) {
							value = 0;
						}
						cycleList.Add((FreePrizeType)value);
					}

					// index
					int cycleIndex = SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey);
					// The index is persisted and wraps to 0 after the last entry, e.g. with 18
					// entries, index 17 returns the last prize and stores 18, and the next call
					// returns entry 0. The stored order is then replayed.
					if (cycleIndex >= cycleList.Count) {
						cycleIndex = 0;
					}
					FreePrizeType current = cycleList[cycleIndex];
					cycleIndex++;
					SecurePrefs.SetInt(FreePrizeCycleIndexPrefsKey, cycleIndex);
					return current;
				}
			}
		}
		#endregion

		public void ApplyWaterColor() {
			// Applies the equipped water cosmetic's color to the water camera and the shared Ice
			// color.
			Color color = Water.Cosmetics.GetUsedWater().color;
			SceneSingleton<WaterCamera>.Instance.SetColor(color);
			Ice.color = color;
		}

		public void ClearSpawnedObjects() {
			// Clears spawned water and ice through the static helpers of Pipe and FreezeItem.
			Pipe.ClearWaters();
			FreezeItem.ClearIces();
		}
		#endregion
	}
}
