/*
 * Drives one match as a per-frame state machine. Update runs the story step and the first-half
 * setup, then passes through the InfoMatch, Training and BuildDeck phases in order before starting
 * the first half. It returns early while any phase has not ended, so a UI elsewhere must end each
 * one unless a debug or single-match flag skips it. ATeamAction turns the player's left or right
 * button into either a manoeuvre or an initiative, depending on possession, a pending free kick
 * and whether the action is in the penalty area, with OpponentAI choosing the other side's move.
 * Both paths go through BeforeTeamPerformed, the outcome resolution and then AfterTeamPerformed,
 * and all of them share the running state held in RS.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using UnityEngine;
using UnityEngine.UI;
using static FootballDrama.PitchState;

namespace FootballDrama
{
    public class TheMatch : MonoBehaviour
    {
        /// Config (SOs)
        [DeHeader("Config", backColor: "FFFFFFFF", titleColor: "4C7353FF", titleStyle: FontStyle.Bold, titleSize: 11)]
        [DeEmptyAlert] public TheMatchConfig Config = null;
        [DeEmptyAlert] public OpponentAIConfig AIConfig = null;
        [DeEmptyAlert] public MatchEventsConfig EventsConfig = null;
        [DeEmptyAlert] public EndogenousLikelyhoods Likelyhoods = null;
        [DeEmptyAlert] public Texture2D MatchMouse = null;
        /// State
        [DeHeader("State (read)", backColor: "000000FF", titleColor: "C7B299FF", titleStyle: FontStyle.Bold, titleSize: 11)]
        public TheMatchRunningState RS = null;
        public State InfoMatch = null;
        public State Training = null;
        public State BuildDeck = null;
        /// <summary>
        /// Its setup status also gates the whole flow. Update sets it up first and skips all later
        /// phases until it reports IsSetupped.
        /// </summary>
        public State FirstHalfState = null;
        public State SecondHalfState = null;
        public State CoachDrama = null;
        /// Debug
        [DeHeader("Debug", backColor: "000000FF", titleColor: "C7B299FF", titleStyle: FontStyle.Bold, titleSize: 11)]
        public InitiativeHandler.InitiativeOutcome InitiativeOutcomeForcedForDebug = InitiativeHandler.InitiativeOutcome.NONE;
        /// <summary>
        /// When not NONE, it replaces every computed manoeuvre outcome. Unlike the initiative
        /// override, it is never cleared here.
        /// </summary>
        public ManoeuvreHandler.ManoeuvreOutcome ManoeuvreOutcomeForcedForDebug = ManoeuvreHandler.ManoeuvreOutcome.NONE;
        [DeToggleButton(DePosition.HExtended)] public bool MatchActionInLog = false;
        private float lastTimeUpdatedSeconds = 0;
        [UnityEngine.Multiline(20)] public string DebugMatchStats;
        /// <summary>
        /// Time.time of the last stats refresh. The refresh runs at most once every 2 seconds.
        /// </summary>
        private float lastPrintedDebug = 0;
        /// Singleton
        public static TheMatch I;
        private void Awake()
        {
            if (I==null) 
            {
                I = this;
                InfoMatch = State.NewInstance();
                Training = State.NewInstance();
                BuildDeck = State.NewInstance();
                FirstHalfState = State.NewInstance();
                SecondHalfState = State.NewInstance();
                CoachDrama = State.NewInstance();
                ManoeuvreOutcomeForcedForDebug = ManoeuvreHandler.ManoeuvreOutcome.NONE;
                InitiativeOutcomeForcedForDebug = InitiativeHandler.InitiativeOutcome.NONE;
                RS = ScriptableObject.CreateInstance<TheMatchRunningState>();
            } 
            else 
            {
                Debug.Log("TheMatch DUPLICATED!");
                Destroy(gameObject);
            }
        }

        public void Update()
        {
            if (SimpleGameManager.NotReadyYet()) { return; }

            // With no story step yet, the MATCH step is set and run. If one exists and the first
            // half is still waiting for setup, the plot moves to its next step. Either way the
            // next block sets up the first half in this same frame.
            if (FVManager.I().CurrentStoryStep == null)
            {
                FVManager.I().SetStoryStep(StoryStepConfig.StepName.MATCH);
                FVManager.I().CurrentStoryStep.Run();
            }
            else
            if (FirstHalfState.IsToBeSetupped())
            {
                PlotManager.SetNextStoryStep();
            }

            if (FirstHalfState.IsToBeSetupped())
            {
                // After setup the method returns, so the InfoMatch phase starts on the next frame
                // at the earliest.
                FirstHalfState.Setupping(1);
                RS.SetupMatchBeforeCards();
                FirstHalfState.SetupCompleted();
                return;
            }

            if (!FirstHalfState.IsSetupped()) { return; }

            if (InfoMatch.IsToBeSetupped())
            {
                InfoMatch.SetupCompleted();
                InfoMatch.Run();
                // The debug jump ends InfoMatch at once, so Training can start in this same frame.
                // Otherwise the info screen is shown and the phase waits for it.
                if (FVManager.I().MatchJumpToMatch && !FVManager.I().Production) { InfoMatch.End(); }
                else {MatchUIManager.I.ShowInfo();}
            }

            if (!InfoMatch.IsEnded()) { return; }

            if (Training.IsToBeSetupped())
            {
                Training.SetupCompleted();
                Training.Run();
                // && binds tighter than ||, so SingleMatch skips training even in production,
                // while MatchJumpToMatch skips it only outside production.
                if (FVManager.I().SingleMatch || FVManager.I().MatchJumpToMatch && !FVManager.I().Production) { Training.End(); }
                else {TrainingManager.I.ShowInfoAndtrainingOptions();}
            }

            if (!Training.IsEnded()) { return; }

            if (BuildDeck.IsToBeSetupped())
            {
                BuildDeck.SetupCompleted();
                BuildDeck.Run();
                // Same precedence as for Training. On the skip path, the hero's deck is every card
                // in Rocco's inventory with a count above zero. For example, {A:2, B:0} gives [A].
                // The match panel, stadium cover and single-match intro are then shown directly
                // instead of the deck builder.
                if (FVManager.I().SingleMatch || FVManager.I().MatchJumpToMatch && !FVManager.I().Production) 
                {
                    List<string> heroCards = new List<string>();
                    foreach (string card in FVManager.I().Rocco.CardInventory.Keys)
                    {
                        if (FVManager.I().Rocco.CardInventory[card] > 0) { heroCards.Add(card); }
                    }
                    TheMatch.I.RS.SetupMatchAfterCards(heroCards);
                    MatchUIManager.I.PanelTransitionIn();
                    MatchUIManager.I.MatchPanel.alpha = 1;
                    MatchUIManager.I.MatchPanel.gameObject.SetActive(true);
                    PitchManager.I.CoverStadium();
                    SingleMatchIntro.I.Show();
                }
                else {MatchDeckBuilder.I.SetupCards();}
            }

            if (!BuildDeck.IsEnded()) { return; }

            // All four checks must pass, so the start runs only while the first half is set up but
            // idle. This stops a running or paused half from being restarted and the match-start
            // logic from repeating.
            if (FirstHalfState.IsSetupped() && !FirstHalfState.IsEnded() && !FirstHalfState.IsRunning() && !FirstHalfState.IsPaused()) 
            {
                Cursor.SetCursor(MatchMouse, hotSpotMouse, CursorMode.ForceSoftware);
                FirstHalfState.Run(); 
                RS.MatchStarts();
            }

            if (!FVManager.I().Production)
            {
                if (Time.time - lastPrintedDebug > 2f)
                {
                    lastPrintedDebug = Time.time;
                    TeamMatchState calc, opp;
                    // The stats are ordered as home then visitors. Depending on IsCalcHome, either
                    // side's state is placed first.
                    if (RS.IsCalcHome)
                    {
                        calc = RS.CalcLocalMatchState;
                        opp = RS.OppLocalMatchState;
                    } 
                    else
                    {
                        calc = RS.OppLocalMatchState;
                        opp = RS.CalcLocalMatchState;
                    }
                    // Possession is each side's share of the turns in control. With 30 and 10
                    // turns this gives 75% and 25%. Max(1, …) keeps it at 0% for both sides before
                    // any turn is played, instead of dividing by zero. The int cast truncates, so
                    // 2 and 1 turns show 66% and 33%.
                    float calcP = 100f * calc.TurnsInControl / Mathf.Max(1, calc.TurnsInControl + opp.TurnsInControl);
                    float oppP = 100f * opp.TurnsInControl / Mathf.Max(1, calc.TurnsInControl + opp.TurnsInControl);
                    string calcStats = I18n.T("MATCH_POSSESSION")+" "+(int)calcP+"%\n"+
                                        I18n.T("MATCH_SHOTS")+" "+calc.NumberOfShots+"\n"+
                                        I18n.T("MATCH_CORNERS")+" "+calc.NumberOfCorners+"\n"+
                                        I18n.T("MATCH_WOODS")+" "+calc.NumberOfWoods;
                    string oppStats = I18n.T("MATCH_POSSESSION")+" "+(int)oppP+"%\n"+
                                        I18n.T("MATCH_SHOTS")+" "+opp.NumberOfShots+"\n"+
                                        I18n.T("MATCH_CORNERS")+" "+opp.NumberOfCorners+"\n"+
                                        I18n.T("MATCH_WOODS")+" "+opp.NumberOfWoods;
                    DebugMatchStats = "HOME\n"+calcStats+"\n\nVISITORS\n"+oppStats;
                    // Karma, chaos and athletic condition always come from the Calc side,
                    // whichever side is home.
                    DebugMatchStats += "\nKarma: "+RS.CalcLocalMatchState.Karma+" Chaos: "+RS.CalcLocalMatchState.Chaos+" Atl cond "+RS.CalcLocalMatchState.AthleticCondition;
                }
            }
        }

        /// <summary>
        /// Attack choices. In ATeamAction the right button maps to HERO and the left to TEAM.
        /// </summary>
        public enum TypeOfAttack
        {
            TEAM,
            HERO
        }

        /// <summary>
        /// Defence choices. In ATeamAction the right button maps to TACKLE and the left to MARK.
        /// </summary>
        public enum TypeOfDefence
        {
            MARK,
            TACKLE
        }

        /// <summary>
        /// Manoeuvre choices. In ATeamAction the right button maps to RISK and the left to CONTROL.
        /// </summary>
        public enum TypeOfManoeuvre
        {
            CONTROL,
            RISK
        }

        /// <summary>
        /// Hotspot passed to Cursor.SetCursor when the first half starts. Zero puts the click point
        /// at the texture's top-left corner.
        /// </summary>
        Vector2 hotSpotMouse = Vector2.zero;

        public void ATeamAction(bool rightButton)
        {
            // The pressed button and the risk-blocked flag reach the button manager before the
            // blocked check. A blocked right press is therefore still recorded before it gives
            // haptic error feedback and is dropped.
            if (rightButton) { MatchUIButtonsManager.I.LastPressed = MatchUIButtonsManager.LastButtonPressed.RIGHT; }
            else { MatchUIButtonsManager.I.LastPressed = MatchUIButtonsManager.LastButtonPressed.LEFT; }
            MatchUIButtonsManager.I.AButtonPressed(RS.RiskIsBlocked());
            if (rightButton && RS.RiskIsBlocked()) 
            { 
                PlatformHapticManager.I.TriggerNotificationError();
                return; 
            }
            if (RS.CalcHasPossession)
            {
                TypeOfDefence enemyDefence = OpponentAI.Defend(RS);
                MatchSceneTester.SetAI("Defend "+enemyDefence);
                // A pending free kick is checked before the penalty-area test, so it always
                // resolves as a free-kick initiative.
                if (RS.SetPending == TheMatchRunningState.SetPiecePending.FREE_KICK) 
                {
                    Initiative(rightButton?TypeOfAttack.HERO:TypeOfAttack.TEAM, enemyDefence, fromFreeKick: true);
                } 
                else if (RS.IsActionAnAttackInPenaltyArea()) 
                {
                    Initiative(rightButton?TypeOfAttack.HERO:TypeOfAttack.TEAM, enemyDefence);
                } 
                else 
                {
                    Manoeuvre(rightButton?TypeOfManoeuvre.RISK:TypeOfManoeuvre.CONTROL, enemyDefence);
                }
            }
            else if (!RS.CalcHasPossession) 
            {
                // Without possession the player defends. The AI picks the attack, and the button
                // picks TACKLE or MARK. The manoeuvre branch sends no SetAI message.
                if (RS.SetPending == TheMatchRunningState.SetPiecePending.FREE_KICK) 
                {
                    TypeOfAttack enemyAttack = OpponentAI.Attack(RS);
                    MatchSceneTester.SetAI("Attack "+enemyAttack);
                    Initiative(enemyAttack, rightButton?TypeOfDefence.TACKLE:TypeOfDefence.MARK, fromFreeKick: true);
                }
                else if (RS.IsActionAnAttackInPenaltyArea()) 
                {
                    TypeOfAttack enemyAttack = OpponentAI.Attack(RS);
                    MatchSceneTester.SetAI("Attack "+enemyAttack);
                    Initiative(enemyAttack, rightButton?TypeOfDefence.TACKLE:TypeOfDefence.MARK);
                } 
                else 
                {
                    Manoeuvre(OpponentAI.Manoeuvre(RS), rightButton?TypeOfDefence.TACKLE:TypeOfDefence.MARK);
                }
            }
        }

        private void Manoeuvre(TypeOfManoeuvre attack, TypeOfDefence defence)
        {
            BeforeTeamPerformed();
            // Only RISK counts as a strained attack for the stat update, which runs before the
            // outcome is computed.
            bool withRisk = attack == TypeOfManoeuvre.RISK;
            bool isTackle = defence == TypeOfDefence.TACKLE;
            RS.UpdateBothTeamStatsOnManoeuvreEffort(withRisk, isTackle);
            ManoeuvreHandler.ManoeuvreOutcome outcome = ManoeuvreHandler.DetermineManoeuvreOutcome(attack, defence, RS);
            // The debug override replaces the computed outcome after the stats have already been
            // updated for the effort.
            if (ManoeuvreOutcomeForcedForDebug != ManoeuvreHandler.ManoeuvreOutcome.NONE)
            {
                outcome = ManoeuvreOutcomeForcedForDebug;
            }
            switch (outcome)
            {
                case ManoeuvreHandler.ManoeuvreOutcome.LOST_CONTROL:
                    ManoeuvreEventBuilder.LostControl(RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_BACKWARDS:
                    ManoeuvreEventBuilder.Control(MatchEventBuilder.Direction.BACKWARDS, false, RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_ADVANCE:
                    ManoeuvreEventBuilder.Control(MatchEventBuilder.Direction.ADVANCE, false, RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_STAY:
                    ManoeuvreEventBuilder.Control(MatchEventBuilder.Direction.STAY, false, RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_STAY_OPENING:
                    ManoeuvreEventBuilder.Control(MatchEventBuilder.Direction.STAY, true, RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_FOULED_FREE_KICK:
                    // Marking the free kick as pending makes the next ATeamAction take the
                    // free-kick initiative branch.
                    RS.SetPending = TheMatchRunningState.SetPiecePending.FREE_KICK;
                    InitiativeEventBuilder.FreeKickShot(RS);
                    break;
                case ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_FOULED:
                    EndogenousAI.HandleStandardFoul(RS);
                    break;
            }
            AfterTeamPerformed();
        }

        private void Initiative(TypeOfAttack attack, TypeOfDefence defence, bool fromFreeKick = false)
        {
            BeforeTeamPerformed();
            bool isTackle = defence == TypeOfDefence.TACKLE;
            /// fromFreeKick doesn't affect stats yet
            RS.UpdateBothTeamStatsOnManoeuvreEffort(attackIsStrained: true, isTackle);
            InitiativeHandler.InitiativeOutcome outcome = InitiativeHandler.DetermineInitiativeOutcome(attack, defence, RS);
            // The computed outcome is logged before the debug override, so the episode record
            // never shows a forced outcome.
            RS.DefenceGrabOnInitiatives.AddEpisode(outcome.ToString());
            if (InitiativeOutcomeForcedForDebug != InitiativeHandler.InitiativeOutcome.NONE)
            {
                outcome = InitiativeOutcomeForcedForDebug;
                InitiativeOutcomeForcedForDebug = InitiativeHandler.InitiativeOutcome.NONE;
            }
            // The emulator action is chosen from the final outcome, including a forced one.
            EmulatorConfiguration.ActionGroup action = MatchEventEmulator.GetActionForEvent(attack, RS, outcome);
            EmulatorManagerForWorld.I.MissedGoal = false;
            switch (outcome)
            {
                case InitiativeHandler.InitiativeOutcome.GOAL_HERO:
                    string goalHero = "";
                    // The goal key depends on whether the initiative came from a free kick. For
                    // example, a hero goal from a free kick uses "GOAL_FREEKICK_SHOT".
                    if (fromFreeKick) { goalHero = "GOAL_FREEKICK_SHOT"; }
                    else { goalHero = "GOAL_HERO"; }
                    InitiativeEventBuilder.AGoal(goalHero, action, RS);
                    break;
                case InitiativeHandler.InitiativeOutcome.GOAL_TEAM:
                    string goalTeam = "";
                    if (fromFreeKick) { goalTeam = "GOAL_FREEKICK_ACTION_SHOT"; }
                    else { goalTeam = "GOAL_TEAM"; }
                    InitiativeEventBuilder.AGoal(goalTeam, action, RS);
                    break;
                case InitiativeHandler.InitiativeOutcome.PENALTY:
                    InitiativeHandler.HandlePenalty(defence, RS);
                    break;    
                case InitiativeHandler.InitiativeOutcome.CORNER:
                    InitiativeEventBuilder.Corner(RS);
                    break;
                default:
                    // Any outcome other than the two goals, a penalty or a corner is shown as a
                    // missed goal, named after the outcome.
                    InitiativeEventBuilder.AMissedGoal(outcome.ToString(), action, RS);
                    break;
            }

            AfterTeamPerformed();
        }

        private void BeforeTeamPerformed(bool somethingSpecialHappening = false)
        {
            // Gets or creates the team action for this step and sets its special flag. Both
            // callers in this class pass nothing, so the flag is false.
            RS.CreateATeamsActionIfNeeded().SomethingSpecialHappening = somethingSpecialHappening;
            // Pending coach moves fire only outside the penalty area and the free-kick shot area,
            // so they cannot interrupt a shot.
            if (RS.CoachPendingMoves.Count > 0 && !RS.IsActionAnAttackInPenaltyArea() && !RS.IsActionInFreeKickShotArea()) 
            {
                // The loop walks a copy, so the move can be removed inside it. The break means at
                // most one move fires per action.
                foreach (TriggerableCoachMove move in new List<TriggerableCoachMove>(RS.CoachPendingMoves))
                {
                    // Random.Range(1, 4) on ints gives 1 to 3 and is rolled again on each action.
                    // For an order at minute 20 with a roll of 2, the move fires once PlayMinute
                    // is 23 or later.
                    if (move.GaveOrderAtMinute+Random.Range(1, 4) < RS.PlayMinute())
                    {
                        /// an "action" happens even if the team loses control
                        MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                            new MatchEvent(
                                concerningCalc: RS.CalcHasPossession,
                                position: RS.CurrentPitchState.CurrentPosition(),
                                homeScore: RS.CurrentMatch.HomeScore,
                                visitorsScore: RS.CurrentMatch.VisitorsScore,
                                updateFields: false,
                                howExciting: MatchEvent.HowExcitingKind.EXCITING)
                            { CardPlayed = move.Card, Type = move.Card.GenerateEventType(), ConcerningCalc = true },
                            RS);
                        RS.CoachPendingMoves.Remove(move);
                        break;
                    }
                }
            }
        }

        private void AfterTeamPerformed()
        {
            // The half-time check is skipped while the action is an attack in the penalty area.
            if (!RS.IsActionAnAttackInPenaltyArea()) { MatchHalfTimeEvents.FirstSecondHalfEvents(RS); }
            // The regained-control bonus steps down from Two to One after each action, so it
            // weakens as play goes on.
            if (RS.JustRegainedControlBonusIfInDefense == TT.FinNum.Two)
            {
                RS.JustRegainedControlBonusIfInDefense = TT.FinNum.One;
            }
            // The UI update and its callbacks run last, after all state for this action has
            // changed.
            MatchEventUIWriter.UpdateUIAndDoCallbacks();
        }

        public void PauseMatch()
        {
            // At most one half changes, and the first half is checked first.
            if (FirstHalfState.IsRunning()) { FirstHalfState.Pause(); }
            else 
            if (SecondHalfState.IsRunning()) { SecondHalfState.Pause(); }
        }

        public void UnpauseMatch()
        {
            if (FirstHalfState.IsPaused()) { FirstHalfState.Run(); }
            else 
            if (SecondHalfState.IsPaused()) { SecondHalfState.Run(); }
        }
    }
}
