/*
 * Base class for the platform AR sessions; it holds the current and first-used settings, the
 * camera, and the plane, frame and tracking events that callers subscribe to. StartSession stores
 * the settings, keeps the screen awake and hands off to the subclass's SetupSession. Subclasses
 * then report changes through the protected wrapper methods, which raise the matching event.
 * Tracking state, light estimate and point cloud are left for each platform to supply.
 */
using System;
using ValroBex.Core;
using UnityEngine;
using Object = UnityEngine.Object;
using ValroBex.Foundation;

namespace ValroBex.AR.Platform
{
    public abstract class AbstractARSession
    {
        #region Events

        public event Action<ARPlane> OnPlaneAdded;

        public event Action<ARPlane> OnPlaneUpdated;

        public event Action<ARPlane> OnPlaneRemoved;

        public event Action OnFrameUpdated;

        public event Action<ARTrackingState> OnTrackingStateChanged;

        #endregion

        #region Members

        public ARSettings ARSettings { get; protected set; }

        /// <summary>
        /// Only StartSession sets this, so later ChangeSettings calls leave it holding the settings
        /// the session was started with.
        /// </summary>
        public ARSettings ARSettingOriginal { get; protected set; }

        public abstract ARTrackingState TrackingState { get; protected set; }

        public abstract ARLightEstimate ArLightEstimate { get; protected set; }

        public abstract ARPointCloudData PointCloudData { get; protected set; }

        #endregion

        #region Interface

        public void StartSession(ARSettings arSettings)
        {
            ARSettings = arSettings;
            ARSettingOriginal = arSettings;

            // Disable screen timeout, so the Screen doesn't sleep while using the App.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            SetupSession(arSettings);
        }

        protected abstract void SetupSession(ARSettings arSettings);

        public abstract void PauseSession();

        public abstract void ResumeSession();

        public abstract void StopSession();

        /// <summary>
        /// Both overrides call this first, so ARSettings already holds the new settings before they
        /// push them to the native session.
        /// </summary>
        public virtual void ChangeSettings(ARSettings arSettings)
        {
            DebugHelper.Log($"Changing AR session settings...\n{arSettings}");
            ARSettings = arSettings;
        }

        public abstract void UpdateData();

        public virtual void SetupCamera(Camera camera)
        {
            _camera = camera;
        }

        public abstract void UpdateCamera();

        public abstract bool RaycastScreenToWorld(Vector2 screenPosition, out ARHit hit, ARRaycastFilterType allowedResultType);

        public abstract void AddAnchor(GameObject gameObject);

        #endregion

        #region Wrapper Functions

        /// <summary>
        /// A C# event can only be raised inside its declaring class, so subclasses go through these
        /// wrappers. PlaneAdded, PlaneRemoved and TrackingChanged also log; PlaneUpdated and
        /// FrameUpdated only raise the event.
        /// </summary>
        protected void PlaneAdded(ARPlane plane)
        {
            DebugHelper.LogCustom("AR SESSION", this, "Plane Added\n" + plane);
            OnPlaneAdded?.Invoke(plane);
        }

        protected void PlaneUpdated(ARPlane plane)
        {
            OnPlaneUpdated?.Invoke(plane);
        }

        protected void PlaneRemoved(ARPlane plane)
        {
            DebugHelper.LogCustom("AR SESSION", this, "Plane Removed\n" + plane);
            OnPlaneRemoved?.Invoke(plane);
        }

        protected void TrackingChanged(ARTrackingState trackingState)
        {
            DebugHelper.LogCustom("AR SESSION", this, "Tracking state changed to " + trackingState);
            OnTrackingStateChanged?.Invoke(trackingState);
        }

        protected void FrameUpdated()
        {
            OnFrameUpdated?.Invoke();
        }

        #endregion

        /// <summary>
        /// Set by SetupCamera. Subclasses that move the camera or raycast through it need
        /// SetupCamera to have run first.
        /// </summary>
        protected Camera _camera;

        protected AbstractARSession()
        {
            DebugHelper.LogCustom("AR SESSION", this, $"ARSession {GetType().Name} is now active.");
        }
    }
}
