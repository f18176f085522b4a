// Stand-in for OL.SimpleGameTimeManager (the studio's framework OL): base of the game's clock, counting game time from StartCounting on.
using UnityEngine;

namespace OL
{
    public abstract class SimpleGameTimeManager : MonoBehaviour
    {
        public static SimpleGameTimeManager InjectedReferrableInstance;

        /// <summary>Seconds of game time (scaled time) since StartCounting</summary>
        public static float GameElapsedTime;

        bool counting;

        public void StartCounting(float startAt)
        {
            GameElapsedTime = startAt;
            counting = true;
        }

        protected void Update()
        {
            if (!counting)
            {
                return;
            }
            GameElapsedTime += Time.deltaTime;
            OnUpdate();
        }

        /// <summary>Called every frame while counting</summary>
        public abstract void OnUpdate();
    }
}
