using System.Collections.Generic;
using DG.Debugging;
using OL;

namespace FootballDrama {
    public class MatchEventDescription {
        /*
         * A match event description contains a reference to a general description
         * in each language used (the MAIN description) and possibly a reference to
         * some colour to add (the COLOUR DESCRIPTION, which is optional).
         */
        private Dictionary<string, string> mainDescriptions = new Dictionary<string, string>();
        private Dictionary<string, string> colourDescriptions = new Dictionary<string, string>();
        
        /// <summary>
        /// A blank main description drops the colour one too, so a colour entry never exists
        /// without a main entry for the same language.
        /// </summary>
        public void AddDescription(string language, string main, string colour) {
            // add keys to the dictionaries
            if (!TT.IsNullOrWhitespace(main)) {
                mainDescriptions[language] = main;
                if (!TT.IsNullOrWhitespace(colour)) {
                    colourDescriptions[language] = colour;
                }
            }
        }

        /// <summary>
        /// Falls back to the "EN" entry. If that is also missing, the indexer throws
        /// KeyNotFoundException, here on the log line before the return.
        /// </summary>
        public string MainDescription() {
            if (mainDescriptions.ContainsKey(I18n.CurrentLanguage)) {
                return mainDescriptions[I18n.CurrentLanguage];
            }
            Delogger.Log("MainDescription", "Missing " + mainDescriptions["EN"] + " in " + I18n.CurrentLanguage);
            return mainDescriptions["EN"];
        }
        
        public string ColourDescription() {
            if (colourDescriptions.ContainsKey(I18n.CurrentLanguage)) {
                return colourDescriptions[I18n.CurrentLanguage];
            }
            if (colourDescriptions.ContainsKey("EN")) {
                Delogger.Log("ColourDescription", "Missing " + colourDescriptions["EN"] + " in " + I18n.CurrentLanguage);
                return colourDescriptions["EN"];
            }
            // Unlike the main description, a missing colour description is allowed, and callers
            // get null.
            return null;
        }
    }
}
