using System.IO;

namespace ZalreLia.Interfaces
{
    /// <summary>
    /// Contract for a tag that is read from and written to a stream. With the defaults,
    /// LoadFromStream reads at the stream's current position (SeekOrigin.Current, offset 0). The
    /// offset is an int, so it reaches at most 2,147,483,647 bytes from the origin, while
    /// OffsetInStream and Size are long.
    /// </summary>
    public interface IBaseTag
    {
        /// <summary>
        /// Loads the specified tag's contents from a stream.
        /// </summary>
        /// <param name="stream">The stream to load from.</param>
        /// <param name="filename">The filename to use in errors reporting.</param>
        /// <param name="seekOrigin">The origin used for the offset.</param>
        /// <param name="offset">The offset at which the tag is read.</param>
        void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0);

        /// <summary>
        /// Saves the tag to a specified stream.
        /// </summary>
        void SaveToStream(Stream stream);

        /// <summary>
        /// Gets the offset of the tag in the stream.
        /// </summary>
        /// <value>
        /// A <see cref="long" /> value containing the position of the tag in the stream.
        /// </value>
        long OffsetInStream { get; }

        /// <summary>
        /// Gets a value indicating whether or not the current tag exists.
        /// </summary>
        /// <value>
        /// A <see cref="bool" /> value indicating whether or not the current tag exists.
        /// </value>
        bool Exists { get; }

        /// <summary>
        /// Gets a textual description of the tag type.
        /// </summary>
        /// <value>
        /// A <see cref="string" /> value indicating the textual description for the 
        /// tag type.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets a textual description of the specific version of the tag type.
        /// </summary>
        /// <value>
        /// A <see cref="string" /> value indicating the textual description for the 
        /// specific version of the tag type.
        /// </value>
        string Version { get; }

        /// <summary>
        /// Gets the size of the tag on disc in bytes.
        /// </summary>
        /// <value>
        /// A <see cref="long" /> value containing the size of the read tag on disk.
        /// </value>
        long Size { get; }
    }
}
