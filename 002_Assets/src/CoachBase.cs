namespace FootballDrama
{
  /// <summary>
  /// What any coach is described by in the story: the splatter affair, the phase of the championship,
  /// the trend of the latest results and the trait that karma and chaos give.
  /// </summary>
  public abstract class CoachBase : NPC
  {
    /// <summary>
    /// Stays NONE until the result step sets success or failure.
    /// </summary>
    public enum BringDownSplatterResult { NONE, BRING_DOWN_SPLATTER_FAILED, BRING_DOWN_SPLATTER_SUCCESS }

    // all_time is not a phase: press questions valid in any phase use it
    public enum ChampionshipPhase { early, mid, late, all_time }

    // ordered from worst to best, press questions compare them
    public enum Last4ResultsAggregate { MOSTLY_LOST, MIXED, MOSTLY_WON }

    /// <summary>
    /// LIMBO is the tie between karma and chaos.
    /// </summary>
    public enum CoachTrait { LIMBO, KARMA, KAOS }
  }
}
