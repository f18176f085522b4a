/*
 * Splits a node's parsed text into a mood and the remaining text. A leading mood symbol sets the
 * mood and is cut off; otherwise the node's own mood is used.
 */
using DG.Outspoken.Core;
using JetBrains.Annotations;

namespace DG.Outspoken
{
    public struct NodeContentInfo
    {
        public readonly string text;
        public readonly string parsedText;
        public readonly MoodType mood;
        [CanBeNull] public readonly string moodSymbol;
        
        public NodeContentInfo(DialogueNode node, string text, string parsedText)
        {
            // Zeroes every field first, so the early return for empty text leaves mood at its
            // default and moodSymbol null.
            this = default(NodeContentInfo);
            this.text = text;
            this.parsedText = parsedText;
            if (string.IsNullOrEmpty(parsedText)) return;
            
            bool hasMood = false;
            // Index 0 is never checked; the first symbol that the text starts with wins and is
            // removed with any whitespace after it.
            for (int i = 1; i < MoodManager.Symbols.Length; ++i) {
                string moodSymbol = MoodManager.Symbols[i];
                if (parsedText.IndexOf(moodSymbol, System.StringComparison.InvariantCulture) == 0) {
                    hasMood = true;
                    mood = MoodManager.GetType(moodSymbol);
                    this.moodSymbol = moodSymbol;
                    this.parsedText = this.parsedText.Substring(moodSymbol.Length).TrimStart();
                    break;
                }
            }
            if (!hasMood) {
                mood = MoodManager.GetType(node.mood);
                this.moodSymbol = node.mood;
            }
        }
    }
}
