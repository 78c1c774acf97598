/*
 * Queues animation changes: Transition raises the animator's break flag and remembers a target.
 * When the animator enters a state named switch, Switch clears the flag and plays that target, or
 * a freshly picked one if none was given. Init must run before any other call.
 */
using UnityEngine;

namespace Transfer {
    public abstract class StateMachineController : StateMachineBehaviour {
        protected Animator animator;
        private string nextState;

        abstract protected string PickNextState();

        public void Init(Animator newAnimator) {
            animator = newAnimator;
        }

        public void Interrupt(string state) {
            animator.Play(state);
            nextState = null;
        }

        public void Transition(string state = null) {
            animator.SetBool("break", true);
            nextState = state;
        }

        public void Reevaluate() {
            string tentativeNextState = PickNextState();
            // Comparing with the pending target avoids raising break again when the same state is
            // already queued.
            if (tentativeNextState != nextState) {
                Transition(tentativeNextState);
            }
        }

        public void Switch() {
            animator.SetBool("break", false);
            if (nextState == null) {
                nextState = PickNextState();
            }
            Interrupt(nextState);
        }

        public override void OnStateEnter(Animator _animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (stateInfo.IsName("switch")) {
                Switch();
            }
        }
    }

}
