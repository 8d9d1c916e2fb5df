/*
 * Reads and writes an ID3v2 attached-picture frame laid out as a text-encoding byte, a
 * null-terminated MIME type, a picture-type byte, a description and the image bytes.
 * LoadFromStream lets the base class read first. When unsynchronisation is on, it decodes the
 * frame body into a memory stream and parses that instead. It repairs misplaced MIME and
 * description fields by checking the leading bytes for image signatures, and it works out the
 * image length by subtracting the text fields from frameSize. The image bytes are then kept in
 * _data or written to a temp file, and any exception only sets HasErrors. updateTagSize counts the
 * same fields, in the same order, that SaveToStream writes.
 */
using System.Text;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

public class Id3V2APICFrame : Id3V2BaseTagFrame
{
    /// <summary>
    /// Set from the first body byte on load; SaveToStream recomputes it before writing, so the
    /// loaded value does not carry over into output.
    /// </summary>
    private Id3V2TextEncoding _textEncoding;
    private string? _mimeType;
    /// <summary>
    /// Raw image bytes; null before loading, after Clear or ClearData, and after the bytes have
    /// been moved to a temp file.
    /// </summary>
    private byte[]? _data;
    public bool PartiallyLoaded = false;

    /// <summary>
    /// Read with a null-forgiving operator once more than 2 image bytes are found; if it is unset,
    /// the resulting exception is caught and only HasErrors is set.
    /// </summary>
    public IIMTagSettings? Session { get; set; }

    public string? Description { get; private set; }

    public ImPictureTypes PictureType { get; private set; }

    /// <summary>
    /// True after a load in which the declared MIME type disagreed with the type detected from the
    /// image bytes and was replaced by it.
    /// </summary>
    public bool IncorrectMime { get; set; }

    /// <summary>
    /// This property is usually empty except if the option AvoidLoadingPictureData
    /// is true
    /// This will then be used as "data" as string, pointing to an filename
    /// In all other cases "data" is a byte-Array, here, we will not support anything else
    /// </summary>
    public string? LocalFilename { get; set; }

    public Id3V2APICFrame(string key) : base(key)
    {
    }

    /// <summary>
    /// Unlike Clear, this leaves the text encoding and picture type as they were and also drops
    /// LocalFilename.
    /// </summary>
    public void ClearData()
    {
        _mimeType = null;
        _data = null;
        Description = null;
        LocalFilename = null;
    }

    /// <summary>
    /// Reset at the start of every load and set by any exception thrown inside LoadFromStream.
    /// </summary>
    public bool HasErrors { get; set; }

    public Id3V2APICFrame(Id3V2FrameHeader header, string key = "") : base(header, key)
    {
        _data = null;
    }

    public override void LoadFromStream(Stream? stream, bool unsynchroization = false)
    {
        try
        {
            HasErrors = false;
            
            base.LoadFromStream(stream, unsynchroization);
              
            MemoryStream? unsynchronizedData = null;
            // Reads the frame body (4 bytes shorter when DataLengthIndicator is set) and removes
            // each 0x00 that follows 0xFF. The decoded bytes then replace both the stream and
            // frameSize, so all later length math works on decoded bytes; for example, a 10-byte
            // body holding one FF 00 pair becomes 9 bytes.
            if (unsynchroization)
            {
                int cutfromend = DataLengthIndicator ? 4 : 0;

                var frameData = new byte[frameSize - cutfromend];

                // Kopiere die relevanten Daten in den Puffer
                stream.ReadExactly(frameData, 0, frameData.Length);

                //WARNING TO DEVELOPER-DO NOT DISPOSE THIS useFulPart!
                var unsynchronizedDataTmp = Id3V2Helpers.UnsynchronizeData(frameData, out var u);
                unsynchronizedData = new MemoryStream();
                unsynchronizedData.Write(unsynchronizedDataTmp, 0, (int)u);
                stream = unsynchronizedData;
                stream.Position = 0;
                frameSize = u;
            }
            
            // Kept so the "-->" case can jump to the end of this frame.
            var beginPos = stream.Position;
            var descInUnicode = false;
            var critical = false;
            var dataBegin = 0;
            var offSetMime = 0; 
            // ReadByte returns -1 at end of stream, which the byte cast turns into 255;
            // GetTextEncoding maps that to Undefined, so no switch case below runs and no image
            // bytes are read.
            var encoding = stream.ReadByte();
            _textEncoding = Id3V2Helpers.GetTextEncoding((byte)encoding);

            var currentPos = stream.Position;

            _mimeType = ImTagHelpers.GetNullTerminatedString(stream);

            var incorrectEmbedded = false;

            // A MIME string without "image" (other than "-->") is read again 4 bytes after the
            // encoding byte; critical and offSetMime make the later data length 4 bytes shorter to
            // match.
            if (!_mimeType.Contains("image"))
            {
              
                if (_mimeType == "-->")
                {
                    incorrectEmbedded = true;
                }
                else
                {
                    stream.Position = currentPos + 4;

                    _mimeType = ImTagHelpers.GetNullTerminatedString(stream);
                    critical = true;
                    offSetMime = 4;
                }
            }

            // With ASCII and an empty MIME, the next string is skipped and the one after it
            // becomes the MIME. For a skipped string "abc", offSetMime becomes 1 + 4 = 5.
            if (_textEncoding == Id3V2TextEncoding.ASCII && _mimeType == string.Empty)
            {
                _mimeType = ImTagHelpers.GetNullTerminatedString(stream);

                offSetMime = 1;

                offSetMime += _mimeType.Length + 1;

                _mimeType = ImTagHelpers.GetNullTerminatedString(stream);
                critical = true;
            }

            // A MIME type of "-->" marks an unreadable embedding: the stream is moved to the frame
            // end, all fields are reset and parsing of this frame stops.
            if (incorrectEmbedded)
            {
                stream.Position = beginPos + frameSize;
                Clear();
                return;
            }

            // The encoding variable is reused here to hold the picture-type byte.
            encoding = stream.ReadByte();

            PictureType = (ImPictureTypes)(byte)encoding;

            // Type bytes above PublisherStudioLogotype are folded into Other, so a stored value never
            // lies outside the known picture types.
            if (PictureType > ImPictureTypes.PublisherStudioLogotype)
            {
                PictureType = ImPictureTypes.Other;
            }

            IncorrectMime = false;

            // ASCII and UTF-8 share one path; Unicode reads a UTF-16 description; Undefined
            // matches no case, so dataBegin stays 0 and no image is read.
            switch (_textEncoding)
            {
                case Id3V2TextEncoding.ASCII:
                case Id3V2TextEncoding.UTF8:

                    var desc = ImTagHelpers.GetNullTerminatedString(stream);

                    // A description starting with character 0xFF is read again from one byte back
                    // and flagged, so the length math below counts it as a 2-byte BOM, 2 bytes per
                    // character and a 2-byte terminator.
                    if (desc != string.Empty && desc[0] == 0xFF)
                    {
                        stream.Position -= 1;
                        desc = ImTagHelpers.GetNullTerminatedString(stream);
                        Description = desc;
                        descInUnicode = true;
                    }
                    else Description = desc;

                    // Looks ahead at 8 bytes without consuming them; fn is the MIME type implied
                    // by those bytes and is used further down to replace a wrong declared MIME.
                    var mimebuffer = new byte[8];
                    stream.ReadExactly(mimebuffer, 0, mimebuffer.Length);

                    stream.Position -= mimebuffer.Length;

                    var fn = ImageFormatHelpers.GetMimeFromFormat(ImageFormatHelpers.GetImageFormat(mimebuffer));

                    // If the next 4 bytes start a JPEG, GIF, BMP or PNG signature, the image
                    // begins here and the stream is rewound to it; otherwise those bytes are more
                    // description text, so another string is read and appended.
                    var fixedSizeString = ImTagHelpers.GetFixedSizeString(stream, 4);

                    if (fixedSizeString[0] == 0xFF && fixedSizeString[1] == 0xD8 && fixedSizeString[2] == 0xFF)
                    {
                        stream.Position -= 4;
                    }
                    else if (fixedSizeString[0] == 'G' && fixedSizeString[1] == 'I' && fixedSizeString[2] == 'F' &&
                             fixedSizeString[3] == '8')
                    {
                        stream.Position -= 4;
                    }
                    else if (fixedSizeString[0] == 'B' && fixedSizeString[1] == 'M')
                    {
                        stream.Position -= 4;
                    }
                    else if (fixedSizeString[1] == 'P' && fixedSizeString[2] == 'N' && fixedSizeString[3] == 'G')
                    {
                        stream.Position -= 4;
                    }
                    else
                    {
                        stream.Position -= 4;
                        desc = ImTagHelpers.GetNullTerminatedString(stream);
                        Description += desc;
                    }

                    // A description that begins with JPEG start bytes means image data was read as
                    // text, so the description is emptied and the stream is moved back 5 bytes.
                    if (Description != null && Description != string.Empty && Description.Length >= 4)
                    {
                        if (Description[0] == 0xFF && Description[1] == 0xD8 && Description[2] == 0xFF &&
                            Description[3] == 0xE0)
                        {
                            Description = string.Empty;
                            stream.Position -= 5;
                        }
                    }

                    if (HasErrors)
                    {
                        return;
                    }

                    // dataBegin holds the image length: frameSize minus the encoding byte, the
                    // MIME with its terminator, the picture-type byte and the description. For a
                    // Unicode description "ab", the last part is 2 + 4 + 2 = 8 bytes.
                    dataBegin = (int)frameSize - 1;

                    dataBegin -= ImTagHelpers.GetZeroStringLength(_mimeType);

                    //we removed already the string so we now get the picture binary data
                    if (descInUnicode)
                    {
                        dataBegin -= 1;
                        dataBegin -= 2 + (Description.Length * 2) + 2;
                    }
                    else if (dataBegin > ImTagHelpers.GetZeroStringLength(Description))
                    {
                        dataBegin -= 1;
                        dataBegin -= ImTagHelpers.GetZeroStringLength(Description);
                    }
                    else
                    {
                        dataBegin = 0;
                    }


                    // A declared jpg or jpeg MIME is never replaced. Any other MIME that differs
                    // from the detected one is overwritten, except when the declared MIME says
                    // "/jpg" and the detected one says "/jpeg".
                    if (!_mimeType.Equals("image/jpg", StringComparison.CurrentCultureIgnoreCase) &&
                        !_mimeType.Equals("image/jpeg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!_mimeType.Equals(fn, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!(fn.Contains("/jpeg", StringComparison.InvariantCultureIgnoreCase) &&
                                  _mimeType.Contains("/jpg", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                _mimeType = fn;
                                IncorrectMime = true;
                            }
                        }
                    }

                    break;
                case Id3V2TextEncoding.Unicode:

                    Description = ImTagHelpers.GetNullTerminatedStringUnicode(stream);

                    dataBegin = (int)frameSize - 1;
                    dataBegin -= ImTagHelpers.GetZeroStringLength(_mimeType);

                    //we removed already the string so we now get the picture binary data!
                    dataBegin -= 1;
                    dataBegin -= 2 + (Description.Length * 2) + 2;
            

                    // Unicode frames with an empty MIME fall back to "image/jpg".
                    if (_mimeType == string.Empty)
                    {
                        _mimeType = "image/jpg";
                    }

                    break;
            }

            // The MIME offset is removed only from a positive length, so a frame without an image
            // stays at 0.
            if (critical && dataBegin > 0)
            {
                dataBegin -= offSetMime;
            }

            // Images of 2 bytes or fewer are ignored. Larger lengths are clamped to what the
            // stream still holds; for example, 500 requested with 480 left reads 480.
            if (dataBegin > 2)
            {
                PartiallyLoaded = false;

                var i = (int)(stream.Length - stream.Position);

                if (dataBegin > i)
                {
                    dataBegin = i;
                }

                _data = new byte[dataBegin];

                stream.ReadExactly(_data, 0, _data.Length);

                var extensionOfPicture = TagHelpers.GetFileExtensionForPicture(_mimeType);

                // A declared jpg whose bytes start with "BMP" or "GIF" is relabelled to that type,
                // and a declared bmp with "JFIF" at bytes 6–9 becomes jpg.
                if (extensionOfPicture == "jpg")
                {
                    if (_data[0] == 'B' && _data[1] == 'M' && _data[2] == 'P')
                    {
                        _mimeType = ImTagHelpers.GetMimeTypeFromExtension("bmp");
                    }
                    else if (_data[0] == 'G' && _data[1] == 'I' && _data[2] == 'F')
                    {
                        _mimeType = ImTagHelpers.GetMimeTypeFromExtension("gif");
                    }
                }
                else if (extensionOfPicture == "bmp")
                {
                    if (_data[6] == 'J' && _data[7] == 'F' && _data[8] == 'I' && _data[9] == 'F')
                    {
                        _mimeType = ImTagHelpers.GetMimeTypeFromExtension("jpg");
                    }
                }

                // The file path is TempPath followed directly by "apic_<guid>.<ext>", so TempPath
                // must end with a directory separator. CreateNew throws if the file already
                // exists, which ends up in HasErrors.
                if (Session!.AvoidLoadingPictureData)
                {
                    var guid = Guid.NewGuid();
                    var tempFileName = $"{Session.TempPath}apic_{guid}.{extensionOfPicture}";

                    using var fs = new FileStream(tempFileName, FileMode.CreateNew);
                    fs.Write(_data, 0, _data.Length);

                    LocalFilename = tempFileName;
                    _data = null;
                }
            }

            // Strips null characters and spaces left on either end by the repairs above.
            if (!string.IsNullOrEmpty(Description))
            {
                Description = Description.Trim('\0', ' ');
            }
        }
        catch (Exception)
        {
            // The stream position is left wherever the failing read stopped, and fields set before
            // the failure keep their values.
            HasErrors = true;
        }
    }

    /// <summary>
    /// The description is written as Unicode only when modes ask for Unicode and the passed
    /// settings enable SaveAPICDescInUnicode, or whenever the description contains characters that
    /// need Unicode; otherwise it is written as ASCII. _data must be non-null because it is written
    /// directly.
    /// </summary>
    public override void SaveToStream(Stream? stream, Id3V2TagModes modes, IIMTagSettings? iimTagSettings)
    {
        base.SaveToStream(stream, modes, iimTagSettings);

        
        
        if (modes.SaveInUnicode)
        {
            if (iimTagSettings != null && iimTagSettings.SaveAPICDescInUnicode)
            {
                _textEncoding = Id3V2TextEncoding.Unicode;
            }
            else
            {
                _textEncoding = Id3V2TextEncoding.ASCII;
            }
        }
        else
        {
            _textEncoding = Id3V2TextEncoding.ASCII;
        }

        if (ImTagHelpers.ContainsUnicodeCharacter(Description!))
        {
            _textEncoding = Id3V2TextEncoding.Unicode;
        }


        stream.WriteByte((byte)_textEncoding);

        // The MIME type is always written as ASCII with a single zero terminator, whatever
        // encoding the description uses.
        var mimeTypeBytes = Encoding.ASCII.GetBytes(_mimeType!);

        stream.Write(mimeTypeBytes, 0, mimeTypeBytes.Length);

        ImTagHelpers.WriteNullTermination(stream);

        stream.WriteByte((byte)PictureType);

        stream.WriteEncodedStringNullTerminated(Description, _textEncoding);



        stream.Write(_data, 0, _data.Length);
    }

    /// <summary>
    /// frameSize = 1 encoding byte + MIME with terminator + 1 picture-type byte + description +
    /// image length. A null Description becomes empty here, and _data must be set because its
    /// length is read.
    /// </summary>
    protected override void updateTagSize(Id3V2TagModes modes)
    {
        if (string.IsNullOrEmpty(_mimeType))
        {
            _mimeType = ImTagHelpers.GetMimeTypeFromExtension(".jpg");
        }

        Description ??= string.Empty;
        
        frameSize = 1 + ImTagHelpers.GetZeroStringLength(_mimeType) + 1;

        if (modes.SaveInUnicode)
        {
            if ((Session is { SaveAPICDescInUnicode: true }) || ImTagHelpers.ContainsUnicodeCharacter(Description))
            {
                frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(Description, true);
            }
            else
            {
                frameSize += ImTagHelpers.GetZeroStringLength(Description);
            }
        }
        else if (ImTagHelpers.ContainsUnicodeCharacter(Description))
        {
            frameSize += ImTagHelpers.GetLengthOfUnicodeBOMString(Description, true);
        }
        else
        {
            frameSize += ImTagHelpers.GetZeroStringLength(Description);
        }

        frameSize += _data.Length;
    }


    /// <summary>
    /// A full reset that also clears the text encoding and picture type; LocalFilename is kept.
    /// </summary>
    protected override void Clear()
    {
        _textEncoding = Id3V2TextEncoding.Undefined;
        _mimeType = string.Empty;
        PictureType = ImPictureTypes.Undefined;
        Description = string.Empty;
        _data = null;
    }


    /// <summary>
    /// When the image was moved to a temp file, Data is null and LocalFile carries the path
    /// instead.
    /// </summary>
    public ImPictureFrame MapToImPictureFrame()
    {
        return new ImPictureFrame
        {
            Data = _data,
            Description = Description,
            MIMEType = _mimeType,
            PictureType = PictureType,
            LocalFile = LocalFilename
        };
    }

    /// <summary>
    /// With no Data and a LocalFile path, the file is read into _data; if that file does not exist,
    /// _data keeps its previous value. A null description or MIME is stored as an empty string.
    /// </summary>
    public void MapFromImPicture(ImPictureFrame pic)
    {
        if (pic.Data == null && !string.IsNullOrEmpty(pic.LocalFile))
        {
            if (File.Exists(pic.LocalFile))
            {
                using var fs = new FileStream(pic.LocalFile, FileMode.Open, FileAccess.Read);
                _data = new byte[fs.Length];
            
                fs.ReadExactly(_data, 0, (int)fs.Length);
                fs.Close();
            }
        }
        else
        {
            _data = pic.Data;
        }

        Description = pic.Description ?? "";
        _mimeType = pic.MIMEType ?? "";
        PictureType = pic.PictureType;
    }
    
    /// <summary>
    /// An image counts as valid only above 64 bytes and with a non-empty MIME type.
    /// </summary>
    private bool FrameIsValid => _mimeType != string.Empty && (_data.Length > 64);

    /// <summary>
    /// A picture held only as a temp file (_data null) reports as not existing.
    /// </summary>
    protected override bool getExists()
    {
        if (_data == null) return false;
        return FrameIsValid;
    }
}
