/*
 * Checks AppController's saved progress directly, without scenes: best stars per level and the
 * star total, which levels and chapters unlock, playtime counters, level file variants chosen by a
 * remote postfix, and challenge completion. LevelInk reads a level asset's ink amount to tell
 * which file was loaded.
 */
using Five;
using Xunit;

namespace Water.Tests
{
	public class ProgressTests
	{
		[Fact]
		public void CompletingLevelsKeepsBestStarsAndOpensLevelsAndChapters()
		{
			Game.Start();
			AppController app = AppController.Instance;
			Assert.Equal(1, app.CurrentLevel);
			Assert.True(app.IsLevelUnlocked(1));
			Assert.False(app.IsLevelUnlocked(2));

			// Only the best result counts: 2 then 1 keeps 2, and a later 3 raises the total by
			// one, to 3.
			app.CompleteLevel(1, 2, 30f);
			app.CompleteLevel(1, 1, 10f);
			Assert.Equal(2, app.GetLevelStars(1));
			Assert.Equal(2, app.CurrentStars);
			app.CompleteLevel(1, 3, 5f);
			Assert.Equal(3, app.CurrentStars);
			// Completing level 1 opens level 2 only.
			Assert.True(app.IsLevelUnlocked(2));
			Assert.False(app.IsLevelUnlocked(3));

			// Chapter 2 needs 24 stars, reached with 3 stars on each of levels 1 to 8.
			Assert.Equal(24, app.GetStarsNeededInChapter(2));
			Assert.False(app.IsChapterUnlocked(2));
			for (int level = 2; level <= 8; level++)
			{
				app.CompleteLevel(level, 3, 1f);
			}
			Assert.Equal(24, app.CurrentStars);
			Assert.True(app.IsChapterUnlocked(2));
			Assert.False(app.IsChapterUnlocked(3));

			app.ChooseLevel(9);
			Assert.Equal(9, app.CurrentLevel);
			// IncrementLevelPlaytime returns the new total: 4.5 then 1.5 makes 6, and after a
			// reset, adding 0 gives 0.
			Assert.Equal(4.5f, app.IncrementLevelPlaytime("main", 4, 4.5f));
			Assert.Equal(6f, app.IncrementLevelPlaytime("main", 4, 1.5f));
			app.ResetLevelPlaytime("main", 4);
			Assert.Equal(0f, app.IncrementLevelPlaytime("main", 4, 0f));
		}

		[Fact]
		public void AChaptersFirstLevelOpensWithTheChapterAndAGapCountsFromTheHighestStarredLevel()
		{
			Game.Start();
			AppController app = AppController.Instance;
			// 24 stars open chapter 2 and, with it, level 11 alone.
			SecurePrefs.SetLong("star", 24);
			Assert.True(app.IsLevelUnlocked(11));
			Assert.False(app.IsLevelUnlocked(12));
			Assert.False(app.IsLevelUnlocked(21));

			// Across a gap, the unlock counts from the highest starred level: after levels 12 and
			// 15, level 16 is open but 17 is not.
			app.CompleteLevel(12, 1, 1f);
			app.CompleteLevel(15, 1, 1f);
			Assert.True(app.IsLevelUnlocked(13));
			Assert.True(app.IsLevelUnlocked(16));
			Assert.False(app.IsLevelUnlocked(17));
			// Chapters hold ten levels each: level 20 is in chapter 2 and level 21 in chapter 3.
			Assert.Equal(2, app.GetLevelChapter(20));
			Assert.Equal(3, app.GetLevelChapter(21));
		}

		[Fact]
		public void ALevelVariantIsLoadedWhenItExistsElseThePlainLevel()
		{
			Game.Start();
			AppController app = AppController.Instance;
			Assert.Equal(18, LevelInk(app.LoadLevel("main", 2)));

			RemoteVars.Add("game", "level_postfix", "_b");
			// With postfix _b, level 2 has a variant with other ink, level 3 falls back to its
			// plain file, and a level past the last gives null.
			Assert.Equal(30, LevelInk(app.LoadLevel("main", 2)));
			Assert.Equal(21, LevelInk(app.LoadLevel("main", 3)));
			Assert.Null(app.LoadLevel("main", 31));
		}

		[Fact]
		public void AChallengeIsCompletedAtItsLastLevelAndAddsNoStars()
		{
			Game.Start();
			AppController app = AppController.Instance;
			app.CompleteLevel("flip", 9, 3, 1f);
			Assert.False(app.IsChallengeCompleted("flip"));
			Assert.Equal(3, app.GetLevelStars("flip", 9));

			// Level 10 completes the challenge; challenge stars stay out of the main total.
			app.CompleteLevel("flip", 10, 1, 1f);
			Assert.True(app.IsChallengeCompleted("flip"));
			Assert.False(app.IsChallengeCompleted("precise"));
			Assert.Equal(0, app.CurrentStars);
			Assert.Equal(1, app.GetLevelCurrent("flip"));
		}

		static int LevelInk(UnityEngine.TextAsset level)
		{
			// The asset's text is parsed as LevelMetadata JSON with JsonUtility.
			return UnityEngine.JsonUtility.FromJson<LevelController.LevelMetadata>(level.text).data.ink;
		}
	}
}
