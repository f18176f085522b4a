/*
 * Runs the dialogue screen from intro to exit. It keeps a single instance, shakes the focused
 * balloon or the choice buttons on a timer, and shows each node, adding a full-screen image first
 * when one is queued. It also takes choice and continue taps, which it passes to DialogueManager,
 * and plays the ending sequence. Taps are refused unless play is running, setup is done, the
 * expected click mode is set and no node is still displaying. The ending runs as a chain:
 * EndDialogue, then MoraleRead, then ConsequencesRead, then WonCardFeedback or ReadCardsOK. The
 * moraleCloseEnabled and consequencesCloseEnabled flags are cleared on entry to their steps, so
 * extra taps are ignored until the sequence sets them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DG.Outspoken;
using OL;
using DG.DeExtensions;
using FootballDrama;
using DG.DeInspektor.Attributes;
using DG.DeInspektor;
using TT = OL.TT;

namespace FootballDrama
{
  public class DialogueUIManager : DialogueUIHelper
  {

    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static DialogueUIManager I;

    void Awake()
    {
      if (I == null)
      {
        I = this;
        // SetupAndIntro is created only on the kept instance; ChoiceClicked and GoOnClicked ignore
        // input until it reports IsSetupped.
        SetupAndIntro = Setuppable.NewInstance();
      } else
      {
        Debug.Log("DialogueUIManager DUPLICATED!");
        Destroy(gameObject);
      }
    }

    void Start()
    {
      // assignments
      UI = FVManager.I().UISettings;
      // UI and DUI are read by every other method here, so they must be set before Update or any
      // click handler uses them.
      DUI = DialogueUIElements.I;
      // init
      
      shakeState = ShakeState.NONE;
      
      // The cover is switched on and faded to full opacity over 0.5 seconds, hiding the screen
      // behind it.
      DUI.Cover.gameObject.SetActive(true);
      DUI.IntroductionImage.SetAlpha(1);
      DUI.Cover.DOFade(1, 0.5F);
    }

    void Update()
    {
      if (!FVManager.I().FrameworkAndPlayState.IsRunning()) return;

      // Shake checks run only on every fifth frame; at 60 fps that is 12 checks per second.
      if ( Time.frameCount % 5 != 0) return;
      
      // No shakes while a special layout or a full-screen node image is showing.
      if ( !SpecialLayoutManager.I.SpecialLayoutActive && !showingFullScreenNode )
      {
        switch ( shakeState)
        {
          case ShakeState.NONE:
            break;
          case ShakeState.BALLOON:
            // FocusedNodeLastTimeShaken holds the next allowed shake time; for example, with
            // elapsed time 10 and BalloonShakeAfterTime 4, the next shake comes after 14.
            if ( SimpleGameTimeManager.GameElapsedTime > FocusedNodeLastTimeShaken )
            {
              FVAudioManager.Play( "SHAKE_2"); 
              FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DUI.BalloonShakeAfterTime;
              ((RectTransform)FocusedNodeBalloon.transform).DOPunchAnchorPos(
                new Vector2( TT.PosOrNegRND()*5, 20F), 0.2F, 10, 1).SetLoops(2); 
            }
            break;
          case ShakeState.CHOICES:
            if ( SimpleGameTimeManager.GameElapsedTime > FocusedNodeLastTimeShaken )
            {
              FocusedNodeLastTimeShaken = SimpleGameTimeManager.GameElapsedTime + DUI.BalloonShakeAfterTime;
              // Each active choice node gets a delay 0.4 seconds longer than the one before; three
              // active nodes shake at 0, 0.4 and 0.8 seconds, and inactive nodes add no delay.
              float addDelay = 0F;
              foreach (var chNode in DUI.ChoiceNode)
              {
                if ( chNode.isActiveAndEnabled )
                {
                  // The lambda captures chNode for this iteration, because a C# foreach variable
                  // is new on each pass.
                  DOVirtual.DelayedCall(addDelay, 
                    () => 
                    {
                      FVAudioManager.Play( "SHAKE_1"); 
                      ((RectTransform)chNode.transform).DOPunchAnchorPos(
                        new Vector2( 0, 20F), 0.2F, 10, 1).SetLoops(2); 
                    }
                    );
                  addDelay += 0.4F;
                }
              }
            }
            break;
        }
      }
    }

    public void DisplayNodeContents()
    {
      // RoccoBlink
      if (OutVar.RoccoBlink)
      {
        // The flag is cleared so one request builds one blink loop. Random.Range(5,12) with ints
        // picks 5 to 11 once, and every repeat of the endless loop reuses that delay.
        OutVar.RoccoBlink = false;
        Image blinker = DUI.FirstActorImage.gameObject.
          FindGameObjectChildWithTag(TT.FirstImage).GetComponent<Image>();
        blinker.SetAlpha(0);
        DOVirtual.DelayedCall(UnityEngine.Random.Range(5,12),
          () =>
          {
            // A zero-duration fade shows the blink image at once; it fades out over 0.2 seconds
            // after a 0.3 second wait.
            blinker.DOFade( 1, 0);
            DOVirtual.DelayedCall(0.3F, 
              () => blinker.DOFade(0, 0.2F));
          }).SetLoops(-1);
      }

    // An image set to load before this node wins. Otherwise the image queued by the previous node
    // is used. With neither, the popup is hidden and the contents are shown at once.
    if (!string.IsNullOrEmpty( OutVar.LoadImageBefore))
    {
      DisplayFullScreenImage( OutVar.LoadImageBefore);
      
    } else if ( !string.IsNullOrEmpty( LoadImageAfterPreviousNode)) 
    {
      DisplayFullScreenImage( LoadImageAfterPreviousNode);
      // Cleared so the queued image is shown only once.
      LoadImageAfterPreviousNode = null;
    } else
    {
      DUI.PopupImageContainer.gameObject.SetActive(false);
      DisplayNodeContentsAfterImageIfAny();
    }
    
    // Saved after the branch, so this node's after-image is shown on the next DisplayNodeContents
    // call, not now.
    LoadImageAfterPreviousNode = OutVar.LoadImageAfter;
    }

    public void ChoiceClicked(int which)
    {
      if (!FVManager.I().FrameworkAndPlayState.IsRunning()) return;
      if ( !SetupAndIntro.IsSetupped() ) return;
      if ( WhichClick() != WhichClicksToListen.CHOICE_CLICK ) return;
      
      // if still playing some node, can't click on a choice
      if ( DisplayingNode) return;
      
      // Input is closed before any other work, so a second tap during the transition is ignored.
      SetWhichClick( WhichClicksToListen.NONE, true);
      
      if ( SpecialLayoutManager.I.SpecialLayoutActive) SpecialLayoutManager.I.CloseSpecialFromCode();
      
      // A list with fewer than two entries, or an index past its end, only hides the choices; for
      // example, Count 3 and which 3 gives 3 > 2 and returns. The click mode stays NONE.
      if ( LatestNodeParsedTexts == null || LatestNodeParsedTexts.Count < 2 || which > ( LatestNodeParsedTexts.Count - 1))
      {
        DUI.ChoicesContainer.FadeOut( UI.FadeFast, () => {});
        return;
      }
    
      FVAudioManager.Play( "POP"); PlatformHapticManager.I.TriggerImpactMedium();
    
      var actor = Actor.ByGuid( LatestNodeActorGuid);
    
      ShakeActor();
    
      var parsedText = LatestNodeParsedTexts[which];
    
      int i = 0;
      // The index counts every node, active or not; only the node at position which gets the
      // punch.
      foreach( var ch in DUI.ChoiceNode)
      {
        if (i == which) ch.transform.DOPunchScale( new Vector3( -0.2F, -0.2F), 0.2F, 1, 0.5F); // chosen button punch
        i++;
      }
     
      DUI.ChoicesContainer.FadeOut( UI.FadeFast, 
        // it's NOT necessary to wait for choices container to be faded out, but remains because not to lose timing balance
        () => {}); 
    
    // With NextChoiceNoGeneration set, no balloon with the chosen text is added and the dialogue
    // moves on at once. Otherwise it moves on in InsertNewBaloon's callback.
    if (OutVar.NextChoiceNoGeneration)
    {
      DisplayingNode = true;
      DialogueManager.I.NextChoice( which);
      PlayNodeAudios();
    } else
    {
      InsertNewBaloon(actor, parsedText.parsedText, false, 0.3F, 0.3F, 
        () => 
        {
          DialogueManager.I.NextChoice( which);
          PlayNodeAudios();
        });
    }
    
    // Reset on every valid choice, so the flag covers only the next choice.
    OutVar.NextChoiceNoGeneration = false;
    }

    /// <summary>
    /// Sends the focused balloon's transform, when there is one, so the tapped balloon gets the
    /// press punch.
    /// </summary>
    public void GoOnClicked ()
    {
      if ( WhichClick() != WhichClicksToListen.SIMPLE_CLICK) return;
      
      if ( FocusedNodeBalloon != null)
      {
        GoOnClicked(FocusedNodeBalloon.transform);
      } else
      {
        GoOnClicked(null);
      }
    }
    
    public void GoOnClicked(Transform button)
    {
      if (!FVManager.I().FrameworkAndPlayState.IsRunning()) return;
      if ( !SetupAndIntro.IsSetupped() ) return;
      // Checked again because this overload can also be called directly by a button.
      if ( WhichClick() != WhichClicksToListen.SIMPLE_CLICK) return;
      
      if ( DisplayingNode) return;
      
      SetWhichClick( WhichClicksToListen.NONE);
          
      if ( button != null) button.DOPunchScale( new Vector3( -0.2F, -0.2F), 0.2F, 1, 0.5F); 
      
      ShakeActor();
      FVAudioManager.Play( "POP"); PlayNodeAudios(); PlatformHapticManager.I.TriggerImpactMedium();
      
      DialogueManager.I.NextStep();
    }

    public void EndDialogue()
    {
      FVManager FVI = FVManager.I();
      
      this.DUI.DialogueIntroduction.gameObject.SetActive(false);
      
      shakeState = ShakeState.NONE;
      
      // The looped delayed call runs MoveCurrentBalloonsUp four times, SingleBalloonMoveUpTime
      // apart, to scroll the last balloons away.
      AddCurrentBalloonAndGetHeight();

      DOVirtual.DelayedCall( DUI.SingleBalloonMoveUpTime, 
        () => {
          MoveCurrentBalloonsUp();
      }).SetLoops(4, LoopType.Incremental).SetEase( Ease.Linear);
    
      // After 2 seconds the cover fades in and the actors slide 600 units out to each side. The
      // rest of the ending waits for the second actor's slide to complete.
      DOVirtual.DelayedCall(2, 
      () => {
        DUI.Cover.DOFade( 1, 0.5F);
        
        // The pillar's height is saved here, before it is dropped to -10 below, so it can rise
        // back to this height later.
        float pillarOrig = DUI.Pillar.transform.position.y;
        DUI.FirstActorImage.gameObject.FindGameObjectChildWithTag( TT.SecondImage).GetComponent<Image>().DOFade(0, UI.FadeMedium);
        DUI.FirstActorImage.rectTransform.DOAnchorPosX( DUI.FirstActorImage.rectTransform.anchoredPosition.x - 600, 1F);
        DUI.SecondActorImage.rectTransform.DOAnchorPosX( DUI.SecondActorImage.rectTransform.anchoredPosition.x + 600, 1F).OnComplete( 
          () => 
          {
            DialogueInstanceHelper.DialogueComputeKarmaChaos();
            DialogueInstanceHelper.DialogueComputeRelationshipChanges();
            FVI.CurrentStoryStep.CallbackOnActors();
            // Kept false so ConsequencesRead does nothing until MoraleRead's panel has faded in.
            consequencesCloseEnabled = false;
            DUI.Pillar.transform.DOMoveY( -10, 0);
 
            // show morale
            if ( !OutVar.FinalFeedback.IsNullOrWhitespace())
            {
              // The morale panel can't be closed until one second after its fade-in completes.
              moraleCloseEnabled = false;
              DUI.Morale.alpha = 0;
              DUI.Morale.gameObject.SetActive(true);
              DOVirtual.DelayedCall( 0.3F, () => 
              {
                DUI.Pillar.transform.DOMoveY( pillarOrig, 1F).SetEase( Ease.OutExpo).OnComplete( 
                  () => pillarOrig = DUI.Pillar.transform.position.y);
              });
              
              if ( FVI.CurrentStoryStep.UseSpecialLayoutForEnding)
              {
                DUI.MoraleText.text = "";
                DUI.MoraleText.gameObject.SetActive(false);
                DUI.SpecialLayoutTitleText.text = I18n.T( "GAZZETTINO_SHORT_NEWS_DRAMA");
                DUI.SpecialLayoutText.text = OutVar.FinalFeedback;
                DUI.MoraleSpecialLayout.transform.localScale = new Vector3( 0.3F, 0.3F, 1);
                DUI.MoraleSpecialLayout.gameObject.SetActive(true);
                DUI.Cover.DOFade( 0, 0.5F);
                DUI.MoraleSpecialLayout.DOFade( 1, 0.5F);
                DUI.MoraleSpecialLayout.transform.DORotate( new Vector3(0, 0,360), 0.7F, RotateMode.FastBeyond360).SetEase( Ease.OutExpo).OnComplete(
                  () => { 
                    DUI.MoraleSpecialLayout.transform.Rotate( 0, 0, 0);
                  });
                DUI.MoraleSpecialLayout.transform.DOScale( 1.05F, 0.5F).SetEase(Ease.OutExpo).OnComplete( 
                () => 
                {
                  DUI.MoraleSpecialLayout.transform.DOScale( 1F, 0.5F);
                });
              } else
              {
                DUI.MoraleSpecialLayout.gameObject.SetActive(false);
                DUI.MoraleText.text = OutVar.FinalFeedback;
                DUI.MoraleText.gameObject.SetActive(true);
              }

              DUI.Morale.DOFade(1, UI.FadeMedium).OnComplete( 
                () => 
                {                 
                  FVAudioManager.Crossfade( "DIALOGUE_END_PART_A", true);
                  DUI.Cover.DOFade( 0, 0.5F);
                  DUI.MoraleBallButton.gameObject.SetActive(true);
                  DOVirtual.DelayedCall(1, 
                    () => moraleCloseEnabled = true );
                });
            } else
            {
              // With no final feedback, the gate is opened first because MoraleRead returns at
              // once while it is false.
              moraleCloseEnabled = true;
              MoraleRead();
            }
          });
          
      });
    
    }

    public void MoraleRead()
    {
      if ( !moraleCloseEnabled) return;
      
      moraleCloseEnabled = false;
            
      // hide consequences
      if ( FVManager.I().CurrentStoryStep.HideConsequences)
      {
        consequencesCloseEnabled = true;
        ConsequencesRead();
      } else
      {
        PlatformHapticManager.I.TriggerImpactLight();
        
        DUI.MoraleText.gameObject.SetActive(false);
        
        DUI.ConsequencesTitle.text = I18n.T( "CONSEQUENCES_TITLE");
    
        DUI.ConsequencesCloser.gameObject.SetActive(false);
        
        // Text is built paragraph by paragraph. Random.Range(1,4) picks variant 1 to 3 and
        // Random.Range(1,3) picks 1 or 2. For example, Karma 2, Chaos 0 and NPCRel -1 give the
        // karma paragraph and one NPC_NEG variant that includes the second actor's name.
        string consequences = "";
        if ( OutVar.Karma != 0)
        {
          consequences = TT.AddNewParagraph( consequences, I18n.T( "CONSEQUENCES_KARMA"));
        }
        if ( OutVar.Chaos != 0)
        {
          consequences = TT.AddNewParagraph( consequences, I18n.T( "CONSEQUENCES_CHAOS"));
        }
        if ( OutVar.NPCRel < 0)
        {
          consequences = TT.AddNewParagraph( consequences, I18n.T( "CONSEQUENCES_NPC_NEG_%%_" + UnityEngine.Random.Range(1,4), FVManager.I().CurrentStoryStep.SecondActor.GetName()));
        } else if ( OutVar.NPCRel > 0)
        {
          consequences = TT.AddNewParagraph( consequences, I18n.T( "CONSEQUENCES_NPC_POS_%%_" + UnityEngine.Random.Range(1,4), FVManager.I().CurrentStoryStep.SecondActor.GetName()));
        }
        // The mysterious text is used only when no karma, chaos or relationship change added a
        // paragraph.
        if ( consequences.IsNullOrWhitespace()) consequences = TT.AddNewParagraph( consequences, I18n.T( "CONSEQUENCES_MYSTERIOUS_" + UnityEngine.Random.Range(1,3)));
        
        // Cleared before the fade so old text never shows; RevealCharacters types the new text
        // once the panel is in.
        DUI.ConsequencesText.text = "";
        DUI.Consequences.FadeInCallback( UI.FadeFast, 
          () => 
          { 
            DUI.Cover.DOFade( 0, 0.3F);
            DUI.Morale.gameObject.SetActive(false);
            DUI.ConsequencesCloser.GetComponent<ButtonBall>().InitialDelay = 1F;
            DUI.ConsequencesCloser.gameObject.SetActive(true);
            consequencesCloseEnabled = true;
            // insert text
            TT.RevealCharacters( 
              new TT.RevealCharactersConfig( DUI.ConsequencesText, consequences, UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
              {CallbackOnTypeEnded = () => {
                
              }});
            
          } 
        );
      }
    
    }
    
    public void ConsequencesRead()
    {
      if ( !consequencesCloseEnabled) return;
      
      consequencesCloseEnabled = false;
    
      PlatformHapticManager.I.TriggerImpactLight();

      // Both branches end at ReadCardsOK, because WonCard is given ReadCardsOK as its callback.
      var resultingCard = DialogueInstanceHelper.DialogueComputeResultingCard();
      if ( resultingCard != null)
      {
        WonCardFeedback( resultingCard);
      } else
      {
        ReadCardsOK();
      }
    }

    void WonCardFeedback( CardType cardType)
    {
      // show card! End dialogue at ReadCardsOK()

      DUI.Cover.DOFade( 0, 0.3F);
      // The actors and balloons are hidden so the won card shows alone.
      DUI.DialogueActorsAndBalloons.alpha = 0;
      WonCardManager.I.WonCard(I18n.T( "WON_CARD"), cardType, ReadCardsOK, false, () => 
        {
          DUI.ConsequencesCover.FadeIn( UI.FadeFast, false, 2F, 0.5F, 1F, null);
          DOVirtual.DelayedCall( 1F, 
            () => 
            {
              DUI.Consequences.gameObject.SetActive(false);
              DUI.OutlineImage.gameObject.SetActive(false);
              DUI.ConsequencesCover.DOFade( 0, UI.FadeFast);
            });
        });
    }
    
    public void ReadCardsOK()
    {

      PlatformHapticManager.I.TriggerImpactLight();
      
      // Last step of the chain: it ends the current story step and changes scene.
      PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
      
    }
    
  } // of DialogueUIManager

}
