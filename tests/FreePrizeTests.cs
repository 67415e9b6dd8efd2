/*
 * Exercises AppController's free prize cycle as kept in SecurePrefs: a comma-separated list of
 * FreePrizeType numbers plus a separate index key. Each GetCurrentFreePrizeType call returns the
 * entry at the index and advances it. Tests seed the cycle before start-up to steer the results.
 * They also check mode 1, unparsable entries and players saved before the cycle.
 */
using System.Linq;
using Five;
using Xunit;
using static Water.AppController;

namespace Water.Tests
{
	public class FreePrizeTests
	{
		[Fact]
		public void ThePrizesFollowAStoredShuffledCycleOfEighteenThatWraps()
		{
			Game.Start();
			// Eighteen calls walk a newly made cycle once.
			FreePrizeType[] first = Enumerable.Range(0, 18).Select(_ => AppController.Instance.GetCurrentFreePrizeType()).ToArray();
			string cycle = SecurePrefs.GetString(FreePrizeCyclePrefsKey);
			// The stored cycle holds the returned types as their enum numbers, in call order.
			Assert.Equal(first.Select(t => ((int)t).ToString()), cycle.Split(','));
			// Shuffled: the same types as freePrizeCycleTemplate, with only the order differing.
			Assert.Equal(freePrizeCycleTemplate.OrderBy(t => t), first.OrderBy(t => t));
			// After 18 calls the index reads 18, not 0. The wrap happens on the next call, which
			// returns entry 0, sets the index to 1 and keeps the cycle.
			Assert.Equal(18, SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey));

			Assert.Equal(first[0], AppController.Instance.GetCurrentFreePrizeType());
			Assert.Equal(1, SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey));
			Assert.Equal(cycle, SecurePrefs.GetString(FreePrizeCyclePrefsKey));
		}

		[Fact]
		public void ModeOneLeavesTheCycleAndABadEntryCountsAsGacha()
		{
			Game.Start(seed: () => SecurePrefs.SetString(FreePrizeCyclePrefsKey, "x,3"));
			RemoteVars.Add("ads", "free_prize_mode", 1);
			AppController.Instance.GetCurrentFreePrizeType();
			// With free_prize_mode 1 the call leaves the cycle alone: the index stays 0.
			Assert.Equal(0, SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey));

			RemoteVars.Add("ads", "free_prize_mode", 0);
			// Back in mode 0, the entry x does not parse and counts as Gacha, 3 gives
			// CosmeticGlass, and the third call wraps to x again.
			Assert.Equal(FreePrizeType.Gacha, AppController.Instance.GetCurrentFreePrizeType());
			Assert.Equal(FreePrizeType.CosmeticGlass, AppController.Instance.GetCurrentFreePrizeType());
			Assert.Equal(FreePrizeType.Gacha, AppController.Instance.GetCurrentFreePrizeType());
		}

		[Fact]
		public void APlayerFromBeforeTheClassesGetsACosmeticThenAGachaBallFirst()
		{
			Game.Start(seed: () =>
			{
				// With legacy_level set, the first call gives a cosmetic of some kind and the
				// second a gacha ball. Neither moves the index; only the third call reads the
				// stored 0 as Gacha and leaves the index at 1.
				SecurePrefs.SetLong("legacy_level", 7);
				SecurePrefs.SetString(FreePrizeCyclePrefsKey, "0");
			});
			Assert.Contains(AppController.Instance.GetCurrentFreePrizeType(), new[] { FreePrizeType.CosmeticWater, FreePrizeType.CosmeticGlass, FreePrizeType.CosmeticPen });
			Assert.Equal(FreePrizeType.GachaBall, AppController.Instance.GetCurrentFreePrizeType());
			Assert.Equal(FreePrizeType.Gacha, AppController.Instance.GetCurrentFreePrizeType());
			Assert.Equal(1, SecurePrefs.GetInt(FreePrizeCycleIndexPrefsKey));
		}
	}
}
