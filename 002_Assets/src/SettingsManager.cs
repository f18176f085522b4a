/*
 * Drives the in-game settings and about panels through one scene instance reachable via the static
 * I. Escape or the settings button opens the panel, which pauses play, muffles the music with a
 * mixer snapshot and moves tagged 3D objects to local z -20. Closing reverses each step and
 * resumes play once the fade ends. The justClicked flag keeps opening and closing from overlapping
 * mid-fade, and settingsDisabled lets other code block opening. The user's resolution choice is
 * held in atRes, where -1 means fullscreen, and is applied through ApplySettings.
 */
using System;
using DG.Tweening;
using DG.DeExtensions;
using DG.DeAudio;
using UnityEngine;
using UnityEngine.UI;
using OL;
using TMPro;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
	public class SettingsManager : MonoBehaviour
{       
        [DeHeader("Settings", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] Transform SettingsButton;
        [DeEmptyAlert]
        [SerializeField] RectTransform OutlineBorder;
        [DeEmptyAlert]
        [SerializeField] CanvasGroup SettingsPanel;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI InfoText;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI Review;
        [DeEmptyAlert]
        [SerializeField] RectTransform ReviewButton;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI More;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI LanguageTitle;
        [DeEmptyAlert]
        [SerializeField] RectTransform VideoResolutionSection;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI VideoResolution;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI VideoResolutionIntro;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI AudioIntro;
        [DeEmptyAlert]
        [SerializeField] Slider AudioSlider;
        [DeEmptyAlert]
        [SerializeField] Image AudioOff;
        [DeEmptyAlert]
        [SerializeField] RectTransform Apply;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI ApplyText;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI RestartText;
        [DeEmptyAlert]
        [SerializeField] Transform QuitButton;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI QuitText;
        [DeEmptyAlert]
        [SerializeField] Image OutlinePanelBorder;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI RestoreTutorial;

        [DeHeader("About", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        [SerializeField] CanvasGroup InfoPanel;
        [DeEmptyAlert]
        [SerializeField] TextMeshProUGUI AboutText;
        [DeEmptyAlert]
        [SerializeField] ScrollRect InfoScrollView;

        /// <summary>
        /// Set while the panel is open or opening. CloseSettings does nothing unless it is true,
        /// and it is cleared only when setup runs or when the close fade completes.
        /// </summary>
        bool justClicked;
        /// <summary>
        /// -1 stands for fullscreen; any other value indexes Screen.resolutions and is windowed
        /// when applied.
        /// </summary>
        public int atRes;
        Setuppable Setup;
        /// <summary>
        /// Tagged objects captured on open, so the same set can be put back on close.
        /// </summary>
        GameObject[] objectsTurnedOff;
        bool settingsDisabled;
        public static SettingsManager I;

        void Awake()
        {
            // The first instance becomes the singleton and creates its setup tracker; later copies
            // destroy their own GameObject.
            if (I == null) {
                I = this;
                Setup = Setuppable.NewInstance();
            }
            else {
                Debug.Log("SettingsManager DUPLICATED!");
                Destroy(this.gameObject);
            }

            // On mobile the outline panel border is hidden and made fully transparent.
            if (Application.isMobilePlatform)
            {
                if (OutlinePanelBorder != null)
                {
                    OutlinePanelBorder.gameObject.SetActive(false);
                    OutlinePanelBorder.GetComponent<Image>().SetAlpha(0);
                }
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                // Escape opens only when opening is allowed and the panel is fully faded out.
                // Otherwise it sets justClicked, so the guard in CloseSettings lets the close run.
                if (settingsDisabled == false && Mathf.Approximately(SettingsPanel.alpha, 0)) {
                    if (SimpleGameManager.NotReadyYet()) return;

                    OpenSettings();
                } else {
                    justClicked = true;
                    CloseSettings();
                }
            }

            // Everything below is setup work. It runs once the game manager is ready and Setup
            // still reports pending work, and it is marked completed at the end.
            if (SimpleGameManager.NotReadyYet()) return;

            if (Setup.IsToBeSetupped() == false) return;

            Setup.Setupping(1);

            justClicked = false;
            TranslateLabels();

            if (Application.isMobilePlatform == false)
            {
                VideoResolutionSection.gameObject.SetActive(true);
                // On the first pass, the game switches to fullscreen at the last entry of
                // Screen.resolutions and turns on vSync. atRes then goes back to -1, so the
                // selector starts at fullscreen.
                if (FVState.DidGoToFullScreenAtStart == false) {
                    FVState.DidGoToFullScreenAtStart = true;
                    atRes = Screen.resolutions.Length - 1;
                    Resolution resolution = Screen.resolutions[atRes];
                    Screen.SetResolution(resolution.width, resolution.height, true, resolution.refreshRate);
                    atRes = -1;
                    VideoResolution.text = I18n.T("FULLSCREEN");
                    QualitySettings.vSyncCount = 1;
                } else if (Screen.fullScreen) { 
                    VideoResolution.text = I18n.T("FULLSCREEN");
                } else {
                    VideoResolution.text = Screen.width + " x " + Screen.height;
                }
                ReviewButton.gameObject.SetActive(false);
            }
            else //Only mobile
            {
                VideoResolutionSection.gameObject.SetActive(false);
                Apply.gameObject.SetActive(false);
                QuitButton.gameObject.SetActive(false);
            }

            // The slider is filled from the global volume after 1.5 seconds, measured in unscaled
            // time.
            DOVirtual.DelayedCall(1.5f, () => {
                AudioSlider.value = DeAudioManager.globalVolume;
            }, true);

            Setup.SetupCompleted(false);
        }

        /// <summary>
        /// Refreshes the fixed labels from I18n. The resolution label is left alone because its
        /// text depends on atRes, so callers set it themselves.
        /// </summary>
        void TranslateLabels()
        {
            InfoText.text = I18n.T("SETTINGS_INFO");
            Review.text = I18n.T("SETTINGS_REVIEW");
            More.text = I18n.T("SETTINGS_MORE_GAMES");
            ApplyText.text = I18n.T("SETTINGS_APPLY");
            VideoResolutionIntro.text = I18n.T("VIDEORES_INTRO");
            AudioIntro.text = I18n.T("AUDIO_INTRO");
            LanguageTitle.text = I18n.T("SETTINGS_LANGUAGE");
            QuitText.text = I18n.T("SETTINGS_QUIT");
            RestartText.text = I18n.T("SETTINGS_RESTART");
            if (RestoreTutorial != null) RestoreTutorial.text = I18n.T("RESTORE_TUTORIAL");
            // Combines the build number with the translated about text.
            AboutText.text = "Football Drama v. " + SimpleGameManager.Build + "\n\n" + I18n.T("ABOUT_TEXT");
        }

        public void OpenSettings()
        {
            GlobalUISettings settings = FVManager.I().UISettings;

            if (justClicked) return;
            if (settingsDisabled) return;

            // Muffles the music by moving to the cutoff snapshot over half a second; CloseSettings
            // moves back to the starting snapshot.
            DeAudioManager.GetMixerGroup(0).audioMixer.FindSnapshot("musicCutoffSnapshot").TransitionTo(0.5f);

            // The panel fades in and play pauses only when the panel is fully transparent.
            if (Mathf.Approximately(SettingsPanel.alpha, 0)) {
                ThreeDObjectsInOuterSpace();

                // justClicked is set at once, so a second open request during the fade-in returns
                // early.
                justClicked = true;
                OutlineBorder.gameObject.SetActive(true);
                OutlineBorder.GetComponent<CanvasGroup>().DOFade(1, 0.4f);
                FVManager.I().FrameworkAndPlayState.Pause();
                TT.FadeIn(SettingsPanel, settings.FadeMedium, false, 2, 0.5f, 1, null, null);
                return;
            }

            CloseSettings();
        }

        /// <summary>
        /// Moves every object carrying the tag to local z -20 and keeps the array for
        /// ThreeDObjectsInInnerSpace.
        /// </summary>
        public void ThreeDObjectsInOuterSpace()
        {
            objectsTurnedOff = GameObject.FindGameObjectsWithTag("Specific/TurnOffOnSettings");
            foreach (GameObject g in objectsTurnedOff) {
                g.transform.SetLocalZ(-20);
            }
        }

        /// <summary>
        /// The snapshot, 3D objects and border change right away. Play resumes and justClicked
        /// clears only in the fade-out callback, so reopening is blocked until the fade finishes.
        /// </summary>
        public void CloseSettings()
        {
            if (justClicked == false) return;

            DeAudioManager.GetMixerGroup(0).audioMixer.FindSnapshot("startingSnapshot").TransitionTo(0.5f);

            ThreeDObjectsInInnerSpace();

            GlobalUISettings settings = FVManager.I().UISettings;
            OutlineBorder.GetComponent<CanvasGroup>().DOFade(0, 0.4f);
            TT.FadeOut(SettingsPanel, settings.FadeFast, () => {
                FVManager.I().FrameworkAndPlayState.Run();
                justClicked = false;
            });
        }

        /// <summary>
        /// Puts the remembered objects at local z 0 rather than at any earlier z. Does nothing if
        /// the panel was never opened.
        /// </summary>
        public void ThreeDObjectsInInnerSpace()
        {
            if (objectsTurnedOff != null) {
                foreach (GameObject g in objectsTurnedOff) {
                    g.transform.SetLocalZ(0);
                }
            }
        }

        public void ApplySettings()
        {
            GoToResolution(atRes);
        }

        /// <summary>
        /// Steps the pending choice through Screen.resolutions without applying it, treating
        /// fullscreen as one extra step at both ends. With three modes, forward steps go -1, 0, 1,
        /// 2, -1 and backward steps go -1, 2, 1, 0, -1.
        /// </summary>
        public void NextResolution(bool less)
        {
            if (atRes == -1) {
                atRes = less ? Screen.resolutions.Length - 1 : 0;
                Resolution resolution = Screen.resolutions[atRes];
                VideoResolution.text = PrintResolution(resolution);
                return;
            }

            // Stepping past either end returns to fullscreen.
            if ((less && atRes == 0) || (less == false && atRes == Screen.resolutions.Length - 1)) {
                atRes = -1;
                VideoResolution.text = I18n.T("FULLSCREEN");
                return;
            }

            if (less) {
                atRes -= 1;
            } else {
                atRes += 1;
            }

            Resolution newRes = Screen.resolutions[atRes];
            VideoResolution.text = PrintResolution(newRes);
        }

        /// <summary>
        /// Pushes the slider value into the global volume, mirrors it into the manager's reference
        /// volume and saves it under ReferenceMasterAudioVolume.
        /// </summary>
        public void AudioChanged()
        {
            DeAudioManager.globalVolume = AudioSlider.value;
            FVManager.I().ReferenceMasterAudioVolume = DeAudioManager.globalVolume;
            LocalAndCloudSaveLoad.I.SaveFloat("ReferenceMasterAudioVolume", FVManager.I().ReferenceMasterAudioVolume);

            // Below 0.01 the slider counts as muted and the off icon is shown.
            if (AudioSlider.value < 0.01f) {
                AudioOff.gameObject.SetActive(true);
            } else {
                AudioOff.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Formats as width x height followed by the refresh rate in brackets.
        /// </summary>
        static string PrintResolution(Resolution resolution)
        {
            return resolution.width + " x " + resolution.height + " (" + resolution.refreshRate + ")";
        }

        /// <summary>
        /// -1 applies the last listed mode in fullscreen; any other index applies that mode
        /// windowed. The parameter shadows the atRes field.
        /// </summary>
        void GoToResolution(int atRes)
        {
            if (atRes == -1) {
                Resolution bestResolution = Screen.resolutions[Screen.resolutions.Length - 1];
                Screen.SetResolution(bestResolution.width, bestResolution.height, true, bestResolution.refreshRate);
            } else {
                Resolution newRes = Screen.resolutions[atRes];
                Screen.SetResolution(newRes.width, newRes.height, false, newRes.refreshRate);
            }
        }

        public void ChangeLanguage(string code)
        {
            // The check runs before the language changes, because afterwards I18n.T would return
            // the new language's text and no longer match the label.
            bool fullScreenLabel = VideoResolution.text == I18n.T("FULLSCREEN");
            I18n.CurrentLanguage = code.ToUpper();
            LocalAndCloudSaveLoad.I.SaveString("LANG", I18n.CurrentLanguage);
            TranslateLabels();
            // TranslateLabels does not touch the resolution label, so the fullscreen text is
            // re-translated here.
            if (fullScreenLabel) VideoResolution.text = I18n.T("FULLSCREEN");
        }

        public void OpenInfo()
        {
            FVManager.I().FrameworkAndPlayState.Pause();

            // The auto-scroll tween is tagged ScrollbarAuto so that CloseInfo can stop it.
            I.InfoScrollView.DOVerticalNormalizedPos(0.86f, 2).SetEase(Ease.OutSine).SetId("ScrollbarAuto");

            TT.FadeIn(InfoPanel, 0.5f, false, 2, 0.5f, 1, null, null);
        }

        public void CloseInfo()
        {
            GlobalUISettings settings = FVManager.I().UISettings;
            // After the fade-out, the auto-scroll is killed and the view is reset to the top, so
            // the next OpenInfo starts from the same place.
            TT.FadeOut(InfoPanel, settings.FadeFast, () => {
                DOTween.Kill("ScrollbarAuto");
                InfoScrollView.verticalNormalizedPosition = 1;
                InfoScrollView.verticalScrollbar.SetDirection(Scrollbar.Direction.TopToBottom, true);
            });
        }

        public void Restart()
        {
            TT.MakeButtonSafe(1000);
            DoRestart();
        }

        /// <summary>
        /// Kills all tweens, destroys the objects named FVManager and DeAudioManager, then loads
        /// the Intro scene. It is static so it can be called without the instance.
        /// </summary>
        public static void DoRestart()
        {
            DOTween.KillAll();
            Destroy(GameObject.Find("FVManager"));
            Destroy(GameObject.Find("DeAudioManager"));

            UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
        }

        public void Quit()
        {
            TT.MakeButtonSafe(1000);
            DOTween.KillAll();
            Application.Quit();
        }

        public void ReopenTutorial()
        {
            // Closing only takes effect when justClicked is set; the tutorial controller is
            // started either way.
            CloseSettings();

            TutorialController.I.SetupAndNext();
        }

        /// <summary>
        /// Re-enables opening and shows the button; TurnOffSettingsButton does the reverse.
        /// </summary>
        public void TurnOnSettingsButton()
        {
            TurnOnSettingsClick();
            SettingsButton.gameObject.SetActive(true);
        }

        public void TurnOffSettingsButton()
        {
            TurnOffSettingsClick();
            SettingsButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Static and null-checked, so it can be called before any settings instance exists.
        /// </summary>
        public static void TurnOffSettingsClick()
        {
            if (I != null) I.settingsDisabled = true;
        }

        public static void TurnOnSettingsClick()
        {
            if (I != null) I.settingsDisabled = false;
        }

        /// <summary>
        /// Opens an external web page listing more games.
        /// </summary>
        public void MoreGames()
        {
            TT.MakeButtonSafe(1000);

            Application.OpenURL("https://www.gamestudio.example/games/");
        }

        /// <summary>
        /// Opens the game's store page in the external browser.
        /// </summary>
        public void DoReview()
        {
            TT.MakeButtonSafe(1000);

            Application.OpenURL("https://store.steampowered.com/app/876190/Football_Drama/");
        }
	}
}
