/*
 * Holds one match event: its type, possession side, pitch zone, minute and scores, any card
 * played, referee whistle, stand moods and emulator animation flags. It also holds the commentary
 * text that MatchCommenter writes through WriteUp. Builders fill these fields, and Rewrite
 * replaces the text with commentary from another type while leaving Type as it is.
 */
using System;
using OL;

namespace FootballDrama {

  public class MatchEvent {
    public enum SupportersState {
      QUIET, CELEBRATE, EXCITED, FROM_BOREDOM
    }

    public enum HowExcitingKind {
      BORING, SO_SO, EXCITING
    }


    public MatchEventType Type;
    public bool AddOpening;

    string content;
    string contentColour;
    public bool ConcerningCalc;
    public PitchState.FieldZone Position;
    public int HappenedAtMinute;
    public int HomeScore, VisitorsScore;
    public string BasicMatchData;
    public CardType CardPlayed;
    public bool CardSuccessfull;
    public Action CallbackOnDisplay;

    public bool UpdateFields;
    public bool HasBeenPrinted;
    public bool DoPowerFlashes;
    string _refereeWhistle;
    public int WhistleTimes;
    public SupportersState BallOwnerStandState;
    public SupportersState BallNotOwnerStandState;
    public EmulatorConfiguration.ActionGroup EmulatorAnimation;
    public string EmulatorAnnouncement;
    public bool EmulatorSuccessfull;
    public bool EmulatorDefenceKeepsPossession;
    public bool EmulatorHasTunnel;
    public bool EmulatorAnimationCloseByHand;

    public bool WillRemainVisible = false;

    public MatchEvent.HowExcitingKind HowExciting;

    /// <summary>
    /// Stores the whistle sound key and the number of times it is played.
    /// </summary>
    public void SetRefereeWhistle(string value, int times) {
      this._refereeWhistle = value;
      this.WhistleTimes = times;
    }

    public string GetRefereeWhistle() {
      return _refereeWhistle;
    }

    /// <summary>
    /// Sets EmulatorAnimation to NONE. Type remains null unless the other constructor or an
    /// initializer sets it.
    /// </summary>
    public MatchEvent(bool concerningCalc, PitchState.FieldZone position, int homeScore, int visitorsScore, bool updateFields,
                      HowExcitingKind howExciting) {
      EmulatorAnimation = EmulatorConfiguration.ActionGroup.NONE;
      ConcerningCalc = concerningCalc;
      Position = position;
      HomeScore = homeScore;
      VisitorsScore = visitorsScore;
      UpdateFields = updateFields;
      HowExciting = howExciting;
    }

    public MatchEvent(bool concerningCalc, PitchState.FieldZone position, int homeScore, int visitorsScore, bool updateFields,
                      MatchEventType matchEventType, HowExcitingKind howExciting) : this(concerningCalc, position, homeScore, visitorsScore, updateFields,
      howExciting) {
      Type = matchEventType;
    }

    public void WriteUp(string readyContent, string readyContentColour) {
      content = readyContent;
      contentColour = readyContentColour;
    }

    /// <summary>
    /// Throws until WriteUp has supplied text, naming the type in the message. GetColourContent has
    /// no such check and may return null.
    /// </summary>
    public string GetContent() {
      if (content == null) {
        throw new Exception(Type.Name + " content not prepared");
      }

      return content;
    }

    public string GetColourContent() {
      return contentColour;
    }

    /// <summary>
    /// Throws through MatchEventType.Get if the key is unknown. The new text is written with the
    /// event's own ConcerningCalc, not with current possession.
    /// </summary>
    public void Rewrite(string eventTypeKey) {
      MatchEventType targetedMatchEventType = MatchEventType.Get(eventTypeKey);
      MatchCommenter.RewriteUpEvent(this, targetedMatchEventType, TheMatch.I.RS);
    }

  }
}
