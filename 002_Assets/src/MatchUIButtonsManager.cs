/*
 * Runs the two player choice buttons (the left Control button and the right Risk button) and the
 * Special deck button during a match. UpdatePlayerButtons picks localized labels from the running
 * state's possession state, optionally flips the buttons to swap labels, then DoRestore re-enables
 * them, styling Risk as strained when it is blocked. AButtonPressed applies the choice stored in
 * LastPressed: it changes the local athletic condition, plays audio and haptics, and locks both
 * buttons in PressedButton. Glow pulse tweens started by RestoreButton are kept in a shared list
 * so PressedButton can complete them before restyling. Setup must run after Awake, because Awake
 * fills the UI settings that every fade duration reads.
 */
using System.Collections.Generic;
using DG.DeExtensions;
using DG.Tweening;
using DG.DeInspektor.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    /// <summary>
    /// Single scene instance reached through the static I; Awake destroys any later copy.
    /// </summary>
    public class MatchUIButtonsManager : MonoBehaviour
    {
        [DeHeader("UI", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11), DeEmptyAlert] public CanvasGroup ControlGroup;
        [DeEmptyAlert] public Button Control;
        [DeEmptyAlert] public TextMeshProUGUI ControlText;
        [DeEmptyAlert] public Image ControlGlow;
        [DeEmptyAlert] public CanvasGroup RiskGroup;
        [DeEmptyAlert] public Button Risk;
        [DeEmptyAlert] public TextMeshProUGUI RiskText;
        [DeEmptyAlert] public CanvasGroup RiskTooltip;
        [DeEmptyAlert] public TextMeshProUGUI RiskTooltipText;        
        [DeEmptyAlert] public Image RiskGlow;

        [DeEmptyAlert] public CanvasGroup SpecialGroup;
        [DeEmptyAlert] public Button Special;
        [DeEmptyAlert] public TextMeshProUGUI SpecialText;
        /// <summary>
        /// Active only while Special is interactable; UpdateSpecial toggles it together with the
        /// Special button.
        /// </summary>
        [DeEmptyAlert] public RectTransform SpecialSecondHiddenButton;
        /// <summary>
        /// Overlay shown while Special cannot be used.
        /// </summary>
        [DeEmptyAlert] public Image NotInteractiveSpecial;
        /// <summary>
        /// Exactly one of the two shadows is active after a press, on the side of the pressed
        /// button; DoRestore and a full TurnPlayerButtonsOff hide both.
        /// </summary>
        [DeEmptyAlert] public Image SpecialRightShadow;
        [DeEmptyAlert] public Image SpecialLeftShadow;

        public Color ButtonAvailableBackground;
        public Color ButtonPressed;
        public Color ButtonAvailableText;
        public Color ButtonPressedText;
        public Color ButtonRiskNotAvailable;

        /// <summary>
        /// Button sprites are swapped through Image.overrideSprite, so the sprite set on the Image
        /// itself stays untouched underneath.
        /// </summary>
        [DeEmptyAlert] public Sprite NotPressedImage;
        [DeEmptyAlert] public Sprite NotInteractiveImage;
        [DeEmptyAlert] public Sprite PressedImage;        
        /// <summary>
        /// Used only on Risk, when it is blocked (RedOutRisk).
        /// </summary>
        [DeEmptyAlert] public Sprite StrainImage;    
        
        /// <summary>
        /// Decides which action AButtonPressed applies; NONE makes AButtonPressed do nothing beyond
        /// closing the action detail.
        /// </summary>
        [DeHeader("Computed", "FFFFFFFF", "000000AA", FontStyle.Bold, 11)] public LastButtonPressed LastPressed;
        public enum LastButtonPressed { LEFT, RIGHT, NONE }
        
        GlobalUISettings UI;
        /// <summary>
        /// Glow pulse tweens started by RestoreButton, completed and cleared by PressedButton
        /// before it restyles the buttons.
        /// </summary>
        List<Tweener> runningTweens;
         
        public static MatchUIButtonsManager I;
        void Awake()
        {
            // A second instance removes its own GameObject and returns before touching I, so the
            // first instance stays registered.
            if (I != null) { Debug.Log("MatchUIButtonsManager DUPLICATED!"); Destroy(gameObject ); return; } 
            I = this;

            runningTweens = new List<Tweener>();
            // Fade durations and palette colors used by every tween below come from these
            // settings, so no method here should run before Awake.
            UI = FVManager.I().UISettings;
        }

        public void Setup()
        {
            ControlText.text = OL.I18n.T("BUTTON_MARK");            
            RiskText.text = OL.I18n.T("BUTTON_TACKLE");            
            SpecialText.text = OL.I18n.T("BUTTON_DECK");
            RiskTooltipText.text = OL.I18n.T("RISK_WHY_DISABLED");
            // Passing false makes it a full reset (dimmed groups, reset sprites, hidden glows),
            // not just disabled interactivity.
            TurnPlayerButtonsOff(false);

            LastPressed = LastButtonPressed.NONE;
        }

        /// <summary>
        /// rightIsBlocked only matters when RIGHT is stored: a blocked Risk is restyled as strained
        /// and the Risk action (condition change, audio, lock) is skipped.
        /// </summary>
        public void AButtonPressed(bool rightIsBlocked)
        {
            MatchActionDetailManager.I.Close();
            if (LastPressed == LastButtonPressed.RIGHT)
            {
                if (rightIsBlocked)
                {
                    RedOutRisk();
                }
                else
                { 
                    PressedRisk();
                }
            }
            else if (LastPressed == LastButtonPressed.LEFT)
            {
                PressedControl();
            }
        }

        void PressedControl()
        {
            // Control raises the local athletic condition by 0.1, while Risk lowers it by 0.05.
            TheMatch.I.RS.CalcLocalMatchState.AthleticCondition += 0.1f;
            
            FVAudioManager.Play("COACH_LEFT", false);
            PlatformHapticManager.I.TriggerImpactMedium();
            PressedButton(true, ControlGroup, Control, ControlText, ControlGlow, Risk, RiskText, RiskGlow);
        }

        /// <summary>
        /// Shared press styling for either side; isLeft only chooses which Special shadow is shown,
        /// and the caller passes the pressed and not-pressed widgets in order.
        /// </summary>
        void PressedButton(bool isLeft, CanvasGroup PressedGroup, Button pressed, TextMeshProUGUI pressedText, Image pressedImageGlow, Button notpressed, TextMeshProUGUI notpressedText, Image notpressedImageGlow)
        {                 
            MatchActionDetailManager.I.CloseDetailButton();
            BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.NONE);
            PitchManager.I.NorthStand.SetInteger("StandState", 0);
            PitchManager.I.SouthStand.SetInteger("StandState", 0);
            FVAudioManager.FadeOut("DRUM_RITUAL", null);
            FVAudioManager.FadeOut("CROWD_APPLAUSE", null);
            if (isLeft)
            {
                SpecialRightShadow.gameObject.SetActive(false);
                SpecialLeftShadow.gameObject.SetActive(true);
            }
            else
            {
                SpecialRightShadow.gameObject.SetActive(true);
                SpecialLeftShadow.gameObject.SetActive(false);
            }

            // Complete(true) jumps each glow pulse to its end and fires its callbacks, so a pulse
            // still waiting on its 3 second delay cannot fade the glow back in over the new
            // styling.
            foreach (var tween in runningTweens)
            {
                tween.Complete(true);
            }
            runningTweens.Clear();
            
            // Both buttons are locked after any press, so only one choice is taken until DoRestore
            // or RestoreButton turns them back on.
            pressed.interactable = false;
            notpressed.interactable = false;

            var pressedButtonImage = pressed.GetComponent<Image>();
            pressedButtonImage.overrideSprite = PressedImage;
            // A 0.2 s scale punch; the completion handler snaps the scale back to exactly 1 so
            // repeated punches cannot leave drift.
            pressedButtonImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f)
                .OnComplete(() =>
                {
                    pressedButtonImage.transform.SetLocalScale(1f);
                });

            pressedText.DOFade(0.4f, UI.FadeFast);
            var col = ButtonPressed;
            // The pressed label drops to y = -1, while every other state here puts labels at y =
            // 9, giving a pushed-in look.
            pressedText.rectTransform.anchoredPosition = new Vector2(pressedText.rectTransform.anchoredPosition.x,-1);

            var notpressedImage = notpressed.GetComponent<Image>();
            notpressedImage.overrideSprite = NotPressedImage;
            notpressedImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f)
                .OnComplete(() =>
                {
                    notpressedImage.transform.SetLocalScale(1f);
                });
            col = ButtonAvailableBackground;
            notpressedImage.DOColor(col, UI.FadeFast);
            notpressedText.DOColor(UI.Napoli, UI.FadeFast);
            notpressedText.DOFade(0.4f, UI.FadeFast);
            // A zero-duration tween, so the label snaps to y = 9 instead of sliding.
            notpressedText.rectTransform.DOAnchorPosY(9, 0);
            notpressedImageGlow.gameObject.SetActive(false);
        }

        void RestoreControl()
        {
            RestoreButton(ControlGroup, Control, ControlText, ControlGlow);
        }
        
        /// <summary>
        /// Turns a button back to its available look and queues a delayed glow pulse that is
        /// tracked for later completion.
        /// </summary>
        void RestoreButton(CanvasGroup pressedGroup, Button pressed, TextMeshProUGUI pressedText, Image pressedImageGlow)
        { 
            pressed.interactable = true;

            pressedText.DOColor(ButtonAvailableText, UI.FadeFast);
            pressedText.rectTransform.DOAnchorPosY(9, 0);
            
            var col = ButtonAvailableBackground;
            var bImage = pressed.GetComponent<Image>();
            bImage.overrideSprite = NotPressedImage;
            bImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f)
                .OnComplete(() =>
                {
                    bImage.transform.SetLocalScale(1f);
                });
            bImage.DOColor(col, UI.FadeFast);
            
            pressedGroup.DOFade(1, UI.FadeFast); // turn it on
            pressedImageGlow.gameObject.SetActive(true);
            pressedImageGlow.SetAlpha(0f);
            // Waits 3 s, then yoyos 4 times at 0.5 s each: up to 0.8, down, up, down, so after
            // about 5 s the glow ends back at alpha 0.
            var tween =pressedImageGlow.DOFade(0.8f, 0.5f).SetLoops(4, LoopType.Yoyo).SetDelay(3f);

            runningTweens.Add(tween);
        }

        void PressedRisk()
        { 
            // The local athletic condition drops by 0.05 here, half the 0.1 that Control adds.
            TheMatch.I.RS.CalcLocalMatchState.AthleticCondition -= 0.05f;
            
            FVAudioManager.Play("COACH_RIGHT", false);
            PlatformHapticManager.I.TriggerImpactHeavy();

            PressedButton(false, RiskGroup, Risk, RiskText, RiskGlow, Control, ControlText, ControlGlow);
        }

        /// <summary>
        /// Styles Risk as blocked and flashes the strain background; Risk stays interactable, so a
        /// later press still reaches AButtonPressed.
        /// </summary>
        void RedOutRisk()
        {
            Risk.interactable = true;

            var bImage = Risk.GetComponent<Image>();
            var col = ButtonRiskNotAvailable;
            bImage.overrideSprite = StrainImage;
            bImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f)
                .OnComplete(() =>
                {
                    bImage.transform.SetLocalScale(1f);
                });
            
            RiskText.DOColor(col, UI.FadeFast);
            RiskText.DOFade(0.5f, UI.FadeFast);
            RiskText.rectTransform.DOAnchorPosY(9, 0);
            
            RiskGlow.gameObject.SetActive(false);

            MatchUIManager.I.FlashFeedbackStrainBackgroundCalc.color = UI.Dark;
            // The background starts at the dark color; 5 yoyo loops of 0.3 s (1.5 s) is an odd
            // count, so it ends on red.
            MatchUIManager.I.FlashFeedbackStrainBackgroundCalc.DOColor(Color.red, 0.3f).SetLoops(5, LoopType.Yoyo);
            // 6 yoyo loops is an even count, so the glow ends back at the alpha it started from.
            MatchUIManager.I.FlashFeedbackStrainBackgroundCalcGlow.DOFade(0.8f, 0.3f).SetLoops(6, LoopType.Yoyo);
        }

        void RestoreRisk()
        { 
            RestoreButton(RiskGroup, Risk, RiskText, RiskGlow);
        }

        /// <summary>
        /// Chooses label keys from the possession state and whether the local side holds the ball,
        /// sets the ball animation, then ends in DoRestore, either at once or after the flip.
        /// </summary>
        public void UpdatePlayerButtons(TheMatchRunningState RS)
        {
            var currentControlText = ControlText.text;
            
            // These defaults remain when the side without the ball is in FREE_KICK, SIDE_ATTACK or
            // MANOEUVRE, and for any state the switch does not list.
            string ControlTextKey = "BUTTON_MARK";
            string RiskTextKey = "BUTTON_TACKLE";
            switch (RS.GetPossessionState())
            {
                case TheMatchRunningState.PossState.INITIATIVE:
                    if (RS.CalcHasPossession)
                    {
                        ControlTextKey = "BUTTON_TEAM";
                        RiskTextKey = "BUTTON_SOLO";
                    }
                    else
                    {
                        ControlTextKey = "BUTTON_PASSIVE_DEFENCE";
                        RiskTextKey = "BUTTON_ACTIVE_DEFENCE";
                    }
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.PICK_SHOT);
                    break;
                case TheMatchRunningState.PossState.FREE_KICK:
                    if (RS.CalcHasPossession)
                    {
                        ControlTextKey = "BUTTON_PASS";
                        RiskTextKey = "BUTTON_SHOOT";
                    }
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.PICK_FREE_KICK);
                    break;
                case TheMatchRunningState.PossState.SIDE_ATTACK:
                    if (RS.CalcHasPossession)
                    {
                        ControlTextKey = "BUTTON_CONTROL";
                        RiskTextKey = "BUTTON_RISK";
                    }
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.PICK_SIDE_ATTACK);
                    break;
                case TheMatchRunningState.PossState.MANOEUVRE:
                    if (RS.CalcHasPossession)
                    {
                        ControlTextKey = "BUTTON_CONTROL";
                        RiskTextKey = "BUTTON_RISK";
                    }
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.CHOOSE_MANOUVRE);
                    break;
                case TheMatchRunningState.PossState.PENALTY:
                    if (RS.CalcHasPossession)
                    {
                        ControlTextKey = "BUTTON_POWER";
                        RiskTextKey = "BUTTON_PRECISION";
                    }
                    else
                    {
                        ControlTextKey = "BUTTON_COOL";
                        RiskTextKey = "BUTTON_JUMP";
                    }
                    BallAnimationManager.I.SetAnimationTo(BallAnimationManager.AnimationState.PICK_PENALTY);
                    break;
            }
            // Only the Control label is compared: a non-empty label whose new text differs
            // triggers the flip for both buttons, while a change in the Risk label alone is
            // written straight away with no flip.
            if (!string.IsNullOrEmpty(currentControlText) && OL.I18n.T(ControlTextKey) != currentControlText)
            {
                // Turns the button away on X over 0.3 s, swaps the text while it is hidden, snaps
                // to 80 degrees and turns back to 0; DoRestore runs only once this Control flip
                // finishes.
                Control.transform.DORotate(new Vector3(-260, 0, 0), 0.3f).OnComplete(() =>
                {
                    ControlText.text = OL.I18n.T(ControlTextKey);
                    Control.transform.eulerAngles = new Vector3(80, 0, 0);
                    Control.transform.DORotate(new Vector3(0, 0, 0), UI.FadeFast).OnComplete(() =>
                    {
                        DoRestore(RS);
                    });
                });
                // Risk flips at the same time but takes FadeFast to turn away and 0.3 s to return,
                // the reverse of Control, and nothing waits on it.
                Risk.transform.DORotate(new Vector3(-260, 0, 0), UI.FadeFast).OnComplete(() =>
                {
                    RiskText.text = OL.I18n.T(RiskTextKey);
                    Risk.transform.eulerAngles = new Vector3(80, 0, 0);
                    Risk.transform.DORotate(new Vector3(0, 0, 0), 0.3f);
                });
            }
            else
            {
                ControlText.text = OL.I18n.T(ControlTextKey);            
                RiskText.text = OL.I18n.T(RiskTextKey);                            
                DoRestore(RS);
            }
        }
        
        /// <summary>
        /// Re-enables the choice buttons for a new decision: shows the detail button, clears the
        /// shadows, restores Control, and restores or blocks Risk.
        /// </summary>
        public void DoRestore(TheMatchRunningState RS)
        {
            MatchActionDetailManager.I.ShowButton(RS);
            SpecialRightShadow.gameObject.SetActive(false);
            SpecialLeftShadow.gameObject.SetActive(false);
            RestoreControl();

            // RESTORE SPECIAL
            bool SpecialInteractivity = RS.CalcesterGameDeck.Count > 0;
            
            // restore risk
            if (!RS.RiskIsBlocked())
            {
                // Restores Risk to its available look and starts its delayed glow pulse.
                RestoreRisk();
            }
            else
            {
                RedOutRisk();
                // When blocked, the explanatory tooltip set in Setup is faded in next to the
                // strained Risk button.
                OL.TT.FadeIn(RiskTooltip, 0.3f, true, 1.5f, 0.5f, 1f);
            }

            // Special is usable only while the deck count is above zero; an empty deck shows the
            // disabled overlay.
            UpdateSpecial(SpecialInteractivity);
            FVAudioManager.Play("ROLLER_DRUMS", false);

            // SHOW POWER BALANCE
            if (!RS.ShownPowerBalance)
            { 
                // The power balance tutorial appears at most once per running state, because the
                // flag is set before it is shown, and only in the two listed tutorial states.
                if (FVState.ShowTutorials == FVState.TutorialState.SHOWN_BEFORE || 
                    FVState.ShowTutorials == FVState.TutorialState.SHOWN_ALSO_CARD_PLAY)
                {
                    RS.ShownPowerBalance = true;
                    TutorialController.I.ShowPower();
                }
            }
            
            // START MISTER BORED
            if (TheMatch.I.FirstHalfState.IsRunning() || TheMatch.I.SecondHalfState.IsRunning())
            {            
                // Boredom behavior is only considered while either half is running.
                BoredomManager.MaybeDoSomething();
            }
        }
        
        /// <summary>
        /// The interactable flag is set first and then read back, so the branch follows the value
        /// just assigned.
        /// </summary>
        void UpdateSpecial(bool specialInteractable)
        {
            Special.interactable = specialInteractable;
            if (!Special.interactable)
            {
                NotInteractiveSpecial.gameObject.SetActive(true);
                SpecialText.DOFade(0.5f, UI.FadeFast);
                SpecialSecondHiddenButton.gameObject.SetActive(false);
                return;
            }
            
            NotInteractiveSpecial.gameObject.SetActive(false);
            SpecialText.DOFade(1, UI.FadeFast);
            // Only the enabled path punches the button; the disabled path returns early without
            // any scale change.
            Special.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 1, 0.5f)
                .OnComplete(() =>
                {
                    Special.transform.SetLocalScale(1f);
                });
            SpecialSecondHiddenButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// By default only blocks input on Control and Risk; false also dims both groups to 0.4,
        /// resets sprites and colors, and hides glows and shadows.
        /// </summary>
        public void TurnPlayerButtonsOff(bool onlyInteractivity = true)
        {
            MatchActionDetailManager.I.CloseDetailButton();
            Control.interactable = false;
            Risk.interactable = false;
            if (!onlyInteractivity)
            {
                SpecialRightShadow.gameObject.SetActive(false);
                SpecialLeftShadow.gameObject.SetActive(false);
                
                ControlGroup.DOFade(0.4f, UI.FadeFast);
                var controlImage = Control.GetComponent<Image>();
                controlImage.overrideSprite = NotPressedImage;
                controlImage.DOColor(ButtonAvailableBackground, UI.FadeFast);
                ControlText.DOColor(ButtonAvailableText, UI.FadeFast);
                ControlText.DOFade(0.5f, UI.FadeFast);
                ControlText.rectTransform.DOAnchorPosY(9, 0);
                ControlGlow.gameObject.SetActive(false);
                
                RiskGroup.DOFade(0.4f, UI.FadeFast);
                var riskImage = Risk.GetComponent<Image>();
                riskImage.overrideSprite = NotPressedImage;
                riskImage.DOColor(ButtonAvailableBackground, UI.FadeFast);
                RiskText.DOColor(UI.Napoli, UI.FadeFast);
                RiskText.DOFade(0.5f, UI.FadeFast);
                RiskText.rectTransform.DOAnchorPosY(9, 0);
                RiskGlow.gameObject.SetActive(false);
            }
            // Special is disabled in both modes, whatever its deck count.
            UpdateSpecial(false);
        }
    }
}
