using System;
using System.Collections.Generic;
using System.Linq;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /****
        This class is an utility to show, when requested, how the last action result has been computed and, if available,
        which magic cards were involved in both sides
     */
    public class MatchActionDetailManager : MonoBehaviour
    {

        /// <summary>
        /// The two ids group tweens so DOTween.Kill/Complete can stop one group at a time. Closing
        /// the detail panel never stops the button's rotating loops, and the reverse holds too.
        /// </summary>
        const string BUTTON_DETAIL_TWEEN_ID = "MADM";
        const string DEFAULT_DETAIL_TWEEN_ID = "MADM_DETAIL";

        #region Button Part
        [DeHeader("BUTTON PART", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] public CanvasGroup MatchActionDetailButton;
        [DeEmptyAlert]
        [SerializeField] Image Magic1;
        [DeEmptyAlert]
        [SerializeField] Image Magic2;
        [SerializeField][DeEmptyAlert] private Image LeftFilledImageButton;
        [SerializeField][DeEmptyAlert] private Image RightFilledImageButton;
        [SerializeField][DeEmptyAlert] private CanvasGroup ResultShowButton;
        [SerializeField][DeEmptyAlert] private Image FillerFromLeftHalfButton;
        [SerializeField][DeEmptyAlert] private Image BackgroundFilledHalfButton;
        #endregion

        #region Detail Part
        [DeHeader("DETAIL PART", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] CanvasGroup MatchActionDetailPanel;
        /// <summary>this class allow user to close the detail but, under certain conditions, the close button
        /// must be shown: this is the case, below these conditions:
        /// 1. the scroll in the field cannot be application because this is the bottom or the estate of the match doesn't
        ///    allow any kind of action
        /// 2. user want to see past grid actions: this can happens by clicking on the button (from MatchAction) or by
        /// scrolling down
        /// In all other cases, clicking on the detail panel will lead to the close.
        /// In case of shortInfos, this will not be shown because I'm sure that user had already understand how the special
        /// feature has been computed. Thus the detail panel can always be closed by click anywhere
        /// These condition must be managed in an external class.</summary>
        [DeEmptyAlert]
        [SerializeField] RectTransform CloseButton;

        /// <summary>this is the button and also the associated image</summary>
        [DeEmptyAlert]
        [SerializeField] private UIButtonDefault LeftTeam;
        [DeEmptyAlert]
        /// <summary>this is the button and also the associated image</summary>
        [SerializeField] private UIButtonDefault RightTeam;

        [DeHeader("Intro", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI ReasonWhyTitle;

        [DeHeader("Common", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI ReasonWhy;

        [DeHeader("Dimension Infos", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] RectTransform Left;
        [DeEmptyAlert]
        [SerializeField] RectTransform Right;

        [DeHeader("Result Computation", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] RectTransform Result;
        [DeEmptyAlert]
        [SerializeField] Image Magic1Details;
        [DeEmptyAlert]
        [SerializeField] Image Magic2Details;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup PowerShow;
        [DeEmptyAlert]
        [SerializeField] Image LeftFilledImage;
        [DeEmptyAlert]
        [SerializeField] Image RigthFilledImage;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup WaveShow;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup FactorsImage;
        [DeEmptyAlert]
        [SerializeField] Image WaveImage;
        [DeEmptyAlert]
        [SerializeField] Image CrownImage;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup ResultShow;
        [DeEmptyAlert]
        [SerializeField] Image FillerFromLeftHalf;
        [DeEmptyAlert]
        [SerializeField] Image BackgroundFilledHalf;
        #endregion

        #region Info part
        [DeHeader("Info", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] CanvasGroup MatchActionDetailInfo;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI InfoTitle;
        [DeEmptyAlert]
        [SerializeField] RectTransform Rows;
        #endregion

        public int LatestCalcActionMaxResult = 0;
        public int LatestOppActionMaxResult = 0;
        public int LatestCalcActionResult = 0;
        public int LatestOppActionResult = 0;

        // -------------------- Singleton ----------------------------
        public static MatchActionDetailManager I;
        private bool shownIntro = true;

        Setuppable setup;

        /// <summary>
        /// This is a singleton: the first instance wins and later duplicates destroy their whole
        /// GameObject.
        /// </summary>
        void Awake() {
            if (I == null) {
                I = this;
                setup = Setuppable.NewInstance();
                return;
            }
            // if the singleton already exsists and it's not this then this is a duplicated thus not needed, so it will
            // be destroyed
            Debug.Log("MatchActionDetailManager duplicated instance");
            Destroy(gameObject);
        }

        /// <summary>this method just localizes the card effect labels</summary>
        void Update() {
            if (SimpleGameManager.NotReadyYet()) {
                return;
            }
            // At edit time each label in Rows holds a key suffix, which is replaced by its
            // translation here. The setup guard makes this run once, because a second pass would
            // build a key from already translated text.
            if (setup.NotSetuppedNorSetupping()) {
                setup.Setupping(1);
                foreach (var label in Rows.GetComponentsInChildren<TextMeshProUGUI>()) {
                    label.text = I18n.T("CARD_FEEDBACK_LABEL_" + label.text);
                }

                setup.SetupCompleted();
            }
        }

        Image calcFiller;
        Image oppFiller;

        // -------------------- Button Part ----------------------------

        /// <summary>This method is called from the TheNarratingTeamTurn at start time</summary>
        public void ShowButton(TheMatchRunningState RS) {
            // All four values at zero means no action has been computed yet, so the button stays
            // hidden.
            if (LatestCalcActionMaxResult + LatestOppActionMaxResult + LatestCalcActionResult + LatestOppActionResult == 0) {
                return;
            }
            var UI = FVManager.I().UISettings;
            // Calc is drawn on the left when it is home in the first half or away in the second
            // half (true == true or false == false).
            var isRedOnTheLeft = RS.IsCalcHome == RS.IsFirstHalf();

            SetupButton(isRedOnTheLeft);
            DOVirtual.DelayedCall(0.3f, () => {
                MatchActionDetailButton.alpha = 0f;
                MatchActionDetailButton.gameObject.SetActive(true);
                var madRT = (RectTransform)MatchActionDetailButton.transform;
                // A zero-duration scale snaps the button to 0.1 so the following 0.5 s tween grows
                // it from small to 0.5.
                madRT.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 0).OnComplete(() => {
                    madRT.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetEase(Ease.OutCirc);
                });
                // 1) the show button fades in 
                TT.FadeInCallback(MatchActionDetailButton, UI.FadeFast, () => {
                    // here computes the max
                    var max = Mathf.Max(LatestOppActionMaxResult, LatestCalcActionMaxResult);
                    // the opponent chance fills its associated half
                    oppFiller.DOFillAmount(LatestOppActionMaxResult / (max * 2f), 1f);
                    // and the calc one fills its associated half
                    calcFiller.DOFillAmount(LatestCalcActionMaxResult / (max * 2f), 1f);
                    // also I want to show the result by a delayed call
                    DOVirtual.DelayedCall(1.5f, () => {
                        // 2) the result must be shown
                        TT.FadeInCallback(ResultShowButton, UI.FadeFast, () => {
                            // and the trail must go to calc side or opponent side depends on result and which side team is on
                            float to;
                            // Equal results fall into the else branch and are drawn as the
                            // opponent's side winning. A target of 1 paints the whole bar in the
                            // left team's colour, and 0 leaves only the background colour of the
                            // right team.
                            if (LatestCalcActionResult > LatestOppActionResult) {
                                if (isRedOnTheLeft) {
                                    to = 1f; // team that is on the left goes to the left, team on right goes to right side
                                } else {
                                    to = 0f;
                                }
                            } else {
                                if (isRedOnTheLeft) {
                                    to = 0f; // in this case calc is not the winner so need team that is on the right goes 
                                } else {
                                    to = 1f; // in this case calc is not the winner so need team that is on the left goes 
                                }
                            }
                            // This tween has no id, so CloseDetailButton does not stop it.
                            FillerFromLeftHalfButton.DOFillAmount(to, 2f);
                        });
                    });
                });
            });

        }

        /// <summary>This method is called from the TheNarratingTeamTurn BEFORE the start</summary>
        private void SetupButton(bool isRedOnTheLeft) {
            // Sets colours and starting fills before the button is shown; ShowButton animates from
            // this state.
            var UI = FVManager.I().UISettings;
            Color calcColor = UI.PaleReddish;
            Color oppColor = UI.PaleBlueish;
            ResultShowButton.alpha = 0;
            LeftFilledImageButton.fillAmount = 0;
            RightFilledImageButton.fillAmount = 0;

            FillerFromLeftHalfButton.fillAmount = 0.5f; // initial configuration
            BackgroundFilledHalfButton.fillAmount = 1f; // initial configuration

            // rotating
            Magic1.rectTransform.DORotate(Magic1.transform.eulerAngles + new Vector3(0f, 0f, 100f), 6f).SetLoops(-1).SetEase(Ease.Linear).SetId(BUTTON_DETAIL_TWEEN_ID);

            // SetLoops(-1) rotates forever; only killing BUTTON_DETAIL_TWEEN_ID stops these two
            // loops.
            Magic2.rectTransform.DORotate(Magic2.transform.eulerAngles + new Vector3(0f, 0f, -100f), 10f).SetLoops(-1).SetEase(Ease.Linear).SetId(BUTTON_DETAIL_TWEEN_ID);

            if (isRedOnTheLeft) {
                // in this case the fill image is red because calc is on left
                calcFiller = LeftFilledImageButton;
                // while in this case the fill image is blue because calc is on left
                oppFiller = RightFilledImageButton;
                // This is because of on left we put team that is home in the first half
                FillerFromLeftHalfButton.color = calcColor;
                BackgroundFilledHalfButton.color = oppColor;
                // The split is proportional to the two maxima. For example, calc 3 and opp 6 give
                // 3 / 9 ≈ 0.33 of the bar in calc colour.
                FillerFromLeftHalfButton.fillAmount = LatestCalcActionMaxResult / ((float)LatestOppActionMaxResult + LatestCalcActionMaxResult);
            } else {
                // here the blue fills the empty field partially RightFilledImage
                calcFiller = RightFilledImageButton;
                // and here the red fills the empty field partially LeftFilledImage
                oppFiller = LeftFilledImageButton;
                // This is because of on left we put team that is not home in the first half
                FillerFromLeftHalfButton.color = oppColor;
                BackgroundFilledHalfButton.color = calcColor;
                FillerFromLeftHalfButton.fillAmount = LatestOppActionMaxResult / ((float)LatestOppActionMaxResult + LatestCalcActionMaxResult);
            }
            calcFiller.color = calcColor;
            oppFiller.color = oppColor;

        }

        /// <summary>This method is called from the close button</summary>
        public void CloseDetailButton() {
            var UI = FVManager.I().UISettings;
            // Stops the endless magic-card rotations before fading the button out.
            DOTween.Kill(BUTTON_DETAIL_TWEEN_ID);
            TT.FadeOut(MatchActionDetailButton, UI.FadeFast);
        }

        // -------------------- Detail Part ----------------------------

        bool showing;
        bool changing; //detects situations on which some tweeners are involved
        bool open;
        /// <summary>
        /// The showing flag blocks a second run while the sequence is in progress. It is cleared
        /// near the end of ShowResult or when Close finishes fading.
        /// </summary>
        private void Show() {
            if (showing) {
                return;
            }
            showing = true;

            var RS = TheMatch.I.RS;
            var UI = FVManager.I().UISettings;
            CloseButton.gameObject.SetActive(false);

            ReasonWhy.text = I18n.T("WHY_LATEST_RESULT");
            InfoTitle.text = I18n.T("WHY_INFO_TITLE");
            Magic1Details.gameObject.SetActive(false);
            Magic2Details.gameObject.SetActive(false);
            var calcLMS = RS.CalcLocalMatchState;
            var oppLMS = RS.OppLocalMatchState;

            this.SetupPanels(RS);

            // creates the animated flow to reason infos
            int atBadge = 0;
            // Rows are located by tag, and ShowRows indexes 0 to 7 in each list. Each side panel
            // therefore needs at least eight tagged rows, in the order ShowRows uses.
            List<GameObject> statrowL = TT.FindGameObjectsChildrenWithTag(Left.gameObject, TT.FirstImage);
            List<GameObject> statrowR = TT.FindGameObjectsChildrenWithTag(Right.gameObject, TT.FirstImage);

            TT.FadeInCallback(MatchActionDetailPanel, UI.FadeFast, () => {
                // Every step of the chain re-checks open, so a close in the middle stops the
                // remaining steps from starting.
                if (!this.open) {
                    return;
                }
                // The 2-second pause only applies when shownIntro is false.
                DOVirtual.DelayedCall(shownIntro ? 0: 2f, () => {
                    shownIntro = true;
                    if (!this.open) {
                        return;
                    }
                    this.ShowRows(statrowL, atBadge, calcLMS, oppLMS, statrowR);
                    if (!this.open) {
                        return;
                    }
                    // The factors image fades in, stays for 3 seconds, then fades out. It overlaps
                    // the result phase, which starts 2 seconds after the rows.
                    FactorsImage.alpha = 0f;
                    FactorsImage.gameObject.SetActive(true);
                    FactorsImage.DOFade(1f, UI.FadeFast).OnComplete(() => {
                        DOVirtual.DelayedCall(3, () => {
                            FactorsImage.DOFade(0f, UI.FadeFast).SetId(DEFAULT_DETAIL_TWEEN_ID);
                        }).SetId(DEFAULT_DETAIL_TWEEN_ID);
                    }).SetId(DEFAULT_DETAIL_TWEEN_ID);

                    // creates the animated flow to reason infos
                    DOVirtual.DelayedCall(2, () => {
                        if (!this.open) {
                            return;
                        }
                        ShowResult();
                    }).SetId(DEFAULT_DETAIL_TWEEN_ID);
                }).SetId(DEFAULT_DETAIL_TWEEN_ID);
            }, DEFAULT_DETAIL_TWEEN_ID);
        }

        /// <summary>
        /// Called on every open, so listeners are removed before being added; otherwise each open
        /// would stack another handler. Logo and click target follow the same left/right rule as
        /// isRedOnTheLeft.
        /// </summary>
        private void SetupPanels(TheMatchRunningState RS) {
            WaveShow.alpha = 0f;
            PowerShow.alpha = 0f;
            ResultShow.alpha = 0f;
            MatchActionDetailPanel.alpha = 0f;
            MatchActionDetailPanel.gameObject.SetActive(true);
            MatchActionDetailInfo.alpha = 0f;
            MatchActionDetailInfo.gameObject.SetActive(false);
            if (RS.IsCalcHome == RS.IsFirstHalf()) {
                LeftTeam.onClick.RemoveAllListeners();
                LeftTeam.onClick.AddListener(() => {
                    TeamInfoManager.I.OpenCalcInfo();
                });
                var leftTeamImageGO = TT.FindGameObjectChildWithTag(LeftTeam.gameObject, TT.FirstImage);
                Image leftTeamImage = leftTeamImageGO.GetComponent<Image>();
                leftTeamImage.overrideSprite = ClubInstance.Calc.GetConfig().Logo;
                RightTeam.onClick.RemoveAllListeners();
                RightTeam.onClick.AddListener(() => {
                    TeamInfoManager.I.OpenOppInfo();
                });
                var rightTeamImageGO = TT.FindGameObjectChildWithTag(RightTeam.gameObject, TT.FirstImage);
                Image rightTeamImage = rightTeamImageGO.GetComponent<Image>();
                rightTeamImage.overrideSprite = RS.OppConfig.Logo;
            } else {
                LeftTeam.onClick.RemoveAllListeners();
                LeftTeam.onClick.AddListener(() => {
                    TeamInfoManager.I.OpenOppInfo();
                });
                var leftTeamImageGO = TT.FindGameObjectChildWithTag(LeftTeam.gameObject, TT.FirstImage);
                Image leftTeamImage = leftTeamImageGO.GetComponent<Image>();
                leftTeamImage.overrideSprite = RS.OppConfig.Logo;
                RightTeam.onClick.RemoveAllListeners();
                RightTeam.onClick.AddListener(() => {
                    TeamInfoManager.I.OpenCalcInfo();
                });
                var rightTeamImageGO = TT.FindGameObjectChildWithTag(RightTeam.gameObject, TT.FirstImage);
                Image rightTeamImage = rightTeamImageGO.GetComponent<Image>();
                rightTeamImage.overrideSprite = ClubInstance.Calc.GetConfig().Logo;
            }
        }

        /// <summary>
        /// The stat order here must match the row order in the Left and Right layouts: eight rows
        /// each. The ShowRow overload is picked by each value's type. Int values are scaled to the
        /// larger of the two, FinNum values to a fixed 3.
        /// </summary>
        private void ShowRows(List<GameObject> statrowL, int atBadge, TeamMatchState calcLMS, TeamMatchState oppLMS, List<GameObject> statrowR) {
            ShowRow(statrowL[atBadge], calcLMS.DominanceBonus, oppLMS.DominanceBonus, "DominanceBonusIfSucceeds");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.PassingSkill, oppLMS.PassingSkill, "PassingSkillDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], (int)calcLMS.AthleticCondition, (int)oppLMS.AthleticCondition, "AthleticConditionDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.Karma, oppLMS.Karma, "KarmaLevelDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.Chaos, oppLMS.Chaos, "ChaosLevelDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.TechnicalSkill, oppLMS.TechnicalSkill, "TechnicalSkillDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.TacticalSkill, oppLMS.TacticalSkill, "TacticalSkillDelta");
            atBadge++;
            ShowRow(statrowL[atBadge], calcLMS.Stamina, oppLMS.Stamina, "StaminaDelta");
            atBadge++;

            // on right 

            atBadge = 0;
            ShowRow(statrowR[atBadge], calcLMS.Aerial, oppLMS.Aerial, "AerialDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.Attack, oppLMS.Attack, "AttackDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.Midfield, oppLMS.Midfield, "MidfieldDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.Defense, oppLMS.Defense, "DefenseDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.Goalkeeping, oppLMS.Goalkeeping, "GoalkeepingDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.FreeKickPenalty, oppLMS.FreeKickPenalty, "FreeKickPenaltyDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.TeamHarmony, oppLMS.TeamHarmony, "TeamHarmonyDelta");
            atBadge++;
            ShowRow(statrowR[atBadge], calcLMS.Robustness, oppLMS.Robustness, "RobustnessLikelihoodDelta");
            atBadge++;
        }

        /// <summary>
        /// Phases run in order: wave fill, power bars, dice result, crown. Each waits for the
        /// previous fade or delay and stops if the panel is closed.
        /// </summary>
        private void ShowResult() {
            if (!open) {
                return;
            }
            var RS = TheMatch.I.RS;
            var UI = FVManager.I().UISettings;
            var isRedOnTheLeft = RS.IsCalcHome == RS.IsFirstHalf();
            LeftFilledImage.fillAmount = 0;
            RigthFilledImage.fillAmount = 0;
            FillerFromLeftHalf.fillAmount = 0.5f; // initial configuration
            BackgroundFilledHalf.fillAmount = 1f; // initial configuration

            Color calcColor = UI.PaleReddish;
            Color oppColor = UI.PaleBlueish;

            Image calcFiller;
            Image oppFiller;
            if (isRedOnTheLeft) {
                // in this case the fill image is red because calc is on left
                calcFiller = LeftFilledImage;
                // while in this case the fill image is blue because calc is on left
                oppFiller = RigthFilledImage;
                // This is because of on left we put team that is home in the first half
                FillerFromLeftHalf.color = calcColor;
                BackgroundFilledHalf.color = oppColor;
                // Same proportional split as the button, for example calc 3 and opp 6 give 0.33.
                FillerFromLeftHalf.fillAmount = LatestCalcActionMaxResult / ((float)LatestOppActionMaxResult + LatestCalcActionMaxResult);
            } else {
                // here the blue fills the empty field partially RightFilledImage
                calcFiller = RigthFilledImage;
                // and here the red fills the empty field partially LeftFilledImage
                oppFiller = LeftFilledImage;
                // This is because of on left we put team that is not home in the first half
                FillerFromLeftHalf.color = oppColor;
                BackgroundFilledHalf.color = calcColor;
                FillerFromLeftHalf.fillAmount = LatestOppActionMaxResult / ((float)LatestOppActionMaxResult + LatestCalcActionMaxResult);
            }
            calcFiller.color = calcColor;
            oppFiller.color = oppColor;

            FadeReasonWhyTo("WHY_COMBINE_CURRENT_CONDITIONS", null, DEFAULT_DETAIL_TWEEN_ID); // add a phrase to explain power

            // shows the magic cards
            Magic1Details.gameObject.SetActive(true);
            Magic2Details.gameObject.SetActive(true);

            // rotating
            Magic1Details.rectTransform.DORotate(Magic1Details.transform.eulerAngles + new Vector3(0f, 0f, 100f), 6f).SetLoops(-1).SetEase(Ease.Linear).SetId(DEFAULT_DETAIL_TWEEN_ID);
            Magic2Details.rectTransform.DORotate(Magic2Details.transform.eulerAngles + new Vector3(0f, 0f, -100f), 10f).SetLoops(-1).SetEase(Ease.Linear).SetId(DEFAULT_DETAIL_TWEEN_ID);

            WaveImage.fillAmount = 0;
            TT.FadeInCallback(WaveShow, UI.FadeFast, () => {
                if (!this.open) {
                    return;
                }
                WaveImage.DOFillAmount(1f, 2f).SetId(DEFAULT_DETAIL_TWEEN_ID)
                .OnComplete(() => {
                    if (!this.open) {
                        return;
                    }
                    DOVirtual.DelayedCall(1f, () => {    // waits a little
                        if (!this.open) {
                            return;
                        }
                        FadeReasonWhyTo("WHY_COMBINED_CURRENT_CONDITIONS", null, DEFAULT_DETAIL_TWEEN_ID);
                        TT.FadeInCallback(PowerShow, UI.FadeFast, () => {
                            if (!this.open) {
                                return;
                            }
                            WaveImage.fillAmount = 0; // resets the fill amount for the wave
                            var max = Mathf.Max(LatestOppActionMaxResult, LatestCalcActionMaxResult);
                            // Each filler covers at most half the bar, and the larger maximum
                            // fills its half completely. For example, opp 6 and calc 3 give max 6,
                            // opp 0.5, calc 0.25.
                            oppFiller.DOFillAmount(LatestOppActionMaxResult / (max * 2f), 1f).SetId(DEFAULT_DETAIL_TWEEN_ID);
                            calcFiller.DOFillAmount(LatestCalcActionMaxResult / (max * 2f), 1f).SetId(DEFAULT_DETAIL_TWEEN_ID);
                            DOVirtual.DelayedCall(3f, () => {
                                if (!this.open) {
                                    return;
                                }
                                FadeReasonWhyTo("WHY_DICES", null, DEFAULT_DETAIL_TWEEN_ID);
                                TT.FadeInCallback(ResultShow, UI.FadeFast, () => {
                                    // A zero-duration fade hides the crown at once before the
                                    // result animation.
                                    CrownImage.DOFade(0, 0);
                                    float fillingTo;
                                    if (LatestCalcActionResult > LatestOppActionResult) {
                                        if (isRedOnTheLeft) {
                                            fillingTo = 1f; // team that is on the left goes to the left, team on right goes to right side
                                        } else {
                                            fillingTo = 0f;
                                        }
                                    } else {
                                        if (isRedOnTheLeft) {
                                            fillingTo = 0f; // in this case calc is not the winner so need team that is on the right goes 
                                        } else {
                                            fillingTo = 1f; // in this case calc is not the winner so need team that is on the left goes 
                                        }
                                    }
                                    // Yoyo with two loops runs to the winning side and back to the
                                    // proportional split. The later fill to the same target then
                                    // leaves it on the winner.
                                    FillerFromLeftHalf.DOFillAmount(fillingTo, 1.5f).SetLoops(2,LoopType.Yoyo).SetId(DEFAULT_DETAIL_TWEEN_ID).OnComplete(() => {
                                        if (!this.open) {
                                            return;
                                        }
                                        FadeReasonWhyTo("WHY_FINAL_RESULT", null, DEFAULT_DETAIL_TWEEN_ID);
                                        CrownImage.transform.SetLocalScale(1);
                                        CrownImage.gameObject.SetActive(true);
                                        DOVirtual.DelayedCall(
                                            1,() => {
                                                if (!this.open) {
                                                    return;
                                                }
                                                // Second run to the same target, which this time
                                                // stays there; the crown then grows and fades in and
                                                // out.
                                                FillerFromLeftHalf.DOFillAmount(fillingTo, 1.5f).SetId(DEFAULT_DETAIL_TWEEN_ID).OnComplete(() => {
                                                    DOTweenModuleUI.DOFade(CrownImage, 1f, UI.FadeMedium).SetId(DEFAULT_DETAIL_TWEEN_ID);
                                                    CrownImage.transform.DOScale(1.8f, UI.FadeSlow).SetId(DEFAULT_DETAIL_TWEEN_ID);
                                                    DOVirtual.DelayedCall(
                                                        UI.FadeSlow,(() => {
                                                            DOTweenModuleUI.DOFade(CrownImage, 0, UI.FadeMedium).SetId(DEFAULT_DETAIL_TWEEN_ID);
                                                        })
                                                    ).SetId(DEFAULT_DETAIL_TWEEN_ID);
                                                }).SetId(DEFAULT_DETAIL_TWEEN_ID);
                                            }
                                        );
                                        // Cleared here rather than after the crown animation, so
                                        // Show can start again while the crown tweens are still
                                        // running.
                                        this.showing = false;
                                    });
                                }, DEFAULT_DETAIL_TWEEN_ID);

                            }).SetId(DEFAULT_DETAIL_TWEEN_ID);
                        }, DEFAULT_DETAIL_TWEEN_ID);
                    }).SetId(DEFAULT_DETAIL_TWEEN_ID);
                }).SetId(DEFAULT_DETAIL_TWEEN_ID);
            }, DEFAULT_DETAIL_TWEEN_ID);
        }

        // just a private useful method to mark the phases of the animation
        private void FadeReasonWhyTo(string to, Action callback = null, string tweenId = null) {
            if (!open) {
                return;
            }
            if (TT.IsNullOrWhitespace(tweenId)) {
                tweenId = TT.DEFAULT_TWEEN_ID;
            }
            if (callback != null) {
                callback();
            }
        }

        private void ShowRow(GameObject row, int calcValue, int oppValue, string propName) {
            // Int values scale to the larger of the two. For example, calc 4 and opp 2 give fills
            // of 1.0 and 0.5.
            ShowRow(row, calcValue, oppValue, Mathf.Max(calcValue, oppValue), propName);
        }
        private void ShowRow(GameObject row, TT.FinNum calcValue, TT.FinNum oppValue, string propName) {
            // FinNum values scale to a fixed maximum of 3, so a value of 2 fills about 0.67.
            ShowRow(row, (int)calcValue, (int)oppValue, 3f, propName);
        }
        /// <summary>
        /// Children are found by tag, not by sibling index, so reordering the row's children does
        /// not break the lookup.
        /// </summary>
        private void ShowRow(GameObject row, float calcPerc, float oppPerc, float max, string propName) {
            // 1st child must be a sprite
            var img = TT.FindGameObjectChildWithTag(row, TT.SecondImage).GetComponent<Image>();
            var sprite = FVManager.I().CardImages.GetSpriteForEffectSymbol(propName);
            img.overrideSprite = sprite;

            // 2nd child must be the blue fill
            var blueFill = TT.FindGameObjectChildWithTag(row, TT.ThirdImage).GetComponent<Image>();
            blueFill.fillAmount = 0f;

            // 3rd child must be the red fill
            var redFill = TT.FindGameObjectChildWithTag(row, TT.FourthImage).GetComponent<Image>();
            redFill.fillAmount = 0f;

            // These fills have no tween id, so Close does not stop them and they run to the end.
            DOVirtual.DelayedCall(0.7f, () => { // waits to go into the next block
                blueFill.DOFillAmount(oppPerc / max, 0.5f);
                redFill.DOFillAmount(calcPerc / max, 0.5f);
            });
        }

		/****
		This method is called from the OLEventButtonLike event sent when user want to see the reason why the latest
		result has been the one can be read in the scoreboard text label
		*/
		public void OpenOrClose() {
            VoidTapCollector.RestoreScale();
			// When there is no computed action, the panel opens with only the title and closes
			// itself after 2 seconds. changing stays true until that close finishes, so taps in
			// between are ignored.
			if (LatestCalcActionMaxResult + LatestOppActionMaxResult + LatestCalcActionResult + LatestOppActionResult == 0) {
                changing = true;
                open = true;
                ReasonWhyTitle.text = I18n.T("WHY_LATEST_RESULT");
                this.SetupPanels(TheMatch.I.RS);
                MatchActionDetailPanel.alpha = 1f;
                MatchActionDetailPanel.gameObject.SetActive(true);
                DOVirtual.DelayedCall(2f, () => {
                    Close();
                }).SetId(DEFAULT_DETAIL_TWEEN_ID);
				return;
			}
			if (changing) {
				return;
			}
			// Only closing keeps changing set until its fade ends; opening clears it at once, so a
			// tap during the show sequence closes it.
			changing = true;
			if (open) {
				Close();
			} else {
				open = true;
				changing = false;
                Show();
            }
		}

		/// <summary>if needed close the detail panel in a smooth way (changing is a switch used to prevent unconscious multiple
		/// pressing fast behavioural</summary>
		public void Close() {
            // Complete before Kill pushes every pending detail tween to its end state, so the
            // panel is not left half animated. It runs before the open check, so tweens are
            // stopped even when the panel is already closed.
            DOTween.Complete(DEFAULT_DETAIL_TWEEN_ID);
            DOTween.Kill(DEFAULT_DETAIL_TWEEN_ID);
            if (!open) {
                return;
            }
            var UI = FVManager.I().UISettings;
            // The flags are reset only after the fade finishes, so taps during the fade-out are
            // still rejected by changing.
            TT.FadeOut(MatchActionDetailPanel, UI.FadeFast, () => {
                showing = false;
                open = false;
                changing = false;
            });
        }

        /** method for the Info local state*/
        bool changingInfo; //detects situations on which some tweeners are involved
        bool openInfo;
        /// <summary>
        /// Closing locks changingInfo until the fade-out ends. Opening unlocks it immediately, so a
        /// tap during the fade-in can start closing again.
        /// </summary>
        public void OpenOrCloseInfo() {
            if (changingInfo) {
                return;
            }
            changingInfo = true;
            var UI = FVManager.I().UISettings;
            if (openInfo) {
                TT.FadeOut(MatchActionDetailInfo, UI.FadeFast, () => {
                    openInfo = false;
                    changingInfo = false;
                });
            } else {
                openInfo = true;
                changingInfo = false;
                TT.FadeInCallback(MatchActionDetailInfo, UI.FadeFast, () => {
                    changingInfo = false;
                });
            }
        }

    }

}
