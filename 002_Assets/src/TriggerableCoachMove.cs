/// <summary>
/// Plain record of one coach card play, with its side and match minute.
/// </summary>
public class TriggerableCoachMove {
    public FootballDrama.CardType Card; // The card triggered
    public bool IsHome; // True if the home team executed the move, false if away
    public float GaveOrderAtMinute; // The exact minute the strategy was requested
}
