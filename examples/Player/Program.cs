// The player: the Android host's part. Starts the stand-in servers on 127.0.0.1 with the data folder, loads the host
// JSON, builds the lesson scene and runs its frames in real time while it reads commands on stdin:
// tap X Y | say TEXT | back | network on|off | pause | resume | camera X Y Z | wait SECONDS | quit
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using Stubs.Servers;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var hostJson = Path.GetFullPath(args.Length > 0 ? args[0] : "examples/data/host-lesson.json");
            Start(hostJson);
            LessonScene.Build();

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            EngineHost.Pace = 1;
            var waitUntil = 0f;
            while (true)
            {
                EngineHost.Frame();
                Display.Print();
                if (Time.time < waitUntil) continue;
                if (commands.TryTake(out var command))
                {
                    Console.WriteLine("> " + command);
                    if (!Execute(command.Trim().Split(' ', 2), ref waitUntil)) break;
                }
                else if (commands.IsCompleted) break;
            }

            StandInServers.Stop();
            return 0;
        }

        // The host's side of a start: servers, settings pointed at them, a fresh data folder, the host JSON.
        public static void Start(string hostJson)
        {
            if (StandInServers.BaseUrl == null) StandInServers.Start(Path.GetDirectoryName(hostJson));
            var persistent = Path.Combine(Path.GetTempPath(), "valrobex-player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(persistent);
            Application.persistentDataPath = persistent;
            AndroidHost.Load(hostJson);
        }

        private static bool Execute(string[] command, ref float waitUntil)
        {
            var argument = command.Length > 1 ? command[1] : string.Empty;
            var numbers = Array.ConvertAll(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries),
                number => float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0f);
            Array.Resize(ref numbers, Math.Max(numbers.Length, 3)); // missing numbers count as 0, as unreadable ones do
            switch (command[0])
            {
                case "tap":
                    EngineHost.PointerDown(new Vector2(numbers[0], numbers[1]));
                    EngineHost.PointerUp(new Vector2(numbers[0], numbers[1]));
                    break;
                case "say":
                    AndroidHost.Say(argument);
                    break;
                case "back":
                    EngineHost.KeyDown(KeyCode.Escape);
                    break;
                case "network":
                    Application.internetReachability = argument == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "pause":
                case "resume":
                    EngineHost.SetApplicationPause(command[0] == "pause");
                    break;
                case "plane":
                    ArCommands.Execute(argument);
                    break;
                case "camera":
                    Camera.main.transform.position = new Vector3(numbers[0], numbers[1], numbers[2]);
                    break;
                case "wait":
                    waitUntil = Time.time + numbers[0];
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + command[0]);
                    break;
            }
            return true;
        }
    }
}
