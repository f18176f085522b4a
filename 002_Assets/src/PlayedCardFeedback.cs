/*
 * Shows a short summary panel for a played card: an intro fades out, then one named child panel
 * per card stat blinks in turn. Each stat goes through CheckPanel, which finds a child whose name
 * matches the stat and hides it when the change is zero. A shared delay, passed by ref, spaces the
 * visible panels one second apart.
 */
using DG.Tweening;
using DG.DeInspektor.Attributes;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
	public class PlayedCardFeedback : MonoBehaviour
	{

		[DeHeader("Feedback", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
		[SerializeField] [DeEmptyAlert(true)] private CanvasGroup FeedbackPanel;
		[SerializeField] [DeEmptyAlert(true)] private CanvasGroup FeedbackIntro;
		[SerializeField] [DeEmptyAlert(true)] private RectTransform FeedbackEffectsRoot;
	
		public void ShowFeedback(CardType currentCard) {
			GlobalUISettings UI = FVManager.I().UISettings;
			FeedbackIntro.gameObject.SetActive(true);
			FeedbackIntro.alpha = 1;

			// The delay is raised before each use, so the first nonzero stat blinks at 2s after
			// the intro fades out and the second at 3s.
			float delay = 1;
			FeedbackPanel.FadeInCallback(UI.FadeFast, () => {
				DOVirtual.DelayedCall(UI.FadeFast, () => {
					FeedbackIntro.FadeOut(UI.FadeFast, () => {
						CheckPanel(ref delay, nameof(currentCard.DominanceBonusIfSucceeds), currentCard.DominanceBonusIfSucceeds);
						CheckPanel(ref delay, nameof(currentCard.PassingSkillDelta), currentCard.PassingSkillDelta);
						CheckPanel(ref delay, nameof(currentCard.AthleticConditionDelta), currentCard.AthleticConditionDelta);
						CheckPanel(ref delay, nameof(currentCard.KarmaLevelDelta), currentCard.KarmaLevelDelta);
						CheckPanel(ref delay, nameof(currentCard.ChaosLevelDelta), currentCard.ChaosLevelDelta);
						CheckPanel(ref delay, nameof(currentCard.TechnicalSkillDelta), currentCard.TechnicalSkillDelta);
						CheckPanel(ref delay, nameof(currentCard.TacticalSkillDelta), currentCard.TacticalSkillDelta);
						CheckPanel(ref delay, nameof(currentCard.StaminaDelta), currentCard.StaminaDelta);
						CheckPanel(ref delay, nameof(currentCard.AerialDelta), currentCard.AerialDelta);
						CheckPanel(ref delay, nameof(currentCard.AttackDelta), currentCard.AttackDelta);
						CheckPanel(ref delay, nameof(currentCard.MidfieldDelta), currentCard.MidfieldDelta);
						CheckPanel(ref delay, nameof(currentCard.DefenseDelta), currentCard.DefenseDelta);
						CheckPanel(ref delay, nameof(currentCard.GoalkeepingDelta), currentCard.GoalkeepingDelta);
						CheckPanel(ref delay, nameof(currentCard.FreeKickPenaltyDelta), currentCard.FreeKickPenaltyDelta);
						CheckPanel(ref delay, nameof(currentCard.TeamHarmonyDelta), currentCard.TeamHarmonyDelta);
						CheckPanel(ref delay, nameof(currentCard.RobustnessLikelihoodDelta), currentCard.RobustnessLikelihoodDelta);
					});

					// Scheduled alongside the intro fade-out, so the panel closes after 8s however
					// many stats are shown.
					DOVirtual.DelayedCall(8, () => {
						FeedbackPanel.FadeOut(UI.FadeFast);
					});
				});
			});
		}

		/// <summary>
		/// The child is found by the nameof string, so scene objects must carry exactly these stat
		/// names, and the label key is built as "CARD_FEEDBACK_LABEL_" plus that name.
		/// </summary>
		private void CheckPanel(ref float delay, string objectName, TT.RelativeFinNum change) {
			GlobalUISettings UI = FVManager.I().UISettings;
			Transform card = FeedbackEffectsRoot.Search(objectName);
			TextMeshProUGUI labelText = card.gameObject.FindGameObjectChildWithTag("CardFeedback/Label").GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI valueText = card.gameObject.FindGameObjectChildWithTag("CardFeedback/Value").GetComponent<TextMeshProUGUI>();
			labelText.text = I18n.T("CARD_FEEDBACK_LABEL_" + objectName);

			CanvasGroup rootCG = card.GetComponent<CanvasGroup>();
			if ((int)change != 0) {
				rootCG.gameObject.SetActive(true);
				delay += 1;
				// Positive values get an explicit "+"; negative ones keep the sign from ToString.
				valueText.text = (int)change > 0 ? "+" + (int)change : ((int)change).ToString();
				DOVirtual.DelayedCall(delay, () => {
					// Three yoyo loops fade the panel in, out, then in, leaving it visible.
					rootCG.DOFade(1, UI.FadeFast).SetLoops(3, LoopType.Yoyo);
				});
			} else {
				// A zero change hides the panel and does not advance the delay, so visible panels
				// stay evenly spaced.
				rootCG.gameObject.SetActive(false);
			}
		}
	}
}
