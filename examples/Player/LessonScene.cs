// The host's part of the player: the objects the Unity lesson scene holds, built in code and wired as the scene
// wires them (camera, EventSystem with the AR input module, AR session, the scene manager, the Female with her
// bubble, hologram, place quad and spawn effect, popups, progress view). Art is blank.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValroBex.AR.Character;
using ValroBex.AR.Effects;
using ValroBex.AR.Platform;
using ValroBex.AR.SceneManager;
using ValroBex.AR.UI;
using ValroBex.BelviFen.Cloths;
using ValroBex.BelviFen.Popups;
using ValroBex.BelviFen.UI;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.UI.Popups;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using ValroBex.InputSystem.InputModule.AR;
using RootMotion.FinalIK;

namespace Player
{
    public static class LessonScene
    {
        // Where the buttons are on the 1080x1920 screen (pixels from the bottom left), for `tap X Y`.
        public static readonly Vector2 ButtonContinue = new Vector2(540, 300);
        public static readonly Vector2 PlaceTap = new Vector2(540, 480);
        public static readonly Vector2 ButtonCancel = new Vector2(300, 300);
        public static readonly Vector2 ButtonQuit = new Vector2(780, 300);
        public static readonly Vector2 ButtonShowSuggestions = new Vector2(540, 880);
        public static readonly Vector2[] Suggestions = { new Vector2(540, 760), new Vector2(540, 620) };

        private static Transform _canvas;
        private static Transform _prefabs;

        public static ARLessonSceneManager Build()
        {
            var root = new GameObject("Scene");
            root.SetActive(false);
            _prefabs = new GameObject("Prefabs").transform;
            _prefabs.gameObject.SetActive(false);

            var camera = Child(root.transform, "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1.4f, 0);
            camera.transform.LookAt(new Vector3(0, 0.4f, 2.5f));

            var eventSystem = Child(root.transform, "EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<ARInputModule>();

            var planePrefab = Child(_prefabs, "ARPlane");
            planePrefab.AddComponent<MeshFilter>();
            planePrefab.AddComponent<MeshRenderer>();
            var sessionManager = Child(root.transform, "ARSessionManager").AddComponent<ARSessionManager>();
            sessionManager.PlanePrefab = planePrefab;
            Set(sessionManager, "ArSettings", new ARSettings
            {
                EnablePlaneDetection = true, EnablePointCloud = true, EnableLightEstimation = true,
                EnablePlaneVisualization = true, EnablePointCloudVisualization = true
            });
            Child(root.transform, "PointCloud").AddComponent<ARPointCloudVisualizer>();
            Child(root.transform, "Directional Light").AddComponent<ARLight>();

            var canvas = Child(root.transform, "Canvas");
            canvas.AddComponent<RectTransform>().position = new Vector3(540, 960, 0);
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            _canvas = canvas.transform;

            var female = BuildFemale(root.transform);

            var manager = Child(root.transform, "ARLessonSceneManager").AddComponent<ARLessonSceneManager>();
            manager.Female = female;
            manager.ImageBlackScreen = Ui<UIImage>(_canvas, "ImageBlackScreen", 540, 960, 1080, 1920);
            manager.DownloadProgressView = Ui<DownloadProgressView>(_canvas, "DownloadProgressView", 540, 960, 800, 200);
            manager.DownloadProgressView.GetComponent<CanvasGroup>().alpha = 0;
            Set(manager.DownloadProgressView, "_progressLabel", Ui<UILabel>(manager.DownloadProgressView.transform, "Label", 540, 960, 800, 100));
            manager.ScanPopup = Ui<ScanPopup>(_canvas, "ScanPopup", 540, 960, 1080, 1920);
            manager.ScanPopup.ButtonContinue = Button(manager.ScanPopup.transform, "ButtonContinue", ButtonContinue);
            manager.SuggestionBar = BuildSuggestionBar();

            var popups = Child(_canvas, "PopupManager").AddComponent<PopupManager>();
            popups.transform.position = Vector3.zero;
            var mapper = new PopupMapper();
            mapper.PopupDictionary.Add("MicrophonePermission", PopupPrefab<MicrophonePermissionPopup>("MicrophonePermission"));
            mapper.PopupDictionary.Add("CameraPermission", PopupPrefab<CameraPermissionPopup>("CameraPermission"));
            mapper.PopupDictionary.Add("ConnectionLostPopup", ConnectionLostPrefab("ConnectionLostPopup"));
            mapper.PopupDictionary.Add("ConnectionLostPopupNewLayout", ConnectionLostPrefab("ConnectionLostPopupNewLayout"));
            Set(popups, "_popupMapper", mapper);

            manager.QuitPopup = Ui<QuitPopup>(_canvas, "QuitPopup", 540, 960, 1080, 1920);
            manager.QuitPopup.ButtonCancel = Button(manager.QuitPopup.transform, "ButtonCancel", ButtonCancel);
            manager.QuitPopup.ButtonQuit = Button(manager.QuitPopup.transform, "ButtonQuit", ButtonQuit);
            manager.FreeExperiencePopup = Ui<FreeExperiencePopup>(_canvas, "FreeExperiencePopup", 540, 960, 1080, 1920);
            manager.FreeExperiencePopup.ButtonContinue = Button(manager.FreeExperiencePopup.transform, "ButtonContinue", ButtonContinue);
            DetailsPrefabs.Build(manager, _canvas);
            SceneScripts.Build(root.transform, _canvas, manager);

            root.SetActive(true);
            return manager;
        }

        private static Female BuildFemale(Transform parent)
        {
            var gameObject = Child(parent, "Female");
            gameObject.AddComponent<Animator>();
            gameObject.AddComponent<LookAtIK>();
            gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.7f, 0.6f);
            var female = gameObject.AddComponent<Female>();
            gameObject.AddComponent<Outfits>();
            var body = Child(gameObject.transform, "Female");
            body.AddComponent<SkinnedMeshRenderer>();
            Child(body.transform, "Casual").AddComponent<OutfitComponent>();
            Child(gameObject.transform, "Hologram").AddComponent<ARSceneObject>();
            Child(gameObject.transform, "PlaceQuad").AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.05f, 0.8f);
            Child(gameObject.transform, "SpawnEffect").AddComponent<SpawnEffect>();

            var bubble = Ui<AssistantSpeechBubble>(_canvas, "SpeechBubble", 540, 1600, 900, 300);
            bubble.gameObject.AddComponent<VerticalLayoutGroup>();
            Set(bubble, "_labelTarget", Label(bubble.transform, "LabelTarget", 1650));
            Set(bubble, "_labelMother", Label(bubble.transform, "LabelMother", 1550));
            var dots = Ui<ThinkingDotsController>(bubble.transform, "ThinkingDots", 540, 1600, 200, 60);
            dots.gameObject.AddComponent<LayoutElement>();
            for (var i = 0; i < 3; i++)
            {
                Ui<UIImage>(dots.transform, "Dot" + i, 480 + i * 60, 1600, 40, 40);
            }
            bubble.ThinkingDotsController = dots;
            female.SpeechBubble = bubble;
            return female;
        }

        private static SuggestionBar BuildSuggestionBar()
        {
            var bar = Ui<SuggestionBar>(_canvas, "SuggestionBar", 540, 700, 1080, 660);
            bar.ButtonShowSuggestionUI = Button(bar.transform, "ButtonShowSuggestionUI", ButtonShowSuggestions);
            bar.ButtonShowSuggestionUI.BackgroundImage = Ui<UIImage>(bar.ButtonShowSuggestionUI.transform, "Arrow", ButtonShowSuggestions.x, ButtonShowSuggestions.y, 100, 50);
            bar.EmptyLayoutElement = Child(bar.transform, "Empty").AddComponent<LayoutElement>();
            bar.SuggestionUI = Ui<UIView>(bar.transform, "SuggestionUI", 540, 690, 900, 300);
            bar.SuggestionUI.gameObject.AddComponent<VerticalLayoutGroup>();
            bar.SuggestionUI.GetComponent<CanvasGroup>().alpha = 0;
            for (var i = 0; i < Suggestions.Length; i++)
            {
                var row = Ui<RectTransform>(bar.SuggestionUI.transform, "Row" + i, Suggestions[i].x, Suggestions[i].y, 900, 120);
                var bubble = Ui<SpeechBubble>(row, "Suggestion" + i, Suggestions[i].x, Suggestions[i].y, 900, 120);
                bubble.RectTransform.anchorMin = bubble.RectTransform.anchorMax = new Vector2(0, 0.5f);
                Set(bubble, "_labelTarget", Label(bubble.transform, "LabelTarget", Suggestions[i].y + 20));
                Set(bubble, "_labelMother", Label(bubble.transform, "LabelMother", Suggestions[i].y - 30));
                bar.SuggestionButtons.Add(bubble);
            }
            return bar;
        }

        private static GameObject PopupPrefab<T>(string name) where T : Popup
        {
            var popup = Ui<T>(_prefabs, name, 540, 960, 1080, 1920);
            popup.ButtonOK = Button(popup.transform, "ButtonOK", ButtonContinue);
            return popup.gameObject;
        }

        private static GameObject ConnectionLostPrefab(string name)
        {
            var popup = PopupPrefab<ConnectionLostPopup>(name).GetComponent<ConnectionLostPopup>();
            popup.ImageCrossLine = Ui<UIImage>(popup.transform, "ImageCrossLine", 540, 1100, 200, 20);
            popup.WifiWaves = new UIImage[3];
            for (var i = 0; i < popup.WifiWaves.Length; i++)
            {
                popup.WifiWaves[i] = Ui<UIImage>(popup.transform, "WifiWave" + i, 540, 1000 + i * 60, 100 + i * 80, 40);
            }
            return popup.gameObject;
        }

        private static UIButton Button(Transform parent, string name, Vector2 position)
        {
            return Ui<UIButton>(parent, name, position.x, position.y, 400, 150);
        }

        private static UILabel Label(Transform parent, string name, float y)
        {
            var label = Ui<UILabel>(parent, name, 540, y, 880, 100);
            label.gameObject.AddComponent<LayoutElement>();
            return label;
        }

        public static T Ui<T>(Transform parent, string name, float x, float y, float width, float height) where T : Component
        {
            var gameObject = Child(parent, name);
            var rectTransform = gameObject.AddComponent<RectTransform>();
            rectTransform.position = new Vector3(x, y, 0);
            rectTransform.sizeDelta = new Vector2(width, height);
            return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        }

        private static GameObject Child(Transform parent, string name)
        {
            var gameObject = new GameObject(name);
            if (parent) gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        // A field the scene sets through the inspector ([SerializeField] private).
        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info = null;
            for (; info == null && type != null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info.SetValue(target, value);
        }
    }
}
