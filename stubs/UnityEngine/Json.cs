// Stand-in for UnityEngine.JsonUtility and Unity's serialization rules (Unity engine): serialized fields, Instantiate's copy, scene references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>Unity's rules: public or [SerializeField] instance fields, not readonly nor [NonSerialized], of a serializable type.</summary>
    static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return _fields[type] = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType, true))
                .ToArray();
        }

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>A new instance: the parameterless constructor when there is one, else an uninitialised object (field initialisers not run).</summary>
        internal static object New(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return RuntimeHelpers.GetUninitializedObject(type);
            try { return ctor.Invoke(null); }
            catch (TargetInvocationException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        /// <summary>Copies the serialized fields; references to objects in the map are re-pointed, plain serializable values are copied.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (depth > 10) return null;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(type))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            object result = New(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        /// <summary>As Unity's deserializer leaves a scene object or asset: no null string, array, list or [Serializable] class field
        /// (an empty one, or a new instance filled the same way), down to a depth of 10.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 10) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && !typeof(Object).IsAssignableFrom(t))
                    f.SetValue(target, value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t));
                if (value is string || value is Object || value == null || t.IsPrimitive || t.IsEnum) continue;
                if (value is IList items)
                {
                    foreach (object item in items) if (item != null && !(item is Object) && !item.GetType().IsValueType) FillDefaults(item, depth + 1);
                    continue;
                }
                FillDefaults(value, depth + 1);
                if (t.IsValueType) f.SetValue(target, value);
            }
        }

        /// <summary>As a scene or prefab file would have them: each empty single reference to a GameObject or component gets a new child object named as the field.</summary>
        internal static List<Component> FillReferences(Component owner)
        {
            List<Component> added = new List<Component>();
            foreach (FieldInfo f in Fields(owner.GetType()))
            {
                Type t = f.FieldType;
                bool isGameObject = t == typeof(GameObject);
                if (!isGameObject && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))) continue;
                if (f.IsDefined(typeof(HideInInspector)) || f.GetValue(owner) as Object != null) continue;
                // Unity leaves an unassigned reference field null. Here the field gets a new child
                // GameObject named after the field, with a new component of the field's type
                // unless the field holds a GameObject.
                GameObject child = new GameObject(f.Name);
                child.transform.Link(owner.transform);
                if (isGameObject) { f.SetValue(owner, child); continue; }
                Component c = child.AddComponent(t);
                if (!(c is Transform)) added.Add(c);
                f.SetValue(owner, c);
            }
            return added;
        }
    }

    /// <summary>Instantiate: a copy of a GameObject with its children and components' serialized fields, or of a ScriptableObject or asset.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (original is GameObject || original is Component)
            {
                GameObject source = original is Component c ? c.gameObject : (GameObject)original;
                List<Component> created = new List<Component>();
                GameObject root = CopyTree(source, map, created);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component) SerializedFields.CopyFields(pair.Key, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.Link(parent);
                if (parent != null && worldPositionStays) { root.transform.position = source.transform.position; root.transform.rotation = source.transform.rotation; }
                foreach (Component added in created) SerializedFields.FillDefaults(added);
                foreach (Component added in created) Lifecycle.Added(added);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.Create(so.GetType(), false);
                SerializedFields.CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Lifecycle.Call(copy, "Awake");
                Lifecycle.Call(copy, "OnEnable");
                return copy;
            }
            Object clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            clone.instanceId = Object.NewId();
            clone.resourcePath = null;
            return clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy._activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                if (c is Behaviour b) ((Behaviour)clone).SetEnabledQuiet(b.enabled);
                copy.components.Add(clone);
                created.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, map, created).transform.Link(copy.transform);
            return copy;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object result = SerializedFields.New(type);
            // Malformed JSON throws System.Text.Json's JsonException from this parse, here and in
            // FromJsonOverwrite. Unity's JsonUtility throws an ArgumentException for a JSON parse
            // error.
            using (JsonDocument doc = JsonDocument.Parse(json, _options)) Populate(result, doc.RootElement);
            return result;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using (JsonDocument doc = JsonDocument.Parse(json, _options)) Populate(objectToOverwrite, doc.RootElement);
        }

        static void Populate(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in SerializedFields.Fields(target.GetType()))
            {
                JsonElement value;
                bool found = json.TryGetProperty(f.Name, out value);
                foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                    if (!found) found = json.TryGetProperty(old.oldName, out value);
                if (found) f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonElement json, Type type, object existing)
        {
            JsonValueKind kind = json.ValueKind;
            if (kind == JsonValueKind.Null) return type.IsValueType ? existing : null;
            if (type == typeof(string)) return kind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type == typeof(bool)) return kind == JsonValueKind.True || kind == JsonValueKind.Number && json.GetDouble() != 0;
            if (type.IsEnum)
            {
                if (kind == JsonValueKind.Number) return Enum.ToObject(type, json.GetInt64());
                return kind == JsonValueKind.String && Enum.TryParse(type, json.GetString(), true, out object parsed) ? parsed : existing;
            }
            if (type.IsPrimitive)
            {
                if (kind != JsonValueKind.Number && kind != JsonValueKind.String) return existing;
                string text = kind == JsonValueKind.String ? json.GetString() : json.GetRawText();
                if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                return Convert.ChangeType(long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : (long)double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            // A string value is loaded as a Resources path, and any other value, such as an
            // instanceID object, gives null. Unity's JsonUtility does not load object references
            // from Resources paths.
            if (typeof(Object).IsAssignableFrom(type)) return kind == JsonValueKind.String ? Resources.Load(json.GetString(), type) : null;
            if (type.IsArray || SerializedFields.IsList(type))
            {
                if (kind != JsonValueKind.Array) return existing;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = json.EnumerateArray().Select(e => Read(e, element, element.IsValueType ? Activator.CreateInstance(element) : null)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (kind != JsonValueKind.Object) return existing;
            object result = existing ?? SerializedFields.New(type);
            Populate(result, json);
            return result;
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            FieldInfo[] fields = SerializedFields.Fields(obj.GetType());
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth) { if (pretty) sb.Append('\n').Append(' ', depth * 4); }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                // An object with a resource path is written as that path string, which Read loads
                // back. Unity's JsonUtility writes object references as instanceID objects.
                if (o != null && o.resourcePath != null) WriteString(sb, o.resourcePath);
                else sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
            }
            else if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type == typeof(float) || type == typeof(double))
            {
                string s = value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : ((double)value).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s.Contains('.') || s.Contains('E') || s.Contains('N') || s.Contains('I') ? s : s + ".0");
            }
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (type.IsArray || SerializedFields.IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)value ?? Array.Empty<object>();
                sb.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    NewLine(sb, pretty, depth + 1);
                    WriteValue(sb, items[i], element, pretty, depth + 1);
                }
                if (items.Count > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            else if (depth > 10) sb.Append("{}");
            else WriteObject(sb, value ?? RuntimeHelpers.GetUninitializedObject(type), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
