/*
 * Runs the end-of-game flow. The first Update after the game manager is ready localizes the panel
 * texts, routes the standings screen toward game over, sets the ladyLove and didBringDownSplatter
 * flags, and shows one of four ending scenes chosen by the current story step. CelebrateEnding
 * deletes the save, types out the ending explanation and reveals the play button. PlaySong
 * crossfades behind Cover into the song scene, then either chains the configured balloons or goes
 * straight to About. About auto-scrolls the credits and later reveals the restart opener, whose
 * panel leads to DoRestart or DoQuit.
 */
using System;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FootballDrama {
	public class PlotEventsManager: MonoBehaviour {

		[DeEmptyAlert(true), SerializeField, DeHeader("General Settings")]
		private CanvasGroup OpenAboutButton;
		[DeEmptyAlert(true), SerializeField]
		private CanvasGroup PlaySongButton;
		[DeEmptyAlert(true), SerializeField]
		private CanvasGroup RestartPanelOpener;
		[DeEmptyAlert(true), SerializeField]
		private CanvasGroup RestartPanel;
		[DeEmptyAlert(true), SerializeField]
		private RectTransform Restart;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI RestartText;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI QuitText;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI MoreGamesText;
		[DeEmptyAlert(true), SerializeField]
		private CanvasGroup AboutPanel;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI AboutText;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI ThankYouText;
		[DeEmptyAlert(true), SerializeField]
		private Transform GameOverGroup;
		[DeEmptyAlert(true), SerializeField]
		private Transform LadyLegs;
		[DeEmptyAlert(true), SerializeField]
		private Transform LadyLegsDesperate;
		[DeEmptyAlert(true), SerializeField]
		private Transform LadyOutline;
		[DeEmptyAlert(true), SerializeField]
		private Transform ReviewButton;
		[DeEmptyAlert(true), SerializeField]
		private Transform GameOverScenario2;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI GameOverText;
		[DeEmptyAlert(true), SerializeField]
		private TextMeshProUGUI WhyGameOverText;
		[DeEmptyAlert(true), SerializeField]
		private ScrollRect ScrollView;
		[DeEmptyAlert(true), SerializeField]
		private RectTransform ScrollViewContent;
		[DeEmptyAlert(true), SerializeField]
		private Image Cover;
		[DeEmptyAlert(true), SerializeField]
		private Transform CalchesterBadge;
		[DeEmptyAlert(true), SerializeField]
		private Transform Rays;
		// pre-finals
		[DeEmptyAlert(true), SerializeField, DeHeader("Pre-finals")]
		private Transform TownView;
		[DeEmptyAlert(true), SerializeField]
		private Transform Marseille;
		[DeEmptyAlert(true), SerializeField]
		private Transform CelebrateChampionship;
		[DeEmptyAlert(true), SerializeField]
		private Transform Desperate;

		[DeEmptyAlert(true), SerializeField, DeHeader("Song Settings")]
		private Transform Splatter;
		[DeEmptyAlert(true), SerializeField]
		private Transform SongContainer;
		[DeEmptyAlert(true), SerializeField]
		private Transform CellElements;
		[DeEmptyAlert(true), SerializeField]
		private Transform BalloonContainer;
		[DeEmptyAlert(true), SerializeField]
		private GameObject BalloonPrefab;
		[DeEmptyAlert(true), SerializeField]
		private SpriteRenderer Light;
		[DeEmptyAlert(true), SerializeField]
		private SpriteRenderer Highlight;
		[DeEmptyAlert(true), SerializeField]
		private ParticleSystem Dust;
		[DeEmptyAlert(true), SerializeField]
		private SpriteRenderer SplatterCover;
		[DeEmptyAlert(true), SerializeField]
		private SpriteRenderer Outside;
		/// <summary>
		/// Shown in array order, starting at index 0, by CreateBaloonAndMoveUpOld. It must hold at
		/// least one entry whenever didBringDownSplatter is set, because the chain starts at index
		/// 0 without checking the length.
		/// </summary>
		[ SerializeField]
		private ConfiguredBalloon[] BalloonTexts;

		[Serializable]
		public class ConfiguredBalloon {
			[TextArea(3, 20)]
			public string Key;
			/// <summary>
			/// Seconds. This is both the tween time of the light's colour change and the hold
			/// before the next balloon, or before the final fade after the last one.
			/// </summary>
			public float Duration;
			public bool Hide;
			/// <summary>
			/// Tints the balloon and its pin; a copy brightened by 1.5 tints Light.
			/// </summary>
			public Color Color;
		}

		/// <summary>
		/// One-shot gate: the setup block in Update runs once, on the first frame the game manager
		/// is ready.
		/// </summary>
		private OL.Setuppable Setup;

		/// <summary>
		/// Set in Update from game state, then read by CelebrateEnding for text keys and by
		/// PlaySong to choose between the balloon chain and going straight to About.
		/// </summary>
		public bool didBringDownSplatter;
		public bool ladyLove;

		/// <summary>
		/// Only the first instance assigns itself here and runs the Awake initialization; a later
		/// instance's Awake does nothing.
		/// </summary>
		public static PlotEventsManager I;

		/// <summary>
		/// Blocks a second PlaySong, which would stack another set of delayed calls and another
		/// balloon chain.
		/// </summary>
		private bool didClickPlay;

		private void Awake() {
			if (I == null) {
				I = this;
				Setup = OL.Setuppable.NewInstance();
				// cancel masks
				RestartPanelOpener.alpha = 0f;
				RestartPanelOpener.interactable = false;
				RestartPanel.gameObject.SetActive(false);
				RestartPanel.alpha = 0;
				TownView.gameObject.SetActive(false);
				Marseille.gameObject.SetActive(false);
				CelebrateChampionship.gameObject.SetActive(false);
				Desperate.gameObject.SetActive(false);
				// Starts small so CelebrateEnding can grow it to 0.6.
				CalchesterBadge.transform.SetLocalScale(0.2f);
				if (!Application.isMobilePlatform) {
					ReviewButton.gameObject.SetActive(false);
				}
			}
		}

		private void Update() {
			if (OL.SimpleGameManager.NotReadyYet()) {
				return;
			}

			// Marking completion immediately keeps the block from running again on the next frame.
			if (Setup.IsToBeSetupped()) {
				Setup.SetupCompleted(false);

				// update texts
				GameOverText.text = OL.I18n.T("GAME_OVER");
				RestartText.text = OL.I18n.T("SETTINGS_RESTART");
				QuitText.text = OL.I18n.T("SETTINGS_QUIT");
				MoreGamesText.text = OL.I18n.T("SETTINGS_MORE_GAMES");
				// The version header uses a larger size, and the trailing line breaks leave blank
				// space below the text inside the scroll content.
				AboutText.text = "<size=40>Football Drama Alpha v. " + OL.SimpleGameManager.Build + "\n\n</size>" + OL.I18n.T("ABOUT_TEXT") + "\n\n\n\n\n\n";
				ThankYouText.text = OL.I18n.T("THANK_YOU") + "\n\n\n\n";
				I.AboutPanel.alpha = 0f;
				I.Cover.SetAlpha(0f);

				// for the case the game crashed close to the end (frequent during porting)
				ResultsAndStandingManager.I.NextStepCode = "STANDINGS_TO_GAMEOVER";
				if (FVManager.I().LatestCompletedCalcMatch == null && FVManager.I().AtChampionshipWeek <= 1) {
					ChampionshipGenerator.AddToChampionshipWeek(17);
				}
				ResultsAndStandingManager.I.OpenStandings();

				FVAudioManager.Play("ANIMATE", false);
				FVAudioManager.Play("CROWD_APPLAUSE", false);

				ladyLove = FVManager.I().Monica.Love == Lady.LoveState.LOVERS;
				didBringDownSplatter = FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCESS;
				Delogger.Log("ladyLove", ladyLove);
				GameOverGroup.gameObject.SetActive(true);
				// A story step outside these four leaves every ending scene hidden. Only the
				// celebrate case starts the rays here; the simple-finish case starts them in
				// CelebrateEnding.
				if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE) {
					TownView.gameObject.SetActive(true);
					LadyOutline.gameObject.SetActive(ladyLove);
				} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE) {
					CelebrateChampionship.gameObject.SetActive(true);
					// A full turn every 60 seconds; SetLoops(-1) repeats it forever.
					Rays.DORotate(new Vector3(0f, 0f, 360f), 60, RotateMode.FastBeyond360).SetLoops(-1);
				} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER) {
					Marseille.gameObject.SetActive(true);
					LadyLegs.gameObject.SetActive(ladyLove);
				} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_SIMPLY_GOT_AXED) {
					Desperate.gameObject.SetActive(true);
					LadyLegsDesperate.gameObject.SetActive(ladyLove);
				}
			}
		}

		public void ToggleScrolling() {
		}

		/// <summary>
		/// Deletes the saved game and pauses play before showing the ending. The badge grows from
		/// 0.2 to 0.6 over one second.
		/// </summary>
		public void CelebrateEnding() {
			LocalAndCloudSaveLoad.I.DeleteSavedGame();
			
			FVManager.I().FrameworkAndPlayState.Pause();

			CalchesterBadge.transform.DOScale(0.6f, 1f).SetEase(Ease.OutQuad);
			WhyGameOverText.text = "";
			// The text key combines the story step with a splatter suffix. For example, a won
			// championship with the splatter flag set gives
			// GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE_PLUS_SPLATTER. The resigned case has no suffix,
			// and an unmatched step leaves the text empty.
			string gameOverText = "";
			if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE) {
				Rays.DORotate(new Vector3(0f, 0f, 360f), 60, RotateMode.FastBeyond360).SetLoops(-1);
				gameOverText = OL.I18n.T("GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE_" + (didBringDownSplatter ? "PLUS_SPLATTER" : "NO_SPLATTER"));
			} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE) {
				gameOverText = OL.I18n.T("GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE_" + (didBringDownSplatter ? "PLUS_SPLATTER" : "NO_SPLATTER"));
			} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER) {
				gameOverText = OL.I18n.T("GAME_OVER_RESIGNED_BY_SPLATTER");
			} else if (FVManager.I().CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_SIMPLY_GOT_AXED) {
				gameOverText = OL.I18n.T("GAME_OVER_SIMPLY_GOT_AXED_" + (didBringDownSplatter ? "PLUS_SPLATTER" : "NO_SPLATTER"));
			}
			// The text appears one character at a time, using the slow write speed and the
			// induced-pause setting from the UI settings.
			OL.TT.RevealCharactersConfig config = new OL.TT.RevealCharactersConfig(WhyGameOverText, gameOverText, FVManager.I().UISettings.TextCharWriteSpeedSlow, FVManager.I().UISettings.TextCharInducedPause);
			WhyGameOverText.SetAlpha(1f);
			OL.TT.RevealCharacters(config);
			PlaySongButton.gameObject.SetActive(true);
			PlaySongButton.DOFade(1f, 0.5f);
		}

		public void PlaySong() {
			if (didClickPlay) {
				return;
			}
			didClickPlay = true;

			// These are pre-enlarged so that, once revealed, they shrink to 1 over six seconds
			// with OutExpo, giving a zoom-out effect.
			SongContainer.SetLocalScale(1.1f);
			CellElements.SetLocalScale(1.4f);
			WhyGameOverText.DOFade(0f, 0.3f);
			Cover.gameObject.SetActive(true);
			// Everything in this callback happens while Cover is fully opaque: the ending group is
			// swapped for the song scene, and then Cover fades back out.
			Cover.DOFade(1f, 1f).OnComplete(() => {
				GameOverGroup.gameObject.SetActive(false);
				Splatter.gameObject.SetActive(didBringDownSplatter);
				I.PlaySongButton.DOFade(0f, 0.5f);
				PlaySongButton.gameObject.SetActive(false);
				SongContainer.gameObject.SetActive(true);
				SongContainer.DOScale(1f, 6f).SetEase(Ease.OutExpo);
				CellElements.DOScale(1f, 6f).SetEase(Ease.OutExpo);
				Cover.DOFade(0f, 1f);
				// Music and UI audio fade out before the song track starts.
				FVAudioManager.FadeOut(DeAudioGroupId.Music, 0.7f);
				FVAudioManager.FadeOut(DeAudioGroupId.UI, 0.7f);
				// Timeline from the end of the cover fade: the song plays at 1 second. With the
				// splatter flag, the first balloon appears at 2 seconds; without it, About starts
				// at 7 seconds.
				DOVirtual.DelayedCall(1f, () => {
					FVAudioManager.Play("THEY_HAD_NOTHING");
					if (didBringDownSplatter) {
						DOVirtual.DelayedCall(1f, () => {
							// 0: good
							CreateBaloonAndMoveUpOld(0, null);
						});
					} else {
						DOVirtual.DelayedCall(6f, () => {
							About();
						});
					}
				});
				// Runs on both branches: from 45 seconds after the cover fade, the splatter cover
				// darkens to 0.9 alpha and the outside dims to 0.2 over 35 seconds.
				DOVirtual.DelayedCall(45f, () => {
					SplatterCover.GetComponent<SpriteRenderer>().DOFade(0.9f, 35f);
					Outside.GetComponent<SpriteRenderer>().DOFade(0.2f, 35f);
				});
			});
		}

		/// <summary>
		/// Retires the previous balloon, if any, and spawns balloon at. Each call schedules the
		/// next one from its own completion callback. For example, with three entries lasting 4, 5
		/// and 6 seconds and the first call at t: balloon 0 arrives at t+1 and balloon 1 is spawned
		/// at t+5; balloon 1 arrives at t+6 and balloon 2 is spawned at t+11; balloon 2 arrives at
		/// t+12; the container hides at t+18 and About runs at t+19.
		/// </summary>
		public void CreateBaloonAndMoveUpOld(int at, GameObject old) {
			if (old != null) {
				// The old balloon's pin is hidden. The body fades over two seconds while floating
				// up to y 3 at a random x between -0.4 and 0.4 and shrinking to 0.4.
				old.FindGameObjectChildWithTag(OL.TT.SecondImage).gameObject.SetActive(false);
				OL.TT.FadeInOut(new OL.TT.FadeConfiguration(OL.TT.FadeConfiguration.FadeType.OUT) {
					TreeOfSpritesAndText = old.transform,
					FadeOutDuration = 2f
				});
				old.transform.DOMove(new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), 3f, 0f), 1.5f);
				old.transform.DOScale(0.4f, 1.5f);
			}

			ConfiguredBalloon CB = I.BalloonTexts[at];
			GameObject newBaloon = Instantiate(I.BalloonPrefab, I.BalloonContainer);
			newBaloon.GetComponentInChildren<TextMeshPro>().text = CB.Key;
			newBaloon.GetComponent<SpriteRenderer>().color = CB.Color;
			newBaloon.FindGameObjectChildWithTag(OL.TT.SecondImage).GetComponent<SpriteRenderer>().color = CB.Color;
			OL.TT.FadeIn(newBaloon.transform, 1f, false, 2f, 0.5f, 1f);
			Color lightColor = CB.Color.ChangeBrightness(1.5f);
			Light.DOColor(lightColor, CB.Duration);
			// The pin starts flattened at scaleY 0, drops to y -0.85, and grows to 0.6 after a
			// 0.3-second delay.
			GameObject pin = newBaloon.FindGameObjectChildWithTag(OL.TT.SecondImage);
			pin.transform.SetLocalScaleY(0f);
			DOVirtual.DelayedCall(0.3f, () =>{
				pin.transform.DOScaleY(0.6f, 0.5f).SetEase(Ease.OutSine);
			});
			pin.transform.DOMoveY(-0.85f, 0.5f).SetEase(Ease.OutSine);
			newBaloon.transform.DOScale(0.45f, 0.5f);

			// MainModule is a struct, but Unity forwards its property writes to the particle
			// system. The dust runs faster while the balloon rises and slows once it arrives.
			ParticleSystem.MainModule dustMainComp = Dust.GetComponent<ParticleSystem>().main;
			dustMainComp.simulationSpeed = 0.4f;
			newBaloon.transform.DOMoveY(0f, 1f).OnComplete(() => {
				dustMainComp.simulationSpeed = 0.2f;
				// The increment changes the captured local, so the nested callback passes the next
				// index. Past the last entry, the container hides and About runs behind an opaque
				// cover.
				if (++at < I.BalloonTexts.Length) {
					// During its hold, the balloon drifts up another 0.5 until the next call moves
					// it away.
					newBaloon.transform.DOMoveY(0.5f, CB.Duration);
					DOVirtual.DelayedCall(CB.Duration, () => {
						CreateBaloonAndMoveUpOld(at, newBaloon);
					});
				} else {
					DOVirtual.DelayedCall(CB.Duration, () => {
						I.BalloonContainer.gameObject.SetActive(false);
						Cover.DOFade(1f, 1f).OnComplete(() => {
							About();
						});
					});
				}
				// Resetting to the top on each arrival means About's scroll from 1 to 0 always
				// starts at the top of the credits.
				ScrollView.verticalNormalizedPosition = 1f;
				ScrollView.verticalScrollbar.SetDirection(Scrollbar.Direction.TopToBottom, true);
			});
		}

		/// <summary>
		/// The scroll view is disabled so user input cannot fight the 80-second linear auto-scroll;
		/// it is re-enabled when the scroll completes. The SetId tag lets the tween be found by id
		/// through DOTween.
		/// </summary>
		public void About() {
			OpenAboutButton.gameObject.SetActive(false);
			I.AboutPanel.DOFade(1f, 5f);
			I.ScrollView.enabled = false;
			I.Cover.DOFade(0.3f, 5f);
			I.ScrollView
				.DOVerticalNormalizedPos(0f, 80, false)
				.OnComplete(() => {
					I.ScrollView.enabled = true;
					I.Cover.DOFade(1f, 5f);
				})
				.SetEase(Ease.Linear)
				.SetId("ScrollbarAuto");
			// Timed from the start of About, not from the end of the scroll.
			DOVirtual.DelayedCall(30f, () => {
				I.RestartPanelOpener.gameObject.SetActive(true);
				I.RestartPanelOpener.interactable = true;
				I.RestartPanelOpener.DOFade(1f, 1f);
			});
		}

		public void OpenRestartPanel() {
			RestartPanel.gameObject.SetActive(true);
			RestartPanel.DOFade(1f, 0.5f);
			RestartPanelOpener.DOFade(0f, 0.5f);
		}

		/// <summary>
		/// The panel is deactivated only after its fade completes, so it stays visible while
		/// fading.
		/// </summary>
		public void CloseRestartPanel() {
			RestartPanel.DOFade(0f, 0.5f).OnComplete(() => {
				RestartPanel.gameObject.SetActive(false);
			});
			RestartPanelOpener.DOFade(1f, 0.5f);
		}

		/// <summary>
		/// The saved game is deleted before the restart is handed to SettingsManager.
		/// </summary>
		public void DoRestart() {
			OL.TT.MakeButtonSafe();
			LocalAndCloudSaveLoad.I.DeleteSavedGame();
			SettingsManager.DoRestart();
		}

		public void DoQuit() {
			OL.TT.MakeButtonSafe();
			SettingsManager.I.Quit();
		}
	}
}
