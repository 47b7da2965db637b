// Stand-in for the DOTween tween library (DG.Tweening): tweens, sequences, DOVirtual and the
// shortcut extension methods the scripts call. Tweens really animate their value over time from
// the value the target has when they start; the engine stand-in drives them through
// DOTween.UpdateStandIn once per frame and once per fixed step.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public enum Ease
	{
		Linear,
		InSine, OutSine, InOutSine,
		InQuad, OutQuad, InOutQuad,
		InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint,
		InBounce, OutBounce, InOutBounce
	}

	public enum LoopType { Restart, Yoyo }

	public enum UpdateType { Normal, Fixed }

	public abstract class Tween
	{
		internal Object target;
		internal bool targeted;
		internal float duration, delay, position;
		internal int loops = 1;
		internal LoopType loopType;
		/// <summary>OutQuad unless set, as in DOTween (sequences: Linear).</summary>
		internal Ease ease = Ease.OutQuad;
		internal UpdateType updateType;
		internal bool independent, started, completed, killed;
		internal TweenCallback onComplete;

		/// <summary>Delay plus every loop.</summary>
		internal float Span { get { return delay + duration * loops; } }

		/// <summary>A tween made for a target that is missing or destroyed (Unity-null).</summary>
		internal bool TargetDead
		{
			get { return targeted && (target == null || (target is Component c && c.gameObject == null)); }
		}

		/// <summary>Jumps to the end (calling OnComplete) when complete is true, then drops the tween.</summary>
		public void Kill(bool complete = false)
		{
			if (killed) return;
			if (complete && !completed && !TargetDead) Goto(Span);
			killed = true;
			DOTween.active.Remove(this);
		}

		/// <summary>Puts the tween at the given time since it was started (delay included).</summary>
		internal void Goto(float time)
		{
			float prev = position;
			position = time;
			if (time < delay - 1e-5f) return;
			if (!started)
			{
				started = true;
				Begin();
			}
			float total = duration * loops;
			float e = Math.Max(0, time - delay);
			bool end = e >= total - 1e-5f;
			if (duration <= 0)
			{
				Render(loops - 1, 1);
			}
			else
			{
				if (end) e = total;
				int loop = Math.Min((int)(e / duration), loops - 1);
				int prevLoop = Math.Min((int)(Math.Max(0, prev - delay) / duration), loops - 1);
				for (int l = prevLoop; l < loop; l++)
				{
					Render(l, 1);
					if (loopType == LoopType.Restart) Rewind();
				}
				Render(loop, Math.Min(1, (e - loop * duration) / duration));
			}
			if (end && !completed)
			{
				completed = true;
				DOTween.Call(onComplete);
			}
		}

		void Render(int loop, float local)
		{
			bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
			Seek(backwards ? 1 - local : local, backwards);
		}

		/// <summary>Called at the first update after the delay: reads the start value.</summary>
		internal virtual void Begin() { }

		/// <summary>Shows the state at progress p (0..1, not yet eased) of one loop.</summary>
		internal abstract void Seek(float p, bool backwards);

		/// <summary>Called when a Restart loop begins again.</summary>
		internal virtual void Rewind() { }
	}

	/// <summary>Animates one value through a start reader and a setter over eased progress.</summary>
	public class Tweener : Tween
	{
		readonly Action begin;
		readonly Action<float> apply;

		internal Tweener(Object target, bool targeted, float duration, Action begin, Action<float> apply)
		{
			this.target = target;
			this.targeted = targeted;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
			DOTween.active.Add(this);
		}

		internal override void Begin() { if (begin != null) begin(); }

		internal override void Seek(float p, bool backwards) { apply(DOTween.Evaluate(ease, p)); }
	}

	/// <summary>Plays its appended tweens and intervals one after the other.</summary>
	public class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();
		readonly List<float> starts = new List<float>();

		internal Sequence()
		{
			ease = Ease.Linear;
			DOTween.active.Add(this);
		}

		public Sequence Append(Tween t)
		{
			DOTween.active.Remove(t);
			children.Add(t);
			starts.Add(duration);
			duration += t.Span;
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		internal override void Seek(float p, bool backwards)
		{
			float t = DOTween.Evaluate(ease, p) * duration;
			for (int n = 0; n < children.Count; n++)
			{
				int i = backwards ? children.Count - 1 - n : n;
				Tween c = children[i];
				float local = t - starts[i];
				if (c.killed || c.TargetDead) continue;
				if (backwards ? !c.started || (c.position <= 0 && local <= 0) : local < 0 || (c.completed && local >= c.Span)) continue;
				c.Goto(Math.Max(0, Math.Min(local, c.Span)));
			}
		}

		internal override void Rewind()
		{
			foreach (Tween c in children)
			{
				c.position = 0;
				c.completed = false;
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();

		public static Sequence Sequence() { return new Sequence(); }

		/// <summary>Drops every tween; with complete, each jumps to its end and calls OnComplete first.</summary>
		public static int KillAll(bool complete = false)
		{
			Tween[] all = active.ToArray();
			foreach (Tween t in all) t.Kill(complete);
			return all.Length;
		}

		/// <summary>Kills the tweens whose target is the given object.</summary>
		internal static int Kill(object target, bool complete)
		{
			int count = 0;
			foreach (Tween t in active.ToArray())
				if (t.targeted && ReferenceEquals(t.target, target))
				{
					t.Kill(complete);
					count++;
				}
			return count;
		}

		/// <summary>Engine hook: advances the tweens of this update type, those made before the call.</summary>
		internal static void UpdateStandIn(float scaledDt, float unscaledDt, bool fixedStep)
		{
			foreach (Tween t in active.ToArray())
			{
				if (t.killed || (t.updateType == UpdateType.Fixed) != fixedStep) continue;
				if (t.TargetDead)
				{
					t.killed = true;
					active.Remove(t);
					continue;
				}
				t.Goto(t.position + (t.independent ? unscaledDt : scaledDt));
				if (t.completed) active.Remove(t);
			}
		}

		/// <summary>Engine hook: drops every tween without callbacks.</summary>
		internal static void ResetStandIn() { active.Clear(); }

		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Engine.Report(e, "tween callback"); }
		}

		internal static float Evaluate(Ease ease, float p)
		{
			switch (ease)
			{
				case Ease.InSine: return 1 - Mathf.Cos(p * Mathf.PI / 2);
				case Ease.OutSine: return Mathf.Sin(p * Mathf.PI / 2);
				case Ease.InOutSine: return (1 - Mathf.Cos(p * Mathf.PI)) / 2;
				case Ease.InQuad: case Ease.InCubic: case Ease.InQuart: case Ease.InQuint:
					return (float)Math.Pow(p, Power(ease));
				case Ease.OutQuad: case Ease.OutCubic: case Ease.OutQuart: case Ease.OutQuint:
					return 1 - (float)Math.Pow(1 - p, Power(ease));
				case Ease.InOutQuad: case Ease.InOutCubic: case Ease.InOutQuart: case Ease.InOutQuint:
					return p < 0.5f ? (float)Math.Pow(2 * p, Power(ease)) / 2 : 1 - (float)Math.Pow(2 - 2 * p, Power(ease)) / 2;
				case Ease.InBounce: return 1 - Bounce(1 - p);
				case Ease.OutBounce: return Bounce(p);
				case Ease.InOutBounce: return p < 0.5f ? (1 - Bounce(1 - 2 * p)) / 2 : (1 + Bounce(2 * p - 1)) / 2;
				default: return p;
			}
		}

		/// <summary>2 for the Quad eases up to 5 for the Quint ones (declared in that order, three each).</summary>
		static int Power(Ease ease) { return 2 + (ease - Ease.InQuad) / 3; }

		static float Bounce(float p)
		{
			const float n = 7.5625f, d = 2.75f;
			if (p < 1 / d) return n * p * p;
			if (p < 2 / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
			if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
			p -= 2.625f / d;
			return n * p * p + 0.984375f;
		}
	}

	public static class DOVirtual
	{
		/// <summary>Calls onUpdate with the value from from to to at each update.</summary>
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onUpdate)
		{
			return new Tweener(null, false, duration, null, p =>
			{
				try { onUpdate(from + (to - from) * p); }
				catch (Exception e) { Engine.Report(e, "tween callback"); }
			});
		}

		/// <summary>Calls the callback after the delay, in unscaled time unless ignoreTimeScale is false.</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			return DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			t.updateType = updateType;
			t.independent = isIndependentUpdate;
			return t;
		}

		/// <summary>An independent tween runs on unscaled time, so it plays while Time.timeScale is 0.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }

		/// <summary>loops is the number of plays in total.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = Math.Max(1, loops);
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	/// <summary>The shortcuts: each tween's target is the object it is called on.</summary>
	public static class ShortcutExtensions
	{
		static Tweener To(Object target, float duration, Func<float> get, Action<float> set, float end)
		{
			float start = 0;
			return new Tweener(target, true, duration, () => start = get(), p => set(start + (end - start) * p));
		}

		static Tweener To(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
		{
			Vector3 start = Vector3.zero;
			return new Tweener(target, true, duration, () => start = get(), p => set(Vector3.LerpUnclamped(start, end, p)));
		}

		static Tweener To(Object target, float duration, Func<Color> get, Action<Color> set, Color end)
		{
			Color s = Color.white;
			return new Tweener(target, true, duration, () => s = get(), p =>
				set(new Color(s.r + (end.r - s.r) * p, s.g + (end.g - s.g) * p, s.b + (end.b - s.b) * p, s.a + (end.a - s.a) * p)));
		}

		static Tweener Fade(Object target, float duration, Func<Color> get, Action<Color> set, float alpha)
		{
			return To(target, duration, () => get().a, a => { Color c = get(); c.a = a; set(c); }, alpha);
		}

		public static Tweener DOMove(this Transform t, Vector3 end, float duration)
		{
			return To(t, duration, () => t.position, v => t.position = v, end);
		}

		public static Tweener DOMoveX(this Transform t, float end, float duration)
		{
			return To(t, duration, () => t.position.x, x => { Vector3 v = t.position; v.x = x; t.position = v; }, end);
		}

		public static Tweener DOMoveY(this Transform t, float end, float duration)
		{
			return To(t, duration, () => t.position.y, y => { Vector3 v = t.position; v.y = y; t.position = v; }, end);
		}

		public static Tweener DOLocalMoveX(this Transform t, float end, float duration)
		{
			return To(t, duration, () => t.localPosition.x, x => { Vector3 v = t.localPosition; v.x = x; t.localPosition = v; }, end);
		}

		public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
		{
			return To(t, duration, () => t.localPosition.y, y => { Vector3 v = t.localPosition; v.y = y; t.localPosition = v; }, end);
		}

		public static Tweener DOScale(this Transform t, Vector3 end, float duration)
		{
			return To(t, duration, () => t.localScale, v => t.localScale = v, end);
		}

		public static Tweener DOScale(this Transform t, float end, float duration) { return t.DOScale(Vector3.one * end, duration); }

		public static Tweener DOScaleY(this Transform t, float end, float duration)
		{
			return To(t, duration, () => t.localScale.y, y => { Vector3 v = t.localScale; v.y = y; t.localScale = v; }, end);
		}

		/// <summary>Damped oscillation of the local scale by punch, back to the start scale.</summary>
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			Vector3 start = Vector3.zero;
			return new Tweener(t, true, duration, () => start = t.localScale, p => t.localScale = start + punch * Punch(p, vibrato, elasticity));
		}

		/// <summary>Damped oscillation of the local rotation by punch (Euler degrees), back to the start rotation.</summary>
		public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			Quaternion start = Quaternion.identity;
			return new Tweener(t, true, duration, () => start = t.localRotation,
				p => t.localRotation = start * Quaternion.Euler(punch * Punch(p, vibrato, elasticity)));
		}

		/// <summary>vibrato half-swings, damped to zero at the end; elasticity scales the swings back past the start.</summary>
		static float Punch(float p, int vibrato, float elasticity)
		{
			if (p >= 1) return 0;
			float s = Mathf.Sin(p * Math.Max(1, vibrato) * Mathf.PI);
			return (s < 0 ? s * elasticity : s) * (1 - p);
		}

		public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false)
		{
			return To(t, duration, () => t.anchoredPosition, v =>
				t.anchoredPosition = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : (Vector2)v, end);
		}

		public static Tweener DOFade(this SpriteRenderer r, float alpha, float duration)
		{
			return Fade(r, duration, () => r.color, c => r.color = c, alpha);
		}

		public static Tweener DOColor(this SpriteRenderer r, Color end, float duration)
		{
			return To(r, duration, () => r.color, c => r.color = c, end);
		}

		public static Tweener DOFade(this Graphic g, float alpha, float duration)
		{
			return Fade(g, duration, () => g.color, c => g.color = c, alpha);
		}

		public static Tweener DOColor(this Graphic g, Color end, float duration) { return To(g, duration, () => g.color, c => g.color = c, end); }

		public static Tweener DOFade(this Outline o, float alpha, float duration)
		{
			return Fade(o, duration, () => o.effectColor, c => o.effectColor = c, alpha);
		}

		public static Tweener DOColor(this Outline o, Color end, float duration)
		{
			return To(o, duration, () => o.effectColor, c => o.effectColor = c, end);
		}

		public static Tweener DOFillAmount(this Image i, float end, float duration)
		{
			return To(i, duration, () => i.fillAmount, f => i.fillAmount = f, end);
		}

		public static Tweener DOIntensity(this Light l, float end, float duration)
		{
			return To(l, duration, () => l.intensity, f => l.intensity = f, end);
		}

		/// <summary>Kills the tweens whose target is this component; returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}
