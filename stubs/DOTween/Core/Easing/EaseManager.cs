// Stand-in for DOTween's ease evaluation (DG.Tweening.Core.Easing): the Ease curves as functions of time.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>
        /// DOTween's EaseManager.Evaluate takes the elapsed time, duration, overshoot or amplitude
        /// and period as arguments; this stub takes only the elapsed share and fixes Back's
        /// overshoot and Elastic's period to these values.
        /// </summary>
        const double BackOvershoot = 1.70158;
        const double ElasticPeriod = 0.3;

        /// <summary>Returns the eased value (0 to 1, beyond for Back and Elastic) for the given elapsed percentage</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease == Ease.Linear) return t;
            int family = ((int)ease - 2) / 3;
            switch (((int)ease - 2) % 3)
            {
                case 0: return (float)In(family, t);
                case 1: return (float)(1 - In(family, 1 - t));
                default: return (float)(t < 0.5f ? In(family, t * 2) / 2 : 1 - In(family, 2 - t * 2) / 2);
            }
        }

        static double In(int family, double t)
        {
            switch (family)
            {
                case 0: return 1 - Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : Math.Pow(2, 10 * (t - 1));
                case 6: return 1 - Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7:
                    if (t <= 0 || t >= 1) return t;
                    return -Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - ElasticPeriod / 4) * 2 * Math.PI / ElasticPeriod);
                case 8: return t * t * ((BackOvershoot + 1) * t - BackOvershoot);
                default: return 1 - BounceOut(1 - t);
            }
        }

        static double BounceOut(double t)
        {
            if (t < 1 / 2.75) return 7.5625 * t * t;
            if (t < 2 / 2.75) return 7.5625 * (t -= 1.5 / 2.75) * t + 0.75;
            if (t < 2.5 / 2.75) return 7.5625 * (t -= 2.25 / 2.75) * t + 0.9375;
            return 7.5625 * (t -= 2.625 / 2.75) * t + 0.984375;
        }
    }
}
