/*
 * Stand particle effect that is activated but stopped at start, and restarted from the beginning
 * each time an animation event calls PlayStandParticles.
 */
using UnityEngine;

namespace FootballDrama {

    public class StandAnimationEventHandler : MonoBehaviour {

        [SerializeField] ParticleSystem Fxs = null;

        void Start() {
            this.Fxs.gameObject.SetActive(true); 
            this.Fxs.Stop();
        }

        //EVENT
        public void PlayStandParticles() {
            this.Fxs.Stop();
            this.Fxs.Play();
        }

    }

}
