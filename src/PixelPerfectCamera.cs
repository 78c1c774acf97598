/*
 * Snaps an orthographic camera to a pixel grid for rendering only: the true position is saved
 * before each render and restored afterwards.
 */
using UnityEngine;

namespace Transfer {
    public class PixelPerfectCamera : MonoBehaviour {
        public float pixelsPerUnit;
        public float scale;

        private Camera camera_;
        private Vector3 cachePosition_;

        public void Start() {
            camera_ = GetComponent<Camera>();
        }

        public void Update() {
            // Half the screen height in world units; 720 pixels at 16 per unit and scale 2 gives
            // 11.25.
            camera_.orthographicSize = Screen.height / 2f / pixelsPerUnit / scale;
        }

        public void OnPreRender() {
            cachePosition_ = transform.position;

            Vector3 viewSize = new Vector3(camera_.orthographicSize * camera_.aspect, camera_.orthographicSize, 0f);
            Vector3 viewPosition = transform.position - viewSize;
            // Snaps the view's lower-left corner to a 1/pixelsPerUnit grid; at 16, x 3.03 becomes
            // 48 / 16 = 3.0.
            viewPosition.x = Mathf.Round(viewPosition.x * pixelsPerUnit) / pixelsPerUnit;
            viewPosition.y = Mathf.Round(viewPosition.y * pixelsPerUnit) / pixelsPerUnit;
            transform.position = viewPosition + viewSize;
        }

        public void OnPostRender() {
            transform.position = cachePosition_;
        }
    }

}
