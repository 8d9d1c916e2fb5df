/*
 * Turns one template field into text for an audio file. It matches the field's name, ignoring
 * case, against a fixed set of tag names and hands the chosen property of the file, together with
 * the field itself, to BuildField from the base class. Names it does not know give an empty
 * string. IMAudioFileTemplateStringParser creates one instance per Parse call and calls ParseField
 * once for every {…} placeholder it finds, so the returned text replaces the whole placeholder.
 */
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.TagToString.FieldParsers
{
    public class IMAudioFileFieldParser : FieldParserBase
    {
        /// <summary>
        /// field must not be null and its Name must be set, since the name is upper-cased before
        /// any check; names coming from TemplateStringParserBase.GetField always hold at least one
        /// character. audioFile is read only for the property the matched name selects, so a null
        /// file fails only when a known name is asked for.
        /// </summary>
        public string ParseField(IField field, IIMAudioFile audioFile)
        {
            // Upper-casing lets "album", "Album" and "ALBUM" reach the same case. Names such as
            // "ALBUM-SO" or "RATING_TEXT" can arrive because the template regex allows hyphens and
            // underscores in names.
            switch (field.Name.ToUpper())
            {
                //Required BASE fields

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
                    // BITRATE, FREQUENCY and ENCODINGTYPE read the file's audio properties rather
                    // than its tags.
                    return BuildField(field, audioFile.GetAudioProperties.Bitrate);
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
                    return BuildField(field, audioFile.CurrentCd);
                case "TRACK":
                    return BuildField(field, audioFile.CurrentTrack);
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
                    // The VBR flag is turned into text: true gives "VBR" and false gives "CBR".
                    return BuildField(field, audioFile.GetAudioProperties.IsVbr ? "VBR" : "CBR");
                case "FILENAME":
                    return BuildField(field, audioFile.ActiveFileName);
                case "FREQUENCY":
                    return BuildField(field, audioFile.GetAudioProperties.SampleRate);
                case "GENRE":
                    return BuildField(field, audioFile.Genre);
                case "INITIALKEY":
                    return BuildField(field, audioFile.InitialKey);
                case "ISRC":
                    return BuildField(field, audioFile.ISRC);
                case "LABEL":
                    // LABEL reads the Publisher property.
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
                    // RATING_TEXT, RATING and RATING_INTEGER all hand over the same Rating value
                    // unchanged; the RatingHelpers text conversions are not called here.
                    return BuildField(field, audioFile.Rating);
                case "RATING":
                    return BuildField(field, audioFile.Rating);
                case "RATING_INTEGER":
                    return BuildField(field, audioFile.Rating);
                case "RECORDINGYEAR":
                    // Only the Year part of the recording and release dates is passed on, so day
                    // and month never reach the output.
                    return BuildField(field, audioFile.RecordingDate.Year);
                case "RELEASEYEAR":
                    return BuildField(field, audioFile.ReleaseDate.Year);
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
                    return BuildField(field, audioFile.TotalCds);
                case "TOTALTRACKS":
                    return BuildField(field, audioFile.TotalTracks);
                //NON-CORE fields
                case "RELEASETYPE":
                    // ReleaseType is passed as its ToString text.
                    return BuildField(field, audioFile.ReleaseType.ToString());
                case "GROUPING":
                    // GROUPING reads ContentGroupDescription.
                    return BuildField(field, audioFile.ContentGroupDescription);
                case "CATALOGNUMBER":
                    return BuildField(field, audioFile.CatalogNumber);
                case "OWNER":
                    return BuildField(field, audioFile.Owner);
                default:
                    // An unknown name gives an empty string. Because the caller replaces the whole
                    // placeholder with this result, the placeholder's prefix and suffix text
                    // vanish too.
                    return string.Empty;
            }
        }
    }
}
