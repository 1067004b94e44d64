// Stand-in for the Unity engine's Camera, Physics and colliders (UnityEngine): a plain pinhole camera (vertical field
// of view, aspect from Screen) and ray casts against the oriented BoxColliders of active objects, nearest first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> Enabled = new List<Camera>();
        private Matrix4x4? _projection;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        private void OnEnable() { if (!Enabled.Contains(this)) Enabled.Add(this); }
        private void OnDisable() => Enabled.Remove(this);

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Enabled.RemoveAll(c => c == null);
                return Enabled.FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")) ?? Enabled.FirstOrDefault(c => c.isActiveAndEnabled);
            }
        }

        public float aspect => Screen.height == 0 ? 1f : Screen.width / (float)Screen.height;
        private float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection != null) return _projection.Value;
                float f = 1 / TanHalf, n = nearClipPlane, fa = farClipPlane;
                var m = new Matrix4x4();
                m[0, 0] = f / aspect; m[1, 1] = f; m[2, 2] = -(fa + n) / (fa - n); m[2, 3] = -2 * fa * n / (fa - n); m[3, 2] = -1;
                return m;
            }
            set => _projection = value;
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float d = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z, t = TanHalf;
            return new Vector3(0.5f + l.x / (2 * t * aspect * d), 0.5f + l.y / (2 * t * d), l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);

        // z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float t = TanHalf;
            var local = new Vector3((v.x - 0.5f) * 2 * t * aspect * v.z, (v.y - 0.5f) * 2 * t * v.z, v.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Slab test in the box's local space; rays starting inside the box do not hit it (as in Unity).
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin) - center, d = toLocal.MultiplyVector(ray.direction);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float h = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
                if (Math.Abs(di) < 1e-9f) { if (oi < -h || oi > h) return false; continue; }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0 || tmin > maxDistance) return false;
            hit = new RaycastHit { distance = tmin, collider = this };
            return true;
        }
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject g in Lifecycle.SceneObjects())
                if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                    foreach (Collider c in g.GetComponents<Collider>())
                        if (c.enabled && c.Intersect(ray, maxDistance, out RaycastHit h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
