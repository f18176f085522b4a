/*
 * Drives the game from standard input. After registering the scene builders and loading "Intro",
 * Main reads one command per line, echoes it, and passes its space-split words to Run, which
 * dispatches on the first word. Commands either act on the live scene (reflection calls, clicks,
 * keys, slider values, scene loads, advancing time) or print its state (visible texts, object
 * positions, DeAudio clips). An exception from one command is printed and the loop goes on. The
 * loop ends on "quit", at the end of input or when Application.quitting fires.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.DeAudio;
using DG.DeAudio.LowLevel;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FootballDrama.Example
{
    /// <summary>
    /// Unity's part: loads the first scene of the build, "Intro", and runs the player loop as the commands read from standard input say,
    /// until "quit", the end of the input or the game quitting.
    /// </summary>
    public static class Program
    {
        const string Help = "commands: call <Component>.<Method> [args...] | click <ButtonObjectName> [n] | wait <seconds> | texts [path prefix] | where <ObjectName>... | audio | scene <name> | key <name> [up] (Escape pressed once, others held until up) | slide <SliderObjectName> <value> | quit";

        public static void Main()
        {
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            Console.WriteLine(Help);
            bool quitting = false;
            // The handler lets the loop stop when the game quits during a command, for example
            // when a called method quits it, and it stops Application.Quit from being called a
            // second time.
            Application.quitting += () => quitting = true;
            string line;
            while (!quitting && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are skipped before echoing, so a command
                // script can carry its own comments.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    // RemoveEmptyEntries keeps repeated spaces from making empty words, and the
                    // trimmed line is non-empty, so words[0] exists.
                    Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    // A method invoked by reflection has its exception wrapped in
                    // TargetInvocationException, so the inner exception is printed to show the
                    // real error.
                    Console.WriteLine((e is TargetInvocationException ? e.InnerException : e).ToString());
                }
            }
            if (!quitting)
            {
                Application.Quit();
            }
        }

        static void Run(string[] words)
        {
            // A command missing a required word throws IndexOutOfRangeException, which Main
            // catches and prints.
            switch (words[0])
            {
                case "call":
                    Call(words[1], words.Skip(2).ToArray());
                    break;
                case "click":
                    // With an index, "click OK 2" takes the second object named OK in the order
                    // FindObjectsOfType returns them. The index is 1-based, and an index out of
                    // range gives null. Without an index, GameObject.Find chooses the object by
                    // name.
                    GameObject button = words.Length > 2 ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == words[1])
                        .Select(t => t.gameObject).ElementAtOrDefault(int.Parse(words[2]) - 1) : GameObject.Find(words[1]);
                    if (!EventSystem.Click(button))
                    {
                        Console.WriteLine("no active button '" + words[1] + "' took the click");
                    }
                    break;
                case "wait":
                    // Parsed with the invariant culture, so "0.5" reads the same under any machine
                    // locale.
                    EngineLoop.Advance(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "texts":
                    PrintTexts(words.Length > 1 ? words[1] : "");
                    break;
                case "scene":
                    SceneManager.LoadScene(words[1]);
                    break;
                case "key":
                    // A name that parses as a KeyCode (case-sensitive) is pressed. Any other name
                    // goes to Hold with true, unless the third word is "up".
                    if (Enum.TryParse(words[1], out KeyCode key))
                    {
                        Input.Press(key);
                    }
                    else
                    {
                        Input.Hold(words[1], words.Length < 3 || words[2] != "up");
                    }
                    break;
                case "slide":
                    GameObject.Find(words[1]).GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "where":
                    foreach (string name in words.Skip(1))
                    {
                        GameObject found = GameObject.Find(name);
                        // Only UI objects carry a RectTransform, so anchors and size are added
                        // only for them.
                        RectTransform rect = found == null ? null : found.transform as RectTransform;
                        Console.WriteLine(name + ": " + (found == null ? "not on screen" : found.transform.position.ToString())
                            + (rect == null ? "" : " anchors " + rect.anchorMin + "-" + rect.anchorMax + " size " + rect.rect.size));
                    }
                    break;
                case "audio":
                    PrintAudio();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>What a button's OnClick does: a public method of an active component, the arguments converted to its parameters</summary>
        static void Call(string target, string[] arguments)
        {
            string[] typeAndMethod = target.Split('.');
            // Takes the first active, enabled component whose type, or any base type, has this
            // simple name. "call Base.X" can therefore reach a subclass instance.
            MonoBehaviour component = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .FirstOrDefault(c => c.isActiveAndEnabled && IsOrInherits(c.GetType(), typeAndMethod[0]));
            if (component == null)
            {
                Console.WriteLine("no active " + typeAndMethod[0]);
                return;
            }
            // Picks the first public method, inherited ones included, with this name and enough
            // parameters, where every parameter past the given arguments is optional. For example,
            // Show(string a, bool b = true) matches "call C.Show hi".
            MethodInfo method = component.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == typeAndMethod[1] && arguments.Length <= m.GetParameters().Length
                    && m.GetParameters().Skip(arguments.Length).All(p => p.IsOptional));
            if (method == null)
            {
                Console.WriteLine("no public " + target + " taking " + arguments.Length + " arguments");
                return;
            }
            ParameterInfo[] parameters = method.GetParameters();
            // Each given word is converted by Scenes.Convert to its parameter's type, and each
            // missing trailing parameter gets its declared default.
            object[] values = parameters.Select((p, i) => i < arguments.Length ? Scenes.Convert(arguments[i], p.ParameterType) : p.DefaultValue).ToArray();
            method.Invoke(component, values);
        }

        static bool IsOrInherits(Type type, string name)
        {
            // Compares Type.Name, not the full name, walking BaseType until it reaches null above
            // object.
            for (; type != null; type = type.BaseType)
            {
                if (type.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The active text components (UI Text and TextMesh Pro) that show something, not faded out, with their object paths (those starting with the prefix)</summary>
        static void PrintTexts(string prefix)
        {
            // Both text kinds are paired with their string so one loop can filter them. The later
            // casts to Behaviour and Graphic hold because TMP_Text and Text both derive from
            // Graphic.
            IEnumerable<(Component, string)> texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(t => ((Component)t, t.text))
                .Concat(UnityEngine.Object.FindObjectsOfType<Text>().Select(t => ((Component)t, t.text)));
            foreach ((Component component, string text) in texts)
            {
                string path = PathOf(component.transform);
                if (((Behaviour)component).enabled && !string.IsNullOrWhiteSpace(text) && path.StartsWith(prefix) && Shown((Graphic)component))
                {
                    // Newlines are escaped so each text prints on a single output line.
                    Console.WriteLine(path + ": " + text.Replace("\n", "\\n"));
                }
            }
        }

        /// <summary>The clips DeAudio plays or holds paused, with their group and volume (the group's own in brackets), and whether they are fading</summary>
        static void PrintAudio()
        {
            foreach (DeAudioGroup group in DeAudioManager.audioGroups)
            {
                // Sources without a clip are skipped. Group and source volumes are printed with
                // two decimals in the invariant culture.
                foreach (DeAudioSource source in group.sources.Where(source => source.clip != null))
                {
                    Console.WriteLine(group.id + " (" + group.volume.ToString("0.00", CultureInfo.InvariantCulture) + "): " + source.clip.name + " "
                        + source.volume.ToString("0.00", CultureInfo.InvariantCulture) + (source.isPaused ? " paused" : "") + (source.isFading ? " fading" : ""));
                }
            }
        }

        /// <summary>Not faded out: neither the text nor a canvas group holding it is transparent</summary>
        static bool Shown(Graphic text)
        {
            // Walks from the text up to the root. A CanvasGroup with alpha at or below zero
            // anywhere on that path hides the text, even when the text's own colour is opaque.
            for (Transform holder = text.transform; holder != null; holder = holder.parent)
            {
                CanvasGroup group = holder.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return text.color.a > 0f;
        }

        static string PathOf(Transform transform)
        {
            // Recursive: a text "Title" under "Panel" under "Canvas" gives "Canvas/Panel/Title",
            // which the prefix "Canvas/Panel" matches.
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }
    }
}
