/*
 * Drives the title screen. Awake picks a headphones hint from the device language and freezes the
 * coach animation. Update waits for SimpleGameManager and a one-shot setup gate, then starts
 * music, runs the logo sequence (skipped in the editor), resolves the UI language and fades in the
 * start panel. The logo chain ends in WelcomeMessage, whose delayed call closes the headphones
 * overlay, and PanelTransitionIn re-enables the coach animator from its fade callback. The public
 * button handlers each block repeat clicks with their own flag. DoContinue, NewGame and
 * DoSingleMatch change scene inside the callback they pass to PanelTransitionOut.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
  public class IntroManager : MonoBehaviour
  {
    /// <summary>
    /// Logo splash group. LogoRoller fades and scales Image1 and Image2 in turn, and the panel is
    /// deactivated at the end. Image3 is scaled by WelcomeMessage.
    /// </summary>
    [DeHeader("Launching")]
    [DeEmptyAlert]
    public CanvasGroup LogosPanel;
    [DeEmptyAlert]
    public Image Image1;
    [DeEmptyAlert]
    public Image Image2;
    [DeEmptyAlert]
    public Image Image3;

    /// <summary>
    /// Headphones overlay shown by WelcomeMessage. FootballDramaLogoMessageClose fades the message
    /// group first and this canvas one FadeFast later.
    /// </summary>
    [DeEmptyAlert]
    public CanvasGroup UseEarphoneCanvas;
    [DeEmptyAlert]
    public CanvasGroup UseEarphoneCanvasMessage;
    [DeEmptyAlert]
    public TextMeshProUGUI UseEarphoneText;

    [DeHeader("Start")]

    [DeEmptyAlert]
    public CanvasGroup LanguagePanel;
    [DeEmptyAlert]
    public CanvasGroup StartPanel;
    /// <summary>
    /// Hidden in Update whenever FVManager.I().Production is true.
    /// </summary>
    [DeEmptyAlert]
    public Canvas TestCanvas;
    /// <summary>
    /// Its Animator is disabled in Awake and enabled again only in the callback that
    /// PanelTransitionIn passes to TT.FadeOut.
    /// </summary>
    [DeEmptyAlert]
    public Animator CoachIntroAnim;

    [DeHeader("Play")]
    [DeEmptyAlert]
    public TextMeshProUGUI NewGameIntroText;
    [DeEmptyAlert]
    public TextMeshProUGUI NewGameText;
    [DeEmptyAlert]
    public TextMeshProUGUI OpenLanguage;
    [DeEmptyAlert]
    public CanvasGroup OpenSettings;

    [DeEmptyAlert]
    public TextMeshProUGUI SingleMatchIntroText;
    [DeEmptyAlert]
    public TextMeshProUGUI ContinueText;

    /// <summary>
    /// Update makes this interactable only when a saved game exists. DoContinue and NewGame disable
    /// it together with the new-game button, so a second press cannot start another scene load.
    /// </summary>
    [DeEmptyAlert]
    public Button ContinueButton;
    [DeEmptyAlert]
    public Button NewGameButton;

    [DeEmptyAlert]
    public Button LanguageButton;
    [DeEmptyAlert]
    public CanvasGroup LanguageContainer;

    [DeEmptyAlert]
    public Transform Root;

    /// <summary>
    /// Transition cover. PanelTransitionIn starts it at alpha 1 and PanelTransitionOut starts it at
    /// alpha 0.
    /// </summary>
    [DeEmptyAlert]
    public CanvasGroup OpenClosePanel;


    /// <summary>
    /// Confirmation shown by Warning when DoNewGame finds an existing save.
    /// </summary>
    [DeHeader("Warning")]
    [DeEmptyAlert][SerializeField]
    private CanvasGroup WarningPanel;
    [DeEmptyAlert][SerializeField]
    private TextMeshProUGUI WarningText;
    [DeEmptyAlert][SerializeField]
    private CanvasGroup WarningBox;
    [DeEmptyAlert][SerializeField]
    private TextMeshProUGUI CancelText;
    [DeEmptyAlert][SerializeField]
    private TextMeshProUGUI SureText;

    [DeEmptyAlert]
    [SerializeField]
    private Image OutlinePanelBorder;

    /// <summary>
    /// Never reset, so DoSingleMatch can act only once per instance of this component.
    /// </summary>
    private bool singleMatchClicked;

    /// <summary>
    /// One-shot gate. Update runs its setup block only while IsToBeSetupped is true, and
    /// SetupCompleted clears it on that first pass.
    /// </summary>
    private Setuppable Setup;

    /// <summary>
    /// Re-entry guards. isContinuing is never cleared. isLangChoice is cleared when the
    /// LanguagePanel fade in DOChooseLanguage completes.
    /// </summary>
    private bool isContinuing = false;
    private bool isLangChoice = false;

    /// <summary>
    /// isNewGame guards DoNewGame until Warning's fade callback clears it. newGame guards NewGame
    /// and stays set once set.
    /// </summary>
    private bool isNewGame = false;
    private bool newGame = false;

    private void Awake()
    {
      // Creates the gate that Update polls.
      Setup = Setuppable.NewInstance();
      VoidTapCollector.RestoreScale();
      // The hint follows the device language, not I18n, because the I18n language is resolved only
      // later in Update. Any unlisted language gets the English text.
      switch (Application.systemLanguage)
      {
        case SystemLanguage.Italian:
          UseEarphoneText.text = "Usa le cuffie per una esperienza migliore.";
          break;
        case SystemLanguage.French:
          UseEarphoneText.text = "Utilise ton casque pour une expérience meilleure.";
          break;
        case SystemLanguage.Spanish:
          UseEarphoneText.text = "Usa auriculares para una mejor experiencia.";
          break;
        case SystemLanguage.Russian:
          UseEarphoneText.text = "Пользуйся наушниками для лучшей игры.";
          break;
        case SystemLanguage.German:
          UseEarphoneText.text = "Genieße das Spiel am besten mit Kopfhörern.";
          break;
        case SystemLanguage.Portuguese:
          UseEarphoneText.text = "Use o fone de ouvido para uma experiência melhor.";
          break;
        case SystemLanguage.ChineseTraditional:
          UseEarphoneText.text = "使用耳机可获得更好的体验。";
          break;
        case SystemLanguage.Chinese:
          UseEarphoneText.text = "使用耳机可获得更好的体验。";
          break;
        case SystemLanguage.ChineseSimplified:
          UseEarphoneText.text = "使用耳机可获得更好的体验。";
          break;
        default:
          UseEarphoneText.text = "Use headphones for a better experience.";
          break;
      }
      // Only the hint text depends on the platform. WelcomeMessage still shows the surrounding
      // overlay on every platform.
      if (Application.isMobilePlatform)
      {
        UseEarphoneText.gameObject.SetActive(true);
      }
      else
      {
        UseEarphoneText.gameObject.SetActive(false);
      }
      // Held frozen until PanelTransitionIn enables it.
      CoachIntroAnim.gameObject.GetComponent<Animator>().enabled = false;
    }

    void Update()
    {
      // Nothing happens until SimpleGameManager is ready. After that, the setup block below runs
      // at most once.
      if (SimpleGameManager.NotReadyYet())
        return;
      if (Setup.IsToBeSetupped())
      {
        // Marked complete before anything else, so a later frame cannot repeat this block.
        // Observers are not notified.
        Setup.SetupCompleted(notifyObserver: false);
        // Zeroed so that the DOFade to 1 below starts from invisible.
        StartPanel.alpha = 0;

        FVAudioManager.Play("META_SPACE_THEME", true);
        FVAudioManager.Play("CROWD", true);
        DOTween.Kill("TWEEN_LOADER");

        // The editor skips the logo chain and shows the welcome overlay at once. Player builds run
        // LogoRoller, which calls WelcomeMessage when it ends.
        if (Application.isEditor)
        {
          LogosPanel.gameObject.SetActive(false);
          WelcomeMessage();
        }
        else
        {
          LogoRoller();
        }

        if (FVManager.I().Production)
        {
          TestCanvas.gameObject.SetActive(false);
        }

        // Language precedence: a saved LANG key wins. Otherwise, if FVState.ChoseLanguage is
        // already set, I18n keeps its current language. Otherwise the device language maps to a
        // code: SystemLanguage.German gives DE, all three Chinese variants give CH, and anything
        // unlisted gives EN.
        if (LocalAndCloudSaveLoad.KeyExists("LANG"))
        {
          OL.I18n.CurrentLanguage = LocalAndCloudSaveLoad.I.GetString("LANG");
        }
        else
        {
          if (FVState.ChoseLanguage)
          {
          }
          else
          {
            switch (Application.systemLanguage)
            {
              case SystemLanguage.Italian:
                OL.I18n.CurrentLanguage = "IT";
                break;
              case SystemLanguage.French:
                OL.I18n.CurrentLanguage = "FR";
                break;
              case SystemLanguage.German:
                OL.I18n.CurrentLanguage = "DE";
                break;
              case SystemLanguage.Spanish:
                OL.I18n.CurrentLanguage = "ES";
                break;
              case SystemLanguage.Portuguese:
                OL.I18n.CurrentLanguage = "PT";
                break;
              case SystemLanguage.Russian:
                OL.I18n.CurrentLanguage = "RU";
                break;
              case SystemLanguage.ChineseTraditional:
                OL.I18n.CurrentLanguage = "CH";
                break;
              case SystemLanguage.Chinese:
                OL.I18n.CurrentLanguage = "CH";
                break;
              case SystemLanguage.ChineseSimplified:
                OL.I18n.CurrentLanguage = "CH";
                break;
              default:
                OL.I18n.CurrentLanguage = "EN";
                break;
            }
          }
        }

        // Applies the resolved code through SetDefaultLanguage. That call sets ChoseLanguage,
        // reloads dialogue and already runs TranslateIntroLabels, so the call below is a second
        // pass.
        SetDefaultLanguage(OL.I18n.CurrentLanguage);
        LanguagePanel.gameObject.SetActive(false);

        TranslateIntroLabels();

        StartPanel.gameObject.SetActive(true);
        DOTweenModuleUI.DOFade(StartPanel, 1, FVManager.I().UISettings.FadeFast);

        if (LocalAndCloudSaveLoad.I.ExistsSavedGame())
        {
          ContinueButton.interactable = true;
        }
        else
        {
          ContinueButton.interactable = false;
        }
      }
    }

    /// <summary>
    /// Timed chain. After 0.2 s, Image1 fades in over 0.5 s, holds 1 s and fades out over 0.5 s,
    /// ending at 2 s, in step with its 2 s scale to 1.2. When that scale completes, Image2 repeats
    /// the same pattern. When Image2's scale completes, the panel fades out over 0.5 s.
    /// </summary>
    void LogoRoller()
    {
      DOVirtual.DelayedCall(0.2f, () =>
      {
        DOTweenModuleUI.DOFade(Image1, 1, 0.5f).OnComplete(() =>
        {
          DOVirtual.DelayedCall(1, () =>
          {
            DOTweenModuleUI.DOFade(Image1, 0, 0.5f);
          });
        });
        Image1.transform.DOScale(1.2f, 2).OnComplete(() =>
        {
          DOTweenModuleUI.DOFade(Image2, 1, 0.5f).OnComplete(() =>
          {
            DOVirtual.DelayedCall(1, () =>
            {
              DOTweenModuleUI.DOFade(Image2, 0, 0.5f);
            });
          });
          Image2.transform.DOScale(1.2f, 2).OnComplete(() =>
          {
            DOTweenModuleUI.DOFade(LogosPanel, 0, 0.5f).OnComplete(() =>
            {
              LogosPanel.gameObject.SetActive(false);
            });
            // Starts alongside the panel fade rather than after it, and WelcomeMessage itself
            // deactivates LogosPanel immediately.
            WelcomeMessage();
          });
        });
      });

    }

    void WelcomeMessage()
    {
      LogosPanel.gameObject.SetActive(false);

      UseEarphoneCanvas.alpha = 1;
      UseEarphoneCanvas.gameObject.SetActive(true);

      PanelTransitionIn();
      Image3.transform.DOScale(1.1f, 4);
      // Overlay close delay: 4.5 s on mobile and 4.0 s elsewhere for player builds or when
      // Production is set. Only a non-production editor session gets 0.5 s.
      DOVirtual.DelayedCall(!Application.isEditor || FVManager.I().Production ? (Application.isMobilePlatform ? 4.5f : 4.0f) : 0.5f, () =>
      {
        FootballDramaLogoMessageClose();
      });
    }

    /// <summary>
    /// Reads every label from I18n's current language, so the language must be set before calling.
    /// StoryStateManager then retranslates its own texts.
    /// </summary>
    void TranslateIntroLabels()
    {
      NewGameIntroText.text = I18n.T("NEW_GAME_INTRO");
      NewGameText.text = I18n.T("NEW_GAME");
      ContinueText.text = I18n.T("CONTINUE_GAME");
      SingleMatchIntroText.text = I18n.T("SINGLE_MATCH_INTRO");
      WarningText.text = I18n.T("NEW_GAME_WARNING");
      CancelText.text = I18n.T("CANCEL");
      SureText.text = I18n.T("SURE");
      OpenLanguage.text = I18n.T("SETTINGS_LANGUAGE");

      StoryStateManager.I.Translate();
    }

    /// <summary>
    /// Makes the cover fully opaque and activates Root before handing the cover to TT.FadeOut over
    /// FadeMedium. The coach animator is enabled from that call's callback.
    /// </summary>
    public void PanelTransitionIn()
    {
      OpenClosePanel.alpha = 1;
      Root.gameObject.SetActive(true);
      TT.FadeOut(OpenClosePanel, FVManager.I().UISettings.FadeMedium, () =>
      {
        CoachIntroAnim.gameObject.GetComponent<Animator>().enabled = true;
      });
    }

    /// <summary>
    /// Starts the cover at 0 and hands it to TT.FadeIn over FadeFast. The callback is forwarded,
    /// and callers put their scene changes in it.
    /// </summary>
    public void PanelTransitionOut(System.Action callback = null)
    {
      OpenClosePanel.alpha = 0;
      TT.FadeIn(OpenClosePanel, FVManager.I().UISettings.FadeFast, false, 2, 0.5f, 1, callback);
    }

    public void PanelTransitionInOut(System.Action callback = null)
    {
    }

    public void PanelTransitionReset()
    {
      OpenClosePanel.alpha = 0;
    }

    /// <summary>
    /// Locks both start buttons before the transition. In the callback, the current story step is
    /// read only after RestoreState. With ShowStateBefore, the intro flag is set and the scene
    /// changes at once. Otherwise the story state is shown first and the scene changes from its
    /// callback.
    /// </summary>
    public void DoContinue()
    {
      if (isContinuing)
      {
        return;
      }

      isContinuing = true;
      NewGameText.transform.parent.GetComponent<Button>().interactable = false;
      ContinueButton.interactable = false;

      PanelTransitionOut(() =>
      {
        LocalAndCloudSaveLoad.I.RestoreState();
        if (FVManager.I().CurrentStoryStep.ShowStateBefore)
        {
          StoryStateManager.ShowIntro = true;
          Out();
        }
        else
        {
          StoryStateManager.I.ShowStoryState(false, () =>
          {
            Out();
          });
        }
      });
    }
    /// <summary>
    /// Loads the scene named by the current story step's Scene value.
    /// </summary>
    void Out()
    {
      SceneChanger.ChangeScene(FVManager.I().CurrentStoryStep.Scene.ToString());
    }

    /// <summary>
    /// Runs the cover transition out, then after FadeMedium runs it in again with the language
    /// panel open.
    /// </summary>
    public void DOChooseLanguage()
    {
      if (isLangChoice)
      {
        return;
      }
      isLangChoice = true;

      PanelTransitionOut();
      DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () =>
      {
        PanelTransitionIn();

        OpenSettings.alpha = 0;

        // Includes inactive labels. All are reset to white, then the one whose parent is named
        // LANGUAGE_ plus the upper-cased current code (LANGUAGE_FR for FR) is tinted yellow.
        TextMeshProUGUI[] texts = LanguagePanel.GetComponentsInChildren<TextMeshProUGUI>(true);
        foreach (var item in texts)
        {
          item.color = Color.white;
          if (item.transform.parent.name == "LANGUAGE_" + I18n.CurrentLanguage.ToUpper())
          {
            item.color = FVManager.I().UISettings.Yellow;
          }
        }

        LanguagePanel.gameObject.SetActive(true);
        LanguageContainer.alpha = 1;
        // Zero duration shows the panel at once. The tween is used for its completion callback,
        // which re-enables DOChooseLanguage.
        DOTweenModuleUI.DOFade(LanguagePanel, 1, 0).OnComplete(() =>
        {
          isLangChoice = false;
        });
      });
    }

    /// <summary>
    /// With a save present, the player must confirm through the warning panel; otherwise NewGame
    /// runs directly. Without a save, isNewGame stays set.
    /// </summary>
    public void DoNewGame()
    {
      if (isNewGame)
      {
        return;
      }

      isNewGame = true;

      if (LocalAndCloudSaveLoad.I.ExistsSavedGame())
      {
        Warning();
      }
      else
      {
        NewGame();
      }
    }

    void Warning()
    {
      var s = FVManager.I().UISettings;
      TT.FadeInCallback(WarningPanel, s.FadeFast, () =>
      {
        isNewGame = false;
      });
      // The box is placed at world Y 5, then moved to local Y 0 over 0.5 s with OutExpo, so it
      // slides into place.
      WarningBox.transform.position = new Vector3(0, 5, 0);
      WarningBox.alpha = 1;
      WarningBox.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Hides the warning and puts the box back at its start position, so the next Warning slides in
    /// the same way.
    /// </summary>
    public void CancelNewGame()
    {
      var s = FVManager.I().UISettings;
      TT.FadeOut(WarningPanel, s.FadeFast);
      WarningBox.alpha = 0;
      WarningBox.transform.position = new Vector3(0, 5, 0);
    }

    public void NewGame()
    {
      if (newGame)
      {
        return;
      }

      newGame = true;
      NewGameText.transform.parent.GetComponent<Button>().interactable = false;
      ContinueButton.interactable = false;

      // Leaves single-match mode and advances the story. If the step reached is INTRO, it is ended
      // and the next one set, so a new game starts past it.
      FVManager.I().SingleMatch = false;
      PlotManager.SetNextStoryStep();

      if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.INTRO)
      {
        PlotManager.EndCurrentAndSetNextStoryStep();
      }

      PanelTransitionOut(() =>
      {
        // The save is deleted only here, just before the scene change, so cancelling earlier keeps
        // it.
        LocalAndCloudSaveLoad.I.DeleteSavedGame();
        SceneChanger.ChangeScene(FVManager.I().CurrentStoryStep.Scene.ToString());
      });
    }

    public void DoSingleMatch()
    {
      if (singleMatchClicked)
      {
        return;
      }
      singleMatchClicked = true;

      var F = FVManager.I();

      F.SingleMatch = true;
      // Two TECHNICAL cards are added to F.Rocco's inventory, each chosen with CardsGained. The
      // transition callback then removes the FV_StepName key and loads the MatchReport scene.
      F.Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, FVManager.I().CardsGained));
      F.Rocco.AddCardToInventory(CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, FVManager.I().CardsGained));

      PanelTransitionOut(() =>
      {
        LocalAndCloudSaveLoad.I.DeleteKey("FV_StepName");
        SceneChanger.ChangeScene(PlotManager.Scene.MatchReport.ToString());
      });
    }

    public void SetDefaultLanguage(string language)
    {
      // Marks the choice as made and passes the code to SettingsManager before anything reads
      // I18n.CurrentLanguage.
      FVState.ChoseLanguage = true;
      SettingsManager.I.ChangeLanguage(language);
      // The mapping reads I18n.CurrentLanguage, not the argument. Any unlisted code, such as EN,
      // keeps the English default.
      SystemLanguage sysLanguage = SystemLanguage.English;
      switch (I18n.CurrentLanguage)
      {
        case "IT":
          sysLanguage = SystemLanguage.Italian;
          break;
        case "FR":
          sysLanguage = SystemLanguage.French;
          break;
        case "DE":
          sysLanguage = SystemLanguage.German;
          break;
        case "ES":
          sysLanguage = SystemLanguage.Spanish;
          break;
        case "PT":
          sysLanguage = SystemLanguage.Portuguese;
          break;
        case "RU":
          sysLanguage = SystemLanguage.Russian;
          break;
        case "CH":
          sysLanguage = SystemLanguage.Chinese;
          break;
      }

      // Reloads the CAT_DIALOGUE step's dialogue project in the mapped language as a coroutine on
      // this component, and switches the dialogue manager to that language.
      StartCoroutine(FVManager.I().LoadOutspoken((StoryStepConfig.StoryStep.Get(StoryStepConfig.StepName.CAT_DIALOGUE).Dialogue).projectPath, sysLanguage));
      DG.Outspoken.OutspokenManager.SwitchLanguage(sysLanguage);

      TranslateIntroLabels();

      OuterCanvasesManager.I.DoSetupAfterSceneSetups();

      // Close sequence, repeated in CloseLaguages. The list fades out over 0.3 s. After 0.2 s,
      // LanguagePanel goes to TT.FadeOut and OpenSettings fades back in.
      DOTweenModuleUI.DOFade(LanguageContainer, 0, 0.3f);
      DOVirtual.DelayedCall(0.2f, () =>
      {
        TT.FadeOut(LanguagePanel, FVManager.I().UISettings.FadeFast);

        DOTweenModuleUI.DOFade(OpenSettings, 1, 0.3f);
      });
    }

    /// <summary>
    /// Runs the same close sequence as SetDefaultLanguage without changing the language.
    /// </summary>
    public void CloseLaguages()
    {
      DOTweenModuleUI.DOFade(LanguageContainer, 0, 0.3f);
      DOVirtual.DelayedCall(0.2f, () =>
      {
        TT.FadeOut(LanguagePanel, FVManager.I().UISettings.FadeFast);

        DOTweenModuleUI.DOFade(OpenSettings, 1, 0.3f);
      });
    }

    /// <summary>
    /// Retranslates the labels before SettingsManager closes, so a language change made in settings
    /// shows on the intro.
    /// </summary>
    public void CloseSettings()
    {
      TranslateIntroLabels();
      SettingsManager.I.CloseSettings();
    }

    /// <summary>
    /// Activates the outline border, then closes the overlay in two steps: the message group first,
    /// and the whole canvas one FadeFast later.
    /// </summary>
    public void FootballDramaLogoMessageClose()
    {
      OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);
      TT.FadeOut(UseEarphoneCanvasMessage, FVManager.I().UISettings.FadeFast);
      DOVirtual.DelayedCall(FVManager.I().UISettings.FadeFast, () =>
      {
        TT.FadeOut(UseEarphoneCanvas, FVManager.I().UISettings.FadeFast);
      });
    }
  }
}
