using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.DeAudio;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FootballDrama.Example
{
    /// <summary>
    /// The scenes of the build, as their scene files would have them: per scene, its objects, the components each holds
    /// and the values set on them. Assets come from Resources by the field's type (see Wire).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>An object of a scene: its name ("Parent/Child" for a child), its components, and settings: "Field=value" of those components,
        /// "Field=@Object" (a component of the field's type on another object of the table, "@A,@B" for a list), "Field=prefab:Path"
        /// (a Resources prefab), "tag=Tag", "inactive"</summary>
        public class Thing
        {
            public string Name;
            public Type[] Components;
            public string[] Settings;
        }

        static Thing O(string name, Type[] components, params string[] settings)
        {
            return new Thing { Name = name, Components = components, Settings = settings };
        }

        static Type[] T(params Type[] components)
        {
            return components;
        }

        /// <summary>What every scene holds: the game manager (it stays from the first scene on, later copies remove themselves), input, the scene's settings and menus</summary>
        static Thing[] Common(string sidePanels, string closeSettings = "SettingsManager.CloseSettings", bool reopenTutorial = false)
        {
            return new[]
            {
                O("FVManager", T(typeof(FVManager), typeof(FVTimeManager), typeof(AchievementManager), typeof(PlatformHapticManager)), "NoDownloadData=true"),
                O("EventSystem", T(typeof(EventSystem))),
                O("Scene", T(typeof(FVSceneManager), typeof(EasyResizer)), "ToBeResized=@Canvas"),
                O("Canvas", T(typeof(Canvas), typeof(SafeAreaHelper)), "SafeAreaRect=@Canvas/SafeArea"),
                O("Canvas/SafeArea", T(typeof(RectTransform)), "_sizeDelta=json:{\"x\":0,\"y\":0}"),
                O("SettingsManager", T(typeof(SettingsManager))),
                O("OuterCanvasesManager", T(typeof(OuterCanvasesManager)), "Type=" + sidePanels),
            }.Concat(SettingsParts(closeSettings, reopenTutorial)).Concat(SideCanvasParts()).ToArray();
        }

        static readonly Thing[] DialogueScene = Common("FROM_CHAMPIONSHIP").Concat(DialogueParts()).Concat(StoryTestParts()).ToArray();

        /// <summary>The story debug panel (shown when not in production): its buttons are made from the templates at Start (the panel open then); the plot-state panel starts closed</summary>
        static Thing[] StoryTestParts()
        {
            return new[]
            {
                O("StoryTestManager", T(typeof(StoryTestManager))),
                O("StoryTestManager/DebugPanel", T()),
                O("StoryTestManager/DebugPanel/ButtonsRowRoot", T()),
                O("StoryTestManager/ButtonsRowPrefab", T(), "inactive"),
                O("StoryTestManager/ButtonsPrefab", T(typeof(Button)), "inactive"),
                O("StoryTestManager/ButtonsPrefab/Text", T(typeof(TextMeshProUGUI))),
                O("StoryTestManager/PlotPanel", T(typeof(CanvasGroup)), "alpha=0", "inactive"),
                O("StoryTestManager/PlotPanel/CurrentPlotNode", T(typeof(TextMeshProUGUI))),
                O("StoryTestManager/PlotPanel/CurrentCharacters", T(typeof(TextMeshProUGUI))),
            };
        }

        /// <summary>Scene name -> its objects</summary>
        public static readonly Dictionary<string, Thing[]> Table = new Dictionary<string, Thing[]>
        {
            ["Intro"] = Common("NO_GAME", "IntroManager.CloseSettings").Concat(IntroParts()).Concat(new[]
            {
                O("DeAudioManager", T(typeof(DeAudioManager))),
            }).Concat(StoryTestParts()).ToArray(),
            ["Dialogues"] = DialogueScene,
            ["Theme"] = DialogueScene,
            ["MatchReport"] = Common("FROM_CURRENT_MATCH", reopenTutorial: true).Concat(new[]
            {
                O("PitchManager", T(typeof(PitchManager), typeof(BallAnimationManager), typeof(WeatherManager)), ZoneConfigs()),
            }).Concat(PitchParts()).Concat(EmulatorWorld()).Concat(MatchParts()).ToArray(),
            ["PostMatch"] = Common("FROM_LATEST_MATCH").Concat(PostMatchParts()).ToArray(),
            ["PlotEvents"] = Common("FROM_CHAMPIONSHIP").Concat(PlotEventsParts()).ToArray(),
            ["EmulatorTester"] = Common("NO_GAME").Concat(EmulatorTester()).ToArray(),
            ["FlowTester"] = Common("NO_GAME").Concat(new[]
            {
                O("TheMatchFlowTester", T(typeof(TheMatchFlowTester))),
                O("CardTypeTester", T(typeof(CardTypeTester))),
                O("ChampionshipTester", T(typeof(ChampionshipTester))),
            }).ToArray(),
        };

        public static void Register()
        {
            foreach (KeyValuePair<string, Thing[]> scene in Table)
            {
                Thing[] things = scene.Value;
                SceneManager.RegisterBuilder(scene.Key, () => Build(things));
            }
        }

        static void Build(Thing[] things)
        {
            Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
            List<Action> references = new List<Action>();
            foreach (Thing thing in things)
            {
                int slash = thing.Name.LastIndexOf('/');
                GameObject gameObject = made[thing.Name] = new GameObject(thing.Name.Substring(slash + 1));
                List<Component> components = thing.Components.Select(gameObject.AddComponent).ToList();
                components.ForEach(Wire);
                if (slash > 0)
                {
                    Link(made[thing.Name.Substring(0, slash)], gameObject);
                }
                foreach (string setting in thing.Settings)
                {
                    string[] nameAndValue = setting.Split('=', 2);
                    if (setting == "inactive")
                    {
                        gameObject.SetActive(false);
                    }
                    else if (nameAndValue[0] == "tag")
                    {
                        gameObject.tag = nameAndValue[1];
                    }
                    else if (!Refer(made, references, components, nameAndValue))
                    {
                        Component owner = components.First(c => Field(c.GetType(), nameAndValue[0]) != null);
                        FieldInfo field = Field(owner.GetType(), nameAndValue[0]);
                        field.SetValue(owner, Convert(nameAndValue[1], field.FieldType));
                    }
                }
            }
            references.ForEach(set => set());
        }

        /// <summary>A child object given in the table ("Parent/Child", or "Parent/Child (2)" for the next item of an array) goes in the field
        /// named as it on the parent or the nearest ancestor having one</summary>
        static void Link(GameObject parent, GameObject child)
        {
            child.transform.SetParent(parent.transform, false);
            string name = child.name.Split(" (")[0];
            for (Transform ancestor = parent.transform; ancestor != null; ancestor = ancestor.parent)
            {
                foreach (Component owner in ancestor.GetComponents<Component>())
                {
                    FieldInfo field = Field(owner.GetType(), name);
                    if (field == null)
                    {
                        continue;
                    }
                    Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                    object value = type == typeof(GameObject) ? child : child.GetComponent(type);
                    if (field.FieldType.IsArray)
                    {
                        Array items = (Array)field.GetValue(owner) ?? Array.CreateInstance(type, 0);
                        Array more = Array.CreateInstance(type, items.Length + 1);
                        items.CopyTo(more, 0);
                        more.SetValue(value, items.Length);
                        value = more;
                    }
                    field.SetValue(owner, value);
                    return;
                }
            }
        }

        /// <summary>
        /// The asset fields of a component, as the scene file links them: an NPC from "NPC/&lt;field&gt;", another ScriptableObject from
        /// "Config/&lt;its type&gt;", a TextAsset from "Data/&lt;field without File&gt;" ("Data/Cards" for CardFile), art from "Images/&lt;field&gt;" and clips from "Audio/&lt;field&gt;".
        /// </summary>
        static void Wire(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) as UnityEngine.Object != null || !typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    continue;
                }
                string path = typeof(NPC).IsAssignableFrom(type) ? "NPC/" + field.Name
                    : typeof(ScriptableObject).IsAssignableFrom(type) ? "Config/" + type.Name
                    : type == typeof(TextAsset) ? "Data/" + (field.Name == "CardFile" ? "Cards" : field.Name.Replace("File", ""))
                    : type == typeof(Sprite) || type == typeof(Texture2D) ? "Images/" + field.Name
                    : type == typeof(AudioClip) ? "Audio/" + field.Name
                    : null;
                if (path != null)
                {
                    field.SetValue(component, Resources.Load(path, type));
                }
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        yield return field;
                    }
                }
            }
        }

        static FieldInfo Field(Type type, string name)
        {
            return SerializedFields(type).FirstOrDefault(f => f.Name == name);
        }

        /// <summary>A value typed in a command or a setting, as the field or parameter wants it</summary>
        public static object Convert(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                GameObject named = GameObject.Find(text);
                return type == typeof(GameObject) ? named : named?.GetComponent(type);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(CardType))
            {
                return CardType.CardTypes[text];
            }
            if (type == typeof(Color))
            {
                return text.HexToColor();
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
