/*
 * Exercises AppController's services: purchases validated through IAPManager, subscription fetches
 * answered by a local Server on the subscription host, the daily subscription reward, coin and
 * hint counters, ad pacing, cloud save, analytics payloads and the screens it opens. Buy,
 * Subscribe and Refresh feed in receipts and fetches. Age moves private wall-clock stamps back
 * through reflection to cross the 30-second and one-minute windows, and Logged and Unredeemed read
 * back what was tracked and what is owed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Albeza;
using DG.Tweening;
using Example;
using Facebook.Unity;
using Five;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using State = Water.AppController.SubscriptionInfoState;

namespace Water.Tests
{
	public class ServicesTests
	{
		static AppController App => AppController.Instance;

		/// <summary>
		/// Receipts go through the IapId form of the short product name.
		/// </summary>
		static void Buy(string id) => IAPManager.Instance.ValidateReceipt(AppController.IapId(id));

		/// <summary>
		/// Last throws if nothing with this id was logged, so a missing event fails the test.
		/// </summary>
		static Dictionary<string, object> Logged(string id) => Tracker.Instance.events.Last(e => e.id == id).payload;

		/// <summary>
		/// A negative day count gives a receipt that has already expired.
		/// </summary>
		static void Subscribe(string plan, double days) => IAPManager.Instance.SetSubscription(new SubscriptionInfo(AppController.IapId(plan), DateTime.UtcNow.AddDays(days)));

		static void Refresh()
		{
			// Forces a fetch, then runs two frames before the asserts.
			App.UpdateSubscription(true);
			Host.Frames(2);
		}

		static (int, int) Unredeemed() => (App.GetUnredeemedSubscriptionRewardCoins(), App.GetUnredeemedSubscriptionRewardHints());

		/// <summary>Moves one of AppController's wall-clock stamps back: the clock can't be advanced.</summary>
		static void Age(string field, int seconds)
		{
			FieldInfo f = typeof(AppController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
			// The stamp is a tick count of 10 000 000 per second, so 61 seconds moves it back 610
			// 000 000 ticks.
			f.SetValue(App, (long)f.GetValue(App) - seconds * TimeSpan.TicksPerSecond);
		}

		/// <summary>The subscription server, counting its calls, with a day of our choosing; it can be down.</summary>
		class Server
		{
			public int calls;
			public bool down;
			public long day = 30000;

			/// <summary>
			/// Every request to the subscription host is answered here. Each call is counted before
			/// the down check, so a failing request still counts. The d field carries the chosen
			/// day, which the reward fact finds stored as the redeem day.
			/// </summary>
			public Server() => WWW.Serve(new Uri(AppController.IAPSubscriptionServerURL).Host, url =>
			{
				calls++;
				if (down)
					throw new Exception("down");
				return "{\"d\":" + day + ",\"r\":3600}";
			});
		}

		// Purchases
		[Fact]
		public void ACoinPackReceiptPaysItsRemoteAmountAndTheTrackerSeesIt()
		{
			Game.Start();
			long coins = App.Coins;
			Buy("coins.3");
			// The pack pays 11000 coins, counted as coins from IAP and logged with no hints.
			Assert.Equal(coins + 11000, App.Coins);
			Assert.Equal(11000, SecurePrefs.GetLong(AppController.TkCoinFromIAP));
			Assert.Equal(11000, Logged("iap.purchase")["iapCoin"]);
			Assert.Equal(0, Logged("iap.purchase")["iapHint"]);
		}

		[Fact]
		public void BundlesPayOnceAndBundle1SuperAndSnowRemoveAdsOnEveryReceipt()
		{
			Game.Start();
			long coins = App.Coins, hints = App.Hints;
			// RemoveAds is cleared between the two receipts, so the second receipt must set it
			// again.
			void Twice(string id)
			{
				Buy(id);
				SecurePrefs.SetBool(AlbezaController.RemoveAdsPrefsKey, false);
				Buy(id);
			}
			Twice("bundle.1");
			// bundle.1 pays 3000 coins and 10 hints once; its second receipt adds nothing.
			Assert.Equal((coins + 3000, hints + 10), (App.Coins, App.Hints));
			Assert.True(SecurePrefs.GetBool(AlbezaController.RemoveAdsPrefsKey));
			Assert.Equal(3000, Logged("iap.purchase")["iapCoin"]);
			Assert.Equal(10, Logged("iap.purchase")["iapHint"]);

			Twice(AppController.IAPBundleStarter);
			// The starter adds 1000 coins and 5 hints, equips its glass and hides its promo.
			Assert.Equal((coins + 4000, hints + 15), (App.Coins, App.Hints));
			Assert.Equal("glass-bird01", Cosmetics.GetUsedGlass().id);
			Assert.False(MainController.Instance.promoBundleStarter.gameObject.activeSelf);

			Twice(AppController.IAPBundleSuper);
			// Super adds 12500 coins and 15 hints, gives one glass and equips another.
			Assert.Equal((coins + 16500, hints + 30), (App.Coins, App.Hints));
			Assert.True(SecurePrefs.GetBool(AlbezaController.RemoveAdsPrefsKey));
			Assert.True(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-giraffe01"));
			Assert.Equal("glass-person06", Cosmetics.GetUsedGlass().id);

			Twice(AppController.IAPBundleSnow);
			// Snow adds 1000 coins and no hints; after it, all bundles count as bought.
			Assert.Equal((coins + 17500, hints + 30), (App.Coins, App.Hints));
			Assert.True(SecurePrefs.GetBool(AlbezaController.RemoveAdsPrefsKey));
			Assert.Equal("glass-bear01", Cosmetics.GetUsedGlass().id);
			Assert.True(App.HasBoughtAllBundles);
		}

		[Fact]
		public void SeasonalAndValentinePacksEquipTheirItemsAndASubscriptionReceiptRefreshes()
		{
			Game.Start();
			long coins = App.Coins;
			Buy(AppController.IAPBundleDracula);
			Assert.Equal(("water-dracula", "glass-dracula", "pencil-dracula"), (Cosmetics.GetUsedWater().id, Cosmetics.GetUsedGlass().id, Cosmetics.GetUsedPencil().id));
			Buy(AppController.IAPBundleValentine);
			Assert.Equal(("water-valentine", "glass-valentine-0", "pencil-valentine"), (Cosmetics.GetUsedWater().id, Cosmetics.GetUsedGlass().id, Cosmetics.GetUsedPencil().id));
			Assert.True(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-valentine-1"));
			// Neither pack pays coins.
			Assert.Equal(coins, App.Coins);

			// Within 30 seconds of the start-up fetch, yet the new receipt forces one.
			Subscribe(AppController.IAPSubscriptionMonthly, 30);
			// The subscription receipt starts a fetch even inside the 30-second reuse window, as
			// the Update state right away shows.
			Buy(AppController.IAPSubscriptionMonthly);
			Assert.Equal(State.Update, App.CurrentSubscriptionInfoState);
			Host.Frames(2);
			Assert.True(App.IsSubscribing);
			Assert.Equal(AppController.IapId(AppController.IAPSubscriptionMonthly), App.SubscriptionId);
		}

		// Subscription
		[Fact]
		public void AnActiveSubscriptionGivesADailyRewardThatRedeemsOnce()
		{
			Game.Start();
			Subscribe(AppController.IAPSubscriptionYearly, 365);
			Refresh();
			Assert.True(App.IsSubscribing);
			Assert.True(AlbezaController.Instance.HasRemoveAds);
			// An active plan owes 150 coins and 2 hints and turns on remove-ads.
			Assert.Equal((150, 2), Unredeemed());
			long coins = App.Coins, hints = App.Hints;
			Assert.Equal((150, 2), (App.RedeemSubscriptionRewardCoins(), App.RedeemSubscriptionRewardHints()));
			// Each reward redeems once: the second calls return 0.
			Assert.Equal((0, 0), (App.RedeemSubscriptionRewardCoins(), App.RedeemSubscriptionRewardHints()));
			Assert.Equal((coins + 150, hints + 2), (App.Coins, App.Hints));
		}

		[Fact]
		public void TheRewardIsSetOncePerNewServerDayWithoutStacking()
		{
			Game.Start();
			Server server = new Server();
			Subscribe(AppController.IAPSubscriptionMonthly, 30);
			Refresh();
			// The server's day is stored as the redeem day.
			Assert.Equal(30000, SecurePrefs.GetLong(AppController.SubscriptionRedeemDayPrefsKey));
			App.RedeemSubscriptionRewardCoins();
			Refresh();
			// Redeemed coins stay at 0 on the same day, and the unredeemed hints are not added
			// twice.
			Assert.Equal((0, 2), Unredeemed());
			server.day++;
			Refresh();
			// A new server day resets the reward to 150 coins and 2 hints instead of stacking onto
			// the 2 hints still owed.
			Assert.Equal((150, 2), Unredeemed());
			Assert.Equal(30001, SecurePrefs.GetLong(AppController.SubscriptionRedeemDayPrefsKey));
		}

		[Fact]
		public void AnExpiredReceiptDoesNotSubscribeAndTheLatestActivePlanIsCurrent()
		{
			Game.Start();
			Subscribe(AppController.IAPSubscriptionWeekly, -1);
			Refresh();
			// An expired receipt gives no subscription, no remove-ads and no reward.
			Assert.False(App.IsSubscribing);
			Assert.False(AlbezaController.Instance.HasRemoveAds);
			Assert.Equal((0, 0), Unredeemed());

			Subscribe(AppController.IAPSubscriptionWeekly, 7);
			Subscribe(AppController.IAPSubscriptionYearly, 365);
			Refresh();
			// Of two active plans, the yearly one, which ends later, is stored as current.
			Assert.Equal(AppController.IapId(AppController.IAPSubscriptionYearly), SecurePrefs.GetString(AppController.SubscriptionCurrentIdPrefsKey));
		}

		[Fact]
		public void AFailedFetchIsAnErrorRetriedAtMostOnceAMinute()
		{
			Game.Start();
			Server server = new Server { down = true };
			App.UpdateSubscription(true);
			Host.Frame();
			// One failed fetch puts the state in Error.
			Assert.Equal(State.Error, App.CurrentSubscriptionInfoState);
			// The first retry comes at once, the next only a minute after it.
			Host.Frames(90);
			// 90 frames bring only one retry on top of the first call.
			Assert.Equal(2, server.calls);
			Assert.Equal(State.Error, App.CurrentSubscriptionInfoState);

			server.down = false;
			// Moving the last-retry stamp back 61 seconds lets the next retry go, and it now
			// succeeds.
			Age("updateSubscriptionLastRetried", 61);
			Host.Frames(2);
			Assert.Equal(3, server.calls);
			Assert.Equal(State.Ready, App.CurrentSubscriptionInfoState);
		}

		[Fact]
		public void FetchesDoNotOverlapAndAReplyIsReusedForThirtySeconds()
		{
			Game.Start();
			Server server = new Server();
			// The second forced call starts no fetch of its own.
			App.UpdateSubscription(true);
			App.UpdateSubscription(true);
			Host.Frames(2);
			Assert.Equal(1, server.calls);

			// The receipts are still re-read with the kept reply.
			Subscribe(AppController.IAPSubscriptionWeekly, 7);
			App.UpdateSubscription(false);
			// Without forcing, the kept reply is reused and the new receipt counts at once, before
			// any frame runs.
			Assert.True(App.IsSubscribing);
			Host.Frames(2);
			Assert.Equal(1, server.calls);

			// After 31 seconds the kept reply is too old, and a new fetch goes out.
			Age("updateSubscriptionLastUpdated", 31);
			App.UpdateSubscription(false);
			Host.Frames(2);
			Assert.Equal(2, server.calls);
		}

		[Fact]
		public void PauseSchedulesTheReminderOnlyWhenTheSubscriptionOutlastsTheNextRedeem()
		{
			Game.Start();
			Server server = new Server();
			// The notification manager's list of scheduled reminders, checked after each pause.
			List<(DateTime time, string title, string text)> scheduled = UTNotifications.Manager.Instance.scheduled;
			Subscribe(AppController.IAPSubscriptionMonthly, 30);
			Refresh();
			Host.Pause(true);
			// One reminder is set about an hour ahead, in line with the reply's r of 3600.
			Assert.InRange(Assert.Single(scheduled).time, DateTime.Now.AddSeconds(3590), DateTime.Now.AddSeconds(3601));
			// Resuming clears it and, for a subscriber, fetches again.
			Host.Pause(false);
			Host.Frames(2);
			Assert.Empty(scheduled);
			Assert.Equal(2, server.calls);

			// Lapsed: no reminder, and resuming reuses the recent reply.
			Subscribe(AppController.IAPSubscriptionMonthly, -1);
			// The forced Refresh is the third call; the resume after it makes none.
			Refresh();
			Host.Pause(true);
			Assert.Empty(scheduled);
			Host.Pause(false);
			Host.Frames(2);
			Assert.Equal(3, server.calls);

			// 1/48 of a day is 30 minutes. The plan is active but ends before the reminder time an
			// hour out, so no reminder is set.
			Subscribe(AppController.IAPSubscriptionMonthly, 1 / 48.0);
			Refresh();
			Host.Pause(true);
			Assert.True(App.IsSubscribing);
			Assert.Empty(scheduled);
		}

		// Coins and hints
		[Fact]
		public void CoinsAndHintsCountTheirSourcesAndCoinEventsHavePositiveAmounts()
		{
			Game.Start();
			long coins = App.Coins, hints = App.Hints;
			int from = Tracker.Instance.events.Count;
			// AddCoins returns the new balance: 500 + 300 + 100 + 0 − 200 gives the start plus
			// 700.
			App.AddCoins(500, "spin");
			App.AddCoins(300, "iap");
			App.AddCoins(100, "watch_video");
			App.AddCoins(0, "spin");
			Assert.Equal(coins + 700, App.AddCoins(-200, "shop"));
			Assert.Equal((200L, 300L, 500L, 100L), (SecurePrefs.GetLong(AppController.TkCoinSpend), SecurePrefs.GetLong(AppController.TkCoinFromIAP), SecurePrefs.GetLong(AppController.TkCoinFromSpin), SecurePrefs.GetLong(AppController.TkCoinFromVideoStore)));
			var logged = Tracker.Instance.events.Skip(from).ToList();
			// The zero amount logs no event, and the spend is logged as a positive 200.
			Assert.Equal(new object[] { 500L, 300L, 100L }, logged.Where(e => e.id == "player.getCoin").Select(e => e.payload["coinGet"]));
			Assert.Equal(new object[] { 200L }, logged.Where(e => e.id == "player.spendCoin").Select(e => e.payload["coinSpend"]));
			// The first event after the mark is the spin's getCoin.
			Assert.Equal("spin", logged[0].payload["getCoinSource"]);

			App.AddHints(3, "iap");
			App.AddHints(2, "spin");
			// For hints, 3 + 2 − 1 is 4, and one hint use is counted.
			Assert.Equal(hints + 4, App.AddHints(-1, "hint"));
			Assert.Equal((1L, 3L, 2L), (SecurePrefs.GetLong(AppController.TkHintUsage), SecurePrefs.GetLong(AppController.TkHintFromIAP), SecurePrefs.GetLong(AppController.TkHintFromSpin)));

			// Coin and hint icons fly to their counters; each panel is back at its size once they have landed.
			Buy("bundle.1");
			// Two seconds covers the icons' flight and the panels' return to scale 1.
			Host.RunFor(2f);
			Assert.Equal(1f, PanelCoins.Instance.transform.localScale.x, 3);
			Assert.Equal(1f, PanelHints.Instance.transform.localScale.x, 3);
		}

		// Ads
		[Fact]
		public void ARewardedVideoPaysAndHoldsInterstitialsBackForTheDelay()
		{
			Game.Start();
			AlbezaController ads = AlbezaController.Instance;
			ads.interstitialMethod = AlbezaController.InterstitialMethod.Counter;
			// The Counter method with counter 1 shows the interstitial on the first call.
			ads.interstitialCounter = 1;
			App.ShowInterstitialAd();
			Assert.Equal(1, ads.interstitialsShown);
			bool paid = false;
			App.ShowRewardedAd(() => paid = true, "test");
			// A watched video pays at once and does not count as a no-ads tap.
			Assert.True(paid);
			Assert.Equal(0, SecurePrefs.GetLong(AppController.TkClickNoAds));
			// For 59 seconds after the video, interstitials are held back; at 60.1 seconds they
			// show again.
			Host.RunFor(59);
			App.ShowInterstitialAd();
			Assert.Equal(1, ads.interstitialsShown);
			Host.RunFor(1.1f);
			App.ShowInterstitialAd();
			Assert.Equal(2, ads.interstitialsShown);
		}

		[Fact]
		public void RemoteModeAndSessionGateInterstitialsAndNoAdTapsAreCounted()
		{
			Game.Start();
			AlbezaController ads = AlbezaController.Instance;
			RemoteVars.Add("ads", "interstitial_mode", 0);
			ads.onRemoteVarsUpdated.Invoke();
			// Remote interstitial mode 0 maps to Counter; mode 2 below maps to Timer.
			Assert.Equal(AlbezaController.InterstitialMethod.Counter, ads.interstitialMethod);
			ads.interstitialCounter = 1;

			// With no video available, the reward is not paid and the tap counts as a no-ads
			// click.
			ads.rewardedAdAvailable = false;
			bool paid = false;
			App.ShowRewardedAd(() => paid = true, "test");
			Assert.False(paid);
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkClickNoAds));
			// No video was watched, so no delay holds the interstitial back.
			App.ShowInterstitialAd();
			Assert.Equal(1, ads.interstitialsShown);

			// A minimum session of 2 holds the interstitial back here.
			RemoteVars.Add("interstitial", "min_session", 2);
			App.ShowInterstitialAd();
			Assert.Equal(1, ads.interstitialsShown);

			RemoteVars.Add("ads", "interstitial_mode", 2);
			ads.onRemoteVarsUpdated.Invoke();
			Assert.Equal(AlbezaController.InterstitialMethod.Timer, ads.interstitialMethod);
		}

		// Cloud save
		[Fact]
		public void ACloudSaveIsRestoredOnAnotherDeviceKeepingItsConsentsAndMainReloads()
		{
			Game.Start();
			App.AddCoins(1234, "test");
			long saved = App.Coins;
			App.SaveToCloud();
			// Saving reports success with this popup.
			Assert.Equal(("Save", "Your progress is saved in the cloud."), (MNPopup.Last.title, MNPopup.Last.message));
			MNPopup.Last.Press("OK");

			// A second device of the same player: its own data folder, the same cloud.
			string cloud = CloudPrefs.folder;
			Game.Start();
			// The first run's cloud folder is put back after Game.Start, so both runs share it.
			CloudPrefs.folder = cloud;
			long fresh = App.Coins;
			// Consents given on this device are set before loading.
			SecurePrefs.SetBool("gdpr_analytics", true);
			SecurePrefs.SetBool("gdpr_ads", true);
			MainController home = MainController.Instance;
			App.LoadFromCloud();
			Assert.Equal("Your progress was found in the cloud. Load it now?", MNPopup.Last.message);
			// Nothing loads until the player confirms.
			Assert.Equal(fresh, App.Coins);
			MNPopup.Last.Press("OK");
			Assert.Equal(saved, App.Coins);
			// The loaded save keeps this device's consents.
			Assert.True(AlbezaController.Instance.AnalyticsConsent && AlbezaController.Instance.AdsConsent);
			Scenes.Settle();
			// Loading reloads Main: the old home object is destroyed, which Unity's == reports as
			// null.
			Assert.True(home == null);
			Assert.True(Game.Loaded("Main") && MainController.Instance != null);
		}

		[Fact]
		public void CloudHandlesNoDataADamagedCopyAFailedSaveAndWaitsForThePrefs()
		{
			Game.Start();
			App.LoadFromCloud();
			Assert.Equal("There is no saved progress in the cloud.", MNPopup.Last.message);
			MNPopup.Last.Press("OK");

			// A damaged copy is loaded as nothing.
			CloudPrefs.SetBytes(AppController.CloudDataPrefsKey, new byte[] { 1 });
			CloudPrefs.Synchronize();
			MainController home = MainController.Instance;
			// One byte of data is loaded as nothing: Main is not reloaded and the session order
			// stays at 1.
			App.LoadFromCloud();
			MNPopup.Last.Press("OK");
			Scenes.Settle();
			Assert.True(home != null && App.SessionOrder == 1);

			// A file stands where the cloud's folder was: the cloud can't be written.
			Directory.Delete(CloudPrefs.folder, true);
			// A plain file at the folder path makes the write fail.
			File.WriteAllText(CloudPrefs.folder, "");
			App.SaveToCloud();
			Assert.Equal(("Error", "Your progress could not be saved in the cloud."), (MNPopup.Last.title, MNPopup.Last.message));
			MNPopup.Last.Press("OK");

			File.Delete(CloudPrefs.folder);
			App.SaveToCloud();
			MNPopup.Last.Press("OK");
			AppController app = App;
			// After Host.Reset, the old controller kept in app shows no popup for either a load or
			// a save.
			Host.Reset();
			app.LoadFromCloud();
			app.SaveToCloud();
			Assert.Empty(MNPopup.shown);
		}

		// Analytics
		[Fact]
		public void ACompletedLevelReachesFacebookAndItsEventCarriesLevelAndStars()
		{
			Game.Start();
			App.CompleteLevel(1, 3, 90f);
			var fb = Assert.Single(FB.loggedEvents);
			// Only level completion reaches Facebook, and the level goes as the string 1.
			Assert.Equal(("fb_mobile_level_achieved", "1"), (fb.name, fb.parameters["fb_level"]));
			Dictionary<string, object> success = Logged("player.successLevel");
			Assert.Equal(1L, success["level"]);
			Assert.Equal(3L, success["currentTotalStar"]);
			Assert.Equal(3, success["totalStar"]);
			// Playtime is sent in minutes: 90 seconds is 1.5.
			Assert.Equal(1.5, success["playtimeToSuccess"]);
			Tracker.Instance.Log("unlockLevel");
			Assert.Single(FB.loggedEvents);
		}

		[Fact]
		public void UserPropertiesAndTheBasicPayloadFollowTheCounters()
		{
			Game.Start();
			App.AddCoins(500, "spin");
			App.AddCoins(-200, "shop");
			App.AddHints(-1, "hint");
			App.OpenShop();
			Tracker.Instance.UpdateUserProperties();
			Dictionary<string, string> p = Tracker.Instance.userProperties;
			Assert.Equal(App.Coins.ToString(), p["user.coinCurrent"]);
			// User properties are strings, and the spend is stored as a positive 200.
			Assert.Equal(("200", "500", "1", "1", "0"), (p["user.coinSpend"], p["user.coinFromSpin"], p["user.hintUsage"], p["user.ui.openStore"], p["user.maxStar"]));
			Assert.Equal(SecurePrefs.GetString(AppController.PlayerClassPrefsKey), p["user.segmentClass"]);

			// Completing every level with 3 stars gives 30 × 3 = 90 total stars.
			for (int level = 1; level <= App.LevelCount; level++)
				App.CompleteLevel(level, 3, 10);
			App.ChooseLevel(30);
			Tracker.Instance.UpdateUserProperties();
			Assert.Equal(("30", "90", "1"), (p["user.level"], p["user.totalStar"], p["user.maxStar"]));
			Dictionary<string, object> basic = Tracker.PayloadBasic();
			// The basic payload carries the same numbers as longs.
			Assert.Equal(30L, basic["level"]);
			Assert.Equal(90L, basic["currentTotalStar"]);
		}

		[Fact]
		public void SpendsArePositivePlaytimeIsInMinutesAndTimersShowSecondsUpToAMinute()
		{
			Game.Start();
			// Spends are logged as positive amounts whatever the sign given.
			Assert.Equal(50L, AppController.PayloadSpendCoin(-50, "shop")["coinSpend"]);
			Assert.Equal(50L, AppController.PayloadSpendCoin(50, "shop")["coinSpend"]);
			// 100 seconds is 1.666… minutes, sent rounded to 1.67.
			Assert.Equal(1.67, AppController.PayloadLevel(3, 100)["playtimeToSuccess"]);
			// Up to 60 seconds shows as Ns and longer as hh:mm:ss. 90000 seconds is 25 hours and
			// shows 01:00:00, so whole days drop out.
			Assert.Equal(new[] { "45s", "60s", "00:01:01", "01:02:05", "01:00:00" }, new long[] { 45, 60, 61, 3725, 90000 }.Select(AppController.SecondsToTimer));
		}

		// Screens
		[Fact]
		public void TheShopOpensAfterTheFadeAndIsCounted()
		{
			Game.Start();
			App.OpenShop();
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkOpenStore));
			// The count comes at once, input stays off while the fade runs, and one frame is not
			// enough to load the scene.
			Assert.False(AlbezaController.Instance.inputEnabled);
			Host.Frame();
			Assert.False(Game.Loaded("Shop"));
			Scenes.Settle();
			Assert.True(Game.Loaded("Shop"));
			Assert.True(AlbezaController.Instance.inputEnabled);
		}

		[Fact]
		public void TheShopOpensOnTheCoinTabOnlyOnceEveryBundleIsBought()
		{
			Game.Start();
			Buy("bundle.1");
			Buy(AppController.IAPBundleStarter);
			Buy(AppController.IAPBundleSuper);
			App.OpenShop();
			Scenes.Settle();
			// With three bundles bought, the shop opens on tab 0; once all four are bought, it
			// opens on tab 1.
			Assert.Equal(0, ShopController.currentTabIndex);
			Buy(AppController.IAPBundleSnow);
			App.OpenShop();
			Scenes.Settle();
			Assert.Equal(1, ShopController.currentTabIndex);
		}

		[Fact]
		public void CosmeticSettingsAndPromoScreensOpen()
		{
			Game.Start();
			App.OpenCosmetic();
			App.OpenSettings();
			// Input stays off until both scenes have loaded.
			Assert.False(AlbezaController.Instance.inputEnabled);
			Scenes.Settle();
			Assert.True(Game.Loaded("Cosmetic") && Game.Loaded("Settings"));
			Assert.True(AlbezaController.Instance.inputEnabled);

			CosmeticItem glass = Cosmetics.GetGlass("glass-dracula");
			string iapId = AppController.IapId(AppController.IAPBundleDracula);
			App.OpenCosmeticPromo(glass, "dracula", iapId);
			// The promo's item, id and product are handed over in static fields before its scene
			// loads on the next frame.
			Assert.Equal((glass, "dracula", iapId), (CosmeticPromoController.cosmeticItem, CosmeticPromoController.id, CosmeticPromoController.iapId));
			Host.Frame();
			Assert.True(Game.Loaded("CosmeticPromo"));
		}

		[Fact]
		public void NotEnoughCoinsClosesIntoTheCallback()
		{
			Game.Start();
			bool closed = false;
			App.ShowNotEnoughCoins(() => closed = true);
			Host.Frames(2);
			Assert.True(Game.Loaded("NotEnoughCoins"));
			NotEnoughCoinsController.Instance.Close();
			// Close runs the callback at once; the scene unloads a frame later.
			Assert.True(closed);
			Host.Frame();
			Assert.False(Game.Loaded("NotEnoughCoins"));
		}

		[Fact]
		public void EscapeAsksToQuitOnlyWithNoSceneOnTopAndGachasStaySingle()
		{
			Game.Start();
			Input.ReleaseKey(KeyCode.Escape);
			Host.Frame();
			// With no scene on top, Escape asks to quit.
			MNPopup quit = Assert.Single(MNPopup.shown);
			Assert.Equal("[Quit] Do you want to quit the game? (NO | YES)", quit.ToString());
			quit.Press("NO");

			// Two rounds of opening a gacha and a gacha ball leave three scenes loaded, so a
			// repeated open adds no copy.
			for (int i = 0; i < 2; i++)
			{
				App.NewGacha();
				App.NewGachaBall();
				Host.Frame();
			}
			Assert.Equal(3, SceneManager.sceneCount);
			// With a scene on top, Escape shows no quit popup.
			Input.ReleaseKey(KeyCode.Escape);
			Host.Frame();
			Assert.Empty(MNPopup.shown);
		}

		[Fact]
		public void ARepeatedClickDoesNotStackThePunch()
		{
			Game.Start();
			Transform button = new GameObject("Button").transform;
			App.OnButtonExClicked(button);
			Assert.True(DOTween.IsTweening(button));
			Host.Frame();
			// After a frame, the punch has moved the scale off 1.
			Assert.NotEqual(1f, button.localScale.x);
			// A second click during the punch does not stack: half a second later the scale is 1
			// again and no tween is running.
			App.OnButtonExClicked(button);
			Host.RunFor(0.5f);
			Assert.Equal(1f, button.localScale.x, 3);
			Assert.False(DOTween.IsTweening(button));
		}
	}
}
