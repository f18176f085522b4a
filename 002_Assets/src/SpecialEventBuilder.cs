/*
 * Builds card events for a match and queues them for display. RedCard counts the card against the
 * side chosen by concernsCalc and uses the caller's type name for the event. YellowCard always
 * concerns the side that currently has possession and is marked SO_SO rather than EXCITING. Both
 * card events use a single short whistle.
 */
using DG.Tweening;

namespace FootballDrama {
    public static class SpecialEventBuilder {
        public static void RedCard(bool concernsCalc, string type, TheMatchRunningState RS) {
            if (concernsCalc) {
                // The red-card counter is raised before the event is built, so it is already
                // counted when the event is queued.
                RS.CalcLocalMatchState.RedCarded++;
            } else {
                RS.OppLocalMatchState.RedCarded++;
            }
            MatchEvent redCard = new MatchEvent(concernsCalc, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                false, MatchEvent.HowExcitingKind.EXCITING) {
                Type = MatchEventType.Get(type)
            };
            redCard.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(redCard, RS);
        }

        public static void YellowCard(TheMatchRunningState RS) {
            MatchEvent yellowCard = new MatchEvent(RS.CalcHasPossession, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                false, MatchEvent.HowExcitingKind.SO_SO) {
                Type = MatchEventType.Get("YELLOW_CARD_PRESENTATION")
            };
            yellowCard.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(yellowCard, RS);
        }
    }
}
