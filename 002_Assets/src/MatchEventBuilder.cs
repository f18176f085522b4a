/*
 * Turns a built MatchEvent into a recorded fact. It applies any card to the right side's state,
 * stamps the start minute, advances the clock by the scaled duration, has MatchCommenter write the
 * text, recomputes configuration, and appends the event to the current team action. Builders call
 * MakeEventHappenAndAddToDisplayQueue after setting all event fields.
 */
using OL;

namespace FootballDrama {

  public static class MatchEventBuilder {
    public enum Direction {
      ADVANCE, STAY, BACKWARDS
    }

    public static void MakeEventHappenAndAddToDisplayQueue(MatchEvent matchEvent, TheMatchRunningState RS) {

      if (matchEvent.CardPlayed != null) {
        if (matchEvent.ConcerningCalc) {
          PlayCardOnState(RS.CalcLocalMatchState, matchEvent);
        } else {
          PlayCardOnState(RS.OppLocalMatchState, matchEvent);
        }
      }

      // The minute is taken before AddPlayMinutes, so it is the start of the event. A type lasting
      // 1.5 minutes with a factor of 2 advances the clock by 3.
      matchEvent.HappenedAtMinute = RS.PlayMinute();

      float dur = matchEvent.Type.DurationInMinutes;
      dur *= TheMatch.I.Config.EventDurationFactorizer;
      RS.AddPlayMinutes(dur, matchEvent.Type.ExtraTime);
      MatchCommenter.WriteUpEvent(matchEvent, RS);
      TheMatch.I.Config.RecomputeAllAtNewMinute(dur, RS.Calc.ID, RS.Opposition.ID);
      RS.CreateATeamsActionIfNeeded().MatchEvents.Add(matchEvent);
    }

    static void PlayCardOnState(TeamMatchState localMatchState, MatchEvent matchEvent) {
      TheMatchRunningState RS = TheMatch.I.RS;
      // Success counters are kept only for the calc side. A formation card that succeeds becomes
      // that side's last adopted formation.
      bool cardPlayedSuccess = localMatchState.TryCardOnThisState(matchEvent.CardPlayed);
      matchEvent.CardSuccessfull = cardPlayedSuccess;
      if (cardPlayedSuccess) {
        if (matchEvent.ConcerningCalc) {
          RS.CurrentMatch.NumberOfCalcCardsPlayedSuccess++;
        }

        matchEvent.CardPlayed.FillUpSuccessDescription(matchEvent.Type);
        localMatchState.SuccessfullyApplyCard(matchEvent.CardPlayed);

        if (matchEvent.CardPlayed.IsFormation) {
          if (matchEvent.ConcerningCalc) {
            RS.LastAdoptedFormationCalc = matchEvent.CardPlayed;
          } else {
            RS.LastAdoptedFormationOpp = matchEvent.CardPlayed;
          }
        }
      } else {
        if (matchEvent.ConcerningCalc) {
          RS.CurrentMatch.NumberOfCalcCardsPlayedFailure++;
        }
        matchEvent.CardPlayed.FillUpFailureDescription(matchEvent.Type);
      }
    }
  }
}
