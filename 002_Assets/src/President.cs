/*
 * Decides which president meeting follows a round and prepares the president's dialogue.
 * NextPresidentMeeting grades the club's standing and computes a sacking week from the
 * relationship with the coach and the latest match. It maps the grade to a meeting step or a game
 * over. As a side effect it sets situationAtExtremeEnd, which DialogueSetupCall passes to the
 * dialogue. Expectations start at NONE and are taken from the first dialogue that returns another
 * value.
 */
using System;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using DG.Outspoken;
using OL;

namespace FootballDrama
{
  public class President : NPC
  {
    /// <summary>
    /// Cast from dialogue ints by position: 0 NO_RELEGATION, 1 MODERATE, 2 CHAMPIONS, 3 NONE.
    /// </summary>
    public enum ChampionshipExpectations { NO_RELEGATION, MODERATE, CHAMPIONS, NONE }

    public ChampionshipExpectations Expectations;

    /// <summary>
    /// Set for BAD and GOOD grades and cleared for NOT_OK and OK. It is left unchanged on a failed
    /// splatter takedown or an unlisted grade. NextPresidentMeeting must run before
    /// DialogueSetupCall for this to be current.
    /// </summary>
    private bool situationAtExtremeEnd = false;

    public override void Setup()
    {
      BasicSetup();
      Expectations = ChampionshipExpectations.NONE;
    }

    // WITH CAUTION: depends on current standing, championship week, relationship with coach and latest match calc result
    public StoryStepConfig.StepName NextPresidentMeeting()
    {
      StoryStepConfig.StepName result = StoryStepConfig.StepName.NONE;
      ChampionshipGenerator.Standing standing = ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled);

      StandingQualityManager.StandingQualityConst quality = StandingQualityManager.StandingQualityConst.OK;
      if (standing != null)
      {
        // The standing is graded with the week minus one; a missing standing counts as OK.
        quality = StandingQualityManager.Quality(standing.Position, FVI.AtChampionshipWeek - 1, standing.Points);
      }

      // Worked example: a relationship casting to 1 gives 4. A latest match with no successful
      // cards lowers it to 3, and the result is capped at 5.
      int LimitChampionshipWeekToSack = 3 + (int)RelationshipWithCoach;
      if (FVI.LatestCompletedCalcMatch != null)
      {
        if (FVI.LatestCompletedCalcMatch.NumberOfCalcCardsPlayedSuccess == 0)
        {
          LimitChampionshipWeekToSack--;
        }
      }

      LimitChampionshipWeekToSack = Math.Min(5, LimitChampionshipWeekToSack); // make hard limit
      switch (quality)
      {
        case StandingQualityManager.StandingQualityConst.BAD:
          // In every listed grade, a failed splatter takedown overrides the standing with a
          // resignation game over.
          if (FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
          {
            result = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
          }
          else
          {
            situationAtExtremeEnd = true;
            // A bad standing sacks once the week reaches the limit; e.g. limit 4 fires at week 4
            // and gives a bad meeting at week 3.
            if (FVI.AtChampionshipWeek >= LimitChampionshipWeekToSack)
            {
              result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED;
            }
            else
            {
              result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_BAD;
            }
          }
          break;
        case StandingQualityManager.StandingQualityConst.NOT_OK:
          if (FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
          {
            result = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
          }
          else
          {
            situationAtExtremeEnd = false;
            // A not-OK standing only sacks a coach whose expectations are CHAMPIONS.
            if (FVI.AtChampionshipWeek >= LimitChampionshipWeekToSack && Expectations == ChampionshipExpectations.CHAMPIONS) // coach has failed to meet expectations
            {
              result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_FIRED;
            }
            else
            {
              result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_BAD;
            }
          }
          break;
        case StandingQualityManager.StandingQualityConst.OK:
          if (FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
          {
            result = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
          }
          else
          {
            situationAtExtremeEnd = false;
            // OK and GOOD both lead to a good meeting and differ only in situationAtExtremeEnd.
            result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD;
          }
          break;
        case StandingQualityManager.StandingQualityConst.GOOD:
          if (FVManager.I().Rocco.BringDownSplatter == CoachBase.BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED)
          {
            result = StoryStepConfig.StepName.GAME_OVER_RESIGNED_BY_SPLATTER;
          }
          else
          {
            situationAtExtremeEnd = true;
            result = StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD;
          }
          break;

      }
      return result;
    }

    public override void DialogueSetupCall()
    {
      Match LatestCheckedCalcMatch = FVManager.I().LatestCompletedCalcMatch;
      // Without a completed match, SwitchIncoming and SpecialFocusedIntValue keep their earlier
      // values.
      if (LatestCheckedCalcMatch != null)
      {
        OutVar.SwitchIncoming = (int)LatestCheckedCalcMatch.CalcResult();
        OutVar.SpecialFocusedIntValue = LatestCheckedCalcMatch.NumberOfCalcCardsPlayedSuccess > 0 ? 1 : 0;
      }

      // 0 means the last grading was BAD or GOOD.
      if (situationAtExtremeEnd)
      {
        OutVar.SwitchIncomingTwo = 0;
      }
      else
      {
        OutVar.SwitchIncomingTwo = 1;
      }

      #region President achievement logic
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.MEET_PRESIDENT)
      {
        // Unlocked ten seconds later; the manager is checked for null only when the call fires.
        DOVirtual.DelayedCall(10f, () =>
        {
          if (AchievementManager.I != null)
          {
            AchievementManager.I.UnlockAchievement("ThePresident");
          }
        });
      }
      #endregion
      #region Won the championship achievement logic
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.GAME_OVER_WON_CHAMPIONSHIP_SIMPLE)
      {
        DOVirtual.DelayedCall(10f, () =>
        {
          if (AchievementManager.I != null)
          {
            AchievementManager.I.UnlockAchievement("WonTheChampionship");
          }
        });
      }
      #endregion
    }

    public override void DialogueEndedCall()
    {
      if (Expectations == ChampionshipExpectations.NONE)
      {
        // A returned 3 maps to NONE, leaving expectations open for a later dialogue.
        Expectations = (ChampionshipExpectations)OutVar.SpecialFocusedIntValue;
      }
    }
  }
}
