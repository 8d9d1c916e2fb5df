using System;
using System.Collections.Generic;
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
    /// Sets the rating chosen in the album menu on the album's tracks (GeneralAppHelpers.4's SetRating).
    /// </summary>
    private static Task HandleRateAlbumArgs(RateAlbumArgs args, int albumId) =>
        SetRating(args.AlbumId > 0 ? args.AlbumId : albumId, args.NewRating);
}
