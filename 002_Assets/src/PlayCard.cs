/*
 * Runs the coach card panel during a match. SetupCards builds one card object per deck entry and
 * wires its buttons. ShowSpecialCards pauses the match and fades the panel in, and ExplainCard and
 * CloseExplanation flip a card to show or hide its detail face. PickedSelectedCard records the
 * chosen card as a pending coach move and a match event, and ConfirmedCardFeedbackRead closes the
 * panel and marks the card as played. The lists cards, typesInCards and cardButtons are filled in
 * the same order, so one index addresses a card type, its object and its button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core;
using System;
using TMPro;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using OL;
using DG.DeExtensions;
using System.Linq;

namespace FootballDrama
{
	public class PlayCard : MonoBehaviour
	{
		[DeHeader("Play card", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField, DeEmptyAlert] CanvasGroup CardsContainer;
		[SerializeField, DeEmptyAlert] CanvasGroup SpecialCardsContainer;
		[SerializeField, DeEmptyAlert] Image NoCardsImage;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI CardsContainerTitle;
		[SerializeField, DeEmptyAlert] UICardRoller CardsContainerPanelRoot;
		[SerializeField, DeEmptyAlert] Image SelectedCardImage;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI CoachCommentText;
		[SerializeField, DeEmptyAlert] Sprite DefaultIntroSprite;
		[SerializeField, DeEmptyAlert] Sprite PlayedCard;
		[SerializeField, DeEmptyAlert] RectTransform CardPrefab;
		[SerializeField, DeEmptyAlert] UICardRoller UIManager;
		[SerializeField, DeEmptyAlert] CanvasGroup DrawnFeedback;
		[SerializeField, DeEmptyAlert] Image DrawnSuccessImage;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI DrawnSuccessLabel;
		[SerializeField, DeEmptyAlert] Image DrawnFailureImage;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI DrawnFailureLabel;
		[SerializeField, DeEmptyAlert] Image DrawnPendingImage;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI DrawnPendingLabel;
		[SerializeField, DeEmptyAlert] TextMeshProUGUI DrawnFeedbackText;
		[SerializeField, DeEmptyAlert] CanvasGroup InfoSymbolPanel;
		[DeEmptyAlert][SerializeField] TextMeshProUGUI InfoTitle;
		[DeEmptyAlert][SerializeField] RectTransform InfoRows;

		/// <summary>
		/// Card objects in deck order; cards[i] belongs to typesInCards[i] and cardButtons[i].
		/// </summary>
		List<Transform> cards;
		List<CardType> typesInCards;
		List<Button> cardButtons;
		CardType selected;
		/// <summary>
		/// Set on the first pick only, so the drawn-card feedback panel appears once per instance
		/// and later picks confirm straight away.
		/// </summary>
		bool shownDrawnFeedback = false;

		public Vector3 DefaultScale;

		/// <summary>
		/// Type string of the card whose detail face is showing; it is set only when the open
		/// animation has finished.
		/// </summary>
		string openExplanation;
		GlobalUISettings UI;
		/// <summary>
		/// Set to the first instance in Awake; button listeners and other scripts call through it.
		/// </summary>
		public static PlayCard I;
		bool explaining;
		bool closing = false;
		/// <summary>
		/// Gates ConfirmedCardFeedbackRead, so on the first pick the feedback panel can't be
		/// dismissed until 1.5 seconds after it has faded in.
		/// </summary>
		bool confirmCloseEnabled = false;
		/// <summary>
		/// Limits the demo flip in ShowSpecialCards to the first opening; the parameterless
		/// CloseSpecialCards does nothing until it is set.
		/// </summary>
		bool flippedSample = false;
		bool changingInfo;
		bool openInfo;

		/// <summary>
		/// A second instance destroys its own GameObject, and only the kept instance gets its lists
		/// created.
		/// </summary>
		void Awake(){
			if (I == null){
				I = this;
				cards = new List<Transform>();
				typesInCards = new List<CardType>();
				cardButtons = new List<Button>();
			}
			else{
				Debug.Log("PlayCard DUPLICATED!");
				Destroy(gameObject);
			}
		}

		public void SetupCards(List<CardType> CalcesterGameDeck){
			UI = FVManager.I().UISettings;

			InfoTitle.text = I18n.T("WHY_INFO_TITLE");

			// Each row's current text is used as a key suffix, e.g. a row reading X becomes the
			// translation of CARD_FEEDBACK_LABEL_X, so scene rows must hold the bare suffix.
			foreach(TextMeshProUGUI row in InfoRows.GetComponentsInChildren<TextMeshProUGUI>()){
				row.text =I18n.T("CARD_FEEDBACK_LABEL_" + row.text);
			}

			CardsContainerTitle.text = I18n.T("DECK_YOUR");
			if (CalcesterGameDeck.Count > 0){
				SpecialCardsContainer.gameObject.SetActive(true);
				NoCardsImage.gameObject.SetActive(false);
				CoachCommentText.text =I18n.T("DECK_COACH_IDEA");
				DrawnFailureLabel.text =I18n.T("DRAWN_FAILURE");
				DrawnPendingLabel.text = I18n.T("DRAWN_PENDING");
				DrawnSuccessLabel.text = I18n.T("DRAWN_SUCCESS");
				int i = 0;
				foreach(CardType cardType in CalcesterGameDeck){
					RectTransform card = Instantiate(CardPrefab, UIManager.transform);
					// ExplainCard, CloseExplanation, CardResult and the sample flip all find a
					// card again by this name, so it must stay DECK_CARD_ plus the type.
					card.name = "DECK_CARD_" + cardType.Type;
					cards.Add(card);

					TT.FindGameObjectChildWithTag(card.gameObject, "CardImage").GetComponent<Image>().overrideSprite = cardType.Image();

					Button DoThisCard = TT.FindGameObjectChildWithTag(card.gameObject, TT.SecondText).GetComponent<Button>();
					card.GetComponentInChildren<TextMeshProUGUI>().text = cardType.Description();
					DoThisCard.GetComponentInChildren<TextMeshProUGUI>().text = I18n.T("DO_THIS");
					// Per-iteration copy captured by the two listeners below, so each button
					// reports its own card type.
					CardType cardTypeInside = cardType;
					typesInCards.Add(cardType);
					cardButtons.Add(DoThisCard);

					DoThisCard.onClick.AddListener(delegate{PlayCard.I.PickedSelectedCard(cardTypeInside.Type);});
					i++;

					TT.FindGameObjectChildWithTag(card.gameObject, "BackgroundImage").GetComponent<UIButtonDefault>().onClick.AddListener(delegate{ExplainCard(cardTypeInside.Type);});
					DrawnFeedbackText.text = I18n.T("CARD_DRAWN");
				}
			}
			else {
				CoachCommentText.text = I18n.T("DECK_COACH_NO_IDEA");
				SpecialCardsContainer.gameObject.SetActive(false);
				NoCardsImage.gameObject.SetActive(true);
			}
		}

		public void ShowSpecialCards(){
			// The panel can't open while the match Special button is not interactable.
			if (!MatchUIButtonsManager.I.Special.interactable) return;

			MatchActionDetailManager.I.Close();
			VoidTapCollector.RestoreScale();
			SettingsManager.I.ThreeDObjectsInOuterSpace();
			DrawnFeedback.alpha = 0;
			DrawnFeedback.gameObject.SetActive(false);
			FVAudioManager.Play("CLICK");
			PlatformHapticManager.I.TriggerImpactMedium();
			UIManager.Setup(TheMatch.I.RS.CalcesterGameDeck.Count);

			// The match stays paused while the panel is open; CloseSpecialCards(Action) unpauses
			// it.
			TheMatch.I.PauseMatch();
			SelectedCardImage.sprite = DefaultIntroSprite;
			TT.FadeInCallback(CardsContainer, 0.5f, delegate{
				if (!flippedSample){
					flippedSample = true;
					// The middle card is flipped as a demo: with 5 cards the index is 2, with 4
					// cards also 2. Its type is recovered by cutting the DECK_CARD_ prefix from
					// its name.
					Transform sampleCard = cards[cards.Count / 2];
					DOVirtual.DelayedCall(0.5f, delegate {
						string cardType = sampleCard.name.Substring("DECK_CARD_".Length);
						ExplainCard(cardType);
						// The open animation takes about 0.6 seconds, so the auto-close after 1
						// second comes after it has finished and cleared explaining.
						DOVirtual.DelayedCall(1, delegate {CloseExplanation(cardType);});
					});
				}
			});
		}

		public void CloseSpecialCards(){
			if (!flippedSample) return;

			CloseSpecialCards(delegate{
					// After the fade, any open explanation is closed silently; CloseExplanation
					// returns at once when openExplanation is null or empty.
					CloseExplanation(openExplanation, true);
			});
		}

		public void CloseSpecialCards(Action callback){
			FVAudioManager.Play("CLICK");
			PlatformHapticManager.I.TriggerImpactMedium();
			SettingsManager.I.ThreeDObjectsInInnerSpace();
			// The fade runs on its own; the match is unpaused right away without waiting for the
			// callback.
			TT.FadeOut(CardsContainer, 0.5f, callback);
			TheMatch.I.UnpauseMatch();
		}

		public void OpenOrCloseInfo(){
			// Toggles are ignored while a fade runs. openInfo turns true when the fade-in starts
			// but false only when the fade-out ends.
			if (changingInfo) return;
			changingInfo = true;
			GlobalUISettings UI = FVManager.I().UISettings;

			if (openInfo){
				TT.FadeOut(InfoSymbolPanel, UI.FadeFast,() => {
					openInfo = false;
					changingInfo = false;
				});
			}
			else {
				openInfo = true;
				TT.FadeInCallback(InfoSymbolPanel, UI.FadeFast,() => {
					changingInfo = false;
				});
			}
		}

		public void ExplainCard(string cardType){
			// A request made while another flip is running is dropped, not queued.
			if (explaining || closing) return;
			explaining = true;
			if (cardType != openExplanation){CloseExplanation(openExplanation);}
			// Indexing a Dictionary with an unknown key throws KeyNotFoundException.
			CardType type = CardType.CardTypes[cardType];

            GameObject Card = TT.Search(SpecialCardsContainer.transform, "DECK_CARD_" + cardType, true).gameObject;
			// Stops any tween tagged CardAnimation, from either this method or CloseExplanation,
			// and snaps the scale to 1 so the new punch starts from rest size.
			DOTween.Kill("CardAnimation");
            Card.transform.DOScale(1, 0);

            Image CardImageBg = TT.FindGameObjectChildWithTag(Card, "BackgroundImage").GetComponent<Image>();
			CardImageBg.transform.DOScale(1, 0);

            CanvasGroup Explain = TT.FindGameObjectChildWithTag(Card, TT.FourthImage).GetComponent<CanvasGroup>();
			EventTrigger ETClick = Explain.GetComponent<EventTrigger>();
			// Clearing first keeps exactly one close handler, since the same card can be explained
			// many times.
			ETClick.triggers.Clear();
			EventTrigger.Entry CloseRequest = new EventTrigger.Entry{eventID = EventTriggerType.PointerClick};
			CloseRequest.callback.AddListener((eventData) => {CloseExplanation(cardType);});
			ETClick.triggers.Add (CloseRequest);

			TextMeshProUGUI title = TT.Search(Explain.transform, "ExplainTitle", true).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI explanation = TT.Search(Explain.transform, "Explanation", true).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI dimensionsTitle = TT.Search(Explain.transform, "DimensionsTitle", true).GetComponent<TextMeshProUGUI>();
			Transform explainRow = TT.Search(Explain.transform, "ExplainRow", true);

			title.text = type.Description();
			explanation.text = type.Explanation();
			dimensionsTitle.text = I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
			List<GameObject> LocalizedImages = TT.FindGameObjectsChildrenWithTag(explainRow.gameObject, TT.FifthImage);

			Dictionary<string, TT.RelativeFinNum>dimensions = type.GetAlteredDimensions();
			// Six symbol slots: slot i shows the symbol of the i-th altered dimension and the rest
			// are hidden, e.g. 2 dimensions show slots 0 and 1 and hide 2 to 5. Dimensions past
			// the sixth get no slot.
			for (int i = 0; i < 6; i++){
				Transform symbol = LocalizedImages[i].transform.parent;
				if (dimensions.Count > i){
					symbol.gameObject.SetActive(true);
					GameObject limage = LocalizedImages[i];
					Sprite sprite = FVManager.I().CardImages.GetSpriteForEffectSymbol(dimensions.ElementAt(i).Key);
					limage.GetComponent<Image>().overrideSprite = sprite;
				}
                else {
					symbol.gameObject.SetActive(false);
				}
			}

			Card.transform.DOScale(1, 0);
			Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.1f, 2, 0.3f).SetId("CardAnimation").OnComplete(delegate {
				CardImageBg.transform.DOScale(1, 0);
			});
			FVAudioManager.Play("WHOOSH");
            // Flip: the card turns edge-on at -90 degrees, the detail face fades in while hidden,
            // then the card turns back, grows to 1.14 and settles at 1.13. explaining is cleared
            // only at the end.
            Card.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(delegate {
                TT.FadeIn(Explain, 0, false, 2, 0.5f, 1);
                Card.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad);
                Card.transform.DOScale(1.14f, 0.3f).SetEase(Ease.OutExpo).OnComplete(delegate {
                    Card.transform.DOScale(1.13f, 0.2f).OnComplete(delegate {
						explaining = false;
                        openExplanation = cardType;
                    });
                });
            });
		}
		public void CloseExplanation(string cardType, bool silent = false){
			// Nothing to close when no type is given, as with openExplanation before any card has
			// been opened.
			if (cardType.IsNullOrEmpty(true)){return;}
			if (closing){return;}
			closing = true;
			GameObject Card = TT.Search(SpecialCardsContainer.transform, "DECK_CARD_" + cardType, true).gameObject;
			if (Card == null){closing = false; return;}
			if (!silent){FVAudioManager.Play("WHOOSH2");}
			UI = FVManager.I().UISettings;
            CanvasGroup Explain = TT.FindGameObjectChildWithTag(Card, TT.FourthImage).GetComponent<CanvasGroup>();
			Card.transform.DOPunchScale(new Vector3(0.05f, 0.05f), 0.1f, 1, 0.3f).SetId("CardAnimation").OnComplete(delegate {
				TT.FindGameObjectChildWithTag(Card, "BackgroundImage").GetComponent<Image>().transform.DOScale(1, 0);
			});
            // Same edge-on turn in reverse: the detail face is hidden at -90 degrees, then the
            // card returns to scale 1. closing is cleared after about 0.4 seconds.
            Card.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(delegate {
                TT.FadeOut(Explain, 0);
                Card.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(delegate {
                    Card.transform.DOScale(1, 0.2f).SetId("CardAnimation").OnComplete(delegate {
						Card.transform.DOScale(1, 0);
                        closing = false;
                    });
                });
            });
		}

		/// <summary>
		/// Reached from a card's DO_THIS button through the static instance.
		/// </summary>
		public void PickedSelectedCard(string cardTypeType){
			confirmCloseEnabled = false;
			TT.MakeButtonSafeForOneSec();

			selected = CardType.CardTypes[cardTypeType];

			FVManager.I().Rocco.PlayedCard(selected);

			TheMatchRunningState RS = TheMatch.I.RS;
			RS.CardsPlayedInThisSession.Add(selected);

			// Queues the card as a pending move, stamped with the current play minute and the side
			// the order came from.
			TriggerableCoachMove move = new TriggerableCoachMove();
			move.GaveOrderAtMinute = RS.PlayMinute();
			move.Card = selected;
			move.IsHome = RS.IsCalcHome;
			RS.CoachPendingMoves.Add(move);

			FVState.ShowTutorials = FVState.TutorialState.SHOWN_ALSO_CARD_PLAY;

			// Hands a COACH_MOVE event to the builder, taking possession, pitch position and score
			// from the current match state.
			MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                new MatchEvent(
                     RS.CalcHasPossession, 
                     RS.CurrentPitchState.CurrentPosition(), 
                     RS.CurrentMatch.HomeScore, 
                     RS.CurrentMatch.VisitorsScore, false, MatchEvent.HowExcitingKind.SO_SO){
                    Type = MatchEventType.Get("COACH_MOVE")
				}, RS);

			FVAudioManager.Play("COACH_BENCH");
			// First pick: fade in the feedback panel, punch the three outcome icons 0.2 seconds
			// apart, and allow confirming at 1.5 seconds. Later picks skip the panel.
			if (!shownDrawnFeedback){
				shownDrawnFeedback = true;
				TT.FadeInCallback(DrawnFeedback, UI.FadeMedium,delegate {
					DrawnFailureImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3);
            		DOVirtual.DelayedCall(0.2f,delegate {DrawnSuccessImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3);});
            		DOVirtual.DelayedCall(0.4f,delegate {DrawnPendingImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 0.5f, 3);});
					DOVirtual.DelayedCall(1.5f,delegate {confirmCloseEnabled = true;});
					CloseExplanation(cardTypeType, true);
				});
			}
			else {
				// Must be set before the call, because ConfirmedCardFeedbackRead returns while it
				// is false.
				confirmCloseEnabled = true;
				ConfirmedCardFeedbackRead();
			}
		}

		public void ConfirmedCardFeedbackRead(){
			if (!confirmCloseEnabled) return;
			// Cleared at once, so a second tap can't run the close sequence again.
			confirmCloseEnabled = false;
			FVAudioManager.FadeOut("COACH_BENCH");
			FVAudioManager.Play("CROWD_APPLAUSE");
			CloseSpecialCards(delegate{
				CloseExplanation(openExplanation, true);
				// Finds the picked card through its index in typesInCards. It hides the card's
				// FirstText child and shows FirstImage, which CardResult later replaces with
				// SecondImage or ThirdImage.
				Transform cardTransform = cards[typesInCards.IndexOf(selected)];
				TT.FindGameObjectChildWithTag(cardTransform.gameObject, TT.FirstText).gameObject.SetActive(false);
				TT.FindGameObjectChildWithTag(cardTransform.gameObject, TT.FirstImage).gameObject.SetActive(true);
			});

			// The same deck index picks the matching image in MatchUIManager.CalcCards, so that
			// array must follow deck order.
			MatchUIManager.I.AtCoachCards = typesInCards.IndexOf(selected);
			Image calcCardImage = MatchUIManager.I.CalcCards[MatchUIManager.I.AtCoachCards];
			MatchUIManager.I.UsedACoachCard();

			calcCardImage.rectTransform.DOPunchScale(new Vector3(1.5f, 1.5f), 2, 10);
			MatchUIButtonsManager.I.TurnPlayerButtonsOff(false);
			MatchEventUIWriter.UpdateUIAndDoCallbacks();
		}

		public void CardResult(CardType cardType, bool successfull){
			// Only the first card with a matching name is updated. If none matches, the cards stay
			// as they are but the CalcCards image below is still set.
			foreach(Transform card in cards){
				if (card.name == "DECK_CARD_" + cardType.Type){
					TT.FindGameObjectChildWithTag(card.gameObject, TT.FirstImage).gameObject.SetActive(false);
					if (successfull){TT.FindGameObjectChildWithTag(card.gameObject, TT.SecondImage).gameObject.SetActive(true);}
					else {TT.FindGameObjectChildWithTag(card.gameObject, TT.ThirdImage).gameObject.SetActive(true);}
					break;
				}
			}
			// Success shows the CardSuccessfull sprite on the match card image, failure shows
			// CardFailed.
			MatchUIManager.I.CalcCards[typesInCards.IndexOf(cardType)].overrideSprite = 
				successfull ? MatchUIManager.I.CardSuccessfull :  MatchUIManager.I.CardFailed;
		}
	}
}
