using System;
using System.Collections.Generic;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using ZalreLia.Abstractions.Types;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Infrastructure.Commands;
using Helium.App.Types;
using Helium.App.UserControls;

namespace Helium.App.Helpers;

public static partial class GeneralAppHelpers
{
    /// <summary>
    /// Runs one album context-menu action for a view that hands no command table (the album view's own handler):
    /// value carries the action's payload (RateAlbumArgs, collection args...).
    /// </summary>
    public static Task HandleAlbumMenuByAction(CustomContextMenuItemAction action, object? value, int albumId)
    {
        return HandleAlbumMenu(action, albumId, commands: null, value: value);
    }

    /// <summary>
    /// Runs one album context-menu action for albumId. The value argument carries a payload for
    /// some actions, and commands supplies the view's command for each action. Failures are logged
    /// and never rethrown, so the returned task always completes normally.
    /// </summary>
    private static async Task HandleAlbumMenu(CustomContextMenuItemAction action,
        int albumId,
        Dictionary<CustomContextMenuItemAction, RelayCommand>? commands,
        object? value)
    {
        // A default action value means no item was chosen, so nothing is looked up or run.
        if (action == default)
            return;

        // This is looked up once, before the switch, for the browse actions. It is not checked for
        // null here.
        var album = HeliumAlbumCache.GetById(albumId);

        try
        {
            switch (action)
            {
                case CustomContextMenuItemAction.SetRating:
                    // A bare int is wrapped with the clicked album's id. A prepared RateAlbumArgs
                    // is passed through as it is. Any other value type does nothing.
                    if (value is int newRating)
                        await HandleRateAlbumArgs(new RateAlbumArgs { AlbumId = albumId, NewRating = newRating }, albumId);
                    else if (value is RateAlbumArgs rateAlbumArgs)
                        await HandleRateAlbumArgs(rateAlbumArgs, albumId);
                    break;

                case CustomContextMenuItemAction.SetReleaseType:
                    // Only an int release type is acted on. Any other value makes this item do
                    // nothing.
                    if (value is int releaseTypeId)
                        await HandleAteReltypeItem(new AteReltypeItem { AlbumId = albumId, ReleaseType = releaseTypeId }, albumId);

                    break;

                case CustomContextMenuItemAction.EditTags:
                    // When the dictionary yields no command for this action, the item does
                    // nothing. The same null check recurs in every command-driven case below.
                    var editTagsCommand = CommandFromDict(action, commands);
                    if (editTagsCommand is not null)
                        editTagsCommand.Execute(albumId);
                    break;

                case CustomContextMenuItemAction.ChangeAlbumArtist:
                    // A return here exits the whole handler while party mode stays locked. Nothing
                    // follows the switch, so this ends the same way a break would.
                    if (!UnlockPartymode())
                        return;
                    await ChangeAlbumArtistAsync(albumId);
                    break;

                case CustomContextMenuItemAction.ChangeArtistSortOrder:
                    if (!UnlockPartymode())
                        return;
                    // If no cached album has this id, the sort-order dialog is skipped.
                    var sortOrderAlbum = HeliumAlbumCache.GetById(albumId);
                    if (sortOrderAlbum is not null)
                    {
                        await ChangeSortOrderAsync(sortOrderAlbum.ArtistSortOrder, albumId);
                    }

                    break;

                case CustomContextMenuItemAction.EditAlbumReview:
                    // This inner try has an empty catch. Errors from the unlock prompt or the
                    // review command are dropped here and never reach the warning log below.
                    try
                    {
                        if (!UnlockPartymode())
                            return;
                        CommandFromDict(action, commands)?.Execute(albumId);
                    }
                    catch
                    { }
                    break;

                case CustomContextMenuItemAction.Rename:
                    if (!UnlockPartymode()) return;
                    var triggerRenameCommand = CommandFromDict(action, commands);
                    if (triggerRenameCommand is not null)
                    {
                        triggerRenameCommand.Execute(albumId);
                    }
                    break;


                // Queueing next requires party mode to be unlocked.
                case CustomContextMenuItemAction.QueueNext:
                    if (!UnlockPartymode())
                        return;

                    var queueNextCommand = CommandFromDict(action, commands);
                    if (queueNextCommand is not null)
                    {
                        queueNextCommand.Execute(albumId);
                    }
                    break;


                // Unlike QueueNext, this case has no party-mode check, so it runs while party mode
                // is locked.
                case CustomContextMenuItemAction.QueueLast:
                    var queueLastCommand = CommandFromDict(action, commands);
                    if (queueLastCommand is not null)
                    {
                        queueLastCommand.Execute(albumId);
                    }

                    break;

                case CustomContextMenuItemAction.AddToPlaylist:
                    if (!UnlockPartymode())
                        return;
                    var addToPlaylistCommand = CommandFromDict(action, commands);
                    if (addToPlaylistCommand is not null)
                    {
                        addToPlaylistCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.AddToDefaultPlaylist:
                    if (!UnlockPartymode())
                        return;
                    await AddAlbumToDefaultPlaylistAsync(albumId);
                    break;

                case CustomContextMenuItemAction.AlbumCollections:
                    if (!UnlockPartymode())
                        return;
                    // An AlbumCollectionArgs payload is handled directly, and the command is not
                    // run. Without that payload, the command runs with the album id.
                    if (value is AlbumCollectionArgs acca)
                    {
                        await HandleAlbumCollectionArgs(acca, albumId);
                        break;
                    }

                    var wipeAlbumFromCollectionCommand = CommandFromDict(action, commands);
                    if (wipeAlbumFromCollectionCommand is not null)
                    {
                        wipeAlbumFromCollectionCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.ChangePicture:
                    if (!UnlockPartymode())
                        return;
                    var changePictureCommand = CommandFromDict(action, commands);
                    if (changePictureCommand is not null)
                    {
                        changePictureCommand.Execute(albumId);
                    }

                    break;

                case CustomContextMenuItemAction.DownloadPicture:
                    if (!UnlockPartymode())
                        return;
                    var downloadPictureCommand = CommandFromDict(action, commands);
                    if (downloadPictureCommand is not null)
                    {
                        downloadPictureCommand.Execute(albumId);
                    }

                    break;



                // This case has no party-mode check and no entry in the commands dictionary. The
                // paste is performed directly.
                case CustomContextMenuItemAction.PastePicture:
                    PerformPasteAlbumImage(albumId);
                    break;


                // Viewing a picture is read-only and runs without unlocking party mode.
                case CustomContextMenuItemAction.ViewOriginalPicture:
                    var viewOriginalPictureCommand = CommandFromDict(action, commands);
                    if (viewOriginalPictureCommand is not null)
                    {
                        viewOriginalPictureCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.RemovePicture:
                    if (!UnlockPartymode())
                        return;
                    var removePictureCommand = CommandFromDict(action, commands);
                    if (removePictureCommand is not null)
                    {
                        removePictureCommand.Execute(albumId);
                    }
                    break;


                case CustomContextMenuItemAction.SaveAlbumPictureToTags:
                    if (!UnlockPartymode())
                        return;
                    var saveBlankPictureToTagsCommand = CommandFromDict(action, commands);
                    if (saveBlankPictureToTagsCommand is not null)
                    {
                        saveBlankPictureToTagsCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.LoadAlbumPictureFromTags:
                    if (!UnlockPartymode())
                        return;
                    var loadPictureFromTagsCommand = CommandFromDict(action, commands);
                    if (loadPictureFromTagsCommand is not null)
                    {
                        loadPictureFromTagsCommand.Execute(albumId);
                    }
                    break;

                // None of the browse cases check party mode. Each one receives the album fetched
                // before the switch.
                case CustomContextMenuItemAction.BrowseArtistInMusicExplorer:
                    await BrowseArtistInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseArtistInArtistView:
                    await BrowseArtistInArtistView(album!);
                    break;

                case CustomContextMenuItemAction.BrowseArtistInSearch:
                    await BrowseArtistInSearch(album!);
                    break;

                case CustomContextMenuItemAction.BrowseAlbumInMusicExplorer:
                    await BrowseAlbumInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseAlbumInAlbumView:
                    await BrowseAlbumInAlbumView(album!);
                    break;

                case CustomContextMenuItemAction.BrowseAlbumInSearch:
                    await BrowseAlbumInSearch(album!);
                    break;

                case CustomContextMenuItemAction.BrowseGenreInMusicExplorer:
                    await BrowseGenreInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseGenreInGenreView:
                    await BrowseGenreInGenreView(album!);
                    break;

                case CustomContextMenuItemAction.BrowseYearInMusicExplorer:
                    await BrowseYearInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseYearInYearView:
                    await BrowseYearInYearView(album!);
                    break;

                case CustomContextMenuItemAction.BrowseLabelInMusicExplorer:
                    await BrowseLabelInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseLabelInLabelView:
                    await BrowseLabelInLabelView(album!);
                    break;

                case CustomContextMenuItemAction.BrowseFolderInMusicExplorer:
                    await BrowseFolderInMusicExplorer(album!);
                    break;

                case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                    await BrowseFolderInWindowsExplorer(album!);
                    break;

                // Selection changes are not gated by party mode.
                case CustomContextMenuItemAction.EnableMultiSelect:
                    var enableMultiSelectCommand = CommandFromDict(action, commands);
                    if (enableMultiSelectCommand is not null)
                    {
                        enableMultiSelectCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.SelectAll:
                    var selectAllCommand = CommandFromDict(action, commands);
                    if (selectAllCommand is not null)
                    {
                        selectAllCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.SelectNone:
                    var selectNoneCommand = CommandFromDict(action, commands);
                    if (selectNoneCommand is not null)
                    {
                        selectNoneCommand.Execute(albumId);
                    }
                    break;

                // Sync and volume assignment change library data, so each needs party mode to be
                // unlocked first.
                case CustomContextMenuItemAction.AddToSynchronization:
                    if (!UnlockPartymode())
                        return;
                    var addAlbumToSynchProjectCommand = CommandFromDict(action, commands);
                    if (addAlbumToSynchProjectCommand is not null)
                    {
                        addAlbumToSynchProjectCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.AssignToVolume:
                    if (!UnlockPartymode())
                        return;
                    var assignAlbumToVolumeCommand = CommandFromDict(action, commands);
                    if (assignAlbumToVolumeCommand is not null)
                    {
                        assignAlbumToVolumeCommand.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.ClearAssignedVolumes:
                    if (!UnlockPartymode())
                        return;
                    var clearAssignedVolumesCommand = CommandFromDict(action, commands);
                    if (clearAssignedVolumesCommand is not null)
                    {
                        clearAssignedVolumesCommand.Execute(albumId);
                    }
                    break;


                case CustomContextMenuItemAction.MoveToAlbum:
                    if (!UnlockPartymode())
                        return;
                    var simpleMoveToAlbumCommand = CommandFromDict(action, commands);
                    if (simpleMoveToAlbumCommand is not null)
                    {
                        simpleMoveToAlbumCommand.Execute(albumId);
                    }

                    break;

                case CustomContextMenuItemAction.Remove:
                    if (!UnlockPartymode())
                        return;
                    var showMergeAlbumWindow = CommandFromDict(action, commands);
                    if (showMergeAlbumWindow is not null)
                    {
                        showMergeAlbumWindow.Execute(albumId);
                    }
                    break;

                case CustomContextMenuItemAction.Properties:
                    if (!UnlockPartymode())
                        return;
                    await ShowAlbumProperties(albumId);
                    break;

                // This opens the view-wide settings window. It uses neither the album nor a
                // command.
                case CustomContextMenuItemAction.Options:
                    AlbumViewSettingsWindow.ShowAlbumViewSettingsWindow();
                    break;

                // This opens the menu builder for the album-view menu type, without a party-mode
                // check.
                case CustomContextMenuItemAction.CustomizeContextMenu:
                    ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.AlbumView);
                    break;

            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged.
            Log.Warning($"Error in HandleAlbumMenu: {ex.Message}");
        }
    }

    /// <summary>
    /// Sets the rating chosen in the album menu (half stars 0-10) on the album's tracks on the
    /// 0-255 scale (GeneralAppHelpers.ApplicationHookAndRating's SetRating).
    /// </summary>
    private static Task HandleRateAlbumArgs(RateAlbumArgs args, int albumId) =>
        SetRating(args.AlbumId > 0 ? args.AlbumId : albumId, TalrofenHelpers.UpsizeRating(args.NewRating));

    /// <summary>Sets the release type chosen in the album menu on the album's tracks (their tags and the library).</summary>
    private static Task HandleAteReltypeItem(AteReltypeItem item, int albumId) =>
        WriteAlbumTracksAsync(item.AlbumId > 0 ? item.AlbumId : albumId,
            track => track.ReleaseType = (ReleaseTypes)(byte)item.ReleaseType,
            file => file.Id3V2Tag.SetReleaseType((ReleaseTypes)(byte)item.ReleaseType));

    /// <summary>Asks for the album artist and writes it to the album's tracks.</summary>
    private static Task ChangeAlbumArtistAsync(int albumId)
    {
        var album = HeliumAlbumCache.GetById(albumId);
        var albumArtist = ScriptInputDialog.InputDialog(TranslationHelper.GetString("AlbumArtist", StringCasing.Normal), album?.AlbumArtist ?? string.Empty);
        if (string.IsNullOrWhiteSpace(albumArtist))
            return Task.CompletedTask;

        return WriteAlbumTracksAsync(albumId, track => track.AlbumArtist = albumArtist, file => file.Id3V2Tag.SetAlbumArtist(albumArtist));
    }

    /// <summary>Asks for the artist sort order (starting from the current one) and writes it to the album's tracks.</summary>
    private static Task ChangeSortOrderAsync(string currentSortOrder, int albumId)
    {
        var sortOrder = ScriptInputDialog.InputDialog(TranslationHelper.GetString("ArtistSortOrder", StringCasing.Normal), currentSortOrder ?? string.Empty);
        if (sortOrder == null || sortOrder == currentSortOrder)
            return Task.CompletedTask;

        return WriteAlbumTracksAsync(albumId, track => track.ArtistSortOrder = sortOrder, file => file.Id3V2Tag.SetArtistSortOrder(sortOrder));
    }

    /// <summary>Puts the album in the collection, or takes it out (the album menu's collection items).</summary>
    private static async Task HandleAlbumCollectionArgs(AlbumCollectionArgs args, int albumId)
    {
        var id = args.AlbumId > 0 ? args.AlbumId : albumId;
        if (args.IsSet)
            await AlbumViewBusiness.AddAlbumToCollectionAsync(args.CollectionId, id);
        else
            AlbumViewBusiness.RemoveAlbumFromCollection(args.CollectionId, id);

        EventAggregator.Publish(new AlbumCollectionChangedEvent { AlbumId = id });
    }

    /// <summary>The picture on the clipboard becomes the album's picture.</summary>
    private static void PerformPasteAlbumImage(int albumId)
    {
        var pictureFile = ClipboardHelper.ClipboardImageToFile();
        if (string.IsNullOrEmpty(pictureFile))
            return;

        SelectPictureFileHelper.UpdateAlbumPicture(AlbumViewBusiness.AlbumFromCache(albumId), pictureFile, null, null);
        EventAggregator.Publish(new AlbumImagePastedEvent { AlbumId = albumId });
    }

    /// <summary>The file properties of the album's tracks whose files exist.</summary>
    private static async Task ShowAlbumProperties(int albumId)
    {
        var tracks = AlbumViewBusiness.GetTracksForAlbum(albumId).Where(t => System.IO.File.Exists(t.FullFilename)).ToList();
        if (tracks.Count == 0)
            return;

        var window = new Helium.App.Features.Properties.FilePropertiesDialog();
        await window.InitializeToolAsync(tracks);
        window.ShowDialog();
    }

    /// <summary>
    /// One album-wide tag change: set on the cached tracks and in each existing file's ID3v2 tag (as SetRating does),
    /// then written to the library and the album re-read.
    /// </summary>
    private static async Task WriteAlbumTracksAsync(int albumId, Action<HeliumTrack> setTrack, Action<ZalreLia.IMAudioFile> setTag)
    {
        var imFileList = new IMFileList();
        foreach (var track in AlbumViewBusiness.GetTracksForAlbum(albumId))
        {
            setTrack(track);
            var item = imFileList.AddItem(track.FullFilename, track.DetailId, true);
            if (item == null || !System.IO.File.Exists(track.FullFilename))
                continue;

            var audioFile = AudioFileFactory.GetInstance(false);
            audioFile.LoadFile(track.FullFilename, false);
            audioFile.CopyActiveTagTypeToId3V2();
            setTag(audioFile);
            audioFile.SaveId3V2CacheAsFile(item.TempFilename, true);
            item.IsChanged = true;
        }

        await GeneralToolHelpers.UpdateTagsInDatabase(imFileList, false, null, false);
        await AlbumViewBusiness.RecacheAlbumsAsync(new List<int> { albumId });
    }

    /// <summary>
    /// The picture address of an image dragged from a web page: the src of the first img element of the dropped HTML
    /// fragment, or null when the fragment holds none.
    /// </summary>
    public static string? GetUrlFromDragAndDrop(System.Windows.IDataObject data)
    {
        var html = data.GetData("text/html") as string ?? data.GetData(System.Windows.DataFormats.Html) as string;
        if (string.IsNullOrEmpty(html))
            return null;

        var match = System.Text.RegularExpressions.Regex.Match(html, "<img[^>]+src\\s*=\\s*[\"']([^\"']+)[\"']",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        return match.Success ? System.Net.WebUtility.HtmlDecode(match.Groups[1].Value) : null;
    }

    /// <summary>
    /// Downloads a file (a dropped web picture) into the temp folder and returns its local path, or null when the
    /// download fails.
    /// </summary>
    public static async Task<string?> DownloadFileAsync(string url)
    {
        try
        {
            using var client = new System.Net.Http.HttpClient();
            var bytes = await client.GetByteArrayAsync(url);
            var extension = System.IO.Path.GetExtension(new Uri(url).AbsolutePath);
            var localFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + (string.IsNullOrEmpty(extension) ? ".jpg" : extension));
            await System.IO.File.WriteAllBytesAsync(localFile, bytes);
            return localFile;
        }
        catch (Exception ex) when (ex is System.Net.Http.HttpRequestException or UriFormatException or System.IO.IOException or TaskCanceledException)
        {
            Log.Warning($"DownloadFileAsync {url}: {ex.Message}");
            return null;
        }
    }

    /// <summary>The picture shown for an album without one (the picture cache's default album image).</summary>
    public static string DefaultAlbumPicture =>
        ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.Helpers.IPictureCache>().GetDefaultImagePath(Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Album);

    /// <summary>
    /// Starts dragging an album's tracks (from an album list to the play queue, a playlist or another program): the
    /// payload holds the tracks for the program's drop targets and their files for other programs; caption names the
    /// drag.
    /// </summary>
    public static void OnDragInit(Telerik.Windows.DragDrop.DragInitializeEventArgs e, List<HeliumTrack> tracks, string caption)
    {
        var dataObject = Telerik.Windows.DragDrop.DragDropPayloadManager.GeneratePayload(null);
        var draggedItems = tracks.Cast<object>().ToList();
        var dropIndicationDetails = new DropIndicationDetails { CurrentDraggedItem = new DropHolderHelper { Items = draggedItems } };

        dataObject.SetData("DraggedItem", draggedItems);
        dataObject.SetData("DropDetails", dropIndicationDetails);
        dataObject.SetData(System.Windows.DataFormats.FileDrop, tracks.Select(t => t.FullFilename).ToArray());

        e.AllowedEffects = System.Windows.DragDropEffects.All;
        e.DragVisual = caption;
        e.DragVisualOffset = e.RelativeStartPoint;
        e.Data = dataObject;
    }

    /// <summary>The plain arrow while an album is dragged.</summary>
    public static void OnGiveFeedback(Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
    {
        e.SetCursor(System.Windows.Input.Cursors.Arrow);
        e.Handled = true;
    }

    /// <summary>The status bar's text for a list of albums.</summary>
    public static string GenericAlbumStatus(int count) =>
        $"{count} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";

    /// <summary>The status bar's text for a list of artists.</summary>
    public static string GenericArtistStatus(int count) =>
        $"{count} {TranslationHelper.GetString("artists")} {TranslationHelper.GetString("shown")}";

    /// <summary>
    /// The status bar's text for a track list: the tracks shown and their length, and the selected ones and theirs.
    /// </summary>
    public static string GenericTracklistStatus(Telerik.Windows.Controls.RadGridView grid, int count, string totalDuration, string selectedDuration)
    {
        var text = $"{count} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")} ({totalDuration})";
        var selected = grid?.SelectedItems.Count ?? 0;
        return selected > 0 ? $"{text}, {selected} {TranslationHelper.GetString("selected")} ({selectedDuration})" : text;
    }

    /// <summary>
    /// Removes every cached thumbnail (a library was opened, created or removed); the next start makes them again.
    /// </summary>
    public static void ClearImageCache()
    {
        DeleteCachedPictures("*.jpg");
    }

    private static void DeleteCachedPictures(string pattern)
    {
        var root = HeliumGlobal.Instance.ImageCacheRootFolder;
        if (string.IsNullOrEmpty(root) || !System.IO.Directory.Exists(root))
            return;

        foreach (var file in System.IO.Directory.EnumerateFiles(root, pattern, System.IO.SearchOption.AllDirectories))
        {
            try
            {
                System.IO.File.Delete(file);
            }
            catch (System.IO.IOException ex)
            {
                Log.Warning($"Unable to remove cached picture {file}: {ex.Message}");
            }
        }

        // The start-up makes the thumbnails again (MainViewHelpers.PreloadCacheData).
        HeliumGlobal.Instance.ForceCachePictures = true;
    }

    /// <summary>
    /// The view that is being shown while its page is still being built (set by the pages before and after they load).
    /// </summary>
    public static ViewTypes TransitioningToView { get; set; }

    /// <summary>
    /// A picture dropped on an album's or artist's picture: a dropped file, or an image dragged from a web page
    /// (downloaded first), goes to command as a DropHelper with the item's id.
    /// </summary>
    public static async Task ProcessDropAsync(System.Windows.IDataObject data, RelayCommand command, int id)
    {
        string? filename = null;
        if (data.GetData(System.Windows.DataFormats.FileDrop) is string[] files && files.Length > 0)
        {
            filename = files[0];
        }
        else
        {
            var url = GetUrlFromDragAndDrop(data);
            if (!string.IsNullOrEmpty(url))
                filename = await DownloadFileAsync(url);
        }

        if (!string.IsNullOrEmpty(filename))
            command?.Execute(new DropHelper { Id = id, Filename = filename });
    }

    /// <summary>The same drop, from an event handler that does not wait for it.</summary>
    public static async void ProcessDrop(System.Windows.IDataObject data, RelayCommand command, int id)
    {
        await ProcessDropAsync(data, command, id);
    }

    /// <summary>Plays the tracks now: they replace the play queue (MCP server, explorer menus).</summary>
    public static void PlayTracks(IEnumerable<HeliumTrack> tracks)
    {
        var list = tracks.ToList();
        if (list.Count == 0)
            return;

        var playQueue = ServiceLocator.Instance.PlayQueueBusiness;
        playQueue.EnqueueAndPlay(list);
        EventAggregator.Publish(new RefreshPlayqueueEvent());
        ServiceLocator.Instance.BassPlayer.PlayTrack(playQueue.ActiveTrack, true);
    }

    /// <summary>Puts the tracks after the playing one in the play queue.</summary>
    public static void PlayTracksNext(IEnumerable<HeliumTrack> tracks)
    {
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(tracks.ToList());
        EventAggregator.Publish(new RefreshPlayqueueEvent());
    }

    /// <summary>Puts the tracks at the end of the play queue.</summary>
    public static void PlayTracksLast(IEnumerable<HeliumTrack> tracks)
    {
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(tracks.ToList());
        EventAggregator.Publish(new RefreshPlayqueueEvent());
    }

    /// <summary>The tracks selected in a track grid, in the grid's order.</summary>
    public static List<HeliumTrack> GetSelectedList(this Telerik.Windows.Controls.RadGridView grid)
    {
        return grid.SelectedItems.OfType<HeliumTrack>().OrderBy(t => grid.Items.IndexOf(t)).ToList();
    }

    /// <summary>
    /// Sizes every column of a track grid to its content, then saves the columns (saveColumns) for the next time.
    /// </summary>
    public static void AutoSizeColumns(Telerik.Windows.Controls.RadGridView grid, Action saveColumns, IEnumerable<HeliumTrack> tracks)
    {
        // An empty list has no content to measure, so the widths stay as they are.
        if (tracks == null || !tracks.Any())
            return;

        foreach (var column in grid.Columns)
            column.Width = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Auto);

        grid.UpdateLayout();
        saveColumns?.Invoke();
    }

    /// <summary>
    /// Takes a folder's tracks out of the library (the explorer's library folders), or, with deleteFromDisk, also
    /// deletes the folder and its files (the computer's folders); the user confirms first. True when it was done.
    /// </summary>
    public static async Task<bool> RemoveFolder(string path, bool deleteFromDisk = false)
    {
        if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            return false;

        var question = deleteFromDisk
            ? $"{TranslationHelper.GetString("RemoveFolder")}: {path}?"
            : $"{TranslationHelper.GetString("RemoveFolder")}: {path} ({TranslationHelper.GetString("tracks")})?";
        if (MessageBoxWindow.ShowMessageQuery(question, TranslationHelper.GetString("RemoveFolder"), System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
            return false;

        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var tracks = (await trackViewBusiness.GetAllFilesInPathAsync(path))
            .Select(t => trackViewBusiness.FromCacheById(t.Id)).Where(t => t != null).ToList();
        if (tracks.Count > 0)
            await trackViewBusiness.RemoveTracksEx(tracks);

        if (deleteFromDisk)
            System.IO.Directory.Delete(path, true);

        return true;
    }

    /// <summary>
    /// Renames a folder (the user types the new name); the library's tracks in it follow. True when it was renamed.
    /// </summary>
    public static async Task<bool> RenameFolderAsync(string path)
    {
        if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            return false;

        var oldName = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        var newName = ScriptInputDialog.InputDialog(TranslationHelper.GetString("RenameFolder"), oldName);
        if (string.IsNullOrWhiteSpace(newName) || newName == oldName)
            return false;

        var newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar)) ?? string.Empty, newName);
        await MoveFolderAndTracksAsync(path, newPath);
        return true;
    }

    /// <summary>Moves a folder to a folder the user picks; the library's tracks in it follow. True when it was moved.</summary>
    public static bool MoveFolder(string path)
    {
        if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            return false;

        string target = null;
        GeneralToolHelpers.SelectFolder(System.IO.Path.GetDirectoryName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar)), folder => target = folder);
        if (string.IsNullOrEmpty(target))
            return false;

        var newPath = System.IO.Path.Combine(target, System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar)));
        if (string.Equals(newPath, path, StringComparison.OrdinalIgnoreCase))
            return false;

        MoveFolderAndTracksAsync(path, newPath).GetAwaiter().GetResult();
        return true;
    }

    /// <summary>Makes a sub-folder (the user types its name) in path.</summary>
    public static void NewFolder(string path)
    {
        if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            return;

        var name = ScriptInputDialog.InputDialog(TranslationHelper.GetString("NewFolder"));
        if (!string.IsNullOrWhiteSpace(name))
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(path, name));
    }

    private static async Task MoveFolderAndTracksAsync(string path, string newPath)
    {
        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var tracks = await trackViewBusiness.GetAllFilesInPathAsync(path);
        System.IO.Directory.Move(path, newPath);
        foreach (var track in tracks)
        {
            var cached = trackViewBusiness.FromCacheById(track.Id);
            var oldTrackPath = cached?.Path ?? System.IO.Path.GetDirectoryName(track.Filename) ?? path;
            trackViewBusiness.UpdatePath(track.Id, newPath + oldTrackPath.Substring(Math.Min(path.Length, oldTrackPath.Length)));
        }
    }

    private static Helium.Business.Interfaces.IPlaylistBusiness PlaylistBusiness => ServiceLocator.Instance.PlaylistBusiness;

    /// <summary>A new playlist (the user names it) in the folder; true when it was made.</summary>
    public static bool NewPlaylist(int folderId)
    {
        var name = AskName(RenameMode.New, string.Empty, PlaylistBusiness.GetPlaylistNamesInFolder(folderId));
        if (name == null)
            return false;

        PlaylistBusiness.CreatePlaylist(name, folderId);
        return true;
    }

    /// <summary>A new playlist folder (the user names it) in the folder.</summary>
    public static Task NewPlaylistFolderAsync(int folderId)
    {
        var name = AskName(RenameMode.New, string.Empty, PlaylistBusiness.GetFoldersInFolder(folderId));
        if (name == null)
            return Task.CompletedTask;

        PlaylistBusiness.CreateFolder(name, folderId);
        return EventAggregator.PublishAsync(new PlaylistFolderCreatedEvent());
    }

    /// <summary>Renames the playlist (the user types the name).</summary>
    public static Task RenamePlaylistAsync(HeliumPlaylist playlist)
    {
        if (playlist == null)
            return Task.CompletedTask;

        var name = AskName(RenameMode.Rename, playlist.Name, PlaylistBusiness.GetPlaylistNamesInFolder(playlist.FolderId));
        if (name == null)
            return Task.CompletedTask;

        PlaylistBusiness.RenamePlaylist(playlist.PlaylistId, name);
        return EventAggregator.PublishAsync(new PlaylistRenamedEvent { PlaylistId = playlist.PlaylistId, Name = name });
    }

    /// <summary>Renames the playlist folder (the user types the name).</summary>
    public static Task RenamePlaylistFolderAsync(HeliumPlaylistFolder folder)
    {
        if (folder == null)
            return Task.CompletedTask;

        var name = AskName(RenameMode.Rename, folder.FolderName, PlaylistBusiness.GetFoldersInFolder(folder.ParentFolderId));
        if (name == null)
            return Task.CompletedTask;

        PlaylistBusiness.RenamePlaylistFolder(folder.FolderId, name);
        return EventAggregator.PublishAsync(new PlaylistFolderRenamedEvent { PlaylistFolderId = folder.FolderId, Name = name });
    }

    /// <summary>Deletes the playlist after the user confirms.</summary>
    public static void DeletePlaylist(int playlistId)
    {
        if (!Confirm(TranslationHelper.GetString("DeletePlaylist")))
            return;

        PlaylistBusiness.DeletePlaylist(playlistId);
        EventAggregator.Publish(new PlaylistDeletedEvent { PlaylistId = playlistId });
    }

    /// <summary>Deletes the playlist folder after the user confirms.</summary>
    public static Task DeletePlaylistFolderAsync(int folderId)
    {
        if (!Confirm(TranslationHelper.GetString("DeletePlaylistFolder")))
            return Task.CompletedTask;

        PlaylistBusiness.DeleteFolder(folderId);
        return EventAggregator.PublishAsync(new PlaylistFolderDeletedEvent());
    }

    /// <summary>Plays the playlist: its tracks replace the play queue.</summary>
    public static async Task PlayPlaylistAsync(int playlistId) => PlayTracks(await PlaylistBusiness.GetTracksForPlaylistAsync(playlistId));

    /// <summary>Puts the playlist's tracks after the playing one.</summary>
    public static async Task EnqueuePlaylistNextAsync(int playlistId) => PlayTracksNext(await PlaylistBusiness.GetTracksForPlaylistAsync(playlistId));

    /// <summary>Puts the playlist's tracks at the end of the play queue.</summary>
    public static async Task EnqueuePlaylistLastAsync(int playlistId) => PlayTracksLast(await PlaylistBusiness.GetTracksForPlaylistAsync(playlistId));

    private static string? AskName(RenameMode mode, string current, List<string> existingNames)
    {
        var window = new RenameWindow { RenameMode = mode, ExistingNames = existingNames };
        window.TextBox.Text = current;
        if (window.ShowDialog() != true || string.IsNullOrWhiteSpace(window.TextBox.Text))
            return null;

        return window.TextBox.Text.Trim();
    }

    private static bool Confirm(string question) =>
        MessageBoxWindow.ShowMessageQuery(question + "?", question, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes;

    /// <summary>
    /// A click in an album menu of MenuBuilder.BuildAlbumsMenu. The item's Tag is an argument object (a script to
    /// run on the album, an album collection to join or leave, a release type) or the boxed int command code the
    /// caller's commands are keyed by; code 6 opens the album's folder in Windows Explorer.
    /// </summary>
    public static async Task HandleAlbumMenu(object tag, int albumId, Dictionary<int, RelayCommand> commands)
    {
        try
        {
            switch (tag)
            {
                case ScriptExecArgs scriptExecArgs:
                    scriptExecArgs.Id = albumId;
                    if (commands != null && commands.TryGetValue(AlbumMenuExecScript, out var scriptCommand))
                        scriptCommand?.Execute(scriptExecArgs);
                    break;
                case AlbumCollectionArgs albumCollectionArgs:
                    await HandleAlbumMenuByAction(CustomContextMenuItemAction.AlbumCollections, albumCollectionArgs, albumId);
                    break;
                case AteReltypeItem ateReltypeItem:
                    await HandleAlbumMenuByAction(CustomContextMenuItemAction.SetReleaseType, ateReltypeItem.ReleaseType,
                        ateReltypeItem.AlbumId > 0 ? ateReltypeItem.AlbumId : albumId);
                    break;
                case int code when code == AlbumMenuOpenInExplorer:
                    var album = (await ServiceLocator.Instance.AlbumViewBusiness.GetSpecificAlbum(albumId)).FirstOrDefault();
                    if (album != null)
                        OpenWindowsExplorer(album.AlbumPath, true);
                    break;
                case int code:
                    if (commands != null && commands.TryGetValue(code, out var command))
                        command?.Execute(albumId);
                    break;
            }
        }
        catch (Exception ex)
        {
            Log.Warning($"Error in HandleAlbumMenu: {ex.Message}");
        }
    }

    // The command codes of the album menu that are handled here rather than by a caller's command.
    private const int AlbumMenuOpenInExplorer = 6;
    private const int AlbumMenuExecScript = 22;
}
