// Stand-in for DG.Tweening.Core.TweenerCore (DOTween): a tweener that moves a value, read and written through a getter and setter.
using System;

namespace DG.Tweening.Core
{
    public class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> evaluate;
        readonly T endValue;
        T startValue;

        /// <summary>evaluate(start, end, easedPercentage) gives the value to set</summary>
        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, Func<T, T, float, T> evaluate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.evaluate = evaluate;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void ApplyValue(float easedPercentage)
        {
            setter(evaluate(startValue, endValue, easedPercentage));
        }
    }
}
