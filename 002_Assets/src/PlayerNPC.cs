/*
 * A numbered character with no dialogue behaviour beyond the shared registration.
 */
using UnityEngine;

namespace FootballDrama
{
  public class PlayerNPC : NPC
  {
    public int Number;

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
