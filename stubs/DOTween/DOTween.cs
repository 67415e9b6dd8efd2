// Stand-in for DG.Tweening (DOTween): a tween runs over frames for its duration (Host.Frame
// advances it), then sets its end value and calls OnComplete. Sequences play their parts in turn
// and can loop. Every curve is linear, whatever the ease. A tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		InQuad,
		OutBack
	}

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float elapsed;
		internal int loops = 1;
		internal int loopsDone;
		internal bool started;
		internal bool inSequence;
		internal TweenCallback onComplete;

		internal virtual bool Targets(object o) => ReferenceEquals(target, o);

		/// <summary>Advances by dt; returns the time left over once finished, or -1 while running.</summary>
		internal abstract float Step(float dt);

		internal virtual void Restart()
		{
			started = false;
			elapsed = 0;
			loopsDone = 0;
		}

		/// <summary>Counts a finished pass: true when the tween has no loop left.</summary>
		protected bool EndPass()
		{
			loopsDone++;
			if (loops < 0 || loopsDone < loops)
			{
				int done = loopsDone;
				Restart();
				loopsDone = done;
				return false;
			}
			onComplete?.Invoke();
			return true;
		}
	}

	public sealed class Tweener : Tween
	{
		internal Action setup;
		internal Action<float> apply;

		internal override float Step(float dt)
		{
			if (!started)
			{
				started = true;
				setup?.Invoke();
			}
			elapsed += dt;
			if (elapsed < duration)
			{
				apply?.Invoke(elapsed / duration);
				return -1;
			}
			apply?.Invoke(1f);
			float left = elapsed - duration;
			return EndPass() ? left : -1;
		}
	}

	public sealed class Sequence : Tween
	{
		internal readonly List<Tween> parts = new List<Tween>();
		int current;

		internal override bool Targets(object o) => parts.Skip(current).Any(p => p.Targets(o));

		internal override float Step(float dt)
		{
			float left = dt;
			while (current < parts.Count)
			{
				left = parts[current].Step(left);
				if (left < 0)
					return -1;
				current++;
			}
			return EndPass() ? left : -1;
		}

		internal override void Restart()
		{
			base.Restart();
			current = 0;
			parts.ForEach(p => p.Restart());
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> playing = new List<Tween>();

		public static Sequence Sequence() => Add(new Sequence());

		/// <summary>True while a tween (or a part of a running sequence) acts on the target.</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => playing.Any(t => t.Targets(targetOrId));

		/// <summary>Stops the tweens on the target, a sequence with a part on it included.</summary>
		internal static int Kill(object targetOrId) => playing.RemoveAll(t => t.Targets(targetOrId));

		internal static T Add<T>(T tween) where T : Tween
		{
			playing.Add(tween);
			return tween;
		}

		internal static void Play(Tween t)
		{
			if (!t.inSequence && !playing.Contains(t))
				playing.Add(t);
		}

		internal static void Append(Sequence sequence, Tween part)
		{
			playing.Remove(part);
			part.inSequence = true;
			sequence.parts.Add(part);
		}

		internal static void Advance(float dt)
		{
			foreach (Tween t in playing.ToList())
			{
				if (!playing.Contains(t))
					continue;
				if (t.target is UnityEngine.Object o && o == null)
					playing.Remove(t);
				else if (t.Step(dt) >= 0)
					playing.Remove(t);
			}
		}

		internal static void KillAll() => playing.Clear();

		internal static Tweener To(object target, float duration, Action setup, Action<float> apply)
		{
			return Add(new Tweener { target = target, duration = duration, setup = setup, apply = apply });
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		/// <summary>-1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.Append(s, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			DOTween.Append(s, new Tweener { duration = interval });
			return s;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>Tweens play on their own from their creation; Play starts a killed one again.</summary>
		public static T Play<T>(this T t) where T : Tween
		{
			DOTween.Play(t);
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return DOTween.To(target, duration, () => from = target.localScale,
				t => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, t));
		}

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 from = Vector3.zero;
			return DOTween.To(target, duration, () => from = target.localScale,
				t => target.localScale = from + punch * Shake(t, vibrato));
		}

		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 from = Vector3.zero;
			return DOTween.To(target, duration, () => from = target.rotation.eulerAngles,
				t => target.rotation = new Quaternion { eulerAngles = from + punch * Shake(t, vibrato) });
		}

		/// <summary>Stops the target's tweens where they are (complete = false is all the game asks for).</summary>
		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			float from = 0;
			return DOTween.To(target, duration, () => from = target.alpha,
				t => target.alpha = from + (endValue - from) * t);
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			Color from = Color.white;
			return DOTween.To(target, duration, () => from = target.color,
				t => target.color = Color.Lerp(from, endValue, t));
		}

		/// <summary>A punch: swings around the start and dies out, back at the start when t is 1.</summary>
		static float Shake(float t, int vibrato) => Mathf.Sin(t * Mathf.PI * Math.Max(1, vibrato)) * (1 - t);
	}
}
