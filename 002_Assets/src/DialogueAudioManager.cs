using DG.DeAudio;
using DG.DeAudio.LowLevel;
using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
	public class DialogueAudioManager : MonoBehaviour
	{
		public static DialogueAudioManager I;
		DeAudioClipData runningBackground;
		/// <summary>
		/// Keeps the first instance in I; later instances never replace it.
		/// </summary>
		private void Awake()
		{
			//	ALREADY IN PERSISTENT!!
			if (I==null)
			{
				I = this;
			}
		}

		public void Setup()
		{
		}

		private void OnDestroy()
		{
		}
	}
}
