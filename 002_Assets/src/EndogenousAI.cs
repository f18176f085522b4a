    /*
     * Decides foul-related random events against the side without possession and applies a
     * standard foul's consequences. Each check first requires a minimum gap in minutes since the
     * last such event, then draws a chance that grows with the defending side's Chaos against a
     * configured range. HandleStandardFoul may give a yellow card, recording its minute and
     * counting it against the defender, and then always builds a free-kick event.
     */
    using UnityEngine;

namespace FootballDrama
{
    public static class EndogenousAI
    {
        // ********************** Wild cards

        public static bool IsYellowCard(TheMatchRunningState RS)
        {
            // The side without possession is the fouling side; once it holds more than four
            // yellows, it is given no further yellow.
            if (RS.CalcHasPossession && RS.OppLocalMatchState.YellowCarded > 4)
                return false;
            if (!RS.CalcHasPossession && RS.CalcLocalMatchState.YellowCarded > 4)
                return false;
            if(RS.PlayMinute() - RS.LastYellowAtMinute <= TheMatch.I.Likelyhoods.MinMinsBetweenYellow)
                return false; 

            int chaos = RS.CalcHasPossession ? RS.OppLocalMatchState.Chaos : RS.CalcLocalMatchState.Chaos;

            // The int draw excludes its upper bound, so the chance is chaos / (range + chaos):
            // range 20 and chaos 5 draw 0..24 and succeed on 0..4, which is 20%. Chaos 0 never
            // gives a card.
            return Random.Range(0, TheMatch.I.Likelyhoods.TackleFoulYellowMaxRange + chaos) < chaos;
        }

        public static bool IsStandardFoul(TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            if (RS.PlayMinute() - RS.LastFoulAtMinute <= TheMatch.I.Likelyhoods.MinMinsBetweenFouls)
                return false;  

            // Only tackles outside an attack in the penalty area count here; tackles inside it are
            // handled by the penalty check.
            if (defence == TheMatch.TypeOfDefence.TACKLE && !RS.IsActionAnAttackInPenaltyArea())
            {
                int chaos;

                if(RS.CalcHasPossession)
                    chaos = RS.OppLocalMatchState.Chaos;
                else
                    chaos = RS.CalcLocalMatchState.Chaos;

                return Random.Range(0, TheMatch.I.Likelyhoods.TackleFoulMaxRange + chaos) < chaos;
            }
            else
                return false;
        }

        public static bool IsFreeKickWithGoalChance(TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            return
                defence == TheMatch.TypeOfDefence.TACKLE &&
                RS.IsActionInFreeKickShotArea()
                && Random.Range(0f, 1f) < TheMatch.I.Likelyhoods.BasicChanceOfFreeKickWithGoalChance();
        }

        public static void HandleStandardFoul(TheMatchRunningState RS)
        {
            if (IsYellowCard(RS))
            {
                RS.LastYellowAtMinute = RS.PlayMinute();
                if (RS.CalcHasPossession)
                    RS.OppLocalMatchState.YellowCarded++;
                else
                    RS.CalcLocalMatchState.YellowCarded++;
                SpecialEventBuilder.YellowCard(RS); 
            }

            // free kick
            ManoeuvreEventBuilder.FreeKickNoShot(RS);
        }
    }
}
