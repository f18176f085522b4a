using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.DeAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace FootballDrama.Example
{
    /// <summary>
    /// The scenes of the build, as their scene files would have them: per scene, its objects, the components each holds
    /// and the values set on them. Assets come from Resources by the field's type (see Wire).
    /// </summary>
    public static class Scenes
    {
        /// <summary>An object of a scene: its name, its components, and "Field=value" settings of those components</summary>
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

        /// <summary>What every scene holds: the game manager (it stays from the first scene on, later copies remove themselves), audio, input and the scene's settings</summary>
        static Thing[] Common(string sidePanels)
        {
            return new[]
            {
                O("FVManager", T(typeof(FVManager), typeof(FVTimeManager), typeof(AchievementManager), typeof(PlatformHapticManager)), "NoDownloadData=true"),
                O("DeAudioManager", T(typeof(DeAudioManager))),
                O("EventSystem", T(typeof(EventSystem))),
                O("Scene", T(typeof(FVSceneManager), typeof(EasyResizer))),
                O("Canvas", T(typeof(Canvas), typeof(SafeAreaHelper))),
                O("SettingsManager", T(typeof(SettingsManager))),
                O("OuterCanvasesManager", T(typeof(OuterCanvasesManager)), "Type=" + sidePanels),
            };
        }

        static readonly Thing[] DialogueScene = Common("FROM_CHAMPIONSHIP").Concat(new[]
        {
            O("DialoguesSceneManager", T(typeof(DialoguesSceneManager))),
            O("DialogueManager", T(typeof(DialogueManager), typeof(DialogueAudioManager))),
            O("DialogueUIManager", T(typeof(DialogueUIManager))),
            O("DialogueUIElements", T(typeof(DialogueUIElements))),
            O("SpecialLayoutManager", T(typeof(SpecialLayoutManager))),
            O("WonCardManager", T(typeof(WonCardManager))),
            O("InventoryUIManager", T(typeof(InventoryUIManager))),
            O("CardImageZoomer", T(typeof(CardImageZoomer))),
            O("StoryStateManager", T(typeof(StoryStateManager))),
        }).ToArray();

        /// <summary>Scene name -> its objects</summary>
        public static readonly Dictionary<string, Thing[]> Table = new Dictionary<string, Thing[]>
        {
            ["Intro"] = Common("NO_GAME").Concat(new[]
            {
                O("IntroManager", T(typeof(IntroManager))),
                O("StoryStateManager", T(typeof(StoryStateManager))),
                O("StoryTestManager", T(typeof(StoryTestManager))),
            }).ToArray(),
            ["Dialogues"] = DialogueScene,
            ["Theme"] = DialogueScene,
            ["MatchReport"] = Common("FROM_CURRENT_MATCH").Concat(new[]
            {
                O("TheMatch", T(typeof(TheMatch), typeof(MatchStatsManager), typeof(TrainingManager), typeof(SingleMatchIntro))),
                O("MatchUIManager", T(typeof(MatchUIManager), typeof(MatchUIButtonsManager), typeof(TeamInfoManager), typeof(TutorialController))),
                O("PitchManager", T(typeof(PitchManager), typeof(BallAnimationManager), typeof(WeatherManager))),
                O("EmulatorManager", T(typeof(EmulatorManagerForWorld), typeof(VirtualGrid))),
                O("MatchActionDetailManager", T(typeof(MatchActionDetailManager))),
                O("PlayCard", T(typeof(PlayCard), typeof(PlayCardEffect), typeof(MatchDeckBuilder), typeof(CardHintManager))),
                O("MatchMessageWriter", T(typeof(MatchMessageWriter), typeof(VoidTapCollector), typeof(WhackCommentators))),
                O("KarmaKaosWalkManager", T(typeof(KarmaKaosWalkManager))),
                O("WonCardManager", T(typeof(WonCardManager))),
                O("CardImageZoomer", T(typeof(CardImageZoomer))),
                O("MatchSceneTester", T(typeof(MatchSceneTester))),
            }).ToArray(),
            ["PostMatch"] = Common("FROM_LATEST_MATCH").Concat(new[]
            {
                O("PostMatchSceneManager", T(typeof(PostMatchSceneManager), typeof(ResultsAndStandingManager), typeof(PressConferenceManager))),
            }).ToArray(),
            ["PlotEvents"] = Common("FROM_CHAMPIONSHIP").Concat(new[]
            {
                O("PlotEventsManager", T(typeof(PlotEventsManager), typeof(ResultsAndStandingManager))),
            }).ToArray(),
            ["FlowTester"] = Common("NO_GAME").Concat(new[]
            {
                O("TheMatchFlowTester", T(typeof(TheMatchFlowTester))),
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
            foreach (Thing thing in things)
            {
                GameObject gameObject = new GameObject(thing.Name);
                List<Component> components = thing.Components.Select(gameObject.AddComponent).ToList();
                components.ForEach(Wire);
                foreach (string setting in thing.Settings)
                {
                    string[] nameAndValue = setting.Split('=', 2);
                    Component owner = components.First(c => Field(c.GetType(), nameAndValue[0]) != null);
                    FieldInfo field = Field(owner.GetType(), nameAndValue[0]);
                    field.SetValue(owner, Convert(nameAndValue[1], field.FieldType));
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
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized)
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
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
