/*
 * Probes for contact on four sides of an object by casting a row of short 2D rays per side each
 * frame and keeping the first collider hit. Each side's position, ray length, spread and ray count
 * are set in local space, so the probes follow the object's rotation. SetFacing mirrors the
 * result: when facing is true the left and right readings are swapped.
 */
using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Runs in edit mode too, so the probes and their debug lines also update in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class TouchDetector : MonoBehaviour
    {
        private new Transform transform;
        private bool _facing;
        private Collider2D _touchingRight;
        private Collider2D _touchingUp;
        private Collider2D _touchingLeft;
        private Collider2D _touchingDown;

        public bool facing { get { return _facing; } }

        public bool isTouchingRight { get { return _facing ? _touchingLeft != null : _touchingRight != null; } }
        /// <summary>
        /// Reads the stored collider without a null check, so it is read only after isTouchingRight
        /// is true, as GetRight does.
        /// </summary>
        public GameObject touchingRight { get { return _facing ? _touchingLeft.gameObject : _touchingRight.gameObject; } }
        /// <summary>
        /// rightSize.x is the ray length and rightSize.y the half-width of the spread; the up, left
        /// and down fields use the same layout.
        /// </summary>
        public Vector3 rightPosition;
        public Vector2 rightSize;
        public int rightSamples;

        public bool isTouchingUp { get { return _touchingUp != null; } }
        public GameObject touchingUp { get { return _touchingUp.gameObject; } }
        public Vector3 upPosition;
        public Vector2 upSize;
        public int upSamples;

        public bool isTouchingLeft { get { return _facing ? _touchingRight != null : _touchingLeft != null; } }
        public GameObject touchingLeft { get { return _facing ? _touchingRight.gameObject : _touchingLeft.gameObject; } }
        public Vector3 leftPosition;
        public Vector2 leftSize;
        public int leftSamples;

        public bool isTouchingDown { get { return _touchingDown != null; } }
        public GameObject touchingDown { get { return _touchingDown.gameObject; } }
        public Vector3 downPosition;
        public Vector2 downSize;
        public int downSamples;

        public T GetRight<T>()
        {
            if (isTouchingRight)
            {
                return touchingRight.gameObject.GetComponent<T>();
            }
            return default(T);
        }
        public T GetUp<T>()
        {
            if (isTouchingUp)
            {
                return touchingUp.gameObject.GetComponent<T>();
            }
            return default(T);
        }
        public T GetLeft<T>()
        {
            if (isTouchingLeft)
            {
                return touchingLeft.gameObject.GetComponent<T>();
            }
            return default(T);
        }
        public T GetDown<T>()
        {
            if (isTouchingDown)
            {
                return touchingDown.gameObject.GetComponent<T>();
            }
            return default(T);
        }

        // get the first collider we hit when traveling in a direction
        private Collider2D GetTouching(Vector3 localOffset, Vector2 localDirection, Vector2 size, int samples)
        {
            // assign collider detection taking world rotation into account
            Vector3 start = transform.TransformPoint(localOffset);
            Vector3 worldDir = transform.TransformVector(localDirection.x, localDirection.y, 0);
            // The spread axis is the cast direction turned a quarter turn counterclockwise, so the
            // rays fan across the face rather than along it.
            Vector3 sampleDir = transform.TransformDirection(-localDirection.y, localDirection.x, 0);
            for (int i = 0; i < samples; i++)
            {
                // where we are in the sample from [-1, 1]
                float sampleRatio = 0;
                if (samples > 1)
                {
                    // Spreads samples evenly over [-1, 1]: with 3 samples the ratios are -1, 0 and
                    // 1; with 1 sample the single ray leaves the centre; with 0 no ray is cast and
                    // null is returned.
                    sampleRatio = ((float)i / (samples - 1)) * 2 - 1;
                }
                Vector3 p = start + sampleDir * sampleRatio * size.y;
                Debug.DrawLine(p, p + worldDir * size.x, new Color(1, 0.5f, 0));
                RaycastHit2D hit = Physics2D.Raycast(p, worldDir, size.x);
                if (hit.collider != null)
                {
                    // Rays are tried in sample order, so the first hit ends the search even if a
                    // later ray would hit something closer.
                    return hit.collider;
                }
            }
            return null;
        }

        // initialize object
        private void Awake()
        {
            transform = GetComponent<Transform>();
            _touchingRight = null;
            _touchingUp = null;
            _touchingLeft = null;
            _touchingDown = null;
        }

        // per-frame update
        private void Update()
        {
            _touchingRight = GetTouching(rightPosition, Vector2.right, rightSize, rightSamples);
            _touchingUp = GetTouching(upPosition, Vector2.up, upSize, upSamples);
            _touchingLeft = GetTouching(leftPosition, -Vector2.right, leftSize, leftSamples);
            _touchingDown = GetTouching(downPosition, -Vector2.up, downSize, downSamples);
        }

        public void SetFacing(bool value)
        {
            _facing = value;
        }
    }
}
