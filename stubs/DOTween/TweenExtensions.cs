// Stand-in for DOTween (DG.Tweening): settings and controls of a tween. Like DOTween's, they do nothing on a null or killed tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Valid(Tween t)
        {
            return t != null && t.active;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Valid(t))
                t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Valid(t))
                t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (Valid(t))
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (Valid(t))
                t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (Valid(t))
                t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (Valid(t))
                t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t))
                t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t))
                t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t))
                t.onComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Valid(t))
                t.onRewind = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Valid(s) && Valid(t))
                s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (Valid(s) && Valid(t))
                s.Insert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Valid(s))
                s.AppendInterval(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete && t.loops >= 0)
                t.Goto(t.FullDuration(), true);
            DOTween.DoKill(t);
        }

        /// <summary>
        /// Unlike DOTween's Play, which leaves a tween's direction alone, this stub always turns
        /// the tween forward, as PlayForward would, and resumes it whenever it is not complete.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.isBackwards = false;
                t.isPlaying = !t.isComplete;
            }
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t != null && t.active)
            {
                t.isBackwards = true;
                t.isComplete = false;
                t.isPlaying = t.fullPosition > 0;
            }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null && t.active)
            {
                t.Rewind(includeDelay);
                t.isPlaying = true;
            }
        }
    }
}
