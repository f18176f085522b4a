/*
 * Plays the animated reveal of a newly won card and handles the player's responses to it. WonCard
 * fills in the card face, its explanation and up to six effect symbols, and adds the card to the
 * inventory. It then chains timed tweens: a cover fade, an intro pop, the card scaling in, and
 * finally Reveal, which flips the card and enables input. ExplainCard turns the card to its
 * explanation side, and Ok drops it off-screen and calls the callback passed to WonCard; both do
 * nothing until Reveal sets okClickedEnabled. FadeOutOnCallback decides whether Ok also resets the
 * panel first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using OL;

using DG.DeAudio;
using DG.DeInspektor.Attributes;

namespace FootballDrama {
    public class WonCardManager : MonoBehaviour {

        #region components
        [DeHeader("Card image", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "4C7353FF", textColor = "FFFFFFFF")]
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] RectTransform WonCardRoot;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] Image CardImageShadow;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] Image CardCover;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] CanvasGroup WonCardIntro;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] CanvasGroup Back;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] TextMeshProUGUI Motivation;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] CanvasGroup Card;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] public ParticleSystem CardEffectParticle;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] TextMeshProUGUI WonCardTitle;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] Image CardImageRoot;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] Image CardImage;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] CanvasGroup Explain;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] TextMeshProUGUI ExplainTitle;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] TextMeshProUGUI Explanation;
        [SerializeField, DeEmptyAlert(canBeEmpty = true)] TextMeshProUGUI DimensionsTitle;
        [SerializeField] CanvasGroup[] ExplainSymbols;

        #endregion components

        #region private_field

        /// <summary>
        /// Stored by WonCard and invoked by Ok at the end of its close animation.
        /// </summary>
        private System.Action callbackOnClose;
        /// <summary>
        /// Gates both ExplainCard and Ok. It is false from the start of WonCard until 0.3 seconds
        /// after Reveal finishes its flip, and Ok clears it again.
        /// </summary>
        private bool okClickedEnabled = false;

        #endregion

        #region singleton_method
        public static WonCardManager I;
        private void Awake() {
            if (I == null) {
                I = this;
                // Starts false, but WonCard overwrites it with its own argument, which defaults to
                // true.
                FadeOutOnCallback = false;
                ResetWonCardPanel();
            } else {
                GameObject.Destroy(gameObject);
            }
        }
        #endregion

        public bool FadeOutOnCallback = false;

        #region private_methods
        /// <summary>
        /// Puts the card back in the pose the WonCard animation starts from: invisible, at half
        /// scale, at anchored y 0 and unrotated, with the cover, shadow and root hidden. Ok's drop
        /// moves and rotates the card, so this reset undoes that pose.
        /// </summary>
        void ResetWonCardPanel() {
            Card.alpha = 0;
            Card.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0f);
            CardCover.gameObject.SetActive(false);
            CardImageShadow.gameObject.SetActive(false);
            ((RectTransform)Card.transform).DOAnchorPosY(0, 0);
            Card.transform.DORotate(new Vector3(0, 0, 0), 0);
            WonCardRoot.gameObject.SetActive(false);
        }

        #endregion private_methods

        #region public_methods

        public void WonCard(string motivation, CardType card, System.Action callback, bool fadeOutOnCallback = true, System.Action callbackOnCovered = null) {
            FadeOutOnCallback = fadeOutOnCallback;
            okClickedEnabled = false;

            Back.alpha = 1;
            Back.gameObject.SetActive(true);

            Explain.alpha = 0;
            Explain.gameObject.SetActive(false);
            CardImage.gameObject.SetActive(true);
            ExplainTitle.text = card.Description();
            Explanation.text = card.Explanation();
            DimensionsTitle.text = "CARD_EXPLAIN_MAGIC_TITLE".T();
            
            var computed = card.GetAlteredDimensions();

            // ExplainSymbols needs at least six entries. Slot i shows the symbol sprite for the
            // key of the i-th altered dimension. For example, a card with two altered dimensions
            // lights slots 0 and 1 and hides slots 2 to 5.
            for(int i=0;i<6;i++) {
                var sym = ExplainSymbols[i];
                if(computed.Count>i) {
                    sym.gameObject.SetActive(true);
                    var img = TT.FindGameObjectChildWithTag(sym.gameObject, TT.SecondImage);
                    var spr = FVManager.I().CardImages.GetSpriteForEffectSymbol(computed.ElementAt(i).Key);
                    img.GetComponent<Image>().overrideSprite = spr;
                    sym.alpha = 1;
                } else {
                    sym.gameObject.SetActive(false);
                }
            }

            // FadeIn sfondo
            FVAudioManager.FadeOutAndRestore(DeAudioGroupId.BACKGROUND, 1f);
            CardCover.gameObject.SetActive(true);
            // The cover fades in over one second and the card root is activated behind it. The
            // cover then fades out over another second.
            CardCover.DOFade(1f, 1).OnComplete(() => {
                CardImageShadow.gameObject.SetActive(true);

                WonCardRoot.gameObject.SetActive(true);

                CardCover.DOFade(0f, 1).OnComplete(() => {
                    CardCover.gameObject.SetActive(false);
                });
            });


            var UI = FVManager.I().UISettings;
            // The card enters the inventory here, before any animation runs or the player
            // confirms.
            FVManager.I().Rocco.AddCardToInventory(card);
            callbackOnClose = callback;

            Motivation.text = "WON_CARD".T();
            // The WON_CARD text is the default, and a non-empty motivation replaces it.
            if (!string.IsNullOrEmpty(motivation)) {
                Motivation.text = motivation;
            }
            WonCardTitle.text = card.Description();
            if (card.Image() != null) {
                CardImage.overrideSprite = card.Image();
            }
            // Invoked right away within this call, not after the cover tween completes.
            callbackOnCovered?.Invoke();

            WonCardIntro.transform.localScale = new Vector3(0.1f, 0.1f, 1);

            // After 1 second the intro pops from 0.1 to full scale. 1.8 seconds later the intro is
            // hidden and the card scales elastically from 0.5 to 1 over 1 second. Reveal follows
            // 0.5 seconds after that, about 4.3 seconds after WonCard started.
            DOVirtual.DelayedCall(1f, () => {
                WonCardIntro.gameObject.SetActive(true);
                FVAudioManager.Play("DIALOGUE_END_PART_B");

                WonCardIntro.DOFade(1f, UI.FadeMedium);
                WonCardIntro.transform.DOScale(1f, UI.FadeMedium).SetEase(Ease.OutExpo);

                DOVirtual.DelayedCall(1.8f, () => {
                    FVAudioManager.Play("DIALOGUE_END_PART_C");

                    WonCardIntro.gameObject.SetActive(false);

                    TT.FadeInCallback(Card, 0.1f);

                    FVAudioManager.Play("CARD_POPUP");
                    CardEffectParticle.Play();
                    Card.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutElastic).OnComplete(() => {
                        DOVirtual.DelayedCall(0.5f, () => {
                            Reveal();
                        });
                    });
                });
            });
        }

        public void Reveal() {
            var UI = FVManager.I().UISettings;
            Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.2f, 1, 0.3f);
            // Turning the card to -90 degrees on Y puts it edge-on. The back is faded away while
            // the card is invisible, so the face is showing when it turns back to 0.
            Card.transform.DORotate(new Vector3(0, -90), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
                TT.FadeOut(Back, 0, null);
                Card.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
                    Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.2f, 1, 0.3f).OnComplete(() => {
                        DOVirtual.DelayedCall(0.3f, () => {
                            okClickedEnabled = true;
                        });
                    });
                });
            });
        }

        public void ExplainCard() {
            var UI = FVManager.I().UISettings;
            if (!okClickedEnabled) return;

            Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.2f, 1, 0.3f);

            FVAudioManager.Play("WHOOSH");
            // Uses the same edge-on flip as Reveal to swap the card image for the explanation
            // panel out of sight. okClickedEnabled stays true, so Ok still works afterwards.
            Card.transform.DORotate(new Vector3(0, -90), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
                CardImage.gameObject.SetActive(false);
                TT.FadeIn(Explain, 0f);
                Card.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad);
                Card.transform.DOScale(1.17f, 0.7f).SetEase(Ease.OutExpo).OnComplete(() => {
                    Card.transform.DOScale(1.16f, 0.3f);
                });
            });
        }

        public void Ok() {
            if (!okClickedEnabled) return;
            // Cleared at once so that repeated clicks during the drop animation are ignored.
            okClickedEnabled = false;

            var UI = FVManager.I().UISettings;

            FVAudioManager.Play("CARD_FALL");

            ((RectTransform)Card.transform).DOAnchorPosY(-2520, UI.FadeMedium).SetEase(Ease.OutCubic);
            Card.transform.DORotate(new Vector3(0, 0, 100), UI.FadeMedium).SetEase(Ease.InCubic);
            CardCover.DOFade(1, 0.3f).OnComplete(() => {
                // With FadeOutOnCallback set, the card fades out and the panel is reset before the
                // callback. Otherwise the callback runs after the slow fade delay and the panel
                // stays as it is, under the cover.
                if (FadeOutOnCallback) {
                    TT.FadeOut(Card, UI.FadeSlow, () => {
                        ResetWonCardPanel();
                        callbackOnClose?.Invoke();
                    });
                } else {
                    DOVirtual.DelayedCall(UI.FadeSlow, () => {
                        callbackOnClose?.Invoke();
                    });
                }
            });
        }

        #endregion public_methods

    }

}
