/*
 * Reads a Vorbis identification header from the current position and exposes the channel byte,
 * sample rate and nominal bitrate. It consumes the same 30-byte layout as Segment but never checks
 * the id.
 */
using System.IO;
using System.Text;

namespace ZalreLia.AudioFormats.Ogg
{
    public class VorbisHeader
    {
        private byte[] bitstreamVersion = new byte[4];
        private string id;
        private int bitrateMaximal;
        private int bitrateMinimal;
        private byte blockSize;
        private byte stopFlag;
        public byte ChannelMode { get; private set; }
        public int SampleRate { get; private set; }
        public int BitrateNormal { get; private set; }

        public void LoadFromStream(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // These seven bytes hold the packet type byte together with the six-character id,
                // so the stored id begins with the type byte.
                byte[] typ = new byte[7];
                reader.Read(typ, 0, typ.Length);
                id = Encoding.ASCII.GetString(typ);
                reader.Read(bitstreamVersion, 0, bitstreamVersion.Length);
                ChannelMode = reader.ReadByte();
                SampleRate = reader.ReadInt32();
                bitrateMaximal = reader.ReadInt32();
                BitrateNormal = reader.ReadInt32();
                bitrateMinimal = reader.ReadInt32();
                blockSize = reader.ReadByte();
                stopFlag = reader.ReadByte();
            }
        }
    }
}
