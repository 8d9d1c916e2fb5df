using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using Microsoft.VisualBasic.FileIO;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

/// <summary>
/// The music explorer's node actions: library and disk folders, artists, playlists and playlist folders (new,
/// rename, move, remove, play). Names are asked for in the rename window; each change is told to the views by its
/// event, or, where the explorer refreshes itself, by the result.
/// </summary>
public static partial class GeneralAppHelpers
{
    /// <summary>The name the last RenameArtist gave.</summary>
    public static string NewArtistName { get; private set; }

    private static IPlaylistDal PlaylistDal => ServiceLocator.Instance.Resolve<IPlaylistDal>();

    /// <summary>The path without its last part ("Artists|B|Bach" gives "Artists|B"); empty when it has one part.</summary>
    public static string GetParentPath(string path, string separator)
    {
        var index = path.LastIndexOf(separator, StringComparison.Ordinal);
        return index < 0 ? string.Empty : path.Substring(0, index);
    }

    /// <summary>Asks for a name; null when the window was cancelled or left empty.</summary>
    private static string AskName(RenameMode mode, string current, IEnumerable<string> existingNames)
    {
        var window = new RenameWindow { RenameMode = mode, ExistingNames = existingNames.ToList() };
        window.TextBox.Text = current;
        if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
        {
            return null;
        }
        return window.TextBox.Text.Trim();
    }

    private static IEnumerable<string> SubFolderNames(string path) =>
        Directory.Exists(path) ? Directory.EnumerateDirectories(path).Select(Path.GetFileName) : Enumerable.Empty<string>();

    private static bool IsInFolder(string trackPath, string folder) =>
        trackPath != null && (trackPath.Equals(folder, StringComparison.CurrentCultureIgnoreCase)
                              || trackPath.StartsWith(folder.TrimEnd('\\') + "\\", StringComparison.CurrentCultureIgnoreCase));

    /// <summary>The library's tracks in <paramref name="from"/> (and below) get their path under <paramref name="to"/>.</summary>
    private static void MoveLibraryPaths(string from, string to)
    {
        var business = ServiceLocator.Instance.TrackViewBusiness;
        foreach (var track in ServiceLocator.Instance.TracksCache.Data.Values.Where(x => IsInFolder(x.Path, from)).ToList())
        {
            track.Path = to + track.Path.Substring(from.TrimEnd('\\').Length);
            business.UpdatePath(track.DetailId, track.Path);
        }
    }

    /// <summary>Renames the artist in the library and writes the new name into the tags of its tracks.</summary>
    public static async Task<bool> RenameArtist(string name, int artistId)
    {
        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        var artist = artistBusiness.GetArtistByIdFromCache(artistId);
        if (artist == null)
        {
            return false;
        }
        var newName = AskName(RenameMode.Rename, name, ServiceLocator.Instance.ArtistCache.Data.Values.Select(x => x.ArtistName).Where(x => x != name));
        if (newName == null)
        {
            return false;
        }
        artistBusiness.RenameArtist(artistId, newName);
        var detailIds = await artistBusiness.GetDetailIdsFromArtistXDetailByArtistId(artistId);
        var tracks = detailIds.Select(x => ServiceLocator.Instance.TracksCache.GetById(x)).Where(x => x != null).ToList();
        await ServiceLocator.Instance.TrackViewBusiness.UpdateArtistTagsOnFilesAsync(tracks.ToIMFileList());
        NewArtistName = newName;
        await ServiceLocator.Instance.EventAggregator.PublishAsync(new ArtistNameChangedEvent { ArtistId = artistId });
        return true;
    }

    /// <summary>The name the last RenameAlbum gave.</summary>
    public static string NewAlbumName { get; private set; }

    /// <summary>Writes the track's values into the tags of its file.</summary>
    public static void WriteTrackTags(HeliumTrack track)
    {
        var temp = Models.HeliumGlobal.Instance.TempPath;
        var audioFile = AudioFileFactory.GetInstance(false);
        audioFile.LoadFile(track.FullFilename, false);
        audioFile.MapFromHeliumTrack(track);
        var idv2TempFilename = $"{temp}{track.Index}.id32";
        var idv1TempFilename = $"{temp}{track.Index}.id31";
        audioFile.SaveId3V2CacheAsFile(idv2TempFilename, false);
        audioFile.SaveId3V1CacheAsFile(idv1TempFilename, true);
        audioFile.WriteTagsToFile(track.FullFilename, idv2TempFilename, idv1TempFilename, string.Empty, false);
    }

    /// <summary>Writes the new album name into the tags of the album's tracks and reads them into the library again.</summary>
    public static async Task<bool> RenameAlbum(string name, int albumId)
    {
        var tracks = ServiceLocator.Instance.TracksCache.Data.Values.Where(x => x.AlbumId == albumId).ToList();
        if (tracks.Count == 0)
        {
            return false;
        }
        var newName = AskName(RenameMode.Rename, name, Enumerable.Empty<string>());
        if (newName == null)
        {
            return false;
        }
        foreach (var track in tracks)
        {
            track.Album = newName;
            WriteTrackTags(track);
        }
        await ServiceLocator.Instance.UpdateLibraryBusiness.PerformUpdateFiles(tracks.Select(x => x.FullFilename).ToList(),
            ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList, _ => false);
        NewAlbumName = newName;
        await ServiceLocator.Instance.EventAggregator.PublishAsync(new AlbumNameChangedEvent { AlbumId = albumId });
        return true;
    }

    /// <summary>Shows the playlist's tracks in a tracks page in a window of its own.</summary>
    public static async Task OpenPlaylistInNewWindowAsync(int playlistId)
    {
        var business = ServiceLocator.Instance.PlaylistBusiness;
        var playlist = await business.GetPlaylistByIdAsync(playlistId);
        var page = new UserControls.Views.TracksPageUserControl("PlaylistWindow") { TracklistType = UserControls.Views.TracklistType.Playlist };
        page.SetSelectedPlaylist(playlist);
        page.UpdateItemSource(new System.Collections.ObjectModel.ObservableCollection<HeliumTrack>(await business.GetTracksForPlaylistAsync(playlistId)));
        new RadWindow { Header = playlist.Name, Content = page, Owner = System.Windows.Application.Current.MainWindow }.Show();
    }

    /// <summary>The advanced tag editor on the files (it edits file by file, so it never groups), waited for; true when
    /// the changes were applied.</summary>
    public static bool? StartAteModal(IMFileList files, bool forceNoGrouping) =>
        Features.AdvancedTagEditor.AdvancedTagEditorWindow.StartAdvancedTagEditorModal(files);

    /// <summary>The tag editor on the files (in its simple mode when asked), waited for; true when the changes were applied.</summary>
    public static bool? StartTagEditorModal(IMFileList files, bool forceNoGrouping, bool simpleMode) =>
        Features.TagEditor.NewTagEditorWindow.StartTagEditorModal(files, forceNoGrouping, simpleMode);
}
