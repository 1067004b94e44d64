using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using ValroBex.BelviFen.Lesson.Quiz;
using ValroBex.Core.Models.Output;
using ValroBex.SpawnObjects;
using ValroBex.Core.Lesson;
using ValroBex.Core;
using ValroBex.Foundation;

namespace ValroBex.BelviFen.Lesson
{
    /// <summary>
    /// Lesson that presents a series of quizzes configured inside the AR Lesson Json.
    /// </summary>
    public sealed class LearningLesson : AbstractLesson, AbstractQuizDelegate
    {
        #region Fields
        /// <summary>
        /// Dictionary containing the objects that should be spawned in the lesson and the main target name that they contain.
        /// </summary>
        public Dictionary<string, ObjectName> ObjectsTargetName;

        #region Private Fields
        /// <summary>
        /// Used to start a quiz when it is ready to be played in case a lesson is trying to be started before it is fully initialized.
        /// </summary>
        private bool _shouldStartWhenReady = false;
        /// <summary>
        /// Holds all the quizzes that this lesson will go through.
        /// </summary>
        private List<AbstractQuiz> _quizzes = new List<AbstractQuiz>();
        /// <summary>
        /// Holds all the correct feedback components that can be randomly chosen throughout the lesson
        /// </summary>
        List<Feedback> correctFeedbacks = new List<Feedback>();
        /// <summary>
        /// Holds all the wrong feedback components that can be randomly chosen throughout the lesson
        /// </summary>
        List<Feedback> wrongFeedbacks = new List<Feedback>();
        #endregion //Private Fields

        #endregion //Fields

        #region Properties
        public override LessonType LessonType { get { return LessonType.Learning; } }
        /// <summary>
        /// Returns the Quiz being played at the moment.
        /// </summary>
        public AbstractQuiz CurentQuiz { get; private set; }
        /// <summary>
        /// Overrides the CurrentQuizIndex property to return the quiz index from the CurrentQuiz.
        /// </summary>
        public override int CurrentQuizIndex
        {
            get
            {
                return CurentQuiz.QuizIndex;
            }
        }
        /// <summary>
        /// Overrides the CurrentQuizType to return the quiz type from the CurrentQuiz.
        /// </summary>
        public override QuizType CurrentQuizType
        {
            get
            {
                return CurentQuiz.Type;
            }
        }
        #endregion //Properties

        #region Constructors
        /// <summary>
        /// Public constructor for a Learning Lesson,
        /// builds the Learning Lesson from the Json data
        /// </summary>
        /// <param name="lessonJsonData">The Json Data used to create the lesson</param>
        public LearningLesson(string lessonJsonData)
        {
            CreateLessson(lessonJsonData);
        }
        #endregion //Contructors

        #region Public Methods
        /// <summary>
        /// Start Playing the lesson.
        /// </summary>
        public override void StartLesson(bool skipFirstQuiz = false)
        {
            base.StartLesson(skipFirstQuiz);
            if (skipFirstQuiz)
            {
                try
                {
                    CurentQuiz = _quizzes[1];
                }
                catch (Exception e)
                {
                    DebugHelper.LogError(e, string.Empty);
                }
            }
            if (CurentQuiz != null)
            {
                CurentQuiz.Start();
                ExecuteLessonStarted();
            }
            else
            {
                _shouldStartWhenReady = true;
            }
        }
        /// <summary>
        /// Receives user input, analyzes it and passes it to the current quiz for evaluation.
        /// </summary>
        /// <param name="userInput">User input in the form of a string</param>
        public override void Continue(string userInput)
        {
            CurentQuiz.AnalyzeInput(userInput);
        }

        public void Skip()
        {
            CurentQuiz.ForceEnd();
        }
        #endregion //Public Methods

        #region IQuizDelegate Implementation
        /// <summary>
        /// Implementation of the Quiz Delegate request for spawn object.
        /// </summary>
        /// <param name="quiz"></param>
        /// <param name="objectToSpawn"></param>
        public void QuizRequestForSpawn(AbstractQuiz quiz, string objectToSpawn)
        {
            delegateImplementation.lessonRequestsObject(objectToSpawn);
        }
        /// <summary>
        /// Implementation of the Quiz Delegate request for input UI.
        /// </summary>
        public void QuizRequestForInputUI(AbstractQuiz quiz)
        {
            delegateImplementation.lessonRequestsInputUI();
        }
        /// <summary>
        /// Implementation of the Quiz Delegate request for continue UI.
        /// </summary>
        public void QuizRequestForContinueUI(AbstractQuiz quiz)
        {
            delegateImplementation.lessonRequestsContinueUI();
        }
        /// <summary>
        /// Implementation of the Quiz Delegate method to output data from quiz components.
        /// </summary>
        /// <param name="quiz"></param>
        /// <param name="quizComponent"></param>
        public void QuizReachedComponent(AbstractQuiz quiz, QuizComponent quizComponent)
        {
            string text = quizComponent.IsTarget ? quizComponent.Text : string.Empty;
            OutputData outputData = new OutputData()
            {
                new OutputDataComponent()
                {
                    AnimationName = quizComponent.AnimationName,
                    EmotionName = quizComponent.EmotionName,
                    OutputTextTarget = text,
                    OutputPhoneticTextTarget = quizComponent.Phonetic,
                    OutputAudioURL = quizComponent.AudioURL,
                    OutputAudioPath = quizComponent.AudioPath
                },
            };
            if (quizComponent.IsTarget)
            {
                outputData.ShouldPlayAudio = quiz.ShouldPlayTarget;
            }

            delegateImplementation.lessonRequestsOutputData(this, outputData ,quizComponent.IsTarget);
        }

        /// <summary>
        /// Implementation of the Quiz Delegate method to signal that the quiz was successfully completed.
        /// </summary>
        /// <param name="quiz"></param>
        public void QuizReachedSuccess(AbstractQuiz quiz)
        {
            if (correctFeedbacks.Count > 0)
            {
                List<Feedback> possibleFeedbacks = correctFeedbacks.FindAll(feedback => feedback.QuizType == quiz.Type);

                if (possibleFeedbacks.Count > 0)
                {
                    Feedback feedback = possibleFeedbacks[new System.Random().Next(possibleFeedbacks.Count)];
                    delegateImplementation.lessonReachedSuccess(this, new OutputData()
                    {
                        new OutputDataComponent()
                        {
                            OutputAudioURL = feedback.url,
                            OutputAudioPath = feedback.AudioPath
                        }
                    });
                }
                else
                {
                    Continue(string.Empty);
                }
            }
            else
            {
                Continue(string.Empty);
            }
        }

        /// <summary>
        /// Implementation of the Quiz Delegate method to signal that the quiz reached a point where it needs to be retried.
        /// </summary>
        /// <param name="quiz"></param>
        public void QuizReachedRetry(AbstractQuiz quiz)
        {
            if (wrongFeedbacks.Count > 0)
            {
                List<Feedback> possibleFallbacks = wrongFeedbacks.FindAll(feedback => feedback.QuizType == quiz.Type);

                RequestFallback(possibleFallbacks);
            }
            else
            {
                Continue(string.Empty);
            }
        }

        private void RequestFallback(List<Feedback> feedbacks)
        {
            if (feedbacks.Count > 0)
            {
                Feedback feedback = feedbacks[new System.Random().Next(feedbacks.Count)];

                delegateImplementation.lessonReachedRetry(this, new OutputData()
                {
                    new OutputDataComponent()
                    {
                        OutputAudioURL = feedback.url,
                        OutputAudioPath = feedback.AudioPath
                    }
                });
            }
            else
            {
                delegateImplementation.lessonReachedRetry(this, null);
                Continue(string.Empty);
            }
        }
        #endregion //IQuizDelegate Implementation

        #region Private Methods
        /// <summary>
        /// Against all warnings this is a async void method.
        /// Exceptions won't propagate to the caller of this method.
        /// </summary>
        /// <param name="lessonJsonData"></param>
        private async void CreateLessson(string lessonJsonData)
        {
            ObjectsTargetName = new Dictionary<string, ObjectName>();

            JObject lesson = JObject.Parse(lessonJsonData);
            JArray quizzes = (JArray)lesson["quizzes"];
            string baseURL = (string)lesson["baseURL"];
            Version = (int)lesson["version"];

            string id = (string)lesson["id"];
            JArray noMicrophoneFeedback = (JArray)lesson["inputFeedback"] ?? new JArray();
            foreach (var feedback in noMicrophoneFeedback)
            {
                var url = (string)feedback["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    _noMicrophoneAudioFeedbacks.Add(new Feedback()
                    {
                        Text = (string)feedback["text"],
                        url = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url)
                    });
                }
            }

            Regex htmlTagSanitizer = new Regex("(<[a-zA-Z0-9=\\-\\/\\\"\\\\ ]*>)*");

            for (int i = 0; i < quizzes.Count; i++)
            {
                JToken quiz = quizzes[i];
                QuizType type = DecodeQuizType((string)quiz["quizType"]);

                AbstractQuiz abstractQuiz = null;
                switch (type)
                {
                    case QuizType.Observe:
                        abstractQuiz = new ObserveQuiz(this);
                        break;
                    case QuizType.Imitate:
                        abstractQuiz = new ImitatingQuiz(this);
                        break;
                    case QuizType.Examination:
                        abstractQuiz = new ExaminationQuiz(this);
                        break;
                    case QuizType.Comment:
                        abstractQuiz = new CommentQuiz(this);
                        break;
                }

                abstractQuiz.QuizIndex = i + 1;

                //Mother Component is in all stages, always there
                var mother = quiz["mother"];
                string url = (string)mother["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    abstractQuiz.MotherComponent = new QuizComponent()
                    {
                        AnimationName = (string)mother["animation"],
                        EmotionName = (string)mother["emotion"],
                        AudioURL = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url)
                    };
                }

                //Text and phonetic are optional
                if (!string.IsNullOrEmpty((string)mother["text"]))
                {
                    abstractQuiz.MotherComponent.Text = htmlTagSanitizer.Replace((string)mother["text"], string.Empty).Trim();
                }
                if (!string.IsNullOrEmpty((string)mother["phonetic"]))
                {
                    abstractQuiz.MotherComponent.Phonetic = htmlTagSanitizer.Replace((string)mother["phonetic"], string.Empty).Trim();
                }

                //Target is optional it comes with url
                var target = quiz["target"];
                url = (string)target?["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    abstractQuiz.TargetComponent = new QuizComponent()
                    {
                        AnimationName = (string)target?["animation"],
                        EmotionName = (string)target?["emotion"],
                        AudioURL = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url),
                        IsTarget = true
                    };
                }

                //Text and phonetic are optional
                if (!string.IsNullOrEmpty((string)target?["text"]))
                {
                    abstractQuiz.TargetComponent.Text = htmlTagSanitizer.Replace((string)target?["text"], string.Empty).Trim();
                }

                if (!string.IsNullOrEmpty((string)target?["phonetic"]))
                {
                    abstractQuiz.TargetComponent.Phonetic = htmlTagSanitizer.Replace((string)target?["phonetic"], string.Empty).Trim();
                }
                //Outro is always on all quizzes
                var outro = quiz["outro"];
                url = (string)outro?["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    abstractQuiz.OutroComponent = new QuizComponent()
                    {
                        AnimationName = (string)outro?["animation"],
                        EmotionName = (string)outro?["emotion"],
                        AudioURL = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url)
                    };
                }

                //Text and phonetic are optional
                if (!string.IsNullOrEmpty((string)outro?["text"]))
                {
                    abstractQuiz.OutroComponent.Text = htmlTagSanitizer.Replace((string)outro?["text"], string.Empty).Trim();
                }

                if (!string.IsNullOrEmpty((string)outro?["phonetic"]))
                {
                    abstractQuiz.OutroComponent.Phonetic = htmlTagSanitizer.Replace((string)outro?["phonetic"], string.Empty).Trim();
                }
                abstractQuiz.ShouldShowContinueUI = (bool)quiz["continue"];
                abstractQuiz.ObjectToSpawnName = (string)quiz["spawnItem"];

                _quizzes.Add(abstractQuiz);

                if (!string.IsNullOrEmpty(abstractQuiz.ObjectToSpawnName) &&
                    !ObjectsTargetName.ContainsKey(abstractQuiz.ObjectToSpawnName))
                {
                    ObjectsTargetName.Add(abstractQuiz.ObjectToSpawnName, new ObjectName(abstractQuiz.TargetComponent.Text, abstractQuiz.TargetComponent.Phonetic));
                }
            }
            var correctFeedbacksJson = lesson.Value<JArray>("correctFeedback") ?? new JArray();
            foreach (var correctFeedback in correctFeedbacksJson)
            {
                string quizType = (string)correctFeedback["quizType"];
                string url = (string)correctFeedback["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    correctFeedbacks.Add(new Feedback()
                    {
                        Text = (string)correctFeedback["text"],
                        url = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url),
                        QuizType = DecodeQuizType(quizType)
                    });
                }
            }
            var wrongFeedbacksJson = lesson.Value<JArray>("wrongFeedback") ?? new JArray();
            foreach (var wrongFeedback in wrongFeedbacksJson)
            {
                string quizType = (string)wrongFeedback["quizType"];
                string url = (string)wrongFeedback["url"];
                if (!string.IsNullOrEmpty(url))
                {
                    wrongFeedbacks.Add(new Feedback()
                    {
                        Text = (string)wrongFeedback["text"],
                        url = string.Format("{0}{1}", baseURL, url),
                        AudioPath = GetAudioPath(id, url),
                        QuizType = DecodeQuizType(quizType)
                    });
                }
            }

            //Set Up the end of quiz event.
            for (int i = 0; i < _quizzes.Count - 1; i++)
            {
                AbstractQuiz quiz = _quizzes[i];
                AbstractQuiz nextQuiz = _quizzes[i + 1];
                quiz.OnQuizEnded += (abstractQuiz, skipped) =>
                {
                    AbstractQuiz previousQuiz = CurentQuiz;
                    CurentQuiz = nextQuiz;
                    delegateImplementation.lessonReachedNextStep(this, previousQuiz.Type, previousQuiz.QuizIndex, skipped);
                    CurentQuiz.Start();
                };
            }
            AbstractQuiz lastQuiz = _quizzes.Last();
            lastQuiz.OnQuizCompleted += (quiz) =>
            {
                IsCompleted = true;
                ExecuteLessonCompleted();
            };
            lastQuiz.OnQuizEnded += (abstractQuiz, skipped) =>
            {
                IsFinished = true;
                ExecuteLessonEnded();
            };

            CurentQuiz = _quizzes.First();
            if (_shouldStartWhenReady)
            {
                _shouldStartWhenReady = false;
                StartLesson();
            }
        }

        private QuizType DecodeQuizType(string quizzType)
        {
            switch (quizzType)
            {
                case "C":
                    return QuizType.Comment;
                case "O":
                    return QuizType.Observe;
                case "I":
                    return QuizType.Imitate;
                case "E":
                    return QuizType.Examination;
            }
            return QuizType.Observe;
        }

        private string GetAudioPath(string lessonId, string temporaryURL)
        {
            string path = temporaryURL.Split('/').LastOrDefault();
            path = path.Split('.')[0];
            return string.Format("{0}/{1}", AssetBundleHelper.GetARAudioPath(lessonId), path);
        }
        #endregion //Private Methods
    }
}
