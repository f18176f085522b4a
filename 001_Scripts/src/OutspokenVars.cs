/*
 * Stores the project's global dialogue variables and serves their values by id at runtime. The
 * serialized lists hold the variable definitions and, per type, starting values that each
 * definition points to by index. Init copies these into static per-type dictionaries keyed by id,
 * which the static GetX and SetX methods read and write, so Init must run before any access.
 * Getter variables have no stored value and are read by reflection from a public static property
 * of the same name on the OutVar type. SaveInto, LoadFrom and the legacy PlayerPrefs pair persist
 * only non-getter values, through those same accessors.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using DG.DeExtensions;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using DG.Outspoken.Core.SaveSystem;
using UnityEngine;

namespace DG.Outspoken
{
    /// <summary>
    /// Used to set and get <see cref="DialogueVar"/>s values (only if loaded from Player settings)
    /// </summary>
    [System.Serializable]
	public class OutspokenVars
    {
        /// <summary>
        /// Each definition's index selects its starting value from the list for its type; for
        /// example, an Int variable with index 2 starts at intVals[2].
        /// </summary>
        public List<DialogueVar> globalVars = new List<DialogueVar>();
        public List<bool> boolVals = new List<bool>();
        public List<string> stringVals = new List<string>();
        public List<int> intVals = new List<int>();
        public List<float> floatVals = new List<float>();

        /// <summary>
        /// Set by Init and checked by every static GetX and SetX; until it is set they log a
        /// warning and return a default or do nothing.
        /// </summary>
        static bool _initialized;
        // Id to type, used by external GetX methods (doesn't know if it's a getter or not)
        static readonly Dictionary<string, DialogueVarType> _IdToVarType = new Dictionary<string, DialogueVarType>();
        /// <summary>
        /// Records for every kept id whether it is a getter; getters get a type entry but no entry
        /// in the value dictionaries below.
        /// </summary>
        static readonly Dictionary<string, bool> _IdToIsGetter = new Dictionary<string, bool>();
        /// <summary>
        /// Current runtime values, one dictionary per type, seeded by Init; SetX changes only these
        /// dictionaries, not the serialized lists.
        /// </summary>
        static readonly Dictionary<string, bool> _IdToBoolValue = new Dictionary<string, bool>();
        static readonly Dictionary<string, string> _IdToStringValue = new Dictionary<string, string>();
        static readonly Dictionary<string, int> _IdToIntValue = new Dictionary<string, int>();
        static readonly Dictionary<string, float> _IdToFloatValue = new Dictionary<string, float>();

        #region Internal Methods

        /// <summary>
        /// Rebuilds every lookup dictionary from globalVars. Ids must be unique, because
        /// Dictionary.Add throws on a repeated key. Variables that IsIgnored reports get no
        /// entries; in play mode they are also removed from the list, while in edit mode they stay.
        /// </summary>
        internal void Init()
        {
            _initialized = true;
			_IdToVarType.Clear();
			_IdToIsGetter.Clear();
            _IdToBoolValue.Clear();
            _IdToStringValue.Clear();
            _IdToIntValue.Clear();
            _IdToFloatValue.Clear();
            for (int i = 0; i < globalVars.Count; ++i) {
                DialogueVar v = globalVars[i];
                // Exclude system variables if not Playing
                if (v.IsIgnored()) {
                    if (Application.isPlaying) {
                        // Stepping i back keeps the loop on the element that shifted into the
                        // removed slot.
                        globalVars.RemoveAt(i); --i; // Remove them to save memory, and to avoid the cycle next time
                    }
                    continue;
                }
				// Generic info
				_IdToIsGetter.Add(v.id, v.isGetter);
                // Populate dictionaries
                switch (v.type) {
                    case DialogueVarType.Bool:
                        _IdToVarType.Add(v.id, DialogueVarType.Bool);
                        // Only non-getters take a starting value, and v.index must be within the
                        // list for that type or the indexer throws.
                        if (!v.isGetter) _IdToBoolValue.Add(v.id, boolVals[v.index]);
                        break;
                    case DialogueVarType.String:
                        _IdToVarType.Add(v.id, DialogueVarType.String);
                        if (!v.isGetter) _IdToStringValue.Add(v.id, stringVals[v.index]);
                        break;
                    case DialogueVarType.Int:
                        _IdToVarType.Add(v.id, DialogueVarType.Int);
                        if (!v.isGetter) _IdToIntValue.Add(v.id, intVals[v.index]);
                        break;
                    case DialogueVarType.Float:
                        _IdToVarType.Add(v.id, DialogueVarType.Float);
                        if (!v.isGetter) _IdToFloatValue.Add(v.id, floatVals[v.index]);
                        break;
                }
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Static lookups scan the globalVars of the loaded OutspokenData instance, not this
        /// object, and return the first match or null.
        /// </summary>
        public static DialogueVar ByGuid(string guid)
        {
            List<DialogueVar> vars = OutspokenData.I.vars.globalVars;
            for (int i = 0; i < vars.Count; ++i) {
                if (vars[i].guid == guid) return vars[i];
            }
            return null;
        }

        public static DialogueVar ById(string id)
        {
            List<DialogueVar> vars = OutspokenData.I.vars.globalVars;
            for (int i = 0; i < vars.Count; ++i) {
                if (vars[i].id == id) return vars[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the <see cref="DialogueVarType"/> for the by-id-stored OutVar, or <see cref="DialogueVarType.Unset"/> if not found
        /// </summary>
		public static DialogueVarType GetType(string id)
		{
			// Returns Unset both for unknown ids and before Init, and the GetX methods then report
			// it as a missing variable.
			return _IdToVarType.ContainsKey(id) ? _IdToVarType[id] : DialogueVarType.Unset;
		}
		
		/// <summary>
		/// Returns TRUE if the by-id-stored OutVar is a getter (computed at runtime), or FALSE if it's not a getter or not found
		/// </summary>
		public static bool IsGetter(string id)
		{
			return _IdToIsGetter.ContainsKey(id) && _IdToIsGetter[id];
		}
        
        /// <summary>
        /// Returns the value for a Global Variable (as defined in game's DialoguePlayerSettings) of type bool (from ints and floats if casting is possible), or FALSE if not found
        /// </summary>
        public static bool GetBool(string id)
        {
            if (!_initialized) {
                LogUninitializedGetWarning(id);
                return false;
            }
            switch (GetType(id)) {
				case DialogueVarType.Bool:
					// Getter values are fetched by reflection on every read. A non-getter with a
					// type entry always has a value entry, because Init adds both together.
					return IsGetter(id) ? GetterValue<bool>(id) : _IdToBoolValue[id];
				case DialogueVarType.Int:
					// An int or float counts as true only when its value, truncated to int, equals
					// 1; so 2 and 0.5 give false, while 1.9 gives true.
					return IsGetter(id) ? GetterValue<int>(id) == 1 : _IdToIntValue[id] == 1;
				case DialogueVarType.Float:
					return IsGetter(id) ? (int)GetterValue<float>(id) == 1 : (int)_IdToFloatValue[id] == 1;
                case DialogueVarType.String:
                    LogWrongVarType("GetBool", id, "bool", "string");
                    break;
                default:
                    LogMissingVar("GetBool", id, "bool");
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// Returns the value for a Global Variable (as defined in game's DialoguePlayerSettings) of type int (from bools if casting is possible), or 0 if not found
        /// </summary>
        public static int GetInt(string id)
        {
            if (!_initialized) {
                LogUninitializedGetWarning(id);
                return 0;
            }
            switch (GetType(id)) {
				case DialogueVarType.Int:
					return IsGetter(id) ? GetterValue<int>(id) : _IdToIntValue[id];
				case DialogueVarType.Float:
					// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
					return IsGetter(id) ? (int)GetterValue<float>(id) : (int)_IdToFloatValue[id];
				case DialogueVarType.Bool:
					// Reads as IsGetter ? (getterValue ? 1 : 0) : (stored ? 1 : 0), mapping a bool
					// to 1 or 0.
					return IsGetter(id) ? GetterValue<bool>(id) ? 1 : 0 : _IdToBoolValue[id] ? 1 : 0;
                case DialogueVarType.String:
                    LogWrongVarType("GetInt", id, "int", "string");
                    break;
                default:
                    LogMissingVar("GetInt", id, "int");
                    break;
            }
            return 0;
        }
        
        /// <summary>
        /// Returns the value for a Global Variable (as defined in game's DialoguePlayerSettings) of type float (from bools and ints if casting is possible), or 0 if not found
        /// </summary>
        public static float GetFloat(string id)
        {
            if (!_initialized) {
                LogUninitializedGetWarning(id);
                return 0;
            }
            switch (GetType(id)) {
				case DialogueVarType.Float:
					return IsGetter(id) ? GetterValue<float>(id) : _IdToFloatValue[id];
				case DialogueVarType.Int:
					// The int widens to float implicitly.
					return IsGetter(id) ? GetterValue<int>(id) : _IdToIntValue[id];
				case DialogueVarType.Bool:
					return IsGetter(id) ? GetterValue<bool>(id) ? 1 : 0 : _IdToBoolValue[id] ? 1 : 0;
                case DialogueVarType.String:
                    LogWrongVarType("GetFloat", id, "float", "string");
                    break;
                default:
                    LogMissingVar("GetFloat", id, "float");
                    break;
            }
            return 0;
        }
        
        /// <summary>
        /// Returns the value for a Global Variable (as defined in game's DialoguePlayerSettings) of type string (from any type if casting is possible), or an empty string if not found
        /// </summary>
        public static string GetString(string id)
        {
            if (!_initialized) {
                LogUninitializedGetWarning(id);
                return "";
            }
            switch (GetType(id)) {
				case DialogueVarType.String:
					return IsGetter(id) ? GetterValue<string>(id) : _IdToStringValue[id];
				case DialogueVarType.Int:
					return IsGetter(id) ? GetterValue<int>(id).ToString() : _IdToIntValue[id].ToString();
				case DialogueVarType.Float:
					// Floats use the invariant culture, so the separator is always a dot whatever
					// the device locale; for example, 1.5 gives "1.5". Bools give "True" or
					// "False".
					return IsGetter(id) ? GetterValue<float>(id).ToString(CultureInfo.InvariantCulture) : _IdToFloatValue[id].ToString(CultureInfo.InvariantCulture);
				case DialogueVarType.Bool:
					return IsGetter(id) ? GetterValue<bool>(id).ToString() : _IdToBoolValue[id].ToString();
                // Every type converts to text, so this method has no wrong-type case.
                default:
                    LogMissingVar("GetString", id, "string");
                    break;
            }
            return "";
        }

        /// <summary>
        /// Sets the value of an existing Global Variable (as defined in game's DialoguePlayerSettings) of type bool (if not found, will fail)
        /// </summary>
        public static void SetBool(string id, bool value)
        {
            // Getters are rejected because their value comes from the OutVar property and has no
            // stored entry; the id's registered type is not checked before the write.
            if (!_initialized) { LogUninitializedSetWarning(id); return; }
            if (IsGetter(id)) { LogGetterCantBeSet(id); return; }
            _IdToBoolValue[id] = value;
        }

        /// <summary>
        /// Sets the value of an existing Global Variable (as defined in game's DialoguePlayerSettings) of type string (if not found, will fail)
        /// </summary>
        public static void SetString(string id, string value)
        {
            if (!_initialized) { LogUninitializedSetWarning(id); return; }
            if (IsGetter(id)) { LogGetterCantBeSet(id); return; }
            _IdToStringValue[id] = value;
        }

        /// <summary>
        /// Sets the value of an existing Global Variable (as defined in game's DialoguePlayerSettings) of type int (if not found, will fail)
        /// </summary>
        public static void SetInt(string id, int value)
        {
            if (!_initialized) { LogUninitializedSetWarning(id); return; }
            if (IsGetter(id)) { LogGetterCantBeSet(id); return; }
            _IdToIntValue[id] = value;
        }

        /// <summary>
        /// Sets the value of an existing Global Variable (as defined in game's DialoguePlayerSettings) of type float (if not found, will fail)
        /// </summary>
        public static void SetFloat(string id, float value)
        {
            if (!_initialized) { LogUninitializedSetWarning(id); return; }
            if (IsGetter(id)) { LogGetterCantBeSet(id); return; }
            _IdToFloatValue[id] = value;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Returns null at once for a guid that the IsNullOrEmpty extension rejects; otherwise
        /// returns the first variable with that guid.
        /// </summary>
        public DialogueVar GetGlobalVarByGuid(string guid)
        {
            if (guid.IsNullOrEmpty(true)) return null;
            for (int i = 0; i < globalVars.Count; ++i) {
                if (globalVars[i].guid == guid) return globalVars[i];
            }
            return null;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Clears the lookup dictionaries; the _initialized flag is not changed here.
        /// </summary>
        internal static void Unload()
        {
            _IdToVarType.Clear();
            _IdToIsGetter.Clear();
            _IdToBoolValue.Clear();
            _IdToStringValue.Clear();
            _IdToIntValue.Clear();
            _IdToFloatValue.Clear();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Appends one record per non-getter to parallel lists in data: id, type, and the position
        /// of its value within the list for that type. For example, Bool a, Int b and Bool c give
        /// boolVals [a, c], intVals [b] and indexInTypeList [0, 0, 1]. Values come from GetX, so
        /// runtime changes are what gets saved.
        /// </summary>
        internal void SaveInto(SDGlobalVars data)
        {
            for (int i = 0; i < globalVars.Count; ++i) {
                DialogueVar v = globalVars[i];
                if (v.isGetter) continue;
                
                data.ids.Add(v.id);
                data.types.Add(v.type);
                switch (v.type) {
                    case DialogueVarType.Bool:
                        data.boolVals.Add(GetBool(v.id));
                        data.indexInTypeList.Add(data.boolVals.Count - 1);
                        break;
                    case DialogueVarType.String:
                        data.stringVals.Add(GetString(v.id));
                        data.indexInTypeList.Add(data.stringVals.Count - 1);
                        break;
                    case DialogueVarType.Int:
                        data.intVals.Add(GetInt(v.id));
                        data.indexInTypeList.Add(data.intVals.Count - 1);
                        break;
                    case DialogueVarType.Float:
                        data.floatVals.Add(GetFloat(v.id));
                        data.indexInTypeList.Add(data.floatVals.Count - 1);
                        break;
                    default:
                        // A type outside the four cases still adds -1, which keeps indexInTypeList
                        // aligned with ids and types.
                        data.indexInTypeList.Add(-1);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the parallel lists that SaveInto wrote, so data.ids, types and indexInTypeList
        /// must have matching lengths. Ids that are getters now are skipped, and types outside the
        /// four cases are ignored. Values go through SetX, so this must run after Init.
        /// </summary>
        internal void LoadFrom(SDGlobalVars data)
        {
            for (int i = 0; i < data.ids.Count; ++i) {
                string id = data.ids[i];
                if (IsGetter(id)) continue;
                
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
        
        /// <summary>
        /// Stores each non-getter under the key "OV:{id}:{var id}"; for example, id "slot1" and var
        /// "gold" give "OV:slot1:gold". Bools are stored as the ints 1 and 0.
        /// </summary>
        internal void Save_Legacy(string id)
        {
            foreach (DialogueVar v in globalVars) {
                if (v.isGetter) continue;
                
                string fullId = string.Format("OV:{0}:{1}", id, v.id);
                switch (v.type) {
                    case DialogueVarType.Bool:
                        PlayerPrefs.SetInt(fullId, GetBool(v.id) ? 1 : 0);
                        break;
                    case DialogueVarType.String:
                        PlayerPrefs.SetString(fullId, GetString(v.id));
                        break;
                    case DialogueVarType.Int:
                        PlayerPrefs.SetInt(fullId, GetInt(v.id));
                        break;
                    case DialogueVarType.Float:
                        PlayerPrefs.SetFloat(fullId, GetFloat(v.id));
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors Save_Legacy. A missing key leaves the current value unchanged, and a stored int
        /// is read back as true only when it equals 1.
        /// </summary>
        internal void Load_Legacy(string id)
        {
            foreach (DialogueVar v in globalVars) {
                if (v.isGetter) continue;
                
                string fullId = string.Format("OV:{0}:{1}", id, v.id);
                switch (v.type) {
                    case DialogueVarType.Bool:
                        if (PlayerPrefs.HasKey(fullId)) SetBool(v.id, PlayerPrefs.GetInt(fullId) == 1);
                        break;
                    case DialogueVarType.String:
                        if (PlayerPrefs.HasKey(fullId)) SetString(v.id, PlayerPrefs.GetString(fullId));
                        break;
                    case DialogueVarType.Int:
                        if (PlayerPrefs.HasKey(fullId)) SetInt(v.id, PlayerPrefs.GetInt(fullId));
                        break;
                    case DialogueVarType.Float:
                        if (PlayerPrefs.HasKey(fullId)) SetFloat(v.id, PlayerPrefs.GetFloat(fullId));
                        break;
                }
            }
        }

        internal DialogueVar GetGlobalVarById(string varId)
        {
            for (int i = 0; i < globalVars.Count; ++i) {
                if (globalVars[i].id == varId) return globalVars[i];
            }
            return null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Looks up OutVar by its full name on every call. Without an assembly qualifier,
        /// Type.GetType searches only the calling assembly and mscorlib. The property must be
        /// public, static and named exactly like the variable id. Its value is cast straight to T,
        /// so a mismatched property type throws InvalidCastException. A missing type or property
        /// logs a warning and returns default(T): false, 0 or null.
        /// </summary>
        static T GetterValue<T>(string id)
        {
            System.Type type = System.Type.GetType("DG.Outspoken.OutVar");
            if (type == null) {
                LogCantFindOutVarViaReflection(id);
                return default(T);
            }
            PropertyInfo prop = type.GetProperty(id, BindingFlags.Public | BindingFlags.Static);
            if (prop == null) {
                LogCantFindGetter(id);
                return default(T);
            }
            return (T)prop.GetValue(null, null);
        }

        // LOGS -------------------

        static void LogUninitializedGetWarning(string varId)
        {
            // All warnings here go through Outlogger.IntLogWarning with a source tag, a message
            // naming the variable, and false as the last argument.
            Outlogger.IntLogWarning("OutspokenVars", "You can't get a variable (\"" + varId + "\") before loading its project (which requires at least one frame). Default value returned", false);
        }

        static void LogUninitializedSetWarning(string varId)
        {
            Outlogger.IntLogWarning("OutspokenVars", "You can't set a variable (\"" + varId + "\") before loading its project (which requires at least one frame)", false);
        }

        static void LogMissingVar(string operationName, string varId, string varType)
        {
            Outlogger.IntLogWarning("OutspokenVars." + operationName, "Dialogue doesn't contain a " + varType + " variable named \"" + varId + "\"", false);
        }

        static void LogWrongVarType(string operationName, string varId, string varType, string requiredVarType)
        {
            Outlogger.IntLogWarning("OutspokenVars." + operationName, "Var " + varId + " is of the incorrect type (is " + varType + ", should be " + requiredVarType + ")", false);
        }

        static void LogCantFindOutVarViaReflection(string varId)
        {
            Outlogger.IntLogWarning("OutspokenVars", "Can't find \"OutVar\" class via reflection in order to return getter value (\"" + varId + "\")", false);
        }

        static void LogCantFindGetter(string varId)
        {
            Outlogger.IntLogWarning("OutspokenVars", "Can't find getter \"" + varId + "\"", false);
        }

        static void LogGetterCantBeSet(string varId)
        {
            Outlogger.IntLogWarning("OutspokenVars", "You can't set a getter variable (\"" + varId + "\")", false);
        }

        #endregion
    }
}
