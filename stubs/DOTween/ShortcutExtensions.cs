// Stand-in for DG.Tweening.ShortcutExtensions (DOTween): the tweens on Transform and Camera values the project starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, v => target.position = Snap(v, snapping), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position.x, v => target.position = With(target.position, 0, Snap(v, snapping)), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position.y, v => target.position = With(target.position, 1, Snap(v, snapping)), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.y, v => target.localPosition = With(target.localPosition, 1, Snap(v, snapping)), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, v => target.localScale = With(target.localScale, 0, v), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, v => target.localScale = With(target.localScale, 1, v), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Rotation(mode), target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Rotation(mode), target);
        }

        /// <summary>Pushes the scale by punch and springs back to the start, vibrato times; elasticity (0 to 1) is how far it swings back past the start</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, punch, duration, (start, end, t) => start + end * PunchWave(t, vibrato, elasticity), target);
        }

        /// <summary>Shakes the local position by strength, vibrato times, then puts it back; randomness (0 to 180) turns each shake away from the opposite of the previous one</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, target, duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);
        }

        #endregion

        #region Camera

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target.transform, target, duration, strength, vibrato, randomness, false, fadeOut);
        }

        #endregion

        /// <summary>The punch's share at t: a wave that swings vibrato times, dies out and ends at 0</summary>
        internal static float PunchWave(float t, int vibrato, float elasticity)
        {
            if (t >= 1) return 0;
            float wave = Mathf.Sin(t * Mathf.PI * Math.Max(vibrato, 1)) * (1 - t);
            return wave < 0 ? wave * Mathf.Clamp01(elasticity) : wave;
        }

        static Tweener Shake(Transform transform, object target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // This stub makes vibrato offsets whatever the duration, and the lambda below jumps
            // from one offset to the next. DOTween instead scales the count of shakes with the
            // duration and moves smoothly through its shake points.
            var offsets = new Vector3[Math.Max(vibrato, 1)];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < offsets.Length; i++)
            {
                offsets[i] = new Vector3(strength.x * Mathf.Cos(angle * Mathf.Deg2Rad), strength.y * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
            }
            return DOTween.To(() => transform.localPosition, v => transform.localPosition = Snap(v, snapping), Vector3.zero, duration, (start, unused, t) =>
            {
                if (t >= 1 || t < 0) return start;
                int index = Math.Min((int)(t * offsets.Length), offsets.Length - 1);
                return DOTween.Lerp(start, start + offsets[index], fadeOut ? 1 - t : 1);
            }, target);
        }

        /// <summary>Fast turns each axis the shortest way; FastBeyond360 goes through every angle between start and end</summary>
        static Func<Vector3, Vector3, float, Vector3> Rotation(RotateMode mode)
        {
            return (start, end, t) =>
            {
                // Any mode other than Fast goes straight from the start angles to endValue in this
                // stub, so WorldAxisAdd and LocalAxisAdd set the rotation rather than adding
                // endValue to it as DOTween does.
                if (mode == RotateMode.Fast) end = start + new Vector3(DeltaAngle(start.x, end.x), DeltaAngle(start.y, end.y), DeltaAngle(start.z, end.z));
                return DOTween.Lerp(start, end, t);
            };
        }

        static float DeltaAngle(float from, float to)
        {
            return ((to - from) % 360 + 540) % 360 - 180;
        }

        static Vector3 With(Vector3 v, int axis, float value)
        {
            return new Vector3(axis == 0 ? value : v.x, axis == 1 ? value : v.y, v.z);
        }

        internal static float Snap(float value, bool snapping)
        {
            return snapping ? Mathf.Round(value) : value;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}
