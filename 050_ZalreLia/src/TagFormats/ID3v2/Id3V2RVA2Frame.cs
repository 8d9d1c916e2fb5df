/*
 * Reads only the identification string at the start of an ID3v2 RVA2 frame and writes nothing back
 * when saving.
 */
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2
{
    public class Id3V2RVA2Frame : Id3V2BaseTagFrame
    {
        private string Identification { get; set; }


        public Id3V2RVA2Frame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
            Identification = string.Empty;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);

            // The reader is never used for reading. Because leaveOpen is true, disposing it leaves
            // the stream open for the string read.
            using (new BinaryReader(stream, System.Text.Encoding.ASCII, true))
            {
                Identification = ImTagHelpers.GetNullTerminatedString(stream);
            }
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
        }
    }
}
