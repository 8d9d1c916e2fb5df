/*
 * Renders one template field for a library track. On top of the shared FieldParserBase helpers, it
 * treats a comma-separated field name as a fallback list and supports extra fields such as LENGTH,
 * PATH, OWNER and FILETYPE. ParseField picks which name to render by calling HasValue on each
 * listed name, then delegates to GetFieldValue. GetFieldValue stores the replaceFilenameChars
 * choice in the shared base flag, then maps the upper-cased name to a track property and a
 * BuildField call. ParseField changes the caller's IField.Name while it works and puts it back
 * before returning, so the same IField can be reused across tracks.
 */
using System.Globalization;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;
using Helium.Abstractions.Interfaces.Models;

namespace Lornevik.Feature.TagToFilename.FieldParsers;

public class NeonTrackFieldParser : FieldParserBase
{
    /// <summary>
    /// With Name "ALBUMARTIST,ARTIST", an empty album artist and a set artist, the loop returns the
    /// artist. Names are not trimmed, so "ALBUMARTIST, ARTIST" tests " ARTIST", which HasValue
    /// never matches. Names that HasValue does not know, such as PATH or LENGTH, are never chosen
    /// during the search.
    /// </summary>
    public string ParseField(IField field, INeonTrack track,
        bool replaceFilenameChars = true)
    {
        var originalName = field.Name;
        if (field.Name.Contains(","))
        {
            var fieldNames = field.Name.Split(',');
            foreach (var fieldName in fieldNames)
            {
                // The caller's IField Name is set to each part in turn and restored to the comma
                // list before returning.
                field.Name = fieldName;
                if (HasValue(fieldName.ToUpper(CultureInfo.InvariantCulture), track))
                {
                    var found = GetFieldValue(field, track, replaceFilenameChars);
                    field.Name = originalName;
                    return found;
                }
            }
        }

        // If no listed name had a value, field.Name still holds the last name in the list, so that
        // name is rendered, usually as its placeholder or as empty. A name without a comma always
        // takes this path.
        var result = GetFieldValue(field, track, replaceFilenameChars);
        field.Name = originalName;
        return result;
    }

    /// <summary>
    /// time is in seconds. The parts are joined with underscores, which StripIllegalCharacters
    /// keeps, whereas a colon would be removed. With the hour, 3725 gives "01_02_05". Without it,
    /// minutes are not capped at 59, so 3725 gives "62_05".
    /// </summary>
    public static string FormatTime(int time, bool includeHour)
    {
        int hours, minutes;
        if (includeHour)
        {
            hours = time / 3600;
            time -= hours * 3600;
            minutes = time / 60;
            time -= minutes * 60;
            return $"{hours:00}_{minutes:00}_{time:00}";
        }

        minutes = time / 60;
        time -= minutes * 60;
        return $"{minutes:00}_{time:00}";
    }

    private string GetFieldValue(IField field, INeonTrack track,
        bool replaceFilenameChars = true)
    {
        // This is set before any BuildField call, since BuildFieldInternal reads the flag; the
        // value stays on the instance after the call returns.
        _replaceFilenameChars = replaceFilenameChars;
        switch (field.Name.ToUpper(CultureInfo.InvariantCulture))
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
            case "BITRATE":
                return BuildField(field, track.Bitrate, false);
            case "BPM":
                // The cast drops any fractional part of the BPM before the integer overload
                // applies its below-1 rule.
                return BuildField(field, (int)track.Bpm, false);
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
            // TRACK passes acceptZero true, so track 0 is written as "0", or "00" with
            // NumberPadding 2, instead of disappearing.
            case "TRACK":
            {
                // For a track with a parent entry the number reads "parent-child": parent 3 and
                // track 7 with padding 2 give "03-07". Prefix and suffix are added to each half,
                // so prefix "#" gives "#03-#07".
                if (track.ParentDetailId > 0)
                {
                    string parentTrackNum =
                        BuildField(field, track.ParentCurrentTrack, true);
                    string trackNum = BuildField(field, track.CurrentTrack, true);
                    return $"{parentTrackNum}-{trackNum}";
                }

                return BuildField(field, track.CurrentTrack, true);
            }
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
                return BuildField(field, track.VbrCbr == 1 ? "VBR" : "CBR");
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
            case "RATING_TEXT":
                return BuildField(field, track.Rating, false);
            case "RATING":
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
            {
                // The stored text is lower-cased and then its first letter capitalised, so "ALBUM"
                // or "album" both give "Album".
                string releaseType = track.ReleaseTypeString.ToLowerInvariant();
                if (!string.IsNullOrEmpty(releaseType))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append(char.ToUpperInvariant(releaseType[0]));
                    sb.Append(releaseType.Substring(1));
                    releaseType = sb.ToString();
                }

                return BuildField(field, releaseType);
            }
            case "FILETYPE":
                return BuildField(field, track.FileTypeString);
            case "OWNER":
                return BuildField(field, track.Owner);
            case "LENGTH":
                // Songlength is formatted as minutes and seconds only, so a track of 3900 seconds
                // shows "65_00".
                return BuildField(field, FormatTime(track.Songlength, false));
            case "PARTOFSERIES":
                return BuildField(field, track.PartOfSeries);
            case "PATH":
                return BuildField(field, track.Path);
            case "CATALOGNUMBER":
                return BuildField(field, track.CatalogNumber);
            case "GROUPING":
                return BuildField(field, track.Grouping);
        }

        // Unrecognised names return empty directly, with no prefix, suffix or placeholder.
        return string.Empty;
    }
}
