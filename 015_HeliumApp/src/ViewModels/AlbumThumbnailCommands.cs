/*
 * Bundles the commands a view can bind for an album thumbnail into one object that carries no
 * logic of its own. Every property is init-only, so a caller must set them all in one object
 * initializer and none can be replaced afterward. Any property the initializer leaves out keeps
 * its type's default value.
 */
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels;

/// <summary>
/// Sealed, so no subclass can add or override commands, and consumers see exactly this set.
/// </summary>
public sealed class AlbumThumbnailCommands
{
    public RelayCommand PlayCommand { get; init; }
    public RelayCommand EnqueueNextCommand { get; init; }
    public RelayCommand EnqueueLastCommand { get; init; }
    public RelayCommand ChangePictureCommand { get; init; }
    public RelayCommand AteCommand { get; init; }
    public RelayCommand EditTagsCommand { get; init; }
    public RelayCommand DeleteCommand { get; init; }
    public RelayCommand ViewOriginalCommand { get; init; }
    public RelayCommand AddToPlaylistCommand { get; init; }
    public RelayCommand DownloadPictureCommand { get; init; }
    public RelayCommand ExecScriptCommand { get; init; }
    public RelayCommand DropPictureCommand { get; init; }
    public RelayCommand BrowseFolderInMeCommand { get; init; }
    public RelayCommand ClearPictureCommand { get; init; }
    public RelayCommand RenameCommand { get; init; }

    public RelayCommand SaveAlbumPictureToTagsCommand { get; init; }
    public RelayCommand NewCollectionCommand { get; init; }

    public RelayCommand EditReviewCommand { get; init; }
    public RelayCommand ToggleMultiselectCommand { get; init; }
    public RelayCommand SelectAllCommand { get; init; }
    public RelayCommand SelectNoneCommand { get; init; }
    public RelayCommand LoadPictureFromTagsCommand { get; init; }

    public RelayCommand AssignToVolumeCommand { get; init; }
    public RelayCommand ResetVolumeCommand { get; init; }
    public RelayCommand SetAlbumRatingCommand { get; init; }
    public RelayCommand FileSyncCommand { get; init; }
    public RelayCommand MoveToAlbumCommand { get; init; }
    public RelayCommand ChangeFavCommand { get; init; }
    /// <summary>
    /// A new command added here must also be assigned wherever this bundle is built, because
    /// init-only properties cannot be set later.
    /// </summary>
    public RelayCommand BrowseYearCommand { get; init; }
}
