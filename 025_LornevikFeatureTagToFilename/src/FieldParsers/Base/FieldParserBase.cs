/*
 * Shared rendering helpers for the tag-to-filename field parsers. A subclass looks up a tag value
 * by field name and passes it to one of the BuildField overloads. Those apply the field's length
 * limit or zero padding, then BuildFieldInternal puts in the placeholder for an empty value, wraps
 * the text in prefix and suffix, and strips characters that filenames do not allow. HasValue
 * reports whether a named field holds data on a track; NeonTrackFieldParser uses it to pick the
 * first filled name from a comma list. Every BuildFieldInternal call reads the instance flag
 * _replaceFilenameChars, so a subclass must set it before building fields, and calls on one
 * instance with different settings affect each other.
 */
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces.TagToFilename;

namespace Lornevik.Feature.TagToFilename.FieldParsers.Base;

public abstract class FieldParserBase
{
    /// <summary>
    /// Expects the field name already upper-cased and matches it exactly, so a padded name or one
    /// not listed here, such as PATH or RELEASETYPE, returns false. Text fields count as present
    /// when neither null nor empty, numeric ones when greater than zero.
    /// </summary>
    protected bool HasValue(string field, NeonScripting.INeonTrack track)
    {
        switch (field)
        {
            case "ALBUM":
                return !string.IsNullOrEmpty(track.Album);
            case "ALBUMARTIST":
                return !string.IsNullOrEmpty(track.AlbumArtist);
            case "ALBUM-SO":
                return !string.IsNullOrEmpty(track.AlbumSortOrder);
            case "ALBUMSUBTITLE":
                return !string.IsNullOrEmpty(track.AlbumSubtitle);
            case "ALBUMARTIST-SO":
                return !string.IsNullOrEmpty(track.AlbumArtistSortOrder);
            case "ALBUMVERSION":
                return !string.IsNullOrEmpty(track.AlbumVersion);
            case "ARTIST":
                return !string.IsNullOrEmpty(track.Artist);
            case "ARTIST-SO":
                return !string.IsNullOrEmpty(track.ArtistSortOrder);
            case "BANDORCHESTRA":
                return !string.IsNullOrEmpty(track.BandOrchestra);
            case "BITRATE":
                return track.Bitrate > 0;
            case "BPM":
                return track.Bpm > 0;
            case "COMMENT":
                return !string.IsNullOrEmpty(track.Comment);
            case "COMPOSER":
                return !string.IsNullOrEmpty(track.Composer);
            case "CONDUCTOR":
                return !string.IsNullOrEmpty(track.Conductor);
            case "COPYRIGHT":
                return !string.IsNullOrEmpty(track.Copyright);
            case "CD":
                return track.CurrentCd > 0;
            case "TRACK":
                return track.CurrentTrack > 0;
            case "CUSTOM1":
                return !string.IsNullOrEmpty(track.Custom1);
            case "CUSTOM2":
                return !string.IsNullOrEmpty(track.Custom2);
            case "CUSTOM3":
                return !string.IsNullOrEmpty(track.Custom3);
            case "CUSTOM4":
                return !string.IsNullOrEmpty(track.Custom4);
            case "CUSTOM5":
                return !string.IsNullOrEmpty(track.Custom5);
            case "CUSTOM6":
                return !string.IsNullOrEmpty(track.Custom6);
            case "CUSTOM7":
                return !string.IsNullOrEmpty(track.Custom7);
            case "CUSTOM8":
                return !string.IsNullOrEmpty(track.Custom8);
            case "CUSTOM9":
                return !string.IsNullOrEmpty(track.Custom9);
            case "CUSTOM10":
                return !string.IsNullOrEmpty(track.Custom10);
            case "ENCODEDBY":
                return !string.IsNullOrEmpty(track.EncodedBy);
            case "ENCODINGTYPE":
                // Both branches yield a non-empty literal, so ENCODINGTYPE counts as present for
                // every track and ends any comma-list search that reaches it.
                return !string.IsNullOrEmpty(track.VbrCbr == 0 ? "VBR" : "CBR");
            case "FILENAME":
                return !string.IsNullOrEmpty(track.Filename);
            case "FREQUENCY":
                return track.Frequency > 0;
            case "GENRE":
                return !string.IsNullOrEmpty(track.Genre);
            case "INITIALKEY":
                return !string.IsNullOrEmpty(track.InitialKey);
            case "ISRC":
                return !string.IsNullOrEmpty(track.Isrc);
            case "LABEL":
                return !string.IsNullOrEmpty(track.Publisher);
            case "LANGUAGE":
                return !string.IsNullOrEmpty(track.Language);
            case "LYRICIST":
                return !string.IsNullOrEmpty(track.Lyricist);
            case "MEDIA":
                return !string.IsNullOrEmpty(track.Media);
            case "MOOD":
                return !string.IsNullOrEmpty(track.Mood);
            case "ORIGINALARTIST":
                return !string.IsNullOrEmpty(track.OrgArtist);
            case "ORIGINALLYRICIST":
                return !string.IsNullOrEmpty(track.OrgLyricist);
            case "ORIGINALTITLE":
                return !string.IsNullOrEmpty(track.OrgTitle);
            case "PREFERENCE":
                return !string.IsNullOrEmpty(track.Preference);
            case "PRODUCED":
                return !string.IsNullOrEmpty(track.Produced);
            // RATING_TEXT and RATING test the same Rating value.
            case "RATING_TEXT":
                return track.Rating > 0;
            case "RATING":
                return track.Rating > 0;
            case "RECORDINGYEAR":
                return track.RecordingYear > 0;
            case "RELEASEYEAR":
                return track.ReleaseYear > 0;
            case "REMIX":
                return !string.IsNullOrEmpty(track.Remix);
            case "SITUATION":
                return !string.IsNullOrEmpty(track.Situation);
            case "SOFTWARESETTINGS":
                return !string.IsNullOrEmpty(track.SoftwareSettings);
            case "SUBTITLE":
                return !string.IsNullOrEmpty(track.Subtitle);
            case "TEMPO":
                return !string.IsNullOrEmpty(track.Tempo);
            case "TITLE":
                return !string.IsNullOrEmpty(track.Title);
            case "TITLE-SO":
                return !string.IsNullOrEmpty(track.TitleSortOrder);
            case "TOTALCDS":
                return track.TotalCds > 0;
            case "TOTALTRACKS":
                return track.TotalTracks > 0;
            case "GROUPING":
                return !string.IsNullOrEmpty(track.Grouping);
        }

        return false;
    }

    /// <summary>
    /// Removes each of * &lt; &gt; : / | ? and the double quote rather than replacing them, so
    /// "AC/DC: Live?" becomes "ACDC Live". The regex is built anew on each call.
    /// </summary>
    public string StripIllegalCharacters(string input)
    {
        Regex rgx = new Regex(@"([\*\<\>\:\/\|\?\*""])");
        return rgx.Replace(input, "");
    }

    /// <summary>
    /// The D format pads with leading zeros but never truncates: value 7 with len 3 gives "007",
    /// while 1234 with len 2 stays "1234".
    /// </summary>
    protected string ZeroPadInteger(int value, int len)
    {
        string formatString = string.Concat("{0:D", len, "}");
        return string.Format(formatString, value);
    }

    /// <summary>
    /// Unless acceptZero is set, numbers below 1 render as nothing at all. With acceptZero, 0
    /// renders as "0" or its padded form and still takes prefix and suffix. With NumberPadding 2,
    /// the value 5 becomes "05" before BuildFieldInternal adds prefix and suffix.
    /// </summary>
    protected string BuildField(IField field, int value, bool acceptZero = false)
    {
        if (!acceptZero)
        {
            if (value < 1) return string.Empty;
        }

        string v = value.ToString();
        // A negative value only gets here when acceptZero is true; its unpadded text becomes "0".
        if (value < 0) v = "0";
        if (field.NumberPadding > 0)
        {
            v = ZeroPadInteger(value, field.NumberPadding);
        }

        return BuildFieldInternal(field, v);
    }

    protected string BuildField(IField field, string value)
    {
        // The length limit is applied before the prefix and suffix are added, so the result can be
        // longer than MaxLength. A null value is left to BuildFieldInternal, as an empty one.
        if (field.MaxLength > 0 && value != null && value.Length > field.MaxLength)
        {
            value = value.Substring(0, field.MaxLength);
        }

        return BuildFieldInternal(field, value);
    }

    /// <summary>
    /// An empty value with no placeholder returns empty without prefix or suffix, so an absent tag
    /// leaves no stray separators. Otherwise the placeholder stands in for the value; it is neither
    /// truncated by MaxLength nor padded, but it is stripped when the flag is set. Example: prefix
    /// "[", value "Live" and suffix "]" give "[Live]".
    /// </summary>
    protected string BuildFieldInternal(IField field, string value)
    {
        if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(field.PlaceHolderText)) return string.Empty;
        if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(field.PlaceHolderText))
        {
            value = field.PlaceHolderText;
        }

        var v = field.Prefix + value + field.Suffix;
        if (_replaceFilenameChars) return StripIllegalCharacters(v);
        return v;
    }

    /// <summary>
    /// Defaults to true. NeonTrackFieldParser overwrites it on each GetFieldValue call, while
    /// IMAudioFileFieldParser never changes it.
    /// </summary>
    protected bool _replaceFilenameChars = true;
}
