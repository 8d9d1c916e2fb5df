using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Dialogs;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions;
using Helium.Models;
using ZalreLia;
using ZalreLia.Abstractions;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace Helium.App.Helpers;

/// <summary>
/// Helper class for GeneralApp
/// </summary>
public static partial class GeneralAppHelpers
{
    /// <summary>
    /// Gets the column values depending on column name
    /// </summary>
    /// <param name="col"></param>
    /// <param name="tracks"></param>
    /// <param name="c"></param>
    /// <returns></returns>
    private static IEnumerable<string> GetColumnData(string col, ObservableCollection<HeliumTrack> tracks, GridViewColumn c)
    {
        // Maps a lower-cased column key to the text each track shows in that column, one string
        // per track in collection order. The favourite, playqueueindex, indb, rating,
        // bitspersample and manuallyenqueued keys fall out of the switch and yield null, so
        // callers must handle a null sequence as well as an empty one.
        switch (col)
        {
            // These keys have no text form here; adding a case below them would make them return
            // data instead of null.
            case "favourite":
            case "playqueueindex":
            case "indb":
            case "rating":
            case "bitspersample":
            case "manuallyenqueued":
                break;
            case "popularity":
                // The popularity column is served from ObscureString rather than a popularity
                // number, so its text matches what the grid shows.
                return tracks.Select(x => x.ObscureString);
            case "quality":
                return tracks.Select(x => x.QualityString);
            case "bitrate":
                return tracks.Select(x => x.BitrateString);
            case "relyear":
                return tracks.Select(x => x.ReleaseYear.ToString());
            case "recyear":
                return tracks.Select(x => x.RecordingYear.ToString());
            case "orgyear":
                return tracks.Select(x => x.OrgYear.ToString());
            case "length":
                return tracks.Select(x => x.SongLengthString);
            case "lastplayed":
                // LastPlayedTime is already a string, so it is passed through without conversion.
                return tracks.Select(x => x.LastPlayedTime);
            case "filesize":
                return tracks.Select(x => x.Filesize.ToString());
            case "filetype":
                return tracks.Select(x => x.FileTypeString);
            case "fullcd":
                return tracks.Select(x => x.FullCdString);
            case "bandorch":
                return tracks.Select(x => x.BandOrchestra);
            case "label":
                return tracks.Select(x => x.Publisher);
            case "owner":
                return tracks.Select(x => x.Owner);
            case "currenttrack":
                return tracks.Select(x => x.CurrentTrackString);
            case "cdsubtitle":
                return tracks.Select(x => x.CdSubtitle);
            case "added":
                return tracks.Select(x => x.Added.ToString());
            case "addeddate":
                return tracks.Select(x => x.AddedDate.ToString());
            case "inplaylists":
                // InPlaylists may be null; it is replaced by an empty string so every track still
                // yields one entry.
                return tracks.Select(x => x.InPlaylists ?? "");
            case "usercolumn1":
                return tracks.Select(x => x.UserColumn1);
            case "usercolumn2":
                return tracks.Select(x => x.UserColumn2);
            case "usercolumn3":
                return tracks.Select(x => x.UserColumn3);
            case "usercolumn4":
                return tracks.Select(x => x.UserColumn4);
            case "usercolumn5":
                return tracks.Select(x => x.UserColumn5);
            case "usercolumn6":
                return tracks.Select(x => x.UserColumn6);
            case "usercolumn7":
                return tracks.Select(x => x.UserColumn7);
            case "usercolumn8":
                return tracks.Select(x => x.UserColumn8);
            case "usercolumn9":
                return tracks.Select(x => x.UserColumn9);
            case "usercolumn10":
                return tracks.Select(x => x.UserColumn10);
            // Any key not listed is resolved by the column's UniqueName, not by col, so the grid's
            // unique name must match a HeliumTrack property name for data to appear.
            default:
                // For other columns, use property reflection directly on HeliumTrack
                return GetColumnDataByReflection(tracks, c.UniqueName);
        }
        // Reached only by the keys that break out of the switch above.
        return null;
    }

    /// <summary>
    /// Gets columns values by reflection if not otherwise specified
    /// </summary>
    /// <param name="tracks"></param>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    private static IEnumerable<string> GetColumnDataByReflection(ObservableCollection<HeliumTrack> tracks, string propertyName)
    {
        // The Select is lazy, so this try only covers building the query; an exception thrown by
        // GetPropValue while the result is enumerated later is not caught here.
        try
        {
            // A null property value becomes an empty string, keeping one entry per track.
            return tracks.Select(x => ObjectHelpers.GetPropValue(x, propertyName)?.ToString() ?? "");
        }
        catch
        {
            // If column data is not present, return empty array
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Gets the column data.
    /// </summary>
    /// <param name="col">The col.</param>
    /// <param name="tags">The tags.</param>
    /// <param name="c">The c.</param>
    /// <returns></returns>
    private static IEnumerable<string> GetColumnData(string col, ObservableCollection<TagItem> tags, GridViewColumn c)
    {
        // Same contract as the track overload, for tag items: isselectedcolumn and rating yield
        // null, and listed keys get a fixed numeric or time format.
        switch (col)
        {
            case "isselectedcolumn":
            case "rating":
                break;
            case "releaseyear":
                return tags.Select(x => x.ReleaseYear.ToString());
            case "recordingyear":
                return tags.Select(x => x.RecordingYear.ToString());
            case "orgyear":
                return tags.Select(x => x.OrgYear.ToString());
            case "currenttrack":
                return tags.Select(x => x.CurrentTrack.ToString());
            case "totaltracks":
                return tags.Select(x => x.TotalTracks.ToString());
            case "currentcd":
                return tags.Select(x => x.CurrentCd.ToString());
            case "totalcds":
                return tags.Select(x => x.TotalCds.ToString());
            case "bpm":
                // BPM is shown with one decimal, for example 120 gives "120.0"; the current
                // culture decides the decimal separator.
                return tags.Select(x => x.Bpm.ToString("F1"));
            case "filenamecolumn":
                return tags.Select(x => x.FilenameOnly);
            case "tracklength":
            case "tracklengthcolumn":
                // The escaped colons make this a TimeSpan custom format, so 3 minutes 5 seconds
                // gives "00:03:05". Lengths of a day or more lose the day part, because hh is
                // limited to 0–23.
                return tags.Select(x => x.TrackLength.ToString(@"hh\:mm\:ss"));
            case "startoffsetcolumn":
                // This format is used with StartOffset, so StartOffset must support ToString with
                // a custom format string. HH and the fractional fff are DateTime-style specifiers;
                // a TimeSpan would reject HH with a FormatException when the sequence is
                // enumerated.
                return tags.Select(x => x.StartOffset.ToString(@"HH:mm:ss.fff"));
            case "endoffsetcolumn":
                return tags.Select((x) => { return x.EndOffset.ToString(@"HH:mm:ss.fff"); });
            case "albumgaincolumn":
                // Gain values use two decimals, for example -6.5 gives "-6.50".
                return tags.Select((x) => { return x.AlbumGain.ToString("F2"); });
            case "trackgaincolumn":
                return tags.Select((x) => { return x.TrackGain.ToString("F2"); });
           case "popularity":
                return tags.Select(x => x.Popularity.ToString());
            case "quality":
                return tags.Select(x => x.Quality.ToString());
            case "temperature":
                return tags.Select(x => x.Temperature.ToString("F1"));
            case "releasetype":
                return tags.Select(x => x.ReleaseType.ToString());
            // As in the track overload, the lookup uses c.UniqueName, so the grid's unique name
            // must match a TagItem property name.
            default:
                // For other columns use property reflection directly on TagItem

                return GetColumnDataByReflection(tags, c.UniqueName);
        }
        // Reached only for isselectedcolumn and rating.
        return null;
    }

    /// <summary>
    /// Gets the column data by reflection.
    /// </summary>
    /// <param name="tags">The tags.</param>
    /// <param name="propertyName">The property name.</param>
    /// <returns></returns>
    private static IEnumerable<string> GetColumnDataByReflection(ObservableCollection<TagItem> tags, string propertyName)
    {
        // The try only guards building the lazy query, not its later enumeration.
        try
        {
            return tags.Select(x => ObjectHelpers.GetPropValue(x, propertyName)?.ToString() ?? "");
        }
        catch
        {
            // If column data is not present return default string array
            return Array.Empty<string>();
        }
    }



    /// <summary>
    /// Method to return the size in pixels of a string
    /// </summary>
    /// <param name="candidate">The candidate string to be sized</param>
    /// <param name="typeface">the typeface to be used</param>
    /// <param name="size">the size of the font</param>
    /// <returns></returns>
    public static Size MeasureString(string candidate, Typeface typeface, double size)
    {
        // Null or empty text returns a fixed 24 x 24 box instead of a zero size, so callers always
        // get a usable minimum.
        if (string.IsNullOrEmpty(candidate))
        {
            return new Size(24d, 24d);
        }
        // The font size is multiplied by the global AutoSizeScaling, so the result is in scaled
        // units. For example, size 12 with a scaling of 1.25 is measured at 15.
        var formattedText = new FormattedText(
            candidate,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            typeface,
            size * HeliumGlobal.Instance.AutoSizeScaling,
            Brushes.White, new NumberSubstitution(), 1
        );
        return new Size(formattedText.Width, formattedText.Height);
    }

    /// <summary>
    /// PartyMode times you out!
    /// </summary>
    /// <returns>Returns true if we are out of PartyMode</returns>
    public static bool UnlockPartymode()
    {
        // Returns true at once when party mode is off; otherwise the party-mode window decides,
        // and returns true only if it unlocks.
        return (!HeliumGlobal.Instance.PartyModeActive || PartyModeWindow.UnlockPartymode());
    }

    /// <summary>
    /// Goes the artist in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseArtistInMusicExplorer(HeliumTrack track)
    {
        // A null track is ignored, so menu commands can pass the current selection without
        // checking it first.
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Artist, track);
    }

    /// <summary>
    /// Goes the artist in artist view.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseArtistInArtistView(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        // The artist is looked up by the track's artist name. If no match is found, nothing is
        // shown.
        var artist = await ArtistViewBusiness.GetSpecificArtist(track.Artist);
        if (artist != null)
        {
            GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

    }

    /// <summary>
    /// Goes the artist in search.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseArtistInSearch(HeliumTrack track)
    {
        // The awaited completed task only makes the method async; the navigation after it runs
        // synchronously.
        await Task.CompletedTask;
        if (track == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(track.Artist, true);
    }

    /// <summary>
    /// Goes the album in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseAlbumInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Album, track);
    }

    /// <summary>
    /// Goes the album in album view.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseAlbumInAlbumView(HeliumTrack track)
    {
        await Task.CompletedTask;
        if (track == null)		{			return;		}
        // The album view opens by AlbumId, while the search and explorer overloads use the album
        // name or the whole track.
        GetMainWindow.ShowAlbumsDetails(track.AlbumId, true);
    }

    /// <summary>
    /// Goes the album in search.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseAlbumInSearch(HeliumTrack track)
    {
        await Task.CompletedTask;
        if (track == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(track.Album, true);
    }

    /// <summary>
    /// Goes the title in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseTitleInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Title, track);
    }

    /// <summary>
    /// Goes the title in search.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseTitleInSearch(HeliumTrack track)
    {
        await Task.CompletedTask;
        if (track == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(track.Title, true);
    }

    /// <summary>
    /// Goes the genre in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseGenreInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Genre, track);
    }

    /// <summary>
    /// Goes the genre in genre view.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseGenreInGenreView(HeliumTrack track)
    {
        if (track == null)		{			return;		}
       await GetMainWindow.ShowGenresView(track.Genre, true);
    }

    /// <summary>
    /// Goes to genre in genre view.
    /// </summary>
    /// <param name="genre">The genre.</param>
    public static async Task BrowseGenreInGenreView(string genre)
    {
        // An empty genre is ignored, as well as null, so the genres view is never opened without a
        // filter.
        if (string.IsNullOrEmpty(genre))
            return;
        await GetMainWindow.ShowGenresView(genre, true);
    }

    /// <summary>
    /// Goes the genre in search.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseGenreInSearch(HeliumTrack track)
    {
        await Task.CompletedTask;
        if (track == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(track.Genre, true);
    }

    /// <summary>
    /// Goes the year in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseYearInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Year, track);
    }

    /// <summary>
    /// Goes the year in year view.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseYearInYearView(HeliumTrack track)
    {
        // Only ReleaseYear is used; recording and original years are ignored.
        if (track == null)		return;
        await GetMainWindow.ShowYearsView(track.ReleaseYear, true);
    }

    /// <summary>
    /// Goes the folder in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseFolderInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Folder, track);
    }

    /// <summary>
    /// Goes the folder in windows explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static void BrowseFolderInWindowsExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        // Opens the track's Path in the system file browser; this overload is synchronous, unlike
        // the album overload.
        OpenWindowsExplorer(track.Path, true); 
    }

    /// <summary>
    /// Goes the label in music explorer.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseLabelInMusicExplorer(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Label, track);
    }

    /// <summary>
    /// Goes the label in label view.
    /// </summary>
    /// <param name="track">The track.</param>
    public static async Task BrowseLabelInLabelView(HeliumTrack track)
    {
        if (track == null)		{			return;		}
        // The label is found by the track's Publisher text. If no match is found, nothing is
        // shown.
        var label =  await LabelViewBusiness.GetSpecificLabel(await LabelViewBusiness.GetLabelIdByNameAsync(track.Publisher));
        if (label == null)		{			return;		}
        GetMainWindow.ShowLabelDetails(label.LabelId, true);
    }

    /// <summary>
    /// Deletes the picture cache folder with its cached pictures, so the next start creates it and
    /// caches every picture again (MainViewHelpers rebuilds a missing cache root). A picture still
    /// shown may keep a file locked; with forceRebuild the rebuild is also requested through
    /// ForceCachePictures, so it happens even when the folder could not be removed.
    /// </summary>
    public static void ClearImageCache(bool forceRebuild = false)
    {
        var cacheRoot = HeliumGlobal.Instance.ImageCacheRootFolder;
        if (forceRebuild)		{			HeliumGlobal.Instance.ForceCachePictures = true;		}
        if (string.IsNullOrEmpty(cacheRoot) || !Directory.Exists(cacheRoot))		{			return;		}
        try
        {
            Directory.Delete(cacheRoot, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Warning("ClearImageCache: " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes the cached pictures of one kind (alb_, art_ or lbl_ files of the cache folders) and
    /// asks the next start to cache the pictures again.
    /// </summary>
    public static void ClearImageCacheByType(DeletePictureTypes pictureType)
    {
        var cacheRoot = HeliumGlobal.Instance.ImageCacheRootFolder;
        HeliumGlobal.Instance.ForceCachePictures = true;
        if (string.IsNullOrEmpty(cacheRoot) || !Directory.Exists(cacheRoot))		{			return;		}
        var prefix = pictureType switch
        {
            DeletePictureTypes.Artists => "art_",
            DeletePictureTypes.Labels => "lbl_",
            _ => "alb_"
        };
        foreach (var file in Directory.EnumerateFiles(cacheRoot, prefix + "*.jpg", SearchOption.AllDirectories))
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                Log.Warning("ClearImageCacheByType: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Set when the Music Explorer's saved state was deleted for a restart (a language change
    /// renames its nodes), so the state is not written back on the way out.
    /// </summary>
    public static bool SkipSaveMeState { get; set; }

    /// <summary>
    /// Markdown joins single line breaks into one paragraph; each line end gets the two trailing
    /// spaces that make it a hard break, so the preview keeps the lines as typed. Blank lines
    /// still separate paragraphs.
    /// </summary>
    public static string FixMarkdownBreaks(string source)
    {
        if (string.IsNullOrEmpty(source))		{			return string.Empty;		}
        return source.Replace("\r\n", "\n").Replace("\n", "  \n");
    }

    /// <summary>
    /// The colours of a linear gradient from start to end in the given number of steps (start
    /// first, end last); the waveform indexes them by column percent.
    /// </summary>
    public static IEnumerable<Color> GetGradients(Color start, Color end, int steps)
    {
        for (var i = 0; i < steps; i++)
        {
            var f = steps > 1 ? (double)i / (steps - 1) : 0d;
            yield return Color.FromArgb(
                (byte)(start.A + (end.A - start.A) * f),
                (byte)(start.R + (end.R - start.R) * f),
                (byte)(start.G + (end.G - start.G) * f),
                (byte)(start.B + (end.B - start.B) * f));
        }
    }

    /// <summary>
    /// Goes the artist in music explorer.
    /// </summary>
    /// <param name="artist">The artist.</param>
    public static async Task BrowseArtistInMusicExplorer(HeliumArtist artist)
    {
        if (artist == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Artist, artist);
    }

    /// <summary>
    /// Goes the artist in artist view.
    /// </summary>
    /// <param name="artist">The artist.</param>
    public static async Task BrowseArtistInArtistView(HeliumArtist artist)
    {
        await Task.CompletedTask;
        if (artist == null)		{			return;		}
        GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
    }

    /// <summary>
    /// Goes the artist in search.
    /// </summary>
    /// <param name="artist">The artist.</param>
    public static async Task BrowseArtistInSearch(HeliumArtist artist)
    {
        await Task.CompletedTask;
        if (artist == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(artist.ArtistName, true);
    }

    /// <summary>
    /// Goes the label in music explorer.
    /// </summary>
    /// <param name="label">The label.</param>
    public static async Task BrowseLabelInMusicExplorer(HeliumLabel label)
    {
        if (label == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Label, label);
    }

    /// <summary>
    /// Goes the label in label view.
    /// </summary>
    /// <param name="label">The label.</param>
    public static async Task BrowseLabelInLabelView(HeliumLabel label)
    {
        await Task.CompletedTask;
        if (label == null)		{			return;		}
        GetMainWindow.ShowLabelDetails(label.LabelId, true);
    }

    /// <summary>
    /// Goes the album's label in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseLabelInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Label, album);
    }

    /// <summary>
    /// Goes the album's label in label view. The label is found by the album's label name; with
    /// no match nothing is shown.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseLabelInLabelView(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        var labelId = await LabelViewBusiness.GetLabelIdByNameAsync(album.AlbumLabel);
        if (labelId <= 0)		{			return;		}
        GetMainWindow.ShowLabelDetails(labelId, true);
    }

    /// <summary>
    /// Goes the artist in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseArtistInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Artist, album);
    }

    /// <summary>
    /// Goes the artist in artist view.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseArtistInArtistView(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        // For albums, the artist is looked up by AlbumArtist, not a track artist, so compilations
        // resolve to the album artist.
        var artist = await ArtistViewBusiness.GetSpecificArtist(album.AlbumArtist);
        if (artist != null)
        {
            GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

    }

    /// <summary>
    /// Goes the artist in search.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseArtistInSearch(HeliumAlbum album)
    {
        await Task.CompletedTask;
        if (album == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(album.AlbumArtist, true);
    }

    /// <summary>
    /// Goes the album in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseAlbumInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Album, album);
    }

    /// <summary>
    /// Goes the album in album view.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseAlbumInAlbumView(HeliumAlbum album)
    {
        await Task.CompletedTask;
        if (album == null)		{			return;		}
        GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
    }

    /// <summary>
    /// Goes the album in search.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseAlbumInSearch(HeliumAlbum album)
    {
        await Task.CompletedTask;
        if (album == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(album.AlbumName, true);
    }

    /// <summary>
    /// Goes the genre in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseGenreInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Genre, album);
    }

    /// <summary>
    /// Goes the genre in genre view.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseGenreInGenreView(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        // The album genre comes from GetAlbumGenre, not from a single field, so the genre view and
        // the genre search for an album use the same value.
        await GetMainWindow.ShowGenresView(GetAlbumGenre(album), true);
    }

    /// <summary>
    /// Goes the genre in search.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseGenreInSearch(HeliumAlbum album)
    {
        await Task.CompletedTask;
        if (album == null)		{			return;		}
        GetMainWindow.ShowSearchResultsViewWithSearch(GetAlbumGenre(album), true);
    }

    /// <summary>
    /// Goes the year in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseYearInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Year, album);
    }

    /// <summary>
    /// Goes the year in year view.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseYearInYearView(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowYearsView(album.ReleaseYear, true);
    }

    /// <summary>
    /// Goes the folder in music explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseFolderInMusicExplorer(HeliumAlbum album)
    {
        if (album == null)		{			return;		}
        await GetMainWindow.ShowMusicExplorerWithArgsAsync(MusicExplorerArgs.Folder, album);
    }

    /// <summary>
    /// Goes the folder in windows explorer.
    /// </summary>
    /// <param name="album">The album.</param>
    public static async Task BrowseFolderInWindowsExplorer(HeliumAlbum album)
    {
        await Task.CompletedTask;
        if (album == null)		{			return;		}
       // Opens AlbumPath, the album folder, rather than the path of any one track.
       OpenWindowsExplorer(album.AlbumPath, true);
    }

    /// <summary>
    /// The album's genre: its genre field, or else the genre most of its tracks carry.
    /// </summary>
    public static string GetAlbumGenre(HeliumAlbum album)
    {
        if (!string.IsNullOrEmpty(album.AlbumGenre))
            return album.AlbumGenre;

        return AlbumViewBusiness.GetTracksForAlbum(album.AlbumId)
            .Where(t => !string.IsNullOrEmpty(t.Genre))
            .GroupBy(t => t.Genre)
            .OrderByDescending(g => g.Count())
            .Select(g => g.Key)
            .FirstOrDefault() ?? string.Empty;
    }
}
