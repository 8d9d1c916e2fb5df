/*
 * Lets scripts change embedded tag pictures and work with playlists. Tag-picture calls go to
 * static script task classes. Playlist calls go to the playlist business and convert between
 * script models and library models in both directions. Each Sync form, and each plain form that
 * returns a value or void, runs its async counterpart through _tagsWait and blocks until it ends.
 * The obsolete Task-returning names hand back the Async form's task without waiting.
 */
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes.Scripting.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using NeonScripting.Models;

namespace Helium.App.Classes;

/// <summary>
/// Script host calls of the Manage Tags and Playlists regions: tag pictures go through the script
/// tasks, playlists through the playlist business. Sync forms wait for the async ones off the
/// calling thread's context.
/// </summary>
public partial class NeonRemoteCalls
{
    /// <summary>
    /// This is resolved from the service locator on every access rather than stored, so each call
    /// uses whatever business the locator holds at that moment.
    /// </summary>
    private static IPlaylistBusiness _tagsPlaylists => ServiceLocator.Instance.PlaylistBusiness;

    /// <summary>
    /// Task.Run starts the job on a thread-pool thread, which has no synchronization context, so
    /// awaits inside it resume on pool threads instead of needing the blocked caller's thread.
    /// GetAwaiter().GetResult() rethrows the job's own exception rather than wrapping it in an
    /// AggregateException.
    /// </summary>
    private static void _tagsWait(Func<Task> job) => Task.Run(job).GetAwaiter().GetResult();

    /// <summary>
    /// This overload does the same as the one above for jobs that return a value, and hands that
    /// value back to the blocked caller.
    /// </summary>
    private static T _tagsWait<T>(Func<Task<T>> job) => Task.Run(job).GetAwaiter().GetResult();

    #region Manage Tags

    public void ClearAttachedPicturesFromFiles(IEnumerable<NeonScriptTrack> tracks) =>
        _tagsWait(() => ClearAttachedPicturesFromFilesAsync(tracks));

    public Task ClearAttachedPicturesFromFilesAsync(IEnumerable<NeonScriptTrack> tracks) =>
        ClearAttachedPicturesFromFilesTask.ClearAttachedPicturesFromFilesAsync(tracks);

    /// <summary>
    /// The single track is wrapped in a one-element collection and passed to the blocking
    /// multi-file form, so this call waits until the pictures are cleared.
    /// </summary>
    public void ClearAttachedPictures(NeonScriptTrack track) => ClearAttachedPicturesFromFiles([track]);

    /// <summary>
    /// This returns the same task as the Async form without waiting for it, so a caller that needs
    /// the work finished must await it or use the Sync form.
    /// </summary>
    [Obsolete("Use async version")]
    public Task SaveAlbumPictureToTags(NeonScriptAlbum album, bool overwrite) =>
        SaveAlbumPictureToTagsAsync(album, overwrite);

    public void SaveAlbumPictureToTagsSync(NeonScriptAlbum album, bool overwrite) =>
        _tagsWait(() => SaveAlbumPictureToTagsAsync(album, overwrite));

    public Task SaveAlbumPictureToTagsAsync(NeonScriptAlbum album, bool overwrite) =>
        SaveAlbumPictureToTagsTask.SaveAlbumPictureToTagsAsync(album, overwrite);

    [Obsolete("Use async version")]
    public Task ResizeAndSaveAlbumPictureToTags(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect) =>
        ResizeAndSaveAlbumPictureToTagsAsync(album, overwrite, width, height, keepAspect);

    public Task ResizeAndSaveAlbumPictureToTagsAsync(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect) =>
        ResizeAndSaveAlbumPictureToTagsTask.ResizeAndSaveAlbumPictureToTagsAsync(album, overwrite, width, height, keepAspect);

    public void ResizeAndSaveAlbumPictureToTagsSync(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect) =>
        _tagsWait(() => ResizeAndSaveAlbumPictureToTagsAsync(album, overwrite, width, height, keepAspect));

    [Obsolete("Use async version")]
    public Task SaveArtistPictureToTags(NeonScriptArtist artist, bool overwrite) =>
        SaveArtistPictureToTagsAsync(artist, overwrite);

    public Task SaveArtistPictureToTagsAsync(NeonScriptArtist artist, bool overwrite) =>
        SaveArtistPictureToTagsTask.SaveArtistPictureToTagsAsync(artist, overwrite);

    public void SaveArtistPictureToTagsSync(NeonScriptArtist artist, bool overwrite) =>
        _tagsWait(() => SaveArtistPictureToTagsAsync(artist, overwrite));

    [Obsolete("Use async version")]
    public Task ResizeAndSaveArtistPictureToTags(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect) =>
        ResizeAndSaveArtistPictureToTagsAsync(artist, overwrite, width, height, keepAspect);

    public Task ResizeAndSaveArtistPictureToTagsAsync(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect) =>
        ResizeAndSaveArtistPictureToTagsTask.ResizeAndSaveArtistPictureToTagsAsync(artist, overwrite, width, height, keepAspect);

    public void ResizeAndSaveArtistPictureToTagsSync(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect) =>
        _tagsWait(() => ResizeAndSaveArtistPictureToTagsAsync(artist, overwrite, width, height, keepAspect));

    public string DefaultAlbumPicture => GeneralAppHelpers.DefaultAlbumPicture;

    /// <summary>
    /// The artist default comes from the picture cache and is resolved on each read, while the
    /// album default is a fixed helper value.
    /// </summary>
    public string DefaultArtistPicture =>
        ServiceLocator.Instance.Resolve<IPictureCache>().GetDefaultImagePath(ImageCacheType.Artist);

    /// <summary>
    /// The one track becomes a one-element list for the task, and the picture type is Other unless
    /// the caller gives one.
    /// </summary>
    public Task AddPictureToFileAsync(NeonScriptTrack track, string picture, string description,
        ScriptAttachedPictureTypes pictureType = ScriptAttachedPictureTypes.Other) =>
        AddPictureTask.AddAttachedPicturesAsync([track], picture, description, pictureType);

    public void AddPictureToFile(NeonScriptTrack track, string picture, string description,
        ScriptAttachedPictureTypes pictureType = ScriptAttachedPictureTypes.Other) =>
        _tagsWait(() => AddPictureToFileAsync(track, picture, description, pictureType));

    #endregion Manage Tags

    #region Playlists

    /// <summary>
    /// The folder id, name and parent id are copied one to one, and no other folder data is carried
    /// over.
    /// </summary>
    private static NeonScriptPlaylistFolder _tagsToScript(HeliumPlaylistFolder f) =>
        new() { FolderId = f.FolderId, FolderName = f.FolderName, ParentFolderId = f.ParentFolderId };

    private static NeonScriptPlaylist _tagsToScript(HeliumPlaylist p) =>
        new() { PlaylistId = p.PlaylistId, Name = p.Name, FolderId = p.FolderId, Count = p.Count };

    /// <summary>
    /// Each script track is converted, and the result is built into a List so the business receives
    /// a finished collection rather than a lazy query.
    /// </summary>
    private static List<HeliumTrack> _tagsToHelium(IEnumerable<NeonScriptTrack> tracks) =>
        tracks.Select(NeonScriptTrackToHeliumTrackConverter.FromScriptTrack).ToList();

    public NeonScriptPlaylistFolder CreatePlaylistFolder(string name, NeonScriptPlaylistFolder? parentFolder = null) =>
        _tagsWait(() => CreatePlaylistFolderAsync(name, parentFolder));

    /// <summary>
    /// CreateFolder returns no id, so the new folder is read back by its name under its parent.
    /// </summary>
    public async Task<NeonScriptPlaylistFolder> CreatePlaylistFolderAsync(string name, NeonScriptPlaylistFolder? parentFolder = null)
    {
        // When there is no parent, -1 is both the id handed to CreateFolder and the parent id
        // matched when the folder is read back.
        var parentId = parentFolder?.FolderId ?? -1;
        _tagsPlaylists.CreateFolder(name, parentId);
        var folders = await _tagsPlaylists.GetPlaylistFoldersAsync();
        // If several folders under this parent share the name, the last one in the returned order
        // is taken. If none matches under the parent, any folder of that name is taken, and Last
        // throws InvalidOperationException when no folder has the name at all.
        var folder = folders.LastOrDefault(f => f.FolderName == name && f.ParentFolderId == parentId)
                     ?? folders.Last(f => f.FolderName == name);
        return _tagsToScript(folder);
    }

    [Obsolete("Use async version")]
    public IEnumerable<NeonScriptPlaylistFolder> PlaylistFolders => GetPlaylistFolders();

    /// <summary>
    /// This blocks on the async read and then copies the result into a List.
    /// </summary>
    public List<NeonScriptPlaylistFolder> GetPlaylistFolders() => _tagsWait(PlaylistFoldersAsync).ToList();

    public async Task<IEnumerable<NeonScriptPlaylistFolder>> PlaylistFoldersAsync() =>
        (await _tagsPlaylists.GetPlaylistFoldersAsync()).Select(_tagsToScript).ToList();

    public void AddToPlaylist(NeonScriptPlaylist playlist, IEnumerable<NeonScriptTrack> tracks) =>
        _tagsWait(() => AddToPlaylistAsync(playlist, tracks));

    public void AddToPlaylist(NeonScriptPlaylist playlist, NeonScriptTrack track) => AddToPlaylist(playlist, [track]);

    /// <summary>
    /// The playlist is addressed only by its id, and the tracks are converted before the business
    /// adds them.
    /// </summary>
    public Task AddToPlaylistAsync(NeonScriptPlaylist playlist, IEnumerable<NeonScriptTrack> tracks) =>
        _tagsPlaylists.AddTracksToPlaylistAsync(playlist.PlaylistId, _tagsToHelium(tracks));

    public Task AddToPlaylistAsync(NeonScriptPlaylist playlist, NeonScriptTrack track) =>
        AddToPlaylistAsync(playlist, [track]);

    public void DeletePlaylist(NeonScriptPlaylist playlist) => _tagsPlaylists.DeletePlaylist(playlist.PlaylistId);

    public NeonScriptPlaylist CreatePlaylist(string name, NeonScriptPlaylistFolder? parentFolder = null)
    {
        // -1 is passed as the folder id when no parent folder is given, as in
        // CreatePlaylistFolderAsync.
        var folderId = parentFolder?.FolderId ?? -1;
        var id = _tagsPlaylists.CreatePlaylist(name, folderId);
        // The result is built from the id that CreatePlaylist returned, not read back, so Count
        // keeps its default value.
        return new NeonScriptPlaylist { PlaylistId = id, Name = name, FolderId = folderId };
    }

    public IEnumerable<NeonScriptTrack> TracksInPlaylist(NeonScriptPlaylist playlist) =>
        _tagsWait(() => TracksInPlaylistAsync(playlist));

    /// <summary>
    /// The tracks are converted and built into a List before they are returned, so the caller gets
    /// a finished collection.
    /// </summary>
    public async Task<IEnumerable<NeonScriptTrack>> TracksInPlaylistAsync(NeonScriptPlaylist playlist) =>
        (await _tagsPlaylists.GetTracksForPlaylistAsync(playlist.PlaylistId)).Select(t => t.ToScriptTrack()).ToList();

    [Obsolete("Prefer async version")]
    public IEnumerable<NeonScriptPlaylist> Playlists => GetPlaylists();

    /// <summary>
    /// This calls the business's synchronous GetPlaylists directly, without going through
    /// _tagsWait.
    /// </summary>
    public List<NeonScriptPlaylist> GetPlaylists() => _tagsPlaylists.GetPlaylists().Select(_tagsToScript).ToList();

    public async Task<IEnumerable<NeonScriptPlaylist>> PlaylistsAsync() =>
        (await _tagsPlaylists.GetPlaylistsAsync()).Select(_tagsToScript).ToList();

    /// <summary>
    /// The playlist string is passed unchanged to the script task, which produces the file list.
    /// </summary>
    public IEnumerable<string> FilesInPlaylist(string playlist) => FilesInPlaylistTask.FilesInPlaylist(playlist);

    public void ExportPlaylist(ScriptExportPlaylistType playlistType, string filename, bool relativePath,
        IEnumerable<NeonScriptTrack> tracks, bool extendedInformation = true)
    {
        // M3U8 and M3U share one exporter and differ only by its flag. Any other type maps to
        // null.
        IPlaylistExport exporter = playlistType switch
        {
            ScriptExportPlaylistType.M3U8 => new M3UExporter(true),
            ScriptExportPlaylistType.M3U => new M3UExporter(false),
            ScriptExportPlaylistType.PLS => new PlsExporter(),
            ScriptExportPlaylistType.Rekordbox => new RekordboxXmlExporter(),
            _ => null
        };
        // With a null exporter nothing happens, so an unrecognised type writes no file and raises
        // no error. The converted tracks are cast to INeonTrack at run time as they are
        // enumerated.
        exporter?.ExportPlaylist(filename, relativePath, _tagsToHelium(tracks).Cast<INeonTrack>(), extendedInformation);
    }

    #endregion Playlists
}
