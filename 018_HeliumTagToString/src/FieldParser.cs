/*
 * Renders one template field as text from a track or from an audio file. For a track, a field name
 * may list comma-separated alternatives; HasValue picks the first candidate with a value,
 * GetFieldValue maps the tag name to a property, and a BuildField overload trims strings or
 * handles zero and padding for numbers. BuildFieldInternal then applies the placeholder for empty
 * values, adds prefix and suffix, and may strip filename characters. The strip flag is instance
 * state: GetFieldValue writes it and BuildFieldInternal reads it, so the audio-file ParseField
 * uses whatever value the last track call left.
 */
using System.Globalization;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;

namespace Helium.TagToString;

using System;
using System.Text.RegularExpressions;

using ZalreLia.Abstractions.Interfaces;

/// <summary>
/// One instance keeps the strip flag between calls, and ParseField temporarily changes the Name of
/// the field it is given.
/// </summary>
public class FieldParser
{
    /// <summary>
    /// Example: Name "Artist,AlbumArtist" with an empty Artist and AlbumArtist "X" tests ARTIST
    /// (false), then ALBUMARTIST (true), and renders AlbumArtist. Candidates are not trimmed, so in
    /// "Artist, Album" the second candidate is " ALBUM", which matches no tag and is never picked.
    /// </summary>
    public string ParseField(IField field, INeonTrack track, bool replaceFilenameChars = true)
    {
        string originalName = field.Name;
        // A name without a comma skips the candidate search and is rendered directly below.
        if (field.Name.Contains(","))
        {
            var strOptionals = field.Name.Split(',');
            foreach (var strOptional in strOptionals)
            {
                // field.Name is set to each candidate in turn and restored to the comma list
                // before returning.
                field.Name = strOptional;
                // HasValue receives the name already upper-cased with the invariant culture, the
                // same form that GetFieldValue switches on.
                if (HasValue(strOptional.ToUpper(CultureInfo.InvariantCulture), track))
                {
                    // GetFieldValue reads field.Name, which is why the candidate was written into
                    // the field first, rather than passed separately.
                    string found = GetFieldValue(field, track, replaceFilenameChars);
                    field.Name = originalName;
                    return found;
                }
            }
        } 
        // When no candidate has a value, the last candidate is rendered, so its empty value may
        // still get the placeholder text.
        string result = GetFieldValue(field, track, replaceFilenameChars);
        // Restores the comma list after a failed search; for a plain name it just reassigns the
        // same value.
        field.Name = originalName;
        return result;
    }

    /// <summary>
    /// Maps the field's current Name to one track property and renders it; an unknown name yields
    /// an empty string, with no placeholder.
    /// </summary>
    private string GetFieldValue(IField field, INeonTrack track, bool replaceFilenameChars = true)
    {
        // Stored before the switch so that every BuildField call made for this field, including
        // both halves of TRACK, applies the same stripping choice.
        _replaceFilenameChars = replaceFilenameChars;

        // Upper-casing with the invariant culture makes tag names case-insensitive: "album",
        // "Album" and "ALBUM" all hit the first case.
        string tag = field.Name.ToUpper(CultureInfo.InvariantCulture);
        switch (tag)
        {
            case "ALBUM":
                return BuildField(field, track.Album);

            case "ALBUMARTIST":
                return BuildField(field, track.AlbumArtist);

            case "ALBUM-SO":
                return BuildField(field, track.AlbumSortOrder);

            case "ALBUMSUBTITLE":
                return BuildField(field, track.AlbumSubtitle);

            case "ALBUMARTIST-SO":
                return BuildField(field, track.AlbumArtistSortOrder);

            case "ALBUMVERSION":
                return BuildField(field, track.AlbumVersion);

            case "ARTIST":
                return BuildField(field, track.Artist);

            case "ARTIST-SO":
                return BuildField(field, track.ArtistSortOrder);

            case "BANDORCHESTRA":
                return BuildField(field, track.BandOrchestra);

            // Numeric tags pass false for acceptZero, so a value below 1 returns an empty string
            // straight away, with no placeholder, prefix or suffix.
            case "BITRATE":
                return BuildField(field, track.Bitrate, false);

            case "BPM":
                return BuildField(field, track.Bpm, false);

            case "COMMENT":
                return BuildField(field, track.Comment);

            case "COMPOSER":
                return BuildField(field, track.Composer);

            case "CONDUCTOR":
                return BuildField(field, track.Conductor);

            case "COPYRIGHT":
                return BuildField(field, track.Copyright);

            case "CD":
                return BuildField(field, track.CurrentCd, false);

            // TRACK accepts zero, so track 0 renders as "0", or padded as "00" with NumberPadding
            // 2, where CD 0 renders empty.
            case "TRACK":
                if (track.ParentDetailId > 0)
                {
                    // For a child track, parent and own numbers are each built with the full
                    // prefix, suffix and padding. Example: padding 2, prefix "[", suffix "]",
                    // parent 2, track 5 gives "[02]-[05]".
                    string trackParent = BuildField(field, track.ParentCurrentTrack, true);
                    string trackText = BuildField(field, track.CurrentTrack, true);
                    return trackParent + "-" + trackText;
                }
                return BuildField(field, track.CurrentTrack, true);

            case "CUSTOM1":
                return BuildField(field, track.Custom1);

            case "CUSTOM2":
                return BuildField(field, track.Custom2);

            case "CUSTOM3":
                return BuildField(field, track.Custom3);

            case "CUSTOM4":
                return BuildField(field, track.Custom4);

            case "CUSTOM5":
                return BuildField(field, track.Custom5);

            case "CUSTOM6":
                return BuildField(field, track.Custom6);

            case "CUSTOM7":
                return BuildField(field, track.Custom7);

            case "CUSTOM8":
                return BuildField(field, track.Custom8);

            case "CUSTOM9":
                return BuildField(field, track.Custom9);

            case "CUSTOM10":
                return BuildField(field, track.Custom10);

            case "ENCODEDBY":
                return BuildField(field, track.EncodedBy);

            case "ENCODINGTYPE":
                // The scan stores VbrCbr as 1 for VBR and 0 for CBR.
                return BuildField(field, (track.VbrCbr == 1) ? "VBR" : "CBR");

            case "FILENAME":
                return BuildField(field, track.Filename);

            case "FREQUENCY":
                return BuildField(field, track.Frequency, false);

            case "GENRE":
                return BuildField(field, track.Genre);

            case "INITIALKEY":
                return BuildField(field, track.InitialKey);

            case "ISRC":
                return BuildField(field, track.Isrc);

            case "LABEL":
                return BuildField(field, track.Publisher);

            case "LANGUAGE":
                return BuildField(field, track.Language);

            case "LYRICIST":
                return BuildField(field, track.Lyricist);

            case "MEDIA":
                return BuildField(field, track.Media);

            case "MOOD":
                return BuildField(field, track.Mood);

            case "ORIGINALARTIST":
                return BuildField(field, track.OrgArtist);

            case "ORIGINALLYRICIST":
                return BuildField(field, track.OrgLyricist);

            case "ORIGINALTITLE":
                return BuildField(field, track.OrgTitle);

            case "PREFERENCE":
                return BuildField(field, track.Preference);

            case "PRODUCED":
                return BuildField(field, track.Produced);

            // The three rating names all render the same raw number; none converts it to text or a
            // different scale here.
            case "RATING_TEXT":
                return BuildField(field, track.Rating, false);

            case "RATING":
                return BuildField(field, track.Rating, false);

            case "RATING_INTEGER":
                return BuildField(field, track.Rating, false);

            case "RECORDINGYEAR":
                return BuildField(field, track.RecordingYear, false);

            case "RELEASEYEAR":
                return BuildField(field, track.ReleaseYear, false);

            case "REMIX":
                return BuildField(field, track.Remix);

            case "SITUATION":
                return BuildField(field, track.Situation);

            case "SOFTWARESETTINGS":
                return BuildField(field, track.SoftwareSettings);

            case "SUBTITLE":
                return BuildField(field, track.Subtitle);

            case "TEMPO":
                return BuildField(field, track.Tempo);

            case "TITLE":
                return BuildField(field, track.Title);

            case "TITLE-SO":
                return BuildField(field, track.TitleSortOrder);

            case "TOTALCDS":
                return BuildField(field, track.TotalCds, false);

            case "TOTALTRACKS":
                return BuildField(field, track.TotalTracks, false);

            case "RELEASETYPE":
                // Lower-cases the whole type, then upper-cases only its first letter: "ALBUM"
                // becomes "Album", "ep" becomes "Ep".
                string releaseType = track.ReleaseTypeString.ToLowerInvariant();
                if (!string.IsNullOrEmpty(releaseType))
                {
                    var tempRelease = new System.Text.StringBuilder();
                    tempRelease.Append(char.ToUpperInvariant(releaseType[0]));
                    tempRelease.Append(releaseType.Substring(1));
                    releaseType = tempRelease.ToString();
                }
                return BuildField(field, releaseType);

            case "FILETYPE":
                return BuildField(field, track.FileTypeString);

            case "OWNER":
                return BuildField(field, track.Owner);

            case "PARTOFSERIES":
                return BuildField(field, track.PartOfSeries);

            case "GROUPING":
                return BuildField(field, track.Grouping);

            // The iterator uses acceptZero false, so an iterator of 0 renders as an empty string.
            case "ITERATOR":
                return BuildField(field, track.Iterator, false);

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Uses only the plain tag name: commas are not split here, so "Artist,Album" matches no case
    /// and returns empty. This overload does not set the strip flag, so stripping follows the last
    /// track call, true on a new instance.
    /// </summary>
    public string ParseField(IField field, IIMAudioFile audioFile)
    {
        // ToUpper without an argument uses the current culture, unlike the invariant upper-casing
        // in the track path.
        switch (field.Name.ToUpper())
        {
            case "ALBUM":
                return BuildField(field, audioFile.Album);

            case "ALBUMARTIST":
                return BuildField(field, audioFile.AlbumArtist);

            case "ALBUM-SO":
                return BuildField(field, audioFile.AlbumSortOrder);

            case "ALBUMSUBTITLE":
                return BuildField(field, audioFile.AlbumSubtitle);

            case "ALBUMARTIST-SO":
                return BuildField(field, audioFile.AlbumArtistSortOrder);

            case "ALBUMVERSION":
                return BuildField(field, audioFile.Albumversion);

            case "ARTIST":
                return BuildField(field, audioFile.Artist);

            case "ARTIST-SO":
                return BuildField(field, audioFile.ArtistSortOrder);

            case "BANDORCHESTRA":
                return BuildField(field, audioFile.BandOrchestra);

            case "BITRATE":
                // Bitrate, frequency and encoding type come from the audio properties object
                // rather than from tag fields.
                return BuildField(field, audioFile.GetAudioProperties.Bitrate, false);

            case "BPM":
                return BuildField(field, audioFile.Bpm);

            case "COMMENT":
                return BuildField(field, audioFile.Comment);

            case "COMPOSER":
                return BuildField(field, audioFile.Composer);

            case "CONDUCTOR":
                return BuildField(field, audioFile.Conductor);

            case "COPYRIGHT":
                return BuildField(field, audioFile.Copyright);

            case "CD":
                return BuildField(field, audioFile.CurrentCd, false);

            case "TRACK":
                // Unlike the track path, TRACK here uses acceptZero false and has no parent
                // prefix, so track 0 renders empty.
                return BuildField(field, audioFile.CurrentTrack, false);

            case "CUSTOM1":
                return BuildField(field, audioFile.CustomTagField1);

            case "CUSTOM2":
                return BuildField(field, audioFile.CustomTagField2);

            case "CUSTOM3":
                return BuildField(field, audioFile.CustomTagField3);

            case "CUSTOM4":
                return BuildField(field, audioFile.CustomTagField4);

            case "CUSTOM5":
                return BuildField(field, audioFile.CustomTagField5);

            case "CUSTOM6":
                return BuildField(field, audioFile.CustomTagField6);

            case "CUSTOM7":
                return BuildField(field, audioFile.CustomTagField7);

            case "CUSTOM8":
                return BuildField(field, audioFile.CustomTagField8);

            case "CUSTOM9":
                return BuildField(field, audioFile.CustomTagField9);

            case "CUSTOM10":
                return BuildField(field, audioFile.CustomTagField10);

            case "ENCODEDBY":
                return BuildField(field, audioFile.EncodedBy);

            case "ENCODINGTYPE":
                return BuildField(field, (audioFile.GetAudioProperties.IsVbr) ? "VBR" : "CBR");

            case "FILENAME":
                return BuildField(field, audioFile.ActiveFileName);

            case "FREQUENCY":
                return BuildField(field, audioFile.GetAudioProperties.SampleRate, false);

            case "GENRE":
                return BuildField(field, audioFile.Genre);

            case "INITIALKEY":
                return BuildField(field, audioFile.InitialKey);

            case "ISRC":
                return BuildField(field, audioFile.ISRC);

            case "LABEL":
                return BuildField(field, audioFile.Publisher);

            case "LANGUAGE":
                return BuildField(field, audioFile.Language);

            case "LYRICIST":
                return BuildField(field, audioFile.Lyricist);

            case "MEDIA":
                return BuildField(field, audioFile.Media);

            case "MOOD":
                return BuildField(field, audioFile.Mood);

            case "ORIGINALARTIST":
                return BuildField(field, audioFile.OriginalArtist);

            case "ORIGINALLYRICIST":
                return BuildField(field, audioFile.OriginalLyricist);

            case "ORIGINALTITLE":
                return BuildField(field, audioFile.OriginalTitle);

            case "PREFERENCE":
                return BuildField(field, audioFile.Preference);

            case "PRODUCED":
                return BuildField(field, audioFile.ProducedNotice);

            case "RATING_TEXT":
                return BuildField(field, audioFile.Rating, false);

            case "RATING":
                return BuildField(field, audioFile.Rating, false);

            case "RATING_INTEGER":
                return BuildField(field, audioFile.Rating, false);

            case "RECORDINGYEAR":
                // Recording and release years are taken from the date values' Year rather than
                // from stored year numbers.
                return BuildField(field, audioFile.RecordingDate.Year, false);

            case "RELEASEYEAR":
                return BuildField(field, audioFile.ReleaseDate.Year, false);

            case "REMIX":
                return BuildField(field, audioFile.Remix);

            case "SITUATION":
                return BuildField(field, audioFile.Situation);

            case "SOFTWARESETTINGS":
                return BuildField(field, audioFile.SoftwareSettings);

            case "SUBTITLE":
                return BuildField(field, audioFile.Subtitle);

            case "TEMPO":
                return BuildField(field, audioFile.Tempo);

            case "TITLE":
                return BuildField(field, audioFile.Title);

            case "TITLE-SO":
                return BuildField(field, audioFile.TitleSortOrder);

            case "TOTALCDS":
                return BuildField(field, audioFile.TotalCds, false);

            case "TOTALTRACKS":
                return BuildField(field, audioFile.TotalTracks, false);

            // RELEASETYPE, FILETYPE, OWNER, PARTOFSERIES, GROUPING and ITERATOR have no case here,
            // so they render empty for an audio file.
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Expects an already upper-cased name. Text tags count as present when non-null and non-empty,
    /// numeric ones when above zero. Tags with no case here (RELEASETYPE, FILETYPE, OWNER,
    /// PARTOFSERIES, GROUPING) return false, so they can win only as the last candidate.
    /// </summary>
    private bool HasValue(string field, INeonTrack track)
    {
        switch (field)
        {
            case "ALBUM":
                return (!string.IsNullOrEmpty(track.Album));

            case "ALBUMARTIST":
                return (!string.IsNullOrEmpty(track.AlbumArtist));

            case "ALBUM-SO":
                return (!string.IsNullOrEmpty(track.AlbumSortOrder));

            case "ALBUMSUBTITLE":
                return (!string.IsNullOrEmpty(track.AlbumSubtitle));

            case "ALBUMARTIST-SO":
                return (!string.IsNullOrEmpty(track.AlbumArtistSortOrder));

            case "ALBUMVERSION":
                return (!string.IsNullOrEmpty(track.AlbumVersion));

            case "ARTIST":
                return (!string.IsNullOrEmpty(track.Artist));

            case "ARTIST-SO":
                return (!string.IsNullOrEmpty(track.ArtistSortOrder));

            case "BANDORCHESTRA":
                return (!string.IsNullOrEmpty(track.BandOrchestra));

            case "BITRATE":
                return (track.Bitrate > 0);

            case "BPM":
                return (track.Bpm > 0.0F);

            case "COMMENT":
                return (!string.IsNullOrEmpty(track.Comment));

            case "COMPOSER":
                return (!string.IsNullOrEmpty(track.Composer));

            case "CONDUCTOR":
                return (!string.IsNullOrEmpty(track.Conductor));

            case "COPYRIGHT":
                return (!string.IsNullOrEmpty(track.Copyright));

            case "CD":
                return (track.CurrentCd > 0);

            case "TRACK":
                return (track.CurrentTrack > 0);

            case "CUSTOM1":
                return (!string.IsNullOrEmpty(track.Custom1));

            case "CUSTOM2":
                return (!string.IsNullOrEmpty(track.Custom2));

            case "CUSTOM3":
                return (!string.IsNullOrEmpty(track.Custom3));

            case "CUSTOM4":
                return (!string.IsNullOrEmpty(track.Custom4));

            case "CUSTOM5":
                return (!string.IsNullOrEmpty(track.Custom5));

            case "CUSTOM6":
                return (!string.IsNullOrEmpty(track.Custom6));

            case "CUSTOM7":
                return (!string.IsNullOrEmpty(track.Custom7));

            case "CUSTOM8":
                return (!string.IsNullOrEmpty(track.Custom8));

            case "CUSTOM9":
                return (!string.IsNullOrEmpty(track.Custom9));

            case "CUSTOM10":
                return (!string.IsNullOrEmpty(track.Custom10));

            case "ENCODEDBY":
                return (!string.IsNullOrEmpty(track.EncodedBy));

            case "ENCODINGTYPE":
                // Either branch yields a non-empty string, so ENCODINGTYPE always counts as
                // present and always stops the candidate search.
                return (!string.IsNullOrEmpty((track.VbrCbr == 0) ? "VBR" : "CBR"));

            case "FILENAME":
                return (!string.IsNullOrEmpty(track.Filename));

            case "FREQUENCY":
                return (track.Frequency > 0);

            case "GENRE":
                return (!string.IsNullOrEmpty(track.Genre));

            case "INITIALKEY":
                return (!string.IsNullOrEmpty(track.InitialKey));

            case "ISRC":
                return (!string.IsNullOrEmpty(track.Isrc));

            case "LABEL":
                return (!string.IsNullOrEmpty(track.Publisher));

            case "LANGUAGE":
                return (!string.IsNullOrEmpty(track.Language));

            case "LYRICIST":
                return (!string.IsNullOrEmpty(track.Lyricist));

            case "MEDIA":
                return (!string.IsNullOrEmpty(track.Media));

            case "MOOD":
                return (!string.IsNullOrEmpty(track.Mood));

            case "ORIGINALARTIST":
                return (!string.IsNullOrEmpty(track.OrgArtist));

            case "ORIGINALLYRICIST":
                return (!string.IsNullOrEmpty(track.OrgLyricist));

            case "ORIGINALTITLE":
                return (!string.IsNullOrEmpty(track.OrgTitle));

            case "PREFERENCE":
                return (!string.IsNullOrEmpty(track.Preference));

            case "PRODUCED":
                return (!string.IsNullOrEmpty(track.Produced));

            case "RATING_TEXT":
                return (track.Rating > 0);

            case "RATING":
                return (track.Rating > 0);

            case "RATING_INTEGER":
                return (track.Rating > 0);

            case "RECORDINGYEAR":
                return (track.RecordingYear > 0);

            case "RELEASEYEAR":
                return (track.ReleaseYear > 0);

            case "REMIX":
                return (!string.IsNullOrEmpty(track.Remix));

            case "SITUATION":
                return (!string.IsNullOrEmpty(track.Situation));

            case "SOFTWARESETTINGS":
                return (!string.IsNullOrEmpty(track.SoftwareSettings));

            case "SUBTITLE":
                return (!string.IsNullOrEmpty(track.Subtitle));

            case "TEMPO":
                return (!string.IsNullOrEmpty(track.Tempo));

            case "TITLE":
                return (!string.IsNullOrEmpty(track.Title));

            case "TITLE-SO":
                return (!string.IsNullOrEmpty(track.TitleSortOrder));

            case "TOTALCDS":
                return (track.TotalCds > 0);

            case "TOTALTRACKS":
                return (track.TotalTracks > 0);

            case "ITERATOR":
                // ITERATOR counts as present at zero as well, the only numeric tag tested with >=
                // rather than >.
                return (track.Iterator >= 0);

            default:
                return false;
        }
    }

    /// <summary>
    /// MaxLength 0 or below means no limit. Example: MaxLength 5 with "Beethoven" gives "Beeth";
    /// the prefix and suffix are added later, so the final text can be longer than MaxLength.
    /// </summary>
    private string BuildField(IField fieldProperties, string value)
    {
        // A null value is left to BuildFieldInternal, as an empty one.
        if (fieldProperties.MaxLength > 0 && value != null && value.Length > fieldProperties.MaxLength)
        {
            value = value.Substring(0, fieldProperties.MaxLength);
        }
        return BuildFieldInternal(fieldProperties, value);
    }

    /// <summary>
    /// With acceptZero false, any value below 1 returns empty before the placeholder, prefix and
    /// suffix are considered. With acceptZero true, 0 and negatives render as "0".
    /// </summary>
    private string BuildField(IField fieldProperties, int value, bool acceptZero = false)
    {
        if (!acceptZero)
        {
            if (value < 1)
            {
                return string.Empty;
            }
        }

        string s = value.ToString();
        // When zero is accepted, a negative value renders as "0".
        if (value < 0)
        {
            s = "0";
        }
        if (fieldProperties.NumberPadding > 0)
        {
            // Negative values are clamped to 0 before padding. Example: NumberPadding 3 and value
            // 7 give "007"; a value already longer than the padding, such as 1234, is left as
            // "1234".
            s = ZeroPadInteger(value < 0 ? 0 : value, fieldProperties.NumberPadding);
        }
        return BuildFieldInternal(fieldProperties, s);
    }

    /// <summary>
    /// value.ToString() uses the current culture, so the decimal separator in the output follows
    /// the running culture.
    /// </summary>
    private string BuildField(IField fieldProperties, float value, bool acceptZero = false)
    {
        if (!acceptZero)
        {
            if (value < 1.0F)
            {
                return string.Empty;
            }
        }

        string s = value.ToString();
        if (value < 0)
        {
            s = "0";
        }
        if (fieldProperties.NumberPadding > 0)
        {
            // The whole part is padded and the fractional digits are appended. Example: 3.25 with
            // padding 2 gives v = 3 and decimalPart 0.25, whose text "0.25" yields "25", so the
            // result is "03.25".
            int v = (int)Math.Truncate(value);
            float decimalPart = value % 1;
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string decimalText = decimalPart.ToString();
            // A fraction of zero prints as "0" with no separator, so the whole text is kept: 120.0
            // with padding 2 becomes "120.0".
            int separatorIndex = decimalText.IndexOf(decimalSeparator, StringComparison.Ordinal);
            if (separatorIndex >= 0)
            {
                decimalText = decimalText.Substring(separatorIndex + decimalSeparator.Length);
            }
            s = ZeroPadInteger(v, fieldProperties.NumberPadding);
            s += $"{decimalSeparator}{decimalText}";
        }
        return BuildFieldInternal(fieldProperties, s);
    }

    /// <summary>
    /// Common end of every BuildField path that produces text. An empty value with no placeholder
    /// gives empty output, with no prefix or suffix. Otherwise the placeholder stands in for an
    /// empty value, and the prefix and suffix wrap the value.
    /// </summary>
    private string BuildFieldInternal(IField fieldProperties, string value)
    {
        if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(fieldProperties.PlaceHolderText))
        {
            return string.Empty;
        }
        if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(fieldProperties.PlaceHolderText))
        {
            value = fieldProperties.PlaceHolderText;
        }

        var sb = (fieldProperties.Prefix + value) + fieldProperties.Suffix;
        // Stripping runs over the combined text, so characters in the prefix, suffix and
        // placeholder are removed too: prefix "(", value "A/B", suffix ")" gives "(AB)".
        if (_replaceFilenameChars)
        {
            return StripIllegalCharacters(sb);
        }
        return sb;
    }

    /// <summary>
    /// Removes each occurrence of * &lt; &gt; : / | ? and the double quote, leaving all other
    /// characters, including the backslash.
    /// </summary>
    public string StripIllegalCharacters(string input)
    {
        string pattern = "([\\*\\<\\>\\:\\/\\|\\?\\*\"])";
        return Regex.Replace(input, pattern, "");
    }

    /// <summary>
    /// Uses the standard "D" integer format with len as the minimum digit count, so 7 with len 3
    /// gives "007"; a negative number keeps its minus sign in front of the digits.
    /// </summary>
    private string ZeroPadInteger(int value, int len)
    {
        return string.Format("{0:D" + len.ToString() + "}", value);
    }

    #region PrivatePropertys

    /// <summary>
    /// Starts true; GetFieldValue overwrites it on each track-based call, and BuildFieldInternal
    /// reads it for every value it builds.
    /// </summary>
    private bool _replaceFilenameChars = true;

    #endregion
}
