/*
 * Holds one picture item of an APEv2 tag. LoadFromStream reads a 32-bit size and a 32-bit flags
 * field, then a null-terminated picture type name and a null-terminated description, and finally
 * the image bytes. SaveToStream writes the same layout back. MapToImPictureFrame and
 * MapFromIMPictureFrame copy the values to and from the format-neutral ImPictureFrame, and the
 * MIME type is derived from the image's leading bytes.
 */
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.APEv2;
using System.IO;
using System.Text;

namespace ZalreLia.TagFormats.APEv2
{
    public class APEv2ImageFrame : BaseTextFrame
    {
        public string Description { get; private set; }
        public byte[] PictureData { get; private set; }
        public ImPictureTypes PictureType { get; private set; }


        /// <summary>
        /// Compares the first four bytes with two fixed signatures and returns "jpg" or "png". Data
        /// that is null, shorter than four bytes or matches neither signature gives an empty
        /// string.
        /// </summary>
        string getFileExtension()
        {
            if (PictureData != null && PictureData.Length >= 4)
            {
                if (PictureData[0] == 0xFF && PictureData[1] == 0xD8 &&
                    PictureData[2] == 0xFF && PictureData[3] == 0xE0) return "jpg";
                if (PictureData[0] == 0x89 && PictureData[1] == 0x50 && PictureData[2] == 0x4E && PictureData[3] == 0x47) return "png";
            }
            return string.Empty;
        }

        /// <summary>
        /// The frame counts as present only when it holds at least one image byte.
        /// </summary>
        protected override bool getExists()
        {
            return PictureData != null && PictureData.Length > 0;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var size = reader.ReadInt32();
                var flags = reader.ReadInt32();
                var typeStr = ImTagHelpers.GetNullTerminatedString(stream);
                // A one-character type string ends the load early and leaves Description and
                // PictureData unset, so the frame then reports that it does not exist.
                if (typeStr.Length == 1)
                {
                    typeStr = string.Empty;
                    return;
                }
                PictureType = TagHelpers.GetPictureTypeFromString(typeStr);
                Description = ImTagHelpers.GetNullTerminatedString(stream);

                // The size field counts the description, its zero terminator and the image bytes,
                // so the image length is what remains. For example, size 1006 with description
                // "Cover" gives 1006 - 6 = 1000 bytes.
                var picSize = size - (1 + Description.Length);
                // A negative length, or one larger than the bytes left in the stream, yields an
                // empty picture instead of a read past the end.
                if (picSize < 0 || picSize > stream.Length - stream.Position)
                {
                    PictureData = new byte[0];
                    return;
                }
                PictureData = new byte[picSize];
                stream.Read(PictureData, 0, PictureData.Length);

            }
        }

        public override void SaveToStream(Stream stream)
        {

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                var size = Encoding.UTF8.GetByteCount(Description) + 1; // Description string, plus terminating zero
                size += PictureData.Length; // any data.
                // This total matches the subtraction LoadFromStream performs, so a saved frame
                // reads back to the same picture length.
                writer.Write(size);
                // The variable is reused to write the second 32-bit field, the flags, as the fixed
                // value 2.
                size = 2;
                writer.Write(size);
                var data = TagHelpers.PictureTypeDisplayName(PictureType);
                var dataBytes = Encoding.UTF8.GetBytes(data);
                writer.Write(dataBytes, 0, dataBytes.Length);
                ImTagHelpers.WriteNullTermination(stream);
                dataBytes = Encoding.UTF8.GetBytes(Description);
                writer.Write(dataBytes, 0, dataBytes.Length);
                ImTagHelpers.WriteNullTermination(stream);
                writer.Write(PictureData, 0, PictureData.Length);
            }
        }

        public ImPictureFrame MapToImPictureFrame()
        {
            // If the data matches neither signature the MIME type is just "image/". JPEG data
            // gives "image/jpg".
            var pic = new ImPictureFrame()
            {
                Data = PictureData,
                Description = Description,
                MIMEType = "image/"+getFileExtension(),
                PictureType = PictureType
            };
            return pic;
        }

        public void MapFromIMPictureFrame(ImPictureFrame pic)
        {
            PictureData = pic.Data;
            Description = pic.Description;
            PictureType = pic.PictureType;
        }
    }
}
