/*
 * Drives the match screen's HUD: the intro info panel, panel cross-fades, the top score and clock,
 * both teams' strain and power readouts, possession badges with card icons, and the coach-card
 * row. Setup has to run first. It caches the UI settings that UpdateTopInfo reads and wires both
 * clubs' pressure, focus and surprise widgets to this screen's elements. It also seeds the "0%"
 * and "0" texts that FlashFeedback later parses as starting values. AtCoachCards is an index that
 * the coach-card methods read but never change.
 */
using System;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static FootballDrama.FVAudioManager;
using static UnityEngine.Mathf;
using static OL.I18n;
using static FootballDrama.TheMatchRunningState;

namespace FootballDrama
{
    // ============================================================   M A T C H   U I   M G R
    // Manages UI elements to reflect match status.
    // ============================================================   M A T C H   U I   M G R
    public class MatchUIManager : MatchUIConfig
    {
        [DeHeader("Config", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        public TheMatchConfig Config;

        [DeEmptyAlert]
        public Image MatchUIBorder;
        [DeEmptyAlert]
        public Image ReminderUIBorder;
        [DeEmptyAlert]
        public Image SettingsUIBorder;
        [DeEmptyAlert]
        public CanvasGroup MatchUICover;

        [DeEmptyAlert]
        public CanvasGroup EmulatorSpotLight;
        [DeEmptyAlert]
        public CanvasGroup PitchShotHighlight;

        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public int        AtCoachCards;
        public  bool       EndTyping;
        /// <summary>
        /// Starting strain background colours, captured in Setup and restored by FlashFeedback when
        /// strain is not negative.
        /// </summary>
        Color             FlashOriginalColorCalc;
        Color             FlashOriginalColorOpponent;
        public float MainCommenterPosY;
        public float ColourCommenterPosY;
        public float CommentersInfoTipY;

        public MatchEvent matchEventNowInUI;
        /// <summary>
        /// Assigned only in Setup; UpdateTopInfo reads it, so Setup must be called before any
        /// minute update.
        /// </summary>
        GlobalUISettings  UI;

        public static MatchUIManager I;

        void Awake()
        {
            // The first instance becomes I; a later one destroys its GameObject.
            if (I == null)
            {
                I = this;
            }
            else
            {
                Debug.Log("MatchUIManager DUPLICATED!");
                Destroy(gameObject);
            }

            // Width over height; for example, 1080×1920 gives 0.5625, which is then compared with
            // OuterCanvasesManager.HD_UPPER.
            var isStrictlyHd = Screen.width / (float)Screen.height <= OuterCanvasesManager.HD_UPPER;
            if (Screen.orientation == ScreenOrientation.Portrait && isStrictlyHd)
            {
                MatchUIBorder.gameObject.SetActive(false);
                ReminderUIBorder.gameObject.SetActive(false);
                SettingsUIBorder.gameObject.SetActive(false);
                // DOFade with duration 0 sets the settings border's alpha to 0 immediately.
                SettingsUIBorder.DOFade(0, 0);
            }
        }

        #region SET


        public void Setup(ClubInstance.ClubName calcId, ClubInstance.ClubName opponentId)
        {
            UI = FVManager.I().UISettings;

            MatchUIButtonsManager.I.Setup();

            // Set UITK stuff (animators and tweeners)
            var calcInstanceConfig = FVManager.I().InstancesConfig.Get(calcId);
            // Each club's three widgets get a T(...) title plus the feedback and level elements
            // for its side; Calcester and the opponent use separate element sets.
            calcInstanceConfig.Pressure.Setup(T("MATCH_PRESSURE"), PressureFeedbackCalc, PressureLevelCalc);
            calcInstanceConfig.Focus.Setup(T("MATCH_FOCUS"), FocusFeedbackCalc, FocusLevelCalc);
            calcInstanceConfig.Surprise.Setup(T("MATCH_SURPRISE"), SurpriseFeedbackCalc, SurpriseLevelCalc);

            var opponentInstanceConfig = FVManager.I().InstancesConfig.Get(opponentId);
            opponentInstanceConfig.Pressure.Setup(T("MATCH_PRESSURE"), PressureFeedbackOpponent, PressureLevelOpponent);
            opponentInstanceConfig.Focus.Setup(T("MATCH_FOCUS"), FocusFeedbackOpponent, FocusLevelOpponent);
            opponentInstanceConfig.Surprise.Setup(T("MATCH_SURPRISE"), SurpriseFeedbackOpponent, SurpriseLevelOpponent);
            
            FlashFeedbackPowerLabelOpponent.text = T("MATCH_POWER");
            FlashFeedbackStrainLabelOpponent.text = T("MATCH_STRAIN");
            
            FlashFeedbackPowerLabelCalc.text = T("MATCH_POWER");
            FlashFeedbackStrainLabelCalc.text = T("MATCH_STRAIN");

            // And other details that need not to be tweened
            CalcCards[AtCoachCards].color = Color.white;
            // Captured before any FlashFeedback call can tint the backgrounds, so the later reset
            // returns to these colours.
            FlashOriginalColorCalc = FlashFeedbackStrainBackgroundCalc.color;
            FlashOriginalColorOpponent = FlashFeedbackStrainBackgroundOpponent.color;

            // These formats matter: FlashFeedback strips the last character of the strain text and
            // parses the rest, and parses the trimmed power text, to find where its roll-up
            // starts.
            FlashFeedbackStrainOpponent.text = "0%";
            FlashFeedbackStrainCalc.text = "0%";
            FlashFeedbackPowerOpponent.text = "0";
            FlashFeedbackPowerCalc.text = "0";
            // The score starts at 0-0 with the home code first, the same layout UpdateTopInfo
            // rebuilds each minute.
            TopScore.text = TheMatch.I.RS.CurrentMatch.Home().Code + " <color=\"white\">0-0</color> " +
                            TheMatch.I.RS.CurrentMatch.Visitors().Code;

        }

        public void PanelTransitionIn()
        {
            // Sets the panel fully opaque, then hands it to TT.FadeOut for FadeMedium seconds.
            OpenClosePanel.alpha = 1.0f;
            TT.FadeOut(OpenClosePanel, FVManager.I().UISettings.FadeMedium);
        }

        public void PanelTransitionOut()
        {
            // Sets the panel fully transparent, then hands it to TT.FadeIn for FadeMedium seconds.
            OpenClosePanel.alpha = 0.0f;
            TT.FadeIn(OpenClosePanel, FVManager.I().UISettings.FadeMedium);
        }

        public void PanelTransitionInOut()
        {
            // PanelTransitionIn is scheduled to start once FadeMedium seconds have elapsed, the
            // same duration given to PanelTransitionOut.
            PanelTransitionOut();
            DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () =>PanelTransitionIn());
        }

        public void PanelTransitionReset()
        {
            OpenClosePanel.alpha = 0;
        }

        #endregion

        #region INFO

        public void ShowInfo()
        {
            var GM = FVManager.I();
            var UI = GM.UISettings;
            var RS = TheMatch.I.RS;

            FVAudioManager.FadeIn("DRUMMING");

            PanelTransitionIn();

            CoverIntro.gameObject.SetActive(true);
            // The cover appears first and its fade-in callback hides the info panel. Then 2.5 s
            // later the cover fades out and its callback shows the panel, so the panel comes up
            // only after the intro cover.
            CoverIntro.FadeInCallback(FVManager.I().UISettings.FadeFast, () =>
            {
                MatchInfoPanel.gameObject.SetActive(false);
                MatchInfoPanel.alpha = 1f;
            });
            DOVirtual.DelayedCall(2.5f,()=>CoverIntro.FadeOut(FVManager.I().UISettings.FadeFast, ()=>
            {
                CoverIntro.gameObject.SetActive(false);
                MatchInfoPanel.gameObject.SetActive(true);
                MatchInfoPanel.alpha = 1f;
            }));

            // Text and OK button are reset before the reveal; the OK button fades to 1 over 0.7 s
            // only when CallbackOnTypeEnded fires.
            InfoText.text = "";
            InfoOK.alpha = 0.0f;

            InfoTitle.text = T("MATCH_INTRO_TITLE");
            // In a single match, AtWeek and CoverCoachState are not written and keep whatever they
            // already held.
            if (FVManager.I().SingleMatch)
            {
                InfoTitleWeek.text = T("MATCH_SINGLEMATCH_SUBTITLE");
                CoverTitleWeek.text = T("WEEK");
            }
            else
            {
                InfoTitleWeek.text = T("MATCH_INTRO_SUBTITLE_%%", GM.AtChampionshipWeek.ToString());
                CoverTitleWeek.text = T("WEEK");
                AtWeek.text = GM.AtChampionshipWeek.ToString();
                CoverCoachState.text = FVManager.I().Rocco.DescribeCurrentTrait();
            }
            InfoOKText.text = T("MATCH_INTRO_START");

            IntroVisitors.overrideSprite = RS.CurrentMatch.Visitors().GetConfig().Logo;
            IntroHome.overrideSprite = RS.CurrentMatch.Home().GetConfig().Logo;

            // Calchester's pin is PaleReddish and the other club's Blueish, whichever side is
            // home.
            if (RS.CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
            {
                IntroHomePin.color = UI.PaleReddish;
                IntroVisitorsPin.color = UI.Blueish;
            }
            else
            {
                IntroHomePin.color = UI.Blueish;
                IntroVisitorsPin.color = UI.PaleReddish;
            }

            TT.RevealCharacters(new TT.RevealCharactersConfig(InfoText, RS.DescribeMatch(), UI.TextCharWriteSpeedFast, 0)
            {
                CallbackOnTypeEnded = () => { InfoOK.DOFade(1f, 0.7f); }
            }, 0);
        }

        /// <summary>
        /// Make the small panel around the teams disappear.
        /// </summary>
        public void CloseInfo()
        {
            TT.MakeButtonSafeForOneSec();

            PanelTransitionOut();

            // InfoMatch.End runs only after the info panel has faded out, and then the transition
            // panel's alpha goes back to 0.
            MatchInfoPanel.FadeOut(FVManager.I().UISettings.FadeFast, () =>
            {
                TheMatch.I.InfoMatch.End();
                PanelTransitionReset();
            });
        }

        public void EndType()
        {
            EndTyping = true;
        }


        /// <summary>
        /// Min to min update splash info about calcester and opponent.
        /// </summary>
        public void UpdateTopInfo(MatchEvent me, TheMatchRunningState RS)
        {
            // Scores come from the event rather than CurrentMatch, so the score shown matches the
            // event's minute.
            TopScore.text = RS.CurrentMatch.Home().Code + " <color=\"white\">" + me.HomeScore + "-" +
                            me.VisitorsScore + "</color> " +
                            RS.CurrentMatch.Visitors().Code;

            // The clock fades out, is rewritten in the completion callback, and then fades back in
            // over 0.3 s.
            TopTime.DOFade(0, UI.FadeFast).OnComplete(() =>
            {
                string minuteAsString;
                int mePlayMinute = me.HappenedAtMinute;
                minuteAsString = mePlayMinute.ToString();
                
                if (!RS.IsFirstHalf())
                {
                    // The warning shows whenever RS reports it is not the first half, and hides
                    // otherwise.
                    SecondHalfWarning.text = T("SECOND_HALF_WARNING");
                    SecondHalfWarning.gameObject.SetActive(true);
                }
                else
                {
                    SecondHalfWarning.gameObject.SetActive(false);
                }

                const int MinuteOfRecover = 45;
                // Minutes past 45 are shown as 45 plus the excess; for example, minute 47 becomes
                // "45+2" and then "45+2:00".
                if (mePlayMinute > MinuteOfRecover)
                {
                    minuteAsString = MinuteOfRecover + "+" + (mePlayMinute - MinuteOfRecover);
                }

                TopTime.text = minuteAsString + ":00";
                TopTime.DOFade(1, 0.3f);
            });
        }


        /// <summary>
        /// Flash local visual feedback that opponent strategy is getting in effect.
        /// </summary>
        /// <param name="isCalc">If true, this is about Calcio Football Drama strategy.</param>
        public void FlashFeedback(bool isCalc,
            float pressureBonusMalusForThisMatch,
            int lastPowerComputed)
        {
            // Strain
            string strainComputed = "";

            // Strain counts as negative only below -0.5. For example, -0.73 is negative and shows
            // 73%, while -0.3 shows 30% with the normal colour, since Abs drops the sign.
            bool strainIsNegative = pressureBonusMalusForThisMatch < -0.5f;
            // Truncation, not rounding: 0.239 becomes 23.
            int strainPercentageComputed = (int)Math.Truncate((Mathf.Abs(pressureBonusMalusForThisMatch) * 100));
            strainComputed += strainPercentageComputed.ToString("0") + "%";

            // Power
            string powerComputed = lastPowerComputed + "";

            if (isCalc)
            {
                int tStrainCalc = 0;
                // The start value is the number currently shown: "23%" loses its last character
                // and parses to 23, so the roll runs from what the player sees to the new value.
                if (!string.IsNullOrEmpty(FlashFeedbackStrainCalc.text))
                {
                    tStrainCalc = int.Parse(FlashFeedbackStrainCalc.text
                        .Substring(0, FlashFeedbackStrainCalc.text.Length - 1));
                }

                // Rolls only when the value changed; its callback then writes the final strain
                // text with "%".
                if (tStrainCalc != strainPercentageComputed)
                {
                    TT.RollToScore(new TT.RollToScoreConfig
                    {
                        textComponent = FlashFeedbackStrainCalc, start = tStrainCalc, end = strainPercentageComputed,
                        step = 1,
                        callback = () => FlashFeedbackStrainCalc.text = strainComputed, numberpostfix = "%",
                        feedback = FVManager.I().Audios.GetAudioByName("TICK").clip
                    });
                }

                int tPowerCalc = 0;
                // Power is parsed from the trimmed text and rolled the same way, without a
                // final-text callback.
                if (!string.IsNullOrEmpty(FlashFeedbackPowerCalc.text.Trim()))
                {
                    tPowerCalc = int.Parse(FlashFeedbackPowerCalc.text.Trim());
                }

                if (tPowerCalc != lastPowerComputed)
                {
                    TT.RollToScore(new TT.RollToScoreConfig
                    {
                        textComponent = FlashFeedbackPowerCalc, start = tPowerCalc, end = lastPowerComputed, step = 1,
                        feedback = FVManager.I().Audios.GetAudioByName("TICK").clip
                    });
                }
                    
                if (strainIsNegative)
                {
                    // A Yoyo with an odd loop count (9 here, 5 for the opponent) ends on the
                    // forward leg, leaving the background red.
                    FlashFeedbackStrainBackgroundCalc.DOColor(Color.red, 0.3f).SetLoops(9, LoopType.Yoyo);
                }
                else
                {
                    // Non-negative strain restores the colour captured in Setup and fades the glow
                    // to 0.
                    FlashFeedbackStrainBackgroundCalc.color = FlashOriginalColorCalc;   
                    FlashFeedbackStrainBackgroundCalcGlow.DOFade(0, 0.3f);
                }
            }
            else
            {
                // The opponent's values are written directly, without the roll-up.
                FlashFeedbackStrainOpponent.text = strainComputed;
                FlashFeedbackPowerOpponent.text = powerComputed;

                if (strainIsNegative)
                {
                    FlashFeedbackStrainBackgroundOpponent.DOColor(Color.red, 0.3f).SetLoops(5, LoopType.Yoyo);
                }
                else
                {
                    FlashFeedbackStrainBackgroundOpponent.color = FlashOriginalColorOpponent; 
                }
            }
        }

        /// <summary>
        /// Give a summary of current matchstate
        /// </summary>
        /// <returns></returns>
        public string BasicMatchData()
        {
            TheMatchRunningState RS = TheMatch.I.RS;

            // For example, minute 63 with home ABC on 1 and visitors XYZ on 2 gives "63' ABC 1 -
            // XYZ 2".
            string basicMatchData =
                RS.PlayMinute() + "' " +
                RS.CurrentMatch.Home().Code + " " + RS.CurrentMatch.HomeScore + " - " +
                RS.CurrentMatch.Visitors().Code + " " + RS.CurrentMatch.VisitorsScore;

            // Besides returning the string, this also sets the opponent badge sprite.
            OpponentBadge.overrideSprite = RS.OppConfig.Logo;

            return basicMatchData;
        }

        /// <summary>
        /// Who has possession of the ball?
        /// </summary>
        /// <param name="RS"></param>
        public void UpdateTeamDescriptions(TheMatchRunningState RS)
        {
            // Compared before the toggling below, so the particle burst plays only when possession
            // actually switches sides.
            bool changed = RS.CalcHasPossession != CalcBadgeHasControl.gameObject.activeSelf;

            if (RS.CalcHasPossession)
            {
                OpponentBadgeHasControl.gameObject.SetActive(false);
                CalcBadgeHasControl.gameObject.SetActive(true);
                if (changed)
                {
                    CalcBadgeHasControl.GetComponentInChildren<ParticleSystem>().Play();
                }
            }
            else
            {
                OpponentBadgeHasControl.gameObject.SetActive(true);
                CalcBadgeHasControl.gameObject.SetActive(false);
                if (changed)
                {
                    OpponentBadgeHasControl.GetComponentInChildren<ParticleSystem>().Play();   
                }
            }

            OpponentBadgeHasControl.gameObject.SetActive(RS.CalcHasPossession == false);
            CalcBadgeHasControl.gameObject.SetActive(RS.CalcHasPossession);

            // Team labels are rebuilt from the display name on every call, so icons do not pile up
            // across calls.
            ShowYellowRed(RS.Opposition.DisplayName, RS.OppLocalMatchState, OpponentTeam);
            ShowYellowRed(RS.Calc.DisplayName, RS.CalcLocalMatchState, CalcTeam);
        }

        /// <summary>
        /// Display red or yellow cards that a team has received
        /// in THIS LOCAL match only.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="teamMatchState"></param>
        /// <param name="team"></param>
        private void ShowYellowRed(string displayName, TeamMatchState teamMatchState, TextMeshProUGUI team)
        {
            // yellow or red cards
            team.text = displayName;
            bool yellow = false;

            // Appends one sprite icon per card, tinted yellow for YellowCarded and then red for
            // RedCarded; for example, 2 yellows and 1 red put three icons after the name.
            if (teamMatchState.YellowCarded >= 0)
            {
                // Using our own sprite assets
                yellow = true;
                for (int yc = 0; yc < teamMatchState.YellowCarded; yc++)
                {
                    team.text += "<sprite index=\"0\" color=#FFDD00FF>";
                }
            }

            if (teamMatchState.RedCarded >= 0)
            {
                // Using our own sprite assets
                if (!yellow)
                {
                    yellow = true;
                }

                for (int rc = 0; rc < teamMatchState.RedCarded; rc++)
                {
                    team.text += "<sprite index=\"0\" color=#FF3300FF>";
                }
            }
        }

        #endregion

        #region MANAGER CARDS

        public void OneMoreAvailableCoachCard()
        {
            // Both coach-card methods act on the slot at AtCoachCards, so callers must keep that
            // index within CalcCards.
            CalcCards[AtCoachCards].color = Color.white;
        }

        public void UsedACoachCard()
        {
            // Marks the slot as used by swapping its sprite to CardPlayed, leaving its colour as
            // it was.
            CalcCards[AtCoachCards].overrideSprite = CardPlayed;
        }

        /// <summary>
        /// Hide or show cards depending on how many he has.
        /// </summary>
        /// <param name="RS"></param>
        public void SetupManagersCards(TheMatchRunningState RS)
        {
            // For example, 3 cards in the deck and 5 slots colour slots 0–2 white and 3–4 black.
            int howManyCalcBoardCards = RS.CalcesterGameDeck.Count;

            int cc = 0;
            foreach (Image card in CalcCards)
            {
                if (cc < howManyCalcBoardCards)
                {
                    card.color = Color.white;
                }
                else
                {
                    card.color = Color.black;
                }

                cc++;
            }
        }

        #endregion

        public void CloseMatchMessage()
        {
            // Closes the message writer first, then calls
            // SettingsManager.ThreeDObjectsInInnerSpace.
            MatchMessageWriter.CloseMatchMessage();
            SettingsManager.I.ThreeDObjectsInInnerSpace();
        }
    }
}
