/*
 * Hides a tagged child image, then after a random delay fades it in over 0.2 seconds and hides it
 * again; the delayed call loops Loops times.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;

public class CharacterBlinker : MonoBehaviour {

    [DeRange(1, 5)]
    public int DelayMin;

    [DeRange(5, 20)]
    public int DelayMax;

    public int Loops;

    // Use this for initialization
    void Start() {

        Image Blinker = OL.TT.FindGameObjectChildWithTag(gameObject, OL.TT.FirstImage).GetComponent<Image>();

        Blinker.SetAlpha(0);

        // Integer Random.Range excludes the max: 1 and 5 give 1–4 seconds, chosen once.
        DOVirtual.DelayedCall(Random.Range(DelayMin, DelayMax), () => {
            Blinker.DOFade(1, 0.2f);
            DOVirtual.DelayedCall(0.2f, () => {
                Blinker.DOFade(0, 0f);
            });
        }).SetLoops(Loops);
    }
}
