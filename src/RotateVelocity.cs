/*
 * Points the body along the rigidbody's velocity each frame; for example, velocity (0, 1) gives 90
 * degrees.
 */
using UnityEngine;

namespace Transfer {
    public class RotateVelocity : MonoBehaviour {
        public GameObject body;

        private Rigidbody2D rigidbody2d;

        public void Awake() {
            rigidbody2d = GetComponent<Rigidbody2D>();
        }

        public void Update() {
            body.transform.localScale = Vector3.one;
            // Below 0.01 speed the last rotation is kept, since the direction of a near-zero
            // vector is unstable.
            if (rigidbody2d.velocity.magnitude > 0.01f) {
                body.transform.rotation = Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(rigidbody2d.velocity.y, rigidbody2d.velocity.x), Vector3.forward);
            }
        }
    }

}
