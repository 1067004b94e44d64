/*
 * Maps the controller inputs onto Unity's Input class: the mouse position for pointing, mouse
 * button 0 for click, Escape for back.
 */
using UnityEngine;

namespace ValroBex.Core.InputSystem.Controller
{
    public sealed class TouchController : AbstractController
    {
        public override Vector3 PositionPointing => Input.mousePosition;
        public override bool IsClickDown => Input.GetMouseButtonDown(0);
        public override bool IsClickUp => Input.GetMouseButtonUp(0);
        public override bool IsBackDown => Input.GetKeyDown(KeyCode.Escape);
        public override bool IsBackUp => Input.GetKeyUp(KeyCode.Escape);
        /// <summary>
        /// Counts raw touches, independent of the click properties.
        /// </summary>
        public bool IsTouching => Input.touchCount > 0;
    }
}
