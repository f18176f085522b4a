/*
 * Shows the karma and chaos panel through one singleton instance. Awake registers the instance and
 * Start caches the FVManager and its UI settings. OpenKarmaChaos then runs a timed sequence: a
 * cover panel flash, a typed coach line, then the two value groups and finally the button.
 */
using TMPro;
using UnityEngine;
using OL;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.DeInspektor.Attributes;
using DG.DeAudio;

namespace FootballDrama
{
	public class KarmaKaosWalkManager : MonoBehaviour {
		
		[DeHeader("KarmaChaosWalk")]
		[DeEmptyAlert][SerializeField] private CanvasGroup KarmaChaosWalk;
		[DeEmptyAlert][SerializeField] private CanvasGroup KarmaChaosWalkButton;
		[DeEmptyAlert][SerializeField] private CanvasGroup KarmaValueGroup;
		[DeEmptyAlert][SerializeField] private CanvasGroup ChaosValueGroup;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI KarmaChaosWalkText;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI KarmaValue;
		[DeEmptyAlert][SerializeField] private TextMeshProUGUI ChaosValue;

		private FVManager FVI;
		private GlobalUISettings UI;

		public static KarmaKaosWalkManager I;
		
		void Awake () 
		{
			if (I == null)
			{
				I = this;
			}
			else
			{
				Debug.Log(GetType().Name + " DUPLICATED!");
				Destroy(gameObject);
			}
		}
		
		// Use this for initialization
		void Start ()
		{
			FVI = FVManager.I();
			UI = FVI.UISettings;
		}
		
		public void OpenKarmaChaos()
		{
			DeAudioManager.FadeIn(DeAudioGroupId.Vca_Music, 1.5f, true);
			
			TT.MakeButtonSafeForOneSec();
			
			KarmaValue.text = string.Format("{0}\n<size=120>{1}</size>", I18n.T("KARMA"),
				TheMatch.I.RS.CalcLocalMatchState.Karma);
			ChaosValue.text = string.Format("{0}\n<size=120>{1}</size>", I18n.T("CHAOS"),
				TheMatch.I.RS.CalcLocalMatchState.Chaos);
			// The groups start invisible and are moved down to world Y -4, so the later tweens to
			// -0.3 slide them up as they fade in.
			KarmaValueGroup.alpha = 0;
			KarmaValueGroup.transform.DOMoveY(-4f, 0.2f);
			ChaosValueGroup.alpha = 0;
			ChaosValueGroup.transform.DOMoveY(-4f, 0.2f);
			KarmaChaosWalkButton.alpha = 0;
			
			MatchUIManager.I.OpenClosePanel.gameObject.SetActive(true);
			MatchUIManager.I.OpenClosePanel.DOFade(1, .3f).OnComplete(delegate
			{
				MatchUIManager.I.OpenClosePanel.DOFade(0, .3f).OnComplete(delegate { MatchUIManager.I.OpenClosePanel.gameObject.SetActive(false); });

				KarmaChaosWalk.alpha = 1;
				KarmaChaosWalk.gameObject.SetActive(true);
			});
			
			FVAudioManager.FadeIn("KARMA_KAOS_WALK");
			
			KarmaChaosWalkText.text = "";
			
			// FVI is cached in Start, so OpenKarmaChaos must not run before Start. The line is
			// looked up by "COACH_" plus the current trait.
			TT.RevealCharactersConfig rcc = new TT.RevealCharactersConfig(KarmaChaosWalkText, I18n.T("COACH_" + FVI.Rocco.GetCurrentTrait()),
				FVManager.I().UISettings.TextCharWriteSpeedSlow, FVManager.I().UISettings.TextCharInducedPause);
			// The tweens are chained through OnComplete: the karma group takes 0.7s, then the
			// chaos group 0.7s, then the button fades in over 2s and shows last.
			rcc.CallbackOnTypeEnded = () =>
			{
				KarmaValueGroup.transform.DOMoveY(-0.3f, 0.7f).SetEase(Ease.OutExpo);
				KarmaValueGroup.DOFade(1, .7f).OnComplete(delegate
				{
					ChaosValueGroup.transform.DOMoveY(-0.3f, 0.7f).SetEase(Ease.OutExpo);
					ChaosValueGroup.DOFade(1, .7f).OnComplete(delegate
					{
						KarmaChaosWalkButton.DOFade(1, 2f);
					});
				});
			};
				
			// Typing starts after 1s, once the 0.3s panel fade has shown the walk panel.
			DOVirtual.DelayedCall(1f, () => TT.RevealCharacters(rcc));
		}
	}
}
