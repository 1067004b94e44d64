using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.InputSystem.EventData;
using ValroBex.Core.Models.Output;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using ValroBex.Networking;
using ValroBex.InputSystem.InputModule.AR;
using Xunit;

namespace Tests
{
    // The engine-side jobs the scene rests on, through the project's own classes: a tap on a UIButton under the AR
    // input module (or a module leaving the screen's UI, or one placing an object), a view's children, UIView fades,
    // AudioPlayer's playlist and audio loads, a download's timeout, TimingHandler's calls on the main thread.
    public class EngineJobTests
    {
        private static readonly Vector2 Tap = new Vector2(540, 960);

        // One control on a screen-space-overlay canvas beside an EventSystem with the AR input module, loaded as a scene.
        private static T Ui<T>(Action<T> wire = null) where T : Component
        {
            EngineHost.Reset();
            EngineHost.Pace = 0;
            var root = new GameObject("Scene");
            root.SetActive(false);
            var eventSystem = new GameObject("EventSystem");
            eventSystem.transform.SetParent(root.transform, false);
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<ARInputModule>().DragStartDelay = 5f; // wall clock: a slow frame is no drag
            var canvas = LessonScene.Ui<Canvas>(root.transform, "Canvas", 540, 960, 1080, 1920); // as the scene holds it
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var control = LessonScene.Ui<T>(canvas.transform, typeof(T).Name, Tap.x, Tap.y, 400, 150);
            wire?.Invoke(control);
            root.SetActive(true);
            EngineHost.Frame();
            return control;
        }

        [Fact]
        public void TapClicksButtonWithColourTransitionButAHoldIsADrag()
        {
            var button = Ui<UIButton>(b =>
            {
                b.BackgroundImage = LessonScene.Ui<UIImage>(b.transform, "Background", Tap.x, Tap.y, 400, 150);
                b.TransitionType = TransitionType.Color;
                b.TransitionDuration = 0.2f;
            });
            var clicks = 0;
            button.OnClickInteractable.AddListener(_ => clicks++);

            EngineHost.PointerDown(Tap);
            EngineHost.Run(0.1f);
            Assert.InRange(button.BackgroundImage.Color.r, button.ColorPress.r + 0.05f, 0.95f);
            EngineHost.Run(0.15f);
            Assert.Equal((0, button.ColorPress.ToString()), (clicks, button.BackgroundImage.Color.ToString()));
            EngineHost.PointerUp(Tap);
            EngineHost.Run(0.25f);
            Assert.Equal((1, button.ColorHover.ToString()), (clicks, button.BackgroundImage.Color.ToString()));

            UnityEngine.Object.FindObjectOfType<ARInputModule>().DragStartDelay = 0.1f;
            EngineHost.Pace = 1;
            EngineHost.PointerDown(Tap);
            EngineHost.Run(1.5f);
            EngineHost.PointerUp(Tap);
            EngineHost.Run(0.1f);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void NotInteractableButtonRaisesOnlyTheNotInteractableEvents()
        {
            var button = Ui<UIButton>();
            button.IsInteractable = false;
            var events = new List<string>();
            foreach (var (e, name) in new[] { (button.OnEnterNotInteractable, "enter"), (button.OnDownNotInteractable, "down"),
                (button.OnClickNotInteractable, "click"), (button.OnUpNotInteractable, "up"), (button.OnExitNotInteractable, "exit"),
                (button.OnEnterInteractable, "ENTER"), (button.OnDownInteractable, "DOWN"), (button.OnClickInteractable, "CLICK"),
                (button.OnUpInteractable, "UP"), (button.OnExitInteractable, "EXIT") })
                e.AddListener(_ => events.Add(name));

            EngineHost.PointerDown(Tap);
            EngineHost.PointerUp(Tap);
            EngineHost.PointerMove(new Vector2(10, 10));
            EngineHost.Run(0.2f);

            Assert.Equal(new[] { "enter", "down", "click", "up", "exit" }, events);
        }

        private sealed class EditingInputModule : ARInputModule
        {
            public bool Takes(GameObject target) => ValidateExecute(target, new XREventData(eventSystem));
        }

        [Fact]
        public void ObjectBeingPlacedTakesItsOwnWorldEventsButNoOtherObjectDoes()
        {
            EngineHost.Reset();
            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            var module = eventSystem.AddComponent<EditingInputModule>();
            var placed = new GameObject("Placed").AddComponent<ARSceneObject>();
            EngineHost.Frame();
            module.EditingSceneObject = placed;

            Assert.Equal((true, false), (module.Takes(placed.gameObject), module.Takes(new GameObject("Other"))));
        }

        // An input module whose touches leave the screen's overlay UI alone.
        private sealed class WorldOnlyInputModule : ValroBex.Core.InputSystem.InputModule.XRInputModule
        {
            protected override void CustomProcess() => Process(ref _eventData, TouchScreenController, _touchScreenObjectData, false);
        }

        [Fact]
        public void ModuleLeavingTheScreenGivesAnOverlayButtonNoEvents()
        {
            var button = Ui<UIButton>();
            var module = UnityEngine.Object.FindObjectOfType<ARInputModule>();
            module.enabled = false;
            module.gameObject.AddComponent<WorldOnlyInputModule>();
            var events = new List<string>();
            button.OnEnterInteractable.AddListener(_ => events.Add("enter"));
            button.OnClickInteractable.AddListener(_ => events.Add("click"));

            EngineHost.PointerDown(Tap);
            EngineHost.PointerUp(Tap);
            EngineHost.Run(0.2f);

            Assert.Empty(events);
        }

        [Fact]
        public void ChildrenOfAViewAreAllFoundButNotTheViewItself()
        {
            var view = Ui<UIView>();
            var buttons = new[] { "a", "b" }.Select(name => LessonScene.Ui<UIButton>(view.transform, name, Tap.x, Tap.y, 100, 100)).ToList();

            Assert.Equal(buttons, view.GetComponentsInChildrenAndAwake<UIButton>());
            Assert.Equal(buttons.Cast<UIView>(), view.GetComponentsInChildrenAndAwake<UIView>());
        }

        [Fact]
        public void ViewFadesReachTheirAlphaOverFrames()
        {
            var view = Ui<UIView>();
            var faded = 0;
            view.FadeOutAnimation(0.5f, () => faded++);
            EngineHost.Run(0.25f);
            Assert.Equal((true, 0), (view.Alpha > 0.05f && view.Alpha < 0.95f, faded));
            EngineHost.Run(0.3f);
            Assert.Equal((0f, false, 1), (view.Alpha, view.RaycastTarget, faded));

            view.FadeInAnimation();
            EngineHost.Run(0.4f);
            Assert.Equal((1f, true), (view.Alpha, view.RaycastTarget));

            view.FadeOutAnimation(0);
            EngineHost.Frame();
            Assert.Equal(0f, view.Alpha);
        }

        private static string Wav(string folder, string name, float seconds)
        {
            int rate = 16000, samples = (int)(rate * seconds);
            string path = Path.Combine(folder, name);
            using var w = new BinaryWriter(File.Create(path));
            w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples * 2);
            for (int i = 0; i < samples; i++) w.Write((short)(Math.Sin(i * 0.1) * 8000));
            return path;
        }

        [Fact]
        public void AudioPlayerPlaysItemsInOrderForTheirLengthSkippingOneWithoutAudio()
        {
            EngineHost.Reset();
            EngineHost.Pace = 0.05f;
            string folder = Directory.CreateTempSubdirectory("engine-job-tests").FullName;
            var data = new OutputData
            {
                new OutputDataComponent { OutputTextTarget = "a", OutputAudioPath = Wav(folder, "a.wav", 0.3f) },
                new OutputDataComponent { OutputTextTarget = "none" },
                new OutputDataComponent { OutputTextTarget = "b", OutputAudioPath = Wav(folder, "b.wav", 0.5f) }
            };
            var player = new AudioPlayer(new GameObject("Audio").AddComponent<EAudioSource>());
            var events = new List<string>();
            var times = new List<float>(); // engine time at each item's start and end
            player.OnAudioPlayerDidStartPlayingOutputData += item => { events.Add("start " + item.OutputTextTarget); times.Add(Time.time); };
            player.OnAudioPlayerDidEndPlayingOutputData += item => { events.Add("end " + item.OutputTextTarget); times.Add(Time.time); };
            player.OnAudioPlayerDidEndPlaying += flags => events.Add("done " + flags);

            EngineHost.Post(() => player.Play(data, 7));
            Assert.True(EngineHost.RunUntil(() => events.Count == 5, 600));
            EngineHost.Run(1);

            Assert.Equal(new[] { "start a", "end a", "start b", "end b", "done 7" }, events);
            Assert.InRange(times[1] - times[0], 0.299f, 0.3f + 2 * EngineHost.DeltaTime);
            Assert.InRange(times[3] - times[2], 0.499f, 0.5f + 2 * EngineHost.DeltaTime);
            Directory.Delete(folder, true);
        }

        // An AudioPlayer in a fresh scene that records the items it starts and its end.
        private static AudioPlayer Player(List<string> events)
        {
            EngineHost.Reset();
            EngineHost.Pace = 0.05f;
            var player = new AudioPlayer(new GameObject("Audio").AddComponent<EAudioSource>());
            player.OnAudioPlayerDidStartPlayingOutputData += item => events.Add("start " + item.OutputTextTarget);
            player.OnAudioPlayerDidEndPlaying += flags => events.Add("done");
            return player;
        }

        [Fact]
        public void AudioPlayerSkipsAnItemWhoseAudioFailsToDownload()
        {
            var events = new List<string>();
            var player = Player(events);
            string folder = Directory.CreateTempSubdirectory("engine-job-tests").FullName;
            var data = new OutputData
            {
                new OutputDataComponent { OutputTextTarget = "a", OutputAudioURL = "file://" + Path.Combine(folder, "missing.mp3") },
                new OutputDataComponent { OutputTextTarget = "b", OutputAudioPath = Wav(folder, "b.wav", 0.3f) }
            };

            EngineHost.Post(() => player.Play(data));

            Assert.True(EngineHost.RunUntil(() => events.Contains("done"), 60));
            Assert.Equal(new[] { "start b", "done" }, events);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AudioLoadOfAMissingFileGivesNoClip()
        {
            EngineHost.Reset();
            EngineHost.Pace = 0.05f;
            var loads = 0;
            AudioClip clip = null;
            EngineHost.Post(async () => { clip = await AudioDownloader.Load(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid() + ".mp3")); loads++; });

            Assert.True(EngineHost.RunUntil(() => loads == 1, 60));
            Assert.Null(clip);
        }

        [Fact]
        public void AudioPlayerStartedAgainDropsTheFormerPlaylistsDownload()
        {
            var events = new List<string>();
            var player = Player(events);
            string folder = Directory.CreateTempSubdirectory("engine-job-tests").FullName;
            var former = new OutputData { new OutputDataComponent { OutputTextTarget = "a", OutputAudioURL = "file://" + Wav(folder, "a.wav", 0.3f) } };
            var data = new OutputData { new OutputDataComponent { OutputTextTarget = "b", OutputAudioPath = Wav(folder, "b.wav", 0.5f) } };

            EngineHost.Post(() => { player.Play(former); player.Play(data); });

            Assert.True(EngineHost.RunUntil(() => events.Contains("done"), 60));
            EngineHost.Run(1);
            Assert.Equal(new[] { "start b", "done" }, events);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadPastItsTimeoutReportsAnError()
        {
            EngineHost.Reset();
            EngineHost.Pace = 0;
            var server = new TcpListener(IPAddress.Loopback, 0); // takes the connection, never answers
            server.Start();
            var client = new WWWClient(new AssetBundleHelper.DownloadBundle($"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/car.bundle", "car.bundle", Path.GetTempPath()));
            string error = null;
            client.OnDownloadError += (_, message) => error = message;
            EngineHost.Post(() =>
            {
                client.StartDownload();
                client.StartTimeOut(1);
            });

            Assert.True(EngineHost.RunUntil(() => error != null, 5));
            Assert.False(client.IsStarted);
            server.Stop();
        }

        [Fact]
        public void TimingHandlerCallsInsideFramesUntilStopped()
        {
            EngineHost.Reset();
            EngineHost.Pace = 1; // TimingHandler waits on the wall clock
            int testThread = Environment.CurrentManagedThreadId, delayed = 0, stopped = 0, ticks = 0;
            var offFrame = false; // a call outside a frame or off the test (main) thread
            Action count(Action add) => () =>
            {
                offFrame |= SynchronizationContext.Current != EngineHost.MainContext || Environment.CurrentManagedThreadId != testThread;
                add();
            };
            TimingHandler toStop = null, periodic = null;
            EngineHost.Post(() =>
            {
                TimingHandler.CallDelayed(0.1f, count(() => delayed++));
                toStop = TimingHandler.CallDelayed(0.3f, count(() => stopped++));
                periodic = TimingHandler.CallPeriodically(0.1f, count(() => ticks++));
            });
            EngineHost.Frame();
            Assert.Equal((0, 1), (delayed, ticks));
            Assert.True(toStop.IsRunning);
            toStop.Stop();

            Assert.True(EngineHost.RunUntil(() => delayed == 1 && ticks >= 3, 5));
            periodic.Dispose();
            EngineHost.Frame(); // a call already queued before the stop still runs
            int ticksAtStop = ticks;
            EngineHost.Run(0.7f);

            Assert.Equal((1, 0, ticksAtStop), (delayed, stopped, ticks));
            Assert.Equal((false, false), (toStop.IsRunning, offFrame));
        }

        [Fact]
        public void TimingHandlerWithoutIntervalCallsFrameByFrame()
        {
            EngineHost.Reset();
            EngineHost.Pace = 0;
            int ticks = 0, coreTicks = 0;
            ValroBex.Foundation.TimingHandler periodic = null;
            TimingHandler corePeriodic = null;
            EngineHost.Post(() =>
            {
                periodic = ValroBex.Foundation.TimingHandler.CallPeriodically(0, () => ticks++);
                corePeriodic = TimingHandler.CallPeriodically(0, () => coreTicks++);
            });
            EngineHost.Run(0.1f);
            periodic.Stop();
            corePeriodic.Stop();

            Assert.InRange(ticks, 3, 10);
            Assert.InRange(coreTicks, 3, 10);
        }
    }
}
