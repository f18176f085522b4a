/*
 * Shows the press-conference feedback screen after the player answers. The screen shows the press
 * declaration for the current week and the score and logos of the last completed match. A single
 * instance registers itself in the static `I` field on `Awake`, and later copies destroy their own
 * GameObjects. `GaveAnswer` starts the audio change at once and fills the UI after a short delay.
 * `GoToPresident` hands control back to the story flow so the scene can move on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using OL;
using DG.Tweening;
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using static FootballDrama.PlotManager;

namespace FootballDrama {
    public class PressConferenceManager : MonoBehaviour {

        [DeHeader("UI", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [DeEmptyAlert(true)]
        [SerializeField] private CanvasGroup PressConferencePanel;
        /// <summary>
        /// Widgets of the feedback panel, which `GaveAnswer` fills from the current week's
        /// declaration and the latest completed match.
        /// </summary>
        [DeHeader("Gazzettino", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [DeEmptyAlert(true)]
        [SerializeField] private CanvasGroup PressConferenceFeedback;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackTitle;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackText;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackLeftText;
        [DeEmptyAlert(true)]
        [SerializeField] private Image PressConferenceFeedbackLeftImage;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackRightTitleText;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackRightText;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackRightBottomLeftText;
        [DeEmptyAlert(true)]
        [SerializeField] private Image PressConferenceFeedbackRightBottomLeftImage;
        [DeEmptyAlert(true)]
        [SerializeField] private TextMeshProUGUI PressConferenceFeedbackRightBottomRightText;
        [DeEmptyAlert(true)]
        [SerializeField] private Image PressConferenceFeedbackRightBottomRightImage;

        /// <summary>
        /// Singleton reference, set by the first instance to run `Awake`.
        /// </summary>
        public static PressConferenceManager I;

        private void Awake() {
            if (I == null) {
                I = this;
                // The feedback panel starts hidden and only becomes visible at the end of
                // `GaveAnswer`'s delayed callback.
                PressConferenceFeedback.gameObject.SetActive(false);
            } else {
                Debug.Log("PressConferenceManager DUPLICATED!");
                // A second manager removes its whole GameObject, not just this component, so `I`
                // keeps pointing at the first one.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The three audio calls at the end run immediately, while the text, images and panel
        /// visibility are set 0.1 seconds later by the delayed callback.
        /// </summary>
        public void GaveAnswer() {
            FVManager FV = FVManager.I();

            DOVirtual.DelayedCall(0.1f, () => {
                // `TT.Searches` is called with `true` and returns a list of transforms; every
                // match named "GazzettinoTitle" gets the localized title, not only the first one.
                foreach (Transform Tr in TT.Searches(PressConferencePanel.transform, "GazzettinoTitle", true)) {
                    Tr.GetComponent<TextMeshProUGUI>().text = I18n.T("GAZZETTINO_TITLE");
                }
                foreach (Transform Tr in TT.Searches(PressConferencePanel.transform, "RightTitleText", true)) {
                    Tr.GetComponent<TextMeshProUGUI>().text = I18n.T("GAZZA_RANDOM_TITLE");
                }
                foreach (Transform Tr in TT.Searches(PressConferencePanel.transform, "RightText", true)) {
                    Tr.GetComponent<TextMeshProUGUI>().text = I18n.T("GAZZA_RANDOM_TEXT");
                }
                TT.MakeButtonSafeForOneSec();
                List<Transform> CalcNews = TT.Searches(PressConferencePanel.transform, "CalcNews", true);
                // If the shared special string is null or empty, it is replaced with a fixed
                // literal before being written into every "CalcNews" text, so those labels never
                // end up blank.
                if (String.IsNullOrEmpty(OutVar.SpecialStringValue)) {
                    OutVar.SpecialStringValue = "Ni ŝanĝas al esperanto!";
                }
                foreach (Transform Tr in CalcNews) {
                    Tr.GetComponent<TextMeshProUGUI>().text = OutVar.SpecialStringValue;
                }

                // The declaration is looked up by the championship week stored in `FVManager`, and
                // its localization key and sprite fill the left column.
                IdImage PressDeclaration = FV.Press.GetDeclarationForWeek(FV.AtChampionshipWeek);
                PressConferenceFeedbackLeftText.text = I18n.T(PressDeclaration.Name);
                PressConferenceFeedbackLeftImage.overrideSprite = PressDeclaration.Image;

                // Home and visitors scores and black-and-white logos come from
                // `LatestCompletedCalcMatch`, so that match must exist before `GaveAnswer` runs.
                PressConferenceFeedbackRightBottomLeftText.text = FV.LatestCompletedCalcMatch.HomeScore.ToString();
                PressConferenceFeedbackRightBottomLeftImage.overrideSprite = FV.LatestCompletedCalcMatch.Home().GetConfig().LogoBW;
                PressConferenceFeedbackRightBottomRightText.text = FV.LatestCompletedCalcMatch.VisitorsScore.ToString();
                PressConferenceFeedbackRightBottomRightImage.overrideSprite = FV.LatestCompletedCalcMatch.Visitors().GetConfig().LogoBW;
                // The panel is made fully opaque and active before the feedback is shown, so the
                // feedback does not appear inside a hidden parent.
                PressConferencePanel.alpha = 1;
                PressConferencePanel.gameObject.SetActive(true);
                PressConferenceFeedback.gameObject.SetActive(true);
                PressConferenceFeedback.alpha = 1;
            });
            FVAudioManager.Crossfade("META_SPACE_DRONE_01", false, 1.5f);
            FVAudioManager.FadeOut("SMALL_CROWD", null);
            FVAudioManager.Play("GAZZETTA_ENTER", false);
        }

        /// <summary>
        /// Leaves the press conference by ending the current story step through the statically
        /// imported `PlotManager` method.
        /// </summary>
        public void GoToPresident() {
            EndCurrentSetNextStoryStepAndChangeScene();
        }
    }
}
