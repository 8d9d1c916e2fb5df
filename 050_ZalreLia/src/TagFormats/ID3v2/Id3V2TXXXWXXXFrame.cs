/*
 * Reads and writes ID3v2 user-defined text and URL frames, each made of an encoding byte, a
 * zero-terminated Description and a Content string. When asked, LoadFromStream first undoes
 * unsynchronization into a memory stream. It then picks ASCII/UTF-8 or Unicode parsing from the
 * encoding byte and derives the content length from frameSize minus what was already consumed.
 * SaveToStream and updateTagSize must agree byte for byte: both choose Unicode or ASCII from
 * modes.SaveInUnicode, and both treat WXXX content as ASCII. getExists and IsNative decide whether
 * a frame is kept and whether its description belongs to a field handled separately.
 */
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;
using System;
using System.IO;

namespace ZalreLia.TagFormats.ID3v2
{
    /// <summary>Represents a text frame in an ID3v2 tag.</summary>
    /// <remarks>This type encapsulates the standard Text Information frame
    /// (T*** fields as designated in <em>ID3v2.4.0</em>) and
    /// the User Defined Text Information frame (TXXX) in the
    /// ID3v2 tag.</remarks>
    /// <pre>
    ///   Header
    ///   Text encoding	    $xx
    ///   Description       &lt;text string according to encoding&gt; $00 (00)
    ///   Value		    &lt;text string according to encoding&gt;
    ///
    /// </pre>
    public class Id3V2TXXXWXXXFrame : Id3V2BaseTagFrame
    {
        /// <summary>
        /// Set from the first body byte on load and from modes.SaveInUnicode on save. It is the
        /// byte SaveToStream writes first.
        /// </summary>
        private Id3V2TextEncoding textEncoding;

        /// <summary>
        /// Returns the value or content of the field
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// If appliciable, returns the description of the field the content resides in
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public Id3V2TXXXWXXXFrame() { }

        /// <summary>
        /// Key constructor
        /// </summary>
        /// <param name="key">Key to use for the HEADER of the frame (4 Character)</param>
        public Id3V2TXXXWXXXFrame(string key) : base(key) { }

        /// <summary>
        /// Header constructor
        /// </summary>
        /// <param name="header">ID3v2 Header to use for this frame</param>
        public Id3V2TXXXWXXXFrame(Id3V2FrameHeader header, string key = "") : base(header, key) { }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);

            // Used only when unsynchronization is on, in which case it replaces stream for the
            // rest of the method.
            var tempStream = new MemoryStream();
            if (unsynchroization)
            {
                var startIndex = 0;
                // With a data length indicator, four fewer bytes are read, so a frameSize of 20
                // reads 16 bytes.
                if (DataLengthIndicator) startIndex = 4;
                else
                {
                    startIndex = 0;
                }
                var unsyncData = new byte[frameSize - startIndex];
                stream.Read(unsyncData, 0, unsyncData.Length);

                long newLen;

                // UnsynchronizeData returns a buffer plus its useful length newLen, and only
                // newLen bytes are copied. The memory stream is rewound so that parsing starts at
                // the encoding byte.
                var tdata = Id3V2Helpers.UnsynchronizeData(unsyncData, out newLen);
                tempStream.Write(tdata, 0, (int)newLen);
                stream = tempStream;
                stream.Position = 0;
                // this has to be set. since for reading the strings, it needs to know how FAR to read.
                frameSize = newLen;
            }

            // frameSize still includes this encoding byte, which is why the later length
            // calculations subtract one more byte.
            var start = stream.ReadByte();

            this.textEncoding = Id3V2Helpers.GetTextEncoding((byte)start);
            switch(textEncoding)
            {
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:
                    // A frame holding only the encoding byte has no description and no content.
                    if(this.frameSize > 1)
                    {
                        this.Description = ImTagHelpers.GetNullTerminatedString(stream);

                        // The content length is frameSize less the Description as measured by
                        // GetZeroStringLength, then one less for the encoding byte. For example,
                        // frameSize 12 with a GetZeroStringLength of 4 leaves 7 content bytes.
                        long lengthOfData = this.frameSize - ImTagHelpers.GetZeroStringLength(this.Description) ;

                        if (lengthOfData > 0)
                        {
                            lengthOfData--;
                            // The encoding byte decides the reader: UTF-8 content goes through the
                            // UTF-8 helper and ASCII content through the plain fixed-size reader.
                            if (textEncoding == Id3V2TextEncoding.UTF8)
                                this.Content = ImTagHelpers.GetFixedSizeStringUtf8(stream, (int)lengthOfData);
                            else
                                this.Content = ImTagHelpers.GetFixedSizeString(stream, (int)lengthOfData);
                        }
                    }
                    else
                    {
                        this.Content = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(this.Content)) this.Content = this.Content.Trim(new [] { '\0', ' ' });
                    else this.Content = string.Empty;
                    break;
                case Id3V2TextEncoding.Unicode:
                    // Peeks at the next byte without consuming it by reading and then stepping
                    // back one position.
                    start = stream.ReadByte();
                    stream.Position = stream.Position - 1;
                    int lengthOfString = 0;
                    // A frameSize of 1 is the encoding byte alone. Sizes 2 to 4 are too short for
                    // a description plus content, so the remaining frameSize - 1 bytes are skipped
                    // to leave the stream after the frame.
                    if (this.frameSize == 1)
                    {
                        this.Content = string.Empty;
                    }
                    else if (this.frameSize <= 4)
                    {
                        stream.Position += this.frameSize - 1;
                        this.Content = string.Empty;
                    }
                    else
                    {

                        // A leading 0xFF means the description is read as a Unicode string, and
                        // its length including BOM and terminator is removed from frameSize.
                        // Otherwise it is read as a single-byte string, and its characters plus
                        // the terminator are removed.
                        if (start == 0xFF)
                        {
                            this.Description = ImTagHelpers.GetNullTerminatedStringUnicode(stream);
                            lengthOfString = (int)this.frameSize - ImTagHelpers.GetLengthOfUnicodeBOMString(Description, true);
                        }
                        else
                        {
                            this.Description = ImTagHelpers.GetNullTerminatedString(stream);
                            lengthOfString = (int)this.frameSize - Description.Length - 1;
                        }

                        // check for BOM string
                        start = stream.ReadByte();
                        stream.Position = stream.Position - 1;
                        // The content gets its own peek, so description and content may go through
                        // different readers. Passing lengthOfString - 1 drops the encoding byte
                        // still counted in frameSize.
                        if (start == 0xFF)
                        {
                            this.Content = ImTagHelpers.GetFixedSizeUnicodeStringWithEndianCheck(stream, lengthOfString - 1);
                        } else
                        {
                            this.Content = ImTagHelpers.GetFixedSizeString(stream, lengthOfString - 1);
                        }
                    }

                    break;

                // Unknown encodings read nothing further, and the trims below still turn a null
                // Description or Content into an empty string.
                default:
                   break;
            }
            // Whichever branch ran, both properties end up non-null and trimmed of spaces and zero
            // characters.
            this.Description = (this.Description ?? string.Empty).Trim(new[] { ' ', '\0' });
            this.Content = (Content ?? string.Empty).Trim(new[] { ' ', '\0' });

        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes,session);
            // The encoding read from the file is not kept; the save mode alone decides between
            // Unicode and ASCII.
            if (modes.SaveInUnicode)
            {
                textEncoding = Id3V2TextEncoding.Unicode;
            }
            else
            {
                textEncoding = Id3V2TextEncoding.ASCII;
            }

            stream.WriteByte((byte)(textEncoding));
            Id3V2Helpers.WriteEncodedStringNullTerminated(stream, this.Description, textEncoding);

            // WXXX content is always written as ASCII, and updateTagSize counts it as one byte per
            // character to match.
            if(Key == "WXXX") Id3V2Helpers.WriteEncodedString(stream, this.Content, Id3V2TextEncoding.ASCII);
            else Id3V2Helpers.WriteEncodedString(stream, this.Content, textEncoding);
       }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            frameSize = 1;// for the Content Type var

            if(modes.SaveInUnicode)
            {
                // Each piece is measured the way SaveToStream writes it. Description is
                // null-terminated, measured with true; Content has no terminator, measured with
                // false. WXXX content is counted as Content.Length because it is written in ASCII.
                if (Key == "WXXX") this.frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(Description, true) + Content.Length;
                else this.frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(Description, true) +
            ImTagHelpers.GetLengthOfUnicodeBOMString(Content, false);
            }
            else
            {
                // In ASCII mode the Description is counted with its terminator through
                // GetZeroStringLength, and the content with LengthOfASCIIString.
                this.frameSize += ImTagHelpers.GetZeroStringLength(Description) + Id3V2Helpers.LengthOfASCIIString(Content);
            }
        }

        protected override void Clear()
        {
            Description = string.Empty;
            Content = string.Empty;
        }

        protected override bool getExists()
        {
            // A WXXX frame exists whenever it has content, and its Description is not checked.
            if (Key == "WXXX") return !string.IsNullOrEmpty(Content);

            // A few known descriptions count as absent when their value is a default such as "0"
            // or "-1", so those frames are not kept.
            if (string.Equals(Description, "#Helium Rating") && Content == "0") return false;
            if (string.Equals(Description, "ReleaseType") && Content == "0") return false;

            if (string.Equals(Description, "Obscure") && Content == "0") return false;
            if (string.Equals(Description, "Obscure") && Content == "-1") return false;
            if (string.Equals(Description, "#Helium Obscure") && Content == "0") return false;

            // A frame with this description never counts as existing, whatever its content.
            if (string.Equals(Description, "#Helium2 AlbumID")) return false;


            // Any other frame needs both a Description and Content to exist.
            return !string.IsNullOrEmpty(this.Description) && !string.IsNullOrEmpty(Content);
        }

        /// <summary>
        /// Returns false when Description names a field handled elsewhere, and true for an ordinary
        /// user text frame. A field is handled elsewhere if it matches any non-empty custom field
        /// name from mapper, or one of a fixed list. All comparisons ignore case under the
        /// invariant culture.
        /// </summary>
        public bool IsNative(ICustomFieldMapper mapper)
        {
            // A null mapper skips the custom-field checks, leaving only the fixed list below.
            if (mapper != null)
            {
                if (mapper.CustomFieldMap1 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap1, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap2 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap2, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap3 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap3, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap4 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap4, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap5 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap5, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap6 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap6, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap7 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap7, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap8 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap8, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap9 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap9, System.StringComparison.InvariantCultureIgnoreCase)) return false;
                if (mapper.CustomFieldMap10 != string.Empty && string.Equals(this.Description, mapper.CustomFieldMap10, System.StringComparison.InvariantCultureIgnoreCase)) return false;

            }

            if (string.Equals(this.Description, "#Helium Rating", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "ReleaseType", StringComparison.InvariantCultureIgnoreCase)) return false;

            if (string.Equals(this.Description, "#Helium Multiple Artists", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "Comment", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium2 MixTag", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "Obscure", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "PartOfSeries", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "AlbumArtist", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "AlbumVersion", StringComparison.InvariantCultureIgnoreCase)) return false;

            if (string.Equals(this.Description, "PREFERENCE", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "SITUATION", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "TEMPO", StringComparison.InvariantCultureIgnoreCase)) return false;

            if (string.Equals(this.Description, "#Helium Album Artist Sort Order",
                StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 1", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 2", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 3", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 4", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 5", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 6", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 7", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 8", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 9", StringComparison.InvariantCultureIgnoreCase)) return false;
            if (string.Equals(this.Description, "#Helium Custom Field 10", StringComparison.InvariantCultureIgnoreCase)) return false;

            // Any description not matched above is treated as native.
            return true;
        }
    }
}
