/*
 * Drives whole matches through the Game helpers: each test boots from Intro, enters MatchReport as
 * a single match, a story step or with the tutorial, then alternates taps with Until waits so the
 * engine advances frame by frame until the screen shows what the next assertion reads. Results are
 * checked by comparing scene texts with the static running state RS and with the FVManager that
 * Boot returns. Every tap waits for its panel first, because Tap succeeds only once the button
 * exists and takes clicks.
 */
using System.Linq;
using DG.Outspoken;
using OL;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static FootballDrama.Tests.MatchReport.Game;

namespace FootballDrama.Tests.MatchReport
{
    /// <summary>Whole matches in "MatchReport" as the example builds it, tapped through as the player does</summary>
    [Collection(EngineCollection.Name)]
    public class MatchFlowTests : OwnMachine
    {
        [Fact]
        public void ASingleMatchGoesFromTheInfoPanelThroughBothHalvesBackToTheIntro()
        {
            // Boot marks the tutorial as already seen, so Play leads straight into the first half
            // with no tutorial panels.
            FVManager FVI = Boot();
            // The single match is started by hand rather than through SingleMatch, so the info
            // panel and the card rows can be checked before each tap.
            Object.FindObjectOfType<IntroManager>().DoSingleMatch();
            // The info text fills in after the scene loads. Text returns "" while the object is
            // missing, so waiting here keeps the Contains below from reading an empty string.
            Until(() => Text("MatchUIManager/MatchInfoPanel/InfoText").Contains("Manager"));
            Assert.True(FVI.SingleMatch);
            Assert.Contains(RS.CurrentMatch.Visitors().DisplayName, Text("MatchUIManager/MatchInfoPanel/InfoText"));
            Tap("InfoOK");
            Until(() => Text("SingleMatchIntro/Screen/SingleMatchPanel/Row 1/Label") != "");
            // The first row must describe the first key of the inventory, so the intro panel lists
            // cards in inventory order.
            Assert.Equal(CardType.CardTypes[FVI.Rocco.CardInventory.Keys.First()].Description(), Text("SingleMatchIntro/Screen/SingleMatchPanel/Row 1/Label"));
            Tap("PlayMatch");
            Until(Ready);
            // Only card types with a count above zero enter the match deck, so the deck size
            // equals the number of owned types.
            Assert.Equal(FVI.Rocco.CardInventory.Count(card => card.Value > 0), RS.CalcesterGameDeck.Count);

            // The log count and the summed minutes are taken just before one action, so the checks
            // below cover only what that action added.
            int logs = RS.Logs.Count;
            float minutes = RS.PlayMinuteSummed();
            Act();
            Until(() => RS.Logs.Count > logs);
            Assert.True(RS.PlayMinuteSummed() > minutes);
            // Every log line added by the action must carry rendered text; blank content or a
            // leftover BALL_CONTROLLER_TEAM token fails the test.
            Assert.All(RS.Logs.Skip(logs), log => Assert.False(string.IsNullOrWhiteSpace(log.Content) || log.Content.Contains("BALL_CONTROLLER_TEAM")));

            // PlayHalf runs at most 200 actions, closing any card effect panel on the way, and
            // returns once the end panel's OK is fully visible.
            PlayHalf();
            Assert.Equal(I18n.T("FIRST_HALF_ENDED"), Text("MatchStatsManager/MatchEndPanel/Title"));
            Assert.Equal(RS.CurrentMatch.HomeScore + "-" + RS.CurrentMatch.VisitorsScore, Text("MatchStatsManager/MatchEndPanel/Score"));
            Assert.StartsWith(I18n.T("MATCH_POSSESSION"), Text("MatchStatsManager/MatchEndPanel/Stats/HomeTeamGroup/HomeTeamStats"));
            // The half ends only after minute 45, because stoppage time is added to it.
            Assert.True(TheMatch.I.FirstHalfState.IsEnded() && RS.PlayMinute() > 45);

            Tap("OK");
            Until(() => Text("CardHintManager/HintContainer/Question/QuestionText") != "" && Shown("HintContainer"));
            // The hint container is poked on every frame, for up to 300 game seconds, until the
            // second half is running, as a player tapping through the hint would.
            Until(() => { Poke("HintContainer"); return TheMatch.I.SecondHalfState.IsRunning(); }, 300);
            Assert.NotEqual("", Text("CardHintManager/HintContainer/Answer/AnswerText"));
            Until(Ready);
            Assert.Equal(TheMatchRunningState.Period.SECOND_HALF, RS.CurrentPeriod);

            PlayHalf();
            Assert.Equal(I18n.T("MATCH_ENDED"), Text("MatchStatsManager/MatchEndPanel/Title"));
            Assert.Equal(I18n.T("OK_SINGLE_GAME_OVER"), Text("MatchStatsManager/MatchEndPanel/OK/OkText"));
            // The finished match becomes the manager's latest completed match and the single
            // classified match, and SetupDialogue copies its result into a dialogue variable.
            Assert.Same(RS.CurrentMatch, FVI.LatestCompletedCalcMatch);
            ClassifiedGame classified = MemorableMatchesManager.ClassifiedMatches.Single();
            Assert.Equal(RS.CurrentMatch.Result(), classified.Result);
            MemorableMatchesManager.SetupDialogue();
            Assert.Equal(RS.CurrentMatch.Result(), OutVar.SpecialIncomingStringValueFive);

            Tap("OK");
            // Leaving the end panel returns to Intro and clears the single match flag.
            Until(() => SceneManager.GetActiveScene().name == "Intro");
            Assert.False(FVI.SingleMatch);
        }

        [Fact]
        public void AStoryMatchTrainsBuildsTheDeckAndAWinPaysACardThenTheStoryGoesOn()
        {
            FVManager FVI = Boot();
            // The story is set to its match step before NewGame, so the new game opens straight
            // into MatchReport for week 1.
            Object.FindObjectOfType<StoryTestManager>().SetStoryTo(StoryStepConfig.StepName.MATCH);
            Object.FindObjectOfType<IntroManager>().NewGame();
            Until(() => SceneManager.GetActiveScene().name == "MatchReport" && TheMatch.I.InfoMatch.IsRunning());
            Assert.Equal(I18n.T("MATCH_INTRO_SUBTITLE_%%", "1"), Text("MatchUIManager/MatchInfoPanel/InfoTitleWeek"));
            Tap("InfoOK");
            Until(() => Shown("TrainingIntroOK"));
            Tap("TrainingIntroOK");
            Until(() => Shown("DoThis"));
            CardType trained = CardType.CardTypes["TRAIN_TACTICS"];
            // Both skills are read as ints before training; the expected values below are capped
            // at 3.
            int tactics = (int)RS.CalcLocalMatchState.TacticalSkill, passing = (int)RS.CalcLocalMatchState.PassingSkill;
            // The offer is found by its description text. Single fails if that text appears on no
            // offer or on more than one.
            Transform offer = Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().Single(text => text.text == trained.Description()).transform.parent;
            Assert.True(UnityEngine.EventSystems.EventSystem.Click(offer.Find("DoThis").gameObject));
            // For example, tactics 2 with a delta of 2 gives min(3, 4) = 3.
            Assert.Equal(Mathf.Min(3, tactics + (int)trained.TacticalSkillDelta), (int)RS.CalcLocalMatchState.TacticalSkill);
            Assert.Equal(Mathf.Min(3, passing + (int)trained.PassingSkillDelta), (int)RS.CalcLocalMatchState.PassingSkill);
            Until(() => Shown("TrainingOK"));
            // TrainingOK is poked until the card picker's closer appears, because the button may
            // not take clicks in the first frames.
            Until(() => { Poke("TrainingOK"); return Shown("CloserButton"); });
            Tap("CloserButton");
            Until(() => Shown("PickerOK"));
            // The parent's name is the card type picked, which must then be the whole deck.
            string picked = GameObject.Find("Description").transform.parent.name;
            Tap("Description");
            Tap("PickerOK");
            Until(() => Shown("Play"));
            Tap("Play");
            Until(Ready);
            Assert.Equal(new[] { picked }, RS.CalcesterGameDeck.Select(card => card.Type));

            // Calchester gets possession before the two goal updates; the VICTORY check at the end
            // rests on this lead.
            RS.CalcHasPossession = true;
            RS.UpdateGoalStats();
            RS.UpdateGoalStats();
            int wallet = FVI.Rocco.WalletFromNotLosses;
            int cards = FVI.Rocco.CardInventory.Values.Sum();
            // Fifty extra minutes bring the half close to its end so PlayHalf needs few actions,
            // and the midfield position keeps the next action away from either box.
            RS.AddPlayMinutes(50, 0);
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            PlayHalf();
            // Half time pays nothing; the wallet changes only at the final whistle.
            Assert.Equal(wallet, FVI.Rocco.WalletFromNotLosses);
            Tap("OK");
            Until(() => { Poke("HintContainer"); return Ready(); }, 300);
            RS.AddPlayMinutes(60, 0);
            RS.CurrentPitchState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
            PlayHalf();
            Assert.Equal(Match.ResultType.VICTORY, RS.CurrentMatch.CalcResult());
            // A victory adds 3 to WalletFromNotLosses.
            Assert.Equal(wallet + 3, FVI.Rocco.WalletFromNotLosses);

            Tap("OK");
            Until(() => Shown("WonCardOK") && Text("WonCardManager/WonCardRoot/Card/WonCardTitle") != "");
            // The win also adds exactly one card to the inventory.
            Assert.Equal(cards + 1, FVI.Rocco.CardInventory.Values.Sum());
            Assert.Equal(I18n.T("VICTORY_WON_CARD"), Text("WonCardManager/WonCardRoot/Motivation"));
            // WonCardOK is poked until MatchReport is left; after that the story must be past its
            // match step and the active scene must be that step's scene.
            Until(() => { Poke("WonCardOK"); return SceneManager.GetActiveScene().name != "MatchReport"; });
            Assert.NotEqual(StoryStepConfig.StepName.MATCH, FVI.CurrentStoryStep.Step);
            Assert.Equal(FVI.CurrentStoryStep.Scene.ToString(), SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheTutorialStepsThroughItsPanelsThenShowsThePowers()
        {
            // With TO_BE_SHOWN, SingleMatch does not wait for Ready, because the tutorial holds
            // the buttons.
            SingleMatch(FVState.TutorialState.TO_BE_SHOWN);
            Until(() => Shown("TutorialController/Root"));
            for (int panel = 1; panel <= 3; panel++)
            {
                // Button is poked until the panel's text equals its localized string, so panels 1
                // to 3 are reached in order.
                Until(() => { Poke("Button"); return Text("TutorialController/Root/Panel " + panel + "/Text") == I18n.T("TUT_PANEL_" + panel); });
            }
            Assert.Equal(I18n.T(RS.IsCalcHome ? "TUT_HOME" : "TUT_AWAY"), Text("TutorialController/Root/Panel 1/HomeText"));
            // Poking LargeCovering ends the tutorial, which flips ShowTutorials to SHOWN_NOW.
            Until(() => { Poke("LargeCovering"); return FVState.ShowTutorials == FVState.TutorialState.SHOWN_NOW; });
            Until(() => Text("PitchManager/HomePowerBadge/HomePowerScore") != "");
            // The home badge shows the home team's total score, taken from Calchester or the
            // opponent depending on IsCalcHome.
            Assert.Equal((RS.IsCalcHome ? RS.CalcLocalMatchState : RS.OppLocalMatchState).TotalScore().ToString(), Text("PitchManager/HomePowerBadge/HomePowerScore"));
            Until(Ready);
            Assert.True(RS.ShownPowerBalance);
        }
    }
}
