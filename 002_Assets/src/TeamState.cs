/*
 * Plain data for a team's condition: integer Karma, Chaos and injured first-team count, a float
 * AthleticCondition, and twelve OL.TT.FinNum skill ratings, with no methods.
 */
namespace FootballDrama
{
	public class TeamState
	{
		public int Karma;

		public int Chaos;
		
		public float AthleticCondition;
		
		public int InjuredFirstTeamPlayers;

		public OL.TT.FinNum PassingSkill;
		public OL.TT.FinNum TechnicalSkill;
		public OL.TT.FinNum TacticalSkill;
		public OL.TT.FinNum Stamina;
		public OL.TT.FinNum Aerial;
		public OL.TT.FinNum Attack;
		public OL.TT.FinNum Midfield;
		public OL.TT.FinNum Defense;
		public OL.TT.FinNum Goalkeeping;
		public OL.TT.FinNum FreeKickPenalty;
		public OL.TT.FinNum TeamHarmony;
		public OL.TT.FinNum Robustness;
	}
}
