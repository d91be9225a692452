// Stand-in for DOTween (DG.Tweening): the tween list, driven once a frame by a hidden MonoBehaviour, and the eases.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only eight eases, with Linear as value 0. DOTween's Ease has many more and
    /// begins with Unset, so the numeric values differ from the library's.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutCubic,
        InOutCubic,
        InExpo,
        InCirc,
        OutBack,
        OutBounce
    }

    public static class DOTween
    {
        internal const Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static GameObject s_Runner;

        private sealed class DOTweenComponent : MonoBehaviour
        {
            private void Update()
            {
                foreach (Tween t in s_Tweens.ToArray())
                {
                    // Safe mode: a tween whose target was destroyed is killed, and a sequence with such a tween in it.
                    if (t.target is UnityEngine.Object o && o == null || t is Sequence s && s.HasDestroyedTarget())
                        DoKill(t);
                    else if (t.active && t.isPlaying)
                        t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }

            private void OnDestroy()
            {
                s_Tweens.Clear();
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (s_Runner == null)
            {
                s_Runner = new GameObject("[DOTween]");
                s_Runner.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(s_Runner);
            }
            s_Tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        internal static void DoKill(Tween t)
        {
            t.active = false;
            t.isPlaying = false;
            s_Tweens.Remove(t);
            (t as Sequence)?.KillNested();
        }

        internal static TweenerCore<T, T, TOptions> Tweener<T, TOptions>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where TOptions : struct
        {
            TweenerCore<T, T, TOptions> t = Add(new TweenerCore<T, T, TOptions>(getter, setter, endValue, duration, lerp));
            t.target = target;
            return t;
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t)); }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
        internal static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener<float, FloatOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweener<int, NoOptions>(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener<Vector2, VectorOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener<Vector3, VectorOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener<Color, ColorOptions>(null, getter, setter, endValue, duration, Lerp);
        }

        // Shakes around the start value: a new random offset within strength at each of the vibrato steps per second,
        // shrinking towards the end when fadeOut; it ends on the start value.
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is never read in this stub, whereas DOTween uses it to vary the direction
            // of each shake.
            int step = -1;
            Vector3 offset = Vector3.zero;
            return Tweener<Vector3, VectorOptions>(null, getter, setter, Vector3.zero, duration, (start, none, t) =>
            {
                if (t >= 1)
                    return start;
                int now = (int)(t * vibrato * duration);
                if (now != step)
                {
                    step = now;
                    float scale = fadeOut ? 1 - t : 1;
                    offset = new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f)) * scale;
                }
                return start + offset;
            }).SetEase(Ease.Linear);
        }

        private static int ForEach(object targetOrId, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return ForEach(targetOrId, t => t.Kill(complete));
        }

        public static int Pause(object targetOrId)
        {
            return ForEach(targetOrId, t => t.isPlaying = false);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutCubic:
                    return (t - 1) * (t - 1) * (t - 1) + 1;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InExpo:
                    return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.InCirc:
                    return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    return (t - 1) * (t - 1) * ((s + 1) * (t - 1) + s) + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f)
                        return 7.5625f * t * t;
                    if (t < 2 / 2.75f)
                        return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f)
                        return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default:
                    return -t * (t - 2);
            }
        }
    }
}
