/*
 * Declares a click callback that receives XREventData, for receivers reached through Unity's event
 * system.
 */
using ValroBex.Core.InputSystem.EventData;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.EventSystemHandlers
{
    public interface IClickEventHandler : IEventSystemHandler
    {
        #region PUBLIC METHODS
    
        void OnClick(XREventData eventData);
        #endregion
    }
}
