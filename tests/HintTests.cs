/*
 * Covers the hint button on the main flow view. A hint is paid for in turn: free on early levels,
 * then from the hint inventory, then with coins, or by a video in hint mode 1. It also checks what
 * happens with too few coins, with a level that has no data, and in skip mode 2. HintPath reads
 * the drawn hint line back as points to compare with the level's stored hint path.
 */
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
	public class HintTests
	{
		static Vector3[] HintPath()
		{
			LineRenderer hint = DrawController.Instance.hintLine;
			// Positions are read one by one up to positionCount, giving the points in draw order.
			return Enumerable.Range(0, hint.positionCount).Select(hint.GetPosition).ToArray();
		}

		[Fact]
		public void AHintIsFreeOnTheFirstLevelsThenTakenFromTheInventoryThenBoughtWithCoins()
		{
			Game.Start();
			MainFlowView view = HudTests.Play(3);
			// No hints or coins were added, so level 3's hint is free.
			view.ShowHint();
			Assert.True(DrawController.Instance.IsHintShown);
			Vector2[] path = LevelController.Instance.Metadata.data.hint;
			// The 2D hint points become 3D with z 0, so they match the line's positions exactly.
			Assert.Equal(path.Select(p => (Vector3)p), HintPath());
			Assert.Equal("player.useHint", Tracker.Instance.events.Last().id);

			view.ShowHint();
			Assert.Equal("The hint is already shown.", MNPopup.Last.message);

			view = HudTests.Play(7);
			AppController.Instance.AddHints(2, "test");
			view.ShowHint();
			// Level 7 takes one of the two added hints, leaving 1.
			Assert.Equal(1, AppController.Instance.Hints);
			Assert.True(DrawController.Instance.IsHintShown);

			view = HudTests.Play(8);
			// With the inventory emptied, the hint costs 100 of the 150 coins, leaving 50, as the
			// tracked hintAmountSpendCoin confirms.
			AppController.Instance.AddHints(-1, "test");
			AppController.Instance.AddCoins(150, "test");
			view.ShowHint();
			Assert.Equal(50, AppController.Instance.Coins);
			Assert.True(DrawController.Instance.IsHintShown);
			Assert.Equal(100, Tracker.Instance.events.Last().payload["hintAmountSpendCoin"]);
		}

		[Fact]
		public void WithTooFewCoinsTheShopOpensAndInVideoModeAVideoPaysForTheHint()
		{
			Game.Start();
			MainFlowView view = HudTests.Play(7);
			// 99 coins are one short of the 100-coin price, so nothing is spent and the shop scene
			// opens instead.
			AppController.Instance.AddCoins(99, "test");
			view.ShowHint();
			Scenes.Settle();
			Assert.False(DrawController.Instance.IsHintShown);
			Assert.Equal(99, AppController.Instance.Coins);
			Assert.True(SceneManager.GetSceneByName("Shop").isLoaded);

			// hint.mode 1 pays with a rewarded video instead of coins: one ad is shown and
			// TkHintWatch becomes 1.
			RemoteVars.Add("hint", "mode", 1);
			view.ShowHint();
			Assert.True(DrawController.Instance.IsHintShown);
			Assert.Equal(1, AlbezaController.Instance.rewardedAdsShown);
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkHintWatch));
		}

		[Fact]
		public void ALevelWithoutDataGivesAnErrorAndSkipModeTwoSkipsTheLevel()
		{
			Game.Start();
			// Level 31 has no metadata, so ShowHint shows the error popup.
			MainFlowView view = HudTests.Play(31);
			Assert.Null(LevelController.Instance.Metadata);
			view.ShowHint();
			Assert.Equal("Something went wrong. Please try again.", MNPopup.Last.message);

			view = HudTests.Play(4);
			view.ShowHint();
			// In skip mode 2, pressing the hint again on a level whose hint is shown skips the
			// level with three stars, instead of showing the already-shown popup.
			RemoteVars.Add("skip", "mode", 2);
			view.ShowHint();
			Assert.DoesNotContain(MNPopup.shown, p => p.message == "The hint is already shown.");
			Assert.Equal(3, AppController.Instance.GetLevelStars(4));
			Scenes.Settle();
			Assert.Equal(5, GameController.Instance.CurrentLevel);
		}
	}
}
