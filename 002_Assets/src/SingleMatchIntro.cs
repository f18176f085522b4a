/*
 * Singleton panel that explains a single match before it starts. Show localizes the text and fades
 * the panel in. It fills one row per card key held in FVManager's inventory and reveals the rows
 * 0.2 seconds apart, then fades in the buttons once every row slot's delay has passed. Play runs
 * once: it transitions out, and half a second later hides the panel, ends deck building and
 * transitions back in.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static OL.TT;

namespace FootballDrama {
    public class SingleMatchIntro : MonoBehaviour { 

        [DeEmptyAlert]
        [SerializeField] CanvasGroup SingleMatchPanel = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Title = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI OkButton = null;
        [SerializeField] List<Image> CardImages = null;
        [SerializeField] List<TextMeshProUGUI> CardLabels = null;
        [DeEmptyAlert]
        [SerializeField] Transform[] CardsRows = null;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup Buttons = null;

        public static SingleMatchIntro I;
        /// <summary>
        /// A second instance destroys itself. The first hides the panel by setting its alpha to
        /// zero.
        /// </summary>
        void Awake() {
            if (I == null) {
                I = this; 
                SingleMatchPanel.alpha = 0;
            } else {
                Debug.Log("SingleMatchIntro DUPLICATED!");
                Destroy(this.gameObject);
            }
        }

        public void Show() { 
            var fv = FVManager.I();

            Title.text = I18n.T("SINGLE_MATCH_EXPLAIN");
            OkButton.text = I18n.T("SINGLE_MATCH_EXPLAIN_OK");

            SingleMatchPanel.transform.parent.gameObject.SetActive(true);
            SingleMatchPanel.FadeInCallback(0.3f, null, null);
            this.Buttons.alpha = 0;
            int i = 0;
            // Slot i takes the i-th inventory key. The loop stops once the labels run out, and
            // CardsRows and CardImages need at least as many entries as are filled.
            foreach (var cardCode in fv.Rocco.CardInventory.Keys) {
                if (this.CardLabels.Count <= i) break; //safety
                var cardRow = this.CardsRows[i];
                var cType = CardType.CardTypes[cardCode];
                this.CardLabels[i].text = cType.Description();
                var cSprite = cType.Thumb();
                if (cSprite != null) {
                    this.CardImages[i].overrideSprite = cSprite;
                }
                cardRow.GetComponent<CanvasGroup>().alpha = 0;
                // cardRow is a local declared inside the loop, so each delayed fade targets its
                // own row. For example, the third row starts at 0.4 seconds.
                DOVirtual.DelayedCall(i * 0.2f, () => {
                    cardRow.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
                    FVAudioManager.Play("PRRR");
                });
                i++;
            }

            // The delay counts all row slots, not the cards shown. With 4 rows the buttons appear
            // at 0.8 seconds even if fewer cards were filled.
            DOVirtual.DelayedCall(this.CardsRows.Length * 0.2f, () => {
                this.Buttons.DOFade(1, 0.5f);
                FVAudioManager.Play("PRRR");
            });
        }

        /// <summary>
        /// Never reset here, so Play acts once per instance.
        /// </summary>
        bool playClicked = false;
        public void Play() {
            if (playClicked) return;
            playClicked = true;
            MatchUIManager.I.PanelTransitionOut(); 
            DOVirtual.DelayedCall(0.5f, () => {
                SingleMatchPanel.transform.parent.gameObject.SetActive(false);
                TheMatch.I.BuildDeck.End();
                MatchUIManager.I.PanelTransitionIn();
            }); 
        }
    }

}
