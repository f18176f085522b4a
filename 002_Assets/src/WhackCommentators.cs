/*
 * Makes a tapped commentator sprite flash, scale up, dip down and then return to its resting
 * height.
 */
using DG.DeExtensions;
using DG.Tweening;
using UnityEngine;
using OL;

namespace FootballDrama {
    public class WhackCommentators : MonoBehaviour {
        public bool IsMain = false;
        private int whackenings;

        public void OnMouseUp() {
            MatchUIManager.I.EndTyping = true;
            // When MainCommenterPosY is zero, a tap only sets EndTyping and plays no effect.
            if (Mathf.Approximately(MatchUIManager.I.MainCommenterPosY, 0f)) {
                return;
            }
            VoidTapCollector.RestoreScale();
            FVAudioManager.Play("WHACK");
            SpriteRenderer effect = gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<SpriteRenderer>();
            effect.DOFade(1f, .2f);
            // With two Yoyo loops, the effect scales to 10x over 0.1s and then back again.
            effect.transform.DOScale(new Vector3(10f, 10f, 1f), .1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuart);
            GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true);
            // whackenings counts dips still animating, so the reset below runs only after the last
            // overlapping tap finishes.
            whackenings++;
            transform.DOLocalMoveY(transform.localPosition.y - 0.5f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuart).OnComplete(() => {
                    whackenings--;
                    if (whackenings <= 0) {
                        // Each dip starts from the current height, which may already be lowered by
                        // an earlier tap, so the sprite is moved to the stored resting Y chosen by
                        // IsMain.
                        transform.DOLocalMoveY(IsMain ? MatchUIManager.I.MainCommenterPosY : MatchUIManager.I.ColourCommenterPosY, 0.2f)
                            .OnComplete(() => { VoidTapCollector.I.SpeedUp(); });
                        effect.transform.localScale = new Vector3(1f, 1f, 1f);
                        GetComponentInChildren<ParticleSystem>().gameObject.SetActive(false);
                        effect.SetAlpha(0f);
                    }
                }
            );
        }
    }
}
