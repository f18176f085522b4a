// Stand-in for OL.TT (the studio's framework OL): the toolbox; here the typewriter reveal, the rolling score and the text balloon fit.
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OL
{
    public static partial class TT
    {
        /// <summary>What RevealCharacters types: each character waits CharDelay, punctuation also InducedPause</summary>
        public class RevealCharactersConfig
        {
            public TMP_Text Target;
            public string Text;
            public float CharDelay;
            public float InducedPause;
            /// <summary>When it turns true the whole text shows at once</summary>
            public Func<bool> VerifyEndTypeNow;
            public Action CallbackOnTypeEnded;
            /// <summary>Called AdditionalDelayOnCompletionCallback seconds after the typing ended</summary>
            public Action CallbackOnCompletionAfterPause;
            public float AdditionalDelayOnCompletionCallback = 1f;

            public RevealCharactersConfig(TMP_Text target, string text, float charDelay, float inducedPause)
            {
                Target = target;
                Text = text;
                CharDelay = charDelay;
                InducedPause = inducedPause;
            }
        }

        const string InducedPauseCharacters = ".,;:!?\n";
        static readonly Dictionary<TMP_Text, Tween> typings = new Dictionary<TMP_Text, Tween>();

        /// <summary>Types the text into its target character by character (rich text tags come whole), after delay seconds;
        /// a new typing on the same target replaces the one going on</summary>
        public static void RevealCharacters(RevealCharactersConfig config, float delay = 0f)
        {
            string text = config.Text ?? "";
            List<int> visibleEnds = new List<int>();
            List<float> visibleAt = new List<float>();
            float time = 0f;
            for (int i = 0; i < text.Length; i++)
            {
                int tagClose = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (tagClose > i)
                {
                    i = tagClose;
                    continue;
                }
                time += config.CharDelay;
                visibleEnds.Add(i + 1);
                visibleAt.Add(time);
                if (InducedPauseCharacters.IndexOf(text[i]) >= 0)
                {
                    time += config.InducedPause;
                }
            }

            TMP_Text target = config.Target;
            if (typings.TryGetValue(target, out Tween previous))
            {
                previous.Kill();
            }
            target.text = "";
            float elapsed = 0f;
            int shown = 0;
            Tween typing = null;
            Action typeEnded = () =>
            {
                typings.Remove(target);
                target.text = text;
                config.CallbackOnTypeEnded?.Invoke();
                if (config.CallbackOnCompletionAfterPause != null)
                {
                    DOVirtual.DelayedCall(config.AdditionalDelayOnCompletionCallback, () => config.CallbackOnCompletionAfterPause(), false);
                }
            };
            typing = DOTween.To(() => elapsed, value =>
            {
                elapsed = value;
                if (config.VerifyEndTypeNow != null && config.VerifyEndTypeNow())
                {
                    typing.Kill();
                    typeEnded();
                    return;
                }
                int visible = shown;
                while (visible < visibleAt.Count && visibleAt[visible] <= elapsed)
                {
                    visible++;
                }
                if (visible != shown)
                {
                    shown = visible;
                    target.text = text.Substring(0, visibleEnds[visible - 1]);
                }
            }, time, time).SetEase(Ease.Linear).SetDelay(delay).SetId(DEFAULT_TWEEN_ID).OnComplete(() => typeEnded());
            typings[target] = typing;
        }

        /// <summary>What RollToScore counts: from start to end by step, each number written with its postfix and a feedback sound</summary>
        public class RollToScoreConfig
        {
            public TMP_Text textComponent;
            public int start;
            public int end;
            public int step = 1;
            public string numberpostfix = "";
            public AudioClip feedback;
            public Action callback;
        }

        const float RollStepDuration = 0.05f;

        /// <summary>Counts the number in the text from start to end, one step every RollStepDuration seconds, then callback</summary>
        public static void RollToScore(RollToScoreConfig config)
        {
            int step = Math.Max(1, Math.Abs(config.step));
            int steps = Math.Abs(config.end - config.start) / step;
            int direction = config.end >= config.start ? 1 : -1;
            int written = -1;
            float progress = 0f;
            config.textComponent.text = config.start + config.numberpostfix;
            DOTween.To(() => progress, value =>
            {
                progress = value;
                int atStep = Mathf.Min(steps, (int)progress);
                if (atStep != written)
                {
                    written = atStep;
                    int number = atStep == steps ? config.end : config.start + direction * atStep * step;
                    config.textComponent.text = number + config.numberpostfix;
                    if (config.feedback != null && atStep > 0)
                    {
                        AudioSource.PlayClipAtPoint(config.feedback, Vector3.zero);
                    }
                }
            }, steps, steps * RollStepDuration).SetEase(Ease.Linear).SetId(DEFAULT_TWEEN_ID).OnComplete(() =>
            {
                config.textComponent.text = config.end + config.numberpostfix;
                config.callback?.Invoke();
            });
        }

        /// <summary>Writes the content and sizes the background image to the text plus the margins</summary>
        public static void FitImageToText(TextMeshProUGUI text, string content, float xMargin, float yMargin, Image background)
        {
            text.text = content;
            background.rectTransform.sizeDelta = new Vector2(text.preferredWidth + xMargin, text.preferredHeight + yMargin);
        }
    }
}
