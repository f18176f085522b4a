// Stand-in for OL.SimpleGameManager (the studio's framework OL): base of the game's one manager, kept across scenes, with the framework-and-play state.
using UnityEngine;

namespace OL
{
    public abstract class SimpleGameManager : MonoBehaviour
    {
        /// <summary>The game manager; the concrete one sets itself here in SetConcreteInstance</summary>
        public static SimpleGameManager InjectedReferrableInstance;

        /// <summary>The build shown to players</summary>
        public static string Build
        {
            get { return Application.version; }
        }

        public bool Production;
        /// <summary>Data is read from the project's files instead of downloaded sheets</summary>
        public bool NoDownloadData;
        public float ReferenceMasterAudioVolume = 1f;
        /// <summary>Setupped when the framework and the game are set up, then running (or paused by menus)</summary>
        public State FrameworkAndPlayState;

        /// <summary>True until the game manager exists and its play state has run</summary>
        public static bool NotReadyYet()
        {
            SimpleGameManager manager = InjectedReferrableInstance;
            if (manager == null || manager.FrameworkAndPlayState == null)
            {
                return true;
            }
            State state = manager.FrameworkAndPlayState;
            return !(state.IsRunning() || state.IsPaused() || state.IsEnded());
        }

        public bool DownloadData()
        {
            return !Production && !NoDownloadData;
        }

        /// <summary>Sets InjectedReferrableInstance and the game's own fields</summary>
        public abstract void SetConcreteInstance();

        public abstract void OnStart();

        public abstract void SetPlayStateToRunAndFirstStartTime();

        /// <summary>The first manager stays for the whole game; one coming with a later scene is removed</summary>
        protected void Awake()
        {
            if (InjectedReferrableInstance != null && InjectedReferrableInstance != this)
            {
                enabled = false;
                Destroy(gameObject);
                return;
            }
            InjectedReferrableInstance = this;
            FrameworkAndPlayState = State.NewInstance();
            DontDestroyOnLoad(gameObject);
            SetConcreteInstance();
        }

        protected void Start()
        {
            if (InjectedReferrableInstance == this)
            {
                OnStart();
            }
        }
    }
}
