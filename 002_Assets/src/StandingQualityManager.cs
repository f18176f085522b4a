/*
 * Rates a league position as GOOD, OK, NOT_OK or BAD for a given week and points total. Checks run
 * top to bottom and the first match returns, so the early week and points tests override the
 * per-position rules below them.
 */
namespace FootballDrama
{
	public class StandingQualityManager
	{
		public enum StandingQualityConst { GOOD = 4, OK = 3, NOT_OK = 2, BAD = 1 }
	
		public static StandingQualityConst Quality(int position, int week, int points)
		{
			if (position == 1)
			{
				return StandingQualityConst.GOOD;
			}

			if (position == 2)
			{
				if (week < 2)
				{
					return StandingQualityConst.OK;
				}
				
				return StandingQualityConst.GOOD;
			}
			
			// down here from 3rd place
			
			if (week == 0 && points == 1)
			{
				return StandingQualityConst.OK;
			}

			if (week == 1 && points >= 2)
			{
				return StandingQualityConst.OK;
			}
				
			
			// Reached only from third place down, after the week 0 and week 1 tests; for example,
			// third place in week 1 with 0 points lands here and gets OK.
			if (position == 3)
			{
				if (week < 4 || week == 17)
				{
					return StandingQualityConst.OK;
				}
				else 
				{
					return StandingQualityConst.GOOD;
				}
			}
			
			if (position > 2 && week == 1)
			{
				return StandingQualityConst.NOT_OK;
			}
			
			if (position > 3 && week == 2)
			{
				return StandingQualityConst.NOT_OK;
			}
			
			if (position == 4)
			{
				if (week == 17)
				{
					return StandingQualityConst.NOT_OK;
				}
				return StandingQualityConst.OK;
			}
			
			
			if (position == 5)
			{
				if (week == 17)
				{
					return StandingQualityConst.BAD;
				}

				if (week > 12)
				{
					return StandingQualityConst.NOT_OK;
				}
				
				return StandingQualityConst.OK;
			}
			
			// from 6th to 10th even in the beginning
			if (position == 6)
			{
				if (week > 15)
				{
					return StandingQualityConst.BAD;
				}
				else
				{
					return StandingQualityConst.NOT_OK;
				}
			}
			
			if (position == 7)
			{
				if (week > 10)
				{
					return StandingQualityConst.BAD;
				}
				else
				{
					return StandingQualityConst.NOT_OK;
				}
			}

			if (position == 8)
			{
				if (week > 9)
				{
					return StandingQualityConst.BAD;
				}
				else
				{
					return StandingQualityConst.NOT_OK;
				}
			}

			if (position == 9)
			{
				// Ninth place is NOT_OK only in week 3 and BAD in every other week.
				if (week == 3)
				{
					return StandingQualityConst.NOT_OK;
				}
				
				return StandingQualityConst.BAD;
			}
			
			if (position == 10)
			{
				if (week < 4)
				{
					return StandingQualityConst.NOT_OK;
				}
				else
				{
					return StandingQualityConst.BAD;
				}
			}
			
			// Positions outside 1 to 10, including 0 or negatives, fall through every test and get
			// BAD.
			return StandingQualityConst.BAD;
		}
	}
}
