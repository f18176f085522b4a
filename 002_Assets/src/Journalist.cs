using System;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using DG.Outspoken;
using OL;

namespace FootballDrama
{
  public class Journalist : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    /// <summary>
    /// Returns whether splatter is brought down and the solution key. Both items give PROOF; one
    /// item plus a good next president meeting gives AUTHORITY; anything else gives FAILURE.
    /// </summary>
    public Tuple<bool, string> DoesBringSplatterDown()
    {
      FVManager FVI = FVManager.I();
      Coach Rocco = FVI.Rocco;

      // default: just accept failure to bring splatter down
      bool BringSplatterDown = true;
      string PotentialSolution = "SPLATTER_BRING_DOWN_FAILURE";

      // The president-meeting check also sets SwitchIncoming as a side effect, with the same 0/1
      // mapping as DialogueSetupCall.
      StoryStepConfig.StepName nextPresidentMeeting = FVI.Boris.NextPresidentMeeting();
      if (nextPresidentMeeting == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
      {
        OutVar.SwitchIncoming = 0;
      }
      else
      {
        OutVar.SwitchIncoming = 1;
      }

      // bring splatter down if coach has both recording call and bet receipt
      if (Rocco.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL) &&
         Rocco.Inventory.Contains(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT))
      {
        BringSplatterDown = true;
        PotentialSolution = "SPLATTER_BRING_DOWN_BY_PROOF";
      }
      else
      {
        // bring splatter down if coach has either recording call or bet receipt, and air result is favourable
        if ((Rocco.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL) ||
            Rocco.Inventory.Contains(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT)) &&
            nextPresidentMeeting == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
        {
          BringSplatterDown = true;
          PotentialSolution = "SPLATTER_BRING_DOWN_BY_AUTHORITY";
        }
        else
        {
          // accept failure in all other circumstances
          BringSplatterDown = false;
          PotentialSolution = "SPLATTER_BRING_DOWN_FAILURE"; // e.g. have both proof, but air result is bad (coach does something stupid)
        }
      }

      return Tuple.Create(BringSplatterDown, PotentialSolution);
    }

    public override void DialogueSetupCall()
    {

      // SwitchIncoming is 0 only when the next president meeting is the GOOD step and 1 otherwise.
      if (FVI.Boris.NextPresidentMeeting() == StoryStepConfig.StepName.MATCH_MEET_THE_PRESIDENT_GOOD)
      {
        OutVar.SwitchIncoming = 0;
      }
      else
      {
        OutVar.SwitchIncoming = 1;
      }

      // SwitchIncomingTwo is 0 when the coach holds the recording call and 1 without it.
      if (FVI.Rocco.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL))
      {
        OutVar.SwitchIncomingTwo = 0;
      }
      else
      {
        OutVar.SwitchIncomingTwo = 1;
      }

      #region Journalists achievement logic
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING)
      {
        // The unlock fires 10 seconds later. The manager is checked inside the callback because it
        // may be gone by then.
        DOVirtual.DelayedCall(10f, () =>
        {
          if (AchievementManager.I != null)
          {
            AchievementManager.I.UnlockAchievement("Journalists");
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
