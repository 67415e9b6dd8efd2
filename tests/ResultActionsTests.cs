/*
 * Covers the actions on a level's result screen: next level, retry, home, the level list, shop,
 * cosmetics, rating and the gacha tutorial. CompletionTests.Complete supplies the view whose
 * actions are called. Each step waits with Scenes.Settle before the loaded scenes, current level,
 * popups, interstitial counts, tracked events and saved counters are checked.
 */
using Console = System.Console;
using System.IO;
using System.Linq;
using Albeza;
using Example;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using Water.Flows.Views;
using Xunit;

namespace Water.Tests
{
	public class ResultActionsTests
	{
		[Fact]
		public void NextLevelOpensTheNextLevel()
		{
			Game.Start();
			CompletionTests.Complete(3, 1f).NextLevel();
			Scenes.Settle();
			Assert.Equal(4, GameController.Instance.CurrentLevel);
			// Only two scenes remain loaded after the switch.
			Assert.Equal(2, SceneManager.sceneCount);
		}

		[Fact]
		public void NextLevelShowsTheChallengesTutorialOnceBeforeTheirFirstLevel()
		{
			Game.Start();
			// Challenges start at level 5 here, so moving on from level 4 shows their tutorial
			// first and marks it as seen in the prefs.
			RemoteVars.Add("ui", "challenge_min_level", 5);
			MainFlowView view = CompletionTests.Complete(4, 1f);
			view.NextLevel();
			Scenes.Settle();
			Assert.True(Game.Loaded("TutorialChallenges"));
			Assert.Equal(4, GameController.Instance.CurrentLevel);
			Assert.True(SecurePrefs.GetBool(AppController.TutorialChallengesPrefsKey));

			// Skipping the tutorial closes it, and only then does level 5 open.
			Object.FindObjectOfType<TutorialChallengesController>().Skip();
			Scenes.Settle();
			Assert.False(Game.Loaded("TutorialChallenges"));
			Assert.Equal(5, GameController.Instance.CurrentLevel);

			// With the pref set, the tutorial does not show again.
			CompletionTests.Complete(4, 1f).NextLevel();
			Scenes.Settle();
			Assert.False(Game.Loaded("TutorialChallenges"));
		}

		[Fact]
		public void ALockedNextChapterLeadsToTheLevelListAndTheLastLevelToo()
		{
			Game.Start();
			CompletionTests.Complete(10, 1f).NextLevel();
			// Level 11 starts a locked chapter: a popup replaces the move and no interstitial is
			// shown.
			Assert.Equal("Collect 24 stars to unlock this chapter.", MNPopup.Last.message);
			Assert.Equal(0, AlbezaController.Instance.interstitialsShown);
			MNPopup.Last.Press("OK");
			Scenes.Settle();
			Assert.True(Game.Loaded("Levels"));
			Assert.False(Game.Loaded("Game"));

			// With enough stars and the challenges tutorial marked as seen, level 30 has no next
			// level. An interstitial shows, the Game scene is unloaded and the current level stays
			// at 30.
			SecurePrefs.SetLong("star", 72);
			SecurePrefs.SetBool(AppController.TutorialChallengesPrefsKey, true);
			CompletionTests.Complete(30, 1f).NextLevel();
			Scenes.Settle();
			Assert.Equal(1, AlbezaController.Instance.interstitialsShown);
			Assert.Equal(30, AppController.Instance.CurrentLevel);
			Assert.False(Game.Loaded("Game"));
		}

		[Fact]
		public void RetryLogsAndReloadsTheLevelAndHomeAndTheLevelListLeaveIt()
		{
			Game.Start();
			StringWriter errors = new StringWriter();
			TextWriter console = Console.Error;
			Console.SetError(errors);
			try
			{
				MainFlowView view = HudTests.Play(6);
				HudTests.DrawUnits(1f);
				Line line = DrawController.Instance.Lines.Single();
				// Retry logs the event with its order before the reload.
				view.Retry();
				Assert.Equal("player.retryLevel", Tracker.Instance.events[^1].id);
				Assert.Equal(1L, Tracker.Instance.events[^1].payload["retryOrder"]);
				Scenes.Settle();
				Assert.Equal(6, GameController.Instance.CurrentLevel);
				Assert.False(GameController.Instance.IsCompleted);
				Assert.Equal(1, MainFlowView.retryCount);
				// The old line's colliders are cleared by the reload.
				Assert.Empty(line.colliders);

				HudTests.DrawUnits(1f);
				line = DrawController.Instance.Lines.Single();
				GameController.Instance.View.Home();
				Scenes.Settle();
				Assert.False(Game.Loaded("Game"));
				Assert.True(MainController.Instance.panelHome.gameObject.activeSelf);
				Assert.Empty(line.colliders);
				// An empty error log means each reload and Home cleared the colliders before the
				// lines went away.
				Assert.Equal(string.Empty, errors.ToString());
			}
			finally
			{
				Console.SetError(console);
			}

			// Choosing the level list from the result leaves Game for Levels.
			CompletionTests.Complete(6, 1f).ChooseLevels();
			Scenes.Settle();
			Assert.False(Game.Loaded("Game"));
			Assert.True(Game.Loaded("Levels"));
		}

		[Fact]
		public void TheResultOpensShopCosmeticsRatingAndTheTutorialGacha()
		{
			Game.Start();
			MainFlowView view = CompletionTests.Complete(1, 1f);
			// After level 1 the gacha tutorial is shown; following it opens Gacha and hides the
			// tutorial.
			Assert.True(view.tutorialGacha.gameObject.activeSelf);
			view.GachaTutorial();
			Scenes.Settle();
			Assert.True(Game.Loaded("Gacha"));
			Assert.False(view.tutorialGacha.gameObject.activeSelf);
			Assert.Equal("player.tutorial.freePrize", Tracker.Instance.events[^1].id);

			view.Shop();
			view.Cosmetic();
			Scenes.Settle();
			// Shop and Cosmetic can be open together; opening cosmetics from the result counts a
			// collection push.
			Assert.True(Game.Loaded("Shop") && Game.Loaded("Cosmetic"));
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkCollectionPush));

			view.ShowRateUs();
			// Declining the rating stores false rather than leaving the key unset.
			MNPopup.Last.Press("No, thanks");
			Assert.True(SecurePrefs.HasKey(AppController.RatePrefsKey));
			Assert.False(SecurePrefs.GetBool(AppController.RatePrefsKey));
		}
	}
}
