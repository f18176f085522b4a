/*
 * Plays back the current team action's match events one at a time through a chain of callbacks
 * rather than a loop. PresentEventAndDoCallbacks shows one event and passes on the index of the
 * next one. Animated events are handed to MatchEventEmulator; all other events go through
 * MessageUpdatingFields and MessageAfterFieldUpdated, whose completion handlers call
 * PresentEventAndDoCallbacks again. MessagePostAnimations types out the commentator text after an
 * animation and then rejoins the same path. Once the index passes the last event, the action is
 * reset and either the half is ended or the player buttons are refreshed.
 */
using System;
using DG.Tweening;
using DG.DeExtensions;
using UnityEngine;

namespace FootballDrama
{
    public static class MatchEventUIWriter
    {
        /// <summary>
        /// Always starts at index 0. Later events are reached only through the completion callbacks
        /// below.
        /// </summary>
        public static void UpdateUIAndDoCallbacks() { PresentEventAndDoCallbacks(0); }

        /// <summary>
        /// Each call shows at most one event and then returns. With three events, the calls come
        /// with 0, 1 and 2, and then with 3, which takes the else branch.
        /// </summary>
        static void PresentEventAndDoCallbacks(int atEvent)
        {
            TheMatchRunningState RS = TheMatch.I.RS;
            // A null event list stops the chain here. Nothing is reset and no buttons are
            // restored.
            if (RS.CreateATeamsActionIfNeeded().MatchEvents == null) {
                DG.Debugging.Delogger.Log(RS, "RS.ATeamsAction == null || RS.ATeamsAction.MatchEvents == null");
                return;
            }
            MatchUIManager.I.UpdateTeamDescriptions(RS);
            
            int matchEventCount = RS.CreateATeamsActionIfNeeded().MatchEvents.Count;
            if (atEvent < matchEventCount) {
                MatchUIButtonsManager.I.TurnPlayerButtonsOff(true);
                MatchEvent me = RS.CreateATeamsActionIfNeeded().MatchEvents[atEvent];
                // Only the last event is flagged. With four events, only index 3 gets true.
                me.WillRemainVisible = atEvent == matchEventCount-1;
                // The index is incremented before the hand-off, so every downstream call receives
                // the index of the next event, not this one.
                atEvent++;
                MatchUIManager.I.InfoPitchText.text = "";

                // An animated event returns here after handing the next index to ShowAnimation.
                // This method itself does not present the following event in that case.
                if (me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.NONE) {
                    MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
                    MatchEventEmulator.ShowAnimation(atEvent, me, RS);
                    return;
                }
                else {
                    MessageUpdatingFields(atEvent, me, RS);
                }
            }
            else {
                // All events have been shown. The action is reset before the descriptions are
                // refreshed, and the rest waits for UncoverStadium's callback.
                RS.ResetAteamsAction();
                MatchUIManager.I.UpdateTeamDescriptions(RS);
                PitchManager.I.UncoverStadium(RS, () => {
                    // This branch covers two cases: the first half has ended and the second is not
                    // yet set up, or the second half has ended. In both, the buttons stay off and
                    // EndHalf runs 3 seconds later. Otherwise the player buttons are updated from
                    // RS.
                    if (TheMatch.I.FirstHalfState.IsEnded() && TheMatch.I.SecondHalfState.IsToBeSetupped()) {
                        MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
                        DOVirtual.DelayedCall(3f, () => { MatchStatsManager.I.EndHalf(); });
                    }
                    else if (TheMatch.I.SecondHalfState.IsEnded()) {
                        MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
                        DOVirtual.DelayedCall(3f, () => { MatchStatsManager.I.EndHalf(); });
                    }
                    else {
                        MatchUIButtonsManager.I.UpdatePlayerButtons(RS);
                    }
                });
            }
        }

        /// <summary>
        /// Does nothing unless the event has an emulator animation. Once the commentator panel has
        /// faded in, it hides the tunnel, may rewrite the event text and types it out. The closing
        /// callback tears down the emulator view and continues with MessageUpdatingFields, passing
        /// atEvent and chatBeforeUpdateFields through unchanged.
        /// </summary>
        public static void MessagePostAnimations(int atEvent, MatchEvent me, TheMatchRunningState RS, bool chatBeforeUpdateFields = false)
        {
            GlobalUISettings UI = FVManager.I().UISettings;
            EmulatorManagerForWorld EM = EmulatorManagerForWorld.I;

            if (me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.NONE) {
                MatchUIManager.I.CommentatorMessage.text = "";
                MatchUIManager.I.CommentatorMessage.SetAlpha(0);
                MatchUIManager.I.CommentatorMessagePanel.SetAlpha(0);
                MatchUIManager.I.CommentatorMessagePanel.transform.DOPunchScale(new Vector3(0.12f, 0.15f), 0.2f, 4, 0.2f);
                MatchUIManager.I.CommentatorMessagePanel.DOFade(1, UI.FadeFast).
                    OnComplete(() => {
                        EM.Tunnell.DOFade(0, 0.5f);
                        EM.Tunnell.transform.DOScaleY(0.2f, 0.5f);
                        MatchUIManager.I.BottomCommenters.gameObject.SetActive(true);

                        // Each of the eleven listed results replaces the event content using the
                        // enum name. Any other result leaves the content as it is.
                        switch (EM.LatestAnimatorMessage) {
                            case EmulatorManager.EmulatorResult.GOAL_BUT_ATTACK_FOUL: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.GOAL_BUT_OFFSIDE: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                            case EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE_ROW_Z: me.Rewrite(EM.LatestAnimatorMessage.ToString()); break;
                        }

                        MatchUIManager.I.CommentatorMessage.alpha = 1;
                        OL.TT.RevealCharactersConfig config = new OL.TT.RevealCharactersConfig(
                            MatchUIManager.I.CommentatorMessage,
                            me.GetContent(),
                            UI.TextCharWriteSpeedSlow,
                            UI.TextCharInducedPause)
                        {
                            AdditionalDelayOnCompletionCallback = 1f
                        };
                        // Runs after typing ends plus the extra 1 second delay. HasBeenPrinted is
                        // later passed as printAll to MatchMessage for events that break up the
                        // action.
                        config.CallbackOnCompletionAfterPause = () => {
                            me.HasBeenPrinted = true;
                            MatchUIManager.I.BottomCommenters.gameObject.SetActive(false);
                            MatchUIManager.I.CommentatorMessagePanel.DOFade(0, UI.FadeFast);
                            MatchUIManager.I.CommentatorMessage.DOFade(0, UI.FadeFast);
                            PitchManager.I.ActionSymbols.gameObject.SetActive(true);
                            EM.EmulatorMask.DOFade(0, UI.FadeFast);
                            OL.TT.FadeOut(MatchUIManager.I.MatchUICover, UI.FadeSlow);
                            MatchUIManager.I.EmulatorSpotLight.DOFade(0, UI.FadeFast);
                            EM.EmulatorCamera.gameObject.SetActive(false);
                            EM.AnnouncementText.text = "...";
                            EM.EmulatorWorld.gameObject.SetActive(false);
                            EM.Announcements.gameObject.SetActive(false);
                            MatchUIManager.I.MatchUIBorder.DOFade(1, 0.5f);
                            MessageUpdatingFields(atEvent, me, RS, chatBeforeUpdateFields);
                        };
                        // The animator is set to state 1 while characters are revealed.
                        // CallbackOnTypeEnded sets it back to 0 before the completion pause.
                        MatchUIManager.I.BottomMainCommenterAnimator.SetInteger("CommenterState", 1);
                        config.CallbackOnTypeEnded = () => {
                            MatchUIManager.I.BottomMainCommenterAnimator.SetInteger("CommenterState", 0);
                        };
                        OL.TT.RevealCharacters(config);
                    });
            }
        }

        /// <summary>
        /// For events that update fields, chatBeforeUpdateFields picks the order. True shows the
        /// message first and updates the fields from its callback. False updates the fields first,
        /// waits 0.5 seconds, covers the stadium and then shows the message.
        /// </summary>
        public static void MessageUpdatingFields(int atEvent, MatchEvent me, TheMatchRunningState RS, bool chatBeforeUpdateFields = false)
        {
            if (me.UpdateFields) {
                PitchManager.I.UncoverStadium(RS);
                MatchUIManager.I.CommentersInfoTip1.DOFillAmount(0, 0);
                if (chatBeforeUpdateFields) {
                    MessageAfterFieldUpdated(me, atEvent, RS, () => { // Callback
                            // The second argument is true when IsCalcHome equals IsFirstHalf. Home
                            // in the first half gives true, home in the second half gives false,
                            // and away in the second half gives true.
                            PitchManager.I.UpdateFields(
                            me.ConcerningCalc,
                            RS.IsCalcHome == RS.IsFirstHalf(),
                            me.Position
                        );
                    });
                }
                else {
                    PitchManager.I.UpdateFields(
                        me.ConcerningCalc,
                        RS.IsCalcHome == RS.IsFirstHalf(),
                        me.Position,
                        () => {
                            DOVirtual.DelayedCall(0.5f,() => {
                                PitchManager.I.CoverStadium();
                                MessageAfterFieldUpdated(me, atEvent, RS);
                            });
                        });
                }
            }
            else {
                MessageAfterFieldUpdated(me, atEvent, RS);
            }
        }

        /// <summary>
        /// Each completion handler ends by presenting the event at atEvent, which is the next
        /// index. The optional callback runs before CallbackOnDisplay. Events that break up the
        /// action get a paused, modal message that runs the callbacks before UpdateTopInfo. Other
        /// events go to BoredomManager and the log, and UpdateTopInfo runs first.
        /// </summary>
        static void MessageAfterFieldUpdated(MatchEvent me, int atEvent, TheMatchRunningState RS, Action callback = null)
        {
            if (me.Type.BreaksUpAction) {
                TheMatch.I.PauseMatch();
                // printAll receives HasBeenPrinted, which MessagePostAnimations sets after it has
                // typed this event out.
                MatchMessageWriter.MatchMessage(me, null, () => {
                        if (callback != null) callback();
                        if (me.CallbackOnDisplay != null) me.CallbackOnDisplay();
                        MatchUIManager.I.UpdateTopInfo(me, RS);
                        PresentEventAndDoCallbacks(atEvent);
                }, me.HasBeenPrinted);
            }
            else {
                BoredomManager.Update(me);
                MatchWriteLog.WriteMatchLog(me, () => {
                        MatchUIManager.I.UpdateTopInfo(me, RS);
                        if (callback != null) callback();
                        if (me.CallbackOnDisplay != null) me.CallbackOnDisplay();
                        PresentEventAndDoCallbacks(atEvent);
                });
            }
        }
    }
}
