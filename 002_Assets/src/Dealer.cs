using System;
using DG.Outspoken;

namespace FootballDrama
{
  /// <summary>
  /// Silvio, who offers Rocco corruption and takes bets on Splatter's fixed match.
  /// </summary>
  public class Dealer : NPC
  {
    public enum CorruptionState { NOT_MET, MET_REFUSED_CORRUPTION, MET_ACCEPTED_CORRUPTION }

    public CorruptionState Corruption;

    public override void Setup()
    {
      BasicSetup();
      Corruption = CorruptionState.NOT_MET;
    }

    public override void DialogueSetupCall()
    {
      // The dialogue branches on the enum's integer value, so the order of CorruptionState must
      // match its switch.
      OutVar.SwitchIncoming = (int)Corruption;
      OutVar.SpecialIncomingIntValue = FVI.Rocco.WalletFromNotLosses;
    }

    public override void DialogueEndedCall()
    {
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.MEET_SILVIO && Corruption == CorruptionState.NOT_MET)
      {
        // Decided only once, at the first meeting. The focused value is cast straight to
        // CorruptionState, so it must be 0, 1 or 2.
        Corruption = (CorruptionState)OutVar.SpecialFocusedIntValue;
      }

      // the deal: the focused value is what Rocco bets from his wallet, and he gets the receipt
      if (FVI.CurrentStoryStep.Step == StoryStepConfig.StepName.SILVIO_DEAL && OutVar.SpecialFocusedIntValue > 0)
      {
        // A bet larger than the wallet empties it rather than making it negative.
        FVI.Rocco.WalletFromNotLosses = Math.Max(0, FVI.Rocco.WalletFromNotLosses - OutVar.SpecialFocusedIntValue);
        // Several bets still give a single receipt.
        if (!FVI.Rocco.Inventory.Contains(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT))
        {
          FVI.Rocco.Inventory.Add(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT);
        }
      }
    }
  }
}
