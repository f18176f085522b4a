using System.Collections.Generic;
using DG.DeExtensions;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using DeStringParser = DG.Outspoken.Core.DeStringParser;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace DG.Outspoken
{
    [System.Serializable]
    public class Dialogue
    {
        #region Events

        /// <summary>
        /// Raised after the global OutspokenNotifier dispatch, with the step type, this dialogue
        /// and the related node.
        /// </summary>
        public event System.Action<DialogueNodeStepType, Dialogue, DialogueNode> OnDialogueStep;

        private void DispatchOnDialogueStep(DialogueNodeStepType stepType, Dialogue dialogue, DialogueNode node)
        {
            // The log is only built when verbose logging is enabled. Event dispatch below always
            // runs.
            if (Outlogger.enabledAndVerbose) switch (stepType) {
            case DialogueNodeStepType.Enter:
                Outlogger.IntLogVerbose(
                    $"DialogueNode.{stepType} [{dialogue.title}]",
                    $"<b>{node.type}</b>, playState: {dialogue.playState}, customId: \"{node.customId}\", audioClip: \"{(node.audioClip == null ? "" : node.audioClip.name)}\", text[0]: \"{(node.parsedContents != null && node.parsedContents.Count > 0 ? node.parsedContents[0].parsedText : "")}\""
                );
                break;
            case DialogueNodeStepType.Exit:
                Outlogger.IntLogVerbose(
                    $"DialogueNode.{stepType} [{dialogue.title}]",
                    $"<b>{node.type}</b>, playState: {dialogue.playState}, customId: \"{node.customId}\", audioClip: \"{(node.audioClip == null ? "" : node.audioClip.name)}\""
                );
                break;
            default:
                Outlogger.IntLogVerbose(
                    $"Dialogue.{stepType} [{dialogue.title}]",
                    $"playState: {dialogue.playState}"
                );
                break;
            }
            OutspokenNotifier.DispatchOnDialogueStep(stepType, dialogue, node);
            if (OnDialogueStep != null) OnDialogueStep(stepType, dialogue, node);
        }

        #endregion

        #region Static Properties

        /// <summary>Currently processing <see cref="Dialogue"/>, or NULL if none.<para/>
        /// When encountering (or going through) <see cref="DialogueNodeType.JumpToDialogue"/> nodes, this property is
        /// automatically updated to match the dialogue currently being played</summary>
        public static Dialogue current { get; private set; }

        #endregion

        #region Properties

        /// <summary>Title of the Dialogue</summary>
        public string title  = "New Dialogue";

        public DialoguePlayState playState { get; private set; }
        /// <summary>If the <see cref="Dialogue"/> has been locked from the editor, this will be TRUE, preventing changes to its data</summary>
        public bool locked { get; set; }
        /// <summary>GUID of the system this dialogue belongs to</summary>
        public string systemGuid;
        /// <summary>GUID</summary>
        public string guid;                        
        /// <summary>GUID of the <see cref="DialogueCollection"/> this Dialogue belongs to</summary>
        public string collectionGuid;        
        /// <summary>Markup for the Dialogue</summary>
        [FormerlySerializedAs("editorMarkup")] public DialogueMarkupData markup;
        /// <summary>Dialogue description</summary>
        public string comment = ""; 
        public Vector2 editorMainAreaShift;
        public EDITOR_GUISizeOverride editorNodeWidthOverride;
        public bool editorIgnoreDisconnectedNodesOverride;
        public bool editorFavorite;
        /// <summary>Entry node of the <see cref="Dialogue"/></summary>
        public DialogueNode entryNode = new DialogueNode(10f, 10f, DialogueNodeType.Entry, "");
        /// <summary>List of all nodes in the <see cref="Dialogue"/></summary>
        public List<DialogueNode> nodes = new List<DialogueNode>();        
        public List<EditorLocalizedDialogueData> editorLocalizedDatas = new List<EditorLocalizedDialogueData>();

        /// <summary>
        /// Not serialized. It is assigned by CopyValuesFromTempAndSetupNodes or
        /// EditorPreviewModeSetup.
        /// </summary>
        [System.NonSerialized] public OutspokenLocalVars localVars;

        internal static bool forceSkipNodeCount, forceIgnoreAssignments;
        
        List<ContentHistory> _contentHistory;
        CurrentNodeData _currNodeData;
        DialogueNode _currentNode;
        bool _isStarting;

        #endregion

        #region Constructor

        public Dialogue(string collectionGuid)
        {
            this.collectionGuid = collectionGuid;
            // Each constructed dialogue gets a new GUID.
            guid = System.Guid.NewGuid().ToString();
            _currNodeData = new CurrentNodeData(this);
        }

        #endregion

        public void ResetLocalData()
        {
            LocalDataStore.ResetToDefault(guid);
        }

        /// <summary>Continues playing this dialog at the next node. This should be the next <see cref="DialogueNode"/> after the
        /// last one reached by the previous run (using <see cref="Start"/>).
        /// Calling this method will automatically resume the <see cref="Dialogue"/> from the next node.</summary>
        /// <returns>Returns the first <see cref="DialogueNode.type">Text / Choice / Item / Pause</see> <see cref="DialogueNode"/>
        /// after the starting one, or NULL if there are no other nodes.
        /// If you need more detailed data, it's usually better to use events like <see cref="OnDialogueStep"/>.</returns>
        public DialogueNode Continue(string fromNodeGuid = null)
        {
            // Resuming skips the count and assignments for the first node, since they were applied
            // when it was reached before.
            return DoStart(fromNodeGuid, false, true);
        }
        
        /// <summary>Starts processing the dialogue from the first node in the hierarchy, unless "fromNodeGuid" is set.
        /// Calling this method will automatically restart the <see cref="Dialogue"/> from the beginning.</summary>
        /// <returns>Returns the first <see cref="DialogueNode.type">Text / Choice / Item / Pause</see> <see cref="DialogueNode"/>,
        /// or NULL if there are no other nodes.
        /// If you need more detailed data, it's usually better to use events like <see cref="OnDialogueStep"/>.</returns>
        /// <param name="fromNodeGuid">First <see cref="DialogueNode"/> that should be processed</param>
        /// <param name="resetLocalData">If TRUE, clears any local data (variable changes, node count, etc) stored so far</param>
        public DialogueNode Start(string fromNodeGuid = null, bool resetLocalData = false)
        {
            return DoStart(fromNodeGuid, resetLocalData, false);
        }

        DialogueNode DoStart(
            string fromNodeGuid = null,
            bool resetLocalData = false,
            bool skipCountAndAssignmentsForFirstStep = false,
            RunMode mode = RunMode.Default
        ){
            if (resetLocalData) ResetLocalData();
            // These flags are static, so they affect whichever dialogue steps next. They are set
            // so a resumed node is not counted twice and its assignments are not re-run. Every
            // return path below resets them.
            if (skipCountAndAssignmentsForFirstStep) forceSkipNodeCount = forceIgnoreAssignments = true;
            
            current = this;
            // While this is TRUE, EnterContentNode dispatches Start instead of Exit for the first
            // content node reached.
            _isStarting = true;
            playState = DialoguePlayState.AtNavigationNode;
            var addedToExistingContext = Flow.StartDialogue(this);
            if (mode == RunMode.Default) {
                // When joining an existing Flow context, a new list is allocated instead of
                // clearing the old one. Any list already obtained from History() keeps its
                // contents.
                if (addedToExistingContext || _contentHistory == null) _contentHistory = new List<ContentHistory>();
                else _contentHistory.Clear();
            }

            if (!fromNodeGuid.IsNullOrEmpty()) {
                // Start from specific node
                _currentNode = GetNodeByGuid(fromNodeGuid);
                // On an unknown GUID, _currentNode is left null. The next Next call will then use
                // the null-node behaviour.
                if (_currentNode == null) {
                    Outlogger.IntLogError($"Dialogue.Start (\"{title}\", fromNodeGuid: {fromNodeGuid})", "Node GUID not found");
                    forceSkipNodeCount = forceIgnoreAssignments = false;
                    return null;
                }
                // Visit counts drive Switch node indices, so skipping this changes which branch a
                // Switch takes.
                if (!forceSkipNodeCount) _currentNode.count++;
                
                // Starting directly on a content node enters it and returns it without advancing.
                if (_currentNode.isContentNode) {
                    EnterContentNode(_currentNode, mode);
                    _isStarting = false;
                    forceSkipNodeCount = forceIgnoreAssignments = false;
                    return _currentNode;
                }

                switch (_currentNode.type) {
                case DialogueNodeType.Note:
                    // Note nodes entered here get a fresh CurrentNodeData rather than the shared
                    // one.
                    if (mode != RunMode.Find) _currentNode.EnterTextNode(new CurrentNodeData(this), mode);
                    break;
                default:
                    _currentNode.Enter(mode == RunMode.Find);
                    break;
                }
            } else {
                // Start from first node
                _currentNode = entryNode;
                if (!forceSkipNodeCount) _currentNode.count++;
            }
            // After the entry node or a non-content start node, the walk continues along the
            // connection chosen for that node's type.
            var result = Next(EvaluateConnectionIndex(_currentNode, mode), mode);
            _isStarting = false;
            forceSkipNodeCount = forceIgnoreAssignments = false;
            return result;
        }

        // Used internally by the editor
        internal DialogueNode EDITOR_StartPreview(
            string fromNodeGuid = null, 
            bool reinitialize = true
        ){
            EditorPreviewModeSetup(reinitialize);
            return Start(fromNodeGuid);
        }

        /// <summary>Used internally by the editor. Returns a <see cref="DialogueNode"/> (if found) without running it</summary>
        public DialogueNode GetNodeByGuid(string byGuid, bool traverseToFirstContentNode = false)
        {
            foreach (DialogueNode node in nodes) {
                if (node.guid != byGuid) continue;
                if (traverseToFirstContentNode && !node.isContentNode) 
                    return GetFirstContentNode(node.guid);
                return node;
            }
            return null;
        }

        /// <summary>Used internally by the editor. Returns a <see cref="DialogueNode"/> (if found) without running it</summary>
        public DialogueNode GetNodeByCustomId(string byCustomId, bool traverseToFirstContentNode = false)
        {
            foreach (DialogueNode node in nodes) {
                if (node.customId != byCustomId) continue;
                if (traverseToFirstContentNode && !node.isContentNode) 
                    return GetFirstContentNode(node.guid);
                return node;
            }
            return null;
        }
       
        /// <summary>Used internally by the editor. Returns the first content <see cref="DialogueNode"/> after the optional starting node
        /// without running the <see cref="Dialogue"/></summary>
        public DialogueNode GetFirstContentNode(string fromNodeGuid = null)
        {
            // Save previous info
            var prevPlayState = playState;
            // Lookups run in Find mode and restore playState and _currentNode afterwards. Counts,
            // history and events stay untouched. The static current dialogue is still set by Next,
            // and Random nodes may give a different result on each call.
            var prevCurrentNode = _currentNode;
                
            // Run
            if (!fromNodeGuid.IsNullOrEmpty()) {
                _currentNode = GetNodeByGuid(fromNodeGuid);
                if (_currentNode == null) {
                    Outlogger.IntLogError($"Dialogue.GetFirstContentNode (\"{title}\", fromNodeGuid: {fromNodeGuid})", "Node GUID not found");
                    _currentNode = prevCurrentNode;
                    return null;
                }
                if (_currentNode != null && _currentNode.isContentNode) {
                    // Return current content node
                    var contentNode = _currentNode;
                    _currentNode = prevCurrentNode;
                    return contentNode;
                }
            } else {
                // Start from first node
                _currentNode = entryNode;
            }
            var result = Next(EvaluateConnectionIndex(_currentNode, RunMode.Find), RunMode.Find);
                
            // Restore saved info
            playState = prevPlayState;
            _currentNode = prevCurrentNode;

            return result;
        }

        /// <summary>Used internally by the code generator. Returns the next content <see cref="DialogueNode"/> after the given one
        /// without running the <see cref="Dialogue"/></summary>
        public DialogueNode GetNextContentNode(DialogueNode afterNode)
        {
            // Save previous info
            var prevPlayState = playState;
            var prevCurrentNode = _currentNode;
                
            // Run
            _currentNode = afterNode;
            var result = Next(EvaluateConnectionIndex(_currentNode, RunMode.Find), RunMode.Find);
            // Restore saved info
            playState = prevPlayState;
            _currentNode = prevCurrentNode;

            return result;
        }
        
        /// <summary>Used internally by the code generator. Returns TRUE if a the given node has a next conent node</summary>
        public bool HasNextContentNode(DialogueNode afterNode) { return GetNextContentNode(afterNode) != null; }

        /// <summary>Initiates next step based on selected connection index. This method can be used to manually progress through the dialogue
        /// (if you want to avoid calling <see cref="DialogueStream"/>) or used by buttons.<para/>
        /// Calling this method will NOT restart the <see cref="Dialogue"/> automatically if not already playing, so be sure you're handling its playState</summary>
        /// <returns>The next <see cref="DialogueNode.type">Text / Choice / Item / Pause</see> <see cref="DialogueNode"/> that will be played,
        /// or a NULL node if there isn't a content node or an error occurred.<para/>
        /// If you need more detailed data, it's usually better to use events like <see cref="OnDialogueStep"/>.</returns>
        public DialogueNode Next(int connectionIndex = 0) { return Next(connectionIndex, RunMode.Default); }

        /// <summary>To be used internally by the code generator. Returns the next content node based on the given connectionIndex
        /// and (optionally) following JumpToDialogue nodes</summary>
        public DialogueNode PeekNext(int connectionIndex, bool traverseJumpToNodes = false)
        {
            // With no current node there is nothing to peek from.
            if (_currentNode == null) return null;
            
            // Save previous info
            var prevPlayState = playState;
            var prevCurrentNode = _currentNode;
                
            // Run
            var peekedNode = Next(connectionIndex, RunMode.Find);
            // A jumped-to dialogue's first content node can itself be a JumpToDialogue, hence the
            // loop. If the target is not loaded or has no content node, the jump node itself is
            // returned.
            while (peekedNode != null && traverseJumpToNodes && peekedNode.type == DialogueNodeType.JumpToDialogue) {
                var jumpToData = peekedNode.GetJumpToDialogueData();
                var jumpedDialogue = FileManager.GetLoadedDialogueByGuid(jumpToData.dialogueGuid);
                if (jumpedDialogue == null) break;
                var jumpedDialogueNextContentNode = jumpedDialogue.GetFirstContentNode(jumpToData.nodeGuid);
                if (jumpedDialogueNextContentNode == null) break;
                
                // Continue by checking if again it's a JumpToDialogue
                peekedNode = jumpedDialogueNextContentNode;
            }
                
            // Restore saved info
            playState = prevPlayState;
            _currentNode = prevCurrentNode;

            return peekedNode;
        }

        DialogueNode Next(int connectionIndex, RunMode mode)
        {
            current = this;
            
            // Exit previous node
            if (_currentNode == null) {
                // The option decides whether calling Next with no current node restarts the
                // dialogue or returns null.
                var myEndBehaviour = OutspokenData.I.options.dialogueNextBehaviourWithNullNode;
                if (myEndBehaviour == OutspokenData.DialogueNextBehaviourWithNullNode.RestartDialogueAndReturnFirstNode) {
                    Outlogger.IntLog($"Dialogue.Next (\"{title}\")", "CurrentNode is NULL, calling Start instead");
                    return Start(resetLocalData:false);
                } else {
                    Outlogger.IntLog($"Dialogue.Next (\"{title}\")", "CurrentNode is NULL, exiting and returning a NULL node");
                    return null;
                }
            }
            // Valid indices are 0 to connections - 1. For example, a node with 2 connections
            // accepts 0 or 1.
            if (connectionIndex < 0 || connectionIndex >= _currentNode.nodeConnectionsGuids.Count) {
                Outlogger.IntLogError($"Dialogue.Next (\"{title}\")", $"ConnectionIndex {connectionIndex} is out of range (total connections for this node: {_currentNode.nodeConnectionsGuids.Count})");
                return null;
            }
            if (mode != RunMode.Find) {
                if (_currentNode.type == DialogueNodeType.Choice) {
                    // The last history entry is the Choice node added by EnterContentNode. Its
                    // text is replaced with the chosen option's parsed text, so history shows what
                    // was picked.
                    if (mode == RunMode.Default) _contentHistory[_contentHistory.Count - 1].parsedText = _currNodeData.GetParsedText(connectionIndex);
                    // Save local data and clear temp one
                    _currNodeData.ApplyStoredStatements(connectionIndex);
                    _currNodeData.Clear();
                    // Node was selected
                    LocalDataStore.NodeLocalData.SetSelectedState(guid, _currentNode.guid, connectionIndex, true);
                }
                // An empty connection GUID marks the end of the dialogue. Here the node is exited
                // and Flow decides whether to return to a jumping dialogue.
                if (_currentNode.nodeConnectionsGuids[connectionIndex].IsNullOrEmpty()) {
                    // Dialogue has ended
                    playState = DialoguePlayState.None;
                    var prevNode = _currentNode;
                    _currentNode = null;
                    if (mode == RunMode.Default) {
                        // End with next step determined from Flow
                        DispatchOnDialogueStep(DialogueNodeStepType.Exit, this, History().Count > 0 ? History(0).node : prevNode);
                        DispatchOnDialogueStep(DialogueNodeStepType.End, this, History().Count > 0 ? History(0).node : prevNode);
                    }
                    if (_currentNode == null || _currentNode != prevNode) {
                        // Call Exit anyway even on EndNode, as that's not considered when exiting via node ref (ex: Choice)
                        prevNode.Exit(false);
                    }
                    var jumpBackNode = Flow.End(this);
                    // Flow.End may hand back the JumpToDialogue node that led here. Its own
                    // dialogue then restarts from that node's first connection.
                    if (jumpBackNode != null) return jumpBackNode.dialogue.Start(jumpBackNode.nodeConnectionsGuids[0]);
                    // End without Flow node
                    return null;
                }
            }

            // Determine new node
            var nextNodeGuid = _currentNode.nodeConnectionsGuids[connectionIndex];
            // A connection GUID that matches no node ends the walk with null. An error is logged
            // only in Default mode.
            var nextNode = GetNodeByGuid(nextNodeGuid);
            if (nextNode == null) {
                if (mode == RunMode.Default) Outlogger.IntLogError($"Dialogue.Next (\"{title}\")", "Couldn't find node by GUID");
                return null;
            }
            // The previous node is exited before the new one becomes current. Find mode skips
            // this, and it also skips the count increment below.
            if (mode != RunMode.Find) _currentNode.Exit(false);
            _currentNode = nextNode;
            if (!forceSkipNodeCount && mode != RunMode.Find) _currentNode.count++;

            switch (nextNode.type) {
            case DialogueNodeType.Text:
            case DialogueNodeType.Choice:
            case DialogueNodeType.Pause:
            case DialogueNodeType.Item:
                if (mode != RunMode.Find) EnterContentNode(nextNode, mode);
                return nextNode;
            case DialogueNodeType.JumpToDialogue:
                // After a JumpToDialogue this dialogue has no current node. A later Next on it
                // follows the configured null-node behaviour instead of advancing.
                _currentNode = null;
                if (mode != RunMode.Find) EnterContentNode(nextNode, mode);
                return nextNode;
            case DialogueNodeType.Random:
                playState = DialoguePlayState.AtNavigationNode;
                nextNode.Enter(mode == RunMode.Find);
                // _currentNode already points at nextNode here. Random and Switch are therefore
                // evaluated on the node just entered, and the walk recurses through navigation
                // nodes until it reaches a content node or an end.
                return Next(EvaluateConnectionIndex(_currentNode, mode), mode);
            case DialogueNodeType.Switch:
                playState = DialoguePlayState.AtNavigationNode;
                nextNode.Enter(mode == RunMode.Find);
                return Next(EvaluateConnectionIndex(_currentNode, mode), mode);
            case DialogueNodeType.Condition:
            case DialogueNodeType.MultiCondition:
                playState = DialoguePlayState.AtNavigationNode;
                nextNode.Enter(mode == RunMode.Find);
                return Next(EvaluateConnectionIndex(nextNode, mode), mode);
            case DialogueNodeType.Note:
                if (nextNode.isContentNode) {
                    if (mode != RunMode.Find) EnterContentNode(nextNode, mode);
                    return nextNode;
                } else {
                    playState = DialoguePlayState.AtNavigationNode;
                    if (mode != RunMode.Find) nextNode.EnterTextNode(_currNodeData, mode);
                    // A Note without content is passed through on its first connection.
                    return Next(0, mode);
                }
            case DialogueNodeType.Layout:
                playState = DialoguePlayState.AtNavigationNode;
                nextNode.Enter(mode == RunMode.Find);
                return Next(0, mode);
            default:
                // End
                return null;
            }
        }

        /// <summary>Extract <see cref="JumpToDialogueData"/> from the given JumpToDialoge <see cref="DialogueNode"/></summary>
        public JumpToDialogueData GetJumpToDialogueData(DialogueNode jumpToNode)
        {
            // An empty dataStr yields a result with both GUIDs null. "NEXT" and "PREV" resolve
            // relative to this dialogue, and any other value is taken as the target dialogue GUID.
            // texts[0] holds the target node GUID, so it must exist.
            if (jumpToNode.dataStr.IsNullOrEmpty()) return new JumpToDialogueData(null, null);
            switch (jumpToNode.dataStr) {
            case "NEXT": return new JumpToDialogueData(OutspokenManager.GetNextDialogueGuid(this), jumpToNode.texts[0]);
            case "PREV": return new JumpToDialogueData(OutspokenManager.GetPrevDialogueGuid(this), jumpToNode.texts[0]);
            default: return new JumpToDialogueData(jumpToNode.dataStr, jumpToNode.texts[0]);
            }
        }

        /// <summary>For internal use only.
        /// Forces fast processing of nodes without parsing anything other than logic</summary>
        public void RunAsSetup(bool resetLocalData = false, bool dispatchOnVarsChangedEvent = false)
        {
            if (resetLocalData) ResetLocalData();
            // The static parser flag stays on for the whole setup pass and is turned off before
            // changed variables are finalized.
            DeStringParser.SPParser.setupDialogueMode = true;
            // Start each node not connected to something else
            for (var i = 0; i < nodes.Count; ++i) {
                var n = nodes[i];
                // Only root nodes start a setup run, so each chain is walked once from its head.
                if (n.HasParent()) continue;
                
                var node = DoStart(n.guid, false, false, RunMode.RunAsSetup);
                // Setup stops at a JumpToDialogue so it never runs into another dialogue. It also
                // stops when a chain ends with null.
                while (node != null && node.type != DialogueNodeType.JumpToDialogue) {
                    // Automatically takes the correct connection index based on node type
                    node = Next(EvaluateConnectionIndex(_currentNode, RunMode.RunAsSetup), RunMode.RunAsSetup);
                }
            }
            DeStringParser.SPParser.setupDialogueMode = false;
            DeStringParser.SPParser.FinalizeChangedVarsProcess(dispatchOnVarsChangedEvent);
        }

        #region History

        public List<ContentHistory> History() => _contentHistory;

        public DialogueNode GetCurrNode() => _currentNode;
        
        /// <summary>
        /// Returns the actual history, with its last element being the most recent
        /// </summary>
        /// <param name="playedOrder">
        /// 0 or negative: 0 is the last history element, -1 the one before, and so on
        /// </param>
        /// <param name="filterByNodeType">
        /// Returns the history element of the given type
        /// </param>
        /// <returns>
        /// Returns the requested <see cref="ContentHistory"/>, or NULL if not found 
        /// </returns>
        public ContentHistory History(int playedOrder, DialogueNodeType filterByNodeType = DialogueNodeType.None)
        {
            if (playedOrder > 0) {
                Outlogger.IntLogWarning("Dialogue.History", "\"playedOrder\" parameter must be 0 or negative");
                return null;
            }
            if (_contentHistory == null) return null;
            var totHistory = _contentHistory.Count;
            var end = totHistory - 1;
            if (filterByNodeType == DialogueNodeType.None) {
                // Without a filter the index is end + playedOrder. With 3 entries, -2 gives index
                // 0 and -3 gives null.
                if (end >= -playedOrder) return _contentHistory[end + playedOrder];
                return null;
            }
            // Search from the end, so that the order matches playedOrder
            for (var i = end; i > -1; --i) {
                var curr = _contentHistory[i];
                // With a filter, playedOrder rises by one per matching entry from the newest
                // backwards. So 0 returns the newest match and -1 the one before it.
                if (curr.node.type == filterByNodeType) playedOrder++;
                if (playedOrder > 0) return curr;
            }
            return null;
        }

        /// <summary>
        /// Returns the actual history type, with its last element being the most recent,
        /// or DialogueNodeType.None if historyIndex is greater than total history count
        /// </summary>
        /// <param name="playedOrder">
        /// 0 or negative: 0 is the last history element, -1 the one before, and so on
        /// </param>
        public DialogueNodeType HistoryType(int playedOrder)
        {
            if (playedOrder > 0) {
                Outlogger.IntLogWarning("Dialogue.HistoryType", "\"playedOrder\" parameter must be 0 or negative");
                return DialogueNodeType.None;
            }
            if (_contentHistory == null) return DialogueNodeType.None;
            var end = _contentHistory.Count - 1;
            return end >= -playedOrder ? _contentHistory[end + playedOrder].node.type : DialogueNodeType.None;
        }

        /// <summary>
        /// Returns TRUE if there exists any history for this dialogue, either current or previous
        /// </summary>
        public bool HasHistory() { return _contentHistory != null; }
        /// <summary>
        /// Returns TRUE if there exists history satisfying the given criteria
        /// </summary>
        /// <param name="playedOrder">
        /// 0 or negative: 0 is the last history element, -1 the one before, and so on
        /// </param>
        /// <param name="filterByNodeType">
        /// Returns the history element of the given type
        /// </param>
        public bool HasHistory(int playedOrder, DialogueNodeType filterByNodeType = DialogueNodeType.None)
        {
            if (playedOrder > 0) {
                Outlogger.IntLogWarning("Dialogue.History", "\"playedOrder\" parameter must be 0 or negative");
                return false;
            }
            // Count must exceed -playedOrder. For example, playedOrder -2 needs at least 3
            // entries.
            if (filterByNodeType == DialogueNodeType.None) return _contentHistory != null && _contentHistory.Count > -playedOrder;
            if (_contentHistory == null) return false;
            
            var totHistory = _contentHistory.Count;
            var end = totHistory - 1;
            for (var i = end; i > - 1; --i) {
                var curr = _contentHistory[i];
                if (curr.node.type == filterByNodeType) playedOrder++;
                if (playedOrder > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Resets played dialogue history
        /// </summary>
        public void ResetHistory()
        {
            // This also creates the list when missing, so HasHistory() returns TRUE afterwards.
            if (_contentHistory == null) _contentHistory = new List<ContentHistory>();
            else _contentHistory.Clear();
        }

        #endregion

        [System.Obsolete("Use GetJumpToDialogueData instead, which returns also the correct node GUID")]
        public string GetJumpToDialogueGuid(DialogueNode jumpToNode)
        {
            if (jumpToNode.dataStr.IsNullOrEmpty()) return null;
            if (jumpToNode.dataStr == "NEXT") return OutspokenManager.GetNextDialogueGuid(this);
            if (jumpToNode.dataStr == "PREV") return OutspokenManager.GetPrevDialogueGuid(this);
            return jumpToNode.dataStr;
        }

        internal string ParseText(DialogueNode node, string txt, StringParserMode parseMode = StringParserMode.Default)
        {
            var res = DeStringParser.SPParser.Evaluate(
                node, OutspokenData.I.vars, localVars, txt, parseMode, _currNodeData
            );
            _currNodeData.TryAddParsedText(res);
            return res;
        }

        internal void CopyValuesFromTempAndSetupNodes(Dialogue tempDialogue, ProjectReferences projectRefs)
        {
            guid = tempDialogue.guid;
            collectionGuid = tempDialogue.collectionGuid;
            title = tempDialogue.title;
            entryNode = tempDialogue.entryNode;
            nodes = tempDialogue.nodes;
            markup = tempDialogue.markup;
            comment = tempDialogue.comment;
            // Local vars are looked up by guid, so guid has to be copied first.
            localVars = LocalDataStore.LocalVars.Get(guid);
            SetupNodes(projectRefs, false);
        }

        internal void SetupNodes(ProjectReferences projectRefs, bool resetNodeCount)
        {
            entryNode.dialogue = this;
            foreach (var node in nodes) {
                node.dialogue = this;
                if (resetNodeCount) node.count = 0;
                // projectRefs is used only for nodes with an audio clip GUID outside editor
                // preview mode. This lets preview setup pass null.
                if (!node.audioClipGuid.IsNullOrEmpty() && !OutspokenData.isEditorPreviewMode) node.audioClip = projectRefs.AudioClipByGuid(node.audioClipGuid);
            }
        }
        
        internal void EditorResetNodes()
        {
            entryNode.dialogue = null;
            foreach (var node in nodes) node.dialogue = null;
        }

        /// <summary>
        /// Used internally by the editor
        /// </summary>
        internal void EditorPreviewModeSetup(bool reinitialize)
        {
            if (reinitialize) {
                // A reinitialized preview gets fresh local vars and zeroed node counts. A fresh
                // CurrentNodeData is always created.
                localVars = new OutspokenLocalVars(false);
                SetupNodes(null, true);
            }
            _currNodeData = new CurrentNodeData(this);
        }

        void EnterContentNode(DialogueNode nextNode, RunMode mode)
        {
            // During setup, nodes marked with the RedBars overlay are skipped entirely. They are
            // not entered, not passed to Flow and do not change playState.
            if (mode == RunMode.RunAsSetup && nextNode.overlay == GUINodeOverlay.RedBars) return;
            
            // Exit for the previous content node is sent only after the first step. It reads
            // History(0), so history must be non-empty here in Default mode.
            if (!_isStarting && mode == RunMode.Default) DispatchOnDialogueStep(DialogueNodeStepType.Exit, this, History(0).node);
            if (nextNode.isTextContentNode) nextNode.EnterTextNode(_currNodeData, mode);
            else nextNode.Enter(mode == RunMode.Find);
            if (_isStarting && mode == RunMode.Default) DispatchOnDialogueStep(DialogueNodeStepType.Start, this, nextNode);

            var flowContext = Flow.EnterContentNode(this, nextNode);
            
            ContentHistory history = null;

            if (mode == RunMode.Default) {
                history = new ContentHistory(nextNode);
                // History is only recorded in Default mode, so Find and RunAsSetup runs leave it
                // unchanged.
                _contentHistory.Add(history);
            }
            switch (nextNode.type) {
            case DialogueNodeType.Choice:
                playState = DialoguePlayState.AtChoiceNode;
                break;
            case DialogueNodeType.Text:
                playState = DialoguePlayState.AtTextNode;
                // EnterTextNode must have filled parsedContents[0] before this line runs.
                if (mode == RunMode.Default) history.parsedText = nextNode.parsedContents[0].parsedText;
                break;
            case DialogueNodeType.Item:
                playState = DialoguePlayState.AtItemNode;
                if (mode == RunMode.Default) history.parsedText = nextNode.parsedContents[0].parsedText;
                break;
            case DialogueNodeType.Pause:
                playState = DialoguePlayState.AtPauseNode;
                break;
            case DialogueNodeType.Note:
                playState = DialoguePlayState.AtNoteNode;
                break;
            default: // JumpToDialogue
                // A JumpToDialogue ends this dialogue. Flow is told whether the node has a first
                // connection to return to, and End is sent instead of Enter.
                playState = DialoguePlayState.None;
                // End with next step determined from Flow
                flowContext.MarkForJumpTo(nextNode, !nextNode.connectedNodesIds[0].IsNullOrEmpty());
                if (mode == RunMode.Default) DispatchOnDialogueStep(DialogueNodeStepType.End, this, nextNode);
                return;
            }
            if (mode == RunMode.Default) DispatchOnDialogueStep(DialogueNodeStepType.Enter, this, nextNode);
        }
        
        int EvaluateConnectionIndex(DialogueNode forNode, RunMode mode)
        {
            switch (forNode.type) {
            case DialogueNodeType.Entry:
            case DialogueNodeType.Text:
            case DialogueNodeType.Choice:
            case DialogueNodeType.Note:
            case DialogueNodeType.Pause:
            case DialogueNodeType.Item:
            case DialogueNodeType.Layout:
                return 0;
            case DialogueNodeType.Random:
                return OutspokenUtils.Random.Range(0, forNode.nodeConnectionsGuids.Count);
            case DialogueNodeType.Switch: {
                // Find mode never increments count, so peeking adds one to predict the value a
                // real visit would reach. Counts of zero or less are treated as 1, so the first
                // visit maps to index 0.
                int curr = mode == RunMode.Find ? forNode.count + 1 : forNode.count;
                int count = curr > 0 ? curr : 1;
                int index;
                switch (forNode.dataStr) {
                case DialogueNode.Switch_Loop:
                    // 2 options, change every 2 times
                    index = (count - 1) % forNode.nodeConnectionsGuids.Count;
                    break;
                case DialogueNode.Switch_Random:
                    // Random
                    int tot = forNode.nodeConnectionsGuids.Count;
                    bool isSmartRandom;
                    switch (OutspokenData.I.randomBehaviour) {
                    case RandomBehaviour.Smart:
                        isSmartRandom = true;
                        break;
                    case RandomBehaviour.Clever:
                        // Clever uses smart random only when there are more than 2 options. With 2
                        // or fewer it falls back to a plain random pick.
                        isSmartRandom = tot > 2;
                        break;
                    default:
                        isSmartRandom = false;
                        break;
                    }
                    index = isSmartRandom
                        ? LocalDataStore.NodeLocalData.GetSetSmartRandomTextIndex(forNode.dialogue.guid, forNode.guid, tot, mode == RunMode.Default)
                        : OutspokenUtils.Random.Range(0, tot);
                    break;
                default:
                    // Sequence steps forward once per visit and then stays on the last connection.
                    // With 3 connections, count 5 gives index 2.
                    index = Mathf.Min(count - 1, forNode.nodeConnectionsGuids.Count - 1);
                    break;
                }
                return index;
            }
            case DialogueNodeType.Condition: {
                playState = DialoguePlayState.AtNavigationNode;
                // Conditions are ANDed unless dataStr is Switch_OR. AND stops at the first false
                // condition and OR at the first true one. With no conditions the result stays
                // true. Connection 1 is the true branch and connection 0 the false branch.
                var evaluateOr = forNode.dataStr == DialogueNode.Switch_OR;
                var conditionValid = true;
                for (int i = 0; i < forNode.texts.Count; ++i) {
                    conditionValid = DeStringParser.SPParser.EvaluateAsSingleCondition(
                        forNode, OutspokenData.I.vars, localVars,
                        forNode.texts[i]
                    );
                    if (!conditionValid && !evaluateOr
                        || conditionValid && evaluateOr
                    ) break;
                }
                return conditionValid ? 1 : 0;
            }
            case DialogueNodeType.MultiCondition: {
                playState = DialoguePlayState.AtNavigationNode;
                // If no condition passes, the last connection is used as the Else branch.
                // Otherwise the index of the first passing condition is used, so condition order
                // decides priority.
                var index = forNode.connectedNodesIds.Count - 1;     // Connections - 1, to handle Else connection if the last
                for (int i = 0; i < forNode.texts.Count; ++i) {
                    var ok = DeStringParser.SPParser.EvaluateAsSingleCondition(
                        forNode, OutspokenData.I.vars, localVars,
                        forNode.texts[i]
                    );
                    if (ok) {
                        index = i;
                        break;
                    }
                }
                return index;
            }
            default:
                // Node types without a rule return -1. Next then rejects this as out of range and
                // returns null.
                return -1;
            }
        }
    }

    public class ContentHistory
    {
        public readonly DialogueNode node;
        public string parsedText;

        public ContentHistory(DialogueNode node, string parsedText = null)
        {
            this.node = node;
            this.parsedText = parsedText;
        }
    }

    public struct JumpToDialogueData
    {
        public string dialogueGuid;
        public string nodeGuid;
        
        public JumpToDialogueData(string dialogueGuid, string nodeGuid) {
            this.dialogueGuid = dialogueGuid;
            this.nodeGuid = nodeGuid;
        }
    }
    
    // ===================================================================================
    // EDITOR LOCALIZED DATA ---------------------------------------------------
    // Used by the Editor to store temporary localized data, based on selected language

    [System.Serializable]
    public class EditorLocalizedDialogueData
    {
        public string language;
        public bool hasUnsavedChanges;
        public List<EditorLocalizedNodeData> localizedNodeDatas = new List<EditorLocalizedNodeData>();

        public EditorLocalizedDialogueData(string language) { this.language = language; }

        public EditorLocalizedNodeData GetLocalizedNodeData(string nodeGuid)
        {
            foreach (var n in localizedNodeDatas) if (n.guid == nodeGuid) return n;
            return null;
        }
    }
    
    [System.Serializable]
    public class EditorLocalizedNodeData
    {
        public string guid;
        public List<string> texts = new List<string>();

        public EditorLocalizedNodeData(string guid, int totEmptyTextsToAdd = 0)
        {
            this.guid = guid;
            if (totEmptyTextsToAdd <= 0) return;
            // Adds the requested number of empty strings, so texts.Count equals
            // totEmptyTextsToAdd.
            for (int i = 0; i < totEmptyTextsToAdd; ++i) texts.Add("");
        }
    }

    [System.Serializable]
    public struct DialogueMarkupData
    {
        public DialogueIconType icoType;
        public Color icoColor;
        public bool tileBars;
        public Color tileBarsColor;

        /// <summary>
        /// Default markup is a white icon color with tile bars off and a red tile bar color.
        /// </summary>
        public DialogueMarkupData(DialogueIconType icoType = DialogueIconType.None) {
            this.icoType = icoType;
            icoColor = Color.white;
            tileBars = false;
            tileBarsColor = Color.red;
        }
    }
}
