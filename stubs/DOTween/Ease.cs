// Stand-in for DOTween: the ease curves, each by its usual formula.
using System;

namespace DG.Tweening
{
    // In, Out, InOut per family, in this order (EaseFunctions relies on it).
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack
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
            // The symmetric halves, except elastic and back, whose in-out curves use their own constants.
            if (ease == Ease.InOutElastic)
            {
                var s = (float)Math.Sin((20f * t - 11.125f) * (2f * Math.PI / 4.5f));
                return t < 0.5f
                    ? -(float)Math.Pow(2, 20f * t - 10f) * s / 2f
                    : (float)Math.Pow(2, -20f * t + 10f) * s / 2f + 1f;
            }
            if (ease == Ease.InOutBack)
            {
                const float c = BackOvershoot * 1.525f;
                return t < 0.5f
                    ? (float)(Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c)) / 2f
                    : (float)(Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2f;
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
                case 6:
                    return 1f - (float)Math.Sqrt(1 - t * t);
                case 7:
                    return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)));
                default:
                    return t * t * ((BackOvershoot + 1) * t - BackOvershoot);
            }
        }
    }
}
