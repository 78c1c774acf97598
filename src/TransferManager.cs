/*
 * Scans every Transferrable in the scene and returns the nearest one that reports itself
 * transferrable, passing over any whose collider sits in a StaticField unless ignoreStatic is set.
 * Returns null when no candidate remains.
 */
using UnityEngine;

namespace Transfer
{
    public static class TransferManager
    {
        // return the transferrable closest to the global point
        public static Transferrable GetNearestTransferrable(Vector2 point, bool ignoreStatic = false)
        {
            StaticField[] staticFields = GameObject.FindObjectsOfType<StaticField>();
            Transferrable[] transferrables = GameObject.FindObjectsOfType<Transferrable>();
            
            Transferrable nearest = null;
            // The -1 start value is never compared on its own, because the nearest == null test
            // forces the first candidate to be taken.
            float nearestDistance = -1;

            for(int i = 0; i < transferrables.Length; i ++)
            {
                // ignore un-transferrable objects
                Transferrable trans = transferrables[i];
                if(!trans.IsTransferrable())
                {
                    continue;
                }

                // ignore objects in a static field, unless told to ignore static fields
                ColliderInfo colliderInfo = trans.GetColliderInfo();
                bool inStaticField = false;
                // Stops at the first field that holds the collider.
                for(int j = 0; j < staticFields.Length && !inStaticField; j ++)
                {
                    if(staticFields[j].ContainsCollider(colliderInfo))
                    {
                        inStaticField = true;
                    }
                }
                if(inStaticField && !ignoreStatic)
                {
                    continue;
                }

                // assign nearest transferrable by distance
                Transform transform = trans.GetComponent<Transform>();
                // Distance uses only x and y, so depth has no effect; on a tie the strict
                // comparison keeps the candidate found first.
                float distance = (new Vector2(transform.position.x, transform.position.y) - point).magnitude;
                if(distance < nearestDistance || nearest == null)
                {
                    nearest = trans;
                    nearestDistance = distance;
                }
            }

            return nearest;
        }
    }
}
