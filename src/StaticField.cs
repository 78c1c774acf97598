/*
 * Tracks which ColliderInfo objects are inside the trigger area, and builds a render mesh for its
 * polygon by ear clipping. The trigger callbacks keep a list without duplicates, and BuildMesh
 * triangulates the first collider path into independent triangles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Transfer {
    public class StaticField : MonoBehaviour {
        private PolygonCollider2D polygonCollider;
        private MeshFilter meshFilter;
        private Mesh mesh;

        private List<ColliderInfo> inside;

        public void Awake() {
            inside = new List<ColliderInfo>();
        }

        public bool ContainsCollider(ColliderInfo target) {
            return inside.Contains(target);
        }

        public void OnTriggerStay2D(Collider2D other) {
            ColliderInfo other_info = other.GetComponent<ColliderInfo>();
            if(other_info == null) { Debug.Log("NULL YO"); }
            // Stay fires repeatedly, so the Contains check keeps each object listed once.
            if (other_info != null && !inside.Contains(other_info)) {
                inside.Add(other_info);
            }
        }

        public void OnTriggerExit2D(Collider2D other) {
            ColliderInfo other_info = other.GetComponent<ColliderInfo>();
            if (other_info != null && inside.Contains(other_info)) {
                inside.Remove(other_info);
            }
        }

        bool CalcSide(Vector2 p, Vector2 a, Vector2 b) {
            // Sign of the 2D cross product of p - b and a - b; zero, meaning collinear, counts as
            // true.
            return ((p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y)) <= 0;
        }
        bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c) {
            bool A, B, C;
            A = CalcSide(p, a, b);
            B = CalcSide(p, b, c);
            C = CalcSide(p, c, a);
            // p is inside when it lies on the same side of all three edges, which works for either
            // winding.
            return A == B && B == C;
        }
        public void BuildMesh() {
            polygonCollider = GetComponent<PolygonCollider2D>();
            meshFilter = GetComponent<MeshFilter>();

            // Releases the previous mesh before making a new one, so repeated builds do not pile
            // up meshes.
            DestroyImmediate(mesh);
            mesh = new Mesh();

            // Triangulation
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs= new List<Vector2>();
            List<int> triangles = new List<int>();

            List<Vector2> path = new List<Vector2>(polygonCollider.GetPath(0));
            while (path.Count > 2) {
                int ear_count = 0;
                for(int i = 0; i < path.Count; i++) {
                    Vector2 p1 = path[i == 0 ? path.Count - 1 : i - 1];
                    Vector2 p2 = path[i];
                    Vector2 p3 = path[i == path.Count - 1 ? 0 : i + 1];
                    // Skips corners where p3 falls on the CalcSide-true side of p2 to p1,
                    // including collinear ones; only the other turn direction can be cut.
                    if(CalcSide(p3,p2,p1)) {
                        continue;
                    }
                    // Set when any other path vertex lies inside the triangle; the corner is cut
                    // only when it stays false.
                    bool ear = false;
                    for(int j = 0; j < path.Count && !ear; j++) {
                        if(j == (i == 0 ? path.Count - 1 : i - 1) || j == i || j == (i == path.Count - 1 ? 0 : i + 1)) {
                            continue;
                        }
                        ear = ear || InTriangle(path[j], p1, p2, p3);
                    }
                    if(!ear) {
                        ear_count++;
                        vertices.Add(p1);
                        vertices.Add(p2);
                        vertices.Add(p3);
                        // Removing p2 shifts later points down, so i-- re-examines the new
                        // occupant of this index.
                        path.RemoveAt(i);
                        i--;
                    }
                }
                // A full pass with no cut stops the loop, keeping the triangles made so far.
                if(ear_count == 0) {
                    Debug.LogWarning("Mesh building failed: static field may have irregular form");
                    break;
                }
            }

            // Each triangle owns its three vertices, so n triangles give 3n vertices with indices
            // 0 to 3n-1, and the UVs are the vertices' x and y.
            for(int i = 0; i < vertices.Count; i++) {
                uvs.Add(vertices[i]);
                triangles.Add(i);
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            meshFilter.mesh = mesh;
        }
    }

}
