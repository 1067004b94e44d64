using System;

namespace ValroBex.Core.StateMachine
{
    /// <summary>
    /// A way out of a <see cref="State"/> towards the state with the target index, taken when its condition holds.
    /// </summary>
    public class Transition
    {
        public int TargetStateIndex { get; }

        /// <summary>
        /// No condition means the transition can always be taken.
        /// </summary>
        public Func<bool> Condition { get; }

        public Transition(int targetStateIndex, Func<bool> condition = null)
        {
            TargetStateIndex = targetStateIndex;
            Condition = condition;
        }

        public bool CanBeTaken => Condition == null || Condition();
    }
}
