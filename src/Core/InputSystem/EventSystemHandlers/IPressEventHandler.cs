/*
 * Declares separate down and up callbacks with XREventData, splitting a press into its two phases.
 */
using ValroBex.Core.InputSystem.EventData;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.EventSystemHandlers
{
    public interface IPressEventHandler : IEventSystemHandler
    {
        #region PUBLIC METHODS
    
        void OnDown(XREventData eventData);
        void OnUp(XREventData eventData);
        #endregion
    }
}
