using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
    public class BallAnimationEventHandler : MonoBehaviour
    {
        [SerializeField] 
        private List<Transform> Fxs;

        void Awake()
        {
            // Each fx object is activated but its particles stopped, so all start idle and ready
            // to play.
            foreach (var fx in Fxs)
            {
                fx.gameObject.SetActive(true);
                fx.GetComponent<ParticleSystem>().Stop();
            }
        }

        /// <summary>
        /// Start this and only this fx in the animation frame
        /// </summary>
        /// <param name="fxObjectName"></param>
        public void PlayParticles(string fxObjectName)
        {
            foreach (var fx in Fxs)
            {
                fx.gameObject.GetComponent<ParticleSystem>().Stop();
            }
            
            AddPlayParticles(fxObjectName);
        }
        
        /// <summary>
        /// If playing 1 single fx, call this after stopping all of them,
        /// otherwise use the new syntax of method above (PlayParticles)
        /// to also stop all the other fxs.
        /// </summary>
        /// <param name="fxObjectName"></param>
        public void AddPlayParticles(string fxObjectName)
        {
            // A blank name plays nothing; any other name is looked up under this transform.
            if (!string.IsNullOrWhiteSpace(fxObjectName))
            {
                OL.TT.Search(transform, fxObjectName).gameObject.GetComponent<ParticleSystem>().Play();   
            }
        }
    }
}
