using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Core.InputSystem.Components.UI.Selectables;
using ValroBex.Core.Models.Output;
using ValroBex.InputSystem.InputModule.AR;
using Xunit;

namespace Tests
{
    // The engine-side jobs the scene rests on, through the project's own classes: a tap on a UIButton under the AR
    // input module, UIView fades, AudioPlayer's playlist, TimingHandler's calls on the main thread.
    public class EngineJobTests
    {
        private static readonly Vector2 Tap = new Vector2(540, 960);

        // One control on a screen-space-overlay canvas under an EventSystem with the AR input module, loaded as a scene.
        private static T Ui<T>(Action<T> wire = null) where T : Component
        {
            EngineHost.Reset();
            EngineHost.Pace = 0;
            var root = new GameObject("Scene");
            root.SetActive(false);
            var eventSystem = new GameObject("EventSystem");
            eventSystem.transform.SetParent(root.transform, false);
            eventSystem.AddComponent<EventSystem>();
            // the drag delay runs on the wall clock: a slow machine must not turn a tap into a drag
            eventSystem.AddComponent<ARInputModule>().DragStartDelay = 5f;
            var canvas = new GameObject("Canvas");
            canvas.transform.SetParent(root.transform, false);
            canvas.AddComponent<RectTransform>().position = new Vector3(540, 960, 0); // as the scene holds it, over the screen
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var control = LessonScene.Ui<T>(canvas.transform, typeof(T).Name, Tap.x, Tap.y, 400, 150);
            wire?.Invoke(control);
            root.SetActive(true);
            EngineHost.Frame();
            return control;
        }

        private static void Near(Color expected, Color actual)
        {
            Assert.Equal(expected.r, actual.r, 3);
            Assert.Equal(expected.g, actual.g, 3);
            Assert.Equal(expected.b, actual.b, 3);
            Assert.Equal(expected.a, actual.a, 3);
        }

        [Fact]
        public void TapClicksTheButtonAndMovesItsColourToPressThenHoverButAHoldIsADrag()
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
            Near(button.ColorPress, button.BackgroundImage.Color);
            Assert.Equal(0, clicks);
            EngineHost.PointerUp(Tap);
            EngineHost.Run(0.25f);
            Assert.Equal(1, clicks);
            Near(button.ColorHover, button.BackgroundImage.Color);

            UnityEngine.Object.FindObjectOfType<ARInputModule>().DragStartDelay = 0.2f;
            EngineHost.Pace = 1;
            EngineHost.PointerDown(Tap);
            EngineHost.Run(0.5f);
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
            button.OnEnterNotInteractable.AddListener(_ => events.Add("enter"));
            button.OnDownNotInteractable.AddListener(_ => events.Add("down"));
            button.OnClickNotInteractable.AddListener(_ => events.Add("click"));
            button.OnUpNotInteractable.AddListener(_ => events.Add("up"));
            button.OnExitNotInteractable.AddListener(_ => events.Add("exit"));
            button.OnEnterInteractable.AddListener(_ => events.Add("ENTER"));
            button.OnDownInteractable.AddListener(_ => events.Add("DOWN"));
            button.OnClickInteractable.AddListener(_ => events.Add("CLICK"));
            button.OnUpInteractable.AddListener(_ => events.Add("UP"));
            button.OnExitInteractable.AddListener(_ => events.Add("EXIT"));

            EngineHost.PointerDown(Tap);
            EngineHost.PointerUp(Tap);
            EngineHost.PointerMove(new Vector2(10, 10));
            EngineHost.Run(0.2f);

            Assert.Equal(new[] { "enter", "down", "click", "up", "exit" }, events);
        }

        [Fact]
        public void ViewFadesReachTheirAlphaOverFrames()
        {
            var view = Ui<UIView>();
            var faded = 0;
            view.FadeOutAnimation(0.5f, () => faded++);
            EngineHost.Run(0.25f);
            Assert.InRange(view.Alpha, 0.05f, 0.95f);
            Assert.Equal(0, faded);
            EngineHost.Run(0.3f);
            Assert.Equal(0f, view.Alpha);
            Assert.False(view.RaycastTarget);
            Assert.Equal(1, faded);

            view.FadeInAnimation();
            EngineHost.Run(0.4f);
            Assert.Equal(1f, view.Alpha);
            Assert.True(view.RaycastTarget);

            view.FadeOutAnimation(0);
            EngineHost.Frame();
            Assert.Equal(0f, view.Alpha);
        }

        private static string Wav(string folder, string name, float seconds)
        {
            int rate = 16000, samples = (int)(rate * seconds);
            string path = Path.Combine(folder, name);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF"u8); writer.Write(36 + samples * 2); writer.Write("WAVEfmt "u8); writer.Write(16);
                writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
                writer.Write((short)2); writer.Write((short)16); writer.Write("data"u8); writer.Write(samples * 2);
                for (int i = 0; i < samples; i++) writer.Write((short)(Math.Sin(i * 0.1) * 8000));
            }
            return path;
        }

        [Fact]
        public void AudioPlayerPlaysTheItemsInOrderForTheirLengthAndSkipsOneWithoutAudio()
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
            var times = new List<float>();
            player.OnAudioPlayerDidStartPlayingOutputData += item => { events.Add("start " + item.OutputTextTarget); times.Add(Time.time); };
            player.OnAudioPlayerDidEndPlayingOutputData += item => { events.Add("end " + item.OutputTextTarget); times.Add(Time.time); };
            player.OnAudioPlayerDidEndPlaying += flags => events.Add("done " + flags);

            EngineHost.Post(() => player.Play(data, 7));
            Assert.True(EngineHost.RunUntil(() => events.Count == 5, 60));
            EngineHost.Run(1);

            Assert.Equal(new[] { "start a", "end a", "start b", "end b", "done 7" }, events);
            Assert.InRange(times[1] - times[0], 0.299f, 0.3f + 2 * EngineHost.DeltaTime);
            Assert.InRange(times[3] - times[2], 0.499f, 0.5f + 2 * EngineHost.DeltaTime);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TimingHandlerCallsOnTheMainThreadInsideFramesUntilStopped()
        {
            EngineHost.Reset();
            EngineHost.Pace = 1; // TimingHandler waits on the wall clock
            int testThread = Environment.CurrentManagedThreadId, delayed = 0, stopped = 0, ticks = 0;
            var offFrame = false;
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
            Assert.False(toStop.IsRunning);
            Assert.False(offFrame);
        }
    }
}
