/*
 * Reads translated dialogue text from PO or tab-separated CSV locale files and writes it either
 * straight into a Dialogue's node texts or into a new EditorLocalizedDialogueData for the editor.
 * The public entry points switch on LocalizationFormat and hand the whole file string to the
 * nested PO or CSV parser. An unknown format logs an error and either does nothing or returns
 * null. Both parsers find nodes by guid through Dialogue.GetNodeByGuid and skip unknown nodes and
 * nodes marked NodeLocMode.Ignored. They map the n-th translation found for a node onto that
 * node's n-th text slot. File names and extensions for locale files are built here too.
 */
using System;
using System.IO;
using DG.DeExtensions;
using DG.Outspoken.Core.Logging;
using UnityEngine;

namespace DG.Outspoken.Core
{
    /// <summary>
    /// Converts localization data to locale text format, and vice versa.
    /// </summary>
    public static class LocalizationManager
    {
        #region PO

        /// <summary>
        /// Line ending for PO text; the PO parsers read with StringReader.ReadLine, which also
        /// accepts bare \n or \r endings.
        /// </summary>
        public const string PONewline = "\r\n";

        #endregion

        #region CSV

        /// <summary>
        /// Cells are split on tab only, so commas stay inside a cell's text.
        /// </summary>
        public const char CSVDelimiter = '\t';
        /// <summary>
        /// Rows are split on \r\n only, so a file that uses bare \n ends up as a single row for the
        /// CSV parsers.
        /// </summary>
        public const string CSVNewline = "\r\n";

        /// <summary>
        /// Array forms of the delimiter and newline, as the String.Split overloads used below
        /// require.
        /// </summary>
        public static readonly char[] CSVSplitDelimiter = { CSVDelimiter };
        public static readonly string[] CSVSplitNewline = { CSVNewline };

        /// <summary>
        /// The header row is recognized only when its first cell equals this exactly and it is the
        /// file's first row.
        /// </summary>
        public const string CSVHeader_Id = "NODE ID";
        /// <summary>
        /// Prefix of the first translation column's header, trailing space included; the parsers
        /// skip every column before it. Example: headers NODE ID, SOURCE, ACTOR, TEXT EN give a
        /// start index of 3.
        /// </summary>
        public const string CSVHeader_Text = "TEXT ";

        #endregion

        /// <summary>
        /// Gets the locale_filename to use for the given dialogue,
        /// according to the format used by the localization system
        /// </summary>
        public static string GetLocaleDialogueFilename(LocalizationFormat localeFormat, Dialogue dialogue, bool isDefaultLanguage = false)
        {
            // Produces title, " - ", guid, dot and extension; e.g. title Intro, guid g1, PO format
            // and default language give Intro - g1.pot. An unknown format yields a null extension,
            // which string.Format renders as empty, so the name ends with a bare dot.
            return string.Format("{0} - {1}.{2}", dialogue.title, dialogue.guid, GetLocaleFileExtension(localeFormat, isDefaultLanguage));
        }

        /// <summary>
        /// Returns the extension to use for localization files of the type defined by <paramref name="localeFormat"/>
        /// </summary>
        public static string GetLocaleFileExtension(LocalizationFormat localeFormat, bool isDefaultLanguage = false)
        {
            // PO uses .pot for the default language and .po for the others; CSV uses .csv for
            // every language.
            switch (localeFormat) {
            case LocalizationFormat.PO:
                return isDefaultLanguage ? "pot" : "po";
            case LocalizationFormat.CSV:
                return "csv";
            default:
                Outlogger.IntLogError("LocalizationManager.GetLocaleFileExtension", $"Locale format not found ({localeFormat})");
                return null;
            }
        }

        /// <summary>
        /// Writes translations straight into the dialogue's node texts, overwriting them in place;
        /// nothing is returned, and an unknown format only logs.
        /// </summary>
        public static void ParseLocaleFileStringIntoDialogue(LocalizationFormat localeFormat, Dialogue dialogue, string fileString)
        {
            switch (localeFormat) {
            case LocalizationFormat.PO:
                PO.ParseLocaleIntoDialogue(dialogue, fileString);
                break;
            case LocalizationFormat.CSV:
                CSV.ParseLocaleIntoDialogue(dialogue, fileString);
                break;
            default:
                Outlogger.IntLogError("LocalizationManager.ParseLocaleFileStringIntoDialogue", $"Locale format not found ({localeFormat})");
                break;
            }
        }

        /// <summary>
        /// Parse a localized dialogue file string, returning an <see cref="EditorLocalizedDialogueData"/>.
        /// Editor only.
        /// </summary>
        public static EditorLocalizedDialogueData EDITOR_ParseLocaleFileStringIntoLocalizedDialogueData(LocalizationFormat localeFormat, Dialogue dialogue, string fileString, string language,
                                                                                                        bool ignoreTextIfSameAsDefaultLanguage)
        {
            // Each call builds a fresh EditorLocalizedDialogueData for the language;
            // ignoreTextIfSameAsDefaultLanguage is passed on to the CSV parser only and has no
            // effect on PO input.
            switch (localeFormat) {
            case LocalizationFormat.PO:
                return PO.EDITOR_ParseLocaleIntoLocalizedDialogueData(dialogue, fileString, new EditorLocalizedDialogueData(language));
            case LocalizationFormat.CSV:
                return CSV.EDITOR_ParseLocaleIntoLocalizedDialogueData(
                    dialogue, fileString, new EditorLocalizedDialogueData(language), ignoreTextIfSameAsDefaultLanguage
                );
            default:
                Outlogger.IntLogError("LocalizationManager.EDITOR_ParseLocaleFileStringIntoDialogue", $"Locale format not found ({localeFormat})");
                return null;
            }
        }

        #region PO Internal Methods

        /// <summary>
        /// Line-based PO reader: a #: reference line selects a node by guid, and each following
        /// msgstr, together with its quoted continuation lines, fills that node's next text slot.
        /// </summary>
        static class PO
        {
            // ===================================================================================
            // PARSING -------------------------------------------------------------------------

            public static void ParseLocaleIntoDialogue(Dialogue dialogue, string localeStr)
            {
                // node is the node being filled, nodeTextIndex counts the msgstr entries seen for
                // it (starting at -1 so the first one becomes 0), and readingText tells whether a
                // bare quoted line continues the last msgstr.
                StringReader srdr = new StringReader(localeStr);

                DialogueNode node = null;
                int nodeTextIndex = -1;
                bool readingText = false;
                string line;
                while ((line = srdr.ReadLine()) != null) {
                    if (line.StartsWith("#:")) {
                        // The guid is taken from the fourth character on, after the #: prefix and
                        // its space; the previous node's texts are trimmed before switching.
                        string nodeGuid = line.Substring(3);
                        if (node != null) {
                            ParseLocaleIntoDialogueData_CloseLastNode(node);
                        }
                        // When no node matches, node is null and the lines that follow are ignored
                        // until the next reference line.
                        node = dialogue.GetNodeByGuid(nodeGuid);
                        nodeTextIndex = -1;
                        readingText = false;
                    } else if (node != null && node.locMode != NodeLocMode.Ignored) {
                        // Offset 8 is the length of msgstr plus space and opening quote, and the
                        // text runs up to the last quote. Example: msgstr "Hello" has its last
                        // quote at index 13, so Substring(8, 5) gives Hello. msgstr entries beyond
                        // the node's text count are dropped.
                        if (line.StartsWith("msgstr \"")) {
                            nodeTextIndex++;
                            if (node.texts.Count - 1 >= nodeTextIndex) {
                                readingText = true;
                                node.texts[nodeTextIndex] = FormatPOStringFromFile(
                                    line.Substring(8, line.LastIndexOf('"') - 8)
                                );
                            }
                        } else if (readingText && line.StartsWith("\"")) {
                            // A quoted line right after a msgstr or another continuation line is
                            // appended to the same slot, again without its outer quotes.
                            node.texts[nodeTextIndex] += FormatPOStringFromFile(
                                line.Substring(1, line.LastIndexOf('"') - 1)
                            );
                        } else {
                            // Any other line, such as msgid, a comment or a blank line, ends the
                            // current msgstr, so later quoted lines (for example msgid
                            // continuations) are not appended to it.
                            readingText = false;
                        }
                    }
                }
                // The last node has no following #: line to close it, so its texts are trimmed
                // here.
                if (node != null && node.locMode != NodeLocMode.Ignored) {
                    ParseLocaleIntoDialogueData_CloseLastNode(node);
                }
                srdr.Close();
            }

            static void ParseLocaleIntoDialogueData_CloseLastNode(DialogueNode node)
            {
                // Trims every text of the node, so whitespace at either end of the joined PO lines
                // is dropped.
                for (int i = 0; i < node.texts.Count; ++i) {
                    node.texts[i] = node.texts[i].Trim();
                }
            }

            /// <summary>
            /// Runs the same scan as ParseLocaleIntoDialogue but only reads the dialogue.
            /// Translations go into a new EditorLocalizedNodeData for each referenced node, which
            /// is added to lData when its block closes.
            /// </summary>
            public static EditorLocalizedDialogueData EDITOR_ParseLocaleIntoLocalizedDialogueData(Dialogue dialogue, string localeStr, EditorLocalizedDialogueData lData)
            {
                StringReader srdr = new StringReader(localeStr);

                DialogueNode referenceNode = null;
                EditorLocalizedNodeData nData = null;
                int nodeTextIndex = -1;
                bool readingText = false;
                string line;
                while ((line = srdr.ReadLine()) != null) {
                    if (line.StartsWith("#:")) {
                        if (nData != null) {
                            // The previous node's data is closed before the new reference is
                            // looked up, so an unknown or ignored guid leaves nData null and its
                            // lines are skipped.
                            EDITOR_ParseLocaleIntoLocalizedDialogueData_CloseLastNodeData(lData, nData, referenceNode);
                            nData = null;
                        }
                        string nodeGuid = line.Substring(3);
                        referenceNode = dialogue.GetNodeByGuid(nodeGuid);
                        if (referenceNode != null && referenceNode.locMode != NodeLocMode.Ignored) {
                            nData = new EditorLocalizedNodeData(nodeGuid);
                            nodeTextIndex = -1;
                            readingText = false;
                        }
                    } else if (nData != null) {
                        if (line.StartsWith("msgstr \"")) {
                            nodeTextIndex++;
                            // While the index is within range, each msgstr appends one entry, so
                            // nodeTextIndex matches the entry just added and the continuation
                            // branch below extends it.
                            if (referenceNode.texts.Count - 1 >= nodeTextIndex) {
                                readingText = true;
                                nData.texts.Add(
                                    FormatPOStringFromFile(line.Substring(8, line.LastIndexOf('"') - 8))
                                );
                            }
                        } else if (readingText && line.StartsWith("\"")) {
                            nData.texts[nodeTextIndex] += FormatPOStringFromFile(
                                line.Substring(1, line.LastIndexOf('"') - 1)
                            );
                        } else {
                            readingText = false;
                        }
                    }
                }
                if (nData != null) {
                    EDITOR_ParseLocaleIntoLocalizedDialogueData_CloseLastNodeData(lData, nData, referenceNode);
                }
                srdr.Close();

                return lData;
            }

            static void EDITOR_ParseLocaleIntoLocalizedDialogueData_CloseLastNodeData(EditorLocalizedDialogueData lData, EditorLocalizedNodeData nData, DialogueNode node)
            {
                for (int i = 0; i < nData.texts.Count; ++i) {
                    nData.texts[i] = nData.texts[i].Trim();
                }
                // Pads with empty strings up to the node's text count; e.g. a node with 3 texts
                // and a single msgstr ends as [text, "", ""].
                while (nData.texts.Count < node.texts.Count) {
                    nData.texts.Add(string.Empty);
                }
                lData.localizedNodeDatas.Add(nData);
            }

            /// <summary>
            /// Undoes PO escapes in this order: doubled backslash, escaped quote, then backslash-n
            /// to a line break. Example: say \"hi\"\n becomes say "hi" followed by a newline.
            /// </summary>
            static string FormatPOStringFromFile(string s)
            {
                s = s.Replace("\\\\", "\\");
                s = s.Replace("\\\"", "\"");
                s = s.Replace("\\n", "\n");
                return s;
            }
        }

        #endregion

        #region CSV Internal Methods

        /// <summary>
        /// Tab-separated reader: column 0 holds the node guid, and the cells from the start index
        /// on map to the node's text slots in order.
        /// </summary>
        static class CSV
        {
            // ===================================================================================
            // PARSING -------------------------------------------------------------------------

            public static void ParseLocaleIntoDialogue(Dialogue dialogue, string localeStr)
            {
                // Empty rows are removed before indexing, so the header test at i == 0 sees the
                // first non-empty row. With no header row, startIndex stays 1 and column 1 maps to
                // text slot 0.
                string[] lines = localeStr.Split(CSVSplitNewline, StringSplitOptions.RemoveEmptyEntries);
                int startIndex = 1; // Skip source text
                for (int i = 0; i < lines.Length; ++i) {
                    string[] ss = lines[i].Split(CSVSplitDelimiter);
                    int columns = ss.Length;
                    if (columns < 2) continue; // Empty line
                    if (columns > 1 && ss[0].IsNullOrEmpty(true)) continue; // Skip lines without guid
                    if (i == 0 && ss[0] == CSVHeader_Id) {
                        // Parse headers line to eventually skip extra columns
                        for (int j = startIndex; j < columns; ++j) {
                            if (ss[j].StartsWith(CSVHeader_Text)) break;
                            startIndex++;
                        }
                        continue;
                    }
                    string guid = ss[0].Trim();
                    DialogueNode node = dialogue.GetNodeByGuid(guid);
                    if (node == null || node.locMode == NodeLocMode.Ignored) continue;
                    // Caps the cells read at the node's text count; e.g. a row of 8 cells with
                    // startIndex 2 and a node with 3 texts reads cells 2, 3 and 4 only.
                    if (columns > node.texts.Count + startIndex) columns = node.texts.Count + startIndex;
                    for (int j = startIndex; j < columns; ++j) {
                        string s = ss[j].Trim();
                        // An empty cell keeps the node's existing text instead of blanking it.
                        if (string.IsNullOrEmpty(s)) continue;
                        node.texts[j - startIndex] = ParseCSVString(s);
                    }
                }
            }

            /// <summary>
            /// Unlike the runtime path, empty rows are kept here, so i == 0 is the file's literal
            /// first row, and empty cells become empty strings instead of being skipped.
            /// </summary>
            public static EditorLocalizedDialogueData EDITOR_ParseLocaleIntoLocalizedDialogueData(Dialogue dialogue, string localeStr, EditorLocalizedDialogueData lData, bool ignoreTextIfSameAsDefaultLanguage)
            {
                string[] lines = localeStr.Split(CSVSplitNewline, StringSplitOptions.None);
                int startIndex = 1; // Skip source text
                for (int i = 0; i < lines.Length; ++i) {
                    string[] ss = lines[i].Split(CSVSplitDelimiter, StringSplitOptions.None);
                    int columns = ss.Length;
                    if (columns == 0 || ss[0].IsNullOrEmpty(true)) continue; // Skip lines without guid
                    // Drops one trailing empty cell, such as the one left by a row that ends with
                    // a tab, so it is not read as a text column.
                    if (ss[columns - 1].IsNullOrEmpty(true)) columns--;
                    if (i == 0 && ss[0] == CSVHeader_Id) {
                        // Parse headers line to eventually skip extra columns
                        for (int j = startIndex; j < columns; ++j) {
                            if (ss[j].StartsWith(CSVHeader_Text)) break;
                            startIndex++;
                        }
                        continue;
                    }
                    string guid = ss[0].Trim();
                    DialogueNode node = dialogue.GetNodeByGuid(guid);
                    if (node == null || node.locMode == NodeLocMode.Ignored) continue;
                    int rows = node.texts.Count;
                    // Reads at most one cell per node text; e.g. rows 3 and startIndex 1 stop
                    // before cell 4 even if the row has more cells.
                    int max = Mathf.Min(columns, rows + startIndex);
                    EditorLocalizedNodeData nData = new EditorLocalizedNodeData(guid);
                    for (int j = startIndex; j < max; ++j) {
                        string s = ss[j].Trim();
                        s = ParseCSVString(s);
                        // With the flag set, a cell identical to the node's current text is stored
                        // as an empty string.
                        if (ignoreTextIfSameAsDefaultLanguage && node.texts[j - startIndex] == s) {
                            nData.texts.Add(string.Empty);
                        } else {
                            nData.texts.Add(s);
                        }
                    }
                    // Pads missing trailing cells, so every node data ends with exactly one entry
                    // per node text.
                    while (nData.texts.Count < rows) {
                        nData.texts.Add(string.Empty);
                    }
                    lData.localizedNodeDatas.Add(nData);
                }

                return lData;
            }

            static string ParseCSVString(string s)
            {
                // Strings shorter than 2 characters are returned unchanged, so an empty cell stays
                // empty.
                if (s == null || s.Length < 2) return s;
                // A cell that starts with a quote loses its first and last characters and has
                // doubled quotes collapsed; e.g. "a ""b""" becomes a "b".
                if (s[0] == '"') {
                    s = s.Substring(1, s.Length - 2);
                    s = s.Replace("\"\"", "\"");
                }
                if (s.StartsWith("\\+")) s = s.Substring(1, s.Length - 1); // A backslash before + escapes it (to prevent being treated as formulas)
                return s;
            }
        }

        #endregion
    }
}
