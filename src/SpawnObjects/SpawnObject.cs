using ValroBex.InputSystem.Components.WorldObjects.AR;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.SpawnObjects
{
    /// <summary>
    /// An object a lesson spawns in the AR scene. It may turn around itself.
    /// </summary>
    public class SpawnObject : ARSceneObject
    {
        /// <summary>
        /// Degrees per second around the up axis; 0 does not turn.
        /// </summary>
        public float RotationSpeed;

        private bool _isRotationPaused;

        public void PauseRotation()
        {
            DebugHelper.Log($"Rotation of {name} paused.", "Spawn objects");
            _isRotationPaused = true;
        }

        public void ResumeRotation()
        {
            DebugHelper.Log($"Rotation of {name} resumed.", "Spawn objects");
            _isRotationPaused = false;
        }

        private void Update()
        {
            if (RotationSpeed != 0 && !_isRotationPaused)
            {
                Transform.localRotation *= Quaternion.AngleAxis(RotationSpeed * Time.deltaTime, Vector3.up);
            }
        }
    }
}
