/*
 * Base for ID3v2 frames: it keeps the frame's payload size and data-length-indicator flag, usually
 * taken from a parsed Id3V2FrameHeader, and writes the 10-byte frame header. SaveToStream first
 * lets a subclass recompute frameSize through updateTagSize, then writes the key, the size and two
 * flag bytes, after which the subclass writes the body. LoadFromStream only records where the
 * frame starts.
 */
using System.IO;
using ZalreLia.Abstractions.Interfaces;



namespace ZalreLia.TagFormats
{
    public class Id3V2BaseTagFrame : BaseTagField
    {
        protected long frameSize;
        readonly bool dataLengthIndicator;

        protected virtual void updateTagSize(Id3V2TagModes modes) { }
        protected override long getFrameSize() { return frameSize; }

        public long TotalFrameSize
        {
            // Adds the 10 header bytes (4 key, 4 size, 2 flags), so a 20-byte payload takes 30
            // bytes.
            get { return (this.frameSize + 10); }
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            this.offsetInStream = stream.Position;
        }

        public virtual void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            // Must run before the size is written so the header matches the content the subclass
            // writes next.
            this.updateTagSize(modes);
            byte flags = 0;

            byte[] keyBytes = System.Text.Encoding.ASCII.GetBytes(this.Key);
            // Writes Key.Length bytes, which matches the encoded length only because ASCII gives
            // one byte per character.
            stream.Write(keyBytes, 0, this.Key.Length);

            if (modes.SaveId3V24)
                ImTagHelpers.WriteSyncSafeInteger(stream, (int)this.frameSize);
            else
                ImTagHelpers.WriteSize(stream, (int)this.frameSize);

            // Both the status and the format flag bytes are written as zero, so flags read from a
            // source header are not written back.
            stream.WriteByte(flags);
            stream.WriteByte(flags);
        }
        public Id3V2BaseTagFrame()
            : base() 
        { }

        public Id3V2BaseTagFrame(string key)
        {
            this.Key = key;
        }

        public Id3V2BaseTagFrame(Id3V2FrameHeader header, string key = "")
        {
            if (string.IsNullOrEmpty(key))
            {
                // An explicit key overrides the one read from the header.
                this.Key = header.Key;
            }
            else
            {
                this.Key = key;
            }

            if (header != null)
            {
                this.frameSize = header.Size;
                this.dataLengthIndicator = header.DataLengthIndicator;
            }
        }


        public bool DataLengthIndicator
        {
            get
            {
                return dataLengthIndicator;
            }
        }
    }
}
