/*
 * Reads, writes and classifies a single Vorbis comment field, stored as a 4-byte length followed
 * by UTF-8 "KEY=value" bytes. LoadFromStream fills Key and Content from the stream and
 * SaveToStream writes them back. getFrameSize returns the exact byte count SaveToStream produces,
 * so the two must change together. The static key sets drive the queries: getExists treats integer
 * fields holding "0" or "-1" as absent, and IsCopyNeeded flags replay-gain keys, H2_SUBTRACKS and
 * any key outside the known list. Key lookups are ordinal and case-sensitive, so they depend on
 * the upper-casing done on load.
 */
using System.Text;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.Vorbis;

public class VorbisCommentField : BaseTextFrame
{
    private readonly bool _exists;
    /// <summary>
    /// Byte length read by LoadFromStream; it is set even when the field is then skipped as
    /// overflowing, and stays 0 for fields built in code.
    /// </summary>
    private int _tagLength = 0;

    public int TagLength => _tagLength;

    /// <summary>
    /// Keys whose value is numeric; for these getExists also treats "0" and "-1" as holding no
    /// value.
    /// </summary>
    private static readonly HashSet<string> _integerFields = new(StringComparer.Ordinal)
    {
        "OBSCURE", "QUALITY", "RELEASE_TYPE", "DISCTOTAL"
    };

    /// <summary>
    /// Includes REPLAYGAIN_REFERENCE_LOUDNESS, which _knownFields does not contain.
    /// </summary>
    private static readonly HashSet<string> _replayGainFields = new(StringComparer.Ordinal)
    {
        "REPLAYGAIN_TRACK_PEAK", "REPLAYGAIN_TRACK_GAIN",
        "REPLAYGAIN_ALBUM_PEAK", "REPLAYGAIN_ALBUM_GAIN",
        "REPLAYGAIN_REFERENCE_LOUDNESS"
    };

    private bool IsIntegerField => _integerFields.Contains(Key);

    public VorbisCommentField()
    {
    }

    /// <summary>
    /// Key is stored exactly as given, without the upper-casing LoadFromStream applies, so a
    /// lower-case key here misses the ordinal lookups below.
    /// </summary>
    public VorbisCommentField(string key = "", bool exists = false)
    {
        Key = key;
        _exists = exists;
    }

    // This is a list of field IDs that'll be preserved when remapping XC ID3v2 fields to a Vorbis Comment.
    // Note: PICTURE is not included; it's always saved to a separate field.
    private static readonly HashSet<string> _knownFields = new(StringComparer.Ordinal)
    {
        "TITLE", "MUSICIP_PUID", "ALBUMVERSION",
        "ALBUM ARTIST", "ALBUMARTIST", "CATALOG NUMBER",
        "VERSION", "ALBUM", "TRACKNUMBER",
        "ARTIST", "ORGANIZATION", "COMMENT", "GENRE",
        "DATE", "LOCATION", "COPYRIGHT", "PUBLISHER", "ISRC",
        "LABELNO", "SOURCEMEDIA", "ENCODED-BY", "ENCODING",
        "COMPOSER", "LYRICIST", "CONDUCTOR", "ENSEMBLE", "PART",
        "RATING", "H2_SUBTITLE", "H2_ALBUM_SUBTITLE", "H2_BAND_ORCH",
        "H2_FEAT_ARTIST", "DISCNUMBER", "BPM", "H2_RATING", "ORIGYEAR",
        "MOOD",
        // New field IDs
        "ORIGINALLYRICIST", "ORIGINALTITLE", "PRODUCEDNOTICE",
        "PUBLISHERURL", "RELEASEYEAR", "PREFERENCE", "TEMPO", "BIOGRAPHY",
        "FILEOWNER", "INVOLVEDPEOPLES", "H2_MOOD", "MUSICIANCREDITS",
        "COMMERCIALURL", "CONTENCTGROUPDESCRIPTION", "CONTENTGROUPDESCRIPTION",
        "ORIGINALFILENAME", "ALBUMARTISTSORT", "ALBUMSORTORDER",
        "ARTISTSORT", "TITLESORTORDER",
        "SITUATION", "H2_SITUATION",
        "H2_PREFERENCE",
        "H2_TEMPO",
        "RELEASE_TYPE",
        "H2_RELEASE_YEAR",
        "H2_ASO",
        "H2_ARSO",
        "H2_TSO",
        "H2_BIO",
        "H2_CONDUCTOR",
        "H2_COMP",
        "H2_ENCODEDBY",
        "H2_FILEOWNER",
        "H2_ALBUM_ARTIST",
        "H2_SUBTRACKS",
        "H2_LYRICS", "LYRICS", "H2_LYRICIST",
        "H2_ORIGINAL_FILENAME",
        "H2_ORIGINAL_TITLE",
        "H2_ORIGINAL_ARTIST", "ORIGINALARTIST",
        "H2_ARTIST_URL",
        "H2_AUDIO_FILE_URL",
        "H2_LANGUAGE", "LANGUAGE",
        "H2_ORIGINAL_LYRICIST",
        "PART_OF_SERIES",
        "TAGGING_TIME",
        "QUALITY",
        "H2_ORIGINAL_DATE",
        "AUDIOFILEURL",
        "RADIOSTATIONURL",
        "AUTHORURL",
        "H2_ALBUM_GUID",
        "H2_MEDIA",
        "H2_SOFTWARE_SETTINGS",
        "H2_COMMERCIAL_URL",
        "H2_CONTENTGROUPDESCRIPTION",
        "H2_PRODUCEDNOTICE",
        "H2_PUBLISHERURL",
        "H2_RADIOSTATIONURL",
        "H2_TIPL",
        "H2_TMCL",
        "H2_CATALOG_NUMBER",
        "H2_ISRC",
        "REPLAYGAIN_TRACK_PEAK", "REPLAYGAIN_TRACK_GAIN", "REPLAYGAIN_ALBUM_PEAK", "REPLAYGAIN_ALBUM_GAIN"
    };

    public override void LoadFromStream(Stream stream, bool unsynchroization = false)
    {
        using var br = new BinaryReader(stream, Encoding.UTF8, true);
        // BinaryReader reads the length as a little-endian Int32; it counts the key, the "=" and
        // the value, but not these 4 bytes.
        _tagLength = br.ReadInt32();
        // A length running past the end of the stream leaves Key and Content as they were, with
        // the stream positioned just after the length prefix.
        if (_tagLength + stream.Position > stream.Length)
        {
            // Ignoring invalid field
            return;
        }

        // Get Tag data
        var tagString = ImTagHelpers.GetFixedSizeStringUtf8(stream, _tagLength);

        // Split key and Value
        var equalPos = tagString.IndexOf('=');
        // Only the first "=" splits, so "artist=A=B" gives Key "ARTIST" and Content "A=B"; with no
        // "=", Key and Content keep their earlier values.
        if (equalPos > -1)
        {
            var temp = tagString[..equalPos];
            Key = temp.Trim().ToUpperInvariant();
            var content = tagString[(equalPos + 1)..];
            SetContent(content);
        }

        // If this is the rating frame, resize it
        if (Key == "H2_RATING" && int.TryParse(Content, out _))
        {
            // A numeric H2_RATING value is passed through ImTagHelpers.UpsizeSmallRating before it
            // is kept.
            SetContent(ImTagHelpers.UpsizeSmallRating(Content));
        }
    }

    public override void SaveToStream(Stream stream)
    {
        // Example: Key "TITLE" and Content "Hé" give 6 key bytes and 3 value bytes (é takes two in
        // UTF-8), so 9 is written as the length and 13 bytes go out in all.
        var valueBytes = Encoding.UTF8.GetBytes(Content);
        var keyStr = Key + "=";
        var keyBytes = Encoding.UTF8.GetBytes(keyStr);
        var totalLength = keyBytes.Length + valueBytes.Length;
        // Encoding.Default has no effect here because only an Int32 and raw byte arrays are
        // written; the Int32 goes out little-endian.
        using var bw = new BinaryWriter(stream, Encoding.Default, true);

        // The length excludes the 4-byte prefix itself; getFrameSize adds it.
        bw.Write(totalLength);
        bw.Write(keyBytes, 0, keyBytes.Length);
        bw.Write(valueBytes, 0, valueBytes.Length);
    }

    /// <summary>
    /// Comparisons are ordinal against Key; REPLAYGAIN_REFERENCE_LOUDNESS and every other key
    /// missing from _knownFields already make this true through !IsKnownField.
    /// </summary>
    public bool IsCopyNeeded =>
        string.Equals("REPLAYGAIN_ALBUM_GAIN", Key) ||
        string.Equals("REPLAYGAIN_ALBUM_PEAK", Key) ||
        string.Equals("REPLAYGAIN_REFERENCE_LOUDNESS", Key) ||
        string.Equals("REPLAYGAIN_TRACK_GAIN", Key) ||
        string.Equals("REPLAYGAIN_TRACK_PEAK", Key) ||
        string.Equals("H2_SUBTRACKS", Key) ||
        //These are copied anyway! It's here as a safety measure.
        !IsKnownField;

    public bool IsReplayGainField => _replayGainFields.Contains(Key);

    public bool IsKnownField => _knownFields.Contains(Key);

    protected override bool getExists()
    {
        if (IsIntegerField)
        {
            // Example: DISCTOTAL "0" or "-1" reports false and "2" reports true; non-integer keys
            // only need non-empty Content.
            return !string.IsNullOrEmpty(Content) && Content != "0" && Content != "-1";
        }

        return !string.IsNullOrEmpty(Content);
    }

    protected override long getFrameSize()
    {
        var valueBytes = Encoding.UTF8.GetBytes(Content);
        var keyStr = Key + "=";

        //We don't have to deal with unsynchronization here as Vorbis Comment fields aren't synchronized
        var totalLength = Encoding.UTF8.GetBytes(keyStr).Length + valueBytes.Length;
        // Adds the 4-byte length prefix to the same key and value byte count SaveToStream writes,
        // so the result matches what that method emits.
        return 4 + totalLength;
    }
}
