/*
 * Shows one match event as commentary. The main line is revealed character by character in the
 * pitch text box, and an optional colour line can follow. Alongside the text it drives the
 * commenter sprites and animators, the crowd stands and their audio, the whistle with haptics, and
 * power feedback flashes. When everything finishes it restores the layout and writes the event
 * into the match log. WriteMatchLog builds the main reveal config through WriteMainAndColorLog and
 * starts it. That config's completion callback either slides the commenters apart and starts a
 * second reveal for the colour line, or goes straight to CloseMatchLogWriting.
 * MatchUIManager.I.EndTyping is reset at the start and polled by both reveals, so setting it cuts
 * typing short.
 */
using System;
using DG.DeAudio;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static OL.TT;

namespace FootballDrama
{
    public static class MatchWriteLog
    {
        /// <summary>
        /// Fixes the layout to the top variant (isTop true) with a one-second extra delay on the
        /// colour line's completion. The caller's callback is reached only through
        /// CloseMatchLogWriting.
        /// </summary>
        public static void WriteMatchLog(MatchEvent me, Action callback = null)
        {
            TheMatchRunningState RS = TheMatch.I.RS;
            TextMeshProUGUI pitchText = MatchUIManager.I.InfoPitchText;
            Image tip1 = MatchUIManager.I.CommentersInfoTip1;
            Image tip2 = MatchUIManager.I.CommentersInfoTip2;
            // A stored Y of zero is read as "not captured yet", so the resting positions are read
            // once from the live sprites. Every later slide returns to these values, so they must
            // be taken while both sprites are at rest.
            if (Mathf.Approximately(MatchUIManager.I.MainCommenterPosY, 0f))
            {
                MatchUIManager.I.MainCommenterPosY =
                    MatchUIManager.I.MainCommenterImage.gameObject.transform.localPosition.y;
                MatchUIManager.I.ColourCommenterPosY =
                    MatchUIManager.I.ColourCommenterImage.gameObject.transform.localPosition.y;
            }

            RevealCharactersConfig rcc = WriteMainAndColorLog(me, pitchText, tip1, tip2,
                MatchUIManager.I.MainCommenterImage, MatchUIManager.I.ColourCommenterImage,
                MatchUIManager.I.MainCommenterAnimator, MatchUIManager.I.ColourCommenterAnimator,
                MatchUIManager.I.MainCommenterPosY, MatchUIManager.I.ColourCommenterPosY, true, 1, callback, RS);
            // Only content longer than five characters starts the main commenter's talking state.
            // The main config's CallbackOnTypeEnded sets it back to 0.
            if (me.GetContent().Length > 5)
                MatchUIManager.I.MainCommenterAnimator.SetInteger("CommenterState", 1);
            // From here on, the callbacks inside the config drive every remaining step.
            RevealCharacters(rcc);
        }

        /// <summary>
        /// Builds and returns the main-line config without starting it, so the caller must pass it
        /// to RevealCharacters. isTop picks the text margins and the commenter slide distance.
        /// additionalDelayOnCompletionCallbackColour applies only to the colour reveal.
        /// callbackOnTypeEnded fires when colour typing ends, or after the main line's pause when
        /// there is no colour line.
        /// </summary>
        public static RevealCharactersConfig WriteMainAndColorLog(
            MatchEvent me,
            TextMeshProUGUI pitchText,
            Image tip1,
            Image tip2,
            SpriteRenderer MainCommenterImage,
            SpriteRenderer ColourCommenterImage,
            Animator MainCommenterAnimator,
            Animator ColourCommenterAnimator,
            float MainCommenterPosY,
            float ColourCommenterPosY,
            bool isTop,
            float additionalDelayOnCompletionCallbackColour,
            Action callback,
            TheMatchRunningState RS,
            Action callbackOnTypeEnded = null
        )
        {
            GlobalUISettings UI = FVManager.I().UISettings;
            AnimateStands(me, RS);
            // The whistle sound plays once, but the haptic call repeats for WhistleTimes loops of
            // 0.3s each. For example, a value of 3 gives pulses at 0.3s, 0.6s and 0.9s.
            if (!me.GetRefereeWhistle().IsNullOrWhitespace())
            {
                FVAudioManager.Play(me.GetRefereeWhistle());
                DOVirtual.DelayedCall(0.3f, delegate
                    {
                        PlatformHapticManager.I.TriggerImpactMedium();
                    })
                    .SetLoops(me.WhistleTimes);
            }

            GameObject MainGO = MainCommenterImage.gameObject;
            GameObject ColourGO = ColourCommenterImage.gameObject;
            // Hides both tips and clears the text so nothing from the previous event stays visible
            // while the new reveal begins.
            tip1.gameObject.SetActive(false);
            tip2.gameObject.SetActive(false);
            pitchText.text = "";
            string pitchTextContent = me.GetContent();
            // Both reveals' VerifyEndTypeNow read this flag, so a true value left over from an
            // earlier event would end the new reveal at once.
            MatchUIManager.I.EndTyping = false;
            MatchUIManager.I.CommentingCover.DOFade(.7f, UI.FadeMedium);
            MatchUIManager.I.CommentingBackground.rectTransform.parent
                .DOScale(new Vector3(1.05f, 1.05f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo);
            // Freezes the ball animation during commentary. CloseMatchLogWriting sets the speed
            // back to 1.
            BallAnimationManager.I.BallAnimator.speed = 0f;

            string colourContent = me.GetColourContent();
            bool hasColorContent = !string.IsNullOrEmpty(colourContent);
            // Sets the pause after the main line. When a colour line follows, the pause is always
            // the induced pause. Without one, the pause is zero if the event stays visible and the
            // induced pause otherwise.
            return new RevealCharactersConfig(pitchText, pitchTextContent, UI.TextCharWriteSpeedSlow,
                    hasColorContent ? UI.TextCharInducedPause : me.WillRemainVisible ? 0f : UI.TextCharInducedPause)
                {
                    CallbackOnCompletionAfterPause = () =>
                    {
                        // Flashes feedback for both sides using each config's average malus and
                        // the last computed total power.
                        MatchUIManager.I.FlashFeedback(true, RS.CalcConfig.AverageMalus(),
                            RS.LastComputedTotalPowerCalc);
                        MatchUIManager.I.FlashFeedback(false, RS.OppConfig.AverageMalus(),
                            RS.LastComputedTotalPowerOpp);
                        if (me.DoPowerFlashes)
                        {
                            // Six yoyo loops of 0.5s are three round trips to reddish and back,
                            // three seconds in total, ending on the starting colour.
                            MatchUIManager.I.FlashFeedbackPowerBackgroundCalc
                                .DOColor(UI.Reddish, 0.5f).SetLoops(6, LoopType.Yoyo);
                            MatchUIManager.I.FlashFeedbackPowerBackgroundOpponent
                                .DOColor(UI.Reddish, 0.5f).SetLoops(6, LoopType.Yoyo);
                        }

                        if (hasColorContent)
                        {
                            // Waits half a second after the main line's pause. The true argument
                            // makes the delay ignore Unity's time scale.
                            DOVirtual.DelayedCall(0.5f, delegate
                                {
                                    tip1.gameObject.SetActive(false);
                                    pitchText.text = "";
                                    // The slide distance depends on the screen being thinner than
                                    // HD and on isTop. For example, a thin screen with isTop true
                                    // moves the main sprite down by 0.08181818 and the colour
                                    // sprite up by the same amount.
                                    float baseColorShift = OuterCanvasesManager.ThinnerThanHd
                                        ? isTop ? 0.08181818f : 0.45f
                                        : isTop
                                            ? 0.10545454f
                                            : 0.58f;
                                    MainGO.transform.DOLocalMoveY(MainCommenterPosY - baseColorShift, UI.FadeFast);
                                    // The colour reveal is started only when the colour sprite
                                    // finishes moving, so the text never types while the sprites
                                    // are still sliding.
                                    ColourGO.transform.DOLocalMoveY(ColourCommenterPosY + baseColorShift, UI.FadeFast)
                                        .OnComplete(delegate
                                        {
                                            MatchUIManager.I.CommentingBackground.rectTransform.parent
                                                .DOScale(new Vector3(1.05f, 1.05f, 1f), 0.1f)
                                                .SetLoops(2, LoopType.Yoyo);
                                            tip2.gameObject.SetActive(true);
                                            tip2.fillAmount = 0;
                                            tip2.DOFillAmount(1f, 0.3f).SetEase(Ease.InOutSine);
                                            // The colour line uses the same write speed and
                                            // induced pause, plus the extra completion delay
                                            // passed in by the caller.
                                            RevealCharactersConfig rcc = new(pitchText, colourContent,
                                                UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
                                            {
                                                AdditionalDelayOnCompletionCallback =
                                                    additionalDelayOnCompletionCallbackColour,
                                                CallbackOnCompletionAfterPause = () =>
                                                {
                                                    // Closing runs first: it fades the cover, resumes
                                                    // the ball, and schedules the caller's callback and
                                                    // the log entries before the layout is restored.
                                                    CloseMatchLogWriting(me, callback);
                                                    pitchText.text = "";
                                                    tip2.gameObject.SetActive(false);
                                                    // Restores the right margin to 40 for both layouts,
                                                    // undoing the 160 that the top layout uses while the
                                                    // colour line types.
                                                    pitchText.margin = new Vector4(isTop ? 160 : 80,
                                                        pitchText.margin.y,
                                                        40,
                                                        pitchText.margin.w);
                                                    pitchText.alignment = TextAlignmentOptions.Left;
                                                    // Slides back in order: the colour sprite returns
                                                    // first, and only after it lands does the main
                                                    // sprite move back.
                                                    ColourGO.transform.DOLocalMoveY(ColourCommenterPosY, UI.FadeFast)
                                                        .OnComplete(delegate
                                                        {
                                                            MainGO.transform.DOLocalMoveY(MainCommenterPosY,
                                                                UI.FadeFast);
                                                        });
                                                },
                                                VerifyEndTypeNow = () =>
                                                    me.HasBeenPrinted || MatchUIManager.I.EndTyping,
                                            };
                                            // Margins and alignment are set before the reveal
                                            // starts so the first characters already appear in the
                                            // colour layout.
                                            pitchText.margin =
                                                new Vector4(isTop ? 160 : 80, pitchText.margin.y, isTop ? 160 : 40,
                                                    pitchText.margin.w);
                                            pitchText.alignment = TextAlignmentOptions.Left;
                                            ColourCommenterAnimator.SetInteger("CommenterState", 1);
                                            // The assignment replaces anything held in
                                            // CallbackOnTypeEnded, then the caller's delegate is
                                            // appended. A null callbackOnTypeEnded adds nothing.
                                            rcc.CallbackOnTypeEnded = () =>
                                                ColourCommenterAnimator.SetInteger("CommenterState", 0);
                                            rcc.CallbackOnTypeEnded += callbackOnTypeEnded;
                                            RevealCharacters(rcc);
                                        });
                                }
                                , true);
                        }
                        else
                        {
                            // Without a colour line, closing happens here and the caller's
                            // type-ended callback fires now. This is after the main pause, not at
                            // the end of typing as in the colour path.
                            CloseMatchLogWriting(me, callback);
                            callbackOnTypeEnded?.Invoke();
                        }
                    },
                    CallbackOnTypeEnded = () =>
                    {
                        // When main typing ends, the main commenter stops talking and tip1 fills
                        // from 0 to 1 over 0.3s. The colour path hides tip1 again before its own
                        // text starts.
                        MainCommenterAnimator.SetInteger("CommenterState", 0);
                        tip1.gameObject.SetActive(true);
                        tip1.fillAmount = 0;
                        tip1.DOFillAmount(1f, 0.3f).SetEase(Ease.InOutSine);
                    },
                    VerifyEndTypeNow = () => me.HasBeenPrinted || MatchUIManager.I.EndTyping,
                };
        }

        /// <summary>
        /// Sets both stand animators and crowd sounds from the event's owner and non-owner stand
        /// states. A stand whose StandState is already 3 is left unchanged and plays no sound.
        /// </summary>
        private static void AnimateStands(MatchEvent me, TheMatchRunningState RS)
        {
            int ballOwnerStandState = (int)me.BallOwnerStandState;
            int ballNotOwnerStandState = (int)me.BallNotOwnerStandState;
            // Stops supporter and chant audio first so sounds from the previous event do not
            // overlap the new ones.
            DeAudioManager.Stop(DeAudioGroupId.Supporters);
            DeAudioManager.Stop(DeAudioGroupId.CrowdChants);
            // This is true exactly when the event concerns the home side: either calc is home and
            // the event concerns calc, or calc is away and it does not. In that case the owner
            // state goes to the south stand and the non-owner state to the north, otherwise the
            // other way round.
            if (me.ConcerningCalc == RS.IsCalcHome)
            {
                if (PitchManager.I.SouthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.SouthStand.SetInteger("StandState", ballOwnerStandState);
                    // State 2 starts the drum sound and state 1 plays applause; any other value
                    // sets only the animator.
                    switch (ballOwnerStandState)
                    {
                        case 2:
                            FVAudioManager.Play("DRUM_RITUAL", true);
                            break;
                        case 1:
                            FVAudioManager.Play("CROWD_APPLAUSE");
                            break;
                    }
                }

                if (PitchManager.I.NorthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.NorthStand.SetInteger("StandState", ballNotOwnerStandState);
                    switch (ballNotOwnerStandState)
                    {
                        case 2:
                            FVAudioManager.Play("DRUM_RITUAL", true);
                            break;
                        case 1:
                            FVAudioManager.Play("CROWD_APPLAUSE");
                            break;
                    }
                }
            }
            else
            {
                if (PitchManager.I.NorthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.NorthStand.SetInteger("StandState", ballOwnerStandState);
                    switch (ballOwnerStandState)
                    {
                        // On this branch, state 2 also plays SUPPORTER_EXCITED before the drum,
                        // for both stands.
                        case 2:
                            FVAudioManager.Play("SUPPORTER_EXCITED", true);
                            FVAudioManager.Play("DRUM_RITUAL", true);
                            break;
                        case 1:
                            FVAudioManager.Play("CROWD_APPLAUSE");
                            break;
                    }
                }

                if (PitchManager.I.SouthStand.GetInteger("StandState") != 3)
                {
                    PitchManager.I.SouthStand.SetInteger("StandState", ballNotOwnerStandState);
                    switch (ballNotOwnerStandState)
                    {
                        case 2:
                            FVAudioManager.Play("SUPPORTER_EXCITED", true);
                            FVAudioManager.Play("DRUM_RITUAL", true);
                            break;
                        case 1:
                            FVAudioManager.Play("CROWD_APPLAUSE");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fades the commenting cover, resumes the ball animation, then runs the caller's callback.
        /// The callback runs at once unless the event has an emulator animation, in which case it
        /// waits EmulatorDescriptionPostPause.
        /// </summary>
        private static void CloseMatchLogWriting(MatchEvent me, Action callback)
        {
            GlobalUISettings UI = FVManager.I().UISettings;
            MatchUIManager.I.CommentingCover.DOFade(0f, UI.FadeMedium);
            BallAnimationManager.I.BallAnimator.speed = 1f;
            if (me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.NONE)
                DOVirtual.DelayedCall(TheMatch.I.Config.EmulatorDescriptionPostPause,
                    delegate
                    {
                        callback?.Invoke();
                    });
            else
                callback?.Invoke();
            // Log updates always wait the post-pause, whatever the emulator setting. The main line
            // is added with true and the colour line, if any, with false, both tagged with the
            // event minute and side.
            DOVirtual.DelayedCall(TheMatch.I.Config.EmulatorDescriptionPostPause, delegate
            {
                OuterCanvasesManager.I.UpdateMatchLogs();
                MatchLog.AddMatchLog(true, me.HappenedAtMinute,
                    me.ConcerningCalc, me.GetContent());
                if (!string.IsNullOrEmpty(me.GetColourContent()))
                    MatchLog.AddMatchLog(false, me.HappenedAtMinute,
                        me.ConcerningCalc, me.GetColourContent());
            });
        }
    }
}
