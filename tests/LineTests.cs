/*
 * Checks drawn lines and the line camera in a level-7 game. Each stroke becomes a pooled Line with
 * one BoxCollider2D per segment, and ClearLines or falling out of play hands the line and its
 * colliders back to the Spawner. Crop is checked to answer through its callback only after a
 * frame.
 */
using System;
using System.IO;
using System.Linq;
using Five;
using UnityEngine;
using Xunit;

namespace Water.Tests
{
	public class LineTests
	{
		[Fact]
		public void ADrawnLineHasAColliderPerSegmentAndGoesBackToThePool()
		{
			Game.Start();
			HudTests.Play(7);
			HudTests.DrawUnits(3f);
			Line line = DrawController.Instance.Lines.Single();
			// A line of n points has n−1 segments with one collider each, and their widths add up
			// to the 3 drawn units.
			Assert.Equal(line.lineRenderer.positionCount - 1, line.colliders.Count);
			Assert.All(line.colliders, c => Assert.Same(line.transform, c.transform.parent));
			Assert.Equal(3f, line.colliders.Sum(c => c.size.x), 3);
			// The colliders are copied out first because clearing empties the line's own list.
			BoxCollider2D[] colliders = line.colliders.ToArray();

			DrawController.Instance.ClearLines();
			Assert.Empty(DrawController.Instance.Lines);
			Assert.False(line.gameObject.activeSelf);
			Assert.Empty(line.colliders);
			Assert.All(colliders, c => Assert.False(c.gameObject.activeSelf));
			Assert.All(colliders, c => Assert.Same(Spawner.Instance.transform, c.transform.parent));

			// The next line reuses the pooled one.
			HudTests.DrawUnits(1f);
			Assert.Same(line, DrawController.Instance.Lines.Single());
		}

		[Fact]
		public void ALineFallingAwayGoesBackWithItsCollidersAndOnlyALeftColliderIsAnError()
		{
			Game.Start();
			HudTests.Play(7);
			HudTests.DrawUnits(2f);
			Line line = DrawController.Instance.Lines.Single();
			StringWriter errors = new StringWriter();
			TextWriter console = Console.Error;
			// Console.Error is captured to catch logged errors and is restored in finally, so a
			// failing assert doesn't leave it redirected for later tests.
			Console.SetError(errors);
			try
			{
				// The line stays active at y −19 and is returned at −21, with its colliders and
				// without an error.
				line.rb.position = new Vector2(0, -19);
				Host.Frame();
				Assert.True(line.gameObject.activeSelf);
				line.rb.position = new Vector2(0, -21);
				Host.Frame();
				Assert.False(line.gameObject.activeSelf);
				Assert.Empty(line.colliders);
				Assert.Equal(string.Empty, errors.ToString());

				HudTests.DrawUnits(2f);
				Line second = DrawController.Instance.Lines.Last();
				// Unspawning a line directly, without clearing its colliders first, writes this
				// error.
				Spawner.Instance.UnSpawn(second.gameObject);
				Assert.Contains("ClearColliders must be called before destroying lines", errors.ToString());
			}
			finally
			{
				Console.SetError(console);
			}
		}

		[Fact]
		public void CropWaitsForTheEndOfTheFrameAndGivesATextureOfTheBoundsSize()
		{
			Game.Start();
			HudTests.Play(7);
			Texture2D result = null;
			// The callback does not run within the same frame as the call.
			LineCamera.Instance.Crop(new Bounds(Vector3.zero, new Vector3(2, 1, 0)), t => result = t);
			Assert.Null(result);
			Host.Frame();
			// A 2×1 bounds gives 102×51 pixels, which is 51 pixels per world unit.
			Assert.Equal((102, 51), (result.width, result.height));
			Assert.Equal(FilterMode.Point, result.filterMode);
		}
	}
}
