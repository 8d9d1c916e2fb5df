/*
 * A WM/Picture value whose mapping methods convert it to and from the shared ImPictureFrame.
 */
using ZalreLia.Abstractions.Types;

namespace ZalreLia.AudioFormats.Wma
{
    /// <summary>
    /// A WM/Picture attribute: MIME type, picture type, description and data.
    /// </summary>
    public class WmaPicture
    {
        public string MIMEType { get; set; }
        public byte PictureType { get; set; }
        public string Description { get; set; }
        public uint DataSize { get; set; }
        public byte[] PictureData { get; set; }

        /// <summary>
        /// False for both null and empty data.
        /// </summary>
        public bool Exists => PictureData != null && PictureData.Length > 0;

        public ImPictureFrame MapToImPictureFrame()
        {
            // DataSize is not used here; the picture type byte is cast straight to the enum with
            // no range check.
            return new ImPictureFrame
            {
                MIMEType = MIMEType,
                PictureType = (ImPictureTypes)PictureType,
                Description = Description,
                Data = PictureData
            };
        }

        public void MapFromIMPictureFrame(ImPictureFrame frame)
        {
            MIMEType = frame.MIMEType;
            // The cast to byte keeps only the low eight bits of the enum value.
            PictureType = (byte)frame.PictureType;
            Description = frame.Description;
            PictureData = frame.Data;
            // DataSize is recomputed from the data, so it matches the new data after each mapping.
            DataSize = frame.Data == null ? 0 : (uint)frame.Data.Length;
        }
    }
}
