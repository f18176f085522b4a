/*
 * Maps each MoodType to a fixed text symbol, with Unset mapped to an empty string, in one static
 * read-only table shared by all callers.
 */
using System.Collections.Generic;

namespace DG.Outspoken
{
    internal static class MoodSymbolsData
    {
        //          NON-MODIFIABLE

        public static readonly Dictionary<MoodType, string> TypeToSymbol = new Dictionary<MoodType, string> {
            { MoodType.Unset, "" },
            { MoodType.Happy, ":)" },
            { MoodType.Sad, ":(" },
            { MoodType.Angry, "è_é" },
            { MoodType.Wiseass, "U_U" },
            { MoodType.Surprised, ":O" }
        };
    }
}
