/*
 * Singleton panel that shows one team's details during a match. An open request passes three
 * guards: controls interactable, panel not disabled, and no fade in progress. It then takes the
 * calc side's or the opponent's state from the running match, builds a rich-text stats string, and
 * reveals it character by character after the panel fades in. openingOrClosing blocks overlapping
 * open and close calls, and the fade callbacks clear it. Awake sets Disabled to true, so it must
 * be cleared elsewhere before the panel can open.
 */
using System;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static OL.TT;

namespace FootballDrama {
    public class TeamInfoManager : MonoBehaviour {

        [DeEmptyAlert]
        [SerializeField] CanvasGroup TeamInfoPanel = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Stadium = null;
        [DeEmptyAlert]
        [SerializeField] Image TeamLogo = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Team = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Manager = null;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Info = null; 
        public bool Disabled = false;

        public static TeamInfoManager I;
        void Awake() {
            if (I == null) {
                I = this;
                this.Disabled = true;
            } else {
                Debug.Log("TeamInfoManager DUPLICATED!");
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Opens the home view when calc is home and the away view otherwise; OpenOppInfo inverts
        /// this.
        /// </summary>
        public void OpenCalcInfo() {
            this.OpenTeamInfo(TheMatch.I.RS.IsCalcHome);
        }
        public void OpenOppInfo() {
            this.OpenTeamInfo(!TheMatch.I.RS.IsCalcHome);
        }

        bool openingOrClosing = false;
        /// <summary>
        /// isHome names a side, not a team. It is compared with IsCalcHome to decide whose data to
        /// show.
        /// </summary>
        public void OpenTeamInfo(bool isHome) {
            if (!MatchUIButtonsManager.I.Control.interactable) return;
            if (this.Disabled) return;
            if (openingOrClosing) return;
            this.openingOrClosing = true;
            PlatformHapticManager.I.TriggerImpactMedium();
            PlatformHapticManager.I.TriggerImpactLight();
            FVManager.I().Audios.GetAudioByName("CLICK").Play();
            SettingsManager.I.ThreeDObjectsInOuterSpace();
            var UISet = FVManager.I().UISettings;
            var S = TheMatch.I.RS;

            //logo and stadium
            this.Stadium.text = S.CurrentMatch.Home().Stadium;
            var hiColor = "<color=#E0D07DFF>";
            var spanColor = "</color>";
            var fakeTab = "  ";
            // Defaults to the opponent and is replaced by the calc club in the branch below.
            ClubInstance ci = S.CurrentMatch.Opponent();
            TeamMatchState lms;
            float matchPower, malus;
            int pPerc, fPerc, sPerc;
            // Fallback label kept when no formation has been adopted yet.
            var formationStr = OL.I18n.T("FORMATION_TRAINING");
            // True when the requested side is the calc side, for example isHome false while
            // IsCalcHome is also false.
            if ((isHome && S.IsCalcHome) || (!isHome && !S.IsCalcHome)) {
                ci = ClubInstance.Calc;
                lms = S.CalcLocalMatchState;
                matchPower = S.LastComputedTotalPowerCalc;
                malus = S.CalcConfig.AverageMalus();

                if (S.LastAdoptedFormationCalc != null)
                    formationStr = "<color=#" + UISet.PaleReddish.ToHex() + ">" + OL.I18n.T(S.LastAdoptedFormationCalc.Type) + spanColor;
                // Level fractions become truncated whole percentages, so 0.456 shows as 45.
                pPerc = (int)(S.CalcConfig.Pressure.CurrentLevelPerc * 100);
                fPerc = (int)(S.CalcConfig.Focus.CurrentLevelPerc * 100);
                sPerc = (int)(S.CalcConfig.Surprise.CurrentLevelPerc * 100);
            } else {
                lms = S.OppLocalMatchState;
                matchPower = S.LastComputedTotalPowerOpp;
                malus = S.OppConfig.AverageMalus();

                if (S.LastAdoptedFormationOpp != null)
                    formationStr = "<color=#" + UISet.PaleBlueish.ToHex() + ">" + OL.I18n.T(S.LastAdoptedFormationOpp.Type) + spanColor;
                pPerc = (int)(S.OppConfig.Pressure.CurrentLevelPerc * 100);
                fPerc = (int)(S.OppConfig.Focus.CurrentLevelPerc * 100);
                sPerc = (int)(S.OppConfig.Surprise.CurrentLevelPerc * 100);
            }

            this.TeamLogo.overrideSprite = ci.GetConfig().Logo;
            this.Team.text = ci.DisplayName + "\n\"" + ci.Nickname + "\"";
            this.Manager.text = hiColor + OL.I18n.T("MANAGER") + spanColor + "\n" + ci.Trainer;

            var info = "";
            info += hiColor + OL.I18n.T("MATCH_POWER_EXT") + spanColor + fakeTab + matchPower + "\n";
            // The possession line is left out when the computation yields NaN.
            var ballPoss = S.ComputePossession(isHome);
            if (!float.IsNaN(ballPoss)) {
                info += hiColor + OL.I18n.T("MATCH_POSSESSION_EXT") + spanColor + fakeTab + (int)ballPoss + "%" + "\n";
            }
            // The sign is dropped and the value truncated, so a malus of -0.127 shows as 12%.
            float truncMalus = (int)Math.Truncate(UnityEngine.Mathf.Abs(malus) * 100);
            var malusStr = truncMalus.ToString("0") + "%";
            info += hiColor + OL.I18n.T("MATCH_STRAIN_EXT") + spanColor + fakeTab + malusStr + "\n";
            info += hiColor + OL.I18n.T("MATCH_LAST_FORMATION") + spanColor + fakeTab + formationStr + "\n";
            info += "\n" + hiColor + OL.I18n.T("KARMA") + spanColor + fakeTab + lms.Karma + "\n";
            var calcMatchStatePersistent = ClubInstance.Calc.MatchStatePersistent;
            DG.Debugging.Delogger.Log("calcMatchStatePersistent ", calcMatchStatePersistent.Karma);
            info += hiColor + OL.I18n.T("CHAOS") + spanColor + fakeTab + lms.Chaos + "\n";
            info += "\n" + hiColor + OL.I18n.T("MATCH_PRESSURE_EXT") + spanColor + fakeTab + pPerc + "%\n";
            info += hiColor + OL.I18n.T("MATCH_FOCUS_EXT") + spanColor + fakeTab + fPerc + "%\n";
            info += hiColor + OL.I18n.T("MATCH_SURPRISE_EXT") + spanColor + fakeTab + sPerc + "%";
            // Card counts appear only when positive, each preceded by a blank line.
            if (lms.YellowCarded > 0) {
                info += "\n\n" + hiColor + OL.I18n.T("YELLOW_CARDS") + spanColor + fakeTab + lms.YellowCarded + "\n";
            }
            if (lms.RedCarded > 0) {
                info += "\n\n" + hiColor + OL.I18n.T("RED_CARDS") + spanColor + fakeTab + lms.RedCarded + "\n";
            }

            var rcc = new TT.RevealCharactersConfig(this.Info, info, UISet.TextCharWriteSpeedFast, 0);
            rcc.AdditionalDelayOnCompletionCallback = 0f;
            // Cleared so the previous team's text is not visible while the panel fades in.
            this.Info.text = "";
            TeamInfoPanel.FadeInCallback(0.2f, () => {
                // The guard is released half a second after the fade completes. The call is tagged
                // with the id that CloseTeamInfo kills.
                DOVirtual.DelayedCall(0.5f, () => {
                    this.openingOrClosing = false;
                }).SetId("TeamInfoPanelText");
                TT.RevealCharacters(rcc, 0);
            });
        }

        public void CloseTeamInfo() {
            if (this.openingOrClosing) return;
            this.openingOrClosing = true;
            // Kills tweens tagged with this id before the fade out.
            DG.Tweening.DOTween.Kill("TeamInfoPanelText");
            PlatformHapticManager.I.TriggerImpactMedium();

            var UISettings = FVManager.I().UISettings;
            TeamInfoPanel.FadeOut(UISettings.FadeFast, () => {
                this.openingOrClosing = false;
            });
            // Runs at once, not after the fade, and reverses the ThreeDObjectsInOuterSpace call
            // made on opening.
            SettingsManager.I.ThreeDObjectsInInnerSpace(); 
        }
    }

}
