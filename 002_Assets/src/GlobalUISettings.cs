/*
 * Asset holding shared UI tuning: the scale factor EasyResizer applies on wide screens, fade
 * durations read by panels such as CardImageZoomer, text writing speeds and a named colour
 * palette.
 */
using OL;
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{
	public class GlobalUISettings : ScriptableObject
	{
		[DeHeader("Desktop / Mobile")]
		public float DesktopReduceBy;

		[DeHeader("Fades")]
		public float FadeFast;
		public float FadeMedium;
		public float FadeButton;
		public float FadeSlow;

		[DeHeader("Text")]
		public float TextCharWriteSpeedFast;
		public float TextCharWriteSpeedSlow;
		public float TextCharInducedPause;

		[DeHeader("Palette colors")]
		public Color Dark;
		public Color Yellowish;
		public Color Yellow;
		public Color Brownish;
		public Color Blueish;
		public Color PaleBlueish;
		public Color Reddish;
		public Color PaleReddish;
		public Color Greenish;
		public Color PaleGreenish;
		public Color Napoli;
		public Color Firebrick;
		public Color Teal;
	}
}
