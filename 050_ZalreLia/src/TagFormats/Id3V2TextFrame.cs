using ZalreLia.Abstractions.Interfaces;
using System;
using System.IO;
using System.Linq;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// id3v2.3 text frame implementation
    /// </summary>
    public class Id3V2TextFrame : Id3V2BaseTagFrame
    {
        /// <summary>
        /// Holds the encoding byte read from the frame; SaveToStream overwrites it, so a frame read
        /// as UTF8 is written back as Unicode or ASCII.
        /// </summary>
        private Id3V2TextEncoding textEncoding;

        public string Content { get; set; }

        public Id3V2TextFrame()
            : base()
        { }

        public Id3V2TextFrame(string key)
            : base(key)
        { }


        public Id3V2TextFrame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
            this.Content = string.Empty;
        }

        /// <summary>
        /// Reads one text frame body. The base call only records the start offset, so frameSize
        /// must already hold the header size. Afterwards Content is trimmed; TBPM values are also
        /// normalised.
        /// </summary>
        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream);

            //A frame can never be larger than what is left of the stream
            long remainingBytes = stream.Length - stream.Position;
            // Clamps a declared size that runs past the end of the stream, so a truncated file
            // gives a short frame instead of an over-read.
            if (this.frameSize > remainingBytes)
                this.frameSize = Math.Max(0L, remainingBytes);

            //assert that we actually have something to load here
            if (this.frameSize <= 0)
                return;

            // Receives the byte count produced by unsynchronisation. It is reused below for the
            // mis-marked UTF-16 case.
            long unsynchroSize = 0L;

            //Check for unsynch
            MemoryStream unsynchedStreamMemory = new MemoryStream();  //This needs to be in scope until after we read the bytes since it seems we just return it, must be a side effect of the methods called
            // When unsynchronised, the body is copied into memory and the rest of the method reads
            // from that copy. frameSize then becomes the decoded length, so later "frameSize - 1"
            // counts refer to the copy.
            if (unsynchroization)
            {
                int readSize = 0;
                // With a data length indicator, four bytes are left out of the body length.
                if (this.DataLengthIndicator)
                    readSize = 4;
                else
                {

                    readSize = 0;
                }

                byte[] mainBody = new byte[Math.Max(0L, this.frameSize - readSize)];

                stream.Read(mainBody, 0, mainBody.Length);

                byte[] unsynchedBody = Id3V2Helpers.UnsynchronizeData(mainBody, out unsynchroSize);
                unsynchedStreamMemory.Write(unsynchedBody, 0, (int)unsynchroSize);
                stream = (Stream)unsynchedStreamMemory;
                stream.Position = 0;
                this.frameSize = unsynchroSize;
                
            }

            int iTextEncoding = stream.ReadByte();
            this.textEncoding = Id3V2Helpers.GetTextEncoding((byte)iTextEncoding);
            //Record the current position if the stream which is after reading the text encoding value
            long streamPosition = stream.Position;

            // Only Undefined, ASCII, UTF8 and Unicode are handled. Any other value falls through
            // with Content unread; it is the empty string only if the header constructor ran.
            switch (this.textEncoding)
            {
                case Id3V2TextEncoding.Undefined:
                    //Most id3v2 text frames are text.
                    //Since we dont know they encoding and dont seem to find it,
                    //just ignore the content rather than corrupting the frame
                    //or the tag contents.
                    //Remember the stream.read(..) has already moved the stream pointer, account for that
                    stream.Seek(this.frameSize - 1, SeekOrigin.Current);
                    break;
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:
                    //Same as reading from a byte
                    if (this.textEncoding == Id3V2TextEncoding.UTF8)
                        this.Content = ImTagHelpers.GetFixedSizeStringUtf8(stream, (int)this.frameSize - 1);
                    else
                        this.Content = ImTagHelpers.GetFixedSizeString(stream, (int)this.frameSize - 1);
                    this.Content = this.Content.Trim('\0', ' ');

                    //Speed ODJ writes the frame as UTF 8/Unicode yet marks it as ASCII, so
                    //reading the data as ASCII causes the data to get corrupted with unicode BOM characters. 

                    if (!string.IsNullOrEmpty(this.Content))
                    {
                        
                        // Checks for a leading zero-padded UTF-16 byte order mark that was read as
                        // single-byte text. If found, it re-reads from four bytes after the
                        // encoding byte and decodes the rest as Unicode.
                        if (this.Content != "\0")
                        {
                            //Skip past the BOM
                            //Detect the '// , FF, FE - See here https://stackoverflow.com/a/8123870/186524
                            if (this.Content.Length >= 7 && this.Content[0] == 0x0 && this.Content[1] == 0x0 && this.Content[3] == 1 && this.Content[4] == 255 && this.Content[5] == 0 && this.Content[6] == 254)
                            {
                                //Move the stream past the text encoding, Skip the BOM of 4
                                stream.Position = streamPosition + 4;
                                byte[] headerData = new byte[this.frameSize - 1];
                                stream.Read(headerData, 0, (int)this.frameSize - 1 - 4);
                                byte[] unsynchedBody = Id3V2Helpers.UnsynchronizeData(headerData, out unsynchroSize);
                                MemoryStream memoryStreamII = new MemoryStream();
                                memoryStreamII.Write(unsynchedBody, 0, (int)unsynchroSize);
                                memoryStreamII.Position = 0;
                                this.Content = ImTagHelpers.GetFixedSizeStringUnicode(memoryStreamII, (int)unsynchroSize);

                            }

                        }

                    }

                    //These cause problems because the custom comment writing, we had them as separate frames,
                    //simplify by combining back to single frame
                    if ((this.Key != "TMCL") && (this.Key != "IPLS") && (this.Key != "TPE1"))
                    {
                        if (this.Content.IndexOf('\0') > -1)
                            this.Content = this.Content.Replace("\0", "");
                    }
                    break;
                case Id3V2TextEncoding.Unicode:
                    //We need to distinguish between UTF16 and UTF16BE, this should
                    //be done by the presence of the UTF16 BOM, however, seems some older
                    //taggers just write it in LE.
                    iTextEncoding = stream.ReadByte();
                    // Peeks one byte to look for an 0xFF byte order mark, then rewinds so the
                    // string reader still sees it.
                    stream.Position -= 1;
                    // A size of 1 means only the encoding byte was present.
                    if (this.frameSize == 1)
                        this.Content = string.Empty;
                    else
                    {
                        if (iTextEncoding == 0xff)
                        {
                            //Yep, this is UTF16
                            this.Content = ImTagHelpers.GetFixedSizeStringUnicode(stream, (int)this.frameSize - 1);
                        }
                        else
                        {
                            this.Content = ImTagHelpers.GetFixedSizeString(stream, (int)this.frameSize - 1);
                            //Now we have seen instances of tags that have been retagged with mp3tag that use UTF16
                            //(UCS-2 much like ogg vorbis). This is a nightmare as it fools the tagger so it appears them
                            //parse the string wrongly. Example value 74-0-0-101-0-0-115 (t.e.s). If we encounter this then handle the unicode extended
                            //replacements
                            this.Content = ImTagHelpers.ExtendedNullReplace(this.Content);
                        }
                    }
                    this.Content = this.Content.Trim('\0', ' ');
                    break;
            }

            //Leading zeros feels ugly but it appears to be standard for a bpm text frame
            ///http://forum.hydrogenaudio.org/lofiversion/index.php?t29069.html
            this.Content = this.Content.Replace("\uFEFF", "");
            
            // For a TBPM without a decimal point, a value that is not an integer becomes "000". An
            // integer longer than three characters is cut to its first three, e.g. "13600" becomes
            // "136".
            if ((this.Key == "TBPM") && (this.Content.IndexOf('.') == -1))
            {
                //Min bpm in ITunes is 40.
                //Id3v2 single value BPM field (needs to be a 3 digit field I believe based on ID3v2 documentation ,rather than 10% greater than max)
                int bpm;
                if (int.TryParse(this.Content, out bpm))
                {
                    if (this.Content.Trim().Length > 3)
                    {
                        //Probably is 136.00
                        //Don't blank it out so user can have the chance to repair it
                        this.Content = this.Content.Substring(0, 3);
                    }
                }
                else
                {
                    this.Content = "000";
                }
            }

            //HACK. Speed DJ simplistic implementation, ignores decimal points and then adds extras zeros even
            //though id3v2.3 field probably shouldnt be more than 3 digits. This code works fro Just Dance Granny
            //(131.00),Billy Jean (127.00), Wasteland (149.49) and Above The Paradise (168.24) and Beat it 151.00 at the moment.
            //http://forum.hydrogenaudio.org/lofiversion/index.php?t29069.html
            if (this.Key == "TBPM")
            {
                // Drops one trailing zero from large values ending in 0, e.g. "1310" becomes
                // "131". Anything below 700 is left unchanged.
                if ((this.Content.Length >= 3) && (this.Content.EndsWith("0")))
                {
                    int iBpm;
                    if (int.TryParse(this.Content, out iBpm))
                    {
                        if (iBpm >= 700)
                            this.Content = this.Content.Substring(0, this.Content.Length - 1);
                    }
                }
            }

            //Never allow more than 3 digits before
            //a decimal place, strip it out and just keep
            //bpm
            if (this.Key == "TBPM")
            {
                // Keeps only the integer part when it is positive: "149.49" becomes "149", while
                // "0.5" stays as it is.
                int decimalIndex = this.Content.IndexOf('.');
                if (decimalIndex != -1)
                {
                    string leftOfDecimal = this.Content.Substring(0, decimalIndex);
                    int iLeftOfDecimal;
                    if (int.TryParse(leftOfDecimal, out iLeftOfDecimal))
                    {
                        if (iLeftOfDecimal > 0)
                            this.Content = leftOfDecimal;
                    }
                }


            }

            this.Content = this.Content.Trim();

        }

        /// <summary>
        /// Order matters: the key is renamed and Content is changed before the base writes the
        /// header, because the header size is taken from the updated Content.
        /// </summary>
        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings session)
        {
            string storeKey = string.Empty;
            //We need to save as TYER not TDRC to support ID3v2.3
            if ((this.Key == "TDRC") && (!modes.SaveId3V24))
            {
                storeKey = this.Key;
                this.Key = "TYER";
            }

            //Save it as IPLS not TIPL to support ID3v2.3
            else if ((this.Key == "TIPL") && (!modes.SaveId3V24))
            {
                this.Key = "IPLS";
            }

            else if (this.Key == "TBPM")
            {
                // Appending "00" changes Content in memory too, so each save adds again to the
                // same value.
                if (modes.SavePCDJBPM)
                    this.SetContent(this.Content + "00");
                else
                {
                    if ((session != null) && (session.StoreITunesTags))
                        this.SetContent(this.Content + "\0");
                }
            }

            base.SaveToStream(stream, modes, session);

            // The encoding is chosen here, after the header size was computed from the same
            // SaveInUnicode mode.
            if (modes.SaveInUnicode)
            {
                this.textEncoding = Id3V2TextEncoding.Unicode;
            }
            else
            {
                this.textEncoding = Id3V2TextEncoding.ASCII;
            }

            stream.WriteByte((byte)this.textEncoding);
            Id3V2Helpers.WriteEncodedString(stream, this.Content, this.textEncoding);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            if (modes.SaveInUnicode)
                //Big or little endian? who cares its unicode ;-)
                //the extra 2 bytes is for the Byte Order Mark sequence
                //first byte is textencoding
                this.frameSize = 1 + ImTagHelpers.GetLengthOfUnicodeBOMString(this.Content, false);
            else
            {
                this.frameSize = 1 + Id3V2Helpers.LengthOfASCIIString(this.Content);
            }
        }

        public void SetContent(string data)
        {
            this.Content = data;
        }

        protected override bool getExists()
        {
            // A TBPM counts as existing only when it parses to a positive integer, so "000" or
            // text is dropped.
            if (Key == "TBPM")
            {
                if (string.IsNullOrEmpty(Content))
                    return false;

                int iBpm = -1;
                int.TryParse(Content, out iBpm);
                if (iBpm <= 0)
                    return false;

                return true;
            }


            else
                return !(string.IsNullOrEmpty(this.Content));
        }
    }

}
