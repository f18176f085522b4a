/*
 * Maps names to sprites for match events and training cards using two inspector lists. Each lookup
 * scans its list in order, returns the first entry whose Name equals the key exactly, and returns
 * null when nothing matches.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using OL;
using UnityEngine;

namespace FootballDrama
{
	public class MatchEventsConfig : ScriptableObject
	{
		[DeHeader("Assets for events", "000000FF", "C8931DFF", FontStyle.Bold, 11)]
		public List<IdImage> MatchEventAssets;
		
		[DeHeader("Assets for training", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
		public List<IdImage> TrainingPreview;

		public Sprite GetSpriteForEvent(string eventName) {
			foreach (IdImage matchEventAsset in MatchEventAssets) {
				if (matchEventAsset.Name == eventName) {
					return matchEventAsset.Image;
				}
			}

			return null;
		}

		public Sprite GetSpriteForTrainingCard(string cardType) {
			foreach (IdImage asset in TrainingPreview) {
				if (asset.Name == cardType) {
					return asset.Image;
				}
			}
			return null;
		}
	}
}
