/*
 * Drives the level-select screen through two panels: a chapter list built once in Start, and a
 * level grid rebuilt each time an unlocked chapter is opened. Star counts, unlock state and
 * previews all come from AppController, and chapter and level ranges are derived from
 * LevelsPerChapter. Panel swaps run inside a PanelFade callback. Going to the game or home unloads
 * the Levels scene after the fade. Escape steps back from levels to chapters, then from chapters
 * to home.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Five;
using Hcg;
using UnityEngine.SceneManagement;

namespace Water
{
	public class LevelsController : MonoBehaviour
	{
		#region UI
		[Header("UI")]
		public TextMeshProUGUI starText;

		[Header("Category")]
		public RectTransform panelCategory;
		public LevelsCategoryItem categoryPrefab;
		public ScrollRect categoryScrollRect;
		public RectTransform categoryContent;
		public RectTransform comingSoon;

		[Header("Levels")]
		public TextMeshProUGUI levelText;
		public TextMeshProUGUI levelStarText;
		public Slider levelCompletedBar;
		public TextMeshProUGUI levelCompletedText;
		public RectTransform panelLevels;
		public ScrollRect levelScrollRect;
		public RectTransform levelContent;
		public LevelsItem levelPrefab;

		List<LevelsItem> levelItems = new List<LevelsItem>();
		#endregion

		#region Unity Callback
		private void Start()
		{
			PanelFade.Hide();

			panelCategory.gameObject.SetActive(true);
			panelLevels.gameObject.SetActive(false);

			// Counted only to pick the initial scroll position in SnapChapter.
			int chapterUnlocked = 0;
			for (int i = 1; i <= AppController.Instance.ChapterCount; i++)
			{
				int totalStar = 0;
				// Chapters are 1-based, so with 20 levels per chapter, chapter 2 covers levels 21
				// to 40.
				int firstLevel = (i - 1) * AppController.LevelsPerChapter + 1;
				int lastLevel = i * AppController.LevelsPerChapter;
				for (int l = firstLevel; l <= lastLevel; l++)
					totalStar += AppController.Instance.GetLevelStars(l);

				bool unlocked = AppController.Instance.IsChapterUnlocked(i);
				LevelsCategoryItem item = Instantiate(categoryPrefab, this.categoryContent);
				item.gameObject.SetActive(true);
				// The star label shows the chapter's summed stars against a maximum of three per
				// level.
				item.SetContent(
					i, AppController.Instance.GetLevelPreview(firstLevel), $"{firstLevel}-{lastLevel}", $"{totalStar}/{3 * AppController.LevelsPerChapter}", firstLevel, unlocked);
				item.onClick += Item_onClick;

				if (unlocked)
					chapterUnlocked++;
			}

			levelText.text = $"1-{AppController.Instance.LevelCount}";
			starText.text = $"{AppController.Instance.CurrentStars}/{AppController.Instance.LevelCount * 3}";

			// Moved after the generated chapter items so it sits at the end of the list.
			comingSoon.SetAsLastSibling();

			StartCoroutine(SnapChapter(chapterUnlocked));
		}

		private void OnDestroy()
		{
			Resources.UnloadUnusedAssets();
		}

		private void Update()
		{
			// Escape on the chapter panel goes home; on the level panel it returns to chapters.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (panelCategory.gameObject.activeSelf)
					Home();
				else
					BackToChapter();
			}
		}
		#endregion

		#region Custom Method
		#region Level
		void ClearLevels()
		{
			// Each item leaves the list before its GameObject is destroyed, so the list is empty
			// for the next chapter.
			while (levelItems.Count > 0)
			{
				LevelsItem item = levelItems[0];
				levelItems.RemoveAt(0);
				Destroy(item.gameObject);
			}
		}

		void AddLevel(int level)
		{
			LevelsItem item = Instantiate(levelPrefab, this.levelContent);
			item.gameObject.SetActive(true);

			// The level must be set before SetStar, which also writes the level number into the
			// label.
			item.level = level;
			item.previewImage.texture = AppController.Instance.GetLevelPreview(level);
			item.SetStar(AppController.Instance.GetLevelStars(level));
			item.SetUnlocked(AppController.Instance.IsLevelUnlocked(level));
			item.onClick = (l) =>
			{
				AppController.Instance.ChooseLevel(l);
				// Input stays disabled during the fade and is re-enabled only once the fade
				// completes.
				HcgController.Instance.DisableInput();
				PanelFade.Show(() =>
				{
					HcgController.Instance.EnableInput();
					SceneManager.UnloadSceneAsync("Levels");

					// Game info is set before the Game scene is loaded additively.
					GameController.SetGameInfo("main", l);
					SceneManager.LoadScene("Game", LoadSceneMode.Additive);
				});
			};

			levelItems.Add(item);
		}
		#endregion

		public void Home()
		{
			SecurePrefs.AddLong("tracker_home_push");
			HcgController.Instance.DisableInput();
			PanelFade.Show(() =>
			{
				HcgController.Instance.EnableInput();
				SceneManager.UnloadSceneAsync("Levels");
				// Control returns to the main screen by re-running MainController's Start once the
				// Levels unload has begun.
				MainController.Instance.Start();
			});
		}

		public void BackToChapter()
		{
			PanelFade.Show(() =>
			{
				// The panels swap while the fade covers the screen, and then the fade is hidden.
				PanelFade.Hide();
				panelCategory.gameObject.SetActive(true);
				panelLevels.gameObject.SetActive(false);
				ClearLevels();
			});
		}

		public void Item_onClick(int chapter)
		{
			// A locked chapter only shows a popup with the stars still needed, and opens no
			// levels.
			if (!AppController.Instance.IsChapterUnlocked(chapter))
			{
				MNPopup popup = new MNPopup(
					"not_enough_stars".GetText(),
					"collect_stars_to_unlock".GetText(new Dictionary<string, string>() { { "0", AppController.Instance.GetStarsNeededInChapter(chapter).ToString() } }));
				popup.AddAction("ok".GetText(), () => { });
				popup.Show();
				return;
			}

			PanelFade.Show(() =>
			{
				PanelFade.Hide();
				panelCategory.gameObject.SetActive(false);
				panelLevels.gameObject.SetActive(true);
				ClearLevels();

				int firstLevel = (chapter - 1) * AppController.LevelsPerChapter + 1;
				int lastLevel = chapter * AppController.LevelsPerChapter;
				this.levelText.text = "level_title".GetText(new Dictionary<string, string>() { { "0", $"{firstLevel}-{lastLevel}" } }).ToUpper();

				int levelCompleted = 0;
				int totalStar = 0;
				// firstLevel advances on each pass, so it walks the chapter's levels and ends one
				// past lastLevel; the title above uses the values from before the loop.
				for (int i = 0; i < AppController.LevelsPerChapter; i++)
				{
					int star = AppController.Instance.GetLevelStars(firstLevel);
					if (star > 0)
						levelCompleted++;
					totalStar += star;

					AddLevel(firstLevel++);

					// Each pass starts a SnapLevel with the completed count reached so far.
					StartCoroutine(SnapLevel(levelCompleted));
				}

				this.levelStarText.text = $"{totalStar}/{3 * AppController.LevelsPerChapter}";
				// The bar's range is the number of levels, so it fills by completed levels, not by
				// stars.
				this.levelCompletedBar.maxValue = AppController.LevelsPerChapter;
				this.levelCompletedBar.value = levelCompleted;
				this.levelCompletedText.text = $"{levelCompleted}/{AppController.LevelsPerChapter}";

			});
		}

		IEnumerator SnapChapter(int chapterUnlocked)
		{
			// Waits one frame so the newly created items are laid out before the scroll position
			// is set.
			yield return null;

			// Example: with 5 chapters and 3 unlocked, 1 - 1.5/4 gives 0.625; with 1 unlocked the
			// value 1.125 is clamped to 1, the top.
			categoryScrollRect.verticalNormalizedPosition = Mathf.Clamp(
				1 - (chapterUnlocked - 1.5f) / (AppController.Instance.ChapterCount - 1), 0, 1);
		}

		IEnumerator SnapLevel(int levelCompleted)
		{
			yield return null;

			// Fewer than 4 completed levels keep the view at the top, 4 or 5 show the middle, and
			// 6 or more scroll to the bottom.
			if (levelCompleted < 4)
				levelScrollRect.verticalNormalizedPosition = 1f;
			else if (levelCompleted < 6)
				levelScrollRect.verticalNormalizedPosition = 0.5f;
			else
				levelScrollRect.verticalNormalizedPosition = 0f;
		}
		#endregion
	}
}
