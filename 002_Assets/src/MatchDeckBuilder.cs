/*
 * Runs the pre-match step in which the player picks up to five cards from the shuffled full deck
 * before the match starts. SetupCards resets the selection and hidden panels, shuffles the deck
 * and hands off to IntroCards, which may first reveal a tutorial text and then lays out the cards
 * two per row in DrawCards. Each card object is named after its card type, and click handlers look
 * cards up by that name through CardClicked and ExplainCard. The selection list is the shared
 * state. It is shown back in the picked panel, and DoPlay passes a copy of it to the match setup
 * before swapping in the match panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.DeAudio;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
namespace FootballDrama
{
    /// <summary>
    /// Scene singleton held in the static field I, so scripts can reach it without a reference.
    /// </summary>
    public class MatchDeckBuilder : MonoBehaviour
    {
        // Intro
        [DeHeader("Intro", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        public CanvasGroup IntroPanel;
        [DeEmptyAlert]
        public CanvasGroup IntroPanelContents;
        [DeEmptyAlert]
        public TextMeshProUGUI IntroText;
        [DeEmptyAlert]
        public TextMeshProUGUI IntroTextSub;
        [DeEmptyAlert]
        public Transform IntroCloseButton;

        // Pick
        [DeHeader("Pick", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public RectTransform PickerPanel;
        public TextMeshProUGUI PickerTitle;
        public TextMeshProUGUI PickerCardsAvailable;
        public TextMeshProUGUI PickerButtonOkText;
        public RectTransform Viewport;
        public RectTransform DeckRowsContainer;
        public RectTransform DeckBuilderRowPrefab;
        public RectTransform DeckBuilderCardPrefab;


        // Explain
        [DeHeader("Explain", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [SerializeField, DeEmptyAlert]
        private CanvasGroup Explain;
        [SerializeField, DeEmptyAlert]
        private TextMeshProUGUI ExplainTitle;
        [SerializeField, DeEmptyAlert]
        private TextMeshProUGUI Explanation;
        [SerializeField, DeEmptyAlert]
        private TextMeshProUGUI DimensionsTitle;
        [SerializeField]
        private CanvasGroup[] ExplainSymbols;


        // Picked
        [DeHeader("Picked feedback", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        public CanvasGroup PickedPanel;
        public TextMeshProUGUI Title;
        public RectTransform[] CardRows;
        public CanvasGroup ButtonsContainer;
        public Button Cancel;
        public Button Play;
        public CanvasGroup MessagePanel;
        public TextMeshProUGUI MessageText;
        public CanvasGroup NoCardsFeedbackPanel;
        public TextMeshProUGUI NoCardsFeedbackText;

        /// <summary>
        /// Declared but not assigned anywhere in this class; the manager is reached through
        /// FVManager.I() instead.
        /// </summary>
        private FVManager FVI;
        /// <summary>
        /// Cached in SetupCards, so the methods that read fade durations from it must not run
        /// before SetupCards.
        /// </summary>
        private GlobalUISettings UI;
        /// <summary>
        /// Card type names chosen by the player, in click order, holding at most five entries and
        /// no duplicates.
        /// </summary>
        private List<string> selectedMatchCards;
        /// <summary>
        /// Counted up while DrawCards builds the cards, so it excludes the hidden filler card added
        /// for odd decks.
        /// </summary>
        private int totalMatchCards;
        /// <summary>
        /// Row currently being filled; InstantiateCard parents each new card under it.
        /// </summary>
        private RectTransform lastRowBuilt;
        /// <summary>
        /// Number of cards in lastRowBuilt, which DrawCards uses to open a new row once a row holds
        /// two.
        /// </summary>
        private int numberOfChildrenlastRow;

        public static MatchDeckBuilder I;

        void Awake()
        {
            // A second instance destroys its own GameObject and leaves the first registered.
            if (I == null)
            {
                I = this;
                IntroCloseButton.gameObject.SetActive(false);
                // When the safe area is more than 100 pixels shorter than the screen, the rows are
                // pushed down by 100 extra pixels of layout padding so they clear the inset.
                if (Screen.height - Screen.safeArea.height > 100)
                {
                    DeckRowsContainer.GetComponent<VerticalLayoutGroup>().padding.top = DeckRowsContainer.GetComponent<VerticalLayoutGroup>().padding.top + 100;
                }
            }
            else
            {
                Debug.Log(this.GetType().Name + " DUPLICATED!");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Entry point for the deck-building step. It must run before any other method here, since
        /// it caches the UI settings and creates the selection list.
        /// </summary>
        public void SetupCards()
        {
            this.UI = FVManager.I().UISettings;
            Cancel.GetComponentInChildren<TextMeshProUGUI>().text = OL.I18n.T("CARD_SELECT_CANCEL");
            Play.GetComponentInChildren<TextMeshProUGUI>().text = OL.I18n.T("CARD_SELECT_OK");
            PickerButtonOkText.text = OL.I18n.T("PICKER_DONE");


            NoCardsFeedbackPanel.alpha = 0;
            NoCardsFeedbackPanel.gameObject.SetActive(false);
            MessagePanel.alpha = 0;
            MessagePanel.gameObject.SetActive(false);
            PickedPanel.alpha = 0;
            PickedPanel.gameObject.SetActive(false);
            // A fresh list per call drops any earlier selection, while totalMatchCards is not
            // cleared here.
            this.selectedMatchCards = new List<string>();
            this.numberOfChildrenlastRow = 0;
            // Shuffles the match deck list itself, so the same shuffled order is later used for
            // the card grid and for the hidden filler copy of element 0.
            OL.TT.Shuffle<CardType>(TheMatch.I.RS.CalcesterFullDeck);
            IntroCards();


        }

        private void IntroCards()
        {

            // With an empty deck there is nothing to pick, so the match starts at once with an
            // empty selection.
            if (TheMatch.I.RS.CalcesterFullDeck.Count == 0)
            {
                this.DoPlay();
                return;
            }
            MatchUIManager.I.PanelTransitionIn();
            this.PickerPanel.gameObject.SetActive(true);
            // The tutorial path delays DrawCards until the intro text has finished revealing. The
            // close button appears only at that point, so the player cannot dismiss the intro
            // early.
            if (FVState.ShowTutorials == FVState.TutorialState.TO_BE_SHOWN)
            {
                this.IntroPanel.gameObject.SetActive(true);
                this.IntroPanel.alpha = 1f;
                this.IntroPanelContents.DOFade(1f, UI.FadeMedium);
                this.IntroText.text = "";
                this.IntroTextSub.text = "";

                OL.TT.RevealCharactersConfig revealConfig = new OL.TT.RevealCharactersConfig(
                     this.IntroText,
                     OL.I18n.T("BUILD_DECK_INTRO"),
                     FVManager.I().UISettings.TextCharWriteSpeedFast,
                     FVManager.I().UISettings.TextCharInducedPause);

                this.IntroTextSub.text = OL.I18n.T("BUILD_DECK_INTRO_SUB");
                revealConfig.CallbackOnCompletionAfterPause = () =>
                {
                    this.IntroCloseButton.gameObject.SetActive(true);
                    this.DrawCards();
                };
                OL.TT.RevealCharacters(revealConfig, 0);
            }
            else
            {
                this.IntroPanel.gameObject.SetActive(false);
                this.DrawCards();
            }
        }

        /// <summary>
        /// Fades the intro contents first and then the intro panel, deactivating it only once both
        /// fades are done. Ambience is lowered at the same time.
        /// </summary>
        public void CloseInfo()
        {
            OL.TT.FadeOut(this.IntroPanelContents, FVManager.I().UISettings.FadeFast, () =>
            {
                this.IntroPanel.DOFade(0f, FVManager.I().UISettings.FadeFast).OnComplete(() =>
                {
                    this.IntroPanel.gameObject.SetActive(false);
                });
            });
            DeAudioManager.FadeTo(DeAudioGroupId.Ambience, 0.4f, 1.5f);
        }


        /// <summary>
        /// Lays cards out two per row. The container height is derived from the row count: with 5
        /// cards, (5 + 1) / 2 = 3 rows, and 3 * 670 + 500 gives 2510.
        /// </summary>
        private void DrawCards()
        {
            int rowsHeight = ((TheMatch.I.RS.CalcesterFullDeck.Count + 1) / 2) * 670 + 500;
            this.DeckRowsContainer.sizeDelta = new Vector2(0f, rowsHeight);
            this.lastRowBuilt = null;
            // Create card rows
            foreach (CardType cardType in TheMatch.I.RS.CalcesterFullDeck)
            {
                // A new row is started for the first card and whenever the current row already
                // holds two. For example, 5 cards give rows of 2, 2 and 1.
                if ((this.lastRowBuilt == null) || (this.numberOfChildrenlastRow > 1))
                {
                    //Create a new row for cards
                    this.lastRowBuilt = Instantiate(this.DeckBuilderRowPrefab, this.DeckRowsContainer);
                    this.numberOfChildrenlastRow = 0;
                }
                this.InstantiateCard(cardType);
                this.totalMatchCards++;
                this.numberOfChildrenlastRow++;
            }
            this.PickerTitle.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE");
            this.PickerCardsAvailable.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE_%%", this.totalMatchCards.ToString());
            // An odd deck larger than one card gets an extra copy of the first card in the last,
            // half-empty row. With 5 cards, the third row then holds two slots. The copy is made
            // invisible by disabling its image and every child, and it is not counted in
            // totalMatchCards.
            if ((TheMatch.I.RS.CalcesterFullDeck.Count > 1) && (!OL.TT.IsEven(TheMatch.I.RS.CalcesterFullDeck.Count)))
            {
                // Odd number of cards, add a hidden copy of the first one to make them even
                RectTransform ghostCard = this.InstantiateCard(TheMatch.I.RS.CalcesterFullDeck[0]);
                ghostCard.GetComponent<Image>().enabled = false;
                foreach (Transform child in ghostCard)
                {
                    child.gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Creates a card under lastRowBuilt, so a row must already exist. A null card type yields
        /// a bare prefab with no text, image or click handlers.
        /// </summary>
        private RectTransform InstantiateCard(CardType cardType)
        {
            RectTransform deckBuilderCardInstance = Instantiate(this.DeckBuilderCardPrefab, this.lastRowBuilt);
            if (cardType != null)
            {
                string cardTypeStr = cardType.Type.ToString();
                // The object name carries the card type. Both click handlers pass this name back,
                // and CardClicked also uses it with GameObject.Find to locate the card object.
                deckBuilderCardInstance.name = cardTypeStr;
                deckBuilderCardInstance.GetComponentInChildren<TextMeshProUGUI>().text = cardType.Description();
                Sprite cardImage = cardType.Image();
                if (cardImage != null)
                {
                    GameObject CardImage = OL.TT.FindGameObjectChildWithTag(deckBuilderCardInstance.gameObject, "CardImage");
                    CardImage.GetComponent<Image>().overrideSprite = cardImage;

                }
                deckBuilderCardInstance.GetComponent<Button>().onClick.AddListener(() => { this.CardClicked(deckBuilderCardInstance.name); });

                GameObject SecondButton = OL.TT.FindGameObjectChildWithTag(deckBuilderCardInstance.gameObject, OL.TT.SecondImage);
                // The tagged second image acts as an info button that opens the explanation panel
                // instead of toggling selection.
                SecondButton.GetComponent<UIButtonDefault>().onClick.AddListener(() => { this.ExplainCard(deckBuilderCardInstance.name); });

            }
            return deckBuilderCardInstance;
        }


        /// <summary>
        /// Fills and shows the explanation panel for one card type, which must be a key of
        /// CardType.CardTypes.
        /// </summary>
        public void ExplainCard(string cardType)
        {
            CardType card = CardType.CardTypes[cardType];
            GameObject ExplainSmallCard = OL.TT.FindGameObjectChildWithTag(this.Explain.gameObject, OL.TT.FirstImage);
            // Starts the small card at 0.3 scale so it can grow to full size as the panel fades
            // in.
            ExplainSmallCard.transform.SetLocalScale(0.3f);
            this.ExplainTitle.text = card.Description();
            this.Explanation.text = card.Explanation();
            this.DimensionsTitle.text = OL.I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
            Explain.alpha = 0;
            Explain.gameObject.SetActive(true);

            Dictionary<string, OL.TT.RelativeFinNum> affectedDimensions = card.GetAlteredDimensions();
            // Six symbol slots are filled in the dictionary's enumeration order. Slots past the
            // number of altered dimensions are hidden, and dimensions beyond the sixth are not
            // shown.
            for (int dims = 0; dims < 6; dims++)
            {
                CanvasGroup symbolCG = this.ExplainSymbols[dims];
                if (affectedDimensions.Count > dims)
                {
                    symbolCG.gameObject.SetActive(true);
                    GameObject secondImage = OL.TT.FindGameObjectChildWithTag(symbolCG.gameObject, OL.TT.SecondImage);
                    Sprite dimensionSprite = FVManager.I().CardImages.GetSpriteForEffectSymbol(affectedDimensions.ElementAt(dims).Key);
                    secondImage.GetComponent<Image>().overrideSprite = dimensionSprite;
                    symbolCG.alpha = 1f;
                }
                else
                {
                    symbolCG.gameObject.SetActive(false);
                }


            }
            OL.TT.FadeInCallback(Explain, UI.FadeFast, null, null);
            ExplainSmallCard.transform.DOScale(1.0f, 0.3f);
            FVAudioManager.Play("WHOOSH");
            // Rotates to -90 degrees on Y (edge-on) and back to 0, then gives a small punch, so
            // the card appears to flip.
            ExplainSmallCard.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                ExplainSmallCard.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    ExplainSmallCard.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f);
                });
            });
        }

        public void CloseExplanation()
        {
            OL.TT.FadeOut(this.Explain, UI.FadeFast);
            FVAudioManager.Play("PRRR");
        }

        /// <summary>
        /// Toggles a card in or out of the selection. Clicking an unselected card when five are
        /// already chosen only shows a message and changes nothing.
        /// </summary>
        public void CardClicked(string cardType)
        {
            FVAudioManager.Play("BAR");
            PlatformHapticManager.I.TriggerImpactMedium();
            CardType card = CardType.CardTypes[cardType];
            GameObject cardGO = GameObject.Find(cardType);
            // Selection is checked by card type, so all objects with the same name map to one
            // entry.
            if (this.selectedMatchCards.Contains(card.Type))
            {
                this.selectedMatchCards.Remove(card.Type);
                OL.TT.FindGameObjectChildWithTag(cardGO, "Specific/CardSelected").gameObject.SetActive(false);
                cardGO.transform.DOPunchScale(new Vector3(-0.05f, -0.05f), 0.2f, 1, 0.5f);
            }
            else if ((this.selectedMatchCards.Count == 5))
            {
                this.DoMessage(OL.I18n.T("CARD_UNSELECT"), true);
            }
            else
            {
                this.selectedMatchCards.Add(card.Type);
                OL.TT.FindGameObjectChildWithTag(cardGO, "Specific/CardSelected").gameObject.SetActive(true);
                cardGO.transform.DOPunchScale(new Vector3(-0.05f, -0.05f), 0.2f, 1, 0.5f);
                // Reaching the fifth card opens the picked panel at once, offering the play and
                // cancel buttons.
                if (this.selectedMatchCards.Count > 4)
                {
                    //Ok, allow to play!
                    this.DoOfferPlay();
                }
            }
            // Shows the selected count and the remaining count: with 8 cards in the deck and 3
            // chosen, the arguments are "3" and "5".
            PickerCardsAvailable.text = OL.I18n.T("BUILD_DECK_SELECT_TITLE_%%_%%", this.selectedMatchCards.Count.ToString(), (this.totalMatchCards - this.selectedMatchCards.Count).ToString());
        }

        /// <summary>
        /// Fills the picked panel from the selection. With no cards it shows only the
        /// empty-selection feedback and skips the rows and buttons.
        /// </summary>
        private void DescribeAllSelectedCards()
        {
            this.MessageText.text = "";
            if (this.selectedMatchCards.Count == 0)
            {
                this.Title.text = OL.I18n.T("NO_CARDS_PICKED_FOR_MATCH_TITLE");
                this.NoCardsFeedbackText.text = OL.I18n.T("NO_CARDS_PICKED_FOR_MATCH");
                OL.TT.FadeIn(this.NoCardsFeedbackPanel, 0.5f, false, 2f, 0.5f);
                return;
            }

            if (this.selectedMatchCards.Count == 1)
            {
                this.Title.text = OL.I18n.T("CARD_PICKED_FOR_MATCH");
            }
            else
            {
                this.Title.text = OL.I18n.T("CARDS_PICKED_FOR_MATCH");
            }
            this.NoCardsFeedbackPanel.alpha = 0f;
            this.NoCardsFeedbackPanel.gameObject.SetActive(false);
            this.ButtonsContainer.alpha = 0;


            // Assumes CardRows has at least five entries. Row i shows the i-th selected card and
            // fades in after i * 0.15 seconds, and rows without a card are hidden.
            for (int rowIndex = 0; rowIndex < 5; rowIndex++)
            {
                RectTransform cardRow = this.CardRows[rowIndex];
                GameObject CardLayoutLine = OL.TT.FindGameObjectChildWithTag(cardRow.gameObject, "CardLayoutLine");

                if (this.selectedMatchCards.Count > rowIndex)
                {
                    CardLayoutLine.GetComponent<CanvasGroup>().alpha = 0;
                    CardLayoutLine.gameObject.SetActive(true);
                    TextMeshProUGUI descriptionText = cardRow.GetComponentInChildren<TextMeshProUGUI>();
                    Image cardImage = OL.TT.FindGameObjectChildWithTag(cardRow.gameObject, "CardLayoutLineImage").GetComponentInChildren<Image>();
                    CardType selectedCard = CardType.CardTypes[this.selectedMatchCards[rowIndex]];
                    descriptionText.text = selectedCard.Description();
                    Sprite thumb = selectedCard.Thumb();
                    if (thumb != null)
                    {
                        cardImage.overrideSprite = thumb;
                    }
                    // The final argument makes the delay ignore Unity's time scale, so the reveal
                    // still plays if time is slowed or paused.
                    DOVirtual.DelayedCall(rowIndex * 0.15f, () =>
                    {
                        CardLayoutLine.GetComponent<CanvasGroup>().DOFade(1f, UI.FadeFast);
                        CardLayoutLine.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
                        cardImage.SetAlpha(1f);
                        FVAudioManager.Play("PRRR");
                    }, true);

                }
                else
                {
                    CardLayoutLine.gameObject.SetActive(false);
                }

            }

            // The buttons fade in after CardRows.Length * 0.2 seconds, which is 1 second for five
            // rows and so after the last row has started.
            DOVirtual.DelayedCall(this.CardRows.Length * 0.2f, () =>
            {
                this.ButtonsContainer.DOFade(1f, UI.FadeFast);
                ButtonsContainer.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
                FVAudioManager.Play("PRRR");
            }, true);
        }
        public void DoMessage(string text, bool alsoClose)
        {
            this.MessageText.text = text;
            OL.TT.FadeIn(this.MessagePanel, 0.4f, alsoClose, 2f, 0.3f);
        }

        /// <summary>
        /// Only fades the picked panel out and leaves the selection unchanged, so the player can
        /// keep adjusting cards.
        /// </summary>
        public void ClosePicked()
        {
            OL.TT.FadeOut(this.PickedPanel, 0.2f);
        }

        public void DoOfferPlay()
        {
            this.DescribeAllSelectedCards();
            this.Cancel.gameObject.SetActive(true);
            this.Play.gameObject.SetActive(true);
            OL.TT.FadeIn(this.PickedPanel, 0.4f, false, 2f, 0.5f);
        }

        /// <summary>
        /// Hands the chosen cards to the match and moves from the deck screen to the match screen
        /// behind a cover panel.
        /// </summary>
        public void DoPlay()
        {
            OL.TT.MakeButtonSafeForOneSec();
            List<string> playCards = new List<string>();
            // Passes a copy, so later changes to selectedMatchCards cannot alter the list given to
            // the match setup.
            playCards.AddRange(this.selectedMatchCards);
            TheMatch.I.RS.SetupMatchAfterCards(playCards);
            MatchUIManager.I.OpenClosePanel.gameObject.SetActive(true);
            // Panel swaps happen only once the cover panel is fully opaque, hiding the change. The
            // cover then fades back out and is deactivated.
            MatchUIManager.I.OpenClosePanel.DOFade(1f, 0.30f).OnComplete(() =>
            {
                TheMatch.I.BuildDeck.End();
                MatchUIManager.I.OpenClosePanel.DOFade(0f, 0.300f).OnComplete(() =>
                {
                    MatchUIManager.I.OpenClosePanel.gameObject.SetActive(false);
                });

                MatchUIManager.I.DeckPanel.gameObject.SetActive(false);
                DeAudioManager.FadeIn(DeAudioGroupId.Ambience, 1.5f);
                MatchUIManager.I.MatchPanel.alpha = 0f;
                MatchUIManager.I.MatchPanel.gameObject.SetActive(true);
                PitchManager.I.CoverStadium();
                MatchUIManager.I.MatchPanel.DOFade(1f, 0.5f);
                this.PickedPanel.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    this.PickedPanel.gameObject.SetActive(false);
                });
            });
        }


    }
}
