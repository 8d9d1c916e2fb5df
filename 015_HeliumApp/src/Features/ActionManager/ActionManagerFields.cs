/*
 * Builds the fixed table of tag fields, each pairing an ActionManagerFieldType with a readable
 * display name and a script name. The constructor fills Fields with 64 entries in a set order,
 * starting with Rating and ending with Temperature, and anything that enumerates the list sees
 * that order. Each entry's ScriptName is the name of its FieldType member, while DisplayName is
 * free text, so the two can differ widely, as with Popularity, whose ScriptName is Obscure, and
 * Pictures, whose ScriptName is Pics. Only four entries are read-only: Rating, Popularity, Acoust
 * Id and Quality.
 */
using System.Collections.Generic;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Holds the catalogue as a plain list with no lookup by field type, so finding the entry for a
/// given ActionManagerFieldType or ScriptName means scanning Fields. As built, no FieldType and no
/// ScriptName appears twice, so such a scan finds at most one match unless the list is later edited
/// to hold duplicates.
/// </summary>
public class ActionManagerFields
{
    /// <summary>
    /// Every instance builds a fresh list of fresh ActionManagerField objects, so changing CanEdit,
    /// IsVisible or a name on one instance's entries leaves other instances untouched, and each
    /// construction starts again from these values. Most entries set only CanEdit, DisplayName,
    /// FieldType and ScriptName, so CanDelete and IsVisible keep their property defaults of true.
    /// </summary>
    public ActionManagerFields()
    {
        // Entries run Rating, Artist, Album and Title, then genre, the two years, subtitle, remix,
        // Bpm, track and CD numbering, Tempo through Situation, the three sort orders, Comment
        // through Conductor, Custom 1 to Custom 10, and finally Album artist through Temperature.
        // From Custom 3 on, ScriptName is set before FieldType rather than after; the order inside
        // an initializer has no effect here because every property is a plain auto-property.
        Fields =
        [
            new ActionManagerField
            {
                // Rating is one of four entries with CanEdit false, together with Popularity,
                // Acoust Id and Quality; every other entry sets it true. Those four still get
                // CanDelete and IsVisible true from the defaults, so this table marks them neither
                // hidden nor undeletable, only not editable.
                CanEdit = false,
                DisplayName = "Rating",
                FieldType = ActionManagerFieldType.Rating,
                ScriptName = "Rating"
            },

            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Artist",
                FieldType = ActionManagerFieldType.Artist,
                ScriptName = "Artist"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album",
                FieldType = ActionManagerFieldType.Album,
                ScriptName = "Album"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Title",
                FieldType = ActionManagerFieldType.Title,
                ScriptName = "Title"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Genre",
                FieldType = ActionManagerFieldType.Genre,
                ScriptName = "Genre"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Release year",
                FieldType = ActionManagerFieldType.ReleaseYear,
                ScriptName = "ReleaseYear"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Recording year",
                FieldType = ActionManagerFieldType.RecordingYear,
                ScriptName = "RecordingYear"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Subtitle",
                FieldType = ActionManagerFieldType.Subtitle,
                ScriptName = "Subtitle"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Remix",
                FieldType = ActionManagerFieldType.Remix,
                ScriptName = "Remix"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Bpm",
                FieldType = ActionManagerFieldType.Bpm,
                ScriptName = "Bpm"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Current track",
                FieldType = ActionManagerFieldType.CurrentTrack,
                ScriptName = "CurrentTrack"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Total tracks",
                FieldType = ActionManagerFieldType.TotalTracks,
                ScriptName = "TotalTracks"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Current CD",
                FieldType = ActionManagerFieldType.CurrentCd,
                ScriptName = "CurrentCd"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Total CDs",
                FieldType = ActionManagerFieldType.TotalCds,
                ScriptName = "TotalCds"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Tempo",
                FieldType = ActionManagerFieldType.Tempo,
                ScriptName = "Tempo"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Mood",
                FieldType = ActionManagerFieldType.Mood,
                ScriptName = "Mood"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Preference",
                FieldType = ActionManagerFieldType.Preference,
                ScriptName = "Preference"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Situation",
                FieldType = ActionManagerFieldType.Situation,
                ScriptName = "Situation"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Artist sort order",
                FieldType = ActionManagerFieldType.ArtistSortOrder,
                ScriptName = "ArtistSortOrder"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Title sort order",
                FieldType = ActionManagerFieldType.TitleSortOrder,
                ScriptName = "TitleSortOrder"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album sort order",
                FieldType = ActionManagerFieldType.AlbumSortOrder,
                ScriptName = "AlbumSortOrder"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Comment",
                FieldType = ActionManagerFieldType.Comment,
                ScriptName = "Comment"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Composer",
                FieldType = ActionManagerFieldType.Composer,
                ScriptName = "Composer"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Copyright",
                FieldType = ActionManagerFieldType.Copyright,
                ScriptName = "Copyright"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "EncodedBy",
                FieldType = ActionManagerFieldType.EncodedBy,
                ScriptName = "EncodedBy"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Media",
                FieldType = ActionManagerFieldType.Media,
                ScriptName = "Media"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Produced",
                FieldType = ActionManagerFieldType.Produced,
                ScriptName = "Produced"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Publisher",
                FieldType = ActionManagerFieldType.Publisher,
                ScriptName = "Publisher"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Software settings",
                FieldType = ActionManagerFieldType.SoftwareSettings,
                ScriptName = "SoftwareSettings"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Lyricist",
                FieldType = ActionManagerFieldType.Lyricist,
                ScriptName = "Lyricist"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album subtitle",
                FieldType = ActionManagerFieldType.AlbumSubtitle,
                ScriptName = "AlbumSubtitle"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Language",
                FieldType = ActionManagerFieldType.Language,
                ScriptName = "Language"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Org artist",
                FieldType = ActionManagerFieldType.OrgArtist,
                ScriptName = "OrgArtist"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Org title",
                FieldType = ActionManagerFieldType.OrgTitle,
                ScriptName = "OrgTitle"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Org lyricist",
                FieldType = ActionManagerFieldType.OrgLyricist,
                ScriptName = "OrgLyricist"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Org year",
                FieldType = ActionManagerFieldType.OrgYear,
                ScriptName = "OrgYear"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Pictures",
                FieldType = ActionManagerFieldType.Pics,
                ScriptName = "Pics"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Band/orchestra",
                FieldType = ActionManagerFieldType.BandOrchestra,
                ScriptName = "BandOrchestra"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Conductor",
                FieldType = ActionManagerFieldType.Conductor,
                ScriptName = "Conductor"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 1",
                FieldType = ActionManagerFieldType.Custom1,
                ScriptName = "Custom1"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 2",
                FieldType = ActionManagerFieldType.Custom2,
                ScriptName = "Custom2"
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 3",
                ScriptName = "Custom3",
                FieldType = ActionManagerFieldType.Custom3
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 4",
                ScriptName = "Custom4",
                FieldType = ActionManagerFieldType.Custom4
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 5",
                ScriptName = "Custom5",
                FieldType = ActionManagerFieldType.Custom5
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 6",
                ScriptName = "Custom6",
                FieldType = ActionManagerFieldType.Custom6
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 7",
                ScriptName = "Custom7",
                FieldType = ActionManagerFieldType.Custom7
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 8",
                ScriptName = "Custom8",
                FieldType = ActionManagerFieldType.Custom8
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 9",
                ScriptName = "Custom9",
                FieldType = ActionManagerFieldType.Custom9
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Custom 10",
                ScriptName = "Custom10",
                FieldType = ActionManagerFieldType.Custom10
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album artist",
                ScriptName = "AlbumArtist",
                FieldType = ActionManagerFieldType.AlbumArtist
            },
            new ActionManagerField
            {
                CanEdit = false,
                DisplayName = "Popularity",
                ScriptName = "Obscure",
                FieldType = ActionManagerFieldType.Obscure
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Isrc",
                ScriptName = "Isrc",
                FieldType = ActionManagerFieldType.Isrc
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Initial key",
                ScriptName = "InitialKey",
                FieldType = ActionManagerFieldType.InitialKey
            },
            new ActionManagerField
            {
                CanEdit = false,
                DisplayName = "Acoust Id",
                ScriptName = "AcoustId",
                FieldType = ActionManagerFieldType.AcoustId
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album artist sort order",
                ScriptName = "AlbumArtistSortOrder",
                FieldType = ActionManagerFieldType.AlbumArtistSortOrder
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Album version",
                ScriptName = "AlbumVersion",
                FieldType = ActionManagerFieldType.AlbumVersion
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Part of series",
                ScriptName = "PartOfSeries",
                FieldType = ActionManagerFieldType.PartOfSeries
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Lyrics",
                ScriptName = "Lyrics",
                FieldType = ActionManagerFieldType.Lyrics
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Grouping",
                ScriptName = "Grouping",
                FieldType = ActionManagerFieldType.Grouping
            },
            new ActionManagerField
            {
                CanEdit = false,
                DisplayName = "Quality",
                ScriptName = "Quality",
                FieldType = ActionManagerFieldType.Quality
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Biography",
                ScriptName = "Biography",
                FieldType = ActionManagerFieldType.Biography
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Catalog number",
                ScriptName = "CatalogNumber",
                FieldType = ActionManagerFieldType.CatalogNumber
            },
            new ActionManagerField
            {
                CanEdit = true,
                DisplayName = "Release type",
                ScriptName = "ReleaseType",
                FieldType = ActionManagerFieldType.ReleaseType
            },
            new ActionManagerField
            {
                CanEdit = true,
                CanDelete = true,
                DisplayName = "Temperature",
                ScriptName = "Temperature",
                FieldType = ActionManagerFieldType.Temperature,
                IsVisible = true
            }
        ];
    }

    /// <summary>
    /// Unlike the engine's AvailableActions, this property has a public setter, so callers may swap
    /// in a whole different list as well as edit the existing one. The last entry, Temperature,
    /// sets CanDelete and IsVisible explicitly, to the same true values the defaults give, so it
    /// ends up flagged like every other editable entry.
    /// </summary>
    public List<ActionManagerField> Fields { get; set; }
}
