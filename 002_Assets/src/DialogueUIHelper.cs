/*
 * Drives an abstract dialogue screen through three stages: intro, actor entrance and node display.
 * SetupDialogueUI resets per-dialogue state, resolves the two actors, sets portraits, background
 * and audio, and shows the intro card. CloseDialogueIntro is then reached either directly or
 * through CloseIntro. It fades in the actor area, and EnterActors slides the portraits in and
 * starts the dialogue. Each node is then drawn by DisplayNodeContentsAfterImageIfAny as
 * full-screen text, a speech balloon or up to three choices, after an optional popup from
 * DisplayFullScreenImage; it reads one-shot OutVar values and clears them. InsertNewBaloon stacks
 * balloons and reports Karma, Chaos and NPCRel changes, while SetWhichClick gates the input state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using DG.Tweening;
using OL;
using UnityEngine;
using UnityEngine.UI;
using static FootballDrama.StoryStepConfig;
using Debug = UnityEngine.Debug;

namespace FootballDrama {
    public abstract class DialogueUIHelper : MonoBehaviour {

        /// <summary>
        /// Balloons that MoveCurrentBalloonsUp shifts upward each time a new balloon is inserted;
        /// SetupDialogueUI replaces it with an empty list.
        /// </summary>
        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public List<Balloon> OldBalloons;

        /// <summary>
        /// The newest balloon; when the next one is inserted it is first marked read through
        /// AddCurrentBalloonAndGetHeight.
        /// </summary>
        public Balloon FocusedNodeBalloon;

        public DialogueNode LatestNode;
        public string LatestNodeActorGuid;
        public List<NodeContentInfo> LatestNodeParsedTexts;

        /// <summary>
        /// Moved to a point ahead of SimpleGameTimeManager.GameElapsedTime whenever a balloon is
        /// inserted (two seconds) and again when it finishes fading in.
        /// </summary>
        protected float FocusedNodeLastTimeShaken = 0;

        /// <summary>
        /// Records what was last put in focus: BALLOON on every inserted balloon, CHOICES once
        /// choice buttons are shown.
        /// </summary>
        protected enum ShakeState { NONE, BALLOON, CHOICES }
        protected ShakeState shakeState = ShakeState.NONE;

        public enum WhichClicksToListen { NONE, SIMPLE_NO_CLICK, SIMPLE_CLICK, CHOICE_NO_CLICK, CHOICE_CLICK }

        /// <summary>
        /// Current input state; only SetWhichClick writes it, so the choice states below stay
        /// locked.
        /// </summary>
        WhichClicksToListen whichClicks;

        /// <summary>
        /// Both choice states lock the value. From CHOICE_NO_CLICK the only accepted move is to
        /// CHOICE_CLICK. From CHOICE_CLICK the only accepted move is to NONE, and only when
        /// fromChoiceClick is true. For example, with the state at CHOICE_CLICK,
        /// SetWhichClick(SIMPLE_CLICK) is silently ignored. Any other current state takes any new
        /// value.
        /// </summary>
        public void SetWhichClick(WhichClicksToListen which, bool fromChoiceClick = false) {
            if (whichClicks == WhichClicksToListen.CHOICE_NO_CLICK && which != WhichClicksToListen.CHOICE_CLICK) {
                return;
            }
            if (whichClicks == WhichClicksToListen.CHOICE_CLICK) {
                if (which != WhichClicksToListen.NONE || !fromChoiceClick) {
                    return;
                }
            }
            whichClicks = which;
        }

        public WhichClicksToListen WhichClick() {
            return whichClicks;
        }

        /// <summary>
        /// Set true when a node starts displaying. It is cleared once a triggering balloon has
        /// faded in, or once the choice buttons have faded in.
        /// </summary>
        public bool DisplayingNode = false;

        /// <summary>
        /// Rect of the balloon inserted before the current one. It is updated only after the
        /// fade-in delay, so MoveCurrentBalloonsUp still sees the earlier balloon's height.
        /// </summary>
        protected RectTransform previousBalloon = null;
        public string LoadImageAfterPreviousNode = null;
        protected GlobalUISettings UI;
        protected DialogueUIElements DUI;
        protected Setuppable SetupAndIntro;

        protected bool moraleCloseEnabled = false;
        protected bool consequencesCloseEnabled = false;

        /// <summary>
        /// True while a popup image or a full-screen text node is shown; false for ordinary text
        /// and choice nodes.
        /// </summary>
        protected bool showingFullScreenNode = false;

        /// <summary>
        /// Last reported stat values, reset to zero per dialogue; balloon feedback shows the
        /// difference between OutVar and these.
        /// </summary>
        protected int latestKarmaValue = 0;
        protected int latestChaosValue = 0;
        protected int latestNPCRelValue = 0;
        
        /// <summary>
        /// Set to ZOOM_IN_NORMAL by a text node that consumes a ZOOM_IN or REACTED_TO_CHOICE
        /// layout.
        /// </summary>
        public TriggerType LatestLayoutValueNotChoiceNode = TriggerType.NORMAL;

        /// <summary>
        /// Guards CloseIntro so the intro closes at most once per dialogue.
        /// </summary>
        protected bool didCloseDialogue = false;

        /// <summary>
        /// Resets the screen for a new dialogue and starts the intro sequence. Later stages run
        /// from tween and DelayedCall callbacks, so this returns before the dialogue actually
        /// begins.
        /// </summary>
        public void SetupDialogueUI(Dialogue dialogue) {
            this.DUI.IntroductionCoverGroup.alpha = 0;
            didCloseDialogue = false;
            // Without a short description the intro closes itself below, so marking it closed
            // turns a later CloseIntro call into a no-op.
            if (!FVManager.I().CurrentStoryStep.HasShortDesc) {
                didCloseDialogue = true;
            }

            var coverGroup = this.DUI.IntroductionCoverGroup;

            // Cover fades in first; the intro cover group follows only once the cover is opaque.
            DialogueUIElements.I.Cover.DOFade(1, UI.FadeFast).OnComplete(() => {
                DUI.IntroductionCoverGroup.DOFade(1, UI.FadeFast);
            });

            latestChaosValue = 0;
            latestKarmaValue = 0;
            latestNPCRelValue = 0;
            // Inventory items are only hidden, not removed; DisplayNodeContentsAfterImageIfAny
            // reactivates them by name.
            foreach (Transform child in DUI.InventoryRoot) {
                child.gameObject.SetActive(false);
            }
            foreach (Transform child in DUI.BalloonsContainer) {
                Destroy(child.gameObject);
            }
            OldBalloons = new List<Balloon>();
            SetWhichClick(WhichClicksToListen.NONE);

            // Duration 0 moves the portraits instantly off to the sides by PixelsToSlideActorIn,
            // the first to the left and the second to the right, so EnterActors can slide them
            // back in.
            DUI.FirstActorImage.rectTransform.DOAnchorPosX(DUI.FirstActorImage.rectTransform.anchoredPosition.x - DUI.PixelsToSlideActorIn, 0);
            DUI.SecondActorImage.rectTransform.DOAnchorPosX(DUI.SecondActorImage.rectTransform.anchoredPosition.x + DUI.PixelsToSlideActorIn, 0);

            var currentStory = FVManager.I().CurrentStoryStep;

            DialogueInstanceHelper.SetupVarsBeforeDialogue();

            List<Actor> actors = Actor.GetAll();
            Actor firstActor = null;
            Actor secondActor = null;
            // Matches Unity object names against the step's actor IDs; if several actors share a
            // name, the last one in the list wins. Either actor being absent throws below.
            foreach (var act in actors) {
                if (act.name == currentStory.FirstActor.ActorID) {
                    firstActor = act;
                }
                if (act.name == currentStory.SecondActor.ActorID) {
                    secondActor = act;
                }
            }
            if (firstActor == null) {
                throw new Exception("Could not find actor with ID " + currentStory.FirstActor.ActorID);
            }
            if (secondActor == null) {
                throw new Exception("Could not find actor with ID " + currentStory.SecondActor.ActorID);
            }

            Animator firstAnim = DUI.FirstActorImage.GetComponent<Animator>();
            Animator secondAnim = DUI.SecondActorImage.GetComponent<Animator>();
            // Animators stay off so the portrait sprites set here are shown; AnimateActor turns
            // one on when a node requests an animation.
            firstAnim.enabled = false;
            secondAnim.enabled = false;
            
            DUI.FirstActorName.text = currentStory.FirstActor.GetName();
            DUI.FirstActorImage.overrideSprite = firstActor.portraitSprite;
            DUI.SecondActorName.text = currentStory.SecondActor.GetName();
            // Only the second actor can get a random portrait; Random.Range with ints excludes the
            // upper bound, so the index stays within the list.
            if (currentStory.RandomizeActors) {
                DUI.SecondActorImage.overrideSprite = secondActor.portraits[UnityEngine.Random.Range(0, secondActor.portraits.Count)].sprite;
            } else {
                DUI.SecondActorImage.overrideSprite = secondActor.portraitSprite;
            }

            // A missing background sprite keeps the current one, but the colour is always applied.
            if (currentStory.BackgroundImage != null) {
                DUI.DialogueContainer.overrideSprite = currentStory.BackgroundImage;
            }
            DUI.DialogueContainer.color = currentStory.BackgroundColour;

            // Music and sound effect both start 0.3 s later, through the same path.
            if (!currentStory.AudioID.IsNullOrWhitespace() || !currentStory.SfxID.IsNullOrWhitespace()) {
                DOVirtual.DelayedCall(0.3f, () => {
                    // Fades the background group out over 0.7 s, restores its remembered volume,
                    // then plays the new tracks at that volume without a fade-in; otherwise both
                    // are crossfaded over 1.5 s.
                    if (currentStory.DoNotFadeInAudio) {
                        var originalVol = DeAudioManager.GetAudioGroup(FVAudioManager.AudioGroup.AUDIO_BG).volume;
                        FVAudioManager.FadeOut(FVAudioManager.AudioGroup.AUDIO_BG, 0.7f, () => {
                            DeAudioManager.GetAudioGroup(FVAudioManager.AudioGroup.AUDIO_BG).volume = originalVol;
                            if (!currentStory.AudioID.IsNullOrWhitespace()) {
                                FVAudioManager.Play(currentStory.AudioID, true);
                            }
                            if (!currentStory.SfxID.IsNullOrWhitespace()) {
                                FVAudioManager.Play(currentStory.SfxID, true);
                            }
                        });
                    } else {
                        if (!currentStory.AudioID.IsNullOrWhitespace()) {
                            FVAudioManager.Crossfade(currentStory.AudioID, true, 1.5f);
                        }
                        if (!currentStory.SfxID.IsNullOrWhitespace()) {
                            FVAudioManager.Crossfade(currentStory.SfxID, true, 1.5f);
                        }
                    }
                });
            }

            DialogueUIElements.I.Cover.DOFade(0, 0.5f);

            var fixedDisplay = DUI.IntroFixedDisplay;
            // With an intro sprite the card animates in after 0.5 s of unscaled time: scale, a
            // punch tagged "BadgeAnimation", a sound, a quarter flip and back, then an image
            // shake.
            if (currentStory.StepIntro != null) {
                var introSprite = currentStory.StepIntro;
                DOVirtual.DelayedCall(0.5f, () => {
                    coverGroup.gameObject.SetActive(true);
                    coverGroup.transform.DOScale(1f, 0.3f).OnComplete(() => {
                        coverGroup.transform.DOScale(1f, 0.2f).SetEase(Ease.OutExpo);
                    });

                    coverGroup.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.1f, 1, 0.3f).SetId("BadgeAnimation").OnComplete(() => {

                        FVAudioManager.Play("CARD_FAIL", false);
                        coverGroup.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
                            coverGroup.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad);
                            DUI.IntroductionImage.transform.DOShakePosition(0.5f, 20f, 4, 0, true);
                        });
                    });
                }, ignoreTimeScale: true);
                DUI.IntroductionImage.overrideSprite = introSprite;
                DUI.IntroductionTitle.text = I18n.T(dialogue.title);
                DUI.IntroductionShortDesc.text = "";
                // The description key is built from the step number and revealed one character at
                // a time a second later; closing is then left to CloseIntro.
                if (FVManager.I().CurrentStoryStep.HasShortDesc) {
                    var charConfig =
                        new TT.RevealCharactersConfig(DUI.IntroductionShortDesc,
                                                      I18n.T($"STEP_SHORT_DESC_{FVManager.I().CurrentStoryStep.Step}"),
                                                      FVManager.I().UISettings.TextCharWriteSpeedSlow,
                                                      FVManager.I().UISettings.TextCharInducedPause);

                    DOVirtual.DelayedCall(1f, () => {
                        TT.RevealCharacters(charConfig);

                        DOVirtual.DelayedCall(1f, () => {
                            coverGroup.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.3f, 1, 0.3f);
                        });
                    }, ignoreTimeScale: true);
                } else {
                    // With no description the intro closes on its own after IntroFixedDisplay
                    // seconds.
                    CloseDialogueIntro(currentStory, fixedDisplay);
                }
            } else {
                // Without an intro sprite the card is hidden, its texts cleared, and the actors
                // come in after only FadeFast.
                coverGroup.gameObject.SetActive(false);
                DUI.IntroductionTitle.text = "";
                DUI.IntroductionShortDesc.text = "";
                fixedDisplay = UI.FadeFast;
                CloseDialogueIntro(currentStory, fixedDisplay);
            }

            DUI.Introduction.gameObject.SetActive(true);
            DUI.IntroductionCoverGroup.DOFade(1, UI.FadeFast);
            DUI.DialogueIntroductionBackground.alpha = 0;
            DUI.DialogueIntroductionBackground.gameObject.SetActive(true);
        }

        /// <summary>
        /// Closes the intro at once, with zero delay, unless it was already closed or closes
        /// itself.
        /// </summary>
        public void CloseIntro() {
            if (didCloseDialogue) {
                return;
            }
            didCloseDialogue = true;
            var story = FVManager.I().CurrentStoryStep;

            var fixedDisplay = 0f;
            CloseDialogueIntro(story, fixedDisplay);
        }

        /// <summary>
        /// Waits coverDuration of unscaled time, then shows the actor area. It fades the cover in
        /// and hides the intro under it, fades the cover out and calls EnterActors.
        /// </summary>
        void CloseDialogueIntro(StoryStepConfig.StoryStep currentStory, float coverDuration) {
            DOVirtual.DelayedCall(coverDuration, () => {
                DUI.DialogueActorsAndBalloons.gameObject.SetActive(true);

                // Alpha is set to 1 before the fade, so the intro panel appears at once;
                // DisplayNodeContentsAfterImageIfAny later detects this to pick its fade speed.
                if (currentStory.FirstNodeIsIntro) {
                    DUI.DialogueIntroduction.alpha = 1;
                    DUI.DialogueIntroduction.gameObject.SetActive(true);
                    DUI.DialogueIntroduction.DOFade(1f, DUI.IntroFadeoutTime / 4);
                }
                DUI.Cover.DOFade(1, UI.FadeMedium).OnComplete(() => {
                    DUI.Introduction.gameObject.SetActive(false);

                    DUI.Cover.DOFade(0, UI.FadeFast);
    
                    EnterActors();
                });
            }, ignoreTimeScale: true);
        }

        /// <summary>
        /// Brings in the full-screen layer and the actors. Only after the slide and one more second
        /// does it mark setup complete, enable simple clicks and start the current dialogue.
        /// </summary>
        void EnterActors() {
            
            DUI.FullScreenDialogue.DOFade(1, UI.FadeMedium);
            DUI.FullScreenDialogue.gameObject.SetActive(true);
            
            DUI.DialogueActorsAndBalloons.alpha = 1;

            // The smoke image is the first actor's child tagged TT.SecondImage; it starts
            // invisible and fades to 30% after half a second.
            var smoke = DUI.FirstActorImage.gameObject.FindGameObjectChildWithTag(TT.SecondImage).GetComponent<Image>();
            smoke.SetAlpha(0);
            DOVirtual.DelayedCall(0.5f, () => {
                smoke.DOFade(0.3f, UI.FadeFast);
            });
            // Slides each portrait 600 px toward the centre over one second, opposite to the
            // offsets applied in SetupDialogueUI.
            DUI.FirstActorImage.rectTransform.DOAnchorPosX(DUI.FirstActorImage.rectTransform.anchoredPosition.x + 600, 1f);
            DUI.SecondActorImage.rectTransform.DOAnchorPosX(DUI.SecondActorImage.rectTransform.anchoredPosition.x - 600, 1f).OnComplete(() => {
                DOVirtual.DelayedCall(1f, () => {
                    SetupAndIntro.SetupCompleted();
                    SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                    DialogueManager.I.CurrentDialogue.Start(null, false);
                });
            });
        }

        /// <summary>
        /// Shows a popup image and chains into DisplayNodeContentsAfterImageIfAny once it has faded
        /// out. Throws if no sprite is registered under name.
        /// </summary>
        protected void DisplayFullScreenImage(string name) {
            showingFullScreenNode = true;
            Sprite imageSprite = FVManager.I().ImagesForDialogues.GetSpriteForTag(name);
            DUI.PopupImage.overrideSprite = imageSprite ?? throw new Exception("ImagesForDialogues " + name + " resource not found");
            if (!OutVar.ImageColor.IsNullOrWhitespace()) {
                DUI.PopupImage.color = OutVar.ImageColor.HexToColor();
            } else {
                DUI.PopupImage.color = Color.white;
            }
            
            
            Animator animator = DUI.PopupImageContainer.GetComponent<Animator>();
            
            // Starting small, turned half round and transparent gives the spin-and-grow entrance
            // below.
            DUI.PopupImage.transform.SetLocalScale(0.3f);
            DUI.PopupImage.transform.Rotate(0, 0, 180);
            
            DUI.PopupImage.SetAlpha(0f);

            if (!OutVar.PopupAnimation.IsNullOrWhitespace()) {
                // Enum.Parse is case-sensitive and throws on a name that is not a PopupAnimation
                // member.
                PopupAnimation animToggle = (PopupAnimation)Enum.Parse(typeof(PopupAnimation), OutVar.PopupAnimation);
                animator.SetInteger("AnimationTypePopup", (int)animToggle);
                animator.enabled = true;
            } else {
                animator.enabled = false;            
            }

            // PopupAnimation is one-shot and is cleared here; ShowImageFor and ImageColor are not
            // reset by this method.
            OutVar.PopupAnimation = null;
            DUI.PopupImageContainer.FadeInCallback(UI.FadeSlow, () => {
                    DUI.PopupImage.DOFade(1, 0.5f);
                    DUI.PopupImage.transform.DOScale(1.05f, 0.5f).SetEase(Ease.OutExpo).OnComplete(() => {
                        DUI.PopupImage.transform.DOScale(1f, 0.5f);
                    });
                    DUI.PopupImage.transform.DORotate(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.OutExpo);
                    
                    // Hold time defaults to 3 s; a non-zero ShowImageFor replaces it, e.g. 5 keeps
                    // the image up for 5 s of unscaled time.
                    float duration = 3;
                    if (OutVar.ShowImageFor != 0) {
                        duration = OutVar.ShowImageFor;
                    }
                    DOVirtual.DelayedCall(duration, () => {
                        DUI.PopupImage.transform.DORotate(new Vector3(0, 0, 180), 0.3f).SetEase(Ease.OutExpo).OnComplete(() => {
                            // Resets rotation after the spin-out so the next popup's 180 degree
                            // Rotate starts from zero.
                            DUI.PopupImage.transform.localEulerAngles = Vector3.zero;
                        });
                        DUI.PopupImage.transform.DOScale(.3f, 0.3f);


                        DUI.PopupImageContainer.FadeOut(UI.FadeFast, () => {
                            DisplayNodeContentsAfterImageIfAny();
                        });
                    }, ignoreTimeScale: true);
                });
        }

        /// <summary>
        /// Renders the latest node from LatestNode, LatestNodeActorGuid and LatestNodeParsedTexts.
        /// The full-screen layout advances on its own; text and choice nodes wait on click states
        /// set here.
        /// </summary>
        protected void DisplayNodeContentsAfterImageIfAny() {
            DisplayingNode = true;
            
            var m = DialogueUIManager.I;
            var fvInstance = FVManager.I();
            
            if (!OutVar.Inventory.IsNullOrWhitespace()) {
                // Reactivates the inventory child whose name matches OutVar.Inventory, punches
                // this object, then clears the value so it fires once.
                DialogueUIElements.I.InventoryRoot.Search(OutVar.Inventory).gameObject.SetActive(true);

                this.transform.DOPunchScale(new Vector3(0.7f, 0.7f, 0), 0.35f, 10,20f);
                OutVar.Inventory = null;
            }

            if (!OutVar.FirstActorAnimation.IsNullOrWhitespace()) {
                AnimateActor(OutVar.FirstActorAnimation, DUI.FirstActorImage);
            }

            if (!OutVar.SecondActorAnimation.IsNullOrWhitespace()) {
                AnimateActor(OutVar.SecondActorAnimation, DUI.SecondActorImage);
            }

            // Actor animation requests are consumed per node, whether or not they were set.
            OutVar.FirstActorAnimation = null;
            OutVar.SecondActorAnimation = null;
            
            // Full-screen text uses only the first parsed text.
            if (DialogueManager.I.CurrentLayout == TriggerType.FULL_SCREEN) {
                showingFullScreenNode = true;
                DUI.FullScreenText.enableWordWrapping = OutVar.EnableWordWrapping;
                if (!OutVar.TextColor.IsNullOrWhitespace()) {
                    DUI.FullScreenText.color = OutVar.TextColor.HexToColor();
                } else {
                    DUI.FullScreenText.color = Color.white;
                }


                DUI.FullScreenText.text = LatestNodeParsedTexts[0].parsedText;

                // Insert a balloon on the full screen screen to also display the text in full screen
                string actorGuid = m.LatestNode.GetActor().name;
                // The balloon is added only when the speaker is one of the two step actors, so the
                // line also stays in the balloon history. It passes no trigger and no delays.
                if (actorGuid == fvInstance.CurrentStoryStep.FirstActor.ActorID ||
                    actorGuid == fvInstance.CurrentStoryStep.SecondActor.ActorID) {
                    InsertNewBaloon(m.LatestNode.GetActor(), LatestNodeParsedTexts[0].parsedText, false, 0, 0);
                }
                
                DUI.DialogueIntroductionBackground.alpha = 0;
                
                // The intro panel can already be fully visible when FirstNodeIsIntro opened it in
                // CloseDialogueIntro; then it is not faded again and the background fades slowly.
                var alreadyVisible = Mathf.Approximately(DUI.DialogueIntroduction.alpha, 1f);
                if (!alreadyVisible) {
                    DUI.DialogueIntroduction.gameObject.SetActive(true);
                    DUI.DialogueIntroduction.DOFade(1, UI.FadeFast);
                }
                
               
                PlayNodeAudios();

                // Scale is reset instantly, then the text grows to 1.2 over three seconds.
                DUI.FullScreenText.transform.DOScale(new Vector3(1, 1, 0.3f), 0);
                DUI.FullScreenText.transform.DOScale(new Vector3(1.2f, 1.2f, 0.3f), 3f);
                DUI.DialogueIntroductionBackground.DOFade(1, alreadyVisible ? UI.FadeSlow : UI.FadeFast).OnComplete(() => {
                        // Hold time is IntroBalloonDuration plus a per-character cost. For
                        // example, 2 + 50 characters × 0.05 = 4.5 s of unscaled time, after which
                        // the background fades out and the dialogue advances. Length counts every
                        // character of the string, including any markup.
                        DOVirtual.DelayedCall(OutVar.IntroBalloonDuration + DUI.FullScreenText.text.Length * UI.TextCharWriteSpeedFast, () => {
                                DUI.DialogueIntroductionBackground.DOFade(0, UI.FadeMedium).OnComplete(() => {
                                    DialogueManager.I.NextStep();
                                    DUI.FullScreenText.transform.DOScale(new Vector3(1, 1, 1), 0);                                    
                                });
                            },ignoreTimeScale: true);
                    }); 
                    
            } else {
                showingFullScreenNode = false;
                DUI.DialogueIntroduction.DOFade(0, UI.FadeSlow).OnComplete(() => {
                        DUI.DialogueIntroduction.gameObject.SetActive(false);
                    });
                // Node types other than Text and Choice show nothing here, and DisplayingNode
                // stays true.
                switch (LatestNode.type) {
                    case DialogueNodeType.Text:
                        SetWhichClick(WhichClicksToListen.SIMPLE_NO_CLICK);

                        // SetWhichClick ignores the request while a choice state is locked, so the
                        // text node is not displayed in that case.
                        if (WhichClick() != WhichClicksToListen.SIMPLE_NO_CLICK) {
                            return;
                        }
                        
                        var actor = Actor.ByGuid(LatestNodeActorGuid);
                        string content = LatestNodeParsedTexts[0].parsedText;

                        bool useCallback = false;
                        // A ZOOM_IN layout applies to one node only: it enables clicks at once,
                        // drops to ZOOM_IN_NORMAL and notifies SpecialLayoutManager.
                        if (DialogueManager.I.CurrentLayout == TriggerType.ZOOM_IN) {
                            SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);

                            DialogueManager.I.CurrentLayout = TriggerType.ZOOM_IN_NORMAL;
                            LatestLayoutValueNotChoiceNode = TriggerType.ZOOM_IN_NORMAL;
                            
                            SpecialLayoutManager.I.MetSpecialLayoutNode(SpecialLayoutManager.Layout.ZOOM_IN);
                        } else if (DialogueManager.I.CurrentLayout == TriggerType.REACTED_TO_CHOICE) {
                            SetWhichClick(WhichClicksToListen.CHOICE_NO_CLICK);
                            
                            DialogueManager.I.CurrentLayout = TriggerType.ZOOM_IN_NORMAL;
                            LatestLayoutValueNotChoiceNode = TriggerType.ZOOM_IN_NORMAL;
                            
                            SpecialLayoutManager.I.MetSpecialLayoutNode(SpecialLayoutManager.Layout.CHOICE);
                        } else {
                            useCallback = true;
                        }
                        
                        // callbackSooner runs synchronously inside InsertNewBaloon, so normal text
                        // becomes clickable before its balloon finishes fading in.
                        InsertNewBaloon(actor, content, true, DUI.BeforeFadingInNewBalloon, DUI.AfterFadedInNewCallbackDelay, callbackSooner:() => {
                                if (useCallback && WhichClick() == WhichClicksToListen.SIMPLE_NO_CLICK) {
                                    SetWhichClick(WhichClicksToListen.SIMPLE_CLICK);
                                }
                            });
                        break;
                    case DialogueNodeType.Choice:
                        SetWhichClick(WhichClicksToListen.CHOICE_NO_CLICK);

                        DUI.ChoicesContainer.alpha = 0;
                        DUI.ChoicesContainer.gameObject.SetActive(true);
                        
                        // There are exactly three choice buttons; parsed texts beyond three are
                        // ignored and unused buttons are hidden.
                        for (int i = 0; i < 3; i++) {
                            if (i < LatestNodeParsedTexts.Count) {
                                var button = DUI.ChoiceNode[i];
                                string choice = LatestNodeParsedTexts[i].parsedText;
                                // Includes inactive children so a hidden button's label can be set
                                // before it is activated.
                                button.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).
                                    First().text = choice;
                                button.gameObject.SetActive(true);

                                DOVirtual.DelayedCall(0.5f, () => {
                                    button.gameObject.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f);
                                });
                            } else {
                                DUI.ChoiceNode[i].gameObject.SetActive(false);
                            }
                        }
                        shakeState = ShakeState.CHOICES;

                        // Clicks on choices are only enabled once the container is fully faded in.
                        DUI.ChoicesContainer.DOFade(1, DUI.ChoiceFadeInTime).OnComplete(() => {
                            DisplayingNode = false;
                            SetWhichClick(WhichClicksToListen.CHOICE_CLICK);
                        });
                        break;

                }
            }
        }
        
        /// <summary>
        /// Enum.Parse throws on an unknown name. NONE only resets the parameter to 0 and leaves the
        /// animator's enabled state as it was.
        /// </summary>
        void AnimateActor(string animationParamName, Image ActorImage){
            ActorAnimation animToggle = (ActorAnimation)Enum.Parse(typeof(ActorAnimation), animationParamName);
            var actorAnimator = ActorImage.GetComponent<Animator>();
            
            if (animToggle == ActorAnimation.NONE) {
                actorAnimator.SetInteger("AnimationTypeActor", 0);
                return;
            }
            
            actorAnimator.SetInteger("AnimationTypeActor", (int)animToggle);
            actorAnimator.enabled = true;
        }

        /// <summary>
        /// Names are trimmed and upper-cased before lookup; music crossfades over 3 s. Each value
        /// is cleared so it plays once per node.
        /// </summary>
        public void PlayNodeAudios(){
            if (!OutVar.AudioBG.IsNullOrWhitespace()) {
                FVAudioManager.Crossfade(OutVar.AudioBG.Trim().ToUpper(), true, 3);
                OutVar.AudioBG = null;
            }
            if (!OutVar.AudioFX.IsNullOrWhitespace()) {
                FVAudioManager.Play(OutVar.AudioFX.Trim().ToUpper());
                OutVar.AudioFX = null;
            }
            if (!OutVar.AudioFXTwo.IsNullOrWhitespace()) {
                FVAudioManager.Play(OutVar.AudioFXTwo.Trim().ToUpper());
                OutVar.AudioFXTwo = null;
            }
        }
        
        /// <summary>
        /// Marks the focused balloon read; returns 0 when there is none, as on the first balloon of
        /// a dialogue.
        /// </summary>
        protected float AddCurrentBalloonAndGetHeight() {
            if (this.FocusedNodeBalloon == null) {
                return 0;
            }
            return this.FocusedNodeBalloon.SetReadAndGetHeight();
        }

        /// <summary>
        /// Shifts every old balloon up by half the previous height, half the new height and 30 px
        /// of padding. For example, heights 100 and 60 give 50 + 30 + 30 = 110. With no previous
        /// balloon the new height is used twice.
        /// </summary>
        protected void MoveCurrentBalloonsUp() {
            var h = ((RectTransform)FocusedNodeBalloon.BackgroundImage.transform).sizeDelta.y;
            var prevHeight = h;
            if (previousBalloon != null) {
                prevHeight = previousBalloon.sizeDelta.y;
            }
            
            foreach (var balloon in this.OldBalloons) {
                balloon.MoveUp(
                    h: prevHeight / 2 + // Prev half height (gets center of Prev Balloon)
                    h / 2 + // Next half height (gets center of Next Balloon)
                    30, // Padding
                    translation: 150); // Rate of movement scaled (negative means inverse)
            }
        }

        /// <summary>
        /// Bobs the speaking actor's portrait down 20 px and back. The return tween reads the
        /// position when the first finishes, so it ends where it started.
        /// </summary>
        protected void ShakeActor() {
            if (LatestNodeActorGuid.IsNullOrWhitespace()) {
                return;
            }

            var actor = Actor.ByGuid(LatestNodeActorGuid);
            if (actor != null) {
                bool isLeft = IsLeft(actor);
                var talked = isLeft ? DUI.FirstActorImage : DUI.SecondActorImage;

                var diff = 20;

                talked.rectTransform.DOAnchorPosY(talked.rectTransform.anchoredPosition.y - diff, DUI.ShakeActorDuration).OnComplete(() => {
                    talked.rectTransform.DOAnchorPosY(talked.rectTransform.anchoredPosition.y + diff, DUI.ShakeActorDuration);
                });
            }
        }
        
        /// <summary>
        /// A null actor is logged and treated as the left (first) actor; any actor whose name is
        /// not FirstActor's ID counts as right.
        /// </summary>
        protected bool IsLeft(Actor actor) {
            if (actor == null) {
                DG.Debugging.Delogger.Log("IsLeft", "actor null");
                return true;
            }
            return actor.name == FVManager.I().CurrentStoryStep.FirstActor.ActorID;
        }
        
        /// <summary>
        /// Marks the old focused balloon read, creates and sets up a hidden new one, and moves
        /// older balloons up. After beforeFadingInNewBalloon seconds it fades the new balloon in
        /// over that same duration. Then it releases the node and possibly auto-advances, and after
        /// afterFadedInNewCallbackDelay it runs callback and stat feedback.
        /// </summary>
        protected void InsertNewBaloon(Actor actor, string content, bool addTrigger, float beforeFadingInNewBalloon,
                                       float afterFadedInNewCallbackDelay, Action callback = null, Action callbackSooner = null) {
            var isLeft = IsLeft(actor);
            AddCurrentBalloonAndGetHeight();
            FocusedNodeBalloon = Instantiate(DUI.BalloonPrefab, DUI.BalloonsContainer, false);
            FocusedNodeBalloon.BalloonGroup.alpha = 0;

            FocusedNodeBalloon.Setup(left: isLeft, showTail: true, color: actor.secondaryColor, content: content, addTrigger: addTrigger);
            
            FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + 2;
            shakeState = ShakeState.BALLOON;
            MoveCurrentBalloonsUp();

            if (callbackSooner != null) {
                callbackSooner();
            }
            DOVirtual.DelayedCall(beforeFadingInNewBalloon, () => {
                // last captures this balloon now, so feedback still lands on it even if a newer
                // balloon becomes focused before the callback fires.
                previousBalloon = FocusedNodeBalloon.transform as RectTransform;
                var last = previousBalloon.GetComponent<Balloon>();
                FocusedNodeBalloon.BalloonGroup.transform.DOPunchScale(new Vector3(-0.3f, -0.3f), 0.3f,6,3);
                FocusedNodeBalloon.BalloonGroup.DOFade(1, beforeFadingInNewBalloon).OnComplete(() => {
                        FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DialogueUIElements.I.BalloonShakeAfterTime;
                        float delayAfterFirstShake = 0.4f;

                        DOVirtual.DelayedCall(delayAfterFirstShake, callback:() => { 
                            // Only balloons created with addTrigger clear DisplayingNode;
                            // full-screen copies leave it set.
                            if (addTrigger) {
                                DisplayingNode = false;
                            }
                            
                            // Auto-next only in consecutive normal
                            if (LatestNode.type == DialogueNodeType.Text && 
                                LatestNode.GetNextContentNode() != null && LatestNode.GetNextContentNode().type == DialogueNodeType.Choice
                                && WhichClick() == WhichClicksToListen.SIMPLE_NO_CLICK) {
                              DialogueManager.I.NextStep();
                            }                            
                        });

                        // Stat feedback only runs when a callback was passed.
                        if (callback != null) {
                            DOVirtual.DelayedCall(afterFadedInNewCallbackDelay,  () => {
                                    callback();
                                    // Feedback
                                    if (OutVar.Karma != latestKarmaValue) {
                                        if (last != null) {
                                            last.AddFeedback(Balloon.EffectType.KARMA, OutVar.Karma - latestKarmaValue);
                                        }
                                        latestKarmaValue = OutVar.Karma;
                            
                                    }
                                    if (OutVar.Chaos != latestChaosValue) {
                                        if (last != null) {
                                            last.AddFeedback(Balloon.EffectType.CHAOS, OutVar.Chaos - latestChaosValue);
                                        }
                                        latestChaosValue = OutVar.Chaos;
                                    }
                                    if (OutVar.NPCRel != latestNPCRelValue) {
                                        if (last != null) {
                                            last.AddFeedback(Balloon.EffectType.NPC, OutVar.NPCRel - latestNPCRelValue);
                                        }
                                        latestNPCRelValue = OutVar.NPCRel;
                                    }
                                });
                        }
                });
            });
            
        }
    }
}
