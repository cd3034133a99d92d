// Stand-in for UnityEngine.Camera (orthographic, no rotation), Screen, Renderer/SpriteRenderer and Collider2D.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static Camera cached;

        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth { get; set; } = 1334;
        public int pixelHeight { get; set; } = 750;

        // The first active camera on an object tagged "MainCamera" or named "Main Camera".
        public static Camera main
        {
            get
            {
                if (cached != null && cached.isActiveAndEnabled && IsMain(cached.gameObject)) return cached;
                cached = null;
                foreach (Camera cam in Host.Find<Camera>(false))
                    if (cam.enabled && IsMain(cam.gameObject))
                        return cached = cam;
                return null;
            }
        }

        static bool IsMain(GameObject go)
        {
            // The name test is extra in this stub; Unity's Camera.main looks only at the
            // MainCamera tag.
            return go.tag == "MainCamera" || go.name == "Main Camera";
        }

        float HalfWidth
        {
            get { return orthographicSize * pixelWidth / pixelHeight; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / pixelWidth * 2f - 1f) * HalfWidth,
                c.y + (position.y / pixelHeight * 2f - 1f) * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / (2f * HalfWidth) + 0.5f, (position.y - c.y) / (2f * orthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    // The main camera's pixel size.
    public static class Screen
    {
        public static int width
        {
            // Unity's Screen.width reads the window, not a camera.
            get { return Camera.main != null ? Camera.main.pixelWidth : 1334; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        // Active, enabled and its position inside the main camera's view.
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
                Vector3 v = cam.WorldToViewportPoint(transform.position);
                // Only the position counts here, not the bounds, and only the main camera; in
                // Unity it holds when any camera may see the renderer's bounds.
                return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
