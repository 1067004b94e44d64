/*
 * Declares start, update and end callbacks for a drag, each receiving XREventData, for receivers
 * reached through Unity's event system.
 */
using ValroBex.Core.InputSystem.EventData;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.EventSystemHandlers
{
    public interface IDragEventHandler : IEventSystemHandler
    {
        #region PUBLIC METHODS
    
        void OnDragStart(XREventData eventData);
        void OnDragUpdate(XREventData eventData);
        void OnDragEnd(XREventData eventData);
        #endregion
    }
}
