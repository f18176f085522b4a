/*
 * Describes dialogue variables and the references that read, assign and compare them in the global
 * OutspokenVars store. A DialogueVar holds a variable's id, type and GUID. A DialogueVarReference
 * finds its target through OutspokenVars.ByGuid using the inherited guid, plus compareToVarGuid
 * when comparing two variables. It caches each lookup once it succeeds, then either writes its
 * stored literal into the store or evaluates a comparison. Reads and writes go through the
 * variable's id, not its GUID.
 */
using System;
using DG.Outspoken.Core.SaveSystem;
using JetBrains.Annotations;

namespace DG.Outspoken
{
    [Serializable]
    public class DialogueVar
    {
        /// <summary>
        /// Key under which the value lives in OutspokenVars; DialogueVarReference passes this id,
        /// not guid, to every get and set call.
        /// </summary>
        public string id = "";
        public DialogueVarType type;
        public bool isGetter;
        public string guid;
        public int index;

        public const string VarGroupColorPrefix = " COL:[[#";
        public const string VarGroupColorSuffix = "]]";
        public const int VarGroupColorLength = 16;

        public string comment;
        
        public string editor_getterStr;

        /// <summary>
        /// Each instance built through this constructor gets a new random GUID string, the key
        /// DialogueVarReference later hands to OutspokenVars.ByGuid.
        /// </summary>
        public DialogueVar()
        {
            guid = Guid.NewGuid().ToString();
        }

        internal bool IsIgnored()
        {
            return IsIgnoredType(type);
        }

        /// <summary>
        /// Unset, Group, GroupEnd and Separator are reported as ignored; every other type is not.
        /// </summary>
        internal static bool IsIgnoredType(DialogueVarType type)
        {
            return type == DialogueVarType.Unset
                || type == DialogueVarType.Group
                || type == DialogueVarType.GroupEnd
                || type == DialogueVarType.Separator;
        }
    }

    /// <summary>Used to assign or compare variables in dialogues</summary>
    [Serializable]
    public class DialogueVarReference : Core.OutspokenReference
    {
        public enum VarMode
        {
            Simple = 0,
            Set = 1,
            Compare = 2
        }

        /// <summary>
        /// EvaluateComparison handles Equal and Unequal for every value type, and Greater, Lesser,
        /// GreaterOrEqual and LessOrEqual only for Float and Int; any other operator, including the
        /// modify, logical and connective ones, makes it return false.
        /// </summary>
        public enum OperatorType
        {
            Unset,
            // MODIFY
            Assign,
            AddAndAssign,
            SubtractAndAssign,
            MultiplyAndAssign,
            DivideAndAssign,
            Increment,
            Decrement,
            // LOGICAL
            Not,
            And,
            Or,
            // COMPARE
            Equal,
            Unequal,
            Greater,
            Lesser,
            GreaterOrEqual,
            LessOrEqual,
            // CONNECTIVE
            Add,
            Subtract,
            Multiply,
            Divide
        }

        /// <summary>
        /// Value compares the target against the matching literal field below; Variable compares it
        /// against the variable found through compareToVarGuid.
        /// </summary>
        public enum CompareMode
        {
            Value = 0,
            Variable = 1
        }

        /// <summary>
        /// Only stored here: neither AssignStoredValue nor EvaluateComparison reads varMode, so the
        /// caller decides which one applies.
        /// </summary>
        public VarMode varMode = VarMode.Set;
        public CompareMode compareMode;
        /// <summary>
        /// One literal per value type; AssignStoredValue and the Value comparison read only the
        /// field that matches the target variable's type, e.g. intVal for an Int variable.
        /// </summary>
        public bool boolVal;
        public string compareToVarGuid = "";
        public float floatVal;
        public int intVal;
        public string stringVal = "";
        
        public OperatorType operatorType = OperatorType.Equal;
        
        /// <summary>
        /// Lookup cache filled by Get(bool). The flags are set only after a successful lookup, so a
        /// failed lookup is retried on the next call, while a found variable is kept even if guid
        /// or compareToVarGuid change afterwards.
        /// </summary>
        [NonSerialized] DialogueVar _var;
        [NonSerialized] DialogueVar _compareToVar;
        [NonSerialized] bool _found, _compareToFound;

        /// <summary>
        /// Sets varMode only; the other fields keep their initializers, so operatorType starts as
        /// Equal and compareMode as Value.
        /// </summary>
        public DialogueVarReference(VarMode varMode)
        {
            this.varMode = varMode;
        }
        
        // ===================================================================
        // METHODS

        [CanBeNull]
        public DialogueVar Get()
        {
            // The public entry resolves only the main target, never the comparison variable.
            return Get(false);
        }

        /// <summary>
        /// Writes the literal matching the target's type into OutspokenVars under its id, replacing
        /// whatever was there. operatorType is not consulted, and a missing target or a non-value
        /// type such as Group leaves the store untouched.
        /// </summary>
        public void AssignStoredValue()
        {
            DialogueVar var = Get(false);
            if (var == null) return;
            
            switch (var.type) {
            case DialogueVarType.Bool:
                OutspokenVars.SetBool(var.id, boolVal);
                break;
            case DialogueVarType.Float:
                OutspokenVars.SetFloat(var.id, floatVal);
                break;
            case DialogueVarType.Int:
                OutspokenVars.SetInt(var.id, intVal);
                break;
            case DialogueVarType.String:
                OutspokenVars.SetString(var.id, stringVal);
                break;
            }
        }

        /// <summary>
        /// Reads the target's current value from OutspokenVars with the getter for its own type and
        /// compares it with a literal or a second variable. A missing target, an unsupported
        /// operator or a non-value type all yield false rather than an exception. Example: an Int
        /// target holding 5, with GreaterOrEqual and intVal 5, gives true.
        /// </summary>
        public bool EvaluateComparison()
        {
            bool result;
            DialogueVar var = Get(false);
            if (var == null) return false;
            switch (compareMode) {
            case CompareMode.Value:
                switch (var.type) {
                case DialogueVarType.Bool:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetBool(var.id) == boolVal;
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetBool(var.id) != boolVal;
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.Float:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        // Float equality uses Mathf.Approximately, so values within a tiny
                        // tolerance of each other count as equal, and Unequal is its exact
                        // negation.
                        result = UnityEngine.Mathf.Approximately(OutspokenVars.GetFloat(var.id), floatVal);
                        break;
                    case OperatorType.Unequal:
                        result = !UnityEngine.Mathf.Approximately(OutspokenVars.GetFloat(var.id), floatVal);
                        break;
                    case OperatorType.Greater:
                        result = OutspokenVars.GetFloat(var.id) > floatVal;
                        break;
                    case OperatorType.GreaterOrEqual:
                        result = OutspokenVars.GetFloat(var.id) >= floatVal;
                        break;
                    case OperatorType.Lesser:
                        result = OutspokenVars.GetFloat(var.id) < floatVal;
                        break;
                    case OperatorType.LessOrEqual:
                        result = OutspokenVars.GetFloat(var.id) <= floatVal;
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.Int:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetInt(var.id) == intVal;
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetInt(var.id) != intVal;
                        break;
                    case OperatorType.Greater:
                        result = OutspokenVars.GetInt(var.id) > intVal;
                        break;
                    case OperatorType.GreaterOrEqual:
                        result = OutspokenVars.GetInt(var.id) >= intVal;
                        break;
                    case OperatorType.Lesser:
                        result = OutspokenVars.GetInt(var.id) < intVal;
                        break;
                    case OperatorType.LessOrEqual:
                        result = OutspokenVars.GetInt(var.id) <= intVal;
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.String:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetString(var.id) == stringVal;
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetString(var.id) != stringVal;
                        break;
                    default:
                        return false;
                    }
                    break;
                default:
                    return false;
                }
                break;
            case CompareMode.Variable:
                // The second variable is resolved through its own cache slot; if it cannot be
                // found the comparison is false.
                DialogueVar compareToVar = Get(true);
                if (compareToVar == null) return false;
                // The branch and the getters are chosen by the first variable's type only:
                // comparing an Int target with a Float variable reads both through GetInt, leaving
                // any conversion of the second value to OutspokenVars.
                switch (var.type) {
                case DialogueVarType.Bool:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetBool(var.id) == OutspokenVars.GetBool(compareToVar.id);
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetBool(var.id) != OutspokenVars.GetBool(compareToVar.id);
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.Float:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = UnityEngine.Mathf.Approximately(OutspokenVars.GetFloat(var.id), OutspokenVars.GetFloat(compareToVar.id));
                        break;
                    case OperatorType.Unequal:
                        result = !UnityEngine.Mathf.Approximately(OutspokenVars.GetFloat(var.id), OutspokenVars.GetFloat(compareToVar.id));
                        break;
                    case OperatorType.Greater:
                        result = OutspokenVars.GetFloat(var.id) > OutspokenVars.GetFloat(compareToVar.id);
                        break;
                    case OperatorType.GreaterOrEqual:
                        result = OutspokenVars.GetFloat(var.id) >= OutspokenVars.GetFloat(compareToVar.id);
                        break;
                    case OperatorType.Lesser:
                        result = OutspokenVars.GetFloat(var.id) < OutspokenVars.GetFloat(compareToVar.id);
                        break;
                    case OperatorType.LessOrEqual:
                        result = OutspokenVars.GetFloat(var.id) <= OutspokenVars.GetFloat(compareToVar.id);
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.Int:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetInt(var.id) == OutspokenVars.GetInt(compareToVar.id);
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetInt(var.id) != OutspokenVars.GetInt(compareToVar.id);
                        break;
                    case OperatorType.Greater:
                        result = OutspokenVars.GetInt(var.id) > OutspokenVars.GetInt(compareToVar.id);
                        break;
                    case OperatorType.GreaterOrEqual:
                        result = OutspokenVars.GetInt(var.id) >= OutspokenVars.GetInt(compareToVar.id);
                        break;
                    case OperatorType.Lesser:
                        result = OutspokenVars.GetInt(var.id) < OutspokenVars.GetInt(compareToVar.id);
                        break;
                    case OperatorType.LessOrEqual:
                        result = OutspokenVars.GetInt(var.id) <= OutspokenVars.GetInt(compareToVar.id);
                        break;
                    default:
                        return false;
                    }
                    break;
                case DialogueVarType.String:
                    switch (operatorType) {
                    case OperatorType.Equal:
                        result = OutspokenVars.GetString(var.id) == OutspokenVars.GetString(compareToVar.id);
                        break;
                    case OperatorType.Unequal:
                        result = OutspokenVars.GetString(var.id) != OutspokenVars.GetString(compareToVar.id);
                        break;
                    default:
                        return false;
                    }
                    break;
                default:
                    return false;
                }
                break;
            default:
                return false;
            }
            // Every path that reaches here assigned result inside a case; all other paths returned
            // false earlier.
            return result;
        }

        /// <summary>
        /// Resolves the target (false) or the comparison variable (true) by GUID and caches the
        /// result in the matching field and flag. On failure it logs an error and returns null
        /// without caching.
        /// </summary>
        [CanBeNull]
        DialogueVar Get(bool isCompareToVar)
        {
            DialogueVar res;
            if ((isCompareToVar && !_compareToFound) || (!isCompareToVar && !_found)) {
                // Start caching var
                DialogueVar v = OutspokenVars.ByGuid(isCompareToVar ? compareToVarGuid : guid);
                if (v == null) {
                    Core.Logging.Outlogger.IntLogError("DialogueVarReference", (isCompareToVar ? "CompareTo" : "Global") + " DialogueVar could not be found");
                    return null;
                }
                if (isCompareToVar) {
                    res = _compareToVar = v;
                    _compareToFound = true;
                } else {
                    res = _var = v;
                    _found = true;
                }
            } else {
                res = isCompareToVar ? _compareToVar : _var;
            }
            return res;
        }
    }
}
