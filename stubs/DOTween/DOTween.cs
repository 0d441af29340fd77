// Stand-in for DOTween (DG.Tweening), written for this project: a small tweener stepped once per frame by the engine stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only six eases exist in this stub. Evaluate's default branch computes OutQuad. DOTween's
    /// Ease offers many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine,
        InBack,
        OutBack,
        OutElastic
    }

    public class Tween
    {
        const float Eps = 1e-4f;

        public object id;
        public object target;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal System.Action onStart;
        internal System.Action<float, float> apply;
        internal bool started, alive = true;

        internal Tween()
        {
        }

        internal bool TargetGone => target is Object o && o == null;
        public void Kill(bool complete = false) => DOTween.Finish(this, complete);

        internal void Step(float dt)
        {
            if (TargetGone)
            {
                DOTween.Drop(this);
                return;
            }
            elapsed += dt;
            if (!started)
            {
                if (elapsed < delay - Eps)
                {
                    return;
                }
                started = true;
                onStart?.Invoke();
            }
            float time = elapsed - delay;
            float p = time >= duration - Eps ? 1f : Mathf.Max(0f, time / duration);
            Apply(p);
            if (alive && p >= 1f)
            {
                DOTween.Drop(this);
                onComplete?.Invoke();
            }
        }

        internal void Complete()
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            Apply(1f);
            onComplete?.Invoke();
        }

        void Apply(float p)
        {
            apply?.Invoke(p, p >= 1f ? 1f : Evaluate(ease, p));
            onUpdate?.Invoke();
        }

        static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InBack:
                    return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack:
                    return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
                case Ease.OutElastic:
                    return t <= 0f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                default:
                    return t * (2f - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        void Update() => DOTween.StepAll(Time.deltaTime);
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.alive && (object.Equals(t.id, targetOrId) || object.Equals(t.target, targetOrId)))
                {
                    Finish(t, complete);
                    count++;
                }
            }
            return count;
        }

        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 start = Vector3.zero, dir = Vector3.zero;
            int segment = -1;
            var t = new Tweener { duration = duration, onStart = () => start = getter() };
            t.apply = (p, e) =>
            {
                int s = (int)(p * duration * vibrato);
                if (s != segment)
                {
                    segment = s;
                    dir = NextDirection(dir, randomness);
                }
                setter(p >= 1f ? start : start + dir * (strength * (1f - e)));
            };
            return Add(t);
        }

        // Mostly back against the previous direction, turned more the larger randomness (degrees) is.
        static Vector3 NextDirection(Vector3 previous, float randomness)
        {
            var r = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            Vector3 d = previous.magnitude > 0f ? -previous + r * (randomness / 90f) : r;
            return d.magnitude > 0f ? d / d.magnitude : Vector3.up;
        }

        internal static Tweener Make(object target, float duration, System.Action begin, System.Action<float> set) => Add(new Tweener { target = target, duration = duration, onStart = begin, apply = (p, e) => set(e) });

        // One float read by get when the tween starts, moved to end and written by set.
        internal static Tweener To(object target, float duration, System.Func<float> get, System.Action<float> set, float end)
        {
            float from = 0f;
            return Make(target, duration, () => from = get(), e => set(Lerp(from, end, e)));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void StepAll(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.alive)
                {
                    t.Step(dt);
                }
            }
        }

        internal static void Drop(Tween t)
        {
            t.alive = false;
            tweens.Remove(t);
        }

        internal static void Finish(Tween t, bool complete)
        {
            if (!t.alive)
            {
                return;
            }
            Drop(t);
            if (complete && !t.TargetGone)
            {
                t.Complete();
            }
        }

        internal static void Clear()
        {
            foreach (var t in tweens)
            {
                t.alive = false;
            }
            tweens.Clear();
            runner = null;
        }

        internal static float Lerp(float a, float b, float e) => e == 1f ? b : a + (b - a) * e;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e) => e == 1f ? b : a + (b - a) * e;
        internal static Color Lerp(Color a, Color b, float e) => e == 1f ? b : new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Delays here advance by Time.deltaTime, so they slow or stop with Time.timeScale.
        /// DOTween's DelayedCall ignores time scale by default.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback) => DOTween.Add(new Tween { delay = delay, onComplete = callback });
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero, to = Vector3.one * endValue;
            return DOTween.Make(target, duration, () => from = target.localScale, e => target.localScale = DOTween.Lerp(from, to, e));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.position.y, y =>
            {
                Vector3 v = target.position;
                v.y = y;
                target.position = v;
            }, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.localPosition.y, y =>
            {
                Vector3 v = target.localPosition;
                v.y = y;
                target.localPosition = v;
            }, endValue);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.localRotation.eulerAngles,
                e => target.localRotation = Quaternion.Euler(from + punch * Punch(e, vibrato, elasticity)));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.localScale, e => target.localScale = from + punch * Punch(e, vibrato, elasticity));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.Make(target, duration, () => from = target.color, e => target.color = DOTween.Lerp(from, endValue, e));
        }

        // A damped swing: vibrato half-swings over the tween, pulled back by elasticity, zero at the end.
        static float Punch(float e, int vibrato, float elasticity)
        {
            if (e >= 1f)
            {
                return 0f;
            }
            float wave = Mathf.Sin(e * Mathf.PI * Mathf.Max(1, vibrato));
            return (wave < 0f ? wave * elasticity : wave) * (1f - e);
        }
    }
}
