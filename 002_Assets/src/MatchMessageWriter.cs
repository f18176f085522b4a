/*
 * Shows a modal card for a match event. It pauses the match, picks an image and fills a title.
 * When a card was played, it also prepares a success or failure stamp; it then fades the card in
 * and has the commentators type the text. SendAwayCommenters later animates everything away and
 * enables CloseMatchMessage. CloseMatchMessage handles the card result and feedback before
 * FinallyCloseMatchMessage hides the canvas, runs the stored close callback and unpauses. The
 * static methods work through the single instance I, and MatchUIManager.matchEventNowInUI carries
 * the event from opening to closing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OL;
using static OL.TT;
using DG.Tweening;
using DG.DeExtensions;
using System;
using DG.Debugging;
using DG.DeInspektor.Attributes;


namespace FootballDrama
{
    public class MatchMessageWriter : MonoBehaviour
    {
        [DeHeader("Card / event message", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        public Canvas MatchMessageCanvas;
        [DeEmptyAlert]
        public CanvasGroup MatchMessagePanel;
        [DeEmptyAlert]
        public CanvasGroup MatchMessageCard;
        [DeEmptyAlert]
        public Image MatchMessageImage;
        [DeEmptyAlert]
        public CanvasGroup CardSuccessOrFailureStamp;
        [DeEmptyAlert]
        public TextMeshProUGUI CardSuccessOrFailureStampText;
        [DeEmptyAlert]
        public Image CardSuccessOrFailureStampBorder;
        [DeEmptyAlert]
        public Transform CommBalloon;
        [DeEmptyAlert]
        public TextMeshProUGUI MessageImageTitle;
        [DeEmptyAlert]
        public Sprite DefaultSpriteForEvent;
        [DeEmptyAlert]
        public Image MatchMessageCloser;
        
        [DeEmptyAlert]
        public CanvasGroup MessageCardIntro;
        [DeEmptyAlert]
        public TextMeshProUGUI MessageCardIntroText;

        [DeEmptyAlert]
        public CanvasGroup Commenters;
        [DeEmptyAlert]
        public TextMeshProUGUI CommentersLocalText;
        [DeEmptyAlert]
        public Image Tip1;
        [DeEmptyAlert]
        public Image Tip2;
        [DeEmptyAlert]
        public Transform CardEventMessageSprites;
        [DeEmptyAlert]
        public SpriteRenderer MainCommenter;
        [DeEmptyAlert]
        public SpriteRenderer ColorCommenter;

        /// <summary>
        /// MatchMessage sets this callback, and FinallyCloseMatchMessage invokes it after the panel
        /// fade-out. It is non-serialized, so its value never comes from the scene.
        /// </summary>
        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        [NonSerialized]
        public Action MatchMessageCallbackOnClose = null;
        /// <summary>
        /// Stays false while the card opens and the text plays. Only SendAwayCommenters sets it
        /// true, and the first CloseMatchMessage clears it, so repeated close calls do nothing.
        /// </summary>
        public bool CloseMessageEnabled = false;

        public static MatchMessageWriter I;

        void Awake()
        {
            if (I == null) I = this;
            else {
                Debug.Log("MatchMessageWriter DUPLICATED!");
                Destroy(gameObject);
            }
        }

        public static void MatchMessage(MatchEvent me,
            Action callbackOnOpen = null,
            Action callbackOnClose = null,
            bool printAll = false)
        {
            MatchUIManager MUI = MatchUIManager.I;
            GlobalUISettings UI = FVManager.I().UISettings;
            VoidTapCollector.RestoreScale();
            I.CommentersLocalText.text = "";
            I.Commenters.alpha = 0;
            I.MatchMessageCloser.gameObject.SetActive(false);
            // Stored here so that CloseMatchMessage can read the card result. A newer call
            // replaces it.
            MUI.matchEventNowInUI = me;
            TheMatchRunningState RS = TheMatch.I.RS;

            TheMatch.I.PauseMatch();

            // The image lookup falls back from the events config to the card images, then to
            // DefaultSpriteForEvent, and logs the miss.
            Sprite sprite = TheMatch.I.EventsConfig.GetSpriteForEvent(me.Type.Name);
            if (sprite == null) {
                sprite = FVManager.I().CardImages.GetSpriteForCard(me.Type.Name);
                if (sprite == null) {
                    sprite = I.DefaultSpriteForEvent;
                    Delogger.Log("MISSING IMAGE FOR EVENT", me.Type.Name);
                }
            }

            I.MatchMessageCallbackOnClose = callbackOnClose;
            MUI.InfoPitchText.text = "";
            I.MatchMessageImage.overrideSprite = sprite;
            // When callbackOnOpen is given, it runs 0.2 seconds after this call. It also removes
            // the 2.2 second wait before the card appears.
            if (callbackOnOpen != null) DOVirtual.DelayedCall(0.2f, () => { callbackOnOpen(); });

            // Without a card, the stamp is hidden. With a card, the stamp is prepared at alpha 0,
            // so this punch plays while invisible; it is shown only after the intro fades out.
            if (me.CardPlayed == null) {
                I.CardSuccessOrFailureStamp.gameObject.SetActive(false);
                I.MessageImageTitle.text = OL.I18n.T(me.Type.Name);
            }
            else {
                I.MessageImageTitle.text = me.CardPlayed.Description();
                I.MessageCardIntroText.text = OL.I18n.T("CARD_PLAYED_INTRO_%%", me.CardPlayed.Description());
                I.MessageCardIntro.gameObject.SetActive(true);
                I.MessageCardIntro.alpha = 1;
                I.CardSuccessOrFailureStamp.alpha = 0;
                I.CardSuccessOrFailureStamp.gameObject.SetActive(true);
                
                if (me.CardSuccessfull) {
                    I.CardSuccessOrFailureStampText.text = OL.I18n.T("CARD_SUCCEEDED");
                    I.CardSuccessOrFailureStampBorder.color = UI.PaleGreenish;
                }
                else {
                    I.CardSuccessOrFailureStampText.text = OL.I18n.T("CARD_FAILED");
                    I.CardSuccessOrFailureStampBorder.color = UI.PaleReddish;
                }
                I.CardSuccessOrFailureStamp.transform.DOPunchScale(new Vector3(1.2f, 1.2f), 0.3f, 1, 3f)
                    .SetEase(Ease.OutExpo);
            }

            // Before showing, closing is blocked, the panel and card are made transparent, and
            // tweens with id CardAnimation are killed.
            I.CloseMessageEnabled = false;
            I.MatchMessagePanel.alpha = 0;
            I.MatchMessageCard.alpha = 0;
            DOTween.Kill("CardAnimation");
            I.MatchMessageCanvas.gameObject.SetActive(true);
            SettingsManager.I.ThreeDObjectsInOuterSpace();

            I.MatchMessagePanel.FadeInCallback(UI.FadeFast, () => {
                    I.CardEventMessageSprites.gameObject.SetActive(true);
                    I.MatchMessageCard.gameObject.SetActive(true);
                    I.MatchMessageCard.transform.SetLocalScale(0.3f);
                    // The card starts at scale 0.3. After 2.2 seconds, or 0 when callbackOnOpen is
                    // given, it fades in, scales to 1.05 and then to 1, and flips to -90 on Y and
                    // back within 0.2 seconds.
                    DOVirtual.DelayedCall(callbackOnOpen == null ? 2.2f : 0, () => {
                        I.MatchMessageCard.DOFade(1, 0.5f);
                        I.MatchMessageCard.transform.DOScale(1.05f, 0.5f).SetEase(Ease.OutExpo)
                        .OnComplete(() => I.MatchMessageCard.transform.DOScale(1, 1f));
                        FVAudioManager.Play("WHOOSH");
                        I.MatchMessageCard.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad)
                            .OnComplete(() => I.MatchMessageCard.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad));
                    });

                    Animator mainCommenterAnimator = I.MainCommenter.gameObject.GetComponent<Animator>();
                    Animator colorCommenterAnimator = I.ColorCommenter.gameObject.GetComponent<Animator>();
                    // Captured before any tween so that SendAwayCommenters can move the balloon
                    // back after sending it away.
                    float balloonY = I.CommBalloon.transform.position.y;

                    // SendAwayCommenters is passed as the last argument. It is the only place in
                    // this class that sets CloseMessageEnabled to true.
                    RevealCharactersConfig rcc = MatchWriteLog.WriteMainAndColorLog(me, 
                        I.CommentersLocalText, 
                        I.Tip1, 
                        I.Tip2,
                        I.MainCommenter,
                        I.ColorCommenter, 
                        mainCommenterAnimator,
                        colorCommenterAnimator,
                        I.MainCommenter.transform.localPosition.y,
                        I.ColorCommenter.transform.localPosition.y,
                        false, 1, null, RS, ()=>SendAwayCommenters(balloonY));
                    
                    // Both branches wait 1 second, fade the commenters in, and start typing after
                    // the intro fades out. The card branch also plays a sound by result and shows
                    // the stamp, which fades out 4 seconds after its punch ends.
                    if (me.CardPlayed == null) {
                        DOVirtual.DelayedCall(1, () => {
                            I.Commenters.DOFade(1, 0.5f);
                            I.MessageCardIntro.FadeOut(UI.FadeFast, () =>  {
                                mainCommenterAnimator.SetInteger("CommenterState", 1);
                                RevealCharacters(rcc);
                            });
                        });
                    }
                    else {
                        if (me.CardSuccessfull) FVAudioManager.Play("CARD_POPUP");
                        else FVAudioManager.Play("CARD_FAIL");
                        DOVirtual.DelayedCall(1, () => {
                            I.Commenters.DOFade(1, 0.5f);
                            I.MessageCardIntro.FadeOut(UI.FadeFast, () => {
                                I.CardSuccessOrFailureStamp.alpha = 1;
                                I.CardSuccessOrFailureStamp.transform.DOPunchScale(new Vector3(1.15f, 1.15f), 0.3f, 2, 3f)
                                    .OnComplete(() => {
                                        DOVirtual.DelayedCall(4, () => {
                                            I.CardSuccessOrFailureStamp.DOFade(0, 0.5f);
                                        });
                                    });
                                mainCommenterAnimator.SetInteger("CommenterState", 1);
                                RevealCharacters(rcc);
                            });
                        });
                    }
            });
        }

        /// <summary>
        /// After 2.5 seconds, the sprites move to y -4 and the balloon moves to y -20, while the
        /// card shrinks, fades and tips on X. Each object snaps back to its starting position or
        /// scale when its tween ends. CloseMatchMessage runs when the 0.5 second balloon move ends,
        /// before the 1 second sprite move finishes.
        /// </summary>
        static void SendAwayCommenters(float balloonY)
        {
            DOVirtual.DelayedCall(2.5f, () => {
                Vector3 messageCardOrigScale = I.MatchMessageCard.transform.localScale;
                float orig = I.CardEventMessageSprites.transform.position.y;
                I.CardEventMessageSprites.transform.DOMoveY(-4, 1)
                    .OnComplete(() => {
                        I.CardEventMessageSprites.gameObject.SetActive(false);
                        I.CardEventMessageSprites.transform.DOMoveY(orig, 0);
                    });
                I.CommBalloon.transform.DOMoveY(-20f, 0.5f)
                    .OnComplete(() => {
                        I.CommBalloon.gameObject.SetActive(false);
                        I.CommBalloon.transform.DOMoveY(balloonY, 0);
                        I.CloseMessageEnabled = true;
                        SettingsManager.I.ThreeDObjectsInInnerSpace();
                        CloseMatchMessage();
                    });
                I.MatchMessageCard.transform.DOScale(0.5f, 0.6f).SetEase(Ease.OutExpo)
                    .OnComplete(() => I.MatchMessageCard.transform.DOScale(messageCardOrigScale, 0));
                I.MatchMessageCard.DOFade(0, 0.25f);
                I.MatchMessageCard.transform.DORotate(new Vector3(90, 0, 0), 0.15f).SetEase(Ease.OutExpo)
                .OnComplete(() => I.MatchMessageCard.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad));
                FVAudioManager.Play("WHOOSH");
            });
        }

        /// <summary>
        /// Works once per enabled message. A played card gets a crowd sound and a CardResult call.
        /// When CardSuccessfull is true, PlayCardEffect feedback runs first and receives
        /// FinallyCloseMatchMessage to continue; otherwise the message closes at once.
        /// </summary>
        public static void CloseMatchMessage()
        {
            MatchUIManager MUI = MatchUIManager.I;

            if (I.CloseMessageEnabled == false) return;
            I.CloseMessageEnabled = false;
            
            if (MUI.matchEventNowInUI.CardPlayed != null) {
                if (MUI.matchEventNowInUI.CardSuccessfull) FVAudioManager.Play("CROWD_APPLAUSE");
                else FVAudioManager.Play("CROWD_BOOING_SHORT");

                PlayCard.I.CardResult(MUI.matchEventNowInUI.CardPlayed, MUI.matchEventNowInUI.CardSuccessfull);
            }

            if (MUI.matchEventNowInUI.CardSuccessfull) {
                PlayCardEffect.I.FeedbackOnCard(MUI.matchEventNowInUI.CardPlayed, FinallyCloseMatchMessage);
            }
            else {
                FinallyCloseMatchMessage();
            }
        }

        /// <summary>
        /// The canvas is hidden after the fade-out, and the stored callback runs before
        /// UnpauseMatch. With MatchEventUIWriter's callback, the next event therefore starts while
        /// the match is still paused.
        /// </summary>
        public static void FinallyCloseMatchMessage()
        {
            MatchUIManager MUI = MatchUIManager.I;
            GlobalUISettings UI = FVManager.I().UISettings;

            I.MatchMessagePanel.FadeOut(UI.FadeFast, () => {
                    I.MatchMessageCanvas.gameObject.SetActive(false);
                    MUI.InfoPitchText.text = "...";
                    
                    if (I.MatchMessageCallbackOnClose != null) I.MatchMessageCallbackOnClose();
                    TheMatch.I.UnpauseMatch();
                });
        }
    }
}
