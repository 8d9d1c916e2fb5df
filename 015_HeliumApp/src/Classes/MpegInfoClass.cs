using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TagLib.Mpeg;

namespace Helium.App.Classes
{
    /// <summary>
    /// The report MPEGChecker.CheckFile builds for one file: what the first frame header and its
    /// Xing/VBRI/LAME headers say (Decode2), what the frame walk found, and the display lists.
    /// Bitrates are in kbps, Duration in seconds.
    /// </summary>
    public class MpegInfoClass
    {
        public string Filename { get; set; }
        public bool IsFlac { get; set; }
        public bool HasFlacError { get; set; }
        public string FlacSummary { get; set; }
        public AudioHeader Frame { get; set; }
        public XingHeader VbrFrame { get; set; }
        public bool HasIncorrectApicMime { get; set; }
        public bool BadApe { get; set; }
        public bool HasDuplicateId3v2 { get; set; }
        public bool HasId3v1 { get; set; }
        public int MpegErrorScore { get; set; }
        public long FileSize { get; set; }
        public long AudioStartPosition { get; set; }
        public long AudioEndPosition { get; set; }
        /// <summary>Where Decode2 found the first frame header.</summary>
        public long StartPosition { get; set; }
        public int ActualStartPosition { get; set; }
        public bool BadLeadingData { get; set; }
        public bool SpecialFlagSet { get; set; }
        public bool NullFile { get; set; }
        public bool IsVbr { get; set; }
        public bool IncorrectVbr { get; set; }
        public bool IsVBRButNotDetected { get; set; }
        public bool BrokenXing { get; set; }
        public int XingEnd { get; set; }
        public int XingExpectedOffset { get; set; }
        public string VendorId { get; set; } = string.Empty;
        public string Emphasis { get; set; } = string.Empty;
        public int Bitrate { get; set; }
        public int CalculatedBitrate { get; set; }
        public double Duration { get; set; }
        public long MpegDataSize { get; set; }
        public long NumberOfSyncs { get; set; }
        public int FirstSyncPos { get; set; }
        public long LastSyncPos { get; set; }
        public bool ContainsDoubleId3v1Tags { get; set; }
        public int DoubleId3v1Position { get; set; }
        public List<MpegSyncError> ErrorList { get; set; } = new List<MpegSyncError>();
        public List<MpegInfoNumberItem> NumberItems { get; set; } = new List<MpegInfoNumberItem>();
        public List<MpegErrorItem> ErrorSummary { get; set; } = new List<MpegErrorItem>();
        public List<MpegInfoItem> Overview { get; set; } = new List<MpegInfoItem>();
        public List<MpegInfoItem> MpegOverview { get; set; } = new List<MpegInfoItem>();
        public List<MpegBitrateDistributionItem> BitrateDistribution { get; set; } = new List<MpegBitrateDistributionItem>();

        private static readonly string[] EmphasisNames = { "None", "50/15 ms", "Reserved", "CCIT J.17" };

        /// <summary>
        /// Looks for the first frame header from the stream's position (not before the ID3v2 tag)
        /// up to the audio end (AudioEndPosition, else the stream end less an ID3v1 tag), then
        /// reads its Xing/VBRI and LAME headers. A VBR file takes its duration and mean bitrate from
        /// the Xing frame and byte counts; a CBR file from the data size and the header's bitrate.
        /// </summary>
        public void Decode2(Stream fs, long id3v2Size, bool hasId3v1)
        {
            long end = AudioEndPosition > 0 ? AudioEndPosition : fs.Length - (hasId3v1 ? 128 : 0);
            long pos = Math.Max(fs.Position, id3v2Size);
            var frame = new MpegFrame();
            StartPosition = pos;
            while (pos < end - 4)
            {
                fs.Position = pos;
                frame.ReadFromStream(fs);
                if (frame.IsValid && frame.Bitrate > 0)
                {
                    break;
                }

                pos++;
            }

            if (!frame.IsValid || frame.Bitrate <= 0)
            {
                return;
            }

            StartPosition = pos;
            MpegDataSize = end - pos;
            var header = new byte[Math.Max(4, (int)Math.Min(frame.FrameLength, end - pos))];
            fs.Position = pos;
            fs.ReadExactly(header, 0, header.Length);
            Emphasis = EmphasisNames[header[3] & 3];
            string firstFrame = Encoding.ASCII.GetString(header);
            IsVbr = firstFrame.Contains("Xing") || firstFrame.Contains("VBRI");

            fs.Position = pos + 4;
            frame.ReadVbri(fs);
            frame.ReadXing(fs);
            if (frame.IsXing && fs.Position + 9 <= fs.Length)
            {
                var lame = new byte[9];
                fs.ReadExactly(lame, 0, lame.Length);
                string encoder = Encoding.ASCII.GetString(lame).TrimEnd('\0', ' ');
                if (encoder.StartsWith("LAME", StringComparison.InvariantCultureIgnoreCase) ||
                    encoder.StartsWith("GOGO", StringComparison.InvariantCultureIgnoreCase))
                {
                    VendorId = encoder;
                }
            }

            Bitrate = frame.Bitrate;
            Duration = MpegDataSize * 8.0 / (Bitrate * 1000.0);
            if (IsVbr && frame.XingFrames > 0)
            {
                int samples = frame.MpegLayer == MpegLayer.Layer1 ? 384
                    : (int)frame.MpegLayer == 2 || frame.MpegVersion == MpegVersion.Mpeg1 ? 1152 : 576;
                Duration = (double)frame.XingFrames * samples / frame.SampleRate;
                long bytes = frame.XingBytes > 0 ? frame.XingBytes : MpegDataSize;
                Bitrate = (int)(bytes * 8 / Duration / 1000);
            }
        }
    }

    /// <summary>One line of the error summary.</summary>
    public class MpegErrorItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A place where the frame walk lost the sync, with its rank and time.</summary>
    public class MpegSyncError
    {
        public int Position { get; set; }
        public string ErrorScrore { get; set; }
        public int SyncNumber { get; set; }
        public int TimeOffset { get; set; }
    }

    /// <summary>A name/value line of the overviews.</summary>
    public class MpegInfoItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>How many frames have one bitrate (kbps).</summary>
    public class MpegInfoNumberItem
    {
        public int Number { get; set; }
        public int Count { get; set; }

        public double PercentOf(int total)
        {
            return total == 0 ? 0 : Count * 100.0 / total;
        }
    }

    /// <summary>A row of the bitrate distribution.</summary>
    public class MpegBitrateDistributionItem
    {
        public int Bitrate { get; set; }
        public int Count { get; set; }
        public string PercentOfTotal { get; set; }
    }
}
