using System.Collections.Generic;

namespace DG.Outspoken
{
    /// <summary>
    /// Most variables can be accessed using a field-comparator pattern, like "$name$=John", "$count$&gt;0", "$isHappy$".<para/>
    /// Special variables, on the other hand, can be of any type depending on the context used.<para/>
    /// For example:<para/>
    /// "$count$++" will return an int<para/>
    /// "$count$==0" as block condition can be used as a bool
    /// </summary>
    static public class OutspokenSpecialVars
    {
        #region Constants

        const string _NodeEnterCount = "$count$"; // int
        const string _NodeActorName = "$name$"; // string
        const string _NodeActorGender = "$gender$"; // string (as a string) or int (as an int, or as a bool if using it as a condition)

        #endregion

        #region Structs

        /// <summary>
        /// Pairs the type a special var reports normally with the type it reports when read as a
        /// block condition. In the table below, only $gender$ has two different types.
        /// </summary>
        struct FlexibleVarType
        {
            public DialogueVarType defaultType; // Use this if not using it as a condition
            public DialogueVarType asBlockConditionType; // Use this if using it as a condition

            public FlexibleVarType(DialogueVarType defaultType, DialogueVarType asBlockConditionType)
            {
                this.defaultType = defaultType;
                this.asBlockConditionType = asBlockConditionType;
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// Lookup is an exact key match that includes the surrounding dollar signs. Any id that is
        /// not in the table reports Unset.
        /// </summary>
        internal static DialogueVarType GetType(string id, bool evaluateAsBlockCondition = false)
        {
            if (!_IdToVarType.ContainsKey(id)) return DialogueVarType.Unset;
            return evaluateAsBlockCondition ? _IdToVarType[id].asBlockConditionType : _IdToVarType[id].defaultType;
        }

        internal static bool GetBool(DialogueNode node, string id, bool evaluateAsBlockCondition = false)
        {
            return false;
        }
        /// <summary>
        /// A null node gives null, a node without an actor gives an empty string, and an unknown id
        /// also gives an empty string.
        /// </summary>
        internal static string GetString(DialogueNode node, string id, bool evaluateAsBlockCondition = false)
        {
            switch (id) {
            case _NodeActorName: return node == null ? null : node.GetActor() == null ? "" : node.GetActor().name;
            case _NodeActorGender: return node == null ? null : node.GetActor() == null ? "" : node.GetActor().gender.ToString();
            default: return "";
            }
        }
        internal static int GetInt(DialogueNode node, string id, bool evaluateAsBlockCondition = false)
        {
            switch (id) {
            // As a block condition the count reads one lower, so a node.count of 3 gives 2 in a
            // condition and 3 everywhere else.
            case _NodeEnterCount: return node == null ? 0 : evaluateAsBlockCondition ? node.count - 1 : node.count;
            // Gender comes back as its enum number only when evaluated as a block condition. In
            // every other case this returns 0.
            case _NodeActorGender: return node == null || !evaluateAsBlockCondition ? 0 : node.GetActor() == null ? 0 : (int)node.GetActor().gender;
            default: return 0;
            }
        }
        internal static float GetFloat(DialogueNode node, string id, bool evaluateAsBlockCondition = false)
        {
            return 0;
        }

        #endregion

        #region Fields (private)

        /// <summary>
        /// Keys must match the constants used by the getters' switches. A new special var needs an
        /// entry here and a case in each getter that should return it.
        /// </summary>
        static readonly Dictionary<string, FlexibleVarType> _IdToVarType = new Dictionary<string, FlexibleVarType>() {
            { _NodeEnterCount, new FlexibleVarType(DialogueVarType.Int, DialogueVarType.Int) },
            { _NodeActorName, new FlexibleVarType(DialogueVarType.String, DialogueVarType.String) },
            { _NodeActorGender, new FlexibleVarType(DialogueVarType.String, DialogueVarType.Int) }
        };

        #endregion
    }
}
