/*
 * Plays the Intro scene and the parts around it (saving and continuing, settings, language, audio,
 * resolution, wide and tall screen fitting, debug time keys) through whole runs of the program.
 * Run resets the engine and Outspoken, sizes the screen, registers the scenes, loads Intro and
 * waits until the manager is running. A second Run in the same test, after Application.Quit or
 * Quit, acts as the program's next launch and reads what the first one stored in the test's own
 * folder. Time moves only through EngineLoop steps, so each assertion follows an advance long
 * enough for its animation or fade.
 */
using System;
using System.Linq;
using System.Reflection;
using DG.DeAudio;
using DG.Tweening;
using FootballDrama.Example;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Step = FootballDrama.StoryStepConfig.StepName;

namespace FootballDrama.Tests.Intro
{
    /// <summary>The Intro, saving and continuing, the settings, audio and screen fitting, from the "Intro" scene as the example builds it.
    /// Each test plays on its own machine: PlayerPrefs (saved game, language, volume) in a folder of its own</summary>
    [Collection(EngineCollection.Name)]
    public class IntroTests : OwnMachine
    {
        /// <summary>
        /// Engine.Reset does not touch these statics, so a test that changed them would otherwise
        /// pass them on to the next test.
        /// </summary>
        public override void Dispose()
        {
            // The base call resets the loop, restores FD_PERSISTENT and deletes this test's
            // folder.
            base.Dispose();
            // A null value removes the variable, which only the resolutions test sets.
            Environment.SetEnvironmentVariable("FD_RESOLUTIONS", null);
            I18n.CurrentLanguage = "EN";
            FVState.ChoseLanguage = false;
            // The debug key test changes the tween time scale, so it is set back to 1 here.
            DOTween.timeScale = 1;
        }

        /// <summary>A run of the program: the engine from scratch, PlayerPrefs read from the file, "Intro" loaded and set up</summary>
        static FVManager Run(int width = 1080, int height = 1920)
        {
            Engine.Reset();
            // The screen is sized before the scene loads, so the scene's setup sees the test's
            // width and height.
            Screen.Configure(width, height);
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            // The wait uses RunUntil's default of 300 frames.
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
            EngineLoop.Advance(2.5f);
            return FVManager.I();
        }

        static IntroManager Intro
        {
            // The manager is looked up on each use, because a new Run or a Restart replaces the
            // scene's objects.
            get { return UnityEngine.Object.FindObjectOfType<IntroManager>(); }
        }

        /// <summary>A part a component holds in its field (as the scene links it)</summary>
        static T Part<T>(object owner, string field)
        {
            // Both public and non-public fields are searched. A misspelt name gives a null
            // FieldInfo, and the call then throws.
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        static string Text(object owner, string field)
        {
            return Part<TMP_Text>(owner, field).text;
        }

        static void RunUntilScene(string scene)
        {
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene));
            // One more second lets the new scene's start-up run before the test asserts.
            EngineLoop.Advance(1f);
        }

        /// <summary>A game saved at the step as the game saves it when the program quits</summary>
        static void SavedGameAt(Step step)
        {
            FVManager FVI = Run();
            FVI.SetStoryStep(step);
            // Quitting stores the game at that step in the test's folder, ready for the next Run
            // in the same test.
            Application.Quit();
        }

        [Fact]
        public void PickedLanguageReachesIntroI18nAndTheDialogues()
        {
            Run();
            Assert.Equal("New game", Text(Intro, "NewGameText"));
            // One second lets the language panel show.
            Intro.DOChooseLanguage();
            EngineLoop.Advance(1f);
            Assert.True(Intro.LanguagePanel.gameObject.activeSelf);

            // One call changes the intro's text, the stored LANG value and the settings panel's
            // text.
            Intro.SetDefaultLanguage("IT");
            Assert.Equal("Nuova partita", Text(Intro, "NewGameText"));
            Assert.Equal("IT", LocalAndCloudSaveLoad.I.GetString("LANG"));
            Assert.Equal("Lingua", Text(SettingsManager.I, "LanguageTitle"));

            // The slider is set directly, and the volume it gives is still in force after the
            // Dialogues scene loads.
            Part<Slider>(SettingsManager.I, "AudioSlider").value = 0.5f;
            Intro.DoNewGame();
            RunUntilScene("Dialogues");
            Assert.Equal(0.5f, DeAudioManager.globalVolume);
            Assert.Equal("Una gatta in ufficio", Text(DialogueUIElements.I, "IntroductionTitle"));
            DialogueUIManager.I.CloseIntro();
            EngineLoop.Advance(3f);
            // At least one balloon has to start with the Italian opening once three seconds pass
            // after the intro card closes.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Balloon>(), balloon => balloon.Content.text.StartsWith("Miao. Benvenuto"));
        }

        [Fact]
        public void WithoutSaveContinueIsOffAndNewGameStartsTheStory()
        {
            FVManager FVI = Run();
            // The folder is fresh, so there is no save and Continue cannot be pressed.
            Assert.False(Intro.ContinueButton.interactable);
            Intro.DoNewGame();
            RunUntilScene("Dialogues");
            Assert.Equal(Step.CAT_DIALOGUE, FVI.CurrentStoryStep.Step);
            // Starting a new game writes no save. A save appears only once a step ends, as the
            // dialogue tests show.
            Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
        }

        [Fact]
        public void ContinueInANewRunRestoresTheSavedGameAfterTheStoryState()
        {
            FVManager FVI = Run();
            FVI.SetStoryStep(Step.MEET_PRESIDENT);
            // Karma and week are changed after the step is set, and all three are stored when the
            // program quits.
            ClubInstance.Calc.MatchStatePersistent.Karma = 7;
            FVI.AtChampionshipWeek = 3;
            Application.Quit();

            FVI = Run();
            // In the next run nothing is restored until Continue is pressed, and the restore takes
            // frames.
            Assert.Null(FVI.CurrentStoryStep);
            Assert.True(Intro.ContinueButton.interactable);
            Intro.DoContinue();
            Assert.True(Engine.RunUntil(() => FVI.CurrentStoryStep != null));
            Assert.Equal(Step.MEET_PRESIDENT, FVI.CurrentStoryStep.Step);
            // The story state shows first while the scene is still Intro. Only closing it loads
            // Dialogues.
            Assert.True(StoryStateManager.I.Container.gameObject.activeSelf);
            Assert.Equal(7, FVI.Rocco.Karma());
            Assert.StartsWith("Week 3 / 18", StoryStateManager.I.StateText.text);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);

            StoryStateManager.I.CloseStoryState();
            RunUntilScene("Dialogues");
        }

        [Fact]
        public void NewGameOverASaveWarnsFirstThenDeletesIt()
        {
            // DoNewGame, given an existing save, shows the warning after one second. Cancelling
            // hides it and keeps the save.
            SavedGameAt(Step.THEME);
            Run();
            Intro.DoNewGame();
            EngineLoop.Advance(1f);
            CanvasGroup warning = Part<CanvasGroup>(Intro, "WarningPanel");
            Assert.Equal(1f, warning.alpha);
            Intro.CancelNewGame();
            EngineLoop.Advance(1f);
            Assert.Equal(0f, warning.alpha);
            Assert.True(LocalAndCloudSaveLoad.I.ExistsSavedGame());

            // NewGame goes on without a warning, and the save is gone by the time Dialogues is
            // active.
            Intro.NewGame();
            RunUntilScene("Dialogues");
            Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
        }

        [Fact]
        public void GameOverDeletesTheSave()
        {
            SavedGameAt(Step.THEME);
            FVManager FVI = Run();
            FVI.SetStoryStep(Step.GAME_OVER_SIMPLY_GOT_AXED);
            // PlotEvents is loaded directly. The save still exists until CelebrateEnding, and the
            // check right after that call finds it deleted.
            SceneManager.LoadScene("PlotEvents");
            EngineLoop.Advance(1f);
            Assert.True(LocalAndCloudSaveLoad.I.ExistsSavedGame());
            UnityEngine.Object.FindObjectOfType<PlotEventsManager>().CelebrateEnding();
            Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
        }

        [Fact]
        public void SingleMatchDropsTheSaveAndGoesToTheMatchWithTwoMoreTechnicalCards()
        {
            SavedGameAt(Step.THEME);
            FVManager FVI = Run();
            // The technical cards are counted by summing the inventory counts whose type is
            // TECHNICAL. The lookup throws if the inventory holds a type missing from the table.
            int technical = FVI.Rocco.CardInventory.Where(card => CardType.CardTypes[card.Key].Category == CardType.CardCategory.TECHNICAL).Sum(card => card.Value);
            Intro.DoSingleMatch();
            RunUntilScene("MatchReport");
            Assert.True(FVI.SingleMatch);
            Assert.False(LocalAndCloudSaveLoad.I.ExistsSavedGame());
            Assert.Equal(technical + 2, FVI.Rocco.CardInventory.Where(card => CardType.CardTypes[card.Key].Category == CardType.CardCategory.TECHNICAL).Sum(card => card.Value));
        }

        [Fact]
        public void SettingsPauseTheGameKeepTheVolumeAndRestartToAFreshIntro()
        {
            FVManager FVI = Run();
            SettingsManager settings = SettingsManager.I;
            settings.OpenSettings();
            // Opening the settings pauses play and switches the audio mixer to the cutoff
            // snapshot.
            Assert.True(FVI.FrameworkAndPlayState.IsPaused());
            Assert.Equal("musicCutoffSnapshot", DeAudioManager.GetMixerGroup(0).audioMixer.currentSnapshot.name);

            Part<Slider>(SettingsManager.I, "AudioSlider").value = 0.3f;
            // The slider's new value takes effect at once, with no apply step.
            Assert.Equal(0.3f, DeAudioManager.globalVolume);
            // The language code is lower case here and upper case in other tests, and both give
            // the Italian text.
            settings.ChangeLanguage("it");
            Assert.Equal("Ricomincia", Text(settings, "RestartText"));
            settings.CloseSettings();
            EngineLoop.Advance(1f);
            Assert.True(FVI.FrameworkAndPlayState.IsRunning());

            settings.OpenInfo();
            EngineLoop.Advance(2f);
            Assert.StartsWith("Football Drama v. ", Text(settings, "AboutText"));
            Assert.Equal(1f, Part<CanvasGroup>(settings, "InfoPanel").alpha);
            settings.CloseInfo();

            settings.Restart();
            // Restart counts as done only when a different manager instance is running. The volume
            // and the language then survive into the fresh Intro.
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I() != FVI && FVManager.I().FrameworkAndPlayState.IsRunning()));
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            EngineLoop.Advance(2f);
            Assert.Equal(0.3f, DeAudioManager.globalVolume);
            Assert.Equal("Nuova partita", Text(Intro, "NewGameText"));
        }

        [Fact]
        public void VolumeAndLanguageAreKeptInTheNextRunOfTheProgram()
        {
            Run();
            SettingsManager.I.OpenSettings();
            Part<Slider>(SettingsManager.I, "AudioSlider").value = 0.4f;
            SettingsManager.I.ChangeLanguage("IT");
            SettingsManager.I.Quit();

            // The static language is set back to English before the next run, so the Italian text
            // there must come from the stored setting.
            I18n.CurrentLanguage = "EN";
            Run();
            EngineLoop.Advance(1f);
            Assert.Equal(0.4f, DeAudioManager.globalVolume);
            Assert.Equal(0.4f, Part<Slider>(SettingsManager.I, "AudioSlider").value);
            Assert.Equal("Nuova partita", Text(Intro, "NewGameText"));
        }

        [Fact]
        public void TutorialReopenedFromTheSettingsShowsAgainInTheNewLanguage()
        {
            Run();
            Intro.DoSingleMatch();
            RunUntilScene("MatchReport");
            TutorialController tutorial = TutorialController.I;
            // The tutorial is tapped two more times than it has panels, to get past every panel
            // and close it.
            for (int i = 0; i < Part<System.Collections.IList>(tutorial, "Panels").Count + 2; i++)
            {
                tutorial.NextOrClose();
                EngineLoop.Advance(1f);
            }

            // Escape pauses the game during the match. The tutorial then reopens from the settings
            // in the newly chosen language.
            Input.Press(KeyCode.Escape);
            EngineLoop.Step();
            Assert.True(FVManager.I().FrameworkAndPlayState.IsPaused());
            SettingsManager.I.ChangeLanguage("IT");
            SettingsManager.I.ReopenTutorial();
            EngineLoop.Advance(1f);
            Assert.Equal("Come si gioca", Text(tutorial, "Title"));
        }

        [Fact]
        public void ResolutionsCycleThroughTheScreensListAndApply()
        {
            Environment.SetEnvironmentVariable("FD_RESOLUTIONS", "1280x720,1920x1080");
            // The flag is cleared so that the start-up switches to full screen. A 1024 x 768 run
            // then ends at 1920 x 1080, full screen.
            FVState.DidGoToFullScreenAtStart = false;
            Run(1024, 768);
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
            SettingsManager settings = SettingsManager.I;
            // One step without the flag shows 1280 x 720, and applying it goes windowed. Two more
            // steps reach the full screen entry, and one step with true shows 1920 x 1080.
            settings.NextResolution(false);
            Assert.Equal("1280 x 720 (60)", Text(settings, "VideoResolution"));
            settings.ApplySettings();
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            settings.NextResolution(false);
            settings.NextResolution(false);
            Assert.Equal("Full screen", Text(settings, "VideoResolution"));
            settings.NextResolution(true);
            Assert.Equal("1920 x 1080 (60)", Text(settings, "VideoResolution"));
        }

        [Fact]
        public void AudioPlaysGroupsFadesCrossfadesAndStopsByName()
        {
            FVManager FVI = Run();
            DeAudioGroup crowd = DeAudioManager.GetAudioGroup(DeAudioGroupId.Sfx_MatchCrowd);
            FVAudioManager.Play("MATCH_CROWD_SHORT", true);
            FVAudioManager.Play("MATCH_CROWD_SHORT", true);
            // Playing the same name twice gives two sources with the variant clips _1 and _2,
            // sorted by name before the compare.
            Assert.Equal(new[] { "MATCH_CROWD_SHORT_1", "MATCH_CROWD_SHORT_2" }, crowd.sources.Select(source => source.clip.name).OrderBy(name => name));

            bool faded = false;
            // The fade-out calls back once it is done and leaves the sources paused. The fade-in
            // brings each source back to its target volume.
            FVAudioManager.FadeOut(DeAudioGroupId.Sfx_MatchCrowd, 1f, () => faded = true);
            EngineLoop.Advance(1.2f);
            Assert.True(faded);
            Assert.All(crowd.sources, source => Assert.True(source.isPaused));
            FVAudioManager.FadeIn(DeAudioGroupId.Sfx_MatchCrowd);
            EngineLoop.Advance(2f);
            Assert.All(crowd.sources, source => Assert.True(source.isPlaying && source.volume == source.targetVolume));

            FVAudioManager.SetVolume(DeAudioGroupId.Ambience, 0.8f);
            // After the fade-out and restore, the group's volume is the 0.8 set just before.
            FVAudioManager.FadeOutAndRestore(DeAudioGroupId.Ambience, 1f);
            EngineLoop.Advance(1.5f);
            Assert.Equal(0.8f, FVAudioManager.GetVolume(DeAudioGroupId.Ambience));

            DeAudioClipData calm = FVI.Audios.GetAudioByName("STORY_MUSIC_CALM"), tense = FVI.Audios.GetAudioByName("STORY_MUSIC_TENSE");
            FVAudioManager.Crossfade("STORY_MUSIC_CALM", true);
            // Crossfading to the tense music pauses the calm track's source and plays the tense
            // one. Stopping the tense music removes its source.
            FVAudioManager.Crossfade("STORY_MUSIC_TENSE", true);
            EngineLoop.Advance(2f);
            DeAudioGroup music = DeAudioManager.GetAudioGroup(calm.groupId);
            Assert.True(music.sources.Single(source => source.clip == calm.clip).isPaused);
            Assert.True(music.sources.Single(source => source.clip == tense.clip).isPlaying);
            FVAudioManager.Stop("STORY_MUSIC_TENSE");
            Assert.DoesNotContain(music.sources, source => source.clip == tense.clip);

            // Assert.Throws expects exactly Exception, not a subtype, for an unknown sound name.
            Assert.Throws<Exception>(() => FVAudioManager.Play("NO_SUCH_SOUND"));
            FVI.Audios.Setup(); // every entry remembered as played, in a shuffled order
        }

        [Fact]
        public void WideScreenFillsTheSidePanelsAndResizes()
        {
            // A 1920 x 1080 screen is wide, so the side and background canvases come on after
            // three seconds.
            Run(1920, 1080);
            EngineLoop.Advance(3f);
            Assert.True(OuterCanvasesManager.SideCanvasesEnabled && EasyResizer.BackgroundCanvasesEnabled);
            // The root's alpha is compared to 2 decimal places.
            Assert.Equal(0.7f, Part<CanvasGroup>(OuterCanvasesManager.I, "Root").alpha, 2);
            Assert.Contains(I18n.T("CALCHESTER_LEFT_INTRO"), Text(OuterCanvasesManager.I, "HomeText"));
            Assert.Contains("?", Text(OuterCanvasesManager.I, "KarmaText"));
            // On a wide screen the main canvas is scaled by the desktop reduction setting, and the
            // frame rate target is set as well.
            Assert.Equal(FVManager.I().UISettings.DesktopReduceBy, GameObject.Find("Canvas").transform.localScale.x);
            Assert.Equal(40, Application.targetFrameRate);
        }

        [Fact]
        public void WideSidePanelShowsTheLatestMatchAfterAMatchElseTheChampionship()
        {
            FVManager FVI = Run(1920, 1080);
            FVI.AtChampionshipWeek = 1;
            // One 3-1 home win is recorded as both the first played match and the latest completed
            // one.
            FVI.LatestCompletedCalcMatch = FVI.PlayedMatches[0, 0] = new Match { HomeID = ClubInstance.ClubName.Calchester_Assembled, VisitorsID = ClubInstance.ClubName.FC_Bollywood, HomeScore = 3, VisitorsScore = 1 };

            FVI.SetStoryStep(Step.MEET_PRESIDENT);
            SceneManager.LoadScene("Dialogues");
            EngineLoop.Advance(2f);
            // At MEET_PRESIDENT the side panel shows the championship, with the visitor text
            // hidden.
            Assert.StartsWith("<b><size=50>Calchester Assembled", Text(OuterCanvasesManager.I, "HomeText"));
            Assert.False(Part<TMP_Text>(OuterCanvasesManager.I, "VisitorText").gameObject.activeSelf);

            FVI.SetStoryStep(Step.COACH_DRAMA);
            SceneManager.LoadScene("Dialogues");
            EngineLoop.Advance(2f);
            // At COACH_DRAMA the side panel shows the latest match's scores, 3 for home and 1 for
            // visitors.
            Assert.StartsWith("<size=100>3 </size>", Text(OuterCanvasesManager.I, "HomeText"));
            Assert.StartsWith("<size=100>1 </size>", Text(OuterCanvasesManager.I, "VisitorText"));
        }

        [Fact]
        public void WideSidePanelLogsTheMatchKeepingTheSixLatestLines()
        {
            Run(1920, 1080);
            Intro.DoSingleMatch();
            RunUntilScene("MatchReport");
            // Seven lines are logged and the container keeps six of them, newest first. Child 0
            // holds minute 7, child 5 holds minute 2, and minute 1 is dropped.
            for (int minute = 1; minute <= 7; minute++)
            {
                MatchLog.AddMatchLog(true, minute, true, "Line " + minute);
                OuterCanvasesManager.I.UpdateMatchLogs();
            }
            Transform lines = Part<RectTransform>(OuterCanvasesManager.I, "LogLinesContainer");
            Assert.Equal(6, lines.childCount);
            Assert.Equal("7'. Line 7", lines.GetChild(0).GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("2'. Line 2", lines.GetChild(5).GetComponentInChildren<TMP_Text>().text);
        }

        [Fact]
        public void TallScreenHidesTheOutlineAndFitsTheSafeArea()
        {
            Engine.Reset();
            // Run cannot be used here because it configures the screen without a safe area. The
            // safe area starts at y 120 and is 2160 tall, out of 2400.
            Screen.Configure(1080, 2400, new Rect(0, 120, 1080, 2160));
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
            GameObject outline = Part<Image>(Intro, "OutlinePanelBorder").gameObject;
            EngineLoop.Advance(10f);
            Assert.False(outline.activeSelf);
            Assert.False(Intro.LogosPanel.gameObject.activeSelf);
            Assert.Equal(0f, Intro.UseEarphoneCanvas.alpha);
            RectTransform safe = UnityEngine.Object.FindObjectOfType<SafeAreaHelper>().SafeAreaRect;
            // The anchors are 120 / 2400 = 0.05 and (120 + 2160) / 2400 = 0.95.
            Assert.Equal(new Vector2(0, 0.05f), safe.anchorMin);
            Assert.Equal(new Vector2(1, 0.95f), safe.anchorMax);
            Assert.False(OuterCanvasesManager.SideCanvasesEnabled);
            // A tall screen gets no side canvases and no canvas scaling.
            Assert.Equal(1f, GameObject.Find("Canvas").transform.localScale.x);

            Screen.Configure(1536, 2048);
            GameObject tabletOutline = new GameObject("Outline");
            // Under a 1536 x 2048 screen the outline is switched on.
            OuterCanvasesManager.OutlinePanelBorderActivate(tabletOutline);
            Assert.True(tabletOutline.activeSelf);
        }

        [Fact]
        public void BallButtonFadesInPulsesAndClicks()
        {
            Run();
            GameObject ball = new GameObject("Ball");
            CanvasGroup group = ball.AddComponent<CanvasGroup>();
            GameObject highlight = new GameObject("Highlight");
            // The button looks for its highlight by the SecondImage tag on a child holding an
            // Image.
            highlight.tag = TT.SecondImage;
            highlight.AddComponent<Image>();
            highlight.transform.SetParent(ball.transform);
            ball.AddComponent<ButtonBall>().InitialDelay = 1f;
            // With a one-second delay, the group is still hidden at 0.5 s and fully shown by 2 s,
            // and the highlight has grown past scale 1.
            EngineLoop.Advance(0.5f);
            Assert.Equal(0f, group.alpha);
            EngineLoop.Advance(1.5f);
            Assert.Equal(1f, group.alpha);
            Assert.True(highlight.transform.localScale.x > 1f);

            // Clicking plays the CLICK sound, so its clip shows up among its group's sources.
            ball.GetComponent<ButtonBall>().FDButtonClick();
            DeAudioClipData click = FVManager.I().Audios.GetAudioByName("CLICK");
            Assert.Contains(DeAudioManager.GetAudioGroup(click.groupId).sources, source => source.clip == click.clip);
        }

        [Fact]
        public void DebugKeysFAndGSpeedTimeUpAndDown()
        {
            Run();
            // Holding f for 1.2 s gives 4x speed and holding g gives 0.25x, in both the engine and
            // the tweens. With both released, five seconds bring both back to 1.
            Input.Hold("f", true);
            EngineLoop.Advance(1.2f);
            Assert.Equal((4f, 4f), (Time.timeScale, DOTween.timeScale));
            Input.Hold("f", false);
            Input.Hold("g", true);
            EngineLoop.Advance(1.2f);
            Assert.Equal((0.25f, 0.25f), (Time.timeScale, DOTween.timeScale));
            Input.Hold("g", false);
            EngineLoop.Advance(5f);
            Assert.Equal((1f, 1f), (Time.timeScale, DOTween.timeScale));
        }
    }
}
