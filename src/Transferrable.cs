using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Base for objects whose power can be queried or swapped by the transfer lookup.
    /// </summary>
    public abstract class Transferrable : MonoBehaviour
    {
        // Initialization: MonoBehaviour
        // Execution: Unity
        // Initialized on Awake, Executes with Unity

        // override this function to determine if a transferrable is valid to transfer to
        public abstract bool IsTransferrable();

        // override these functions to get/set powers for transferrable objects
        public abstract Power GetPower();
        public abstract void SetPower(Power newPower);

        // override this function to return collider data for a transferrable
        public abstract ColliderInfo GetColliderInfo();
    }
}
