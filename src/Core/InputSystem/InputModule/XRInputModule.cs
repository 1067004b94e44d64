/*
 * Turns controller pointing into hover, press, click and drag events for the EventSystem. Each
 * frame Process raises OnSystemBack when the touch controller reports IsBackUp, then runs
 * CustomProcess. Subclasses override CustomProcess and call the protected Process overload once
 * per controller. That overload raycasts from the controller's pointing position and tracks
 * hovered, selected and dragging objects in the InteractionObjectData it is given. It dispatches
 * enter, exit, down, up and click through ExecuteEvents hierarchy calls, and a delayed callback
 * turns a held press into a drag.
 */
using System;
using ValroBex.Core.InputSystem.Controller;
using ValroBex.Core.InputSystem.EventData;
using ValroBex.Core.InputSystem.EventSystemHandlers;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ValroBex.Core.InputSystem.InputModule
{
    public class XRInputModule : BaseInputModule
    {
        /// <summary>
        /// Kept across frames for subclasses, which pass it by ref so Process creates it on first
        /// use and resets it after that.
        /// </summary>
        protected XREventData _eventData;

        [CanBeNull]
        private TimingHandler _timingDrag;

        /// <summary>
        /// Delay handed to TimingHandler.CallDelayed between a press and the pressed object
        /// becoming the dragging object.
        /// </summary>
        public float DragStartDelay = 0.2f;

        protected InteractionObjectData _touchScreenObjectData = new InteractionObjectData();
        public TouchController TouchScreenController { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            // Added at Awake because Process polls this controller every frame.
            TouchScreenController = gameObject.AddComponent<TouchController>();
        }

        public event Action OnSystemBack;

        public override void Process()
        {
            if (TouchScreenController.IsBackUp)
            {
                OnSystemBack?.Invoke();
            }

            CustomProcess();
        }

        protected virtual void CustomProcess()
        {
        }

        /// <summary>
        /// Returns true when any enter, down, click or up reached a handler. The controller must be
        /// non-null, and interactionObjectData holds that controller's state between frames.
        /// </summary>
        protected bool Process(
            ref XREventData eventData,
            AbstractController controller,
            InteractionObjectData interactionObjectData,
            bool shouldInteractScreen)
        {
            bool eventHandled = false;
            if (eventData == null)
            {
                eventData = new XREventData(eventSystem);

                // Set only when the event data is first created, so a reused instance keeps the
                // flag from its first controller.
                if (controller is TouchController)
                    eventData.IsTouchEvent = true;
            }
            else
            {
                eventData.Reset();
            }

            eventData.Controller = controller;

            // This is done to emulate a point event/XR raytrace event and not an actual screen position event
            Vector2 pointerPosition = controller.PositionPointing;

            // Delta is taken before position is overwritten: a previous position of (10,10) and a
            // new one of (15,12) give a delta of (5,2). On fresh data the old position is zero, so
            // the first delta equals the position.
            eventData.delta = pointerPosition - eventData.position;
            eventData.position = pointerPosition;

            // Perform raycast to find intersections with world
            eventSystem.RaycastAll(eventData, m_RaycastResultCache);
            eventData.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            // The cache is cleared so the next raycast starts from an empty list.
            m_RaycastResultCache.Clear();
            GameObject go = eventData.pointerCurrentRaycast.gameObject;
            if (go)
            {
                // Without screen interaction, hits on Screen Space Overlay canvases are ignored:
                // the current hover gets an exit and go becomes null. With screen interaction,
                // hits on other canvases exit and clear the hover but keep go, so the block below
                // enters go again.
                if (!shouldInteractScreen)
                {
                    Canvas canvas = go.GetComponentInParent<Canvas>();
                    if (canvas && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    {
                        ExecuteExit(interactionObjectData.HoveredObject, eventData);
                        interactionObjectData.HoveredObject = null;
                        go = null;
                    }
                }
                else
                {
                    Canvas canvas = go.GetComponentInParent<Canvas>();
                    if (canvas && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                    {
                        ExecuteExit(interactionObjectData.HoveredObject, eventData);
                        interactionObjectData.HoveredObject = null;
                    }
                }
            }

            // Cancels the pending drag once the pointer is no longer over the pressed object.
            if (_timingDrag != null && _timingDrag.IsRunning && interactionObjectData.SelectedObject != go)
            {
                _timingDrag.Stop();
            }

            // On a hover change, any drag is dropped and the pressed object is released before the
            // old hover exits and the new one enters. The selection is then cleared, so a press
            // only counts on the object it started on.
            if (go != interactionObjectData.HoveredObject)
            {
                if (interactionObjectData.DraggingObject)
                {
                    interactionObjectData.DraggingObject = null;
                }


                ExecuteUp(interactionObjectData.SelectedObject, eventData);
                ExecuteExit(interactionObjectData.HoveredObject, eventData);
                if (ExecuteEnter(go, eventData))
                {
                    eventHandled = true;
                }

                interactionObjectData.HoveredObject = go;
                interactionObjectData.SelectedObject = null;
            }

            if (controller.IsClickDown)
            {
                if (ExecuteDown(interactionObjectData.HoveredObject, eventData))
                {
                    eventHandled = true;
                }

                interactionObjectData.SelectedObject = interactionObjectData.HoveredObject;

                // The lambda captures interactionObjectData, so the drag lands in this
                // controller's state when the delay ends.
                _timingDrag = TimingHandler.CallDelayed(DragStartDelay,
                    () => { interactionObjectData.DraggingObject = interactionObjectData.SelectedObject; });
            }

            if (controller.IsClickUp)
            {
                // A release before the delay cancels the timer and clicks. With a 0.2 delay,
                // releasing at 0.1 clicks; releasing at 0.3 finds DraggingObject set and only
                // clears it. Up is sent in both cases.
                if (!interactionObjectData.DraggingObject)
                {
                    _timingDrag?.Stop();

                    if (ExecuteClick(interactionObjectData.SelectedObject, eventData))
                    {
                        eventHandled = true;
                    }
                }
                else if (interactionObjectData.DraggingObject)
                {
                    interactionObjectData.DraggingObject = null;
                }

                if (ExecuteUp(interactionObjectData.SelectedObject, eventData))
                {
                    eventHandled = true;
                }

                interactionObjectData.SelectedObject = null;
            }

            return eventHandled;
        }

        /// <summary>
        /// Hook for subclasses to veto down, up and click; enter and exit bypass it.
        /// </summary>
        protected virtual bool ValidateExecute(GameObject gameObject, XREventData eventData)
        {
            return true;
        }

        protected void Select(GameObject go)
        {
            ClearSelection();

            // GetEventHandler searches go and its parents for an ISelectHandler, so a null or
            // non-selectable target leaves only the cleared selection.
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != null)
            {
                eventSystem.SetSelectedGameObject(go);
            }
        }

        protected void ClearSelection()
        {
            if (eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null);
            }
        }

        protected GameObject ExecuteEnter(GameObject gameObject, XREventData eventData)
        {
            // ExecuteHierarchy returns the object that handled the event, or null; Process uses
            // the result as a bool to mark the event handled.
            var newEventHandler = ExecuteEvents.ExecuteHierarchy<IHoverEventHandler>(gameObject, eventData,
                (handler, data) => { handler.OnEnter(eventData); });

            return newEventHandler;
        }

        protected GameObject ExecuteExit(GameObject gameObject, XREventData eventData)
        {
            var newEventHandler = ExecuteEvents.ExecuteHierarchy<IHoverEventHandler>(gameObject, eventData,
                (handler, data) => handler.OnExit(eventData));

            return newEventHandler;
        }

        protected GameObject ExecuteDown(GameObject gameObject, XREventData eventData)
        {
            if (!ValidateExecute(gameObject, eventData))
                return null;

            var newEventHandler = ExecuteEvents.ExecuteHierarchy<IPressEventHandler>(gameObject, eventData,
                (handler, data) => { handler.OnDown(eventData); });

            // The handling object, possibly null, becomes the EventSystem selection.
            Select(newEventHandler);
            return newEventHandler;
        }

        protected GameObject ExecuteUp(GameObject gameObject, XREventData eventData)
        {
            if (!ValidateExecute(gameObject, eventData))
                return null;

            // The selection is dropped before the up event, whether or not any handler takes it.
            ClearSelection();

            var newEventHandler = ExecuteEvents.ExecuteHierarchy<IPressEventHandler>(gameObject, eventData,
                (handler, data) => { handler.OnUp(eventData); });

            return newEventHandler;
        }

        protected GameObject ExecuteClick(GameObject gameObject, XREventData eventData)
        {
            if (!ValidateExecute(gameObject, eventData))
                return null;

            var newEventHandler = ExecuteEvents.ExecuteHierarchy<IClickEventHandler>(gameObject, eventData,
                (handler, data) => { handler.OnClick(eventData); });

            return newEventHandler;
        }
    }
}
