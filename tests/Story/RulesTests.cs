/*
 * Checks the championship and story rules by booting the game with Story.Boot, setting results
 * with Story.Play or by hand, then reading the standings, the president's judgement or the next
 * story step. Story.Play rebuilds PlayedMatches and sets the week on each call. Fields such as the
 * president's expectations and relationship stay as a test leaves them, so later checks in the
 * same test see those changes. Story.After always starts from the step passed in, not from where
 * the previous call left the story.
 */
using System.Linq;
using DG.Outspoken;
using Xunit;
using static FootballDrama.StoryStepConfig.StepName;
using static FootballDrama.StandingQualityManager.StandingQualityConst;
using Club = FootballDrama.ClubInstance.ClubName;

namespace FootballDrama.Tests.Story
{
    /// <summary>The championship's and the story's rules the jobs between matches rest on</summary>
    [Collection(EngineCollection.Name)]
    public class RulesTests
    {
        /// <summary>
        /// Ten clubs give 90 ordered pairings, and 18 weeks of 5 matches hold exactly 90, so every
        /// pairing appearing once fills the calendar.
        /// </summary>
        [Fact]
        public void EachClubMeetsEveryOtherHomeAndAwayAndCalchesterPlaysEveryWeek()
        {
            FVManager FVI = Story.Boot();
            Assert.Contains(FVI.News, NPC.AllNPCs); // every NPC asset is set up at boot, the radio too
            var fixtures = FVI.AllFixtures;
            // Every week must hold exactly one match with Calchester in it; Story.Play and
            // AfterTheMatchOfWeek rely on this to find its result.
            Assert.All(fixtures, week => Assert.Single(week, match => match.Contains(Story.Calchester)));
            foreach (Club home in FVI.LeagueTeams)
            {
                foreach (Club away in FVI.LeagueTeams.Where(club => club != home))
                {
                    // match[0] is the home club and match[1] the visitors, the same order
                    // Story.Play reads.
                    Assert.Single(fixtures.SelectMany(week => week), match => match[0] == home && match[1] == away);
                }
            }
            for (int week = 0; week < 9; week++)
            {
                // For weeks 0 to 8, week w+9 lists the same matches in the same order as week w
                // with home and visitors swapped, so the second half of the calendar is the return
                // leg of the first.
                Assert.Equal(fixtures[week].Select(match => (match[1], match[0])), fixtures[week + 9].Select(match => (match[0], match[1])));
            }
        }

        [Fact]
        public void StandingsGoByPointsThenGoalDifference()
        {
            FVManager FVI = Story.Boot();
            // A fresh 18 by 5 grid, in which only the six slots filled below hold matches.
            FVI.PlayedMatches = new Match[18, 5];
            int i = 0;
            foreach (var (home, away, homeScore, awayScore) in new[]
            {
                (Club.Calchester_Assembled, Club.Barcina_Carthaginiensis, 1, 0), (Club.Chickens_from_the_Galaxy, Club.Pediludium_Senectutis, 4, 1),
                (Club.FC_Bollywood, Club.Paris_Ta_Gueule_PTG, 2, 2), (Club.London_Pensioners, Club.Blunted_Weapons, 0, 0),
                (Club.Abu_Dhabi_Reserve, Club.Volscinone_FC, 0, 2),
            })
            {
                FVI.PlayedMatches[0, i++] = new Match { HomeID = home, VisitorsID = away, HomeScore = homeScore, VisitorsScore = awayScore };
            }
            // Calchester's second match, a 1-1 draw away at Barcina, brings it to 4 points while
            // every other club has played once.
            FVI.PlayedMatches[1, 0] = new Match { HomeID = Club.Barcina_Carthaginiensis, VisitorsID = Club.Calchester_Assembled, HomeScore = 1, VisitorsScore = 1 };

            var standings = ChampionshipGenerator.CurrentStandings();
            // Chickens and Volscinone both have 3 points, and Chickens' +3 goal difference beats
            // Volscinone's +2.
            Assert.Equal(new[] { Club.Calchester_Assembled, Club.Chickens_from_the_Galaxy, Club.Volscinone_FC }, standings.Take(3).Select(s => s.Name));
            // Barcina has 1 point with -1 (lost 0-1, drew 1-1) and sits above the two clubs on 0:
            // Abu Dhabi at -2 and Pediludium at -3. The order of the four clubs on 1 point with 0
            // difference is not checked.
            Assert.Equal(new[] { Club.Barcina_Carthaginiensis, Club.Abu_Dhabi_Reserve, Club.Pediludium_Senectutis }, standings.Skip(7).Select(s => s.Name));
            Assert.Equal(new[] { 4, 3, 3, 1, 1, 1, 1, 1, 0, 0 }, standings.Select(s => s.Points));
            Assert.Equal(Enumerable.Range(1, 10), standings.Select(s => s.Position));
            var calc = ChampionshipGenerator.CurrentStandingOf(Club.Calchester_Assembled);
            // A 1-0 win and a 1-1 draw: one won, one drawn, none lost, 2 scored, 1 conceded, 2
            // played.
            Assert.Equal((1, 1, 0, 2, 1, 2), (calc.Won, calc.Draw, calc.Lost, calc.GoalsScored, calc.GoalsConceded, calc.GamesPlayed));
        }

        [Fact]
        public void AdvancingTheWeekKeepsThePlayedResultsAndCreditsEachJumpedWinOnce()
        {
            FVManager FVI = Story.Boot();
            // Three 1-1 draws leave Calchester on 3 points at week 3.
            Story.Play(FVI, 3, 1, 1);
            // Cast walks the grid row by row, so the first 15 entries are the five matches of each
            // of weeks 1 to 3.
            Match[] played = FVI.PlayedMatches.Cast<Match>().Take(15).ToArray();
            FVI.DialogueJumpMatch = FVState.JumpedMatchResult.JUMP_WINNING;
            int wallet = FVI.Rocco.WalletFromNotLosses;
            // Two calls of one week each move the week from 3 to 5.
            ChampionshipGenerator.AddToChampionshipWeek(1);
            ChampionshipGenerator.AddToChampionshipWeek(1);
            Assert.Equal(5, FVI.AtChampionshipWeek);
            Assert.Equal(played, FVI.PlayedMatches.Cast<Match>().Take(15));
            // Each of the two jumped weeks counts as a win worth 3 points, so the total is 3 from
            // the draws plus 6.
            Assert.Equal(3 + 6, ChampionshipGenerator.CurrentStandingOf(Story.Calchester).Points);
            // The wallet also grows by 3 for each jumped win, 6 for the two.
            Assert.Equal(wallet + 6, FVI.Rocco.WalletFromNotLosses);
        }

        [Theory]
        [InlineData(1, 10, GOOD)]
        [InlineData(2, 0, OK)]
        [InlineData(2, 5, GOOD)]
        [InlineData(3, 17, OK)]
        [InlineData(4, 17, NOT_OK)]
        [InlineData(6, 3, NOT_OK)]
        [InlineData(6, 16, BAD)]
        [InlineData(10, 2, NOT_OK)]
        [InlineData(10, 4, BAD)]
        public void StandingQualityFollowsPositionAndWeek(int position, int week, StandingQualityManager.StandingQualityConst quality)
        {
            // The third argument is held at 0. For example, 10th place is NOT_OK at week 2 but BAD
            // at week 4, and 6th place is NOT_OK at week 3 but BAD at week 16.
            Assert.Equal(quality, StandingQualityManager.Quality(position, week, 0));
        }

        [Fact]
        public void PresidentJudgesFromTheStandingQuality()
        {
            FVManager FVI = Story.Boot();
            // Three 2-0 wins put Calchester first at week 3, which earns the good meeting.
            Story.Play(FVI, 3, 2, 0);
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_GOOD, FVI.Boris.NextPresidentMeeting());

            Story.Play(FVI, 3, 0, 2); // last at week 3: not ok, a sack only for who expected the title
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_BAD, FVI.Boris.NextPresidentMeeting());
            // Story.Play leaves the president alone, so the expectations and relationship set here
            // carry over to every later check in this test.
            FVI.Boris.Expectations = President.ChampionshipExpectations.CHAMPIONS;
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_FIRED, FVI.Boris.NextPresidentMeeting());
            FVI.Boris.RelationshipWithCoach = OL.TT.RelativeFinNum.Two; // a good relationship puts the sack off
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_BAD, FVI.Boris.NextPresidentMeeting());

            Story.Play(FVI, 1, 0, 2); // a first week's loss is never a sack
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_BAD, FVI.Boris.NextPresidentMeeting());

            // Six losses by week 6 give FIRED even though the good relationship set above is still
            // in place.
            Story.Play(FVI, 6, 0, 2);
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_FIRED, FVI.Boris.NextPresidentMeeting());
            FVI.Rocco.BringDownSplatter = CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED;
            // A failed attempt to bring Splatter down turns the sack into the resignation ending.
            Assert.Equal(GAME_OVER_RESIGNED_BY_SPLATTER, FVI.Boris.NextPresidentMeeting());
        }

        [Fact]
        public void AfterTheMatchComeDramaOrResultsThenPressThenPresident()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 2, 1, 0);
            // After a win at week 2, the coach drama comes before the results, and the results
            // follow it.
            Assert.Equal(COACH_DRAMA, Story.After(FVI, MATCH));
            Assert.Equal(POST_MATCH, Story.After(FVI, COACH_DRAMA));
            Story.Play(FVI, 3, 1, 0);
            // At week 3 the same kind of win goes straight to the results.
            Assert.Equal(POST_MATCH, Story.After(FVI, MATCH));
            Assert.Equal(PRESS_MEETING, Story.After(FVI, POST_MATCH));
            Assert.Equal(POST_PRESS_MEETING, Story.After(FVI, PRESS_MEETING));
        }

        [Fact]
        public void AWinLeadsToTheGoodMeetingAndTheNextWeek()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 1, 3, 0);
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_GOOD, Story.After(FVI, POST_PRESS_MEETING));
            Assert.Equal(MEET_LADY, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            // Ending the good meeting moves the championship from week 1 to week 2.
            Assert.Equal(2, FVI.AtChampionshipWeek);
        }

        [Fact]
        public void LossesLeadToTheSackAndItsEnding()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 6, 0, 3);
            Assert.Equal(MATCH_MEET_THE_PRESIDENT_FIRED, Story.After(FVI, POST_PRESS_MEETING));
            Assert.Equal(GAME_OVER_SIMPLY_GOT_AXED, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_FIRED));
            // The sack's path ends the story without moving the week past 6.
            Assert.Equal(6, FVI.AtChampionshipWeek);
            Assert.True(FVI.CurrentStoryStep.IsGameOver);
        }

        [Fact]
        public void TheLastWeekEndsTheChampionship()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 18, 3, 0);
            Assert.Equal(GAME_OVER_WON_CHAMPIONSHIP_SIMPLE, Story.After(FVI, POST_PRESS_MEETING));
            // The simple win step is not itself game over; only the celebration after it is.
            Assert.False(FVI.CurrentStoryStep.IsGameOver);
            Assert.Equal(GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE, Story.After(FVI, GAME_OVER_WON_CHAMPIONSHIP_SIMPLE));
            Assert.True(FVI.CurrentStoryStep.IsGameOver);

            // Losing every match still finishes the championship at week 18, just without the
            // title.
            Story.Play(FVI, 18, 0, 3);
            Assert.Equal(GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE, Story.After(FVI, POST_PRESS_MEETING));
        }

        [Fact]
        public void PlotTurnsComeOneAWeekAfterTheHalfOfTheChampionship()
        {
            FVManager FVI = Story.Boot();
            Story.Play(FVI, 7, 0, 1);
            // Marking both meetings as already lived lets the plot turns start.
            FVI.Rocco.MoveToExperiences(MEET_LADY);
            FVI.Rocco.MoveToExperiences(MEET_SILVIO);
            // Seven steps below are reached from the good meeting, and the week ends at 14, seven
            // past the 7 it started at.
            Assert.Equal(SPLATTER_CALL, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            // The Splatter call leads back to a match, not to another turn.
            Assert.Equal(MATCH, Story.After(FVI, SPLATTER_CALL));
            Assert.Equal(SILVIO_DEAL, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            Assert.Equal(PRE_MATCH_JOURNO_MEETING, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            Assert.Equal(POST_MATCH_FIXED_CAT_DIALOGUE, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            // The cat's dialogue step leaves the fixed match marked as lost, with Splatter
            // gaining.
            Assert.Equal(FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED, FVI.Splatter.FixedMatchOutcome);

            OutVar.SpecialFocusedIntValue = 1; // the cat's talk ends with Rocco meaning to question Splatter
            // The callback runs on the current step, the cat's dialogue, and reads the value set
            // above.
            FVI.CurrentStoryStep.CallbackOnActors();
            Assert.Equal(EVENT_BRING_SPLATTER_DOWN, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            Assert.Equal(EVENT_BRING_SPLATTER_DOWN_RESULT, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            Assert.Equal(LADY_DESCRIBE_STATE, Story.After(FVI, MATCH_MEET_THE_PRESIDENT_GOOD));
            Assert.Equal(14, FVI.AtChampionshipWeek);
        }
    }
}
