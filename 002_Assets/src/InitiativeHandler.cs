/*
 * Resolves an attacking initiative into one outcome: a hero or team goal, no goal, a corner, an
 * offside or a penalty. DetermineInitiativeOutcome refreshes dominance on the shared running state
 * and scales each side's dominance by its tactic's levels. It then draws a roll for each side and
 * compares them, and a winning roll still needs a second goal-chance draw. It writes maxima and
 * rolls to MatchActionDetailManager and diagnostics to MatchSceneTester, and updates counters on
 * the running state. IsPenalty and IsRedCard are chance checks; HandlePenalty may give a red card
 * and then always starts the penalty event.
 */
using UnityEngine;

namespace FootballDrama
{
    public static class InitiativeHandler
    {
        public enum InitiativeOutcome
        {
            NONE, GOAL_HERO, GOAL_TEAM, NO_GOAL, CORNER, OFFSIDE, PENALTY
        }

        public static InitiativeOutcome DetermineInitiativeOutcome(TheMatch.TypeOfAttack attack, TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            FVManager fVManager = FVManager.I();

            MatchSceneTester.ResetManouvreInitiativeDebug();

            // Dominance must be refreshed before the LastComputedDominance values below are read;
            // both sides' values come from this call.
            RS.RecomputeDominance();

            // ATTACK \ OFFENCE
            ClubInstanceConfig attackControl;
            TeamMatchState attackingMatchState;
            int attackDominance;
            if(RS.CalcHasPossession)
            {
                attackControl = RS.CalcConfig;
                attackingMatchState = RS.CalcLocalMatchState;
                attackDominance = RS.LastComputedDominanceCalc;
            }
            else 
            {
                attackControl = RS.OppConfig;
                attackingMatchState = RS.OppLocalMatchState;
                attackDominance = RS.LastComputedDominanceOpp;
            }
            // Counted for every initiative, whether the roll is won or lost.
            attackingMatchState.NumberOfShots++;

            MatchSceneTester.AddFactor($"A Dominance {attackDominance} P {attackControl.Pressure.CurrentLevelPerc:N} F {attackControl.Focus.CurrentLevelPerc:N} S {attackControl.Surprise.CurrentLevelPerc:N}");

            // DEFENCE
            ClubInstanceConfig defenceControl;
            int defenceDominance;
            int defenceControlBonus = TheMatch.I.Config.DefenseControlBonus;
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

            float surpriseAndFocusAverage = (attackControl.Surprise.CurrentLevelPerc + attackControl.Focus.CurrentLevelPerc) /2;
            float attackWave = attack == TheMatch.TypeOfAttack.HERO ?
                attackControl.Surprise.CurrentLevelPerc : surpriseAndFocusAverage;
            // The 0.1 floor keeps a zero wave from erasing dominance. Example: dominance 10 and
            // wave 0.5 give 10, and at PlayMinuteSummed 45 the time term adds (int)4.5 = 4, making
            // 14, so attacks grow stronger as the match goes on.
            int aResultingDominanceBase = (int)(attackDominance * 2 * Mathf.Max(0.1f, attackWave));
            int aResultingDominance = aResultingDominanceBase + (int)(RS.PlayMinuteSummed() / 10f);


            MatchSceneTester.AddAttack($"surpriseAndFocusAverage {surpriseAndFocusAverage} attackWave {attackWave} aResultingDominanceBase {aResultingDominanceBase} x2wave = aResultingDominance {aResultingDominance}");

            float surpriseAndPressureAverage = (defenceControl.Surprise.CurrentLevelPerc + defenceControl.Pressure.CurrentLevelPerc)/2;
            // TACKLE uses only Focus; any other defence averages Surprise and Pressure.
            float defenceWave = defence == TheMatch.TypeOfDefence.TACKLE ?
                defenceControl.Focus.CurrentLevelPerc : surpriseAndPressureAverage;

            // Unlike the attack, the defence gets a flat bonus before scaling and has no time
            // term.
            defenceDominance += defenceControlBonus;
            int dResultingDominance = (int)(defenceDominance * 2 * Mathf.Max(0.1f, defenceWave));
            MatchSceneTester.AddDefence($"surpriseAndPressureAverage {surpriseAndPressureAverage} defenceWave {defenceWave} DefenseControlBonus {TheMatch.I.Config.DefenseControlBonus} dDominance {defenceDominance}  x2wave = dResultingDominance {dResultingDominance}");

            if (RS.CalcHasPossession)
            {
                MatchActionDetailManager.I.LatestCalcActionMaxResult = aResultingDominance;
                MatchActionDetailManager.I.LatestOppActionMaxResult = dResultingDominance;
            }
            else
            {
                MatchActionDetailManager.I.LatestCalcActionMaxResult = dResultingDominance;
                MatchActionDetailManager.I.LatestOppActionMaxResult = aResultingDominance;
            }

            // Int draws exclude the upper bound, so each roll lies between 0 and its maximum minus
            // one.
            int attackResult = Random.Range(0, aResultingDominance);
            int defenceResult = Random.Range(0, dResultingDominance);
            MatchSceneTester.AddResult($"attackResult {attackResult} defenceResult {defenceResult}");

            bool forcedCalcScore = false;
            // Once set, the flag stays set. The Calc side is forced to score only while it has no
            // goal, in the second half, past PlayMinute 15, and while holding the ball. A forced
            // score bypasses both the roll comparison and the goal-chance draw below.
            if(!FVState.ScoredAtFirstMatch)
            {
                if(RS.CalcScore() > 0) FVState.ScoredAtFirstMatch = true;
                else
                {
                    if(!RS.IsFirstHalf() && RS.PlayMinute() > 15 && RS.CalcHasPossession)
                    {  
                        forcedCalcScore = true; 
                        FVState.ScoredAtFirstMatch = true;
                        DG.Debugging.Delogger.Log("forcedCalcScore", "true");
                    }                    
                }               
            }


            bool IsPenaltyPending = RS.SetPending == TheMatchRunningState.SetPiecePending.PENALTY;
            if(IsPenaltyPending)
            {
                attackResult += 5; 
                DG.Debugging.Delogger.Log("RS.PenaltyPending", "attackResult +5");

                // Anyway, the  general likelyhood is 75 - 80% to score

                // if they guessed right, compensate and let the defence be stronger
                if( (attack == TheMatch.TypeOfAttack.TEAM && defence == TheMatch.TypeOfDefence.MARK) 
                || (attack == TheMatch.TypeOfAttack.HERO && defence == TheMatch.TypeOfDefence.TACKLE) )
                {
                    // Doubles the defence roll and adds two, so a roll of 4 becomes 10; other
                    // pairings keep the roll as drawn.
                    defenceResult += defenceResult + 2;
                    DG.Debugging.Delogger.Log("RS.PenaltyPending", "goalkeeper guessed right");

                    if(!fVManager.Production) MatchSceneTester.AddResult($"PenaltyPending  defenceResult {defenceResult}");
                }
                else
                {
                    DG.Debugging.Delogger.Log("RS.PenaltyPending", "goalkeeper guessed wrong");
                }
            }

            // latest action result, for scene tester
            if(RS.CalcHasPossession)
            {
                MatchActionDetailManager.I.LatestCalcActionResult = attackResult;
                // The defence wins ties below, since the attack must be strictly greater, so
                // recording its roll plus one keeps the shown defence value above an equal attack
                // roll.
                MatchActionDetailManager.I.LatestOppActionResult = defenceResult + 1;
            }
            else
            {
                MatchActionDetailManager.I.LatestCalcActionResult = defenceResult + 1;
                MatchActionDetailManager.I.LatestOppActionResult = attackResult;
            }


            if(attackResult > defenceResult || forcedCalcScore)
            {
                bool actuallyScored;
                if(RS.CalcHasPossession)
                {
                    // Karma and Chaos come from the Calc club's persistent state; a gap of more
                    // than 2 in either direction adds 0.2 to the goal chance.
                    int karmaBonus = Mathf.Abs(ClubInstance.Calc.MatchStatePersistent.Karma - ClubInstance.Calc.MatchStatePersistent.Chaos);
                    float karmaBonusPerc = 0;
                    if(karmaBonus > 2) karmaBonusPerc = 0.2f;

                    float penaltyBonusPerc = 0;
                    if(IsPenaltyPending) penaltyBonusPerc  = 0.4f;

                    // The sum can exceed 1, and then the draw below always scores: ChanceOfGoal
                    // 0.5 plus penalty 0.4 plus karma 0.2 gives 1.1.
                    float chanceOfGoalPlusBonus = TheMatch.I.Likelyhoods.ChanceOfGoal() + penaltyBonusPerc + karmaBonusPerc;
                    
                    float actualRandomVal = Random.Range(0f, 1f);
                    actuallyScored = actualRandomVal < chanceOfGoalPlusBonus;
                }
                else
                {
                    float bonusFromSurprise = 0;
                    // The opponent's bonuses differ from the Calc side's: 0.3 when its Surprise
                    // beats the Calc side's Focus, plus AtChampionshipWeek divided by 100, so week
                    // 5 adds 0.05.
                    if(RS.OppConfig.Surprise.CurrentLevelPerc > RS.CalcConfig.Focus.CurrentLevelPerc) bonusFromSurprise = 0.3f;

                    float penaltyBonusPerc = 0;
                    if(IsPenaltyPending) penaltyBonusPerc  = 0.4f;

                    float actualRandomVal = Random.Range(0f, 1f);

                    float postChallengesBonus = FVManager.I().AtChampionshipWeek / 100f;                   

                    float chanceOfGoalPlusBonus = TheMatch.I.Likelyhoods.ChanceOfGoal() + penaltyBonusPerc + bonusFromSurprise + postChallengesBonus;
                    actuallyScored = actualRandomVal < chanceOfGoalPlusBonus;
                }

                MatchSceneTester.AddResult("actuallyScored " + actuallyScored.ToString());

                if(actuallyScored || forcedCalcScore)
                {
                    MatchSceneTester.AddResult($"attack {attack}");

                    if(attack == TheMatch.TypeOfAttack.HERO)
                        return InitiativeOutcome.GOAL_HERO;
                    else
                        return InitiativeOutcome.GOAL_TEAM;
                }
                else
                {
                    InitiativeOutcome result = InitiativeOutcome.NO_GOAL;
                    // A missed shot can still become a penalty, but not while a penalty is already
                    // being taken; a missed pending penalty ends as NO_GOAL and cannot become a
                    // corner.
                    if(RS.SetPending != TheMatchRunningState.SetPiecePending.PENALTY && IsPenalty(defence == TheMatch.TypeOfDefence.TACKLE, RS))
                    {
                        result = InitiativeOutcome.PENALTY;
                        // Recording the minute lets IsPenalty enforce its minimum gap before the
                        // next penalty.
                        RS.LastPenaltyAtMinute = RS.PlayMinute();
                    }
                    else if(IsPenaltyPending) result = InitiativeOutcome.NO_GOAL;
                    else
                    {
                        // Draws 0 or 1, so a missed open-play shot becomes a corner half the time.
                        int cornerOrNot = Random.Range(0, 2);
                        switch(cornerOrNot)
                        {
                            default:
                            case 0:
                                result = InitiativeOutcome.NO_GOAL;
                                break;
                            case 1:
                                attackingMatchState.NumberOfCorners++;
                                RS.OriginatingFromCorner = true;
                                result = InitiativeOutcome.CORNER;
                            break;
                        }                        
                    }

                    MatchSceneTester.AddResult($"result {result}");
                    return result;
                }
            }

            else
            {
                InitiativeOutcome result = InitiativeOutcome.NO_GOAL;

                MatchSceneTester.AddResult($"ChanceFailingAsOffside {TheMatch.I.Likelyhoods.ChanceOfAttackFailingBecauseOffside()}");
                // A lost roll becomes OFFSIDE with the configured chance and NO_GOAL otherwise;
                // either result is logged as an episode on DefenceGrabOnInitiatives.
                if(TheMatch.I.Likelyhoods.ChanceOfAttackFailingBecauseOffside() > Random.Range(0f, 1f))
                    result = InitiativeOutcome.OFFSIDE;

                RS.DefenceGrabOnInitiatives.AddEpisode(result.ToString());

                if(!fVManager.Production) MatchSceneTester.AddResult($"result {result}");
                return result;
            }
        }


        public static bool IsPenalty(bool isTackle, TheMatchRunningState RS)
        {
            // All four conditions must hold, and short-circuiting means the random draw is only
            // taken when the earlier conditions pass.
            return
                isTackle &&
                RS.IsActionAnAttackInPenaltyArea()
                && RS.PlayMinute() - RS.LastPenaltyAtMinute > TheMatch.I.Likelyhoods.MinMinsBetweenPenalty 
                && Random.Range(0f, 1f) < TheMatch.I.Likelyhoods.BasicChanceOfPenalty();
        }


        /// <summary>
        /// The red-card flag is true when the Calc side is the one without possession, the side
        /// defending against the penalty. The penalty event is built whether or not a card is
        /// given.
        /// </summary>
        public static void HandlePenalty(TheMatch.TypeOfDefence defence, TheMatchRunningState RS)
        {
            // after a penalty, random red cards
            if(IsRedCard(RS))
                SpecialEventBuilder.RedCard(!RS.CalcHasPossession, "RED_CARD_PENALTY", RS);


            // head to penalty
            InitiativeEventBuilder.Penalty(defence, RS);
        }


        public static bool IsRedCard(TheMatchRunningState RS)
        {
            int chaos = RS.CalcHasPossession ? RS.OppLocalMatchState.Chaos : RS.CalcLocalMatchState.Chaos;
            // Uses the same chaos-weighted draw as the yellow card, with the defending side's
            // Chaos against PenaltyRedCardMaxRange.
            return Random.Range(0, TheMatch.I.Likelyhoods.PenaltyRedCardMaxRange + chaos) < chaos;
        }
    }
}
