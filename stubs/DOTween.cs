// Stand-in for DOTween (DG.Tweening): tweens run by the stand-in's frame loop on scaled time, and the
// DO... shortcuts the scripts call. Own code written from this project's callers, not DOTween's.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening;

public delegate void TweenCallback();

/// <summary>
/// Only these three eases exist here, while DOTween's Ease enum has many more; OutQuad is the
/// default in both.
/// </summary>
public enum Ease { Linear, OutQuad, OutCirc }

public class Tween
{
	internal object target, id;
	internal float duration, delay, elapsed;
	internal Ease ease = Ease.OutQuad;
	internal TweenCallback onComplete;
	internal bool killed, started;
	internal Func<Action<float>> begin;   // reads the start value; returns the setter for an eased 0..1
	internal Action<float> apply;

	public void Kill(bool complete = false)
	{
		if (killed) return;
		killed = true;
		if (complete) DOTween.Advance(this, float.MaxValue);
	}
}

public sealed class Tweener : Tween { }

public static class TweenSettingsExtensions
{
	public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
	public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
	public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
	public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
}

public static class DOTween
{
	static readonly List<Tween> s_Tweens = new();

	// A tween starts at the next update (after its delay): begin() then reads the start value.
	internal static Tweener Add(object target, float duration, Func<Action<float>> begin)
	{
		var t = new Tweener { target = target, duration = duration, begin = begin };
		s_Tweens.Add(t);
		return t;
	}
	internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end)
		=> Add(target, duration, () => { float s = get(); return k => set(s + (end - s) * k); });
	internal static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
		=> Add(target, duration, () => { var s = get(); return k => set(s + (end - s) * k); });

	public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) => Float(null, duration, getter, setter, endValue);
	public static int Kill(object targetOrId, bool complete = false) => targetOrId == null ? 0 : KillWhere(t => Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId), complete);
	public static int KillAll(bool complete = false) => KillWhere(t => true, complete);
	internal static int KillWhere(Predicate<Tween> match, bool complete)
	{
		int n = 0;
		foreach (var t in s_Tweens.ToArray()) if (!t.killed && match(t)) { t.Kill(complete); n++; }
		return n;
	}
	internal static void Clear() => s_Tweens.Clear();

	// Called by the frame loop with the scaled delta time; tweens run in creation order.
	internal static void Update(float dt)
	{
		foreach (var t in s_Tweens.ToArray())
		{
			if (t.killed) continue;
			if (t.target is Object o && o == null) { t.killed = true; continue; }   // target destroyed: dropped silently
			t.delay -= dt;
			if (t.delay <= 0) Advance(t, -t.delay);
			if (t.delay < 0) t.delay = 0;
		}
		s_Tweens.RemoveAll(t => t.killed);
	}

	internal static void Advance(Tween t, float step)
	{
		try
		{
			if (!t.started) { t.started = true; t.apply = t.begin(); }
			t.elapsed += step;
			float p = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
			t.apply(Eval(t.ease, p));
			if (p < 1) return;
			t.killed = true;
			t.onComplete?.Invoke();
		}
		catch (Exception e) { t.killed = true; Debug.LogException(e); }
	}

	static float Eval(Ease ease, float t) => ease switch
	{
		Ease.Linear => t,
		Ease.OutCirc => MathF.Sqrt(1 - (t - 1) * (t - 1)),
		_ => 1 - (1 - t) * (1 - t),   // OutQuad, DOTween's default
	};
}

public static class ShortcutExtensions
{
	public static int DOKill(this Object target, bool complete = false) => DOTween.KillWhere(t => ReferenceEquals(t.target, target), complete);

	public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		=> DOTween.Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
	// Euler angles interpolated linearly, each start angle taken within 180 degrees of its end.
	public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		=> DOTween.Vector(target, duration, () =>
		{
			var s = target.eulerAngles;
			float Near(float a, float e) { float d = ((a - e) % 360 + 360) % 360; return e + (d > 180 ? d - 360 : d); }
			return new Vector3(Near(s.x, endValue.x), Near(s.y, endValue.y), Near(s.z, endValue.z));
		}, v => target.eulerAngles = v, endValue);
	public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
		=> DOTween.Vector(target, duration, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue);
	public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue);
	public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue);
	public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue);
	public static Tweener DOFade(this Graphic target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue);
	public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);
	public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.fillAmount, f => target.fillAmount = f, endValue);
	public static Tweener DOValue(this Slider target, float endValue, float duration)
		=> DOTween.Float(target, duration, () => target.value, v => target.value = v, endValue);
	static Color WithAlpha(Color c, float a) => new(c.r, c.g, c.b, a);
}
