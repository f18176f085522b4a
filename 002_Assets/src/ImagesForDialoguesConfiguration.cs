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
			foreach (var anIdIma in Images)
			{
				if (anIdIma.Name == tag)
				{
					return anIdIma.Image;
				}
			}

			return null;
		}
	}
}
