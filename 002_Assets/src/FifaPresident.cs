using DG.Outspoken;

namespace FootballDrama
{
  /// <summary>
  /// Splatter, who calls Rocco to fix a match.
  /// </summary>
  public class FifaPresident : NPC
  {
    public enum FixMatchDealConst { PENDING, NO_DEAL, MAYBE_DEAL, DEAL }
    public enum FixedMatchResult { NONE, LOST_SPLATTER_GAINED, WON_OR_DRAW_SPLATTER_NOT_GAINED }

    public FixMatchDealConst FixMatchDealResult;
    public FixedMatchResult FixedMatchOutcome;

    public override void Setup()
    {
      BasicSetup();
      FixMatchDealResult = FixMatchDealConst.PENDING;
      FixedMatchOutcome = FixedMatchResult.NONE;
    }

    public override void DialogueSetupCall()
    {
    }

    public override void DialogueEndedCall()
    {
      // the call: the focused value is the deal Rocco took, the second one tells whether he recorded the call
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.SPLATTER_CALL)
      {
        // Only the first finished call sets the deal. Once it leaves PENDING, ending the call
        // again keeps the earlier choice.
        if (FixMatchDealResult == FixMatchDealConst.PENDING)
        {
          FixMatchDealResult = (FixMatchDealConst)OutVar.SpecialFocusedIntValue;
        }
        // The Contains check keeps a single recording in the inventory, however many times the
        // call ends with a recording.
        if (OutVar.SpecialFocusedIntValueTwo > 0 && !FVI.Rocco.Inventory.Contains(CardsConfig.InventoryItem.RECORDING_CALL))
        {
          FVI.Rocco.Inventory.Add(CardsConfig.InventoryItem.RECORDING_CALL);
        }
      }
    }
  }
}
