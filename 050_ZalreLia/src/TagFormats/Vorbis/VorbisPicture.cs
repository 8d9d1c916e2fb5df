/*
 * Holds one embedded picture block and moves it between a stream, an image file and
 * ImPictureFrame. LoadFromStream parses type, MIME, description, width, height, colour depth,
 * colours used, data length and data in that order. SaveToStream writes them back in the same
 * order, optionally behind a 4-byte block header. FrameSize counts the bytes after that header, so
 * it has to track every field SaveToStream writes. Width, height, colour depth and colours used
 * are set only by LoadFromStream; the other loaders keep their current values, 0 on a new
 * instance.
 */
using System.Text;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;
namespace ZalreLia.TagFormats.Vorbis;

public class VorbisPicture
{
    private string _mime;
    private int _mimeSize;
    private int _descriptionSize;
    private int _width = 0;
    private int _height = 0;
    private int _colorDepth = 0;
    private int _colorsUsed = 0;
    private int _pictureSize = 0;
    private byte[] _pictureData = null;

    public string Description { get; private set; }

    public ImPictureTypes PictureType { get; private set; }

    /// <summary>
    /// Block size including the 4-byte header that SaveToStream writes when writeMarker is true.
    /// </summary>
    public int TotalFrameSize => FrameSize + 4;

    public int PictureDataSize => _pictureSize;

    /// <summary>
    /// Resets only MIME, data and description; sizes, dimensions and PictureType keep their values.
    /// </summary>
    public void Clear()
    {
        _mime = null;
        _pictureData = null;
        Description = null;
    }

    /// <summary>
    /// Seeks to an absolute offset, so the stream must be seekable; every integer field is read
    /// with Id3V2Helpers.GetId3V2SizeFromStream.
    /// </summary>
    public void LoadFromStream(Stream stream, long offset)
    {
        // Seek to start
        stream.Position = offset;

        // Get the type
        PictureType = (ImPictureTypes)(byte)Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // Get MIME type
        _mimeSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);
        // Each length is checked against the remaining bytes before reading, so a size past the
        // end throws EndOfStreamException rather than giving a short read.
        EnsureAvailable(stream, _mimeSize);
        _mime = ImTagHelpers.GetFixedSizeString(stream, _mimeSize);

        // Get Description
        _descriptionSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);
        EnsureAvailable(stream, _descriptionSize);
        // MIME is read with GetFixedSizeString but the description as UTF-8; a zero-length
        // description becomes an empty string.
        Description = _descriptionSize > 0
            ? ImTagHelpers.GetFixedSizeStringUtf8(stream, _descriptionSize)
            : string.Empty;

        // Get pic. width
        _width = Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // Get pic. height
        _height = Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // Get pic color depth
        _colorDepth = Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // Get num of colors used
        _colorsUsed = Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // Get the size of the data block
        _pictureSize = Id3V2Helpers.GetId3V2SizeFromStream(stream);

        // A negative data length stops loading with _pictureData unchanged, so it can remain null.
        if (_pictureSize < 0)
        {
            return;
        }

        EnsureAvailable(stream, _pictureSize);

        // Get the data block (binary)
        _pictureData = new byte[_pictureSize];
        stream.ReadExactly(_pictureData, 0, _pictureSize);
    }

    private static void EnsureAvailable(Stream stream, int size)
    {
        // A negative size never exceeds the remaining length, so it passes this check.
        if (size > stream.Length - stream.Position)
        {
            throw new EndOfStreamException();
        }
    }

    /// <summary>
    /// Reads the whole file as picture data and takes description, MIME and type from source,
    /// turning null strings into empty ones.
    /// </summary>
    public void LoadPictureFromFile(string filename, ImPictureFrame source)
    {
        using var fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

        // Init block
        _pictureSize = (int)fs.Length;
        _pictureData = new byte[_pictureSize];
        fs.ReadExactly(_pictureData, 0, _pictureSize);
        Description = source.Description ?? "";
        _mime = source.MIMEType ?? "";
        PictureType = source.PictureType;
    }

    /// <summary>
    /// _mime and Description must be non-null and picture data set, as after LoadFromStream,
    /// LoadPictureFromFile or MapFromImPictureFrame; _pictureSize is written as the length while
    /// _pictureData.Length bytes follow, so the two must agree.
    /// </summary>
    public void SaveToStream(Stream stream, bool writeMarker = true)
    {
        var size = FrameSize;
        // The header is the byte 0x06 followed by FrameSize as a 24-bit big-endian number, and
        // sizes of 16 MiB or more wrap. Example: 70000 = 0x011170 gives high 1, low16 4464, middle
        // 17, low 112, so the header is 06 01 11 70.
        var size24 = size % 0x1000000;
        var highByte = size24 / 0x10000;
        var low16 = size24 % 0x10000;
        var middleByte = low16 / 0x100;
        var lowByte = (byte)(low16 % 0x100);
        var header = new byte[] { 0x06, (byte)highByte, (byte)middleByte, lowByte };

        // With writeMarker false the output starts at the type field and is exactly FrameSize
        // bytes long.
        if (writeMarker)
        {
            stream.Write(header, 0, header.Length);
        }

        // Write type
        ImTagHelpers.WriteSize(stream, (int)PictureType);

        // Write MIME
        ImTagHelpers.WriteSize(stream, _mime.Length);
        // MIME is written as ASCII, one byte per character, which is why FrameSize can use
        // _mime.Length.
        var b = Encoding.ASCII.GetBytes(_mime);
        stream.Write(b, 0, b.Length);

        // Write Description
        b = Encoding.UTF8.GetBytes(Description);
        ImTagHelpers.WriteSize(stream, b.Length);
        stream.Write(b, 0, b.Length);

        // Write width
        ImTagHelpers.WriteSize(stream, _width);

        // Write height
        ImTagHelpers.WriteSize(stream, _height);

        // Write color depth
        ImTagHelpers.WriteSize(stream, _colorDepth);

        // Write color used
        ImTagHelpers.WriteSize(stream, _colorsUsed);

        // Write picture size
        ImTagHelpers.WriteSize(stream, _pictureSize);

        // Write picture data
        stream.Write(_pictureData, 0, _pictureData.Length);
    }

    private int FrameSize
    {
        get
        {
            var d = Encoding.UTF8.GetBytes(Description);
            // 8 covers the type and MIME-length fields; the description length, the four image
            // fields and the data length take 4 each. Example: "image/png", "Cover" and 1000 data
            // bytes give 8+9+4+5+16+4+1000 = 1046.
            return 8
                   + _mime.Length
                   + 4
                   + d.Length
                   + 4
                   + 4
                   + 4
                   + 4
                   + 4
                   + _pictureSize;
        }
    }

    public ImPictureFrame MapToImPictureFrame()
    {
        return new ImPictureFrame { Data = _pictureData, Description = Description, MIMEType = _mime, PictureType = PictureType };
    }

    public void MapFromImPictureFrame(ImPictureFrame pic)
    {
        _pictureData = pic.Data;
        Description = pic.Description ?? "";
        _mime = pic.MIMEType ?? "";
        PictureType = pic.PictureType;
        // _pictureSize is taken from the data array, so FrameSize and the written length field
        // match the bytes written.
        _pictureSize = pic.Data.Length;
    }
}
