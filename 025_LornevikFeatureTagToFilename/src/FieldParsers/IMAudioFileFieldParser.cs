/*
 * Turns one template field into text for an IIMAudioFile. The upper-cased field name selects a
 * property, and the value goes to the matching FieldParserBase.BuildField overload, so padding,
 * length limits, placeholder, prefix, suffix and character stripping all apply. Text tags go
 * through the string overload. Bitrate, CD and track numbers, sample rate, rating, years and
 * totals use the integer overload with acceptZero false, so a zero or negative value yields an
 * empty string. There is no comma-separated fallback list here, and _replaceFilenameChars is never
 * set in this class, so it stays at its default of true.
 */
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;
using ZalreLia.Abstractions.Interfaces;

namespace Lornevik.Feature.TagToFilename.FieldParsers;

public class IMAudioFileFieldParser : FieldParserBase
{
    /// <summary>
    /// Matching uses the upper-cased name, so template case does not matter: "Artist" and "ARTIST"
    /// select the same tag. A comma list matches no case.
    /// </summary>
    public string ParseField(IField field, IIMAudioFile audioFile)
    {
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
                // Bitrate, ENCODINGTYPE and FREQUENCY are read through GetAudioProperties rather
                // than directly from the file object.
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
                // With acceptZero false, a track number of 0 produces no text here, whereas
                // NeonTrackFieldParser writes 0 for TRACK.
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
                // One of two literals is always passed, so this field is never empty and never
                // falls back to the placeholder.
                return BuildField(field, audioFile.GetAudioProperties.IsVbr ? "VBR" : "CBR");
            case "FILENAME":
                // FILENAME reads ActiveFileName; any / or : in it is removed by the stripping
                // step.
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
            // RATING_TEXT and RATING render the same numeric Rating; no separate text form is
            // built.
            case "RATING_TEXT":
                return BuildField(field, audioFile.Rating, false);
            case "RATING":
                return BuildField(field, audioFile.Rating, false);
            case "RECORDINGYEAR":
                // Only the year of each date is used, and with acceptZero false a year below 1
                // gives an empty string.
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
            case "RELEASETYPE":
                // The value's ToString() text is used as is, with no change of case, unlike
                // RELEASETYPE in NeonTrackFieldParser.
                return BuildField(field, audioFile.ReleaseType.ToString());
            case "GROUPING":
                return BuildField(field, audioFile.ContentGroupDescription);
            case "CATALOGNUMBER":
                return BuildField(field, audioFile.CatalogNumber);
        }

        // Unrecognised names return empty directly, so no placeholder, prefix or suffix is
        // applied.
        return string.Empty;
    }
}
