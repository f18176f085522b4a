/*
 * Unlocks the Pasolini achievement ten seconds after dialogue setup, only when the current step is
 * PASOLINI. The manager is checked for null when the delayed call fires.
 */
using UnityEngine;
using DG.Tweening;
using OL;

namespace FootballDrama
{
  public class Pasolini : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    public override void DialogueSetupCall()
    {
      #region Pasolini achievement logic
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.PASOLINI)
      {
        DOVirtual.DelayedCall(10f, () =>
        {
          if (AchievementManager.I != null)
          {
            AchievementManager.I.UnlockAchievement("Pasolini");
          }
        });
      }
      #endregion
    }

    public override void DialogueEndedCall()
    {
    }
  }
}
