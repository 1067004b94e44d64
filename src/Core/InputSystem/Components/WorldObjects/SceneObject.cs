/*
 * Relays input-system hover, press and click events to inspector-assigned events, choosing for
 * each the Interactable or Not Interactable variant from IsInteractable and passing this object as
 * the argument. Enter and exit also keep IsOver in step with the pointer and switch the
 * controller's cursor between its active and idle drawing, while down, up and click leave both
 * untouched. Every handler logs whether the event came from touch or from the world before
 * dispatching, and subclasses can override any handler.
 */
using ValroBex.Core.InputSystem.Components.Interfaces;
using ValroBex.Core.InputSystem.EventData;
using ValroBex.Core.InputSystem.EventSystemHandlers;

using Sirenix.OdinInspector;

using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Core.InputSystem.Components.WorldObjects
{
    public class SceneObject : AbstractSceneObject,
        IInteractable,
        IHoverEventHandler,
        IPressEventHandler,
        IClickEventHandler
    {
        #region Constants

        /// <summary>
        /// Odin foldout group paths, where a slash nests one group inside another, so
        /// Events/Interactable sits under Events.
        /// </summary>
        protected const string EDITOR_SCENE_OBJECT = "Scene Object";
        protected const string EDITOR_EVENTS = "Events";
        protected const string EDITOR_EVENTS_INTERACTABLE = "Events/Interactable";
        protected const string EDITOR_EVENTS_NOT_INTERACTABLE = "Events/Not Interactable";

        #endregion

        #region Serialized Fields

        /// <summary>
        /// The int argument is the group's order, so int.MaxValue puts the Events foldout after
        /// every other group; the false arguments here and below make the nested foldouts start
        /// collapsed.
        /// </summary>
        [FoldoutGroup(EDITOR_EVENTS, int.MaxValue)]
        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE, false)]
        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnEnter", false)]
        public SceneObjectEvent OnEnterInteractable;

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE, false)]
        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnEnter", false)]
        public SceneObjectEvent OnEnterNotInteractable;

        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnExit", false)]
        public SceneObjectEvent OnExitInteractable;

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnExit", false)]
        public SceneObjectEvent OnExitNotInteractable;

        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnDown", false)]
        public SceneObjectEvent OnDownInteractable;

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnDown", false)]
        public SceneObjectEvent OnDownNotInteractable;

        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnUp", false)]
        public SceneObjectEvent OnUpInteractable;

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnUp", false)]
        public SceneObjectEvent OnUpNotInteractable;

        [FoldoutGroup(EDITOR_EVENTS_INTERACTABLE + "/OnClick", false)]
        public SceneObjectEvent OnClickInteractable;

        [FoldoutGroup(EDITOR_EVENTS_NOT_INTERACTABLE + "/OnClick", false)]
        public SceneObjectEvent OnClickNotInteractable;

        /// <summary>
        /// Hidden backing field, so Unity serializes the value while Odin shows it through
        /// IsInteractable under the Scene Object group; new objects start interactable.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private bool _isInteractable = true;

        #endregion

        #region Properties

        [FoldoutGroup(EDITOR_SCENE_OBJECT)]
        [ShowInInspector]
        public bool IsInteractable
        {
            get => _isInteractable;
            set => _isInteractable = value;
        }

        /// <summary>
        /// True between OnEnter and OnExit; only this class or a subclass can set it.
        /// </summary>
        public bool IsOver { get; protected set; }

        #endregion

        #region Event Handling

        public virtual void OnEnter(XREventData eventData)
        {
            // Set before the listeners run, so an enter listener already sees IsOver as true.
            IsOver = true;
            // Controller is dereferenced without a check and must be present; a missing Cursor is
            // simply skipped.
            eventData.Controller.Cursor?.DrawActive();

            DebugHelper.LogCustom("Input System", this,
                $"On enter interactable: {IsInteractable}. {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}");
            // The flag is read at dispatch time, so toggling IsInteractable while hovering can
            // fire OnEnterInteractable and later OnExitNotInteractable.
            if (IsInteractable)
            {
                OnEnterInteractable?.Invoke(this);
            }
            else
            {
                OnEnterNotInteractable?.Invoke(this);
            }
        }

        public virtual void OnExit(XREventData eventData)
        {
            // Cleared first for the same reason, so exit listeners see false, and the cursor goes
            // back to its idle drawing.
            IsOver = false;
            eventData.Controller.Cursor?.DrawIdle();

            DebugHelper.LogCustom("Input System", this,
                $"On exit interactable: {IsInteractable}. {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}");
            if (IsInteractable)
            {
                OnExitInteractable?.Invoke(this);
            }
            else
            {
                OnExitNotInteractable?.Invoke(this);
            }
        }

        /// <summary>
        /// Press and click handlers change neither IsOver nor the cursor; they only log and
        /// dispatch.
        /// </summary>
        public virtual void OnDown(XREventData eventData)
        {
            DebugHelper.LogCustom("Input System", this,
                $"On down interactable: {IsInteractable}. {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}");
            if (IsInteractable)
            {
                OnDownInteractable?.Invoke(this);
            }
            else
            {
                OnDownNotInteractable?.Invoke(this);
            }
        }

        public virtual void OnUp(XREventData eventData)
        {
            DebugHelper.LogCustom("Input System", this,
                $"On up interactable: {IsInteractable}. {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}");
            if (IsInteractable)
            {
                OnUpInteractable?.Invoke(this);
            }
            else
            {
                OnUpNotInteractable?.Invoke(this);
            }
        }

        public virtual void OnClick(XREventData eventData)
        {
            DebugHelper.LogCustom("Input System", this,
            $"On click interactable: {IsInteractable}. {(eventData.IsTouchEvent ? "Touch Event." : "World Event.")}");
            if (IsInteractable)
            {
                OnClickInteractable?.Invoke(this);
            }
            else
            {
                OnClickNotInteractable?.Invoke(this);
            }
        }

        #endregion
    }
}
