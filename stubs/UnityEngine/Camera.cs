// Stand-in for Unity's UnityEngine.Camera (orthographic, unrotated, filling the 720x1280 screen), Ray and
// RectTransformUtility: screen and world points through the camera's position and orthographicSize.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in Engine.cameras)
                    if (cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = m_OrthographicSize, w = h * aspect;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * w, c.y + (position.y / Screen.height * 2 - 1) * h, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = m_OrthographicSize, w = h * aspect;
            return new Vector3(((position.x - c.x) / w + 1) / 2 * Screen.width, ((position.y - c.y) / h + 1) / 2 * Screen.height, position.z - c.z);
        }

        /// <summary>From the near plane (0.3 in front of the camera) straight ahead along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f)), new Vector3(0, 0, 1));
        }
    }

    public struct Ray
    {
        internal Vector3 origin, direction;
        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point through the camera (screen space when cam is null) into the rect's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
