// Stand-in for DOTween (DG.Tweening): tweens, sequences, DOTween.To/Kill/Sequence and the hidden updater object.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, OutQuad, OutCubic, InOutCubic, InBack, OutBack, OutElastic }

    public enum LoopType { Restart, Yoyo }

    // Only Fast (shortest way to the end rotation) is used by the scripts.
    public enum RotateMode { Fast }

    public enum PathType { Linear, CatmullRom }

    /// <summary>
    /// A running animation. Time is counted from creation (the delay included); the start value is
    /// taken when the delay has passed, OnStart then fires, OnComplete fires after the last loop.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;          // -1: endless
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative;
        internal TweenCallback onStart, onComplete;
        internal Sequence owner;         // set once nested: the sequence moves it, never the updater
        internal float insertTime;       // where it starts inside its sequence
        internal float elapsed;          // time played so far by the updater, delay included
        internal bool started, completed, killed;

        internal Tween() { DOTween.Register(this); }

        internal bool Active => !killed && !completed;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal float FullDuration => delay + duration * (loops < 0 ? 1 : loops);

        // Takes the start value.
        protected abstract void Begin();
        // Sets the value at eased position p (0 start, 1 end; may overshoot).
        protected abstract void Apply(float p);
        // Sets the final value (the start value when a yoyo ends going back).
        protected virtual void ApplyEnd(bool back) { Apply(back ? 0f : 1f); }

        /// <summary>Moves the tween to `time` seconds after it was played (delay included).</summary>
        internal void Goto(float time)
        {
            if (!Active) return;
            if (TargetGone) { Kill(); return; }
            if (time < delay) return;
            if (!StartOnce()) return;
            float t = time - delay;
            if (duration <= 0f || (loops >= 0 && t >= duration * loops)) { Finish(); return; }
            int loop = (int)(t / duration);
            float p = t / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            Apply(EaseManager.Evaluate(ease, p));
        }

        /// <summary>Jumps to the end and fires OnComplete (endless loops end on the end value).</summary>
        internal void Complete()
        {
            if (!Active) return;
            if (TargetGone) { Kill(); return; }
            if (StartOnce()) Finish();
        }

        internal virtual void Kill()
        {
            if (killed) return;
            killed = true;
        }

        bool StartOnce()
        {
            if (!started)
            {
                started = true;
                Begin();
                Fire(onStart);
            }
            return Active;
        }

        void Finish()
        {
            ApplyEnd(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0);
            completed = true;
            Fire(onComplete);
        }

        // A callback's exception is logged and the tweens go on.
        static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.Log("DOTween: exception in a tween callback: " + e); }
        }
    }

    /// <summary>A tween of one value (see DG.Tweening.Core.TweenerCore and DG.Tweening.Plugins.PathTweener).</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>
    /// Nested tweens placed on a timeline: Append puts one after everything so far, Join puts one
    /// at the start of the last appended. Nested tweens only move with their sequence.
    /// Ease Linear by default; SetLoops is not applied to sequences (no script calls it).
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float lastAppendTime;

        internal Sequence() { ease = Ease.Linear; }

        internal void Append(Tween t)
        {
            lastAppendTime = duration;
            Insert(t, duration);
        }

        internal void Join(Tween t)
        {
            Insert(t, lastAppendTime);
        }

        void Insert(Tween t, float at)
        {
            if (t == null || t == this || t.owner != null || t.started || !t.Active) return;
            t.owner = this;
            if (t.loops < 0) t.loops = 1;
            t.insertTime = at;
            children.Add(t);
            duration = Math.Max(duration, at + t.FullDuration);
        }

        protected override void Begin() { }

        protected override void Apply(float p)
        {
            float time = p * duration;
            foreach (Tween t in children.ToArray()) t.Goto(time - t.insertTime);
        }

        protected override void ApplyEnd(bool back)
        {
            foreach (Tween t in children.ToArray()) t.Complete();
        }

        internal override void Kill()
        {
            if (killed) return;
            base.Kill();
            foreach (Tween t in children) t.killed = true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(null, getter, setter, endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(null, getter, setter, endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(null, getter, setter, endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Kills every running tween whose target is `target` (shortcuts set it; DOTween.To has
        /// none). Tweens nested in a sequence are left to it. The scripts pass only complete = false.
        /// </summary>
        public static void Kill(object target, bool complete = false)
        {
            if (target == null) return;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.owner == null && !t.killed && ReferenceEquals(t.target, target))
                {
                    t.Kill();
                }
            }
        }

        internal static void Register(Tween t)
        {
            if (updater == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            tweens.Add(t);
        }

        // One frame: every free, running tween advances by dt; finished, killed and nested ones
        // leave the list. Tweens made during the step start moving next frame.
        internal static void Step(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.owner != null || !t.Active) continue;
                t.elapsed += dt;
                try { t.Goto(t.elapsed); }
                catch (Exception e)
                {
                    t.Kill();
                    Debug.Log("DOTween: tween killed after an exception: " + e);
                }
            }
            tweens.RemoveAll(t => t.owner != null || !t.Active);
        }
    }

    // The hidden object's behaviour: steps the tweens each frame by the scaled frame time.
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
