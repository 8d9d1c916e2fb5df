using WMFSDKWrapper;

namespace ZalreLia.AudioFormats.Wma
{
    /// <summary>
    /// Format information of a WMA file: codec, sample rate and channels.
    /// </summary>
    public struct WmaFileData
    {
        public WMT_CODEC_INFO_TYPE CodecInfoType;
        public string CodecName;
        public int SampleRate;
        public int Channels;
    }
}
