// Stand-in for the maker's app framework (Albeza.AlbezaController, also named Hcg.HcgController).
// At start-up it loads SecurePrefs, initialises billing and reports remote values, raising the
// events the Main scene wires to the game. Ads are an ad service stand-in: no ad network is
// reachable, a rewarded video counts as watched. Input locking and haptics are device services.
using System;
using System.Collections;
using System.IO;
using Five;
using UnityEngine;
using UnityEngine.Events;

namespace Albeza
{
	public class AlbezaController : Singleton<AlbezaController>
	{
		public enum IAPType
		{
			Consumable,
			NonConsumable,
			Subscription
		}

		public enum InterstitialMethod
		{
			Counter,
			Timer
		}

		public class IAPItem
		{
			public string id;
			public IAPType type;
		}

		public class BoolEvent : UnityEvent<bool>
		{
		}

		public const string SecurePrefsFile = "prefs.json";
		public const string RemoveAdsPrefsKey = "remove_ads";

		public UnityEvent onSecurePrefsInitialized = new UnityEvent();
		public BoolEvent onInAppPurchaseInitialized = new BoolEvent();
		public UnityEvent onRemoteVarsUpdated = new UnityEvent();

		public IAPItem[] iapItems = new IAPItem[0];
		public Func<bool> customHasRemoveAds;
		public InterstitialMethod interstitialMethod = InterstitialMethod.Timer;
		/// <summary>Counter method: every n-th request shows. Timer method: at most one per interval seconds.</summary>
		public int interstitialCounter = 3;
		public float interstitialInterval = 60f;
		/// <summary>Whether the ad service has a rewarded video to show; the host may take it away.</summary>
		public bool rewardedAdAvailable = true;

		public int interstitialsShown;
		public int rewardedAdsShown;
		public bool inputEnabled = true;
		int interstitialRequests;
		float lastInterstitialTime = float.NegativeInfinity;

		IEnumerator Start()
		{
			SecurePrefs.Load(Path.Combine(PersistentDataPath, SecurePrefsFile));
			onSecurePrefsInitialized.Invoke();
			yield return null;
			IAPManager.Instance.Initialize(iapItems);
			onInAppPurchaseInitialized.Invoke(IAPManager.Instance.IsInitialized);
			yield return null;
			onRemoteVarsUpdated.Invoke();
		}

		public string PersistentDataPath => Application.persistentDataPath;

		public bool AnalyticsConsent => SecurePrefs.GetBool("gdpr_analytics");
		public bool AdsConsent => SecurePrefs.GetBool("gdpr_ads");

		public bool HasRemoveAds => SecurePrefs.GetBool(RemoveAdsPrefsKey) || (customHasRemoveAds != null && customHasRemoveAds());

		/// <summary>Stores the bought remove-ads and applies it.</summary>
		public void ApplyRemoveAds()
		{
			SecurePrefs.SetBool(RemoveAdsPrefsKey, true);
			ApplyRemoveAdsEffect();
		}

		public void ApplyRemoveAdsEffect()
		{
			HideBannerAd();
			UI.ButtonRemoveAds.UpdateUI();
		}

		/// <summary>No ad network: there is no banner to hide or ad to reload.</summary>
		public void HideBannerAd()
		{
		}

		public void RefreshAllAds()
		{
		}

		public void ShowInterstitialAd()
		{
			if (HasRemoveAds)
				return;
			if (interstitialMethod == InterstitialMethod.Counter ? ++interstitialRequests % interstitialCounter != 0 : Time.time - lastInterstitialTime < interstitialInterval)
				return;
			lastInterstitialTime = Time.time;
			interstitialsShown++;
		}

		public bool IsRewardedAdAvailable => rewardedAdAvailable;

		/// <summary>The video is watched to the end, so the reward is given, when one is available.</summary>
		public void ShowRewardedAd(Action onRewarded, string source)
		{
			if (!rewardedAdAvailable)
				return;
			rewardedAdsShown++;
			onRewarded();
		}

		/// <summary>The rate prompt as a native dialog: rate, decline or remind later.</summary>
		public void ShowRateUs(string appId, string title, string message, string rateNow, string decline, string remind,
			Action onRate, Action onRateNative, Action onDecline, Action onRemind)
		{
			MNPopup popup = new MNPopup(title, message);
			popup.AddAction(rateNow, onRate);
			popup.AddAction(decline, onDecline);
			popup.AddAction(remind, onRemind);
			popup.Show();
		}

		public void SaveProgress() => SecurePrefs.Save();

		/// <summary>A mobile prefs store keeps what was set when the app goes to the background.</summary>
		void OnApplicationPause(bool pause)
		{
			if (pause)
				SaveProgress();
		}

		public void DisableInput() => inputEnabled = false;

		public void EnableInput() => inputEnabled = true;

		/// <summary>Haptic feedback: there is no device to vibrate here.</summary>
		public void TriggerTaptic(float intensity)
		{
		}
	}
}
