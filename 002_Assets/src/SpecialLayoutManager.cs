/*
 * Runs a full-screen dialogue presentation over the normal dialogue UI, either a zoom exchange
 * between two speakers or a question followed by up to three choice buttons. MetSpecialLayoutNode
 * is the entry point: it switches the audio snapshot, fades a cover in, advances the dialogue one
 * step half a second later, and passes both nodes' actors and texts to ShowZoomLayout or
 * ShowChoiceLayout. Those methods set sprites, colours and tail fills, fade the cover out and type
 * text in through RevealCharacters. Closing goes through DoCloseSpecial, reached from CloseSpecial
 * (gated by closeEnabled) or CloseSpecialFromCode (not gated), while Update periodically shakes
 * the visible choice buttons.
 */
using DG.Tweening;

using System.Linq;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using FootballDrama;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static FootballDrama.DialogueUIHelper;
using static OL.TT;

namespace FootballDrama {


    public class SpecialLayoutManager : MonoBehaviour
    {
        ////////////////////////
        /// MEMBERS 
        public enum Layout { ZOOM_IN=4, CHOICE, BALANCED}
        /// <summary>
        /// Set true when a special node is met and false in DoCloseSpecial once the cover has faded
        /// fully in.
        /// </summary>
        public bool SpecialLayoutActive;

        [Header("Global")]
        [DeEmptyAlert][SerializeField] Transform SpecialLayout;
        /// <summary>
        /// Faded in to hide layout swaps and faded out to reveal the result; its alpha is reset to
        /// 0 before every fade in.
        /// </summary>
        [DeEmptyAlert][SerializeField] CanvasGroup Cover;
        /// <summary>
        /// Awake hides this outline and shows the two dividers on portrait screens at or below the
        /// HD_UPPER aspect ratio.
        /// </summary>
        [DeEmptyAlert][SerializeField] Image OutlineSpecialPanel;
        [DeEmptyAlert][SerializeField] Image OutlineSpecialPanelDivider1;
        [DeEmptyAlert][SerializeField] Image OutlineSpecialPanelDivider2;

        [Header("Layout Zoom")]
        [DeEmptyAlert][SerializeField] Transform ZoomInLayout;
        [DeEmptyAlert][SerializeField] Image ZoomBackground;
        [DeEmptyAlert][SerializeField] Image ZoomLeftActor;
        [DeEmptyAlert][SerializeField] Image ZoomLeftTail;
        [DeEmptyAlert][SerializeField] Image ZoomRightActor;
        [DeEmptyAlert][SerializeField] Image ZoomRigthTail;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ZoomTextLeft;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ZoomTextRight;

        /// <summary>
        /// Second panel of the zoom layout; it fades in only after the first text has finished
        /// typing plus a one second pause.
        /// </summary>
        [DeEmptyAlert][SerializeField] CanvasGroup LayoutZoomIn;
        [DeEmptyAlert][SerializeField] Image ZoomInBackground;
        [DeEmptyAlert][SerializeField] Image ZoomBackgroundCoverUpGradient;
        [DeEmptyAlert][SerializeField] Image ZoomBackgroundCoverUpFill;

        [DeEmptyAlert][SerializeField] Image ZoomInLeftActor;
        [DeEmptyAlert][SerializeField] Image ZoomInRightActor;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ZoomInText;

        [Header("Layout Choices")]
        [DeEmptyAlert][SerializeField] Transform ChoiceLayout;

        [DeEmptyAlert][SerializeField] Image ChoiceQuestionBackground;
        [DeEmptyAlert][SerializeField] Image ChoiceQuestionLeftActor;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ChoiceQuestionTextLeft;
        [DeEmptyAlert][SerializeField] Image ChoiceQuestionRightActor;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ChoiceQuestionTextRight;
        [DeEmptyAlert][SerializeField] Image ChoiceBackground;
        [DeEmptyAlert][SerializeField] Image ChoiceLeftActor;
        [DeEmptyAlert][SerializeField] Image ChoiceLeftTail;
        [DeEmptyAlert][SerializeField] Image ChoiceRightTail;
        /// <summary>
        /// ShowChoiceLayout indexes slots 0 to 2, and each button needs a CanvasGroup and at least
        /// one TextMeshProUGUI child for the label.
        /// </summary>
        [DeEmptyAlert][SerializeField] Button[] ChoiceNode;

        /// <summary>
        /// Set true only at the end of the zoom sequence, so CloseSpecial does nothing before that.
        /// </summary>
        bool closeEnabled;
        /// <summary>
        /// Holds the game time at which the next shake pass of the choice buttons is due, not a
        /// time already passed.
        /// </summary>
        protected float FocusedNodeLastTimeShaken;

        /// <summary>
        /// Singleton reference assigned in Awake.
        /// </summary>
        public static SpecialLayoutManager I;
        //////////////////////////////////////////////////////
        /// BEHAVIOURS
        private void Awake()
        {
            // The first instance registers itself; any later one logs and destroys its own
            // GameObject.
            if (I == null)
            {

                I = this;

            }
            else
            {

                Debug.Log("SpecialLayoutManager DUPLICATED!");
                Destroy(gameObject);

            }

            // Width divided by height, so a wider screen gives a larger ratio and fails the test
            // against HD_UPPER.
            bool isStandardSplitScreen = (float)Screen.width / (float)Screen.height <= OuterCanvasesManager.HD_UPPER;

            // Only this combination changes the outline objects; otherwise their inspector state
            // is kept.
            if (Screen.orientation == ScreenOrientation.Portrait && isStandardSplitScreen)
            {

                OutlineSpecialPanel.gameObject.SetActive(false);
                OutlineSpecialPanelDivider1.gameObject.SetActive(true);
                OutlineSpecialPanelDivider2.gameObject.SetActive(true);

            }
        }

        void Update()
        {   
            // Runs only while the choice layout is visible and the due time has passed; the due
            // time is pushed forward before queuing, so one pass is queued per interval.
            if (ChoiceLayout.gameObject.activeSelf && SimpleGameTimeManager.GameElapsedTime > FocusedNodeLastTimeShaken)
            {

                FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                float TimeNextClick = 0;
                // Active buttons shake one after another 0.4 s apart, e.g. three active buttons
                // start at 0, 0.4 and 0.8 s; each punch moves 20 units sideways over 0.2 s with 10
                // vibrations, played twice.
                foreach (var b in ChoiceNode)
                {
                    if (b.isActiveAndEnabled)
                    {
                        DOVirtual.DelayedCall(TimeNextClick, () =>
                        {
                            FVAudioManager.Play("SHAKE_3");
                            ((RectTransform)b.transform).DOPunchAnchorPos(new Vector2(20, 0), 0.2f, 10).SetLoops(2);
                        });
                        TimeNextClick += 0.4f;
                    }
                }
            }
        }

        /// <summary>
        /// The node already shown supplies the first speaker and text; the following node, reached
        /// through NextStep, supplies the second speaker or the choices.
        /// </summary>
        public void MetSpecialLayoutNode(Layout layout)
        {
            SpecialLayoutActive = true;
            DialogueUIManager.I.PlayNodeAudios();
            // Crossfades the master mixer to the special snapshot over half a second;
            // DoCloseSpecial crossfades back to the starting snapshot.
            DeAudioManager.GetMixerGroup(DeAudioGroupId.Master).audioMixer.FindSnapshot("specialLayoutSnapshot").TransitionTo(0.5f);
            closeEnabled = false;
            GlobalUISettings UI = FVManager.I().UISettings;

            // Both sub-layouts are hidden first so a previous special layout does not show while
            // the cover fades in.
            ZoomInLayout.gameObject.SetActive(false);
            ChoiceLayout.gameObject.SetActive(false);
            SpecialLayout.gameObject.SetActive(true);

            Cover.alpha = 0;
            Cover.gameObject.SetActive(true);

            
            // Read now because NextStep in the delayed call replaces the latest node data these
            // values come from.
            Actor first = Actor.ByGuid(DialogueUIManager.I.LatestNodeActorGuid);
            string firstText = DialogueUIManager.I.LatestNodeParsedTexts[0].parsedText ;

            // An actor equal to this one is placed on the left, any other on the right; the choice
            // layout always shows this actor as the one choosing.
            Actor Rocco = Actor.ByName("Rocco");

            switch (layout)
            {
                case Layout.ZOOM_IN:

                    FadeInCallback(Cover, UI.FadeFast, () => {

                        ZoomInLayout.gameObject.SetActive(true);
                        
                    });

                    // NextStep runs half a second after the call, and the second node's actor and
                    // text are read only after it.
                    DOVirtual.DelayedCall(.5f, () =>
                    {
                        DialogueManager.I.NextStep();

                        Actor second = Actor.ByGuid(DialogueUIManager.I.LatestNode.actorGuid);
                        string secondText = DialogueUIManager.I.LatestNodeParsedTexts[0].parsedText;

                        ShowZoomLayout(first, first == Rocco, second, second == Rocco, FVManager.I().CurrentStoryStep.UseSecondaryImageOnSpecial ,firstText, secondText);
                    });
                    break;
                
                case Layout.CHOICE:
                    // Primes the shake timer so the first shake comes BalloonShakeAfterTime after
                    // the layout opens rather than on the next Update.
                    FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                    FadeInCallback(Cover, UI.FadeFast, () =>
                   {

                       ChoiceLayout.gameObject.SetActive(true);

                   });

                    DOVirtual.DelayedCall(.5f, () =>
                    {
                        DialogueManager.I.NextStep();
                        Actor second = Actor.ByGuid(DialogueUIManager.I.LatestNode.actorGuid);
                        // Every parsed text of the new node becomes a choice label; the first
                        // node's actor is the one asking.
                        ShowChoiceLayout(first, first == Rocco, FVManager.I().CurrentStoryStep.UseSecondaryImageOnSpecial, firstText, DialogueUIManager.I.LatestNodeParsedTexts);
                    }
                    );

                    break;

            }

        }

        /// <summary>
        /// Resets both panels, picks the side for each speaker, then chains: cover fades out, first
        /// text types, a one second pause, the zoom panel fades in, the second text types and
        /// closing becomes possible.
        /// </summary>
        private void ShowZoomLayout(Actor top, bool isFirstLeft, Actor bottom, bool isSecondLeft, bool useSecondImageForSecondActor, string firstText, string secondText)
        {
            TextMeshProUGUI ZoomText;

            GlobalUISettings UI = FVManager.I().UISettings;
            DialogueUIElements DUIElements = DialogueUIElements.I;

            LayoutZoomIn.alpha = 0;
            LayoutZoomIn.gameObject.SetActive(false);


            // Cleared so text and tail fills left from a previous special do not appear before the
            // new reveal.
            ZoomInText.text = "";
            ZoomLeftTail.fillAmount = 0;
            ZoomRigthTail.fillAmount = 0;
            ZoomTextLeft.text = "";
            ZoomTextRight.text = "";

            if (isFirstLeft)
            {
                ZoomText = ZoomTextLeft;

                // The left side copies the sprite of the regular dialogue's first actor image; the
                // right side uses the second actor image, or the top actor's first portrait when
                // the flag is set.
                ZoomLeftActor.overrideSprite = DUIElements.FirstActorImage.overrideSprite;
                ZoomLeftActor.gameObject.SetActive(true);
                ZoomRightActor.gameObject.SetActive(false);

                ZoomLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

            }
            else
            {
                ZoomText = ZoomTextRight;

                if (useSecondImageForSecondActor)
                {
                    ZoomRightActor.overrideSprite = top.portraits[0].sprite;
                }
                else
                {
                    ZoomRightActor.overrideSprite = DUIElements.SecondActorImage.overrideSprite;
                }


                ZoomRightActor.gameObject.SetActive(true);

                ZoomRigthTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

                ZoomLeftActor.gameObject.SetActive(false);
            }

            // The top actor's colour tints the upper background and both cover-up images; the
            // bottom actor's colour tints the zoom panel background.
            ZoomBackground.color = top.color;
            ZoomBackgroundCoverUpGradient.color = top.color;
            ZoomBackgroundCoverUpFill.color = top.color;
            ZoomInBackground.color = bottom.color;

            // Default framing of 1.6 scale at Y -740, reset on every call because a speaking
            // portrait switches to 0.6 scale at Y -24.
            ZoomInLeftActor.transform.SetLocalScale(1.6f);
            ZoomInRightActor.transform.SetLocalScale(1.6f);
            ZoomInLeftActor.rectTransform.SetAnchoredPosY(-740);
            ZoomInRightActor.rectTransform.SetAnchoredPosY(-740);

            if (isSecondLeft)
            {
                if (bottom.GetPortraitByMood(MoodType.SPEAK) != null)
                {
                    ZoomInLeftActor.transform.SetLocalScale(0.6f);
                    ZoomInLeftActor.rectTransform.SetAnchoredPosY(-24);
                    ZoomInLeftActor.overrideSprite = bottom.GetPortraitByMood(MoodType.SPEAK);
                }
                else
                {
                    ZoomInLeftActor.overrideSprite = bottom.portraitSprite;
                }

                ZoomInLeftActor.gameObject.SetActive(true);
                ZoomLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

                ZoomInRightActor.gameObject.SetActive(false);

            }
            else
            {

                // On the right the flag takes precedence over the SPEAK portrait, and that image
                // keeps the default framing.
                if (useSecondImageForSecondActor)
                {
                    ZoomInRightActor.overrideSprite = bottom.portraits[0].sprite;
                }
                else if (bottom.GetPortraitByMood(MoodType.SPEAK) != null)
                {
                    ZoomInRightActor.transform.SetLocalScale(0.6f);
                    ZoomInRightActor.rectTransform.SetAnchoredPosY(-24);
                    ZoomInRightActor.overrideSprite = bottom.GetPortraitByMood(MoodType.SPEAK);
                }
                else
                {
                    ZoomInRightActor.overrideSprite = bottom.portraitSprite;
                }


                ZoomInRightActor.gameObject.SetActive(true);
                ZoomRigthTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

                ZoomInLeftActor.gameObject.SetActive(false);



            }

            // Each stage starts from the completion callback of the previous one, so the order is
            // fixed and no stage is skipped.
            FadeOut(Cover, UI.FadeFast
                , () =>
                {
                    
                    RevealCharacters(new RevealCharactersConfig(ZoomText, firstText, UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
                    {
                            
                        AdditionalDelayOnCompletionCallback = 1,
                        CallbackOnCompletionAfterPause = () =>
                        {
                            FadeInOut(new FadeConfiguration(FadeConfiguration.FadeType.IN)
                            {

                                FadeInDuration = UI.FadeMedium,
                                MovingInEase = Ease.OutExpo,
                                Canvas = LayoutZoomIn,
                                Callback = () =>
                                {
                                    RevealCharacters(new RevealCharactersConfig(ZoomInText, secondText,UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
                                    {

                                        CallbackOnCompletionAfterPause = () =>
                                        {
                                            
                                            // The only place closeEnabled turns true; the click
                                            // mode changes only when it was SIMPLE_NO_CLICK, other
                                            // modes are kept.
                                            closeEnabled = true;
                                            if (DialogueUIManager.I.WhichClick() == WhichClicksToListen.SIMPLE_NO_CLICK)
                                            {
                                                DialogueUIManager.I.SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                                            }
                                        }
                                    });

                                    // Node audio starts when the zoom panel has faded in, while
                                    // the second text is still typing.
                                    DialogueUIManager.I.PlayNodeAudios();
                                }
                            }
                                     );

                        }
                    });

                });
        }

        /// <summary>
        /// The asking actor goes left or right like the top speaker of the zoom layout; the
        /// choosing side is fixed and the buttons appear after a delay.
        /// </summary>
        private void ShowChoiceLayout(Actor first, bool isFirstLeft, bool useSecondImageForSecondActor ,string firstText, System.Collections.Generic.List<NodeContentInfo> latestNodeParsedTexts)
        {
            GlobalUISettings UI = FVManager.I().UISettings;
            ChoiceQuestionTextLeft.text = "";
            ChoiceQuestionTextRight.text = "";

            ChoiceLeftTail.fillAmount = 0;
            ChoiceRightTail.fillAmount = 0;

            ChoiceQuestionBackground.color = first.color;

            if (isFirstLeft)
            {
                ChoiceQuestionLeftActor.overrideSprite = first.portraitSprite;
                ChoiceQuestionLeftActor.gameObject.SetActive(true);
                ChoiceLeftTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

                ChoiceQuestionRightActor.gameObject.SetActive(false);
            }
            else
            {
                ChoiceQuestionRightActor.overrideSprite = first.portraitSprite;

                if (useSecondImageForSecondActor)
                {
                    ChoiceQuestionRightActor.overrideSprite = first.portraits[0].sprite;
                }
                else
                {
                    ChoiceQuestionRightActor.overrideSprite = first.portraitSprite;
                }

                ChoiceQuestionRightActor.gameObject.SetActive(true);
                ChoiceRightTail.DOFillAmount(1, 0.5f).SetEase(Ease.InOutSine);

                ChoiceQuestionLeftActor.gameObject.SetActive(false);
            }

            // The choosing side always shows this actor's colour and portrait, whoever asked the
            // question.
            Actor Rocco = Actor.ByName("Rocco");
            ChoiceBackground.color = Rocco.color;
            ChoiceLeftActor.overrideSprite = Rocco.portraitSprite;
            ChoiceLeftActor.gameObject.SetActive(true);

            int i = 0;

            // Each of the three slots is hidden, then shown only if a text exists for it; texts
            // past the third get no button.
            for (i = 0; i < 3; i++)
            {
                ChoiceNode[i].gameObject.SetActive(false);
                if (i < latestNodeParsedTexts.Count)
                {

                    Button choiceButton = ChoiceNode[i];

                    choiceButton.GetComponentsInChildren<TextMeshProUGUI>(true).First().text = latestNodeParsedTexts[i].parsedText;
                    choiceButton.gameObject.SetActive(true);
                    choiceButton.GetComponent<CanvasGroup>().alpha = 0;

                    // Buttons appear at 2.0, 2.3 and 2.6 s, each with a sound, a fade and a scale
                    // punch 0.1 s later.
                    DOVirtual.DelayedCall(2 + (i * 0.3f), () =>
                    {
                        FVAudioManager.Play("PRRR");
                        choiceButton.GetComponent<CanvasGroup>().DOFade(1, UI.FadeFast);
                        DOVirtual.DelayedCall(0.1f, () =>
                        {
                            choiceButton.gameObject.transform.DOPunchScale(new Vector3(0.2f, 0.2f), 0.2f, 10);
                        });
                    });
                }
            }

            // closeEnabled is never set by this layout, so CloseSpecial stays a no-op and closing
            // goes through CloseSpecialFromCode.
            FadeOut(Cover, UI.FadeFast, ()=>
            { RevealCharacters(new RevealCharactersConfig(isFirstLeft ? ChoiceQuestionTextLeft : ChoiceQuestionTextRight, firstText, UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)); });
        }

        /// <summary>
        /// Skips the closeEnabled gate, the sound, the haptic and NextStep; it does nothing once
        /// SpecialLayout is inactive.
        /// </summary>
        public void CloseSpecialFromCode()
        {

            if (SpecialLayout.gameObject.activeSelf)
            {
                DoCloseSpecial();
            }
        }
        /// <summary>
        /// The flag is cleared before NextStep so a second tap during the close cannot advance the
        /// dialogue again.
        /// </summary>
        public void CloseSpecial()
        {
            if (!closeEnabled) { return; }
            FVAudioManager.Play("POP");
            PlatformHapticManager.I.TriggerImpactMedium();

            closeEnabled = false;

            DialogueManager.I.NextStep();

            DoCloseSpecial();
        }

        private void DoCloseSpecial()
        {
            GlobalUISettings UI = FVManager.I().UISettings;

            // Sub-layouts are hidden and the flag cleared only while fully covered; the root
            // object is hidden after the cover fades out, and the starting snapshot is restored at
            // the covered moment.
            FadeInCallback(Cover, UI.FadeFast, ()=>
            {
                SpecialLayoutActive = false;

                ZoomInLayout.gameObject.SetActive(false);
                ChoiceLayout.gameObject.SetActive(false);

                FadeOut(Cover, UI.FadeFast, () =>
                {

                    SpecialLayout.gameObject.SetActive(false);
                });

                DeAudioManager.GetMixerGroup(DeAudioGroupId.Master).audioMixer.FindSnapshot("startingSnapshot").TransitionTo(0.5f);
            });
        }
    }
}
