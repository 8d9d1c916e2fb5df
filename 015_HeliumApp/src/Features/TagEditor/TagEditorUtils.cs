using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Types;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using ZalreLia.TagFormats.ID3v2;

namespace Helium.App.Features.TagEditor;

/// <summary>
/// Row rules of the tag editor grid shared by its services: sort orders, dates, cell kinds and plug-in ids.
/// </summary>
public static class TagEditorUtils
{
    private static readonly HashSet<string> NumericCells =
    [
        "ReleaseYear", "RecordingYear", "OrgYear", "CurrentTrack", "TotalTracks", "CurrentCd", "TotalCds", "Bpm",
        "Temperature"
    ];

    private static readonly HashSet<string> ReadonlyCells = ["Filename", "FilenameOnly", "TrackLength"];

    /// <summary>
    /// With auto sort order on, the four sort-order fields are made again from their fields.
    /// </summary>
    public static void AdjustSortOrder(TagItem item, bool autoSetSortOrder)
    {
        if (!autoSetSortOrder) return;
        item.TitleSortOrder = SortOrderHelper.GetSortOrder(item.Title);
        item.ArtistSortOrder = SortOrderHelper.GetSortOrder(item.Artist);
        item.AlbumSortOrder = SortOrderHelper.GetSortOrder(item.Album);
        item.AlbumArtistSortOrder = SortOrderHelper.GetSortOrder(item.AlbumArtist);
    }

    /// <summary>
    /// With the auto sort order setting on, the sort order of the field of that tag-editor key follows the value.
    /// </summary>
    public static void AutoAdjustSortOrder(string tag, string value, TagItem item)
    {
        if (!HeliumGlobal.Instance.AutoSetSortOrder) return;
        var sortOrder = SortOrderHelper.GetSortOrder(value);
        switch (tag)
        {
            case "TE_TITLE":
                item.TitleSortOrder = sortOrder;
                break;
            case "TE_ARTIST":
                item.ArtistSortOrder = sortOrder;
                break;
            case "TE_ALBUM":
                item.AlbumSortOrder = sortOrder;
                break;
            case "TE_ALBUMARTIST":
                item.AlbumArtistSortOrder = sortOrder;
                break;
        }
    }

    public static void ApplyReleaseYear(TagItem item, int year, int month, int day)
    {
        item.ReleaseYear = year;
        item.RelDateMonth = month;
        item.RelDateDay = day;
    }

    public static void ApplyRecordingYear(TagItem item, int year, int month, int day)
    {
        item.RecordingYear = year;
        item.RecDateMonth = month;
        item.RecDateDay = day;
    }

    public static void ApplyOriginalYear(TagItem item, int year, int month, int day)
    {
        item.OrgYear = year;
        item.OrgDateMonth = month;
        item.OrgDateDay = day;
    }

    /// <summary>
    /// One grid line: line breaks become spaces; null becomes empty.
    /// </summary>
    public static string Flatten(string value)
    {
        return value?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ') ?? string.Empty;
    }

    public static bool IsNumericCell(string cell) => NumericCells.Contains(cell);

    public static bool IsReadonlyCell(string cell) => ReadonlyCells.Contains(cell);

    /// <summary>
    /// A plug-in's external id is kept in the row as a user text frame with the given description (replacing one
    /// of that description); a plug-in without the id leaves the row as it is.
    /// </summary>
    public static void SetIdValue(PluginTrackInformation track, PluginExternalIds id, TagItem item, string description)
    {
        if (track.ExternalIds == null || !track.ExternalIds.TryGetValue(id, out var value) || string.IsNullOrEmpty(value))
            return;
        var frames = item.Txxx ?? new List<Id3V2TXXXWXXXFrame>();
        var frame = frames.FirstOrDefault(x => string.Equals(x.Description, description, System.StringComparison.OrdinalIgnoreCase));
        if (frame == null)
            frames.Add(new Id3V2TXXXWXXXFrame("TXXX") { Description = description, Content = value });
        else
            frame.Content = value;
        item.Txxx = frames;
    }

    /// <summary>
    /// A plug-in's artist list as the tag's list, in OrderNumber order.
    /// </summary>
    public static MultipleArtists ToNativeMultipleArtists(List<PluginMultipleArtist> artists)
    {
        var result = new MultipleArtists();
        if (artists == null) return result;
        foreach (var artist in artists.OrderBy(x => x.OrderNumber))
        {
            result.AddItem(artist.ArtistFunction ?? string.Empty, artist.Artist, artist.ArtistSortOrder ?? string.Empty,
                artist.DiscogsArtistId);
        }
        return result;
    }
}
