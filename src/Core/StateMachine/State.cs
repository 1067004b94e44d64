using System;

namespace ValroBex.Core.StateMachine
{
    /// <summary>
    /// A state of a <see cref="FiniteStateMachine"/>: its index, the transitions going out of it and what happens when it is entered.
    /// </summary>
    public class State
    {
        public int Index { get; }

        public Array<Transition> Transitions { get; }

        public Action OnEnter { get; }

        public State(int index, Array<Transition> transitions = null, Action onEnter = null)
        {
            Index = index;
            Transitions = transitions ?? new Array<Transition>();
            OnEnter = onEnter;
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Index}";
        }
    }
}
