/*
 * Handles several separate album-view jobs. It maps album sort choices to CollectionView sort
 * descriptions and rebinds the album list box on the UI thread. It debounces refresh requests
 * through one shared CancellationTokenSource, where each new request cancels the pending one. It
 * routes context menu actions, passed in as MenuCommandArgs, to this view model's commands, to the
 * shared album-menu helper, or to the main window's commands. It also holds the bindable state for
 * the spotlight and insights panels, where each setter raises its own change notification.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dal;
using Helium.App;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Templates;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Path = System.IO.Path;
using Helium.App.Dialogs;
using Helium.Models;
using Helium.App.Features.Properties;


namespace Helium.App.ViewModels
{
    public partial class AlbumViewModel : ViewModelBase

    {


        /// <summary>
        /// Turns one sort field into a SortDescription and appends it to the collection. For Album
        /// and Artist, useSortOrder chooses the sort-order property instead of the display
        /// property. For example, Album with useSortOrder true maps to "AlbumSortOrder", and with
        /// false to "AggregatedAlbumName". Because those names differ, adding Album both ways
        /// yields two separate descriptions.
        /// </summary>
        private static void AddSortField(SortDescriptionCollection sortDescriptions, AlbumViewSortFields sortField,
            bool descending, bool useSortOrder)
        {
            // Sort field → CollectionView property mapping
            string propertyName = sortField switch
            {
                AlbumViewSortFields.AddedDate => "AddedDate",
                AlbumViewSortFields.Album => useSortOrder ? "AlbumSortOrder" : "AggregatedAlbumName",
                AlbumViewSortFields.Artist => useSortOrder ? "ArtistSortOrder" : "AlbumArtist",
                AlbumViewSortFields.AlbumRating => "Rating",
                AlbumViewSortFields.AlbumVersion => "AlbumVersion",
                AlbumViewSortFields.Label => "AlbumLabel",
                AlbumViewSortFields.ReleaseType => "ReleaseTypeString",
                AlbumViewSortFields.ReleaseYear => "ReleaseYear",
                AlbumViewSortFields.TotalTracks => "TotalItems",
                AlbumViewSortFields.TotalLength => "TotalLength",
                _ => null
            };

            // Enum values without a mapping fall to null and add nothing, so a SortDescription is
            // never created with a null property name.
            if (propertyName == null) return;

            // Check for duplicates by property name
            foreach (SortDescription existing in sortDescriptions)
            {
                // The first description for a property wins. A later call for the same property
                // with the opposite direction returns here and leaves the earlier direction in
                // place.
                if (existing.PropertyName == propertyName)
                    return;
            }

            // New descriptions go to the end. The CollectionView applies them in order, so each
            // one only breaks ties left by the fields added before it.
            sortDescriptions.Add(new SortDescription(propertyName,
                descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
        }
        /// <summary>
        /// Binds the list box to the CollectionView of the albums, sorted by the sort fields and grouped when a
        /// group mode is set. IsGrouped is kept in step with the group mode.
        /// </summary>
        public void UpdateGroupedMode(RadListBox listBox)
        {
            // The whole body runs through the UI-thread helper, because ItemsSource and the bound
            // IsGrouped property belong to the list box's dispatcher thread.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                // The view is built before it is bound, so the list box never shows it unsorted.
                ApplyGroupingToStandardListViews();
                listBox.ItemsSource = CollectionView;
                // Reads the global group mode at the time of the call, so AlbumGroupModes.None
                // gives false and any other mode gives true.
                IsGrouped = HeliumGlobal.Instance.AlbumGroupMode != AlbumGroupModes.None;
            });
        }



        /// <summary>
        /// Stores -1 when nothing is selected, so a reader of StoredAlbumId must treat -1 as "no
        /// album" rather than as a real id.
        /// </summary>
        public void StoreSelectedAlbumId()
        {
            StoredAlbumId = SelectedAlbum?.AlbumId ?? -1;
        }
        /// <summary>
        /// Cancels only the latest refresh source. A refresh still waiting in its debounce delay
        /// ends quietly in RunRefreshAsyncSafe. Does nothing if no refresh has started yet.
        /// </summary>
        public void CancelPendingRefresh()
        {
            _refreshCts?.Cancel();
        }

        /// <summary>
        /// The returned Task is not awaited, so this wrapper returns at once and the refresh runs
        /// on its own. Its exceptions are caught inside RunRefreshAsyncSafe rather than here.
        /// </summary>
        private void GenericRefreshWithFilterWrapper()
        {
            RunRefreshAsyncSafe();
        }



        /// <summary>
        /// Debounces refreshes. Each call cancels the previous source and installs a new one in the
        /// shared field, so only the last call in a burst gets through its delay. For example,
        /// three calls inside one debounce window cancel the first two delays, and only the third
        /// call refreshes.
        /// </summary>
        private async Task RunRefreshAsyncSafe()
        {
            // RefreshWithFilterAsync receives no token. This cancel therefore stops only a call
            // that is still in its delay; a refresh already past the delay runs to completion.
            _refreshCts?.Cancel();
            // Keeps this call's own source in a local, so a later call replacing _refreshCts does
            // not change which token this call waits on.
            var cts = _refreshCts = new CancellationTokenSource();
            try
            {
                // When the token is cancelled during the wait, Task.Delay throws
                // TaskCanceledException instead of returning, and the catch blocks below end this
                // call.
                await Task.Delay(_refreshDebounce, cts.Token);

                // Check if we're on the similar view
                if (GlobalViewStates.ActiveViewType == ViewTypes.SimilarAlbums)
                {
                    RefreshWithFilterSimilar();
                    return;
                }
                else
                {
                    await RefreshWithFilterAsync();
                }


            }
            catch (TaskCanceledException) { /* swallow */ }
            catch (OperationCanceledException) { /* swallow */ }
            catch (Exception ex)
            {
                // Any other failure is logged as a warning with only its message, and it is not
                // rethrown. The caller therefore never sees refresh errors.
                ServiceLocator.Instance.Log.Warning($"Err: RunRefreshAsyncSafe: {ex.Message}");
            }
        }
        /// <summary>
        /// Opens the file properties dialog for the selected album's tracks and does nothing when
        /// no album is selected. Tracks are looked up by SelectedAlbumId and filtered to files
        /// present on disk. If none exist, the dialog still opens, with an empty list.
        /// </summary>
        private async void ExecutePropertiesCommand(object parms)
        {
            if (SelectedAlbum == null)
                return;

            var allTracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(SelectedAlbumId);
            var existingTracks = new List<HeliumTrack>();

            foreach (var t in allTracks)
            {
                // File.Exists returns false rather than throwing for a null, empty or inaccessible
                // path, so such tracks are dropped without an error.
                if (File.Exists(t.FullFilename))
                {
                    existingTracks.Add(t);
                }
            }

            var window = new FilePropertiesDialog();
            // Initialization is awaited before ShowDialog, so the modal dialog opens with its
            // track data already loaded.
            await window.InitializeToolAsync(existingTracks);
            window.ShowDialog();
        }

        /// <summary>
        /// Dispatches a context menu click by its action. A parameter that is not MenuCommandArgs,
        /// or an action with no case, does nothing. Album actions mostly pass SelectedAlbumId,
        /// general ones pass args.Action, and library-wide ones pass null. Cases that read
        /// args.Value act only when it has the expected type.
        /// </summary>
        private async void ExecuteContextMenuHandlerCommand(object parameter)
        {
            if (parameter is not MenuCommandArgs args) return;

            switch (args.Action)
            {
                // Ratings
                case CustomContextMenuItemAction.SetRating:
                    // The rating is applied only when Value holds a boxed int. The same album id
                    // goes both inside RateAlbumArgs and as the helper's third argument.
                    if (args.Value is int rating)
                    {
                        await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, new RateAlbumArgs
                        {
                            AlbumId = SelectedAlbumId,
                            NewRating = rating
                        }, SelectedAlbumId);
                    }
                    break;
                case CustomContextMenuItemAction.SetReleaseType:
                    // A non-int Value skips the command, so the release type is left unchanged.
                    if (args.Value is int releaseType)
                    {
                        SetReleaseTypeCommand.Execute(releaseType);
                    }
                    break;

                //Edit Tags
                case CustomContextMenuItemAction.EditTags:
                    DefaultTagEditorCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ChangeAlbumArtist:
                    // Actions that need no extra data go to the shared helper with null arguments,
                    // and the helper chooses the behaviour from the action value alone.
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.ChangeArtistSortOrder:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.EditAlbumReview:
                    EditReviewCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.Rename:
                    RenameAlbumCommand.Execute(SelectedAlbumId);
                    break;

                // Play queue
                case CustomContextMenuItemAction.QueueLast:
                    EnqueueLastCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.QueueNext:
                    EnqueueNextCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.AddToPlaylist:
                    AddToPlaylistCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.AddToDefaultPlaylist:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                // Picture
                case CustomContextMenuItemAction.AlbumCollections:
                    // A Value of AlbumCollectionArgs goes to the helper. Any other Value,
                    // including null, makes a new collection for the selected album instead.
                    if (args.Value is AlbumCollectionArgs collArgs)
                    {
                        await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, collArgs, SelectedAlbumId);
                    }
                    else
                    {
                        NewCollectionCommand.Execute(SelectedAlbumId);
                    }
                    break;
                case CustomContextMenuItemAction.ChangePicture:
                    ChangePictureCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.DownloadPicture:
                    DownloadAlbumPictureCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.PastePicture:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.ViewOriginalPicture:
                    ViewOriginalCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.RemovePicture:
                    ClearPictureCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.SaveAlbumPictureToTags:
                    SaveAlbumPictureToTagsCommand.Execute(SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.LoadAlbumPictureFromTags:
                    LoadAlbumPictureFromTagsCommand.Execute(SelectedAlbumId);
                    break;

                // Views
                case CustomContextMenuItemAction.BrowseArtistInMusicExplorer:
                    // Each browse action goes to the same helper call. The action value alone
                    // tells the helper which target (artist, album, genre, year, label or folder)
                    // and which view to open.
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseArtistInArtistView:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseArtistInSearch:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;

                case CustomContextMenuItemAction.BrowseAlbumInMusicExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInAlbumView:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseAlbumInSearch:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;

                case CustomContextMenuItemAction.BrowseGenreInMusicExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseGenreInGenreView:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;

                case CustomContextMenuItemAction.BrowseYearInMusicExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseYearInYearView:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseYearInSearch:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseLabelInMusicExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseLabelInLabelView:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseFolderInMusicExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;
                case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                    await GeneralAppHelpers.HandleAlbumMenuByAction(args.Action, null, SelectedAlbumId);
                    break;

                // General
                case CustomContextMenuItemAction.EnableMultiSelect:
                    // These commands receive the action enum as their parameter instead of an
                    // album id, so they rely on their own view of the current selection.
                    ToggleMultiselectCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.SelectAll:
                    SelectAllCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.SelectNone:
                    SelectNoneCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.AddToSynchronization:
                    FileSyncCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.Scripts:
                    // A script runs only when Value carries ScriptExecArgs; otherwise the click is
                    // ignored.
                    if (args.Value is ScriptExecArgs script)
                        ExecScriptCommand.Execute(script);
                    break;
                case CustomContextMenuItemAction.AssignToVolume:
                    AssignAlbumToVolumeCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.ClearAssignedVolumes:
                    ResetAlbumVolumeCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.MoveToAlbum:
                    MoveToAlbumCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.Remove:
                    RemoveSelectedCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.AdvancedTagEditor:
                    AteCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.TagEditor:
                    TagEditorCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.Properties:
                    PropertiesCommand.Execute(null);
                    break;

                case CustomContextMenuItemAction.AddToLibrary:
                    // These run commands owned by the main window's view model with a null
                    // parameter. Nothing from the menu args or from SelectedAlbumId is passed to
                    // them.
                    GeneralAppHelpers.GetMainWindow.ViewModel.AddToDatabaseCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.CdRipper:
                    GeneralAppHelpers.GetMainWindow.ViewModel.CdRipperCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ReRipCd:
                    GeneralAppHelpers.GetMainWindow.ViewModel.ReRipperCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.UpdateLibrary:
                    GeneralAppHelpers.GetMainWindow.ViewModel.UpdateLibraryCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ManageLibrary:
                    GeneralAppHelpers.GetMainWindow.ViewModel.LibraryManagementCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ManageUsers:
                    GeneralAppHelpers.GetMainWindow.ViewModel.UserManagerCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ManageAlbumCollections:
                    GeneralAppHelpers.GetMainWindow.ViewModel.ManageCollectionsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ManageGenres:
                    GeneralAppHelpers.GetMainWindow.ViewModel.ManageGenresCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ManageCollectionVolumes:
                    GeneralAppHelpers.GetMainWindow.ViewModel.ManageCollectionVolumesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Backup:
                    GeneralAppHelpers.GetMainWindow.ViewModel.BackupCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Restore:
                    GeneralAppHelpers.GetMainWindow.ViewModel.RestoreCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AdvancedSearch:
                    GeneralAppHelpers.GetMainWindow.ViewModel.AdvancedSearchCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.FilenameToTags:
                    GeneralAppHelpers.GetMainWindow.ViewModel.FilenameToTagCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AutoTagWithDiscogs:
                    GeneralAppHelpers.GetMainWindow.ViewModel.CalculateDiscogsIdsForReleasesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.EditSubtracks:
                    GeneralAppHelpers.GetMainWindow.ViewModel.SubtrackCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.CopyTags:
                    GeneralAppHelpers.GetMainWindow.ViewModel.CopyTagsCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.EditMultipleArtists:
                    GeneralAppHelpers.GetMainWindow.ViewModel.EditMultipleArtistInfoCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.RenameFiles:
                    GeneralAppHelpers.GetMainWindow.ViewModel.TagToFilenameCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ConvertFiles:
                    GeneralAppHelpers.GetMainWindow.ViewModel.ConvertCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.FindDuplicates:
                    GeneralAppHelpers.GetMainWindow.ViewModel.DuplicateFinderCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AnalyseFiles:
                    GeneralAppHelpers.GetMainWindow.ViewModel.AnalyseFilesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.SplitFile:
                    GeneralAppHelpers.GetMainWindow.ViewModel.SplitFileCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.JoinFiles:
                    GeneralAppHelpers.GetMainWindow.ViewModel.JoinFilesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.FileSynchronization:
                    GeneralAppHelpers.GetMainWindow.ViewModel.FileSyncCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.AlbumPictureManager:
                    GeneralAppHelpers.GetMainWindow.ViewModel.DownloadAlbumPicturesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.ArtistPictureManager:
                    GeneralAppHelpers.GetMainWindow.ViewModel.DownloadArtistPicturesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.VolumeGain:
                    // Only TrackGain and AlbumGain are handled. Any other enum value, or a Value
                    // that is not VolumeGainActions, does nothing.
                    if (args.Value is VolumeGainActions volAction)
                    {
                        switch (volAction)
                        {
                            case VolumeGainActions.TrackGain:
                                GeneralAppHelpers.GetMainWindow.ViewModel.NormalizeCommand.Execute(null);
                                break;
                            case VolumeGainActions.AlbumGain:
                                GeneralAppHelpers.GetMainWindow.ViewModel.NormalizeAlbumCommand.Execute(null);
                                break;
                        }
                    }
                    break;
                case CustomContextMenuItemAction.Options:
                    // Options opens the settings window through a static call rather than through
                    // a command, and the menu args are not used.
                    AlbumViewSettingsWindow.ShowAlbumViewSettingsWindow();
                    break;

                case CustomContextMenuItemAction.CustomizeContextMenu:
                    CustomizeContextMenuCommand.Execute(args.Action);
                    break;
                case CustomContextMenuItemAction.BrowseSelectedAlbums:
                    BrowseSelectedCommand.Execute(args.Action);
                    break;
            }
        }


        /// <summary>
        /// Spotlight and insight commands have private setters, so only this class can assign them,
        /// and they stay null until it does.
        /// </summary>
        public RelayCommand PlaySpotlightCommand { get; private set; }
        public RelayCommand NavigateToSpotlightCommand { get; private set; }
        public RelayCommand RandomizeSpotlightCommand { get; private set; }
        public RelayCommand NavigateWithFilterCommand { get; private set; }
        public RelayCommand ShuffleRediscoverCommand { get; private set; }
        public RelayCommand NavigateToAlbumCommand { get; private set; }
        public RelayCommand NavigateToGenreCommand { get; private set; }
        public RelayCommand BrowseInsightArtistCommand { get; private set; }
        public RelayCommand NavigateToSpotlightYearCommand { get; private set; }

        private bool _isWideLayout;
        /// <summary>
        /// Has no equality check, so every assignment raises notifications, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsWideLayout
        {
            get => _isWideLayout;
            set
            {
                _isWideLayout = value;
                OnPropertyChanged(() => IsWideLayout);
                // RediscoverCardSize is computed from _isWideLayout. Without this second
                // notification, bindings to the card size would keep the old value after a layout
                // change.
                OnPropertyChanged(() => RediscoverCardSize);
            }
        }

        /// <summary>
        /// Wide layout gives a fixed size of 180. Otherwise it gives NaN, which WPF sizing treats
        /// as Auto, so the cards size to their content.
        /// </summary>
        public double RediscoverCardSize => _isWideLayout ? 180 : double.NaN;

        private HeliumAlbum _spotlightAlbum;
        public HeliumAlbum SpotlightAlbum
        {
            get => _spotlightAlbum;
            set
            {
                _spotlightAlbum = value;
                OnPropertyChanged(() => SpotlightAlbum);
            }
        }

        private int _spotlightArtistId;
        public int SpotlightArtistId
        {
            get => _spotlightArtistId;
            set
            {
                _spotlightArtistId = value;
                OnPropertyChanged(() => SpotlightArtistId);
            }
        }

        private List<HeliumArtistDetailItem> _spotlightArtistDetails;
        /// <summary>
        /// A plain List raises nothing when items are added or removed, so the bound view updates
        /// only when a new list is assigned.
        /// </summary>
        public List<HeliumArtistDetailItem> SpotlightArtistDetails
        {
            get => _spotlightArtistDetails;
            set
            {
                _spotlightArtistDetails = value;
                OnPropertyChanged(() => SpotlightArtistDetails);
            }
        }

        /// <summary>
        /// The count setters store any int without validation, including negatives, and raise a
        /// change notification on every assignment.
        /// </summary>
        private int _totalAlbumCount;
        public int TotalAlbumCount
        {
            get => _totalAlbumCount;
            set { _totalAlbumCount = value; OnPropertyChanged(() => TotalAlbumCount); }
        }

        private int _neverPlayedCount;
        public int NeverPlayedCount
        {
            get => _neverPlayedCount;
            set { _neverPlayedCount = value; OnPropertyChanged(() => NeverPlayedCount); }
        }

        private int _playedLast90DaysCount;
        public int PlayedLast90DaysCount
        {
            get => _playedLast90DaysCount;
            set { _playedLast90DaysCount = value; OnPropertyChanged(() => PlayedLast90DaysCount); }
        }

        private int _notPlayedLastYearCount;
        public int NotPlayedLastYearCount
        {
            get => _notPlayedLastYearCount;
            set { _notPlayedLastYearCount = value; OnPropertyChanged(() => NotPlayedLastYearCount); }
        }

        private int _missingCoverArtCount;
        public int MissingCoverArtCount
        {
            get => _missingCoverArtCount;
            set { _missingCoverArtCount = value; OnPropertyChanged(() => MissingCoverArtCount); }
        }

        private int _topRatedCount;
        public int TopRatedCount
        {
            get => _topRatedCount;
            set { _topRatedCount = value; OnPropertyChanged(() => TopRatedCount); }
        }

        private int _uniqueGenreCount;
        public int UniqueGenreCount
        {
            get => _uniqueGenreCount;
            set { _uniqueGenreCount = value; OnPropertyChanged(() => UniqueGenreCount); }
        }

        /// <summary>
        /// Held as preformatted text, so the view shows whatever string was assigned and does no
        /// number formatting itself.
        /// </summary>
        private string _totalHoursListened;
        public string TotalHoursListened
        {
            get => _totalHoursListened;
            set { _totalHoursListened = value; OnPropertyChanged(() => TotalHoursListened); }
        }

        private int _favouriteAlbumCount;
        public int FavouriteAlbumCount
        {
            get => _favouriteAlbumCount;
            set { _favouriteAlbumCount = value; OnPropertyChanged(() => FavouriteAlbumCount); }
        }

        /// <summary>
        /// Assigning a new collection raises this property change. Adding or removing items in an
        /// existing collection raises the collection's own change events instead.
        /// </summary>
        private ObservableCollection<AlbumInsightsItem> _recentlyPlayedAlbums;
        public ObservableCollection<AlbumInsightsItem> RecentlyPlayedAlbums
        {
            get => _recentlyPlayedAlbums;
            set { _recentlyPlayedAlbums = value; OnPropertyChanged(() => RecentlyPlayedAlbums); }
        }

        private ObservableCollection<AlbumInsightsItem> _rediscoverAlbums;
        public ObservableCollection<AlbumInsightsItem> RediscoverAlbums
        {
            get => _rediscoverAlbums;
            set { _rediscoverAlbums = value; OnPropertyChanged(() => RediscoverAlbums); }
        }
    }
}
