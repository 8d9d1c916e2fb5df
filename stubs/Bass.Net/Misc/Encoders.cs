// Stand-in for Bass.Net's Un4seen.Bass.Misc encoder classes (BaseEncoder, EncoderLAME, EncoderWAV ...),
// which run an encoder on a channel through BASSenc. The stand-in starts no encoder: Start fails
// and the command line is empty.
using System;
using Un4seen.Bass.AddOn.Enc;

namespace Un4seen.Bass.Misc
{
    public abstract class BaseEncoder
    {
        protected BaseEncoder(int channel)
        {
            ChannelHandle = channel;
        }

        public int ChannelHandle { get; set; }
        public string InputFile { get; set; }
        public string OutputFile { get; set; }
        public string EncoderDirectory { get; set; }

        public virtual string EncoderCommandLine => string.Empty;

        public bool Start(ENCODEPROC proc, IntPtr user, bool paused) => StandIn.False();

        public bool Stop() => StandIn.False();
    }

    public class EncoderWAV : BaseEncoder
    {
        public EncoderWAV(int channel) : base(channel) { }

        public int WAV_BitsPerSample { get; set; }
    }

    public class EncoderAIFF : BaseEncoder
    {
        public EncoderAIFF(int channel) : base(channel) { }
    }

    public class EncoderLAME : BaseEncoder
    {
        public enum LAMEMode
        {
            Default = 0,
            DEFAULT = 0,
            Stereo = 1,
            JointStereo = 2,
            Mono = 3
        }

        public enum LAMEQuality
        {
            Standard = 0,
            Quality = 1,
            HIGH = 2
        }

        /// <summary>
        /// Has no members in this stub, whereas Bass.Net lists the VBR quality levels. Only the
        /// default value 0 can be held here without a cast.
        /// </summary>
        public enum LAMEVBRQuality
        {
        }

        /// <summary>
        /// Only 128 kbps is named here, whereas Bass.Net's BITRATE names the full range of MP3
        /// bitrates.
        /// </summary>
        public enum BITRATE
        {
            kbps_128 = 128
        }

        public EncoderLAME(int channel) : base(channel) { }

        public LAMEMode LAME_Mode { get; set; }
        public LAMEQuality LAME_Quality { get; set; }
        public int LAME_Bitrate { get; set; }
        public bool LAME_UseVBR { get; set; }
        public LAMEVBRQuality LAME_VBRQuality { get; set; }
    }

    public class EncoderWMA : BaseEncoder
    {
        public EncoderWMA(int channel) : base(channel) { }

        public bool WMA_UseVBR { get; set; }
        public int WMA_Bitrate { get; set; }
        public int WMA_VBRQuality { get; set; }
    }

    public class EncoderFLAC : BaseEncoder
    {
        public EncoderFLAC(int channel) : base(channel) { }

        public int FLAC_CompressionLevel { get; set; }
        public bool FLAC_ReplayGain { get; set; }
    }

    public class EncoderOGG : BaseEncoder
    {
        public EncoderOGG(int channel) : base(channel) { }

        public float OGG_Quality { get; set; }
        public bool OGG_UseQualityMode { get; set; }
    }

    public class EncoderWavPack : BaseEncoder
    {
        public EncoderWavPack(int channel) : base(channel) { }

        public bool WV_HighQuality { get; set; }
        public bool WV_FastMode { get; set; }
    }

    public class EncoderFAAC : BaseEncoder
    {
        public EncoderFAAC(int channel) : base(channel) { }

        public int FAAC_Quality { get; set; }
        public bool FAAC_UseQualityMode { get; set; }
        public bool FAAC_WrapMP4 { get; set; }
    }

    public class EncoderBassEnc_Opus : BaseEncoder
    {
        public enum OPUSMode
        {
            VBR = 0,
            CVBR = 1,
            HardCBR = 2
        }

        public EncoderBassEnc_Opus(int channel) : base(channel) { }

        public int OPUS_Bitrate { get; set; }
        public OPUSMode OPUS_Mode { get; set; }
    }
}
