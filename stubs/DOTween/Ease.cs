// Stand-in for DOTween: the ease curves, each by its usual formula.
using System;

namespace DG.Tweening
{
    // In, Out, InOut per family, in this order (EaseFunctions relies on it); the values no script uses
    // are left out.
    public enum Ease
    {
        Linear = 1,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, InOutQuart = InQuart + 2,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo,
        InOutElastic = InExpo + 8,
        OutBack = InOutElastic + 2
    }

    internal static class EaseFunctions
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>Eased progress for t in 0..1; 0 and 1 map to 0 and 1 exactly.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (ease <= Ease.Linear || t <= 0f || t >= 1f)
                return ease <= Ease.Linear ? t : t <= 0f ? 0f : 1f;
            var family = ((int)ease - 2) / 3;
            var kind = ((int)ease - 2) % 3;
            if (kind == 0)
                return In(family, t);
            if (kind == 1)
                return 1f - In(family, 1f - t);
            // The symmetric halves, except elastic, whose in-out curve uses its own constants.
            if (ease == Ease.InOutElastic)
            {
                var s = (float)Math.Sin((20f * t - 11.125f) * (2f * Math.PI / 4.5f));
                return t < 0.5f
                    ? -(float)Math.Pow(2, 20f * t - 10f) * s / 2f
                    : (float)Math.Pow(2, -20f * t + 10f) * s / 2f + 1f;
            }
            return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
        }

        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1:
                case 2:
                case 3:
                case 4:
                    return (float)Math.Pow(t, family + 1);
                case 5:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                default:
                    return t * t * ((BackOvershoot + 1) * t - BackOvershoot);
            }
        }
    }
}
