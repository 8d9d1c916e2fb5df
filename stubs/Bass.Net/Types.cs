// Stand-in for Bass.Net's Un4seen.Bass enums and info classes (BASSFlag, BASSError, BASS_CHANNELINFO ...).
// Only the members the callers use. Values are plain (sequential, or powers of two for flags); the
// FFT sizes are the values the callers name in their own comments.
using System;

namespace Un4seen.Bass
{
    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_FILEOPEN = 1,
        BASS_ERROR_FORMAT = 2,
        BASS_ERROR_ALREADY = 3,
        BASS_ERROR_NOTAVAIL = 4,
        BASS_ERROR_ENDED = 5,
        BASS_ERROR_UNKNOWN = 6
    }

    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0,
        BASS_DEVICE_LATENCY = 1
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SAMPLE_FLOAT = 1,
        BASS_STREAM_PRESCAN = 2,
        BASS_STREAM_AUTOFREE = 4,
        BASS_STREAM_DECODE = 8,
        BASS_MIXER_END = 16,
        BASS_MIXER_NORAMPIN = 32,
        BASS_MIXER_POSEX = 64,
        BASS_MIXER_DOWNMIX = 128,
        BASS_FX_FREESOURCE = 256
    }

    public enum BASSMode
    {
        BASS_POS_BYTES = 0,
        BASS_POS_BYTE = 0
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_PAUSED = 2
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_BUFFER = 1,
        BASS_ATTRIB_TEMPO_FREQ = 2,
        BASS_ATTRIB_FREQ = 3
    }

    public enum BASSConfig
    {
        BASS_CONFIG_BUFFER = 1,
        BASS_CONFIG_UPDATEPERIOD = 2,
        BASS_CONFIG_DEV_DEFAULT = 3,
        BASS_CONFIG_CD_FREEDB_SERVER = 4,
        BASS_CONFIG_CD_CDDB_SERVER = 5,
        BASS_CONFIG_CD_RETRY = 6,
        BASS_CONFIG_CD_AUTOSPEED = 7,
        BASS_CONFIG_MIXER_POSEX = 8,
        BASS_CONFIG_GVOL_STREAM = 9
    }

    public enum BASSData
    {
        BASS_DATA_FLOAT = 0x40000000,
        BASS_DATA_FFT1024 = unchecked((int)0x80000002),
        BASS_DATA_FFT2048 = unchecked((int)0x80000003),
        BASS_DATA_FFT4096 = unchecked((int)0x80000004),
        BASS_DATA_FFT8192 = unchecked((int)0x80000005),
        BASS_DATA_FFT16384 = unchecked((int)0x80000006)
    }

    [Flags]
    public enum BASSSync
    {
        BASS_SYNC_END = 1,
        BASS_SYNC_ONETIME = unchecked((int)0x80000000),
        BASS_SYNC_MIXTIME = 4
    }

    public enum BASSFXType
    {
        BASS_FX_DX8_PARAMEQ = 1,
        BASS_FX_BFX_VOLUME = 2
    }

    /// <summary>
    /// This enum has no members, so ctype can only hold values cast from int; Bass.Net names each
    /// stream and codec type here.
    /// </summary>
    public enum BASSChannelType
    {
    }

    public sealed class BASS_CHANNELINFO
    {
        public int freq;
        public int chans;
        public int origres;
        public BASSChannelType ctype;
        /// <summary>
        /// Is8bit and Is32bit are always false in this stub; in Bass.Net they are worked out from
        /// the channel's sample flags.
        /// </summary>
        public bool Is8bit { get; }
        public bool Is32bit { get; }
    }

    public sealed class BASS_DEVICEINFO
    {
        public string name;
        public string id;
        public bool IsEnabled;
        public bool IsDefault;
    }

    public sealed class BASS_INFO
    {
        public int minbuf;
    }

    public sealed class BASS_DX8_PARAMEQ
    {
        public float fCenter;
        public float fBandwidth;
        public float fGain;
    }
}
