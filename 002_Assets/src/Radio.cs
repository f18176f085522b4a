/*
 * A character with empty dialogue hooks; Setup only registers it.
 */
using UnityEngine;
using DG.Tweening;
using OL;

namespace FootballDrama
{
  public class Radio : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    public override void DialogueSetupCall()
    {
    }

    public override void DialogueEndedCall()
    {
    }
  }
}
