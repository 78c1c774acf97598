using System.Collections.Generic;
using UnityEngine;

using Pb.Collections;

namespace Transfer
{
    /// <summary>
    /// Tile grid whose marked collision tiles are traced into closed edge collider loops on a child
    /// object.
    /// </summary>
    public class TileMap : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        private Transform transform;

        /// <summary>
        /// Unity cannot serialize a Dictionary, so it is copied into the two parallel lists before
        /// saving and rebuilt from them after loading.
        /// </summary>
        private Dictionary<IVector2, bool> collision;
        [SerializeField]
        private List<IVector2> collisionKeys_;
        [SerializeField]
        private List<bool> collisionValues_;

        [SerializeField]
        private GameObject linesCollider;

        public TileMap()
        {
        }

        /// <summary>
        /// Called before any use, because serialization callbacks can run before Awake has set
        /// anything up; those callbacks may not call GetComponent or make a GameObject, so they
        /// make only the dictionary.
        /// </summary>
        public void Init()
        {
            // initialize our transform
            if (transform == null)
            {
                transform = GetComponent<Transform>();
            }
            if (collision == null)
            {
                collision = new Dictionary<IVector2, bool>();
            }

            if (linesCollider == null)
            {
                linesCollider = new GameObject("LinesCollider");
                Transform colliderTransform = linesCollider.GetComponent<Transform>();
                colliderTransform.parent = transform;
                colliderTransform.localPosition = Vector3.zero;
            }
        }

        public void OnBeforeSerialize()
        {
            if (collision == null)
            {
                collision = new Dictionary<IVector2, bool>();
            }

            // serialize dictionaries
            collisionKeys_ = new List<IVector2>(collision.Keys);
            collisionValues_ = new List<bool>(collision.Values);
        }

        public void OnAfterDeserialize()
        {
            // reconstruct dictionaries
            collision = new Dictionary<IVector2, bool>();
            for (int i = 0; i < collisionKeys_.Count; i++)
            {
                // Relies on the key and value lists staying the same length and index-aligned; a
                // duplicate key would throw here.
                collision.Add(collisionKeys_[i], collisionValues_[i]);
            }

            // clear serialization data
            collisionKeys_.Clear();
            collisionValues_.Clear();
        }

        // returns the GameObject containing tile data for a vector, cerating it if it does not exist
        public GameObject GetTile(int x, int y)
        {
            // Tiles are found by child name "x_y", so renaming a tile object detaches it from its
            // grid cell.
            Transform t = transform.FindChild(x + "_" + y);
            if (t)
            {
                return t.gameObject;
            }

            GameObject o = new GameObject(x + "_" + y);
            Transform oTransform = o.GetComponent<Transform>();
            oTransform.parent = transform;
            oTransform.localPosition = new Vector3(x, y);
            return o;
        }

        // sets the sprite drawn for the current tile
        // will remove the current sprite and collision info if there is no other tile data
        public void SetSprite(int x, int y, Sprite sprite, int sortOrder, Material material)
        {
            // clear sprite if used without an existing GameObject
            if (sprite == null && transform.FindChild(x + "_" + y) == null)
            {
                return;
            }

            // assign sprite
            GameObject t = GetTile(x, y);
            SpriteRenderer rend = t.GetComponent<SpriteRenderer>();
            if (rend == null)
            {
                rend = t.AddComponent<SpriteRenderer>();
            }
            if (sprite != null)
            {
                rend.sprite = sprite;
                rend.sortingOrder = sortOrder;
                rend.material = material;
            }
            else
            {
                // Removing a sprite on a new tile still makes and then removes a renderer; the
                // tile survives only if it has a box collider.
                DestroyImmediate(rend);

                // remove tile if it has no other meaningful sprites or collision
                if (t.GetComponent<BoxCollider2D>() == null)
                {
                    DestroyImmediate(t);
                }
            }
        }

        // toggles collision for the current tile
        // will remove tile if it has neither collision or a sprite
        public void SetCollision(int x, int y, bool value)
        {
            // clear collision if used without an existing GameObject
            if (!value && transform.FindChild(x + "_" + y) == null)
            {
                return;
            }

            IVector2 pos = new IVector2(x, y);
            GameObject t = GetTile(x, y);
            if (value && !collision.ContainsKey(pos))
            {
                collision.Add(pos, true);
                // Any earlier box collider is dropped first so the tile ends up with exactly one.
                DestroyImmediate(t.GetComponent<BoxCollider2D>());
                BoxCollider2D boxCollider = t.AddComponent<BoxCollider2D>();
                boxCollider.hideFlags = HideFlags.HideInHierarchy;
                boxCollider.offset = new Vector2(0.5f, 0.5f);
                // Offset 0.5 centres the box on the tile whose origin is its lower-left corner;
                // 0.99 keeps neighbouring boxes from overlapping.
                boxCollider.size = new Vector2(0.99f, 0.99f);

                BuildCollision();
            }
            else if (!value && collision.ContainsKey(pos))
            {
                collision.Remove(pos);
                DestroyImmediate(t.GetComponent<BoxCollider2D>());

                // remove tile if it has no other meaningful sprites or collision
                if (t.GetComponent<SpriteRenderer>() == null)
                {
                    DestroyImmediate(t);
                }

                BuildCollision();
            }
        }

        /// <summary>
        /// Stores one bit per side of a tile (0 right, 1 up, 2 left, 3 down) so each outer edge is
        /// traced only once.
        /// </summary>
        private void SetVisited(Dictionary<IVector2, int> visited, IVector2 v, int side)
        {
            if (visited.ContainsKey(v))
            {
                visited[v] |= (1 << side);
            }
            else
            {
                visited[v] = (1 << side);
            }
        }

        private bool GetVisited(Dictionary<IVector2, int> visited, IVector2 v, int side)
        {
            if (visited.ContainsKey(v))
            {
                return (visited[v] & (1 << side)) != 0;
            }
            else
            {
                return false;
            }
        }

        // clears all stored collision data
        public void ClearCollision()
        {
            collision.Clear();

            BuildCollision();
        }

        // build the quick collider data from the set collision data
        public void BuildCollision()
        {
            // remove all collider components
            EdgeCollider2D[] colliders = linesCollider.GetComponents<EdgeCollider2D>();
            foreach (EdgeCollider2D collider in colliders)
            {
                DestroyImmediate(collider);
            }

            // return if we don't need a collider
            if (collision.Count == 0)
            {
                return;
            }

            // keep track of visited edges to avoid duplicates
            Dictionary<IVector2, int> visited = new Dictionary<IVector2, int>();

            // surrounding square info
            // keep track of various directions to move to trace around shape correctly
            IVector2[] outMove = new IVector2[]
            {
                new IVector2(  1,  0 ),
                new IVector2(  0,  1 ),
                new IVector2( -1,  0 ),
                new IVector2(  0, -1 )
            };
            // Diagonal that, if filled, means the outline bends outward around that corner.
            IVector2[] corners = new IVector2[]
            {
                new IVector2(  1,  1 ),
                new IVector2( -1,  1 ),
                new IVector2( -1, -1 ),
                new IVector2(  1, -1 )
            };
            // Next tile along the edge when the outline runs straight on.
            IVector2[] inMove = new IVector2[]
            {
                new IVector2(  0,  1 ),
                new IVector2( -1,  0 ),
                new IVector2(  0, -1 ),
                new IVector2(  1,  0 )
            };
            // Corner of the tile where the edge of that side begins, relative to the tile's
            // lower-left origin.
            IVector2[] directionOffset = new IVector2[]
            {
                new IVector2(  1,  0 ),
                new IVector2(  1,  1 ),
                new IVector2(  0,  1 ),
                new IVector2(  0,  0 )
            };
            List<Vector2[]> newPoints = new List<Vector2[]>();
            List<Vector2> currentPoints = new List<Vector2>();

            // iterate over every tile setting up points of lines to ultimately build a collider over,
            // bordering where there is a tile and no tile
            foreach (IVector2 key in collision.Keys)
            {
                // check if tile exists/wasn't removed
                if (!collision.ContainsKey(key))
                {
                    continue;
                }

                // check each outer face
                for (int side = 0; side < 4; side++)
                {
                    // skip an edge node with no outer tile
                    if (collision.ContainsKey(key + outMove[side]))
                    {
                        continue;
                    }

                    // start checking from here if we don't find nearby nodes
                    IVector2 curr = key;
                    bool findingLoop = true;

                    // trace around shape
                    while (findingLoop)
                    {
                        // break when we've looked at this edge before
                        if (GetVisited(visited, curr, side))
                        {
                            break;
                        }
                        else
                        {
                            SetVisited(visited, curr, side);
                        }

                        // check if we can use this edge node
                        currentPoints.Add(curr + directionOffset[side]);

                        // move to the node we're checking
                        if (collision.ContainsKey(curr + corners[side]))
                        {
                            curr = curr + corners[side];

                            // turn left
                            side = (side + 3) % 4;
                            continue;
                        }
                        if (collision.ContainsKey(curr + inMove[side]))
                        {
                            curr = curr + inMove[side];

                            continue;
                        }

                        // turn right
                        side = (side + 1) % 4;
                    }
                    if (currentPoints.Count != 0)
                    {
                        // Repeating the first point closes the loop for the edge collider.
                        currentPoints.Add(currentPoints[0]);
                        newPoints.Add(currentPoints.ToArray());
                        currentPoints = new List<Vector2>();
                    }
                }
            }

            // build ours -> this is slow
            for (int i = 0; i < newPoints.Count; i++)
            {
                EdgeCollider2D newCollider = linesCollider.AddComponent<EdgeCollider2D>();
                newCollider.points = newPoints[i];
            }
        }
    }
}
