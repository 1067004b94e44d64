using ValroBex.Core.InputSystem.EventData;
using ValroBex.Core.InputSystem.EventSystemHandlers;
using ValroBex.Foundation;
using Sirenix.OdinInspector;

namespace ValroBex.Core.InputSystem.Components.UI.Selectables
{
    /// <summary>
    /// A UI control that can be clicked.
    /// </summary>
    public class UIButton : UIControl, IClickEventHandler
    {
        #region Inspector

        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnClick", false)]
        public SceneObjectEvent OnClickInteractable = new SceneObjectEvent();

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnClick", false)]
        public SceneObjectEvent OnClickNotInteractable = new SceneObjectEvent();

        #endregion

        #region Event Handling

        public virtual void OnClick(XREventData eventData)
        {
            DebugHelper.Log(
                $"On click. Interactable {IsInteractable}. Event type {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}",
                LOG_INPUT_SUBTYPE);

            if (IsInteractable)
            {
                OnClickInteractable.Invoke(this);
            }
            else
            {
                OnClickNotInteractable.Invoke(this);
            }
        }

        #endregion
    }
}
