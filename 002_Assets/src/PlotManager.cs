/*
 * Drives the story as a chain of steps held in FVManager.CurrentStoryStep. SetNextStoryStep saves
 * state and applies debug overrides. It then asks a fixed sequence of selectors for the next step:
 * end of game, match, forced sequence, plot turns, fillers and a final match. The first selector
 * that returns a step other than NONE wins. Selectors read the steps the coach has experienced,
 * the championship week and the debug jump flags. PlotDebug logs each transition.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OL;


namespace FootballDrama
{
  public static class PlotManager
  {
    public enum Scene { NONE, Intro, Dialogues, Theme, MatchReport, PostMatch, PlotEvents }
    /// <summary>
    /// Transition log of "From-&gt;To" entries; reset when the story starts at INTRO, created
    /// lazily otherwise.
    /// </summary>
    public static List<string> PlotDebug;

    /// <summary>
    /// Tolerates a missing current step and leaves the scene unchanged.
    /// </summary>
    public static void EndCurrentAndSetNextStoryStep()
    {
      if (FVManager.I().CurrentStoryStep != null)
      {
        FVManager.I().CurrentStoryStep.End();
      }
      SetNextStoryStep();
    }

    /// <summary>
    /// Requires a current step. A game-over step loads PlotEvents without advancing; otherwise the
    /// next step is chosen first, so the scene comes from the new step.
    /// </summary>
    public static void EndCurrentSetNextStoryStepAndChangeScene()
    {
      FVManager FVI = FVManager.I();

      FVI.CurrentStoryStep.End();

      // this is for game over, else skip steps if end point
      if (FVI.CurrentStoryStep.IsGameOver)
      {
        SceneChanger.ChangeScene(Scene.PlotEvents.ToString(), false);
      }
      else
      {
        SetNextStoryStep();
        SceneChanger.ChangeScene(FVI.CurrentStoryStep.Scene.ToString(), true);
      }
    }

    public static void SetNextStoryStep()
    {
      FVManager FVI = FVManager.I();

      // Saving happens before any debug override or selection below.
      LocalAndCloudSaveLoad.I.SaveState();

      // production overrides: make sure all debug is turned off
      if (FVI.Production)
      {
        // These flags feed MatchOrJump, ForcedSteps, PlotTurns and FillerSteps, so clearing them
        // keeps production on the normal path.
        FVI.DialogueJumpMatch = FVState.JumpedMatchResult.DO_NOT_JUMP;
        FVI.DialogueJumpIntros = false;
        FVI.DialogueJumpFillers = false;
        FVI.DialogueJumpDramaPress = false;
        FVI.DialogueJumpNodes = false;
        FVI.DialogueJumpTheme = false;
      }

      #region since dialogue must be controlling order, rely on override values

      // A forced step replaces the whole selection, skipping the ended check and the week
      // increment.
      if (DebugForceNextStep(FVI))
      {
        return;
      }

      #endregion

      // No current step means a new story: start at INTRO with a fresh log.
      if (FVI.CurrentStoryStep == null)
      {
        PlotDebug = new List<string>();
        FVI.SetStoryStep(StoryStepConfig.StepName.INTRO);
        FVI.CurrentStoryStep.Run();
        return;
      }

      StoryStepConfig.StepName stepEncountered = FVI.CurrentStoryStep.Step;

      bool championshipEnded = false;
      // Nothing advances until the current step reports it has ended. The week only grows after a
      // step for which IsANonFiringPresidentMeeting is true.
      if (FVI.CurrentStoryStep != null && FVI.CurrentStoryStep.IsEnded())
      {
        /// increase the championship week
        if (FVI.CurrentStoryStep.IsANonFiringPresidentMeeting())
        {
          FVI.AtChampionshipWeek++;
        }

        /// at this point the coach's next day at work will start regardless of anything else, so end the championship
        if (FVI.AtChampionshipWeek > 18)
        {
          // The week is capped at 18, and passing it ends the championship; e.g. week 18 becomes
          // 19, is set back to 18 and sets championshipEnded.
          FVI.AtChampionshipWeek = 18;
          championshipEnded = true;
        }

        // Starting at NONE makes EndGame always run first; each later selector runs only while
        // nothing is chosen, so order sets priority.
        StoryStepConfig.StepName newStep = StoryStepConfig.StepName.NONE;

        if (newStep == StoryStepConfig.StepName.NONE)
        {
          newStep = EndGame(championshipEnded);
        }

        // Steps flagged LeadsToMatch reach a match or debug jump before the forced sequence is
        // consulted.
        if (newStep == StoryStepConfig.StepName.NONE &&
            FVI.CurrentStoryStep.LeadsToMatch)
        {
          newStep = MatchOrJump();
        }

        if (newStep == StoryStepConfig.StepName.NONE)
        {
          newStep = ForcedSteps();
        }

        if (newStep == StoryStepConfig.StepName.NONE)
        {
          newStep = PlotTurns();
        }

        if (newStep == StoryStepConfig.StepName.NONE)
        {
          newStep = FillerSteps();
        }

        if (newStep == StoryStepConfig.StepName.NONE)
        {
          // MatchOrJump never returns NONE, so a step is always set here.
          newStep = MatchOrJump();
        }

        FVI.SetStoryStep(newStep);
        FVI.CurrentStoryStep.Run();

        if (PlotDebug == null)
        {
          PlotDebug = new List<string>();
        }
        PlotDebug.Add(stepEncountered + "->" + FVI.CurrentStoryStep.Name);
      }
    }

    /// <summary>
    /// Joins the log entries with spaces, leaving a trailing space; returns an empty string when
    /// there is no log.
    /// </summary>
    public static string DebugPlot()
    {
      string debug = "";

      if (PlotDebug != null)
      {
        foreach (string s in PlotDebug)
        {
          debug += (s + " ");
        }
      }

      return debug;
    }

    /// <summary>
    /// Normally returns MATCH. On a debug jump it clears the latest match and patches the
    /// post-match display, then returns POST_MATCH or COACH_DRAMA depending on
    /// DialogueJumpDramaPress.
    /// </summary>
    private static StoryStepConfig.StepName MatchOrJump()
    {
      FVManager FVI = FVManager.I();

      StoryStepConfig.StepName newStep;

      if (FVI.DialogueJumpMatch == FVState.JumpedMatchResult.DO_NOT_JUMP)
      {
        newStep = StoryStepConfig.StepName.MATCH;
      }
      else
      {
        FVManager.I().LatestCompletedCalcMatch = null;
        PostMatchSceneManager.JumpedMatchFixForDebug(); // fixes post match display for debug jump if no cards played

        if (FVI.DialogueJumpDramaPress)
        {
          newStep = StoryStepConfig.StepName.POST_MATCH;
        }
        else
        {
          newStep = StoryStepConfig.StepName.COACH_DRAMA;
        }
      }

      return newStep;
    }

    /// <summary>
    /// Resetting ForceNextStep to NONE makes the override apply once.
    /// </summary>
    private static bool DebugForceNextStep(FVManager FVI)
    {
      if (!FVI.Production)
      {
        if (FVI.ForceNextStep != StoryStepConfig.StepName.NONE)
        {
          FVI.SetStoryStep(FVI.ForceNextStep);
          FVI.CurrentStoryStep.Run();
          FVI.ForceNextStep = StoryStepConfig.StepName.NONE;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Fixed successor for the current step, or NONE to let the later selectors decide.
    /// </summary>
    private static StoryStepConfig.StepName ForcedSteps()
    {
      FVManager FVI = FVManager.I();

      switch (FVI.CurrentStoryStep.Step)
      {
        /// intro
        case StoryStepConfig.StepName.INTRO:

          if (!FVI.DialogueJumpIntros)
          {
            return StoryStepConfig.StepName.CAT_DIALOGUE;
          }

          break;
        /// first day at work
        case StoryStepConfig.StepName.CAT_DIALOGUE:
          // Skipping both theme and intros yields NONE here, so later selectors decide.
          if (FVI.DialogueJumpTheme)
          {
            if (!FVI.DialogueJumpIntros)
            {
              return StoryStepConfig.StepName.MEET_PRESIDENT;
            }
          }
          else
          {
            return StoryStepConfig.StepName.THEME;
          }
          break;
        /// intro decides on championship - theme plays on match day
        case StoryStepConfig.StepName.THEME:
          return StoryStepConfig.StepName.MEET_PRESIDENT;

        /// during championship weeks play report and reflect
        case StoryStepConfig.StepName.MATCH:
          if (FVI.DialogueJumpDramaPress)
          {
            return StoryStepConfig.StepName.POST_MATCH;
          }
          else
          {
            // Coach drama follows when TT.IsEven holds for the week and the week is below 9; e.g.
            // week 10 always goes to POST_MATCH.
            if (OL.TT.IsEven(FVI.AtChampionshipWeek) && FVI.AtChampionshipWeek < 9)
            {
              return StoryStepConfig.StepName.COACH_DRAMA;
            }
            else
            {
              return StoryStepConfig.StepName.POST_MATCH;
            }
          }


        case StoryStepConfig.StepName.COACH_DRAMA:
          return StoryStepConfig.StepName.POST_MATCH;

        case StoryStepConfig.StepName.POST_MATCH:
          // With drama and press skipped, this and PRESS_MEETING return NONE, so plot turns and
          // fillers take over.
          if (FVI.DialogueJumpDramaPress)
          {
            return StoryStepConfig.StepName.NONE;
          }
          else
          {
            return StoryStepConfig.StepName.PRESS_MEETING;
          }

        case StoryStepConfig.StepName.PRESS_MEETING:
          if (FVI.DialogueJumpDramaPress)
          {
            return StoryStepConfig.StepName.NONE;
          }
          else
          {
            return StoryStepConfig.StepName.POST_PRESS_MEETING;
          }

        case StoryStepConfig.StepName.POST_PRESS_MEETING:
          // In week 18 the game ends through EndGame with the championship over. Otherwise the
          // president's graded meeting follows.
          if (FVI.AtChampionshipWeek == 18)
          {
            return EndGame(true);
          }
          else
          {
            return FVI.Boris.NextPresidentMeeting();
          }

        /// when game ended with championship week already fixed at end
        case StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE:
          return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE;

        // After any other step, MEET_LADY and then MEET_SILVIO come once each, unless intros are
        // skipped.
        default:

          /// end of second day at work
          if (!FVI.DialogueJumpIntros)
          {
            if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEET_LADY))
            {
              return StoryStepConfig.StepName.MEET_LADY;
            }

            if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEET_SILVIO))
            {
              return StoryStepConfig.StepName.MEET_SILVIO;
            }
          }
          break;
      }

      return StoryStepConfig.StepName.NONE;
    }

    /// <summary>
    /// Returns a game-over step or NONE. Being fired ends the game at once; otherwise only an ended
    /// championship does, graded by the club's position.
    /// </summary>
    private static StoryStepConfig.StepName EndGame(bool championshipIsOver)
    {
      FVManager FVI = FVManager.I();

      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED)
      {
        return StoryStepConfig.StepName.GAME_OVER_SIMPLY_GOT_AXED;
      }
      else
      {
        if (championshipIsOver)
        {
          // First place wins the championship; any other position gives the finished-championship
          // ending.
          if (ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled).Position == 1)
          {
            /// all won the championship games result in a celebration first
            if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE) && FVI.Rocco.DidExperience(StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE))
            {
              // The celebration comes once, only after the simple win was experienced; before and
              // after it, the simple win is returned.
              return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE;
            }
            else // if won championship, and all other games ended - stay won championship
            {
              return StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE;
            }
          }
          else
          {
            return StoryStepConfig.StepName.GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE;
          }
        }
      }

      return StoryStepConfig.StepName.NONE;
    }

    /// <summary>
    /// Advances the match-fixing plot in order. Each step needs the previous step experienced and
    /// itself not yet experienced.
    /// </summary>
    private static StoryStepConfig.StepName PlotTurns()
    {
      FVManager FVI = FVManager.I();

      // players and matches drive this part
      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.SPLATTER_CALL))
      {
        // The plot opens after week 7, or at once with skipped intros, and only while the deal is
        // pending.
        if (FVI.AtChampionshipWeek > 7 || FVI.DialogueJumpIntros)
        {
          if (FVI.Splatter.FixMatchDealResult == FifaPresident.FixMatchDealConst.PENDING)
          {
            return StoryStepConfig.StepName.SPLATTER_CALL;
          }
        }
      }

      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.SILVIO_DEAL) &&
          FVI.Rocco.DidExperience(StoryStepConfig.StepName.SPLATTER_CALL))
      {
        return StoryStepConfig.StepName.SILVIO_DEAL;
      }

      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING) &&
          FVI.Rocco.DidExperience(StoryStepConfig.StepName.SILVIO_DEAL))
      {
        return StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING;
      }

      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE) &&
          FVI.Rocco.DidExperience(StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING))
      {
        // Outside production with no completed match, the fixed outcome is picked with BoolRND.
        if (!FVI.Production && FVI.LatestCompletedCalcMatch == null)
        {
          if (OL.TT.BoolRND())
          {
            FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED;
          }
          else
          {
            FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.WON_OR_DRAW_SPLATTER_NOT_GAINED;
          }
        }
        else
        {
          Match.ResultType result = FVI.LatestCompletedCalcMatch.CalcResult();
          // Only a loss counts as the splatter gained.
          if (result == Match.ResultType.LOSS)
          {
            FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.LOST_SPLATTER_GAINED;
          }
          else // either draw or win - same result
          {
            FVI.Splatter.FixedMatchOutcome = FifaPresident.FixedMatchResult.WON_OR_DRAW_SPLATTER_NOT_GAINED;
          }
        }
        return StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE;
      }

      // The event needs the coach's intent to question; its result step follows on the next call.
      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN) && FVI.Rocco.DoesIntendToQuestion(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN))
      {
        return StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN;
      }

      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT) && FVI.Rocco.DidExperience(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN))
      {
        return StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT;
      }

      return StoryStepConfig.StepName.NONE;
    }

    /// <summary>
    /// Optional scenes in priority order. Returns NONE when fillers are skipped, or when the final
    /// BoolRND draw is false, which leaves the match fallback.
    /// </summary>
    private static StoryStepConfig.StepName FillerSteps()
    {
      FVManager FVI = FVManager.I();

      // by default do nothing, you are free to move about the cabin
      if (FVI.DialogueJumpFillers)
      {
        return StoryStepConfig.StepName.NONE;
      }

      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.WHAT_IS_FOOTBALL) &&
          FVI.Rocco.DidExperience(StoryStepConfig.StepName.INTRO))
      {
        return StoryStepConfig.StepName.WHAT_IS_FOOTBALL;
      }

      // The flirt needs week above 7 and Monica in SEDUCTION.
      if (FVI.AtChampionshipWeek > 7 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.LADY_FLIRT) &&
          FVI.Monica.Love == FootballDrama.Lady.LoveState.SEDUCTION)
      {
        return StoryStepConfig.StepName.LADY_FLIRT;
      }

      // No week condition, so this comes once, the first time the checks above all fall through.
      if (!FVI.Rocco.DidExperience(StoryStepConfig.StepName.LADY_DESCRIBE_STATE))
      {
        return StoryStepConfig.StepName.LADY_DESCRIBE_STATE;
      }

      // Later scenes unlock by week: above 9 for these two, above 13 for memorable matches.
      if (FVI.AtChampionshipWeek > 9 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.ROCCOS_STORY))
      {
        return StoryStepConfig.StepName.ROCCOS_STORY;
      }

      if (FVI.AtChampionshipWeek > 9 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.PASOLINI))
      {
        return StoryStepConfig.StepName.PASOLINI;
      }

      if (FVI.AtChampionshipWeek > 13 && !FVI.Rocco.DidExperience(StoryStepConfig.StepName.MEMORABLE_MATCHES))
      {
        return StoryStepConfig.StepName.MEMORABLE_MATCHES;
      }

      // Once the one-off fillers are done, the I Ching appears whenever BoolRND is true.
      if (OL.TT.BoolRND())
      {
        return StoryStepConfig.StepName.CONSULT_ICHING;
      }

      return StoryStepConfig.StepName.NONE;
    }

  }
}
