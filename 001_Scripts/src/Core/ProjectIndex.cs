/*
 * Serializable project index: project-wide settings plus an ordered array of collections, each
 * holding an ordered array of dialogues. That order is the sequence used for next and previous
 * navigation. File paths are built from a collection folder name and a dialogue file name, each
 * being prefix plus name. Lookups are linear scans by dialogue guid, and an unknown guid gives
 * null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace DG.Outspoken.Core
{
    // Index file stored in resources.
    // Contains running values and a list of all collections and dialogues ordered as in the project
    [Serializable]
    public class ProjectIndex
    {
        public string currEditorSelectedDialogueGuid;

        public string projectName;
        public string localizationDirectoryName = "";
        public string lastSaveTime;
        public string outspokenVersion;
        public string unityVersion;
        public string system;
        public bool filenamesPrefixedByIndex;

        public string[] languages;
        public LocalizationFormat localizationFormat;
        public ProjectCSVOptions csvOptions;
        public string projectReferencesResourceId;

        public ChoiceMode choiceMode;
        public int maxChoicesToReturn;
        public RandomBehaviour randomBehaviour;

        public NoteNodeBehaviour noteNodeBehaviour;
        public NoteNodeEnterCondition noteNodeEnterCondition;
        public string projectNotes;
        public CollectionIndex[] collections;

        public ProjectIndex(
            string projectName, string[] languages,
            LocalizationFormat localizationFormat, ProjectCSVOptions csvOptions,
            string projectReferencesResourceId, int totCollections, bool versioningCompatibility, string projectNotes,
            ChoiceMode choiceMode, int maxChoicesToReturn, RandomBehaviour randomBehaviour,
            NoteNodeBehaviour noteNodeBehaviour, NoteNodeEnterCondition noteNodeEnterCondition,
            string currEditorSelectedDialogueGuid
        ) {
            this.projectName = projectName;
            this.languages = languages;
            this.localizationFormat = localizationFormat;
            this.csvOptions = csvOptions;
            this.projectReferencesResourceId = projectReferencesResourceId;
            this.projectNotes = projectNotes;
            this.choiceMode = choiceMode;
            this.maxChoicesToReturn = maxChoicesToReturn;
            this.randomBehaviour = randomBehaviour;
            this.noteNodeBehaviour = noteNodeBehaviour;
            this.noteNodeEnterCondition = noteNodeEnterCondition;
            this.currEditorSelectedDialogueGuid = currEditorSelectedDialogueGuid;

            // With versioningCompatibility, save time, Unity version and system are written as "-"
            // and stay the same from save to save; otherwise they hold the current time and the
            // running Unity and operating system.
            lastSaveTime = versioningCompatibility ? "-" : DateTime.Now.ToString();
            outspokenVersion = "1.2.660";
            unityVersion = versioningCompatibility ? "-" : Application.unityVersion;
            system = versioningCompatibility ? "-" : SystemInfo.operatingSystem;
            // Allocated with totCollections null entries; every slot must be filled before the
            // lookups below run, since they dereference each entry.
            collections = new CollectionIndex[totCollections];
        }

        // Returns a file's relative path, starting from the project folder.
        // WARNING: doesn't work with ProjectIndexEditor, which still contains the old values
        public string GetRelativeFilepathByGuid(string dialogueGuid)
        {
            // Returns folder/file for the first dialogue with the guid; e.g. collection prefix 01_
            // and name Intro with dialogue prefix 02_ and name Start give 01_Intro/02_Start.txt.
            // Null when no dialogue matches.
            foreach (CollectionIndex cr in collections) {
                foreach (DialogueIndex dr in cr.dialogues) {
                    if (dr.guid == dialogueGuid) return cr.GetFolderName() + "/" + dr.GetFileName();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the guid of the next dialogue in sequence.
        /// Returns NULL if the given dialogue is the last one.
        /// </summary>
        /// <param name="fromDialogue">The dialogue from which to get the next one</param>
        /// <param name="withinSameCollection">If TRUE, will only return dialogues in the same collection</param>
        public string GetNextDialogueGuid(Dialogue fromDialogue, bool withinSameCollection = false)
        {
            // A dialogue that is not in the index gives null.
            CollectionAndDialogueIndexes indexes = GetCollectionAndDialogueIndexes(fromDialogue);
            if (indexes.collection == -1) return null;

            // Current dialogue is last one in collection
            if (indexes.dialogue == collections[indexes.collection].dialogues.Length - 1) {
                // No more collections, or collection locked
                if (withinSameCollection || indexes.collection == collections.Length - 1) return null;
                // Skips empty collections and returns the first dialogue of the next non-empty
                // one. Example: collections A [d0, d1], B [], C [d5]; from d1 the loop passes B
                // and returns d5, while withinSameCollection gives null.
                for (int i = indexes.collection + 1; i < collections.Length; ++i) {
                    if (collections[i].dialogues.Length > 0) return collections[i].dialogues[0].guid;
                }
                return null;
            }
            // Not the last dialogue in its collection, so the next one in the same collection is
            // returned.
            return collections[indexes.collection].dialogues[indexes.dialogue + 1].guid;
        }

        /// <summary>
        /// Returns the guid of the previous dialogue in sequence.
        /// Returns NULL if the given dialogue is the first one.
        /// </summary>
        /// <param name="fromDialogue">The dialogue from which to get the previous one</param>
        /// <param name="withinSameCollection">If TRUE, will only return dialogues in the same collection</param>
        public string GetPrevDialogueGuid(Dialogue fromDialogue, bool withinSameCollection = false)
        {
            CollectionAndDialogueIndexes indexes = GetCollectionAndDialogueIndexes(fromDialogue);
            if (indexes.collection == -1) return null;

            // Current dialogue is first one in collection
            if (indexes.dialogue == 0) {
                // No more collections, or collection locked
                if (withinSameCollection || indexes.collection == 0) return null;
                // Walks backwards past empty collections and returns the last dialogue of the
                // nearest earlier non-empty one; from d5 in the example above that is d1.
                for (int i = indexes.collection - 1; i > -1; --i) {
                    CollectionIndex c = collections[i];
                    if (c.dialogues.Length > 0) return c.dialogues[c.dialogues.Length - 1].guid;
                }
                return null;
            }
            return collections[indexes.collection].dialogues[indexes.dialogue - 1].guid;
        }

        // Returns the collection and dialogue indexes of the given dialogue
        CollectionAndDialogueIndexes GetCollectionAndDialogueIndexes(Dialogue fromDialogue)
        {
            // Scans collections in order, then each collection's dialogues; returns (-1, -1) when
            // no dialogue has the guid, which the callers treat as not found.
            for (int i = 0; i < collections.Length; ++i) {
                CollectionIndex cIndex = collections[i];
                for (int j = 0; j < cIndex.dialogues.Length; ++j) {
                    if (cIndex.dialogues[j].guid == fromDialogue.guid) return new CollectionAndDialogueIndexes(i, j);
                }
            }
            return new CollectionAndDialogueIndexes(-1, -1);
        }
    }

    [Serializable]
    public class ProjectCSVOptions
    {
        /// <summary>
        /// Flags for optional extra CSV columns, plus the languages that should not get them; this
        /// type only stores them as given.
        /// </summary>
        public bool addPreviousNodeColumn;
        public bool addNodeTypeColumn;
        public bool addCommentColumn;
        public bool addActorColumn;
        public string[] dontAddExtraColumnsToLanguages;

        public ProjectCSVOptions(bool addPreviousNodeColumn, bool addNodeTypeColumn, bool addCommentColumn, bool addActorColumn, string[] dontAddExtraColumnsToLanguages)
        {
            this.addPreviousNodeColumn = addPreviousNodeColumn;
            this.addNodeTypeColumn = addNodeTypeColumn;
            this.addCommentColumn = addCommentColumn;
            this.addActorColumn = addActorColumn;
            this.dontAddExtraColumnsToLanguages = dontAddExtraColumnsToLanguages;
        }
    }

    [Serializable]
    public class CollectionIndex
    {
        public string systemGuid;
        public string guid;
        public string name;
        public CollectionType type;
        public string prefix;

        public Color color;
        public CollectionDecorationType decoration;
        public Color decorationColor;
        public string comment;

        public DialogueIndex[] dialogues;

        public CollectionIndex(CollectionType type, string systemGuid, string guid, string name, string prefix, Color color, CollectionDecorationType decoration, Color decorationColor, string comment)
        {
            this.type = type;
            this.systemGuid = systemGuid;
            this.guid = guid;
            this.name = name;
            this.prefix = prefix;
            this.color = color;
            this.decoration = decoration;
            this.decorationColor = decorationColor;
            this.comment = comment;
        }

        /// <summary>
        /// Prefix then name with no separator; e.g. 01_ and Intro give 01_Intro.
        /// </summary>
        public string GetFolderName()
        {
            return string.Format("{0}{1}", prefix, name);
        }
    }

    [Serializable]
    public class DialogueIndex
    {
        public string systemGuid;
        public string guid;
        public string name;
        public string prefix;
        public Vector2 areaShift;

        public DialogueIndex(string systemGuid, string guid, string name, string prefix, Vector2 areaShift)
        {
            this.systemGuid = systemGuid;
            this.guid = guid;
            this.name = name;
            this.prefix = prefix;
            this.areaShift = areaShift;
        }

        /// <summary>
        /// Prefix, name and .txt; e.g. 02_ and Start give 02_Start.txt.
        /// </summary>
        public string GetFileName()
        {
            return string.Format("{0}{1}.txt", prefix, name);
        }
    }

    // ===================================================================================
    // INTERNAL CLASSES ----------------------------------------------------------------

    struct CollectionAndDialogueIndexes
    {
        /// <summary>
        /// -1 in both fields means the dialogue was not found.
        /// </summary>
        public int collection;
        public int dialogue;

        public CollectionAndDialogueIndexes(int collection, int dialogue)
        {
            this.collection = collection;
            this.dialogue = dialogue;
        }
    }
}
