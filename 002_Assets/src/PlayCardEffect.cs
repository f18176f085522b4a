/*
 * Plays a full-screen animation showing the effects of a played card, then hands control back
 * through a callback once the player closes it. FeedbackOnCard resets the panel, lowers the
 * ambient audio and fades the panel in, then schedules one row per altered dimension of the card,
 * each delayed by its index. The close button only appears after the last row has had time to
 * show, and CloseFeedbackOnCard runs the stored callback, restores the saved ambient volume and
 * hides the panel behind a cover fade.
 */
using System;
using DG.Tweening;
using DG.Debugging;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace FootballDrama
{
	public class PlayCardEffect : MonoBehaviour
	{

		[DeHeader("Card effect", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI CardEffectsTitle;
		[SerializeField] [DeEmptyAlert(true)] private TextMeshProUGUI CardEffectsLabel;
		[SerializeField] private Color PositiveEffect;
		[SerializeField] private Color NegativeEffect;
		[SerializeField] [DeEmptyAlert(true)] private Canvas FeedbackContainer;
		[SerializeField] [DeEmptyAlert(true)] private CanvasGroup FeedbackContainerRoot;
		[SerializeField] [DeEmptyAlert(true)] private RectTransform BallEffectContainer;
		[SerializeField] [DeEmptyAlert(true)] private CanvasGroup PlayedEffectLabel;
		[SerializeField] private CanvasGroup[] PlayedEffectRows;
		[SerializeField] private RectTransform[] PlayedEffectImages;
		[SerializeField] [DeEmptyAlert(true)] private Transform CloserButton;
		[SerializeField] [DeEmptyAlert(true)] private Image Cover;

		private GlobalUISettings UI;
		private bool closeCardEnabled;
		private Action latestCardFeedbackCallback;
		private float ambientVolume;

		/// <summary>
		/// Set by the first instance to wake; any later instance destroys its own GameObject.
		/// </summary>
		public static PlayCardEffect I;
		private void Awake() {
			if (I == null) {
				I = this;
			} else {
				Debug.Log("PlayCardEffect DUPLICATED!");
				Destroy(gameObject);
			}
		}

		public void FeedbackOnCard(CardType c, Action callback, string introText = null) {
			UI = FVManager.I().UISettings;

			// Saved before the fade so CloseFeedbackOnCard can bring the ambient group back to
			// this exact level.
			ambientVolume = DeAudioManager.GetAudioGroup(FVAudioManager._GROUP_AMBIENT).volume;
			DeAudioManager.FadeTo(FVAudioManager._GROUP_AMBIENT, .2f, 1.5f, true);

			Cover.SetAlpha(0);
			
			PlayedEffectLabel.alpha = 0;
			// Closing stays blocked until every effect row has been scheduled and shown.
			closeCardEnabled = false;
			CloserButton.gameObject.SetActive(false);

			FeedbackContainerRoot.alpha = 0;
			FeedbackContainer.gameObject.SetActive(true);
			BallEffectContainer.transform.SetLocalScale(.6f);

			BallEffectContainer.transform.DOScale(1.05f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() => {
				BallEffectContainer.transform.DOScale(1, 1).OnComplete(() => {
					PlayedEffectLabel.DOFade(1, 0.5f);
				});
			});

			// Starts at 1, so badge 1 animates at 0.3s and stops at 1.3s, and badge 3 animates at
			// 0.9s and stops at 1.9s.
			int atBadge = 1;
			foreach (RectTransform effectImgRoot in PlayedEffectImages) {
				CanvasGroup firstImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<CanvasGroup>();
				Image secondImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
				GameObject thirdImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.ThirdImage);
				GameObject fourthImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.FourthImage);
				fourthImg.gameObject.SetActive(true);
				fourthImg.GetComponent<CanvasGroup>().alpha = 1;
				firstImg.alpha = 0;
				secondImg.gameObject.SetActive(false);
				thirdImg.gameObject.SetActive(false);
				DOVirtual.DelayedCall(atBadge * .3f, () => {
					fourthImg.GetComponent<Animator>().enabled = true;
					// A random normalized start time keeps the badge animations out of step with
					// one another.
					fourthImg.GetComponent<Animator>().Play("", -1, Random.Range(0f, 1f));
				});

				DOVirtual.DelayedCall(atBadge * .3f + 1, () => {
					fourthImg.GetComponent<Animator>().enabled = false;
					fourthImg.GetComponent<CanvasGroup>().DOFade(0.2f, 1);
				});
				atBadge++;
			}

			foreach (CanvasGroup rowEffect in PlayedEffectRows) {
				rowEffect.alpha = 0;
			}

			CardEffectsTitle.text = c.Description() ?? "";
			CardEffectsLabel.text = I18n.T("CARD_EFFECT");

			int effectRow = 0;
			// Rows are built only after the panel has faded in, so their delays count from that
			// moment.
			FeedbackContainerRoot.FadeInCallback(UI.FadeMedium, () => {
				FVAudioManager.Play("CROWD_APPLAUSE", false);
				FVAudioManager.Play("META_SPACE_DRONE_01_EFFECT", true);

				// Row index i uses PlayedEffectRows[i] and PlayedEffectImages[i], in the order the
				// dimensions are enumerated.
				foreach (var item in c.GetAlteredDimensions()) {
					ShowRowAndEffect(effectRow, item.Value, item.Key);
					effectRow++;
				}

				// Rows appear one second apart, so with 3 rows and a FadeSlow of 1 the close
				// button shows at 4s.
				DOVirtual.DelayedCall(effectRow + UI.FadeSlow, () => {
					closeCardEnabled = true;
					CloserButton.gameObject.SetActive(true);
				});
			}, null);

			// Kept until CloseFeedbackOnCard; a new call replaces any callback that has not yet
			// run.
			latestCardFeedbackCallback = callback;
		}

		/// <summary>
		/// Show rows with card modifiers.
		/// </summary>
		/// <param name="atBadge">Number of badge on the list.</param>
		/// <param name="propValue">Value of effect.</param>
		/// <param name="propName">Name of effect.</param>
		private void ShowRowAndEffect(int atBadge, TT.RelativeFinNum propValue, string propName) {
			// Only the integer part of the value is used when choosing the sign and the text.
			int change = (int)propValue;
			
			// A delay of atBadge seconds: row 0 appears at once and row 2 after 2s.
			DOVirtual.DelayedCall(atBadge, () => {
				CanvasGroup rowContainer = PlayedEffectRows[atBadge];
				Image rowContainerImage = rowContainer.GetComponent<Image>();

				// The row background starts transparent so the DOFade below can fade it in.
				rowContainerImage.SetAlpha(0);
				rowContainer.alpha = 1;

				TextMeshProUGUI title = rowContainer.gameObject.FindGameObjectChildWithTag(TT.FirstText).GetComponent<TextMeshProUGUI>();
				title.text = I18n.T("CARD_FEEDBACK_LABEL_" + propName);

				TextMeshProUGUI valueText = rowContainer.gameObject.FindGameObjectChildWithTag(TT.SecondText).GetComponent<TextMeshProUGUI>();

				RectTransform effectImgRoot = PlayedEffectImages[atBadge];

				CanvasGroup firstImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<CanvasGroup>();
				Image secondImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
				GameObject thirdImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.ThirdImage);
				GameObject fourthImg = effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.FourthImage);
            
				// Replaces the idle badge (fourth image) with the effect symbol images.
				firstImg.alpha = 1;
				secondImg.gameObject.SetActive(true);
				thirdImg.gameObject.SetActive(true);
				fourthImg.gameObject.SetActive(false);

				Sprite spriteForEffectSymbol = FVManager.I().CardImages.GetSpriteForEffectSymbol(propName);
			
				if (spriteForEffectSymbol != null) {
					effectImgRoot.gameObject.FindGameObjectChildWithTag(TT.FirstImage).GetComponent<Image>().overrideSprite = spriteForEffectSymbol;
				} else {
					Delogger.Log("spriteForEffectSymbol not found", propName);
				}
            

				// A change of 0 takes the else branch, so it shows "0" in the negative color.
				if (change > 0) {
					valueText.text = "+" + change;
					rowContainerImage.SetColor(PositiveEffect, 0);
					secondImg.SetColor(PositiveEffect, 1);
				} else {
					valueText.text = change.ToString();
					rowContainerImage.SetColor(NegativeEffect, 0);
					secondImg.SetColor(NegativeEffect, 1);
				}

				rowContainerImage.DOFade(1, UI.FadeSlow).OnComplete(()=>{
					effectImgRoot.transform.DOPunchScale(new Vector3(.6f, .6f), 0.4f, 2, 0.5f);
					effectImgRoot.gameObject.SetActive(true);
				});

				rowContainer.transform.DOPunchScale(new Vector3(.3f, .3f), 0.2f, 2, 0.5f);
				rowContainer.gameObject.SetActive(true);
			});
		}

		public void CloseFeedbackOnCard() {
			// The drone fades out even when closing is still blocked.
			FVAudioManager.FadeOut("META_SPACE_DRONE_01_EFFECT", null);

			if (!closeCardEnabled) {
				return;
			}
			// Cleared before the callback runs, so repeated clicks cannot run it twice.
			closeCardEnabled = false;

			latestCardFeedbackCallback();
		
			// The cover turns opaque first, hides the panel being switched off, then fades back to
			// reveal the screen.
			Cover.DOFade(1, UI.FadeFast).OnComplete(() => {
				FeedbackContainerRoot.FadeOut(0, () => {
					DeAudioManager.GetAudioGroup(FVAudioManager._GROUP_AMBIENT).FadeTo(ambientVolume, 1.5f, true);
					Cover.DOFade(0, UI.FadeFast).OnComplete(() => {
						FeedbackContainer.gameObject.SetActive(false);
					});
				});
			});
		}
	}
}
