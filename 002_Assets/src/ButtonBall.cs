/*
 * Animates a button into view when the scene starts and gives click feedback. Start hides the
 * CanvasGroup. After InitialDelay it shows the group, schedules a short punch scale and starts
 * endless grow-and-fade loops on the child tagged SecondImage. FDButtonClick plays the CLICK audio
 * entry and triggers a medium haptic impact.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using OL;

namespace FootballDrama {
    public class ButtonBall :MonoBehaviour {

        public float InitialDelay = 1f;



        // Start is called before the first frame update
        void Start() {

            CanvasGroup ball = GetComponent<CanvasGroup>();
            Image ballHighlight = ball.gameObject.FindGameObjectChildWithTag(OL.TT.SecondImage).GetComponent<Image>();

            ball.alpha = 0;

            DOVirtual.DelayedCall(InitialDelay, () => {

                DOVirtual.DelayedCall(0.2f, () => ball.transform.DOPunchScale(new Vector3(0.3f,0.3f), 0.2f, 2, 0.5f));
                ball.alpha = 1;
                // SetLoops(-1, Restart) repeats without end, and each cycle snaps back to its
                // starting scale and alpha.
                ballHighlight.transform.DOScale(2.2f, 1.5f).SetLoops(-1, LoopType.Restart);
                ballHighlight.DOFade(0, 1.5f).SetLoops(-1, LoopType.Restart);
                
            });


        }


        public void FDButtonClick() {
            FVManager.I().Audios.GetAudioByName("CLICK").Play();
            PlatformHapticManager.I.TriggerImpactMedium();
        }



    }





}
