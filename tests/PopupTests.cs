using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using ValroBex.Core.UI.Popups;
using Xunit;
using static Tests.SceneRun;

namespace Tests
{
    // The popups the running scene reaches: permissions, a lesson that is not available, the back key.
    public class PopupTests
    {
        [Fact]
        public void DeniedMicrophoneShowsThePopupWhoseOkAsksAgainUntilGranted()
        {
            var manager = Open("host-lesson.json");
            var microphone = (JObject)AndroidHost.Json["permissions"]["android.permission.RECORD_AUDIO"];
            microphone["granted"] = false;
            microphone["rationale"] = true;
            microphone["answer"] = false;
            PlaceFemale(manager);
            RunUntil(() => Object.FindObjectOfType<MicrophonePermissionPopup>()?.RaycastTarget == true);

            Tap(LessonScene.ButtonContinue);
            RunUntil(() => Count("sendAnalyticsMessage(16,") == 1);
            EngineHost.Run(1);
            Assert.True(Object.FindObjectOfType<MicrophonePermissionPopup>().RaycastTarget);
            Assert.Equal(0, Count("startVoiceRecorder"));

            microphone["answer"] = true;
            Tap(LessonScene.ButtonContinue);
            RunUntil(() => Count("startVoiceRecorder") == 1);
            RunUntil(() => Object.FindObjectOfType<MicrophonePermissionPopup>().Alpha == 0);
            Assert.Equal(2, Count("requestPermission(android.permission.RECORD_AUDIO)"));
        }

        [Fact]
        public void PremiumLessonShowsTheFreeExperiencePopupWhoseContinuePausesTheSessionWith403()
        {
            var manager = Open("host-premium.json");
            RunUntil(() => manager.FreeExperiencePopup.RaycastTarget);
            Tap(LessonScene.ButtonContinue);
            RunUntil(() => Count("stopUnity(403, {\"unitId\":2,\"unitType\":\"lesson\"})") == 1);
        }

        [Fact]
        public void BackKeyShowsTheQuitPopupWhoseCancelHidesItAndQuitEndsTheSession()
        {
            var manager = Open("host-lesson.json");
            EngineHost.KeyDown(KeyCode.Escape);
            RunUntil(() => manager.QuitPopup.RaycastTarget);
            Tap(LessonScene.ButtonCancel);
            RunUntil(() => manager.QuitPopup.Alpha == 0);

            EngineHost.KeyDown(KeyCode.Escape);
            RunUntil(() => manager.QuitPopup.RaycastTarget);
            Tap(LessonScene.ButtonQuit);
            RunUntil(() => Count("finishUnity(0)") == 1);
        }
    }
}
