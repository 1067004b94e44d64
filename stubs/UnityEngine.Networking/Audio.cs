// Stand-in for the Unity engine's audio (UnityEngine): AudioClip with real samples decoded from WAV (RIFF, PCM) or
// MP3 (NLayer), AudioSource that "plays" a clip for its length in engine time (no sound device), and Microphone that
// records from a WAV/MP3 file the host gives (Microphone.HostInputFile, default env MICROPHONE_INPUT_WAV), delivering
// its samples over engine time at the requested frequency, then silence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13, WAV = 20 }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        private float[] _data = new float[0]; // interleaved samples
        private volatile int _loadState = (int)AudioDataLoadState.Loaded;
        internal Action BeforeRead; // the microphone catches up before its clip is read

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;
        public AudioDataLoadState loadState { get => (AudioDataLoadState)_loadState; internal set => _loadState = (int)value; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { name = name };
            clip.Fill(new float[Math.Max(0, lengthSamples) * Math.Max(1, channels)], channels, frequency);
            return clip;
        }

        // Reads/writes wrap around the end of the clip, as a looping recording needs.
        public bool GetData(float[] data, int offsetSamples)
        {
            BeforeRead?.Invoke();
            float[] src = _data;
            if (src.Length == 0) return false;
            int start = (int)((long)offsetSamples * channels % src.Length);
            for (int i = 0; i < data.Length; i++) data[i] = src[(start + i) % src.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0) return false;
            int start = (int)((long)offsetSamples * channels % _data.Length);
            for (int i = 0; i < data.Length; i++) _data[(start + i) % _data.Length] = data[i];
            return true;
        }

        internal void Fill(float[] interleaved, int channelCount, int frequencyHz)
        {
            channels = Math.Max(1, channelCount);
            frequency = frequencyHz > 0 ? frequencyHz : 44100;
            _data = interleaved ?? new float[0];
            samples = _data.Length / channels;
            loadState = AudioDataLoadState.Loaded;
        }

        internal static AudioClip FromBytes(string name, byte[] bytes)
        {
            var clip = new AudioClip { name = name };
            clip.FillFrom(bytes);
            return clip;
        }

        // Unreadable data gives an empty (length 0) clip.
        internal void FillFrom(byte[] bytes)
        {
            float[] data = AudioDecoder.Decode(bytes, out int ch, out int hz);
            Fill(data, ch, hz);
        }
    }

    internal static class AudioDecoder
    {
        internal static float[] Decode(byte[] b, out int channels, out int frequency)
        {
            channels = 1; frequency = 44100;
            if (b == null || b.Length < 12) return new float[0];
            try
            {
                return Encoding.ASCII.GetString(b, 0, 4) == "RIFF" ? DecodeWav(b, out channels, out frequency) : DecodeMp3(b, out channels, out frequency);
            }
            catch (Exception)
            {
                return new float[0];
            }
        }

        private static float[] DecodeWav(byte[] b, out int channels, out int frequency)
        {
            channels = 1; frequency = 44100;
            int bits = 16, format = 1, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, body);
                    channels = BitConverter.ToInt16(b, body + 2);
                    frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    // streamed WAVs carry a bogus size: take what is there
                    int count = size < 0 || body + size > b.Length ? b.Length - body : size;
                    int bytesPer = bits / 8, n = count / bytesPer;
                    var data = new float[n - n % Math.Max(1, channels)];
                    for (int i = 0; i < data.Length; i++)
                    {
                        int o = body + i * bytesPer;
                        data[i] = format == 3 && bits == 32 ? BitConverter.ToSingle(b, o)
                            : bits == 8 ? (b[o] - 128) / 128f
                            : bits == 24 ? ((b[o] << 8 | b[o + 1] << 16 | b[o + 2] << 24) >> 8) / 8388608f
                            : bits == 32 ? BitConverter.ToInt32(b, o) / 2147483648f
                            : BitConverter.ToInt16(b, o) / 32768f;
                    }
                    return data;
                }
                pos = body + size + (size & 1);
            }
            return new float[0];
        }

        private static float[] DecodeMp3(byte[] b, out int channels, out int frequency)
        {
            using (var mp3 = new NLayer.MpegFile(new MemoryStream(b)))
            {
                channels = mp3.Channels;
                frequency = mp3.SampleRate;
                var all = new List<float>();
                var buffer = new float[8192];
                int read;
                while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < read; i++) all.Add(buffer[i]);
                return all.ToArray();
            }
        }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }

        // Playing while engine time since Play is shorter than the clip.
        public bool isPlaying => _playing && clip != null && Time.unscaledTime - _startTime < clip.length;

        public void Play()
        {
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop() => _playing = false;

        public void Pause() => _playing = false;
    }

    public static class Microphone
    {
        private static string _hostInputFile = Environment.GetEnvironmentVariable("MICROPHONE_INPUT_WAV");
        private static AudioClip _clip;
        private static bool _loop;
        private static float _startTime;
        private static long _written, _feedAt;
        private static float[] _feed = new float[0];

        // The file the "user" speaks into the microphone: played once from when it is set (or from Start), then silence.
        public static string HostInputFile
        {
            get => _hostInputFile;
            set
            {
                _hostInputFile = value;
                if (_clip != null)
                {
                    CatchUp();
                    LoadFeed();
                }
            }
        }

        public static string[] devices => new[] { "Host microphone" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            _clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
            _clip.BeforeRead = CatchUp;
            _loop = loop;
            _startTime = Time.unscaledTime;
            _written = 0;
            LoadFeed();
            return _clip;
        }

        public static void End(string deviceName)
        {
            if (_clip != null) _clip.BeforeRead = null;
            _clip = null;
        }

        public static int GetPosition(string deviceName)
        {
            if (_clip == null) return 0;
            CatchUp();
            return (int)(_loop ? _written % _clip.samples : Math.Min(_written, _clip.samples));
        }

        private static void LoadFeed()
        {
            _feedAt = _written;
            _feed = new float[0];
            if (string.IsNullOrEmpty(_hostInputFile) || !File.Exists(_hostInputFile)) return;
            float[] src = AudioDecoder.Decode(File.ReadAllBytes(_hostInputFile), out int ch, out int hz);
            int frames = src.Length / ch, rate = _clip.frequency;
            var mono = new float[frames];
            for (int i = 0; i < frames; i++)
            {
                float sum = 0;
                for (int c = 0; c < ch; c++) sum += src[i * ch + c];
                mono[i] = sum / ch;
            }
            _feed = new float[(int)((long)frames * rate / hz)];
            for (int i = 0; i < _feed.Length; i++)
            {
                double at = (double)i * hz / rate;
                int k = (int)at;
                float f = (float)(at - k);
                _feed[i] = k + 1 < frames ? mono[k] * (1 - f) + mono[k + 1] * f : mono[Math.Min(k, frames - 1)];
            }
        }

        // Writes the samples a device would have delivered up to the current engine time.
        private static void CatchUp()
        {
            if (_clip == null) return;
            long target = (long)((Time.unscaledTime - _startTime) * _clip.frequency);
            if (!_loop) target = Math.Min(target, _clip.samples);
            if (target <= _written) return;
            var one = new float[1];
            for (long s = Math.Max(_written, target - _clip.samples); s < target; s++)
            {
                long f = s - _feedAt;
                one[0] = f >= 0 && f < _feed.Length ? _feed[f] : 0f;
                _clip.SetData(one, (int)(s % _clip.samples));
            }
            _written = target;
        }
    }
}
