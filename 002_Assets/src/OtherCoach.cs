/*
 * Prepares the opposing coach's dialogue. It resets the relationship, then passes the latest match
 * result, the relationship with that opponent's trainer and the trainer's name. With no completed
 * match, it uses a random result and fixed fallback values.
 */
using System;
using UnityEngine;
using DG.Tweening;
using OL;
using DG.Outspoken;

namespace FootballDrama
{
  public class OtherCoach : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    public override void DialogueSetupCall()
    {
      RelationshipWithCoach = TT.RelativeFinNum.Zero;

      Match latestCompletedCalcMatch = FVManager.I().LatestCompletedCalcMatch;
      Match.ResultType result;
      if (latestCompletedCalcMatch != null)
      {
        result = latestCompletedCalcMatch.CalcResult();
      }
      else // for testing, generate a random result arbitrarily
      {
        // An int Range excludes its upper bound, so this yields 0, 1 or 2.
        result = (Match.ResultType)UnityEngine.Random.Range(0, 3);
      }

      OutVar.SwitchIncoming = (int)result;

      if (latestCompletedCalcMatch != null)
      {
        TT.FinNum relationship;
        // A stored relationship for this opponent takes precedence; otherwise the trainer's
        // character value is cast to a FinNum.
        if (FVI.Rocco.RelationshipWithOtherCoachesState.ContainsKey(latestCompletedCalcMatch.Opponent().ID))
        {
          relationship = FVI.Rocco.RelationshipWithOtherCoachesState[latestCompletedCalcMatch.Opponent().ID];
        }
        else
        {
          relationship = (TT.FinNum)latestCompletedCalcMatch.Opponent().TrainerCharacter;
        }
        OutVar.SwitchIncomingTwo = (int)relationship;
        OutVar.SpecialIncomingStringValue = latestCompletedCalcMatch.Opponent().Trainer;
      }
      else
      {
        OutVar.SwitchIncomingTwo = 2;
        OutVar.SpecialIncomingStringValue = "Liedholm";
      }
    }

    public override void DialogueEndedCall()
    {
    }
  }
}
