/*
 * Holds the live state of a Calchester_Assembled match and the steps that take it from setup to
 * play. SetupMatchBeforeCards finds this week's fixture, picks the weather, clones both teams'
 * persistent match states and builds both full decks. SetupMatchAfterCards turns the chosen card
 * ids into the game deck and resets the clock, and MatchStarts flips for kick-off, caches team
 * powers and queues the opening events. During play the other methods advance per-half minutes,
 * charge effort costs and record goals and WinState. They also read possession, attack direction
 * and pitch zone to classify the current action as a PossState.
 */
using System;
using System.Collections.Generic;
using DG.DeAudio;
using DG.Tweening;
using JetBrains.Annotations;
using OL;
using static OL.TT;
using static OL.I18n;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace FootballDrama
{
	public class TheMatchRunningState : ScriptableObject
	{
		public Match CurrentMatch;
		public Weather MatchWeather;
		public Memory Events;
		public Memory DefenceGrabOnInitiatives;
		public float BoredomLevel;
		public Memory NoBoredomEvents;
		/// <summary>
		/// Built in SetupMatchBeforeCards: one entry per inventory card with a positive count, and
		/// the opponent's home or away card list.
		/// </summary>
		public List<CardType> CalcesterFullDeck;
		public List<CardType> OpponentFullDeck;
		/// <summary>
		/// Calc's game deck is rebuilt from the chosen ids in SetupMatchAfterCards.
		/// </summary>
		public List<CardType> CalcesterGameDeck;
		public List<CardType> OpponentGameDeck;
		public List<CardType> CardsPlayedInThisSession;
		public Period CurrentPeriod;
		/// <summary>
		/// Set to 45 in SetupMatchAfterCards and grows by the extra time passed to AddPlayMinutes.
		/// </summary>
		public float TotalHalfDurationPlusExtra;
		public int TotalTime;
		public ProgressConst Progress;
		public ClubInstance Calc;
		public ClubInstanceConfig CalcConfig;
		/// <summary>
		/// Clones of the persistent states, so turn and initiative counters begin at zero and field
		/// changes made during the match stay on these copies.
		/// </summary>
		public TeamMatchState CalcLocalMatchState;
		public ClubInstance Opposition;
		public ClubInstanceConfig OppConfig;
		public TeamMatchState OppLocalMatchState;
		public bool IsCalcHome;
		public bool CalcHasPossession;
		public bool CalcStartedMatch;
		public int TotalGoalsDone;
		public int LastMinuteWithGoalAttempts;
		public PitchState CurrentPitchState;
		/// <summary>
		/// Its integer value, -2 to 2, is added to Calc's dominance and subtracted from the
		/// opponent's in RecomputeDominance.
		/// </summary>
		public WinState CurrentWinState;
		public MatchEventType SomeEventType;
		public FinNum JustRegainedControlBonusIfInDefense;
		public List<TriggerableCoachMove> CoachPendingMoves;
		public Queue<MatchLog> Logs;

		[CanBeNull]
		public CardType LastAdoptedFormationCalc;

		[CanBeNull]
		public CardType LastAdoptedFormationOpp;

		public bool WhoStarts;
		public bool ShownPowerBalance;

		[Header("Half scoped")] public int LastYellowAtMinute;
		public int LastPenaltyAtMinute;
		public int LastFoulAtMinute;

		/// <summary>
		/// Created in MatchStarts, cleared by ResetAteamsAction and recreated on demand by
		/// CreateATeamsActionIfNeeded.
		/// </summary>
		[Header("Action scoped")] private ATeamsAction ATeamsAction;
		public SetPiecePending SetPending;
		public bool OriginatingFromCorner;
		public bool CornerIsRight;

		/// <summary>
		/// MatchStarts stores the plain sub-score sums here, and RecomputeDominance adds home,
		/// win-state, random and elapsed-time terms.
		/// </summary>
		public int LastComputedDominanceCalc;
		public int LastComputedTotalPowerCalc;
		public int LastComputedDominanceOpp;
		public int LastComputedTotalPowerOpp;

		/// <summary>
		/// Order matters here: weeks 2 to 4 draw only the first five values, so FOGGY and SNOWING
		/// appear only from week 5.
		/// </summary>
		public enum Weather
		{
			SUNNY,
			CLOUDY,
			CHILLY,
			RAINY,
			STORM,
			FOGGY,
			SNOWING
		}

		public enum Period
		{
			FIRST_HALF,
			SECOND_HALF
		}

		public enum ProgressConst
		{
			PLAYERS_FEEDBACK,
			START_MATCH,
			PLAYING
		}

		/// <summary>
		/// A one-goal margin gives ±1 and two or more goals give ±2, as set by UpdateGoalStats.
		/// </summary>
		public enum WinState
		{
			CALC_DISADVANTAGE = -1,
			CALC_LOSING = -2,
			DRAW = 0,
			CALC_ADVANTAGE = 1,
			CALC_WINNING = 2
		}

		public enum PossState
		{
			MANOEUVRE,
			FREE_KICK,
			PENALTY,
			SIDE_ATTACK,
			INITIATIVE
		}

		public enum SetPiecePending
		{
			NONE,
			CORNER,
			FREE_KICK,
			PENALTY
		}
		
		/// <summary>
		/// Needs a fixture with Calchester_Assembled in the current week, and when several match,
		/// the last one is used. UI and pitch are set up only after the match state, memories and
		/// decks are filled.
		/// </summary>
		public void SetupMatchBeforeCards()
		{
			SettingsManager.I.TurnOffSettingsButton();
			if (FVState.ShowTutorials == FVState.TutorialState.SHOWN_NOW)
			{
				FVState.ShowTutorials = FVState.TutorialState.SHOWN_BEFORE;
			}

			ShownPowerBalance = false;

			// Weeks are counted from 1, so week 1 reads fixtures index 0.
			List<ClubInstance.ClubName[]> fixturesThisWeek = FVManager.I().AllFixtures[FVManager.I().AtChampionshipWeek - 1];

			ClubInstance.ClubName[] match = null;
			foreach (ClubInstance.ClubName[] fixtureOfTheDay in fixturesThisWeek)
			{
				if (fixtureOfTheDay[0] == ClubInstance.ClubName.Calchester_Assembled ||
				    fixtureOfTheDay[1] == ClubInstance.ClubName.Calchester_Assembled)
				{
					match = fixtureOfTheDay;
				}
			}

			CurrentMatch = new Match
			{
				HomeID = match[0],
				VisitorsID = match[1]
			};
			LastAdoptedFormationCalc = null;
			LastAdoptedFormationOpp = null;

			if (FVManager.I().AtChampionshipWeek < 2)
			{
				MatchWeather = Weather.SUNNY;
			}
			else if (FVManager.I().AtChampionshipWeek > 4)
			{
				// The int overload of Random.Range excludes its upper bound, so here all seven
				// weathers are possible.
				MatchWeather = (Weather)Random.Range(0, Enum.GetValues(typeof(Weather)).Length);
			}
			else
			{
				MatchWeather = (Weather)Random.Range(0, 5);
			}

			CoachPendingMoves = new List<TriggerableCoachMove>();
			Logs = new Queue<MatchLog>();
			Events = new Memory(0.1f); // 0.1
			NoBoredomEvents = new Memory(0.001f);
			DefenceGrabOnInitiatives = new Memory(0.01f);

			CalcConfig = FVManager.I().InstancesConfig.Get(ClubInstance.ClubName.Calchester_Assembled);
			// Both branches load the same Calc persistent state. They differ only in which fixture
			// slot supplies the opponent and in IsCalcHome.
			if (CurrentMatch.Home().ID == ClubInstance.ClubName.Calchester_Assembled)
			{
				Calc = CurrentMatch.Home();
				Opposition = CurrentMatch.Visitors();
				OppConfig = FVManager.I().InstancesConfig.Get(Opposition.ID);

				CalcLocalMatchState = ClubInstance.Calc.MatchStatePersistent.Clone();
				OppLocalMatchState = ClubInstance.ClubInstances[CurrentMatch.VisitorsID].MatchStatePersistent.Clone();
				IsCalcHome = true;

			}
			else
			{
				Calc = CurrentMatch.Visitors();
				Opposition = CurrentMatch.Home();
				OppConfig = FVManager.I().InstancesConfig.Get(Opposition.ID);

				CalcLocalMatchState = ClubInstance.Calc.MatchStatePersistent.Clone();
				OppLocalMatchState = ClubInstance.ClubInstances[CurrentMatch.HomeID].MatchStatePersistent.Clone();
				IsCalcHome = false;
			}

			CalcesterFullDeck = new List<CardType>();
			OpponentFullDeck = new List<CardType>();

			// Adds each card key once, whatever its count, and leaves out keys with a count of
			// zero.
			foreach (KeyValuePair<string, int> cardHand in FVManager.I().Rocco.CardInventory)
			{
				if (cardHand.Value > 0)
				{
					CalcesterFullDeck.Add(CardType.CardTypes[cardHand.Key]);
				}
			}

			// The opponent plays its away cards when Calc is at home and its home cards otherwise.
			if (IsCalcHome)
			{
				OpponentFullDeck.AddRange(Opposition.CardsForAway);
			}
			else
			{
				OpponentFullDeck.AddRange(Opposition.CardsForHome);
			}

			MatchUIManager.I.Setup(ClubInstance.ClubName.Calchester_Assembled, Opposition.ID);
			PitchManager.I.Setup(this);
		}

		/// <summary>
		/// Builds the rich-text intro card with the home team first and every label passed through
		/// T.
		/// </summary>
		public string DescribeMatch()
		{
			ClubInstance home = CurrentMatch.Home();
			ClubInstance away = CurrentMatch.Visitors();

			string res = T("FROM") + " " + home.Stadium + "\n\n" +
			             "<b><size=65>" + home.DisplayName + "</size></b>" + "\n" +
			             "\"" + home.Nickname + "\"" + " " + T("(HOME)") + "\n" +
			             T("MANAGER") + " " + "<b>" + home.Trainer + "</b>," + "<line-height=140%>" + "\n" +
			             T("VS.") + "\n" + "</line-height>" +
			             "<b><size=65>" + away.DisplayName + "</size></b>" + "\n" +
			             "\"" + away.Nickname + "\"" + "\n" + 
			             T("MANAGER") + " " + "<b>" + away.Trainer + "</b>";
			return res;
		}

		public void MatchStarts()
		{
			GlobalUISettings ui = FVManager.I().UISettings;
			EmulatorManagerForWorld EmMgr = EmulatorManagerForWorld.I;

			// A coin flip decides kick-off, and CalcStartedMatch keeps that result after
			// possession changes.
			WhoStarts = TT.BoolRND();
			CalcHasPossession = WhoStarts;
			CalcStartedMatch = CalcHasPossession;
			LastPenaltyAtMinute = 0;
			LastYellowAtMinute = 0;

			// These first caches have no home, win-state or AI terms; RecomputeDominance adds them
			// later.
			LastComputedDominanceCalc = CalcLocalMatchState.DominanceScore();
			LastComputedTotalPowerCalc = CalcLocalMatchState.DominanceScore() + CalcLocalMatchState.DefensivePower() + CalcLocalMatchState.ScoringPower();
			LastComputedDominanceOpp = OppLocalMatchState.DominanceScore();
			LastComputedTotalPowerOpp = OppLocalMatchState.DominanceScore() + OppLocalMatchState.DefensivePower() + OppLocalMatchState.ScoringPower();

			CurrentPitchState = new PitchState(WhoStarts, PitchState.FieldZone.MIDFIELD_MIDFIELD);

			MatchUIManager.I.SetupManagersCards(this);
			ATeamsAction = new ATeamsAction();
			MatchUIManager.I.UpdateTeamDescriptions(this);
			MatchUIManager.I.InfoPitchText.text= "...";
			
			// The commentators' intro is skipped only when jumping straight to the match outside
			// production.
			if (!FVManager.I().MatchJumpToMatch || FVManager.I().Production)
			{
				MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(new MatchEvent(CalcHasPossession,
					CurrentPitchState.CurrentPosition(), CurrentMatch.HomeScore, CurrentMatch.VisitorsScore, true,
					MatchEventType.Get("COMMENTATORS"),
					MatchEvent.HowExcitingKind.EXCITING), this);
			}
			MatchEvent matchEvent = new MatchEvent(CalcHasPossession, CurrentPitchState.CurrentPosition(),
				CurrentMatch.HomeScore, CurrentMatch.VisitorsScore, true, MatchEventType.Get("ENTER_FIELD"),
				MatchEvent.HowExcitingKind.EXCITING);

			// prepare announcement
			EmMgr.AnnouncementText.text = "";
			EmMgr.AnnouncementText.color = ui.Napoli;

			// True when the home team has possession, which picks the attackers' entry animation.
			if (CalcHasPossession == IsCalcHome)
			{
				matchEvent.EmulatorAnimation = EmulatorConfiguration.ActionGroup.ENTER_FIELD_ATTACKERS;
			}
			else
			{
				matchEvent.EmulatorAnimation = EmulatorConfiguration.ActionGroup.ENTER_FIELD_DEFENDERS;
			}

			matchEvent.EmulatorAnnouncement = T("ANNOUNCEMENT_MATCH_PROMO_%%_%%", CurrentMatch.Home().Code, CurrentMatch.Visitors().Code);
			matchEvent.EmulatorHasTunnel = true;
			matchEvent.EmulatorAnimationCloseByHand = true;

			
			
			// With a tutorial pending, displaying the entry event advances it; otherwise settings
			// and team info are enabled at once.
			if (FVState.ShowTutorials == FVState.TutorialState.TO_BE_SHOWN && !FVManager.I().MatchJumpToMatch)
			{
				matchEvent.CallbackOnDisplay = () => { TutorialController.I.NextOrClose(); };
			}
			else
			{
				SettingsManager.I.TurnOnSettingsButton();
				TeamInfoManager.I.Disabled = false;
			}
			
			MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, this);

			PitchManager.I.ActivateStadium(this);

			DOVirtual.DelayedCall(0.7f,
				delegate
				{
					//delay part of events for a small moment to allow for screen transition
					BallAnimationManager.I.SetAnimationTo(
						BallAnimationManager.AnimationState.CHOOSE_MANOUVRE);

					MatchEventUIWriter.UpdateUIAndDoCallbacks();

					DeAudioClipData c = FVManager.I().Audios.GetAudioByName("CROWD");
					c.volume = 0.5f;
					DeAudioManager.Crossfade(c, 4, true);

				});
		}

		/// <summary>
		/// Calc's dominance adds 2 at home plus WinState. The opponent's adds 2 at home, minus
		/// WinState, plus a random bonus, then a tenth of all played minutes. Example: Calc at
		/// home, two goals up, in week 5 at 60 minutes gets +4, while the opponent gets -2, plus 0
		/// to 4, plus 6. Each total power is its dominance plus the other two sub-scores.
		/// </summary>
		public void RecomputeDominance()
		{
			LastComputedDominanceCalc = CalcLocalMatchState.DominanceScore() + (IsCalcHome ? 2 : 0) +
			                            (int)CurrentWinState;
			LastComputedTotalPowerCalc = LastComputedDominanceCalc + CalcLocalMatchState.DefensivePower() +
			                             CalcLocalMatchState.ScoringPower();

			// In week 1 the range is 0 to 0, so the bonus is always 0. The value is also appended
			// to the tester's AI text.
			int bonusForAI = Random.Range(0, FVManager.I().AtChampionshipWeek);
			MatchSceneTester.I.AI.text += " bonusForAI " + bonusForAI;

			LastComputedDominanceOpp = OppLocalMatchState.DominanceScore() + (IsCalcHome ? 0 : 2) -
			                           (int)CurrentWinState +
			                           bonusForAI;
			LastComputedTotalPowerOpp = LastComputedDominanceOpp + OppLocalMatchState.DefensivePower() +
			                            OppLocalMatchState.ScoringPower();


			// Added to both values after the totals are summed, so the time bonus counts once in
			// each.
			LastComputedDominanceOpp += (int)(PlayMinuteSummed() / 10);
			LastComputedTotalPowerOpp += (int)(PlayMinuteSummed() / 10);
		}

		private float playMinuteFirstHalf;
		private float playMinuteSecondHalf;

		/// <summary>
		/// Each id is looked up in CardType.CardTypes. Both half clocks restart at zero in the
		/// first half with 45 minutes plus extra, and the game deck goes to PlayCard.
		/// </summary>
		public void SetupMatchAfterCards(List<string> playerSelectedMatchCards)
		{
			Progress = ProgressConst.PLAYERS_FEEDBACK;

			CalcesterGameDeck = new List<CardType>();
			CardsPlayedInThisSession = new List<CardType>();
			foreach (string cardId in playerSelectedMatchCards)
			{
				CalcesterGameDeck.Add(CardType.CardTypes[cardId]);
			}

			TotalTime = 90;
			playMinuteFirstHalf = 0;
			playMinuteSecondHalf = 0;
			CurrentPeriod = Period.FIRST_HALF;
			TotalHalfDurationPlusExtra = 45;
			
			PlayCard.I.SetupCards(CalcesterGameDeck);
		}

		/// <summary>
		/// Truncated minute of the current half only; PlayMinuteSummed covers both halves.
		/// </summary>
		public int PlayMinute()
		{
			if (IsFirstHalf())
			{
				return (int) playMinuteFirstHalf;
			}
			else
			{
				return (int) playMinuteSecondHalf;
			}
		}
		
		public float PlayMinuteSummed()
		{
			return (playMinuteFirstHalf + playMinuteSecondHalf);
		}

		/// <summary>
		/// Once a half is past 45 minutes, play time and extra time advance more slowly: divided by
		/// 5 in the first half and by 3 in the second. At minute 46 of the first half, a delta of 2
		/// adds 0.4. The check uses the minute before adding, so the step that crosses 45 counts in
		/// full.
		/// </summary>
		public void AddPlayMinutes(float delta, float extraTime)
		{
			if (IsFirstHalf())
			{
				if (playMinuteFirstHalf > 45)
				{
					delta = delta / 5;
					extraTime = extraTime / 5;
				}
				
				playMinuteFirstHalf += delta;
				TotalHalfDurationPlusExtra += extraTime;
			}
			else
			{
				if (playMinuteSecondHalf > 45)
				{
					delta = delta / 3;
					extraTime = extraTime / 3;
				}
				
				playMinuteSecondHalf += delta;
				TotalHalfDurationPlusExtra += extraTime;
			}
		}

		/// <summary>
		/// The team in possession gains a turn in control and pays random Pressure, Focus and
		/// Surprise costs: risk costs if the attack is strained, control costs if not. The other
		/// team pays tackle costs if its defense is active and mark costs if not. Each cost is a
		/// float drawn from 0 up to the configured value, and the two branches mirror each other by
		/// team.
		/// </summary>
		public void UpdateBothTeamStatsOnManoeuvreEffort(bool attackIsStrained, bool defenseIsActive)
		{
			TheMatchConfig config = TheMatch.I.Config;
			if (CalcHasPossession)
			{
				CalcLocalMatchState.TurnsInControl++;
				if (attackIsStrained)
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureRiskCost);
					CalcConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusRiskCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseRiskCost);
				}
				else
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureControlCost);
					CalcConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusControlCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseControlCost);
				}

				if (defenseIsActive)
				{
					OppConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureTackleCost);
					OppConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusTackleCost);
					OppConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseTackleCost);
				}
				else
				{
					OppConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureMarkCost);
					OppConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusMarkCost);
					OppConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseMarkCost);
				}
			}
			else
			{
				OppLocalMatchState.TurnsInControl++;
				if (attackIsStrained)
				{
					OppConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureRiskCost);
					OppConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusRiskCost);
					OppConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseRiskCost);
				}
				else
				{
					OppConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureControlCost);
					OppConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusControlCost);
					OppConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseControlCost);
				}
				
				if (defenseIsActive)
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureTackleCost);
					CalcConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusTackleCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseTackleCost);
				}
				else
				{
					CalcConfig.Pressure.BonusMalusForThisMatch += Random.Range(0f, config.PressureMarkCost);
					CalcConfig.Focus.BonusMalusForThisMatch += Random.Range(0f, config.FocusMarkCost);
					CalcConfig.Surprise.BonusMalusForThisMatch += Random.Range(0f, config.SurpriseMarkCost);
				}
			}
		}

		public void SwitchControl()
		{
			CalcHasPossession = !CalcHasPossession;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||. The team attacking north is in the box at
		/// NORTH_CENTRE, and the team attacking south at SOUTH_CENTRE.
		/// </summary>
		public bool IsActionAnAttackInPenaltyArea()
		{
			return IsControllerTheOneAttackingNorth() && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE ||
			       !IsControllerTheOneAttackingNorth() && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_CENTRE;
		}

		/// <summary>
		/// The midfield zone next to the goal being attacked.
		/// </summary>
		public bool IsActionInFreeKickShotArea()
		{
			return IsControllerTheOneAttackingNorth() && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_NORTH ||
			       !IsControllerTheOneAttackingNorth() && CurrentPitchState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_SOUTH;
		}

		public int CalcScore()
		{
			return CurrentMatch.CalcScore();
		}

		public void UpdateGoalStats()
		{
			TotalGoalsDone++;
			// The goal goes to the team in possession, and equal flags mean the home team has the
			// ball.
			if (CalcHasPossession == IsCalcHome)
			{
				CurrentMatch.HomeScore += 1;
			}
			else
			{
				CurrentMatch.VisitorsScore += 1;
			}

			// Each goal also counts as an initiative for the scorer, which lowers that team's
			// Intensity.
			if (CalcHasPossession)
			{
				CalcLocalMatchState.Initiatives++;
			}
			else
			{
				OppLocalMatchState.Initiatives++;
			}

			int calcScore = IsCalcHome ? CurrentMatch.HomeScore : CurrentMatch.VisitorsScore;
			int oppScore = !IsCalcHome ? CurrentMatch.HomeScore : CurrentMatch.VisitorsScore;

			// A one-goal margin gives advantage or disadvantage, and two or more give winning or
			// losing, so 3-1 gives CALC_WINNING.
			if (calcScore > oppScore)
			{
				if (calcScore - oppScore > 1)
				{
					CurrentWinState = WinState.CALC_WINNING;
				}
				else
				{
					CurrentWinState = WinState.CALC_ADVANTAGE;
				}
			}
			else if (calcScore < oppScore)
			{
				if (oppScore - calcScore > 1)
				{
					CurrentWinState = WinState.CALC_LOSING;
				}
				else
				{
					CurrentWinState = WinState.CALC_DISADVANTAGE;
				}
			}
			else
			{
				CurrentWinState = WinState.DRAW;
			}
		}

		public bool IsFirstHalf()
		{
			return CurrentPeriod == Period.FIRST_HALF;
		}

		public bool IsControllerHomeTeam()
		{
			return CalcHasPossession == IsCalcHome;
		}

		/// <summary>
		/// The home side in possession attacks north in the first half and south in the second. If
		/// Calc is away without the ball, the home opponent has it and attacks north in the first
		/// half.
		/// </summary>
		public bool IsControllerTheOneAttackingNorth()
		{
			bool attacksNorth = CalcHasPossession == IsCalcHome;

			if (CurrentPeriod == Period.SECOND_HALF)
			{
				attacksNorth = !attacksNorth;
			}

			return attacksNorth;
		}

		/// <summary>
		/// Same rule, applied to the team the event concerns rather than the current possessor,
		/// with the period still taken as the current one.
		/// </summary>
		public bool IsControllerTheOneAttackingNorthForEvent(MatchEvent me)
		{
			bool attacksNorth = me.ConcerningCalc == IsCalcHome;

			if (CurrentPeriod == Period.SECOND_HALF)
			{
				attacksNorth = !attacksNorth;
			}

			return attacksNorth;
		}

		/// <summary>
		/// The three zones at the end opposite the one the controller attacks.
		/// </summary>
		public bool IsCurrentZoneDefenseOfController()
		{
			bool defenseOfController;
			if (IsControllerTheOneAttackingNorth())
			{
				defenseOfController = CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_CENTRE ||
				                      CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_EAST ||
				                      CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_WEST;
			}
			else
			{
				defenseOfController = CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE ||
				                      CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_EAST ||
				                      CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_WEST;
			}

			return defenseOfController;
		}

		public bool IsActionAnAttackFromSides()
		{
			// avoid to show team cards if current zone is exposed to defense
			if (IsCurrentZoneDefenseOfController())
			{
				return false;
			}

			return CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_EAST ||
			       CurrentPitchState.CurrentPosition() == PitchState.FieldZone.NORTH_WEST ||
			       CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_EAST ||
			       CurrentPitchState.CurrentPosition() == PitchState.FieldZone.SOUTH_WEST;
		}

		/// <summary>
		/// Checked in order. The penalty area gives PENALTY with a pending penalty and INITIATIVE
		/// otherwise. A pending free kick in the shot zone gives FREE_KICK, an attacking wing gives
		/// SIDE_ATTACK, and anything else gives MANOEUVRE. A pending corner or free kick inside the
		/// box still yields INITIATIVE.
		/// </summary>
		public PossState GetPossessionState()
		{
			PossState ret = PossState.MANOEUVRE;

			if (IsActionAnAttackInPenaltyArea())
			{
				if (SetPending == SetPiecePending.PENALTY)
				{
					ret = PossState.PENALTY;
				}
				else
				{
					ret = PossState.INITIATIVE;
				}
			}
			else if (IsActionInFreeKickShotArea() && SetPending == SetPiecePending.FREE_KICK)
			{
				ret = PossState.FREE_KICK;
			}
			else if (IsActionAnAttackFromSides())
			{
				ret = PossState.SIDE_ATTACK;
			}

			return ret;
		}

		public bool RiskIsBlocked()
		{
			// Blocked once Calc's average malus reaches -0.5 or lower.
			return CalcConfig.AverageMalus() <= -0.5f;
		}

		public void ResetAteamsAction()
		{
			ATeamsAction = null;
		}

		/// <summary>
		/// Returns the same instance until ResetAteamsAction clears it.
		/// </summary>
		public ATeamsAction CreateATeamsActionIfNeeded()
		{
			if (ATeamsAction == null)
			{
				ATeamsAction = new ATeamsAction();
			}
			return ATeamsAction;
		}

		/// <summary>
		/// home is matched against IsCalcHome to choose whose turns form the numerator, so 6 turns
		/// against 4 gives 60.
		/// </summary>
		public float ComputePossession(bool home)
		{
			if (home == IsCalcHome)
			{
				return (100f * ((float)CalcLocalMatchState.TurnsInControl / (CalcLocalMatchState.TurnsInControl + OppLocalMatchState.TurnsInControl)));
			}
			else
			{
				return (100f * ((float)OppLocalMatchState.TurnsInControl / (OppLocalMatchState.TurnsInControl + CalcLocalMatchState.TurnsInControl)));
			}
		}
	}
}
