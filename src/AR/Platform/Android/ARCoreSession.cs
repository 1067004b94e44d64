/*
 * Adapts the ARCore API to AbstractARSession by polling. Events are raised only when UpdateData is
 * called; it compares the native session status and trackable planes with cached values to raise
 * tracking, plane and frame events. SetupSession creates the native session component and its
 * configuration once, and ChangeSettings copies the plane and light flags into that configuration.
 * SetupCamera attaches ARCore's background renderer and a tracked pose driver, so UpdateCamera has
 * nothing to do.
 */
using System.Collections.Generic;
using ValroBex.Core;
using GoogleARCore;
using GoogleARCoreInternal;
using UnityEngine;
using UnityEngine.SpatialTracking;
using ValroBex.Foundation;

namespace ValroBex.AR.Platform.Android
{
    public sealed class ARCoreSession : AbstractARSession
    {
        #region Members

        public override ARTrackingState TrackingState { get; protected set; }

        /// <summary>
        /// Computed from the current frame on every read. A valid estimate returns the pixel
        /// intensity with color temperature 1.0; otherwise it returns a default ARLightEstimate.
        /// The setter discards its value.
        /// </summary>
        public override ARLightEstimate ArLightEstimate
        {
            get
            {
                if (Frame.LightEstimate.State == LightEstimateState.Valid)
                {
                    return new ARLightEstimate
                    {
                        AmbientIntesity = Frame.LightEstimate.PixelIntensity,
                        AmbientColorTemperature = 1.0f
                    };
                }

                return new ARLightEstimate();
            }

            protected set { }
        }

        public override ARPointCloudData PointCloudData { get; protected set; } = new ARPointCloudData();

        // ReSharper disable once InconsistentNaming
        private GoogleARCore.ARCoreSession _session;

        // ReSharper disable once InconsistentNaming
        private ARCoreSessionConfig _nativeSessionConfig;

        /// <summary>
        /// Maps each native plane seen so far to the last ARPlane reported for it, so updates and
        /// removals reuse the identifier it was given when added.
        /// </summary>
        private readonly Dictionary<TrackedPlane, ARPlane> _cachedTrackedPlanes = new Dictionary<TrackedPlane, ARPlane>();

        /// <summary>
        /// Last status seen by UpdateData. Because it starts at the current status, no tracking
        /// event is raised until the status first changes.
        /// </summary>
        private SessionStatus _cachedNativeTrackingState = Session.Status;

        #endregion

        protected override void SetupSession(ARSettings arSettings)
        {
            // Native objects are created only when none exist yet. ChangeSettings relies on
            // _session and _nativeSessionConfig being set here.
            if (_session == null)
            {
                var sessionManager = new GameObject("Session Manager");
                _session = sessionManager.AddComponent<GoogleARCore.ARCoreSession>();

                _nativeSessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();

                ChangeSettings(arSettings);
            }
        }

        /// <summary>
        /// Pause, resume and stop go through ARCore's LifecycleManager singleton rather than the
        /// _session component.
        /// </summary>
        public override void PauseSession()
        {
            LifecycleManager.Instance.DisableSession();
        }

        public override void ResumeSession()
        {
            LifecycleManager.Instance.EnableSession();
        }

        public override void StopSession()
        {
            LifecycleManager.Instance.DestroySession();
        }

        public override void ChangeSettings(ARSettings arSettings)
        {
            base.ChangeSettings(arSettings);
            _nativeSessionConfig.EnablePlaneFinding = arSettings.EnablePlaneDetection;
            _nativeSessionConfig.EnableLightEstimation = arSettings.EnableLightEstimation;

            _session.SessionConfig = _nativeSessionConfig;
        }

        public override void SetupCamera(Camera camera)
        {
            base.SetupCamera(camera);
            // Each component is added only when missing, so calling SetupCamera again on the same
            // camera does not stack duplicates.
            if (!camera.GetComponent<ARCoreBackgroundRenderer>())
            {
                ARCoreBackgroundRenderer backgroundRenderer = camera.gameObject.AddComponent<ARCoreBackgroundRenderer>();
                // The renderer is disabled while its background material is assigned and enabled
                // afterwards, so it comes on with the material already in place.
                backgroundRenderer.enabled = false;
                backgroundRenderer.BackgroundMaterial = Resources.Load<Material>("Materials/ARBackground");
                backgroundRenderer.enabled = true;
            }

            if (!camera.GetComponent<TrackedPoseDriver>())
            {
                var trackedPoseDriver = camera.gameObject.AddComponent<TrackedPoseDriver>();
                // Poses the camera from the device's color camera, both position and rotation,
                // refreshed just before rendering.
                trackedPoseDriver.SetPoseSource(TrackedPoseDriver.DeviceType.GenericXRDevice, TrackedPoseDriver.TrackedPose.ColorCamera);
                trackedPoseDriver.trackingType = TrackedPoseDriver.TrackingType.RotationAndPosition;
                trackedPoseDriver.updateType = TrackedPoseDriver.UpdateType.BeforeRender;
                trackedPoseDriver.UseRelativeTransform = true;
            }
        }

        /// <summary>
        /// Empty because the TrackedPoseDriver added in SetupCamera moves the camera.
        /// </summary>
        public override void UpdateCamera() { }

        public override void UpdateData()
        {
            SessionStatus nativeTrackingState = Session.Status;
            if (nativeTrackingState != _cachedNativeTrackingState)
            {
                _cachedNativeTrackingState = Session.Status;
                ARTrackingState currentTrackingState = ARTrackingState.Unknown;
                // Tracking maps to Normal, NotTracking to Limited, LostTracking to NotInitialized,
                // and any other status to Error, so Unknown is never the result here.
                switch (nativeTrackingState)
                {
                    case SessionStatus.Tracking:
                        currentTrackingState = ARTrackingState.Normal;
                        break;
                    case SessionStatus.NotTracking:
                        currentTrackingState = ARTrackingState.Limited;
                        break;
                    case SessionStatus.LostTracking:
                        currentTrackingState = ARTrackingState.NotInitialized;
                        break;
                    default:
                        currentTrackingState = ARTrackingState.Error;
                        break;
                }

                TrackingState = currentTrackingState;
                TrackingChanged(currentTrackingState);
            }

            // While not tracking, planes and point cloud are left alone and no frame event fires,
            // so frame listeners such as ARLight receive nothing.
            if (nativeTrackingState != SessionStatus.Tracking)
            {
                return;
            }

            List<TrackedPlane> addedTrackedPlanes = new List<TrackedPlane>();
            // New planes get a fresh ARPlane and are cached and announced. They also appear in the
            // All query below, so they pass through the update check in the same call.
            Session.GetTrackables(addedTrackedPlanes, TrackableQueryFilter.New);
            foreach (var trackedPlane in addedTrackedPlanes)
            {
                ARPlane planeAdded = GetARPlane(trackedPlane);
                _cachedTrackedPlanes.Add(trackedPlane, planeAdded);
                PlaneAdded(planeAdded);
            }

            List<TrackedPlane> allNativePlanes = new List<TrackedPlane>();
            Session.GetTrackables(allNativePlanes, TrackableQueryFilter.All);

            // Removals are collected here and applied after both loops, because removing from
            // _cachedTrackedPlanes while enumerating it would throw.
            Dictionary<TrackedPlane, ARPlane> tempRemovedPlanes = new Dictionary<TrackedPlane, ARPlane>();
            foreach (var trackedPlane in _cachedTrackedPlanes)
            {
                if (!allNativePlanes.Contains(trackedPlane.Key))
                {
                    tempRemovedPlanes.Add(trackedPlane.Key, trackedPlane.Value);
                }
            }

            foreach (TrackedPlane nativePlane in allNativePlanes)
            {
                if (_cachedTrackedPlanes.TryGetValue(nativePlane, out ARPlane cachedPlane))
                {
                    // A plane with SubsumedBy set is queued for removal instead of updated, with
                    // refreshed data carrying its cached identifier. Its key cannot clash with the
                    // missing-plane entries, since those are absent from allNativePlanes.
                    if (nativePlane.SubsumedBy == null)
                    {
                        ARPlane planeUpdated = GetARPlane(nativePlane);
                        // GetARPlane assigns a new GUID, so the cached identifier is copied back
                        // before the comparison and listeners keep the identifier given at add
                        // time.
                        planeUpdated.Identifier = cachedPlane.Identifier;

                        if (planeUpdated == cachedPlane)
                        {
                            continue;
                        }

                        _cachedTrackedPlanes[nativePlane] = planeUpdated;
                        PlaneUpdated(planeUpdated);
                    }
                    else
                    {
                        ARPlane vCachedSubsumedPlane = GetARPlane(nativePlane);
                        vCachedSubsumedPlane.Identifier = cachedPlane.Identifier;
                        tempRemovedPlanes.Add(nativePlane, vCachedSubsumedPlane);
                    }
                }
            }

            // Each removed plane is reported before it leaves the cache.
            foreach (var planeRemove in tempRemovedPlanes)
            {
                PlaneRemoved(planeRemove.Value);

                _cachedTrackedPlanes.Remove(planeRemove.Key);
            }

            // Point-cloud work and the frame event happen only on frames where ARCore refreshed
            // its point cloud. With EnablePointCloud off, the data is still cleared and stays
            // empty.
            if (Frame.PointCloud.IsUpdatedThisFrame)
            {
                PointCloudData.Clear();
                if (ARSettings.EnablePointCloud)
                {
                    for (int i = 0; i < Frame.PointCloud.PointCount; i++)
                    {
                        PointCloudData.Add(Frame.PointCloud.GetPoint(i));
                    }
                }

                FrameUpdated();
            }
        }

        public override bool RaycastScreenToWorld(Vector2 screenPosition, out ARHit hit, ARRaycastFilterType allowedResultType)
        {
            hit = new ARHit();
            // FeaturePoint adds both feature-point flags, PlaneWithInfinity adds
            // PlaneWithinInfinity, and PlaneWithExtents adds both the bounds and polygon flags.
            // Other flags add nothing, and if none match the filter stays None.
            TrackableHitFlags raycastFilter = TrackableHitFlags.None;
            if ((allowedResultType & ARRaycastFilterType.FeaturePoint) == ARRaycastFilterType.FeaturePoint)
            {
                raycastFilter |= TrackableHitFlags.FeaturePoint;
                raycastFilter |= TrackableHitFlags.FeaturePointWithSurfaceNormal;
            }

            if ((allowedResultType & ARRaycastFilterType.PlaneWithInfinity) == ARRaycastFilterType.PlaneWithInfinity)
            {
                raycastFilter |= TrackableHitFlags.PlaneWithinInfinity;
            }

            if ((allowedResultType & ARRaycastFilterType.PlaneWithExtents) == ARRaycastFilterType.PlaneWithExtents)
            {
                raycastFilter |= TrackableHitFlags.PlaneWithinBounds;
                raycastFilter |= TrackableHitFlags.PlaneWithinPolygon;
            }

            // Only the first ARCore hit is used. PointLocal is not set and stays zero.
            if (Frame.Raycast(screenPosition.x, screenPosition.y, raycastFilter, out TrackableHit apiHitResult))
            {
                hit.PointWorld = apiHitResult.Pose.position;
                hit.Distance = apiHitResult.Distance;
                return true;
            }

            return false;
        }

        public override void AddAnchor(GameObject gameObject)
        {
            // Only logs; no ARCore anchor is created.
            DebugHelper.Log($"ARCore added user anchor for {gameObject}");
        }

        /// <summary>
        /// Builds a snapshot of a native plane: the boundary polygon as vertices (no texture
        /// coordinates or triangles), the center pose, and extents with Y fixed at 1. Each call
        /// creates a new GUID, which UpdateData overwrites for planes it already knows.
        /// </summary>
        private ARPlane GetARPlane(TrackedPlane trackedPlane)
        {
            List<Vector3> boundaryVertices = new Array<Vector3>();
            trackedPlane.GetBoundaryPolygon(boundaryVertices);

            PlaneGeometry planeGeometry =
                new PlaneGeometry
                {
                    Vertices = boundaryVertices
                };

            return new ARPlane
            {
                Identifier = System.Guid.NewGuid().ToString(),
                Center = trackedPlane.CenterPose.position,
                Rotation = trackedPlane.CenterPose.rotation,
                Extents = new Vector3(trackedPlane.ExtentX, 1, trackedPlane.ExtentZ),
                PlaneGeometry = planeGeometry
            };
        }
    }
}
