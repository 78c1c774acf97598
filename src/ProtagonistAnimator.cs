/*
 * Feeds player state into the shared state-machine controller: each setter calls Reevaluate only
 * when its flag actually changes, and PickNextState chooses the animation by fixed priority.
 */
using UnityEngine;

namespace Transfer {
    public class ProtagonistAnimator : StateMachineController {
        private bool swapping;
        private bool jumping;
        private bool pushing;
        private bool moving;

        public void SetSwapping(bool newSwapping) {
            if (swapping != newSwapping) {
                swapping = newSwapping;
                Reevaluate();
            }
        }

        public void SetJumping(bool newJumping) {
            if (jumping != newJumping) {
                jumping = newJumping;
                Reevaluate();
            }
        }

        public void SetPushing(bool newPushing) {
            if (pushing != newPushing) {
                pushing = newPushing;
                Reevaluate();
            }
        }

        public void SetMoving(bool newMoving) {
            if (moving != newMoving) {
                moving = newMoving;
                Reevaluate();
            }
        }

        /// <summary>
        /// Priority runs death, swap, jump, push, walk, idle, so a moving player with health 0
        /// still gets death. The jump check reads ground contact directly, so the jumping flag
        /// serves only to trigger reevaluation.
        /// </summary>
        protected override string PickNextState() {
            // Looks up the Protagonist on the animator's object on every call.
            Protagonist protagonist = animator.GetComponent<Protagonist>();

            if (protagonist.health <= 0) {
                return "protagonist_death";
            }

            if (swapping) {
                return "protagonist_swap";
            }

            if (!protagonist.touchDetector.isTouchingDown) {
                return "protagonist_jump";
            }

            if (pushing) {
                return "protagonist_push_start";
            }

            if (moving) {
                return "protagonist_walk";
            }

            return "protagonist_idle";
        }
    }

}
