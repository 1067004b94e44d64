// Stand-in for Unity's TrackedPoseDriver (UnityEngine.SpatialTracking): on a device it moves the camera to the tracked
// device pose; the stand-in has no tracked device, so it keeps the pose source settings and leaves the camera as is.
namespace UnityEngine.SpatialTracking
{
    public class TrackedPoseDriver : MonoBehaviour
    {
        public enum DeviceType { GenericXRDevice, GenericXRController, GenericXRRemote }
        public enum TrackedPose { LeftEye, RightEye, Center, Head, LeftPose, RightPose, ColorCamera, RemotePose }
        public enum TrackingType { RotationAndPosition, RotationOnly, PositionOnly }
        public enum UpdateType { UpdateAndBeforeRender, Update, BeforeRender }

        private DeviceType _deviceType;
        private TrackedPose _poseSource;
        public TrackingType trackingType { get; set; }
        public UpdateType updateType { get; set; }
        public bool UseRelativeTransform { get; set; }

        public bool SetPoseSource(DeviceType deviceType, TrackedPose pose)
        {
            _deviceType = deviceType;
            _poseSource = pose;
            return true;
        }
    }
}
