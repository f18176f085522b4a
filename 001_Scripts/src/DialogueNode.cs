using System;
using System.Collections.Generic;
using DG.DeExtensions;
using DG.DemiLib;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using static DG.Outspoken.Core.LocalDataStore;
using UnityEngine;
using UnityEngine.Serialization;

namespace DG.Outspoken
{
    /// <summary>
    /// One node of a dialogue graph. Other nodes link to it through its guid in their
    /// nodeConnectionsGuids.
    /// </summary>
    [Serializable]
    public class DialogueNode : IEditorGUINode
    {
        /// <summary>
        /// Values of dataStr that GetContentInfo matches to pick a text when no index is given; any
        /// other value picks texts in order.
        /// </summary>
        internal const string Switch_Loop = "1";
        internal const string Switch_Random = "2";
        internal const string Switch_OR = "3";

        /// <summary>
        /// Parsed by FindChoiceTag from a choice text's prefix: (+) AlwaysKeep, (-) AlwaysRemove,
        /// (!) Prioritized, (!+) and (!-) the prioritized variants, (0) to (9) ShowIfN.
        /// </summary>
        enum ChoiceTag
        {
            None,
            AlwaysKeep,
            AlwaysRemove,
            Prioritized,
            PrioritizedAndAlwaysKeep,
            PrioritizedAndAlwaysRemove,
            /// <summary>
            /// ShowIfN0 to ShowIfN9 must stay consecutive and in digit order, because the N value
            /// is computed as the distance from ShowIfN0.
            /// </summary>
            ShowIfN0,
            ShowIfN1,
            ShowIfN2,
            ShowIfN3,
            ShowIfN4,
            ShowIfN5,
            ShowIfN6,
            ShowIfN7,
            ShowIfN8,
            ShowIfN9
        }

        /// <summary>
        /// Scratch lists shared by all nodes. FilterAvailableChoiceList fills them and
        /// StoreParsedContents reads and clears them right after, so no other node's filtering may
        /// run in between.
        /// </summary>
        static readonly List<bool> _FilteredChoiceTextsAvailability = new List<bool>();
        static readonly List<NodeContentInfo> _FilteredChoiceContentInfo = new List<NodeContentInfo>();
        static readonly List<int> _TmpChoiceNIndex = new List<int>();
        static readonly List<int> _TmpPrioritizedChoiceIndex = new List<int>();
        static readonly List<int> _TmpChoiceNValue = new List<int>();

        #region Serialized

        public DialogueNodeType type;
        public string guid;
        public string actorGuid;
        public string dataStr;
        /// <summary>
        /// GetContentInfo divides by and indexes into its count, so it must never be empty; the
        /// constructor adds one empty text.
        /// </summary>
        public List<string> texts;
        /// <summary>
        /// A null entry means no connection. Index 0 is the one HasNext checks; Condition and
        /// MultiCondition nodes get a second slot.
        /// </summary>
        public List<string> nodeConnectionsGuids;
        public AudioClip audioClip;
        public string audioClipGuid;
        public string customId;
        [SerializeField] internal string mood;
        [SerializeField] internal DialogueNodeAccessory[] accessory;
        public float time;
        /// <summary>
        /// Keeps overlay data stored under the field name ed_overlay loadable.
        /// </summary>
        [FormerlySerializedAs("ed_overlay")] public GUINodeOverlay overlay;
        public float x, y;
        public NodeLocMode locMode;

        /// <summary>
        /// Comment for this specific node as written in the editor window.
        /// Use Dialogue.CustomId to set a custom id you can use as a reference instead
        /// </summary>
        public string comment;

        #endregion

        #region Non-Serialized

        // -------------------------------
        // Public

        /// <summary>Dialogue this node belongs to. Must be assigned manually if you use DialogueNode.SetupNode</summary>
        [NonSerialized] public Dialogue dialogue;
        /// <summary>Obsolete: Use <see cref="parsedContents"/> with txtIndex instead. <para>Set of texts currently parsed for this node</para></summary>
        [NonSerialized, Obsolete("Use parsedContents[index].parsedText instead")] public List<string> parsedTexts;
        /// <summary>Set of texts and infos currently parsed for this node</summary>
        [NonSerialized] public List<NodeContentInfo> parsedContents;

        #endregion

        #region Public EDITOR Methods

        // Public but used only by Outspoken
        // --------------------------------------------

        /// <summary>
        /// Sets the default data and position for this node, and assigns it a new GUID
        /// </summary>
        public DialogueNode() : this(0, 0, DialogueNodeType.Text) {}

        public DialogueNode( Vector2 position, DialogueNodeType type = DialogueNodeType.Text, string actorGuid = "" ) : this( position.x, position.y, type, actorGuid )
        {
        }

        public DialogueNode( float x, float y, DialogueNodeType type = DialogueNodeType.Text, string actorGuid = "" )
        {
            // One empty text and one null connection, so texts[0] and nodeConnectionsGuids[0]
            // always exist.
            texts = new List<string> {""};
            nodeConnectionsGuids = new List<string> {null};
            mood = "";
            time = 2.5f;
            locMode = NodeLocMode.Localized;
            comment = "";
            this.x = x;
            this.y = y;
            this.type = type;
            this.actorGuid = actorGuid;
            // Every constructed node gets a new GUID, including through the parameterless
            // constructor.
            guid = Guid.NewGuid().ToString();
            switch (type) {
                case DialogueNodeType.Condition:
                    nodeConnectionsGuids.Add(null);
                    break;
                case DialogueNodeType.MultiCondition:
                    nodeConnectionsGuids.Add(null);
                    break;
            }
        }

        public void StartDialogueFromHere()
        {
            dialogue.Start(guid);
        }

        public NodeContentInfo GetContent( StringParserMode parseMode = StringParserMode.IgnoreAssignments, bool increaseCount = false )
        {
            // Counting happens before the text is picked, so with increaseCount a first visit
            // reads count 1 and, in the default mode, picks text 0.
            if (!Dialogue.forceSkipNodeCount & increaseCount) count++;
            
            return GetContentInfo(-1, parseMode);
        }
        /// <returns>Content info relative to this node at the given index from the list of available texts (<code>texts</code>)</returns>
        /// <param name="txtIndex">0-based index of the wanted text inside the node's texts list (<code>node.texts</code>)
        /// Works only for Text node type, and Note if it's considered as a Text node.</param>
        /// <param name="parseMode">If <code>Assignments</code> they are evaluated and applied</param>
        /// <param name="increaseCount">Only valid for Text nodes. If TRUE, increases this node's count</param>
        public NodeContentInfo GetContent( int txtIndex, StringParserMode parseMode = StringParserMode.IgnoreAssignments, bool increaseCount = false )
        {
            if (!Dialogue.forceSkipNodeCount & increaseCount) count++;
            
            // Only the upper bound is checked: a negative index falls through to the dataStr-based
            // pick in GetContentInfo. The count is raised even when the index is out of range.
            if (txtIndex > texts.Count - 1) return default(NodeContentInfo);
            return GetContentInfo(txtIndex, parseMode);
        }

        /// <returns>Content text</returns>
        /// <param name="parseMode">If <code>Assignments</code> they are evaluated and applied</param>
        /// <param name="increaseCount">Only valid for Text nodes. If TRUE, increases this node's count</param>
        public string GetText( StringParserMode parseMode = StringParserMode.IgnoreAssignments, bool increaseCount = false )
        {
            return GetContent(parseMode, increaseCount).parsedText;
        }
        /// <returns>Content text at the given index from the list of available texts (<code>texts</code>)</returns>
        /// <param name="txtIndex">0-based index of the wanted text inside the node's texts list (<code>node.texts</code>)
        /// Works only for Text node type, and Note if it's considered as a Text node.</param>
        /// <param name="parseMode">If <code>Assignments</code> they are evaluated and applied</param>
        /// <param name="increaseCount">Only valid for Text nodes. If TRUE, increases this node's count</param>
        public string GetText( int txtIndex, StringParserMode parseMode = StringParserMode.IgnoreAssignments, bool increaseCount = false )
        {
            return GetContent(txtIndex, parseMode, increaseCount).parsedText;
        }

        #endregion
        
        #region Public Methods

        public Actor GetActor()
        {
            return Actor.ByGuid(actorGuid);
        }

        public bool HasActorOfType(ActorType actorType)
        {
            // hasActor is checked first so GetActor is never called for an empty actorGuid or for
            // node types other than Text and Choice.
            return hasActor && GetActor().Is(actorType);
        }

        public bool HasActorOfType(params ActorType[] actorType)
        {
            if (!hasActor) return false;
            Actor a = GetActor();
            // With no types passed the result is false.
            for (int i = 0; i < actorType.Length; ++i) {
                if (a.Is(actorType[i])) return true;
            }
            return false;
        }

        public DialogueNodeAccessory.Attribute GetAttributeByType(AttributeType attributeType)
        {
            if (!hasAttributes) return null;
            for (int i = 0; i < attributes.Count; ++i) {
                if (attributes[i].type == attributeType) return attributes[i];
            }
            return null;
        }

        public DialogueNodeAccessory.Trigger GetTriggerByType(TriggerType triggerType, DialogueNodeAccessory.EventType? eventType = null)
        {
            if (!hasTriggers) return null;
            // A null eventType matches triggers of any event type; the first matching trigger in
            // list order is returned.
            bool checkEventType = eventType != null;
            DialogueNodeAccessory.EventType eType =
                eventType == null ? DialogueNodeAccessory.EventType.None : (DialogueNodeAccessory.EventType)eventType;
            for (int i = 0; i < triggers.Count; ++i) {
                if (triggers[i].type != triggerType) continue;
                if (checkEventType && eType != triggers[i].eventType) continue;
                return triggers[i];
            }
            return null;
        }

        /// <summary>
        /// True if there's a node connected to this
        /// </summary>
        /// <param name="lookForContentNodesOnly">If TRUE also the next nodes get checked in order to see if there's a text node in them</param>
        public bool HasNext(bool lookForContentNodesOnly = true)
        {
            if (lookForContentNodesOnly) return dialogue.HasNextContentNode(this);
            // Only the first connection slot is checked, so a Condition's second output is not
            // considered.
            return !nodeConnectionsGuids[0].IsNullOrEmpty(true);
        }

        /// <returns>
        /// True if this node has at least a parent
        /// </returns>
        public bool HasParent()
        {
            for (int i = 0; i < dialogue.nodes.Count; i++) {
                DialogueNode n = dialogue.nodes[i];
                // The node's own connections are skipped, so a link to itself does not count as a
                // parent.
                if (n.guid == guid) continue;
                for (int j = 0; j < n.nodeConnectionsGuids.Count; ++j) {
                    if (n.nodeConnectionsGuids[j] == guid) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the next content node (skipping non-content nodes like Variable/Condition nodes) or NULL
        /// </summary>
        public DialogueNode GetNextContentNode()
        {
            return dialogue.GetNextContentNode(this);
        }

        /// <summary>
        /// Returns the JumpToDialogue data for this DialogueNode (if it's of JumpToDialogue type, orn null if not)
        /// </summary>
        public JumpToDialogueData GetJumpToDialogueData()
        {
            return dialogue.GetJumpToDialogueData(this);
        }

        /// <summary>
        /// Works only for Choice node type, and Note if it's considered as a Choice node
        /// </summary>
        public bool HasChoiceAlreadyBeenSelected(int textIndex)
        {
            if (type != DialogueNodeType.Choice) return false;
            if (dialogue == null) {
                Outlogger.IntLogWarning("DialogueNode.ChoiceHasAlreadyBeenSelected", "Can't evaluate selection state for Choices of dialogues that have never been loaded. Returning FALSE");
                return false;
            }
            // Selection state is keyed by dialogue guid, node guid and text index.
            return NodeLocalData.GetSelectedState(dialogue.guid, guid, textIndex);
        }

        /// <summary>
        /// Returns the GUID of the dialogue in case this is the node of a JumpToDialogue node, or NULL if this is not of that type of node
        /// </summary>
        [Obsolete("Use GetJumpToDialogueData instead, which returns also the correct node GUID")]
        public string GetJumpToDialogueGuid() { return dialogue.GetJumpToDialogueGuid(this); }

        #endregion
        
        #region Internal Methods

        internal void EnterTextNode(CurrentNodeData currNodeData, RunMode mode)
        {
            // In RunAsSetup mode a node with the RedBars overlay is neither parsed nor entered, so
            // its Enter triggers do not fire.
            if (mode == RunMode.RunAsSetup && overlay == GUINodeOverlay.RedBars) return;
            // Contents are parsed before Enter dispatches triggers, so trigger listeners can
            // already read parsedContents.
            StoreParsedContents(currNodeData);
            Enter();
        }

        internal void Enter(bool ignoreTriggers = false)
        {
            if (!ignoreTriggers) EvaluateAccessoryTriggers(DialogueNodeAccessory.EventType.Enter);
        }

        internal void Exit(bool ignoreTriggers = false)
        {
            if (!ignoreTriggers) EvaluateAccessoryTriggers(DialogueNodeAccessory.EventType.Exit);
            // Clearing the cache makes the next GetContentInfo call parse again instead of
            // returning this visit's contents.
            if (parsedContents != null) parsedContents.Clear();
            if (parsedTexts != null) parsedTexts.Clear();
        }

        internal void StoreParsedContents( CurrentNodeData currNodeData, bool isSwitchLanguageReload = false )
        {
            // Cleared before filtering so the GetContentInfo calls inside
            // FilterAvailableChoiceList parse fresh text instead of returning cached entries.
            if (parsedContents == null) parsedContents = new List<NodeContentInfo>();
            else parsedContents.Clear();
            if (parsedTexts == null) parsedTexts = new List<string>();
            else parsedTexts.Clear();

            if (type == DialogueNodeType.Choice) {
                FilterAvailableChoiceList(currNodeData, isSwitchLanguageReload);
                
                // One entry per text, with default content and an empty string for unavailable
                // choices, so parsedContents indexes match texts indexes.
                for (int i = 0; i < texts.Count; ++i) {
                    if (!isSwitchLanguageReload) currNodeData.currTxtIndex = i;
                    if (_FilteredChoiceTextsAvailability[i]) {
                        NodeContentInfo parsedContent = _FilteredChoiceContentInfo[i];
                        parsedContents.Add(parsedContent);
                        parsedTexts.Add(parsedContent.parsedText);
                    } else {
                        parsedContents.Add(default(NodeContentInfo));
                        parsedTexts.Add("");
                    }
                }

                _FilteredChoiceTextsAvailability.Clear();
                _FilteredChoiceContentInfo.Clear();
            } else {
                // A language switch re-parses with IgnoreAssignments, so assignments applied when
                // the node was entered are not applied a second time.
                NodeContentInfo parsedContent = GetContentInfo(-1, isSwitchLanguageReload ? StringParserMode.IgnoreAssignments : StringParserMode.Default);
                parsedContents.Add(parsedContent);
                parsedTexts.Add(parsedContent.parsedText);
            }
        }

        void EvaluateAccessoryTriggers(DialogueNodeAccessory.EventType eventType)
        {
            // Triggers come only from accessory[0]; they are dispatched in list order, filtered by
            // event type.
            if (!hasAccessory) return;
            List<DialogueNodeAccessory.Trigger> triggersList = triggers;
            if (triggersList == null) return;
            for (int i = 0; i < triggersList.Count; ++i) {
                if (triggersList[i].eventType != eventType) continue;
                OutspokenNotifier.DispatchOnTrigger(triggersList[i].type, triggersList[i].text);
            }
        }

        /// <returns>Gets the requested content according to the given txtIndex.
        /// If txtIndex is less than 0 (for example: -1) returns content based on node's "dataStr" value:
        /// if it's 0 it returns a free random text, if it's 1 it returns the text pointed at by the internal cycle index (0 if it exceeds the available texts), if it's larger than zero it returns the content at the index that follows that number.</returns>
        NodeContentInfo GetContentInfo(int txtIndex, StringParserMode parseMode, bool isChoice = false)
        {
            // The global flag overrides any parse mode passed in.
            if (Dialogue.forceIgnoreAssignments) {
                if (parseMode == StringParserMode.IgnoreConditions) Outlogger.IntLogWarning("DialogueNode.GetParsedText", "DEVELOPER NOTE: Ignoring assignments because of forceIgnoreAssignments but parseMode was IgnoreConditions: check to see why");
                parseMode = StringParserMode.IgnoreAssignments;
            }

            if (txtIndex >= 0) {
                // An index below parsedContents.Count returns the cached content from the current
                // visit instead of parsing again.
                if (parsedContents != null && txtIndex < parsedContents.Count) {
                    // Return previously evaluated and parsed text
                    return parsedContents[txtIndex];
                } else {
                    // Choice texts lose their tag prefix before parsing; NodeContentInfo still
                    // receives the raw text, tag included.
                    string resultStr = isChoice
                        ? dialogue.ParseText(this, RemoveChoiceTag(texts[txtIndex].TrimStart()), parseMode)
                        : dialogue.ParseText(this, texts[txtIndex], parseMode);
                    return new NodeContentInfo(this, texts[txtIndex], resultStr);
                }
            }

            int c = count;
            // A never-visited node (count 0) is treated as a first visit.
            int visits = c > 0 ? c : 1;
            switch (dataStr) {
                case Switch_Random:
                    int totalTexts = texts.Count;
                    bool smartRandom;
                    switch (OutspokenData.I.randomBehaviour) {
                        case RandomBehaviour.Smart:
                            smartRandom = true;
                            break;
                        case RandomBehaviour.Clever:
                            // Clever uses the smart index only with more than two texts; with one
                            // or two, the plain random pick applies.
                            smartRandom = totalTexts > 2;
                            break;
                        default:
                            smartRandom = false;
                            break;
                    }
                    txtIndex = smartRandom ? NodeLocalData.GetSetSmartRandomTextIndex(dialogue.guid, guid, totalTexts, parseMode != StringParserMode.IgnoreAssignments) : OutspokenUtils.Random.Range(0, totalTexts);
                    break;
                case Switch_Loop:
                    // Cycles: with 3 texts, visits 1, 2, 3, 4 pick 0, 1, 2, 0.
                    txtIndex = (visits - 1) % texts.Count;
                    break;
                default:
                    // Advances once per visit, then stays on the last text: with 3 texts, visit 5
                    // picks 2.
                    txtIndex = Mathf.Min(visits - 1, texts.Count - 1);
                    break;
            }

            if (parsedContents != null && txtIndex < parsedContents.Count) {
                // Return previously evaluated and parsed text
                return parsedContents[txtIndex];
            } else {
                return new NodeContentInfo(this, texts[txtIndex], dialogue.ParseText(this, texts[txtIndex], parseMode));
            }
        }

        /// <returns>NodeContentInfos of available texts that are matching the current choice criteria (taking the texts like (0) and (!) switches into account too)</returns>
        void FilterAvailableChoiceList( CurrentNodeData currNodeData, bool isSwitchLanguageReload = false )
        {
            // Decides which choice texts are shown. Empty parsed text is never shown. Untagged and
            // (!) texts hide once selected unless choiceMode is Persistent; (+) ignores selection;
            // (-) hides once selected in any mode. (N) texts start hidden and are decided after
            // the cap. On a language reload currNodeData keeps its contents.
            if (!isSwitchLanguageReload) currNodeData.Clear();
            _FilteredChoiceTextsAvailability.Clear();
            _FilteredChoiceContentInfo.Clear();
            _TmpChoiceNIndex.Clear();
            _TmpChoiceNValue.Clear();
            _TmpPrioritizedChoiceIndex.Clear();
            int availableTexts = 0;
            for (int i = 0; i < texts.Count; ++i) {
                if (!isSwitchLanguageReload) currNodeData.currTxtIndex = i;
                string preParsedTxt = texts[i].TrimStart();
                ChoiceTag choiceTag = FindChoiceTag(preParsedTxt);
                // Parsed with IgnoreAssignments so filtering never applies assignments; isChoice
                // strips the tag first.
                NodeContentInfo parsedContent = GetContentInfo(i, StringParserMode.IgnoreAssignments, true);
                _FilteredChoiceContentInfo.Add(parsedContent);
                bool hasParsedText = !parsedContent.parsedText.IsNullOrEmpty(true);
                switch (choiceTag) {
                    case ChoiceTag.None:
                    case ChoiceTag.Prioritized:
                        if (hasParsedText && (!HasChoiceAlreadyBeenSelected(i) || OutspokenData.I.choiceMode == ChoiceMode.Persistent)) {
                            availableTexts++;
                            _FilteredChoiceTextsAvailability.Add(true);
                            if (choiceTag == ChoiceTag.Prioritized) _TmpPrioritizedChoiceIndex.Add(i);
                        } else {
                            _FilteredChoiceTextsAvailability.Add(false);
                        }
                        break;
                    case ChoiceTag.AlwaysKeep:
                    case ChoiceTag.PrioritizedAndAlwaysKeep:
                        if (hasParsedText) {
                            availableTexts++;
                            _FilteredChoiceTextsAvailability.Add(true);
                            if (choiceTag == ChoiceTag.PrioritizedAndAlwaysKeep) _TmpPrioritizedChoiceIndex.Add(i);
                        } else {
                            _FilteredChoiceTextsAvailability.Add(false);
                        }
                        break;
                    case ChoiceTag.AlwaysRemove:
                    case ChoiceTag.PrioritizedAndAlwaysRemove:
                        if (hasParsedText && !HasChoiceAlreadyBeenSelected(i)) {
                            availableTexts++;
                            _FilteredChoiceTextsAvailability.Add(true);
                            if (choiceTag == ChoiceTag.PrioritizedAndAlwaysRemove) _TmpPrioritizedChoiceIndex.Add(i);
                        } else {
                            _FilteredChoiceTextsAvailability.Add(false);
                        }
                        break;
                    default:
                        if (hasParsedText) {
                            _TmpChoiceNIndex.Add(i);
                            // Stores the digit: (3) gives ShowIfN3 - ShowIfN0 = 3.
                            _TmpChoiceNValue.Add((int)choiceTag - (int)ChoiceTag.ShowIfN0);
                        }
                        _FilteredChoiceTextsAvailability.Add(false);
                        break;
                }
            }

            // When a cap is set, excess choices are hidden from the end backwards, non-prioritized
            // first. Example: five available, cap 3, text 4 prioritized: texts 3 and 2 are hidden,
            // leaving 0, 1 and 4.
            if (OutspokenData.I.maxChoicesToReturn > 0) {
                int exceed = availableTexts - OutspokenData.I.maxChoicesToReturn;
                if (exceed > 0) {
                    availableTexts -= exceed;
                    for (int i = _FilteredChoiceTextsAvailability.Count - 1; i > -1; --i) {
                        if (!_FilteredChoiceTextsAvailability[i]) continue;
                        if (_TmpPrioritizedChoiceIndex.Contains(i)) continue;
                        _FilteredChoiceTextsAvailability[i] = false;
                        exceed--;
                        if (exceed <= 0) break;
                    }
                    // Prioritized texts are hidden only when they alone still exceed the cap.
                    if (exceed > 0) {
                        for (int i = _FilteredChoiceTextsAvailability.Count - 1; i > -1; --i) {
                            if (!_FilteredChoiceTextsAvailability[i]) continue;
                            _FilteredChoiceTextsAvailability[i] = false;
                            exceed--;
                            if (exceed <= 0) break;
                        }
                    }
                }
            }

            // With no cap, the large value lets every matching (N) text be shown.
            int missingCount = OutspokenData.I.maxChoicesToReturn > 0
                ? OutspokenData.I.maxChoicesToReturn - availableTexts
                : 9999999;
            if (missingCount > 0) {
                for (int i = 0; i < _TmpChoiceNIndex.Count; ++i) {
                    // An (N) text is shown only when exactly N other texts are available, e.g. (0)
                    // only when nothing else is. availableTexts is not raised here, so all (N)
                    // texts compare against the same count; with a cap, the number shown stops at
                    // the free slots.
                    if (_TmpChoiceNValue[i] != availableTexts) continue;
                    _FilteredChoiceTextsAvailability[_TmpChoiceNIndex[i]] = true;
                    missingCount--;
                    if (missingCount <= 0) break;
                }
            }
        }

        /// <summary>
        /// Expects str already TrimStart-ed so any tag starts at index 0. (!+) and (!-) are four
        /// characters, all other tags three: "(!) Go" becomes "Go".
        /// </summary>
        static string RemoveChoiceTag( string str )
        {
            ChoiceTag choiceTag = FindChoiceTag(str);
            switch (choiceTag) {
                case ChoiceTag.None: return str;
                case ChoiceTag.PrioritizedAndAlwaysKeep:
                case ChoiceTag.PrioritizedAndAlwaysRemove: return str.Substring(4).TrimStart();
                default: return str.Substring(3).TrimStart();
            }
        }

        static ChoiceTag FindChoiceTag( string str )
        {
            // Shorter than any tag, so plain text.
            if (str.Length < 3) return ChoiceTag.None;

            if (str[0] != '(') return ChoiceTag.None;
            // Text starting with '(' is a tag candidate only if ')' is the third or fourth
            // character or the second is '!'; an unknown character after '(' still yields None, so
            // ordinary parenthesised text is kept.
            if (str[2] != ')' && str[1] != '!' && (str.Length < 4 || str[3] != ')')) return ChoiceTag.None;
            
            switch (str[1]) {
                case '+': return ChoiceTag.AlwaysKeep;
                case '-': return ChoiceTag.AlwaysRemove;
                case '0': return ChoiceTag.ShowIfN0;
                case '1': return ChoiceTag.ShowIfN1;
                case '2': return ChoiceTag.ShowIfN2;
                case '3': return ChoiceTag.ShowIfN3;
                case '4': return ChoiceTag.ShowIfN4;
                case '5': return ChoiceTag.ShowIfN5;
                case '6': return ChoiceTag.ShowIfN6;
                case '7': return ChoiceTag.ShowIfN7;
                case '8': return ChoiceTag.ShowIfN8;
                case '9': return ChoiceTag.ShowIfN9;
                case '!': {
                    switch (str[2]) {
                        case '+': return ChoiceTag.PrioritizedAndAlwaysKeep;
                        case '-': return ChoiceTag.PrioritizedAndAlwaysRemove;
                        case ')': return ChoiceTag.Prioritized;
                        default: return ChoiceTag.None;
                    }
                }
                default: return ChoiceTag.None;
            }
        }

        /// <summary>
        /// A "Note" node may be considered as a content node depending on the Outspoken project settings
        /// </summary>
        static bool IsNoteNodeConsideredAsTextContentNode(DialogueNode node)
        {
            // Outside play mode Notes never count as content nodes.
            if (!Application.isPlaying) return false;
            if (OutspokenData.I == null) {
                Outlogger.IntLogWarning("DialogueNode.IsNoteNodeConsideredAsTextContentNode", "OutspokenData.I is NULL (if Outspoken's Unity editor is open this is perfectly ok, but if it's not please report it)");
                return false;
            }
            
            switch (OutspokenData.I.noteNodeBehaviour) {
                case NoteNodeBehaviour.Enter: return true;
                case NoteNodeBehaviour.EnterIf:
                    // EnterIf: a Note counts only when it has attributes.
                    return node.hasAttributes;
            }
            return false;
        }

        #endregion

        #region IEditorGUINode

        public string id
        {
            get { return guid; }
            // Changing the id does not update other nodes' nodeConnectionsGuids that point at the
            // old guid.
            set { guid = value; }
        }

        public Vector2 guiPosition
        {
            get { return new Vector2(x, y); }
            set
            {
                x = value.x;
                y = value.y;
            }
        }

        public List<string> connectedNodesIds
        {
            get { return nodeConnectionsGuids; }
        }
        
        #endregion

        #region EasyIO
        
        public int count
        {
            // Requires dialogue to be assigned; the count lives in NodeLocalData keyed by dialogue
            // and node guid.
            get { return NodeLocalData.GetCount(dialogue.guid, guid); }
            set { NodeLocalData.SetCount(dialogue.guid, guid, value); }
        }
        
        /// <summary>
        /// True if this is a content node (Text, Choice, JumpToDialogue, Pause, Item, and Note if the project settings consider it as such)
        /// </summary>
        public bool isContentNode
        {
            // JumpToDialogue and Pause are content nodes but not text content nodes.
            get {
                switch (type) {
                    case DialogueNodeType.Text:
                    case DialogueNodeType.Choice:
                    case DialogueNodeType.JumpToDialogue:
                    case DialogueNodeType.Pause:
                    case DialogueNodeType.Item:
                        return true;
                    case DialogueNodeType.Note:
                        return IsNoteNodeConsideredAsTextContentNode(this);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True if this is a text node
        /// </summary>
        public bool isTextContentNode
        {
            get
            {
                switch (type) {
                    case DialogueNodeType.Text:
                    case DialogueNodeType.Choice:
                    case DialogueNodeType.Item:
                        return true;
                    case DialogueNodeType.Note:
                        return IsNoteNodeConsideredAsTextContentNode(this);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// True if it has an assigned Actor
        /// </summary>
        public bool hasActor
        {
            // An actorGuid on any other node type is ignored.
            get { return !actorGuid.IsNullOrEmpty(true) && (type == DialogueNodeType.Text || type == DialogueNodeType.Choice); }
        }

        /// <summary>
        /// True if there's an accessory (triggers/attributes) attached to this node
        /// </summary>
        public bool hasAccessory
        {
            get { return accessory != null && accessory.Length > 0; }
        }

        /// <summary>
        /// True if accessory includes at least a trigger
        /// </summary>
        public bool hasTriggers
        {
            // Only the first accessory element is consulted; any others are ignored.
            get { return hasAccessory && accessory[0].triggers != null && accessory[0].triggers.Count > 0; }
        }

        /// <summary>
        /// True if accessory includes at least an attribute
        /// </summary>
        public bool hasAttributes
        {
            get { return hasAccessory && accessory[0].attributes != null && accessory[0].attributes.Count > 0; }
        }

        public List<DialogueNodeAccessory.Trigger> triggers
        {
            // Null rather than an empty list when there are none.
            get { return hasTriggers ? accessory[0].triggers : null; }
        }

        public List<DialogueNodeAccessory.Attribute> attributes
        {
            get { return hasAttributes ? accessory[0].attributes : null; }
        }

        #endregion
    }
}
