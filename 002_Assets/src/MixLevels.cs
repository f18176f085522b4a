/*
 * Sets the effects and music levels through exposed AudioMixer parameters by name; ClearVolume
 * clears only the music override, returning it to snapshot control.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace FootballDrama
{

	public class MixLevels : MonoBehaviour
	{
		public AudioMixer masterMixer;
		private AudioMixerSnapshot startingSnapshot, musicCutoffSnapshot;

		public void SetSoundEffectsLevel(float soundEffectsLevel)
		{
			masterMixer.SetFloat("Sound Effects Level", soundEffectsLevel);
		}

		public void SetMusicLevel(float musicLevel)
		{
			masterMixer.SetFloat("Music Level", musicLevel);
		}

		public void ClearVolume()
		{
			masterMixer.ClearFloat("Music Level");
		}
	}
}
