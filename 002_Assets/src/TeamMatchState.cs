/*
 * Per-match team statistics on top of TeamState, used to gate and apply cards and to rate a team
 * against its opponent. TryCardOnThisState checks Requires through Satisfies, then rolls against
 * Difficulty, and SuccessfullyApplyCard adds the card's deltas. Three sub-scores feed TotalScore,
 * which Intensity compares with the opposition, and Clone zeroes TurnsInControl and Initiatives.
 */
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
	public class TeamMatchState : TeamState
	{
		/// <summary>
		/// Grows by each applied card's DominanceBonusIfSucceeds and is counted directly in
		/// DominanceScore.
		/// </summary>
		public int DominanceBonus;
		public int Initiatives;
		public int TurnsInControl;
		public int NumberOfShots;
		public int NumberOfCorners;
		public int NumberOfWoods;
		/// <summary>
		/// Each yellow costs 1 and each red 2 through YellowRedMalus, and DominanceScore takes a
		/// further 2 per red.
		/// </summary>
		public int YellowCarded;
		public int RedCarded;

		/// <summary>
		/// Unmet Requires fails, and a Difficulty of 0 then succeeds outright. Otherwise a roll of
		/// 0 to 5 must exceed the difficulty, which is lowered by DecreaseFinNum when AmplifiedBy
		/// is met, so difficulty 3 succeeds on 4 or 5.
		/// </summary>
		public bool TryCardOnThisState(CardType card)
		{
			if (!Satisfies(card.Requires))
			{
				return false;
			}

			if (card.Difficulty == 0)
			{
				return true;
			}

			FinNum difficulty = card.Difficulty;

			if (Satisfies(card.AmplifiedBy))
			{
				difficulty = DecreaseFinNum(difficulty);
			}

			return Random.Range(0, 6) > (int)difficulty;
		}

		/// <summary>
		/// Does not recheck requirements. DominanceBonus, AthleticCondition, Karma and Chaos take
		/// the delta as a plain int, and the rest go through ModifyBy.
		/// </summary>
		public void SuccessfullyApplyCard(CardType card)
		{
			DominanceBonus += (int)card.DominanceBonusIfSucceeds;

			PassingSkill = ModifyBy(PassingSkill, card.PassingSkillDelta);
			AthleticCondition += (int)card.AthleticConditionDelta;
			Karma += (int)card.KarmaLevelDelta;
			Chaos += (int)card.ChaosLevelDelta;
			TechnicalSkill = ModifyBy(TechnicalSkill, card.TechnicalSkillDelta);
			TacticalSkill = ModifyBy(TacticalSkill, card.TacticalSkillDelta);
			Stamina = ModifyBy(Stamina, card.StaminaDelta);
			Aerial = ModifyBy(Aerial, card.AerialDelta);
			Attack = ModifyBy(Attack, card.AttackDelta);
			Midfield = ModifyBy(Midfield, card.MidfieldDelta);
			Defense = ModifyBy(Defense, card.DefenseDelta);
			Goalkeeping = ModifyBy(Goalkeeping, card.GoalkeepingDelta);
			FreeKickPenalty = ModifyBy(FreeKickPenalty, card.FreeKickPenaltyDelta);
			TeamHarmony = ModifyBy(TeamHarmony, card.TeamHarmonyDelta);
			Robustness = ModifyBy(Robustness, card.RobustnessLikelihoodDelta);
		}

		/// <summary>
		/// Condition values act as minimums, so any of the fifteen compared stats above this
		/// state's value fails. A null condition is always met.
		/// </summary>
		public bool Satisfies(TeamMatchState condition)
		{
			if (condition == null)
			{
				return true;
			}

			if (condition.Karma > Karma)
			{
				return false;
			}

			if (condition.Chaos > Chaos)
			{
				return false;
			}

			if (condition.AthleticCondition > AthleticCondition)
			{
				return false;
			}

			if (condition.PassingSkill > PassingSkill)
			{
				return false;
			}

			if (condition.TechnicalSkill > TechnicalSkill)
			{
				return false;
			}

			if (condition.TacticalSkill > TacticalSkill)
			{
				return false;
			}

			if (condition.Stamina > Stamina)
			{
				return false;
			}

			if (condition.Aerial > Aerial)
			{
				return false;
			}

			if (condition.Attack > Attack)
			{
				return false;
			}

			if (condition.Midfield > Midfield)
			{
				return false;
			}

			if (condition.Defense > Defense)
			{
				return false;
			}

			if (condition.Goalkeeping > Goalkeeping)
			{
				return false;
			}

			if (condition.FreeKickPenalty > FreeKickPenalty)
			{
				return false;
			}

			if (condition.TeamHarmony > TeamHarmony)
			{
				return false;
			}

			if (condition.Robustness > Robustness)
			{
				return false;
			}

			return true;
		}

		public int TotalScore()
		{
			return DominanceScore() + ScoringPower() + DefensivePower();
		}

		/// <summary>
		/// A Karma–Chaos gap above 2 adds 2 plus gap/5 with integer division, so a gap of 7 adds 3.
		/// AthleticCondition is capped at 3, and each red card costs 4 once YellowRedMalus is
		/// added.
		/// </summary>
		public int DominanceScore()
		{
			int delta = Mathf.Abs(Karma - Chaos);
			int deltaBonus = 0;

			if (delta > 2)
			{
				deltaBonus = 2 + delta / 5;
			}

			return deltaBonus +
			       DominanceBonus +
			       Mathf.Min((int)AthleticCondition, 3) - InjuredFirstTeamPlayers - RedCarded*2 +
			       (int)PassingSkill +
			       (int)TechnicalSkill +
			       (int)TacticalSkill * 3 +
			       (int)Stamina +
			       (int)Attack +
			       (int)Midfield +
			       (int)Defense +
			       (int)Goalkeeping +
			       (int)TeamHarmony + YellowRedMalus();
		}

		/// <summary>
		/// Chaos 10 adds 2 + 10/5 = 4, and TechnicalSkill and FreeKickPenalty count twice.
		/// </summary>
		public int ScoringPower()
		{
			int chaosBonus = 0;

			if (Chaos > 2)
			{
				chaosBonus = 2 + Chaos / 5;
			}

			return chaosBonus +
			       (int)PassingSkill + // passing skill is important for scoring
			       (int)TechnicalSkill * 2 +
			       (int)Aerial +
			       (int)Attack +
			       (int)Midfield +
			       (int)FreeKickPenalty * 2 +
			       (int)TeamHarmony;
		}

		public int DefensivePower()
		{
			int karmaBonus = 0;

			if (Karma > 2)
			{
				karmaBonus = 2 + Karma / 5;
			}

			return karmaBonus +
			       Mathf.Min((int)AthleticCondition, 3) +
			       (int)TacticalSkill +
			       (int)Stamina +
			       (int)Aerial +
			       (int)Midfield +
			       (int)Defense +
			       (int)Goalkeeping +
			       (int)TeamHarmony + YellowRedMalus();
		}
		
		private int YellowRedMalus()
		{
			return -(YellowCarded + 2*RedCarded);
		}

		// higher the number, more intense the pressure
		public float Intensity(TeamMatchState opposition)
		{
			float percentage;
			// A team ahead on TotalScore gets 100, otherwise its score as a share of the
			// opponent's: 40 against 50 gives 80, and 5 turns plus 1 initiative then bring it to
			// 73.
			if (TotalScore() > opposition.TotalScore())
			{
				percentage = 100;
			}
			else
			{
				percentage = 100f / opposition.TotalScore() * TotalScore();
			}
			return percentage - (TurnsInControl + Initiatives*2);
		}

		public float Pressure(TeamMatchState opposition)
		{
			// Share of all turns in control, so 3 against 1 gives 75. A team with no turns returns
			// 0 before any division.
			if (TurnsInControl == 0)
			{
				return 0;
			}
			return TurnsInControl / (float)(TurnsInControl + opposition.TurnsInControl) * 100;
		}

		public float Focus()
		{
			return 90 - TurnsInControl;
		}

		public TeamMatchState Clone()
		{
			// Every other field carries over, including cards and stat changes.
			TeamMatchState t = (TeamMatchState)MemberwiseClone();
			t.TurnsInControl = 0;
			t.Initiatives = 0;
			return t;
		}

		public string StateReport()
		{
			string res = "";

			if (AthleticCondition > 2)
			{
				res += "Team has a good athletic condition.\n";
			}
			else if (AthleticCondition.Betweenf(0, 2))
			{
				res += "Team has an average athletic condition.\n";
			}
			else
			{
				res += "Team is in bad athletic shape.\n";
			}

			// Non-production builds append the raw sub-scores.
			if (!FVManager.I().Production)
			{
				res += "(DominanceScore: " + DominanceScore() + " ScoringPower: " + ScoringPower() + " DefensivePower: " +
				       DefensivePower() + ")";
			}

			return res;
		}
	}
}
