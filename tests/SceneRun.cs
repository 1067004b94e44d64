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
    // Opens the example scene as the player does and runs its frames until the host sees what a test waits for.
    internal static class SceneRun
    {
        public static ARLessonSceneManager Open(string hostJson)
        {
            EngineHost.Reset();
            AndroidHost.Calls.Clear();
            EngineHost.Pace = 0.05f; // engine time runs 20 times faster than the wall clock of TimingHandler and the servers
            Program.Start(Path.Combine(DataFolder(), hostJson));
            return LessonScene.Build();
        }

        public static string DataFolder([CallerFilePath] string testFile = "")
            => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "examples", "data"));

        public static int Count(string call) => AndroidHost.Calls.Count(line => line.Contains(call));

        public static void RunUntil(Func<bool> condition, float seconds = 1200) => Assert.True(EngineHost.RunUntil(condition, seconds));

        public static void PlaceFemale(ARLessonSceneManager manager)
        {
            RunUntil(() => manager.Female.transform.Find("PlaceQuad").gameObject.activeSelf);
            Tap(LessonScene.PlaceTap);
        }

        public static void Tap(Vector2 position)
        {
            EngineHost.PointerDown(position);
            EngineHost.PointerUp(position);
        }

    }
}
