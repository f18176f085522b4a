// Stand-in for OL.State (the studio's framework OL): a Setuppable that, once setupped, is ready to run, then runs, pauses and ends.
using System;
using UnityEngine;

namespace OL
{
    [Serializable]
    public class State : Setuppable
    {
        public enum RunPhase { READY_TO_RUN, RUNNING, PAUSED, ENDED }

        [SerializeField] protected RunPhase runPhase;

        public static new State NewInstance()
        {
            return new State();
        }

        public bool IsNotReady()
        {
            return !IsSetupped();
        }

        public bool IsReadyToRun()
        {
            return IsSetupped() && runPhase == RunPhase.READY_TO_RUN;
        }

        public bool IsRunning()
        {
            return IsSetupped() && runPhase == RunPhase.RUNNING;
        }

        public bool IsPaused()
        {
            return IsSetupped() && runPhase == RunPhase.PAUSED;
        }

        public bool IsEnded()
        {
            return IsSetupped() && runPhase == RunPhase.ENDED;
        }

        /// <summary>Runs (or resumes); a state run before its setup completed counts as setupped</summary>
        public void Run()
        {
            setupPhase = SetupPhase.SETUPPED;
            runPhase = RunPhase.RUNNING;
        }

        public void Pause()
        {
            setupPhase = SetupPhase.SETUPPED;
            runPhase = RunPhase.PAUSED;
        }

        public void End()
        {
            setupPhase = SetupPhase.SETUPPED;
            runPhase = RunPhase.ENDED;
        }

        public override string ToString()
        {
            return IsSetupped() ? runPhase.ToString() : base.ToString();
        }
    }
}
