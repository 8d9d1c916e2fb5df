/*
 * Handles an ID3v2 popularimeter frame: a null-terminated e-mail, a one-byte rating and a counter
 * of whatever length remains. The counter bytes are never interpreted; they are kept raw and
 * written back as they were read. updateTagSize counts exactly what SaveToStream writes.
 */
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2
{
    public class Id3V2POPMFrame : Id3V2BaseTagFrame, IId3V2POPMFrame
    {
        byte[] counter;

        public byte Rating { get; set; }
        public string EMail { get; set; }

        public Id3V2POPMFrame(string key)
        {
            Key = key;
        }

        public Id3V2POPMFrame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);

            EMail = ImTagHelpers.GetNullTerminatedString(stream);
            var stringToUse = EMail;

            int extraOffset = 0;
            // A leading 0xFF 0xFE or 0xFE 0xFF pair is removed from the e-mail, and one extra byte
            // is subtracted from the counter length below.
            if (!string.IsNullOrEmpty(EMail))
            {
                if (EMail[0] == 0xff && EMail[1] == 0xfe)
                {
                    extraOffset = 1;
                    EMail = EMail.Substring(2);
                }
                else if (EMail[0] == 0xfe && EMail[1] == 0xff)
                {
                    extraOffset = 1;
                    EMail = EMail.Substring(2);
                }
            }

            int rating = stream.ReadByte();
            Rating = (byte) rating;

            // Uses the e-mail as it was read, before the pair is stripped. For frameSize 10 and
            // e-mail "a@b": 10 - (3 + 1 + 1) = 5 counter bytes.
            long counterSize = frameSize - (stringToUse.Length + 1 + 1) - extraOffset;
            long remainingBytes = stream.Length - stream.Position;
            if (counterSize > remainingBytes) counterSize = remainingBytes;

            // With no bytes left, counter keeps its earlier value, or null on a fresh object.
            if (counterSize > 0)
            {
                counter = new byte[counterSize];
                stream.Read(counter, 0, (int) counterSize);
            }

            // One specific e-mail value and an empty e-mail are both stored as "Default".
            if (string.Equals(EMail, "Helium Music Manager"))
            {
                EMail = "Default";
            }

            if (string.IsNullOrEmpty(EMail))
            {
                EMail = "Default";
            }
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes, session);

            var asciiBytes = Encoding.ASCII.GetBytes(EMail);
            stream.Write(asciiBytes, 0, asciiBytes.Length);
            ImTagHelpers.WriteNullTermination(stream);

            stream.WriteByte(Rating);
            if (counter != null) stream.Write(counter, 0, counter.Length);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            // E-mail with terminator, plus one rating byte, plus the raw counter when there is
            // one.
            frameSize = ImTagHelpers.GetZeroStringLength(EMail) + 1;
            if (counter != null) frameSize += counter.Length;
        }

        protected override void Clear()
        {
            // Clear resets only Rating. E-mail and counter stay, but getExists reports the frame
            // as absent.
            Rating = 0;
        }

        protected override bool getExists()
        {
            return (Rating > 0);
        }
    }
}
