// The host's part of the game: scene files are not written, so this fills each scene when it loads,
// as its scene file would, and registers the prefabs the game loads from Resources. It also does
// what a user does: waits for the screen to settle and drags a finger.
using System.Linq;
using Albeza;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Water;
using Water.Flows.Views;
using Water.Items;

namespace Example
{
	public static class Scenes
	{
		/// <summary>Call once after Host.Reset, before the Main scene loads.</summary>
		public static void Install()
		{
			MainFlowView view = Host.Build<MainFlowView>("MainFlowView", true,
				("inkStars", 3), ("stars", 3), ("starEffects", 3), ("confetti", 4), ("animatedTransforms", 2));
			view.tutorialGacha.gameObject.AddComponent<Image>();
			foreach (Component face in new Component[] { view.buttonHintFree, view.buttonHintInventory, view.buttonHintBuy, view.buttonHintVideo, view.buttonHintWatchAds })
				face.transform.SetParent(view.buttonHint.transform);
			foreach (Component part in new Component[] { view.panelHintButtonHint, view.panelHintPrice, view.panelHintQuantity })
				part.transform.SetParent(view.panelHintAndSkip);
			foreach (Component hidden in new Component[] { view.tutorialGacha, view.buttonGacha, view.buttonGachaBall, view.buttonFreeWater, view.buttonFreeGlass, view.buttonFreePencil, view.buttonRateUs })
				hidden.gameObject.SetActive(false);
			foreach (GameObject effect in view.starEffects.Concat(view.confetti))
				effect.SetActive(false);
			Resources.Register(AppController.ResourcesViewsPath + "main", view);
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		/// <summary>Loads the Main scene and runs frames until the start-up is done.</summary>
		public static void LoadMain()
		{
			SceneManager.LoadScene("Main");
			Host.RunUntil(() => SceneManager.GetSceneByName("Main").isLoaded && IAPManager.Instance.IsInitialized
				&& AppController.Instance.CurrentSubscriptionInfoState != AppController.SubscriptionInfoState.Update);
			Settle();
		}

		/// <summary>Runs frames until no fade or scene load is under way.</summary>
		public static void Settle()
		{
			Host.Frames(2);
			Host.RunUntil(() => !PanelFade.Instance.isFading);
			Host.Frames(2);
		}

		/// <summary>A user's drag from one screen point to another, in steps of a frame.</summary>
		public static void Draw(Vector3 from, Vector3 to)
		{
			for (int i = 0; i <= 10; i++)
			{
				Input.SetMouse(true, from + (to - from) * (i / 10f));
				Host.Frame();
			}
			Input.SetMouse(false, to);
			Host.Frame();
		}

		static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			switch (scene.name)
			{
				case "Main":
					// The framework first: its start-up runs before the game's Start.
					AlbezaController albeza = Host.Build<AlbezaController>();
					AppController app = Host.Build<AppController>();
					albeza.onSecurePrefsInitialized.AddListener(app.OnSecurePrefsInitialized);
					albeza.onInAppPurchaseInitialized.AddListener(app.OnInAppPurchaseInitialized);
					Host.Build<IAPManager>();
					Host.Build<Albeza.Tracker>();
					Host.Build<PanelFade>();
					Host.Build<CurrencyEffectController>();
					Host.Build<MainController>();
					Host.Build<PanelCoins>();
					Host.Build<PanelHints>();
					break;
				case "Levels":
					LevelsController levels = Host.Build<LevelsController>(null, false, ("starImages", 3));
					levels.comingSoon.SetParent(levels.categoryContent);
					levels.levelPrefab.starActive = new Sprite { name = "star_active" };
					levels.levelPrefab.starInactive = new Sprite { name = "star_inactive" };
					break;
				case "Game":
					Host.Build<CameraEx>("Main Camera");
					Host.Build<LineCamera>().targetCamera.targetTexture = new RenderTexture(512, 512, 0);
					Host.Build<Spawner>();
					Host.Build<WaterCamera>();
					Host.Build<ThumbnailCapturer>();
					Host.Build<LevelController>();
					Host.Build<DrawController>();
					Host.Build<Pipe>().transform.position = new Vector3(0, 4, 0);
					Host.Build<GameController>();
					break;
				case "CompleteStars":
					Host.Build<CompleteStarsController>();
					break;
				case "PreviewAnswer":
					Host.Build<PreviewAnswerController>();
					break;
				case "NotEnoughCoins":
					Host.Build<NotEnoughCoinsController>();
					break;
				case "TutorialChallenges":
					Host.Build<TutorialChallengesController>();
					break;
				case "TutorialStars":
					Host.Build<TutorialStarsController>();
					break;
			}
		}
	}
}
