// Stand-in for the AR device behind the ARCore SDK (GoogleARCore): the planes, feature points, light and tracking
// status the device would report, fed by the host: the planes of the Android host stand-in (AndroidHost.Planes,
// mirrored at each frame) and whatever a test adds here. The host edits this "device truth" at any time; the SDK's
// view (Session/Frame) takes it over once per engine frame, so a plane added since the previous frame is New, one
// changed is Updated, and a removed one leaves All.
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
    public static class ARCoreDevice
    {
        public static SessionStatus TrackingStatus = SessionStatus.Tracking; // reported while the session is enabled
        public static bool LightEstimateValid = true;
        public static float LightPixelIntensity = 1f;

        private static readonly Dictionary<string, TrackedPlane> Planes = new Dictionary<string, TrackedPlane>();
        private static readonly List<TrackedPlane> Committed = new List<TrackedPlane>();
        private static readonly List<Vector3> PendingPoints = new List<Vector3>();
        private static bool _pointsChanged;
        private static int _frame = -1;
        private static readonly HashSet<string> HostPlaneIds = new HashSet<string>();

        internal static readonly List<TrackedPlane> NewPlanes = new List<TrackedPlane>();
        internal static readonly List<TrackedPlane> UpdatedPlanes = new List<TrackedPlane>();
        internal static readonly List<Vector3> Points = new List<Vector3>();
        internal static bool PointsUpdated;

        // boundary: world-space polygon on the plane; null gives the rectangle of the extents.
        public static void AddPlane(string id, Vector3 center, Quaternion rotation, float extentX, float extentZ,
            List<Vector3> boundary = null)
        {
            if (Planes.ContainsKey(id)) RemovePlane(id);
            var plane = new TrackedPlane(id);
            plane.Set(center, rotation, extentX, extentZ, boundary);
            Planes[id] = plane;
        }

        public static void UpdatePlane(string id, Vector3 center, Quaternion rotation, float extentX, float extentZ,
            List<Vector3> boundary = null)
        {
            if (Planes.TryGetValue(id, out TrackedPlane plane)) plane.Set(center, rotation, extentX, extentZ, boundary);
            else AddPlane(id, center, rotation, extentX, extentZ, boundary);
        }

        public static void RemovePlane(string id)
        {
            if (Planes.TryGetValue(id, out TrackedPlane plane)) plane.PendingRemoved = true;
            Planes.Remove(id);
        }

        public static void SetPoints(IEnumerable<Vector3> points)
        {
            PendingPoints.Clear();
            PendingPoints.AddRange(points);
            _pointsChanged = true;
        }

        public static void Clear()
        {
            foreach (string id in new List<string>(Planes.Keys)) RemovePlane(id);
            SetPoints(Array.Empty<Vector3>());
        }

        // A new native session has found nothing yet: it finds the device's planes anew.
        internal static void NewSession()
        {
            Committed.Clear();
            _frame = -1;
        }

        // Takes the device truth over into the SDK's view once per engine frame (lazily, at the first query).
        internal static void Sync()
        {
            if (_frame == Time.frameCount) return;
            _frame = Time.frameCount;
            MirrorHostPlanes();
            NewPlanes.Clear();
            UpdatedPlanes.Clear();
            bool tracking = Session.Status == SessionStatus.Tracking;
            Committed.RemoveAll(p => p.PendingRemoved);
            PointsUpdated = tracking; // each tracked camera frame brings a fresh point cloud (and light estimate)
            if (!tracking) return;
            bool planeFinding = LifecycleManager.Config?.EnablePlaneFinding ?? true;
            foreach (TrackedPlane plane in Planes.Values)
            {
                if (!Committed.Contains(plane))
                {
                    if (!planeFinding) continue;
                    Committed.Add(plane);
                    plane.Commit();
                    NewPlanes.Add(plane);
                }
                else if (plane.Commit()) UpdatedPlanes.Add(plane);
            }
            if (_pointsChanged)
            {
                Points.Clear();
                Points.AddRange(PendingPoints);
                _pointsChanged = false;
            }
        }

        private static void MirrorHostPlanes()
        {
            var ids = new HashSet<string>(AndroidHost.Planes.Select(p => p.Id));
            foreach (string gone in HostPlaneIds.Where(id => !ids.Contains(id)).ToList()) RemovePlane(gone);
            HostPlaneIds.Clear();
            foreach (AndroidHost.Plane p in AndroidHost.Planes)
            {
                UpdatePlane(p.Id, p.Center, p.Rotation, p.ExtentX, p.ExtentZ);
                HostPlaneIds.Add(p.Id);
            }
        }

        internal static List<TrackedPlane> All
        {
            get
            {
                Sync();
                return Committed;
            }
        }
    }
}
