// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform, Material and Light, which set their target.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale.x,
                x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale.y,
                y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
                endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.x,
                x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        /// <summary>Turns the local rotation to Euler(endValue) the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new TweenerCore<Quaternion>(target, () => target.localRotation, q => target.localRotation = q,
                Quaternion.Euler(endValue), duration, ValueMath.Slerp, ValueMath.Add);
        }

        /// <summary>Moves the world position along a curve from where the transform is when the
        /// tween starts through each point of `path`, at an even speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            return new PathTweener(target, path, duration, new PathOptions(pathType));
        }

        /// <summary>Kills the tweens whose target is this component (see DOTween.Kill).</summary>
        public static void DOKill(this Component target)
        {
            // DOTween's DOKill takes a complete flag and returns how many tweens it killed; this
            // stub takes no flag and returns nothing.
            DOTween.Kill(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, () => target.color, c => target.color = c,
                endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        public static Tweener DOShadowStrength(this Light target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.shadowStrength, s => target.shadowStrength = s,
                endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }

        static Tweener Axis(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(target, getter, setter, endValue, duration, ValueMath.Lerp, ValueMath.Add);
        }
    }
}
