// Stand-in for DG.Tweening.DOTweenModuleUI (DOTween's UI module): the tweens on UI values the project starts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each method returns a plain Tweener, unlike DOTween's typed TweenerCore.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp, target);
        }

        /// <summary>Fades the alpha of an Image, a Text or a TextMesh Pro text, leaving its colour</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, v => target.color = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            // Clamps each value it sets rather than the end value, as DOTween does, so an end
            // above 1 reaches 1 before the time ends.
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = Mathf.Clamp01(v), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(ShortcutExtensions.Snap(v, snapping), target.anchoredPosition.y), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, ShortcutExtensions.Snap(v, snapping)), endValue, duration, DOTween.Lerp, target);
        }

        /// <summary>Pushes the anchored position by punch and springs back to the start, as DOPunchScale does</summary>
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            // Offsets follow a wave over time, where DOTween tweens through a path of punch
            // points.
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, (start, end, t) =>
            {
                float wave = ShortcutExtensions.PunchWave(t, vibrato, elasticity);
                return new Vector2(ShortcutExtensions.Snap(start.x + end.x * wave, snapping), ShortcutExtensions.Snap(start.y + end.y * wave, snapping));
            }, target);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = ShortcutExtensions.Snap(v, snapping), endValue, duration, DOTween.Lerp, target);
        }

        internal static Color WithAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}
