/*
 * Converts between Unity AudioClips and raw audio. It can read RMS levels and sample chunks from a
 * clip, write a clip as 16-bit PCM bytes, and build a clip from WAV-format bytes. CreateAudioClip
 * passes the bytes to BytesToPCMWAV, which reads the header and walks to the data chunk. That
 * returns the sample count, frequency, channel count and per-channel float samples. Interleaved
 * then merges stereo channels into the single array that SetData takes. The Task variant runs only
 * the parsing through Task.Run and creates the clip after the await.
 */
namespace ValroBex.Foundation.Extensions
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using UnityEngine;

    public static class AudioClipExtension
    {
        /// <summary>
        /// Reads chunkSize frames, all channels interleaved, starting at lastSample, and returns
        /// the square root of the mean square. For example, the samples 0.5 and -0.5 give 0.5.
        /// </summary>
        public static float GetRms(this AudioClip audioClip, int chunkSize, int lastSample)
        {
            var chunk = new float[chunkSize * audioClip.channels];

            audioClip.GetData(chunk, lastSample);

            var sum = chunk.Sum(sample => Mathf.Pow(sample, 2));

            return Mathf.Sqrt(sum / chunk.Length);
        }

        public static float GetRms(this AudioClip audioClip, float[] samples)
        {
            var sampleSum = samples.Sum(sample => Mathf.Pow(sample, 2));

            return Mathf.Sqrt(sampleSum / samples.Length);
        }

        public static float[] GetSamples(this AudioClip audioClip, int chunkSize, int lastSample)
        {
            var chunk = new float[chunkSize * audioClip.channels];

            audioClip.GetData(chunk, lastSample);

            return chunk;
        }

        public static byte[] ToBytes(this AudioClip clip, int chunkSize = 0, int offset = 0)
        {
            // A chunk size of 0 means the whole clip.
            if (chunkSize == 0)
            {
                chunkSize = clip.samples;
            }

            // Get all the samples from the AudioClip
            var samples = clip.GetSamples(chunkSize, offset);

            // Convert float samples to 16-bit PCM short samples
            var shortSamples = new short[samples.Length];
            for (var i = 0; i < samples.Length; i++)
            {
                // PCM 16-bit is the range from -32768 to 32767
                shortSamples[i] = (short)(samples[i] * short.MaxValue);
            }

            // Convert the 16-bit PCM short samples into bytes
            var bytes = new byte[samples.Length * 2];
            for (var i = 0; i < shortSamples.Length; i++)
            {
                // BitConverter writes each short in the machine's byte order, two bytes per
                // sample.
                var shortBytes = BitConverter.GetBytes(shortSamples[i]);
                shortBytes.CopyTo(bytes, i * 2);
            }

            return bytes;
        }

        public static async Task<AudioClip> CreateAudioClipTask(byte[] bytes)
        {
            var result = await BytesToPCMWAVTask(bytes);
            var audioClip = AudioClip.Create("Sound", result.Item1, result.Item3, result.Item2, false);
            audioClip.SetData(Interleaved(result.Item4, result.Item5), 0);
            return audioClip;
        }

        public static AudioClip CreateAudioClip(byte[] bytes)
        {
            var dataSource = BytesToPCMWAV(bytes);
            var audioClip = AudioClip.Create("Sound", dataSource.Item1, dataSource.Item3, dataSource.Item2, false);
            audioClip.SetData(Interleaved(dataSource.Item4, dataSource.Item5), 0);
            return audioClip;
        }

        private static async Task<Tuple<int, int, int, float[], float[]>> BytesToPCMWAVTask(byte[] bytes)
        {
            return await Task.Run(() =>
            {
                return BytesToPCMWAV(bytes);
            });
        }

        private static Tuple<int, int, int, float[], float[]> BytesToPCMWAV(byte[] bytes)
        {
            // Reads the channel count from byte 22 and the sample rate from bytes 24 to 27 of the
            // WAV header.
            var chanels = bytes[22];
            var frequency = BytesToInt(bytes, 24);
            // Chunk scanning starts at 12, just past the RIFF header.
            var offset = 12;

            // Each pass skips one chunk: its 4-byte ID, then its little-endian 4-byte size, then
            // its body. For example, a chunk at 12 with a 16-byte body moves offset to 36. The
            // loop stops when the ID bytes match the tested chunk ID.
            while (!(bytes[offset] == 0x64 && bytes[offset + 1] == 0x61 && bytes[offset + 2] == 0x74 && bytes[offset + 3] == 0x61))
            {
                offset += 4;
                var dataSize = bytes[offset] + bytes[offset + 1] * 256 + bytes[offset + 2] * 65536 + bytes[offset + 3] * 16777216;
                offset += 4 + dataSize;
            }

            // The end of the data comes from the size stored after the ID. It is capped at the
            // array length, so a header that claims more bytes than are present stops at the real
            // end.
            var dataEnd = Math.Min(bytes.Length, offset + 8 + BytesToInt(bytes, offset + 4));
            offset += 8;

            // Each 16-bit sample takes two bytes, and stereo halves the count to frames. For
            // example, 400 data bytes give 200 samples, or 100 per channel.
            var sampleCount = (dataEnd - offset) / 2;

            if (chanels == 2)
            {
                sampleCount /= 2;
            }

            var leftSamples = new float[sampleCount];

            float[] rightSamples;
            if (chanels == 2)
            {
                rightSamples = new float[sampleCount];
            }
            else
            {
                rightSamples = null;
            }

            var i = 0;

            while (i < sampleCount)
            {
                leftSamples[i] = BytesToFloat(bytes[offset], bytes[offset + 1]);
                offset += 2;

                if (chanels == 2)
                {
                    rightSamples[i] = BytesToFloat(bytes[offset], bytes[offset + 1]);
                    offset += 2;
                }

                i++;
            }

            return new Tuple<int, int, int, float[], float[]>(sampleCount, frequency, chanels, leftSamples, rightSamples);
        }

        // The clip's data: the left and right channels alternate in a stereo clip.
        private static float[] Interleaved(float[] left, float[] right)
        {
            return right == null ? left : left.Zip(right, (l, r) => new[] { l, r }).SelectMany(pair => pair).ToArray();
        }

        private static float BytesToFloat(byte firstByte, byte secondByte)
        {
            // Combines the two bytes little-endian into a signed 16-bit value and divides it by
            // 32768. For example, 0x00,0x80 gives -1 and 0xFF,0x7F gives just under 1.
            var sample = (short)(secondByte << 8 | firstByte);
            return sample / 32768.0F;
        }

        private static int BytesToInt(byte[] bytes, int offset = 0)
        {
            var result = 0;
            for (var i = 0; i < 4; i++)
            {
                // Assembles four bytes little-endian. For example, 68,172,0,0 gives 68 + 172*256 =
                // 44100.
                result |= bytes[offset + i] << (i * 8);
            }
            return result;
        }
    }
}
