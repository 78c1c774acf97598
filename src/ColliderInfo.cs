using System.Collections.Generic;
using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Collision data of an object: whether it blocks like a wall, and the damage assigned to it
    /// since its owner last evaluated damage.
    /// </summary>
    public class ColliderInfo : MonoBehaviour
    {
        public bool heavy;
        public List<Damage> accumulatedDamage = new List<Damage>();

        public void AssignDamage(Damage damage)
        {
            accumulatedDamage.Add(damage);
        }
    }
}
