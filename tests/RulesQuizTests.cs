// Rules the lesson jobs rest on: the state machine, the quiz kinds and a LearningLesson built from its JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValroBex.BelviFen.Lesson;
using ValroBex.BelviFen.Lesson.Quiz;
using ValroBex.Core;
using ValroBex.Core.Models.Output;
using ValroBex.Core.StateMachine;
using Xunit;

public class RulesQuizTests : RulesDataFolder
{
    // Records the calls; Play answers as a scene manager: Continue after an output, the user's text at the input UI.
    private sealed class Recorder : AbstractQuizDelegate, LessonDelegate
    {
        public readonly List<string> Calls = new List<string>();
        private readonly Queue<bool> _next = new Queue<bool>(); // true: the input UI

        public void Add(string call) => Calls.Add(call);
        private void Wait(string call, bool input = false) { Calls.Add(call); _next.Enqueue(input); }
        private static string F(OutputData data) => Path.GetFileName(data[0].OutputAudioPath);

        public void Play(Action<string> go, params string[] answers)
        {
            var queue = new Queue<string>(answers);
            while (_next.Count > 0 && (!_next.Peek() || queue.Count > 0)) go(_next.Dequeue() ? queue.Dequeue() : null);
        }

        public void QuizRequestForSpawn(AbstractQuiz quiz, string name) => Add("spawn:" + name);
        public void QuizRequestForInputUI(AbstractQuiz quiz) => Wait("input", true);
        public void QuizRequestForContinueUI(AbstractQuiz quiz) => Wait("continue");
        public void QuizReachedComponent(AbstractQuiz quiz, QuizComponent c) { if (c.IsTarget && !quiz.ShouldPlayTarget) Add("show " + c.Text); else Wait("out " + c.Text); }
        public void QuizReachedSuccess(AbstractQuiz quiz) => Wait("ok");
        public void QuizReachedRetry(AbstractQuiz quiz) => Wait("retry");

        public void lessonRequestsObject(string name) => Add("spawn:" + name);
        public void lessonRequestsInputUI() => Wait("input", true);
        public void lessonRequestsContinueUI() => Wait("continue");
        public void lessonRequestsOutputData(AbstractLesson lesson, OutputData data, bool isTarget)
        {
            var call = (F(data) + " " + data[0].OutputTextTarget).Trim();
            if (isTarget && !data.ShouldPlayAudio) Add("show " + call); else Wait("out " + call);
        }
        public void lessonReachedSuccess(AbstractLesson lesson, OutputData data) => Wait("ok " + F(data));
        // Without a feedback the lesson goes on by itself.
        public void lessonReachedRetry(AbstractLesson lesson, OutputData data) { if (data == null) Add("retry"); else Wait("retry " + F(data)); }
        public void lessonReachedNextStep(AbstractLesson lesson, QuizType type, int index, bool skipped = false) => Add($"next {type}{index}");
        public void lessonAddedSuggestions(AbstractLesson lesson, List<OutputData> suggestions) { }
    }

    [Fact]
    public void StateMachineTakesFirstHoldingTransitionAndCompletes()
    {
        var (open, entered) = (false, new List<int>());
        var machine = new FiniteStateMachine(
            new State(1, new Array<Transition> { new Transition(9, () => open), new Transition(2) }, () => entered.Add(1)),
            new List<State> { new State(2, new Array<Transition> { new Transition(1, () => open) }, () => entered.Add(2)) },
            new State(9, null, () => entered.Add(9)));
        machine.OnComplete += () => entered.Add(-1);

        machine.Start();
        machine.GoToNextState(); // closed: the second transition
        machine.GoToNextState(); // none holds: stays
        open = true;
        machine.GoToNextState();
        machine.GoToNextState(); // both hold: the first, to the end
        machine.GoToNextState(); // nothing after the end
        Assert.Equal(new[] { 1, 2, 1, 9, -1 }, entered);
    }

    private static List<string> PlayQuiz(string kind, string target, params string[] answers)
    {
        var recorder = new Recorder();
        AbstractQuiz quiz = kind switch
        {
            "O" => new ObserveQuiz(recorder), "C" => new CommentQuiz(recorder), "I" => new ImitatingQuiz(recorder), _ => new ExaminationQuiz(recorder),
        };
        quiz.MotherComponent.Text = "M";
        quiz.TargetComponent = new QuizComponent(true) { Text = target };
        quiz.OnQuizEnded += (q, skipped) => recorder.Add("ended");
        quiz.Start();
        recorder.Play(text => { if (text == null) quiz.Continue(); else quiz.AnalyzeInput(text); }, answers);
        return recorder.Calls;
    }

    [Theory]
    [InlineData("O", "", "spawn:|out M|out T|ok|continue|ended")]
    [InlineData("C", "", "spawn:|out M|out T|ok|continue|ended")]
    [InlineData("I", "xy|T", "spawn:|out M|out T|input|retry|out T|input|ok|continue|ended")]
    [InlineData("E", "xy|T", "spawn:|out M|show T|input|retry|show T|input|ok|continue|ended")]
    public void QuizKindsAskInputOnlyWhenNeededAndRetryTheTarget(string kind, string answers, string calls)
    {
        Assert.Equal(calls.Split('|'), PlayQuiz(kind, "T", answers.Split('|', StringSplitOptions.RemoveEmptyEntries)));
    }

    [Theory]
    [InlineData("AbCd?!", "aBcD", true)]        // case and end punctuation do not count
    [InlineData("ab", "a", true)]              // distance 1, although similarity is 0.5
    [InlineData("abcdefgh", "abcdefxy", true)] // similarity 0.75
    [InlineData("abcdefgh", "abcdexyz", false)] // similarity 0.625
    [InlineData("ab", "xy", false)]            // distance 2 on a short word
    public void ExaminationAndImitatingAcceptDistanceOneOrSimilarityFromThreeQuarters(string target, string answer, bool accepted)
    {
        foreach (var calls in new[] { "E", "I" }.Select(kind => PlayQuiz(kind, target, answer)))
            Assert.Equal(accepted ? "ok" : "retry", calls[calls.IndexOf("input") + 1]);
    }

    private static (LearningLesson, Recorder) StartLesson(bool skipFirstQuiz)
    {
        var recorder = new Recorder();
        var lesson = new LearningLesson("""
        { "id": "7", "version": 3, "baseURL": "http://x/", "quizzes": [
          { "quizType": "O", "continue": true, "spawnItem": "car", "mother": { "url": "a/m1.mp3", "text": "Auto" },
            "target": { "url": "a/t1.mp3", "text": "A car.", "phonetic": "ɐ kˈɑː" } },
          { "quizType": "I", "continue": false, "spawnItem": "", "mother": { "url": "a/m2.mp3", "text": "Sprich" },
            "target": { "url": "a/t2.mp3", "text": "Red car" } },
          { "quizType": "E", "continue": false, "spawnItem": "wheel", "mother": { "url": "a/m3.mp3", "text": "Rad?" },
            "target": { "url": "a/t3.mp3", "text": "<b>Wheel</b>" }, "outro": { "url": "a/o3.mp3", "text": "Toll!" } } ],
          "correctFeedback": [ { "quizType": "I", "url": "a/fine.mp3" } ], "wrongFeedback": [ { "quizType": "I", "url": "a/again.mp3" } ] }
        """) { delegateImplementation = recorder };
        lesson.OnLessonCompleted += l => recorder.Add("completed");
        lesson.OnLessonEnded += l => recorder.Add("ended");
        lesson.StartLesson(skipFirstQuiz);
        return (lesson, recorder);
    }

    [Fact]
    public void LearningLessonPlaysQuizzesAndFeedbacksToTheEnd()
    {
        var (lesson, recorder) = StartLesson(false);
        recorder.Play(text => { if (text == null) lesson.Continue(); else lesson.Continue(text); }, "hello", "red car", "bicycle", "wheel");

        Assert.Equal(new[]
        {
            "spawn:car", "out m1", "out t1 A car.", "continue", "next Observe1",
            "spawn:", "out m2", "out t2 Red car", "input", "retry again", "out t2 Red car", "input", "ok fine", "next Imitate2",
            "spawn:wheel", "out m3", "show t3 Wheel", "input", "retry", "show t3 Wheel", "input", "out o3", "completed", "ended",
        }, recorder.Calls);
        Assert.Equal("car=A car./ɐ kˈɑː wheel=Wheel/", string.Join(" ", lesson.ObjectsTargetName.Select(o => $"{o.Key}={o.Value.TargetName}/{o.Value.PhoneticName}")));
    }

    [Fact]
    public void LearningLessonCanSkipTheFirstQuiz()
    {
        var (lesson, recorder) = StartLesson(true);
        Assert.Equal(new[] { "spawn:", "out m2" }, recorder.Calls);
        Assert.Equal(2, lesson.CurrentQuizIndex);
    }
}
