/*
 * Resolves a ball-keeping manoeuvre into an outcome: staying, advancing, moving backwards, being
 * fouled or losing the ball. DetermineManoeuvreOutcome wraps the factor-based roll with a static
 * streak counter that turns the third stay outcome in a row into LOST_CONTROL. The factor roll
 * refreshes dominance and scales each side by its tactic levels. It also adds configured bonuses
 * for the manoeuvre and pitch zone and a weather stamina edge, then compares two random draws. A
 * won draw is refined into a free kick, a foul, backwards, stay or advance, using EndogenousAI's
 * foul checks.
 */
using UnityEngine;

namespace FootballDrama
{
    public static class ManoeuvreHandler
    {
        public enum ManoeuvreOutcome
        {
            NONE, SUCCESS_STAY, SUCCESS_STAY_OPENING, SUCCESS_BACKWARDS, SUCCESS_ADVANCE, SUCCESS_FOULED, SUCCESS_FOULED_FREE_KICK, LOST_CONTROL, LOST_CONTROL_FOULED
        }

        /// <summary>
        /// Counts consecutive SUCCESS_STAY or SUCCESS_STAY_OPENING results across calls, for the
        /// match held in countedMatch.
        /// </summary>
        private static int numberOfTimesSamePossAndStayOrOpening;
        private static TheMatchRunningState countedMatch;

        public static ManoeuvreOutcome DetermineManoeuvreOutcome(TheMatch.TypeOfManoeuvre manoeuvre, TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            MatchSceneTester.ResetManouvreInitiativeDebug();

            // Compares references, so a new running state restarts the streak and it never carries
            // over between matches.
            if (countedMatch != RS)
            {
                countedMatch = RS;
                numberOfTimesSamePossAndStayOrOpening = 0;
            }

            ManoeuvreOutcome result = DetermineManoeuvreOutcomeByFactors(manoeuvre, defence, RS);


            if(result == ManoeuvreOutcome.SUCCESS_STAY || result == ManoeuvreOutcome.SUCCESS_STAY_OPENING)
            {
                numberOfTimesSamePossAndStayOrOpening ++;
                // Example: stay, opening, stay gives counts 1, 2 and 3, so the third becomes
                // LOST_CONTROL and the streak resets; any other outcome in between resets it to 0.
                if(numberOfTimesSamePossAndStayOrOpening >= 3)
                {
                    MatchSceneTester.AddResult($"Too many repetitions manouvreResult {ManoeuvreOutcome.LOST_CONTROL}");
                    result = ManoeuvreOutcome.LOST_CONTROL;
                    numberOfTimesSamePossAndStayOrOpening = 0;
                }
            }
            else numberOfTimesSamePossAndStayOrOpening = 0;

            MatchSceneTester.AddResult($"end manouvreResult {result}");
            return result;
        }

        private static ManoeuvreOutcome DetermineManoeuvreOutcomeByFactors(TheMatch.TypeOfManoeuvre manoeuvre, TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            RS.RecomputeDominance();

            // ATTACK
            ClubInstanceConfig attackControl;
            int attackDominance;
            if(RS.CalcHasPossession)
            {
                attackControl = RS.CalcConfig;
                attackDominance = RS.LastComputedDominanceCalc;
            }
            else 
            {
                attackControl = RS.OppConfig;
                attackDominance = RS.LastComputedDominanceOpp;
            }

            MatchSceneTester.AddFactor($"A Dominance {attackDominance} P {attackControl.Pressure.CurrentLevelPerc:N} F {attackControl.Focus.CurrentLevelPerc:N} S {attackControl.Surprise.CurrentLevelPerc:N}");


            // DEFENCE
            ClubInstanceConfig defenceControl;
            int defenceDominance;
            if(RS.CalcHasPossession)
            {
                defenceControl = RS.OppConfig;
                defenceDominance = RS.LastComputedDominanceOpp;
            }
            else
            {
                defenceControl = RS.CalcConfig;                
                defenceDominance = RS.LastComputedDominanceCalc;
            }

            MatchSceneTester.AddFactor($"D Dominance {defenceDominance} P {defenceControl.Pressure.CurrentLevelPerc:N} F {defenceControl.Focus.CurrentLevelPerc:N} S {defenceControl.Surprise.CurrentLevelPerc:N}");


            bool controlChangesArea = Random.Range(0f, 1f) < TheMatch.I.Likelyhoods.RangeThatControlChangesArea;
            // Drawn before any early return, and a defence with higher Focus makes the opening
            // variant less likely. It is used only when a CONTROL roll is won.
            bool prefersCautiousOption = Random.Range(0f, 1f) > defenceControl.Focus.CurrentLevelPerc;


            // This shortcut skips the rolls, so it can never produce a foul or a loss, but its
            // result still counts toward the stay streak.
            if(manoeuvre == TheMatch.TypeOfManoeuvre.CONTROL && controlChangesArea)
            {
                MatchSceneTester.AddResult($"control & stay direct {ManoeuvreOutcome.SUCCESS_STAY}");
                return ManoeuvreOutcome.SUCCESS_STAY;
            }


            float pressureAndFocusAverage = (attackControl.Focus.CurrentLevelPerc + attackControl.Pressure.CurrentLevelPerc)/2;
            float attackWave = manoeuvre == TheMatch.TypeOfManoeuvre.RISK ? attackControl.Surprise.CurrentLevelPerc : pressureAndFocusAverage;
            // Unlike initiatives, dominance is not doubled here; the 0.1 floor keeps a zero wave
            // from wiping it out.
            int aResultingDominance = (int)(attackDominance * Mathf.Max(0.1f, attackWave));

            // bonuses
            aResultingDominance += TheMatch.I.Config.KeepingControlBonus;
            MatchSceneTester.AddAttack($"KeepingControlBonus {TheMatch.I.Config.KeepingControlBonus}");

            if(manoeuvre == TheMatch.TypeOfManoeuvre.CONTROL)
            {                
                aResultingDominance += TheMatch.I.Config.CautiousControlBonus;
                MatchSceneTester.AddAttack($"CautiousControlBonus {TheMatch.I.Config.CautiousControlBonus}");
            }
            // The defence-zone bonus takes precedence; midfield is checked only when the ball is
            // not in the controller's defence zone.
            if(RS.IsCurrentZoneDefenseOfController())
            {                
                aResultingDominance += TheMatch.I.Config.DefenseControlBonus;
            }
            else if(PitchState.IsMidfieldZone(RS.CurrentPitchState.CurrentPosition()))
            {                
                aResultingDominance += TheMatch.I.Config.MidfieldControlBonus;
            }

            MatchSceneTester.AddAttack($"pressureAndFocusAverage {pressureAndFocusAverage} attackWave {attackWave} aResultingDominance {aResultingDominance}");

            float pressureAndFocusAverageDefence = (defenceControl.Focus.CurrentLevelPerc + defenceControl.Pressure.CurrentLevelPerc)/2;
            float defenceWave = defence == TheMatch.TypeOfDefence.TACKLE ? defenceControl.Focus.CurrentLevelPerc : pressureAndFocusAverageDefence;

            // In snow or storm the side with more Stamina gets +1, and equal stamina gives neither
            // side the point. The attacker's point is added to its final value. The defender's
            // point goes to its dominance before scaling, so it is worth less than one when
            // defenceWave is below 1.
            if(RS.MatchWeather == TheMatchRunningState.Weather.SNOWING || RS.MatchWeather == TheMatchRunningState.Weather.STORM)
            {
                string message = $"Stamina dominance +1 bonus ({RS.MatchWeather})";
                if(RS.CalcHasPossession)
                {
                    if(RS.CalcLocalMatchState.Stamina > RS.OppLocalMatchState.Stamina)
                    {
                        aResultingDominance ++;
                        MatchSceneTester.AddAttack(message);
                    }
                    else if(RS.CalcLocalMatchState.Stamina < RS.OppLocalMatchState.Stamina)
                    {
                        defenceDominance ++;
                        MatchSceneTester.AddDefence(message);
                    }
                }
                else
                {
                    if(RS.CalcLocalMatchState.Stamina < RS.OppLocalMatchState.Stamina)
                    {
                        aResultingDominance ++;
                        MatchSceneTester.AddAttack(message);
                    }
                    else if(RS.CalcLocalMatchState.Stamina > RS.OppLocalMatchState.Stamina)
                    {
                        defenceDominance ++;
                        MatchSceneTester.AddDefence(message);
                    }
                }
            }

            // No flat bonuses are added to the defence here.
            int dResultingDominance = (int)(defenceDominance * Mathf.Max(0.1f, defenceWave)); 

            if(RS.CalcHasPossession)
            {
                MatchActionDetailManager.I.LatestCalcActionMaxResult = aResultingDominance;
                MatchActionDetailManager.I.LatestOppActionMaxResult = dResultingDominance;
            }
            else
            {
                MatchActionDetailManager.I.LatestCalcActionMaxResult = dResultingDominance;
                MatchActionDetailManager.I.LatestOppActionMaxResult = aResultingDominance;
            }


            int manoeuvreResult = Random.Range(0, aResultingDominance);
            int defenceResult = Random.Range(0, dResultingDominance);

            MatchSceneTester.AddDefence($"pressureAndFocusAverageDefence {pressureAndFocusAverageDefence} defenceWave {defenceWave} dResultingDominance {dResultingDominance}");
            MatchSceneTester.AddResult($" manoeuvreResult {manoeuvreResult} defenceResult {defenceResult}");

            // latest action result, for scene tester
            if(RS.CalcHasPossession)
            {
                // Here the attacker wins ties (>= below), so the attacker's roll is the one
                // recorded plus one.
                MatchActionDetailManager.I.LatestCalcActionResult = manoeuvreResult + 1;
                MatchActionDetailManager.I.LatestOppActionResult = defenceResult;
            }
            else
            {
                MatchActionDetailManager.I.LatestCalcActionResult = defenceResult;
                MatchActionDetailManager.I.LatestOppActionResult = manoeuvreResult + 1;
            }

            if(manoeuvreResult >= defenceResult)
            {
                // cross on sheets, fouled
                if(EndogenousAI.IsFreeKickWithGoalChance(defence, RS))
                        return ManoeuvreOutcome.SUCCESS_FOULED_FREE_KICK;

                // The free kick with goal chance is checked first, so it takes precedence over a
                // standard foul; standard fouls are never called in the first five minutes.
                bool isFouled = false;
                if(RS.PlayMinute() > 5) isFouled = EndogenousAI.IsStandardFoul(defence, RS);

                if(isFouled)
                {
                    // IsStandardFoul measures its minimum gap from this value.
                    RS.LastFoulAtMinute = RS.PlayMinute();
                    return ManoeuvreOutcome.SUCCESS_FOULED;
                }

                // advance in area, else backwards (only when controling and there's no fouls)
                if(manoeuvre == TheMatch.TypeOfManoeuvre.CONTROL)
                {
                    // perc of backwards, alwayes lower then staying/oppening
                    int chanceOfBackwards = Random.Range(0, 4);
                    // The draw yields 0 to 3, so backwards comes one time in four; the other three
                    // split between opening and stay by prefersCautiousOption.
                    if(chanceOfBackwards == 0)
                        return ManoeuvreOutcome.SUCCESS_BACKWARDS;
                    else 
                    {
                        if(prefersCautiousOption) return ManoeuvreOutcome.SUCCESS_STAY_OPENING;
                        else return ManoeuvreOutcome.SUCCESS_STAY;                        
                    }                    
                }
                else return ManoeuvreOutcome.SUCCESS_ADVANCE;
            }
            else return ManoeuvreOutcome.LOST_CONTROL;
        }
    }
}
