using System;
using System.Collections.Generic;
using ValroBex.Foundation;

namespace ValroBex.Core.StateMachine
{
    /// <summary>
    /// Runs from its initial state through its states, following the first transition whose condition holds,
    /// until it reaches its end state.
    /// </summary>
    public class FiniteStateMachine
    {
        #region Constants

        private const string LOG_STATE_MACHINE_SUBTYPE = "State machine";

        #endregion

        #region Fields

        private readonly State _initialState;
        private readonly State _endState;
        private readonly Dictionary<int, State> _states = new Dictionary<int, State>();

        #endregion

        #region Properties

        public State CurrentState { get; private set; }

        public bool IsComplete => CurrentState == _endState;

        #endregion

        #region Events

        public event Action OnComplete;

        #endregion

        #region Constructors

        public FiniteStateMachine(State initialState, List<State> states, State endState)
        {
            _initialState = initialState;
            _endState = endState;

            _states[initialState.Index] = initialState;
            states.ForEach(state => _states[state.Index] = state);
            _states[endState.Index] = endState;
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            EnterState(_initialState);
        }

        public void GoToNextState()
        {
            if (CurrentState == null || IsComplete)
            {
                DebugHelper.LogError($"No next state from {CurrentState}.", LOG_STATE_MACHINE_SUBTYPE);
                return;
            }

            var transition = CurrentState.Transitions.Find(candidate => candidate.CanBeTaken);
            if (transition == null)
            {
                DebugHelper.LogError($"No transition of {CurrentState} can be taken.", LOG_STATE_MACHINE_SUBTYPE);
                return;
            }

            EnterState(_states[transition.TargetStateIndex]);
        }

        #endregion

        #region Private Methods

        private void EnterState(State state)
        {
            CurrentState = state;
            state.OnEnter?.Invoke();

            if (state == _endState)
            {
                OnComplete?.Invoke();
            }
        }

        #endregion
    }
}
