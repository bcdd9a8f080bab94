// Stand-in for the DOTween package (not available here): tweens made by DOMove, DOLocalMove,
// DOPunchScale and DOTween.ToAlpha start on the next frame (OnStart), call their setter each frame
// over their duration (Time.deltaTime) and end on the end value (OnComplete). They run on one
// [DOTween] object made on first use and kept across scene loads; a tween whose target object was
// destroyed is dropped, and DOKill stops the tweens of a target.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, OutExpo }

	public class Tween
	{
		internal object target;
		internal float duration;
		internal float elapsed;
		internal bool started;
		internal Ease ease = Ease.Unset;
		internal TweenCallback onStart;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;

		// The eased share of the way, 0..1.
		internal float Eased(float p)
		{
			if (ease == Ease.OutExpo) return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
			return p;
		}
	}

	public class Tweener : Tween { }

	public static class DOTween
	{
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			float from = 0f;
			return DOTweenComponent.Add(null, duration, () => from = getter().a, p =>
			{
				Color c = getter();
				c.a = Mathf.Lerp(from, endValue, p);
				setter(c);
			});
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = Vector3.zero;
			return DOTweenComponent.Add(target, duration, () => from = target.position,
				p => target.position = Vector3.Lerp(from, endValue, p));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = Vector3.zero;
			return DOTweenComponent.Add(target, duration, () => from = target.localPosition,
				p => target.localPosition = Vector3.Lerp(from, endValue, p));
		}

		// Shakes the scale by punch, vibrato half-swings fading out, and ends on the start scale.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			Vector3 from = Vector3.one;
			return DOTweenComponent.Add(target, duration, () => from = target.localScale,
				p => target.localScale = p >= 1f ? from : from + punch * (Mathf.Sin(p * Mathf.PI * vibrato) * (1f - p)));
		}

		// Stops the tweens of target (finishing them first when complete); returns how many.
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTweenComponent.Kill(target, complete);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	// The object whose Update runs every tween.
	public class DOTweenComponent : MonoBehaviour
	{
		private static DOTweenComponent instance;
		private readonly List<Tween> tweens = new List<Tween>();

		internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DOTweenComponent>();
			}
			Tweener t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
			instance.tweens.Add(t);
			return t;
		}

		internal static int Kill(object target, bool complete)
		{
			if (instance == null) return 0;
			int n = 0;
			foreach (Tween t in instance.tweens.ToArray())
			{
				if (t.target != target || !instance.tweens.Remove(t)) continue;
				n++;
				if (complete) Finish(t);
			}
			return n;
		}

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!tweens.Contains(t)) continue;
				if (t.target is UnityEngine.Object o && o == null)
				{
					tweens.Remove(t);
					continue;
				}
				try
				{
					if (!t.started)
					{
						t.started = true;
						t.begin();
						if (t.onStart != null) t.onStart();
					}
					t.elapsed += Time.deltaTime;
					float p = t.elapsed >= t.duration - 1E-4f ? 1f : t.elapsed / t.duration;
					if (p < 1f) t.apply(t.Eased(p));
					else
					{
						tweens.Remove(t);
						Finish(t);
					}
				}
				catch (Exception e)
				{
					tweens.Remove(t);
					Debug.LogException(e);
				}
			}
		}

		private static void Finish(Tween t)
		{
			if (!t.started)
			{
				t.started = true;
				t.begin();
				if (t.onStart != null) t.onStart();
			}
			t.apply(1f);
			if (t.onComplete != null) t.onComplete();
		}
	}
}
