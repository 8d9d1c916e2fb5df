/*
 * Reads one Ogg page header and leaves the stream at the start of the next page. It checks the
 * capture pattern and reads the fixed fields. It then sums the lacing table into the payload
 * length and lets Segment peek at the first packet to classify it. Finally it rewinds and skips
 * the payload, so repeated calls walk the file page by page.
 */
using System.IO;
using System.Text;

namespace ZalreLia.AudioFormats.Ogg
{
    public class OggHeaderEx
    {
        public byte streamStructure;
        public byte packetFlag;
        public PageFlags PageFlags => (PageFlags)packetFlag;
        public ulong endSamplePos;
        public uint StreamSerialNumber; //stream ID
        public uint pageNumber;
        public uint checkSum; //CRC check sum
        public byte numSegments;
        public uint size;
        public int PackageSize;
        public CommentType CommentType;
        public long DataPosition;
        public bool IsValid;

        public void LoadFromStream(Stream fs)
        {
            using (BinaryReader reader = new BinaryReader(fs, Encoding.UTF8, true))
            {
                byte[] typ = new byte[4];
                fs.Read(typ, 0, 4);
                string header = Encoding.Default.GetString(typ);
                // On a mismatch the four bytes stay consumed and all other fields keep their
                // previous values.
                if (!header.Equals("OggS"))
                {
                    IsValid = false;
                    return;
                }

                IsValid = true;
                streamStructure = reader.ReadByte();
                packetFlag = reader.ReadByte();
                endSamplePos = reader.ReadUInt64();
                StreamSerialNumber = reader.ReadUInt32();
                pageNumber = reader.ReadUInt32();
                checkSum = reader.ReadUInt32();
                numSegments = reader.ReadByte();
                // The fixed header is 27 bytes plus one lacing byte per segment, so three segments
                // give 30.
                size = 27u + numSegments;
                byte[] lens = new byte[numSegments];
                fs.Read(lens, 0, lens.Length);
                PackageSize = 0;
                // The lacing values add up to the payload length; for example, 255, 255 and 10
                // give 520 bytes.
                for (int u = 0; u < numSegments; u++)
                {
                    PackageSize += lens[u];
                }
                DataPosition = fs.Position;
                Segment s = new Segment();
                s.LoadFromStream(fs);
                if (s.IsValid)
                {
                    this.CommentType = (CommentType)s.SegmentType;
                }
                else
                {
                    this.CommentType = CommentType.None;
                }
                // Segment always consumes 30 bytes, whatever the page holds, so the position is
                // restored to the payload start before the payload is skipped.
                fs.Position = DataPosition;
                fs.Position += PackageSize;
            }
        }
    }
}
