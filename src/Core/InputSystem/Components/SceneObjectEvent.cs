/*
 * Serializable UnityEvent with an IInteractable argument, so Unity can store its listeners.
 */
using System;
using ValroBex.Core.InputSystem.Components.Interfaces;
using UnityEngine.Events;

namespace ValroBex.Core.InputSystem.Components
{
    [Serializable]
    public class SceneObjectEvent : UnityEvent<IInteractable>
    {
    }
}
