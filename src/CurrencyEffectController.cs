/*
 * Flies coin or hint icons from a point to their counter panel. Each spawn call starts one
 * coroutine per icon, 0.05 s apart. Each coroutine makes an icon under this object, moves it
 * toward the panel, then destroys it and punches the panel's scale.
 */
using System.Collections;
using DG.Tweening;
using Five;
using UnityEngine;
using UnityEngine.UI;

namespace Water
{
	/// <summary>
	/// Coin and hint icons that fly from where they were won to their counter.
	/// </summary>
	public class CurrencyEffectController : Singleton<CurrencyEffectController>
	{
		public const int MaxIcons = 10;
		public const float FlightDuration = 0.5f;

		public Sprite coinSprite;
		public Sprite hintSprite;

		public void SpawnCoins(long amount, Vector3 from, PanelCoins panel)
		{
			Spawn(amount, from, panel.transform, coinSprite);
		}

		public void SpawnHints(long amount, Vector3 from, PanelHints panel)
		{
			Spawn(amount, from, panel.transform, hintSprite);
		}

		private void Spawn(long amount, Vector3 from, Transform to, Sprite sprite)
		{
			// The amount is clamped to 1..10, so 0 still flies one icon, and 25 flies ten, the
			// last starting after 0.45 s.
			for (int i = 0; i < System.Math.Clamp(amount, 1, MaxIcons); i++)
			{
				StartCoroutine(Fly(from, to, sprite, i * 0.05f));
			}
		}

		private IEnumerator Fly(Vector3 from, Transform to, Sprite sprite, float delay)
		{
			yield return Wait.For(delay);
			GameObject icon = new GameObject("CurrencyIcon");
			icon.transform.SetParent(transform);
			icon.AddComponent<Image>().sprite = sprite;
			// t climbs by deltaTime / 0.5 per frame. The panel's position is read each frame, so a
			// moving counter is followed.
			for (float t = 0; t < 1; t += Time.deltaTime / FlightDuration)
			{
				icon.transform.position = Vector3.Lerp(from, to.position, t);
				yield return null;
			}
			Destroy(icon);
			// The punch is skipped while a tween on the panel plays, so icons landing together
			// don't stack punches.
			if (!DOTween.IsTweening(to, true))
				to.DOPunchScale(Vector3.one * 0.2f, 0.2f);
		}
	}
}
