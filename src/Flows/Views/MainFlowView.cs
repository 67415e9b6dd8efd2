/*
 * Runs the in-game HUD and the result screen for a level in the "main" game class. Each frame,
 * Update refreshes the ink bar, star icons, hint count, hint button variant, countdown timer and
 * an idle nudge on the hint button. On completion, ResultCoroutine records stars and playtime, may
 * offer an extra-star overlay, chooses between a rate-us prompt and a free prize, captures a
 * thumbnail behind a fade and reveals the result panel with staggered tweens. Button handlers then
 * spend the state it leaves behind: showRateUs intercepts navigation once, and
 * freePrizeType/freePrizeId feed GetFreePrize. The static retryCount outlives each view instance
 * and drives the tutorial hand on later attempts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Five;
using Hcg;
using Five.Module.Launcher;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Water.Flows.Views
{
	/// <summary>
	/// The main flow view.
	/// </summary>
	public class MainFlowView : BaseFlowView
	{
		/// <summary>
		/// The user properties initialized.
		/// </summary>
		private static bool isUserPropertiesInitialized;

		/// <summary>
		/// The retry count.
		/// </summary>
		public static int retryCount = 0;

		/// <summary>
		/// The player idle duration.
		/// </summary>
		private float playerIdleDuration;

		/// <summary>
		/// The last hints.
		/// </summary>
		private long lastHints = -1;

		/// <summary>
		/// The show rate us.
		/// </summary>
		private bool showRateUs;

		/// <summary>
		/// The has shown tutorial challenges.
		/// </summary>
		private bool hasShownTutorialChallenges;

		/// <summary>
		/// The level text.
		/// </summary>
		[Header("UI")]
		public TextMeshProUGUI levelText;

		/// <summary>
		/// The hint quantity text.
		/// </summary>
		public TextMeshProUGUI hintQuantityText;

		/// <summary>
		/// The tutorial gacha.
		/// </summary>
		public RectTransform tutorialGacha;

		/// <summary>
		/// The panel game.
		/// </summary>
		[Header("Panel Game")]
		public RectTransform panelGame;

		/// <summary>
		/// The ink.
		/// </summary>
		public Slider ink;

		/// <summary>
		/// The ink text.
		/// </summary>
		public TextMeshProUGUI inkText;

		/// <summary>
		/// The ink stars.
		/// </summary>
		public Image[] inkStars;

		/// <summary>
		/// The button hint.
		/// </summary>
		public Button buttonHint;

		/// <summary>
		/// The button hint inventory.
		/// </summary>
		public RectTransform buttonHintInventory;

		/// <summary>
		/// The button hint buy.
		/// </summary>
		public RectTransform buttonHintBuy;

		/// <summary>
		/// The button hint free.
		/// </summary>
		public RectTransform buttonHintFree;

		/// <summary>
		/// The button hint video.
		/// </summary>
		public RectTransform buttonHintVideo;

		/// <summary>
		/// The button hint price text.
		/// </summary>
		public TextMeshProUGUI buttonHintPriceText;

		/// <summary>
		/// The button hint watch ads.
		/// </summary>
		public ButtonWatchAds buttonHintWatchAds;

		/// <summary>
		/// The panel timer.
		/// </summary>
		public RectTransform panelTimer;

		/// <summary>
		/// The panel timer text.
		/// </summary>
		public TextMeshProUGUI panelTimerText;

		/// <summary>
		/// The tutorial hand hint.
		/// </summary>
		public RectTransform tutorialHandHint;

		/// <summary>
		/// The panel hint and skip.
		/// </summary>
		[Header("Panel Hint and Skip")]
		public RectTransform panelHintAndSkip;

		/// <summary>
		/// The panel hint button hint.
		/// </summary>
		public RectTransform panelHintButtonHint;

		/// <summary>
		/// The panel hint price.
		/// </summary>
		public RectTransform panelHintPrice;

		/// <summary>
		/// The panel hint price text.
		/// </summary>
		public TextMeshProUGUI panelHintPriceText;

		/// <summary>
		/// The panel hint quantity.
		/// </summary>
		public RectTransform panelHintQuantity;

		/// <summary>
		/// The panel hint quantity text.
		/// </summary>
		public TextMeshProUGUI panelHintQuantityText;

		/// <summary>
		/// The panel result.
		/// </summary>
		[Header("Panel Result")]
		public RectTransform panelResult;

		/// <summary>
		/// The result level text.
		/// </summary>
		public TextMeshProUGUI resultLevelText;

		/// <summary>
		/// The stars text.
		/// </summary>
		public TextMeshProUGUI starsText;

		/// <summary>
		/// The stars.
		/// </summary>
		public CanvasGroup[] stars;

		/// <summary>
		/// The star effects.
		/// </summary>
		public GameObject[] starEffects;

		/// <summary>
		/// The confetti.
		/// </summary>
		public GameObject[] confetti;

		/// <summary>
		/// The ribbon completed.
		/// </summary>
		public CanvasGroup ribbonCompleted;

		/// <summary>
		/// The button next level.
		/// </summary>
		public RectTransform buttonNextLevel;

		/// <summary>
		/// The animated transforms.
		/// </summary>
		public RectTransform[] animatedTransforms;

		/// <summary>
		/// The panel cross promo.
		/// </summary>
		public RectTransform panelCrossPromo;

		/// <summary>
		/// The panel buttons.
		/// </summary>
		public RectTransform panelButtons;

		/// <summary>
		/// The panel buttons grid.
		/// </summary>
		public GridLayoutGroup panelButtonsGrid;

		/// <summary>
		/// The free prize type.
		/// </summary>
		private Cosmetics.Type freePrizeType;

		/// <summary>
		/// The free prize identifier.
		/// </summary>
		private string freePrizeId;

		/// <summary>
		/// The free hint.
		/// </summary>
		private bool freeHint;

		/// <summary>
		/// The button gacha.
		/// </summary>
		[Header("Panel Prizes")]
		public RectTransform buttonGacha;

		/// <summary>
		/// The button gacha ball.
		/// </summary>
		public RectTransform buttonGachaBall;

		/// <summary>
		/// The button free water.
		/// </summary>
		public RectTransform buttonFreeWater;

		/// <summary>
		/// The button free water image.
		/// </summary>
		public Image buttonFreeWaterImage;

		/// <summary>
		/// The button free water price text.
		/// </summary>
		public TextMeshProUGUI buttonFreeWaterPriceText;

		/// <summary>
		/// The button free glass.
		/// </summary>
		public RectTransform buttonFreeGlass;

		/// <summary>
		/// The button free glass image.
		/// </summary>
		public Image buttonFreeGlassImage;

		/// <summary>
		/// The button free glass face.
		/// </summary>
		public Image buttonFreeGlassFace;

		/// <summary>
		/// The button free glass price text.
		/// </summary>
		public TextMeshProUGUI buttonFreeGlassPriceText;

		/// <summary>
		/// The button free pencil.
		/// </summary>
		public RectTransform buttonFreePencil;

		/// <summary>
		/// The button free pencil image.
		/// </summary>
		public Image buttonFreePencilImage;

		/// <summary>
		/// The button free pencil price text.
		/// </summary>
		public TextMeshProUGUI buttonFreePencilPriceText;

		/// <summary>
		/// The button rate us.
		/// </summary>
		public RectTransform buttonRateUs;

		/// <summary>
		/// The sound star.
		/// </summary>
		[Header("Sounds")]
		public AudioClip soundStar;

		/// <summary>
		/// The sound complete.
		/// </summary>
		public AudioClip soundComplete;

		/// <summary>
		/// The playtime.
		/// </summary>
		private float playtime;

		/// <summary>
		/// Resets the retry counter.
		/// </summary>
		public static void ResetRetryCounter()
		{
			// retryCount is static, so it survives reloads of the Game scene; ApplyStarsToLevel
			// calls this after every completion or skip, so the hand hint only counts attempts
			// since the last completed level.
			retryCount = 0;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{
			// Puts the view into its in-game state: game panel on, result panel and gacha tutorial
			// overlay off.
			panelGame.gameObject.SetActive(true);
			panelResult.gameObject.SetActive(false);
			tutorialGacha.gameObject.SetActive(false);
			// The HUD and result titles share one localized string, with the level number
			// substituted for the "0" placeholder.
			levelText.text = resultLevelText.text = Localization.GetText("level_title", new Dictionary<string, string>
			{
				{
					"0", GameController.Instance.CurrentLevel.ToString()
				}
			});
			// ShowHint reads the same remote "hint/price" key when charging coins, so both hint
			// variants display the price that will be charged.
			panelHintPriceText.text = buttonHintPriceText.text = RemoteVars.Get<int>("hint", "price").ToString();
			// A level that already has stars is being replayed, so its stored playtime is reset
			// here. Retry adds to that total, so a first attempt keeps accumulating across
			// retries.
			if (AppController.Instance.GetLevelStars(GameController.Instance.CurrentLevel) > 0)
			{
				AppController.Instance.ResetLevelPlaytime(GameController.Instance.CurrentGameClass, GameController.Instance.CurrentLevel);
			}
			// The stars tutorial is shown once, on level 2. The coroutine runs to its first yield
			// synchronously, so the scene load is already requested when the flag is saved.
			if (GameController.Instance.CurrentLevel == 2 && !SecurePrefs.GetBool("tutorial_stars"))
			{
				StartCoroutine(ShowTutorialStars());
				SecurePrefs.SetBool("tutorial_stars", true);
			}
			// Cached so NextLevel can test it and set it locally without reading prefs again.
			hasShownTutorialChallenges = SecurePrefs.GetBool("tutorial_challenges");
			// The hand points at the hint button after two or more retries, unless showHintOnRetry
			// is set, and only up to the remote "hint/hand" level. Example: with hand=10, level 8
			// with retryCount 2 shows it, while level 11 never does.
			tutorialHandHint.gameObject.SetActive(retryCount >= 2
				&& !GameController.showHintOnRetry
				&& !(GameController.Instance.CurrentLevel > RemoteVars.Get<int>("hint", "hand")));
			// Skip mode 1 swaps the single hint button for the combined hint-and-skip panel. Only
			// one of the two is active, and UpdateButtonHint and UpdatePanelHintAndSkip each
			// return early for the inactive one.
			if (RemoteVars.Get<int>("skip", "mode") == 1)
			{
				buttonHint.gameObject.SetActive(false);
				panelHintAndSkip.gameObject.SetActive(true);
				UpdatePanelHintAndSkip();
			}
			else
			{
				buttonHint.gameObject.SetActive(true);
				panelHintAndSkip.gameObject.SetActive(false);
				UpdateButtonHint();
			}
			// Levels 1 to 5 get free hints: ShowHint spends no inventory, coins or ad, and both
			// hint UIs show the free variant.
			freeHint = GameController.Instance.CurrentLevel <= 5;
		}

		/// <summary>
		/// Shows the tutorial stars.
		/// </summary>
		/// <returns>The tutorial stars.</returns>
		private IEnumerator ShowTutorialStars()
		{
			// Drawing stays disabled while the tutorial scene is loaded additively; it is
			// re-enabled once that scene has unloaded.
			DrawController.Instance.SetDrawMode(DrawController.DrawMode.Disabled);
			SceneManager.LoadScene("TutorialStars", LoadSceneMode.Additive);
			// LoadScene finishes on the next frame, so isLoaded would still be false right away
			// and the loop below would exit at once; this one-frame wait prevents that.
			yield return null;
			while (SceneManager.GetSceneByName("TutorialStars").isLoaded)
			{
				yield return null;
			}
			DrawController.Instance.SetDrawMode(DrawController.DrawMode.Enabled);
		}

		/// <summary>
		/// Updates the view every frame.
		/// </summary>
		private void Update()
		{
			// Runs before the IsCompleted check so the result layout keeps updating after the
			// level ends; UpdateRemoveAdsUI itself returns while the result panel is hidden.
			UpdateRemoveAdsUI();
			if (GameController.Instance.IsCompleted)
			{
				return;
			}
			// Any press resets the idle timer and kills a running nudge on both hint buttons.
			// Passing false leaves each transform where the tween left it instead of jumping to
			// the end.
			if (Input.GetMouseButton(0))
			{
				playerIdleDuration = 0;
				buttonHint.transform.DOKill(false); 
				panelHintButtonHint.transform.DOKill(false); 
			}
			// The slider shows remaining ink, clamped at zero. Example: ink 200 and 150 used gives
			// value 50 and the text "25%".
			if (LevelController.Instance.Metadata != null)
			{
				float ink = LevelController.Instance.Metadata.data.ink;
				float inkLeft = Mathf.Max(0f, ink - DrawController.Instance.InkUsed);
				this.ink.maxValue = ink;
				this.ink.value = inkLeft;
				this.inkText.text = Mathf.RoundToInt(inkLeft / ink * 100f).ToString() + "%";
			}
			// The first starReceived star icons on the ink bar are shown and the rest are hidden.
			int starReceived = LevelController.Instance.Flow.GetStarReceived();
			for (int i = 0; i < this.inkStars.Length; i++)
			{
				this.inkStars[i].gameObject.SetActive(i < starReceived);
			}
			// lastHints starts at -1, so the first frame always writes the text; after that the
			// text changes only when the count does.
			long hints = AppController.Instance.Hints;
			if (this.lastHints != hints)
			{
				this.hintQuantityText.text = this.panelHintQuantityText.text = hints.ToString();
				this.lastHints = hints;
			}
			// Both hint UIs are refreshed every frame; whichever is inactive returns immediately.
			UpdateButtonHint();
			UpdatePanelHintAndSkip();
			// The countdown appears only while simulating, when remaining time is at or below
			// SimulationMinResetDuration and the level isn't finished. It rounds up, so 2.1
			// seconds shows "3" and 0.3 seconds shows "1".
			if (GameController.Instance.TimeRemaining <= GameController.Instance.SimulationMinResetDuration
				&& LevelController.Instance.IsSimulated
				&& !LevelController.Instance.IsFinished)
			{
				panelTimer.gameObject.SetActive(true);
				panelTimerText.text = Mathf.CeilToInt(GameController.Instance.TimeRemaining).ToString();
			}
			else
			{
				panelTimer.gameObject.SetActive(false);
			}
			// Idle time only grows while no hint is shown and the hand is hidden. Past 10 seconds
			// it triggers a nudge, then subtracts 3, so the next nudge comes about 3 seconds
			// later. Example: a nudge at 10.02 drops the timer to 7.02.
			if (!DrawController.Instance.IsHintShown && !GameController.Instance.IsCompleted && !tutorialHandHint.gameObject.activeSelf)
			{
				playerIdleDuration += Time.deltaTime;
				if (playerIdleDuration > 10f)
				{
					RectTransform rectTransform = buttonHint.transform as RectTransform;
					// When the combined panel's hint button is in the active hierarchy, it gets
					// the nudge instead.
					if (panelHintButtonHint.gameObject.activeInHierarchy)
					{
						rectTransform = panelHintButtonHint.transform as RectTransform;
					}
					// The IsTweening check stops sequences from stacking. A nudge is two
					// 0.1-second punch rotations of -10 and then +10 degrees around z.
					if (!DOTween.IsTweening(rectTransform.transform, false))
					{
						Sequence sequence = DOTween.Sequence();
						sequence.Append(rectTransform.DOPunchRotation(Vector3.forward * -10f, 0.1f, 10, 1f));
						sequence.Append(rectTransform.DOPunchRotation(Vector3.forward * 10f, 0.1f, 10, 1f));
						sequence.Play();
						playerIdleDuration -= 3f;
					}
				}
			}
			// Playtime only accrues while the level is incomplete, because of the early return
			// above. Completion, retry and skip each report it to IncrementLevelPlaytime.
			playtime += Time.deltaTime;
		}

		/// <summary>
		/// Updates the button hint.
		/// </summary>
		private void UpdateButtonHint()
		{
			// Exactly one variant is shown, by priority: free, then inventory (hints > 0), then
			// buy (hint mode 0), else video. Each line reads the activeSelf just set above, so
			// their order matters. Example: level 7, 0 hints, mode 1 gives video.
			if (!buttonHint.gameObject.activeSelf)
			{
				return;
			}
			buttonHintFree.gameObject.SetActive(freeHint);
			buttonHintInventory.gameObject.SetActive(AppController.Instance.Hints > 0
				&& !buttonHintFree.gameObject.activeSelf);
			buttonHintBuy.gameObject.SetActive(RemoteVars.Get<int>("hint", "mode") == 0
				&& !buttonHintInventory.gameObject.activeSelf
				&& !buttonHintFree.gameObject.activeSelf);
			buttonHintVideo.gameObject.SetActive(!buttonHintBuy.gameObject.activeSelf
				&& !buttonHintInventory.gameObject.activeSelf
				&& !buttonHintFree.gameObject.activeSelf);
			// forceEnabled is true when the free or inventory variant is showing, since neither of
			// those paths in ShowHint plays an ad.
			buttonHintWatchAds.forceEnabled = buttonHintFree.gameObject.activeSelf || buttonHintInventory.gameObject.activeSelf;
			// The tutorial hand follows the hint button every frame.
			if (tutorialHandHint.gameObject.activeSelf)
			{
				tutorialHandHint.transform.position = buttonHint.transform.position;
			}
		}

		/// <summary>
		/// Updates the panel hint and skip.
		/// </summary>
		private void UpdatePanelHintAndSkip()
		{
			// Quantity shows when hints > 0 and the hint isn't free. Price shows only when neither
			// quantity nor free applies. On free levels both are hidden.
			if (!panelHintAndSkip.gameObject.activeSelf)
			{
				return;
			}
			panelHintQuantity.gameObject.SetActive(AppController.Instance.Hints > 0
				&& !freeHint);
			panelHintPrice.gameObject.SetActive(!panelHintQuantity.gameObject.activeSelf
				&& !freeHint);
			// The hand tracks the panel's hint button when this panel is in use.
			if (tutorialHandHint.gameObject.activeSelf)
			{
				tutorialHandHint.transform.position = panelHintButtonHint.transform.position;
			}
		}

		/// <summary>
		/// Raises the completed event.
		/// </summary>
		public override void OnCompleted()
		{
			// The result sequence is a coroutine because it waits across many frames for scenes,
			// fades and tweens.
			StartCoroutine(ResultCoroutine());
		}

		/// <summary>
		/// Results the coroutine.
		/// </summary>
		/// <returns>The coroutine.</returns>
		private IEnumerator ResultCoroutine()
		{
			// Input stays blocked during the results; later steps re-enable it.
			HcgController.Instance.DisableInput();
			// User properties are pushed once per run of the app, on the first completion after
			// the tracker is ready; if it isn't ready, the next completion tries again. Any queued
			// Swrve events are then flushed if that SDK is initialized.
			if (!isUserPropertiesInitialized && Tracker.IsReady)
			{
				Tracker.Instance.UpdateUserProperties();
				isUserPropertiesInitialized = true;
				if (SwrveLauncher.IsSDKInitialized)
				{
					SwrveComponent.Instance.SDK.SendQueuedEvents();
				}
			}
			// stars is the stored best and starReceived is this run's result, raised to the best.
			// The record passed to ApplyStarsToLevel therefore never drops. Example: stored 3,
			// earned 1, applies 3.
			long currentLevel = GameController.Instance.CurrentLevel;
			int stars = AppController.Instance.GetLevelStars(currentLevel);
			int starReceived = LevelController.Instance.Flow.GetStarReceived();
			if (starReceived < stars)
			{
				starReceived = stars;
			}
			// This run's playtime is added to the stored total for the level, and that total is
			// what gets recorded.
			float totalPlaytime = AppController.Instance.IncrementLevelPlaytime("main", currentLevel, playtime);
			this.ApplyStarsToLevel(starReceived, totalPlaytime);
			bool isWatchedCompleteStars = false;
			int completeStarsMode = RemoteVars.Get<int>("ads", "complete_stars");
			// A third star is offered only when this run got exactly 2, the stored best is at most
			// 2, and the remote mode is positive. Mode 1 loads CompleteStars; any other positive
			// mode loads PreviewAnswer.
			if (starReceived == 2 && stars <= 2 && completeStarsMode > 0)
			{
				bool isDone = false;
				// A 2-second pause comes before the overlay scene loads.
				yield return Wait.For(2f);
				if (completeStarsMode == 1)
				{
					SceneManager.LoadScene("CompleteStars", LoadSceneMode.Additive);
				}
				else
				{
					SceneManager.LoadScene("PreviewAnswer", LoadSceneMode.Additive);
				}
				// Polls until the overlay scene is loaded, so its SceneSingleton controller exists
				// before SetCallback is called.
				while (!SceneManager.GetSceneByName(completeStarsMode != 1 ? "PreviewAnswer" : "CompleteStars").isLoaded)
				{
					yield return null;
				}
				// Input is re-enabled so the player can use the overlay.
				HcgController.Instance.EnableInput();
				if (completeStarsMode != 1)
				{
					// For PreviewAnswer, isDone becomes true only when the callback reports not
					// watched; until then the coroutine stays in the wait loop below.
					SceneSingleton<PreviewAnswerController>.Instance.SetCallback(delegate(bool watched)
					{
						if (!watched)
						{
							isDone = true;
						}
					});
				}
				else
				{
					// For CompleteStars, watching raises the result to 3 stars and reapplies it.
					// Either answer ends the wait, and isWatchedCompleteStars keeps the 3 for the
					// reveal later on.
					SceneSingleton<CompleteStarsController>.Instance.SetCallback(delegate(bool watched)
					{
						if (watched)
						{
							isWatchedCompleteStars = true;
							starReceived = 3;
							ApplyStarsToLevel(starReceived, totalPlaytime);
						}
						isDone = true;
					});
				}
				while (!isDone)
				{
					yield return null;
				}
			}
			else
			{
				// Without the overlay, there is a plain 2-second pause with input blocked.
				HcgController.Instance.DisableInput();
				yield return Wait.For(2f);
				HcgController.Instance.EnableInput();
			}
			// The gacha tutorial applies to level 1 until the "free_prize_tutorial" flag is set.
			bool isTutorialGacha = (currentLevel == 1) && (!SecurePrefs.GetBool("free_prize_tutorial"));
			showRateUs = false;
			// Rate-us is skipped in the tutorial, after the "rate" flag is set, and below the
			// remote level. The counter cycles: the prompt shows when it reads 0, and it resets
			// once it reaches "iter". With iter=3 the prompt shows on completions 1, 4, 7 and so
			// on; with iter 1 or less it shows every time.
			if ((!isTutorialGacha) && !SecurePrefs.GetBool("rate") && (currentLevel >= RemoteVars.Get<int>("rate", "level")))
			{
				int rateCounter = SecurePrefs.GetInt("rate_counter");
				if (rateCounter == 0)
				{
					showRateUs = true;
				}
				rateCounter = SecurePrefs.AddInt("rate_counter", 1);
				if (rateCounter >= RemoteVars.Get<int>("rate", "iter"))
				{
					SecurePrefs.SetInt("rate_counter", 0);
				}
			}
			// The free prize needs the remote minimum stars and no rate prompt, or the gacha
			// tutorial. Outside the tutorial, the prize and the rate prompt never appear together.
			bool showFreePrize = (starReceived >= RemoteVars.Get<int>("free_prize", "min_star") && (!showRateUs)) || isTutorialGacha;
			// The wait below needs both flags. The thumbnail capture starts only inside the fade
			// callback, and without a ThumbnailPrefix the capture flag is set at once.
			bool isPanelFadeDone = false;
			bool isCaptureDone = false;
			PanelFade.Show(delegate
			{
				isPanelFadeDone = true;
				// Hints are cleared before the capture starts.
				DrawController.Instance.ClearHints();
				if (!string.IsNullOrEmpty(LevelController.Instance.ThumbnailPrefix))
				{
					ThumbnailCapturer.Instance.Capture(delegate (Texture2D texture)
					{
						AppController.Instance.SaveLevelPreview(currentLevel, texture, LevelController.Instance.ThumbnailPrefix);
						isCaptureDone = true;
					});
				}
				else
				{
					isCaptureDone = true;
				}
			});
			while (!(isPanelFadeDone && isCaptureDone))
			{
				yield return null;
			}
			// Hide is requested, and the panel swap, cleanup and level deactivation below run in
			// the same frame before the next yield.
			PanelFade.Hide(null);
			// In the tutorial, input stays off until the gacha overlay appears in the prize
			// button's tween callback.
			if (isTutorialGacha)
			{
				HcgController.Instance.DisableInput();
			}
			this.panelGame.gameObject.SetActive(false);
			this.panelResult.gameObject.SetActive(true);
			AppController.Instance.ClearSpawnedObjects();
			DrawController.Instance.ClearLines();
			LevelController.Instance.gameObject.SetActive(false);
			// The default is the gacha button, which the tutorial always keeps; the choice below
			// may replace it.
			RectTransform buttonFreePrize = this.buttonGacha;
			if (showFreePrize && (!isTutorialGacha))
			{
				// Gacha and GachaBall are used directly. A cosmetic type first filters which
				// cosmetics can be offered, and if its category turns out empty, another available
				// category is picked at random.
				AppController.FreePrizeType freePrizeType = AppController.Instance.GetCurrentFreePrizeType();
				if (freePrizeType == AppController.FreePrizeType.Gacha)
				{
					buttonFreePrize = this.buttonGacha;
					SecurePrefs.AddLong("tracker_spinwheel_icon", 1);
				}
				else if (freePrizeType == AppController.FreePrizeType.GachaBall)
				{
					buttonFreePrize = this.buttonGachaBall;
					SecurePrefs.AddLong("tracker_gacha_icon", 1);
				}
				else
				{
					List<AppController.FreePrizeType> availableFreePrizeTypes = new List<AppController.FreePrizeType>() {
						AppController.FreePrizeType.CosmeticWater,
						AppController.FreePrizeType.CosmeticGlass,
						AppController.FreePrizeType.CosmeticPen,
					};
					// Drops waters that are owned, below the remote minimum price, or limited. If
					// any dropped item has a timed unlock still running, the whole category is
					// removed and the scan stops. i only advances when an item is kept, because
					// RemoveAt shifts the next item into slot i.
					List<CosmeticWater> availableWaters = new List<CosmeticWater>(Cosmetics.allWaters);
					for (int i = 0; i < availableWaters.Count; )
					{
						int minPrice = RemoteVars.Get<int>("ads", "free_prize_water_min_price");
						if (Cosmetics.HasItem(Cosmetics.Type.Water, availableWaters[i].id)
							|| availableWaters[i].GetPrice() < minPrice
							|| availableWaters[i].isLimited)
						{
							if (Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Water, availableWaters[i].id) > 0)
							{
								availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticWater);
								break;
							}
							availableWaters.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
					// A category with no eligible items left can't be offered.
					if (availableWaters.Count == 0)
					{
						availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticWater);
					}
					// Glasses follow the same rules, with their own minimum price key.
					List<CosmeticGlass> availableGlasses = new List<CosmeticGlass>(Cosmetics.allGlasses);
					for (int i = 0; i < availableGlasses.Count; )
					{
						int minPrice = RemoteVars.Get<int>("ads", "free_prize_glass_min_price");
						if (Cosmetics.HasItem(Cosmetics.Type.Glass, availableGlasses[i].id)
							|| availableGlasses[i].GetPrice() < minPrice
							|| availableGlasses[i].isLimited)
						{
							if (Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Glass, availableGlasses[i].id) > 0)
							{
								availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticGlass);
								break;
							}
							availableGlasses.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
					if (availableGlasses.Count == 0)
					{
						availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticGlass);
					}
					// Pencils follow the same rules; note that the enum value is CosmeticPen while
					// the cosmetic type is Pencil.
					List<CosmeticPencil> availablePencils = new List<CosmeticPencil>(Cosmetics.allPencils);
					for (int i = 0; i < availablePencils.Count; )
					{
						int minPrice = RemoteVars.Get<int>("ads", "free_prize_pencil_min_price");
						if (Cosmetics.HasItem(Cosmetics.Type.Pencil, availablePencils[i].id)
							|| availablePencils[i].GetPrice() < minPrice
							|| availablePencils[i].isLimited)
						{
							if (Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Pencil, availablePencils[i].id) > 0)
							{
								availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticPen);
								break;
							}
							availablePencils.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
					if (availablePencils.Count == 0)
					{
						availableFreePrizeTypes.Remove(AppController.FreePrizeType.CosmeticPen);
					}
					// With every cosmetic category excluded, the gacha button is the fallback.
					if (availableFreePrizeTypes.Count == 0)
					{
						buttonFreePrize = this.buttonGacha;
						SecurePrefs.AddLong("tracker_spinwheel_icon", 1);
					}
					else
					{
						// Keeps the requested category if it survived, else picks uniformly among
						// the rest. Example: glass removed with water and pen left, so Range(0, 2)
						// picks one of those two.
						AppController.FreePrizeType type = freePrizeType;
						if (!availableFreePrizeTypes.Contains(type))
						{
							type = availableFreePrizeTypes[UnityEngine.Random.Range(0, availableFreePrizeTypes.Count)];
						}
						// Each case picks a random eligible item, stores its type and id for
						// GetFreePrize, fills in the button art and price, and bumps that
						// category's icon counter.
						switch (type)
						{
							case AppController.FreePrizeType.CosmeticWater:
								{
									buttonFreePrize = this.buttonFreeWater;
									CosmeticWater water = availableWaters[UnityEngine.Random.Range(0, availableWaters.Count)];
									this.freePrizeType = Cosmetics.Type.Water;
									this.freePrizeId = water.id;
									this.buttonFreeWaterImage.color = water.color;
									this.buttonFreeWaterPriceText.text = water.GetPrice().ToString();
									SecurePrefs.AddLong("tracker_water_prize_icon", 1);
									break;
								}
							case AppController.FreePrizeType.CosmeticGlass:
								{
									buttonFreePrize = this.buttonFreeGlass;
									CosmeticGlass glass = availableGlasses[UnityEngine.Random.Range(0, availableGlasses.Count)];
									this.freePrizeType = Cosmetics.Type.Glass;
									this.freePrizeId = glass.id;
									this.buttonFreeGlassImage.sprite = glass.LoadGlassSprite();
									this.buttonFreeGlassImage.color = glass.color;
									this.buttonFreeGlassFace.sprite = glass.LoadFaceHappySprite();
									this.buttonFreeGlassPriceText.text = glass.GetPrice().ToString();
									SecurePrefs.AddLong("tracker_glass_prize_icon", 1);
									break;
								}
							case AppController.FreePrizeType.CosmeticPen:
								{
									buttonFreePrize = this.buttonFreePencil;
									CosmeticPencil pencil = availablePencils[UnityEngine.Random.Range(0, availablePencils.Count)];
									this.freePrizeType = Cosmetics.Type.Pencil;
									this.freePrizeId = pencil.id;
									this.buttonFreePencilImage.sprite = pencil.LoadSprite();
									this.buttonFreePencilPriceText.text = pencil.GetPrice().ToString();
									SecurePrefs.AddLong("tracker_pencil_prize_icon", 1);
									break;
								}
							default:
								{
									buttonFreePrize = this.buttonGacha;
									SecurePrefs.AddLong("tracker_spinwheel_icon", 1);
									break;
								}
						}
					}
				}
			}
			// Only the chosen prize button is switched on or off here. Every element to be
			// revealed starts at scale or alpha zero and grows in later.
			buttonFreePrize.gameObject.SetActive(showFreePrize);
			buttonRateUs.gameObject.SetActive(showRateUs);
			buttonFreePrize.transform.localScale = Vector3.zero;
			buttonRateUs.transform.localScale = Vector3.zero;
			buttonNextLevel.transform.localScale = Vector3.zero;
			for (int i = 0; i < animatedTransforms.Length; i++)
			{
				animatedTransforms[i].transform.localScale = Vector3.zero;
			}
			for (int i = 0; i < this.stars.Length; i++)
			{
				this.stars[i].alpha = 0f;
			}
			this.ribbonCompleted.alpha = 0f;
			// After a short pause the star count is read again from the level flow, so the reveal
			// shows this run's stars rather than the stored best, or 3 if the extra star was
			// watched.
			yield return Wait.For(0.3f);
			starReceived = LevelController.Instance.Flow.GetStarReceived();
			if (isWatchedCompleteStars)
			{
				starReceived = 3;
			}
			// Each star shrinks from 2x to 1x over 0.3 seconds, then lights the confetti with the
			// same index and fires haptics, with 0.2 seconds between stars. stars, starEffects and
			// confetti need at least starReceived entries each.
			for (int i = 0; i < starReceived; i++)
			{
				int index = i;
				this.stars[i].transform.localScale = Vector2.one * 2f;
				this.stars[i].alpha = 1f;
				this.stars[i].transform.DOScale(1, 0.3f).OnComplete(
					() =>
					{
						confetti[index].SetActive(true);
						HcgController.Instance.TriggerTaptic(2f);
					});
				this.starEffects[i].SetActive(true);
				AudioManager.Instance.Play(this.soundStar);
				yield return Wait.For(0.2f);
			}
			// The ribbon scales from 3x back to its original scale and then lights the last
			// confetti entry.
			float prevScale = this.ribbonCompleted.transform.localScale.x;
			this.ribbonCompleted.transform.localScale = Vector2.one * 3f;
			this.ribbonCompleted.transform.DOScale(prevScale, 0.3f)
				.SetEase(Ease.InQuad).OnComplete(() =>
					{
						confetti[confetti.Length - 1].SetActive(true);
						HcgController.Instance.TriggerTaptic(2f);
					}
				);
			this.ribbonCompleted.DOFade(1f, 0.2f);
			yield return Wait.For(0.1f);
			AudioManager.Instance.Play(this.soundComplete);
			yield return Wait.For(0.9f);
			// The prize button pops in, then wiggles every 1.2 seconds or so indefinitely
			// (SetLoops -1). In the tutorial, 0.5 seconds after the pop, input returns and the
			// overlay fades to 90% black.
			if (buttonFreePrize.gameObject.activeSelf)
			{
				buttonFreePrize.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
					{
						Sequence sequence = DOTween.Sequence();
						sequence.AppendInterval(1f);
						sequence.Append(buttonFreePrize.transform.DOPunchRotation(Vector3.forward * -10f, 0.1f, 10, 1f));
						sequence.Append(buttonFreePrize.transform.DOPunchRotation(Vector3.forward * 10f, 0.1f, 10, 1f));
						sequence.SetLoops(-1);
						sequence.Play();
						if (isTutorialGacha)
						{
							Sequence sequence2 = DOTween.Sequence();
							sequence2.AppendInterval(0.5f);
							sequence2.Play().OnComplete(
								() =>
								{
									HcgController.Instance.EnableInput();
									this.tutorialGacha.gameObject.SetActive(true);
									Image img = this.tutorialGacha.GetComponent<Image>();
									img.color = new Color(0, 0, 0, 0);
									img.DOColor(new Color(0, 0, 0, 0.9f), 0.3f);
								}
							);
						}
					}
				);
				yield return Wait.For(1f);
			}
			else if (showRateUs)
			{
				buttonRateUs.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
					{
						Sequence sequence = DOTween.Sequence();
						sequence.AppendInterval(1f);
						sequence.Append(buttonRateUs.transform.DOPunchRotation(Vector3.forward * -10f, 0.1f, 10, 1f));
						sequence.Append(buttonRateUs.transform.DOPunchRotation(Vector3.forward * 10f, 0.1f, 10, 1f));
						sequence.SetLoops(-1);
						sequence.Play();
					}
				);
				yield return Wait.For(1f);
			}
			// The next-level button pops in, then UpdateRemoveAdsUI fixes the cross-promo
			// visibility before the remaining elements animate.
			buttonNextLevel.DOScale(1, 0.3f).SetEase(Ease.OutBack);
			yield return Wait.For(0.1f);
			UpdateRemoveAdsUI();
			// The cross-promo panel snaps to full scale instead of tweening. The other active
			// transforms pop in 0.1 seconds apart, and inactive ones are skipped with no delay.
			for (int i = 0; i < animatedTransforms.Length; i++)
			{
				if (animatedTransforms[i].gameObject == this.panelCrossPromo.gameObject)
				{
					animatedTransforms[i].transform.localScale = Vector3.one;
					yield return Wait.For(0.1f);
					continue;
				}
				if (animatedTransforms[i].gameObject.activeSelf)
				{
					animatedTransforms[i].DOScale(1, 0.3f).SetEase(Ease.OutBack);
					yield return Wait.For(0.1f);
				}
			}
		}

		/// <summary>
		/// Updates the remove ads user interface.
		/// </summary>
		public void UpdateRemoveAdsUI()
		{
			// Only acts while the result panel is visible. It runs every frame from Update and
			// once during the reveal.
			if (!panelResult.gameObject.activeSelf)
			{
				return;
			}
			// With ads removed, cross promo is hidden, the buttons sit at x=0 and the grid
			// constraint count is 10.
			if (HcgController.Instance.HasRemoveAds)
			{
				this.panelCrossPromo.gameObject.SetActive(false);
				this.panelButtons.anchoredPosition = new Vector2(0, this.panelButtons.anchoredPosition.y);
				this.panelButtonsGrid.constraintCount = 10;
			}
			else
			{
				// Cross promo hides while a fade runs, more than two scenes are loaded, or the
				// gacha tutorial shows. It returns only when all three have cleared with exactly
				// two scenes loaded; otherwise its state is kept.
				if (this.panelCrossPromo.gameObject.activeSelf
					&& (PanelFade.Instance.isFading || SceneManager.sceneCount > 2 || this.tutorialGacha.gameObject.activeSelf))
				{
					this.panelCrossPromo.gameObject.SetActive(false);
				}
				else if ((!this.panelCrossPromo.gameObject.activeSelf) 
					&& (!PanelFade.Instance.isFading && SceneManager.sceneCount == 2 && !this.tutorialGacha.gameObject.activeSelf))
				{
					this.panelCrossPromo.gameObject.SetActive(true);
				}
				// Without remove-ads, the buttons are offset to x=271 with a grid constraint count
				// of 2.
				this.panelButtons.anchoredPosition = new Vector2(270 + 1, this.panelButtons.anchoredPosition.y);
				this.panelButtonsGrid.constraintCount = 2;
			}
		}

		/// <summary>
		/// Shows the hint.
		/// </summary>
		public void ShowHint()
		{
			// A second hint is refused with a popup, except in skip mode 2, where a hint acts as a
			// skip and can repeat.
			if (DrawController.Instance.IsHintShown && RemoteVars.Get<int>("skip", "mode") != 2)
			{
				MNPopup popup = new MNPopup(Localization.GetText("hint"), Localization.GetText("no_hint"));
				popup.AddAction(Localization.GetText("ok"), () =>
					{
					});
				popup.Show();
				return;
			}
			// Payment order: free level, then inventory, then coins (hint mode 0), else a rewarded
			// ad. Too few coins opens the shop and shows no hint. Only coin purchases pass a
			// nonzero price, and it is logged.
			if (LevelController.Instance.Metadata != null)
			{
				if (freeHint)
				{
					ShowHintInternal(0);
					return;
				}
				if (AppController.Instance.Hints > 0L)
				{
					AppController.Instance.AddHints(-1L, "main");
					ShowHintInternal(0);
				}
				else if (RemoteVars.Get<int>("hint", "mode") == 0)
				{
					int price = RemoteVars.Get<int>("hint", "price");
					if (AppController.Instance.Coins >= price)
					{
						AppController.Instance.AddCoins(-price, "hint");
						ShowHintInternal(price);
					}
					else
					{
						AppController.Instance.OpenShop();
					}
				}
				else
				{
					SecurePrefs.AddLong("tracker_hint_push", 1);
					AppController.Instance.ShowRewardedAd(delegate ()
					{
						ShowHintInternal(0);
						SecurePrefs.AddLong("tracker_hint_watch", 1);
					}, "game");
				}
			}
			else
			{
				// Without level metadata, no hint is possible, so a generic error popup is shown.
				MNPopup popup = new MNPopup(Localization.GetText("error"), Localization.GetText("unknown_error"));
				popup.AddAction(Localization.GetText("ok"), () =>
					{
					});
				popup.Show();
			}
		}

		/// <summary>
		/// Shows the hint internal.
		/// </summary>
		/// <param name="price">Price.</param>
		private void ShowHintInternal(int price)
		{
			// The hint is logged before it acts. Skip mode 2 turns the hint into a 3-star skip;
			// otherwise it draws the hint and hides the hand.
			LogHintEvent(price);
			if (RemoteVars.Get<int>("skip", "mode") == 2)
			{
				SkipLevelInternal();
			}
			else
			{
				DrawController.Instance.Hint();
				tutorialHandHint.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Logs the hint event.
		/// </summary>
		/// <param name="price">Price.</param>
		private void LogHintEvent(int price)
		{
			Tracker.Instance.Log("player.useHint", Tracker.PayloadBasic(), AppController.PayloadHint(price));
		}

		/// <summary>
		/// Applies the stars to level.
		/// </summary>
		/// <param name="stars">Stars.</param>
		/// <param name="totalPlaytime">Total playtime.</param>
		public void ApplyStarsToLevel(int stars, float totalPlaytime)
		{
			// Records the completion, then moves the selected level on. At or past the last level
			// it selects the last one; otherwise it selects the next level only if its chapter is
			// unlocked, and leaves the selection unchanged if not.
			long currentLevel = GameController.Instance.CurrentLevel;
			AppController.Instance.CompleteLevel(currentLevel, stars, totalPlaytime);
			if (currentLevel >= AppController.Instance.LevelCount)
			{
				AppController.Instance.ChooseLevel(AppController.Instance.LevelCount);
			}
			else
			{
				int chapter = AppController.Instance.GetLevelChapter(currentLevel + 1);
				if (AppController.Instance.IsChapterUnlocked(chapter))
				{
					AppController.Instance.ChooseLevel(currentLevel + 1);
				}
			}
			HcgController.Instance.SaveProgress();
			// The total is shown out of three stars per level; example: 40 levels gives "/120".
			starsText.text = AppController.Instance.CurrentStars.ToString() + "/" + (AppController.Instance.LevelCount * 3);
			// Clearing retries here means the tutorial hand restarts its count for the next level.
			ResetRetryCounter();
		}

		/// <summary>
		/// Shows the tutorial challenges.
		/// </summary>
		/// <returns>The tutorial challenges.</returns>
		private IEnumerator ShowTutorialChallenges()
		{
			// Loads the challenges tutorial and polls until its controller registers, then hooks
			// its skip to NextLevel. hasShownTutorialChallenges is already true by then, so that
			// call moves on.
			SceneManager.LoadScene("TutorialChallenges", LoadSceneMode.Additive);
			while (SceneSingleton<TutorialChallengesController>.Instance == null)
			{
				yield return null;
			}
			SceneSingleton<TutorialChallengesController>.Instance.onSkip.AddListener(() =>
			{
				NextLevel();
			});
		}

		/// <summary>
		/// Nexts the level.
		/// </summary>
		public void NextLevel()
		{
			// A pending rate prompt takes over the first press of next, levels, home or retry.
			// ShowRateUs clears the flag, so a second press navigates.
			if (this.showRateUs)
			{
				this.ShowRateUs();
				return;
			}
			long currentLevel = GameController.Instance.CurrentLevel;
			// The challenges tutorial shows once, on the level just before the remote
			// "challenge_min_level"; example: min 10 shows it after level 9.
			if (currentLevel == RemoteVars.Get<int>("ui", "challenge_min_level") - 1 && !hasShownTutorialChallenges && AppController.Instance.IsChallengeEnabled)
			{
				StartCoroutine(ShowTutorialChallenges());
				SecurePrefs.SetBool("tutorial_challenges", true);
				hasShownTutorialChallenges = true;
				return;
			}
			// If the next chapter is locked, a popup gives the stars needed, and OK goes to level
			// select.
			int chapter = AppController.Instance.GetLevelChapter(currentLevel + 1);
			if (!AppController.Instance.IsChapterUnlocked(chapter))
			{
				MNPopup popup = new MNPopup(Localization.GetText("not_enough_stars"), Localization.GetText("collect_stars_to_unlock", new Dictionary<string, string>
					{
						{ "0", AppController.Instance.GetStarsNeededInChapter(chapter).ToString() }
					}));
				popup.AddAction(Localization.GetText("ok"), () =>
					{
						ChooseLevels();
					});
				popup.Show();
				return;
			}
			// The interstitial is requested before any scene change.
			if (currentLevel >= RemoteVars.Get<int>("interstitial", "min_level"))
			{
				AppController.Instance.ShowInterstitialAd();
			}
			// After the last level, that level stays selected and the player goes to the level
			// list.
			if (currentLevel >= AppController.Instance.LevelCount)
			{
				AppController.Instance.ChooseLevel(AppController.Instance.LevelCount);
				ChooseLevels();
				return;
			}
			// Input is off until the fade covers the screen. Game is then reloaded with the level
			// AppController currently has selected, which ApplyStarsToLevel set, and
			// showHintOnRetry is cleared.
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				AppController.Instance.ClearSpawnedObjects();
				GameController.showHintOnRetry = false;
				SceneManager.UnloadSceneAsync("Game");
				GameController.SetGameInfo("main", AppController.Instance.CurrentLevel);
				SceneManager.LoadScene("Game", LoadSceneMode.Additive);
			});
		}

		/// <summary>
		/// Chooses the levels.
		/// </summary>
		public void ChooseLevels()
		{
			// Same rate-prompt interception as NextLevel, before fading to the Levels scene.
			if (this.showRateUs)
			{
				this.ShowRateUs();
				return;
			}
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				AppController.Instance.ClearSpawnedObjects();
				SceneManager.UnloadSceneAsync("Game");
				SceneManager.LoadScene("Levels", LoadSceneMode.Additive);
			});
		}

		/// <summary>
		/// Shows the rate us.
		/// </summary>
		public void ShowRateUs()
		{
			AppController.Instance.ShowRateUs();
			// Clearing the flag lets the next navigation press go through.
			this.showRateUs = false;
		}

		/// <summary>
		/// Home this instance.
		/// </summary>
		public override void Home()
		{
			// The rate prompt also intercepts the home button once.
			if (this.showRateUs)
			{
				this.ShowRateUs();
				return;
			}
			base.Home();
		}

		/// <summary>
		/// Shop this instance.
		/// </summary>
		public void Shop()
		{
			AppController.Instance.OpenShop();
		}

		/// <summary>
		/// Cosmetic this instance.
		/// </summary>
		public void Cosmetic()
		{
			AppController.Instance.OpenCosmetic();
			// Counts presses of the collection button.
			SecurePrefs.AddLong("tracker_collection_push", 1);
		}

		/// <summary>
		/// Retry this instance.
		/// </summary>
		public override void Retry()
		{
			if (this.showRateUs)
			{
				this.ShowRateUs();
				return;
			}
			// Logs the retry with this run's playtime added to the stored total. retryCount rises
			// before base.Retry, so the next view's Initialize sees it.
			Tracker.Instance.Log("player.retryLevel", Tracker.PayloadBasic(),
				AppController.PayloadLevel(0, AppController.Instance.IncrementLevelPlaytime(GameController.Instance.CurrentGameClass,
					GameController.Instance.CurrentLevel, playtime)),
				AppController.PayloadRetryLevel());
			retryCount++;
			base.Retry();
		}

		/// <summary>
		/// Gets the free prize.
		/// </summary>
		public void GetFreePrize()
		{
			// The push counter follows the prize type stored by ResultCoroutine.
			switch (this.freePrizeType)
			{
				case Cosmetics.Type.Water:
					SecurePrefs.AddLong("tracker_water_prize_push", 1);
					break;
				case Cosmetics.Type.Glass:
					SecurePrefs.AddLong("tracker_glass_prize_push", 1);
					break;
				case Cosmetics.Type.Pencil:
					SecurePrefs.AddLong("tracker_pencil_prize_push", 1);
					break;
			}
			AppController.Instance.ShowRewardedAd(() =>
				{
					MNPopup popup = null;
					// The duration is at least 1 second. Hours use integer division, so under 3600
					// seconds shows 0; example: 86400 gives 24 and 1800 gives 0.
					int seconds = Mathf.Max(1, RemoteVars.Get<int>("ads", "free_prize_duration"));
					int hours = seconds / 3600;
					switch (this.freePrizeType)
					{
						case Cosmetics.Type.Water:
							popup = new MNPopup(Localization.GetText("reward"), Localization.GetText("free_prize_water", new Dictionary<string, string>
			                                      	{{"0", hours.ToString()}}));
							// The claimed prize button is hidden so it can't be pressed again.
							this.buttonFreeWater.gameObject.SetActive(false);
							SecurePrefs.AddLong("tracker_water_prize_watch", 1);
							break;
						case Cosmetics.Type.Glass:
							popup = new MNPopup(Localization.GetText("reward"), Localization.GetText("free_prize_glass", new Dictionary<string, string>
			                                      	{{"0", hours.ToString()}}));
							this.buttonFreeGlass.gameObject.SetActive(false);
							SecurePrefs.AddLong("tracker_glass_prize_watch", 1);
							break;
						case Cosmetics.Type.Pencil:
							popup = new MNPopup(Localization.GetText("reward"), Localization.GetText("free_prize_pencil", new Dictionary<string, string>
			                                      	{{"0", hours.ToString()}}));
							this.buttonFreePencil.gameObject.SetActive(false);
							SecurePrefs.AddLong("tracker_pencil_prize_watch", 1);
							break;
					}
					// The item is unlocked for the duration and equipped at once, then progress is
					// saved.
					Cosmetics.UnlockItem(this.freePrizeType, this.freePrizeId, seconds);
					Cosmetics.UseItem(this.freePrizeType, this.freePrizeId);
					HcgController.Instance.SaveProgress();
					popup.AddAction(Localization.GetText("ok"), () =>
						{
						});
					popup.Show();
				}, "result_free_prize");
		}

		/// <summary>
		/// Skips the level.
		/// </summary>
		public void SkipLevel()
		{
			// Skipping costs a rewarded ad; the push counter rises before the ad and the watch
			// counter after it.
			SecurePrefs.AddLong("tracker_skip_level_push", 1);
			AppController.Instance.ShowRewardedAd(() =>
				{
					SkipLevelInternal();
					SecurePrefs.AddLong("tracker_skip_level_watch", 1);
				}, "skip_level");
		}

		/// <summary>
		/// Skips the level internal.
		/// </summary>
		public void SkipLevelInternal()
		{
			// A skip records 3 stars with the accumulated playtime, then goes through NextLevel,
			// which may show a pending rate prompt instead.
			float totalPlaytime = AppController.Instance.IncrementLevelPlaytime("main", GameController.Instance.CurrentLevel, playtime);
			this.ApplyStarsToLevel(3, totalPlaytime);
			this.NextLevel();
		}

		/// <summary>
		/// Gachas the tutorial.
		/// </summary>
		public virtual void GachaTutorial()
		{
			// Starts a gacha and hides the tutorial overlay that ResultCoroutine showed.
			AppController.Instance.NewGacha();
			tutorialGacha.gameObject.SetActive(false);
			Tracker.Instance.Log("player.tutorial.freePrize", Tracker.PayloadBasic());
		}
	}
}
