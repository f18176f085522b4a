/*
 * Builds parallel, sorted lookup tables between mood types and their symbols from
 * MoodSymbolsData.TypeToSymbol once, in a static constructor, and offers lookups in both
 * directions. Also holds a serializable list of actor copies. MoodTypes[i], Symbols[i] and
 * EDITOR_MoodsPopup[i] all describe the same mood.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Outspoken.Core
{
    /// <summary>
    /// Handles <see cref="MoodType"/> references and utility
    /// </summary>
    static class MoodManager
    {
        static MoodManager()
        {
            MoodTypes = new MoodType[MoodSymbolsData.TypeToSymbol.Count];
            int i = 0;
            foreach (MoodType t in MoodSymbolsData.TypeToSymbol.Keys) {
                MoodTypes[i] = t;
                i++;
            }
            
            // Unset sorts first and every other mood sorts by name, ignoring case, so index 0 is
            // Unset whenever Unset is a key.
            Array.Sort(MoodTypes, (a, b) =>
                a == MoodType.Unset ? -1 :
                b == MoodType.Unset ? 1 : string.Compare(a.ToString(), b.ToString(), StringComparison.InvariantCultureIgnoreCase)
            );
            
            Symbols = new string[MoodTypes.Length];
            EDITOR_MoodsPopup = new string[MoodTypes.Length];
            for (int j = 0; j < MoodTypes.Length; ++j) {
                Symbols[j] = MoodSymbolsData.TypeToSymbol[MoodTypes[j]];
                EDITOR_MoodsPopup[j] = MoodTypes[j].ToString();
                // Each popup label is the mood name; every entry after index 0 also gets two
                // spaces and its symbol.
                if (j > 0) EDITOR_MoodsPopup[j] += string.Format("  {0}", MoodSymbolsData.TypeToSymbol[MoodTypes[j]]);
            }
        }
        
        internal static readonly MoodType[] MoodTypes;
        internal static readonly string[] Symbols;
        internal static readonly string[] EDITOR_MoodsPopup;

        /// <summary>
        /// Returns the <see cref="MoodType"/> symbol for the given mood,
        /// or NULL if it isn't part of the symbols dictionary
        /// </summary>
        public static string GetSymbol(MoodType type)
        {
            if (MoodSymbolsData.TypeToSymbol.ContainsKey(type)) {
                return MoodSymbolsData.TypeToSymbol[type];
            } else {
                Logging.Outlogger.IntLogWarning("MoodType.GetSymbol", $"MoodType \"{type}\" isn't part of the TypeToSymbol dictionary. Returning NULL");
            }
            return null;
        }

        /// <summary>
        /// Returns the <see cref="MoodType"/> reference from the given symbol.
        /// Returns <see cref="MoodType.Unset"/> if the symbol wasn't found,
        /// with a warning.
        /// <para>NOTE: symbol is case-sensitive</para>
        /// </summary>
        public static MoodType GetType(string symbol)
        {
            // Linear, case-sensitive search through Symbols; the first matching index wins.
            int i = Array.IndexOf(Symbols, symbol);
            if (i > -1) return MoodTypes[i];

            Logging.Outlogger.IntLogWarning("MoodType.GetType", $"Symbol \"{symbol}\" couldn't be found in the TypeToSymbol dictionary. Returning Unset");
            return MoodType.Unset;
        }
    }

    [Serializable]
    public class OutspokenActorsTemp
    {
        public List<Actor> actors = new List<Actor>();

        /// <summary>
        /// Returns a new list holding a clone of each actor in input order, with portrait set to
        /// null on each clone.
        /// </summary>
        public static OutspokenActorsTemp Instantiate(List<Actor> actors)
        {
            List<Actor> copy = new List<Actor>();
            foreach (Actor a in actors) {
                Actor aCopy = a.Clone();
                aCopy.portrait = null;
                copy.Add(aCopy);
            }
            return new OutspokenActorsTemp {
                actors = copy
            };
        }
    }
}
