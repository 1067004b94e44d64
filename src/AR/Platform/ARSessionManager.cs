/*
 * Creates an ARCoreSession on Awake, points it at the main camera and starts it with the
 * serialized settings. It pumps data and camera updates every frame and stops the session on
 * teardown. Plane events keep a dictionary from plane identifier to an ARCorePlaneDrawer added to
 * an instance of PlanePrefab, and HidePlanes empties all of their meshes.
 */
using System.Collections.Generic;
using ValroBex.AR.Platform.Android;
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public sealed class ARSessionManager : MonoSingleton<ARSessionManager>
    {
        [SerializeField]
        private ARSettings ArSettings;
        
        /// <summary>
        /// The planes prefab to use when visualizing the ar planes in scene
        /// </summary>
        public GameObject PlanePrefab;
        
        /// <summary>
        /// Keyed by ARPlane.Identifier, it holds only planes that got a drawer when they were
        /// added.
        /// </summary>
        private Dictionary<string, ARPlaneDrawer> _arPlanes = new Dictionary<string, ARPlaneDrawer>();
		
        public AbstractARSession ARSession { get; private set; }

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            // The session is always an ARCoreSession, and the drawers created below are always
            // ARCorePlaneDrawer.
            ARSession = new ARCoreSession();
            ARSession.SetupCamera(Camera.main);
            ARSession.StartSession(ArSettings);

            ARSession.OnPlaneAdded += HandleOnPlaneAdded;
            ARSession.OnPlaneUpdated += HandleOnPlaneUpdated;
            ARSession.OnPlaneRemoved += HandleOnPlaneRemoved;
        }

        private void Update()
        {
            ARSession.UpdateData();
            ARSession.UpdateCamera();
        }

        protected override void DestroyComponent()
        {
            ARSession.OnPlaneAdded -= HandleOnPlaneAdded;
            ARSession.OnPlaneUpdated -= HandleOnPlaneUpdated;
            ARSession.OnPlaneRemoved -= HandleOnPlaneRemoved;

            ARSession.StopSession();
		    
            base.DestroyComponent();
        }

        public void HidePlanes()
        {
            foreach (KeyValuePair<string, ARPlaneDrawer> arPlane in _arPlanes)
            {
                // Only empties the meshes; drawers stay registered, so the next plane update draws
                // them again if visualization is on.
                arPlane.Value.RemoveVisuals();
            }
        }

        #region Event handlers

        private void HandleOnPlaneAdded(ARPlane arPlane)
        {
            // When visualization is off at add time, no drawer is registered, so later updates for
            // that plane find nothing even after visualization is turned on.
            if (!PlanePrefab || !ARSession.ARSettings.EnablePlaneVisualization)
            {
                return;
            }
            
            GameObject arPlaneInstance = Instantiate(PlanePrefab, Vector3.zero, Quaternion.identity);
            ARPlaneDrawer arPlaneDrawer = arPlaneInstance.AddComponent<ARCorePlaneDrawer>();
            arPlaneDrawer.UpdateVisuals(arPlane);
            // Dictionary.Add throws if the same identifier is added twice.
            _arPlanes.Add(arPlane.Identifier, arPlaneDrawer);
        }
        
        private void HandleOnPlaneUpdated(ARPlane arPlane)
        {
            // A plane without a drawer leaves arPlaneDrawer null, and the ?. calls below then do
            // nothing.
            _arPlanes.TryGetValue(arPlane.Identifier, out ARPlaneDrawer arPlaneDrawer);

            if (ARSession.ARSettings.EnablePlaneVisualization)
            {
                arPlaneDrawer?.UpdateVisuals(arPlane);
            }
            else
            {
                arPlaneDrawer?.RemoveVisuals();
            }
        }
        
        private void HandleOnPlaneRemoved(ARPlane arPlane)
        {
            if (_arPlanes.TryGetValue(arPlane.Identifier, out ARPlaneDrawer arPlaneDrawer))
            {
                arPlaneDrawer.RemoveVisuals();
                _arPlanes.Remove(arPlane.Identifier);
            }
        }

        #endregion
    }
}
