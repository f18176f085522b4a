using DG.DeInspektor.Attributes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class VoidTapCollector : MonoBehaviour
    {
        [SerializeField, DeEmptyAlert()] private Image VoidTapImage;
        public float SpeedUpFactor;
        Tween delayedCall;
        Tween fader;
        public float CurrentTimeScale;
        private bool fadingDown;
        private bool speedingUp;

        public static VoidTapCollector I;

        void Awake()
        {
            if (I == null)
            {
                I = this;
            }
            else
            {
                Debug.Log("VoidTapCollector DUPLICATED!");
                Destroy(gameObject);
            }
        }

        void Update()
        {
            CurrentTimeScale = Time.timeScale;
        }

        public void VoidTap()
        {
            // No sound or speed-up while the emulator camera or match message panel is shown.
            if (EmulatorManagerForWorld.I.EmulatorCamera.gameObject.activeSelf)
            {
                return;
            }

            if (MatchMessageWriter.I.MatchMessagePanel.gameObject.activeSelf)
            {
                return;
            }
            FVAudioManager.Play("VUVUZELA");

            if (!fadingDown)
            {
                fadingDown = true;
                fader = VoidTapImage.DOFade(0.3f, 0.1f * SpeedUpFactor).OnComplete(() =>
                {
                    // fadingDown stays set until this fade ends; taps before then restart the
                    // first fade instead of stacking new ones.
                    VoidTapImage.DOFade(0, SpeedUpFactor).OnComplete(() =>
                    {
                        fadingDown = false;
                    });
                });

            }
            else
            {
                if (fader != null) fader.Restart();
            }

            SpeedUp();
        }

        public void SpeedUp()
        {
            if (!speedingUp)
            {
                speedingUp = true;
                Time.timeScale = SpeedUpFactor;
                // This is to speed up DeAudio too, since DeAudio clips will call events to remove from DeAudio lists AND they're bound to DOTime. The 
                // fadeout duration is set in secs, so it needs fewer frames to complete -> removal -> crash
                // Basically, we make DeAudio use the same time scale as our events
                DOTween.timeScale = SpeedUpFactor;
                // Both time scales equal SpeedUpFactor, so this delay runs at its square: with 4,
                // 8 tween seconds pass in 0.5 real seconds.
                delayedCall = DOVirtual.DelayedCall(2 * SpeedUpFactor, () =>
                {
                    RestoreScale();
                    speedingUp = false;
                });
            }
            else
            {
                // Each tap while sped up restarts the delay, so normal speed returns only after a
                // quiet stretch.
                if (delayedCall != null) delayedCall.Restart();
            }
        }

        public static void RestoreScale()
        {
            Time.timeScale = 1;
            DOTween.timeScale = 1;
        }
    }
}
