/*
 * Splits a text value into the title, artist, remix or subtitle fields of one tag row, or runs an
 * artist-extraction helper over selected rows. GenericExtract first applies a ResultSet the caller
 * has already matched. When there is none, or it did not match, it tries a fixed pattern or split
 * for the Subtitle, ArtistSlashTitle, Remix and RemixSubtitle modes. Every title or artist it
 * writes is also passed to TagEditorUtils.AutoAdjustSortOrder, so the row's sort fields follow the
 * new value.
 */
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.Core.Utils.Extensions;
using Helium.FilenameToTag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Helium.App.Features.TagEditor;

public static class ExtractService
{
    /// <summary>
    /// The multipleArtists object passed in is filled and then assigned to the row as that same
    /// reference, not copied.
    /// </summary>
    public static void GenericExtract(ExtractModes extractMode, TagItem item, ResultSet? res,
        MultipleArtists multipleArtists, StringToTag stringToTagEngine, string data)
    {
        if (res is { Match: true })
        {
            switch (extractMode)
            {
                // A matched result for a mode not listed here changes nothing and also skips the
                // fallback patterns below.
                default:
                    return;
                case ExtractModes.Remix:
                    item.Title = res.Title;
                    item.Remix = res.Remix;
                    TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                    return;
                case ExtractModes.Subtitle:
                    item.Title = res.Title;
                    item.Subtitle = res.Subtitle;
                    TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                    return;
                case ExtractModes.RemixSubtitle:
                    item.Title = res.Title;
                    item.Remix = res.Remix;
                    item.Subtitle = res.Subtitle;
                    TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                    return;
                case ExtractModes.ArtistDashTitle:
                case ExtractModes.ArtistSlashTitle:
                case ExtractModes.TitleDashArtist:
                case ExtractModes.TitleSlashArtist:
                    item.Title = res.Title;
                    item.Artist = res.Artist;
                    multipleArtists.Populate(res.Artist, res.Artist, string.Empty);
                    item.MultipleArtists = multipleArtists;
                    TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                    TagEditorUtils.AutoAdjustSortOrder("TE_ARTIST", res.Artist, item);
                    return;
                case ExtractModes.ArtistTitleFeat:
                {
                    item.Title = res.Title;
                    item.Artist = res.Artist;

                    // Removing "feat." before "feat" (and "ft." before "ft") takes the dot along
                    // with the word: "feat. Someone" becomes " Someone", while the reverse order
                    // would leave ". Someone".
                    var featuredArtist = res.FeaturedArtist
                        .ReplaceInsensitive("feat.", "", StringComparison.CurrentCultureIgnoreCase)
                        .ReplaceInsensitive("feat", "", StringComparison.CurrentCultureIgnoreCase)
                        .ReplaceInsensitive("ft.", "", StringComparison.CurrentCultureIgnoreCase)
                        .ReplaceInsensitive("ft", "", StringComparison.CurrentCultureIgnoreCase);

                    multipleArtists.Populate(res.Artist, res.Artist, string.Empty);
                    // The main artist is entered first, and the featured artist is appended with
                    // the function "ft.".
                    multipleArtists.AddItem("ft.", featuredArtist, "", "");
                    item.MultipleArtists = multipleArtists;
                    TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                    TagEditorUtils.AutoAdjustSortOrder("TE_ARTIST", res.Artist, item);
                    return;
                }
            }
        }

        // This is reached only when no matched result was given; each mode tries its own pattern
        // on the raw data, and a miss leaves the row unchanged.
        if (extractMode == ExtractModes.Subtitle)
        {
            // The pattern takes the text in square brackets at the end as the subtitle and the
            // text before it as the title.
            res = stringToTagEngine.GetResultSet("{{title}} [{{subtitle}}]", data, true, true);
            if (res is { Match: true })
            {
                item.Title = res.Title;
                item.Subtitle = res.Subtitle;
                TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                return;
            }
        }
        else if (extractMode == ExtractModes.ArtistSlashTitle)
        {
            // The split happens at the first slash only: "A / B / C" gives artist "A" and title "B
            // / C", and a trailing slash leaves an empty title.
            var i = data.IndexOf("/", StringComparison.InvariantCultureIgnoreCase);
            if (i != -1)
            {
                var art = data[..i].Trim();
                var tit = data[(i + 1)..].Trim();
                item.Title = tit;
                item.Artist = art;
                multipleArtists.Populate(art, art, string.Empty);
                item.MultipleArtists = multipleArtists;
                TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", tit, item);
                TagEditorUtils.AutoAdjustSortOrder("TE_ARTIST", art, item);
                return;
            }
        }
        else if (extractMode == ExtractModes.Remix)
        {
            res = stringToTagEngine.GetResultSet("{{title}} [{{remix}}]", data, true, true);
            if (res is { Match: true })
            {
                item.Title = res.Title;
                item.Remix = res.Remix;
                TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
                return;
            }
        }
        else if (extractMode == ExtractModes.RemixSubtitle)
        {
            // This expects the remix in round brackets followed by the subtitle in square
            // brackets, as in "Song (Club Mix) [Live]".
            res = stringToTagEngine.GetResultSet("{{title}} ({{remix}}) [{{subtitle}}]", data, true, true);
            if (res is { Match: true })
            {
                item.Title = res.Title;
                item.Remix = res.Remix;
                item.Subtitle = res.Subtitle;
                TagEditorUtils.AutoAdjustSortOrder("TE_TITLE", res.Title, item);
            }
        }
    }
    
    /// <summary>
    /// For each selected row, reads the named string property, runs the helper on it, and writes
    /// the result to Artist and to a new MultipleArtists.
    /// </summary>
    public static void ExecuteExtractMultipleArtists(List<int> selectedRows,
        ObservableCollection<TagItem>? tags, string cell,
        IExtractArtistHelper extractArtistHelper)
    {
        foreach (var rowIndex in selectedRows)
        {
            // Indexes outside the collection are skipped rather than throwing.
            if (rowIndex >= 0 && rowIndex < tags.Count)
            {
                var row = tags[rowIndex];
                var data = (string)ObjectHelpers.GetPropValue(row, cell);
                // This is return, not continue: reaching a row whose Artist already has multiple
                // artists ends the whole loop, so later selected rows are left as they are.
                if (cell == "Artist" && row.HasMultipleArtists)
                {
                    return;
                }

                // The helper keeps its result in FullString and FullStringForSave, so both are
                // read right after this call, before the next row reuses the helper.
                extractArtistHelper.PerformExtraction(data);
                // Artist is overwritten whichever column was read as the source.
                row.Artist = extractArtistHelper.FullString;
                var newMa = new MultipleArtists();
                newMa.Populate(extractArtistHelper.FullString,
                    extractArtistHelper.FullString,
                    extractArtistHelper.FullStringForSave);
                row.MultipleArtists = newMa;
            }
        }
    }
}
