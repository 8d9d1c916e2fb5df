/*
 * Reads the first WavPack block header from a stream and fills the audio properties from it:
 * format, sample rate, channels, bits per sample, duration and an average bitrate. LoadFromStream
 * checks the four-byte signature, reads the fixed header fields in order, and decodes the flags
 * word with the masks and shift constants below.
 */
using System;
using System.IO;
using System.Text;


namespace ZalreLia.AudioFormats.WavPack
{
    public class WavPackNetAudioFile : ZalreLia.Abstractions.Interfaces.IAudioFile
    {
        public bool IsVbr { get; private set; }
        public string Version { get; private set; } = string.Empty;
        public byte Channels { get; private set; }
        public bool Exists { get; set; } = false;
        public int BitsPerSample { get; private set; } = 0;
        public string ProfileName { get; private set; } = string.Empty;
        public long FileSize { get; }
        public string Filetype { get; private set; } = string.Empty;
        public int Bitrate { get; private set; }
        public long Duration { get; private set; }
        public int SampleRate { get; private set; }
        public string Filename { get; private set; } = string.Empty;
        public long Filetime { get; }
        public bool IsValid { get; private set; }

        /// <summary>
        /// Looked up by a four-bit flags field, so index 15 falls past the end and gives a sample
        /// rate of 0.
        /// </summary>
        private static readonly uint[] SampleRates =
        [
            6000, 8000, 9600, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000,
            64000, 88200, 96000, 192000
        ];

        private static readonly byte[] Magic = "wvpk"u8.ToArray();

        private const int BytesStoredMask = 0x03;
        private const int MonoFlag = 0x10;
        private const int ShiftLsb = 13;
        /// <summary>
        /// Five-bit field in flag bits 13 to 17.
        /// </summary>
        private const long ShiftMask = 0x1f << ShiftLsb;
        private const int SrateLsb = 23;
        /// <summary>
        /// Four-bit field in flag bits 23 to 26.
        /// </summary>
        private const long SrateMask = 0xf << SrateLsb;
        private const int HeaderSize = 32;

        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            try
            {
                // Compares the whole stream length, not the bytes left after offset.
                if (stream.Length < HeaderSize)
                {
                    IsValid = false;
                    Exists = false;
                    return;
                }

                stream.Position = offset;

                // leaveOpen is true, so disposing the reader leaves the caller's stream open.
                using var reader = new BinaryReader(stream, Encoding.ASCII, true);

                byte[] magic = reader.ReadBytes(4);

                // ReadBytes returns fewer than 4 bytes near the end, so the length is checked
                // before indexing.
                if (magic.Length < 4 || magic[0] != Magic[0] || magic[1] != Magic[1] || magic[2] != Magic[2] || magic[3] != Magic[3])
                {
                    IsValid = false;
                    Exists = false;
                    return;
                }

                // The reads must stay in this order because each one moves the stream past its
                // header field.
                _ = reader.ReadUInt32(); // blockSize
                ushort blockVersion = reader.ReadUInt16();
                _ = reader.ReadUInt16(); // trackNumber / blockIndex
                uint totalSamples = reader.ReadUInt32();
                _ = reader.ReadUInt32(); // blockIndex
                _ = reader.ReadUInt32(); // blockSamples
                uint flags = reader.ReadUInt32();

                // Example: index 9 gives 44100 Hz.
                int sampleRateIndex = (int)((flags & SrateMask) >> SrateLsb);
                int actualSampleRate = sampleRateIndex < SampleRates.Length ? (int)SampleRates[sampleRateIndex] : 0;
                byte channelCount = ((flags & MonoFlag) != 0) ? (byte)1 : (byte)2;
                int bytesStored = (int)(flags & BytesStoredMask);
                int shift = (int)((flags & ShiftMask) >> ShiftLsb);
                // Example: bytesStored 1 and shift 0 give (1 + 1) * 8 - 0 = 16 bits.
                int maxDataMagnitude = ((bytesStored + 1) * 8) - shift;

                // The added half second combines with the truncation to whole seconds below to
                // round to the nearest second. Example: 441000 samples at 44100 Hz gives 10.5 s,
                // stored as Duration 10.
                TimeSpan duration = actualSampleRate > 0
                    ? TimeSpan.FromSeconds(((double)totalSamples / actualSampleRate) + 0.5)
                    : TimeSpan.Zero;

                // Uses the full stream length, tags included, in kilobits per second. Example:
                // 1,250,000 bytes over 10.5 s gives about 952.
                int bitrate = duration > TimeSpan.Zero
                    ? (int)(stream.Length * 8L / duration.TotalSeconds / 1000)
                    : 0;

                Version = $"WavPack Version {blockVersion} Audio";
                IsVbr = true;
                Channels = channelCount;
                Exists = true;
                BitsPerSample = maxDataMagnitude;
                Bitrate = bitrate;
                Duration = (long)duration.TotalSeconds;
                SampleRate = actualSampleRate;
                ProfileName = Version;
                Filename = filename;
                Filetype = "WavPack";
                IsValid = true;
            }
            catch (IOException)
            {
                IsValid = false;
            }
        }

        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
            // No-op: bitrate is stream-length based
        }
    }
}
