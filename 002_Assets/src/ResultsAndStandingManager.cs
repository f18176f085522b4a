/*
 * Drives a singleton overlay with two panels: the weekly match results and the league table.
 * OpenResults fills five result rows for FocusedWeek from FVManager's fixtures and played matches,
 * then reveals them one by one using tweens tagged ResultsRowAnim. PreviousWeek and NextWeek shift
 * FocusedWeek and rebuild the panel. OpenStandings fills rows from
 * ChampionshipGenerator.CurrentStandings, pulses a star on the Calchester_Assembled row and
 * staggers its own reveal. Each open hides the other panel. NextStep is guarded by a flag that
 * CloseAll resets, and it uses NextStepCode to change scene, trigger the ending or just close.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using DG.DeInspektor.Attributes;
using DG.DeExtensions;
using OL;


namespace FootballDrama {
    public class ResultsAndStandingManager :MonoBehaviour {

        [DeEmptyAlert][SerializeField] Image Background;

        [DeHeader("Instance Config")]
        public string NextStepCode;
        /// <summary>
        /// This flag can only turn the border on; Awake never turns it off when the flag is false.
        /// </summary>
        public bool  ShowOutline;
        [SerializeField] Image OutlinePanelBorder;

        [DeHeader("Results")]
        [DeEmptyAlert][SerializeField] CanvasGroup ResultsPanel;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ResultsTitle;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ToStandings;
        [DeEmptyAlert][SerializeField] CanvasGroup ToStandingsButton;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ResultsCurrentWeek;
        [DeEmptyAlert][SerializeField] Button ResultsLeftWeek;
        [DeEmptyAlert][SerializeField] Button ResultsRightWeek;
        /// <summary>
        /// OpenResults indexes exactly five rows, so this array needs at least five entries.
        /// </summary>
        [DeEmptyAlert][SerializeField] Transform[] ResultsRows;

        [DeHeader("Standings")]

        [DeEmptyAlert][SerializeField] CanvasGroup StandingsPanel;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsTitle;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsCurrentWeek;
        
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsWon;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsDraw;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsLost;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsGoal;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI StandingsPoints;
        /// <summary>
        /// OpenStandings writes one row per standing and reveals every row in this array, so it
        /// needs at least as many rows as there are clubs.
        /// </summary>
        [DeEmptyAlert][SerializeField] Transform[] StandingsRows;
        [DeEmptyAlert][SerializeField] CanvasGroup Buttons;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI BackToResults;
        [DeEmptyAlert][SerializeField] TextMeshProUGUI ToPress;

        [DeHeader("Computed","FFFFFFFF","9F9F9FFF")]
        public int FocusedWeek;
        /// <summary>
        /// The first instance to wake is stored here; any later instance destroys its own
        /// GameObject.
        /// </summary>
        public static ResultsAndStandingManager I;


        /// <summary>
        /// Blocks repeated NextStep calls until CloseAll clears the flag, so a double tap cannot
        /// schedule the scene change twice.
        /// </summary>
        bool nextStepClicked;

        void Awake() {
            if (I == null) {
                I = this;
                // The background stays active but fully transparent until a panel opens.
                Background.gameObject.SetActive(true);
                Background.SetAlpha(0);
            } else {
                Debug.Log("ResultsAndStandingManager DUPLICATED!");
                Destroy(gameObject);
            }
            if(ShowOutline) {
                OutlinePanelBorder.gameObject.SetActive(true);
            }
            OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);
        }


        /// <summary>
        /// Callers pass a one-based week, which becomes FocusedWeek before the panel is built.
        /// </summary>
        public void OpenResultsAtWeek(int week) {
            FocusedWeek = week;
            OpenResults();
        }

        public void OpenResults() {
            Background.SetAlpha(1);
            StandingsPanel.alpha = 0;
            StandingsPanel.gameObject.SetActive(false);

            OutlinePanelBorder.GetComponent<CanvasGroup>().DOFade(1,FVManager.I().UISettings.FadeFast);

            // If no match has been completed and the championship is at week 1 or earlier, the
            // button reads CLOSE. OpenStandings checks the same condition and closes the overlay
            // instead of showing the table.
            if(FVManager.I().LatestCompletedCalcMatch == null && FVManager.I().AtChampionshipWeek <=1) {
                ToStandings.text = OL.I18n.T("CLOSE");
            } else {
                ToStandings.text = OL.I18n.T("TO_STANDINGS");
            }

            // For example, FocusedWeek 3 with 18 weeks in AllFixtures shows week 3 of 18.
            ResultsCurrentWeek.text = OL.I18n.T("WEEK_%_OF_%",FocusedWeek+"",FVManager.I().AllFixtures.Count+"");
            ResultsLeftWeek.interactable = FocusedWeek>1;
            // The upper bound is the literal 18, not AllFixtures.Count. At week 18 the right arrow
            // is disabled, and at week 1 the left arrow is.
            ResultsRightWeek.interactable = FocusedWeek<18;
            

            // Stops reveal calls still pending from an earlier open, so they cannot show rows
            // before this open's own staggered timing.
            DOTween.Kill("ResultsRowAnim");
            // Reads five fixtures per week: indices 0 to 4 of the week's fixture list and of the
            // matching PlayedMatches row.
            for (int i = 0;i<5;i++) {
                Transform r = ResultsRows[i];
                r.GetComponent<CanvasGroup>().alpha = 0;
                TextMeshProUGUI homeName = r.gameObject.FindGameObjectChildWithTag(OL.TT.FirstText).GetComponent<TextMeshProUGUI>();
                Image homeImage = r.gameObject.FindGameObjectChildWithTag(OL.TT.FirstImage).GetComponent<Image>();
                TextMeshProUGUI awayName = r.gameObject.FindGameObjectChildWithTag(OL.TT.SecondText).GetComponent<TextMeshProUGUI>();
                Image awayImage = r.gameObject.FindGameObjectChildWithTag(OL.TT.SecondImage).GetComponent<Image>();
                TextMeshProUGUI score = r.gameObject.FindGameObjectChildWithTag(OL.TT.ThirdText).GetComponent<TextMeshProUGUI>();
                
                // Each fixture holds two club names: index 0 is the home club and index 1 is the
                // visitors.
                ClubInstance.ClubName[] fixture = FVManager.I().AllFixtures[FocusedWeek - 1][i];
                ClubInstance.ClubName hname = fixture[0];
                ClubInstance ci_home = ClubInstance.ClubInstances[hname];
                ClubInstance.ClubName vname = fixture[1];
                ClubInstance ci_visitors = ClubInstance.ClubInstances[vname];
                
                homeName.text = ci_home.DisplayName;
                homeImage.overrideSprite = FVManager.I().InstancesConfig.Get(ci_home.ID).Logo;
                awayName.text = ci_visitors.DisplayName;
                awayImage.overrideSprite = FVManager.I().InstancesConfig.Get(ci_visitors.ID).Logo;


                // A null entry means the match has not been played and shows a placeholder.
                // Otherwise scores of 2 and 1 show as 2-1.
                Match  match = FVManager.I().PlayedMatches[FocusedWeek - 1,i];

                if(match != null) {
                    score.text = match.HomeScore+"-"+match.VisitorsScore;
                } else {
                    score.text = "- -";
                }
            
            }

            ResultsTitle.text = OL.I18n.T("WEEK_RESULTS");
            ToStandingsButton.alpha = 0;


            OL.TT.FadeInCallback(ResultsPanel, FVManager.I().UISettings.FadeFast, null, null);



            
            // Row i appears after i * 0.1 s, so the five rows land at 0, 0.1, 0.2, 0.3 and 0.4 s,
            // and the button follows at 0.5 s.
            for(int i = 0; i < 5; i++) {
                // Declared inside the loop, so each closure captures its own row.
                Transform resultsRow = ResultsRows[i];
                
                DOVirtual.DelayedCall(i*0.1f, () => {
                    resultsRow.GetComponent<CanvasGroup>().alpha = 1;
                    resultsRow.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
                    FVAudioManager.Play("PRRR",false);
                }).SetId("ResultsRowAnim");


            }

            DOVirtual.DelayedCall(0.5f, () => {

                ToStandingsButton.DOFade(1, 0.3f);
                ToStandingsButton.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
                FVAudioManager.Play("PRRR",false);
            }).SetId("ResultsRowAnim");


        }

        public void PreviousWeek() {
            FocusedWeek--;
            OpenResults();
        }

        public void NextWeek() {
            FocusedWeek ++;
            OpenResults();
        }


        public void NextStep() {


            if(nextStepClicked) { return; }
            nextStepClicked = true;

            if (NextStepCode == "STANDINGS_TO_PRESS") {

                // The scene change waits 0.7 s. This path does not call CloseAll, so
                // nextStepClicked stays set.
                DOVirtual.DelayedCall(0.7f, () => {
                    PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
                });

            } else if(NextStepCode == "STANDINGS_TO_GAMEOVER") {


                CloseAll();
                PlotEventsManager.I.CelebrateEnding();

            } else {
                // Any other code only closes the overlay.
                CloseAll();
            }
        }

        /// <summary>
        /// Hides the background at once and fades both panels over 0.3 s, deactivating each panel
        /// when its fade completes. The NextStep guard resets immediately, without waiting for the
        /// fades.
        /// </summary>
        public  void CloseAll() {

            Background.SetAlpha(0);
            ResultsPanel.DOFade(0, 0.3f).OnComplete(() => {
                ResultsPanel.gameObject.SetActive(false);
            });
            StandingsPanel.DOFade(0, 0.3f).OnComplete(() => {
                StandingsPanel.gameObject.SetActive(false);
            });

            if(OutlinePanelBorder != null) {
                OutlinePanelBorder.GetComponent<CanvasGroup>().DOFade(0, 0.15f);
            }

            nextStepClicked = false;

        }







        public void OpenStandings() {

            // Checks the same no-matches-yet condition as the results button label, and closes the
            // overlay instead of showing the table.
            if (FVManager.I().LatestCompletedCalcMatch == null && FVManager.I().AtChampionshipWeek <= 1) {
                CloseAll();
                return;
            }

            

            GlobalUISettings UI = FVManager.I().UISettings;

            Background.SetAlpha(1);
            ResultsPanel.alpha = 0;
            ResultsPanel.gameObject.SetActive(false);



            // Rows are filled in list order, so row i shows position i + 1.
            List<ChampionshipGenerator.Standing> standings = ChampionshipGenerator.CurrentStandings();

            int i = 0;
            int calcAtRow = 0;
            foreach (ChampionshipGenerator.Standing s in standings) {
                Transform r = StandingsRows[i];
                r.GetComponent<CanvasGroup>().alpha = 0;
                TextMeshProUGUI nameText = r.gameObject.FindGameObjectChildWithTag(OL.TT.FirstText).GetComponent<TextMeshProUGUI>();
                Image clubImage = r.gameObject.FindGameObjectChildWithTag(OL.TT.FirstImage).GetComponent<Image>();


                // Each row needs at least five ThirdText-tagged children. They are used by index
                // as won, draw, lost, goal difference and points.
                List<GameObject> stats = r.gameObject.FindGameObjectsChildrenWithTag(OL.TT.ThirdText);

                ClubInstance ci = ClubInstance.ClubInstances[s.Name];

                // Remembers which row holds Calchester_Assembled so its star can pulse during the
                // reveal. If that club is absent, the star stays on row 0.
                if(ci.ID == ClubInstance.ClubName.Calchester_Assembled) {
                    calcAtRow = i;
                }

                nameText.text = (i + 1) + ". " + ci.DisplayName;
                clubImage.overrideSprite = FVManager.I().InstancesConfig.Get(ci.ID).Logo;
                stats[0].GetComponent<TextMeshProUGUI>().text = s.Won+"";
                stats[1].GetComponent<TextMeshProUGUI>().text = s.Draw+"";
                stats[2].GetComponent<TextMeshProUGUI>().text = s.Lost+"";
                TextMeshProUGUI goalStatus = stats[3].GetComponent<TextMeshProUGUI>();
                string goalStatusString = "";
                int goalDifference = s.GoalsScored - s.GoalsConceded;
                // A non-negative difference gets a plus sign: 12 scored and 9 conceded shows +3,
                // and 0 shows +0. A negative difference keeps its own minus sign.
                if (goalDifference >= 0) { goalStatusString = "+" + goalDifference; } else { goalStatusString = goalDifference + ""; }
                goalStatus.text = goalStatusString;
                stats[4].GetComponent<TextMeshProUGUI>().text = s.Points+"";
                


                i++;
            }

            StandingsTitle.text = OL.I18n.T("CURRENT_STANDINGS");
            // The table's week label comes from AtChampionshipWeek, whatever results week is being
            // browsed.
            StandingsCurrentWeek.text = OL.I18n.T("WEEK_%_OF_%", FVManager.I().AtChampionshipWeek + "", FVManager.I().AllFixtures.Count + "");
            StandingsWon.text = OL.I18n.T("STANDINGS_WON");
            StandingsDraw.text = OL.I18n.T("STANDINGS_DRAW");
            StandingsLost.text = OL.I18n.T("STANDINGS_LOST");
            StandingsGoal.text = OL.I18n.T("STANDINGS_GOAL");
            StandingsPoints.text = OL.I18n.T("STANDINGS_POINTS");
            BackToResults.text = OL.I18n.T("STANDINGS_BACK_TO_RESULTS");

            ToPress.text = OL.I18n.T(NextStepCode);

            OL.TT.FadeInCallback(StandingsPanel,UI.FadeFast, null, null);

            // The buttons stay hidden until the delayed call after the last row slot.
            Buttons.alpha = 0;


            // Reveals every row in the array at j * 0.1 s each, including rows beyond the
            // standings count.
            for (int j = 0; j < StandingsRows.Length; j++) {

                Transform r = StandingsRows[j];

                // The loop variable j is shared across iterations, so each closure compares
                // against its own copy.
                int localJ = j;

                DOVirtual.DelayedCall(j*0.1f, () => {

                    r.GetComponent<CanvasGroup>().alpha = 1;
                    r.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
                    FVAudioManager.Play("PRRR", false);

                    if (calcAtRow == localJ) {
                        Image star = r.gameObject.FindGameObjectChildWithTag(OL.TT.SecondImage).GetComponent<Image>();
                        star.SetAlpha(0);
                        star.gameObject.SetActive(true);
                        // Four yoyo loops fade the star to 0.75 and back twice.
                        star.DOFade(0.75f, UI.FadeSlow).SetLoops(4, LoopType.Yoyo);
                    }


                });

            }

            // The buttons appear one step after the last row, for example at 2.0 s for 20 rows,
            // whose last row appears at 1.9 s.
            DOVirtual.DelayedCall(StandingsRows.Length * 0.1f, () => {

                Buttons.DOFade(1, UI.FadeFast);
                Buttons.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0f), 0.15f, 10, 20);
            });

        }

    }
}
