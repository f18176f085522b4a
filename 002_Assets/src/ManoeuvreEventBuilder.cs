/*
 * Turns match actions into MatchEvent objects and sends each one through
 * MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue, which applies cards, advances the clock,
 * writes the commentary and stores the event. InitiativeEventBuilder covers goals, missed shots,
 * penalties, free-kick shots and corners. ManoeuvreEventBuilder covers build-up moves, loss of the
 * ball and free kicks without a shot. Several builders change the shared TheMatchRunningState
 * (position, possession, pending set piece) before or between events, so the order of their steps
 * decides which possession and zone each event records.
 */
using DG.Tweening;
using OL;

namespace FootballDrama {

  public static class InitiativeEventBuilder {
    /// <summary>
    /// Emits the goal event, then a kickoff event from MIDFIELD_MIDFIELD, and schedules an
    /// achievement unlock.
    /// </summary>
    public static void AGoal(string kindOfGoal, EmulatorConfiguration.ActionGroup action, TheMatchRunningState RS) {
      PitchState trackedState = RS.CurrentPitchState;

      // Read before UpdateGoalStats and SwitchControl, so the delayed achievement still refers to
      // the side that scored.
      bool calcGoal = RS.CalcHasPossession;
      RS.UpdateGoalStats();
      MatchEvent matchEvent =
                new MatchEvent(RS.CalcHasPossession, trackedState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, false,
                               MatchEventType.Get(kindOfGoal), MatchEvent.HowExcitingKind.EXCITING) {
                  HomeScore = RS.CurrentMatch.HomeScore,
                  VisitorsScore = RS.CurrentMatch.VisitorsScore,
                  BallOwnerStandState = MatchEvent.SupportersState.CELEBRATE,
                  DoPowerFlashes = true,
                  EmulatorAnimation = action,
                  EmulatorSuccessfull = true
                };
      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);

      // kickoff
      trackedState.SetCurrentPosition(PitchState.FieldZone.MIDFIELD_MIDFIELD);
      // SwitchControl runs before the kickoff event is built, so that event's possession flag is
      // read after the switch.
      RS.SwitchControl();
      MatchEvent kickoff =
          new MatchEvent(RS.CalcHasPossession, trackedState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true,
                         MatchEventType.Get(MatchEventType.MatchEventCategory.KICKOFF),
                         MatchEvent.HowExcitingKind.SO_SO);
      kickoff.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);
      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(kickoff, RS);

      OuterCanvasesManager.I.DoSetupAfterSceneSetups();

      // DOTween delay of 10 seconds. Nothing unlocks in a single match or when no
      // AchievementManager instance exists.
      DOVirtual.DelayedCall(10, () => {
        if (!FVManager.I().SingleMatch && AchievementManager.I != null) {
          AchievementManager.I.UnlockAchievement(calcGoal ? "MyFirstGoal" : "TheirFirstGoal");
        }
      });
    }

    /// <summary>
    /// The event type key is kindOfMissRoot unless the emulator's latest animator result overrides
    /// it. MatchEventType.Get throws if no type has the resulting name.
    /// </summary>
    public static void AMissedGoal(string kindOfMissRoot, EmulatorConfiguration.ActionGroup action, TheMatchRunningState RS) { // kindOfMiss = "GOAL_OFFSIDE"
      EmulatorManagerForWorld emulator = EmulatorManagerForWorld.I;
      // Any result other than NONE or GOAL replaces the root with that enum value's name.
      if (emulator.LatestAnimatorMessage != EmulatorManager.EmulatorResult.NONE &&
          emulator.LatestAnimatorMessage != EmulatorManager.EmulatorResult.GOAL) {
        kindOfMissRoot = emulator.LatestAnimatorMessage.ToString();
      }
      emulator.MissedGoal = true;

      PitchState trackedState = RS.CurrentPitchState;
      MatchEvent matchEvent =
          new MatchEvent(RS.CalcHasPossession, trackedState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, false,
                         MatchEventType.Get(kindOfMissRoot), MatchEvent.HowExcitingKind.EXCITING);
      matchEvent.EmulatorAnimation = action;
      // The emulator animation counts as successful only when the action name, in upper case,
      // begins with GOAL_OFFSIDE.
      if (action.ToString().ToUpper().StartsWith("GOAL_OFFSIDE")) {
        matchEvent.EmulatorSuccessfull = true;
      } else {
        matchEvent.EmulatorSuccessfull = false;
      }

      // The attack keeps the ball when the chance exceeds a uniform draw from 0 to 1. With a
      // chance of 0.3, a draw of 0.2 keeps the ball for the attack and excites the stand, while a
      // draw of 0.5 gives the defence possession.
      if (TheMatch.I.Likelyhoods.ChanceOfAttackKeepingControlAfterFailedShot() > UnityEngine.Random.Range(0f, 1f)) {
        matchEvent.EmulatorDefenceKeepsPossession = false;
        matchEvent.BallOwnerStandState = MatchEvent.SupportersState.EXCITED;
      } else {
        matchEvent.EmulatorDefenceKeepsPossession = true;
      }

      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);
    }

    public static void Penalty(TheMatch.TypeOfDefence defence, TheMatchRunningState RS) {
      MatchEvent matchEvent = new MatchEvent(
          RS.CalcHasPossession,
          RS.CurrentPitchState.CurrentPosition(),
          RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
          false,
          MatchEvent.HowExcitingKind.EXCITING
        ) {
        Type = MatchEventType.Get("IS_PENALTY"),
        BallOwnerStandState = MatchEvent.SupportersState.EXCITED
      };
      // BoredomManager.MaybeDoSomething checks this pending value to start the penalty chant when
      // the calc side lacks possession.
      RS.SetPending = TheMatchRunningState.SetPiecePending.PENALTY;

      matchEvent.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);
      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);
    }

    public static void FreeKickShot(TheMatchRunningState RS) {
      MatchEvent matchEvent = new MatchEvent(
        RS.CalcHasPossession,
        RS.CurrentPitchState.CurrentPosition(),
        RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
        false,
        MatchEvent.HowExcitingKind.EXCITING
      ) {
        Type = MatchEventType.Get("FREE_KICK_SHOT_FOUL"),
        BallOwnerStandState = MatchEvent.SupportersState.EXCITED
      };
      matchEvent.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);

      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);
    }

    /// <summary>
    /// Emits two events: CORNER at a randomly chosen corner zone, then CORNER_IN_AREA after the
    /// earlier zone is restored.
    /// </summary>
    public static void Corner(TheMatchRunningState RS) {
      RS.SetPending = TheMatchRunningState.SetPiecePending.CORNER;
      PitchState.FieldZone chosenCornerZone;
      PitchState trackedState = RS.CurrentPitchState;
      PitchState.FieldZone pastPosition = trackedState.CurrentPosition();
      // From MIDFIELD_SOUTH or MIDFIELD_NORTH the corner goes to a north corner, and from any
      // other zone to a south corner. TT.BoolRND picks west or east.
      if (trackedState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_SOUTH || trackedState.CurrentPosition() == PitchState.FieldZone.MIDFIELD_NORTH) {
        chosenCornerZone = TT.BoolRND() ? PitchState.FieldZone.NORTH_WEST : PitchState.FieldZone.NORTH_EAST;
      } else {
        chosenCornerZone = TT.BoolRND() ? PitchState.FieldZone.SOUTH_WEST : PitchState.FieldZone.SOUTH_EAST;
      }
      trackedState.SetCurrentPosition(chosenCornerZone);
      // True only for NORTH_WEST or SOUTH_EAST.
      RS.CornerIsRight = chosenCornerZone == PitchState.FieldZone.NORTH_WEST || chosenCornerZone == PitchState.FieldZone.SOUTH_EAST;

      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
          new MatchEvent(RS.CalcHasPossession,
                         trackedState.CurrentPosition(),
                         RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                         true,
                         MatchEventType.Get("CORNER"),
                         MatchEvent.HowExcitingKind.SO_SO),
          RS);

      trackedState.SetCurrentPosition(pastPosition); // for correct coaching messages
      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
          new MatchEvent(RS.CalcHasPossession,
                         trackedState.CurrentPosition(),
                         RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                         true,
                         MatchEventType.Get("CORNER_IN_AREA"),
                         MatchEvent.HowExcitingKind.SO_SO) {
                           BallOwnerStandState = MatchEvent.SupportersState.EXCITED
                         },
          RS);
    }
  }

  public static class ManoeuvreEventBuilder {
    /// <summary>
    /// Builds a BORING event, moves the pitch position according to direction, and picks a type key
    /// from the zone. Keys are always taken from the view of the side attacking north; for the
    /// other side the zone is mirrored with SimmetricZone.
    /// </summary>
    public static void Control(MatchEventBuilder.Direction direction, bool thereIsOpening, TheMatchRunningState RS) {
      MatchEvent matchEvent = new MatchEvent(
        RS.CalcHasPossession,
        RS.CurrentPitchState.CurrentPosition(),
        RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
        true,
        MatchEvent.HowExcitingKind.BORING
      );

      switch (direction) {
        case MatchEventBuilder.Direction.BACKWARDS: {
          // Backwards reuses GetNextZoneForward with the attack direction inverted, so the move
          // heads toward the controller's own goal. The event position is updated after the move.
          RS.CurrentPitchState.SetCurrentPosition(
            PitchState.GetNextZoneForward(RS.CurrentPitchState.CurrentPosition(), !RS.IsControllerTheOneAttackingNorth()));
          matchEvent.Position = RS.CurrentPitchState.CurrentPosition();
          matchEvent.Type = MatchEventType.Get("CONTROL_BACKWARDS");
          break;
        }

        case MatchEventBuilder.Direction.STAY: {
          if (RS.IsControllerTheOneAttackingNorth()) {
            // STAY leaves the position unchanged. For example, a north-attacking controller at
            // MIDFIELD_MIDFIELD gets the type MIDFIELD_MIDFIELD_C.
            matchEvent.Type = MatchEventType.Get(RS.CurrentPitchState.CurrentPosition() + "_C");
          } else {
            matchEvent.Type = MatchEventType.Get(PitchState.SimmetricZone(RS.CurrentPitchState.CurrentPosition()) + "_C");
          }
          break;
        }

        case MatchEventBuilder.Direction.ADVANCE: {
          // Advancing is rated SO_SO, and its key uses the zone reached after the move, with an _R
          // suffix.
          matchEvent.HowExciting = MatchEvent.HowExcitingKind.SO_SO;
          PitchState.FieldZone nextZone =
            PitchState.GetNextZoneForward(RS.CurrentPitchState.CurrentPosition(), RS.IsControllerTheOneAttackingNorth());
          RS.CurrentPitchState.SetCurrentPosition(nextZone);
          matchEvent.Position = RS.CurrentPitchState.CurrentPosition();
          if (RS.IsControllerTheOneAttackingNorth()) {
            matchEvent.Type = MatchEventType.Get(RS.CurrentPitchState.CurrentPosition() + "_R");
          } else {
            matchEvent.Type = MatchEventType.Get(PitchState.SimmetricZone(RS.CurrentPitchState.CurrentPosition()) + "_R");
          }
          break;
        }
      }

      // The ball owner's stand gets excited only in the INITIATIVE or PENALTY possession states.
      if (RS.GetPossessionState() == TheMatchRunningState.PossState.INITIATIVE ||
          RS.GetPossessionState() == TheMatchRunningState.PossState.PENALTY) {
        matchEvent.BallOwnerStandState = MatchEvent.SupportersState.EXCITED;
      }
      matchEvent.AddOpening = thereIsOpening;

      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);
    }

    /// <summary>
    /// Sets the regain bonus, switches control, then emits GAINED_CONTROL, so the event's
    /// possession flag belongs to the side that now has the ball.
    /// </summary>
    public static void LostControl(TheMatchRunningState RS) {
      RS.JustRegainedControlBonusIfInDefense = TT.FinNum.One;
      RS.SwitchControl();
      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
          new MatchEvent(RS.CalcHasPossession,
                         RS.CurrentPitchState.CurrentPosition(),
                         RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
                         true,
                         MatchEventType.Get(MatchEventType.MatchEventCategory.GAINED_CONTROL),
                         MatchEvent.HowExcitingKind.SO_SO),
          RS);
    }

    public static void FreeKickNoShot(TheMatchRunningState RS) {
      MatchEvent matchEvent = new MatchEvent(
        RS.CalcHasPossession,
        RS.CurrentPitchState.CurrentPosition(),
        RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore,
        true,
        MatchEvent.HowExcitingKind.SO_SO
      ) {
        Type = MatchEventType.Get("FREE_KICK_NO_SHOT")
      };
      matchEvent.SetRefereeWhistle("REFEREE_WHISTLE_SHORT", 1);

      MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(matchEvent, RS);
    }
  }
}
