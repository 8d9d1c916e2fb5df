// Stand-in for Bass.Net's Un4seen.Bass.Misc.WaveWriter (writes a channel's samples to a WAV file).
// The stand-in has no channel to take the format from, so it writes nothing.
namespace Un4seen.Bass.Misc
{
    public class WaveWriter
    {
        public WaveWriter(string fileName, int stream, bool rewrite)
        {
        }

        public void Write(short[] buffer, int length)
        {
        }

        public void Close()
        {
        }
    }
}
