// Stand-in for the saved game of OL.LocalAndCloudSaveLoad (the studio's framework OL): the game manager's state as JSON, and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;

namespace OL
{
    /// <summary>What is saved: the game manager's fields declared by the game's own classes (public or [SerializeField], not
    /// [NonSerialized]; static ones too), and all that they hold: numbers, strings, enums, lists, arrays (2D too), sets,
    /// dictionaries and objects by their fields (an object held twice is saved once and comes back shared).
    /// Besides, the static fields of the game's own plain classes (those of the manager's assembly that are no engine objects,
    /// e.g. the clubs and their karma and chaos), saved the same way under their class's name.
    /// A ScriptableObject held (e.g. an NPC asset) is saved once, by type and name, and restored in place into the asset of
    /// that name the manager holds; other engine objects (components, sprites, texts, prefabs) are not saved and stay as they are.</summary>
    static class StateSnapshot
    {
        public static string Take(SimpleGameManager manager)
        {
            Writer writer = new Writer();
            JsonObject root = new JsonObject();
            writer.WriteFields(manager, ManagerFields(manager.GetType()), root);
            JsonObject statics = new JsonObject();
            foreach (KeyValuePair<Type, List<FieldInfo>> type in GameStatics(manager.GetType()))
            {
                writer.WriteFields(null, type.Value, (JsonObject)(statics[type.Key.FullName] = new JsonObject()));
            }
            return new JsonObject { ["Root"] = root, ["Statics"] = statics, ["Assets"] = writer.Assets }.ToJsonString();
        }

        public static void Restore(SimpleGameManager manager, string json)
        {
            Writer live = new Writer();
            live.WriteFields(manager, ManagerFields(manager.GetType()), new JsonObject());
            JsonObject saved = JsonNode.Parse(json).AsObject();
            Reader reader = new Reader(saved["Assets"].AsObject(), live.AssetObjects);
            reader.ReadFields(manager, saved["Root"].AsObject(), ManagerFields(manager.GetType()));
            foreach (KeyValuePair<Type, List<FieldInfo>> type in GameStatics(manager.GetType()))
            {
                if (saved["Statics"]?[type.Key.FullName] is JsonObject fields)
                {
                    reader.ReadFields(null, fields, type.Value);
                }
            }
        }

        /// <summary>The saved static fields of each plain class in the manager's assembly that has some</summary>
        static Dictionary<Type, List<FieldInfo>> GameStatics(Type managerType)
        {
            Dictionary<Type, List<FieldInfo>> statics = new Dictionary<Type, List<FieldInfo>>();
            foreach (Type type in managerType.Assembly.GetTypes())
            {
                List<FieldInfo> fields = new List<FieldInfo>();
                if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.ContainsGenericParameters)
                {
                    AddSavedFields(fields, type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    fields.RemoveAll(field => !IsSaved(field.FieldType));
                }
                if (fields.Count > 0)
                {
                    statics[type] = fields;
                }
            }
            return statics;
        }

        static List<FieldInfo> ManagerFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(SimpleGameManager); t = t.BaseType)
            {
                AddSavedFields(fields, t.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return fields;
        }

        static readonly Dictionary<Type, List<FieldInfo>> objectFields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> ObjectFields(Type type)
        {
            if (!objectFields.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && !IsEngineObjectBase(t); t = t.BaseType)
                {
                    AddSavedFields(fields, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                objectFields[type] = fields;
            }
            return fields;
        }

        static void AddSavedFields(List<FieldInfo> fields, FieldInfo[] declared)
        {
            foreach (FieldInfo field in declared)
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly && !field.IsLiteral)
                {
                    fields.Add(field);
                }
            }
        }

        static bool IsEngineObjectBase(Type type)
        {
            return type.Assembly == typeof(UnityEngine.Object).Assembly && typeof(UnityEngine.Object).IsAssignableFrom(type);
        }

        static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        /// <summary>Whether values of the type are saved: engine objects only when ScriptableObjects, no delegates nor reflection</summary>
        static bool IsSaved(Type type)
        {
            return (!typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(MemberInfo).IsAssignableFrom(type) && !type.IsPointer;
        }

        /// <summary>Key and value types of a dictionary type, else null</summary>
        static Type[] DictionaryTypes(Type type)
        {
            Type dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>) ? type : type.GetInterface("IDictionary`2");
            return dictionary != null ? dictionary.GetGenericArguments() : null;
        }

        /// <summary>Item type of a collection type one can Add to (lists, sets), else null</summary>
        static Type ItemType(Type type)
        {
            Type collection = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ICollection<>) ? type : type.GetInterface("ICollection`1");
            return collection != null && !type.IsArray ? collection.GetGenericArguments()[0] : null;
        }

        static object Create(Type type)
        {
            if (type.IsInterface && type.IsGenericType)
            {
                Type[] arguments = type.GetGenericArguments();
                type = (arguments.Length == 2 ? typeof(Dictionary<,>) : typeof(List<>)).MakeGenericType(arguments);
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        class Writer
        {
            public readonly JsonObject Assets = new JsonObject();
            public readonly Dictionary<string, ScriptableObject> AssetObjects = new Dictionary<string, ScriptableObject>();
            readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

            public void WriteFields(object target, List<FieldInfo> fields, JsonObject json)
            {
                foreach (FieldInfo field in fields)
                {
                    if (Write(field.GetValue(target), field.FieldType, out JsonNode value))
                    {
                        json[field.Name] = value;
                    }
                }
            }

            JsonNode WriteItem(object value, Type declared)
            {
                return Write(value, declared, out JsonNode json) ? json : null;
            }

            /// <summary>False when the value is not saved</summary>
            bool Write(object value, Type declared, out JsonNode json)
            {
                json = null;
                if (!IsSaved(declared) || (value != null && !IsSaved(value.GetType())))
                {
                    return false;
                }
                if (value is ScriptableObject asset && asset != null)
                {
                    string key = asset.GetType().FullName + "/" + asset.name;
                    if (!AssetObjects.ContainsKey(key))
                    {
                        AssetObjects[key] = asset;
                        JsonObject fields = new JsonObject();
                        Assets[key] = fields;
                        WriteFields(asset, ObjectFields(asset.GetType()), fields);
                    }
                    json = new JsonObject { ["$asset"] = key };
                    return true;
                }
                if (value == null || value is UnityEngine.Object)
                {
                    return true;
                }
                Type type = value.GetType();
                if (IsScalar(type))
                {
                    json = JsonValue.Create(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (value is Array table && table.Rank == 2)
                {
                    if (!IsSaved(type.GetElementType()))
                    {
                        return false;
                    }
                    JsonArray rows = new JsonArray();
                    for (int i = 0; i < table.GetLength(0); i++)
                    {
                        JsonArray row = new JsonArray();
                        for (int j = 0; j < table.GetLength(1); j++)
                        {
                            row.Add(WriteItem(table.GetValue(i, j), type.GetElementType()));
                        }
                        rows.Add(row);
                    }
                    json = rows;
                    return true;
                }
                Type[] keyAndValue = DictionaryTypes(type);
                if (keyAndValue != null)
                {
                    if (!IsSaved(keyAndValue[0]) || !IsSaved(keyAndValue[1]))
                    {
                        return false;
                    }
                    JsonArray pairs = new JsonArray();
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        pairs.Add(new JsonArray(WriteItem(entry.Key, keyAndValue[0]), WriteItem(entry.Value, keyAndValue[1])));
                    }
                    json = pairs;
                    return true;
                }
                Type item = type.IsArray ? type.GetElementType() : ItemType(type);
                if (item != null)
                {
                    if (!IsSaved(item))
                    {
                        return false;
                    }
                    JsonArray items = new JsonArray();
                    foreach (object element in (IEnumerable)value)
                    {
                        items.Add(WriteItem(element, item));
                    }
                    json = items;
                    return true;
                }
                JsonObject objectJson = new JsonObject();
                if (!type.IsValueType)
                {
                    if (ids.TryGetValue(value, out int id))
                    {
                        json = new JsonObject { ["$ref"] = id };
                        return true;
                    }
                    ids[value] = ids.Count;
                    objectJson["$id"] = ids[value];
                }
                if (type != declared)
                {
                    objectJson["$type"] = type.AssemblyQualifiedName;
                }
                WriteFields(value, ObjectFields(type), objectJson);
                json = objectJson;
                return true;
            }
        }

        class Reader
        {
            readonly JsonObject assets;
            readonly Dictionary<string, ScriptableObject> liveAssets;
            readonly HashSet<string> restoredAssets = new HashSet<string>();
            readonly Dictionary<int, object> objects = new Dictionary<int, object>();

            public Reader(JsonObject assets, Dictionary<string, ScriptableObject> liveAssets)
            {
                this.assets = assets;
                this.liveAssets = liveAssets;
            }

            public void ReadFields(object target, JsonObject json, List<FieldInfo> fields)
            {
                foreach (FieldInfo field in fields)
                {
                    if (json.TryGetPropertyValue(field.Name, out JsonNode node))
                    {
                        field.SetValue(target, Read(node, field.FieldType, field.GetValue(target)));
                    }
                }
            }

            object Read(JsonNode node, Type declared, object existing)
            {
                if (node == null)
                {
                    return declared.IsValueType ? existing : null;
                }
                if (node is JsonObject reference && reference.TryGetPropertyValue("$asset", out JsonNode key))
                {
                    return Asset((string)key, existing);
                }
                if (IsScalar(declared))
                {
                    string text = (string)node;
                    return declared.IsEnum ? Enum.Parse(declared, text) : Convert.ChangeType(text, declared, CultureInfo.InvariantCulture);
                }
                if (declared.IsArray)
                {
                    return ReadArray(node.AsArray(), declared, existing as Array);
                }
                Type[] keyAndValue = DictionaryTypes(declared);
                if (keyAndValue != null)
                {
                    IDictionary dictionary = (IDictionary)Create(existing != null ? existing.GetType() : declared);
                    IDictionary old = existing as IDictionary;
                    foreach (JsonNode pair in node.AsArray())
                    {
                        object entryKey = Read(pair[0], keyAndValue[0], null);
                        dictionary[entryKey] = Read(pair[1], keyAndValue[1], old != null && old.Contains(entryKey) ? old[entryKey] : null);
                    }
                    return dictionary;
                }
                Type item = ItemType(declared);
                if (item != null)
                {
                    object collection = Create(existing != null ? existing.GetType() : declared);
                    MethodInfo add = typeof(ICollection<>).MakeGenericType(item).GetMethod("Add");
                    IList old = existing as IList;
                    int i = 0;
                    foreach (JsonNode element in node.AsArray())
                    {
                        add.Invoke(collection, new[] { Read(element, item, old != null && i < old.Count ? old[i] : null) });
                        i++;
                    }
                    return collection;
                }
                if (!(node is JsonObject fields))
                {
                    return existing;
                }
                if (fields.TryGetPropertyValue("$ref", out JsonNode id))
                {
                    return objects.TryGetValue((int)id, out object shared) ? shared : existing;
                }
                Type type = fields.TryGetPropertyValue("$type", out JsonNode typeName) ? Type.GetType((string)typeName) ?? declared : declared;
                object instance = existing != null && existing.GetType() == type ? existing : Create(type);
                if (fields.TryGetPropertyValue("$id", out id))
                {
                    objects[(int)id] = instance;
                }
                ReadFields(instance, fields, ObjectFields(type));
                return instance;
            }

            Array ReadArray(JsonArray items, Type declared, Array old)
            {
                Type element = declared.GetElementType();
                if (declared.GetArrayRank() == 2)
                {
                    int columns = items.Count > 0 ? items[0].AsArray().Count : 0;
                    Array table = Array.CreateInstance(element, items.Count, columns);
                    for (int i = 0; i < items.Count; i++)
                    {
                        for (int j = 0; j < columns; j++)
                        {
                            bool hadCell = old != null && old.Rank == 2 && i < old.GetLength(0) && j < old.GetLength(1);
                            table.SetValue(Read(items[i][j], element, hadCell ? old.GetValue(i, j) : null), i, j);
                        }
                    }
                    return table;
                }
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Read(items[i], element, old != null && old.Rank == 1 && i < old.Length ? old.GetValue(i) : null), i);
                }
                return array;
            }

            object Asset(string key, object existing)
            {
                if (!liveAssets.TryGetValue(key, out ScriptableObject asset))
                {
                    return existing;
                }
                if (restoredAssets.Add(key) && assets[key] is JsonObject fields)
                {
                    ReadFields(asset, fields, ObjectFields(asset.GetType()));
                }
                return asset;
            }
        }
    }
}
