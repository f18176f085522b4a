/*
 * Checks the rules behind a single action from a single match at kick-off: the tests place the
 * ball, force an outcome or strain the clubs, then take one action and read RS. AtTheBox sets the
 * pitch position, and Strain sets the three bonus malus values that the opponent AI and the risk
 * block depend on. Tests write RS fields directly before Act, so each action runs on the chosen
 * state rather than on one reached through play.
 */
using System.Linq;
using OL;
using UnityEngine;
using Xunit;
using static FootballDrama.Tests.MatchReport.Game;

namespace FootballDrama.Tests.MatchReport
{
    /// <summary>The rules one action rests on, from a single match at kick-off</summary>
    [Collection(EngineCollection.Name)]
    public class MatchRulesTests : OwnMachine
    {
        /// <summary>The attack at the opponents' box, so the next tap is a shot</summary>
        static void AtTheBox()
        {
            // The centre of the north or the south box is chosen by the direction the team in
            // control attacks, so the shot comes in the box it is attacking.
            RS.CurrentPitchState.SetCurrentPosition(RS.IsControllerTheOneAttackingNorth() ? PitchState.FieldZone.NORTH_CENTRE : PitchState.FieldZone.SOUTH_CENTRE);
        }

        [Fact]
        public void AGoalChangesTheScoreAndTheKickOffSide()
        {
            SingleMatch();
            // The team holding the ball at kick-off is the one that scores, because the forced
            // GOAL_TEAM outcome goes to the team in control.
            bool calcScores = RS.CalcHasPossession;
            AtTheBox();
            TheMatch.I.InitiativeOutcomeForcedForDebug = InitiativeHandler.InitiativeOutcome.GOAL_TEAM;
            Act();
            Assert.Equal(calcScores ? 1 : 0, RS.CalcScore());
            Assert.Equal(calcScores ? 0 : 1, RS.CurrentMatch.OpponentScore());
            Assert.Equal(calcScores ? TheMatchRunningState.WinState.CALC_ADVANTAGE : TheMatchRunningState.WinState.CALC_DISADVANTAGE, RS.CurrentWinState);
            // After the goal the side that conceded kicks off from midfield.
            Assert.Equal(!calcScores, RS.CalcHasPossession);
            Assert.Equal(PitchState.FieldZone.MIDFIELD_MIDFIELD, RS.CurrentPitchState.CurrentPosition());
            Assert.Contains(RS.CurrentMatch.HomeScore + "-" + RS.CurrentMatch.VisitorsScore, Text("MatchUIManager/MatchPanel/TopScore"));
            // The scorer's shot count is 1, so the goal also counts as a shot.
            Assert.Equal(1, (calcScores ? RS.CalcLocalMatchState : RS.OppLocalMatchState).NumberOfShots);
        }

        /// <summary>PRESIDENT_SPEECH never fails (difficulty 0): +1 dominance, +1 team harmony</summary>
        [Fact]
        public void APlayedCardChangesTheTeamStateItNamesAndShowsItsEffect()
        {
            FVManager FVI = SingleMatch(extraCard: "PRESIDENT_SPEECH");
            CardType card = CardType.CardTypes["PRESIDENT_SPEECH"];
            int dominance = RS.CalcLocalMatchState.DominanceBonus, harmony = (int)RS.CalcLocalMatchState.TeamHarmony;
            int owned = FVI.Rocco.CardInventory[card.Type];

            // Special opens the deck; the DoThis path contains the card's type.
            Tap("Special");
            string doThis = "PlayCard/CardsContainer/SpecialCardsContainer/UIManager/DECK_CARD_PRESIDENT_SPEECH/Available/DoThis";
            Tap(doThis);
            // Playing the card takes one from the inventory and records a pending coach move; its
            // effect arrives later.
            Assert.Equal(owned - 1, FVI.Rocco.CardInventory[card.Type]);
            Assert.Contains(card, RS.CardsPlayedInThisSession);
            Assert.Equal(card, RS.CoachPendingMoves.Single().Card);
            Until(() => { Poke("DrawnOK"); return !Shown("CardsContainer"); });
            // At most 20 actions from midfield run until the card effect's closer shows; midfield
            // is set again before each one so the play stays there.
            for (int i = 0; i < 20 && !Shown("CloserButton"); i++)
            {
                RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
                Act();
            }
            Assert.Equal(dominance + 1, RS.CalcLocalMatchState.DominanceBonus);
            // Harmony is capped at 3, so a team already at 3 stays at 3.
            Assert.Equal(Mathf.Min(3, harmony + 1), (int)RS.CalcLocalMatchState.TeamHarmony);
            Assert.Equal(1, RS.CurrentMatch.NumberOfCalcCardsPlayedSuccess);
            Assert.Equal(card.Description(), Text("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/CardEffectsTitle"));
            Assert.Equal(I18n.T("CARD_FEEDBACK_LABEL_TeamHarmonyDelta"), Text("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Row 2/Label"));
            Assert.Equal("+1", Text("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Row 2/Value"));
            Tap("CloserButton");
            Until(Ready);
            // After closing, the card's deck slot shows the success sprite, the hint no longer
            // suggests the card, and its DoThis is gone once Special is opened again.
            Assert.Same(MatchUIManager.I.CardSuccessfull, MatchUIManager.I.CalcCards[RS.CalcesterGameDeck.IndexOf(card)].overrideSprite);
            Assert.DoesNotContain(card.Description(), CardHintManager.GiveHint(RS));
            Tap("Special");
            Assert.False(Shown(doThis));
        }

        [Fact]
        public void HalfTimeComesAfterMinute45PlusStoppage()
        {
            SingleMatch();
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            // The summed minutes are brought to 44 with 3 of stoppage, so the half ends at minute
            // 48 or later.
            RS.AddPlayMinutes(44 - RS.PlayMinuteSummed(), 3);
            float end = RS.TotalHalfDurationPlusExtra;
            Assert.True(end >= 48);
            RS.AddPlayMinutes(2, 0);
            MatchHalfTimeEvents.FirstSecondHalfEvents(RS);
            Act();
            // At minute 46 the half is still running, being within its stoppage.
            Assert.True(TheMatch.I.FirstHalfState.IsRunning());
            // With end 48 and minute 46, this adds 5 × 3 = 15 summed minutes, enough for the next
            // action to pass the end.
            RS.AddPlayMinutes(5 * (end + 1 - RS.PlayMinute()), 0);
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            Act();
            Assert.True(TheMatch.I.FirstHalfState.IsEnded());
            // At half time possession goes to the team that did not kick off the match.
            Assert.Equal(RS.CalcHasPossession, !RS.CalcStartedMatch);
            // The feedback names the end minute, truncated to an int.
            Until(() => Text("MatchStatsManager/MatchEndPanel/Feedback") == I18n.T("FIRST_HALF_ENDED_MINUTE_%%", ((int)RS.TotalHalfDurationPlusExtra).ToString()));
        }

        [Fact]
        public void TheOpponentMarksAndPlaysSafeOnceStrainedPastItsBoundary()
        {
            SingleMatch();
            ClubInstanceConfig opponent = RS.OppConfig;
            RS.CurrentWinState = TheMatchRunningState.WinState.DRAW;
            // The malus lies just on either side of −1.25 times the boundary. With a boundary of
            // 0.4, −0.49 keeps tackle and risk, and −0.51 turns to mark and control.
            Strain(opponent, -opponent.RiskBoundaryWhenDraw * 1.25f + 0.01f);
            Assert.Equal(TheMatch.TypeOfDefence.TACKLE, OpponentAI.Defend(RS));
            Assert.Equal(TheMatch.TypeOfManoeuvre.RISK, OpponentAI.Manoeuvre(RS));
            Strain(opponent, -opponent.RiskBoundaryWhenDraw * 1.25f - 0.01f);
            Assert.Equal(TheMatch.TypeOfDefence.MARK, OpponentAI.Defend(RS));
            Assert.Equal(TheMatch.TypeOfManoeuvre.CONTROL, OpponentAI.Manoeuvre(RS));
            // With Calchester winning, the opponent's losing boundary applies.
            RS.CurrentWinState = TheMatchRunningState.WinState.CALC_WINNING;
            Strain(opponent, -opponent.RiskBoundaryWhenLoosing * 1.25f + 0.01f);
            Assert.Equal(TheMatch.TypeOfDefence.TACKLE, OpponentAI.Defend(RS));
            Strain(opponent, -opponent.RiskBoundaryWhenLoosing * 1.25f - 0.01f);
            Assert.Equal(TheMatch.TypeOfDefence.MARK, OpponentAI.Defend(RS));
        }

        [Fact]
        public void RiskIsRefusedWhileTheTeamIsTooStrainedAndTheButtonsFollowThePossession()
        {
            SingleMatch();
            // Labels follow possession: Control and Risk with the ball, Mark and Tackle without
            // it.
            Assert.Equal(I18n.T(RS.CalcHasPossession ? "BUTTON_CONTROL" : "BUTTON_MARK"), Text("MatchUIManager/MatchPanel/ControlGroup/Control/ControlText"));
            Assert.Equal(I18n.T(RS.CalcHasPossession ? "BUTTON_RISK" : "BUTTON_TACKLE"), Text("MatchUIManager/MatchPanel/RiskGroup/Risk/RiskText"));
            // At most 12 right-hand actions run, until the team's strain blocks risk.
            for (int i = 0; i < 12 && !RS.RiskIsBlocked(); i++)
            {
                Act(true);
            }
            float malus = RS.CalcConfig.AverageMalus(), minutes = RS.PlayMinuteSummed();
            Tap("Risk");
            EngineLoop.Advance(3f);
            // A refused Risk tap spends no minutes and puts the strain image on the button.
            Assert.Equal(minutes, RS.PlayMinuteSummed());
            Assert.Same(MatchUIButtonsManager.I.StrainImage, MatchUIButtonsManager.I.Risk.GetComponent<UnityEngine.UI.Image>().overrideSprite);
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            // A Control action still plays, adds minutes and raises the average malus further.
            Act();
            Assert.True(RS.PlayMinuteSummed() > minutes);
            Assert.True(RS.CalcConfig.AverageMalus() > malus);
            // Pressure stays within 0 to 1 whatever the strain.
            Assert.InRange(RS.CalcConfig.Pressure.CurrentLevelPerc, 0f, 1f);
        }

        static void Strain(ClubInstanceConfig club, float malus)
        {
            // The chained assignment gives pressure, focus and surprise the same value, for this
            // match only.
            club.Pressure.BonusMalusForThisMatch = club.Focus.BonusMalusForThisMatch = club.Surprise.BonusMalusForThisMatch = malus;
        }
    }
}
