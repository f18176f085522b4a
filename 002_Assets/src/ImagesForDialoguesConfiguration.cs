/*
 * Looks up a dialogue sprite by name in a list, returning the first match or null when none
 * matches.
 */
using OL;
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
	public class ImagesForDialoguesConfiguration : ScriptableObject
	{
		public List<IdImage> Images;

		public Sprite GetSpriteForTag(string tag)
		{
			foreach (var anIdImage in Images)
			{
				if (anIdImage.Name == tag)
				{
					return anIdImage.Image;
				}
			}

			return null;
		}
	}
}
