using Player;
using UnityEngine;
using ValroBex.Core.UI.Popups;
using Xunit;
using static Tests.SceneRun;

namespace Tests
{
    // The jobs of the scene: the example data played through the lesson scene manager in the engine stand-in, against
    // the stand-in servers, as the player runs it.
    public class LessonSceneTests
    {
        [Fact]
        public void ExampleLessonRightThenRetriedWrongAnswerCompletesToTheHost()
        {
            var manager = Open("host-lesson.json");
            PlaceFemale(manager);

            RunUntil(() => Count("startVoiceRecorder") == 1);
            AndroidHost.Say("the car is red");
            RunUntil(() => Count("startVoiceRecorder") == 2);
            AndroidHost.Say("wool");
            RunUntil(() => Count("startVoiceRecorder") == 3);
            AndroidHost.Say("wheel");
            RunUntil(() => Count("finishUnity") == 1);

            Assert.Equal(1, Count("VibrationGenerator.play(UnityPlayer.currentActivity, 3)"));
            Assert.Equal(2, Count("VibrationGenerator.play(UnityPlayer.currentActivity, 7)"));
            Assert.Equal(2, Count("sendAnalyticsMessage(10,"));
            Assert.Equal(1, Count("sendCompleteMessage(lesson, 1, 1,"));
            Assert.Equal(1, Count("finishUnity(0)"));
        }
            [Fact]
        public void ExampleBotAdvancesOnAMatchFallsBackOtherwiseAndEndsWithItsOutro()
        {
            var manager = Open("host-bot.json");
            PlaceFemale(manager);

            RunUntil(() => UnityEngine.Object.FindObjectOfType<MicrophonePermissionPopup>()?.RaycastTarget == true);
            Tap(LessonScene.ButtonContinue);
            RunUntil(() => Count("startVoiceRecorder") == 1);
            Assert.Equal("My name is Anna.", manager.SuggestionBar.SuggestionButtons[0].LabelTarget.Text);
            foreach (var answer in new[] { "my name is Anna", "blue", "i am fine" })
            {
                var listened = Count("startVoiceRecorder");
                AndroidHost.Say(answer);
                RunUntil(() => Count("startVoiceRecorder") == listened + 1);
            }
            Assert.Equal("Yes, I do.", manager.SuggestionBar.SuggestionButtons[0].LabelTarget.Text);
            AndroidHost.Say("yes i do");
            RunUntil(() => Count("finishUnity") == 1);

            Assert.Equal(1, Count("VibrationGenerator.play(UnityPlayer.currentActivity, 3)"));
            Assert.Equal(4, Count("sendAnalyticsMessage(10,"));
            Assert.Equal(1, Count("sendCompleteMessage(bot, 0, 1,"));
            Assert.Equal(1, Count("finishUnity(0)"));
        }

        [Fact]
        public void DefaultOutfitChangeWithoutOutfitsCompletesAtOnce()
        {
            var female = Open("host-bot.json").Female;
            UnityEngine.Object.Destroy(female.Outfits);
            EngineHost.Frame();
            var completed = false;

            female.ChangeOutfitToDefault(() => completed = true);
            Assert.True(completed);
        }
    }
}
