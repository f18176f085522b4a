/*
 * Sets up the post-match scene on the first ready frame. It advances the story step, or forces
 * POST_MATCH when none exists. It ensures a latest club match exists, rewriting scores for
 * dialogue jumps, and focuses the results view on the current week. Then it either opens results
 * or fades the cover in front of the press conference.
 */
using DG.Tweening;
using DG.DeAudio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FootballDrama {
	public class PostMatchSceneManager : MonoBehaviour {
		[Header("State")]
		public OL.State Setup;
		public OL.State Standings;
		public OL.State Press;
		public OL.State MeetThePresident;

		[Header("Elements")]
		[DG.DeInspektor.Attributes.DeEmptyAlert(true), SerializeField]
		private CanvasGroup Cover;


		public static PostMatchSceneManager I;

		private void Awake() {
			if (I == null) {
				I = this;
				Setup = OL.State.NewInstance();
				Press = OL.State.NewInstance();
				Standings = OL.State.NewInstance();
				MeetThePresident = OL.State.NewInstance();
			} else {
				Debug.Log("PostMatchSceneManager DUPLICATED!");
				Destroy(gameObject);
			}
		}

		private void Update() {
			if (OL.SimpleGameManager.NotReadyYet()) {
				return;
			}

			if (Setup.NotSetuppedNorSetupping()) {
				FVManager FVI = FVManager.I();

				// Setupping marks the work as in progress, so later frames skip this block until
				// it finishes.
				Setup.Setupping();

				FVAudioManager.FadeIn(DeAudioGroupId.Music);	// ...bring it back...

				if (FVI.CurrentStoryStep == null) {
					// debug
					FVI.SetStoryStep(StoryStepConfig.StepName.POST_MATCH);
					FVI.CurrentStoryStep.Run();
				} else {
					PlotManager.SetNextStoryStep();
				}

				// No recorded match is treated as a dialogue jump, and the match is patched to fit
				// the requested result.
				if (FVI.LatestCompletedCalcMatch == null) {
					// fix some non-classic start to input debug info
					JumpedMatchFixForDebug();
				} else {
					ChampionshipGenerator.FillUpThisWeekMatches();
					FixLatestMatchForDebug(FVI.AtChampionshipWeek);
				}
				ResultsAndStandingManager.I.FocusedWeek = FVI.AtChampionshipWeek;

				Setup.SetupCompleted(false);

				// POST_MATCH opens results directly. Any other step keeps the cover opaque for 0.3
				// seconds, fades it, and lets the press conference continue.
				if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.POST_MATCH) {
					Cover.gameObject.SetActive(false);
					ResultsAndStandingManager.I.OpenResults();
				} else {
					Cover.alpha = 1f;
					Cover.gameObject.SetActive(true);
					DOVirtual.DelayedCall(0.3f, () => {
						Cover.DOFade(0f, FVI.UISettings.FadeFast);
					});
					PressConferenceManager.I.GaveAnswer();
				}

				FVAudioManager.Play("META_SPACE_DRONE_01", true);
			}
		}

		/**
		 * @remark takes dialogue jumps and just makes sure the match info matches the dialogue's request
		 */
		public static void JumpedMatchFixForDebug() {
			FVManager FVI = FVManager.I();
			FVI.Rocco.WalletFromNotLosses++;	// just for fun
			FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MATCH);

			// savedWeek keeps 1 fixed whatever AddToChampionshipWeek(0) does to the week counter.
			if (FVI.AtChampionshipWeek == 1) {
				int savedWeek = 1;
				ChampionshipGenerator.AddToChampionshipWeek(0);
				FixLatestMatchForDebug(savedWeek);
			} else {
				ChampionshipGenerator.FillUpThisWeekMatches();
				FixLatestMatchForDebug(FVI.AtChampionshipWeek);
			}
		}

		/// <summary>
		/// upToWeek is 1-based, so week 3 reads row 2. The first of the five matches involving
		/// Calchester_Assembled becomes the latest match. A winning jump sets it to 2-0 in the
		/// club's favour and adds 3 to the wallet; a losing jump sets 0-2. Other results keep the
		/// scores, and if no match is found, nothing changes.
		/// </summary>
		private static void FixLatestMatchForDebug(int upToWeek) {
			FVManager FVI = FVManager.I();
			for (int i = 0; i < 5; i++) {
				bool isHome = FVI.PlayedMatches[upToWeek - 1, i].HomeID == ClubInstance.ClubName.Calchester_Assembled;
				bool isVisitors = FVI.PlayedMatches[upToWeek - 1, i].VisitorsID == ClubInstance.ClubName.Calchester_Assembled;
				if (isHome || isVisitors) {
					FVI.LatestCompletedCalcMatch = FVI.PlayedMatches[upToWeek - 1, i];
					if (FVI.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_WINNING) {
						FVI.Rocco.WalletFromNotLosses += 3;	// max possible... may get more as we play
						if (isHome) {
							FVI.LatestCompletedCalcMatch.HomeScore = 2;
							FVI.LatestCompletedCalcMatch.VisitorsScore = 0;
						} else {
							FVI.LatestCompletedCalcMatch.HomeScore = 0;
							FVI.LatestCompletedCalcMatch.VisitorsScore = 2;
						}
					} else if (FVI.DialogueJumpMatch == FVState.JumpedMatchResult.JUMP_LOSING) {
						if (isHome) {
							FVI.LatestCompletedCalcMatch.HomeScore = 0;
							FVI.LatestCompletedCalcMatch.VisitorsScore = 2;
						} else {
							FVI.LatestCompletedCalcMatch.HomeScore = 2;
							FVI.LatestCompletedCalcMatch.VisitorsScore = 0;
						}
					}
					break;
				}
			}
		}
	}
}
