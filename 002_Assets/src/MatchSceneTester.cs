/*
 * Debug panel for a match scene that writes test output and initiative diagnostics into
 * TextMeshPro labels, and whose buttons can jump the match clock, force a manoeuvre outcome or
 * switch tutorials back on. Awake makes the first instance the static I, and OnStart caches
 * FVManager.I() into FVI. The static methods SetAI, AddFactor, AddAttack, AddDefence, AddResult
 * and ResetManouvreInitiativeDebug read both, so they work only once Awake and OnStart have run.
 * TheMatch calls SetAI while resolving each player action.
 */
using DG.DeInspektor;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static FootballDrama.PitchState;
using static FootballDrama.ManoeuvreHandler;
using static FootballDrama.InitiativeHandler;
using DG.DeExtensions;
using TMPro;
namespace FootballDrama
{
    public class MatchSceneTester : DebugManager
    {
        /// UI
        [DeHeader("UI", backColor: "FFFFFFFF", titleColor: "4C7353FF", titleStyle: FontStyle.Bold, titleSize: 11)]
        [DeEmptyAlert][SerializeField] TextMeshProUGUI TestText = null;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ManoeuvreOutcomeState = null;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI TutorialState = null;
        [DeHeader("Initiative debug", backColor: "FFFFFFFF", titleColor: "4C7353FF", titleStyle: FontStyle.Bold, titleSize: 11)]
        [DeEmptyAlert][SerializeField] private CanvasGroup InitiativeDebug = null;
        [DeEmptyAlert][SerializeField] public TextMeshProUGUI AI = null;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI Factors = null;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI Attack = null;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI Defence = null;
        [DeEmptyAlert][SerializeField] private TextMeshProUGUI Results = null;

        /// <summary>
        /// Cached in OnStart. Every static logging method checks its Production flag first and does
        /// nothing when it is set.
        /// </summary>
        private static FVManager FVI;
        /// <summary>
        /// The single live instance. The static methods reach the panel's labels through it.
        /// </summary>
        public static MatchSceneTester I;
        private void Awake()
        {
            if (I==null) 
            {
                I = this;
                TestText.text="";
            } 
            else 
            {
                Debug.Log("MatchSceneTester DUPLICATED!");
                Destroy(gameObject);
            }
        }

        protected override void OnStart()
        {
            ManoeuvreState();
            TutorialStateDesc();
            FVI = FVManager.I();
        }

        [DeMethodButton("FindMemorable", 0)]
        public void FindMemorable()
        {
            MemorableMatchesManager.SetupDialogue();
        }

        public void TestPitch ()
        {
            // Picks a uniformly random start zone. Because directed is fixed to true, each line
            // shows a >N or >S arrow chosen by the TT.BoolRND result, then the zone GetRandomZone
            // returned. Lines keep appending to TestText.
            FieldZone fromZone = FieldZones[UnityEngine.Random.Range(0,FieldZones.Length)];
            bool directed = true;
            bool towardsNorth = TT.BoolRND();
            FieldZone toZone = GetRandomZone(fromZone, directed, towardsNorth);
            TestText.text+="from "+fromZone+(directed?(towardsNorth?" >N ":" >S "):" ")+toZone+"\n";
        }

        public void TestEvents()
        {
        }

        public void EndHalf ()
        {
            // Adds 40 play minutes to the running state with no extra time, then toggles the debug
            // panel.
            TheMatch.I.RS.AddPlayMinutes(40, extraTime: 0);
            OpenCloseDebug();
        }

        public void EndGame ()
        {
            // Forces the clock into the second half and adds 100 minutes. It then closes the first
            // half and marks the second half as set up and running, so TheMatch.Update's
            // first-half start branch no longer fires.
            TheMatch.I.RS.CurrentPeriod = TheMatchRunningState.Period.SECOND_HALF;
            TheMatch.I.RS.AddPlayMinutes(100, extraTime: 0);
            TheMatch.I.FirstHalfState.End();
            TheMatch.I.SecondHalfState.SetupCompleted();
            TheMatch.I.SecondHalfState.Run();
            OpenCloseDebug();
        }

        public void SetTutorial()
        {
            // Re-arms tutorials and refreshes the label so it shows the new state at once.
            FVState.ShowTutorials = FVState.TutorialState.TO_BE_SHOWN;
            TutorialStateDesc();
            OpenCloseDebug();
        }
        private void TutorialStateDesc()
        {
            TutorialState.text = "Show Tutorials "+FVState.ShowTutorials; 
        }

        private void ManoeuvreState()
        {
            ManoeuvreOutcomeState.text = "Manoeuvre Outcome " + TheMatch.I.ManoeuvreOutcomeForcedForDebug;
        }

        public void SetAdvanceSuccess()
        {
            // Acts as a toggle. From NONE it forces SUCCESS_ADVANCE, and from any other forced
            // value it goes back to NONE. TheMatch.Manoeuvre applies the forced value to every
            // manoeuvre until this is pressed again.
            if (TheMatch.I.ManoeuvreOutcomeForcedForDebug == ManoeuvreHandler.ManoeuvreOutcome.NONE)
            {
                TheMatch.I.ManoeuvreOutcomeForcedForDebug = ManoeuvreHandler.ManoeuvreOutcome.SUCCESS_ADVANCE;
                ManoeuvreOutcomeState.text = "Manoeuvre Outcome SUCCESS ADVANCE";
            }
            else
            {
                TheMatch.I.ManoeuvreOutcomeForcedForDebug = ManoeuvreHandler.ManoeuvreOutcome.NONE;
                ManoeuvreOutcomeState.text = "Manoeuvre Outcome NONE";
            }
            OpenCloseDebug();
        }

        public void Load(string level)
        {
            // Stops every running tween before the scene changes. The delayed call is created
            // after KillAll, so it survives and loads the scene 0.1 seconds later.
            DOTween.KillAll();
            DOVirtual.DelayedCall(0.1f, ()=>{SceneManager.LoadScene(level);});
        }

        public void OpenCloseInitiativeDebug()
		{
            // Flips the initiative panel on or off and always hides the general debug panel.
            InitiativeDebug.gameObject.SetActive(!InitiativeDebug.gameObject.activeSelf);
            DebugPanel.gameObject.SetActive(false);
		}

        public static void ResetManouvreInitiativeDebug ()
        {
            if (FVI.Production) { return; }
            // Dims the initiative panel to half opacity over 0.3 s and then restores it over
            // another 0.3 s. The flash shows that a new action has started, and the four sections
            // are emptied for it.
            I.InitiativeDebug.DOFade(0.5f, 0.3f).OnComplete(()=>{I.InitiativeDebug.DOFade(1f, 0.3f);});
            I.Factors.text="";
            I.Attack.text="";
            I.Defence.text="";
            I.Results.text="";
        }

        public static void SetAI (string ai)
        {
            if (FVI.Production) { return; }
            I.AI.text=ai;
        }

        public static void AddFactor (string paragraph)
        {
            if (FVI.Production) { return; }
            // Each entry is prefixed with a newline, so after a reset the text starts with a blank
            // line.
            I.Factors.text+="\n"+paragraph;
        }
        
        public static void AddAttack (string paragraph)
        {
            if (FVI.Production) { return; }
            I.Attack.text+="\n"+paragraph;
        }

        public static void AddDefence (string paragraph)
        {
            if (FVI.Production) { return; }
            I.Defence.text+="\n"+paragraph;
        }

        public static void AddResult (string paragraph)
        {
            if (FVI.Production) { return; }
            // When TheMatch has MatchActionInLog on, results are also sent to the log under the
            // "Action" channel before being shown.
            if (TheMatch.I.MatchActionInLog)
            {
                DG.Debugging.Delogger.Log("Action", paragraph);
            }
            I.Results.text+="\n"+paragraph;
        }
    }
}
