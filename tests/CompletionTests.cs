/*
 * Tests the end-of-level flow. Complete plays a level, draws a given amount of ink, fires the
 * glass-filled event and runs simulated time so the result panel and the scenes it opens can play
 * out. Each test starts from Game.Start on a fresh data folder. It then checks the saved stars,
 * the next level, the result panel's widgets and which prize button Shown reports. Several tests
 * seed the stored prize cycle, add remote variables or unlock cosmetics first, to steer which
 * prize, rate prompt or preview offer appears.
 */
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
	public class CompletionTests
	{
		/// <summary>Plays a level to a full glass with this much ink drawn, and lets the result play.</summary>
		internal static MainFlowView Complete(long level, float units, float seconds = 8f)
		{
			MainFlowView view = HudTests.Play(level);
			HudTests.DrawUnits(units);
			// The glass is declared full straight after drawing, so no water is simulated. The ink
			// drawn decides the stars, as the asserts show: 2 units on level 3 score three and 12
			// units on level 4 score two.
			LevelController.Instance.OnGlassFilled();
			// A shorter wait is passed where a test must act on a scene the result opens, such as
			// the CompleteStars offer after 3 seconds.
			Host.RunFor(seconds);
			return view;
		}

		static string[] Shown(MainFlowView view)
		{
			// Only the prize and rate buttons are listed, by GameObject name and in this fixed
			// order. buttonNextLevel is not among them, so Assert.Single means exactly one offer
			// is active.
			return new[] { view.buttonGacha, view.buttonGachaBall, view.buttonFreeWater, view.buttonFreeGlass, view.buttonFreePencil, view.buttonRateUs }
				.Where(b => b.gameObject.activeSelf).Select(b => b.name).ToArray();
		}

		[Fact]
		public void ACompletedLevelSavesItsStarsChoosesTheNextLevelAndShowsTheResult()
		{
			Game.Start();
			MainFlowView view = Complete(3, 2f);
			// Level 3 with 2 units drawn saves three stars, and CurrentLevel moves on to 4.
			Assert.Equal(3, AppController.Instance.GetLevelStars(3));
			Assert.Equal(4, AppController.Instance.CurrentLevel);
			Assert.True(view.panelResult.gameObject.activeSelf);
			Assert.False(view.panelGame.gameObject.activeSelf);
			// The numerator is the three stars just earned, the only ones on this new device.
			Assert.Equal("3/90", view.starsText.text);
			Assert.Equal(3, view.stars.Count(s => s.alpha == 1f));
			Assert.Equal(1f, view.ribbonCompleted.alpha);
			Assert.True(view.confetti.All(c => c.activeSelf));
			Assert.Equal(Vector3.one, view.buttonNextLevel.localScale);
			Assert.Single(Shown(view));
			// Once the result shows, the drawn lines are cleared and input is enabled again.
			Assert.Empty(DrawController.Instance.Lines);
			Assert.True(AlbezaController.Instance.inputEnabled);
			// The level's thumbnail is written to the persistent data folder as thumbs_ followed
			// by the level number.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "thumbs_3.png")));
			// One completion has taken one entry of the free prize cycle, so the stored index is
			// 1.
			Assert.Equal(1, SecurePrefs.GetInt(AppController.FreePrizeCycleIndexPrefsKey));
		}

		[Fact]
		public void TwoStarsOfferTheThirdForAVideoAndAReplayNeverLowersTheResult()
		{
			Game.Start();
			MainFlowView view = Complete(4, 12f, 3f);
			// Two stars with only 3 seconds run leave the CompleteStars offer loaded.
			Assert.True(SceneManager.GetSceneByName("CompleteStars").isLoaded);
			Assert.Equal(2, AppController.Instance.GetLevelStars(4));
			// Watching the offered video and running six more seconds closes the offer and raises
			// level 4 to three stars in the save, the panel and the total.
			Object.FindObjectOfType<CompleteStarsController>().Watch();
			Host.RunFor(6f);
			Assert.False(SceneManager.GetSceneByName("CompleteStars").isLoaded);
			Assert.Equal(3, AppController.Instance.GetLevelStars(4));
			Assert.Equal(3, view.stars.Count(s => s.alpha == 1f));
			Assert.Equal(3, AppController.Instance.CurrentStars);

			// Replaying level 4 with the same 12 units would score two again. The saved three
			// stay, and the offer does not open.
			view = Complete(4, 12f);
			Assert.False(SceneManager.GetSceneByName("CompleteStars").isLoaded);
			Assert.Equal(3, AppController.Instance.GetLevelStars(4));
			// The total stays 3/90: the replay adds nothing to the stars already counted.
			Assert.Equal("3/90", view.starsText.text);
		}

		[Fact]
		public void InPreviewModeAWatchedAnswerRestartsTheLevelWithTheHint()
		{
			Game.Start();
			// With ads.complete_stars set to 2, a two-star result offers a preview of the answer
			// in place of the third-star offer.
			RemoteVars.Add("ads", "complete_stars", 2);
			Complete(4, 12f, 3f);
			PreviewAnswerController preview = Object.FindObjectOfType<PreviewAnswerController>();
			Assert.NotNull(preview);
			preview.Watch();
			// The restart goes through scene loads, which run only on a later frame, so they are
			// settled before the checks.
			Scenes.Settle();
			Assert.True(GameController.showHintOnRetry);
			Assert.Equal(4, GameController.Instance.CurrentLevel);
			Assert.False(GameController.Instance.IsCompleted);
			Assert.True(DrawController.Instance.IsHintShown);
			// The hint line is shown, but the tutorial hand hint stays hidden.
			Assert.False(((MainFlowView)GameController.Instance.View).tutorialHandHint.gameObject.activeSelf);
		}

		[Fact]
		public void TheRatePromptComesFromItsLevelEveryIterCompletionsAndReplacesThePrize()
		{
			Game.Start();
			// rate.level 1 with rate.iter 2 traces as follows: level 1 shows the tutorial gacha,
			// level 2 the rate button, level 3 no rate button and level 4 the rate button again.
			RemoteVars.Add("rate", "level", 1);
			RemoteVars.Add("rate", "iter", 2);
			MainFlowView tutorial = Complete(1, 1f);
			Assert.Equal(new[] { "buttonGacha" }, Shown(tutorial));
			Assert.True(tutorial.tutorialGacha.gameObject.activeSelf);
			HudTests.Play(2);
			// The stars tutorial that level 2 opens is closed before the level is completed.
			TutorialStarsController.Instance.Close();
			Assert.Equal(new[] { "buttonRateUs" }, Shown(Complete(2, 1f)));
			Assert.DoesNotContain("buttonRateUs", Shown(Complete(3, 1f)));
			MainFlowView view = Complete(4, 1f);
			Assert.Contains("buttonRateUs", Shown(view));

			// The first tap shows the prompt instead of moving on; the next one moves on.
			view.NextLevel();
			// Pressing Rate now sets the saved rate flag.
			Assert.Equal("Rate us", MNPopup.Last.title);
			MNPopup.Last.Press("Rate now");
			Assert.True(SecurePrefs.GetBool(AppController.RatePrefsKey));
			view.NextLevel();
			Scenes.Settle();
			Assert.Equal(5, GameController.Instance.CurrentLevel);
		}
	
		[Fact]
		public void TheCosmeticPrizeFallsBackWhenItsKindIsOwnedOrRunning()
		{
			// The seeded cycle has the single entry 2, which makes this completion offer the free
			// water.
			Game.Start(seed: () => SecurePrefs.SetString(AppController.FreePrizeCyclePrefsKey, "2"));
			MainFlowView view = Complete(3, 1f);
			Assert.Equal(new[] { "buttonFreeWater" }, Shown(view));
			// The offered water is found by the colour of the button image. It is an ordinary, not
			// limited, water, and the label shows its price.
			CosmeticWater water = Cosmetics.allWaters.Single(w => w.color.Equals(view.buttonFreeWaterImage.color));
			Assert.False(water.isLimited);
			Assert.Equal(water.GetPrice().ToString(), view.buttonFreeWaterPriceText.text);

			// Every water owned: another kind is chosen; a glass on a timed unlock takes glasses out too.
			foreach (CosmeticWater w in Cosmetics.allWaters)
			{
				Cosmetics.UnlockItem(Cosmetics.Type.Water, w.id);
			}
			// The third argument is a duration in seconds, here an hour; CosmeticsTests shows a
			// 60-second unlock reading back as 59 or 60.
			Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-02", 3600);
			Assert.Equal(new[] { "buttonFreePencil" }, Shown(Complete(3, 1f)));

			// Every pencil owned as well: the prize is the gacha.
			foreach (CosmeticPencil p in Cosmetics.allPencils)
			{
				Cosmetics.UnlockItem(Cosmetics.Type.Pencil, p.id);
			}
			Assert.Equal(new[] { "buttonGacha" }, Shown(Complete(3, 1f)));
		}

		[Fact]
		public void AFreePrizeIsUnlockedForItsHoursAfterTheVideoAndASkipGivesThreeStars()
		{
			// The seeded cycle entry 4 makes this completion offer the free pencil.
			Game.Start(seed: () => SecurePrefs.SetString(AppController.FreePrizeCyclePrefsKey, "4"));
			MainFlowView view = Complete(3, 1f);
			Assert.Equal(new[] { "buttonFreePencil" }, Shown(view));
			view.GetFreePrize();
			CosmeticPencil pencil = Cosmetics.GetUsedPencil();
			Assert.NotEqual("pencil-01", pencil.id);
			// 24 hours is 86400 seconds; the lower bound 86399 allows for a second passing between
			// the unlock and the read.
			Assert.InRange(Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Pencil, pencil.id), 86399, 86400);
			Assert.Equal("You can use this pencil for 24 hours.", MNPopup.Last.message);
			Assert.False(view.buttonFreePencil.gameObject.activeSelf);
			// One watched pencil prize video makes TkPencilPrizeWatch 1.
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkPencilPrizeWatch));
			// The timed unlock is stored in the secure prefs file, so the pencil id appears in its
			// text.
			Assert.Contains(pencil.id, File.ReadAllText(Path.Combine(Application.persistentDataPath, AlbezaController.SecurePrefsFile)));

			view = HudTests.Play(5);
			// Skipping level 5 saves three stars for it, and after the scene loads settle the game
			// is on level 6.
			view.SkipLevel();
			Scenes.Settle();
			Assert.Equal(3, AppController.Instance.GetLevelStars(5));
			Assert.Equal(6, GameController.Instance.CurrentLevel);
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkSkipLevelWatch));
		}
	}
}
