using System.Collections.Generic;

namespace FootballDrama {

    public class ATeamsAction {
        public bool ActiveOpening = false;
        public bool SomethingSpecialHappening = false; //just an indication for the UI transition
        /// <summary>
        /// Starts empty rather than null, so events can be added straight away.
        /// </summary>
        public List<MatchEvent> MatchEvents = new List<MatchEvent>();
    }
}
