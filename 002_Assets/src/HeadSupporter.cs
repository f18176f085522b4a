namespace FootballDrama
{
  /// <summary>
  /// Legio, the head of Calchester's supporters.
  /// </summary>
  public class HeadSupporter : NPC
  {
    /// <summary>
    /// Needs only the shared setup; both dialogue hooks are left empty.
    /// </summary>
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
