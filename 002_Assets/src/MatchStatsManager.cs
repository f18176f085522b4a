/*
 * Records a summary of each finished match and drives the panel shown at the end of each half.
 * EndHalf fills in and animates the score, feedback and team stats. When the second half has
 * ended, EndHalf also stores a ClassifiedGame through MemorableMatchesManager.ClassifyMatch and
 * copies match values into persistent club state. SetupDialogue later ranks the stored games and
 * writes their result strings into OutVar fields. Ok handles a single click, guarded by okClicked,
 * and branches on half and outcome. EndFirstHalf closes the panel, clears okClicked and queues the
 * second half.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using OL;
using TMPro;
using DG.Tweening.Core;
using System.Linq;
using DG.DeAudio;
using DG.Outspoken;

namespace FootballDrama
{
	public static class MemorableMatchesManager
	{
		/// <summary>
		/// Has no initializer here, so it must already hold a list before ClassifyMatch or
		/// SetupDialogue runs.
		/// </summary>
		public static List<ClassifiedGame> ClassifiedMatches;

		public static void ClassifyMatch(TheMatchRunningState RS)
		{
			ClassifiedGame classifiedGame = new ClassifiedGame();
			classifiedGame.Result = RS.CurrentMatch.Result();
			// The delta is from this side's view. For example, a 1-3 loss gives -2.
			classifiedGame.GoalDelta = RS.CalcScore() - RS.CurrentMatch.OpponentScore();
			// Stores the ResultType enum's underlying integer, not a point total.
			classifiedGame.Points = (int) RS.CurrentMatch.CalcResult();
			classifiedGame.CalcPower = RS.Calc.MatchStatePersistent.TotalScore();
			classifiedGame.OppPower = RS.Opposition.MatchStatePersistent.TotalScore();
			classifiedGame.CalcWoods = RS.CalcLocalMatchState.NumberOfWoods;
			classifiedGame.OppWoods = RS.OppLocalMatchState.NumberOfWoods;
			classifiedGame.SuccessfullCards = RS.CurrentMatch.NumberOfCalcCardsPlayedSuccess;
			classifiedGame.FailedCards = RS.CurrentMatch.NumberOfCalcCardsPlayedFailure;
			ClassifiedMatches.Add(classifiedGame);
		}

		/// <summary>
		/// Needs at least one classified match, because indexing [0] on an empty list throws
		/// ArgumentOutOfRangeException. The local result list only serves the Contains checks that
		/// stop a game being picked twice.
		/// </summary>
		public static void SetupDialogue()
		{
			List<ClassifiedGame> result = new List<ClassifiedGame>();
			
			//best
			List<ClassifiedGame> games = new List<ClassifiedGame>(ClassifiedMatches);
			// Returning y minus x sorts in descending order. With deltas 2, -1 and 3 the best game
			// is the one with 3. List.Sort is unstable, so the order of ties is not fixed.
			games.Sort(delegate(ClassifiedGame x, ClassifiedGame y)
			{
				return y.GoalDelta - x.GoalDelta;
			});
			var bestMatch = games[0];
			result.Add(bestMatch);
			OutVar.SpecialIncomingStringValueFive = bestMatch.Result;
			
			//worst
			List<ClassifiedGame> gamesWorst = new List<ClassifiedGame>(ClassifiedMatches);
			// Returning x minus y sorts in ascending order, so deltas 2, -1 and 3 give -1 as the
			// worst game.
			gamesWorst.Sort(delegate(ClassifiedGame x, ClassifiedGame y)
			{
				return x.GoalDelta - y.GoalDelta;
			});
			var worstMatch = gamesWorst[0];
			result.Add(worstMatch);
			OutVar.SpecialIncomingStringValueSix = worstMatch.Result;

			//surprise
			List<ClassifiedGame> unlikelyMatches = new List<ClassifiedGame>(ClassifiedMatches);
			unlikelyMatches.Sort(delegate(ClassifiedGame x, ClassifiedGame y)
			{
				return y.Unlikelyhood() - x.Unlikelyhood();
			});
			var unexpectedMatch = unlikelyMatches[0];
			// If the top pick was already chosen as best or worst, the runner-up is taken instead.
			// The runner-up is not checked again. With a single match the same game is reused.
			if (result.Contains(unexpectedMatch) & unlikelyMatches.Count > 1)
			{
				unexpectedMatch = unlikelyMatches[1];
			}
			result.Add(unexpectedMatch);
			OutVar.SpecialIncomingStringValueTwo = unexpectedMatch.Result;

			//guidance
			List<ClassifiedGame> guidedMatches = new List<ClassifiedGame>(ClassifiedMatches);
			guidedMatches.Sort(delegate(ClassifiedGame x, ClassifiedGame y)
			{
				return y.Guidance() - x.Guidance();
			});
			var guidance = guidedMatches[0];
			if (result.Contains(guidance) & guidedMatches.Count > 1)
			{
				guidance = guidedMatches[1];	
			}
			result.Add(guidance);
			OutVar.SpecialIncomingStringValueThree = guidance.Result;

			//woods
			List<ClassifiedGame> woodsMatches = new List<ClassifiedGame>(ClassifiedMatches);
			woodsMatches.Sort(delegate(ClassifiedGame x, ClassifiedGame y)
			{
				return y.Woods() - x.Woods();
			});
			var woodsGame = woodsMatches[0];
			if (result.Contains(woodsGame) & woodsMatches.Count > 1)
			{
				woodsGame = woodsMatches[1];	
			}
			result.Add(woodsGame);
			OutVar.SpecialIncomingStringValueFour = woodsGame.Result;
			
		}
	}
	
	public class ClassifiedGame
	{
		public string Result;
		public int Points;
		public int GoalDelta;
		public int SuccessfullCards;
		public int FailedCards;
		public int CalcPower;
		public int OppPower;
		public int CalcWoods;
		public int OppWoods;

		private int CompareByGoalDelta(object obj)
		{
			ClassifiedGame o = (ClassifiedGame) obj;
			return GoalDelta - o.GoalDelta;
		}

		/// <summary>
		/// Rewards winning margin and beating a stronger side. For example, GoalDelta 1, OppPower
		/// 50 and CalcPower 40 give 3 + 10 = 13.
		/// </summary>
		public int Unlikelyhood()
		{
			return GoalDelta * 3 + (OppPower - CalcPower);
		}

		public int Guidance()
		{
			// A successful card counts three times a failed one, so 2 successes and 1 failure give
			// 7.
			return SuccessfullCards * 3 + FailedCards;
		}

		public int Woods()
		{
			// Counts woods for both sides together.
			return CalcWoods + OppWoods;
		}
	}
	
	public class MatchStatsManager : MonoBehaviour 
	{
		public CanvasGroup MatchEndPanel;
		public TextMeshProUGUI Title;
		public TextMeshProUGUI Score;
		public TextMeshProUGUI Feedback;
		public CanvasGroup Stats;
		public Image HomeTeam;
		public TextMeshProUGUI HomeTeamName;
		public TextMeshProUGUI HomeTeamStats;
		public Image VisitorsTeam;
		public TextMeshProUGUI VisitorsTeamName;
		public TextMeshProUGUI VisitorsTeamStats;
		public CanvasGroup OK;

		public TextMeshProUGUI OkText;
		public TextMeshProUGUI ShareText;
		
		public Transform HomeTeamGroup;
		public Transform VisitorsTeamGroup;

		/// <summary>
		/// Set by EndHalf from this side's view of the score and read by Ok to decide whether a
		/// card is won.
		/// </summary>
		private bool calcWon;
		
		public static MatchStatsManager I;
		/// <summary>
		/// Blocks repeated clicks on OK. Only EndFirstHalf clears it, so after the match ends it
		/// stays set.
		/// </summary>
		private bool okClicked;
		
		void Awake () 
		{
			if (I == null)
			{
				I = this;
			}
			else
			{
				Debug.Log("MatchEndManager DUPLICATED!");
				Destroy(gameObject);
			}
		}
		
		public void EndHalf()
		{
			TeamInfoManager.I.CloseTeamInfo();
			VoidTapCollector.RestoreScale();
			
			TheMatchRunningState RS = TheMatch.I.RS;
			FVManager FVI = FVManager.I();

			// Resets the minute trackers so the next half does not see stale event minutes.
			RS.LastPenaltyAtMinute = 0;
			RS.LastYellowAtMinute = 0;
			RS.LastFoulAtMinute = 0;

			FVI.LatestCompletedCalcMatch = RS.CurrentMatch;
				
			Match.ResultType result = RS.CurrentMatch.CalcResult();
			// The wallet is only paid at full time: +1 for a draw, +3 for a win and nothing for a
			// loss.
			if (result == Match.ResultType.DRAW && TheMatch.I.SecondHalfState.IsEnded())
			{
				FVI.Rocco.WalletFromNotLosses += 1;
			}
			else if (result == Match.ResultType.VICTORY && TheMatch.I.SecondHalfState.IsEnded())
			{
				FVI.Rocco.WalletFromNotLosses += 3;
			}
			
			// Stats and OK start hidden and appear only through the reveal chain further down.
			Stats.alpha = 0;
			OK.alpha = 0;

			string feedback = "";

			ShareText.text = I18n.T("OK_SHARE_RESULT");

			if (!TheMatch.I.SecondHalfState.IsEnded())
			{
				OkText.text = I18n.T("OK_PLAY_SECOND_HALF");
				Title.text = I18n.T("FIRST_HALF_ENDED");
				// The minute shown is truncated, so a duration of 47.6 reads as 47.
				feedback = I18n.T("FIRST_HALF_ENDED_MINUTE_%%", ((int) RS.TotalHalfDurationPlusExtra).ToString());
			}
			else
			{
				
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				
				//game has ended. prepare for new game

				if (FVI.SingleMatch)
				{
					OkText.text = I18n.T("OK_SINGLE_GAME_OVER");
				}
				else
				{
					OkText.text = I18n.T("OK_MATCH_ENDED");
				}
				
				FVAudioManager.FadeOut("CROWD");
				Title.text = I18n.T("MATCH_ENDED");
				// Adds 45 for the first half, so 47.6 in the second half reads as minute 92.
				feedback = I18n.T("MATCH_ENDED_MINUTE_%%", ((int) (45f + RS.TotalHalfDurationPlusExtra)).ToString());

				MemorableMatchesManager.ClassifyMatch(RS);
				
				//apply to persistent state
				ClubInstance.Calc.MatchStatePersistent.AthleticCondition = RS.CalcLocalMatchState.AthleticCondition;
				
				// These values persist into later matches, and Ok reads them back to compute
				// karmalicity.
				ClubInstance.Calc.MatchStatePersistent.Karma = RS.CalcLocalMatchState.Karma;
				ClubInstance.Calc.MatchStatePersistent.Chaos = RS.CalcLocalMatchState.Chaos;
			}

			Score.text = RS.CurrentMatch.HomeScore + "-" + RS.CurrentMatch.VisitorsScore;
			
			Feedback.text = "";
			HomeTeamName.text = "";
			HomeTeamStats.text = "";
			VisitorsTeamStats.text = "";

			TeamMatchState homeMatchState;
			TeamMatchState visitorsMatchState;
			
			// Team states and logos follow the home and away layout. calcWon compares the score
			// from whichever side this club is on.
			if (RS.IsCalcHome)
			{
				homeMatchState = RS.CalcLocalMatchState;
				visitorsMatchState = RS.OppLocalMatchState;
				HomeTeam.overrideSprite = RS.CalcConfig.Logo;
				VisitorsTeam.overrideSprite = RS.OppConfig.Logo;
				
				calcWon = RS.CurrentMatch.HomeScore > RS.CurrentMatch.VisitorsScore;
			}
			else
			{
				visitorsMatchState = RS.CalcLocalMatchState;
				homeMatchState = RS.OppLocalMatchState;
				HomeTeam.overrideSprite = RS.OppConfig.Logo;
				VisitorsTeam.overrideSprite = RS.CalcConfig.Logo;
				
				calcWon = RS.CurrentMatch.HomeScore < RS.CurrentMatch.VisitorsScore;
			}

			float calcPossession = RS.ComputePossession(true);
			float oppPossession = RS.ComputePossession(false);


			HomeTeamName.text = RS.CurrentMatch.Home().DisplayName;
			string homeStats = 
			                   I18n.T("MATCH_POSSESSION") + " " + ((int)calcPossession) + "%\n" +
			                   I18n.T("MATCH_SHOTS") + " " + homeMatchState.NumberOfShots + "\n" +
			                   I18n.T("MATCH_CORNERS") + " " + homeMatchState.NumberOfCorners + "\n" +
			                   I18n.T("MATCH_WOODS") + " " + homeMatchState.NumberOfWoods;
			TT.RevealCharactersConfig rccHomeStats = new TT.RevealCharactersConfig(HomeTeamStats, homeStats,
				FVManager.I().UISettings.TextCharWriteSpeedFast, 0);
			
			VisitorsTeamName.text = RS.CurrentMatch.Visitors().DisplayName;
			string visitorsStats = 
				I18n.T("MATCH_POSSESSION") + " " + ((int)oppPossession) + "%\n" +
				I18n.T("MATCH_SHOTS") + " " + visitorsMatchState.NumberOfShots + "\n" +
				I18n.T("MATCH_CORNERS") + " " + visitorsMatchState.NumberOfCorners + "\n" +
				I18n.T("MATCH_WOODS") + " " + visitorsMatchState.NumberOfWoods;
			TT.RevealCharactersConfig rccVisitorsStats = new TT.RevealCharactersConfig(VisitorsTeamStats, visitorsStats,
				FVManager.I().UISettings.TextCharWriteSpeedFast, 0);
			// The OK button fades in only after the visitors' stats have finished typing.
			rccVisitorsStats.CallbackOnCompletionAfterPause = () =>
			{
				OK.DOFade(1, 0.7f);
			};
			
			TT.RevealCharactersConfig rccFeedback = new TT.RevealCharactersConfig(Feedback, feedback,
				FVManager.I().UISettings.TextCharWriteSpeedSlow, FVManager.I().UISettings.TextCharInducedPause);
			// After the feedback line types out, Stats fades in over 1s and both teams' stats type
			// at the same time.
			rccFeedback.CallbackOnCompletionAfterPause = () =>
			{
				TT.FadeInCallback(Stats, 1f, () =>
				{
					TT.RevealCharacters(rccHomeStats);
					TT.RevealCharacters(rccVisitorsStats);
				}, null);					
			};

			MatchUIManager.I.PanelTransitionInOut();
			
			// Waits FadeMedium for the panel transition, then fades in the panel and starts the
			// feedback typing.
			DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () =>
			{
				TT.FadeInCallback(MatchEndPanel, FVManager.I().UISettings.FadeMedium, () =>
				{
					TT.RevealCharacters(rccFeedback);
					
				}, null);
			
				// Each badge scales to 1.3 over 0.3s and back to 1. A punch on the same transform
				// ends with a whoosh and a Y rotation to -90 and back.
				I.HomeTeamGroup.transform.DOScale(1.3f, 0.30f).OnComplete(() => I.HomeTeamGroup.transform
					.DOScale(1, 0.20f).SetEase(Ease.OutExpo));
				I.HomeTeamGroup.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.1f, 1, 0.3f).SetId("BadgeAnimation").OnComplete(() =>
				{
					FVAudioManager.Play("WHOOSH", false);
					I.HomeTeamGroup.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
						I.HomeTeamGroup.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad));
				});
				// The visitors' badge repeats the same animation 0.2s later, so the two badges are
				// staggered.
				DOVirtual.DelayedCall(0.2f, () =>
				{
					I.VisitorsTeamGroup.transform.DOScale(1.3f, 0.30f).OnComplete(() => I.VisitorsTeamGroup.transform
						.DOScale(1, 0.20f).SetEase(Ease.OutExpo));
					I.VisitorsTeamGroup.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.1f, 1, 0.3f).SetId("BadgeAnimation").OnComplete(() =>
					{
						FVAudioManager.Play("WHOOSH", false);
						I.VisitorsTeamGroup.transform.DORotate(new Vector3(0, -90, 0), 0.1f).SetEase(Ease.OutQuad).OnComplete(() =>
							I.VisitorsTeamGroup.transform.DORotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutQuad));
					});
				});
			});

			FVAudioManager.Play("STADIUM_02_LONGER", false);
			FVAudioManager.FadeOut(DeAudioGroupId.Sfx_Crowd, 1, null);
			FVAudioManager.FadeOut(DeAudioGroupId.Sfx_MatchCrowd, 1, null);
		}

		public void Ok()
		{
			if (okClicked) return;
			
			okClicked = true;
			
			TheMatchRunningState RS = TheMatch.I.RS;
			
			// Before full time the OK button opens the card hint, and EndFirstHalf later clears
			// okClicked.
			if (TheMatch.I.SecondHalfState.IsEnded())
			{
				FadeStatsOut();

				if (FVManager.I().SingleMatch)
				{
					FVManager.I().SingleMatch = false;
					SceneChanger.ChangeScene(PlotManager.Scene.Intro.ToString(), true);
				}

				else
				{
					if (calcWon)
					{
						// Karma minus chaos picks the card category. Karma 5 and chaos 1 give 4, a
						// karma card. 3 and 3 give 0, a technical card. 1 and 4 give -3, a chaotic
						// card. Values of exactly 2 or -2 give a technical card.
						int karmalicity = TheMatch.I.RS.Calc.MatchStatePersistent.Karma - TheMatch.I.RS.Calc.MatchStatePersistent.Chaos;
						CardType randomCard;
						if (karmalicity > 2)
						{
							randomCard = CardType.GetCardByCategory(CardType.CardCategory.KARMISH_BEHAVIOUR, FVManager.I().CardsGained);
						}
						else if (karmalicity < -2)
						{
							randomCard = CardType.GetCardByCategory(CardType.CardCategory.CHAOTIC_BEHAVIOUR, FVManager.I().CardsGained);
						}
						else
						{
							randomCard = CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, FVManager.I().CardsGained);
						}

						MatchUIManager.I.MatchUIBorder.DOFade(0, 0.5f);
						TT.FadeIn(MatchUIManager.I.MatchUICover, 0.5f, false, 2f, 0.5f, 1f);
						
						
						// In week 18 no card is awarded and the story moves on after the panel
						// fade. Other weeks show the won card and advance when it closes.
						if (FVManager.I().AtChampionshipWeek == 18)
						{
							DeAudioManager.FadeOut(0.7f);
							MatchEndPanel.DOFade(1, 0.7f).OnComplete(() => PlotManager.EndCurrentSetNextStoryStepAndChangeScene());
						}
						else
						{
							WonCardManager.I.WonCard(I18n.T("VICTORY_WON_CARD"), randomCard, () =>
							{
								PlotManager.EndCurrentSetNextStoryStepAndChangeScene();
							});

							// The achievement fires 10s later, and SingleMatch is read again at
							// that moment.
							DOVirtual.DelayedCall(10f, () =>
							{
								//unlock achievement that you won 1st match
								if (!FVManager.I().SingleMatch)
								{
									if (AchievementManager.I != null) 
										AchievementManager.I.UnlockAchievement("WonFirstMatch");
								}
							});
						}
					}
					else
					{
						DeAudioManager.FadeOut(0.7f);
						MatchEndPanel.DOFade(1, 0.7f).OnComplete(() => PlotManager.EndCurrentSetNextStoryStepAndChangeScene());
					}
				}
			}
			else
			{
				CardHintManager.I.OpenHint();
			}
		}

		/// <summary>
		/// Stops the stadium loop started in EndHalf and brings the music back in.
		/// </summary>
		public void FadeStatsOut()
		{	
			TT.FadeOut(MatchEndPanel, FVManager.I().UISettings.FadeSlow);
			FVAudioManager.FadeOut("STADIUM_02_LONGER");
			FVAudioManager.Play("CROWD_APPLAUSE", false);
			DeAudioManager.FadeIn(DeAudioGroupId.Vca_Music, 1.5f, true);
		}

		public void EndFirstHalf()
		{
			FVAudioManager.FadeIn(DeAudioGroupId.Sfx_Crowd); 
			FVAudioManager.FadeIn(DeAudioGroupId.Sfx_MatchCrowd); 
			
			MatchUIManager.I.PanelTransitionOut();
			
			DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () =>
			{
				TT.FadeOut(MatchEndPanel, FVManager.I().UISettings.FadeFast, () =>
				{
					// The late-feedback tutorial shows only until the state is
					// SHOWN_ALSO_CARD_PLAY, which is set right after.
					if (FVState.ShowTutorials != FVState.TutorialState.SHOWN_ALSO_CARD_PLAY)
					{
						TutorialController.I.ShowLateFeedback();

						FVState.ShowTutorials = FVState.TutorialState.SHOWN_ALSO_CARD_PLAY;

						FVAudioManager.FadeIn("META_SPACE_DRONE_01");
					}

					// Clearing the flag here lets Ok respond again at the end of the second half.
					okClicked = false;
					MatchUIManager.I.PanelTransitionIn();
				});
			});

			// Runs at once, without waiting for the delayed panel fade-out above.
			MatchHalfTimeEvents.CreateStartSecondHalfEvent();
		}

		
	}
}
