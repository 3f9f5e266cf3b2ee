// Stand-in of the Unity engine (see README.md): cameras, rays and bodies. Nothing is simulated or drawn:
// a raycast hits the object under the pointer (Runtime.input.pointed), cameras map world and screen
// with a plain perspective or orthographic projection, bodies hold the values set.
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>Half the view's width and height at depth z.</summary>
        Vector2 Half(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Mathf.Abs(h) < 1e-6f) h = 1e-6f;
            return new Vector2(h * Screen.width / Screen.height, h);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = Half(v.z);
            return new Vector3((v.x / h.x + 1) * 0.5f * Screen.width, (v.y / h.y + 1) * 0.5f * Screen.height, v.z);
        }
        /// <summary>The screen point at depth z (its third coordinate) in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 h = Half(position.z);
            var v = new Vector3((position.x / Screen.width * 2 - 1) * h.x, (position.y / Screen.height * 2 - 1) * h.y, position.z);
            return transform.position + transform.rotation * v;
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        /// <summary>Draws nothing: the target texture stays blank.</summary>
        public void Render() { }
    }

    public struct Ray
    {
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.GetComponentInParent<Rigidbody>() : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        /// <summary>Hits the pointed object when it is active, has an enabled collider and its layer is in the mask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            GameObject p = Runtime.input.pointed;
            // Unlike Unity, which tests colliders along the ray, this stub ignores the ray's path
            // and hits the pointed object wherever it lies; maxDistance is ignored too.
            if (!p || !p.activeInHierarchy || (layerMask & (1 << p.layer)) == 0) return false;
            Collider c = p.GetComponents<Collider>().FirstOrDefault(x => x.enabled);
            if (c == null) return false;
            Vector3 d = direction.normalized;
            // The hit point is the object's position projected onto the ray, and the normal faces
            // back along the ray, not the collider's surface point and normal that Unity reports.
            float t = Mathf.Max(0, Vector3.Dot(p.transform.position - origin, d));
            hitInfo = new RaycastHit { collider = c, point = origin + d * t, normal = -d, distance = t };
            return true;
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // Mass and position are ignored: unlike Unity, Impulse is not divided by mass, Force
            // acts like Acceleration, and no torque arises.
            velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    /// <summary>Draws nothing.</summary>
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    /// <summary>Draws nothing (editor only).</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
