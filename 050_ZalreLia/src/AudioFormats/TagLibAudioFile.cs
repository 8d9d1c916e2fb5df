using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats
{
    /// <summary>
    /// Audio properties (length, bitrate, sample rate, channels, bits per sample) of a file, read
    /// with TagLib#. Used for the formats the tag library has no own reader for: MPEG, FLAC, M4A,
    /// APE, WAV, AIFF, DSF and the like.
    /// </summary>
    public class TagLibAudioFile : IAudioFile
    {
        public string Version { get; protected set; } = string.Empty;
        public bool IsVbr { get; protected set; }
        public byte Channels { get; protected set; }
        public bool Exists { get; set; }
        public int BitsPerSample { get; protected set; }
        public long FileSize { get; protected set; }

        /// <summary>
        /// Kilobits per second.
        /// </summary>
        public int Bitrate { get; protected set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public long Duration { get; protected set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public long DurationMs { get; protected set; }

        public int SampleRate { get; protected set; }
        public string ProfileName { get; protected set; } = string.Empty;
        public long Filetime { get; protected set; }
        public string Filetype { get; protected set; } = string.Empty;
        public string Filename { get; protected set; } = string.Empty;
        public bool IsValid { get; protected set; }

        /// <summary>
        /// Reads the properties of the named file; the stream and offset are not used. A file that
        /// TagLib# cannot read leaves the instance not valid.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, int offset = 0)
        {
            Exists = false;
            IsValid = false;
            Filename = filename;
            var info = new FileInfo(filename);
            FileSize = info.Length;
            Filetime = info.LastWriteTime.ToFileTime();
            try
            {
                using var file = TagLib.File.Create(filename, TagLib.ReadStyle.Average | TagLib.ReadStyle.PictureLazy);
                var properties = file.Properties;
                if (properties == null)
                    return;
                Duration = (long)properties.Duration.TotalSeconds;
                DurationMs = (long)properties.Duration.TotalMilliseconds;
                Bitrate = properties.AudioBitrate;
                SampleRate = properties.AudioSampleRate;
                Channels = (byte)properties.AudioChannels;
                BitsPerSample = properties.BitsPerSample;
                ProfileName = properties.Description ?? string.Empty;
                Filetype = file.MimeType ?? string.Empty;
                ReadCodec(properties);
                Exists = true;
                IsValid = true;
            }
            catch (Exception)
            {
                // not a readable audio file: the properties stay empty
            }
        }

        /// <summary>
        /// Lets a format read what the generic properties leave out.
        /// </summary>
        protected virtual void ReadCodec(TagLib.Properties properties)
        {
        }

        /// <summary>
        /// Bitrate from the audio part only: the file size less the given tag sizes over the length.
        /// </summary>
        public void RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
        {
            if (DurationMs <= 0)
                return;
            long audioBytes = FileSize - id3V2Size - apeSize - id3V1Size;
            Bitrate = (int)(audioBytes * 8 / DurationMs);
        }
    }
}
