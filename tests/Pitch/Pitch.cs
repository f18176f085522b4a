using System;
using FootballDrama.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace FootballDrama.Tests.Pitch
{
    /// <summary>The game booted as the example builds it (each test on a machine of its own, see OwnMachine): a single match up to the
    /// player's first action, or the emulator tester's scene</summary>
    static class Pitch
    {
        /// <summary>
        /// Reset comes first so nothing from an earlier test's scene survives into this boot.
        /// </summary>
        static void Boot()
        {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene("Intro");
            // FVManager.I() is null until Intro has run, so it is checked before its state is
            // read.
            Assert.True(Engine.RunUntil(() => FVManager.I() != null && FVManager.I().FrameworkAndPlayState.IsRunning()));
        }

        /// <summary>Single match from the Intro: info closed, played; the teams have entered the field and the player is to act</summary>
        public static TheMatchRunningState Match()
        {
            Boot();
            UnityEngine.Object.FindObjectOfType<IntroManager>().DoSingleMatch();
            Assert.True(Engine.RunUntil(() => MatchUIManager.I != null && TheMatch.I.InfoMatch.IsRunning(), 600));
            MatchUIManager.I.CloseInfo();
            EngineLoop.Advance(3);
            SingleMatchIntro.I.Play();
            // Up to 60 seconds of game time for the teams to enter the field and the buttons to
            // come back.
            Assert.True(Until(Ready, 60));
            Assert.True(TheMatch.I.FirstHalfState.IsRunning());
            return TheMatch.I.RS;
        }

        /// <summary>The match waits for the player: the action buttons are back</summary>
        public static bool Ready()
        {
            return MatchUIButtonsManager.I.Control.interactable;
        }

        public static EmulatorManagerWithTester Tester()
        {
            Boot();
            SceneManager.LoadScene("EmulatorTester");
            // One frame lets the scene load take effect before its manager is read.
            EngineLoop.Step();
            return EmulatorManagerWithTester.I;
        }

        /// <summary>Frames until done() (at most the given seconds of game time)</summary>
        public static bool Until(Func<bool> done, float seconds = 20)
        {
            // Each step is 1/30 s of game time, so the default 20 seconds is at most 600 steps.
            // Nothing is stepped when done() already holds.
            for (float t = 0; t < seconds && !done(); t += 1f / 30f)
            {
                EngineLoop.Step();
            }
            // Checked again so the result is false when time ran out first.
            return done();
        }
    }
}
