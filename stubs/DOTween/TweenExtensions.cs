// Stand-in for DG.Tweening.TweenExtensions (DOTween): controls and queries of a tween; a null tween is inactive.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.Kill(complete);
        }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null) t.Complete();
        }

        /// <summary>Plays the tween again from its start, delay included (a killed tween stays dead)</summary>
        public static void Restart(this Tween t)
        {
            if (t != null) t.Restart();
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.isComplete;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            return t == null ? 0 : t.ElapsedPercentage(includeLoops);
        }
    }
}
