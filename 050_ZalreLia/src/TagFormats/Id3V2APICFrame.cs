/*
 * Parses and writes an ID3v2 attached-picture frame, whose layout is an encoding byte, a MIME
 * string, a picture-type byte, a description and the raw image bytes. LoadFromStream runs after
 * the base class has read the header. It optionally undoes unsynchronisation, then reads the
 * fields while tolerating several malformed layouts. From frameSize it works out how many image
 * bytes remain, then keeps them in _data or spills them to a temp file. Before SaveToStream writes
 * the same fields, updateTagSize must compute a byte count that matches them. MapToImPictureFrame
 * and MapFromImPicture copy the fields to and from an IMPictureFrame.
 */
using System;
using System.IO;
using WeltaVan.Pictures;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.TagFormats
{
    public class Id3V2APICFrame : Id3V2BaseTagFrame
    {
        /// <summary>
        /// Holds the encoding byte read at load. SaveToStream recomputes it from the modes, the
        /// settings and the description before writing.
        /// </summary>
        private Id3V2TextEncoding _textEncoding;
        private string _mimeType;
        private byte[] _data;
        /// <summary>
        /// Set to false only when image bytes are actually read. Nothing in this class sets it to
        /// true.
        /// </summary>
        public bool PartiallyLoaded;

        /// <summary>
        /// Read during load for AvoidLoadingPictureData and TempPath, and during sizing for
        /// SaveAPICDescInUnicode. LoadFromStream dereferences it whenever more than two image bytes
        /// are found, so it must be set before such a load.
        /// </summary>
        public IIMTagSettings Session { get; set; }

        public string Description { get; private set; }

        public IMPictureTypes PictureType { get; private set; }

        public bool IncorrectMime { get; set; }

        /// <summary>
        /// Path of the temp file holding the image bytes when loading spilled them to disk; _data
        /// is then null.
        /// </summary>
        public string LocalFilename { get; set; }

        public Id3V2APICFrame(string key)
            : base(key)
        {
        }

        public Id3V2APICFrame(Id3V2FrameHeader header, string key = "")
            : base(header, key)
        {
            _data = null;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            base.LoadFromStream(stream, unsynchroization);
            var newSourceStream = new MemoryStream();

            if (unsynchroization)
            {
                // When a data-length indicator is present, four bytes are subtracted from
                // frameSize. The read is also capped at what is left in the stream and never goes
                // below zero.
                int subValue = DataLengthIndicator ? 4 : 0;
                var tmpLength = Math.Max(0L, Math.Min((long)frameSize - subValue, stream.Length - stream.Position));
                var tmpData = new byte[tmpLength];
                stream.Read(tmpData, 0, tmpData.Length);
                long tmpFrameSize;
                var outdata = Id3V2Helpers.UnsynchronizeData(tmpData, out tmpFrameSize);
                newSourceStream.Write(outdata, 0, (int)tmpFrameSize);
                // From here on the decoded memory stream replaces the input, and frameSize becomes
                // the decoded length. All later offsets and the image byte count are therefore
                // measured against the decoded bytes.
                stream = newSourceStream;
                stream.Position = 0;
                frameSize = tmpFrameSize;
            }

            // Start of the payload, so the "-->" path can jump to exactly the end of the frame.
            var imagePosition = stream.Position;

            var mimeConvert = false;
            var isReverseOrder = false;
            var reverseOrderOffset = 0;
            var overflow = 0;

            // At end of stream ReadByte returns -1, which the byte cast turns into 255, and
            // GetTextEncoding maps that to Undefined.
            int data = stream.ReadByte();
            _textEncoding = Id3V2Helpers.GetTextEncoding((byte)data);
            var converntionPosition = stream.Position;
            _mimeType = stream.GetNullTerminatedString();
            var needDefaultHandling = false; // '-->' == last mimetype when not useable

            // A MIME string without "image" (other than "-->") is assumed to be preceded by four
            // stray bytes. It is re-read from four bytes after the encoding byte, and those four
            // bytes are later taken off the image byte count.
            if (!_mimeType.Contains("image"))
            {
                if (_mimeType == "-->")
                {
                    needDefaultHandling = true;
                }
                else
                {
                    stream.Position = converntionPosition + 4;
                    _mimeType = stream.GetNullTerminatedString();
                    isReverseOrder = true;
                    reverseOrderOffset = 4;
                }
            }

            // With ASCII and an empty MIME, the next string is skipped and the one after it
            // becomes the MIME. The offset is 1 plus the skipped length plus its terminator; for
            // example, a skipped "abc" gives 5.
            if (_textEncoding == Id3V2TextEncoding.ASCII && _mimeType == string.Empty)
            {
                _mimeType = stream.GetNullTerminatedString();
                reverseOrderOffset = 1;
                reverseOrderOffset += _mimeType.Length + 1;
                _mimeType = stream.GetNullTerminatedString();
                isReverseOrder = true;
            }

            // backup image position if we need defaulting...
            if (needDefaultHandling)
            {
                // The frame is emptied and parsing of it stops here, so no byte after the frame
                // end is read.
                stream.Position = imagePosition + frameSize;
                Clear();
                return;
            }

            data = stream.ReadByte();
            PictureType = (IMPictureTypes)((byte)data);

            // Picture-type bytes above 20 fall back to type 0.
            if (((int)PictureType) > 20) PictureType = 0;

            IncorrectMime = false;
            switch (_textEncoding)
            {
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:
                    // in some cases, the first parts is missing, we have direct _mimeType and than an empty FF + description..
                    var desc = stream.GetNullTerminatedString();
                    // A description whose first character is 255 makes the stream step back one
                    // byte and read again, keeping the second result. mimeConvert then switches
                    // the size arithmetic below to the two-bytes-per-character formula.
                    if (desc != string.Empty && desc[0] == 255)
                    {
                        stream.Position -= 1;
                        desc = stream.GetNullTerminatedString();
                        Description = desc;
                        mimeConvert = true;
                    }
                    else
                    {
                        Description = desc;
                    }

                    // well, it may be we find mime type here...
                    var bytes = new byte[8];
                    stream.Read(bytes, 0, bytes.Length);
                    stream.Position -= bytes.Length;

                    ImageFormatHelpers.ImageFormat format = ImageFormatHelpers.GetImageFormat(bytes);

                    var findedMime = ImageFormatHelpers.GetMIMEFromFormat(format);

                    // detect broken fd-out picture format detection...
                    var detectString = stream.GetFixedSizeString(4);

                    // If the four bytes match one of the three listed signatures, the image starts
                    // here and the stream is rewound. Otherwise everything up to the next null is
                    // treated as more description and appended.
                    if (detectString[0] == 255 && detectString[1] == 216 && detectString[2] == 255)
                    {
                        stream.Position -= 4;
                    }
                    else if (detectString[0] == 'B' && detectString[1] == 'M')
                    {
                        stream.Position -= 4;
                    }
                    else if (detectString[1] == 'P' && detectString[2] == 'N' && detectString[3] == 'G')
                    {
                        stream.Position -= 4;
                    }
                    else
                    {
                        stream.Position -= 4;
                        desc = stream.GetNullTerminatedString();
                        Description += desc;
                    }

                    if (Description != string.Empty && Description.Length >= 4)
                    {
                        // A description starting with these four values is taken to be image data.
                        // It is cleared and the stream moves back five bytes so that the image
                        // read starts earlier.
                        if (Description[0] == 255 && Description[1] == 216 && Description[2] == 255 && Description[3] == 224)
                        {
                            Description = string.Empty;
                            stream.Position -= 5;
                        }
                    }

                    // The image byte count is frameSize minus the encoding byte, the MIME with its
                    // terminator, the type byte and the description. In the mimeConvert case the
                    // description counts as a BOM, two bytes per character and a two-byte
                    // terminator; for example, "ab" costs 8 bytes.
                    overflow = (int)frameSize - 1 - _mimeType.GetZeroStringLength();
                    if (mimeConvert) overflow = overflow - 1 - (2 + Description.Length * 2 + 2);
                    else
                    {
                        // A description longer than the remaining count sets the count to 0, so no
                        // image bytes are read.
                        overflow = Description.GetZeroStringLength() > overflow ? 0 : overflow - 1 - Description.GetZeroStringLength();
                    }

                    // When the MIME derived from the image bytes differs from the stored one
                    // (ignoring case), the derived one wins and IncorrectMime is set.
                    if (!_mimeType.Equals(findedMime, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _mimeType = findedMime;
                        IncorrectMime = true;
                    }

                    break;

                case Id3V2TextEncoding.Unicode:
                    // The size arithmetic assumes a two-byte BOM, two bytes per character and a
                    // two-byte terminator. An empty MIME defaults to "image/jpg".
                    Description = stream.GetNullTerminatedStringUnicode();
                    overflow = (int)frameSize - 1 - _mimeType.GetZeroStringLength();
                    overflow = overflow - 1 - (2 + Description.Length * 2 + 2);
                    if (_mimeType == string.Empty) _mimeType = "image/jpg";
                    break;
            }

            // The reverse-order offset is subtracted only from a positive count, so a zero count
            // stays zero.
            if (isReverseOrder && overflow > 0) overflow -= reverseOrderOffset;

            var remaining = Math.Max(0L, stream.Length - stream.Position);
            // Capping at the remaining bytes keeps the read from running past the end of the
            // stream.
            if (overflow > remaining) overflow = (int)remaining;

            // With two bytes or fewer no image is read, and _data keeps whatever it held before.
            if (overflow > 2)
            {
                // allow loading data here...
                PartiallyLoaded = false;
                _data = new byte[overflow];
                stream.Read(_data, 0, _data.Length);


                // The extension is taken before the byte checks below, so a corrected MIME type
                // does not change the temp file's extension.
                var checkExtension = _mimeType.GetFileExtensionForPicture();

                if (checkExtension == "jpg")
                {
                    // A "jpg" MIME is switched to bmp or gif when the first three bytes match the
                    // listed values. A "bmp" MIME is switched to jpg when bytes 6 to 9 match.
                    if (_data[0] == 66 && _data[1] == 77 && _data[2] == 80)
                    {
                        _mimeType = IMTagHelpers.GetMIMETypeFromExtension("bmp");
                    }
                    else
                    {
                        if (_data[0] == 71 && _data[1] == 73 && _data[2] == 70)
                        {
                            _mimeType = IMTagHelpers.GetMIMETypeFromExtension("gif");
                        }
                    }
                }
                else if (checkExtension == "bmp")
                {
                    if (_data.Length > 9 && _data[6] == 74 && _data[7] == 70 && _data[8] == 73 && _data[9] == 70) _mimeType = IMTagHelpers.GetMIMETypeFromExtension("jpg");
                }

                if (Session.AvoidLoadingPictureData)
                {
                    // Each spill goes to a new GUID-named file under TempPath, and
                    // FileMode.CreateNew throws if that file exists. Setting _data to null makes
                    // getExists report false until MapFromImPicture reads the file back.
                    var p = Guid.NewGuid();
                    var location = string.Format("{0}apic_{1}.{2}", Session.TempPath, p, checkExtension);
                    using (var fs = new FileStream(location, FileMode.CreateNew))
                    {
                        fs.Write(_data, 0, _data.Length);
                    }
                    LocalFilename = location;
                    _data = null;
                }
            }

            // Strips spaces and null characters from both ends, including any left by the appended
            // description parts.
            if (!string.IsNullOrEmpty(Description)) Description = Description.Trim(new[] { ' ', '\0' });
        }

        public override void SaveToStream(Stream stream, Id3V2TagModes modes, IIMTagSettings iimTagSettings)
        {
            base.SaveToStream(stream, modes, iimTagSettings);

            // Unicode is chosen when Unicode saving is on and the settings ask for it, or whenever
            // the description has a Unicode character. Otherwise ASCII is used, and UTF-8 is never
            // written.
            if (modes.SaveInUnicode)
            {
                if (iimTagSettings != null && iimTagSettings.SaveAPICDescInUnicode) _textEncoding = Id3V2TextEncoding.Unicode;
                else
                {
                    _textEncoding = Id3V2TextEncoding.ASCII;
                }
            }
            else _textEncoding = Id3V2TextEncoding.ASCII;

            // updateTagSize makes this choice from Session rather than iimTagSettings, so the
            // declared size matches the bytes written only when both agree on
            // SaveAPICDescInUnicode.
            if (IMTagHelpers.ContainsUnicodeCharacter(Description)) _textEncoding = Id3V2TextEncoding.Unicode;


            // id3v2.4
            stream.WriteByte((byte)_textEncoding);
            // The MIME is written as ASCII with a terminator, and the description uses its
            // encoding's terminator. _data must be non-null, since its length is read directly.
            byte[] mimeBytes = System.Text.Encoding.ASCII.GetBytes(_mimeType);
            stream.Write(mimeBytes, 0, mimeBytes.Length);
            stream.WriteNullTermination();
            stream.WriteByte((byte)PictureType);

            Id3V2Helpers.WriteEncodedStringNullTerminated(stream, Description, _textEncoding);
            stream.Write(_data, 0, _data.Length);
        }

        protected override void updateTagSize(Id3V2TagModes modes)
        {
            // Defaults an empty MIME to the jpg type so that the size and the later write agree on
            // a non-empty MIME.
            if (string.IsNullOrEmpty(_mimeType)) _mimeType = ".jpg".GetMIMETypeFromExtension();
            if (string.IsNullOrEmpty(Description)) Description = string.Empty;

            // text encoding is never here...
            frameSize = 1 + _mimeType.GetZeroStringLength() + 1;

            if (modes.SaveInUnicode)
            {
                bool useDescUnic = Session != null && Session.SaveAPICDescInUnicode;
                if (IMTagHelpers.ContainsUnicodeCharacter(Description)) useDescUnic = true;
                if (useDescUnic)
                {
                    // Unicode descriptions are sized with a BOM and terminator through
                    // GetLengthOfUnicodeBOMString(true); others use the zero-terminated length.
                    frameSize += Description.GetLengthOfUnicodeBOMString(true);
                }
                else
                {
                    frameSize += Description.GetZeroStringLength();
                }
            }
            else if (IMTagHelpers.ContainsUnicodeCharacter(Description))
                frameSize += Description.GetLengthOfUnicodeBOMString(true);
            else
                frameSize += Description.GetZeroStringLength();

            // _data must be non-null here, as it is in SaveToStream.
            frameSize += _data.Length;
        }

        protected override void Clear()
        {
            // Used by the "-->" load path, which leaves the frame empty so that getExists returns
            // false.
            _textEncoding = Id3V2TextEncoding.Undefined;
            _mimeType = string.Empty;
            PictureType = IMPictureTypes.Unsupported;
            Description = string.Empty;
            _data = null;
        }

        public IMPictureFrame MapToImPictureFrame()
        {
            // Data receives the same array reference, not a copy. It is null when the bytes were
            // spilled, in which case LocalFile carries the path.
            var fr = new IMPictureFrame
                         {
                             Data = _data,
                             Description = this.Description,
                             MIMEType = this._mimeType,
                             PictureType = this.PictureType,
                             LocalFile = this.LocalFilename
                         };
            return fr;
        }

        public void MapFromImPicture(IMPictureFrame pic)
        {
            // The bytes are read from LocalFile only when Data is null. If that file does not
            // exist, _data keeps its previous value, while the description, MIME and type are
            // still copied.
            if (pic.Data == null && !string.IsNullOrEmpty(pic.LocalFile))
            {
                if (File.Exists(pic.LocalFile))
                {
                    using (FileStream f = new FileStream(pic.LocalFile, FileMode.Open, FileAccess.Read))
                    {
                        _data = new byte[f.Length];
                        f.Read(_data, 0, (int)f.Length);
                        f.Close();
                    }
                }
            }
            else
            {
                _data = pic.Data;
            }
            Description = pic.Description;
            _mimeType = pic.MIMEType;
            PictureType = pic.PictureType;
        }

        private bool FrameIsValid
        {
            // A frame is valid only with a non-empty MIME and more than 64 image bytes.
            get { return _mimeType != string.Empty && _data.Length > 64; }
        }

        protected override bool getExists()
        {
            // Checks for null first, because FrameIsValid reads _data.Length.
            return _data != null && FrameIsValid;
        }
    }
}
