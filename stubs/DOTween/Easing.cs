// Stand-in for DOTween (DG.Tweening.Core.Easing): the ease curves.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>
        /// The Back overshoot is fixed at this value here, whereas DOTween lets SetEase or its
        /// default overshoot setting change it.
        /// </summary>
        const float BackOvershoot = 1.70158f;

        /// <summary>Eased position for time fraction t in 0..1 (0 gives 0, 1 gives 1).</summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutCubic:
                {
                    float u = 1f - t;
                    return 1f - u * u * u;
                }
                case Ease.InOutCubic:
                {
                    if (t < 0.5f) return 4f * t * t * t;
                    float u = 2f - 2f * t;
                    return 1f - u * u * u / 2f;
                }
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return 1f + u * u * ((BackOvershoot + 1f) * u + BackOvershoot);
                }
                case Ease.OutElastic:
                    // Period 0.3 of the duration, amplitude 1.
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
                default:
                    return t;
            }
        }
    }
}
