// Stand-in for the remote servers the app and the speech libraries talk to: the lessons API
// (api.lessons.example), the chatbot service (api.chatbot-service.example), Google speech recognize,
// Nuance dictation and TTS, and the emojione PNG CDN. One HttpListener on 127.0.0.1 (a free port)
// answers them all from an example data folder (see examples/data/README.md for its layout). Speech is
// recognized by Debian's pocketsphinx (English model, audio brought to 16 kHz by sox) and synthesized by espeak-ng.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public static class StandInServers
    {
        public sealed class Request
        {
            public string Method;
            public string Path;
            public NameValueCollection Query;
            public NameValueCollection Headers;
            public byte[] Body;
        }

        private const string LessonsPath = "/v1/ar/resources";
        private const string ChatbotPath = "/v1/vr/chatbot/";
        private const string GooglePath = "/v1/speech:recognize";
        private const string NuanceAsrPath = "/NMDPAsrCmdServlet/dictation";
        private const string NuanceTtsPath = "/NMDPTTSCmdServlet/tts";
        private const string EmojiPath = "/ajax/libs/emojione/2.2.7/assets/png/";

        private static HttpListener _listener;
        private static string _data;
        private static string _introBot;
        private static Dictionary<string, string> _urls;

        /// <summary>Root of the running server, e.g. http://127.0.0.1:41234 (what {BASE} in data files becomes).</summary>
        public static string BaseUrl { get; private set; }
        public static Action<string> Log = Console.WriteLine;
        /// <summary>How long the chatbot takes to answer (a slow network).</summary>
        public static TimeSpan ChatbotDelay { get; set; }
        public static readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();

        /// <summary>Starts the server on a free port; returns the value of each address setting (env var name → URL),
        /// and sets those environment variables unless told not to.</summary>
        public static IReadOnlyDictionary<string, string> Start(string dataFolder, bool setEnvironment = true)
        {
            Stop();
            _data = Path.GetFullPath(dataFolder);
            var config = File.Exists(Path.Combine(_data, "servers.json")) ? JObject.Parse(File.ReadAllText(Path.Combine(_data, "servers.json"))) : new JObject();
            _introBot = (string)config["introBot"] ?? "1";
            for (var attempt = 0; _listener == null; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                try { listener.Start(); }
                catch (HttpListenerException) when (attempt < 5) { continue; }
                _listener = listener;
                BaseUrl = $"http://127.0.0.1:{port}";
            }
            var running = _listener;
            Task.Run(() => Loop(running));
            _urls = new Dictionary<string, string>
            {
                { "LESSONS_API_URL", BaseUrl + LessonsPath },
                { "CHATBOT_API_URL", BaseUrl + ChatbotPath },
                { "GOOGLE_SPEECH_URL", BaseUrl + GooglePath + "?key=" },
                { "NUANCE_ASR_URL", BaseUrl + NuanceAsrPath + "?" },
                { "NUANCE_TTS_URL", BaseUrl + NuanceTtsPath },
                { "EMOJI_CDN_URL", BaseUrl + EmojiPath },
            };
            if (!setEnvironment) return _urls;
            foreach (var pair in _urls) Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            return _urls;
        }

        /// <summary>Stops the server and clears the environment variables Start set.</summary>
        public static void Stop()
        {
            if (_listener == null) return;
            try { _listener.Close(); } catch (ObjectDisposedException) { }
            _listener = null;
            foreach (var pair in _urls)
                if (Environment.GetEnvironmentVariable(pair.Key) == pair.Value) Environment.SetEnvironmentVariable(pair.Key, null);
            BaseUrl = null;
        }

        private static async Task Loop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            (int Status, string Type, byte[] Body) answer;
            try
            {
                using var buffer = new MemoryStream();
                request.InputStream.CopyTo(buffer);
                var received = new Request { Method = request.HttpMethod, Path = path, Query = request.QueryString, Headers = request.Headers, Body = buffer.ToArray() };
                Requests.Enqueue(received);
                answer = Route(received);
            }
            catch (Exception e)
            {
                answer = Text(500, e.GetType().Name + ": " + e.Message);
            }
            Log?.Invoke($"server: {request.HttpMethod} {path} -> {answer.Status}");
            try
            {
                var response = context.Response;
                response.StatusCode = answer.Status;
                response.ContentType = answer.Type;
                response.ContentLength64 = answer.Body.Length;
                response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                response.Close();
            }
            catch (Exception) { }
        }

        private static (int, string, byte[]) Route(Request r)
        {
            var p = r.Path;
            bool Is(string prefix, string method) => p.StartsWith(prefix, StringComparison.Ordinal) && r.Method == method;
            if (Is(LessonsPath + "/lessons/", "GET")) return LessonResource(p.Substring(LessonsPath.Length + 9));
            if (Is(LessonsPath + "/bots/", "GET")) return BotResource(p.Substring(LessonsPath.Length + 6));
            if (Is("/files/", "GET")) return DataFile(Uri.UnescapeDataString(p.Substring(7)));
            if (Is(ChatbotPath, "POST"))
            {
                Thread.Sleep(ChatbotDelay);
                return Chatbot(p.Substring(ChatbotPath.Length), r);
            }
            if (Is(GooglePath, "POST")) return GoogleRecognize(r.Body);
            if (Is(NuanceAsrPath, "POST"))
            {
                var rate = Regex.Match(r.Headers["Content-Type"] ?? "", "rate=(\\d+)");
                var heard = Recognize(r.Body, rate.Success ? int.Parse(rate.Groups[1].Value) : 16000);
                return Text(200, heard == "" ? "" : heard + "\n");
            }
            if (Is(NuanceTtsPath, "POST")) return Synthesize(Encoding.UTF8.GetString(r.Body), r.Query["ttsLang"]);
            if (Is(EmojiPath, "GET") && p.EndsWith(".png")) return (200, "image/png", Png(p.Substring(EmojiPath.Length)));
            return Text(404, "not found");
        }

        #region Lessons server

        private static (int, string, byte[]) LessonResource(string id)
        {
            if (!int.TryParse(id, out _)) return Text(404, "lesson not found");
            var lesson = ReadData($"lessons/{id}.json");
            if (lesson == null) return Text(404, "lesson not found");
            if ((bool?)lesson["premium"] == true) return Text(403, "premium lesson");
            return Json(new JObject { { "resource", new JObject { { "url", $"{BaseUrl}/files/lessons/{id}.json" } } } });
        }

        private static (int, string, byte[]) BotResource(string id)
        {
            if (id == "intro") id = _introBot;
            var bot = int.TryParse(id, out _) ? ReadData($"bots/{id}.json") : null;
            if (bot == null) return Text(404, "bot not found");
            if ((bool?)bot["premium"] == true) return Text(403, "premium bot");
            return Json(new JObject { { "botID", (int?)bot["botID"] ?? int.Parse(id) }, { "resource", new JObject { { "url", $"{BaseUrl}/files/bots/{id}.json" } } } });
        }

        private static (int, string, byte[]) DataFile(string relative)
        {
            var full = Path.GetFullPath(Path.Combine(_data, relative));
            if (!full.StartsWith(_data + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full)) return Text(404, "not found");
            var extension = Path.GetExtension(full);
            if (extension != ".json")
                return (200, extension == ".mp3" ? "audio/mpeg" : extension == ".wav" ? "audio/wav" : "application/octet-stream", File.ReadAllBytes(full));
            var json = ReadData(relative);
            if ((bool?)json["premium"] == true) return Text(403, "premium");
            return Json(json);
        }

        /// <summary>A JSON file of the data folder with {BASE} replaced by the server's root URL, or null.</summary>
        private static JObject ReadData(string relative)
        {
            var full = Path.Combine(_data, relative);
            return File.Exists(full) ? JObject.Parse(File.ReadAllText(full).Replace("{BASE}", BaseUrl)) : null;
        }

        #endregion

        #region Chatbot server

        // Script: {"audioBase", "fallback": [outputs], "items": [{"outputs", "emoji", "suggestions": [[outputs]],
        // "answers": ["my name is *", ...], "next"?, "fallback"?}]}. An item without answers (or the last) is the end.
        private static (int, string, byte[]) Chatbot(string endpoint, Request r)
        {
            var values = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(r.Body));
            string Value(string key) => values[key] ?? r.Headers[key];
            if (!int.TryParse(Value("mother_lang"), out var mother) || mother <= 0 || !int.TryParse(Value("target_lang"), out var target) || target <= 0)
                return Text(400, "mother_lang and target_lang are required");
            var script = int.TryParse(Value("bot_id"), out var botId) ? ReadData($"chatbot/{botId}.json") : null;
            if (script == null) return Text(404, "bot not found");
            var items = (JArray)script["items"];
            if (endpoint == "start") return Json(ChatbotItem(script, 0, null));
            if (endpoint != "analyze") return Text(404, "not found");
            if (!int.TryParse(Value("item_index"), out var index) || index < 0 || index >= items.Count) return Text(400, "bad item_index");
            var item = items[index];
            var input = Normalize(Value("user_input") ?? "", false);
            var match = (item["answers"] as JArray ?? new JArray()).Select(a => (string)a)
                .FirstOrDefault(a => Regex.IsMatch(input, "^" + Regex.Escape(Normalize(a, true)).Replace("\\*", ".*") + "$"));
            if (match == null)
                return Json(new JObject { { "fallback", new JObject { { "outputs", Outputs(item["fallback"] ?? script["fallback"]) } } } });
            return Json(ChatbotItem(script, Math.Min((int?)item["next"] ?? index + 1, items.Count - 1), match));
        }

        private static JObject ChatbotItem(JObject script, int index, string match)
        {
            var items = (JArray)script["items"];
            var item = items[index];
            var success = new JObject
            {
                { "item_index", index },
                { "audio_base_url", script["audioBase"] },
                { "outputs", Outputs(item["outputs"]) },
                { "suggestions", new JArray((item["suggestions"] as JArray ?? new JArray()).Select(Outputs)) },
                { "match", match },
                { "emoji", item["emoji"] },
                { "end", index == items.Count - 1 || !(item["answers"] as JArray ?? new JArray()).Any() },
            };
            if (script["fallback"] is JArray fallback && fallback.Count > 0) success["default_fallback"] = fallback[0];
            return new JObject { { "success", success } };
        }

        /// <summary>The output components, each given an output_id when the script has none.</summary>
        private static JArray Outputs(JToken outputs)
        {
            var copy = outputs is JArray array ? (JArray)array.DeepClone() : new JArray();
            for (var i = 0; i < copy.Count; i++)
                if (copy[i] is JObject component && component["output_id"] == null) component["output_id"] = i + 1;
            return copy;
        }

        private static string Normalize(string text, bool keepWildcard)
        {
            var letters = text.ToLowerInvariant().Where(c => !(char.IsPunctuation(c) || char.IsSymbol(c)) || (keepWildcard && c == '*'));
            return Regex.Replace(new string(letters.ToArray()), "\\s+", " ").Trim();
        }

        #endregion

        #region Speech servers

        private static (int, string, byte[]) GoogleRecognize(byte[] body)
        {
            JObject json;
            try { json = JObject.Parse(Encoding.UTF8.GetString(body)); }
            catch (Exception) { return Text(400, "bad JSON"); }
            var heard = Recognize(Convert.FromBase64String((string)json["audio"]?["content"] ?? ""), (int?)json["config"]?["sampleRateHertz"] ?? 16000);
            if (heard == "") return Json(new JObject());
            var alternative = new JObject { { "transcript", heard } };
            return Json(new JObject { { "results", new JArray(new JObject { { "alternatives", new JArray(alternative) } }) } });
        }

        /// <summary>What pocketsphinx hears in 16-bit mono PCM at the given rate: its utterances joined, or "" for none.</summary>
        private static string Recognize(byte[] pcm, int rate)
        {
            if (pcm.Length == 0) return "";
            var raw = Path.GetTempFileName();
            var wav = raw + ".wav";
            try
            {
                File.WriteAllBytes(raw, pcm);
                Run("sox", null, "-t", "raw", "-r", rate.ToString(), "-e", "signed", "-b", "16", "-c", "1", raw, "-r", "16000", wav);
                return Regex.Replace(Run("pocketsphinx_continuous", null, "-infile", wav, "-logfn", "/dev/null"), "\\s+", " ").Trim();
            }
            finally
            {
                File.Delete(raw);
                File.Delete(wav);
            }
        }

        /// <summary>The WAV espeak-ng speaks the text in, in the voice of the language (e.g. de-DE).</summary>
        private static (int, string, byte[]) Synthesize(string text, string language)
        {
            if (string.IsNullOrWhiteSpace(text)) return Text(400, "no text");
            var wav = Path.GetTempFileName();
            try
            {
                Run("espeak-ng", text, "--stdin", "-v", language ?? "en", "-w", wav);
                return (200, "audio/x-wav", File.ReadAllBytes(wav));
            }
            finally
            {
                File.Delete(wav);
            }
        }

        /// <summary>Runs a program with the input on its stdin; its stdout, or an exception with its stderr when it fails.</summary>
        private static string Run(string program, string input, params string[] arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardInputEncoding = new UTF8Encoding(false) };
            using var process = Process.Start(start);
            process.StandardInput.Write(input ?? "");
            process.StandardInput.Close();
            var errors = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0) throw new InvalidOperationException($"{program}: {errors.Result.Trim()}");
            return output;
        }

        #endregion

        #region Emoji CDN

        /// <summary>A 16x16 single-colour PNG; the colour follows the emoji code.</summary>
        private static byte[] Png(string name)
        {
            var hash = name.Aggregate(17u, (h, c) => h * 31 + c);
            var rgb = new[] { (byte)(hash >> 16 | 0x40), (byte)(hash >> 8 | 0x40), (byte)(hash | 0x40) };
            var raw = new MemoryStream();
            for (var y = 0; y < 16; y++)
            {
                raw.WriteByte(0);
                for (var x = 0; x < 16; x++) raw.Write(rgb, 0, 3);
            }
            var packed = new MemoryStream();
            using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(zlib);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 16, 0, 0, 0, 16, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = 0xFFFFFFFFu;
            foreach (var b in typed)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            void BigEndian(uint v) => png.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
            BigEndian((uint)data.Length);
            png.Write(typed);
            BigEndian(~crc);
        }

        #endregion

        private static (int, string, byte[]) Json(JToken json) => (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None)));

        private static (int, string, byte[]) Text(int status, string text) => (status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
    }
}
