/*
 * Keeps a registry of event types built from commentary CSV rows. Each type has a name, intensity,
 * duration, break-up flag, stoppage time and a list of descriptions in eight languages.
 * SetupCommentary merges rows that share a name into one type, and Get looks types up by name for
 * the builders and the commenter.
 */
using System.Collections.Generic;
using DG.Debugging;
using System;
using OL;

namespace FootballDrama {

  public class MatchEventType {

    public enum MatchEventCategory {
      NONE, KICKOFF, INITIATIVE, SCORED, ALMOST_SCORED, REFEREE, INJURY, SUPPORTERS, LOST_CONTROL, LOST_CONTROL_INITIATIVE,
      GAINED_CONTROL, EPISODE, META, TRAINING, STANDARD_PLAY_CONTROL, STANDARD_PLAY_RISK
    }

    public enum ToldWhenByConst {
      TRAINING, META_BEFORE_MATCH, COMMENTERS_BEFORE_MATCH, COMMENTERS_IN_MATCH, COMMENTERS_HALF_TIME, META_HALF_TIME, COMMENTERS_AFTER_MATCH, META_AFTER_MATCH
    }

    /// <summary>
    /// Each constructor call adds itself here, so every created instance is listed, including ones
    /// never given a name.
    /// </summary>
    public static List<MatchEventType> MatchEvents = new List<MatchEventType>();

    public string Name;
    public TT.FinNum Intensity;
    public float DurationInMinutes;
    public bool BreaksUpAction;
    public float ExtraTime; // used by stoppage time
    public List<MatchEventDescription> Descriptions;

    public MatchEventType() {
      Descriptions = new List<MatchEventDescription>();
      MatchEvents.Add(this);
    }

    /// <summary>
    /// Column layout: 0 is the name, 1–8 the main texts and 9–16 the colour texts (in the order EN,
    /// IT, FR, ES, DE, RU, CH, PT), then 17 intensity, 18 duration, 19 break-up and 20 extra time.
    /// </summary>
    public static void SetupCommentary(string csv, bool isMeta) {
      List<List<string>> csvContent = TT.ParseCSV(csv);

      MatchEventType matchEventType = null;

      foreach (List<string> matchLine in csvContent) {
        // Rows with fewer than 22 cells, or with an empty name or English text, are skipped.
        if (matchLine.Count < 22 || string.IsNullOrEmpty(matchLine[0]) || string.IsNullOrEmpty(matchLine[1])) {
          continue;
        }
        int n = 0;
        string eventType = matchLine[n];
        string englishRoot = matchLine[++n];
        string italianRoot = matchLine[++n];
        string frenchRoot = matchLine[++n];
        string spanishRoot = matchLine[++n];
        string germanRoot = matchLine[++n];
        string russianRoot = matchLine[++n];
        string chineeseRoot = matchLine[++n];
        string portugueseRoot = matchLine[++n];
        string englishColour = matchLine[++n];
        string italianColour = matchLine[++n];
        string frenchColour = matchLine[++n];
        string spanishColour = matchLine[++n];
        string germanColour = matchLine[++n];
        string russianColour = matchLine[++n];
        string chineeseColour = matchLine[++n];
        string portugueseColour = matchLine[++n];
        string sIntensity = matchLine[++n];
        string sDuration = matchLine[++n];
        string sBreaksUp = matchLine[++n];
        string sExtraTime = matchLine[++n];

        string ColourEnglishRoot = null;
        if (!string.IsNullOrEmpty(englishColour)) {
          ColourEnglishRoot = englishColour;
        }
        string ColourItalianRoot = null;
        if (!string.IsNullOrEmpty(italianColour)) {
          ColourItalianRoot = italianColour;
        }
        string ColourFrenchRoot = null;
        if (!string.IsNullOrEmpty(frenchColour)) {
          ColourFrenchRoot = frenchColour;
        }
        string ColourSpanishRoot = null;
        if (!string.IsNullOrEmpty(spanishColour)) {
          ColourSpanishRoot = spanishColour;
        }
        string ColourGermanRoot = null;
        if (!string.IsNullOrEmpty(germanColour)) {
          ColourGermanRoot = germanColour;
        }
        string ColourRussianRoot = null;
        if (!string.IsNullOrEmpty(russianColour)) {
          ColourRussianRoot = russianColour;
        }
        string ColourChineeseRoot = null;
        if (!string.IsNullOrEmpty(chineeseColour)) {
          ColourChineeseRoot = chineeseColour;
        }
        string ColourPortugueseRoot = null;
        if (!string.IsNullOrEmpty(portugueseColour)) {
          ColourPortugueseRoot = portugueseColour;
        }

        // Missing cells fall back to an intensity of 1, a duration of 1.5, no break-up and no
        // extra time. A duration or extra time that fails to parse is logged and keeps its
        // default.
        int intensity = 1;
        if (!string.IsNullOrEmpty(sIntensity)) {
          intensity = int.Parse(sIntensity);
        }

        float duration = 1.5f;
        if (!sDuration.IsNullOrWhitespace()) {
          try {
            duration = float.Parse(sDuration, System.Globalization.CultureInfo.InvariantCulture);
          } catch (Exception e) {
            Delogger.Log("matchEventTpe Duration " + sDuration, e);
          }
        }

        bool breaksUp = false;
        if (!string.IsNullOrEmpty(sBreaksUp)) {
          // After trimming, any case of YES counts as true; anything else is false.
          breaksUp = "YES" == sBreaksUp.Trim().ToUpper();
        }

        int extraTime = 0;
        if (!string.IsNullOrEmpty(sExtraTime)) {
          try {
            extraTime = int.Parse(sExtraTime);
          } catch (Exception e) {
            Delogger.Log("matchEventTpe ExtraTime " + sExtraTime, e);
          }
        }

        // A row whose name already exists only adds a description, so its numeric cells are
        // ignored and the first row's values stay. Calling this twice with the same CSV adds the
        // descriptions again.
        matchEventType = Get(eventType, true);
        if (matchEventType == null) {
          matchEventType = new MatchEventType();
          matchEventType.Name = eventType;
          matchEventType.Intensity = (TT.FinNum) intensity;
          matchEventType.DurationInMinutes = duration;
          matchEventType.BreaksUpAction = breaksUp;
          matchEventType.ExtraTime = extraTime;

          matchEventType.Descriptions = new List<MatchEventDescription>();
        }

        MatchEventDescription description = new MatchEventDescription();
        matchEventType.Descriptions.Add(description);

        description.AddDescription("EN", englishRoot, ColourEnglishRoot);
        description.AddDescription("IT", italianRoot, ColourItalianRoot);
        description.AddDescription("FR", frenchRoot, ColourFrenchRoot);
        description.AddDescription("ES", spanishRoot, ColourSpanishRoot);
        description.AddDescription("DE", germanRoot, ColourGermanRoot);
        description.AddDescription("RU", russianRoot, ColourRussianRoot);
        description.AddDescription("CH", chineeseRoot, ColourChineeseRoot);
        description.AddDescription("PT", portugueseRoot, ColourPortugueseRoot);
      }
    }

    public static MatchEventType Get(MatchEventCategory cat) {
      return Get(cat.ToString());
    }

    /// <summary>
    /// Linear search that returns the first type with a matching name. If none is found, it returns
    /// null when noException is set and throws otherwise.
    /// </summary>
    public static MatchEventType Get(string name, bool noException = false) {
      foreach (MatchEventType matchEventType in MatchEvents) {
        if (matchEventType.Name == name) {
          return matchEventType;
        }
      }

      if (noException) {
        return null;
      }

      throw new Exception("MatchEventType Get: No such event " + name);
    }
  }
}
