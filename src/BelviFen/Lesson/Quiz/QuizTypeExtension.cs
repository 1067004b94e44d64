/*
 * Drives a single quiz step through a fixed sequence of states: spawn an object, present the
 * mother and target components, optionally take input, branch on whether the input was judged
 * correct, play the outro and finish. Each state either advances at once or waits for an outside
 * call: Continue after a presentation, or AnalyzeInput, which ends in InputAnalysisEnded. The
 * concrete quiz classes only set whether input UI is shown, whether the target waits to be played,
 * and how input is judged. Presentation and UI work go to the AbstractQuizDelegate, and the end is
 * reported through OnQuizCompleted and OnQuizEnded.
 */
using System;
using ValroBex.Core.MutiLanguage;

namespace ValroBex.BelviFen.Lesson.Quiz
{
    public static class QuizTypeExtension
    {
        /// <summary>
        /// Intro, Outro and Output map to their full name in lower case; every other value maps to
        /// the first character of its name with its case kept, so Examination gives "E".
        /// </summary>
        public static string GetAbbreviation(this QuizType @this)
        {
            switch (@this)
            {
                case QuizType.Intro:
                    return @this.ToString().ToLower();

                case QuizType.Outro:
                    return @this.ToString().ToLower();

                case QuizType.Output:
                    return @this.ToString().ToLower();

                default:
                    // First letter for other types
                    return @this.ToString()[0].ToString();
            }
        }
    }

    public struct QuizComponent
    {
        public string Text;
        public string Phonetic;
        public string AudioURL;
        public string AudioPath;
        public string AnimationName;
        public string EmotionName;

        public bool IsTarget;

        /// <summary>
        /// Every string starts null, as in a default-constructed struct, so a component with no
        /// Text is skipped by the state machine.
        /// </summary>
        public QuizComponent(bool isTarget = false)
        {
            Text = null;
            Phonetic = null;
            AudioURL = null;
            AudioPath = null;
            AnimationName = null;
            EmotionName = null;
            IsTarget = isTarget;
        }
    }

    public abstract class AbstractQuiz
    {
        /// <summary>
        /// The bool is true when the end came from ForceEnd and false when the state machine
        /// reached its end state.
        /// </summary>
        public event System.Action<AbstractQuiz, bool> OnQuizEnded;
        public event System.Action<AbstractQuiz> OnQuizCompleted;
        
        public QuizComponent MotherComponent;
        public QuizComponent TargetComponent;
        public QuizComponent OutroComponent;

        /// <summary>
        /// Built once in the constructor; Start must be called before Continue or
        /// InputAnalysisEnded can move it.
        /// </summary>
        protected ValroBex.Core.StateMachine.FiniteStateMachine _stateMachineQuiz;

        public AbstractQuizDelegate DelegateImplementation { get; }
        public abstract QuizType Type { get; }
        public abstract bool ShouldShowInputUI { get; }
        public abstract bool ShouldPlayTarget { get; }

        public int QuizIndex { get; set; }


        /// <summary>
        /// Passed to the delegate in the first state; assign it before Start, since that state
        /// reads it when it runs.
        /// </summary>
        public string ObjectToSpawnName = string.Empty;
        /// <summary>
        /// Chooses whether a completed quiz waits in the Continue state or goes straight to the end
        /// state.
        /// </summary>
        public bool ShouldShowContinueUI = true;

        /// <summary>
        /// Starts true, so quizzes that never call AnalyzeInput still take the success branch.
        /// </summary>
        protected bool _isInputCorrect = true;

        private Language MotherLanguage = Language.BritishEnglish;
        private Language TargetLanguage = Language.French;

        /// <summary>
        /// The state lambdas capture this and read the abstract properties only when they run, so
        /// subclass overrides are not needed during construction.
        /// </summary>
        public AbstractQuiz(AbstractQuizDelegate delegateImplementation)
        {
            DelegateImplementation = delegateImplementation;
            BuildStateMachine();
        }

        public void Start()
        {
            _stateMachineQuiz.Start();
        }

        /// <summary>
        /// Advances out of a state that is waiting, such as a component the delegate presented or
        /// the Continue UI.
        /// </summary>
        public void Continue()
        {
            this._stateMachineQuiz.GoToNextState();
        }

        /// <summary>
        /// Only raises OnQuizEnded with true; the state machine is neither advanced nor stopped
        /// here.
        /// </summary>
        public void ForceEnd()
        {
            this.OnQuizEnded?.Invoke(this, true);
        }

        public abstract void AnalyzeInput(string userInput);

        /// <summary>
        /// The result must be stored before advancing, because the InputAnalysis state advances at
        /// once and its transition guards read _isInputCorrect.
        /// </summary>
        protected void InputAnalysisEnded(bool isValid)
        {
            this._isInputCorrect = isValid;
            this._stateMachineQuiz.GoToNextState();
        }

        private void BuildStateMachine()
        {
            // State ids used to wire the transitions; the order of the states below sets the quiz
            // flow.
            const int StateIndex_SpawnObject = 1;
            const int StateIndex_Mother = 3;
            const int StateIndex_Target = 4;
            const int StateIndex_Input = 5;
            const int StateIndex_InputAnalysis = 6;
            const int StateIndex_InputFail = 7;
            const int StateIndex_InputSuccess = 8;
            const int StateIndex_Outro = 9;
            const int StateIndex_CompleteQuiz = 10;
            const int StateIndex_Continue = 11;
            const int StateIndex_End = 12;

            var initialState = new ValroBex.Core.StateMachine.State(
                StateIndex_SpawnObject,
                new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Mother),
                },
                () =>
                {
                    // Spawning does not wait: the machine advances straight to the mother
                    // component.
                    DelegateImplementation.QuizRequestForSpawn(this, this.ObjectToSpawnName);
                    this._stateMachineQuiz.GoToNextState();
                });

            var normalStates = new System.Collections.Generic.List<ValroBex.Core.StateMachine.State>()
            {
                new ValroBex.Core.StateMachine.State(StateIndex_Mother, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Target),
                }, () =>
                {
                    // An empty mother text is skipped; otherwise the state waits until Continue is
                    // called after the delegate presents it.
                    if (string.IsNullOrEmpty(this.MotherComponent.Text))
                        this._stateMachineQuiz.GoToNextState();
                    else
                        this.DelegateImplementation.QuizReachedComponent(this, this.MotherComponent);
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_Target, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Input),
                }, () =>
                {
                    if (string.IsNullOrEmpty(this.TargetComponent.Text))
                    {
                        this._stateMachineQuiz.GoToNextState();
                    }
                    else
                    {
                        this.DelegateImplementation.QuizReachedComponent(this, this.TargetComponent);
                        // When ShouldPlayTarget is false the target is handed to the delegate but
                        // the flow goes straight on to input; when it is true the state waits for
                        // Continue.
                        if (!this.ShouldPlayTarget)
                            this._stateMachineQuiz.GoToNextState();
                    }
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_Input, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_InputAnalysis),
                }, () =>
                {
                    // With input UI the state waits for AnalyzeInput; without it the flow moves on
                    // and is judged by the current _isInputCorrect.
                    if (this.ShouldShowInputUI)
                    {
                        this.DelegateImplementation.QuizRequestForInputUI(this);
                    }
                    else
                    {
                        this._stateMachineQuiz.GoToNextState();
                    }
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_InputAnalysis, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_InputFail, () =>
                    {
                        // The two guards are exact opposites, so exactly one of the fail and
                        // success transitions applies.
                        return !this._isInputCorrect;
                    }),
                    new ValroBex.Core.StateMachine.Transition(StateIndex_InputSuccess, () =>
                    {
                        return this._isInputCorrect;
                    }),
                }, () =>
                {
                    this._stateMachineQuiz.GoToNextState();
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_InputFail, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Target),
                }, () =>
                {
                    // A failure goes back to the Target state, so the target is presented again
                    // and input is asked for again once Continue is called after the retry.
                    this.DelegateImplementation.QuizReachedRetry(this);
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_InputSuccess, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Outro)
                }, () =>
                {
                    // Success waits for Continue before moving on to the outro.
                    this.DelegateImplementation.QuizReachedSuccess(this);
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_Outro, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_CompleteQuiz),
                }, () =>
                {
                    if (string.IsNullOrEmpty(this.OutroComponent.Text))
                    {
                        this._stateMachineQuiz.GoToNextState();
                    }
                    else
                    {
                        this.DelegateImplementation.QuizReachedComponent(this, this.OutroComponent);
                    }
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_CompleteQuiz, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_Continue, () =>
                    {
                        return ShouldShowContinueUI;
                    }),
                    new ValroBex.Core.StateMachine.Transition(StateIndex_End, () =>
                    {
                        return !ShouldShowContinueUI;
                    }),
                }, () =>
                {
                    // Raised on both the continue and the direct-end path, before the continue UI
                    // is shown.
                    if (OnQuizCompleted != null)
                    {
                        OnQuizCompleted.Invoke(this);
                    }
                    _stateMachineQuiz.GoToNextState();
                }),
                new ValroBex.Core.StateMachine.State(StateIndex_Continue, new Core.Array<ValroBex.Core.StateMachine.Transition>()
                {
                    new ValroBex.Core.StateMachine.Transition(StateIndex_End),
                }, () =>
                {
                    this.DelegateImplementation.QuizRequestForContinueUI(this);
                }),
            };

            var endState = new ValroBex.Core.StateMachine.State(StateIndex_End);

            this._stateMachineQuiz = new ValroBex.Core.StateMachine.FiniteStateMachine(initialState, normalStates, endState);
            // Reaching the end state reports a normal, non-forced end.
            this._stateMachineQuiz.OnComplete += () =>
            {
                this.OnQuizEnded?.Invoke(this, false);
            };
        }
    }

    public sealed class CommentQuiz : AbstractQuiz
    {
        public CommentQuiz(AbstractQuizDelegate delegateImplementation) : base(delegateImplementation) { }

        public override QuizType Type => QuizType.Comment;
        public override bool ShouldShowInputUI => false;
        public override bool ShouldPlayTarget => true;

        /// <summary>
        /// Always accepted; with no input UI and the default _isInputCorrect the success branch is
        /// taken even if this is never called.
        /// </summary>
        public override void AnalyzeInput(string userInput)
        {
            this.InputAnalysisEnded(true);
        }
    }

    public sealed class ExaminationQuiz : AbstractQuiz
    {
        public ExaminationQuiz(AbstractQuizDelegate delegateImplementation) : base(delegateImplementation) { }

        public override QuizType Type => QuizType.Examination;
        public override bool ShouldShowInputUI => true;
        public override bool ShouldPlayTarget => false;

        public override void AnalyzeInput(string userInput)
        {
            var preparedUserInput = userInput.ToLower();
            // Only the target is trimmed of leading and trailing dots, spaces, question and
            // exclamation marks; the user input is only lowered, so "Bonjour!" becomes "bonjour"
            // while input punctuation still counts.
            var preparedTargetComponentText = this.TargetComponent.Text.ToLower().Trim(new char[] { '.', ' ', '?', '!' });

            var leveshteinDist = ValroBex.Foundation.Extensions.StringExtension.LevenshteinDistance(
                preparedUserInput,
                preparedTargetComponentText);

            var maxLength = Math.Max(preparedUserInput.Length, preparedTargetComponentText.Length);

            // The score is one minus the distance over the longer length; a distance of 2 against
            // an 8-character target scores 0.75.
            var similarity = 1.0 - (double)leveshteinDist / (double)maxLength;

            // A distance of exactly 1 passes at any score, so "ab" against target "a" scores 0.5
            // but passes; otherwise the score must reach 0.75, so a distance of 3 on 8 characters,
            // scoring 0.625, fails.
            this.InputAnalysisEnded(leveshteinDist == 1 || similarity >= 0.75);
        }
    }

    public sealed class ImitatingQuiz : AbstractQuiz
    {
        /// <summary>
        /// Judged exactly as ExaminationQuiz, but the target is presented and waits for Continue
        /// before the input UI appears.
        /// </summary>
        public ImitatingQuiz(AbstractQuizDelegate delegateImplementation) : base(delegateImplementation) { }

        public override QuizType Type => QuizType.Imitate;
        public override bool ShouldShowInputUI => true;
        public override bool ShouldPlayTarget => true;

        public override void AnalyzeInput(string userInput)
        {
            var preparedUserInput = userInput.ToLower();
            var preparedTargetComponentText = this.TargetComponent.Text.ToLower().Trim(new char[] { '.', ' ', '?', '!' });

            var leveshteinDist = ValroBex.Foundation.Extensions.StringExtension.LevenshteinDistance(
                preparedUserInput,
                preparedTargetComponentText);

            var maxLength = Math.Max(preparedUserInput.Length, preparedTargetComponentText.Length);

            var similarity = 1.0 - (double)leveshteinDist / (double)maxLength;

            // Same threshold as the examination quiz: one edit always passes, otherwise at least
            // 0.75 similarity is needed.
            this.InputAnalysisEnded(leveshteinDist == 1 || similarity >= 0.75);
        }
    }

    public sealed class ObserveQuiz : AbstractQuiz
    {
        public ObserveQuiz(AbstractQuizDelegate delegateImplementation) : base(delegateImplementation) { }

        public override QuizType Type => QuizType.Observe;
        public override bool ShouldShowInputUI => false;
        public override bool ShouldPlayTarget => true;

        /// <summary>
        /// With no input UI and ShouldPlayTarget true, the flow waits only on Continue calls, and
        /// any call here still counts as success.
        /// </summary>
        public override void AnalyzeInput(string userInput)
        {
            this.InputAnalysisEnded(true); // Observe quizes don't need user input
        }
    }
}
