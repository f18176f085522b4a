/*
 * Shows a zoomed view of a card, or of any sprite with a caption. A second tap then opens an
 * explanation panel whose symbols show the card's altered dimensions, and a separate info-symbols
 * legend can be toggled. ShowCard stores the card and calls ShowAnImage. CloseCard only acts from
 * one second after a show: it opens ExplainCard for the stored card, or closes when none is
 * stored. CloseExplanation fades out both panels and forgets the card. One instance is kept in the
 * static I, and the legend rows are localized once the game manager reports ready.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using OL;
using DG.DeInspektor.Attributes;
using UnityEngine.UI;
using UnityEngine;
using DG.DeExtensions;
using TMPro;
using DG.Tweening;

namespace FootballDrama
{
	public class CardImageZoomer : MonoBehaviour
	{
		[DeEmptyAlert][SerializeField] private CanvasGroup Root;
		[DeEmptyAlert][SerializeField] private Image CardImage;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI CardTitle;

		[DeHeader("Explain"), DeEmptyAlert(true), SerializeField] private CanvasGroup Explain;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI ExplainTitle;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI Explanation;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI DimensionsTitle;
		[SerializeField] private CanvasGroup[] ExplainSymbols;

		[DeEmptyAlert][SerializeField] private CanvasGroup InfoSymbolsPanel;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI InfoSymbolsTitle;

		[DeEmptyAlert][SerializeField] private Transform Rows;

		/// <summary>
		/// Decides what CloseCard does: set means explain this card, null means close.
		/// </summary>
		private CardType focusedCard;
		private Setuppable setup;
		public static CardImageZoomer I;
		private bool closeCardEnabled;

		private void Awake()
		{
			if (I == null)
			{
				I = this;
				setup = Setuppable.NewInstance();

				// Root and the legend start hidden at zero alpha, so later fade-ins start from
				// transparent.
				Root.alpha = 0;
				Root.gameObject.SetActive(false);

				InfoSymbolsPanel.alpha = 0;
				InfoSymbolsPanel.gameObject.SetActive(false);
			}
			else
			{
				Debug.Log("CardImageZoomer DUPLICATED!");
				Destroy(gameObject);
			}
		}

		private void Update()
		{
			if (SimpleGameManager.NotReadyYet())
				return;

			if (setup.NotSetuppedNorSetupping())
			{
				setup.SetupCompleted(false);

				// Each row's authored text is the key suffix, so a row reading X becomes the
				// translation of CARD_FEEDBACK_LABEL_X; the text is then overwritten, so a second
				// pass would build keys from translated text.
				var rows = Rows.GetComponentsInChildren<TextMeshProUGUI>();
				InfoSymbolsTitle.text = I18n.T("WHY_INFO_TITLE");
				foreach (var row in rows)
					row.text = I18n.T("CARD_FEEDBACK_LABEL_" + row.text);
			}
		}

		public void ShowCard(CardType acard)
		{
			PlatformHapticManager.I.TriggerImpactMedium();
			focusedCard = acard;
			ShowAnImage(focusedCard.Image(), focusedCard.Description());
		}

		public void ShowAnImage(Sprite image, string content, bool useSmall = false)
		{
			var UI = FVManager.I().UISettings;

			closeCardEnabled = false;
			Root.alpha = 0;
			Root.gameObject.SetActive(true);

			var secondImage = TT.FindGameObjectChildWithTag(CardImage.gameObject, TT.SecondImage).GetComponent<Image>();

			// Small mode keeps the main image at alpha 0 and shows the child tagged SecondImage
			// instead; this path does not fade the main image back in.
			if (useSmall)
			{
				CardImage.SetAlpha(0);

				if (image != null)
					secondImage.overrideSprite = image;

				secondImage.gameObject.SetActive(true);
			}
			else
			{
				secondImage.gameObject.SetActive(false);

				CardImage.SetAlpha(0);

				// The scale is read before the tween so the card shrinks to 0.4 over 0.2 s, then
				// fades in and returns to this scale over 0.3 s.
				var OriginalScale = CardImage.GetComponent<CanvasGroup>().transform.localScale;

				CardImage.transform.DOScale(0.4f, 0.2f).SetEase(Ease.OutQuint).OnComplete(() =>
				{
					CardImage.DOFade(1, 0.2f);
					CardImage.transform.DOScale(OriginalScale, 0.3f).SetEase(Ease.OutQuint);
				});

				// A null image keeps whichever sprite was last assigned.
				if (image != null)
					CardImage.overrideSprite = image;
			}

			CardTitle.text = content;

			TT.FadeIn(Root, UI.FadeFast, false, 2f, 0.5f, 1f, null);
			closeCardEnabled = false;
			// CloseCard ignores taps until this call runs, one second after each show.
			DOVirtual.DelayedCall(1f, () =>
			{
				closeCardEnabled = true;
			});
		}

		public void CloseCard()
		{
			if (!closeCardEnabled)
				return;

			PlatformHapticManager.I.TriggerImpactMedium();

			// When ShowAnImage was called directly, focusedCard keeps its earlier value, which is
			// null after CloseExplanation.
			if (focusedCard != null)
				ExplainCard(focusedCard);
			else
				CloseExplanation();
		}

		public void ExplainCard(CardType card)
		{
			var UI = FVManager.I().UISettings;
			ExplainTitle.text = card.Description();

			Explanation.text = card.Explanation();
			DimensionsTitle.text = I18n.T("CARD_EXPLAIN_MAGIC_TITLE");
			Explain.alpha = 0;
			Explain.gameObject.SetActive(true);

			var DictDiscoveredEffect = card.GetAlteredDimensions();

			// Slots follow the dictionary's enumeration order: with 2 altered dimensions, slots 0
			// and 1 show the symbols for the first two keys and slots 2 to 5 are hidden.
			for (var i = 0; i < 6; i++)
			{
				var slot = ExplainSymbols[i];
				if (DictDiscoveredEffect.Count > i)
				{
					slot.gameObject.SetActive(true);
					var symbolContainer = TT.FindGameObjectChildWithTag(slot.gameObject, TT.SecondImage);
					var symbolImage = FVManager.I().CardImages.GetSpriteForEffectSymbol(DictDiscoveredEffect.ElementAt(i).Key);
					var SecondImage = symbolContainer.GetComponent<Image>();

					SecondImage.overrideSprite = symbolImage;
					slot.alpha = 1;
				}
				else
				{
					slot.gameObject.SetActive(false);
				}
			}

			var OriginalScale = Explain.transform.localScale;
			// Zero duration snaps the scale to 0.4 at once; 0.05 s later the panel fades in, grows
			// back over 0.1 s and ends with a small punch.
			Explain.transform.DOScale(0.4f, 0.0f);

			DOVirtual.DelayedCall(0.05f, () =>
			{
				TT.FadeInCallback(Explain, UI.FadeMedium, null, null);
				FVAudioManager.Play("WHOOSH");
				Explain.transform.DOScale(OriginalScale, 0.1f).SetEase(Ease.OutQuint).OnComplete(() => {
					Explain.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f);
				});
			});
		}

		public void CloseExplanation()
		{
			var UI = FVManager.I().UISettings;
			// Clearing the card makes the next CloseCard close instead of explain, until ShowCard
			// sets it again.
			focusedCard = null;
			TT.FadeOut(Root, UI.FadeFast, null);
			TT.FadeOut(Explain, UI.FadeFast, null);
			FVAudioManager.Play("PRRR");
		}
		/// <summary>
		/// Blocks OpenCloseInfoSymbols while a fade runs; both fade callbacks clear it.
		/// </summary>
		bool openingSymbols = false;
		public void OpenCloseInfoSymbols()
		{
			if (openingSymbols)
				return;

			openingSymbols = true;

			PlatformHapticManager.I.TriggerImpactMedium();
			FVAudioManager.Play("CLICK");
			var UI = FVManager.I().UISettings;

			// Alpha below 0.1 counts as hidden, so the tap fades in; any higher alpha fades out.
			if (InfoSymbolsPanel.alpha < 0.1f)
			{
				TT.FadeInCallback(InfoSymbolsPanel, UI.FadeFast, () => {
					openingSymbols = false;
				});
			}
			else
			{
				TT.FadeOut(InfoSymbolsPanel, UI.FadeFast, () => {
					openingSymbols = false;
				});
			}
		}
	}
}
