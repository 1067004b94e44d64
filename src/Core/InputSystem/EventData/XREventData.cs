/*
 * Pointer event data that also records the controller that raised it, and is flagged as touch when
 * that controller is touch-based.
 */
using ValroBex.Core.InputSystem.Controller;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.EventData
{
    public class XREventData : PointerEventData
    {
        public bool IsTouchEvent = false;
        public AbstractController Controller { get; set; }

        public XREventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
