/*
 * Turns Unity's Update, LateUpdate and FixedUpdate messages into C# events, so code that is not a
 * MonoBehaviour can subscribe through this component.
 */
using System;
using UnityEngine;

namespace ValroBex.Foundation
{
    public class UnityUpdaterManager : AutoMonoSingleton<UnityUpdaterManager>
    {
        public event Action OnUpdate;
        public event Action OnLateUpdate;
        public event Action OnFixedUpdate;

        private void Update()
        {
            OnUpdate?.Invoke();
        }

        private void LateUpdate()
        {
            OnLateUpdate?.Invoke();
        }

        private void FixedUpdate()
        {
            OnFixedUpdate?.Invoke();
        }
    }
}
