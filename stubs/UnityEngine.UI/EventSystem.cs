// Stand-in for Unity's event system (UnityEngine.EventSystems): the EventSystem drives its input module each frame
// and raycasts the pointer (see PointerRaycast.cs); ExecuteEvents delivers events to handler components.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public virtual void Reset() { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;      // along the camera ray; 0 for screen-space-overlay graphics
        public int depth;           // drawing order inside its canvas (later = on top); -1 for world objects
        public int sortingOrder;    // its canvas's sortingOrder
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // calls the function on every active handler component of the target; true if there was one
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        // walks up from root to the first object with a handler, calls it and returns that object
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root ? root.transform : null; t; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root ? root.transform : null; t; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (!go || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(handler);
            return list;
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        [NonSerialized] protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private EventSystem m_EventSystem;

        protected EventSystem eventSystem => m_EventSystem ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>());

        // called by the EventSystem once a frame (its Update)
        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var candidate in candidates)
                if (candidate.gameObject) return candidate;
            return new RaycastResult();
        }
    }

    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current => (EventSystem)FindObjectOfType(typeof(EventSystem));

        public GameObject currentSelectedGameObject { get; private set; }
        public BaseInputModule currentInputModule { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute<ISelectHandler>(selected, new BaseEventData(this), (h, d) => h.OnSelect(d));
        }

        // the first active input module on this object processes the frame's input
        protected virtual void Update()
        {
            currentInputModule = null;
            foreach (var module in GetComponents<BaseInputModule>())
                if (module.isActiveAndEnabled) { currentInputModule = module; break; }
            if (currentInputModule) currentInputModule.Process();
        }
    }
}
