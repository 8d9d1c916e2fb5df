/*
 * Copies downloaded plug-in track data into tag rows. SetPropertyDataFromPlugin does the work for
 * one row: a reflection pass copies same-named properties according to the merge mode, and then
 * duration, rating, popularity, external ids, credits and multiple artists are set by hand.
 * AddPluginTracks rebuilds the grid from a JSON snapshot and merges tracks into rows by position.
 * AddPluginTracksToEmptyGrid makes one new row per track, and AddPluginTracksFromCdRipper makes a
 * fixed number of rows and fills the leading ones. DownloadLyricsUsingScript fetches lyrics for
 * selected rows on a worker thread.
 */
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Core.Utils.Extensions;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Helium.App.Features.TagEditor;

public static class PluginService
{
    /// <summary>
    /// The merge mode governs only the reflection pass; the fields set after it follow their own
    /// rules.
    /// </summary>
    public static void SetPropertyDataFromPlugin(PluginTrackInformation downloadedTrack, TagItem track,
        PluginMergeMode pluginMergeMode)
    {
        // These names are skipped by the generic copy. Duration is converted in the loop's else
        // branch; Musicians, InvolvedPersons, MultipleArtists, Rating and Obscure are set after
        // the loop; TitleDisplay is not set at all.
        var skipProps = new List<string>
        {
            "Duration",
            "TitleDisplay",
            "Musicians",
            "InvolvedPersons",
            "MultipleArtists",
            "Rating",
            "Obscure"
        };

        // The loop reflects over the plug-in object's runtime type, and each property name is
        // looked up on the tag row by the same name.
        var properties = downloadedTrack.GetType().GetProperties();
        foreach (var prop in properties)
        {
            if (prop.CanRead)
            {
                var propName = prop.Name;
                if (!skipProps.Contains(propName))
                {
                    var pluginPropValue = prop.GetValue(downloadedTrack);
                    var tagItemPropValue = ObjectHelpers.GetPropValue(track, propName);
                    // KeepExisting fills only empty strings and ints of zero or less. Any other type,
                    // including a null current value, is overwritten.
                    switch (pluginMergeMode)
                    {
                        // Example: a tag string "Live" is kept over the plug-in's "Studio", but an
                        // empty string or an int of 0 takes the plug-in value.
                        case PluginMergeMode.KeepExisting:
                            switch (tagItemPropValue)
                            {
                                case string vString:
                                    if (string.IsNullOrEmpty(vString))
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;
                                case int vInt:
                                    if (vInt <= 0)
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;
                                default:
                                    ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    break;
                            }

                            break;

                        // The plugin value replaces the file value whenever it is non-empty or
                        // positive. This assumes the plugin property has the same type as the tag
                        // property, or the cast throws. Float (Bpm) arrives from plugins as text, so
                        // only a float plugin value is taken there.
                        case PluginMergeMode.Merge:
                            switch (tagItemPropValue)
                            {
                                case string:
                                    if (!string.IsNullOrEmpty((string)pluginPropValue))
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;

                                case int:
                                    // Casting a null plug-in value gives null, and null > 0 is
                                    // false, so a missing number leaves the tag value in place.
                                    if ((int?)pluginPropValue > 0)
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;
                                case double:
                                    // Null is handled the same way as for int: a missing plug-in
                                    // value keeps the tag value.
                                    if ((double?)pluginPropValue > 0)
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;
                                case float:
                                    if (pluginPropValue is float and > 0)
                                    {
                                        ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    }

                                    break;

                                default:
                                    ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                                    break;
                            }

                            break;
                        // Every copied property is replaced, even by an empty string, zero or null
                        // from the plug-in.
                        case PluginMergeMode.Overwrite:
                            ObjectHelpers.SetPropValue(track, propName, pluginPropValue);
                            break;
                    }
                }
                else
                {
                    if (propName.Equals("Duration", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The plug-in duration is taken as seconds, so 245 becomes 00:04:05.
                        track.TrackLength = TimeSpan.FromSeconds(downloadedTrack.Duration);
                    }
                }
            }
        }

        // Each external id is copied through SetIdValue under the given label.
        TagEditorUtils.SetIdValue(downloadedTrack, PluginExternalIds.MusicBrainzAlbumId, track,
            "MusicBrainz Album Id");
        TagEditorUtils.SetIdValue(downloadedTrack, PluginExternalIds.MusicBrainzTrackId, track,
            "MusicBrainz Recording Id");
        TagEditorUtils.SetIdValue(downloadedTrack, PluginExternalIds.DiscogsReleaseId, track, "Discogs Release Id");
        TagEditorUtils.SetIdValue(downloadedTrack, PluginExternalIds.DiscogsArtistId, track,
            "Discogs Artist Id");

        // A rating of zero or less keeps the row's rating; a positive rating is converted with
        // DownsizeRating before it is stored.
        if (downloadedTrack.Rating > 0)
        {
            track.Rating = TalrofenHelpers.DownsizeRating((int)downloadedTrack.Rating);
        }

        if (downloadedTrack.Obscure > 0)
        {
            // Obscure is stored as the row's Popularity after DownsizeObscure.
            track.Popularity = TalrofenHelpers.DownsizeObscure((int)downloadedTrack.Obscure);
        }

        // The fields from here down are set in every merge mode, including KeepExisting, whenever the
        // plugin has a value.
        if (!string.IsNullOrEmpty(downloadedTrack.OriginalLyricist))
        {
            track.OrgLyricist = downloadedTrack.OriginalLyricist;
        }

        if (downloadedTrack.OriginalYear > 0)
        {
            track.OrgYear = downloadedTrack.OriginalYear;
        }

        if (downloadedTrack.OriginalDateMonth > 0)
        {
            track.OrgDateMonth = downloadedTrack.OriginalDateMonth;
        }

        if (downloadedTrack.OriginalDateDay > 0)
        {
            track.OrgDateDay = downloadedTrack.OriginalDateDay;
        }

        if (downloadedTrack.ReleaseYear > 0)
        {
            track.ReleaseYear = downloadedTrack.ReleaseYear;
        }

        if (downloadedTrack.ReleaseDateMonth > 0)
        {
            track.RelDateMonth = downloadedTrack.ReleaseDateMonth;
        }

        if (downloadedTrack.ReleaseDateDay > 0)
        {
            track.RelDateDay = downloadedTrack.ReleaseDateDay;
        }

        if (downloadedTrack.RecordingYear > 0)
        {
            track.RecordingYear = downloadedTrack.RecordingYear;
        }

        if (downloadedTrack.RecordingDateMonth > 0)
        {
            track.RecDateMonth = downloadedTrack.RecordingDateMonth;
        }

        if (downloadedTrack.RecordingDateDay > 0)
        {
            track.RecDateDay = downloadedTrack.RecordingDateDay;
        }

        if (!string.IsNullOrEmpty(downloadedTrack.OriginalArtist))
        {
            track.OrgArtist = downloadedTrack.OriginalArtist;
        }

        if (!string.IsNullOrEmpty(downloadedTrack.OriginalTitle))
        {
            track.OrgTitle = downloadedTrack.OriginalTitle;
        }

        if (downloadedTrack.InvolvedPersons.Count > 0)
        {
            // Credits are stored as alternating lines, role then name, so a producer and a mixer
            // give four lines.
            StringBuilder sbInvolvedPeoples = new();
            foreach (var invPerson in downloadedTrack.InvolvedPersons)
            {
                sbInvolvedPeoples.AppendLine(invPerson.Role);
                sbInvolvedPeoples.AppendLine(invPerson.Name);
            }

            track.InvolvedPeoples = sbInvolvedPeoples.ToString();
        }

        if (downloadedTrack.Musicians.Count > 0)
        {
            StringBuilder sbMusicianCredits = new();
            foreach (var musician in downloadedTrack.Musicians)
            {
                sbMusicianCredits.AppendLine(musician.Role);
                sbMusicianCredits.AppendLine(musician.Name);
            }

            // Musician credits use the same role-then-name line layout as the involved persons.
            track.Mcl = sbMusicianCredits.ToString();
        }

        if (downloadedTrack.MultipleArtists.Count > 0)
        {
            // The plug-in's artist list replaces the row's list, in OrderNumber order, whatever
            // the merge mode.
            track.MultipleArtists.Clear();
            foreach (var plMultipleArtist in downloadedTrack.MultipleArtists.OrderBy(x => x.OrderNumber))
            {
                // A null sort order from the plug-in is stored as an empty string.
                var sortOrder = string.IsNullOrEmpty(plMultipleArtist.ArtistSortOrder)
                    ? string.Empty
                    : plMultipleArtist.ArtistSortOrder;
                track.MultipleArtists.AddItem(plMultipleArtist.ArtistFunction,
                    plMultipleArtist.Artist, sortOrder, plMultipleArtist.DiscogsArtistId);
            }
        }
        else
        {
            // Outside KeepExisting, an empty plugin artist first clears the list and string. The list
            // is then rebuilt from the merged Artist.
            if (pluginMergeMode != PluginMergeMode.KeepExisting && string.IsNullOrEmpty(downloadedTrack.Artist))
            {
                track.MultipleArtists.Clear();
                track.MultipleArtistString = string.Empty;
            }

            // Without a plug-in artist list, the list is rebuilt from the Artist left by the merge
            // above, so it follows whichever value won.
            var sortOrder = string.IsNullOrEmpty(track.ArtistSortOrder) ? string.Empty : track.ArtistSortOrder;
            track.MultipleArtists.Populate(track.Artist, sortOrder, track.MultipleArtistString);
        }
    }

    /// <summary>
    /// Each call restores the rows from undoData and then merges tracks by index, so repeated calls
    /// never stack. Example: with 10 saved rows and 8 tracks, rows 0 to 7 get tracks 0 to 7 and
    /// rows 8 and 9 keep their saved values. Tracks beyond the row count are ignored.
    /// </summary>
    public static void AddPluginTracks(List<PluginTrackInformation> tracks, string undoData,
        ObservableCollection<TagItem>? tags, PluginMergeMode pluginMergeMode)
    {
        if (tags == null)
        {
            return;
        }

        // Deserializing gives fresh row objects, so the snapshot string is never changed by the
        // merge.
        var newTags = JsonSerializer.Deserialize<List<TagItem>>(undoData);
        if (newTags == null)
        {
            return;
        }

        // The rows are cleared only after the snapshot has parsed, so a JSON null leaves the
        // current rows in place.
        tags.Clear();
        int count = 0;
        foreach (var item in newTags)
        {
            if (count >= 0 && count < tracks.Count)
            {
                var track = tracks[count];
                SetPropertyDataFromPlugin(track, item, pluginMergeMode);
            }

            // Row is reset to the item's position in the list.
            item.Row = count;
            count++;
            tags.Add(item);
        }
    }

    /// <summary>
    /// Makes one new row per plug-in track, in list order, with Row set to its position.
    /// </summary>
    public static void AddPluginTracksToEmptyGrid(List<PluginTrackInformation> tracks,
        ObservableCollection<TagItem>? tags, PluginMergeMode pluginMergeMode)
    {
        if (tags == null)
        {
            tags = new ObservableCollection<TagItem>();
        }

        tags.Clear();
        int count = 0;
        foreach (var track in tracks)
        {
            var newItem = new TagItem();
            SetPropertyDataFromPlugin(track, newItem, pluginMergeMode);
            newItem.Row = count;
            count++;
            tags.Add(newItem);
        }
    }

    /// <summary>
    /// Always builds totalTracks rows: with 12 tracks on the disc and 10 plug-in tracks, rows 10
    /// and 11 stay blank apart from their empty TXXX and comment lists. Plug-in tracks beyond
    /// totalTracks are ignored.
    /// </summary>
    public static void AddPluginTracksFromCdRipper(List<PluginTrackInformation> tracks, int totalTracks,
        ObservableCollection<TagItem>? tags, PluginMergeMode pluginMergeMode)
    {
        if (tags == null)
        {
            return;
        }

        tags.Clear();
        var count = 0;
        for (int c = 0; c < totalTracks; c++)
        {
            var newItem = new TagItem
            {
                Txxx = new List<ZalreLia.TagFormats.ID3v2.Id3V2TXXXWXXXFrame>(),
                Comments = new List<ZalreLia.TagFormats.ID3v2.Id3V2COMMFrame>()
            };

            if (count >= 0 && count < tracks.Count)
            {
                var track = tracks[count];
                SetPropertyDataFromPlugin(track, newItem, pluginMergeMode);
            } 
            
            newItem.Row = count;
            count++;
            tags.Add(newItem);
        }
    }

    /// <summary>
    /// Runs on a worker thread. For each selected row, it loads the file to read its duration, then
    /// asks the tag downloader for lyrics using artist, title, album and duration, passing filename
    /// through to GetLyrics. Progress is reported before each row, as rows done so far out of the
    /// total.
    /// </summary>
    public static async Task DownloadLyricsUsingScript(List<int> selectedRows,
        ObservableCollection<TagItem>? tags, string filename, Action<int, int>? progressAction)
    {
        var tagDownloaderEngine =
            Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Features.TagDownloader.ITagDownloaderEngine>();
        await Task.Run(() =>
        {
            var count = 0;
            var total = selectedRows.Count;
            // A single audio object is reused to load every row's file.
            var dummyFile = AudioFileFactory.GetInstance(false);
            foreach (var rowIndex in selectedRows)
            {
                // The current count is copied because the callback runs later on the UI thread,
                // when count may already have changed.
                var i = count;
                GeneralAppHelpers.InvokeOnUiThread(() => { progressAction?.Invoke(i, total); });

                // Rows that are missing or out of range are still counted for progress but are
                // skipped.
                if (tags == null || rowIndex < 0 || rowIndex >= tags.Count)
                {
                    count++;
                    continue;
                }

                var row = tags[rowIndex];
                var artist = row.Artist;
                var title = row.Title;
                var album = row.Album;
                var file = row.Filename;
                dummyFile.LoadFile(file, false);
                var duration = (int)dummyFile.GetAudioProperties.Duration;
                var lyrics = tagDownloaderEngine.GetLyrics(
                    new Downloading.LyricsDownloadPayload(artist, title, album, duration), filename);
                // An empty result keeps any lyrics the row already has.
                if (!string.IsNullOrEmpty(lyrics))
                {
                    row.Lyrics = lyrics;
                }

                count++;
            }
        });
    }
}
