/*
 * Handles an ID3v2 play-counter frame holding one 32-bit unsigned count. The count is always read
 * and written as exactly four big-endian bytes, and the frame size is fixed at four to match.
 */
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2
{
    public class Id3V2PCNTFrame : Id3V2BaseTagFrame
    {
        public uint Counter { get; set; }

        public Id3V2PCNTFrame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
            Counter = 0;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);

            using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                // The first byte is the most significant: bytes 00 00 01 02 give 258.
                Counter = (uint)(reader.ReadByte() << 24 | reader.ReadByte() << 16 | reader.ReadByte() << 8 | reader.ReadByte());
            }
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes, session);
            
			using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                // Writes the bytes highest first, mirroring LoadFromStream so a count survives a
                // load and save unchanged.
                writer.Write(new[] { (byte)(Counter >> 24), (byte)(Counter >> 16), (byte)(Counter >> 8), (byte)Counter });
            }
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            frameSize = 4;
        }

        protected override void Clear()
        {
            Counter = 0;
        }

        /// <summary>
        /// A zero counter reads as a missing frame, the same state that Clear produces.
        /// </summary>
        protected override bool getExists()
        {
            return Counter != 0;
        }
    }
}
