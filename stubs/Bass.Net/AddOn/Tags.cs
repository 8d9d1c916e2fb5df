// Stand-in for Bass.Net's Un4seen.Bass.AddOn.Tags (TAG_INFO and BassTags). No stream exists to read
// tags from, so the lookup fails and the TAG_INFO keeps what it was given.
namespace Un4seen.Bass.AddOn.Tags
{
    public sealed class TAG_INFO
    {
        public string filename;
        public string artist = string.Empty;
        public string title = string.Empty;
        public string album = string.Empty;
        public string genre = string.Empty;
        public string year = string.Empty;
        public int bitrate;
        public BASS_CHANNELINFO channelinfo = new BASS_CHANNELINFO();

        public TAG_INFO(string filename)
        {
            this.filename = filename;
        }
    }

    public static class BassTags
    {
        public static bool BASS_TAG_GetFromURL(int stream, TAG_INFO tags) => StandIn.False();
    }
}
