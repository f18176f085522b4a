/*
 * Reads and writes a variable named in a statement, routing each call to one of three stores
 * chosen at construction. Special variables go through OutspokenSpecialVars with the statement's
 * node, project-declared globals through OutspokenVars, and any other id through the statement's
 * local vars. Parse_SecondPass checks varType, isLocal and isSpecial to accept an assignment or to
 * type an expression.
 */
using DG.Outspoken.Core.DeStringParser.StringBlockSystem;
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    /// <summary>
    /// A variable inside a statement: a global variable (declared in the project's vars), a special variable ($count$, $name$, $gender$)
    /// or, if it's neither, a local variable of the dialogue
    /// </summary>
    internal class SEVariable : SEMember
    {
        public readonly string id;
        public readonly bool isLocal; // TRUE also for special variables, which belong to the node
        public readonly bool isSpecial;
        public DialogueVarType varType { get; private set; }

        public bool isNumber { get { return varType == DialogueVarType.Int || varType == DialogueVarType.Float; } }

        readonly bool _asBlockCondition; // Special variables have a different meaning inside block conditions

        public SEVariable(SEStatement statement, int startIndex, int endIndex, string id) : base(statement, SEMemberType.Variable, startIndex, endIndex)
        {
            this.id = id;
            // A leading '$' marks a special variable, and its type depends on whether it sits
            // inside a block condition.
            if (id[0] == '$') {
                isSpecial = isLocal = true;
                _asBlockCondition = statement is SEM_BlockStatement;
                varType = OutspokenSpecialVars.GetType(id, _asBlockCondition);
                // An unknown special id invalidates both this member and the whole statement, so
                // later parsing steps bail out early.
                if (varType == DialogueVarType.Unset) {
                    type = SEMemberType.Invalid;
                    invalidData = new InvalidTypeData(true, true, true);
                    statement.type = SEStatementType.Invalid;
                }
            } else {
                varType = OutspokenVars.GetType(id);
                // An id that isn't declared as a global falls back to the dialogue's local store,
                // which also supplies its type.
                if (varType == DialogueVarType.Unset) {
                    isLocal = true;
                    varType = statement.localVars.GetType(id);
                }
            }
        }

        /// <summary>Updates the type of a local variable with the one it currently has</summary>
        public void RetrieveAndStoreLocalVarType()
        {
            // Globals and specials keep the type found at construction. Only plain locals are
            // reread, because their setters change the type.
            if (isLocal && !isSpecial) varType = statement.localVars.GetType(id);
        }

        #region Get

        public override bool GetBool()
        {
            // When a special variable reads as an int (as $gender$ does in a block condition), the
            // bool, float and string getters derive from GetInt. For example, bool is TRUE only
            // for 1.
            if (isSpecial) {
                return varType == DialogueVarType.Int
                    ? GetInt() == 1
                    : OutspokenSpecialVars.GetBool(statement.node, id, _asBlockCondition);
            }
            return isLocal ? statement.localVars.GetBool(id) : OutspokenVars.GetBool(id);
        }

        public override int GetInt()
        {
            if (isSpecial) return OutspokenSpecialVars.GetInt(statement.node, id, _asBlockCondition);
            return isLocal ? statement.localVars.GetInt(id) : OutspokenVars.GetInt(id);
        }

        public override float GetFloat()
        {
            if (isSpecial) {
                return varType == DialogueVarType.Int
                    ? GetInt()
                    : OutspokenSpecialVars.GetFloat(statement.node, id, _asBlockCondition);
            }
            return isLocal ? statement.localVars.GetFloat(id) : OutspokenVars.GetFloat(id);
        }

        public override string GetString(bool ignoreMissingWarning = false)
        {
            // An int special is printed as its number, so 2 becomes "2".
            if (isSpecial) {
                return varType == DialogueVarType.Int
                    ? GetInt().ToString()
                    : OutspokenSpecialVars.GetString(statement.node, id, _asBlockCondition);
            }
            return isLocal ? statement.localVars.GetString(id, ignoreMissingWarning) : OutspokenVars.GetString(id);
        }

        #endregion

        #region Set

        /// <summary>
        /// Each local setter stores the type returned by the local store, so varType follows the
        /// value last written.
        /// </summary>
        public void SetBool(bool value)
        {
            if (isSpecial) LogReadOnly();
            else if (isLocal) varType = statement.localVars.SetBool(id, value);
            else OutspokenVars.SetBool(id, value);
        }

        public void SetInt(int value)
        {
            // A global declared as Float keeps its type when given an int: assigning 3 stores 3.0
            // through SetFloat.
            if (isSpecial) LogReadOnly();
            else if (isLocal) varType = statement.localVars.SetInt(id, value);
            else if (varType == DialogueVarType.Float) OutspokenVars.SetFloat(id, value);
            else OutspokenVars.SetInt(id, value);
        }

        public void SetFloat(float value)
        {
            if (isSpecial) LogReadOnly();
            else if (isLocal) varType = statement.localVars.SetFloat(id, value);
            else OutspokenVars.SetFloat(id, value);
        }

        public void SetString(string value)
        {
            if (isSpecial) LogReadOnly();
            else if (isLocal) varType = statement.localVars.SetString(id, value);
            else OutspokenVars.SetString(id, value);
        }

        /// <summary>
        /// Every write to a special variable ends here: a warning is logged and no store is
        /// written.
        /// </summary>
        void LogReadOnly()
        {
            Outlogger.IntLogWarning("SEVariable", string.Format("Special variable {0} is read-only", id));
        }

        #endregion
    }
}
