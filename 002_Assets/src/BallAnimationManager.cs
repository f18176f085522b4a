/*
 * Holds one scene-wide instance that drives the ball's Animator. Each AnimationState value is cast
 * to int and written to the Animator's "GamePlayState" integer parameter. That makes the numbers
 * assigned in the enum, not its order, the values the Animator's transitions see.
 */
using UnityEngine;

namespace FootballDrama
{
    public class BallAnimationManager : MonoBehaviour
    {
        public enum AnimationState
        {
            NONE = 0,
            TO_FORWARD_X = 11,
            TO_WING = 1,
            TO_DANGER = 2,
            BACK_TO_WING = 3,
            TO_BACK_X = 4,
            TO_SAME_PLACE_CHANGE_POSSESSION = 5,
            TO_SAME_PLACE_SAME_POSSESSION = 12, 
            PICK_SHOT = 6,
            PICK_SIDE_ATTACK = 7,
            PICK_FREE_KICK = 8,
            PICK_PENALTY = 9,
            CHOOSE_MANOUVRE = 10
        }

        [SerializeField]
        [DG.DeInspektor.Attributes.DeEmptyAlert]
        public Animator BallAnimator;
        
        // https://www.unitygeek.com/unity_c_singleton/
        public static BallAnimationManager I;

        void Awake()
        {
            if (I == null)
            {
                I = this;
                return;
            }

            Debug.Log("BallAnimationManager duplicated instance");
            Destroy(gameObject);
        }

        public void SetAnimationTo(AnimationState newState)
        {
            BallAnimator.SetInteger("GamePlayState", (int) newState);
        }
    }
}
