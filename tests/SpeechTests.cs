using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using UnityEngine;
using ValroBex.Foundation;
using ValroBex.Foundation.Extensions;
using ValroBex.SpeechRecognition;
using ValroBex.SpeechRecognition.WebRequesters;
using ValroBex.SpeechSynthesizing;
using Xunit;

namespace Tests
{
    // The speech libraries beside the app: recognition of what the microphone hears, and synthesis, against the stand-in servers;
    // WAV audio decoded into clips.
    public class SpeechTests
    {
        private const int Chunk = 16000 / 30; // samples the recorder reads per frame

        private static void Begin()
        {
            EngineHost.Reset();
            EngineHost.Pace = 0.05f;
            if (StandInServers.BaseUrl == null) StandInServers.Start(SceneRun.DataFolder());
            while (StandInServers.Requests.TryDequeue(out _)) { }
        }

        private static SpeechRecognizer Listen(string wav, List<string> events)
        {
            Begin();
            Microphone.HostInputFile = wav;
            var recognizer = new SpeechRecognizer(new ValroBex.VoiceRecorder.UnityVoiceRecorder(),
                new GoogleSpeechRecognitionRequester(Language.BritishEnglish, new SpeechRecognitionCredentials("id", "key"))) { Threshold = 50 };
            recognizer.OnResult += (_, text, final) => events.Add("result " + text);
            recognizer.OnError += (_, error) => events.Add("error");
            recognizer.OnCancel += _ => events.Add("cancel");
            recognizer.Start(new List<string> { "yes i do" });
            return recognizer;
        }

        // seconds of silence, of a tone, of silence (16 kHz mono PCM16)
        private static string Wav(params float[] seconds)
        {
            var samples = new List<short>();
            for (var part = 0; part < seconds.Length; part++)
                for (var i = 0; i < (int)(seconds[part] * 16000); i++)
                    samples.Add((short)(part % 2 == 1 ? 12000 * Math.Cos(2 * Math.PI * 300 * i / 16000) : 0));
            var path = Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Count * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples.Count * 2);
                samples.ForEach(w.Write);
            }
            return path;
        }

        // the text spoken by espeak-ng between 3 s of silence and 3 s more
        private static string Spoken(string text)
        {
            var path = Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N"));
            System.Diagnostics.Process.Start("espeak-ng", new[] { "-v", "en-us", "-w", path + ".wav", text }).WaitForExit();
            System.Diagnostics.Process.Start("sox", new[] { path + ".wav", path + "-padded.wav", "pad", "3", "3" }).WaitForExit();
            return path + "-padded.wav";
        }

        [Fact]
        public void SpeechBetweenSilencesIsRecognizedWithTheSilenceBeforeItFirst()
        {
            var events = new List<string>();
            Listen(Spoken("yes i do"), events);
            Assert.True(EngineHost.RunUntil(() => events.Count > 0, 600));

            Assert.Equal(new[] { "result Yes i do" }, events);
            var body = JObject.Parse(System.Text.Encoding.UTF8.GetString(StandInServers.Requests.Single(r => r.Path.Contains("speech:recognize")).Body));
            Assert.Equal("LINEAR16", (string)body["config"]["encoding"]);
            Assert.Equal("en-GB", (string)body["config"]["languageCode"]);
            Assert.Equal(16000, (int)body["config"]["sampleRateHertz"]);
            Assert.Equal("yes i do", (string)body["config"]["speechContexts"]["phrases"][0]);
            // only the last 60 chunks of the 3 s of silence before the voice are kept, and sent first
            var audio = Convert.FromBase64String((string)body["audio"]["content"]);
            var silenceBefore = Array.FindIndex(audio, b => b != 0) / 2;
            Assert.InRange(silenceBefore, 59 * Chunk, 61 * Chunk);
            Assert.True(audio.Length / 2 > silenceBefore + 15000);
        }

        [Fact]
        public void OnlySilenceCancelsWithoutARequest()
        {
            var events = new List<string>();
            var recognizer = Listen(Wav(4), events);
            EngineHost.Run(3);
            recognizer.Stop();
            EngineHost.Run(1);

            Assert.Equal(new[] { "cancel" }, events);
            Assert.DoesNotContain(StandInServers.Requests, r => r.Path.Contains("speech:recognize"));
        }

        [Fact]
        public void ARecognizeAnswerWithoutResultsIsAnError() // a tone: loud, but no words to hear
        {
            var events = new List<string>();
            Listen(Wav(0.5f, 1, 2), events);
            Assert.True(EngineHost.RunUntil(() => events.Count > 0, 600));
            Assert.Equal(new[] { "error" }, events);
        }

        [Fact]
        public void BothVoiceRecordersDeliverEverySampleWhileTheirOneSecondClipLoops()
        {
            Begin();
            Microphone.HostInputFile = Wav(0.5f, 2);
            var received = new[] { 0, 0 };
            var recorder = new ValroBex.VoiceRecorder.UnityVoiceRecorder();
            var recorder8k = new ValroBex.Recording.UnityVoiceRecorder();
            recorder.OnRecorderDidUpdateAudioData += (bytes, volume) => received[0] += bytes.Length / 2;
            recorder8k.OnRecorderDidUpdateAudioData += (bytes, volume) => received[1] += bytes.Length / 2;
            recorder.StartRecording();
            EngineHost.Run(2.5f);
            recorder.StopRecording();
            recorder8k.Start();
            EngineHost.Run(2.5f);
            recorder8k.Stop();

            Assert.InRange(received[0], 40000 - 2, 40000); // 2.5 s at 16000 Hz
            Assert.InRange(received[1], 20000 - 2, 20000); // 2.5 s at 8000 Hz
        }

        [Fact]
        public void AStopWhileTheLastRequestRunsGivesOnlyTheNewRequestsResult()
        {
            Begin();
            var events = new List<string>();
            var requester = new GoogleSpeechRecognitionRequester(Language.BritishEnglish, new SpeechRecognitionCredentials("id", "key"))
            {
                SamplingRate = 22050, ExpectedOutputs = new List<string> { "yes i do" }
            };
            requester.OnResult += (text, final) => events.Add("result " + text);
            requester.OnError += error => events.Add("error");
            var speech = File.ReadAllBytes(Spoken("yes i do")).Skip(44).ToArray(); // espeak-ng's PCM at 22050 Hz
            for (var i = 0; i < 2; i++)
            {
                requester.Start();
                requester.Recognize(speech);
                requester.Stop();
            }
            Assert.True(EngineHost.RunUntil(() => !requester.IsRunning, 600));
            EngineHost.Run(1);

            Assert.StartsWith("result ", Assert.Single(events)); // what pocketsphinx hears at this rate may differ a little
        }

        [Fact]
        public void SynthesisGivesTheSpokenClipAndAnHttpErrorReachesOnError()
        {
            var results = new List<object>();
            Begin();
            var synthesizer = new NuanceSpeechSynthesizer("id", "key");
            foreach (var text in new[] { "good morning to you", " " })
            {
                var operation = synthesizer.Synthesize(text, Language.German);
                operation.OnCompleted += results.Add;
                operation.OnError += results.Add;
            }
            Assert.True(EngineHost.RunUntil(() => results.Count == 2, 600));

            var clip = results.OfType<AudioClip>().Single();
            Assert.Equal(22050, clip.frequency);
            Assert.InRange(clip.length, 0.8f, 3f);
            var samples = new float[clip.samples];
            clip.GetData(samples, 0);
            Assert.Contains(samples, sample => Math.Abs(sample) > 0.1f);
            Assert.Equal("HTTP/1.1 400 Bad Request", results.OfType<string>().Single());
        }

        // A 16 kHz PCM16 WAV of the interleaved samples, with the chunks that follow its data chunk.
        private static byte[] WavBytes(short channels, short[] samples, byte[] after)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2 + after.Length); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write(channels); w.Write(16000); w.Write(32000 * channels); w.Write((short)(2 * channels)); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
                Array.ForEach(samples, w.Write);
                w.Write(after);
            }
            return stream.ToArray();
        }

        private static float[] Data(AudioClip clip)
        {
            var data = new float[clip.samples * clip.channels];
            clip.GetData(data, 0);
            return data;
        }

        [Fact]
        public void StereoWavGivesAClipWithBothChannels()
        {
            var clip = AudioClipExtension.CreateAudioClip(WavBytes(2, new short[] { 8192, -8192, 16384, -16384 }, new byte[0]));
            Assert.Equal((2, 2), (clip.channels, clip.samples));
            Assert.Equal(new[] { 0.25f, -0.25f, 0.5f, -0.5f }, Data(clip));
        }

        [Fact]
        public void WavDataEndsWhereItsChunkEnds()
        {
            var list = "LIST"u8.ToArray().Concat(BitConverter.GetBytes(3)).Concat("abc"u8.ToArray()).ToArray();
            var clip = AudioClipExtension.CreateAudioClip(WavBytes(1, new short[] { 8192, 16384 }, list));
            Assert.Equal(new[] { 0.25f, 0.5f }, Data(clip));
        }
    }
}
