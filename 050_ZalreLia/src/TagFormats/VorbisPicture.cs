/*
 * Holds one embedded picture block as a series of length-prefixed fields: picture type, MIME
 * string, UTF-8 description, four image numbers, then the raw picture bytes. LoadFromStream fills
 * the fields from a given offset. SaveToStream writes them back, optionally preceded by a 4-byte
 * marker-and-size header computed from FrameSize. The two Map methods move the same fields to and
 * from IMPictureFrame.
 */
using System.IO;
using ZalreLia.Abstractions.Types;
using System.Text;

namespace ZalreLia.TagFormats
{
    public class VorbisPicture
    {
        private long offset;
        private int mimeSize;
        private string mime;
        public string Description { get; private set; }
        private int descriptionSize;
        private int width;
        private int height;
        private int colorDepth;
        private int colorsUsed;
        private int pictureSize;
        private byte[] pictureData;
        public IMPictureTypes PictureType { get; private set; }

        public void LoadFromStream(Stream stream, long offset)
        {
            this.offset = offset;
            stream.Position = offset;
            PictureType = (IMPictureTypes)Id3V2Helpers.GetId3V2SizeFromStream(stream);
            // Each declared length is clamped to the bytes left in the stream, so a corrupt size
            // cannot drive a read past the end.
            mimeSize = LimitToRemaining(stream, Id3V2Helpers.GetId3V2SizeFromStream(stream));
            mime = IMTagHelpers.GetFixedSizeString(stream, mimeSize);
            descriptionSize = LimitToRemaining(stream, Id3V2Helpers.GetId3V2SizeFromStream(stream));
            Description = descriptionSize > 0 ? IMTagHelpers.GetFixedSizeStringUtf8(stream, descriptionSize) : string.Empty;
            width = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            height = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            colorDepth = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            colorsUsed = Id3V2Helpers.GetId3V2SizeFromStream(stream);
            pictureSize = LimitToRemaining(stream, Id3V2Helpers.GetId3V2SizeFromStream(stream));
            pictureData = new byte[pictureSize];
            stream.Read(pictureData, 0, pictureSize);
        }

        /// <summary>
        /// Negative sizes become 0. For example, with size 500, Position 100 and Length 400, the
        /// remaining count is 300, so 300 is returned.
        /// </summary>
        private static int LimitToRemaining(Stream stream, int size)
        {
            if (size < 0) return 0;
            var remaining = stream.Length - stream.Position;
            if (remaining < 0) return 0;
            return size > remaining ? (int)remaining : size;
        }

        public void SaveToStream(Stream stream, bool writeMarker = true)
        {
            var size = FrameSize;
            // The size is packed into 3 big-endian bytes after marker 0x06. For a FrameSize of
            // 70000: 70000 / 65536 = 1, the remainder 4464 / 256 = 17, and 4464 % 256 = 112,
            // giving 06 01 11 70. Sizes of 16777216 or more wrap around.
            size = size % (256 * 256 * 256);
            var size2 = size / (256 * 256);
            size = size % (256 * 256);
            var size3 = size / 256;
            size = size % 256;
            var size4 = (byte)size;
            var headerBytes = new[] { (byte)0x06, (byte)size2, (byte)size3, size4 };
            if (writeMarker) stream.Write(headerBytes, 0, headerBytes.Length);
            IMTagHelpers.WriteSize(stream, (int)PictureType);
            // This is the character count, and the ASCII encoding below yields one byte per
            // character.
            IMTagHelpers.WriteSize(stream, mime.Length);
            byte[] bytes = Encoding.ASCII.GetBytes(mime);
            stream.Write(bytes, 0, bytes.Length);
            bytes = Encoding.UTF8.GetBytes(Description);
            IMTagHelpers.WriteSize(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            IMTagHelpers.WriteSize(stream, width);
            IMTagHelpers.WriteSize(stream, height);
            IMTagHelpers.WriteSize(stream, colorDepth);
            IMTagHelpers.WriteSize(stream, colorsUsed);
            IMTagHelpers.WriteSize(stream, pictureSize);
            stream.Write(pictureData, 0, pictureData.Length);
        }

        private int FrameSize
        {
            get
            {
                var bytes = Encoding.UTF8.GetBytes(Description);
                // This is the body length, without the 4-byte header. It is 32 plus the MIME
                // length, the UTF-8 description bytes and pictureSize, where 32 counts four bytes
                // for each of the eight numbers written.
                return 8 + mime.Length + 4 + bytes.Length + 4 + 4 + 4 + 4 + 4 + pictureSize;
            }
        }

        /// <summary>
        /// Converts <see cref="VorbisPicture"/> to <see cref="IMPictureFrame"/>
        /// </summary>
        /// <returns>Converted instance of <see cref="IMPictureFrame"/>.</returns>
        public IMPictureFrame MapToImPictureFrame()
        {
            var pic = new IMPictureFrame
            {
                Data = pictureData,
                Description = Description,
                MIMEType = mime,
                PictureType = PictureType
            };
            return pic;
        }

        /// <summary>
        /// Width, height, colour depth and colours-used are not touched here, so a new instance
        /// keeps them at 0. pic.Data must be non-null, because its Length is read.
        /// </summary>
        public void MapFromIMPictureFrame(IMPictureFrame pic)
        {
            pictureData = pic.Data;
            Description = pic.Description;
            mime = pic.MIMEType;
            PictureType = pic.PictureType;
            pictureSize = pic.Data.Length;
        }
    }
}
