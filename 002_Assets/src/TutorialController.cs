using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// One tutorial page. The current text of each entry in TextsToTranslate is used as the
        /// translation key and is overwritten in place with the result. ToBeFilled is animated from
        /// fill 0 to 1 when the page is shown.
        /// </summary>
        [Serializable]
        public class ConfiguredPanel
        {
            public CanvasGroup Panel;
            public List<TextMeshProUGUI> TextsToTranslate;
            public Image ToBeFilled;
        }

        [SerializeField, DeEmptyAlert()] private CanvasGroup LargeCovering;
        [SerializeField, DeEmptyAlert()] private CanvasGroup LargeCoveringBorder;
        [SerializeField, DeEmptyAlert()] private CanvasGroup Root;
        [SerializeField, DeEmptyAlert()] private TextMeshProUGUI Title;
        [SerializeField, DeEmptyAlert()] private TextMeshProUGUI ButtonText;
        [SerializeField, DeEmptyAlert()] private CanvasGroup Button;

        [SerializeField, DeEmptyAlert()] private CanvasGroup StartEndMask;
        [SerializeField, DeEmptyAlert()] public Image StartEndToBeFilled1;
        [SerializeField, DeEmptyAlert()] public Image StartEndToBeFilled2;

        [SerializeField] private List<ConfiguredPanel> Panels;
        /// <summary>
        /// Steps through 0..Panels.Count+1. Values below Count mean a panel is still to be shown,
        /// Count means the play button is next, and anything higher means the next call closes.
        /// </summary>
        private int atPanel;
        private GlobalUISettings UI;

        [SerializeField, DeEmptyAlert()] private TextMeshProUGUI HomeText;
        [SerializeField, DeEmptyAlert()] private TextMeshProUGUI AwayText;

        [SerializeField, DeEmptyAlert()] private CanvasGroup LateContainer;
        [SerializeField, DeEmptyAlert()] private CanvasGroup LateContainerContents;
        [SerializeField, DeEmptyAlert()] private Image LateContainerCat;
        [SerializeField, DeEmptyAlert()] private CanvasGroup LateCards;
        [SerializeField, DeEmptyAlert()] private TextMeshProUGUI LateCardsText;

        public static TutorialController I;
        /// <summary>
        /// Guard against re-entry into NextOrClose. The panel and play-button branches clear it
        /// again, but the closing branch leaves it set, so later calls return early until
        /// SetupAndNext clears it.
        /// </summary>
        private bool clicked;

        /// <summary>
        /// Only the first instance is kept and initialised; later ones destroy their whole
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (I == null)
            {
                I = this;
                Setup();
            }
            else
            {
                Debug.Log("TutorialController DUPLICATED!");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Resets every piece of tutorial UI to hidden or empty. Panels stay active at alpha 0, so
        /// showing one later only needs an alpha change.
        /// </summary>
        private void Setup()
        {
            atPanel = 0;
            Root.alpha = 0;
            Root.gameObject.SetActive(false);
            StartEndMask.gameObject.SetActive(false);
            LargeCovering.gameObject.SetActive(false);
            LargeCovering.alpha = 1;
            LargeCoveringBorder.gameObject.SetActive(false);
            LateContainer.gameObject.SetActive(false);
            LateContainerContents.alpha = 0;
            StartEndToBeFilled1.fillAmount = 0;
            StartEndToBeFilled2.fillAmount = 0;
            foreach (ConfiguredPanel panel in Panels)
            {
                panel.Panel.alpha = 0;
                panel.Panel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Clears the guard before Setup, so this works even after a finished tutorial left clicked
        /// set, then immediately shows the first panel.
        /// </summary>
        public void SetupAndNext()
        {
            clicked = false;
            Setup();
            NextOrClose();
        }

        [DeMethodButton("TEST")]
        public void NextOrClose()
        {
            UI = FVManager.I().UISettings;
            if (clicked)
            {
                return;
            }
            clicked = true;
            FVManager.I().Audios.GetAudioByName("CLICK").Play();
            
            LargeCovering.gameObject.SetActive(true);
            LargeCoveringBorder.gameObject.SetActive(true);

            // Only on the first step: when the calculated side is not home, the home and away
            // labels swap so each name sits on the correct side.
            if (atPanel == 0)
            {
                if (!TheMatch.I.RS.IsCalcHome)
                {
                    string awayText = AwayText.text;
                    AwayText.text = HomeText.text;
                    HomeText.text = awayText;
                }
            }

            // Fades the root in only on the first call, while Setup still has it inactive.
            if (!Root.gameObject.activeSelf)
            {
                OL.TT.FadeIn(Root, UI.FadeFast, false, 2, 0.5f, 1);
                FVAudioManager.FadeIn("META_SPACE_DRONE_01");
            }
            // With 3 panels, calls 1 to 3 show panels 0 to 2 (atPanel becomes 1, 2, 3). Call 4
            // takes the play-button branch (atPanel 4), and call 5 closes.
            if (atPanel < Panels.Count)
            {
                if (atPanel == 0)
                {
                    Title.text = OL.I18n.T("TUT_TITLE");
                }
                else
                {
                    Title.text = "";
                }
                ButtonText.text = OL.I18n.T("GOT_IT");
                Button.alpha = 0;
                // The button stays disabled until its fade-in completes, so it cannot be pressed
                // while still invisible.
                Button.GetComponent<UIButtonDefault>().enabled = false;
                foreach (TextMeshProUGUI actualText in Panels[atPanel].TextsToTranslate)
                {
                    actualText.text = OL.I18n.T(actualText.text);
                }

                // Hides the page shown by the previous call before revealing the new one.
                if (atPanel > 0)
                {
                    Panels[atPanel - 1].Panel.alpha = 0;
                }
                Image toBeFilled = Panels[atPanel].ToBeFilled;
                toBeFilled.fillAmount = 0;

                toBeFilled.DOFillAmount(1f, 0.5f);
                Panels[atPanel].Panel.alpha = 1;
                atPanel++;
                clicked = false;
                // The last panel gets no button; only earlier panels fade a button in and
                // re-enable it when the fade ends.
                if (atPanel != Panels.Count)
                {
                    Button.gameObject.SetActive(true);
                    Button.DOFade(1, 0.3f).OnComplete(() => { Button.GetComponent<UIButtonDefault>().enabled = true; });
                    
                }
                else
                {
                    Button.gameObject.SetActive(false);
                }
            }
            else if (atPanel == Panels.Count)
            {
                // atPanel equals Count here, so atPanel - 1 is the last panel shown.
                Panels[atPanel - 1].Panel.alpha = 0;
                Button.gameObject.SetActive(true);
                StartEndMask.gameObject.SetActive(true);
                ButtonText.text = OL.I18n.T("TUTORIAL_NOW_PLAY");
                Button.GetComponent<UIButtonDefault>().enabled = true;

                // A zero-duration move snaps the button into place. Its completion callback then
                // makes the button visible and starts both start/end fills.
                Button.transform.DOLocalMove(new Vector3(10, 30, 0), 0).OnComplete(() =>
                {
                    Button.alpha = 1;
                    StartEndToBeFilled1.DOFillAmount(1f, 0.5f);
                    StartEndToBeFilled2.DOFillAmount(1f, 0.5f);
                });

                // Pulses the button up to 1.3× and back, each half taking UI.FadeMedium.
                Button.transform.DOScale(Vector3.one * 1.3f, UI.FadeMedium).OnComplete(() =>
                {
                    Button.transform.DOScale(Vector3.one, UI.FadeMedium);
                });

                atPanel++;
                clicked = false;
            }
            else
            {
                // Closing branch. The button is moved back only after the root has faded out, so
                // the move is not seen.
                FVState.ShowTutorials = FVState.TutorialState.SHOWN_NOW;
                OL.TT.FadeOut(Root, UI.FadeMedium, () =>
                {
                    Button.transform.DOLocalMove(new Vector3(0, 680, 0), 0);
                    FVAudioManager.FadeOut("META_SPACE_DRONE_01");

                    // This is a bit tricky, on tut we display powers AFTER player is done with starter, whereas on scenarios, we do it at the beginning (reason
                    // is to make sure the scenario is actually interesting with the teams selected). In this case, we know tut is legit. tho.
                    if (!TheMatch.I.RS.ShownPowerBalance)
                    {
                        // The flag is set before ShowPower runs, so the power reveal plays at most
                        // once per running state.
                        TheMatch.I.RS.ShownPowerBalance = true;
                        // TUT ENDS EARLY
                        ShowPower();
                    }

                    SettingsManager.I.TurnOnSettingsButton();
                    TeamInfoManager.I.Disabled = false;
                });
                // Both coverings fade out alongside the root and are deactivated once their own
                // fade completes.
                OL.TT.FadeOut(LargeCovering, UI.FadeMedium, () => { LargeCovering.gameObject.SetActive(false); });
                OL.TT.FadeOut(LargeCoveringBorder, UI.FadeMedium, () => { LargeCoveringBorder.gameObject.SetActive(false); });
            }
        }

        /// <summary>
        /// Pushes the cat 7 world units right, shows the container, and once the container has
        /// faded in, fades the contents in and slides the cat back to its recorded x.
        /// </summary>
        public void ShowLateFeedback()
        {
            float origPos = LateContainerCat.transform.position.x;
            Vector3 relative = new Vector3(7, 0, 0);
            LateContainerCat.transform.position += relative;
            LateCardsText.text = OL.I18n.T("TUT_CARDS_LATER");
            LateContainer.gameObject.SetActive(true);
            LateContainer.DOFade(1, 0.5f).OnComplete(() =>
            {
                LateContainerContents.DOFade(1, 0.3f);
                LateContainerCat.transform.DOMoveX(origPos, 0.5f);
            });
        }

        /// <summary>
        /// Slides the cat to an absolute world x of 7 rather than an offset. The container fades
        /// out and is deactivated only after the contents have faded.
        /// </summary>
        public void CloseLateFeedback()
        {
            UI = FVManager.I().UISettings;
            LateContainerCat.transform.DOMoveX(7, 0.5f);
            LateContainerContents.DOFade(0, UI.FadeFast).OnComplete(() =>
            {
                LateContainer.DOFade(0, 0.3f);
                LateContainer.gameObject.SetActive(false);
            });
            FVAudioManager.FadeOut("META_SPACE_DRONE_01");
        }

        /// <summary>
        /// Player buttons are turned off here and are restored only at the very end of the badge
        /// animation chain below.
        /// </summary>
        [DeMethodButton("ShowPower")]
        public void ShowPower()
        {
            MatchUIButtonsManager.I.TurnPlayerButtonsOff();
            FVAudioManager.Play("REFEREE_WHISTLE_LONG");
            TheMatchRunningState RS = TheMatch.I.RS;
            UI = FVManager.I().UISettings;

            TextMeshPro homePowerText = PitchManager.I.HomePowerText;
            TextMeshPro HomeScore = PitchManager.I.HomePowerScore;
            Transform homePowerBadge = PitchManager.I.HomePowerBadge;
            ParticleSystem homePowerParticles = PitchManager.I.HomePowerBadgeParticles;
            TextMeshPro awayPowerText = PitchManager.I.VisitorsPowerText;
            TextMeshPro AwayScore = PitchManager.I.VisitorsPowerScore;
            Transform awayPowerBadge = PitchManager.I.VisitorsPowerBadge;
            ParticleSystem awayPowerParticles = PitchManager.I.VisitorsPowerBadgeParticles;

            homePowerBadge.gameObject.SetActive(false);
            awayPowerBadge.gameObject.SetActive(false);

            homePowerText.text = OL.I18n.T("MATCH_POWER");
            awayPowerText.text = OL.I18n.T("MATCH_POWER");

            // The tinted inner sprite of each badge is found by the child tagged OL.TT.FifthImage.
            SpriteRenderer homeBadgeInsideR = OL.TT.FindGameObjectChildWithTag(homePowerBadge.gameObject, OL.TT.FifthImage).GetComponent<SpriteRenderer>();
            SpriteRenderer awayBadgeInsideR = OL.TT.FindGameObjectChildWithTag(awayPowerBadge.gameObject, OL.TT.FifthImage).GetComponent<SpriteRenderer>();
            
            // The calculated side's score and pale reddish tint go to the home badge when it is
            // home, and to the away badge otherwise. The opposing side gets blue.
            if (RS.IsCalcHome)
            {
                HomeScore.text = RS.CalcLocalMatchState.TotalScore().ToString();
                // The particle module value is a handle into the particle system, so assigning its
                // color changes the live system even though the handle is a local copy.
                ParticleSystem.ColorOverLifetimeModule part = homePowerParticles.colorOverLifetime;
                part.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
                homeBadgeInsideR.color = UI.PaleReddish;
                homeBadgeInsideR.DOFade(0.75f, 0.2f);


                AwayScore.text = RS.OppLocalMatchState.TotalScore().ToString();
                part = awayPowerParticles.colorOverLifetime;
                part.color = new ParticleSystem.MinMaxGradient(UI.Blueish);
                awayBadgeInsideR.color = UI.Blueish;
                awayBadgeInsideR.DOFade(0.75f, 0.2f);
            }
            else
            {
                HomeScore.text = RS.OppLocalMatchState.TotalScore().ToString();
                ParticleSystem.ColorOverLifetimeModule part = homePowerParticles.colorOverLifetime;
                part.color = new ParticleSystem.MinMaxGradient(UI.Blueish);
                homeBadgeInsideR.color = UI.Blueish;
                homeBadgeInsideR.DOFade(0.75f, 0.2f);


                AwayScore.text = RS.CalcLocalMatchState.TotalScore().ToString();
                part = awayPowerParticles.colorOverLifetime;
                part.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
                awayBadgeInsideR.color = UI.PaleReddish;
                awayBadgeInsideR.DOFade(0.75f, 0.2f);
            }

            // The badges grow from 0.1 scale on x and y, keeping z at 1.
            Vector3 small = new Vector3(0.1f, 0.1f, 1);

            homePowerBadge.localScale = small;
            homePowerBadge.gameObject.SetActive(true);
            // Sequence: home grows over FadeSlow, holds 2 seconds, then shrinks while away grows
            // at the same time. Away holds 2 seconds, shrinks and hides, and only then are the
            // match buttons restored. Both delays run on DOTween time, so they are affected by
            // DOTween.timeScale.
            homePowerBadge.DOScale(1, UI.FadeSlow).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                DOVirtual.DelayedCall(2, () =>
                {
                    homePowerBadge.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        homePowerBadge.gameObject.SetActive(false);
                    });
                    awayPowerBadge.localScale = small;
                    awayPowerBadge.gameObject.SetActive(true);
                    awayPowerBadge.DOScale(1, UI.FadeSlow).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(2, () =>
                        {
                            awayPowerBadge.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(() =>
                            {
                                awayPowerBadge.gameObject.SetActive(false);
                                MatchUIButtonsManager.I.DoRestore(TheMatch.I.RS);
                            });
                        });
                    });
                });
            });
        }
    }
}
