using System.IO;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using ValroBex.Core.InputSystem.Components.UI;
using Xunit;
using static Tests.SceneRun;

namespace Tests
{
    // The bubble, labels and screenshot preview of the running scene, through the buttons the scene wires.
    public class UiTests
    {
        [Fact]
        public void PhoneticToggleSavesTheSettingToTheHostAndTheShownBubbleTurnsPhonetic()
        {
            var manager = Open("host-lesson.json");
            PlaceFemale(manager);
            var label = manager.Female.SpeechBubble.LabelTarget;
            RunUntil(() => label.Text == "The car is red.");

            Tap(SceneScripts.ButtonPhonetic);
            RunUntil(() => label.Text == "ðə kˈɑːɹ ɪz ɹˈɛd");
            Assert.Equal(1, Count("currentActivity.isPhoneticActive = true"));
        }

        [Fact]
        public void ArabicTargetIsShapedAndRightAligned()
        {
            var manager = Open("host-arabic.json");
            PlaceFemale(manager);
            var label = manager.Female.SpeechBubble.LabelTarget;
            RunUntil(() => !string.IsNullOrEmpty(label.Text));

            // "هذه سيارة": contextual forms, right to left
            Assert.Equal("\uFE93\uFEAD\uFE8E\uFEF4\uFEB3 \uFEE9\uFEAC\uFEEB", label.Text);
            Assert.Equal(TextAnchor.MiddleRight, label.Alignment);
        }

        [Fact]
        public void LocalizedLabelTakesItsTextFromTheHost()
        {
            var manager = Open("host-lesson.json");
            EngineHost.Frame();
            Assert.Equal("Bewege dein Handy langsam, um eine Fläche zu finden.", manager.ScanPopup.transform.Find("Label").GetComponent<UILabel>().Text);
        }

        [Fact]
        public void ScreenshotSaveWaitsForTheStoragePermissionThenSavesAndShowsSuccess()
        {
            Open("host-lesson.json");
            var storage = (JObject)AndroidHost.Json["permissions"]["android.permission.WRITE_EXTERNAL_STORAGE"];
            storage["answer"] = false;
            var preview = SceneScripts.Screenshot;
            EngineHost.Run(1);
            Tap(SceneScripts.ButtonScreenshot);
            RunUntil(() => preview.SaveButton.Alpha == 1);
            Assert.Equal(0, preview.UIScreenCanvas.alpha);
            Assert.Equal(1920, preview.ScreenshotImage.Sprite.texture.height);

            var gallery = Path.Combine(Application.persistentDataPath, "NativeShare", "Gallery");
            Tap(SceneScripts.ButtonSave);
            RunUntil(() => Count("onComplete(false)") == 1);
            EngineHost.Run(1);
            Assert.False(Directory.Exists(gallery));

            storage["answer"] = true;
            Tap(SceneScripts.ButtonSave);
            RunUntil(() => preview.SaveButton.Alpha == 0.5f && !preview.SaveButton.enabled);
            Assert.Single(Directory.GetFiles(gallery));
            Assert.Equal(2, Count("requestPermission(android.permission.WRITE_EXTERNAL_STORAGE)"));
        }
    }
}
