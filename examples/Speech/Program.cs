// The speech libraries' example: dotnet run --project examples/Speech -- SPEECH.wav "TEXT TO SAY"
// Starts the stand-in servers on 127.0.0.1 (data folder examples/data), lets the microphone "hear" the WAV in real
// time, recognizes it through SpeechRecognizer with the Unity voice recorder and the Google requester, prints the
// result, then synthesizes the text with the Nuance synthesizer and prints the clip's length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using UnityEngine;
using ValroBex.Foundation;
using ValroBex.SpeechRecognition;
using ValroBex.SpeechRecognition.WebRequesters;
using ValroBex.SpeechSynthesizing;

namespace Speech
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: dotnet run --project examples/Speech -- SPEECH.wav \"TEXT TO SAY\"");
                return 2;
            }
            StandInServers.Start("examples/data"); // before the requesters read their server addresses
            Microphone.HostInputFile = Path.GetFullPath(args[0]);
            EngineHost.Pace = 1;

            var done = false;
            var recognizer = new SpeechRecognizer(new ValroBex.VoiceRecorder.UnityVoiceRecorder(),
                new GoogleSpeechRecognitionRequester(Language.AmericanEnglish, new SpeechRecognitionCredentials("example", "example-key"))) { Threshold = 45 };
            recognizer.OnRecognizingStart += r => Console.WriteLine($"voice over the threshold at {Time.time:0.00} s");
            recognizer.OnListeningEnd += r => Console.WriteLine($"one second below the threshold: stop at {Time.time:0.00} s");
            recognizer.OnResult += (r, text, isFinal) => { Console.WriteLine("recognized: " + text); done = true; };
            recognizer.OnError += (r, error) => { Console.WriteLine("recognition error: " + error); done = true; };
            recognizer.OnCancel += r => { Console.WriteLine("only silence: cancelled without a request"); done = true; };
            recognizer.Start(new List<string> { args[1] });
            // the voice stops the recognizer by itself; after the file (and 2 s more) only silence is left to stop
            if (!EngineHost.RunUntil(() => done, Seconds(args[0]) + 2) && recognizer.IsStarted) recognizer.Stop();
            EngineHost.RunUntil(() => done, 30);
            foreach (var request in StandInServers.Requests)
            {
                var body = JObject.Parse(Encoding.UTF8.GetString(request.Body));
                var config = body["config"];
                var audio = Convert.FromBase64String((string)body["audio"]["content"]);
                Console.WriteLine($"the server got {audio.Length / 2f / (int)config["sampleRateHertz"]:0.00} s of {config["encoding"]} at {config["sampleRateHertz"]} Hz, {config["languageCode"]}");
            }

            done = false;
            var operation = new NuanceSpeechSynthesizer("example", "example-key").Synthesize(args[1], Language.AmericanEnglish);
            operation.OnCompleted += clip => { Console.WriteLine($"synthesized \"{args[1]}\": {clip.length:0.00} s ({clip.samples} samples at {clip.frequency} Hz)"); done = true; };
            operation.OnError += error => { Console.WriteLine("synthesis error: " + error); done = true; };
            EngineHost.RunUntil(() => done, 30);

            StandInServers.Stop();
            return 0;
        }

        private static float Seconds(string wav) // length of a PCM WAV: data bytes over the header's byte rate
        {
            var bytes = File.ReadAllBytes(wav);
            return (bytes.Length - 44) / (float)BitConverter.ToInt32(bytes, 28);
        }
    }
}
