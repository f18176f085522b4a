/*
 * Keeps a dialogue's local variables keyed by string id, with one map from id to type and one
 * value dictionary per type (bool, string, int, float). Getters convert between types on read; for
 * missing ids or unparsable strings they log a warning and return a default. Setters overwrite in
 * place when the type matches and otherwise remove the id and re-add it under the new type, except
 * that int writes into a float stay float. The ids list records insertion order, which SaveInto
 * writes out as parallel lists and LoadFrom replays through the setters. When built with
 * editorVars, every store, create and set call returns without storing and warnings are
 * suppressed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Outspoken.Core.Logging;
using DG.Outspoken.Core.SaveSystem;

namespace DG.Outspoken
{
    /// <summary>Local var management associated to a dialogue</summary>
    public class OutspokenLocalVars
    {
        /// <summary>
        /// Ids in the order they were added or last re-typed; every id here is also in
        /// _IdToVarType, and SaveInto walks this list, so its order is the saved order.
        /// </summary>
        public readonly List<string> ids = new List<string>();

        readonly bool _editorVars; // Used to create editor-only vars for lazy visual editing - skip set and cast operations on this kind of var
        /// <summary>
        /// Type per id; every getter and setter branches on this map first, and the value itself
        /// sits in the dictionary for that type.
        /// </summary>
        readonly Dictionary<string, DialogueVarType> _IdToVarType = new Dictionary<string, DialogueVarType>();
        readonly Dictionary<string, bool> _IdToBoolValue = new Dictionary<string, bool>();
        readonly Dictionary<string, string> _IdToStringValue = new Dictionary<string, string>();
        readonly Dictionary<string, int> _IdToIntValue = new Dictionary<string, int>();
        readonly Dictionary<string, float> _IdToFloatValue = new Dictionary<string, float>();

        public OutspokenLocalVars(bool editorVars = false)
        {
            _editorVars = editorVars;
        }
        
        // ===================================================================
        // METHODS

        public bool Exists(string id)
        {
            return _IdToVarType.ContainsKey(id);
        }

        /// <summary>Creates an var or changes existing var to specified type (if different and overwriteIfDifferentType is set to TRUE),
        /// then returns the final type</summary>
        public DialogueVarType StoreVarAs(string id, DialogueVarType varType, bool overwriteIfDifferentType)
        {
            // In editor mode the requested type is echoed back and nothing is stored.
            if (_editorVars) return varType;
            
            if (_IdToVarType.ContainsKey(id)) {
                DialogueVarType oldType = _IdToVarType[id];
                if (overwriteIfDifferentType) {
                    if (oldType == varType) return varType;
                    // Float never narrows back to Int: requesting Int for a Float id keeps the
                    // Float and its value.
                    if (oldType == DialogueVarType.Float && varType == DialogueVarType.Int) return oldType;
                    if (oldType == DialogueVarType.Int && varType == DialogueVarType.Float) {
                        // Float upgrade
                        int v = GetInt(id);
                        _IdToIntValue.Remove(id);
                        _IdToFloatValue.Add(id, v);
                        _IdToVarType[id] = DialogueVarType.Float;
                        return varType;
                    }
                    // Any other type change discards the old value; the id is re-added below at
                    // the end of ids with the new type's default (false, empty string or zero).
                    _IdToVarType.Remove(id);
                    ids.Remove(id);
                    switch (oldType) {
                    case DialogueVarType.Bool:
                        _IdToBoolValue.Remove(id);
                        break;
                    case DialogueVarType.String:
                        _IdToStringValue.Remove(id);
                        break;
                    case DialogueVarType.Float:
                        _IdToFloatValue.Remove(id);
                        break;
                    case DialogueVarType.Int:
                        _IdToIntValue.Remove(id);
                        break;
                    }
                } else {
                    return oldType;
                }
            }
            
            // Only the four value types get a value entry; other types are recorded in the type
            // map and in ids alone.
            ids.Add(id);
            _IdToVarType.Add(id, varType);
            switch (varType) {
            case DialogueVarType.Bool:
                _IdToBoolValue.Add(id, false);
                break;
            case DialogueVarType.String:
                _IdToStringValue.Add(id, "");
                break;
            case DialogueVarType.Float:
                _IdToFloatValue.Add(id, 0);
                break;
            case DialogueVarType.Int:
                _IdToIntValue.Add(id, 0);
                break;
            }
            return varType;
        }
        
        /// <summary>
        /// Unlike StoreVarAs, overwrite resets the value to its default even when the type is
        /// unchanged, and without overwrite an existing id only logs a warning.
        /// </summary>
        [Obsolete("Use StoreVarAs instead")]
        public void CreateVar(string id, DialogueVarType varType, bool overwrite)
        {
            if (_editorVars) return;
            
            if (_IdToVarType.ContainsKey(id)) {
                if (overwrite) {
                    // Remove old var (if same type it'll be overwritten by the operations below)
                    DialogueVarType oldType = _IdToVarType[id];
                    _IdToVarType.Remove(id);
                    ids.Remove(id);
                    switch (oldType) {
                    case DialogueVarType.Bool:
                        _IdToBoolValue.Remove(id);
                        break;
                    case DialogueVarType.String:
                        _IdToStringValue.Remove(id);
                        break;
                    case DialogueVarType.Float:
                        _IdToFloatValue.Remove(id);
                        break;
                    case DialogueVarType.Int:
                        _IdToIntValue.Remove(id);
                        break;
                    }
                } else {
                    Outlogger.IntLogWarning("OutspokenLocalVars.CreateVar", string.Format("Variable already exists as {0} and won't be overwritten", _IdToVarType[id]));
                    return;
                }
            }
            ids.Add(id);
            _IdToVarType.Add(id, varType);
            switch (varType) {
            case DialogueVarType.Bool:
                _IdToBoolValue.Add(id, false);
                break;
            case DialogueVarType.String:
                _IdToStringValue.Add(id, "");
                break;
            case DialogueVarType.Float:
                _IdToFloatValue.Add(id, 0);
                break;
            case DialogueVarType.Int:
                _IdToIntValue.Add(id, 0);
                break;
            }
        }

        public DialogueVarType GetType(string id)
        {
            return _IdToVarType.ContainsKey(id) ? _IdToVarType[id] : DialogueVarType.Unset;
        }

        /// <summary>
        /// Formats any value as a string: floats use the invariant culture (1.5 gives "1.5") and
        /// bools give True or False. Any type other than String, Float or Int is read from the bool
        /// dictionary.
        /// </summary>
        public string GetValue(string id)
        {
            if (!_IdToVarType.ContainsKey(id)) {
                LogMissingVar("GetValue", id, "", "");
                return "";
            }

            switch (_IdToVarType[id]) {
            case DialogueVarType.String:
                return _IdToStringValue[id];
            case DialogueVarType.Float:
                return _IdToFloatValue[id].ToString(CultureInfo.InvariantCulture);
            case DialogueVarType.Int:
                return _IdToIntValue[id].ToString();
            default: // Bool
                return _IdToBoolValue[id].ToString();
            }
        }

        /// <summary>
        /// An Int is true only when it equals 1, so 2 gives false. A Float is truncated first, so
        /// 1.7 gives true and 0.9 gives false. Strings go through bool.TryParse, so "true" and
        /// "False" parse, but "1" logs a wrong-type warning and returns false.
        /// </summary>
        public bool GetBool(string id)
        {
            switch (GetType(id)) {
            case DialogueVarType.Bool:
                return _IdToBoolValue[id];
            case DialogueVarType.Int:
                return _IdToIntValue[id] == 1;
            case DialogueVarType.Float:
                return (int)_IdToFloatValue[id] == 1;
            case DialogueVarType.String:
                if (bool.TryParse(_IdToStringValue[id], out bool b)) return b;
                LogWrongVarType("GetBool", id, "string", "bool");
                return false;
            default:
                LogMissingVar("GetBool", id, "bool", false.ToString());
                return false;
            }
        }

        /// <summary>
        /// Floats truncate toward zero (-2.7 gives -2) and bools give 1 or 0; strings that
        /// int.TryParse rejects log a warning and return 0.
        /// </summary>
        public int GetInt(string id)
        {
            switch (GetType(id)) {
            case DialogueVarType.Int:
                return _IdToIntValue[id];
            case DialogueVarType.Float:
                return (int)_IdToFloatValue[id];
            case DialogueVarType.Bool:
                return _IdToBoolValue[id] ? 1 : 0;
            case DialogueVarType.String:
                if (int.TryParse(_IdToStringValue[id], out int n)) return n;
                LogWrongVarType("GetInt", id, "string", "int");
                return 0;
            default:
                LogMissingVar("GetInt", id, "int", 0.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Strings are parsed with the invariant culture, so "1.5" gives 1.5, while "1,5" fails,
        /// logs a warning and returns 0.
        /// </summary>
        public float GetFloat(string id)
        {
            switch (GetType(id)) {
            case DialogueVarType.Float:
                return _IdToFloatValue[id];
            case DialogueVarType.Int:
                return _IdToIntValue[id];
            case DialogueVarType.Bool:
                return _IdToBoolValue[id] ? 1.0f : 0.0f;
            case DialogueVarType.String:
                if (float.TryParse(_IdToStringValue[id], NumberStyles.Float, CultureInfo.InvariantCulture, out float n)) return n;
                LogWrongVarType("GetFloat", id, "string", "float");
                return 0f;
            default:
                LogMissingVar("GetFloat", id, "float", 0.0f.ToString(CultureInfo.InvariantCulture));
                return 0.0f;
            }
        }

        /// <summary>
        /// Each of the four value types converts to a string, so only a missing id or a non-value
        /// type falls to the default; ignoreMissingWarning silences only that warning.
        /// </summary>
        public string GetString(string id, bool ignoreMissingWarning = false)
        {
            switch (GetType(id)) {
            case DialogueVarType.String:
                return _IdToStringValue[id];
            case DialogueVarType.Int:
                return _IdToIntValue[id].ToString();
            case DialogueVarType.Float:
                return _IdToFloatValue[id].ToString(CultureInfo.InvariantCulture);
            case DialogueVarType.Bool:
                return _IdToBoolValue[id].ToString();
            default:
                if (!ignoreMissingWarning) LogMissingVar("GetString", id, "string", "");
                return "";
            }
        }

        /// <summary>
        /// Setters return the type the id holds afterwards, or Unset in editor mode, where nothing
        /// is written. An existing id of another type is removed and re-added at the end of ids.
        /// </summary>
        public DialogueVarType SetBool(string id, bool value)
        {
            if (_editorVars) return DialogueVarType.Unset;
            
            DialogueVarType type = GetType(id);

            if (type == DialogueVarType.Bool) _IdToBoolValue[id] = value;
            else {
                RemoveIdIfExists(id);
                ids.Add(id);
                _IdToVarType.Add(id, DialogueVarType.Bool);
                _IdToBoolValue.Add(id, value);
            }
            return DialogueVarType.Bool;
        }

        public DialogueVarType SetInt(string id, int value)
        {
            if (_editorVars) return DialogueVarType.Unset;
            
            DialogueVarType type = GetType(id);

            switch (type) {
            case DialogueVarType.Int:
                _IdToIntValue[id] = value;
                return DialogueVarType.Int;
            // An Int write into a Float keeps the Float: SetInt with 4 on a Float holding 2.5
            // leaves Float 4.0f and returns Float. The reverse does not hold, since SetFloat on an
            // Int replaces it with a Float.
            case DialogueVarType.Float: // Float upgrade
                _IdToFloatValue[id] = value;
                return DialogueVarType.Float;
            default:
                RemoveIdIfExists(id);
                ids.Add(id);
                _IdToVarType.Add(id, DialogueVarType.Int);
                _IdToIntValue.Add(id, value);
                return DialogueVarType.Int;
            }
        }

        public DialogueVarType SetFloat(string id, float value)
        {
            if (_editorVars) return DialogueVarType.Unset;
            
            DialogueVarType type = GetType(id);

            if (type == DialogueVarType.Float) _IdToFloatValue[id] = value;
            else {
                RemoveIdIfExists(id);
                ids.Add(id);
                _IdToVarType.Add(id, DialogueVarType.Float);
                _IdToFloatValue.Add(id, value);
            }
            return DialogueVarType.Float;
        }

        public DialogueVarType SetString(string id, string value)
        {
            if (_editorVars) return DialogueVarType.Unset;
            
            DialogueVarType type = GetType(id);
            if (type == DialogueVarType.String) _IdToStringValue[id] = value;
            else {
                RemoveIdIfExists(id);
                ids.Add(id);
                _IdToVarType.Add(id, DialogueVarType.String);
                _IdToStringValue.Add(id, value);
            }
            return DialogueVarType.String;
        }

        /// <summary>
        /// Empties the order list and every map together, so none of them keeps ids the others have
        /// dropped.
        /// </summary>
        internal void Clear()
        {
            ids.Clear();
            _IdToVarType.Clear();
            _IdToBoolValue.Clear();
            _IdToStringValue.Clear();
            _IdToIntValue.Clear();
            _IdToFloatValue.Clear();
        }

        /// <summary>
        /// Appends to data without clearing it, writing each id, its type and the index of its
        /// value in the list for that type. Example: a Bool, b Int, c Bool gives boolVals [a, c],
        /// intVals [b] and indexInTypeList [0, 0, 1]; types with no value get -1.
        /// </summary>
        internal void SaveInto(SDLocalVars data)
        {
            for (int i = 0; i < ids.Count; ++i) {
                string id = ids[i];
                DialogueVarType type = _IdToVarType[id];
                
                data.ids.Add(id);
                data.types.Add(type);
                
                switch (type) {
                case DialogueVarType.Bool:
                    data.boolVals.Add(GetBool(id));
                    data.indexInTypeList.Add(data.boolVals.Count - 1);
                    break;
                case DialogueVarType.String:
                    data.stringVals.Add(GetString(id));
                    data.indexInTypeList.Add(data.stringVals.Count - 1);
                    break;
                case DialogueVarType.Int:
                    data.intVals.Add(GetInt(id));
                    data.indexInTypeList.Add(data.intVals.Count - 1);
                    break;
                case DialogueVarType.Float:
                    data.floatVals.Add(GetFloat(id));
                    data.indexInTypeList.Add(data.floatVals.Count - 1);
                    break;
                default:
                    data.indexInTypeList.Add(-1);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Clears everything, then replays each entry through the setters, which append to ids and
        /// so restore the saved order. The lists in data must be aligned. Entries whose type has no
        /// value are skipped, so their -1 index is never read. In editor mode the setters store
        /// nothing.
        /// </summary>
        internal void LoadFrom(SDLocalVars data)
        {
            Clear();
            for (int i = 0; i < data.ids.Count; ++i) {
                string id = data.ids[i];
                DialogueVarType type = data.types[i];
                int index = data.indexInTypeList[i];
                switch (type) {
                case DialogueVarType.Bool:
                    SetBool(id, data.boolVals[index]);
                    break;
                case DialogueVarType.String:
                    SetString(id, data.stringVals[index]);
                    break;
                case DialogueVarType.Int:
                    SetInt(id, data.intVals[index]);
                    break;
                case DialogueVarType.Float:
                    SetFloat(id, data.floatVals[index]);
                    break;
                }
            }
        }
        
        // ===================================================================
        // INTERNAL METHODS

        void RemoveIdIfExists(string id)
        {
            // Used by the setters before re-adding an id under a new type: removes it from ids
            // and, for the four value types, from the type map and the matching value dictionary.
            if (!_IdToVarType.ContainsKey(id)) return;
            
            ids.Remove(id);
            switch (_IdToVarType[id]) {
            case DialogueVarType.Bool:
                _IdToVarType.Remove(id);
                _IdToBoolValue.Remove(id);
                break;
            case DialogueVarType.Int:
                _IdToVarType.Remove(id);
                _IdToIntValue.Remove(id);
                break;
            case DialogueVarType.Float:
                _IdToVarType.Remove(id);
                _IdToFloatValue.Remove(id);
                break;
            case DialogueVarType.String:
                _IdToVarType.Remove(id);
                _IdToStringValue.Remove(id);
                break;
            }
        }

        /// <summary>
        /// Both log helpers return silently for editor vars; otherwise they warn through Outlogger,
        /// with the operation name prefixed by the class name.
        /// </summary>
        void LogMissingVar(string operationName, string varId, string varType, string returnVal)
        {
            if (_editorVars) return;
            
            Outlogger.IntLogWarning("OutspokenLocalVars." + operationName, string.Format(
                "Dialogue has not yet encountered a {0} variable named \"{1}\" :: Returning \"{2}\"", varType, varId, returnVal
            ));
        }

        void LogWrongVarType(string operationName, string varId, string varType, string requiredVarType)
        {
            if (_editorVars) return;
            
            Outlogger.IntLogWarning("OutspokenLocalVars." + operationName, string.Format(
                "Var {0} is of the incorrect type (is {1} but is requested as {2})",
                varId, varType, requiredVarType
            ));
        }
    }
}
