using System;
using DG.Outspoken.Core;

namespace DG.Outspoken {
    /// <summary>
    /// Serializable reference to a DialogueCollection.
    /// Use <code>DialogueCollectionReference.GetCollection</code> to retrieve its data
    /// </summary>
    [Serializable]
    public class DialogueCollectionReference : OutspokenReference {
        /// <summary>
        /// Returns the collection referenced by this instance or NULL if none is found
        /// </summary>
        public DialogueCollection GetCollection()
        {
            // Linear search through the current project's collections. If guids repeat, the first
            // match in list order is returned.
            for (int i = 0; i < OutspokenManager.currProject.collections.Count; ++i) {
                DialogueCollection collection = OutspokenManager.currProject.collections[i];
                if (collection.guid == guid) return collection;
            }
            return null;
        }
    }
}
