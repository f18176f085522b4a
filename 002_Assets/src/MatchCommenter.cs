/*
 * Writes commentary text into a MatchEvent. The text is chosen from its type's descriptions, with
 * the least recently used text preferred through RS.Events. Placeholder words are then replaced
 * with the weather, the venue and the team names. WriteUpEvent uses the current possession;
 * RewriteUpEvent reuses the event's ConcerningCalc flag and takes a different type.
 */
using System.Collections.Generic;
using OL;

namespace FootballDrama {
  public static class MatchCommenter {

    public static void WriteUpEvent(MatchEvent matchEvent, TheMatchRunningState RS) {
      matchEvent.BasicMatchData = MatchUIManager.I.BasicMatchData();
      DoWrite(matchEvent, matchEvent.Type, TheMatch.I.RS.CalcHasPossession, RS);
    }

    public static void RewriteUpEvent(MatchEvent matchEvent, MatchEventType newType, TheMatchRunningState RS) {
      DoWrite(matchEvent, newType, matchEvent.ConcerningCalc, RS);
    }

    /// <summary>
    /// Colour texts are keyed by their main text, so if two descriptions share a main text, the
    /// later colour text wins. Adding the chosen text as an episode lowers the chance of it being
    /// picked again soon.
    /// </summary>
    static void DoWrite(MatchEvent matchEvent, MatchEventType matchEventType, bool calcHasPossession, TheMatchRunningState RS) {
      List<string> roots = new List<string>();
      Dictionary<string, string> colourRoots = new Dictionary<string, string>();

      foreach (MatchEventDescription matchEventDescription in matchEventType.Descriptions) {
        roots.Add(matchEventDescription.MainDescription());
        if (!string.IsNullOrEmpty(matchEventDescription.ColourDescription())) {
          colourRoots[matchEventDescription.MainDescription()] = matchEventDescription.ColourDescription();
        }
      }

      string pickedComment = RS.Events.GetMostFresh(roots, true);
      RS.Events.AddEpisode(pickedComment);
      string pickedColourComment = null;
      if (colourRoots.ContainsKey(pickedComment)) {
        pickedColourComment = colourRoots[pickedComment];
        pickedColourComment = ParseComment(calcHasPossession, pickedColourComment);
      }

      pickedComment = ParseComment(calcHasPossession, pickedComment);
      if (matchEvent.AddOpening) {
        pickedComment += I18n.T(new string[] {"IS_OPENING"});
      }

      matchEvent.WriteUp(pickedComment, pickedColourComment);
    }

    /// <summary>
    /// The venue reads "Stadium IN Town", using the translated IN, or just the town when the home
    /// side has no stadium. The team placeholders follow possession: when the calc side has the
    /// ball, BALL_CONTROLLER_TEAM becomes its CommentaryName.
    /// </summary>
    static string ParseComment(bool calcHasPossession, string log) {
      TheMatchRunningState RS = TheMatch.I.RS;

      log = log.Replace("WEATHER_REMARK", I18n.T(new[] { RS.MatchWeather.ToString() }));

      string matchStadium = "";
      if (!string.IsNullOrEmpty(RS.CurrentMatch.Home().Stadium)) {
        matchStadium = RS.CurrentMatch.Home().Stadium + " " + I18n.T(new[] { "IN" }) + " " + RS.CurrentMatch.Home().Town;
      } else {
        matchStadium = RS.CurrentMatch.Home().Town;
      }

      log = log.Replace("MATCH_STADIUM", matchStadium);
      log = log.Replace("MATCH_LOCATION", RS.CurrentMatch.Home().Town);

      if (calcHasPossession) {
        log = log.Replace("BALL_CONTROLLER_TEAM", RS.Calc.CommentaryName);
        log = log.Replace("BALL_NONCONTROLLER_TEAM", RS.Opposition.CommentaryName);
      } else {
        log = log.Replace("BALL_CONTROLLER_TEAM", RS.Opposition.CommentaryName);
        log = log.Replace("BALL_NONCONTROLLER_TEAM", RS.Calc.CommentaryName);
      }

      return log;
    }

  }
}
