// Stand-in for OL.Setuppable (the studio's framework OL): a one-shot setup, to be setupped -> setupping -> setupped, polled from Update.
using System;
using UnityEngine;

namespace OL
{
    [Serializable]
    public class Setuppable
    {
        public enum SetupPhase { TO_BE_SETUPPED, SETUPPING, SETUPPED }

        [SerializeField] protected SetupPhase setupPhase;
        [SerializeField] protected int setuppingStep;

        public static Setuppable NewInstance()
        {
            return new Setuppable();
        }

        public bool IsToBeSetupped()
        {
            return setupPhase == SetupPhase.TO_BE_SETUPPED;
        }

        public bool NotSetuppedNorSetupping()
        {
            return setupPhase == SetupPhase.TO_BE_SETUPPED;
        }

        public bool IsSetupping()
        {
            return setupPhase == SetupPhase.SETUPPING;
        }

        public bool IsSetupped()
        {
            return setupPhase == SetupPhase.SETUPPED;
        }

        /// <summary>The setup has started; step tells how far it went, for whom polls it</summary>
        public void Setupping(int step = 1)
        {
            setupPhase = SetupPhase.SETUPPING;
            setuppingStep = step;
        }

        /// <summary>The setup is done (this game registers no observer to notify)</summary>
        public void SetupCompleted(bool notifyObserver = true)
        {
            setupPhase = SetupPhase.SETUPPED;
        }

        public override string ToString()
        {
            return setupPhase + (setupPhase == SetupPhase.SETUPPING ? " " + setuppingStep : "");
        }
    }
}
