using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FootballDrama.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The settings that point elsewhere or hold no field: "onClick=Component.Method [argument...]" (a button's listener; "onValueChanged=" likewise for a slider), "Field=@Path" (set once every object of the table exists: the field's type on
        /// that object, or the object; "@A,@B" for a list or an array), "Field=prefab:Path" (a Resources prefab), "Field=json:[...]" (a value in JSON, e.g. an array of [Serializable] items) and "Property=value".
        /// FALSE if the setting is a plain "Field=value"
        /// </summary>
        static bool Refer(Dictionary<string, GameObject> made, List<Action> references, List<Component> components, string[] nameAndValue)
        {
            if (nameAndValue[0] == "onClick")
            {
                UnityEngine.UI.Button button = components.OfType<UnityEngine.UI.Button>().First();
                references.Add(() => button.onClick.AddListener(Listener(made, nameAndValue[1].Split(' '))));
                return true;
            }
            if (nameAndValue[0] == "onValueChanged")
            {
                UnityEngine.UI.Slider slider = components.OfType<UnityEngine.UI.Slider>().First();
                references.Add(() =>
                {
                    UnityEngine.Events.UnityAction listener = Listener(made, nameAndValue[1].Split(' '));
                    slider.onValueChanged.AddListener(value => listener());
                });
                return true;
            }
            Component owner = components.FirstOrDefault(c => Field(c.GetType(), nameAndValue[0]) != null);
            if (owner == null)
            {
                owner = components.First(c => c.GetType().GetProperty(nameAndValue[0]) != null);
                PropertyInfo property = owner.GetType().GetProperty(nameAndValue[0]);
                property.SetValue(owner, Convert(nameAndValue[1], property.PropertyType));
                return true;
            }
            FieldInfo field = Field(owner.GetType(), nameAndValue[0]);
            if (nameAndValue[1].StartsWith("@"))
            {
                references.Add(() => field.SetValue(owner, Reference(made, nameAndValue[1], field.FieldType)));
                return true;
            }
            if (nameAndValue[1].StartsWith("json:"))
            {
                JsonUtility.FromJsonOverwrite("{\"" + field.Name + "\":" + nameAndValue[1].Substring("json:".Length) + "}", owner);
                return true;
            }
            if (nameAndValue[1].StartsWith("prefab:"))
            {
                field.SetValue(owner, Part(Resources.Load<GameObject>(nameAndValue[1].Substring("prefab:".Length)), field.FieldType));
                return true;
            }
            return false;
        }

        /// <summary>A button's persistent listener, "Component.Method [argument...]": the method of that component among the scene's objects
        /// (or of the object so named, e.g. "Panel.SetActive False")</summary>
        static UnityEngine.Events.UnityAction Listener(Dictionary<string, GameObject> made, string[] call)
        {
            string[] typeAndMethod = call[0].Split('.');
            object target = (object)made.Values.SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == typeAndMethod[0])
                ?? made.First(o => o.Key.Split('/').Last() == typeAndMethod[0]).Value;
            MethodInfo method = target.GetType().GetMethods().First(m => m.Name == typeAndMethod[1] && m.GetParameters().Length == call.Length - 1);
            object[] arguments = method.GetParameters().Select((p, i) => Convert(call[i + 1], p.ParameterType)).ToArray();
            return () => method.Invoke(target, arguments);
        }

        static object Reference(Dictionary<string, GameObject> made, string value, Type type)
        {
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            object[] parts = value.Split(',').Select(path => Part(Find(made, path.Substring(1)), element ?? type)).ToArray();
            if (element == null)
            {
                return parts[0];
            }
            return Items(type, element, parts);
        }

        /// <summary>An object of the table, or a descendant of one ("Table/Object/Child")</summary>
        static GameObject Find(Dictionary<string, GameObject> made, string path)
        {
            string known = made.Keys.Where(k => path == k || path.StartsWith(k + "/")).OrderByDescending(k => k.Length).First();
            return path == known ? made[known] : made[known].transform.Find(path.Substring(known.Length + 1)).gameObject;
        }

        /// <summary>The object, or its component of that type; a [Serializable] item is made from the object: a component field takes the
        /// one on its child named as the field, else the first found on the object or below it, a list all those, a value the object's name</summary>
        static object Part(GameObject gameObject, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return type == typeof(GameObject) ? gameObject : gameObject.GetComponent(type);
            }
            object item = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields())
            {
                Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                if (element == null && !typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(item, Convert(gameObject.name.Split(" (")[0], field.FieldType));
                    continue;
                }
                Transform named = gameObject.transform.Find(field.Name);
                object[] found = (named ?? gameObject.transform).GetComponentsInChildren<Component>(true).Where(c => (element ?? field.FieldType).IsInstanceOfType(c)).ToArray();
                field.SetValue(item, element == null ? found.FirstOrDefault() : Items(field.FieldType, element, found));
            }
            return item;
        }

        static object Items(Type type, Type element, object[] parts)
        {
            Array array = Array.CreateInstance(element, parts.Length);
            Array.Copy(parts, array, parts.Length);
            if (type.IsArray)
            {
                return array;
            }
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object part in array)
            {
                list.Add(part);
            }
            return list;
        }

        /// <summary>Several objects alike: "Path 1" ... "Path n", each with the same components and settings, and the same children</summary>
        static IEnumerable<Thing> Many(string path, int count, Type[] components, string[] settings, params Thing[] children)
        {
            for (int i = 1; i <= count; i++)
            {
                string name = path + " " + i;
                yield return O(name, components, settings);
                foreach (Thing child in children)
                {
                    yield return O(name + "/" + child.Name, child.Components, child.Settings);
                }
            }
        }

        /// <summary>"@Path 1,@Path 2,..." for the objects Many made (or "@Path 1/Child,..." for a child of each)</summary>
        static string All(string path, int count, string child = "")
        {
            return string.Join(",", Enumerable.Range(1, count).Select(i => "@" + path + " " + i + child));
        }
    }
}
