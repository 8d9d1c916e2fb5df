/*
 * Reads and writes an ID3v2 comment frame: an encoding byte, a three-byte language code, a
 * null-terminated description and the comment text. LoadFromStream first lets the base class read,
 * then undoes unsynchronisation into a private memory copy if asked, then decodes the fields with
 * separate size arithmetic for single-byte/UTF-8 text and for UTF-16 text. SaveToStream and
 * updateTagSize must agree on the byte count, so both put "-" in place of an empty description and
 * count four bytes for encoding plus language. IsNative sorts out frames whose description carries
 * one of the recognised marker strings.
 */
using System.IO;
using System.Text;
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.TagFormats.ID3v2
{
    public class Id3V2COMMFrame : Id3V2BaseTagFrame, IId3V2CommFrame
    {
        /// <summary>
        /// Set from the first payload byte when loading. SaveToStream overwrites it from the save
        /// mode, so after a save it holds the written encoding, not the loaded one.
        /// </summary>
        Id3V2TextEncoding textEncoding;

        public string Language { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
        public int TagSize { get; set; }

        public Id3V2COMMFrame()
        {
        }

        public Id3V2COMMFrame(string key)
            : base(key)
        {
        }

        public Id3V2COMMFrame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
        }

        /// <summary>
        /// True for the preference description in any letter case, or for an exact, case-sensitive
        /// match of the catalog-number description.
        /// </summary>
        bool isHeliumSpecialFrame
        {
            get
            {
                if (string.Equals(Description, "Songs-DB_Preference",
                    System.StringComparison.InvariantCultureIgnoreCase))
                    return true;
                return Description == "Catalog Number";
            }
        }

        const string MMJB_MARKER = "MusicMatch_";

        /// <summary>
        /// Case-sensitive search for the marker anywhere in Description, so Description must be
        /// non-null when this is read.
        /// </summary>
        bool isMusicMatchFrame
        {
            get { return Description.IndexOf(MMJB_MARKER) != -1; }
        }

        const string MEDIAMONKEY_MARKER = "Songs-DB_";

        bool isMediaMonkeyFrame
        {
            get
            {
                // The preference description is already claimed by the special-frame check, so it
                // is excluded here even though it contains the marker.
                if (string.Equals(Description, "Songs-DB_Preference",
                    System.StringComparison.InvariantCultureIgnoreCase))
                    return false;

                var hasMarker = Description.IndexOf(MEDIAMONKEY_MARKER, System.StringComparison.InvariantCultureIgnoreCase) !=
                    -1;

                // Only the upper-case codes match: a marker description with language "eng" fails
                // this test and the frame stays native.
                var languageIsCorrect = Language == "ENG" || Language == "XXX";

                if (hasMarker && languageIsCorrect)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// A frame is native only when none of the three marker checks match; any single match
        /// makes it non-native.
        /// </summary>
        public bool IsNative
        {
            get { return !isMediaMonkeyFrame && !isMusicMatchFrame && !isHeliumSpecialFrame; }
        }


        /// <summary>
        /// Replaces every character below 0x20 or above 0xC0 with '_', so "a\tb" becomes "a_b". The
        /// length never changes, which keeps the size arithmetic based on Description's length
        /// valid.
        /// </summary>
        private string cleanCommentString(string data)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < 0x20 || data[i] > 0xC0)
                    sb.Append('_');
                else
                {
                    sb.Append(data[i]);
                }
            }

            return sb.ToString();
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            // From here on, frameSize is taken as the payload length of this frame.
            base.LoadFromStream(stream, unsynchroization);

            // Gets data only in the unsynchronised case. It then becomes the stream that every
            // later read in this method uses.
            var usedStream = new MemoryStream();
            long newSize = 0;

            if (unsynchroization)
            {
                int dataLengthIndicatorBytes = 0;

                // The four indicator bytes are left out of the read length: with frameSize 20 and
                // the flag set, 16 bytes are read.
                if (DataLengthIndicator)
                    dataLengthIndicatorBytes = 4; //data length indicator is 4 bytes
                else
                    dataLengthIndicatorBytes = 0;

                long dataLength = frameSize - dataLengthIndicatorBytes;
                long remainingBytes = stream.Length - stream.Position;
                // Clamping keeps the buffer between zero and the bytes actually left, so a bad
                // header can't ask for more than the stream holds.
                if (dataLength < 0) dataLength = 0;
                if (dataLength > remainingBytes) dataLength = remainingBytes;

                byte[] data = new byte[dataLength];

                stream.Read(data, 0, data.Length);

                var correctedData = Id3V2Helpers.UnsynchronizeData(data, out newSize);

                usedStream.Write(correctedData, 0, (int) newSize);
                // The caller's stream is left just after the raw frame bytes. Decoding continues
                // on the cleaned copy from position 0, and frameSize becomes its shorter length.
                stream = usedStream;
                stream.Position = 0;
                frameSize = newSize;
            }

            // Remembered so the no-language path can jump to exactly one frame length past the
            // encoding byte.
            long currentStart = stream.Position;

            int encoding = stream.ReadByte();
            textEncoding = Id3V2Helpers.GetTextEncoding((byte) encoding);

            // A non-zero byte is taken as the first byte of the language code and re-read as three
            // characters. A zero byte is consumed and Language stays empty.
            int hasLanguage = stream.ReadByte();

            if (hasLanguage > 0)
            {
                stream.Position -= 1;
                Language = ImTagHelpers.GetFixedSizeString(stream, 3);
            }
            else
            {
                Language = string.Empty;
            }

            // Position just after the language. The fallback below rewinds to it.
            long currentPosition = stream.Position;
            long descriptionSize = 0;

            switch (textEncoding)
            {
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:
                    Description = cleanCommentString(ImTagHelpers.GetNullTerminatedString(stream));

                    if (hasLanguage != 0)
                    {
                        // Holds the content length plus one. For example, a 20-byte frame whose
                        // description length counts as 4 gives 13, and 12 bytes are read as
                        // Content.
                        descriptionSize = frameSize - 3 - ImTagHelpers.GetZeroStringLength(Description);

                        // The content is read only when the computed size is positive, below
                        // frameSize - 3, and no longer than the bytes left. Otherwise Content
                        // stays null and becomes empty below.
                        if ((descriptionSize > 0) && (descriptionSize < frameSize - 4 + 1) &&
                            (descriptionSize - 1 <= stream.Length - stream.Position))
                            Content = ImTagHelpers.GetFixedSizeString(stream, (int) (descriptionSize - 1));
                        else
                        {
                            // Skips the rest of the frame from just after the language, so the
                            // stream still ends up past this frame.
                            stream.Position = currentPosition;
                            stream.Seek(frameSize - 4, SeekOrigin.Current);
                        }
                    }
                    else
                    {
                        // Without a language, the text just read serves as both description and
                        // content.
                        Content = Description;
                        stream.Position = currentStart + frameSize;
                    }

                    if (Content == null) Content = string.Empty;
                    // Cuts Content at its first NUL, so any trailing padding or second string is
                    // dropped.
                    var zeroPosition = Content.IndexOf('\0');
                    if (zeroPosition != -1)
                    {
                        Content = Content.Substring(0, zeroPosition);
                    }

                    break;

                case Id3V2TextEncoding.Unicode:

                    // leaveOpen is true, so disposing the reader does not close the stream being
                    // parsed.
                    using (var reader = new BinaryReader(stream, System.Text.Encoding.Unicode, true))
                    {
                        // Reads one UTF-16 little-endian code unit. A zero here means the
                        // description is only its two-byte terminator.
                        char c = reader.ReadChar();

                        bool shouldSetZero = false;
                        int zeroStringLength = 0;

                        if (c == 0) //string is empty
                        {
                            Description = string.Empty;
                            shouldSetZero = true;
                        }
                        else
                        {
                            reader.BaseStream.Position -= 2;

                            Description = ImTagHelpers.GetNullTerminatedStringUnicode(reader.BaseStream);
                            // Bytes taken by the description: a two-byte BOM, two bytes per
                            // character and a two-byte terminator. For "ab" that is 2 + 4 + 2 = 8.
                            zeroStringLength = ((2 + (Description.Length*2)) + 2);
                            Description = ImTagHelpers.ValidateString(Description);
                        }

                        // Payload minus encoding byte, three language bytes and the description. A
                        // 30-byte frame with description "ab" leaves 30 - 1 - 3 - 8 = 18 bytes of
                        // content; with an empty description it leaves 30 - 6 = 24.
                        if (shouldSetZero)
                            descriptionSize = frameSize - 1 - 3 - 2;
                        else
                            descriptionSize = frameSize - 1 - 3 - zeroStringLength;

                        long remainingUnicodeBytes = reader.BaseStream.Length - reader.BaseStream.Position;
                        // Clamped to between zero and the bytes left, so the fixed-size read never
                        // runs past the end of the stream.
                        if (descriptionSize < 0) descriptionSize = 0;
                        if (descriptionSize > remainingUnicodeBytes) descriptionSize = remainingUnicodeBytes;

                        Content = ImTagHelpers.GetFixedSizeUnicodeStringWithEndianCheck(reader.BaseStream, (int) descriptionSize);
                        Content = Content.Trim();
                    }

                    break;
            }

            // Both branches leave trailing spaces or NULs; this final trim makes the loaded values
            // uniform.
            Description = Description.Trim(new char[] {' ', '\0'});
            Content = Content.Trim(new char[] {' ', '\0'});
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            base.SaveToStream(stream, modes, session);
            // The empty description is replaced on the object itself, so the property reads "-"
            // after a save.
            if (string.IsNullOrEmpty(Description)) Description = "-";

            if (modes.SaveInUnicode)
            {
                textEncoding = Id3V2TextEncoding.Unicode;
            }
            else
            {
                textEncoding = Id3V2TextEncoding.ASCII;
            }

            // The encoding byte comes first so a reader knows how to decode both strings that
            // follow.
            stream.WriteByte((byte) textEncoding);

            // Language is written as ASCII bytes with no padding or cutting, so it gives three
            // bytes only when it is three characters long.
            if (string.IsNullOrEmpty(Language)) Language = "ENG";

            var langBytes = Encoding.ASCII.GetBytes(Language);
            stream.Write(langBytes, 0, langBytes.Length);

            // Only the description carries a terminator; the content runs to the end of the frame.
            Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, textEncoding);
            Id3V2Helpers.WriteEncodedString(stream, Content, textEncoding);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            var description = Description;
            if (string.IsNullOrEmpty(description)) description = "-";

            // One encoding byte plus three language bytes, matching what SaveToStream writes
            // before the strings.
            frameSize = 4;

            if (modes.SaveInUnicode)
                frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(description, true) +
                             ImTagHelpers.GetLengthOfUnicodeBOMString(Content, false);
            else
            {
                frameSize += ImTagHelpers.GetZeroStringLength(description) + Id3V2Helpers.LengthOfASCIIString(Content);
            }
        }

        protected override void Clear()
        {
            textEncoding = Id3V2TextEncoding.Undefined;
            Language = string.Empty;
            Content = string.Empty;
            Description = string.Empty;
        }

        protected override bool getExists()
        {
            // An empty comment counts as absent, however much description or language the frame
            // has.
            return !string.IsNullOrEmpty(Content);
        }
    }
}
