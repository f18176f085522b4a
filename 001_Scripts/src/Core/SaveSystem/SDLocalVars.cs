using System;
using System.Collections.Generic;

namespace DG.Outspoken.Core.SaveSystem
{
    /// <summary>
    /// Used to save OutspokenLocalVars (the data will be saved with the relative DialogueNode)
    /// </summary>
    [Serializable]
    internal class SDLocalVars
    {
        public List<string> ids = new List<string>();
        public List<DialogueVarType> types = new List<DialogueVarType>();
        public List<int> indexInTypeList = new List<int>();
        public List<bool> boolVals = new List<bool>();
        public List<string> stringVals = new List<string>();
        public List<int> intVals = new List<int>();
        public List<float> floatVals = new List<float>();

        /// <summary>
        /// SaveInto on the given local vars fills this instance's lists, so the object is complete
        /// once construction returns.
        /// </summary>
        public SDLocalVars(OutspokenLocalVars localVars)
        {
            localVars.SaveInto(this);
        }
    }
}
