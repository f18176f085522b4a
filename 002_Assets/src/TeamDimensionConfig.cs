/*
 * Tracks one team's level on a single dimension during a match. The level is a rising-and-falling
 * wave of TeamTime, reshaped by TheMatchFlowTester.SineMe and shifted by a per-match bonus. Setup
 * binds the label, text and fill image and resets the match state. RecomputeAtNewMinute then
 * advances TeamTime and tweens the fill image.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
	[Serializable]
	public class TeamDimensionConfig
	{
		#region Fields      ////////////////////////////////////////////////////////////
		public float TeamShift;
		public int PeriodWidth = 5;
		public float TeamConsumptionRateWhenHigh = 1;
		public float TeamConsumptionRateWhenLow = 1;
		[Header("Match scoped")]
		public float TeamTime;
		public float BonusMalusForThisMatch;
		[Header("Recomputed")]
		public float CurrentLevelPerc;
		private string label;
		private Image level;
		private TextMeshProUGUI text;
		#endregion ///////////////////////////////////////////////////////////////	
		/// <summary>
		/// Must run before RecomputeAtNewMinute, which throws when text or level is still null.
		/// </summary>
		public void Setup(string label, TextMeshProUGUI text, Image level)
		{
			BonusMalusForThisMatch = 0;
			TeamTime = 0;
			CurrentLevelPerc = 0;
			this.label = label;
			this.text = text;
			this.level = level;
		}
		
		public void RecomputeAtNewMinute(float minutes)
		{
			// A negative bonus shrinks by a fifth of its size on each call, so -0.5 becomes -0.4
			// and then -0.32. A positive bonus stays as it is.
			if (BonusMalusForThisMatch < 0)
			{
				float increment = Mathf.Abs(BonusMalusForThisMatch) / 5;
				BonusMalusForThisMatch = BonusMalusForThisMatch + increment;
			}
			
			if (text == null || level == null)
			{
				throw new Exception("No UI");
			}
			
			// With a width of 5 and TeamTime 7, the second branch gives (5-2)/5 = 0.6, while the
			// first would give 2/5 = 0.4. Each branch stays in the range 0..1.
			if (OL.TT.IsEven((int)(TeamTime / PeriodWidth)))
			{
				CurrentLevelPerc = (TeamTime % PeriodWidth) / PeriodWidth;
			}
			else
			{
				CurrentLevelPerc = (PeriodWidth - TeamTime % PeriodWidth) / PeriodWidth;
			}
			
			CurrentLevelPerc = Mathf.Max(TheMatchFlowTester.SineMe(CurrentLevelPerc) + BonusMalusForThisMatch, 0);

			
			// TeamTime advances at the high or low rate, each jittered by up to 0.05, multiplied
			// by the minutes. So the wave moves at a different speed depending on whether the
			// level is at least 0.5.
			if (CurrentLevelPerc >= 0.5f) TeamTime += (TeamConsumptionRateWhenHigh + UnityEngine.Random.Range(-0.05f, 0.05f)) * minutes;
			else TeamTime  = TeamTime + (TeamConsumptionRateWhenLow + UnityEngine.Random.Range(-0.05f, 0.05f)) * minutes;
			
			text.text = label;
			// The fill never tweens below 0.01, so the bar stays faintly visible even at level 0.
			// The tween takes 0.3 seconds.
			level.DOFillAmount(Mathf.Max(CurrentLevelPerc, 0.01f), 0.3f);
		}
	}
}
