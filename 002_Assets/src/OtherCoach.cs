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

      Match LatestCheckedCalcMatch = FVManager.I().LatestCompletedCalcMatch;
      Match.ResultType result;
      if (LatestCheckedCalcMatch != null)
      {
        result = LatestCheckedCalcMatch.CalcResult();
      }
      else // for testing, generate a random result arbitrarily
      {
        result = (Match.ResultType)UnityEngine.Random.Range(0, 3);
      }

      OutVar.SwitchIncoming = (int)result;

      if (LatestCheckedCalcMatch != null)
      {
        TT.FinNum relationship;
        if (FVI.Rocco.RelationshipWithOtherCoachesState.ContainsKey(LatestCheckedCalcMatch.Opponent().ID))
        {
          relationship = FVI.Rocco.RelationshipWithOtherCoachesState[LatestCheckedCalcMatch.Opponent().ID];
        }
        else
        {
          relationship = (TT.FinNum)LatestCheckedCalcMatch.Opponent().TrainerCharacter;
        }
        OutVar.SwitchIncomingTwo = (int)relationship;
        OutVar.SpecialIncomingStringValue = LatestCheckedCalcMatch.Opponent().Trainer;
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
