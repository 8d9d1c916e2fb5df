/*
 * Turns an album display field into three separate answers: how a template should render it (plain
 * text, or a link to an artist, label or year), the text taken from a given album, and the caption
 * for it. The three switches are independent lookups keyed on the same enum value and share no
 * state, so they can be called in any order. A value without a case falls to the default branch,
 * which gives Text or an empty string. A field added to the enum therefore needs a case in each
 * switch to show anything.
 */
using Helium.App.Models.Templates;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.Models
{
    public static class AlbumViewTemplateHelpers
    {
        /// <summary>
        /// Only Artist, Label and the two year fields become links. Every other value is rendered
        /// as Text, including one with no case here such as ReleaseType.
        /// </summary>
        public static AlbumTemplateFieldTypes GetFieldType(AlbumVisualFields f)
        {
            switch (f)
            {
                case AlbumVisualFields.AddedDate: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.Album: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.Artist: return AlbumTemplateFieldTypes.ArtistLink;
                case AlbumVisualFields.AlbumSubtitle: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.PartOfSeries: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.Label: return AlbumTemplateFieldTypes.LabelLink;
                case AlbumVisualFields.ReleaseYear: return AlbumTemplateFieldTypes.YearLink;
                case AlbumVisualFields.TotalLength: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.TotalCds: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.TotalTracks: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.TotalSize: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.AlbumVersion: return AlbumTemplateFieldTypes.Text;
                case AlbumVisualFields.RecordingYear: return AlbumTemplateFieldTypes.YearLink;
                default: return AlbumTemplateFieldTypes.Text;
            }
        }

        /// <summary>
        /// String properties are returned as they are, so an unset one may reach the caller as
        /// null. Only the RecordingYear and default branches substitute an empty string.
        /// </summary>
        public static string ContentByField(AlbumVisualFields f, HeliumAlbum album)
        {
            switch (f)
            {
                // Taking .Date drops the time of day, and the fixed pattern gives a four-digit
                // year, a two-digit month and a two-digit day separated by dashes.
                case AlbumVisualFields.AddedDate: return album.AddedDate.Date.ToString("yyyy-MM-dd");
                case AlbumVisualFields.Album: return album.AggregatedAlbumName;
                case AlbumVisualFields.Artist: return album.AlbumArtist;
                case AlbumVisualFields.AlbumSubtitle: return album.AlbumSubtitle;
                case AlbumVisualFields.PartOfSeries: return album.PartOfSeries;
                case AlbumVisualFields.Label: return album.AlbumLabel;
                case AlbumVisualFields.ReleaseYear: return album.ReleaseYear.ToString();
                case AlbumVisualFields.TotalLength: return TalrofenHelpers.FormatTime(album.TotalLength, false);
                case AlbumVisualFields.TotalCds: return album.TotalCds.ToString();
                // The TotalTracks field is filled from the album's TotalItems property.
                case AlbumVisualFields.TotalTracks: return album.TotalItems.ToString();
                case AlbumVisualFields.TotalSize: return album.TotalSize.ToString();
                case AlbumVisualFields.AlbumVersion: return album.AlbumVersion;
                // ReleaseType has content here, but it has no caption in VisualFieldToString and
                // no explicit type in GetFieldType, so it gets an empty caption and Text
                // rendering.
                case AlbumVisualFields.ReleaseType: return album.ReleaseTypeString;
                case AlbumVisualFields.RecordingYear: {
                    // A recording year of zero or below is shown as blank, so 0 gives an empty
                    // string while 1999 gives "1999". ReleaseYear has no such check, so a 0 there
                    // prints as "0".
                    if(album.RecordingYear > 0) return album.RecordingYear.ToString();
                    return string.Empty;
                }
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Each field gets a fixed English caption. The default returns an empty string, which is
        /// what ReleaseType and any other unlisted value receive.
        /// </summary>
        public static string VisualFieldToString(AlbumVisualFields f)
        {
            switch (f)
            {
                case AlbumVisualFields.AddedDate: return "Added date";
                case AlbumVisualFields.Album: return "Album";
                case AlbumVisualFields.Artist: return "Artist";
                case AlbumVisualFields.AlbumSubtitle: return "Album subtitle";
                case AlbumVisualFields.PartOfSeries: return "Part of series";
                case AlbumVisualFields.Label: return "Label";
                case AlbumVisualFields.ReleaseYear: return "Release year";
                case AlbumVisualFields.TotalLength: return "Total length";
                case AlbumVisualFields.TotalCds: return "Total Cds";
                case AlbumVisualFields.TotalTracks: return "Total tracks";
                case AlbumVisualFields.TotalSize: return "Total size";
                case AlbumVisualFields.AlbumVersion: return "Album version";
                case AlbumVisualFields.RecordingYear: return "Recording year";
                default: return string.Empty;
            }
        }
    }
}
