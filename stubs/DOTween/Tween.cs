// Stand-in for DG.Tweening.Tween and Tweener (DOTween): a timed change, with delay, loops, ease and callbacks,
// advanced by DOTween's update on the engine loop.
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        internal object id;
        internal object target;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal bool active = true;
        internal bool isComplete;

        bool started;
        float elapsedDelay;
        float position; // Time elapsed in the current loop
        int completedLoops;

        internal Tween()
        {
        }

        /// <summary>Called once, when the tween starts after its delay: reads the start value</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Sets the target's value for the given eased percentage</summary>
        internal virtual void ApplyValue(float easedPercentage)
        {
        }

        internal float ElapsedPercentage(bool includeLoops)
        {
            if (isComplete) return 1;
            float loopPercentage = duration > 0 ? position / duration : 0;
            if (!includeLoops || loops < 0) return loopPercentage;
            return (completedLoops + loopPercentage) / loops;
        }

        internal void Update(float deltaTime)
        {
            if (target is Object unityTarget && unityTarget == null)
            {
                Kill(false);
                return;
            }
            if (isComplete) return;
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            position += deltaTime;
            while (position >= duration)
            {
                if (loops >= 0 && completedLoops + 1 >= loops)
                {
                    Finish();
                    return;
                }
                completedLoops++;
                position = duration > 0 ? position - duration : 0;
                onStepComplete?.Invoke();
                if (!active || duration <= 0) return;
            }
            Goto(position);
            onUpdate?.Invoke();
        }

        /// <summary>Sends the tween to its end (not for infinite loops) and fires its callbacks</summary>
        internal void Complete()
        {
            if (!active || isComplete || loops < 0) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            Finish();
        }

        internal void Restart()
        {
            if (!active) return;
            elapsedDelay = 0;
            position = 0;
            completedLoops = 0;
            isComplete = false;
            if (started) Goto(0);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
            DOTween.Remove(this);
        }

        void Finish()
        {
            Goto(duration);
            completedLoops = loops;
            isComplete = true;
            onUpdate?.Invoke();
            onStepComplete?.Invoke();
            onComplete?.Invoke();
            Kill(false);
        }

        void Goto(float loopPosition)
        {
            float percentage = duration > 0 ? Mathf.Clamp01(loopPosition / duration) : 1;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) percentage = 1 - percentage;
            float eased = easeCurve != null ? easeCurve.Evaluate(percentage) : EaseManager.Evaluate(ease, percentage);
            // Incremental loops go on from the previous end: the value moves by a whole start-to-end span each loop
            ApplyValue(loopType == LoopType.Incremental ? completedLoops + eased : eased);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }
}
