using FootballDrama.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Calc = FootballDrama.ClubInstance.ClubName;

namespace FootballDrama.Tests.Story
{
    /// <summary>The game booted from "Intro" as the example builds it, and the championship set to given results</summary>
    static class Story
    {
        public const Calc Calchester = Calc.Calchester_Assembled;

        public static FVManager Boot()
        {
            // Reset comes first so nothing from an earlier test's scene survives. FVManager.I() is
            // checked for null before its state.
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
            return FVManager.I();
        }

        /// <summary>Weeks 1..weeks played: Calchester's matches end calc-opponent, the others 1-1; the story is at the last of them</summary>
        public static void Play(FVManager FVI, int weeks, int calc, int opponent)
        {
            FVI.AtChampionshipWeek = weeks;
            // A fresh table: results set earlier in the same test are dropped, and weeks after the
            // given ones stay empty.
            FVI.PlayedMatches = new Match[18, 5];
            for (int week = 0; week < weeks; week++)
            {
                for (int i = 0; i < 5; i++)
                {
                    Calc[] pair = FVI.AllFixtures[week][i];
                    bool home = pair[0] == Calchester, away = pair[1] == Calchester;
                    Match match = new Match { HomeID = pair[0], VisitorsID = pair[1] };
                    // For example calc 2 and opponent 0, with Calchester away, ends 0-2.
                    match.HomeScore = home ? calc : away ? opponent : 1;
                    match.VisitorsScore = home ? opponent : away ? calc : 1;
                    FVI.PlayedMatches[week, i] = match;
                    if (home || away)
                    {
                        // Weeks run in order, so this ends as Calchester's match of the last week.
                        FVI.LatestCompletedCalcMatch = match;
                    }
                }
            }
        }

        /// <summary>The step as the story would be at it: set and running</summary>
        public static void At(FVManager FVI, StoryStepConfig.StepName step)
        {
            FVI.SetStoryStep(step);
            FVI.CurrentStoryStep.Run();
        }

        /// <summary>What PlotManager picks once the current step ends</summary>
        public static StoryStepConfig.StepName After(FVManager FVI, StoryStepConfig.StepName step)
        {
            At(FVI, step);
            FVI.CurrentStoryStep.End();
            // The returned step is the one PlotManager picks after the end.
            PlotManager.SetNextStoryStep();
            return FVI.CurrentStoryStep.Step;
        }

        public static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;
        }
    }
}
