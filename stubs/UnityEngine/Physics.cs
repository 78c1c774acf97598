// Stand-in for the Unity engine: bodies, colliders, raycasts and trigger messages; no dynamics.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds what the scripts set; the body moves only when the host moves it.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The world corners, from both transformed corners so a mirrored box keeps min below max.
        /// </summary>
        internal void GetBounds(out Vector2 min, out Vector2 max)
        {
            Vector2 a = transform.TransformPoint(offset - size / 2), b = transform.TransformPoint(offset + size / 2);
            min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        private List<BoxCollider2D> inside = new List<BoxCollider2D>();

        /// <summary>
        /// The index is ignored and the whole points array comes back, unlike Unity, where GetPath
        /// returns the path at that index and rejects one out of range.
        /// </summary>
        public Vector2[] GetPath(int index) { return points; }

        private bool Contains(Vector2 p)
        {
            bool result = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = transform.TransformPoint(points[i] + offset), b = transform.TransformPoint(points[j] + offset);
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    result = !result;
                }
            }
            return result;
        }

        /// <summary>
        /// OnTriggerStay2D for each box whose centre lies inside, OnTriggerExit2D for each that left.
        /// </summary>
        internal void SendTriggerMessages()
        {
            List<BoxCollider2D> now = new List<BoxCollider2D>();
            foreach (BoxCollider2D box in FindObjectsOfType<BoxCollider2D>())
            {
                Vector2 min, max;
                box.GetBounds(out min, out max);
                // Unity sends trigger messages on shape overlap, needs a Rigidbody2D on one side
                // and sends OnTriggerEnter2D on first contact; this stub tests only the box's
                // centre and never sends Enter.
                if (box.enabled && box.gameObject.activeInHierarchy && box.gameObject != gameObject && Contains((min + max) / 2))
                {
                    now.Add(box);
                    Engine.SendToObject(gameObject, "OnTriggerStay2D", box);
                }
            }
            foreach (BoxCollider2D box in inside)
            {
                if (!now.Contains(box))
                {
                    Engine.SendToObject(gameObject, "OnTriggerExit2D", box);
                }
            }
            inside = now;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest box or edge collider of an active object along the ray within the distance;
        /// a ray starting inside a box hits it at distance zero.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            direction = direction.normalized;
            // With no hit this returns a null collider and the given distance, whereas an empty
            // Unity RaycastHit2D has distance zero.
            RaycastHit2D nearest = new RaycastHit2D { distance = distance };
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                float hit = float.PositiveInfinity;
                BoxCollider2D box = collider as BoxCollider2D;
                EdgeCollider2D edge = collider as EdgeCollider2D;
                if (box != null)
                {
                    Vector2 min, max;
                    box.GetBounds(out min, out max);
                    hit = RayBox(origin, direction, min, max);
                }
                for (int i = 0; edge != null && i + 1 < edge.points.Length; i++)
                {
                    hit = Mathf.Min(hit, RaySegment(origin, direction, edge.transform.TransformPoint(edge.points[i] + edge.offset), edge.transform.TransformPoint(edge.points[i + 1] + edge.offset)));
                }
                if (hit <= nearest.distance && (nearest.collider == null || hit < nearest.distance))
                {
                    nearest.collider = collider;
                    nearest.distance = hit;
                }
            }
            return nearest;
        }

        private static float RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] origin = { o.x, o.y }, dir = { d.x, d.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int i = 0; i < 2; i++)
            {
                if (dir[i] == 0)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }

        private static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float denominator = d.x * e.y - d.y * e.x;
            if (denominator == 0) return float.PositiveInfinity;
            float t = ((a.x - o.x) * e.y - (a.y - o.y) * e.x) / denominator;
            float s = ((a.x - o.x) * d.y - (a.y - o.y) * d.x) / denominator;
            return t >= 0 && s >= 0 && s <= 1 ? t : float.PositiveInfinity;
        }
    }
}
