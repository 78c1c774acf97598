// Stand-in for the Unity engine: the camera, the value-only rendering classes and the attributes; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Any camera found serves here; Unity's Camera.main returns the first enabled camera
        /// tagged MainCamera, or null.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x / Screen.width * 2 - 1) * orthographicSize * aspect, (position.y / Screen.height * 2 - 1) * orthographicSize, position.z);
        }
    }

    /// <summary>
    /// A blank placeholder of the rect's size.
    /// </summary>
    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Material : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Material material;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class CanvasRenderer : Component { }

    public class SerializeField : System.Attribute { }

    public class ExecuteInEditMode : System.Attribute { }

    public abstract class PropertyAttribute : System.Attribute { }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
