/*
 * Declares pointer enter and exit callbacks with XREventData, plus an IsOver flag that reports the
 * current hover state.
 */
using ValroBex.Core.InputSystem.EventData;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.EventSystemHandlers
{
    public interface IHoverEventHandler : IEventSystemHandler
    {
        #region PROPERTIES
        bool IsOver { get; }
        #endregion
        #region PUBLIC METHODS
    
        void OnEnter(XREventData eventData);
        void OnExit(XREventData eventData);
        #endregion
    }
}
