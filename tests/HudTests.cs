/*
 * Drives the main game HUD through whole scenes. Play swaps in a fresh Game scene for a level and
 * returns its view. DrawUnits feeds a horizontal stroke of known world length through Scenes.Draw,
 * and HintFace reads which of the four hint-button faces is shown. The facts check ink text and
 * stars, hint faces and panels, the end-of-time timer, the idle wiggle, the stars tutorial and the
 * hand hint, each after Game.Start. LineTests and ResultActionsTests reuse Play and DrawUnits.
 */
using System.Linq;
using DG.Tweening;
using Example;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using Water.Flows.Views;
using Xunit;

namespace Water.Tests
{
	public class HudTests
	{
		/// <summary>Opens a main level in the Game scene (in place of the one open) as the level list does.</summary>
		internal static MainFlowView Play(long level)
		{
			// The scene is loaded additively, so an already open Game scene would otherwise stay
			// beside the new one.
			if (SceneManager.GetSceneByName("Game").isLoaded)
			{
				SceneManager.UnloadSceneAsync("Game");
			}
			// Both the app's current level and the game info are set before LoadScene, so they are
			// in place when the new scene starts.
			AppController.Instance.ChooseLevel(level);
			GameController.SetGameInfo("main", level);
			SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			Scenes.Settle();
			// The cast throws if the loaded view is not a MainFlowView.
			return (MainFlowView)GameController.Instance.View;
		}

		/// <summary>A horizontal line through the screen's middle, this many world units long.</summary>
		internal static void DrawUnits(float units)
		{
			// The screen height is taken as 10 world units. On a 1920-pixel-high screen, 4.5 units
			// make 864 pixels, drawn from x 100 to 964 at y 960.
			float pixels = units * Screen.height / 10f;
			Scenes.Draw(new Vector3(100, 960), new Vector3(100 + pixels, 960));
		}

		static string HintFace(MainFlowView view)
		{
			// Single throws unless exactly one face is active, so every call also asserts that no
			// two faces show at once.
			return new[] { view.buttonHintFree, view.buttonHintInventory, view.buttonHintBuy, view.buttonHintVideo }
				.Where(b => b.gameObject.activeSelf).Select(b => b.name).Single();
		}

		[Fact]
		public void TheHudFollowsTheInkHintsAndTheSimulationTime()
		{
			Game.Start();
			MainFlowView view = Play(7);
			Assert.Equal("Level 7", view.levelText.text);
			Assert.Equal("100", view.buttonHintPriceText.text);
			Assert.Equal("100%", view.inkText.text);
			Assert.Equal("buttonHintBuy", HintFace(view));

			// Level 7 has 18 units of ink: a quarter of it leaves 75% and 3 stars.
			DrawUnits(4.5f);
			Assert.Equal("75%", view.inkText.text);
			// Remaining ink is kept in world units: 18 minus 4.5 leaves 13.5.
			Assert.Equal(13.5f, view.ink.value, 3);
			Assert.Equal(3, view.inkStars.Count(s => s.gameObject.activeSelf));
			// Each further 4.5 units drops one star: 9 units left keeps 2 stars and 4.5 left keeps
			// 1.
			DrawUnits(4.5f);
			Assert.Equal(2, view.inkStars.Count(s => s.gameObject.activeSelf));
			DrawUnits(4.5f);
			Assert.Equal(1, view.inkStars.Count(s => s.gameObject.activeSelf));

			AppController.Instance.AddHints(2, "test");
			// The hint count and face are checked only after a frame has run.
			Host.Frame();
			Assert.Equal("2", view.hintQuantityText.text);
			Assert.Equal("buttonHintInventory", HintFace(view));

			// The simulation started with the first line; the timer shows its last 3 seconds.
			Assert.True(LevelController.Instance.IsSimulated);
			// Waits for the timer panel; the next assert pins its appearance to about 3 seconds
			// left.
			Host.RunUntil(() => view.panelTimer.gameObject.activeSelf);
			Assert.InRange(GameController.Instance.TimeRemaining, 2.9f, 3f);
			Assert.Equal("3", view.panelTimerText.text);
			// After 2.5 more seconds, between 0.4 and 0.5 s remain, yet the text reads 1, so the
			// shown count rounds up.
			Host.RunFor(2.5f);
			Assert.Equal("1", view.panelTimerText.text);
			// Running out of time replaces the view, and that reload counts as the first retry.
			Assert.True(Host.RunUntil(() => GameController.Instance.View != view));
			Assert.Equal(1, MainFlowView.retryCount);
		}

		[Fact]
		public void TheHintButtonShowsOneFaceInItsOrder()
		{
			Game.Start();
			// Level 5 shows the free face with no hints and even with one in stock, while level 6
			// shows the inventory face for that hint.
			Assert.Equal("buttonHintFree", HintFace(Play(5)));
			AppController.Instance.AddHints(1, "test");
			Assert.Equal("buttonHintFree", HintFace(Play(5)));
			Assert.Equal("buttonHintInventory", HintFace(Play(6)));
			AppController.Instance.AddHints(-1, "test");
			// With the hint spent and remote hint mode 1, level 6 falls to the video face.
			RemoteVars.Add("hint", "mode", 1);
			Assert.Equal("buttonHintVideo", HintFace(Play(6)));

			// Remote skip mode 1 hides the single hint button in favour of the combined
			// hint-and-skip panel. Its price panel gives way to the quantity panel once a hint is
			// owned.
			RemoteVars.Add("skip", "mode", 1);
			MainFlowView view = Play(6);
			Assert.False(view.buttonHint.gameObject.activeSelf);
			Assert.True(view.panelHintAndSkip.gameObject.activeSelf);
			Assert.True(view.panelHintPrice.gameObject.activeSelf);
			AppController.Instance.AddHints(1, "test");
			Host.Frame();
			Assert.True(view.panelHintQuantity.gameObject.activeSelf);
			Assert.False(view.panelHintPrice.gameObject.activeSelf);
		}

		[Fact]
		public void TheHintButtonWigglesAfterTenIdleSeconds()
		{
			Game.Start();
			MainFlowView view = Play(7);
			// At 9.5 idle seconds there is no wiggle yet; the following RunUntil must then see the
			// tween start.
			Host.RunFor(9.5f);
			Assert.False(DOTween.IsTweening(view.buttonHint.transform));
			Assert.True(Host.RunUntil(() => DOTween.IsTweening(view.buttonHint.transform), 30));

			// A mouse press counts as activity and stops the wiggle within a frame. The button is
			// released afterwards so later frames don't see it held.
			Input.SetMouse(true, new Vector3(100, 100));
			Host.Frame();
			Assert.False(DOTween.IsTweening(view.buttonHint.transform));
			Input.SetMouse(false, new Vector3(100, 100));
		}

		[Fact]
		public void TheStarsTutorialOpensOnceOnLevelTwoAndStopsDrawingUntilItCloses()
		{
			Game.Start();
			Play(2);
			// Opening level 2 loads the tutorial scene, and while it is open a drawn stroke uses
			// no ink.
			Assert.True(SceneManager.GetSceneByName("TutorialStars").isLoaded);
			DrawUnits(2f);
			Assert.Equal(0f, DrawController.Instance.InkUsed);

			TutorialStarsController.Instance.Close();
			// Two frames after Close, drawing works again: 2 drawn units use 2 units of ink.
			Host.Frames(2);
			DrawUnits(2f);
			Assert.Equal(2f, DrawController.Instance.InkUsed, 2);

			// Replaying level 2 does not reopen the tutorial.
			Play(2);
			Assert.False(SceneManager.GetSceneByName("TutorialStars").isLoaded);
		}

		[Fact]
		public void TheHandHintShowsFromTheThirdAttemptUpToTheHandLevel()
		{
			Game.Start();
			MainFlowView view = Play(3);
			// The first and second attempts show no hand hint. Each Retry builds a new view, so
			// the current view is read again from GameController.
			Assert.False(view.tutorialHandHint.gameObject.activeSelf);
			view.Retry();
			Scenes.Settle();
			Assert.False(((MainFlowView)GameController.Instance.View).tutorialHandHint.gameObject.activeSelf);
			GameController.Instance.View.Retry();
			Scenes.Settle();
			view = (MainFlowView)GameController.Instance.View;
			Assert.True(view.tutorialHandHint.gameObject.activeSelf);
			// The third attempt shows the hint and stays on level 3.
			Assert.Equal(3, GameController.Instance.CurrentLevel);

			// Level 9, past the hand level, shows no hand hint.
			Assert.False(Play(9).tutorialHandHint.gameObject.activeSelf);
		}
	}
}
