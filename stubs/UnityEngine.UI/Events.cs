// Stand-in for Unity's UnityEvent (UnityEngine.Events): serializable listener lists invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        // runtime listeners are not serialized: a cloned object starts without them, as in Unity
        [NonSerialized] private List<TAction> _listeners;
        private List<TAction> Listeners => _listeners ??= new List<TAction>();
        public void AddListener(TAction call) => Listeners.Add(call);
        // a snapshot: listeners added or removed while invoking take effect on the next Invoke
        protected TAction[] Calls => Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Calls) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls) call(arg0);
        }
    }
}
