/*
 * Builds a log entry from a commenter flag, a minute, a control flag and text, and queues it on
 * the running match state's log queue; printed starts false.
 */
namespace FootballDrama {
    public class MatchLog {
        public bool IsMainCommenter;
        public int MinuteOfPlay;
        public bool IsCalcControl;
        public string Content;
        public bool printed = false;

        public static void AddMatchLog(bool isMainCommenter, int minuteOfPlay, bool isCalcControl, string content) {

            var ml = new MatchLog();
            ml.IsMainCommenter = isMainCommenter;
            ml.MinuteOfPlay = minuteOfPlay;
            ml.IsCalcControl = isCalcControl;
            ml.Content = content;

            TheMatch.I.RS.Logs.Enqueue(ml);
        }
    }
}
