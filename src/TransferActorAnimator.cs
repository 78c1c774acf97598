using UnityEngine;

namespace Transfer {
    /// <summary>
    /// Picks the actor's death state at zero health, else the state of its power.
    /// </summary>
    public class TransferActorAnimator : StateMachineController {
        protected override string PickNextState() {
            TransferActor actor = animator.GetComponent<TransferActor>();

            if (actor.health <= 0) {
                return "actor_death";
            }

            return "actor_" + actor.power.ToString().ToLower();
        }
    }

}
