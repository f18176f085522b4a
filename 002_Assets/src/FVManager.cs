/*
 * Holds the game's global configuration and state, and drives startup as a chain of Setuppable
 * stages polled from Update: dialogue project, then global state and characters, then cards, then
 * match commentary, then team data. Each stage goes from to-be-setupped to setupping to completed.
 * Update returns early while the global state, card, commentary or team stage is in progress, so
 * each later stage starts only after those finish, while the dialogue stage is not waited on. Data
 * comes from downloaded spreadsheets or from local TextAssets, chosen by DownloadData(). Once
 * every stage is done the play state is set up and then running, after which Update skips all
 * setup work.
 */
#define USING_STATIC
using DG.DeInspektor.Attributes;
using DG.Outspoken.Core;
using DG.Tweening;
using OL;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FootballDrama
{
    /// <summary>
    /// Concrete singleton: SetConcreteInstance registers it and creates the stage trackers that
    /// Update then polls every frame.
    /// </summary>
    public class FVManager : FVManagerSetupper
    {
        public override void SetConcreteInstance()
        {
            // Registering first makes FVManager.I() usable by everything that follows.
            SimpleGameManager.InjectedReferrableInstance = this;

            ReferenceMasterAudioVolume = 1f;

            // These are statics, so they are reset here rather than keeping values from a previous
            // instance.
            ShowTutorials = TutorialState.TO_BE_SHOWN;
            ScoredAtFirstMatch = false;
            // A saved LANG key alone sets DidGoToFullScreenAtStart; nothing else in this method
            // sets it.
            if (LocalAndCloudSaveLoad.KeyExists("LANG"))
            {
                DidGoToFullScreenAtStart = true;
            }
            // Must run before the first Update, which dereferences every stage tracker without
            // null checks.
            PrepareModulesSetuppableTestimonies();
        }

        public static FVManager I()
        {
            // Casts the shared injected instance; this is only valid after SetConcreteInstance has
            // stored an FVManager there.
            return (FVManager)SimpleGameManager.InjectedReferrableInstance;
        }

        public override void OnStart()
        {
            if (!ChoseLanguage)
            {
                // Without a saved choice the game falls back to English.
                I18n.CurrentLanguage = "EN";
            }
            // The global volume starts at the reference value set in SetConcreteInstance and is
            // replaced only if a saved value exists.
            DG.DeAudio.DeAudioManager.globalVolume = ReferenceMasterAudioVolume;
            if (LocalAndCloudSaveLoad.KeyExists("ReferenceMasterAudioVolume"))
            {
                ReferenceMasterAudioVolume = LocalAndCloudSaveLoad.I.GetFloat("ReferenceMasterAudioVolume");
                DG.DeAudio.DeAudioManager.globalVolume = ReferenceMasterAudioVolume;
            }
            if (CurrentStoryStep != null)
            {
                // Setting the step to NONE makes the CurrentStoryStep getter return null from then
                // on, so later null checks treat the story as not started.
                CurrentStoryStep.Step = StoryStepConfig.StepName.NONE;
            }
        }

        float lastTimeUpdatedDebug;
        float lastTimeUpdatedTimeSpeeder;
        bool beingSpeeduppedByKeyboard;
        public void Update()
        {
            // Outside production the speed keys are sampled at most once per second of Time.time,
            // which itself runs scaled: holding f runs game and tweens at 4x, g at 0.25x, and
            // releasing either resets both to 1 on the next sample.
            if (!Production && Time.time - lastTimeUpdatedTimeSpeeder > 1f)
            {
                lastTimeUpdatedTimeSpeeder = Time.time;
                if (Input.GetKey("f"))
                {
                    beingSpeeduppedByKeyboard = true;
                    Time.timeScale = 4f;
                    DOTween.timeScale = 4f;
                }
                else if (Input.GetKey("g"))
                {
                    beingSpeeduppedByKeyboard = true;
                    Time.timeScale = .25f;
                    DOTween.timeScale = .25f;
                }
                else if (beingSpeeduppedByKeyboard)
                {
                    Time.timeScale = 1f;
                    DOTween.timeScale = 1f;
                    beingSpeeduppedByKeyboard = false;
                }
            }

            // Once play is running no setup work runs again; everything below concerns startup
            // only.
            if (FrameworkAndPlayState.IsRunning())
            {
                return;
            }
            // In development with downloads enabled, no stage starts until I18n has finished its
            // setup.
            if (!Production && !NoDownloadData && !I18n.I.Setup.IsSetupped())
            {
                return; // in dev it does not download the sheets, so it takes a second for the default language to set up the dictionary.
            }

            if (OutspokenSetup_2.IsToBeSetupped())
            {
                OutspokenSetup_2.Setupping(1);
                // Outside production and outside the Intro scene, the dialogue project of the
                // CAT_DIALOGUE step loads asynchronously; otherwise the stage completes
                // immediately with nothing loaded.
                if (!Production && SceneManager.GetActiveScene().name != "Intro")
                {
                    StartCoroutine(SetupOutspoken(StoryStepConfig.StoryStep.Get(StoryStepConfig.StepName.CAT_DIALOGUE).Dialogue.projectPath));
                }
                else
                {
                    OutspokenSetup_2.SetupCompleted(false);
                }
            }

            if (GlobalStateSetup_3.IsToBeSetupped())
            {
                GlobalStateSetup_3.Setupping(1);
                EmulatorActionsShown = new Memory(0.01f);
                AudioPlayed = new Memory(0.01f);
                PressQuestionAsked = new Memory(0.01f);
                CardsGained = new Memory(0.01f);
                AllFixtures = ChampionshipGenerator.Setup10Teams();
                MemorableMatchesManager.ClassifiedMatches = new List<ClassifiedGame>();
                int amountOfTeams = 10;
                // A double round-robin of 10 teams has (10 - 1) * 2 = 18 weeks of 10 / 2 = 5
                // matches each, so this array is 18 by 5.
                PlayedMatches = new Match[(amountOfTeams - 1) * 2, amountOfTeams / 2];

                AtChampionshipWeek = 1;
                StoryStepsDialogues.Setup();
                // AllNPCs is emptied before the character Setup calls that follow.
                NPC.AllNPCs = new HashSet<NPC>();
                LadyCat.Setup();
                BookOfChanges.Setup();
                Rocco.Setup();
                Monica.Setup();
                Boris.Setup();
                Silvio.Setup();
                Splatter.Setup();
                Nine.Setup();
                Legio.Setup();
                Press.Setup();
                Ted.Setup();
                News.Setup();
                OtherCoach.Setup();
                Pasolini.Setup();
                GlobalStateSetup_3.SetupCompleted(false);
            }

            // Keeps the card, commentary and team stages waiting until global state is ready.
            if (GlobalStateSetup_3.IsSetupping())
            {
                return;
            }
            if (CardsSetup_5.IsToBeSetupped())
            {
                CardsSetup_5.Setupping(1);
                // In the Intro scene, in production or with local data, the stage is marked
                // completed early, before CardsSetup has finished.
                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData)
                    {
                        CardsSetup_5.SetupCompleted(true); // can continue to have them setup later in the game.
                    }
                }
                // CardsSetup completes the stage itself, either right away from the local file or
                // in the download callback.
                CardsSetup();
            }

            if (CardsSetup_5.IsSetupping())
            {
                return;
            }

            if (EventsAndMetaSetup_6.IsToBeSetupped())
            {
                EventsAndMetaSetup_6.Setupping(1);
                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData)
                    {
                        EventsAndMetaSetup_6.SetupCompleted(true); // can continue to have them setup later in the game.
                    }
                }
                // EventsAndMetaSetup completes the stage once the commentary sources have been
                // read.
                EventsAndMetaSetup();
            }

            if (EventsAndMetaSetup_6.IsSetupping())
            {
                return;
            }

            if (TeamDataSetup_7.IsToBeSetupped())
            {
                TeamDataSetup_7.Setupping(1);
                if (SceneManager.GetActiveScene().name == "Intro")
                {
                    if (Production || NoDownloadData)
                    {
                        TeamDataSetup_7.SetupCompleted(true);  // can continue to have them setup later in the game.
                    }
                }
                // TeamsSetup completes the stage once the team sheet has been turned into clubs.
                TeamsSetup();
            }

            if (TeamDataSetup_7.IsSetupping())
            {
                return;
            }

            // Outside production, the inspector debug label is refreshed at most every 0.7 seconds
            // of game time.
            if (!Production && Time.time - lastTimeUpdatedDebug > .7f)
            {
                lastTimeUpdatedDebug = Time.time;
                if (CurrentStoryStep != null)
                {
                    CurrentStoryStepDebug = CurrentStoryStep.Name + " STEP " + CurrentStoryStep.Step + "\nDialogue " + CurrentStoryStep.Dialogue.name;
                }
            }

            if (!FrameworkAndPlayState.IsSetupped())
            {
                // Runs once, when the setup chain first gets this far: after a 2 second delay the
                // coach receives one card each from the chaotic, technical and karmic categories,
                // while the play state is marked set up at once.
                DG.Tweening.DOVirtual.DelayedCall(2f, () =>
                {
                    Rocco.AddCardToInventory(
                        CardType.GetCardByCategory(CardType.CardCategory.CHAOTIC_BEHAVIOUR, CardsGained));
                    Rocco.AddCardToInventory(
                        CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, CardsGained));
                    Rocco.AddCardToInventory(
                        CardType.GetCardByCategory(CardType.CardCategory.KARMISH_BEHAVIOUR, CardsGained));
                });
                FrameworkAndPlayState.SetupCompleted(false);
            }

            // Reached in the same frame the play state is set up, unless it is paused; starting
            // the run here ends the setup work in Update.
            if (FrameworkAndPlayState.IsSetupped() && !FrameworkAndPlayState.IsPaused() && !FrameworkAndPlayState.IsRunning())
            {
                SetPlayStateToRunAndFirstStartTime();                
            }
        }

        public override void SetPlayStateToRunAndFirstStartTime()
        {
            // The clock starts counting from zero before the state is switched to running.
            FVTimeManager.I().StartCounting(0f);
            FrameworkAndPlayState.Run();
        }

        public void SetStoryStep(StoryStepConfig.StepName stepName)
        {
            // The coach is moved to the new step before CurrentStoryStep is replaced.
            Rocco.MoveToExperiences(stepName);
            CurrentStoryStep = StoryStepConfig.StoryStep.Get(stepName);
        }
    }

    /// <summary>
    /// Base class holding the inspector-assigned data files, configs and characters, the stage
    /// trackers, and the loaders that fill game data from downloaded sheets or from local files.
    /// </summary>
    public abstract class FVManagerSetupper : FVState
    {
        /// <summary>
        /// These local data files are read only when DownloadData() is false.
        /// </summary>
        [DeHeader("Configuration", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        public TextAsset CardFile;
        public TextAsset CommentaryFile;
        public TextAsset MetaCommentaryFile;
        public TextAsset TeamsFile;
        [DeEmptyAlert]
        public GlobalUISettings UISettings;
        [DeEmptyAlert]
        public AudioConfiguration Audios;
        [DeEmptyAlert]
        public StoryStepConfig StoryStepsDialogues;
        [DeEmptyAlert]
        public ClubInstancesConfig InstancesConfig;
        [DeEmptyAlert]
        public CardsConfig CardImages;
        [DeEmptyAlert]
        public ImagesForDialoguesConfiguration ImagesForDialogues;

        [DeHeader("Config & State", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [DeEmptyAlert]
        public Cat LadyCat;
        [DeEmptyAlert]
        public IChing BookOfChanges;
        [DeEmptyAlert]
        public Coach Rocco;
        [DeEmptyAlert]
        public Lady Monica;
        [DeEmptyAlert]
        public President Boris;
        [DeEmptyAlert]
        public Dealer Silvio;
        [DeEmptyAlert]
        public FifaPresident Splatter;
        [DeEmptyAlert]
        public PlayerNPC Nine;
        [DeEmptyAlert]
        public HeadSupporter Legio;
        [DeEmptyAlert]
        public PressChoir Press;
        [DeEmptyAlert]
        public OtherCoach OtherCoach;
        [DeEmptyAlert]
        public Journalist Ted;
        [DeEmptyAlert]
        public Radio News;
        [DeEmptyAlert]
        public Pasolini Pasolini;

        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public Setuppable OutspokenSetup_2;
        public Setuppable GlobalStateSetup_3;
        public Setuppable CardsSetup_5;
        public Setuppable EventsAndMetaSetup_6;
        public Setuppable TeamDataSetup_7;

        protected void PrepareModulesSetuppableTestimonies()
        {
            OutspokenSetup_2 = Setuppable.NewInstance();
            GlobalStateSetup_3 = Setuppable.NewInstance();
            CardsSetup_5 = Setuppable.NewInstance();
            EventsAndMetaSetup_6 = Setuppable.NewInstance();
            TeamDataSetup_7 = Setuppable.NewInstance();
        }

        protected void CardsSetup()
        {
            // On the download path the arriving CSV fills the card types and completes the stage
            // inside the callback; the local path does the same synchronously with the bundled
            // file.
            if (FVManager.I().DownloadData())
            {
                StartCoroutine(TT.DownloadCSVCoroutine("YOUR_SPREADSHEET_DOC_ID", (csv) =>
                {
                    CardType.FillUpCards(csv);
                    CardsSetup_5.SetupCompleted(false);
                }, true, assetName: "Data/Cards", sheetId: 26369440.ToString()));
            }
            else
            {
                CardType.FillUpCards(CardFile.text);
                CardsSetup_5.SetupCompleted(false);
            }
        }

        protected void EventsAndMetaSetup()
        {
            // Both commentary sources are read into a freshly emptied event list.
            MatchEventType.MatchEvents = new List<MatchEventType>();
            if (FVManager.I().DownloadData())
            {
                int loaded = 0;
                // Each download passes its own isMeta flag through this callback; the shared
                // counter completes the stage only when the second of the two has arrived, in
                // whichever order they finish.
                Action<string, bool> callback = (csv, isMeta) =>
                {
                    MatchEventType.SetupCommentary(csv, isMeta);
                    if (++loaded == 2) EventsAndMetaSetup_6.SetupCompleted(false);
                };
                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOC_ID", callback, false, saveAsset: true, assetName: "Data/Commentary", sheetId: 12145372.ToString()));
                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOC_ID", callback, true, saveAsset: true, assetName: "Data/MetaCommentary", sheetId: 234640934.ToString()));
            }
            else
            {
                MatchEventType.SetupCommentary(CommentaryFile.text, false);
                EventsAndMetaSetup_6.SetupCompleted(false);

                MatchEventType.SetupCommentary(MetaCommentaryFile.text, true);
                EventsAndMetaSetup_6.SetupCompleted(false);
            }
        }

        protected void TeamsSetup()
        {
            // The club dictionary is replaced before filling, so a repeated setup starts with no
            // clubs.
            ClubInstance.ClubInstances = new Dictionary<ClubInstance.ClubName, ClubInstance>();
            if (FVManager.I().DownloadData())
            {
                // The isMeta flag is ignored here; it only satisfies the shared callback
                // signature.
                Action<string, bool> callback = (csv, isMeta) =>
                {
                    ClubInstance.CreateClubs(csv);
                    TeamDataSetup_7.SetupCompleted(false);
                };

                StartCoroutine(DownloadCSVCoroutine("YOUR_SPREADSHEET_DOC_ID", callback, false, saveAsset: true, assetName: "Data/Teams", sheetId: 1794035046.ToString()));
            }
            else
            {
                ClubInstance.CreateClubs(TeamsFile.text);
                TeamDataSetup_7.SetupCompleted(false);
            }
        }


        protected IEnumerator SetupOutspoken(string path)
        {
            // The stage completes only after the dialogue project has finished loading, which here
            // is always done in English.
            yield return LoadOutspoken(path, SystemLanguage.English);
            OutspokenSetup_2.SetupCompleted(false);
        }

        public IEnumerator LoadOutspoken(string path, SystemLanguage language)
        {
            yield return DG.Outspoken.OutspokenManager.LoadProject(path, language);
        }

        /// <summary>
        /// Not an iterator itself: it returns the enumerator from TT.DownloadCSVCoroutine and
        /// adapts its one-argument result to the two-argument callback, with isMeta fixed at call
        /// time.
        /// </summary>
        protected static IEnumerator DownloadCSVCoroutine(string docId, Action<string, bool> callback,
                    bool isMeta, bool saveAsset = false, string assetName = null, string sheetId = null)
        {
            return TT.DownloadCSVCoroutine(docId, (x) => callback(x, isMeta), saveAsset, assetName, sheetId);
        }
    }

    /// <summary>
    /// Base class holding the game state: memories of what has been shown or gained, fixtures and
    /// played matches, tutorial and language flags, debug toggles for skipping dialogue or matches,
    /// and the current story step.
    /// </summary>
    public abstract class FVState : OL.SimpleGameManager
    {
        [DeHeader("State", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        public Memory CardsGained;
        public Memory AudioPlayed;
        public Memory EmulatorActionsShown;
        public Memory PressQuestionAsked;
        /// <summary>
        /// Filled by ChampionshipGenerator.Setup10Teams during the global state stage.
        /// </summary>
        public List<List<ClubInstance.ClubName[]>> AllFixtures;
        public int AtChampionshipWeek;
        /// <summary>
        /// Sized 18 by 5 once set up, from the 18 weeks and 5 matches per week.
        /// </summary>
        public Match[,] PlayedMatches;
        public enum JumpedMatchResult { DO_NOT_JUMP, JUMP_WINNING, JUMP_LOSING, JUMP_RANDOM };
        public enum TutorialState { TO_BE_SHOWN, SHOWN_NOW, SHOWN_BEFORE, SHOWN_ALSO_CARD_PLAY}
        /// <summary>
        /// Static, so these are shared by every instance rather than stored per object.
        /// </summary>
        public static bool ChoseLanguage;
        public static TutorialState ShowTutorials;
        public static bool ScoredAtFirstMatch;
        public bool SingleMatch;
        public StoryStepConfig.StoryStep currentStoryStep;
        public static bool DidGoToFullScreenAtStart;

        [DeHeader("Debug", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        [DeToggleButton]
        public bool DialogueJumpNodes;
        [DeToggleButton]
        public bool DialogueJumpTheme;
        [DeToggleButton]
        public bool DialogueJumpIntros;
        [DeToggleButton]
        public bool DialogueJumpFillers;
        [DeToggleButton]
        public JumpedMatchResult DialogueJumpMatch;
        [DeToggleButton]
        public bool DialogueJumpDramaPress;
        [DeToggleButton]
        public bool MatchJumpToMatch;
        [DeColoredLabel("000000FFF", "EDD55AFF")]        
        public StoryStepConfig.StepName ForceNextStep;
        [Multiline]
        public string CurrentStoryStepDebug;

        [DeHeader("Computed", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public Match LatestCompletedCalcMatch;

        public List<ClubInstance.ClubName> LeagueTeams;

        /// <summary>
        /// Returns null both when no step is set and when the stored step is NONE, so callers need
        /// only a null check; the setter stores the value unchanged.
        /// </summary>
        public StoryStepConfig.StoryStep CurrentStoryStep
        {
            get
            {
                if (currentStoryStep == null || currentStoryStep.Step == StoryStepConfig.StepName.NONE)
                {
                    return null;
                }
                return currentStoryStep;
            }
            set { currentStoryStep = value; }
        }
       
        private void OnApplicationQuit()
        {
            if (CurrentStoryStep != null) LocalAndCloudSaveLoad.I.SaveState(); // at the intro no story is on yet: an empty save could not be continued.
            Debug.Log("Application ending after " + Time.time + " seconds");
        }
    }
}
