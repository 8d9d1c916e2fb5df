using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Interfaces.Models;
using System.Text.RegularExpressions;

namespace Lornevik.Feature.TagToFilename.FieldParsers.Base
{
    /// <summary>
    /// Base for the tag-to-filename field parsers; shared helpers turn one track field plus its
    /// IField settings into a filename fragment.
    /// </summary>
    public abstract class FieldParserBase
    {
        /// <summary>
        /// When true, every fragment from BuildFieldInternal goes through StripIllegalCharacters; a
        /// subclass clears it to keep raw text.
        /// </summary>
        protected bool _replaceFilenameChars = true;

        /// <summary>
        /// Determines whether the specified field has a value.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="track">The track.</param>
        /// <returns>
        ///   <c>true</c> if the specified track has value; otherwise, <c>false</c>.
        /// </returns>
        protected bool HasValue(string field, INeonTrack track)
        {
            // A null field name counts as no value instead of failing in the switch.
            if (field is null)
                return false;

            // Names are matched exactly and case-sensitively; an unlisted or lower-case name falls
            // through and returns false.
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
                    // Numeric fields count as present only when above zero, so a zero or negative
                    // number reads as empty.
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
                    // The condition always yields a non-empty literal, so ENCODINGTYPE always
                    // reports a value whatever VbrCbr holds.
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
                    // LABEL is backed by the Publisher property.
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
                // RATING_TEXT and RATING both test the same numeric Rating.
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
        /// Strips out all illegal characters for a filename.
        /// </summary>
        /// <param name="input">The string from which to remove invalid filename characters.</param>
        /// <returns>The input string without characters that are invalid for an NTFS filename.</returns>
        public string StripIllegalCharacters(string input)
        {
            // Removes backslash, asterisk, angle brackets, colon, slash, pipe, question mark and
            // double quote; other characters, including control characters, stay.
            const string illegalChars = @"([\\*\<\>\:\/\|\?\*\" + "\"" + "])";

            // A null input is not guarded here, so callers pass non-null text.
            return Regex.Replace(input, illegalChars, "");
        }

        /// <summary>
        /// Zeros pad an integer to the specified length.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="len">The minimum length of the returned string.</param>
        /// <returns>Zero-padded integer</returns>
        protected string ZeroPadInteger(int value, int len)
        {
            // Builds a format like "{0:D3}", so 7 with len 3 gives "007"; a longer number is never
            // cut, 1234 stays "1234". A negative value keeps its minus sign, -5 gives "-005".
            return string.Format("{0:D" + len + "}", value);
        }

        /// <summary>
        /// Appends the appropriate character and/or string to the value, and then returns it.
        /// </summary>
        /// <param name="field">The field settings.</param>
        /// <param name="value">A whole number; zero or less yields an empty string unless acceptZero is true.</param>
        /// <param name="acceptZero">if set to <c>true</c> zero and below values are accepted.</param>
        /// <returns>String of the passed numeric value + the field's settings for appending strings.</returns>
        protected string BuildField(IField field, int value, bool acceptZero = false)
        {
            // return an empty for strings if the value is less than 1
            if (!acceptZero && value < 1) return string.Empty;

            // Check if the value is below 0. This may happen with 1 based track numbering.
            // Set it to zero if it's the case.
            string returnValue = value.ToString();
            // Only reachable when acceptZero is true; the negative value becomes "0".
            if (value < 0) returnValue = "0";

            // Pad with leading zeroes if the NumberPadding value is greater than 0.
            if (field.NumberPadding > 0)
            {
                returnValue = ZeroPadInteger(value < 0 ? 0 : value, field.NumberPadding);
            }

            // Prefix, suffix, placeholder and stripping are applied to the number text the same
            // way as for string fields.
            return BuildFieldInternal(field, returnValue);
        }

        /// <summary>
        /// Appends the appropriate character and/or string to the value, and then returns it.
        /// </summary>
        /// <param name="field">The field settings.</param>
        /// <param name="value">String.</param>
        /// <returns>Input string plus the fields settings for appending strings.</returns>
        protected string BuildField(IField field, string value)
        {
            // Truncation happens before prefix and suffix are added, so MaxLength limits only the
            // tag text; "Abcdef" with MaxLength 3 becomes "Abc".
            if (field.MaxLength > 0 && value != null && value.Length > field.MaxLength)
                value = value.Substring(0,field.MaxLength);

            return BuildFieldInternal(field, value);
        }

        /// <summary>
        /// Combines prefix, value and suffix; an empty value with no placeholder yields an empty
        /// string, so the prefix and suffix vanish too.
        /// </summary>
        protected string BuildFieldInternal(IField field, string value)
        {
            // Null and empty values are treated alike.
            if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(field.PlaceHolderText))
                return string.Empty;

            // The placeholder replaces a missing value and still gets the prefix and suffix.
            if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(field.PlaceHolderText))
                value = field.PlaceHolderText;

            string returnValue = field.Prefix + value + field.Suffix;

            if (_replaceFilenameChars)
            {
                // Stripping runs on the whole result, so illegal characters in the prefix, suffix
                // or placeholder are removed as well.
                return StripIllegalCharacters(returnValue);
            }

            return returnValue;

        }
    }
}
