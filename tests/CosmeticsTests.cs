/*
 * Checks cosmetic ownership and selection through the Cosmetics statics after a fresh start. It
 * covers unlocking and using items, and timed unlocks that run out and put the default back in
 * use. It also covers unknown or unowned ids falling back to the first item, and remote prices for
 * the seasonal glasses. Expiry is forced by rewriting the stored start time, not by waiting.
 */
using System;
using Five;
using Xunit;

namespace Water.Tests
{
	public class CosmeticsTests
	{
		[Fact]
		public void UnlockedItemsAreUsedAndATimedUnlockRunsOut()
		{
			Game.Start();
			Assert.False(Cosmetics.HasItem(Cosmetics.Type.Water, "water-02"));

			Cosmetics.UnlockItem(Cosmetics.Type.Water, "water-02");
			Cosmetics.UseItem(Cosmetics.Type.Water, "water-02");
			Assert.Equal("water-02", Cosmetics.GetUsedWater().id);

			Cosmetics.UnlockItem(Cosmetics.Type.Glass, "glass-04", 60);
			Cosmetics.UseItem(Cosmetics.Type.Glass, "glass-04");
			Assert.True(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-04"));
			// A 60-second unlock read at once has 59 or 60 seconds left, depending on whether a
			// second boundary has passed.
			Assert.InRange(Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Glass, "glass-04"), 59, 60);
			Assert.Equal("glass-04", Cosmetics.GetUsedGlass().id);

			// The unlock started 61 seconds ago: it has run out and the used glass falls back.
			SecurePrefs.SetLong(Cosmetics.CosmeticLimitedStartKey(Cosmetics.Type.Glass, "glass-04"), DateTime.UtcNow.Ticks / 10000000 - 61);
			Assert.False(Cosmetics.HasItem(Cosmetics.Type.Glass, "glass-04"));
			Assert.Equal(0, Cosmetics.GetUnlockLimitedDuration(Cosmetics.Type.Glass, "glass-04"));
			Assert.Equal("glass-01", Cosmetics.GetUsedGlass().id);
			// The fallback is also written back to the used-glass key, not only returned.
			Assert.Equal("glass-01", SecurePrefs.GetString(Cosmetics.CosmeticUsedKey(Cosmetics.Type.Glass)));
		}

		[Fact]
		public void UnknownIdsFallBackToTheDefaultAndRemoteVarsOverridePrices()
		{
			Game.Start();
			Assert.Equal("pencil-01", Cosmetics.GetPencil("pencil-gone").id);
			// pencil-02 was never unlocked, so using it leaves pencil-01 in use.
			Cosmetics.UseItem(Cosmetics.Type.Pencil, "pencil-02");
			Assert.Equal("pencil-01", Cosmetics.GetUsedPencil().id);

			Assert.Equal(1000, Cosmetics.GetWater("water-02").GetPrice());
			Assert.Equal(10000, Cosmetics.GetGlass("glass-dracula").GetPrice());
			// A seasonal glass reads its price from its pack's collection.
			foreach (string pack in new[] { "dracula", "gingerbread", "grinch", "rudolph", "santa", "snowman" })
			{
				// The pack name is both the remote collection and part of the key
				// glass-<pack>.price; 7000 replaces the default, such as dracula's 10000.
				RemoteVars.Add(pack, "glass-" + pack + ".price", 7000);
				Assert.Equal(7000, Cosmetics.GetGlass("glass-" + pack).GetPrice());
			}
		}
	}
}
