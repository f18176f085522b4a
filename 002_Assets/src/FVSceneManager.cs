/*
 * Scene startup turns off vsync and caps frames at 40; on mobile it also hides the listed objects
 * and zeroes any canvas group alpha.
 */
using OL;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Audio;

namespace FootballDrama
{
	public class FVSceneManager : TheScene
	{
		public GameObject[] DeactivateOnStartupMobile;
		private void Awake()
		{
			// vSyncCount must be 0 for targetFrameRate to take effect.
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 40;

			if (Application.isMobilePlatform)
			{
				foreach (var aGameObject in DeactivateOnStartupMobile)
				{
					if (aGameObject != null)
					{
						aGameObject.SetActive(false);
						if (aGameObject.GetComponent<CanvasGroup>() != null)
							aGameObject.GetComponent<CanvasGroup>().alpha = 0;
					}
				}
			}
		}
	}
}
