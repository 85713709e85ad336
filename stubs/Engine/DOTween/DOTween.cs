// Stand-in for DOTween (DG.Tweening): tweens move their values linearly over simulated time, written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Linear, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, OutCirc, OutBounce }

	public class Tween
	{
		internal float mDur, mT;
		internal bool mStarted;
		internal Object mTarget;
		internal TweenCallback mOnComplete, mOnStep;
		internal Action mStart;
		internal Action<float> mSet;

		internal virtual bool Advance(float dt)
		{
			if (mTarget is not null && !mTarget) return true;
			if (!mStarted) { mStarted = true; mStart(); }
			mT += dt;
			float k = mDur > 0f ? Math.Min(mT / mDur, 1f) : 1f;
			mSet(k);
			if (k < 1f) return false;
			Done();
			return true;
		}

		internal void Done()
		{
			mOnStep?.Invoke();
			mOnComplete?.Invoke();
		}
	}

	public class Tweener : Tween { }

	public class Sequence : Tween
	{
		internal List<Tween> mList = new List<Tween>();
		int mI;

		internal override bool Advance(float dt)
		{
			for (; mI < mList.Count; mI++)
			{
				var t = mList[mI];
				float need = t.mDur - t.mT;
				if (!t.Advance(dt)) return false;
				dt = Math.Max(dt - need, 0f);
			}
			Done();
			return true;
		}
	}

	public static class DOTween
	{
		internal static List<Tween> sAll = new List<Tween>();

		internal static void Step()
		{
			foreach (var t in sAll.ToArray())
			{
				bool end = true;
				try { end = t.Advance(Time.deltaTime); }
				catch (Exception x) { Debug.LogError(x.ToString()); }
				if (end) sAll.Remove(t);
			}
		}

		internal static Tweener Make<T>(Object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			var t = new Tweener { mTarget = target, mDur = duration };
			T from = default;
			t.mStart = () => from = get();
			t.mSet = k => set(lerp(from, end, k));
			sAll.Add(t);
			return t;
		}

		/// <summary>
		/// Randomness and snapping are ignored, and the offset follows a fixed sine and cosine path
		/// that ends back at the start, whereas DOTween shakes in randomized directions.
		/// </summary>
		internal static Tweener Shake(Transform tr, float duration, Vector3 strength, int vibrato, bool fadeOut)
		{
			return Make(tr, () => tr.position, v => tr.position = v, default, duration, (a, b, k) =>
				k >= 1f ? a : a + Vector3.Scale(strength, new Vector3((float)Math.Sin(k * vibrato * Math.PI), (float)Math.Cos(k * vibrato * Math.PI), 0f)) * (fadeOut ? 1f - k : 1f));
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k); }
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) { return Make(null, getter, setter, endValue, duration, Color.Lerp); }

		public static Sequence Sequence()
		{
			var s = new Sequence();
			sAll.Add(s);
			return s;
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// The ease is ignored, so every tween here moves linearly, whereas DOTween shapes the
		/// motion with the chosen ease.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnStep = action; return t; }
		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTween.sAll.Remove(t);
			s.mList.Add(t);
			s.mDur += t.mDur;
			return s;
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 L(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }
		static float F(float a, float b, float k) { return a + (b - a) * k; }

		/// <summary>
		/// The complete flag is ignored, so matching tweens are dropped without reaching their end
		/// values or firing callbacks, whereas DOTween, with complete set to true, finishes them
		/// first.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false) { return DOTween.sAll.RemoveAll(t => t.mTarget == (Object)target); }

		/// <summary>
		/// Snapping is ignored here, whereas DOTween rounds the tweened values to whole numbers
		/// when snapping is true.
		/// </summary>
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration, L); }
		public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(t, () => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), endValue, duration, F);
		}
		public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(t, () => t.position.z, v => t.position = new Vector3(t.position.x, t.position.y, v), endValue, duration, F);
		}
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, L); }
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), endValue, duration, F);
		}
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, L); }
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return DOTween.Shake(t, duration, new Vector3(strength, strength, 0f), vibrato, fadeOut);
		}
		public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return DOTween.Shake(t, duration, strength, vibrato, fadeOut);
		}
		public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return DOTween.Shake(c.transform, duration, new Vector3(strength, strength, 0f), vibrato, fadeOut);
		}
		public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) { return DOTween.Make(c, () => c.orthographicSize, v => c.orthographicSize = v, endValue, duration, F); }
		public static Tweener DOColor(this Material m, Color endValue, string property, float duration)
		{
			return DOTween.Make(m, () => m.GetColor(property), v => m.SetColor(property, v), endValue, duration, Color.Lerp);
		}
		public static Tweener DOColor(this SpriteRenderer s, Color endValue, float duration) { return DOTween.Make(s, () => s.color, v => s.color = v, endValue, duration, Color.Lerp); }
		public static Tweener DOIntensity(this Light l, float endValue, float duration) { return DOTween.Make(l, () => l.intensity, v => l.intensity = v, endValue, duration, F); }
	}
}

namespace DG.Tweening.Plugins.Options
{
	class StringOptions { }
}
