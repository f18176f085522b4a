/*
 * Drives the scenes after a match and the story's endings. Each test boots the game and fills the
 * championship with Story.Play. It then puts the story at a step and, through End, lets
 * PlotManager end that step and change scene. Finally it reads the shown texts by their object
 * paths and presses the scenes' own buttons. EngineLoop.Advance gives each scene game time to
 * build or animate before a text is read, so the assertions depend on those waits.
 */
using System.Linq;
using DG.Outspoken;
using OL;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static FootballDrama.StoryStepConfig.StepName;

namespace FootballDrama.Tests.Story
{
    /// <summary>The scenes between the matches and at the story's end, from the step that leads to each</summary>
    [Collection(EngineCollection.Name)]
    public class ScenesTests
    {
        /// <summary>Weeks before played, the match of this week just ended 2-1 for Calchester, as MatchStatsManager leaves it</summary>
        static FVManager AfterTheMatchOfWeek(int week)
        {
            FVManager FVI = Story.Boot();
            // The weeks before end 1-1 for every club; Play leaves the week one short, so it is
            // set right after.
            Story.Play(FVI, week - 1, 1, 1);
            FVI.AtChampionshipWeek = week;
            // Fixture rows are 0-based, so week 3's matches are at index 2, and the row holds
            // exactly one Calchester match.
            ClubInstance.ClubName[] pair = FVI.AllFixtures[week - 1].First(match => match.Contains(Story.Calchester));
            bool home = pair[0] == Story.Calchester;
            // Calchester wins 2-1 whether it plays home or away; this match is not written into
            // PlayedMatches here.
            FVI.LatestCompletedCalcMatch = new Match { HomeID = pair[0], VisitorsID = pair[1], HomeScore = home ? 2 : 1, VisitorsScore = home ? 1 : 2 };
            return FVI;
        }

        /// <summary>The step ends as its scene ends it, and the next scene runs a while</summary>
        static void End(FVManager FVI, StoryStepConfig.StepName step, string nextScene, float seconds = 2f)
        {
            // Story.At sets and runs the step so that it is live when PlotManager ends it.
            Story.At(FVI, step);
            PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
            // The scene must already have changed by the time the call returns.
            Assert.Equal(nextScene, SceneManager.GetActiveScene().name);
            EngineLoop.Advance(seconds);
        }

        [Fact]
        public void PostMatchShowsTheWeekResultsThenTheStandingsThenGoesToThePress()
        {
            FVManager FVI = AfterTheMatchOfWeek(3);
            End(FVI, MATCH, "PostMatch");
            Assert.Equal(POST_MATCH, FVI.CurrentStoryStep.Step);
            Assert.Equal("Week 3 of 18", Story.Text("PostMatchSceneManager/ResultsPanel/ResultsCurrentWeek"));
            for (int i = 0; i < 5; i++)
            {
                // Row 2 of the grid is week 3, which Play left empty; ending the match fills it in
                // fixture order.
                Match match = FVI.PlayedMatches[2, i];
                Assert.Equal(FVI.AllFixtures[2][i], new[] { match.HomeID, match.VisitorsID });
                string row = "PostMatchSceneManager/ResultsPanel/Result " + (i + 1) + "/";
                Assert.Equal(match.Home().DisplayName, Story.Text(row + "HomeName"));
                Assert.Equal(match.HomeScore + "-" + match.VisitorsScore, Story.Text(row + "Score"));
            }
            // Calchester's 2-1 result is among the played matches once the match step has ended.
            Assert.Contains(FVI.LatestCompletedCalcMatch, FVI.PlayedMatches.Cast<Match>());

            // The standings open on the same scene, and the two seconds let the panel fill.
            ResultsAndStandingManager.I.OpenStandings();
            EngineLoop.Advance(2f);
            var standings = ChampionshipGenerator.CurrentStandings();
            for (int i = 0; i < 10; i++)
            {
                string row = "PostMatchSceneManager/StandingsPanel/Club " + (i + 1) + "/";
                // Each standings row shows the position, a dot, a space and the club's display
                // name.
                Assert.Equal((i + 1) + ". " + ClubInstance.ClubInstances[standings[i].Name].DisplayName, Story.Text(row + "ClubName"));
                Assert.Equal(standings[i].Points.ToString(), Story.Text(row + "Points"));
            }
            Assert.Equal("To the press", Story.Text("PostMatchSceneManager/StandingsPanel/Buttons/ToPressButton/ToPress"));

            // The panel's next step leaves PostMatch for the dialogue scene of the press
            // conference.
            ResultsAndStandingManager.I.NextStep();
            EngineLoop.Advance(1f);
            Assert.Equal("Dialogues", SceneManager.GetActiveScene().name);
            Assert.Equal(PRESS_MEETING, FVI.CurrentStoryStep.Step);
        }

        [Fact]
        public void PressConferenceShowsTheAnswerOnTheGazzettinoThenGoesToThePresident()
        {
            FVManager FVI = AfterTheMatchOfWeek(5);
            // Ending the coach drama at week 5 also leads to PostMatch.
            End(FVI, COACH_DRAMA, "PostMatch");
            // Week 5's five results are kept so the press step can be checked to leave them
            // unchanged.
            Match[] week = Enumerable.Range(0, 5).Select(i => FVI.PlayedMatches[4, i]).ToArray();
            // This is the answer given at the press conference, which the Gazzettino page prints
            // as the club's news.
            OutVar.SpecialStringValue = "We played with our hearts.";
            End(FVI, PRESS_MEETING, "PostMatch");
            Assert.Equal(POST_PRESS_MEETING, FVI.CurrentStoryStep.Step);
            string page = "PostMatchSceneManager/PressConferencePanel/PressConferenceFeedback/";
            Assert.Equal("We played with our hearts.", Story.Text(page + "CalcNews"));
            Assert.Equal(I18n.T("GAZZETTINO_REACTION_5"), Story.Text(page + "PressConferenceFeedbackLeftText"));
            // The right-hand score shows the home score of Calchester's last match.
            Assert.Equal(FVI.LatestCompletedCalcMatch.HomeScore.ToString(), Story.Text(page + "PressConferenceFeedbackRightBottomLeftText"));
            Assert.Equal(week, Enumerable.Range(0, 5).Select(i => FVI.PlayedMatches[4, i])); // the results shown before stand

            PressConferenceManager.I.GoToPresident();
            Assert.Equal("Dialogues", SceneManager.GetActiveScene().name);
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_GOOD, FVI.CurrentStoryStep.Step); // a win after 4 draws: at worst 5th at week 5
        }

        [Theory]
        [InlineData(GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE, false, "The season is over. Next year, maybe.", "TownView")]
        [InlineData(GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE, true, "Champions! And Splatter is in jail.", "CelebrateChampionship")]
        [InlineData(GAME_OVER_RESIGNED_BY_SPLATTER, false, "Splatter made you resign.", "Marseille")]
        [InlineData(GAME_OVER_SIMPLY_GOT_AXED, true, "You got fired, but you took Splatter down with you.", "Desperate")]
        public void EachEndingShowsTheFinalStandingsThenItsText(StoryStepConfig.StepName ending, bool splatterDown, string text, string tableau)
        {
            FVManager FVI = Story.Boot();
            // Eighteen 1-0 wins put Calchester first in the final standings.
            Story.Play(FVI, 18, 1, 0);
            // Two of the endings expect Splatter to have been brought down; the other two expect
            // no attempt.
            FVI.Rocco.BringDownSplatter = splatterDown ? CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCESS : CoachBase.BringDownSplatterResult.NONE;
            // Each ending step leads to the PlotEvents scene.
            End(FVI, ending, "PlotEvents");
            Assert.Equal("1. Calchester Assembled", Story.Text("PlotEventsManager/StandingsPanel/Club 1/ClubName"));
            // Each ending shows its own tableau under the game-over group.
            Assert.NotNull(GameObject.Find("PlotEventsManager/GameOverGroup/" + tableau));

            // After the standings, the next step brings the ending's text, which is read five
            // seconds later.
            ResultsAndStandingManager.I.NextStep();
            EngineLoop.Advance(5f);
            Assert.Equal(text, Story.Text("PlotEventsManager/GameOverGroup/WhyGameOverText"));
        }

        [Fact]
        public void TheSongEndsInTheCreditsAndRestartGoesBackToTheIntro()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 18, 1, 0);
            FVI.Rocco.BringDownSplatter = CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCESS;
            LocalAndCloudSaveLoad.I.SaveState(); // the story saved at the steps before
            End(FVI, GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE, "PlotEvents");
            // The taps go back to the results, which show week 18 of 18, then forward to the
            // standings and on past them.
            MatchReport.Game.Tap("PlotEventsManager/StandingsPanel/Buttons/BackToResultsButton");
            Assert.Equal("Week 18 of 18", Story.Text("PlotEventsManager/ResultsPanel/ResultsCurrentWeek"));
            MatchReport.Game.Tap("PlotEventsManager/ResultsPanel/ToStandingsButton");
            MatchReport.Game.Tap("PlotEventsManager/StandingsPanel/Buttons/ToPressButton");
            // Leaving the standings after the ending removes the save made above.
            Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
            PlotEventsManager.I.PlaySong();
            EngineLoop.Advance(5f);
            // Five seconds into the song, the first balloon holds its first line, and the
            // game-over group is gone.
            Assert.Equal("They had nothing", Story.Text("PlotEventsManager/SongContainer/BalloonContainer/BalloonPrefab(Clone)/Lyrics"));
            Assert.Null(GameObject.Find("PlotEventsManager/GameOverGroup"));

            // After another minute, the song's balloons are gone, the about panel is fully shown
            // and the restart opener can be used.
            EngineLoop.Advance(60f);
            Assert.Null(GameObject.Find("PlotEventsManager/SongContainer/BalloonContainer"));
            Assert.Equal(1f, GameObject.Find("PlotEventsManager/AboutPanel").GetComponent<CanvasGroup>().alpha);
            Assert.True(GameObject.Find("PlotEventsManager/RestartPanelOpener").GetComponent<CanvasGroup>().interactable);

            PlotEventsManager.I.OpenRestartPanel();
            // Restarting reloads the Intro with a new FVManager, different from the one this test
            // booted.
            PlotEventsManager.I.DoRestart();
            EngineLoop.Advance(2f);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.NotSame(FVI, FVManager.I());
            Assert.True(FVManager.I().FrameworkAndPlayState.IsRunning());
        }
    }
}
