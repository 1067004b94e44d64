/*
 * Shows the session's point cloud as particles. It subscribes to the session's frame update on
 * Awake and unsubscribes on teardown. Each frame, if point cloud visualization is enabled and
 * points exist, up to MaxPoointsToShow of them become white particles of ParticleSize; otherwise
 * the particles are cleared.
 */
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    [RequireComponent(typeof(ParticleSystem))]
    public sealed class ARPointCloudVisualizer : BaseMonoBehaviour
    {
        [Tooltip("The maximum number of points to show.")]
        public int MaxPoointsToShow = 10000;

        [Tooltip("The size of a cloud point.")]
        public float ParticleSize = 1.0f;

        private ParticleSystem _currentParticleSystem;

        private AbstractARSession _arSession;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            
            _currentParticleSystem = GetComponent<ParticleSystem>();
            // Needs ARSession already set by ARSessionManager's AwakeComponent; a null session
            // here throws when subscribing.
            _arSession = ARSessionManager.Instance.ARSession;
            _arSession.OnFrameUpdated += HandleOnFrameUpdated;
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();

            // Detaches so the session stops calling into this destroyed component.
            _arSession.OnFrameUpdated -= HandleOnFrameUpdated;
        }

        private void HandleOnFrameUpdated()
        {
            // Reads the settings through the manager's current session each frame rather than
            // through the cached field.
            if (!ARSessionManager.Instance.ARSession.ARSettings.EnablePointCloudVisualization)
            {
                ClearParticles();
                return;
            }
            
            ARPointCloudData pointCloudData = ARSessionManager.Instance.ARSession.PointCloudData;

            // If there's a new point cloud then display it.
            if (pointCloudData.Count > 0)
            {
                // Caps the count: 25,000 points with the default limit give 10,000 particles.
                int pointCloudSize = Mathf.Min(pointCloudData.Count, MaxPoointsToShow);
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[pointCloudSize];

                for (int i = 0; i < pointCloudSize; ++i)
                {
                    Vector3 point = pointCloudData[i];
                    particles[i].position = point;
                    particles[i].startColor = Color.white;
                    particles[i].startSize = ParticleSize;
                }

                if (_currentParticleSystem == null)
                {
                    return;
                }

                // Replaces the system's live particles with exactly these pointCloudSize entries.
                _currentParticleSystem.SetParticles(particles, pointCloudSize);
            }
            else
            {
                ClearParticles();
            }
        }

        private void ClearParticles()
        {
            if (_currentParticleSystem == null)
            {
                return;
            }
			
            _currentParticleSystem.Clear();
        }
    }
}
