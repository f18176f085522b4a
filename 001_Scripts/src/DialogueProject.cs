/*
 * Builds one DialogueCollection per CollectionIndex of the project index, and each collection
 * subscribes to OutspokenNotifier when it is created. LoadAll starts a coroutine on
 * OutspokenManager.component that loads the Standard collections one after another. Dispose undoes
 * the subscriptions of all collections.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using UnityEngine;

namespace DG.Outspoken {
    /// <summary>
    /// Holds all the contents of the currently loaded project
    /// </summary>
    public class DialogueProject
    {
        public readonly List<DialogueCollection> collections = new List<DialogueCollection>();

        /// <summary>
        /// Non-null while CO_LoadAll runs. LoadAll uses it to refuse overlapping calls, and
        /// CO_LoadAll resets it once all collections are done.
        /// </summary>
        IEnumerator _coLoadAll;
        IEnumerator _coLoadAllInCollection;

        internal DialogueProject(ProjectIndex projectIndex)
        {
            foreach (CollectionIndex cIndex in projectIndex.collections) {
                collections.Add(new DialogueCollection(cIndex));
            }
        }

        public YieldInstruction LoadAll()
        {
            if (_coLoadAll != null) {
                Outlogger.IntLogWarning("DialogueProject.LoadAll", "LoadAll coroutine is already running, ignoring additional calls");
                return null;
            }
            _coLoadAll = CO_LoadAll();
            return OutspokenManager.component.StartCoroutine(_coLoadAll);
        }
		
        public DialogueCollection GetCollectionByGuid(string guid)
        {
            for (int i = 0; i < collections.Count; ++i) {
                if (collections[i].guid == guid) return collections[i];
            }
            return null;
        }
        
        #region Internal Methods

        /// <summary>
        /// Unsubscribes each collection from OutspokenNotifier.OnDialogueStep; without it, the
        /// static event keeps old collections alive and still dispatching.
        /// </summary>
        internal void Dispose()
        {
            foreach (DialogueCollection collection in collections) {
                collection.Dispose();
            }
        }

        #endregion
        
        #region Class Methods

        IEnumerator CO_LoadAll()
        {
            foreach (DialogueCollection collection in collections) {
                switch (collection.type) {
                    case CollectionType.Standard:
                        // Yielding the collection's coroutine makes each collection finish before
                        // the next starts. Other collection types are skipped.
                        yield return collection.LoadAllDialogues();
                        break;
                }
            }
            _coLoadAll = null;
        }

        #endregion
    }
}
