using System.IO;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Base of every field, frame and atom of a tag: a key, where it was read, whether it holds
    /// data and how many bytes it takes.
    /// </summary>
    public class BaseTagField
    {
        protected long offsetInStream;

        public string Key { get; set; }

        public long OffsetInStream => offsetInStream;

        /// <summary>
        /// Whether the field holds data; fields that do not exist are not saved.
        /// </summary>
        public bool Exists => getExists();

        /// <summary>
        /// Size of the field's data in bytes, as the format counts it.
        /// </summary>
        public long FrameSize => getFrameSize();

        protected virtual bool getExists()
        {
            return true;
        }

        protected virtual long getFrameSize()
        {
            return 0;
        }

        protected virtual void Clear()
        {
        }

        public virtual void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            offsetInStream = stream.Position;
        }

        public virtual void SaveToStream(Stream stream)
        {
        }
    }
}
