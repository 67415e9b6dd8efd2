/*
 * Exercises the level list opened from home. OpenLevelList reaches it through MainController.Play,
 * and Chapters and Levels collect the chapter and level tiles from their content transforms in
 * child order. The facts check chapter and level texts, stars and locks from seeded progress,
 * popups for locked entries, Escape and back navigation, and the loading and freeing of level
 * thumbnails.
 */
using System.IO;
using System.Linq;
using Example;
using Five;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Water.Tests
{
	public class LevelsTests
	{
		static LevelsController OpenLevelList()
		{
			MainController.Instance.Play();
			Scenes.Settle();
			return Object.FindObjectOfType<LevelsController>();
		}

		static LevelsCategoryItem[] Chapters(LevelsController levels)
		{
			// Children without a LevelsCategoryItem are skipped, such as the coming-soon entry
			// kept as the last child.
			return levels.categoryContent.Cast<Transform>().Select(t => t.GetComponent<LevelsCategoryItem>()).Where(i => i != null).ToArray();
		}

		static LevelsItem[] Levels(LevelsController levels)
		{
			// There is no filter here: every level-content child is expected to carry a
			// LevelsItem, else the array holds a null.
			return levels.levelContent.Cast<Transform>().Select(t => t.GetComponent<LevelsItem>()).ToArray();
		}

		[Fact]
		public void TheLevelListShowsChaptersThenTenLevelsAndOpensALevel()
		{
			// The seed gives 25 stars in all. Levels 1 to 8 with 3 each make chapter 1's 24/30,
			// and level 11 with 1 star makes chapter 2's 1/30.
			Game.Start(seed: () =>
			{
				SecurePrefs.SetLong("star", 25);
				for (int level = 1; level <= 8; level++)
				{
					SecurePrefs.SetInt("legacy_level_" + level, 3);
				}
				SecurePrefs.SetInt("legacy_level_11", 1);
			});
			LevelsController levels = OpenLevelList();
			Assert.Equal("1-30", levels.levelText.text);
			Assert.Equal("25/90", levels.starText.text);
			LevelsCategoryItem[] chapters = Chapters(levels);
			Assert.Equal(new[] { "1-10", "11-20", "21-30" }, chapters.Select(c => c.rangeText.text));
			Assert.Equal(new[] { "24/30", "1/30", "0/30" }, chapters.Select(c => c.starText.text));
			// 25 stars reach chapter 2's threshold but not chapter 3's.
			Assert.Equal(new[] { false, false, true }, chapters.Select(c => c.panelLocked.gameObject.activeSelf));
			Assert.Same(levels.comingSoon.transform, levels.categoryContent.GetChild(levels.categoryContent.childCount - 1));

			// Opening a chapter hides the chapter panel and fills the level content with its ten
			// levels.
			chapters[1].OnClick();
			Scenes.Settle();
			Assert.False(levels.panelCategory.gameObject.activeSelf);
			Assert.Equal("LEVEL 11-20", levels.levelText.text);
			Assert.Equal("1/30", levels.levelStarText.text);
			Assert.Equal("1/10", levels.levelCompletedText.text);
			// The bar value is 1 for one completed level out of ten.
			Assert.Equal(1, levels.levelCompletedBar.value);
			LevelsItem[] items = Levels(levels);
			Assert.Equal(Enumerable.Range(11, 10).Select(l => l.ToString()), items.Select(i => i.levelText.text));
			// Level 11's single star shows as the first active sprite only.
			Assert.Equal(new[] { true, false, false }, items[0].starImages.Select(s => s.sprite == items[0].starActive));
			Assert.True(items[0].checkImage.gameObject.activeSelf);
			Assert.False(items[1].checkImage.gameObject.activeSelf);
			// Level 12 follows the highest starred level and is open; level 13 is locked.
			Assert.Equal(new[] { false, false, true }, items.Take(3).Select(i => i.panelLocked.gameObject.activeSelf));

			// Clicking open level 12 unloads the list and sets the level on both GameController
			// and AppController, in the main game class.
			items[1].OnClick();
			Scenes.Settle();
			Assert.False(SceneManager.GetSceneByName("Levels").isLoaded);
			Assert.Equal(12, GameController.Instance.CurrentLevel);
			Assert.Equal("main", GameController.Instance.CurrentGameClass);
			Assert.Equal(12, AppController.Instance.CurrentLevel);
		}

		[Fact]
		public void LockedChaptersAndLevelsOnlyShowAPopup()
		{
			Game.Start();
			LevelsController levels = OpenLevelList();
			Chapters(levels)[2].OnClick();
			Scenes.Settle();
			// With no stars, clicking chapter 3 only shows the popup and leaves the chapter panel
			// open.
			Assert.Equal("Not enough stars", MNPopup.Last.title);
			Assert.Equal("Collect 48 stars to unlock this chapter.", MNPopup.Last.message);
			Assert.True(levels.panelCategory.gameObject.activeSelf);

			Chapters(levels)[0].OnClick();
			Scenes.Settle();
			// Level 2 is locked before level 1 is completed: the popup shows, and the current
			// level and scene stay.
			Levels(levels)[1].OnClick();
			Scenes.Settle();
			Assert.Equal("Locked", MNPopup.Last.title);
			Assert.Equal(1, AppController.Instance.CurrentLevel);
			Assert.True(SceneManager.GetSceneByName("Levels").isLoaded);
		}

		[Fact]
		public void BackAndEscapeGoFromLevelsToChaptersToHome()
		{
			Game.Start();
			LevelsController levels = OpenLevelList();
			Chapters(levels)[0].OnClick();
			Scenes.Settle();
			// The first Escape goes from levels back to chapters and empties the level content.
			Input.ReleaseKey(KeyCode.Escape);
			Scenes.Settle();
			Assert.True(levels.panelCategory.gameObject.activeSelf);
			Assert.Empty(Levels(levels));

			// The second Escape leaves the list for home and counts one home push.
			Input.ReleaseKey(KeyCode.Escape);
			Scenes.Settle();
			Assert.False(SceneManager.GetSceneByName("Levels").isLoaded);
			Assert.True(MainController.Instance.panelHome.gameObject.activeSelf);
			Assert.Equal(1, SecurePrefs.GetLong(AppController.TkHomePush));
		}

		[Fact]
		public void ALevelsOwnThumbnailIsShownAndFreedWithItsTile()
		{
			Game.Start();
			Texture2D thumbnail = new Texture2D(3, 2);
			// A 3×2 PNG named for level 1 is written to the persistent data folder before the list
			// opens.
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "thumbs_1.png"), thumbnail.EncodeToPNG());
			LevelsController levels = OpenLevelList();
			Chapters(levels)[0].OnClick();
			Scenes.Settle();
			Texture preview = Levels(levels)[0].previewImage.texture;
			Assert.Equal(3, preview.width);
			// Level 2 has no file, so its preview stays empty.
			Assert.Null(Levels(levels)[1].previewImage.texture);

			levels.BackToChapter();
			Scenes.Settle();
			// Unity's == reports a destroyed object as null even though the reference remains.
			// This checks that leaving the chapter destroyed the texture, which Assert.Null would
			// not see.
			Assert.True(preview == null);
		}
	}
}
