using DG.DeInspektor.Attributes;
using OL;
using UnityEngine;

namespace FootballDrama
{
    /// Base of the scene testers: a debug panel to open and close, and OnStart called once the game manager is ready.
    public class DebugManager : MonoBehaviour
    {
        [DeEmptyAlert][SerializeField] protected RectTransform DebugPanel = null;

        private bool started = false;

        /// <summary>
        /// Polls each frame until the game manager is ready, then calls OnStart exactly once.
        /// </summary>
        protected void Update()
        {
            if (started || SimpleGameManager.NotReadyYet()) { return; }
            started = true;
            OnStart();
        }

        protected virtual void OnStart()
        {
        }

        public void OpenCloseDebug()
        {
            // Toggles visibility. DebugPanel must be assigned in the inspector.
            DebugPanel.gameObject.SetActive(!DebugPanel.gameObject.activeSelf);
        }
    }
}
