// Stand-in for the AR device behind the ARCore SDK (GoogleARCore): the planes, feature points, light and tracking
// status the device would report, fed by the host (the Android host stand-in, or a test). The host edits the "device
// truth" at any time; the SDK's view (Session/Frame) takes it over once per engine frame, so a plane added since the
// previous frame is New, one changed is Updated, and a removed one leaves All.
using System;
using System.Collections.Generic;
using System.Globalization;
using GoogleARCoreInternal;
using Newtonsoft.Json.Linq;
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

        // The plane merges into another one: it stays in All, Stopped, with SubsumedBy set.
        public static void SubsumePlane(string id, string byId)
        {
            if (Planes.TryGetValue(id, out TrackedPlane plane) && Planes.TryGetValue(byId, out TrackedPlane by))
                plane.PendingSubsumedBy = by;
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

        // planes: [{"id", "center":[x,y,z], "rotation":[x,y,z,w] or "normal":[x,y,z], "extentX", "extentZ",
        // "boundary":[[x,y,z],...] (optional)}], or an object holding such a "planes" array.
        public static void LoadPlanes(string json)
        {
            JToken root = JToken.Parse(json);
            var planes = root is JObject o ? o["planes"] as JArray : root as JArray;
            if (planes == null) return;
            int index = 0;
            foreach (JToken p in planes)
            {
                string id = (string)p["id"] ?? $"plane{index}";
                index++;
                Quaternion rotation = Quaternion.identity;
                if (p["rotation"] is JArray r) rotation = new Quaternion(F(r, 0), F(r, 1), F(r, 2), F(r, 3)).normalized;
                else if (p["normal"] is JArray n) rotation = FromUp(new Vector3(F(n, 0), F(n, 1), F(n, 2)).normalized);
                List<Vector3> boundary = null;
                if (p["boundary"] is JArray b)
                {
                    boundary = new List<Vector3>();
                    foreach (JToken v in b) boundary.Add(V((JArray)v));
                }
                UpdatePlane(id, V(p["center"] as JArray), rotation, (float?)p["extentX"] ?? 1f, (float?)p["extentZ"] ?? 1f, boundary);
            }
        }

        private static float F(JArray a, int i) => a != null && a.Count > i ? Convert.ToSingle(a[i], CultureInfo.InvariantCulture) : 0f;
        private static Vector3 V(JArray a) => new Vector3(F(a, 0), F(a, 1), F(a, 2));

        private static Quaternion FromUp(Vector3 n) =>
            n.y < -0.9999f ? new Quaternion(1, 0, 0, 0) : new Quaternion(n.z, 0, -n.x, 1 + n.y).normalized;

        // Takes the device truth over into the SDK's view once per engine frame (lazily, at the first query).
        internal static void Sync()
        {
            if (_frame == Time.frameCount) return;
            _frame = Time.frameCount;
            NewPlanes.Clear();
            UpdatedPlanes.Clear();
            bool tracking = Session.Status == SessionStatus.Tracking;
            Committed.RemoveAll(p => p.PendingRemoved);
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
            PointsUpdated = _pointsChanged;
            if (_pointsChanged)
            {
                Points.Clear();
                Points.AddRange(PendingPoints);
                _pointsChanged = false;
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
