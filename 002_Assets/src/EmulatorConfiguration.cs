/*
 * Holds the emulator's tuning values as an asset: time per unit for players, goalkeeper and
 * referee, distances, the OutBend and InBend curves Ball uses, and a list of FloatingConfig
 * entries per flight type. Ball.MoveTo looks an entry up by enum through Get and uses its
 * TimeRequestedPerUnit and Easing.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using UnityEngine;

namespace FootballDrama {
	public class EmulatorConfiguration : ScriptableObject {
		
		public float DeltaBallKickable;
		public float BallColliderDiameter;
		public float PlayerBounceGoTime;
		public float PlayerBounceBackTime;
		public float GoalkeeperInterceptMovementStartMaxRange;
		public float PlayerInterceptMovementStartMaxRange;
		public float PlayerMicromoveTime;
		public float PlayerMicromoveDelta;
		public float PlayerIsMarkedDistance;
		public float PlayerIsNotMarkedDistance;
		public float PlayerRunningRequiredTimePerUnit;
		public float GoalkeeperRunningRequiredTimePerUnit;
		public float PlayerWalkingRequiredTimePerUnit;
		public float PlayerMarkingRequiredTimePerUnit;
		public float PlayerUnkmarkingMaxDistance;
		public float RefereeWalkingRequiredTimePerUnit;
		public float DelayOnConclusion;
		
		public AnimationCurve OutBend;
		public AnimationCurve InBend;
		
		public enum ActionGroup { NONE, GOAL_TEAM, GOAL_SOLO, CORNER_RIGHT_SOLO, CORNER_LEFT_SOLO, CORNER_LEFT_TEAM, CORNER_RIGHT_TEAM, PENALTY, PENALTY_SLOW, FREE_KICK_GOALSHOT, FREE_KICK_TEAM_GOALSHOT, GOAL_OFFSIDE, ENTER_FIELD_ATTACKERS, ENTER_FIELD_DEFENDERS, EXIT_FIELD }
		
		public List<FloatingConfig> BallSpeeds;

		[DeHeader("Computed","FFFFFFFF","4C7353AA",FontStyle.Bold,11)]
		public float GoalkeeperRunningRequiredTimePerUnitState;

		[System.Serializable]
		public class FloatingConfig {
			public Ball.BallFloatingConfigConst Name;
			public float TimeRequestedPerUnit;
			public float PercInterceptable;
			public Ball.BallBendTypeConst BallBendType;
			public Ease Easing;
		}
		
		/// <summary>
		/// A linear search that returns the first entry with that name, so later duplicates are
		/// ignored; it returns null when none match.
		/// </summary>
		public FloatingConfig Get(Ball.BallFloatingConfigConst Name) {
			foreach(FloatingConfig o in this.BallSpeeds) {
				if(o.Name == Name) {
					return o;
				}
			}
			return null;
		}
	}
}
