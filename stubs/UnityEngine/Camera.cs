// Stand-in for Unity's Camera and Screen: orthographic and perspective projection between screen, viewport and world space; Camera.main is the first enabled camera tagged MainCamera.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                return Player.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }

        // camera space looks down -z (OpenGL convention); the transform's scale is ignored
        Matrix4x4 cameraToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                m.m02 = -m.m02; m.m12 = -m.m12; m.m22 = -m.m22;
                return m;
            }
        }

        // half extents of the view at the given distance (perspective) or in world units (orthographic)
        Vector2 HalfExtents(float distance)
        {
            if (orthographic) return new Vector2(orthographicSize * aspect, orthographicSize);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(t * aspect, t);
        }

        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtents(position.z);
            var cam = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, -position.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(cam);
        }

        /// x, y in 0..1 across the view; z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var cam = cameraToWorldMatrix.inverse.MultiplyPoint3x4(position);
            float distance = -cam.z;
            if (!orthographic && distance == 0f) return new Vector3(0.5f, 0.5f, 0f);
            var half = HalfExtents(orthographic ? 1f : distance);
            return new Vector3(cam.x / half.x * 0.5f + 0.5f, cam.y / half.y * 0.5f + 0.5f, distance);
        }

        /// z of the screen point is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
        public static bool fullScreen { get; set; } = true;
    }
}
