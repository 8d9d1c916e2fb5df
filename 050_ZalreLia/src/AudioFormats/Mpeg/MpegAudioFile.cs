using TagLib.Mpeg;

namespace ZalreLia.AudioFormats.Mpeg
{
    /// <summary>
    /// Audio properties of an MPEG audio (MP3) file. Channels holds the channel mode of the first
    /// frame: 0 stereo, 1 joint stereo, 2 dual channel, 3 mono.
    /// </summary>
    public class MpegAudioFile : TagLibAudioFile
    {
        /// <summary>The first frame's header, and the Xing header it carries (the MPEG check reports both).</summary>
        public AudioHeader Frame { get; private set; }
        public XingHeader VbrFrame { get; private set; }

        protected override void ReadCodec(TagLib.Properties properties)
        {
            foreach (var codec in properties.Codecs)
            {
                if (codec is AudioHeader header)
                {
                    Frame = header;
                    VbrFrame = header.XingHeader;
                    Channels = (byte)header.ChannelMode;
                    Version = header.Version switch
                    {
                        TagLib.Mpeg.Version.Version1 => "MPEG 1",
                        TagLib.Mpeg.Version.Version2 => "MPEG 2",
                        _ => "MPEG 2.5"
                    } + " Layer " + header.AudioLayer;
                    IsVbr = header.XingHeader.Present || header.VBRIHeader.Present;
                    break;
                }
            }
        }
    }
}
