using ValroBex.Core;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.SpawnObjects
{
    /// <summary>
    /// The solar system object: its planets orbit through their animators, which can be paused.
    /// </summary>
    public class SolarSystemTap : BaseMonoBehaviour
    {
        private Animator[] _orbitingAnimators;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            _orbitingAnimators = GetComponentsInChildren<Animator>();
        }

        public void PauseOrbitingAnimations()
        {
            DebugHelper.Log("Orbiting animations paused.", "Solar system");
            SetOrbitingAnimationsEnabled(false);
        }

        public void ResumeOrbitingAnimations()
        {
            DebugHelper.Log("Orbiting animations resumed.", "Solar system");
            SetOrbitingAnimationsEnabled(true);
        }

        private void SetOrbitingAnimationsEnabled(bool isEnabled)
        {
            foreach (var animator in _orbitingAnimators)
            {
                animator.enabled = isEnabled;
            }
        }
    }
}
