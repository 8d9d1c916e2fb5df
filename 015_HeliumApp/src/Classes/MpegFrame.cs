/*
 * Decodes the 4-byte header of one MPEG audio frame from a stream, and on request probes the bytes
 * after it for Xing/Info, VBRI and LAME/GOGO markers. ReadFromStream fills the header fields,
 * including the raw h_id and h_mode bits that ReadXing uses to pick where the tag should begin.
 * When ReadXing finds a tag it leaves the stream just past the Xing fields, so a following
 * ReadLame reads from there. ReadVbri restores the position in both of its cases, while ReadLame
 * restores it only when no marker matches. Frame size and duration come from the sample-count
 * tables below and the bitrate and sample-rate tables of MpegConstants.
 */
using System;
using System.Linq;
using System.Text;
using ZalreLia.AudioFormats.Mpeg;

namespace Helium.App.Classes
{
    /// <summary>
    /// Parses one frame header at the stream's position. ReadXing depends on h_id and h_mode, so
    /// it must run after ReadFromStream and from the same position.
    /// </summary>
    public class MpegFrame
    {
        /// <summary>
        /// Low version bit, which is 1 for version bits 11 and 01; kept raw so ReadXing can choose
        /// its offset.
        /// </summary>
        public int h_id;
        /// <summary>
        /// Channel mode bits from the fourth header byte; ReadXing treats 3 (single channel) as
        /// needing a shorter offset.
        /// </summary>
        public int h_mode;
        /// <summary>
        /// Sample-rate index bits, the same value as sampleRateInt in ReadFromStream.
        /// </summary>
        public int h_sr_index;
        /// <summary>
        /// Header padding bit; when set it adds one slot to FrameLength: 4 bytes for Layer I, 1
        /// byte otherwise.
        /// </summary>
        private bool padding;
        /// <summary>
        /// Stream position where the header starts, taken before the 4 header bytes are consumed.
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// True only when the 11 sync bits are all set and the sample-rate table gives a nonzero
        /// rate.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Indicates that the frame is muted. Can be used to detect leading and trailing silence.
        /// </summary>
        public bool IsBlank { get; set; }
        public MpegVersion MpegVersion { get; set; }
        public MpegLayer MpegLayer { get; set; }
        public bool CrcProtected { get; set; }
        /// <summary>
        /// Value from MPEG_BIT_RATE, treated as kilobits per second because ReadFromStream
        /// multiplies it by 1000 for the length formula.
        /// </summary>
        public int Bitrate { get; set; }
        public int SampleRate { get; set; }
        /// <summary>
        /// Frame size in bytes as a double, padding included.
        /// </summary>
        public double FrameLength { get; set; }
        /// <summary>
        /// Frame duration in whole milliseconds.
        /// </summary>
        public double FrameTime { get; set; }
        public bool IsVbri { get; set; }
        /// <summary>
        /// Set when the Xing/Info marker was found only at one of the fallback offsets, not at
        /// ExpectedXingOffset.
        /// </summary>
        public bool ErrorInXingHeader { get; set; }
        public bool IsXing { get; set; }
        public bool IsLame { get; set; }
        /// <summary>
        /// Stream position just after the last Xing field read; set only when a tag is found.
        /// </summary>
        public int XingEndPos { get; set; }
        /// <summary>
        /// Offset chosen from h_id and h_mode, counted from the position at which ReadXing starts.
        /// </summary>
        public int ExpectedXingOffset { get; set; }
        /// <summary>
        /// Set when a header that fails the sync check begins with "TAG" in any case, the marker of
        /// an ID3v1 tag.
        /// </summary>
        public bool IsId3V1TagHead { get; set; }
        /// <summary>The Xing header's frame and byte counts (0 when it holds none).</summary>
        public int XingFrames { get; set; }
        public int XingBytes { get; set; }

        /// <summary>
        /// These tables are indexed by 4 minus the two layer bits, so index 1 is Layer I, 2 is
        /// Layer II and 3 is Layer III. MPEG-2 and 2.5 Layer III frames hold half as many samples.
        /// </summary>
        readonly static ushort[] _mpegSamplesPerFrameMpeg1 = { 0, 384, 1152, 1152 };
        readonly static ushort[] _mpegSamplesPerFrameMpeg2 = { 0, 384, 1152, 576 };
        readonly static ushort[] _mpegSamplesPerFrameMpeg25 = { 0, 384, 1152, 576 };
        readonly static ushort[] _mpegSamplesPerFrameRes = { 0, 0, 0, 0 };
        /// <summary>
        /// Reads 4 bytes at the current position and decodes them, leaving the stream 4 bytes
        /// further on. The one exception is the early length check, which reads nothing when it
        /// fails.
        /// </summary>
        public void ReadFromStream(System.IO.Stream fs)
        {
            // Clears the tag flags so that a reused instance does not keep results from an earlier
            // frame.
            IsXing = false;
            IsLame = false;
            IsVbri = false;
            byte[] buffer = new byte[4];

            Offset = (int)fs.Position;
            // Rejects a header that starts 4 or fewer bytes before the end; in a 100-byte stream,
            // every position from 96 up is invalid.
            if (Offset >= fs.Length - 4)
            {
                IsValid = false;
                return;
            }
            fs.ReadExactly(buffer, 0, buffer.Length);

            // allow blanks in frame headers - needed for whacked out 'rip' encoders
            IsValid = (buffer[0] == 0xff) && ((buffer[1] & 0xE0) == 0xE0);
            // Four zero bytes mark a blank frame; this is checked whether or not the sync test
            // passed.
            IsBlank = buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0 && buffer[3] == 0;

            if (IsValid)
            {
                int MpegVersionInt = (buffer[1] & 0x18) >> 3; // gets the version bits
                // The enum is cast straight from the two bits, so its numeric values must match
                // the header bit patterns; the same holds for the layer cast below.
                this.MpegVersion = (Helium.App.Classes.MpegVersion)MpegVersionInt;
                int MpegLayerInt = (buffer[1] & 0x06) >> 1; // gets the layer bits
                this.MpegLayer = (Helium.App.Classes.MpegLayer)MpegLayerInt;
                // The protection bit is inverted: a 0 means a 16-bit CRC follows the header.
                CrcProtected = !((buffer[1] & 0x01) == 0x01);
                int bitRateIndex = (buffer[2] & 0xF0) >> 4;
                // The table is indexed by the raw version bits, the raw layer bits and the bitrate
                // index, before the layer index is remapped further down.
                Bitrate = MpegConstants.MPEG_BIT_RATE[MpegVersionInt, MpegLayerInt, bitRateIndex];
                int sampleRateInt = (buffer[2] & 0x0C) >> 2;
                SampleRate = MpegConstants.MPEG_SAMPLE_RATE[MpegVersionInt, sampleRateInt];
                padding = ((buffer[2] & 0x02) >> 1) == 0x01;
                h_id = buffer[1] >> 3 & 1;
                h_sr_index = (buffer[2] >> 2) & 3;
                h_mode = buffer[3] >> 6 & 3;
                // A zero rate from the table marks an unusable index, and the frame is rejected
                // before that rate could be used as a divisor.
                if (SampleRate == 0)
                {
                    this.IsValid = false;
                    return;
                }
                int numSamples = 0;
                // Remaps layer bits 3, 2 and 1 to table indexes 1, 2 and 3 (Layer I, II and III);
                // reserved bits 0 map to index 0, which holds 0 samples.
                MpegLayerInt = (4 - MpegLayerInt) % 4;

                switch (MpegVersion)
                {
                    case Helium.App.Classes.MpegVersion.Mpeg1:
                        numSamples = _mpegSamplesPerFrameMpeg1[MpegLayerInt];
                        break;
                    case Helium.App.Classes.MpegVersion.Mpeg2:
                        numSamples = _mpegSamplesPerFrameMpeg2[MpegLayerInt];
                        break;
                    case Helium.App.Classes.MpegVersion.Mpeg25:
                        numSamples = _mpegSamplesPerFrameMpeg25[MpegLayerInt];
                        break;
                    case Helium.App.Classes.MpegVersion.MpegReserved:
                        numSamples = _mpegSamplesPerFrameRes[MpegLayerInt];
                        break;
                    default:
                        break;
                }
                int brBps = Bitrate * 1000;
                if (this.MpegLayer == Helium.App.Classes.MpegLayer.Layer1)
                {
                    // For Layer I, 48 is 384 samples divided by 8 bits. For example, 32 kbps at
                    // 32000 Hz gives 48 bytes, or 52 with padding.
                    FrameLength = 48D * brBps / SampleRate;
                    if (padding)
                    {
                        FrameLength += 4;
                    }
                }
                else
                {
                    // Example for MPEG-1 Layer III at 128 kbps and 44100 Hz: 1152 * 128000 /
                    // 352800 ≈ 417.96 bytes, or 418.96 with padding.
                    FrameLength = numSamples * brBps / (8D * SampleRate);
                    if (padding)
                    {
                        FrameLength += 1;
                    }
                }
                // Integer arithmetic, so 1152 samples at 44100 Hz gives 26 ms rather than 26.12.
                FrameTime = (1000 * numSamples / SampleRate);
            }
            else
            {
                // Bytes that are not a frame header are checked for the ID3v1 marker instead.
                string spam = Encoding.ASCII.GetString(buffer);
                IsId3V1TagHead = spam.StartsWith("TAG", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Big-endian 16-bit read of the first two bytes; for example, {0x01, 0x02} gives 258.
        /// </summary>
        private static int ExtractI2Ex(byte[] data)
        {
            return (data[0] << 8) + data[1];
        }

        /// <summary>
        /// Big-endian 32-bit read. A null array or one shorter than 4 bytes yields 0, and a first
        /// byte of 0x80 or more yields a negative value.
        /// </summary>
        private static int ExtractI4Ex(byte[] data)
        {
            if (data == null)
                return 0;
            if (data.Length < 4)
                return 0;
            return ((data[0] << 8 | data[1]) << 8 | data[2]) << 8 | data[3];
        }

        /// <summary>
        /// Looks for the "VBRI" marker 32 bytes past the current position, and when it is present
        /// reads the header fields that follow in order. IsVbri records whether the marker was
        /// found.
        /// </summary>
        public void ReadVbri(System.IO.Stream fs)
        {
            long seekBackPos = fs.Position;
            fs.Position += 4 + 28; // Identifying characters + offset
            byte[] data = new byte[4];
            fs.ReadExactly(data, 0, data.Length);

            string id = Encoding.ASCII.GetString(data);
            IsVbri = (id == "VBRI");
            if (IsVbri)
            {
                byte[] buf_2 = new byte[2];
                byte[] buf_4 = new byte[4];
                fs.ReadExactly(buf_2, 0, buf_2.Length); // Version ID
                ExtractI2Ex(buf_2);
                fs.ReadExactly(buf_2, 0, buf_2.Length); // Delay
                ExtractI2Ex(buf_2);
                fs.ReadExactly(buf_2, 0, buf_2.Length); // Quality
                ExtractI2Ex(buf_2);

                fs.ReadExactly(buf_4, 0, buf_4.Length); // Bytes
                ExtractI4Ex(buf_2);
                fs.ReadExactly(buf_4, 0, buf_4.Length); // FramesVbri
                ExtractI4Ex(buf_2);

                fs.ReadExactly(buf_2, 0, buf_2.Length); // TOC num entries
                int tocnentries = ExtractI2Ex(buf_2);
                fs.ReadExactly(buf_2, 0, buf_2.Length); // TOC Scale 'factor'
                ExtractI2Ex(buf_2);
                fs.ReadExactly(buf_2, 0, buf_2.Length); // TOC entry size
                int tocentrysize = ExtractI2Ex(buf_2);
                fs.ReadExactly(buf_2, 0, buf_2.Length); // TOC forward frames
                ExtractI2Ex(buf_2);
            }
            // Putting the position back here lets ReadXing or ReadLame be called afterwards from
            // the same start.
            fs.Position = seekBackPos;
        }

        /// <summary>
        /// Compares 4 bytes with "Xing" or "Info" at the expected offset first, then at 9, 17 and
        /// 32 in that order, reseeking from the entry position each time. A match at any fallback
        /// sets ErrorInXingHeader.
        /// </summary>
        public void ReadXing(System.IO.Stream fs)
        {
            ErrorInXingHeader = false;
            XingFrames = 0;
            XingBytes = 0;
            long seekBackPos = fs.Position;
            int seekForwardBy;

            // MPEG-1 uses 32 for stereo and 17 for mono; the other versions use 17 for stereo and
            // 9 for mono. For example, h_id 0 with h_mode 3 gives 9.
            if (h_id != 0)
            {
                if (h_mode != 3)
                {
                    seekForwardBy = 32;
                }
                else
                {
                    seekForwardBy = 17;
                }
            }
            else
            {
                if (h_mode != 3)
                {
                    seekForwardBy = 17;
                }
                else
                {
                    seekForwardBy = 9;
                }
            }
            // The padding slot sits at the end of the frame, so it does not move the tag.
            ExpectedXingOffset = seekForwardBy;

            fs.Position += seekForwardBy;

            byte[] tag = new byte[4];
            fs.ReadExactly(tag, 0, tag.Length);
            string xing = Encoding.ASCII.GetString(tag);
            // Both markers are followed by the same flag-driven layout.
            IsXing = (xing == "Xing") || (xing == "Info");

            if (!IsXing)
            {
                // seemingly some Xing headers are offset by two bytes...
                fs.Position = seekBackPos;
                seekForwardBy = 9;
                fs.Position += seekForwardBy;
                tag = new byte[4];
                fs.ReadExactly(tag, 0, tag.Length);
                xing = Encoding.ASCII.GetString(tag);
                IsXing = (xing == "Xing") || (xing == "Info");
                if (IsXing)
                {
                    ErrorInXingHeader = true;
                }
            }
            if (!IsXing)
            {
                // seemingly some Xing headers are offset by two bytes...
                fs.Position = seekBackPos;
                seekForwardBy = 17;
                fs.Position += seekForwardBy;
                tag = new byte[4];
                fs.ReadExactly(tag, 0, tag.Length);
                xing = Encoding.ASCII.GetString(tag);
                IsXing = (xing == "Xing") || (xing == "Info");
                if (IsXing)
                {
                    ErrorInXingHeader = true;
                }
            }
            if (!IsXing)
            {
                fs.Position = seekBackPos;
                seekForwardBy = 32;
                fs.Position += seekForwardBy;
                tag = new byte[4];
                fs.ReadExactly(tag, 0, tag.Length);
                xing = Encoding.ASCII.GetString(tag);
                IsXing = (xing == "Xing") || (xing == "Info");
                if (IsXing)
                {
                    ErrorInXingHeader = true;
                }
            }

            if (IsXing)
            {
                // Xing identifier found
                fs.ReadExactly(tag, 0, tag.Length);
                // The big-endian flags word says which optional fields follow, always in the order
                // frames, bytes, TOC, quality.
                int flags = ExtractI4Ex(tag);

                bool hasFrames = ((flags & 0x1) == 0x1);
                bool hasBytes = ((flags & 0x2) == 0x2);
                bool hasTOC =   ((flags & 0x4) == 0x4);
                bool hasVBRQualityIndicator = ((flags & 0x8) == 0x8);

                if (hasFrames)
                {
                    // frame count
                    fs.ReadExactly(tag, 0, tag.Length);
                    XingFrames = ExtractI4Ex(tag);
                }
                if (hasBytes)
                {
                    // file bytes count
                    fs.ReadExactly(tag, 0, tag.Length);
                    XingBytes = ExtractI4Ex(tag);
                }

                if (hasTOC)
                {
                    // The 100-byte table of contents is stepped over, not read.
                    fs.Position += 100;
                }
                if (hasVBRQualityIndicator)
                {
                    fs.ReadExactly(tag, 0, tag.Length);
                    ExtractI4Ex(tag); // note: always seems to be zero.
                }
                // The stream is also left here, where a LAME tag would begin.
                XingEndPos = (int)fs.Position;
            }
            else
            {
                // reset back (no luck)
                fs.Position = seekBackPos;
            }
        }

        /// <summary>
        /// Reads 9 bytes at the current position, which is just past the Xing fields after a
        /// successful ReadXing, and looks for "lame" or "gogo" in any case. On a match it steps
        /// over 27 more bytes, 36 in all, leaving the stream past the LAME fields; otherwise it
        /// returns to where it started.
        /// </summary>
        public void ReadLame(System.IO.Stream fs)
        {
	        long seekBackPos = fs.Position;
	        byte[] buffer = new byte[9];
            fs.ReadExactly(buffer, 0, buffer.Length);
	
	        string lameVersion = Encoding.ASCII.GetString(buffer);
	        IsLame = lameVersion.Contains("lame", StringComparison.InvariantCultureIgnoreCase);
            if (!IsLame)
            {
                IsLame = lameVersion.Contains("gogo", StringComparison.InvariantCultureIgnoreCase);
            }

            if (IsLame)
	        {
                fs.ReadByte();
                fs.ReadByte();
                fs.Position += 8;
                fs.ReadByte();
                fs.ReadByte();
                byte[] lameVBRMethodByte = new byte[3];
                fs.ReadExactly(lameVBRMethodByte, 0, lameVBRMethodByte.Length);
                fs.ReadByte();
                fs.ReadByte();
                byte[] lameReplayGain = new byte[2];
                fs.ReadExactly(lameReplayGain, 0, lameReplayGain.Length);
                ExtractI2Ex(lameReplayGain);
                byte[] lameEncoder = new byte[4];
                fs.ReadExactly(lameEncoder, 0, lameEncoder.Length);
                ExtractI4Ex(lameEncoder);
                fs.Position += 2;
                fs.Position += 2;
            }
            else
            {
                fs.Position = seekBackPos;
            }
        }
    }
}
