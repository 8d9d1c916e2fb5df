/*
 * Routes one album context-menu choice to the code that carries it out, keyed by the
 * CustomContextMenuItemAction value and the album id. Each case takes one of four routes: a
 * dedicated async helper, a RelayCommand looked up with CommandFromDict and executed with the
 * album id, a typed payload from value (rating, release type or collection args), or a static
 * settings or designer window. Many cases first call UnlockPartymode and abandon the action when
 * it returns false. The whole switch sits in one try block, so a failing handler is logged rather
 * than thrown back to the menu that raised it.
 */
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Audio.Analysis;
using Helium.Core.Utils;
using Helium.ErrorReporting;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.App.Helpers {
    public static partial class GeneralAppHelpers {
        /// <summary>
        /// Handles a single menu click for the album with id albumId; value carries extra data only
        /// for rating, release type and collection actions, and commands supplies the RelayCommand
        /// for actions that delegate to a view. Action values with no matching case fall through
        /// the switch and do nothing.
        /// </summary>
        async static Task HandleAlbumMenu(CustomContextMenuItemAction action, int albumId, object value, Dictionary<CustomContextMenuItemAction, RelayCommand> commands) {
            // None is the only value rejected before the album lookup, so a blank menu entry costs
            // no cache access.
            if (action == CustomContextMenuItemAction.None) return;
            // The album is fetched once here and handed, as an object rather than an id, to every
            // Browse helper below; other cases use only albumId.
            HeliumAlbum album = HeliumAlbumCache.GetById(albumId);

            // An exception from any awaited helper or executed command lands in the catch at the
            // end and is logged as a warning, so the caller never sees a failure.
            try {
                switch (action) {
                    case CustomContextMenuItemAction.SetRating:
                        // Rating arrives either as int or as RateAlbumArgs.
                        if (value is int intRating) {
                            // A plain int is wrapped into RateAlbumArgs with this albumId, so both
                            // forms reach HandleRateAlbumArgs in the same shape; for example,
                            // value 4 becomes { AlbumId = albumId, NewRating = 4 }.
                            await HandleRateAlbumArgs(new RateAlbumArgs { AlbumId = albumId, NewRating = intRating }, albumId);
                        } else if (value is RateAlbumArgs rateArgs) {
                            // A ready-made RateAlbumArgs is passed through unchanged, alongside
                            // the albumId of this call; any value that is neither int nor
                            // RateAlbumArgs leaves the rating untouched.
                            await HandleRateAlbumArgs(rateArgs, albumId);
                        }
                        break;

                    case CustomContextMenuItemAction.SetReleaseType:
                        // Handle release type change
                        if (value is int newReleaseType) {
                            // Only an int payload is accepted; any other value type skips the
                            // change without logging.
                            await HandleAteReltypeItem(new AteReltypeItem { AlbumId = albumId, ReleaseType = newReleaseType }, albumId);
                        }
                        break;

                    case CustomContextMenuItemAction.EditTags:
                        // CommandFromDict returns null when the dictionary holds no command for
                        // this action, and the check below then makes the menu item do nothing.
                        var editCommand = CommandFromDict(CustomContextMenuItemAction.EditTags, commands);
                        if (editCommand != null) {
                            editCommand.Execute(albumId);
                        }
                        break;

                    case CustomContextMenuItemAction.ChangeAlbumArtist:
                        // Partymode gate: hide in party mode.
                        if (!UnlockPartymode()) return;
                        await ChangeAlbumArtistAsync(albumId);
                        break;

                    case CustomContextMenuItemAction.ChangeArtistSortOrder:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        // The album is read again here so its current ArtistSortOrder seeds the
                        // change; a missing album skips the action without error.
                        var currentAlbum = HeliumAlbumCache.GetById(albumId);
                        if (currentAlbum != null) {
                            await ChangeSortOrderAsync(currentAlbum.ArtistSortOrder, albumId);
                        }
                        break;

                    case CustomContextMenuItemAction.EditAlbumReview:
                        // This inner try swallows any exception from the review command, so the
                        // outer catch never logs review failures; the return inside it still ends
                        // the method when UnlockPartymode returns false.
                        try {
                            // Hide in party mode.
                            if (!UnlockPartymode()) return;

                            var reviewCommand = CommandFromDict(action, commands);
                            reviewCommand?.Execute(albumId);
                        } catch {
                            // Ignore..
                        }
                        break;

                    case CustomContextMenuItemAction.Rename:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var renameCommand = CommandFromDict(action, commands);
                        renameCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.QueueNext:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var queueNextCommand = CommandFromDict(action, commands);
                        queueNextCommand?.Execute(albumId);
                        break;

                    // Unlike QueueNext, queuing at the end runs without the UnlockPartymode check.
                    case CustomContextMenuItemAction.QueueLast:
                        // Not gated.
                        var queueLastCommand = CommandFromDict(action, commands);
                        queueLastCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.AddToPlaylist:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var playlistCommand = CommandFromDict(action, commands);
                        playlistCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.AddToDefaultPlaylist:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        await AddAlbumToDefaultPlaylistAsync(albumId);
                        break;

                    case CustomContextMenuItemAction.AlbumCollections:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        // Handle album collection toggle
                        if (value is AlbumCollectionArgs collectionArgs) {
                            // A typed AlbumCollectionArgs payload goes to
                            // HandleAlbumCollectionArgs; anything else, including a null value, is
                            // treated as a plain command and executed with the album id.
                            await HandleAlbumCollectionArgs(collectionArgs, albumId);
                        } else {
                            // Fallback for other collection actions
                            var collectionsCommand = CommandFromDict(action, commands);
                            collectionsCommand?.Execute(albumId);
                        }
                        break;

                    case CustomContextMenuItemAction.ChangePicture:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var changePictureCommand = CommandFromDict(action, commands);
                        changePictureCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.DownloadPicture:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var downloadCommand = CommandFromDict(action, commands);
                        downloadCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.PastePicture:
                        // Pasting runs synchronously and without the UnlockPartymode check, unlike
                        // the other picture-changing actions around it.
                        PerformPasteAlbumImage(albumId);
                        break;

                    case CustomContextMenuItemAction.ViewOriginalPicture:
                        // View-only; not gated.
                        var viewCommand = CommandFromDict(action, commands);
                        viewCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.RemovePicture:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var removePictureCommand = CommandFromDict(action, commands);
                        removePictureCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.SaveAlbumPictureToTags:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var saveToTagsCommand = CommandFromDict(action, commands);
                        saveToTagsCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.LoadAlbumPictureFromTags:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var loadFromTagsCommand = CommandFromDict(action, commands);
                        loadFromTagsCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.BrowseArtistInMusicExplorer:
                        // None of the Browse cases call UnlockPartymode, and each receives the
                        // album fetched at the start of the method, which may be null if the cache
                        // had no entry for albumId.
                        await BrowseArtistInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseArtistInArtistView:
                        await BrowseArtistInArtistView(album);
                        break;

                    case CustomContextMenuItemAction.BrowseArtistInSearch:
                        await BrowseArtistInSearch(album);
                        break;

                    case CustomContextMenuItemAction.BrowseAlbumInMusicExplorer:
                        await BrowseAlbumInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseAlbumInAlbumView:
                        await BrowseAlbumInAlbumView(album);
                        break;

                    case CustomContextMenuItemAction.BrowseAlbumInSearch:
                        await BrowseAlbumInSearch(album);
                        break;

                    case CustomContextMenuItemAction.BrowseGenreInMusicExplorer:
                        await BrowseGenreInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseGenreInGenreView:
                        await BrowseGenreInGenreView(album);
                        break;

                    case CustomContextMenuItemAction.BrowseYearInMusicExplorer:
                        await BrowseYearInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseYearInYearView:
                        await BrowseYearInYearView(album);
                        break;

                    case CustomContextMenuItemAction.BrowseLabelInMusicExplorer:
                        await BrowseLabelInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseLabelInLabelView:
                        await BrowseLabelInLabelView(album);
                        break;

                    case CustomContextMenuItemAction.BrowseFolderInMusicExplorer:
                        await BrowseFolderInMusicExplorer(album);
                        break;

                    case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                        await BrowseFolderInWindowsExplorer(album);
                        break;

                    // The selection actions still pass albumId to Execute, though the same command
                    // is used whatever album was clicked on.
                    case CustomContextMenuItemAction.EnableMultiSelect:
                        // View-only; not gated.
                        var multiSelectCommand = CommandFromDict(action, commands);
                        multiSelectCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.SelectAll:
                        // View-only; not gated.
                        var selectAllCommand = CommandFromDict(action, commands);
                        selectAllCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.SelectNone:
                        // View-only; not gated.
                        var selectNoneCommand = CommandFromDict(action, commands);
                        selectNoneCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.AddToSynchronization:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var syncCommand = CommandFromDict(action, commands);
                        syncCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.AssignToVolume:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var assignCommand = CommandFromDict(action, commands);
                        assignCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.ClearAssignedVolumes:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var clearCommand = CommandFromDict(action, commands);
                        clearCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.MoveToAlbum:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var moveCommand = CommandFromDict(action, commands);
                        moveCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.Remove:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        var removeCommand = CommandFromDict(action, commands);
                        removeCommand?.Execute(albumId);
                        break;

                    case CustomContextMenuItemAction.Properties:
                        // Hide in party mode.
                        if (!UnlockPartymode()) return;

                        await ShowAlbumProperties(albumId);
                        break;

                    // The album id plays no part here; the same settings window opens whichever
                    // album was clicked.
                    case CustomContextMenuItemAction.Options:
                        // Show the Album View Settings window.
                        AlbumViewSettingsWindow.ShowAlbumViewSettingsWindow();
                        break;

                    case CustomContextMenuItemAction.CustomizeContextMenu:
                        // Show the Album View context-menu designer.
                        ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.AlbumView);
                        break;
                }
            } catch (Exception ex) {
                // Only the exception message is recorded, not the stack trace, and the method then
                // completes normally.
                Log.Warning("Error in HandleAlbumMenu: " + ex.Message);
            }
        }
    }
}
