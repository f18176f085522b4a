using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using UnityEngine;

namespace FootballDrama
{
	/// <summary>
	/// The achievements, each with the in-depth link shown on the side canvas when it is unlocked.
	/// </summary>
	public class AchievementConfig : ScriptableObject
	{
		public List<Achievement> Achievements;

		[Serializable]
		public class Achievement
		{
			public string Id;
			public string Title; // I18n key
			public string Description; // I18n key
			[DeImagePreview]
			public Sprite Image;
			public string URL;
		}

		/// <summary>
		/// Returns the first entry with a matching Id, or null if none matches; a later entry
		/// sharing an Id is never returned.
		/// </summary>
		public Achievement Get(string id)
		{
			foreach (var achievement in Achievements)
			{
				if (achievement.Id == id)
				{
					return achievement;
				}
			}
			return null;
		}
	}
}
