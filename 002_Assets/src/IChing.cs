namespace FootballDrama
{
  /// <summary>
  /// The book of changes Rocco consults.
  /// </summary>
  public class IChing : NPC
  {
    /// <summary>
    /// Only the shared setup runs; dialogue start and end do nothing.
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
