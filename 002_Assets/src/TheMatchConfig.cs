/*
 * A match tuning asset, created from the editor's CreateAssetMenu entry. It holds team colours,
 * commentator sprites, emulator event timings, action costs and bonus ranges. Its one method
 * passes a per-minute recompute to the instance configs of both clubs in a match, which it looks
 * up through FVManager.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    [CreateAssetMenu(menuName = "Pelsatix/FootballDrama/TheMatchConfig")]
    public class TheMatchConfig : ScriptableObject
    {
        #region Header UI ////////////////////////////////////////////////////////////            
		[DeHeader("Teams UI")]
		public Color CalcesterColor;
		public Color OppositionColor;
		[DeHeader("Commentator UI")]
		public Sprite MainCommentator;
		public Sprite ColourCommentator;
		[DeHeader("Event UI")]
		public float EmulatorCelebrationDuration;
		public float EmulatorDescriptionPostPause;
		public float EmulatorShakeMajorEventDuration;
		public float EmulatorShakeMajorEventStrength;
		public int EmulatorShakeMajorEventVibrato;
        [DeHeader("In match time multiplier")]
        public float EventDurationFactorizer;
        /// <summary>
        /// Each cost is limited in the inspector to -1..0, so it is zero or negative. There is one
        /// cost for each pairing of pressure, focus or surprise with the control, risk, mark and
        /// tackle actions.
        /// </summary>
        [DeHeader("Action costs / control")]
        [DeRange(-1, 0)] public float PressureControlCost;
        [DeRange(-1, 0)] public float FocusControlCost;
        [DeRange(-1, 0)] public float SurpriseControlCost;
        [DeHeader("Action costs / risk")]
        [DeRange(-1, 0)] public float PressureRiskCost;
        [DeRange(-1, 0)] public float FocusRiskCost;
        [DeRange(-1, 0)] public float SurpriseRiskCost;
        [DeHeader("Action costs / mark")]
        [DeRange(-1, 0)] public float PressureMarkCost;
        [DeRange(-1, 0)] public float FocusMarkCost;
        [DeRange(-1, 0)] public float SurpriseMarkCost;
        [DeHeader("Action costs / tackle")]
        [DeRange(-1, 0)] public float PressureTackleCost; 
        [DeRange(-1, 0)] public float FocusTackleCost;
        [DeRange(-1, 0)] public float SurpriseTackleCost;
        /// <summary>
        /// Integer bonuses run from 0 to 10. The inspector range limits ActiveOpeningMin and
        /// ActiveOpeningMax one at a time, so it does not keep Min at or below Max.
        /// BonusOnPenaltyForStriker is a fraction from 0 to 1.
        /// </summary>
        [DeHeader("Bonuses")]
        [DeRange(0, 10)] public int ActiveOpeningMin;
        [DeRange(0, 10)] public int ActiveOpeningMax;
        [DeRange(0, 10)] public int DefenseControlBonus;
        [DeRange(0, 10)] public int MidfieldControlBonus;
        [DeRange(0, 10)] public int CautiousControlBonus;
        [DeRange(0, 10)] public int KeepingControlBonus;
        [DeRange(0, 1)] public float BonusOnPenaltyForStriker;
        #endregion ///////////////////////////////////////////////////////////////   
        
        /// <summary>
        /// Updates TeamA before TeamB, each through FVManager.I().InstancesConfig.Get for that
        /// club, and passes both the same elapsed minutes.
        /// </summary>
        public void RecomputeAllAtNewMinute(float minuteElapsed, ClubInstance.ClubName TeamA, ClubInstance.ClubName TeamB)
        {
            FVManager.I().InstancesConfig.Get(TeamA).RecomputeAllAtNewMinute(minuteElapsed);
            FVManager.I().InstancesConfig.Get(TeamB).RecomputeAllAtNewMinute(minuteElapsed);
        }
    }
}
