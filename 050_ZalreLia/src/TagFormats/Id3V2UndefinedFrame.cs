using System;
using System.IO;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Frame where the key or the content is unknown.
    /// </summary>
    public class Id3V2UndefinedFrame : Id3V2BaseTagFrame
    {
        private byte[] data;

        /// <summary>
        /// Keeps an unknown frame's body as raw bytes so it can be written back unchanged.
        /// </summary>
        public Id3V2UndefinedFrame(Id3V2FrameHeader header, string key = "")
            : base(header,key)
        {
            this.data = null;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream);

            //A frame can never be larger than what is left of the stream
            long remainingBytes = stream.Length - stream.Position;
            if (this.frameSize > remainingBytes)
                this.frameSize = Math.Max(0L, remainingBytes);

            //We don't know what it is, so just load it raw
            this.data = new byte[this.frameSize];
            stream.Read(this.data,0,this.data.Length);
        }

        public override void SaveToStream(Stream stream,Id3V2TagModes modes, Abstractions.Interfaces.IIMTagSettings session)
        {
            base.SaveToStream(stream,modes, session);

            // data must be loaded before saving; after Clear it is null.
            stream.Write(this.data,0,this.data.Length);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            //We  can just get away with recording what the size is, because
            //on a save, its getting written unchanged, so even though we dont
            //know what the frame content is we dont need to, since what we want
            //to say is what is on disk to memory is what we want to write
            //back to disk
            this.frameSize = this.data.Length;
            
        }

        protected override void Clear()
        {
            this.data = null;
        }

        protected override bool getExists()
        {
            return (this.data != null);
        }

    }
}
