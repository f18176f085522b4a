/*
 * Holds inspector-assigned UI references for the IChing scene: a panel, a cover group with its
 * title, a title, an image text, and upper and lower images; it defines no behaviour.
 */
using DG.DeInspektor.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class IChingSceneManager: MonoBehaviour
    {
        [DeEmptyAlert]
        [SerializeField] RectTransform IChing;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup IChingCover;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI IChingCoverTitle;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI IChingTitle;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI IChingImage;
        [DeEmptyAlert]
        [SerializeField] Image IChingUpper;
        [DeEmptyAlert]
        [SerializeField] Image IChingLower;        
    }
}
