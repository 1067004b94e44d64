using System.Collections.Generic;
using ValroBex.AR.Character;
using ValroBex.AR.Platform;
using ValroBex.AR.UI;
using ValroBex.BelviFen.Analytics;
using ValroBex.BelviFen.Lesson;
using ValroBex.BelviFen.Lesson.Quiz;
using ValroBex.BelviFen.Popups;
using ValroBex.BelviFen.UI;
using ValroBex.Core;
using ValroBex.Core.Factory;
using ValroBex.Core.Lesson;
using ValroBex.Core.Networking;
using ValroBex.Core.Models.Output;
using ValroBex.Core.Permissions;
using ValroBex.Core.SpeechRecognition;
using ValroBex.Core.SpeechRecognition.Base;
using ValroBex.Core.UI.Popups;
using ValroBex.Core.VibrationEngine;
using ValroBex.Core.VibrationEngine.Factory;
using ValroBex.Networking;
using UnityEngine;
using DebugHelper = ValroBex.Foundation.DebugHelper;

namespace ValroBex.AR.SceneManager
{
    /// <summary>
    /// The lesson scene: loads the lesson the host asked for, lets the user place the assistant on a surface
    /// and plays the lesson through her.
    /// </summary>
    public sealed class ARLessonSceneManager : ARSceneManager<ARLessonSceneManager>, LessonDelegate
    {
        #region Vars

        private const string LOG_LESSON_SUBTYPE_NAME = "Lesson scene";

        public Female Female;

        public ScanPopup ScanPopup;

        public DownloadProgressView DownloadProgressView;

        public SuggestionBar SuggestionBar;

        public QuitPopup QuitPopup;

        public FreeExperiencePopup FreeExperiencePopup;

        public ValroBex.UI.UITooltipView TooltipView;

        private AbstractLesson _lesson;
        private AbstractSpeechRecognizer _speechRecognizer;
        private GameObject _spawnedObject;
        private bool _shouldContinueAfterOutput;
        private bool _isSurfaceFound;
        private bool _isScanning;
        private ConnectionLostPopup _connectionLostPopup;

        #endregion

        #region Scene lifecycle

        protected override void SceneDidLoad()
        {
            base.SceneDidLoad();

            AutoMonoSingleton<UnitySessionManager>.Instance.StartSession();
            Female.AudioPlayer.OnAudioPlayerDidEndPlaying += HandleOutputDidEnd;
            Female.FemaleDidSpawn += HandleFemaleDidSpawn;
            ARSessionManager.Instance.ARSession.OnPlaneAdded += HandlePlaneAdded;
            ConnectionChecker.OnConnectionLost += HandleConnectionLost;
            ConnectionChecker.OnConnectionEstablished += HandleConnectionEstablished;
            ConnectionChecker.StartChecking();
            NetworkManager.OnReachabilityChanged += reachability => DebugHelper.Log($"Network reachability changed to {reachability}", LOG_LESSON_SUBTYPE_NAME);
            InputModule.OnSystemBack += () => QuitPopup.FadeInAnimation();
            QuitPopup.ButtonQuit.OnClickInteractable.AddListener(button => AutoMonoSingleton<UnitySessionManager>.Instance.StopSession(0));
            RequestCameraAndLoadLesson();
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();
            ConnectionChecker.StopChecking();
            ConnectionChecker.OnConnectionLost -= HandleConnectionLost;
            ConnectionChecker.OnConnectionEstablished -= HandleConnectionEstablished;
            _speechRecognizer?.Dispose();
        }

        private void HandleConnectionLost()
        {
            _connectionLostPopup = PopupManager.Instance.GetConnectionLostPopup();
        }

        private void HandleConnectionEstablished()
        {
            _connectionLostPopup?.FadeOutAnimation();
        }

        private async void RequestCameraAndLoadLesson()
        {
            if (!PermissionHelper.IsPermissionGranted(PermissionType.Camera))
            {
                // The popup fades out once the host grants the camera
                var popup = PopupManager.Instance.GetCameraPermissionPopup();
                await new WaitUntil(() => popup.RaycastTarget);
                await new WaitUntil(() => !popup.RaycastTarget);
            }

            LoadLesson();
        }

        private async void LoadLesson()
        {
            var lessonSettings = AutoMonoSingleton<LessonSettingsManager>.Instance;
            var downloads = new List<AssetBundleHelper.DownloadBundle>();
            try
            {
                _lesson = lessonSettings.LessonType == LessonType.ChatBot
                    ? (AbstractLesson)await LessonFactory.GetChatBot(lessonSettings.LessonId, UserSettingsHelper.MotherLanguage, UserSettingsHelper.TargetLanguage, UserSettingsHelper.AuthKey, UserSettingsHelper.UserAgent)
                    : await LessonFactory.GetLesson(lessonSettings.LessonId, UserSettingsHelper.MotherLanguage, UserSettingsHelper.TargetLanguage, UserSettingsHelper.AuthKey, downloads, false, UserSettingsHelper.UserAgent);
            }
            catch (LessonFactory.LessonNotAvailable exception)
            {
                DebugHelper.Log($"Lesson {exception.LessonId} is not available.", LOG_LESSON_SUBTYPE_NAME);
                FreeExperiencePopup.Exeption = exception;
                FreeExperiencePopup.FadeInAnimation();
                return;
            }
            catch (LessonFactory.LessonNotFound exception)
            {
                DebugHelper.LogError($"Lesson {exception.LessonId} was not found.", LOG_LESSON_SUBTYPE_NAME);
                AutoMonoSingleton<UnitySessionManager>.Instance.StopSession(404);
                return;
            }

            _lesson.delegateImplementation = this;
            _lesson.OnLessonCompleted += HandleLessonCompleted;
            _lesson.OnLessonEnded += lesson => AutoMonoSingleton<UnitySessionManager>.Instance.StopSession(0);
            Download(downloads);
        }

        private void Download(List<AssetBundleHelper.DownloadBundle> downloads)
        {
            var pending = downloads.Count;
            DownloadProgressView.Alpha = pending > 0 ? 1 : 0;
            if (pending == 0)
            {
                StartScanning();
            }

            foreach (var download in downloads)
            {
                var client = new WWWClient(download);
                client.OnDownloadCompleted += (wwwClient, bytes) =>
                {
                    pending--;
                    DownloadProgressView.Progress = (downloads.Count - pending) * 100 / downloads.Count;
                    if (pending > 0) return;
                    DownloadProgressView.FadeOutAnimation();
                    StartScanning();
                };
                client.OnDownloadError += (wwwClient, error) => AutoMonoSingleton<UnitySessionManager>.Instance.StopSession(500);
                client.StartDownload();
            }
        }

        private void StartScanning()
        {
            ScanPopup.Alpha = 1;
            _isScanning = true;
            if (_isSurfaceFound)
            {
                HandleSurfaceFound();
            }
        }

        private void HandlePlaneAdded(ARPlane plane)
        {
            ARSessionManager.Instance.ARSession.OnPlaneAdded -= HandlePlaneAdded;
            _isSurfaceFound = true;
            if (_isScanning)
            {
                HandleSurfaceFound();
            }
        }

        private void HandleSurfaceFound()
        {
            ScanPopup.FadeOutAnimation();
            Female.ShowHologram();
            Female.OnClickInteractable.AddListener(interactable => Female.SpawnFemale());
        }

        private void HandleFemaleDidSpawn()
        {
            DebugHelper.Log($"Starting lesson {_lesson.LessonID}", LOG_LESSON_SUBTYPE_NAME);
            ARSessionManager.Instance.HidePlanes();
            if (_lesson is ChatBotLesson chatBotLesson)
            {
                chatBotLesson.OnChatbotLessonDidFinishIntro += lesson => lesson.StartChatBot();
                chatBotLesson.OnChatbotLessonWillStartOutro += lesson => lesson.StartOutro();
                Female.ChangeOutfitTo(chatBotLesson.OutfitName, () => _lesson.StartLesson());
                return;
            }

            _lesson.StartLesson();
        }

        private void HandleLessonCompleted(AbstractLesson lesson)
        {
            var payload = AnalyticsHelper.GetPayloadForLessonComplete(lesson.CurrentQuizType.GetAbbreviation(), lesson.CurrentQuizIndex);
            AnalyticsHelper.SendLessonCompleteMessage(lesson.LessonID, lesson.LessonType, lesson.Version, payload);
        }

        private void HandleOutputDidEnd(int additionalFlags)
        {
            if (!_shouldContinueAfterOutput) return;
            _shouldContinueAfterOutput = false;
            _lesson.Continue();
        }

        private void ShowOutput(OutputData outputData, bool shouldContinue, bool shouldShowThinkingDots = false)
        {
            _shouldContinueAfterOutput = shouldContinue;
            Female.ShowOutputDatas(outputData, shouldShowThinkingDots: shouldShowThinkingDots);
        }

        private void Listen()
        {
            _speechRecognizer?.Dispose();
            _speechRecognizer = SpeechRecognizerFactory.SpeechRecognizerForLanguage(UserSettingsHelper.TargetLanguage);
            _speechRecognizer.RecognizerDidRecognizeFinal = text =>
            {
                if (_lesson.LessonType == LessonType.ChatBot)
                {
                    // The user's answer goes to the chat bot: blue dots until the Female prepares hers
                    Female.SpeechBubble.ShowThinkingDots();
                    Female.SpeechBubble.PlayBlueAnimation();
                }

                _lesson.Continue(text);
            };
            _speechRecognizer.StartRecognition();
        }

        #endregion

        #region LessonDelegate

        public async void lessonRequestsObject(string objectName)
        {
            if (string.IsNullOrEmpty(objectName)) return;

            var assetBundle = await AssetBundleHelper.LoadAssetBundle(objectName);
            if (assetBundle == null) return;

            var details = _spawnedObject ? _spawnedObject.GetComponent<ValroBex.Objects.DetailsManager>() : null;
            if (details) details.HideDetails();
            if (_spawnedObject) Destroy(_spawnedObject);
            var position = Female.PositionWorld + Female.Transform.forward * 0.5f;
            _spawnedObject = Instantiate(assetBundle.LoadAsset<GameObject>(objectName), position, Female.Transform.rotation);
            DebugHelper.Log($"Spawned {objectName} at {position}", LOG_LESSON_SUBTYPE_NAME);

            details = _spawnedObject.GetComponent<ValroBex.Objects.DetailsManager>();
            if (!details) return;
            details.SetTopTooltip(TooltipView);
            await new WaitForEndOfFrame(); // its Start has run
            details.ShowImageSprites();
        }

        public void lessonRequestsInputUI()
        {
            if (PermissionHelper.IsPermissionGranted(PermissionType.Microphone))
            {
                Listen();
                return;
            }

            var feedback = _lesson.NoMicrophoneAudioFeedback;
            if (feedback != null)
            {
                ShowOutput(new OutputData { new OutputDataComponent { OutputTextMother = feedback.Text, OutputAudioURL = feedback.url, OutputAudioPath = feedback.AudioPath } }, false);
            }

            var popup = PopupManager.Instance.GetMicrophonePermissionPopup();
            popup.PermissionWasGranted = Listen;
        }

        public void lessonRequestsContinueUI()
        {
            _lesson.Continue();
        }

        public void lessonRequestsOutputData(AbstractLesson lesson, OutputData outputData, bool isTarget)
        {
            ShowOutput(outputData, outputData.ShouldPlayAudio, lesson.LessonType == LessonType.ChatBot);
        }

        public void lessonReachedSuccess(AbstractLesson lesson, OutputData outputData)
        {
            Female.PlayCorrectFeedbackAnimation();
            VibrationFactory.Play(VibrationType.Success);
            if (lesson.LessonType != LessonType.ChatBot) ShowOutput(outputData, true);
        }

        public void lessonReachedRetry(AbstractLesson lesson, OutputData outputData)
        {
            Female.PlayWrongFeedbackAnimation();
            VibrationFactory.Play(VibrationType.TryAgain);
            if (outputData != null) ShowOutput(outputData, true);
        }

        public void lessonReachedNextStep(AbstractLesson lesson, QuizType quizType, int quizIndex, bool skipped = false)
        {
            AnalyticsHelper.SendLearningUnitAnalyticsMessage(AnalyticsType.LearningUnitStepDone, lesson.LessonType == LessonType.ChatBot ? 1 : 0,
                lesson.LessonID, lesson.Version, quizIndex, quizType.GetAbbreviation(), (int)(skipped ? QuizStepResult.Skipped : QuizStepResult.Correct));
        }

        public void lessonAddedSuggestions(AbstractLesson lesson, List<OutputData> suggestions)
        {
            SuggestionBar.Suggestions = suggestions;
        }

        #endregion
    }
}
