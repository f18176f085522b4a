using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Clicks = FootballDrama.DialogueUIHelper.WhichClicksToListen;

namespace FootballDrama.Tests.Dialogues
{
    /// <summary>A story dialogue played in its scene as the player does it: taps on the screen, the buttons and the time passing</summary>
    static class Play
    {
        /// <summary>
        /// 1200 frames with a 5 ms sleep each is at least 6 seconds of waiting, against 300 frames
        /// for Engine.RunUntil's default.
        /// </summary>
        const int MaxFrames = 1200;

        public static DialogueUIElements UI
        {
            get { return DialogueUIElements.I; }
        }

        /// <summary>The game booted, the step set as the story would be at it and its scene loaded</summary>
        public static FVManager Step(StoryStepConfig.StepName step)
        {
            FVManager FVI = Story.Story.Boot();
            Story.Story.At(FVI, step);
            SceneManager.LoadScene(FVI.CurrentStoryStep.Scene.ToString());
            return FVI;
        }

        /// <summary>Waits for the intro card, taps it away and waits for the first line</summary>
        public static void Intro()
        {
            // The title stays empty until the intro card has been filled in.
            Until(() => UI.IntroductionTitle.text != "");
            DialogueUIManager.I.CloseIntro();
            Settle();
        }

        /// <summary>Waits until the dialogue listens to a tap again: a line is shown, or the choices (no popup image covers them)</summary>
        public static void Settle()
        {
            DialogueUIManager m = DialogueUIManager.I;
            // All three conditions must hold. While a node is still displaying, a popup image
            // covers the screen, or the UI listens for another kind of click, a tap may be
            // ignored.
            Until(() => !m.DisplayingNode && !UI.PopupImageContainer.gameObject.activeSelf
                && (m.WhichClick() == Clicks.SIMPLE_CLICK || m.WhichClick() == Clicks.CHOICE_CLICK));
        }

        /// <summary>A tap on the screen (the click collector under the balloons)</summary>
        public static void Next()
        {
            Click(UI.ClickCollector.gameObject);
            Settle();
        }

        public static void Choose(int index)
        {
            Click(UI.ChoiceNode[index].gameObject);
            Settle();
        }

        public static void Click(GameObject target)
        {
            Assert.True(EventSystem.Click(target), target.name + " took no click");
        }

        /// <summary>The lines shown so far, oldest first, with who says them (balloons on the left are the first actor's)</summary>
        public static List<string> Lines()
        {
            // GetComponentsInChildren returns balloons in hierarchy order, which is the order they
            // were shown.
            return UI.BalloonsContainer.GetComponentsInChildren<Balloon>().Select(b => (b.Left ? "< " : "> ") + b.Content.text).ToList();
        }

        public static List<string> Choices()
        {
            // Only active buttons count. The text lookup includes inactive children.
            return UI.ChoiceNode.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<TMP_Text>(true).text).ToList();
        }

        /// <summary>The text of a TextMesh Pro child of the component, by name</summary>
        public static string Text(Component root, string name)
        {
            // First throws if no text has that name. Inactive texts are searched too.
            return root.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == name).text;
        }

        public static T Field<T>(object owner, string name)
        {
            // Only non-public instance fields are searched. A public field by that name is not
            // found, and GetValue is then called on null.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>The last line tapped away, then the morale and the consequences read: the won card is shown</summary>
        public static void ToCard()
        {
            DialogueUIManager m = DialogueUIManager.I;
            // A single click on the last line; the reads that follow are repeated until they take.
            Click(UI.ClickCollector.gameObject);
            Tap(m.MoraleRead, () => UI.Consequences.gameObject.activeSelf);
            Tap(m.ConsequencesRead, () => Field<CanvasGroup>(WonCardManager.I, "Card").alpha > 0);
        }

        /// <summary>Repeats a tap (as an impatient player does) until it took effect</summary>
        public static void Tap(Action tap, Func<bool> done)
        {
            // The tap runs before every check, so it fires at least once and may fire many times.
            Until(() =>
            {
                tap();
                return done();
            });
        }

        public static void Until(Func<bool> done)
        {
            Assert.True(Engine.RunUntil(done, MaxFrames), "waited in vain");
        }
    }
}
