/*
 * Holds tunable match-simulation probabilities and limits as a Unity asset, edited in the
 * inspector with range sliders. Most event chances are stored as a Production and a Development
 * pair, and the getters pick one of the pair by reading FVManager's Production flag on every call,
 * so the result follows that flag as soon as it changes. Pitch settings, event limits and max
 * ranges have no getter and are read directly from their public fields.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{
	public class EndogenousLikelyhoods : ScriptableObject
	{
		[DeHeader("Pitch", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
		[DeRange(0, 1)] public float ChanceToMoveFromMidFieldToCenterArea;
		[DeRange(0, 1)] public float RangeThatControlChangesArea;
		[DeRange(0, 1)] public float ChanceOfInitiativeFromSides;
		[DeRange(0, 1)] public float ChanceOfInitiativeFromAdvancedMidfield;

		[DeHeader("Event limits", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
		public int MinMinsBetweenYellow;
		public int MinMinsBetweenPenalty;
		public int MinMinsBetweenFouls;

		[DeHeader("Event max ranges int", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
		[DeRange(0, 20)] public int PenaltyRedCardMaxRange;
		[DeRange(0, 20)] public int TackleFoulMaxRange;
		[DeRange(0, 20)] public int TackleFoulYellowMaxRange;
		
		[DeHeader("Event perc", "FFFFFFFF", "853629FF", FontStyle.Bold, 11)]
		[Space(10)]
		[DeRange(0, 1)] [SerializeField] private float ChanceOfGoalProduction;
		[DeRange(0, 1)] [SerializeField] private float ChanceOfGoalDevelopment;
		[Space(10)]
		[DeRange(0, 20)] public int ChanceOfGoalIntVsPersonalityProduction;
		[DeRange(0, 20)] public int ChanceOfGoalIntVsPersonalityDevelopment;

		[Space(10)]
		[DeRange(0, 1)] public float BasicChanceOfPenaltyProduction;
		[DeRange(0, 1)] public float BasicChanceOfPenaltyDevelopment;

		[Space(10)]
		[DeRange(0, 1)] public float BasicChanceOfFreeKickWithGoalChanceProduction;
		[DeRange(0, 1)] public float BasicChanceOfFreeKickWithGoalChanceDevelopment;

		[Space(10)]
		[DeRange(0, 1)] public float ChanceOfLosingBallFromGoalkeeperKickProduction;
		[DeRange(0, 1)] public float ChanceOfLosingBallFromGoalkeeperKickDevelopment;

		[Space(10)]
		[DeRange(0, 1)] public float ChanceOfAttackKeepingControlAfterFailedShotProduction;
		[DeRange(0, 1)] public float ChanceOfAttackKeepingControlAfterFailedShotDevelopment;

		[Space(10)]
		[DeRange(0, 1)] public float ChanceOfAttackFailingBecauseOffsideProduction;
		[DeRange(0, 1)] public float ChanceOfAttackFailingBecauseOffsideDevelopment;
		
		#region Getters

		/// <summary>
		/// With Production true this returns ChanceOfGoalProduction, otherwise
		/// ChanceOfGoalDevelopment; the other getters follow the same pattern.
		/// </summary>
		public float ChanceOfGoal()=> FVManager.I().Production ? ChanceOfGoalProduction : ChanceOfGoalDevelopment;

		public int ChanceOfGoalIntVsPersonality()=> FVManager.I().Production ? ChanceOfGoalIntVsPersonalityProduction : ChanceOfGoalIntVsPersonalityDevelopment;

		public float BasicChanceOfPenalty() => FVManager.I().Production ? BasicChanceOfPenaltyProduction : BasicChanceOfPenaltyDevelopment;

		public float BasicChanceOfFreeKickWithGoalChance() => FVManager.I().Production ? BasicChanceOfFreeKickWithGoalChanceProduction : BasicChanceOfFreeKickWithGoalChanceDevelopment;

		public float ChanceOfLosingBallFromGoalkeeperKick() => FVManager.I().Production ? ChanceOfLosingBallFromGoalkeeperKickProduction : ChanceOfLosingBallFromGoalkeeperKickDevelopment;

		public float ChanceOfAttackKeepingControlAfterFailedShot() => FVManager.I().Production ? ChanceOfAttackKeepingControlAfterFailedShotProduction : ChanceOfAttackKeepingControlAfterFailedShotDevelopment;

		public float ChanceOfAttackFailingBecauseOffside() => FVManager.I().Production ? ChanceOfAttackFailingBecauseOffsideProduction : ChanceOfAttackFailingBecauseOffsideDevelopment;

		#endregion
	}
}
