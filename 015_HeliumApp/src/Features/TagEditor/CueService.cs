/*
 * Reads a CUE sheet and rebuilds the tag grid with one selected row per track, taking offsets,
 * lengths and numbering from the sheet. Artist and title come from each track, and album and album
 * artist from the sheet's main entries. Each of these can be passed through the word
 * replacer/capitalizer using that field's capitalization setting. If the sheet cannot be read, a
 * message is shown and the collection is left empty.
 */
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Models.Classes;
using Helium.App.Types;
using Helium.Core.Utils.Extensions;
using System;
using System.Collections.ObjectModel;

namespace Helium.App.Features.TagEditor;

public static class CueService
{
    /// <summary>
    /// This is static readonly, so the setting is read once, when the class is first used; turning
    /// the capitalizer on or off later does not change what this class does.
    /// </summary>
    private static readonly bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;

    public static void AddTracksFromCueFile(string filename, string sourceFile, ObservableCollection<TagItem> tags)
    {
        // The rows are cleared before reading, so a CUE file that fails to load leaves the grid
        // empty rather than holding the old rows.
        tags.Clear();

        var cueFileReader = new CueFileReader();
        try
        {
            cueFileReader.ReadCueFile(filename, sourceFile);
        }
        catch (Exception e)
        {
            MessageBoxWindow.ShowMessage($"Unable to read CUE file: {e.Message}", "");
            return;
        }

        // Track numbers start at one, while Row is the zero-based grid index, so the third track
        // gets CurrentTrack 3 and Row 2.
        var tracks = 1;
        var wordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;

        foreach (var track in cueFileReader.Tracks)
        {
            // EndOffset is start plus length: a track at offset 180 with length 240 ends at 420.
            var newTagItem = new TagItem
            {
                MultipleArtists = new Abstractions.Models.MultipleArtists(),
                EndOffset = track.Offset + track.TrackLength,
                StartOffset = track.Offset,
                TrackLength = track.TrackLength,
                CurrentTrack = tracks,
                TotalTracks = cueFileReader.Tracks.Count,
                Filename = "1.mp3",
                IsSelected = true,
                Row = tracks - 1
            };

            var capitalize = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST");
            var cap = _useCapitalizer
                ? wordReplacerCapitalizer.Process(track.Artist, capitalize)
                : track.Artist;
            newTagItem.Artist = cap;

            capitalize = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_TITLE");
            newTagItem.Title = _useCapitalizer ? wordReplacerCapitalizer.Process(track.Title, capitalize) : track.Title;

            capitalize = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ALBUM");
            newTagItem.Album = _useCapitalizer
                ? wordReplacerCapitalizer.Process(cueFileReader.MainTitle, capitalize)
                : cueFileReader.MainTitle;

            capitalize = CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ALBUMARTIST");
            newTagItem.AlbumArtist = _useCapitalizer
                ? wordReplacerCapitalizer.Process(cueFileReader.MainArtist, capitalize)
                : cueFileReader.MainArtist;

            // The capitalized artist also serves as the sort order of the single artist entry.
            newTagItem.MultipleArtists.Populate(cap, cap, string.Empty);
            tags.Add(newTagItem);
            ++tracks;
        }
    }
}
