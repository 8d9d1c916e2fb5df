/*
 * Reads the start of a packet as a Vorbis identification header: a type byte, a six-character id
 * and then fixed fields, 30 bytes in all. Only the type byte and whether the id matches are
 * exposed, and OggHeaderEx uses them to classify a page.
 */
using System.IO;
using System.Text;

namespace ZalreLia.AudioFormats.Ogg
{
    public class Segment
    {
        private readonly byte[] _bitstreamVersion = new byte[4];
        private string id;
        public byte SegmentType;
        public bool IsValid;
        private byte ChannelMode { get; set; }
        private int SampleRate { get; set; }

        public void LoadFromStream(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                SegmentType = reader.ReadByte();
                byte[] typ = new byte[6];
                reader.Read(typ, 0, typ.Length);
                id = Encoding.ASCII.GetString(typ);
                // Any id other than exactly "vorbis" marks the segment invalid, but the reads
                // after it still run.
                IsValid = id.Equals("vorbis");
                reader.Read(_bitstreamVersion, 0, _bitstreamVersion.Length);
                ChannelMode = reader.ReadByte();
                SampleRate = reader.ReadInt32();
                int bitrateMaximal = reader.ReadInt32();
                int normalBitrare = reader.ReadInt32();
                int bitrateMinimal = reader.ReadInt32();
                byte blockSize = reader.ReadByte();
                byte st = reader.ReadByte();
            }
        }
    }
}
