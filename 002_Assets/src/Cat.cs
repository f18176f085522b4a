using DG.Outspoken;

namespace FootballDrama
{
  /// <summary>
  /// The lady's cat, Rocco's first talk and his conscience after the fixed match.
  /// </summary>
  public class Cat : NPC
  {
    public override void Setup()
    {
      BasicSetup();
    }

    public override void DialogueSetupCall()
    {
      // Only this step passes the fixed match's outcome and deal result, as ints, to the dialogue
      // switch variables.
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE)
      {
        OutVar.SwitchIncoming = (int)FVI.Splatter.FixedMatchOutcome;
        OutVar.SwitchIncomingTwo = (int)FVI.Splatter.FixMatchDealResult;
      }
    }

    public override void DialogueEndedCall()
    {
    }
  }
}
