using System;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace FootballDrama.Tests.MatchReport
{
    /// <summary>A match in "MatchReport" as the player plays it: the game booted from "Intro", taps on the scene's buttons, time passing</summary>
    static class Game
    {
        /// <summary>
        /// Read through TheMatch.I on every use, so it always gives the running state of the match
        /// instance live at that moment.
        /// </summary>
        public static TheMatchRunningState RS
        {
            get { return TheMatch.I.RS; }
        }

        /// <summary>The game booted from "Intro", the tutorial already seen unless asked</summary>
        public static FVManager Boot(FVState.TutorialState tutorial = FVState.TutorialState.SHOWN_BEFORE)
        {
            FVManager FVI = Story.Story.Boot();
            EngineLoop.Advance(2.5f);
            FVState.ShowTutorials = tutorial;
            return FVI;
        }

        /// <summary>Intro → Single match → the info panel closed → the cards shown → Play: the first half runs, the buttons wait for the player</summary>
        public static FVManager SingleMatch(FVState.TutorialState tutorial = FVState.TutorialState.SHOWN_BEFORE, string extraCard = null)
        {
            FVManager FVI = Boot(tutorial);
            if (extraCard != null)
            {
                FVI.Rocco.AddCardToInventory(CardType.CardTypes[extraCard]);
            }
            UnityEngine.Object.FindObjectOfType<IntroManager>().DoSingleMatch();
            Until(() => SceneManager.GetActiveScene().name == "MatchReport" && TheMatch.I != null && TheMatch.I.InfoMatch.IsRunning());
            Tap("InfoOK");
            // The button text is filled only once the single-match panel is built, so waiting for
            // it keeps the tap below from landing on an empty panel.
            Until(() => Text("SingleMatchIntro/Screen/SingleMatchPanel/Buttons/PlayMatch/OkButton") != "");
            Tap("PlayMatch");
            Until(() => TheMatch.I.FirstHalfState.IsRunning());
            // While the tutorial is still to be shown, the caller steps through it first and waits
            // for Ready itself; waiting for it here would run into the tutorial.
            if (tutorial != FVState.TutorialState.TO_BE_SHOWN)
            {
                Until(Ready);
            }
            return FVI;
        }

        /// <summary>The Control/Mark and Risk/Tackle buttons take a tap</summary>
        public static bool Ready()
        {
            return MatchUIButtonsManager.I.Control.interactable;
        }

        /// <summary>One action: a tap on the left or the right button, then its events shown until the buttons are back</summary>
        public static void Act(bool right = false)
        {
            Tap(right ? "Risk" : "Control");
            // An action ends in one of three ways: the buttons come back, the half's end panel
            // shows, or a card effect waits for its closer. Waiting for Ready alone would run to
            // the time limit on the last two.
            Until(() => Ready() || MatchStatsManager.I.MatchEndPanel.gameObject.activeInHierarchy || Shown("CloserButton"));
        }

        /// <summary>Actions until the end panel of the half shows; a card's effect shown meanwhile is closed as the player does</summary>
        public static void PlayHalf()
        {
            // At most 200 actions; every third one (i = 2, 5, 8, …) is Risk/Tackle, the others
            // Control/Mark.
            for (int i = 0; i < 200 && !MatchStatsManager.I.MatchEndPanel.gameObject.activeInHierarchy; i++)
            {
                if (Shown("CloserButton"))
                {
                    Tap("CloserButton");
                    Until(() => Ready() || MatchStatsManager.I.MatchEndPanel.gameObject.activeInHierarchy);
                    continue;
                }
                Act(i % 3 == 2);
            }
            // Returns only once the end panel's OK is fully shown (alpha 1), so the caller's next
            // tap is not lost.
            Until(() => MatchStatsManager.I.OK.alpha >= 1f);
        }

        /// <summary>A tap on the button at that path, once the screen takes taps again (a button may block them for a second);
        /// a tap that changes the scene takes the button away with it</summary>
        public static void Tap(string path)
        {
            Until(() =>
            {
                GameObject button = GameObject.Find(path);
                // A reference that is still set but compares equal to null under Unity's
                // overloaded == is a destroyed button. That means the tap changed the scene, so it
                // counts as done. The wait is capped at 3 s.
                return EventSystem.Click(button) || (object)button != null && button == null;
            }, 3f);
        }

        /// <summary>A tap if the button is there (what a player tapping again and again does)</summary>
        public static void Poke(string path)
        {
            GameObject button = GameObject.Find(path);
            if (button != null)
            {
                EventSystem.Click(button);
            }
        }

        public static bool Shown(string path)
        {
            GameObject found = GameObject.Find(path);
            return found != null && found.activeInHierarchy;
        }

        public static string Text(string path)
        {
            GameObject found = GameObject.Find(path);
            // A missing object reads as "", so a wait for != "" keeps stepping until the object
            // exists.
            return found == null ? "" : found.GetComponent<TMP_Text>().text;
        }

        /// <summary>Frames of 1/30 s until done, at most the game seconds given</summary>
        public static void Until(Func<bool> done, float seconds = 120f)
        {
            // Time counts game seconds at 30 frames each; the 120 s default is 3600 steps. The
            // assert fails before a step once the limit is reached.
            for (float time = 0; !done(); time += 1f / 30f)
            {
                Assert.True(time < seconds, "not within " + seconds + " s");
                EngineLoop.Step();
            }
        }
    }
}
