/*
 * A state machine behaviour for the Animator. Leaving the state it is attached to destroys the
 * whole GameObject that owns the Animator. Its other overrides are empty.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class DestroyAfterAnimEnd : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // This removes the GameObject and its children, not just the Animator component.
            Destroy(animator.gameObject);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
