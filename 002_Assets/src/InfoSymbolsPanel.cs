/*
 * On Awake, passes its outline border image's GameObject to
 * OuterCanvasesManager.OutlinePanelBorderActivate.
 */
using UnityEngine;
using DG.DeInspektor.Attributes;
using UnityEngine.UI;

namespace FootballDrama
{
	public class InfoSymbolsPanel : MonoBehaviour
	{
		[DeEmptyAlert][SerializeField] private Image OutlinePanelBorder;

		private void Awake()
		{
			OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);
		}
	}
}
