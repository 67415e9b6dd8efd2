// The start: does the host's part (the device's values, the scenes, the frames) and then plays as a
// user would: home, the level list, a chapter, level 1, a line drawn, the glass full, the next
// level. It prints what each screen shows. An optional argument names the persistent data folder
// (kept); without it a fresh one is used and removed at the end.
using System;
using System.IO;
using System.Linq;
using Five;
using UnityEngine;
using Water;
using Water.Flows.Views;

namespace Example
{
	/// <summary>
	/// Plays one session as a user would and prints what each screen shows, so each step reads only
	/// what the step before it left on screen.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Scenes.Install comes before LoadMain because it registers the handler that fills Main as
		/// it loads. After each tap, Scenes.Settle lets any fade or scene load finish before the
		/// next screen is read.
		/// </summary>
		static int Main(string[] args)
		{
			// With no argument, a folder in the temp path named by the process id is used, so runs
			// at the same time do not share data. With an argument, its full path is used and
			// kept.
			bool fresh = args.Length == 0;
			string data = fresh ? Path.Combine(Path.GetTempPath(), "water-example-" + Environment.ProcessId) : Path.GetFullPath(args[0]);
			Host.Reset();
			Application.persistentDataPath = data;
			Application.systemLanguage = SystemLanguage.English;
			Debug.quiet = true;
			Scenes.Install();

			// LoadMain runs frames until Main is loaded, IAP is initialized and the subscription
			// state has left Update, so the start-up lines print settled values.
			Scenes.LoadMain();
			AppController app = AppController.Instance;
			Console.WriteLine("== Start-up ==");
			Console.WriteLine($"levels {app.LevelCount} in {app.ChapterCount} chapters, IAP items {Albeza.AlbezaController.Instance.iapItems.Length}, "
				+ $"player {SecurePrefs.GetString(AppController.PlayerClassPrefsKey)}, session {app.SessionOrder}, language {Localization.GetCurrentLanguageName()}");
			Console.WriteLine($"coins {app.Coins}, hints {app.Hints}, stars {app.CurrentStars}, subscription {app.CurrentSubscriptionInfoState} (subscribing: {app.IsSubscribing})");

			PrintHome();
			MainController.Instance.Play();
			Scenes.Settle();
			LevelsController levels = UnityEngine.Object.FindObjectOfType<LevelsController>();
			PrintChapters(levels);

			// FirstOrDefault gives null when no chapter is locked, and TapLocked then does
			// nothing. The null check on item is needed because Scenes parents comingSoon under
			// categoryContent, and it has no LevelsCategoryItem.
			TapLocked(levels.categoryContent.Cast<Transform>().Select(t => t.GetComponent<LevelsCategoryItem>())
				.FirstOrDefault(item => item != null && item.panelLocked.gameObject.activeSelf), item => item.OnClick());
			levels.categoryContent.GetChild(0).GetComponent<LevelsCategoryItem>().OnClick();
			Scenes.Settle();
			PrintLevels(levels);
			// Unlike the chapter filter, this one has no null check: every child of levelContent
			// is taken to carry a LevelsItem.
			TapLocked(levels.levelContent.Cast<Transform>().Select(t => t.GetComponent<LevelsItem>())
				.FirstOrDefault(item => item.panelLocked.gameObject.activeSelf), item => item.OnClick());

			levels.levelContent.GetChild(0).GetComponent<LevelsItem>().OnClick();
			Scenes.Settle();
			// View is read only after Settle, since GameController sets it in Start, once the Game
			// scene has loaded.
			MainFlowView view = (MainFlowView)GameController.Instance.View;
			PrintHud(view);

			Console.WriteLine("-- draws a line across the screen --");
			// Draw sends 11 pressed points one frame apart, then a release. Letting go of the line
			// is what starts the simulation.
			Scenes.Draw(new Vector3(240, 1100), new Vector3(840, 900));
			PrintHud(view);

			Console.WriteLine("-- the glass is full --");
			// The glass is filled directly, since no physics runs here. The wait ends when the
			// result panel is up and the next-level button is at full scale with no tween on it.
			LevelController.Instance.OnGlassFilled();
			Host.RunUntil(() => view.panelResult.gameObject.activeSelf && view.buttonNextLevel.localScale.x == 1f && !DG.Tweening.DOTween.IsTweening(view.buttonNextLevel));
			Scenes.Settle();
			PrintResult(view);

			view.NextLevel();
			Scenes.Settle();
			// The view is read again from GameController instead of reusing view, so the HUD
			// printed belongs to the level now loaded.
			PrintHud((MainFlowView)GameController.Instance.View);

			// Only the temporary folder is deleted, with its contents; a folder given by argument
			// is kept.
			if (fresh)
				Directory.Delete(data, true);
			return 0;
		}

		/// <summary>Taps a locked tile, prints the popup that opens and closes it.</summary>
		static void TapLocked<T>(T item, Action<T> tap) where T : Component
		{
			if (item == null)
				return;
			Console.WriteLine($"-- taps a locked {typeof(T).Name} --");
			tap(item);
			// The tap is expected to open a popup. MNPopup.Last is taken as that popup, and
			// pressing its localised "ok" closes it.
			MNPopup popup = MNPopup.Last;
			Console.WriteLine("popup " + popup);
			popup.Press(Localization.GetText("ok"));
		}

		static void PrintHome()
		{
			MainController home = MainController.Instance;
			Console.WriteLine("== Home ==");
			Console.WriteLine($"water {Cosmetics.GetUsedWater().id}, glass {Cosmetics.GetUsedGlass().id}, pencil {Cosmetics.GetUsedPencil().id}; "
				+ $"coins {PanelCoins.Instance.coinsText.text}, hints {PanelHints.Instance.hintsText.text}");
			// Only the promotions whose object is active are listed, so bought bundles, which
			// MainController hides, are left out.
			Console.WriteLine("promotions: " + string.Join(", ", new[] { home.promoBundle1, home.promoBundleStarter, home.promoBundleSuper, home.promoBundleSnow }
				.Where(p => p.gameObject.activeSelf).Select(p => p.name)));
		}

		static void PrintChapters(LevelsController levels)
		{
			Console.WriteLine($"== Level list: levels {levels.levelText.text}, stars {levels.starText.text} ==");
			foreach (Transform child in levels.categoryContent)
			{
				LevelsCategoryItem item = child.GetComponent<LevelsCategoryItem>();
				// Skips children without a tile, such as comingSoon.
				if (item != null)
					Console.WriteLine($"{item.chapterText.text}: levels {item.rangeText.text}, stars {item.starText.text}{(item.panelLocked.gameObject.activeSelf ? ", locked" : "")}");
			}
		}

		static void PrintLevels(LevelsController levels)
		{
			Console.WriteLine($"== {levels.levelText.text}: stars {levels.levelStarText.text}, completed {levels.levelCompletedText.text} ==");
			// A star counts when its sprite is starActive and not null; "v" marks a checked level.
			Console.WriteLine(string.Join("  ", levels.levelContent.Cast<Transform>().Select(t => t.GetComponent<LevelsItem>()).Select(item =>
				$"{item.levelText.text}:{item.starImages.Count(s => s.sprite == item.starActive && s.sprite != null)}*"
				+ (item.checkImage.gameObject.activeSelf ? "v" : "") + (item.panelLocked.gameObject.activeSelf ? "[locked]" : ""))));
		}

		static void PrintHud(MainFlowView view)
		{
			// The first active hint face is taken, in this order; with none active, face is null
			// and prints empty.
			string face = new[] { view.buttonHintFree, view.buttonHintInventory, view.buttonHintBuy, view.buttonHintVideo }
				.Where(b => b.gameObject.activeSelf).Select(b => b.name).FirstOrDefault();
			Console.WriteLine($"== Game: {view.levelText.text} ==");
			Console.WriteLine($"ink {view.inkText.text} ({view.ink.value:0.##}/{view.ink.maxValue}), ink stars {view.inkStars.Count(s => s.gameObject.activeSelf)}, "
				+ $"hints {view.hintQuantityText.text}, hint button {face} (price {view.buttonHintPriceText.text})");
		}

		static void PrintResult(MainFlowView view)
		{
			Console.WriteLine($"== Result: {view.resultLevelText.text} ==");
			// A star counts only at full alpha. The prize list names every reward button left
			// active.
			Console.WriteLine($"stars {view.stars.Count(s => s.alpha == 1f)}, total {view.starsText.text}, prize: "
				+ string.Join(", ", new[] { view.buttonGacha, view.buttonGachaBall, view.buttonFreeWater, view.buttonFreeGlass, view.buttonFreePencil, view.buttonRateUs }
				.Where(b => b.gameObject.activeSelf).Select(b => b.name)));
			// For level 1, the file is DefaultThumbnailPrefix + "1.png" in the data folder; its
			// size is printed, or "missing".
			string thumbnail = Path.Combine(Application.persistentDataPath, AppController.DefaultThumbnailPrefix + GameController.Instance.CurrentLevel + ".png");
			Console.WriteLine($"thumbnail {Path.GetFileName(thumbnail)} {(File.Exists(thumbnail) ? new FileInfo(thumbnail).Length + " bytes" : "missing")}; "
				+ $"next level chosen: {AppController.Instance.CurrentLevel}");
		}
	}
}
