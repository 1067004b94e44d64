/*
 * Holds the objects currently hovered, selected and dragged; each one may be null on its own.
 */
using JetBrains.Annotations;
using ValroBex.Core.InputSystem.Components;
using UnityEngine;

namespace ValroBex.Core.InputSystem.InputModule
{
    public class InteractionObjectData
    {
        [CanBeNull] public GameObject HoveredObject { get; set; }
        [CanBeNull] public GameObject SelectedObject { get; set; }
        [CanBeNull] public GameObject DraggingObject { get; set; }
    }
}
