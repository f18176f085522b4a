// Stand-in for OL.TT (the studio's framework OL): the toolbox; here the fades of canvas groups and of trees of sprites and texts, as DOTween tweens.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace OL
{
    public static partial class TT
    {
        public const string DEFAULT_TWEEN_ID = "OL_TT_TWEEN";

        /// <summary>How FadeInOut fades: a canvas group or a tree of sprites and texts, in or out</summary>
        public class FadeConfiguration
        {
            public enum FadeType { IN, OUT }

            public FadeType Type;
            public CanvasGroup Canvas;
            public Transform TreeOfSpritesAndText;
            public float FadeInDuration = 0.5f;
            public float FadeOutDuration = 0.5f;
            public Ease MovingInEase = Ease.Linear;
            public Action Callback;

            public FadeConfiguration(FadeType type)
            {
                Type = type;
            }
        }

        /// <summary>Activates the group and fades it to alpha; then callback, and with alsoFadeOut it stays visible
        /// for timeBeforeFadeOut seconds and fades out in fadeOutDuration</summary>
        public static void FadeIn(CanvasGroup group, float duration, bool alsoFadeOut = false, float timeBeforeFadeOut = 2f,
            float fadeOutDuration = 0.5f, float alpha = 1f, Action callback = null, string tweenId = null)
        {
            group.gameObject.SetActive(true);
            Tweener fade = group.DOFade(alpha, duration).OnComplete(() =>
            {
                callback?.Invoke();
                if (alsoFadeOut)
                {
                    DOVirtual.DelayedCall(timeBeforeFadeOut, () => FadeOut(group, fadeOutDuration), false).SetId(tweenId ?? DEFAULT_TWEEN_ID);
                }
            });
            fade.SetId(tweenId ?? DEFAULT_TWEEN_ID);
        }

        /// <summary>The same for every sprite and text of the tree, which start transparent</summary>
        public static void FadeIn(Transform tree, float duration, bool alsoFadeOut = false, float timeBeforeFadeOut = 2f,
            float fadeOutDuration = 0.5f, float alpha = 1f, Action callback = null, string tweenId = null)
        {
            SetTreeAlpha(tree, 0f);
            FadeTree(tree, alpha, duration, Ease.Linear, () =>
            {
                callback?.Invoke();
                if (alsoFadeOut)
                {
                    DOVirtual.DelayedCall(timeBeforeFadeOut, () => FadeTree(tree, 0f, fadeOutDuration, Ease.Linear, null, tweenId), false)
                        .SetId(tweenId ?? DEFAULT_TWEEN_ID);
                }
            }, tweenId);
        }

        public static void FadeInCallback(CanvasGroup group, float duration, Action callback = null, string tweenId = null)
        {
            FadeIn(group, duration, false, 0f, 0f, 1f, callback, tweenId);
        }

        /// <summary>Fades the group out, deactivates it, then callback</summary>
        public static void FadeOut(CanvasGroup group, float duration, Action callback = null)
        {
            group.DOFade(0f, duration).SetId(DEFAULT_TWEEN_ID).OnComplete(() =>
            {
                group.gameObject.SetActive(false);
                callback?.Invoke();
            });
        }

        public static void FadeInOut(FadeConfiguration configuration)
        {
            bool fadeIn = configuration.Type == FadeConfiguration.FadeType.IN;
            float alpha = fadeIn ? 1f : 0f;
            float duration = fadeIn ? configuration.FadeInDuration : configuration.FadeOutDuration;
            Ease ease = fadeIn ? configuration.MovingInEase : Ease.Linear;
            if (configuration.Canvas != null)
            {
                if (fadeIn)
                {
                    configuration.Canvas.gameObject.SetActive(true);
                }
                configuration.Canvas.DOFade(alpha, duration).SetEase(ease).SetId(DEFAULT_TWEEN_ID).OnComplete(() =>
                {
                    if (!fadeIn)
                    {
                        configuration.Canvas.gameObject.SetActive(false);
                    }
                    configuration.Callback?.Invoke();
                });
            }
            else
            {
                FadeTree(configuration.TreeOfSpritesAndText, alpha, duration, ease, configuration.Callback, null);
            }
        }

        static void FadeTree(Transform tree, float alpha, float duration, Ease ease, Action callback, string tweenId)
        {
            List<Tweener> fades = new List<Tweener>();
            foreach (SpriteRenderer sprite in tree.GetComponentsInChildren<SpriteRenderer>(true))
            {
                fades.Add(sprite.DOFade(alpha, duration));
            }
            foreach (Graphic graphic in tree.GetComponentsInChildren<Graphic>(true))
            {
                fades.Add(graphic.DOFade(alpha, duration));
            }
            foreach (Tweener fade in fades)
            {
                fade.SetEase(ease).SetId(tweenId ?? DEFAULT_TWEEN_ID);
            }
            Tween done = DOVirtual.DelayedCall(duration, () => callback?.Invoke(), false);
            done.SetId(tweenId ?? DEFAULT_TWEEN_ID);
        }

        static void SetTreeAlpha(Transform tree, float alpha)
        {
            foreach (SpriteRenderer sprite in tree.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
            foreach (Graphic graphic in tree.GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }

    /// <summary>The canvas group fades of TT, called on the group</summary>
    public static class CanvasGroupFades
    {
        public static void FadeIn(this CanvasGroup group, float duration, bool alsoFadeOut = false, float timeBeforeFadeOut = 2f,
            float fadeOutDuration = 0.5f, float alpha = 1f, Action callback = null, string tweenId = null)
        {
            TT.FadeIn(group, duration, alsoFadeOut, timeBeforeFadeOut, fadeOutDuration, alpha, callback, tweenId);
        }

        public static void FadeInCallback(this CanvasGroup group, float duration, Action callback = null, string tweenId = null)
        {
            TT.FadeInCallback(group, duration, callback, tweenId);
        }

        public static void FadeOut(this CanvasGroup group, float duration, Action callback = null)
        {
            TT.FadeOut(group, duration, callback);
        }
    }
}
