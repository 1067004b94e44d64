using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Player;
using UnityEngine;
using ValroBex.AR.SceneManager;
using Xunit;

namespace Tests
{
    // The jobs of the scene: the example data played through the lesson scene manager in the engine stand-in, against
    // the stand-in servers, as the player runs it.
    public class LessonSceneTests
    {
        private static ARLessonSceneManager Open(string hostJson) => SceneRun.Open(hostJson);
        private static int Count(string call) => SceneRun.Count(call);
        private static void RunUntil(Func<bool> condition) => SceneRun.RunUntil(condition);

        [Fact]
        public void ExampleLessonRightThenRetriedWrongAnswerCompletesToTheHost()
        {
            var manager = Open("host-lesson.json");
            SceneRun.PlaceFemale(manager);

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
    }
}
