/*
 * Holds fixed lists that pair each grouping or sorting enum value for the artist and album views
 * with a translated display name. Every label comes from TranslationHelper.GetString, keyed by a
 * string that usually matches the enum member's name but not always (PartOfSeries uses "Series" in
 * the album group list, AlbumRating uses "Rating"). The lists are static field initializers, so
 * all lookups run once, when the class is first used, and each stored DisplayName is the string
 * returned at that moment. Entry order is the order anyone enumerating a list will see, with None
 * first in every list that has it.
 */
using System.Collections.Generic;
using Helium.App.Helpers;
using Helium.App.Models.Templates;
using Helium.App.Models.Types;

namespace Helium.App.Features.Options.Views;

/// <summary>
/// Only static readonly List fields live here, so every caller shares the same list instances. The
/// readonly modifier stops a field from being pointed at a different list, but the List itself
/// stays mutable, so an Add, Remove or reorder made anywhere is seen by every other user for the
/// rest of the process. Code that needs its own ordering or filtering should copy a list first.
/// Because the fields are initialized in textual order when the type is first touched, a GetString
/// call that throws here would surface as a type initialization failure on any field access, not
/// just the one being read.
/// </summary>
public static class OptionViewContentTypes
{
    /// <summary>
    /// Group choices for the artist view. None comes first with an empty label, so a list bound to
    /// these entries shows a blank row for "no grouping". Rating is labelled with the "Rating"
    /// key, while the sub-group list uses "Preference" for the same kind of field.
    /// </summary>
    public static readonly List<ArtistGroupContainer> ArtistGroupContainers =
    [
        new() {GroupField = ArtistGroupModes.None, DisplayName = string.Empty},
        new() {GroupField = ArtistGroupModes.ArtistLetter, DisplayName = TranslationHelper.GetString("ArtistLetter")},
        new() {GroupField = ArtistGroupModes.Country, DisplayName = TranslationHelper.GetString("Country")},
        new() {GroupField = ArtistGroupModes.Disbanded, DisplayName = TranslationHelper.GetString("Disbanded")},
        new() {GroupField = ArtistGroupModes.Formed, DisplayName = TranslationHelper.GetString("Formed")},
        new()
        {
            GroupField = ArtistGroupModes.Rating, DisplayName = TranslationHelper.GetString("Rating")
        },
        new()
        {
            GroupField = ArtistGroupModes.TotalItems, DisplayName = TranslationHelper.GetString("TotalItems")
        }
    ];

    /// <summary>
    /// Sub-group choices for the artist view, 19 entries: Custom1 to Custom10, then Genre, Mood,
    /// Publisher, PartOfSeries, Preference, ReleaseType, ReleaseYear, Situation and Tempo. Unlike
    /// the group lists there is no None entry, so index 0 is Custom1 and a list bound here has no
    /// blank row. The rating-like field is labelled with the "Preference" key rather than "Rating",
    /// and PartOfSeries is labelled "PartOfSeries" while the album group list labels the same idea
    /// "Series". Each Custom entry uses a separate translation key, so renaming one custom field's
    /// label means changing that key's translation, not this list.
    /// </summary>
    public static readonly List<ArtistSubGroupContainer> ArtistSubGroupContainers =
    [
        new() {GroupField = ArtistSubGroup.Custom1, DisplayName = TranslationHelper.GetString("Custom1")},
        new() {GroupField = ArtistSubGroup.Custom2, DisplayName = TranslationHelper.GetString("Custom2")},
        new() {GroupField = ArtistSubGroup.Custom3, DisplayName = TranslationHelper.GetString("Custom3")},
        new() {GroupField = ArtistSubGroup.Custom4, DisplayName = TranslationHelper.GetString("Custom4")},
        new() {GroupField = ArtistSubGroup.Custom5, DisplayName = TranslationHelper.GetString("Custom5")},
        new() {GroupField = ArtistSubGroup.Custom6, DisplayName = TranslationHelper.GetString("Custom6")},
        new() {GroupField = ArtistSubGroup.Custom7, DisplayName = TranslationHelper.GetString("Custom7")},
        new() {GroupField = ArtistSubGroup.Custom8, DisplayName = TranslationHelper.GetString("Custom8")},
        new() {GroupField = ArtistSubGroup.Custom9, DisplayName = TranslationHelper.GetString("Custom9")},
        new() {GroupField = ArtistSubGroup.Custom10, DisplayName = TranslationHelper.GetString("Custom10")},
        new() {GroupField = ArtistSubGroup.Genre, DisplayName = TranslationHelper.GetString("Genre")},
        new() {GroupField = ArtistSubGroup.Mood, DisplayName = TranslationHelper.GetString("Mood")},
        new() {GroupField = ArtistSubGroup.Publisher, DisplayName = TranslationHelper.GetString("Publisher")},
        new()
        {
            GroupField = ArtistSubGroup.PartOfSeries, DisplayName = TranslationHelper.GetString("PartOfSeries")
        },
        new() {GroupField = ArtistSubGroup.Preference, DisplayName = TranslationHelper.GetString("Preference")},
        new()
        {
            GroupField = ArtistSubGroup.ReleaseType, DisplayName = TranslationHelper.GetString("ReleaseType")
        },
        new()
        {
            GroupField = ArtistSubGroup.ReleaseYear, DisplayName = TranslationHelper.GetString("ReleaseYear")
        },
        new() {GroupField = ArtistSubGroup.Situation, DisplayName = TranslationHelper.GetString("Situation")},
        new() {GroupField = ArtistSubGroup.Tempo, DisplayName = TranslationHelper.GetString("Tempo")}
    ];

    /// <summary>
    /// Group choices for the album view, with None first and an empty label. Rating is labelled
    /// "Rating" as in the artist group list.
    /// </summary>
    public static readonly List<AlbumGroupContainer> AlbumGroupContainers =
    [
        new() {GroupField = AlbumGroupModes.None, DisplayName = string.Empty},
        new() {GroupField = AlbumGroupModes.AddedDate, DisplayName = TranslationHelper.GetString("AddedDate")},
        new()
        {
            GroupField = AlbumGroupModes.AlbumArtist,
            DisplayName = TranslationHelper.GetString("AlbumArtist")
        },
        new()
        {
            GroupField = AlbumGroupModes.Collection,
            DisplayName = TranslationHelper.GetString("AlbumCollection")
        },
        new()
        {
            GroupField = AlbumGroupModes.AlbumLetter,
            DisplayName = TranslationHelper.GetString("AlbumLetter")
        },
        new()
        {
            GroupField = AlbumGroupModes.AlbumVersion,
            DisplayName = TranslationHelper.GetString("AlbumVersion")
        },
        new() {GroupField = AlbumGroupModes.Genre, DisplayName = TranslationHelper.GetString("Genre")},
        new() {GroupField = AlbumGroupModes.Label, DisplayName = TranslationHelper.GetString("Label")},
        new() {GroupField = AlbumGroupModes.Rating, DisplayName = TranslationHelper.GetString("Rating")},
        new()
        {
            GroupField = AlbumGroupModes.ReleaseType,
            DisplayName = TranslationHelper.GetString("ReleaseType")
        },
        new()
        {
            GroupField = AlbumGroupModes.ReleaseYear,
            DisplayName = TranslationHelper.GetString("ReleaseYear")
        },
        new() {GroupField = AlbumGroupModes.PartOfSeries, DisplayName = TranslationHelper.GetString("Series")},
        new() {GroupField = AlbumGroupModes.TotalItems, DisplayName = TranslationHelper.GetString("TotalItems")}
    ];

    /// <summary>
    /// Sort choices for the album view. The first entry is always None with a "NoSorting" label,
    /// unlike the group lists where None has an empty label. AlbumRating shows "Rating" and
    /// TotalTracks shows "TotalTracks".
    /// </summary>
    public static readonly List<AlbumSortItemContainer> AlbumItems =
    [
        new() {SortField = AlbumViewSortFields.None, DisplayName = TranslationHelper.GetString("NoSorting")},
        new() {SortField = AlbumViewSortFields.AddedDate, DisplayName = TranslationHelper.GetString("AddedDate")},
        new() {SortField = AlbumViewSortFields.Album, DisplayName = TranslationHelper.GetString("Album")},
        new() {SortField = AlbumViewSortFields.AlbumRating, DisplayName = TranslationHelper.GetString("Rating")},
        new()
        {
            SortField = AlbumViewSortFields.Artist, DisplayName = TranslationHelper.GetString("Artist")
        },
        new() {SortField = AlbumViewSortFields.AlbumVersion, DisplayName = TranslationHelper.GetString("AlbumVersion")},
        new()
        {
            SortField = AlbumViewSortFields.Label, DisplayName = TranslationHelper.GetString("Label")
        },
        new()
        {
            SortField = AlbumViewSortFields.ReleaseType, DisplayName = TranslationHelper.GetString("ReleaseType")
        },
        new()
        {
            SortField = AlbumViewSortFields.ReleaseYear, DisplayName = TranslationHelper.GetString("ReleaseYear")
        },
        new()
        {
            SortField = AlbumViewSortFields.TotalTracks, DisplayName = TranslationHelper.GetString("TotalTracks")
        },
        new()
        {
            SortField = AlbumViewSortFields.TotalLength,
            DisplayName = TranslationHelper.GetString("TotalLength")
        }
    ];

    /// <summary>
    /// Same choices as AlbumItems plus RecordingYear, which appears only in this list and sits
    /// between ReleaseType and ReleaseYear. A sort mode added to one album list is not added to the
    /// other, so both need updating when a mode applies to albums everywhere.
    /// </summary>
    public static readonly List<AlbumSortItemContainer> ArtistAlbumItems =
    [
        new() {SortField = AlbumViewSortFields.None, DisplayName = TranslationHelper.GetString("NoSorting")},
        new() {SortField = AlbumViewSortFields.AddedDate, DisplayName = TranslationHelper.GetString("AddedDate")},
        new() {SortField = AlbumViewSortFields.Album, DisplayName = TranslationHelper.GetString("Album")},
        new() {SortField = AlbumViewSortFields.AlbumRating, DisplayName = TranslationHelper.GetString("Rating")},
        new()
        {
            SortField = AlbumViewSortFields.Artist, DisplayName = TranslationHelper.GetString("Artist")
        },
        new() {SortField = AlbumViewSortFields.AlbumVersion, DisplayName = TranslationHelper.GetString("AlbumVersion")},
        new()
        {
            SortField = AlbumViewSortFields.Label, DisplayName = TranslationHelper.GetString("Label")
        },
        new()
        {
            SortField = AlbumViewSortFields.ReleaseType, DisplayName = TranslationHelper.GetString("ReleaseType")
        },
        new()
        {
            SortField = AlbumViewSortFields.RecordingYear, DisplayName = TranslationHelper.GetString("RecordingYear")
        },
        new()
        {
            SortField = AlbumViewSortFields.ReleaseYear, DisplayName = TranslationHelper.GetString("ReleaseYear")
        },
        new()
        {
            SortField = AlbumViewSortFields.TotalTracks, DisplayName = TranslationHelper.GetString("TotalTracks")
        },
        new()
        {
            SortField = AlbumViewSortFields.TotalLength,
            DisplayName = TranslationHelper.GetString("TotalLength")
        }
    ];

    /// <summary>
    /// Sort choices for the artist view. TotalTracks is labelled "TotalTracks", matching the album
    /// lists' count entry rather than the "TotalItems" label used in the group lists.
    /// </summary>
    public static readonly List<ArtistSortItemContainer> ArtistItems =
    [
        new() {SortField = ArtistViewSortFields.None, DisplayName = TranslationHelper.GetString("NoSorting")},
        new() {SortField = ArtistViewSortFields.ArtistName, DisplayName = TranslationHelper.GetString("Artist")},
        new() {SortField = ArtistViewSortFields.Rating, DisplayName = TranslationHelper.GetString("Rating")},
        new()
        {
            SortField = ArtistViewSortFields.TotalTracks, DisplayName = TranslationHelper.GetString("TotalTracks")
        }
    ];
}
