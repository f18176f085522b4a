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

			float delay = 1;
			FeedbackPanel.FadeInCallback(UI.FadeFast, () => {
				DOVirtual.DelayedCall(UI.FadeFast, () => {
					FeedbackIntro.FadeOut(UI.FadeFast, () => {
						CheckPanel(delay, nameof(currentCard.DominanceBonusIfSucceeds), currentCard.DominanceBonusIfSucceeds);
						CheckPanel(delay, nameof(currentCard.PassingSkillDelta), currentCard.PassingSkillDelta);
						CheckPanel(delay, nameof(currentCard.AthleticConditionDelta), currentCard.AthleticConditionDelta);
						CheckPanel(delay, nameof(currentCard.KarmaLevelDelta), currentCard.KarmaLevelDelta);
						CheckPanel(delay, nameof(currentCard.ChaosLevelDelta), currentCard.ChaosLevelDelta);
						CheckPanel(delay, nameof(currentCard.TechnicalSkillDelta), currentCard.TechnicalSkillDelta);
						CheckPanel(delay, nameof(currentCard.TacticalSkillDelta), currentCard.TacticalSkillDelta);
						CheckPanel(delay, nameof(currentCard.StaminaDelta), currentCard.StaminaDelta);
						CheckPanel(delay, nameof(currentCard.AerialDelta), currentCard.AerialDelta);
						CheckPanel(delay, nameof(currentCard.AttackDelta), currentCard.AttackDelta);
						CheckPanel(delay, nameof(currentCard.MidfieldDelta), currentCard.MidfieldDelta);
						CheckPanel(delay, nameof(currentCard.DefenseDelta), currentCard.DefenseDelta);
						CheckPanel(delay, nameof(currentCard.GoalkeepingDelta), currentCard.GoalkeepingDelta);
						CheckPanel(delay, nameof(currentCard.FreeKickPenaltyDelta), currentCard.FreeKickPenaltyDelta);
						CheckPanel(delay, nameof(currentCard.TeamHarmonyDelta), currentCard.TeamHarmonyDelta);
						CheckPanel(delay, nameof(currentCard.RobustnessLikelihoodDelta), currentCard.RobustnessLikelihoodDelta);
					});

					DOVirtual.DelayedCall(8, () => {
						FeedbackPanel.FadeOut(UI.FadeFast);
					});
				});
			});
		}

		private void CheckPanel(float delay, string objectName, TT.RelativeFinNum change) {
			GlobalUISettings UI = FVManager.I().UISettings;
			Transform card = FeedbackEffectsRoot.Search(objectName);
			TextMeshProUGUI l = card.gameObject.FindGameObjectChildWithTag("CardFeedback/Label").GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI v = card.gameObject.FindGameObjectChildWithTag("CardFeedback/Value").GetComponent<TextMeshProUGUI>();
			l.text = I18n.T("CARD_FEEDBACK_LABEL_" + objectName);

			CanvasGroup rootCG = card.GetComponent<CanvasGroup>();
			if ((int)change != 0) {
				rootCG.gameObject.SetActive(true);
				delay += 1;
				v.text = (int)change > 0 ? "+" + (int)change : ((int)change).ToString();
				DOVirtual.DelayedCall(delay, () => {
					rootCG.DOFade(1, UI.FadeFast).SetLoops(3, LoopType.Yoyo);
				});
			} else {
				rootCG.gameObject.SetActive(false);
			}
		}
	}
}
