/*
 * Ends each half of a simulated match and starts the second one by building MatchEvent objects and
 * passing them to MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue. FirstSecondHalfEvents
 * queues an event only once play has passed the half's duration plus extra time, no attack in the
 * penalty area is under way and no coach moves are pending. It then queues either an
 * end-of-first-half or an end-of-game event, whose display callback ends the matching half state.
 * CreateStartSecondHalfEvent moves the running state into the second half, swaps sides, queues the
 * kickoff event and schedules a UI update after a fade delay.
 */
using DG.Tweening;

namespace FootballDrama {
    public static class MatchHalfTimeEvents {
        public static void FirstSecondHalfEvents(TheMatchRunningState RS) {
            // All three conditions must hold before the whistle, so a penalty-area attack or a
            // waiting coach move delays the end of the half.
            if (RS.PlayMinute() > RS.TotalHalfDurationPlusExtra && 
                !RS.IsActionAnAttackInPenaltyArea() && RS.CoachPendingMoves.Count == 0) {
                if (RS.IsFirstHalf()) {
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.CHOOSE_MANOUVRE);
                    RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
                    MatchEvent halfTimeEvent = new MatchEvent(RS.WhoStarts, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, 
                        false, MatchEventType.Get("END_FIRST_HALF"), MatchEvent.HowExcitingKind.EXCITING);
                    // After the whistle, possession goes to the side that did not start the match;
                    // for example, if Calc kicked off, CalcHasPossession becomes false.
                    RS.CalcHasPossession = !RS.CalcStartedMatch;
                    halfTimeEvent.ConcerningCalc = RS.CalcHasPossession;
                    // The half state is ended when the event is displayed, not when it is queued.
                    halfTimeEvent.CallbackOnDisplay = () => { TheMatch.I.FirstHalfState.End(); };
                    halfTimeEvent.SetRefereeWhistle("REFEREE_WHISTLE_TWO", 2);
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(halfTimeEvent, RS);
                } else if (RS.CurrentPeriod == TheMatchRunningState.Period.SECOND_HALF) {
                    RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
                    MatchEvent fullTimeEvent = new MatchEvent(false, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, 
                        false, MatchEventType.Get("END_GAME"), MatchEvent.HowExcitingKind.EXCITING);
                    fullTimeEvent.SetRefereeWhistle("REFEREE_WHISTLE_THREE", 3);
                    RS.CalcHasPossession = !RS.CalcStartedMatch;
                    fullTimeEvent.ConcerningCalc = RS.CalcHasPossession;
                    fullTimeEvent.CallbackOnDisplay = () => { TheMatch.I.SecondHalfState.End(); };
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(fullTimeEvent, RS);
                }
            }
        }
        
        public static void CreateStartSecondHalfEvent() {
            TheMatchRunningState RS = TheMatch.I.RS;
            RS.CurrentPeriod = TheMatchRunningState.Period.SECOND_HALF;
            TheMatch.I.SecondHalfState.SetupCompleted(false);
            TheMatch.I.SecondHalfState.Run();
            PitchManager.I.SwitchSides(RS);
            RS.CreateATeamsActionIfNeeded();
            // The second-half kickoff concerns the opposite of WhoStarts, the side that did not
            // start the first half.
            MatchEvent startSecondHalfEvent = new MatchEvent(!RS.WhoStarts,
                RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                true, MatchEventType.Get("START_SECOND_HALF"), MatchEvent.HowExcitingKind.EXCITING);
            startSecondHalfEvent.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);
            // Both teams' malus values are cleared at the moment the kickoff event is shown.
            startSecondHalfEvent.CallbackOnDisplay = () => {
                RS.Calc.GetConfig().ResetMalus();
                RS.Opposition.GetConfig().ResetMalus();
            };
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(startSecondHalfEvent, RS);
            // DOTween's DelayedCall waits the UI fade-button time before UpdateUIAndDoCallbacks
            // runs.
            DOVirtual.DelayedCall(
                FVManager.I().UISettings.FadeButton,
                MatchEventUIWriter.UpdateUIAndDoCallbacks);
        }
    }
}
