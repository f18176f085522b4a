/*
 * Tracks the lady's love state across dialogues. Before a dialogue it passes 0 for NONE or
 * NO_SEDUCTION and 1 for any later state. After a dialogue it stores the returned state, but only
 * while Love is still NONE.
 */
using UnityEngine;
using DG.Tweening;
using DG.Outspoken;
using OL;

namespace FootballDrama
{
  public class Lady : NPC
  {
    public enum LoveState { NONE, NO_SEDUCTION, SEDUCTION, LOVERS, NON_LOVERS }
    public LoveState Love;

    public override void Setup()
    {
      BasicSetup();
      Love = LoveState.NONE;
    }

    public override void DialogueSetupCall()
    {
      OutVar.SpecialIncomingIntValue = 0;
      if (Love != LoveState.NONE)
      {
        if (Love == LoveState.NO_SEDUCTION)
        {
          OutVar.SpecialIncomingIntValue = 0;
        }
        else
        {
          // flirting occurred, use favoured state to improve the likelihood of this leading to love
          OutVar.SpecialIncomingIntValue = 1;
        }
      }
    }

    public override void DialogueEndedCall()
    {
      if (Love == LoveState.NONE)
      {
        // The int maps to the enum by position, so 2 becomes SEDUCTION; returning 0 leaves Love at
        // NONE and open to the next dialogue.
        Love = (LoveState)OutVar.SpecialFocusedIntValue;
      }
    }
  }
}
