// Stand-in for the ARCore SDK for Unity (GoogleARCore, GoogleARCoreInternal): the session component and its config,
// session status, trackables (planes) with New/Updated/All queries, and the per-frame data (raycast against the
// device's planes and feature points, light estimate, point cloud), all read from ARCoreDevice.
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus { None, Initializing, Tracking, LostTracking, NotTracking, FatalError, ErrorPermissionNotGranted }

    public enum TrackableQueryFilter { All, New, Updated }

    public enum LightEstimateState { NotValid, Valid }

    [Flags]
    public enum TrackableHitFlags
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        FeaturePoint = 8,
        FeaturePointWithSurfaceNormal = 16
    }

    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public class ARCoreSessionConfig : ScriptableObject
    {
        public bool EnablePlaneFinding = true;
        public bool EnableLightEstimation = true;
    }

    public class ARCoreSession : MonoBehaviour
    {
        public ARCoreSessionConfig SessionConfig;

        private void Awake() => LifecycleManager.Instance.CreateSession(this);
        private void OnEnable() => LifecycleManager.Instance.EnableSession();
        private void OnDisable() => LifecycleManager.Instance.DisableSession();
        private void OnDestroy() => LifecycleManager.Instance.DestroySession();
    }

    // Draws the camera image behind the scene on a device; nothing to draw in the stand-in.
    public class ARCoreBackgroundRenderer : MonoBehaviour
    {
        public Material BackgroundMaterial;
    }

    public abstract class Trackable { }

    public class TrackedPlane : Trackable
    {
        internal readonly string Id;
        private Vector3 _center, _pendingCenter;
        private Quaternion _rotation, _pendingRotation;
        private float _extentX, _extentZ, _pendingExtentX, _pendingExtentZ;
        private List<Vector3> _boundary = new List<Vector3>(), _pendingBoundary;
        internal bool PendingRemoved;

        internal TrackedPlane(string id) { Id = id; }

        public Pose CenterPose => new Pose(_center, _rotation);
        public float ExtentX => _extentX;
        public float ExtentZ => _extentZ;
        public TrackedPlane SubsumedBy => null;

        public void GetBoundaryPolygon(List<Vector3> boundaryPolygonPoints)
        {
            boundaryPolygonPoints.Clear();
            boundaryPolygonPoints.AddRange(_boundary);
        }

        internal Vector3 Normal => _rotation * Vector3.up;

        internal void Set(Vector3 center, Quaternion rotation, float extentX, float extentZ, List<Vector3> boundary)
        {
            _pendingCenter = center;
            _pendingRotation = rotation;
            _pendingExtentX = extentX;
            _pendingExtentZ = extentZ;
            if (boundary == null)
            {
                Vector3 right = rotation * Vector3.right * (extentX / 2f), forward = rotation * Vector3.forward * (extentZ / 2f);
                boundary = new List<Vector3> { center - right - forward, center + right - forward, center + right + forward, center - right + forward };
            }
            _pendingBoundary = new List<Vector3>(boundary);
        }

        // Takes the pending device state over; true when something changed.
        internal bool Commit()
        {
            bool changed = !_center.Equals(_pendingCenter) || !_rotation.Equals(_pendingRotation) || _extentX != _pendingExtentX ||
                           _extentZ != _pendingExtentZ || !_boundary.SequenceEqual(_pendingBoundary);
            _center = _pendingCenter;
            _rotation = _pendingRotation;
            _extentX = _pendingExtentX;
            _extentZ = _pendingExtentZ;
            _boundary = new List<Vector3>(_pendingBoundary);
            return changed;
        }

        // Where the ray meets the plane (flags: infinite plane, within the extents, within the boundary polygon).
        internal bool Intersect(Ray ray, TrackableHitFlags filter, out float distance)
        {
            distance = 0f;
            Vector3 n = Normal;
            float denominator = Vector3.Dot(n, ray.direction);
            if (Math.Abs(denominator) < 1e-6f) return false;
            distance = Vector3.Dot(_center - ray.origin, n) / denominator;
            if (distance <= 0f) return false;
            if ((filter & TrackableHitFlags.PlaneWithinInfinity) != 0) return true;
            Vector3 local = Quaternion.Inverse(_rotation) * (ray.origin + ray.direction * distance - _center);
            if ((filter & TrackableHitFlags.PlaneWithinBounds) != 0 && Math.Abs(local.x) <= _extentX / 2f && Math.Abs(local.z) <= _extentZ / 2f)
                return true;
            return (filter & TrackableHitFlags.PlaneWithinPolygon) != 0 && InsidePolygon(local.x, local.z);
        }

        private bool InsidePolygon(float x, float z)
        {
            Quaternion inverse = Quaternion.Inverse(_rotation);
            bool inside = false;
            for (int i = 0, j = _boundary.Count - 1; i < _boundary.Count; j = i++)
            {
                Vector3 a = inverse * (_boundary[i] - _center), b = inverse * (_boundary[j] - _center);
                if ((a.z > z) != (b.z > z) && x < (b.x - a.x) * (z - a.z) / (b.z - a.z) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public static class Session
    {
        public static SessionStatus Status => LifecycleManager.Instance.SessionStatus;

        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : Trackable
        {
            trackables.Clear();
            List<TrackedPlane> all = ARCoreDevice.All;
            IEnumerable<TrackedPlane> source = filter == TrackableQueryFilter.New ? ARCoreDevice.NewPlanes
                : filter == TrackableQueryFilter.Updated ? ARCoreDevice.UpdatedPlanes : all;
            foreach (TrackedPlane plane in source)
                if (plane is T t) trackables.Add(t);
        }
    }

    public struct LightEstimate
    {
        public LightEstimateState State { get; internal set; }
        public float PixelIntensity { get; internal set; }
    }

    public struct TrackableHit
    {
        public Pose Pose { get; internal set; }
        public float Distance { get; internal set; }
        public TrackableHitFlags Flags { get; internal set; }
        public Trackable Trackable { get; internal set; }
    }

    public static class Frame
    {
        public static LightEstimate LightEstimate
        {
            get
            {
                ARCoreDevice.Sync();
                bool valid = Session.Status == SessionStatus.Tracking && ARCoreDevice.LightEstimateValid &&
                             (LifecycleManager.Config?.EnableLightEstimation ?? true);
                return new LightEstimate
                {
                    State = valid ? LightEstimateState.Valid : LightEstimateState.NotValid,
                    PixelIntensity = valid ? ARCoreDevice.LightPixelIntensity : 0f
                };
            }
        }

        // The nearest hit of the screen point's camera ray with the device's planes or feature points.
        public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hitResult)
        {
            hitResult = new TrackableHit();
            Camera camera = Camera.main;
            List<TrackedPlane> planes = ARCoreDevice.All;
            if (camera == null || Session.Status != SessionStatus.Tracking) return false;
            Ray ray = camera.ScreenPointToRay(new Vector3(x, y, 0f));
            float best = float.MaxValue;
            if ((filter & (TrackableHitFlags.PlaneWithinInfinity | TrackableHitFlags.PlaneWithinBounds | TrackableHitFlags.PlaneWithinPolygon)) != 0)
            {
                foreach (TrackedPlane plane in planes)
                {
                    if (plane.SubsumedBy != null || !plane.Intersect(ray, filter, out float distance) || distance >= best) continue;
                    best = distance;
                    Vector3 point = ray.origin + ray.direction * distance;
                    hitResult = new TrackableHit
                    {
                        Pose = new Pose(point, plane.CenterPose.rotation),
                        Distance = Vector3.Distance(camera.transform.position, point), Flags = filter & ~(TrackableHitFlags.FeaturePoint | TrackableHitFlags.FeaturePointWithSurfaceNormal),
                        Trackable = plane
                    };
                }
            }
            if ((filter & (TrackableHitFlags.FeaturePoint | TrackableHitFlags.FeaturePointWithSurfaceNormal)) != 0)
            {
                foreach (Vector3 point in ARCoreDevice.Points)
                {
                    float along = Vector3.Dot(point - ray.origin, ray.direction);
                    Vector3 nearest = ray.origin + ray.direction * along;
                    if (along <= 0f || along >= best || (point - nearest).magnitude > 0.02f + 0.01f * along) continue;
                    best = along;
                    hitResult = new TrackableHit
                    {
                        Pose = new Pose(point, Quaternion.identity), Distance = Vector3.Distance(camera.transform.position, point), Flags = TrackableHitFlags.FeaturePoint
                    };
                }
            }
            return best < float.MaxValue;
        }

        public static class PointCloud
        {
            public static bool IsUpdatedThisFrame
            {
                get
                {
                    ARCoreDevice.Sync();
                    return ARCoreDevice.PointsUpdated;
                }
            }

            public static int PointCount
            {
                get
                {
                    ARCoreDevice.Sync();
                    return ARCoreDevice.Points.Count;
                }
            }

            public static Vector3 GetPoint(int index) => ARCoreDevice.Points[index];
        }
    }
}

namespace GoogleARCoreInternal
{
    using GoogleARCore;

    // The SDK's owner of the native session: created, enabled, disabled and destroyed with the ARCoreSession component.
    public class LifecycleManager
    {
        public static LifecycleManager Instance { get; } = new LifecycleManager();

        private ARCoreSession _session;
        private bool _enabled;

        internal static ARCoreSessionConfig Config => Instance._session != null ? Instance._session.SessionConfig : null;

        internal SessionStatus SessionStatus =>
            _session == null ? SessionStatus.None : _enabled ? ARCoreDevice.TrackingStatus : SessionStatus.NotTracking;

        internal void CreateSession(ARCoreSession session)
        {
            _session = session;
            _enabled = false;
            ARCoreDevice.NewSession();
        }

        public void EnableSession()
        {
            if (_session != null) _enabled = true;
        }

        public void DisableSession() => _enabled = false;

        public void DestroySession()
        {
            _session = null;
            _enabled = false;
        }
    }
}
