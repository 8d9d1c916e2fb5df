/*
 * Reads and writes an ID3v2 URL link frame whose whole body after the header is one ASCII URL,
 * with no encoding byte and no terminator.
 */
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;
using System;
using System.IO;

namespace ZalreLia.TagFormats.ID3v2
{
    /// <summary>Represents a URL frame in an ID3v2 tag.</summary>
    /// <remarks>This type encapsulates the standard URL link frame
    /// (W*** fields as designated in <em>ID3v2.4.0</em>) and
    /// the User Defined URL Link frame in the
    /// ID3v2 tag.</remarks>
    /// <pre>
    ///   Header
    ///   URL	ASCII string
    /// </pre>
    public class Id3V2WebFrame : Id3V2BaseTagFrame
    {
        /// <summary>
        /// Returns the contents of the Weblink Frame
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Key constructor
        /// </summary>
        /// <param name="key">Key to use for the frame</param>
        public Id3V2WebFrame(string key)
        {
            // Only the key is set here; URL stays null until it is loaded or assigned.
            Key = key;
        }

        /// <summary>
        /// Header constructor
        /// </summary>
        /// <param name="header">ID3v2 Header to use for this frame</param>
        public Id3V2WebFrame(Id3V2FrameHeader header, string key = "") : base(header, key) { }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);
            // The URL takes all frameSize bytes, and surrounding spaces and zero characters are
            // trimmed afterwards.
            URL = ImTagHelpers.GetFixedSizeString(stream, (int)frameSize);
            URL = URL.Trim(new[] { ' ', '\0' });
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes,session);
            // Each character becomes one ASCII byte, which is why updateTagSize uses URL.Length as
            // the frame size.
            var tempData = System.Text.Encoding.ASCII.GetBytes(this.URL);
            stream.Write(tempData, 0, tempData.Length);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            this.frameSize = URL.Length;
        }

        protected override void Clear()
        {
            URL = string.Empty;
        }

        protected override bool getExists()
        {
            // A frame with a null or empty URL does not exist and is not kept.
            return !string.IsNullOrEmpty(URL);
        }
    }
}
