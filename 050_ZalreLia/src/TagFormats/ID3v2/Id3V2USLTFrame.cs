/*
 * Reads and writes ID3v2 unsynchronized lyrics frames, laid out as an encoding byte, a
 * three-character language code, a zero-terminated Description and the lyrics Content.
 * LoadFromStream undoes unsynchronization the same way the other text frames do. It then computes
 * the content length by subtracting the encoding byte, the language and the description from
 * frameSize. SaveToStream writes the same layout in Unicode or ASCII, chosen by
 * modes.SaveInUnicode, and updateTagSize must count exactly those bytes.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;
using System;
using System.IO;
using System.Text;

namespace ZalreLia.TagFormats.ID3v2
{
    /// <summary>
    /// Reserved for future use, but can store lyrics via the Unsynchronized Lyrics Format
    /// </summary>
    public class Id3V2USLTFrame : Id3V2BaseTagFrame
    {
        private Id3V2TextEncoding textEncoding;

        public string Description { get; set; }
        public string Content { get; set; }
        public bool NoBRConversion { get; set; }
        public string Language { get ; private set; }

        /// <summary>
        /// Frames built from a key default to language "ENG" and an empty description. The header
        /// constructor leaves both to LoadFromStream.
        /// </summary>
        public Id3V2USLTFrame(string key)
        {
            Key = key;
            Language = "ENG";
            Description = string.Empty;
        }


        public Id3V2USLTFrame(Id3V2FrameHeader header, string key = "") : base(header, key) { }

        /// <summary>
        /// Replaces every character below 0x20 or above 0xC0 with '_', so "a", a tab, "b" becomes
        /// "a_b".
        /// </summary>
        string cleanCommentString(string data)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < 0x20 || data[i] > 0xC0) sb.Append('_');
                else
                {
                    sb.Append(data[i]);
                }
            }
            return sb.ToString(); ;
        }
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);

            var tempStream = new MemoryStream();
            if (unsynchroization)
            {
                int startIndex = 0;
                if (DataLengthIndicator) startIndex = 4;
                else
                {
                    startIndex = 0;
                }

                // With a data length indicator, four fewer bytes are read before unsynchronization
                // is undone.
                var unsyncData = new byte[frameSize - startIndex];
                stream.Read(unsyncData, 0, unsyncData.Length);

                long newLen;

                var tdata = Id3V2Helpers.UnsynchronizeData(unsyncData, out newLen);
                tempStream.Write(tdata, 0, (int)newLen);
                stream = tempStream;
                stream.Position = 0;
                // this has to be set. since for reading the strings, it needs to know how FAR to read.
                frameSize = newLen;
            }

            var startPos = stream.Position;
            var start = stream.ReadByte();
            var lengthOfString = 0;

            this.textEncoding = Id3V2Helpers.GetTextEncoding((byte)start);
            // The language is always read as three characters before the encoding-specific part.
            this.Language = ImTagHelpers.GetFixedSizeString(stream, 3);
            switch (textEncoding)
            {
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:
                    this.Description = ImTagHelpers.GetNullTerminatedString(stream);


                    // Subtracts the encoding byte, the three language bytes and the terminated
                    // description. For example, frameSize 20 with a GetZeroStringLength of 3
                    // leaves 13 bytes, which also passes the upper bound of frameSize - 4 = 16.
                    lengthOfString = (int)this.frameSize - 1 - 3 - ImTagHelpers.GetZeroStringLength(this.Description);
                    if (lengthOfString > 0 && lengthOfString < frameSize - 4)
                    {
                        this.Content = ImTagHelpers.GetFixedSizeString(stream, lengthOfString);
                    }
                    else
                    {
                        this.Content = string.Empty;
                    }
                    break;
                case Id3V2TextEncoding.Unicode:
                    using(var reader = new BinaryReader(stream,Encoding.Unicode,true))
                    {
                        // The first two bytes decide the case. A leading zero means an empty
                        // description whose terminator these two bytes were. Otherwise the reader
                        // steps back and reads the description as a Unicode string.
                        var bom = reader.ReadBytes(2);
                        bool noDescription = false;
                        int strStart = 0;
                        if (bom[0] == 0)
                        {
                            Description = string.Empty;
                            noDescription = true;
                        }
                        else
                        {
                            reader.BaseStream.Position -= 2;
                            this.Description = ImTagHelpers.GetNullTerminatedStringUnicode(reader.BaseStream);
                        }

                        // With no description, only its two-byte terminator is subtracted besides
                        // the encoding byte and the language.
                        if (noDescription) lengthOfString = (int)this.frameSize - 1 - 3 - 2;
                        else
                        {
                            // The description takes a two-byte BOM, two bytes per character and a
                            // two-byte terminator. For example, "ab" gives endPos 8, so frameSize
                            // 30 leaves 30 - 4 - 8 = 18 content bytes.
                            int endPos = 2 + this.Description.Length * 2 + 2;
                            if (strStart == 1) endPos--;
                            lengthOfString = (int)this.frameSize - 1 - 3 - endPos;
                        }
                        this.Content = ImTagHelpers.GetFixedSizeUnicodeStringWithEndianCheck(reader.BaseStream, lengthOfString);
                        this.Content = Content.Trim();
                    }
                    break;

                default:
                    break;
            }
            if (this.Description != null) this.Description = this.Description.Trim(new[] { ' ', '\0' });
            if (this.Content != null)     this.Content = Content.Trim(new[] { ' ', '\0' });
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes,session);
            if (modes.SaveInUnicode)
            {
                textEncoding = Id3V2TextEncoding.Unicode;
            }
            else
            {
                textEncoding = Id3V2TextEncoding.ASCII;
            }

            stream.WriteByte((byte)(textEncoding));

            // Language is written as its ASCII bytes right after the encoding byte, and
            // updateTagSize counts it as exactly three bytes.
            var tempData = Encoding.ASCII.GetBytes(this.Language);
            stream.Write(tempData, 0, tempData.Length);

            Id3V2Helpers.WriteEncodedStringNullTerminated(stream, this.Description, textEncoding);
            Id3V2Helpers.WriteEncodedString(stream, this.Content, textEncoding);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            frameSize = 4; // for the Language and Encoding Flags

            if(modes.SaveInUnicode)
                this.frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(this.Description, true) + ImTagHelpers.GetLengthOfUnicodeBOMString(this.Content, false);
            else
            {
                // In ASCII mode the Description is counted with its terminator and the Content
                // without one, matching the two writes in SaveToStream.
                this.frameSize += ImTagHelpers.GetZeroStringLength(this.Description) + Id3V2Helpers.LengthOfASCIIString(this.Content);
            }
        }

        protected override void Clear()
        {
            textEncoding = Id3V2TextEncoding.Undefined;
            Language = string.Empty;
            Content = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Lyrics exist only when Content is non-empty; Description and Language do not matter.
        /// </summary>
        protected override bool getExists()
        {
            return !string.IsNullOrEmpty(Content);
        }
    }
}
