/*
 * Feeds the press dialogue with figures on the latest match, the coach's championship phase, the
 * week and the club's standing. It also picks a newspaper reaction image for a given week.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Outspoken;
using OL;

namespace FootballDrama
{
  public class PressChoir : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    public IdImage GetDeclarationForWeek(int atWeek)
    {
      List<IdImage> imgs = FVI.CardImages.GazzettinoReaction;
      // The week is 1-based and clamped to the last image; e.g. week 20 with 18 images reads index
      // 17.
      return imgs[Mathf.Min(imgs.Count - 1, atWeek - 1)];
    }

    public override void DialogueSetupCall()
    {
      FVManager.I().Rocco.UpdateSituation();

      Match.ResultType result;
      Match LatestCheckedCalcMatch = FVManager.I().LatestCompletedCalcMatch;

      // these numbers concern you (coach):
      if (LatestCheckedCalcMatch != null)
      {
        result = LatestCheckedCalcMatch.CalcResult();
        // The total number of cards played, both successful and failed.
        OutVar.SpecialIncomingIntValue = LatestCheckedCalcMatch.NumberOfCalcCardsPlayedSuccess + LatestCheckedCalcMatch.NumberOfCalcCardsPlayedFailure;
        OutVar.SpecialIncomingStringValue = LatestCheckedCalcMatch.Opponent().DisplayName;
        OutVar.SpecialIncomingIntValueTwo = LatestCheckedCalcMatch.CalcScore() - LatestCheckedCalcMatch.OpponentScore();
      }
      else // for testing, generate a random result arbitrarily
      {
        // An int Range excludes its upper bound, so the random result is 0, 1 or 2.
        result = (Match.ResultType)UnityEngine.Random.Range(0, 3);
      }

      OutVar.SwitchIncoming = (int)result;

      OutVar.SwitchIncomingTwo = (int)FVManager.I().Rocco.CurrentChampionshipPhase;

      // these numbers concern you (coach):
      OutVar.SpecialIncomingIntValueTwo = FVI.AtChampionshipWeek;
      OutVar.SpecialIncomingIntValueThree = ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled).Position;
    }

    public override void DialogueEndedCall()
    {
    }
  }
}
