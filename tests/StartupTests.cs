/*
 * Two xUnit tests run startup through Game.Start with a device language and check the state it
 * leaves behind. The first checks a fresh start: level and chapter counts, store items, stored
 * class and coins, language, default cosmetics, notifications, subscription and interstitial
 * settings. The second passes the string returned by one start into a later start to check what
 * carries over.
 */
using Albeza;
using Five;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
	public class StartupTests
	{
		[Fact]
		public void StartUpPreparesLevelsStoreProfileLanguageAndCosmetics()
		{
			Game.Start(SystemLanguage.French);
			AppController app = AppController.Instance;

			Assert.Equal(30, app.LevelCount);
			Assert.Equal(3, app.ChapterCount);
			Assert.Equal(20, AlbezaController.Instance.iapItems.Length);
			Assert.Equal(Application.identifier + ".coins.1", AlbezaController.Instance.iapItems[0].id);
			// The pattern accepts only class_a through class_e, so a stored class outside that set
			// fails here.
			Assert.Matches("^class_[a-e]$", SecurePrefs.GetString(AppController.PlayerClassPrefsKey));
			Assert.True(SecurePrefs.HasKey("coins"));
			Assert.Equal(1, app.SessionOrder);
			Assert.Equal(86400, RemoteVars.Get<int>("ads", "free_prize_duration"));
			Assert.Equal("FR", Localization.GetCurrentLanguageName());
			Assert.Equal("FR", SecurePrefs.GetString(AppController.LanguagePrefsKey));
			Assert.Equal(("water-01", "glass-01", "pencil-01"), (Cosmetics.GetUsedWater().id, Cosmetics.GetUsedGlass().id, Cosmetics.GetUsedPencil().id));
			Assert.True(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-01"));
			Assert.True(UTNotifications.Manager.Instance.Initialized);
			// After the store is up, the subscription check reached the server stand-in.
			Assert.Equal(AppController.SubscriptionInfoState.Ready, app.CurrentSubscriptionInfoState);
			Assert.True(SecurePrefs.GetBool(AppController.SubscriptionAvailablePrefsKey));
			Assert.False(app.IsSubscribing);
			Assert.Equal(AlbezaController.InterstitialMethod.Timer, AlbezaController.Instance.interstitialMethod);
		}

		[Fact]
		public void ALaterSessionKeepsItsLanguageAndClassAndCountsTheSession()
		{
			string data = Game.Start(SystemLanguage.German);
			string playerClass = SecurePrefs.GetString(AppController.PlayerClassPrefsKey);
			Host.Pause(true);

			// Korean is passed as the device language but DE is expected, so the language saved in
			// data wins over the device setting.
			Game.Start(SystemLanguage.Korean, data: data);

			Assert.Equal("DE", Localization.GetCurrentLanguageName());
			Assert.Equal(playerClass, SecurePrefs.GetString(AppController.PlayerClassPrefsKey));
			// The counter stored by the first start is raised to 2 by the second.
			Assert.Equal(2, AppController.Instance.SessionOrder);
		}
	}
}
