using System.Collections.Generic;
using System.Text;

namespace DG.Outspoken
{
    /// <summary>
    /// Variables changed by a text (passed by <see cref="OutspokenNotifier.OnVarsChanged"/>).<para/>
    /// NEVER store it: the same instance is reused each time
    /// </summary>
    public class ChangedVarsSummary
    {
        public class VarData
        {
            public readonly string id;
            public readonly bool isLocal;
            /// <summary>Value before the change</summary>
            public string prevValue;
            /// <summary>Value after the change</summary>
            public string value;

            public VarData(string id, bool isLocal, string value)
            {
                this.id = id;
                this.isLocal = isLocal;
                // Both values start out equal. If later changes bring the value back to where it
                // began, Sanitize drops the entry.
                prevValue = this.value = value;
            }

            /// <summary>Sets the value after the change</summary>
            public VarData SetStringValue(string newValue)
            {
                value = newValue;
                return this;
            }

            public override string ToString()
            {
                return string.Format("{0}{1}: \"{2}\" → \"{3}\"", isLocal ? "(local) " : "", id, prevValue, value);
            }
        }

        public readonly List<VarData> changedVars = new List<VarData>();

        public bool hasChangedVars { get { return changedVars.Count > 0; } }

        internal void Clear()
        {
            changedVars.Clear();
        }

        /// <summary>
        /// Merges multiple changes of the same var (keeping the first previous value and the last value)
        /// and removes the vars that eventually didn't change
        /// </summary>
        internal void Sanitize()
        {
            // The first entry keeps its prevValue and takes each later value. Example: x "1"→"2"
            // then x "2"→"1" merges into "1"→"1", which the next loop removes.
            for (int i = 0; i < changedVars.Count; ++i) {
                VarData data = changedVars[i];
                for (int j = i + 1; j < changedVars.Count; ++j) {
                    VarData other = changedVars[j];
                    // A local var and a global var with the same id stay as separate entries.
                    if (other.id != data.id || other.isLocal != data.isLocal) continue;
                    data.value = other.value;
                    changedVars.RemoveAt(j);
                    // Stepping back rechecks the item that shifted into slot j after RemoveAt.
                    --j;
                }
            }
            // This runs backwards so that RemoveAt does not skip the next entry.
            for (int i = changedVars.Count - 1; i > -1; --i) {
                if (changedVars[i].value == changedVars[i].prevValue) changedVars.RemoveAt(i);
            }
        }

        public override string ToString()
        {
            StringBuilder strb = new StringBuilder();
            foreach (VarData data in changedVars) {
                if (strb.Length > 0) strb.Append('\n');
                strb.Append(data);
            }
            return strb.ToString();
        }
    }
}
