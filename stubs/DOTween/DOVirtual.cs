// Stand-in for DG.Tweening.DOVirtual (DOTween): tweens with no target, such as delayed calls.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Calls the callback after the delay (at the end of each loop, if loops are set)</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var tween = new Tween { duration = delay, onStepComplete = callback, isIndependentUpdate = ignoreTimeScale, ease = Ease.Linear };
            DOTween.Add(tween);
            return tween;
        }
    }
}
