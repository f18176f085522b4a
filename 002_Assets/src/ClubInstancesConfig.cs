/*
 * Holds per-club assets and match tuning in a Unity ScriptableObject asset. It is a list of
 * serializable ClubInstanceConfig entries, each with logos, five risk thresholds in the 0 to 1
 * range and three TeamDimensionConfig performance dimensions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
	// uses scriptable objects api
	public class ClubInstancesConfig : ScriptableObject
	{
		public List<ClubInstanceConfig> Clubs;
		
		/// <summary>
		/// A linear search in which the first entry with the ID wins; a missing ID throws instead
		/// of returning null.
		/// </summary>
		public ClubInstanceConfig Get(ClubInstance.ClubName ID)
		{
			foreach (var club in Clubs)
			{
				if (club.ID == ID)
				{
					return club;
				}
			}

			throw new Exception("ClubName missing " + ID);
		}
	}
	
	[Serializable]
	public class ClubInstanceConfig
	{
		public ClubInstance.ClubName ID;
		public Sprite Logo;
		public Sprite LogoBW;
		public Sprite LogoDUO;
		
		[DeHeader(" Match AI", "9F9F9FFF", "000000FF", FontStyle.Bold, 11)]
		[DeRange(0f, 1f)]
		public float RiskBoundaryWhenWinning;
		[DeRange(0f, 1f)]
		public float RiskBoundaryWhenAdvantage;
		[DeRange(0f, 1f)]
		public float RiskBoundaryWhenDraw;
		[DeRange(0f, 1f)]
		public float RiskBoundaryWhenDisadvantage;
		[DeRange(0f, 1f)]
		public float RiskBoundaryWhenLoosing;

		[DeHeader(" Match performance", "9F9F9FFF", "000000FF", FontStyle.Bold, 11)]
		[Space(10f)]
		public TeamDimensionConfig Pressure;
		[Space(10f)]
		public TeamDimensionConfig Focus;
		[Space(10f)]
		public TeamDimensionConfig Surprise;

		public void RecomputeAllAtNewMinute(float minuteElapsed)
		{
			Pressure.RecomputeAtNewMinute(minuteElapsed);
			Focus.RecomputeAtNewMinute(minuteElapsed);
			Surprise.RecomputeAtNewMinute(minuteElapsed);
		}

		/// <summary>
		/// Clears only the per-match bonus of each dimension.
		/// </summary>
		public void ResetMalus()
		{
			Pressure.BonusMalusForThisMatch = 0f;
			Focus.BonusMalusForThisMatch = 0f;
			Surprise.BonusMalusForThisMatch = 0f;
		}

		public float AverageMalus()
		{
			// A plain mean of the three: 0.3, -0.3 and 0.6 give 0.2.
			return (Focus.BonusMalusForThisMatch + Surprise.BonusMalusForThisMatch + Pressure.BonusMalusForThisMatch) / 3;
		}
	}
}
