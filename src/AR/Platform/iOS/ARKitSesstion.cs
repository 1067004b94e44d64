/*
 * Adapts Unity's ARKit plugin to AbstractARSession through native callbacks rather than polling,
 * so UpdateData is empty. SetupSession runs the native session and subscribes handlers for
 * anchors, frames and tracking; those handlers convert the plugin data and raise the base events.
 * UpdateCamera has to be called to copy the native camera pose and projection onto the camera
 * given to SetupCamera. Pausing stops the native session and pixel capture, resuming reruns it
 * with the current settings, and stopping only removes the handlers.
 */
using System;
using System.Linq;
using ValroBex.Core;
using UnityEngine;
using UnityEngine.XR.iOS;

namespace ValroBex.AR.Platform.iOS
{
    public sealed class ARKitSesstion : AbstractARSession
    {
        #region Members

        public override ARTrackingState TrackingState { get; protected set; }

        /// <summary>
        /// Written by HandleUpdateFrame on each native frame; before the first frame it holds the
        /// default value.
        /// </summary>
        public override ARLightEstimate ArLightEstimate { get; protected set; }

        public override ARPointCloudData PointCloudData { get; protected set; } = new ARPointCloudData();

        #endregion

        private bool _isTextureInitialized;

        private Matrix4x4 _displayTransform;

        /// <summary>
        /// Fetched from the plugin on each access instead of being stored.
        /// </summary>
        private UnityARSessionNativeInterface _nativeInterface => UnityARSessionNativeInterface.GetARSessionNativeInterface();

        private Material _cachedClearMaterial;

        protected override void SetupSession(ARSettings arSettings)
        {
            // Enable ARKit to set the Frame rate to 60 hz.
            Application.targetFrameRate = 60;

            // ChangeSettings both records the settings and starts the native session through
            // RunWithConfig.
            ChangeSettings(arSettings);

            // Handle ARKit events
            UnityARSessionNativeInterface.ARAnchorAddedEvent += HandleAddAnchor;
            UnityARSessionNativeInterface.ARAnchorUpdatedEvent += HandleUpdateAnchor;
            UnityARSessionNativeInterface.ARAnchorRemovedEvent += HandleRemoveAnchor;
            // These are static plugin events, so the subscriptions outlive this object until
            // StopSession removes them.
            UnityARSessionNativeInterface.ARFrameUpdatedEvent += HandleUpdateFrame;
            UnityARSessionNativeInterface.ARSessionTrackingChangedEvent += HandleTrackingChanged;
        }

        public override void PauseSession()
        {
            _nativeInterface.Pause();
            // Also turns off pixel capture and marks the texture uninitialized.
            _nativeInterface.SetCapturePixelData(false, IntPtr.Zero, IntPtr.Zero);
            _isTextureInitialized = false;
        }

        public override void ResumeSession()
        {
            // Resuming reruns the native session through ChangeSettings with the current settings.
            ChangeSettings(ARSettings);
        }

        public override void StopSession()
        {
            // Only detaches the handlers; the native session itself is not paused or torn down
            // here.
            UnityARSessionNativeInterface.ARAnchorAddedEvent -= HandleAddAnchor;
            UnityARSessionNativeInterface.ARAnchorUpdatedEvent -= HandleUpdateAnchor;
            UnityARSessionNativeInterface.ARAnchorRemovedEvent -= HandleRemoveAnchor;
            UnityARSessionNativeInterface.ARFrameUpdatedEvent -= HandleUpdateFrame;
            UnityARSessionNativeInterface.ARSessionTrackingChangedEvent -= HandleTrackingChanged;
        }

        public override void ChangeSettings(ARSettings arSettings)
        {
            base.ChangeSettings(arSettings);
            // Gravity-aligned world tracking. Plane detection is horizontal when enabled and none
            // otherwise, the point-cloud and light flags are passed through, and autofocus is
            // turned off.
            ARKitWorldTrackingSessionConfiguration unityConfig =
                new ARKitWorldTrackingSessionConfiguration(UnityARAlignment.UnityARAlignmentGravity,
                                                           arSettings.EnablePlaneDetection
                                                               ? UnityARPlaneDetection.Horizontal
                                                               : UnityARPlaneDetection.None,
                                                           arSettings.EnablePointCloud,
                                                           arSettings.EnableLightEstimation,
                                                           true)
                {
                    enableAutoFocus = false
                };
            // Every settings change reruns the native session with the new configuration.
            _nativeInterface.RunWithConfig(unityConfig);
        }

        public override void SetupCamera(Camera camera)
        {
            base.SetupCamera(camera);
            // An existing UnityARVideo is replaced: its clear material is kept and the component
            // destroyed. With none present, the material is loaded from Resources instead. A fresh
            // UnityARVideo then gets that material.
            UnityARVideo arVideo = camera.GetComponent<UnityARVideo>();
            if (!arVideo)
            {
                _cachedClearMaterial = Resources.Load<Material>("Materials/YUVMaterial");
            }
            else
            {
                _cachedClearMaterial = arVideo.m_ClearMaterial;
                UnityEngine.Object.Destroy(arVideo);
            }

            arVideo = camera.gameObject.AddComponent<UnityARVideo>();
            arVideo.m_ClearMaterial = _cachedClearMaterial;

            if (!camera.GetComponent<UnityARCameraNearFar>())
            {
                camera.gameObject.AddComponent<UnityARCameraNearFar>();
            }

            camera.clearFlags = CameraClearFlags.Depth;
        }

        public override void UpdateCamera()
        {
            // Needs SetupCamera to have set _camera. The pose is written as local position and
            // rotation, so it is relative to the camera's parent.
            Matrix4x4 matrix = _nativeInterface.GetCameraPose();

            _camera.transform.localPosition = UnityARMatrixOps.GetPosition(matrix);
            _camera.transform.localRotation = UnityARMatrixOps.GetRotation(matrix);

            _camera.projectionMatrix = _nativeInterface.GetCameraProjection();
        }

        public override void UpdateData() { }

        public override bool RaycastScreenToWorld(Vector2 screenPosition, out ARHit hit, ARRaycastFilterType allowedResultType)
        {
            hit = new ARHit();
            // Converted to viewport coordinates, which run from 0 to 1 across the screen: a tap at
            // (540, 960) on a 1080×1920 screen becomes (0.5, 0.5).
            Vector2 viewportPos = _camera.ScreenToViewportPoint(screenPosition);
            ARPoint point = new ARPoint
            {
                x = viewportPos.x,
                y = viewportPos.y
            };

            // FeaturePoint adds feature points, PlaneWithInfinity adds existing planes plus
            // estimated horizontal planes, PlaneWithExtents adds existing planes within their
            // extent, and VerticalPlane adds estimated vertical planes. With no flag set, the
            // filter stays 0.
            ARHitTestResultType raycastFilter = (ARHitTestResultType)0;
            if ((allowedResultType & ARRaycastFilterType.FeaturePoint) == ARRaycastFilterType.FeaturePoint)
            {
                raycastFilter |= ARHitTestResultType.ARHitTestResultTypeFeaturePoint;
            }

            if ((allowedResultType & ARRaycastFilterType.PlaneWithInfinity) == ARRaycastFilterType.PlaneWithInfinity)
            {
                raycastFilter |= ARHitTestResultType.ARHitTestResultTypeExistingPlane;
                raycastFilter |= ARHitTestResultType.ARHitTestResultTypeEstimatedHorizontalPlane;
            }

            if ((allowedResultType & ARRaycastFilterType.PlaneWithExtents) == ARRaycastFilterType.PlaneWithExtents)
            {
                raycastFilter |= ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent;
            }

            if ((allowedResultType & ARRaycastFilterType.VerticalPlane) == ARRaycastFilterType.VerticalPlane)
            {
                raycastFilter |= ARHitTestResultType.ARHitTestResultTypeEstimatedVerticalPlane;
            }

            System.Collections.Generic.List<ARHitTestResult> hitResults = _nativeInterface.HitTest(point, raycastFilter);
            if (hitResults.Count > 0)
            {
                // The first valid result in the returned order wins. An empty list, or one with no
                // valid result, leaves hit at its default and returns false.
                foreach (ARHitTestResult result in hitResults)
                {
                    if (result.isValid)
                    {
                        hit.PointWorld = UnityARMatrixOps.GetPosition(result.worldTransform);
                        hit.PointLocal = UnityARMatrixOps.GetPosition(result.localTransform);
                        hit.Distance = result.distance;
                        return true;
                    }
                }
            }

            return false;
        }

        public override void AddAnchor(GameObject gameObject)
        {
            _nativeInterface.AddUserAnchorFromGameObject(gameObject);
        }

        /// <summary>
        /// Converts a plane anchor into an ARPlane. The center is the anchor transform's position
        /// plus its center offset with z negated, and the rotation comes from the transform. The
        /// identifier is the anchor's own, so the add, update and remove events for one anchor
        /// share it.
        /// </summary>
        private ARPlane GetARPlane(ARPlaneAnchor arPlaneAnchor)
        {
            Vector3 positionFromAnchor = UnityARMatrixOps.GetPosition(arPlaneAnchor.transform) +
                                         new Vector3(arPlaneAnchor.center.x, arPlaneAnchor.center.y, -arPlaneAnchor.center.z);
            Quaternion rotationFromAnchor = UnityARMatrixOps.GetRotation(arPlaneAnchor.transform);
            Vector3 extentFromAnchor = new Vector3(arPlaneAnchor.extent.x,
                                                         arPlaneAnchor.extent.y,
                                                         arPlaneAnchor.extent.z);
            PlaneGeometry planeGeometry;
            // With ARKit 1.5 the native boundary geometry is copied into lists; otherwise a flat
            // quad matching the extents is built.
            if (UnityARSessionNativeInterface.IsARKit_1_5_Supported())
            {
                planeGeometry = new PlaneGeometry
                {
                    TextureCoordinates = arPlaneAnchor.planeGeometry.textureCoordinates.ToList(),
                    TriangleIndices = arPlaneAnchor.planeGeometry.triangleIndices.ToList(),
                    Vertices = arPlaneAnchor.planeGeometry.vertices.ToList()
                };
            }
            else
            {
                // Generate the planes geometry manually.
                float halfX = extentFromAnchor.x / 2.0f;
                float halfZ = extentFromAnchor.z / 2.0f;

                // Example: extent x 2 and z 1 with identity rotation gives halfX 1 and halfZ 0.5,
                // so the corners are (-1,0,-0.5), (-1,0,0.5), (1,0,0.5) and (1,0,-0.5), placed
                // around the origin rather than around Center.
                Vector3 vRight = rotationFromAnchor * Vector3.right * halfX;
                Vector3 vForward = rotationFromAnchor * Vector3.forward * halfZ;
                
                var vertices = new System.Collections.Generic.List<Vector3>
                {
                    -vForward - vRight,
                    vForward - vRight,
                    vForward + vRight,
                    -vForward + vRight
                };

                // Two triangles, 0-1-3 and 1-2-3, cover the quad, split along the diagonal from
                // vertex 1 to vertex 3.
                var triangleIndices = new System.Collections.Generic.List<int>
                {
                    0,
                    1,
                    3,
                    1,
                    2,
                    3
                };
                
                // Each corner gets the matching corner of the unit texture square, in the same
                // order as the vertices.
                var textureCoordinates = new System.Collections.Generic.List<Vector2>
                {
                    new Vector2(0, 0),
                    new Vector2(1, 0),
                    new Vector2(1, 1),
                    new Vector2(0, 1)
                };

                planeGeometry = new PlaneGeometry
                {
                    Vertices = vertices,
                    TriangleIndices = triangleIndices,
                    TextureCoordinates = textureCoordinates
                };
            }

            return new ARPlane
            {
                Identifier = arPlaneAnchor.identifier,
                Center = positionFromAnchor,
                Rotation = rotationFromAnchor,
                Extents = extentFromAnchor,
                PlaneGeometry = planeGeometry
            };
        }

        #region NATIVE EVENTS

        private void HandleTrackingChanged(UnityARCamera unityArCamera)
        {
            // Any native state not listed stays Unknown. Every callback raises the event, even
            // when the state has not changed.
            ARTrackingState currentTrackingState = ARTrackingState.Unknown;
            switch (unityArCamera.trackingState)
            {
                case UnityEngine.XR.iOS.ARTrackingState.ARTrackingStateNormal:
                    currentTrackingState = ARTrackingState.Normal;
                    break;
                case UnityEngine.XR.iOS.ARTrackingState.ARTrackingStateLimited:
                    currentTrackingState = ARTrackingState.Limited;
                    break;
                case UnityEngine.XR.iOS.ARTrackingState.ARTrackingStateNotAvailable:
                    currentTrackingState = ARTrackingState.NotInitialized;
                    break;
            }

            TrackingState = currentTrackingState;
            TrackingChanged(currentTrackingState);
        }

        private void HandleUpdateFrame(UnityARCamera unityArCamera)
        {
            if (!_isTextureInitialized)
            {
                _isTextureInitialized = true;
            }
            
            // Update PointCloudData
            if (unityArCamera.pointCloudData != null && unityArCamera.pointCloudData.Length > 0)
            {
                PointCloudData.Clear();
                PointCloudData.AddRange(unityArCamera.pointCloudData);
            }

            // Intensity is divided by 2000, so a native ambient intensity of 1000 becomes 0.5.
            // Color temperature is always 1.0.
            ArLightEstimate = new ARLightEstimate
            {
                AmbientColorTemperature = 1.0f,
                AmbientIntesity = unityArCamera.lightData.arLightEstimate.ambientIntensity / 2000f
            };

            _displayTransform.SetColumn(0, unityArCamera.displayTransform.column0);
            _displayTransform.SetColumn(1, unityArCamera.displayTransform.column1);
            _displayTransform.SetColumn(2, unityArCamera.displayTransform.column2);
            _displayTransform.SetColumn(3, unityArCamera.displayTransform.column3);
            // Raised on every native frame, whereas ARCore raises its frame event only on
            // point-cloud updates.
            FrameUpdated();
        }

        private void HandleAddAnchor(ARPlaneAnchor arPlaneAnchor)
        {
            // Each anchor event rebuilds the full ARPlane from the anchor, including on removal.
            ARPlane arPlane = GetARPlane(arPlaneAnchor);
            PlaneAdded(arPlane);
        }

        private void HandleUpdateAnchor(ARPlaneAnchor arPlaneAnchor)
        {
            ARPlane arPlane = GetARPlane(arPlaneAnchor);
            PlaneUpdated(arPlane);
        }

        private void HandleRemoveAnchor(ARPlaneAnchor arPlaneAnchor)
        {
            ARPlane arPlane = GetARPlane(arPlaneAnchor);
            PlaneRemoved(arPlane);
        }

        #endregion
    }
}
