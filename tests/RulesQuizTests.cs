// Rules the lesson jobs rest on: the state machine, the quiz kinds and a LearningLesson built from its JSON.
using System;
using System.Collections.Generic;
using System.IO;
using ValroBex.BelviFen.Lesson;
using ValroBex.BelviFen.Lesson.Quiz;
using ValroBex.Core;
using ValroBex.Core.Models.Output;
using ValroBex.Core.StateMachine;
using Xunit;

public class RulesQuizTests : RulesDataFolder
{
    /// <summary>Records the calls and answers them the way a scene manager would: Continue after an output, text at the input UI.</summary>
    private sealed class Recorder : AbstractQuizDelegate, LessonDelegate
    {
        public readonly List<string> Calls = new List<string>();
        private readonly Queue<bool> _next = new Queue<bool>(); // true: wants the user's text

        public void Add(string call) => Calls.Add(call);
        private void Wait(string call) { Calls.Add(call); _next.Enqueue(false); }
        private void Ask() { Calls.Add("input"); _next.Enqueue(true); }

        public void Play(Action<string> go, params string[] answers)
        {
            var queue = new Queue<string>(answers);
            while (_next.Count > 0)
            {
                if (!_next.Dequeue()) go(null);
                else if (queue.Count > 0) go(queue.Dequeue());
                else return;
            }
        }

        private static string File(OutputData data) => Path.GetFileName(data[0].OutputAudioPath);

        public void QuizRequestForSpawn(AbstractQuiz quiz, string objectToSpawn) => Add("spawn:" + objectToSpawn);
        public void QuizRequestForInputUI(AbstractQuiz quiz) => Ask();
        public void QuizRequestForContinueUI(AbstractQuiz quiz) => Wait("continue");
        public void QuizReachedComponent(AbstractQuiz quiz, QuizComponent c)
        {
            if (c.IsTarget && !quiz.ShouldPlayTarget) Add("show " + c.Text); else Wait("out " + c.Text);
        }
        public void QuizReachedSuccess(AbstractQuiz quiz) => Wait("ok");
        public void QuizReachedRetry(AbstractQuiz quiz) => Wait("retry");

        public void lessonRequestsObject(string objectName) => Add("spawn:" + objectName);
        public void lessonRequestsInputUI() => Ask();
        public void lessonRequestsContinueUI() => Wait("continue");
        public void lessonRequestsOutputData(AbstractLesson lesson, OutputData data, bool isTarget)
        {
            var call = (File(data) + " " + data[0].OutputTextTarget).Trim();
            if (isTarget && !data.ShouldPlayAudio) Add("show " + call); else Wait("out " + call);
        }
        public void lessonReachedSuccess(AbstractLesson lesson, OutputData data) => Wait("ok " + File(data));
        // Without a feedback the lesson goes on by itself.
        public void lessonReachedRetry(AbstractLesson lesson, OutputData data) { if (data == null) Add("retry"); else Wait("retry " + File(data)); }
        public void lessonReachedNextStep(AbstractLesson lesson, QuizType quizType, int quizIndex, bool skipped = false) => Add($"next {quizType}{quizIndex}");
        public void lessonAddedSuggestions(AbstractLesson lesson, List<OutputData> suggestions) => Add("suggestions");
    }

    [Fact]
    public void StateMachineTakesTheFirstTransitionWhoseConditionHoldsAndCompletesAtTheEnd()
    {
        var open = false;
        var entered = new List<int>();
        var completions = 0;
        var machine = new FiniteStateMachine(
            new State(1, new Array<Transition> { new Transition(9, () => open), new Transition(2) }, () => entered.Add(1)),
            new List<State> { new State(2, new Array<Transition> { new Transition(1, () => open) }, () => entered.Add(2)) },
            new State(9, null, () => entered.Add(9)));
        machine.OnComplete += () => completions++;

        machine.Start();
        machine.GoToNextState(); // closed: the second transition
        machine.GoToNextState(); // no transition holds: stays
        open = true;
        machine.GoToNextState();
        Assert.Equal(0, completions);
        machine.GoToNextState(); // both hold: the first, to the end
        machine.GoToNextState(); // nothing after the end

        Assert.Equal(new[] { 1, 2, 1, 9 }, entered);
        Assert.Equal(1, completions);
        Assert.True(machine.IsComplete);
    }

    private static AbstractQuiz Quiz(string kind, string target, Recorder recorder)
    {
        AbstractQuiz quiz = kind switch
        {
            "O" => new ObserveQuiz(recorder), "C" => new CommentQuiz(recorder),
            "I" => new ImitatingQuiz(recorder), _ => new ExaminationQuiz(recorder),
        };
        quiz.MotherComponent.Text = "Sag es.";
        quiz.TargetComponent = new QuizComponent(true) { Text = target };
        quiz.OnQuizEnded += (q, skipped) => recorder.Add("ended");
        return quiz;
    }

    [Theory]
    [InlineData("O", "", "spawn:|out Sag es.|out Ziel|ok|continue|ended")]
    [InlineData("C", "", "spawn:|out Sag es.|out Ziel|ok|continue|ended")]
    [InlineData("I", "nein|Ziel", "spawn:|out Sag es.|out Ziel|input|retry|out Ziel|input|ok|continue|ended")]
    [InlineData("E", "nein|Ziel", "spawn:|out Sag es.|show Ziel|input|retry|show Ziel|input|ok|continue|ended")]
    public void QuizKindsAskForInputOnlyWhenTheyNeedItAndAWrongAnswerGoesBackToTheTarget(string kind, string answers, string calls)
    {
        var recorder = new Recorder();
        var quiz = Quiz(kind, "Ziel", recorder);
        quiz.Start();
        recorder.Play(text => { if (text == null) quiz.Continue(); else quiz.AnalyzeInput(text); }, answers.Split('|', StringSplitOptions.RemoveEmptyEntries));
        Assert.Equal(calls.Split('|'), recorder.Calls);
    }

    [Theory]
    [InlineData("AbCd?!", "aBcD", true)]      // case and end punctuation do not count
    [InlineData("ab", "a", true)]              // distance 1, although similarity is 0.5
    [InlineData("abcdefgh", "abcdefxy", true)] // similarity 0.75
    [InlineData("abcdefgh", "abcdexyz", false)] // similarity 0.625
    [InlineData("ab", "xy", false)]            // distance 2 on a short word
    public void ExaminationAndImitatingAcceptDistanceOneOrSimilarityFromThreeQuarters(string target, string answer, bool accepted)
    {
        foreach (var kind in new[] { "E", "I" })
        {
            var recorder = new Recorder();
            var quiz = Quiz(kind, target, recorder);
            quiz.Start();
            recorder.Play(text => { if (text == null) quiz.Continue(); else quiz.AnalyzeInput(text); }, answer);
            Assert.Equal(accepted ? "ok" : "retry", recorder.Calls[recorder.Calls.IndexOf("input") + 1]);
        }
    }

    private const string LessonJson = """
    {
      "id": "7", "version": 3, "baseURL": "http://x/",
      "quizzes": [
        { "quizType": "O", "continue": true, "spawnItem": "car",
          "mother": { "url": "a/m1.mp3", "text": "Schau, ein Auto." },
          "target": { "url": "a/t1.mp3", "text": "A car.", "phonetic": "ɐ kˈɑː" } },
        { "quizType": "I", "continue": false, "spawnItem": "",
          "mother": { "url": "a/m2.mp3", "text": "Sprich nach." },
          "target": { "url": "a/t2.mp3", "text": "The car is red." } },
        { "quizType": "E", "continue": false, "spawnItem": "wheel",
          "mother": { "url": "a/m3.mp3", "text": "Rad?" },
          "target": { "url": "a/t3.mp3", "text": "<b>Wheel</b>" },
          "outro": { "url": "a/o3.mp3", "text": "Toll!" } }
      ],
      "correctFeedback": [ { "quizType": "I", "url": "a/fine.mp3" } ],
      "wrongFeedback": [ { "quizType": "I", "url": "a/again.mp3" } ],
      "inputFeedback": [ { "url": "a/nomic.mp3" } ]
    }
    """;

    private static (LearningLesson, Recorder) StartLesson(bool skipFirstQuiz)
    {
        var recorder = new Recorder();
        var lesson = new LearningLesson(LessonJson) { delegateImplementation = recorder };
        lesson.OnLessonCompleted += l => recorder.Add("completed");
        lesson.OnLessonEnded += l => recorder.Add("ended");
        lesson.StartLesson(skipFirstQuiz);
        return (lesson, recorder);
    }

    [Fact]
    public void LearningLessonPlaysItsQuizzesWithTheirFeedbacksToTheEnd()
    {
        var (lesson, recorder) = StartLesson(false);
        recorder.Play(text => { if (text == null) lesson.Continue(); else lesson.Continue(text); },
            "hello", "the car is red", "bicycle", "wheel");

        Assert.Equal(new[]
        {
            "spawn:car", "out m1", "out t1 A car.", "continue", "next Observe1",
            "spawn:", "out m2", "out t2 The car is red.", "input", "retry again", "out t2 The car is red.", "input", "ok fine", "next Imitate2",
            "spawn:wheel", "out m3", "show t3 Wheel", "input", "retry", "show t3 Wheel", "input", "out o3", "completed", "ended",
        }, recorder.Calls);
        Assert.Equal(new[] { "car", "wheel" }, lesson.ObjectsTargetName.Keys);
        Assert.Equal(("A car.", "ɐ kˈɑː"), (lesson.ObjectsTargetName["car"].TargetName, lesson.ObjectsTargetName["car"].PhoneticName));
        Assert.Equal("http://x/a/nomic.mp3", lesson.NoMicrophoneAudioFeedback.url);
    }

    [Fact]
    public void LearningLessonSkippingTheFirstQuizStartsAtTheSecond()
    {
        var (lesson, recorder) = StartLesson(true);
        Assert.Equal(new[] { "spawn:", "out m2" }, recorder.Calls);
        Assert.Equal(2, lesson.CurrentQuizIndex);
    }
}
