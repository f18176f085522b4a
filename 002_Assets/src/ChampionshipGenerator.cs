/*
 * Builds and tracks a double round-robin league that always includes Calchester_Assembled. Setup
 * methods pick the clubs, and GenerateFixtures turns them into weeks of [home, visitors] pairs
 * with a mirrored second half. GeneratePlayedMatches and FillUpThisWeekMatches fill FVManager's
 * PlayedMatches grid, which is indexed [week, match] in the same order as AllFixtures, and both
 * keep results already stored there. CurrentStandings rebuilds the table from every non-null cell
 * of that grid on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace FootballDrama
{
	public static class ChampionshipGenerator
	{
		public class Standing
		{
			public ClubInstance.ClubName Name;
			
			public int Won;
			public int Draw;
			public int Lost;
			
			public int Points;
			
			public int GamesPlayed;
			/// <summary>
			/// Counts points only while GamesPlayed, already incremented for the match, is below 5,
			/// so it covers the club's first four non-null matches in week order.
			/// </summary>
			public int PointsInLast4Games;
			
			public int GoalsScored;
			public int GoalsConceded;
			
			public int Position;
		}

		//---

		public static void AddToChampionshipWeek(int add)
		{
			FVManager fv = FVManager.I();
			int newWeek = fv.AtChampionshipWeek + add;
			// The new grid is built while the old one is still in fv.PlayedMatches, because
			// GeneratePlayedMatches copies stored results from it, and only then does the week
			// move. For example, week 3 plus 1 fills weeks 0 to 3.
			fv.PlayedMatches = GeneratePlayedMatches(newWeek, fv.AllFixtures);
			fv.AtChampionshipWeek = newWeek;
		}

		/// <summary>
		/// Shuffles every ClubName, keeps ten and forces Calchester_Assembled in. Unlike
		/// Setup10Teams, it does not set FVManager.LeagueTeams.
		/// </summary>
		public static List<List<ClubInstance.ClubName[]>> SetupRandom()
		{
			var fullList = Enum.GetValues(typeof(ClubInstance.ClubName)).Cast<ClubInstance.ClubName>().ToList();
			OL.TT.Shuffle(fullList);
			
			var list = fullList.GetRange(0, 10);
			
			if (!list.Contains(ClubInstance.ClubName.Calchester_Assembled))
			{
				// Without Calchester, the first nine shuffled clubs plus Calchester still make
				// ten.
				list = fullList.GetRange(0, 9);
				list.Add(ClubInstance.ClubName.Calchester_Assembled);
			}
			
			return GenerateFixtures(list);
		}

		public static List<List<ClubInstance.ClubName[]>> Setup10Teams()
		{
			FVManager.I().LeagueTeams = new List<ClubInstance.ClubName>();
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Calchester_Assembled);

			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Barcina_Carthaginiensis);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Chickens_from_the_Galaxy);

			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Pediludium_Senectutis);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.FC_Bollywood);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Paris_Ta_Gueule_PTG);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.London_Pensioners);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Blunted_Weapons);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Abu_Dhabi_Reserve);
			FVManager.I().LeagueTeams.Add(ClubInstance.ClubName.Volscinone_FC);

			OL.TT.Shuffle(FVManager.I().LeagueTeams);

			// GenerateFixtures reshuffles its own copy, so the order kept in LeagueTeams does not
			// decide the pairings.
			return GenerateFixtures(FVManager.I().LeagueTeams);
		}

		/// <summary>
		/// Uses the circle method: Calchester stays at index 0 while the others rotate one slot per
		/// round. With an even count n, every pair meets once in n - 1 weeks, then again with sides
		/// swapped. Ten clubs give 18 weeks of 5 matches.
		/// </summary>
		public static List<List<ClubInstance.ClubName[]>> GenerateFixtures(List<ClubInstance.ClubName> listTeamConfig)
		{
			List<ClubInstance.ClubName> listTeamShuffled = new List<ClubInstance.ClubName>(listTeamConfig);
			OL.TT.Shuffle(listTeamShuffled);
			
			// Moves Calchester to the front; if it was absent, it is inserted and the list grows
			// by one.
			listTeamShuffled.Remove(ClubInstance.ClubName.Calchester_Assembled);
			listTeamShuffled.Insert(0, ClubInstance.ClubName.Calchester_Assembled);
			
			var allFixtures = new List<List<ClubInstance.ClubName[]>>();

			int numRounds = listTeamShuffled.Count - 1;
			
			int numTeamsSplitIn2 = listTeamShuffled.Count / 2;
		    
			// rotation of fixtures... no need to Shuffle
		    var listTeamShiftingAmongWeeks = new List<ClubInstance.ClubName>();
		    // The ring is the second half followed by indices 1 to half - 1 reversed; for ten
		    // clubs that is shuffled[5..9], then [4], [3], [2], [1].
		    listTeamShiftingAmongWeeks.AddRange(listTeamShuffled.Skip(numTeamsSplitIn2).Take(numTeamsSplitIn2));
		    listTeamShiftingAmongWeeks.AddRange(listTeamShuffled.Skip(1).Take(numTeamsSplitIn2 - 1).ToArray().Reverse());

		    int numRotatedRounds = listTeamShiftingAmongWeeks.Count;
		    
		    for (int round = 0; round < numRounds; round++)
		    {
			    var fixtureWeek = new List<ClubInstance.ClubName[]>();
			    int roundShift = round % numRotatedRounds;

			    if (!OL.TT.IsEven(round))
			    {
				    fixtureWeek.Add(new []{ listTeamShiftingAmongWeeks[roundShift], listTeamShuffled[0] });
			    }
			    else
			    {
				    fixtureWeek.Add(new []{ listTeamShuffled[0], listTeamShiftingAmongWeeks[roundShift] });
			    }

			    for (int k = 1; k < numTeamsSplitIn2; k++)
			    {
				    // Slots pair symmetrically around the round: ring size 9, round 1, k 1 gives
				    // slot 2 at home to slot 0. Even rounds swap sides, as they do for
				    // Calchester's own match.
				    int teamOne = (round + k) % numRotatedRounds;
				    int teamTwo = (round + numRotatedRounds - k) % numRotatedRounds;
				    
					
				    if (OL.TT.IsEven(round))
				    {
					    teamTwo = (round + k) % numRotatedRounds;
					    teamOne = (round + numRotatedRounds - k) % numRotatedRounds;
				    }

				    fixtureWeek.Add(new []{ listTeamShiftingAmongWeeks[teamOne], listTeamShiftingAmongWeeks[teamTwo] });
			    }
			    
			    OL.TT.Shuffle(fixtureWeek);
			    
				allFixtures.Add(fixtureWeek);
		    }
		    
		    
			// A copy is iterated because adding to allFixtures during its own foreach would throw
			// InvalidOperationException.
			var allFixturesCopy = new List<List<ClubInstance.ClubName[]>>(allFixtures);
			
			foreach (var fixture in allFixturesCopy)
			{
				var fixtureReverse = new List<ClubInstance.ClubName[]>();
				
				foreach (var match in fixture)
				{
					// Week i + n - 1 replays week i with home and visitors swapped.
					fixtureReverse.Add(new []{match[1], match[0]});
				}
				
				allFixtures.Add(fixtureReverse);
			}

			return allFixtures;
		}

		/// <summary>
		/// Fills rows up to upToWeek and leaves later rows null; the column count follows week 0's
		/// match count. Each cell reads FVManager.PlayedMatches at the same [week, match], so that
		/// grid must exist and be at least this size.
		/// </summary>
		public static Match[,] GeneratePlayedMatches(int upToWeek, List<List<ClubInstance.ClubName[]>> allFixtures)
		{
			var result = new Match[allFixtures.Count, allFixtures[0].Count];
			
			int week = 0;
			
			foreach (var fixture in allFixtures)
			{
				int match = 0;
				
				foreach (ClubInstance.ClubName[] pair in fixture)
				{
					Match m = new Match();
					
					m.HomeID = pair[0];
					m.VisitorsID = pair[1];

					bool already = false;
					
					var fv = FVManager.I();
					
					// A stored result always wins, so rerunning this never changes matches already
					// played.
					if (fv.PlayedMatches[week, match] != null)
					{
						m = fv.PlayedMatches[week, match];
						already = true;
					}
					else if (m.HomeID == ClubInstance.ClubName.Calchester_Assembled)
					{
						// A jumped-match result gives every unplayed Calchester fixture in range a
						// fixed 2-0 for or against it, and each win adds 3 to WalletFromNotLosses.
						if (fv.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING)
						{
							m.HomeScore = 2;
							m.VisitorsScore = 0;
							already = true;
							
							fv.Rocco.WalletFromNotLosses += 3;
						}
						else if (fv.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING)
						{
							m.HomeScore = 0;
							m.VisitorsScore = 2;
							already = true;
						}
					}
					else if (m.VisitorsID == ClubInstance.ClubName.Calchester_Assembled)
					{
						if (fv.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING)
						{
							m.HomeScore = 0;
							m.VisitorsScore = 2;
							already = true;
							
							fv.Rocco.WalletFromNotLosses += 3;
						}
						else if (fv.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING)
						{
							m.HomeScore = 2;
							m.VisitorsScore = 0;
							already = true;
						}
					}
					
					if (!already)
					{
						// Range excludes its int maximum, so each side scores 0 to 3 goals.
						m.HomeScore = UnityEngine.Random.Range(0, 4);
						m.VisitorsScore = UnityEngine.Random.Range(0, 4);
					}

					result[week, match] = m;
					match++;
				}
				
				week++;
				
				
				// Tested after week++, so upToWeek 3 fills weeks 0 to 2; a value of 0, a negative,
				// or one above the week count fills every week.
				if (week == upToWeek)
				{
					break;
				}
			}
			
			
			return result;
		}

		/// <summary>
		/// Uses row AtChampionshipWeek - 1, so the week must be at least 1.
		/// </summary>
		public static void FillUpThisWeekMatches()
		{
			int week = FVManager.I().AtChampionshipWeek - 1;
			var fixture = FVManager.I().AllFixtures[week];

			var previousCalcMatch = FVManager.I().LatestCompletedCalcMatch;
			
			int match = 0;
			
			foreach (ClubInstance.ClubName[] pair in fixture)
			{
				// Calchester's pair takes LatestCompletedCalcMatch when it is set, overwriting the
				// cell; other pairs get random 0 to 3 scores only if their cell is empty.
				if (previousCalcMatch != null && (pair[0] == ClubInstance.ClubName.Calchester_Assembled || pair[1] == ClubInstance.ClubName.Calchester_Assembled))
				{
					FVManager.I().PlayedMatches[week, match] = previousCalcMatch;
				}
				else if (FVManager.I().PlayedMatches[week, match] == null)
				{
					Match m = new Match();
					m.HomeID = pair[0];
					m.VisitorsID = pair[1];
					m.HomeScore = UnityEngine.Random.Range(0, 4);
					m.VisitorsScore = UnityEngine.Random.Range(0, 4);
					FVManager.I().PlayedMatches[week, match] = m;
				}
				
				match++;
			}
		}

		
		/// <summary>
		/// Scores 3 per win and 1 per draw from every non-null cell. Clubs without a result are
		/// absent, and each call makes new Standing objects.
		/// </summary>
		public static List<Standing> CurrentStandings()
		{
			var standings = new List<Standing>();
			
			var matches = FVManager.I().PlayedMatches;
			
			int lastWeekIndex = matches.GetUpperBound(0);
			int lastMatchIndex = matches.GetUpperBound(1);
			
			for (int i = matches.GetLowerBound(0); i <= lastWeekIndex; ++i)
			{
				for (int j = matches.GetLowerBound(1); j <= lastMatchIndex; ++j)
				{
					var m = matches[i,j];

					if (m != null)
					{
						Standing homeStanding = null;
						Standing visitorStanding = null;
						
						foreach (var standing in standings)
						{
							if (standing.Name == m.HomeID)
							{
								homeStanding = standing;
							}
							if (standing.Name == m.VisitorsID)
							{
								visitorStanding = standing;
							}
						}

						if (homeStanding == null)
						{
							homeStanding = new Standing();
							homeStanding.Name = m.HomeID;
							standings.Add(homeStanding);
						}
						
						if (visitorStanding == null)
						{
							visitorStanding = new Standing();
							visitorStanding.Name = m.VisitorsID;
							standings.Add(visitorStanding);
						}
						
						homeStanding.GamesPlayed++;
						visitorStanding.GamesPlayed++;
						
						homeStanding.GoalsScored += m.HomeScore;
						homeStanding.GoalsConceded += m.VisitorsScore;
						visitorStanding.GoalsScored += m.VisitorsScore;
						visitorStanding.GoalsConceded += m.HomeScore;
						
						if (m.HomeScore > m.VisitorsScore)
						{
							homeStanding.Won++;
							visitorStanding.Lost++;
							homeStanding.Points += 3;

							if (homeStanding.GamesPlayed < 5)
							{
								homeStanding.PointsInLast4Games += 3;
							}
						}
						else if (m.HomeScore == m.VisitorsScore)
						{
							homeStanding.Draw++;
							visitorStanding.Draw++;
							homeStanding.Points++;
							visitorStanding.Points++;

							if (homeStanding.GamesPlayed < 5)
							{
								homeStanding.PointsInLast4Games += 1;
							}
							
							if (visitorStanding.GamesPlayed < 5)
							{
								visitorStanding.PointsInLast4Games += 1;
							}
						}
						else
						{
							homeStanding.Lost++;
							visitorStanding.Won++;
							visitorStanding.Points += 3;
							
							if (visitorStanding.GamesPlayed < 5)
							{
								visitorStanding.PointsInLast4Games += 3;
							}
						}
					}
				}
			}
			
			// Sorts by points, then goal difference, both descending: 10 points at +5 ranks above
			// 10 points at +3. List.Sort is unstable, so clubs tied on both may swap between
			// calls.
			standings.Sort((a, b) => {
				if (a.Points != b.Points)
				{
					return b.Points.CompareTo(a.Points);
				}
				return (b.GoalsScored - b.GoalsConceded).CompareTo(a.GoalsScored - a.GoalsConceded);
			});
			
			int position = 1;
			
			foreach (var standing in standings)
			{
				// Positions run consecutively from 1, even for ties.
				standing.Position = position;
				position++;
			}
			
			return standings;
		}

		/// <summary>
		/// Rebuilds the whole table on each call and returns null if the club has no result yet.
		/// </summary>
		public static Standing CurrentStandingOf(ClubInstance.ClubName club)
		{
			foreach (var standing in CurrentStandings())
			{
				if (standing.Name == club)
				{
					return standing;
				}
			}
			
			return null;
		}
	}
}
