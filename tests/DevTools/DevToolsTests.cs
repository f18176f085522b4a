/*
 * Tests the example's developer tools: a story step forced from the story panel, ending a half
 * from the match tester, and the flow tester's run to minute 90. The story and flow tests start
 * through Boot. The match test uses SingleMatch and the other helpers taken statically from
 * MatchReport.Game.
 */
using FootballDrama.Example;
using OL;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static FootballDrama.StoryStepConfig.StepName;
using static FootballDrama.Tests.MatchReport.Game;

namespace FootballDrama.Tests.DevTools
{
    /// <summary>The developers' in-game tools, from the scenes the example builds</summary>
    [Collection(EngineCollection.Name)]
    public class DevToolsTests
    {
        /// <summary>
        /// Resets the engine, registers the example's scenes and loads Intro, then runs frames
        /// until FVManager's play state runs.
        /// </summary>
        static FVManager Boot()
        {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
            return FVManager.I();
        }

        [Fact]
        public void AStepForcedOnTheStoryPanelIsTheNextOneTaken()
        {
            FVManager FVI = Boot();
            int week = FVI.AtChampionshipWeek;
            // Click is true only when a click handler up the hierarchy took the tap. Forcing the
            // step also moves the championship on one week.
            Assert.True(EventSystem.Click(GameObject.Find("PASOLINI")));
            Assert.Equal(PASOLINI, FVI.ForceNextStep);
            Assert.Equal(week + 1, FVI.AtChampionshipWeek);

            // NewGame takes the forced step as the current one and clears the force back to NONE,
            // and the Dialogues scene follows.
            Object.FindObjectOfType<IntroManager>().NewGame();
            Assert.Equal(PASOLINI, FVI.CurrentStoryStep.Step);
            Assert.Equal(NONE, FVI.ForceNextStep);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Dialogues"));
        }

        [Fact]
        public void EndingTheHalfFromTheMatchTesterReachesHalfTimeAtTheNextActions()
        {
            SingleMatch();
            float minute = RS.PlayMinute();
            Tap("OpenDebug");
            Tap("EndHalf");
            // EndHalf moves the play minute on by 40 and closes the debug panel. Up to eight
            // actions are then taken until the match end panel shows.
            Assert.Equal(minute + 40, RS.PlayMinute());
            Assert.False(Shown("MatchSceneTester/DebugPanel"));
            for (int i = 0; i < 8 && !MatchStatsManager.I.MatchEndPanel.gameObject.activeInHierarchy; i++)
            {
                Act();
            }
            // The title is read only once the OK button has faded fully in.
            Until(() => MatchStatsManager.I.OK.alpha >= 1f);
            Assert.True(TheMatch.I.FirstHalfState.IsEnded());
            Assert.Equal(I18n.T("FIRST_HALF_ENDED"), Text("MatchStatsManager/MatchEndPanel/Title"));
        }

        [Fact]
        public void TheFlowTesterReachesMinute90CountingTheMinutesEachSideDominated()
        {
            FVManager FVI = Boot();
            SceneManager.LoadScene("FlowTester");
            // This relies on LoadScene building the scene at once when called outside a frame, so
            // the tester exists here.
            TheMatchFlowTester tester = Object.FindObjectOfType<TheMatchFlowTester>();
            EngineLoop.Advance(40);
            Assert.Equal(90, tester.Minute);
            // Each side dominated at least one minute, and together they dominated no more than
            // 90.
            Assert.InRange(tester.DominanceCalc, 1, 89);
            Assert.InRange(tester.DominanceBarc, 1, 90 - tester.DominanceCalc);
            ClubInstanceConfig barcina = FVI.InstancesConfig.Get(ClubInstance.ClubName.Barcina_Carthaginiensis);
            // The opponent's focus bar shows Barcina's focus level, raised to at least 0.01,
            // compared to three decimal places.
            Assert.Equal(Mathf.Max(barcina.Focus.CurrentLevelPerc, 0.01f), tester.FocusLevelOpponent.fillAmount, 3);
        }
    }
}
