/*
 * Stores one fixture's result, resolves club IDs through the ClubInstances registry, and reads the
 * result from Calchester_Assembled's side.
 */
namespace FootballDrama
{
	public class Match
	{
		public ClubInstance.ClubName HomeID;
		public ClubInstance.ClubName VisitorsID;

		public int HomeScore;
		public int VisitorsScore;

		public int NumberOfCalcCardsPlayedSuccess = 0;
		public int NumberOfCalcCardsPlayedFailure = 0;
		
		public ClubInstance Home()
		{
			return ClubInstance.ClubInstances[HomeID];
		}

		public ClubInstance Visitors()
		{
			return ClubInstance.ClubInstances[VisitorsID];
		}

		public enum ResultType: int {LOSS, DRAW, VICTORY}

		/// <summary>
		/// Calchester is taken to be the visitors whenever it is not at home, so a match without it
		/// returns the visitors' outcome; equal scores stay DRAW.
		/// </summary>
		public ResultType CalcResult()
		{
			ResultType res = ResultType.DRAW;

			if (HomeID == ClubInstance.ClubName.Calchester_Assembled)
			{
				if (HomeScore > VisitorsScore)
				{
					res = ResultType.VICTORY;
				}
				else if (HomeScore < VisitorsScore)
				{
					res = ResultType.LOSS;
				}
			}
			else
			{
				if (HomeScore < VisitorsScore)
				{
					res = ResultType.VICTORY;
				}
				else if (HomeScore > VisitorsScore)
				{
					res = ResultType.LOSS;
				}
			}
			
			return res;
		}

		public string Result()
		{
			// Produces a line such as "A 2 - B 1" using display names.
			return string.Concat(Home().DisplayName, " ", HomeScore, " - ", Visitors().DisplayName, " ", VisitorsScore);
		}

		public int CalcScore()
		{
			// Goes through the registry, unlike OpponentScore, so an ID missing from ClubInstances
			// throws here.
			if (Home().ID == ClubInstance.ClubName.Calchester_Assembled)
			{
				return HomeScore;
			}

			return VisitorsScore;
		}
		
		public int OpponentScore()
		{
			if (HomeID != ClubInstance.ClubName.Calchester_Assembled)
			{
				return HomeScore;
			}

			return VisitorsScore;
		}
		
		public ClubInstance Opponent()
		{
			if (HomeID == ClubInstance.ClubName.Calchester_Assembled)
			{
				return Visitors();
			}
			else
			{
				return Home();
			}
		}
	}
}
