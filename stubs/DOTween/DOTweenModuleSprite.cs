// Stand-in for DG.Tweening.DOTweenModuleSprite (DOTween's sprite module): the tweens on a SpriteRenderer's colour.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Both methods return a plain Tweener, unlike DOTween's typed TweenerCore.
    /// </summary>
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, v => target.color = DOTweenModuleUI.WithAlpha(target.color, v), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, v => target.color = v, endValue, duration, DOTween.Lerp, target);
        }
    }
}
