// The scene's remaining UI and scene scripts, built in code as the Unity scene holds them: the phonetic toggle, the
// screenshot button and its preview, localized labels on the popups, the cursor on the touch controller, the
// character movement manager, and for the spawned car (Dress) its label (LookAtCamera), bubble (Billboard) and flame
// (FireLightScript, tazo_UVScroller). What has no text on the screen prints as `scene:` lines when it changes.
using System;
using System.Collections.Generic;
using com.ootii.Input;
using UnityEngine;
using UnityEngine.UI;
using ValroBex.AR;
using ValroBex.AR.Character;
using ValroBex.AR.SceneManager;
using ValroBex.AR.UI;
using ValroBex.Core.Factory;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.InputSystem.Cursor;
using ValroBex.Foundation;

namespace Player
{
    public static class SceneScripts
    {
        public static readonly Vector2 ButtonPhonetic = new Vector2(100, 100);
        public static readonly Vector2 ButtonScreenshot = new Vector2(980, 100);
        public static readonly Vector2 ButtonSave = new Vector2(380, 200);
        public static readonly Vector2 ButtonShare = new Vector2(700, 200);
        public static readonly Vector2 ButtonClose = new Vector2(980, 1700);

        public static ScreenshotPreviewManager Screenshot { get; private set; }

        public static void Build(Transform root, Transform canvas, ARLessonSceneManager manager)
        {
            var printer = root.gameObject.AddComponent<Printer>();

            var phonetic = Button(canvas, "PhoneticToggle", ButtonPhonetic);
            phonetic.TransitionType = TransitionType.Animation;
            phonetic.Animator = phonetic.gameObject.AddComponent<Animator>();
            phonetic.OnClickInteractable.AddListener(button => UserSettingsHelper.UsePhonetic = !UserSettingsHelper.UsePhonetic);
            printer.Watch(() => phonetic.Animator.CallLog.FindLast(call => call.StartsWith("SetTrigger"))?.Insert(0, "PhoneticToggle animator "));

            Screenshot = BuildScreenshot(root, canvas, printer);
            var button = Button(canvas, "ButtonScreenshot", ButtonScreenshot);
            button.TransitionType = TransitionType.Sprite;
            button.TransitionDuration = 0.1f;
            button.BackgroundImage = LessonScene.Ui<UIImage>(button.transform, "Icon", ButtonScreenshot.x, ButtonScreenshot.y, 120, 120);
            button.BackgroundImage.GetComponent<Image>().sprite = Sprite("camera");
            button.SpriteHover = Sprite("camera_hover");
            button.SpritePress = Sprite("camera_pressed");
            button.OnClickInteractable.AddListener(b => Screenshot.TakeSS());
            printer.Watch(() =>
            {
                var aux = button.transform.Find("ImageAUX")?.GetComponent<UIImage>();
                return "ButtonScreenshot shows " + (aux && aux.Alpha > 0.5f ? aux : button.BackgroundImage).Sprite?.name;
            });

            Localized(manager.ScanPopup.transform, "SCAN_SURFACE", 960);
            Localized(manager.QuitPopup.transform, "QUIT_TITLE", 1100);

            var cursorObject = new GameObject("Cursor");
            cursorObject.transform.SetParent(root.Find("EventSystem"), false);
            LessonScene.Ui<CursorComponent>(cursorObject.transform, "SmallReticle", 0, 0, 20, 20);
            LessonScene.Ui<CursorComponent>(cursorObject.transform, "LargeReticle", 0, 0, 60, 60);
            var cursor = cursorObject.AddComponent<TargetCursor>();
            printer.Watch(() => cursor.ImageSmallReticle.ScaleLocal.x % 1 != 0 || cursor.ImageLargeReticle.ScaleLocal.x % 1 != 0 ? null
                : $"Cursor SmallReticle {cursor.ImageSmallReticle.ScaleLocal.x} LargeReticle {cursor.ImageLargeReticle.ScaleLocal.x}");

            var bubble = manager.Female.SpeechBubble;
            printer.Watch(() => $"SpeechBubble target label {(bubble.LabelTarget.gameObject.activeSelf ? "on" : "off")} ({bubble.LabelTarget.Alignment}), " +
                                $"mother label {(bubble.LabelMother.gameObject.activeSelf ? "on" : "off")}");
            var dots = bubble.ThinkingDotsController.transform.Find("Dot0").GetComponent<UIImage>();
            printer.Watch(() => dots.Graphic == null || dots.Color.g > 0.9f ? null : "ThinkingDots colour " + (dots.Color.r > 0.5f ? "orange" : "blue"));

            var movementObject = new GameObject("CharacterMovementManager");
            movementObject.transform.SetParent(root, false);
            var movement = movementObject.AddComponent<CharacterMovementManager>();
            movement.InputSource = manager.Female.gameObject.AddComponent<NavMeshInputSource>();
            printer.Watch(() => movement.InputSource.Target ? $"Female goes to {movement.InputSource.Target.name} (stop distance {movement.InputSource.StopDistance})" : null);

            printer.Watch(CarFacts);
        }

        // The spawned object's scene scripts (DetailsPrefabs dresses the example bundle's car with them): a name label
        // that turns to the camera, a bubble that keeps the camera's rotation, a flickering flame with a scrolling
        // texture, and the Female walking up to it.
        public static void Dress(GameObject spawned)
        {
            var label = WorldCanvas(spawned.transform, "NameLabel", new Vector3(0, 0.6f, 0));
            label.gameObject.AddComponent<LookAtCamera>();
            LessonScene.Ui<UILabel>(label, "Label", 0, 0, 200, 50).GetComponent<Text>().text = spawned.name;
            WorldCanvas(spawned.transform, "Bubble", new Vector3(0, 0.9f, 0)).gameObject.AddComponent<Billboard>();
            var flame = new GameObject("ExhaustFlame");
            flame.transform.SetParent(spawned.transform, false);
            flame.AddComponent<MeshRenderer>();
            flame.AddComponent<tazo_UVScroller>();
            flame.AddComponent<FireLightScript>().fireLight = flame.AddComponent<Light>();
            spawned.AddComponent<FemaleGoesTo>();
        }

        private static string _lastCamera;

        // Printed when the camera moves: what the car's scripts did in the frames since.
        private static string CarFacts()
        {
            var scroller = UnityEngine.Object.FindObjectOfType<tazo_UVScroller>();
            var camera = Camera.main.transform;
            var moved = _lastCamera != null && _lastCamera != camera.position.ToString();
            if (!scroller || _lastCamera == null) _lastCamera = camera.position.ToString();
            if (!scroller || !moved) return null;
            _lastCamera = camera.position.ToString();
            var car = scroller.transform.parent;
            var label = car.Find("NameLabel");
            var toCamera = Quaternion.Angle(label.rotation, Quaternion.LookRotation(camera.position - label.position));
            var bubble = Quaternion.Angle(car.Find("Bubble").rotation, camera.rotation);
            var offset = scroller.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
            return $"camera at {camera.position}: NameLabel faces it ({toCamera:0}° off), Bubble keeps its rotation ({bubble:0}° off), " +
                   $"flame light {scroller.GetComponent<Light>().intensity:0.00}, flame texture offset {offset.y:0.00}";
        }

        private static ScreenshotPreviewManager BuildScreenshot(Transform scene, Transform canvas, Printer printer)
        {
            var root = LessonScene.Ui<Canvas>(scene, "ScreenshotCanvas", 540, 960, 1080, 1920);
            root.sortingOrder = 1;
            var preview = root.gameObject.AddComponent<ScreenshotPreviewManager>();
            preview.ScreenshotCanvas = root.gameObject.AddComponent<CanvasGroup>();
            preview.ScreenshotCanvas.alpha = 0;
            preview.UIScreenCanvas = canvas.gameObject.AddComponent<CanvasGroup>();
            preview.BackgroundButton = LessonScene.Ui<UIButton>(root.transform, "BackgroundButton", 540, 960, 1080, 1920);
            preview.BackgroundButton.BackgroundImage = LessonScene.Ui<UIImage>(preview.BackgroundButton.transform, "Background", 540, 960, 1080, 1920);
            preview.ScreenshotImage = LessonScene.Ui<UIImage>(root.transform, "ScreenshotImage", 540, 1060, 864, 1536);
            preview.CloseButton = Button(root.transform, "CloseButton", ButtonClose);
            preview.SaveButton = Button(root.transform, "SaveButton", ButtonSave);
            preview.SaveButtonImage = LessonScene.Ui<UIImage>(preview.SaveButton.transform, "Icon", ButtonSave.x, ButtonSave.y, 100, 100);
            preview.ShareButton = Button(root.transform, "ShareButton", ButtonShare);
            preview.ShareButtonImage = LessonScene.Ui<UIImage>(preview.ShareButton.transform, "Icon", ButtonShare.x, ButtonShare.y, 100, 100);
            preview.SuccessImage = LessonScene.Ui<UIImage>(root.transform, "SuccessImage", 540, 960, 300, 300);
            preview.SuccessImage.GetComponent<CanvasGroup>().alpha = 0;
            var views = new UIView[] { preview.BackgroundButton, preview.CloseButton, preview.SaveButton, preview.ShareButton };
            printer.Watch(() =>
            {
                if (Array.Exists(views, view => view.IsFading)) return null;
                var image = preview.ScreenshotImage.Sprite?.texture;
                return $"Screenshot preview {preview.ScreenshotCanvas.alpha:0.#} (image {image?.width}x{image?.height}), UI {preview.UIScreenCanvas.alpha:0.#}, " +
                       $"save {preview.SaveButton.Alpha:0.#}, share {preview.ShareButton.Alpha:0.#}, close {preview.CloseButton.Alpha:0.#}";
            });
            printer.Watch(() => preview.SuccessImage.Alpha > 0.99f ? "SuccessImage shown" : preview.SuccessImage.Alpha < 0.01f ? "SuccessImage hidden" : null);
            return preview;
        }

        private static UIButton Button(Transform parent, string name, Vector2 position) => LessonScene.Ui<UIButton>(parent, name, position.x, position.y, 160, 150);

        private static void Localized(Transform parent, string key, float y)
        {
            var label = LessonScene.Ui<UILabel>(parent, "Label", 540, y, 900, 120);
            label.IsLocalizedText = true;
            label.LocalizationKey = key;
        }

        private static Transform WorldCanvas(Transform parent, string name, Vector3 position)
        {
            var canvas = LessonScene.Ui<Canvas>(parent, name, 0, 0, 400, 100);
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.transform.localPosition = position;
            canvas.transform.localScale = Vector3.one * 0.002f;
            return canvas.transform;
        }

        private static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(8, 8) { name = name }, new Rect(0, 0, 8, 8), Vector2.zero);

        // The spawned object calls the Female over.
        private sealed class FemaleGoesTo : MonoBehaviour
        {
            private void Start() => CharacterMovementManager.Instance.GoToPoint(transform);
        }

        // Prints a `scene:` line when a watched fact changes (null: not settled yet, keep the last).
        private sealed class Printer : MonoBehaviour
        {
            private readonly List<Func<string>> _facts = new List<Func<string>>();
            private readonly List<string> _last = new List<string>();
            private int _firstFrame = -1;

            public void Watch(Func<string> fact)
            {
                _facts.Add(fact);
                _last.Add(null);
            }

            private void LateUpdate()
            {
                if (_firstFrame < 0) _firstFrame = Time.frameCount;
                for (var i = 0; i < _facts.Count; i++)
                {
                    var fact = _facts[i]();
                    if (fact == null || fact == _last[i]) continue;
                    if (Time.frameCount > _firstFrame) Console.WriteLine("scene: " + fact);
                    _last[i] = fact;
                }
            }
        }
    }
}
