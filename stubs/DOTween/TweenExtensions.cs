// Stand-in for DOTween (DG.Tweening): the settings and control extension methods on tweens and sequences.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>Waits `delay` seconds before taking the start value (once, not per loop).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay < 0f ? 0f : delay;
            return t;
        }

        /// <summary>Plays `loops` times (-1: endless); Yoyo plays every other loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        /// <summary>The end value becomes an offset added to the start value.</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null) t.relative = true;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null) s.Append(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null) s.Join(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play as soon as they are made; Play only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        /// <summary>Stops the tween for good (null and dead tweens are ignored).</summary>
        public static void Kill(this Tween t)
        {
            if (t != null) t.Kill();
        }

        /// <summary>True from creation (its delay included) until it completes or is killed; false for null.</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.Active;
        }
    }
}
