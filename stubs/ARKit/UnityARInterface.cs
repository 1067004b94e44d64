// Stand-in for the Unity ARKit plug-in (UnityEngine.XR.iOS), compile level: the Android player never creates
// ARKitSesstion, so the native interface reports nothing (no anchors, no hits, identity camera pose).
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public enum UnityARAlignment { UnityARAlignmentGravity, UnityARAlignmentGravityAndHeading, UnityARAlignmentCamera }

    public enum UnityARPlaneDetection { None = 0, Horizontal = 1, Vertical = 2 }

    public enum ARTrackingState { ARTrackingStateNotAvailable, ARTrackingStateLimited, ARTrackingStateNormal }

    [Flags]
    public enum ARHitTestResultType : long
    {
        ARHitTestResultTypeFeaturePoint = 1,
        ARHitTestResultTypeEstimatedHorizontalPlane = 2,
        ARHitTestResultTypeEstimatedVerticalPlane = 4,
        ARHitTestResultTypeExistingPlane = 8,
        ARHitTestResultTypeExistingPlaneUsingExtent = 16
    }

    public struct ARKitWorldTrackingSessionConfiguration
    {
        public UnityARAlignment alignment;
        public UnityARPlaneDetection planeDetection;
        public bool getPointCloudData, enableLightEstimation, enableAutoFocus;

        public ARKitWorldTrackingSessionConfiguration(UnityARAlignment alignment, UnityARPlaneDetection planeDetection,
            bool getPointCloudData, bool enableLightEstimation, bool enableAutoFocus)
        {
            this.alignment = alignment;
            this.planeDetection = planeDetection;
            this.getPointCloudData = getPointCloudData;
            this.enableLightEstimation = enableLightEstimation;
            this.enableAutoFocus = enableAutoFocus;
        }
    }

    public struct ARPoint { public double x, y; }

    public struct ARHitTestResult
    {
        public bool isValid;
        public double distance;
        public Matrix4x4 localTransform, worldTransform;
    }

    public struct ARPlaneGeometry
    {
        public Vector3[] vertices;
        public Vector2[] textureCoordinates;
        public int[] triangleIndices;
    }

    public struct ARPlaneAnchor
    {
        public string identifier;
        public Matrix4x4 transform;
        public Vector3 center, extent;
        public ARPlaneGeometry planeGeometry;
    }

    public struct UnityARLightEstimate { public float ambientIntensity; }

    public struct UnityARLightData { public UnityARLightEstimate arLightEstimate; }

    public struct UnityARMatrix4x4 { public Vector4 column0, column1, column2, column3; }

    public struct UnityARCamera
    {
        public ARTrackingState trackingState;
        public Vector3[] pointCloudData;
        public UnityARLightData lightData;
        public UnityARMatrix4x4 displayTransform;
    }

    public class UnityARSessionNativeInterface
    {
        private static readonly UnityARSessionNativeInterface Instance = new UnityARSessionNativeInterface();

        public static event Action<ARPlaneAnchor> ARAnchorAddedEvent, ARAnchorUpdatedEvent, ARAnchorRemovedEvent;
        public static event Action<UnityARCamera> ARFrameUpdatedEvent, ARSessionTrackingChangedEvent;

        public static UnityARSessionNativeInterface GetARSessionNativeInterface() => Instance;
        public static bool IsARKit_1_5_Supported() => false;

        public void RunWithConfig(ARKitWorldTrackingSessionConfiguration config) { }
        public void Pause() { }
        public void SetCapturePixelData(bool enable, IntPtr yByteArray, IntPtr uvByteArray) { }
        public void AddUserAnchorFromGameObject(GameObject gameObject) { }
        public Matrix4x4 GetCameraPose() => Matrix4x4.identity;
        public Matrix4x4 GetCameraProjection() => Matrix4x4.identity;
        public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types) => new List<ARHitTestResult>();
    }

    public static class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            Vector4 c = matrix.GetColumn(3);
            return new Vector3(c.x, c.y, c.z);
        }

        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
            Vector4 f = matrix.GetColumn(2), u = matrix.GetColumn(1);
            return Quaternion.LookRotation(new Vector3(f.x, f.y, f.z), new Vector3(u.x, u.y, u.z));
        }
    }

    public class UnityARVideo : MonoBehaviour
    {
        public Material m_ClearMaterial;
    }

    public class UnityARCameraNearFar : MonoBehaviour { }
}
