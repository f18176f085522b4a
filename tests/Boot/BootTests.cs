/*
 * Boots the example from its Intro scene on a fresh engine and checks what FVManager set up from
 * the shipped data: the fixture list, the clubs, the card categories and the match event types. It
 * then checks that game time and the player's cards move on once frames run.
 */
using System.Linq;
using FootballDrama.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace FootballDrama.Tests
{
    [Collection(EngineCollection.Name)]
    public class BootTests
    {
        /// <summary>The "Intro" scene as the example builds it: FVManager sets up on the shipped data (no download) and runs the play state</summary>
        [Fact]
        public void FVManagerBootsFromIntroOnTheShippedData()
        {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            // The assertion fails unless RunUntil reports that FVManager exists and its play state
            // is running.
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
            FVManager FVI = FVManager.I();
            Assert.True(FVI.NoDownloadData);
            Assert.True(FVI.TeamDataSetup_7.IsSetupped());

            Assert.Equal(18, FVI.AllFixtures.Count);
            // Each week's matches together name all ten clubs, so no club is left out of a week.
            Assert.All(FVI.AllFixtures, week => Assert.Equal(10, week.SelectMany(match => match).Distinct().Count()));
            var homeAndAway = FVI.AllFixtures.SelectMany(week => week).Select(match => (match[0], match[1])).ToList();
            Assert.Equal(90, homeAndAway.Count);
            // Ten clubs give 10 × 9 = 90 ordered pairs without a self-match, so 90 distinct pairs
            // over 90 matches means every club meets every other once at home and once away.
            Assert.Equal(90, homeAndAway.Distinct().Count(pair => pair.Item1 != pair.Item2));
            // The played-match grid has the fixture list's shape: 18 weeks by 5 matches, as 90 =
            // 18 × 5.
            Assert.Equal(new[] { 18, 5 }, new[] { FVI.PlayedMatches.GetLength(0), FVI.PlayedMatches.GetLength(1) });

            Assert.Equal(10, ClubInstance.ClubInstances.Count);
            Assert.Equal("Calchester Assembled", ClubInstance.Calc.DisplayName);
            Assert.All(ClubInstance.ClubInstances.Values, club => Assert.NotEmpty(club.CardsForHome));

            // A category with no cards is not a key here, so the indexers below would throw rather
            // than give zero.
            var cardsByCategory = CardType.CardTypes.Values.GroupBy(card => card.Category).ToDictionary(group => group.Key, group => group.Count());
            Assert.Equal(3, cardsByCategory[CardType.CardCategory.CHAOTIC_BEHAVIOUR]);
            Assert.Equal(3, cardsByCategory[CardType.CardCategory.KARMISH_BEHAVIOUR]);
            Assert.Equal(6, cardsByCategory[CardType.CardCategory.TECHNICAL]);
            Assert.Equal(4, cardsByCategory[CardType.CardCategory.TRAINING]);

            Assert.NotNull(MatchEventType.Get("KICKOFF"));
            Assert.NotNull(MatchEventType.Get("COMMENTATORS"));
            Assert.True(MatchEventType.Get("GOAL_TEAM").BreaksUpAction);

            // After 2.5 seconds on the engine's clock, Rocco holds three card types with a
            // positive count and the game clock has passed 2 seconds.
            EngineLoop.Advance(2.5f);
            Assert.Equal(3, FVI.Rocco.CardInventory.Count(card => card.Value > 0));
            Assert.True(FVTimeManager.GameElapsedTime > 2f);
        }
    }
}
