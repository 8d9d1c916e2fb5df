using System.IO;

namespace ZalreLia.AudioFormats.M4A
{
    /// <summary>
    /// The 8-byte header of an MP4 atom: a big-endian size (header included) and a 4-character
    /// name.
    /// </summary>
    public class M4AAtom
    {
        public int Size { get; set; }
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Reads the header at the stream's position and leaves the stream just after it. At the
        /// end of the stream the atom gets size 0 and an empty name.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            if (stream.Length - stream.Position < 8)
            {
                Size = 0;
                Name = string.Empty;
                stream.Position = stream.Length;
                return;
            }
            Size = M4AHelpers.GetBytes(stream, 4);
            Name = M4AHelpers.GetString(stream, 4);
        }
    }
}
