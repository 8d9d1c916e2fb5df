/*
 * Builds a TracksVm: it pulls its services from ServiceLocator.Instance, then creates the commands
 * that the track grid's menus and links invoke, and finishes with InitInsightsCommands. Most
 * commands carry a can-execute predicate. Browsing, playback and export commands turn off while
 * IsEditing is true, and the apply and undo commands need it to be true. Tool-permission checks go
 * through GeneralAppHelpers.CanStartTool, and several actions first pass the
 * GeneralAppHelpers.UnlockPartymode gate. The fields back the insights statistics and keep an
 * original track list, which RestoreTracks copies back into Tracks.
 */
using Helium.App.Classes;
using Helium.App.Dal;
using Helium.App.Features.SelectVolume;
using Helium.App.Features.DeviceSync;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls.Views;
using Helium.Core.Utils;
using BrateRix.Abstractions;
using ZalreLia.Abstractions.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using TLib = ZalreLia;
using TB = ZalreLia.Abstractions;
using Helium.ErrorReporting;
using Action = System.Action;
using ZalreLias = ZalreLia.Abstractions;
using UserControl = System.Windows.Controls.UserControl;


namespace Helium.App.ViewModels
{
    public partial class TracksVm : ViewModelBase, IPlaylistTrackView
    {
        #region Fields

        /// <summary>
        /// Working track lists for the current view and for the insights figures; both start empty
        /// rather than null.
        /// </summary>
        private List<HeliumTrack> _currentViewTracks = new List<HeliumTrack>();
        private List<HeliumTrack> _insightsTracks = new List<HeliumTrack>();
        private string _spotlightAlbumPicturePath = string.Empty;
        private string _totalTrackDuration = "0";
        private string _spotlightDescriptionText = string.Empty;
        /// <summary>
        /// Insights collections are ObservableCollection instances, so adding or removing items
        /// raises change notifications without the field itself being replaced.
        /// </summary>
        private ObservableCollection<AlbumViewModel.AlbumInsightsItem> _rediscoverTracks = new ObservableCollection<AlbumViewModel.AlbumInsightsItem>();

        /// <summary>
        /// Track statistics grouped by rating, length and release type, plus genre and decade
        /// counts held as GenreAlbumCount items.
        /// </summary>
        private ObservableCollection<TrackBarItem> _byRating = new ObservableCollection<TrackBarItem>();
        private ObservableCollection<TrackBarItem> _byLength = new ObservableCollection<TrackBarItem>();
        private ObservableCollection<TrackBarItem> _byReleaseType = new ObservableCollection<TrackBarItem>();
        private ObservableCollection<GenreAlbumCount> _tracksByGenre = new ObservableCollection<GenreAlbumCount>();
        private ObservableCollection<GenreAlbumCount> _tracksByDecade = new ObservableCollection<GenreAlbumCount>();
        /// <summary>
        /// Both flags are read from HeliumGlobal.Instance once, when the instance is created; a
        /// bool is copied by value, so later changes to the global setting do not reach these
        /// fields by themselves.
        /// </summary>
        private bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;
        private bool _useAutoSortOrder = HeliumGlobal.Instance.AutoSetSortOrder;
        /// <summary>
        /// The view model starts out of edit mode.
        /// </summary>
        private bool _isNotEditing = true;

        /// <summary>
        /// Snapshot list that RestoreTracks reads; it starts empty, so calling RestoreTracks before
        /// it is filled yields an empty Tracks collection.
        /// </summary>
        private List<HeliumTrack> _orgTracks = new List<HeliumTrack>();

        #endregion

        #region Constructors

        /// <summary>
        /// The ITracksPage passed in is kept in _tracksPage for the view model's later use.
        /// </summary>
        public TracksVm(Helium.App.UserControls.Views.ITracksPage tracksPage)
        {
            // Services are taken from the ServiceLocator singleton before any command is built;
            // the command lambdas capture this and read these members only when they run.
            _player = ServiceLocator.Instance.BassPlayer;
            TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
            ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
            LabelViewBusiness = ServiceLocator.Instance.LabelViewBusiness;
            AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
            EventAggregator = ServiceLocator.Instance.EventAggregator;
            Log = ServiceLocator.Instance.Log;
            _heliumTracksCache = ServiceLocator.Instance.TracksCache;
            PlaylistBusiness = ServiceLocator.Instance.PlaylistBusiness;
            PlayQueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
            PendingJobQueue = ServiceLocator.Instance.PendingJobQueue;
            QueryEngine = ServiceLocator.Instance.QueryEngine;
            TagToString = ServiceLocator.Instance.TagToString;
            SupportedFileExtensions = ServiceLocator.Instance.SupportedFileExtensions;
            UpdateLibraryBusiness = ServiceLocator.Instance.UpdateLibraryBusiness;

            // MenuActionCommand is created outside the DebugTimer block, so it is not part of the
            // timed span; the using block disposes the timer object when construction ends.
            MenuActionCommand = new RelayCommand(ExecuteMenuAction);
            
            using (DebugTimer.Start())
            {
                _tracksPage = tracksPage;
                // Fixed width value assigned as it stands.
                WidthAdjustment = 30;
                // GenreIsSingleLine is copied from the global setting at construction time.
                GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
                // Each of these navigation and playback commands reports CanExecute false while
                // IsEditing is true.
                BrowseArtistCommand =
                    new RelayCommand(ExecuteBrowseArtist, () => !IsEditing);
                BrowseYearCommand =
                    new RelayCommand(ExecuteBrowseYear, () => !IsEditing);
                BrowseAlbumCommand =
                    new RelayCommand(ExecuteBrowseAlbum, () => !IsEditing);
                PropertiesCommand =
                    new RelayCommand(ExecutePropertiesCommand);
                PlayNowCommand =
                    new RelayCommand(PlayNowCommandExecute, () => !IsEditing);
                EnqueueNextCommand =
                    new RelayCommand(EnqueueNextCommandExecute, () => !IsEditing);
                EnqueueLastCommand =
                    new RelayCommand(EnqueueLastCommandExecute, () => !IsEditing);
                BrowseGenreCommand =
                    new RelayCommand(ExecuteBrowseGenre, () => !IsEditing);
                AddToPlaylistCommand =
                    new RelayCommand(AddToPlaylistExecute, () => !IsEditing);
                AddToLastPlaylistCommand =
                    new RelayCommand(AddToLastPlaylistExecute, () => !IsEditing);
                // Removing tracks needs the MoveRenameDelete tool permission and no edit in
                // progress. In a playlist view it also needs a selected playlist that is not
                // locked. Example: permission granted, not editing, TracklistType is Playlist and
                // SelectedPlaylist.IsLocked is true, so can starts true and is then set to false.
                RemoveTracksCommand =
                    new RelayCommand(RemoveTracksExExecute, () =>
                    {
                        bool can = GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete) && !IsEditing;

                        bool isPlaylist = TracklistType == TracklistType.Playlist;
                        if (isPlaylist)
                        {
                            HeliumPlaylist pl = SelectedPlaylist;
                            if (pl == null || pl.IsLocked)
                            {
                                can = false;
                            }
                        }

                        return can;
                    });
                // All three tag-editor commands share the same gate: the EditTags permission and
                // no edit in progress.
                AteCommand =
                    new RelayCommand(ExecuteAteCommand, () =>
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                TeCommand =
                    new RelayCommand(ExecuteTeCommand, () =>
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                DefaultTagEditorCommand =
                    new RelayCommand(ExecuteTagEditorCommand, () =>
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                // The four reordering commands share the CanRearrange predicate.
                MoveUpCommand =
                    new RelayCommand(ExecuteMoveUpCommand, CanRearrange);
                MoveDownCommand =
                    new RelayCommand(ExecuteMoveDownCommand, CanRearrange);
                MoveFirstCommand =
                    new RelayCommand(ExecuteMoveFirstCommand, CanRearrange);
                MoveLastCommand =
                    new RelayCommand(ExecuteMoveLastCommand, CanRearrange);
                ExploreFolderCommand =
                    new RelayCommand(ExecuteExploreFolder, () => !IsEditing);
                BrowseReleaseTypeCommand = new RelayCommand(BrowseReleaseTypeCommandExecute, () => !IsEditing);
                BrowseTitleCommand =
                    new RelayCommand(ExecuteBrowseTitle, () => !IsEditing);
                ExecScriptCommand =
                    new RelayCommand(ExecScriptExecute, () =>
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.RunScripts) && !IsEditing);
                ExportToM3UCommand =
                    new RelayCommand(ExecuteExportToM3U, () => !IsEditing);
                ExportToM3U8Command =
                    new RelayCommand(ExecuteExportToM3U8, () => !IsEditing);
                ExportToPlsCommand =
                    new RelayCommand(ExecuteExportToPls, () => !IsEditing);
                ExportToRekordboxCommand =
                    new RelayCommand(ExecuteExportToRekordbox, () => !IsEditing);
                // Excel export has no can-execute predicate, so it stays available during editing;
                // GridView is read when the command runs, not when it is created.
                ExportToExcelCommand = new RelayCommand(_ => { GeneralAppHelpers.ExportToExcel(GridView); });
                // Applying changes is the opposite of the browse gates: it requires IsEditing
                // true, pending changes and the EditTags permission. Undo needs the first two but
                // not the permission.
                ApplyChangesCommand =
                    new RelayCommand(ExecuteApplyChanges, () =>
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && IsEditing &&
                        HasPendingChanges);
                UndoChangesCommand =
                    new RelayCommand(ExecuteUndoChanges, () => IsEditing && HasPendingChanges);
                // The grid-editing commands from here down to TagDownloaderCommand all go through
                // CanEditTrack, with some adding extra conditions.
                ApplyDownCommand =
                    new RelayCommand(ExecuteApplyDown, CanEditTrack);
                ApplyToColumnCommand =
                    new RelayCommand(ExecuteApplyToColumn, CanEditTrack);
                // AutoTrackCommand is an AsyncCommand. It is also gated on whether
                // TrackListHelpers accepts the currently selected column.
                AutoTrackCommand =
                    new AsyncCommand(ExecuteAutoTrack,
                        () => CanEditTrack() && TrackListHelpers.CanAutoTrack(SelectedColumn));
                ReplaceCommand =
                    new RelayCommand(ExecuteReplace, CanEditTrack);
                SwitchWithArtistCommand =
                    new RelayCommand(ExecuteSwitchWithArtist, CanEditTrack);
                SwitchWithTitleCommand =
                    new RelayCommand(ExecuteSwitchWithTitle, CanEditTrack);
                SwitchWithAlbumCommand =
                    new RelayCommand(ExecuteSwitchWithAlbum, CanEditTrack);
                SwitchWithRemixCommand =
                    new RelayCommand(ExecuteSwitchWithRemix, CanEditTrack);
                SwitchWithSubtitleCommand =
                    new RelayCommand(ExecuteSwitchWithSubtitle, CanEditTrack);
                ExtractTitleRemixCommand =
                    new RelayCommand(ExecuteExtractTitleRemix, CanEditTrack);
                ExtractTitleSubtitleCommand =
                    new RelayCommand(ExecuteExtractTitleSubtitle, CanEditTrack);
                ExtractTitleRemixSubtitleCommand =
                    new RelayCommand(ExecuteExtractTitleRemixSubtitle, CanEditTrack);
                ExtractArtistDashTitleCommand =
                    new RelayCommand(ExecuteExtractArtistDashTitle, CanEditTrack);
                ExtractArtistSlashTitleCommand =
                    new RelayCommand(ExecuteExtractArtistSlashTitle, CanEditTrack);
                ExtractTitleDashArtistCommand =
                    new RelayCommand(ExecuteExtractTitleDashArtist, CanEditTrack);
                ExtractTitleSlashArtistCommand =
                    new RelayCommand(ExecuteExtractTitleSlashArtist, CanEditTrack);
                // Splitting multiple artists is only offered when SelectedColumn equals "Artist"
                // exactly, because == on strings is an ordinal, case-sensitive comparison.
                ExtractMultipleArtistsCommand =
                    new RelayCommand(ExecuteExtractMultipleArtists, () => CanEditTrack() && SelectedColumn == "Artist");
                ExtractCustomCommand =
                    new RelayCommand(ExecuteExtractCustom, CanEditTrack);
                FilenameToTagCommand =
                    new RelayCommand(ExecuteFilenameToTag, CanEditTrack);
                DeleteCommand =
                    new RelayCommand(ExecuteDelete, CanEditTrack);
                CapitalizeCommand =
                    new RelayCommand(ExecuteCapitalize, CanEditTrack);
                TagDownloaderCommand =
                    new RelayCommand(ExecuteTagDownloader, CanEditTrack);
                // The null test runs before Count, so a null SelectedTracks short-circuits to
                // false instead of throwing; an empty selection also disables copy and move.
                CopyToFolderCommand =
                    new RelayCommand(ExecuteCopyToFolder, () =>
                        !IsEditing && SelectedTracks != null && SelectedTracks.Count > 0 &&
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete));
                MoveToFolderCommand =
                    new RelayCommand(ExecuteMoveToFolder, () =>
                        !IsEditing && SelectedTracks != null && SelectedTracks.Count > 0 &&
                        GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete));
                // Column sizing and selection forward to optional delegates; the null-conditional
                // call makes them no-ops when no delegate is assigned.
                AutoSizeColumnsCommand = new RelayCommand(_ => AutoSizeColumnsAction?.Invoke());
                SelectColumnsCommand = new RelayCommand(_ => SelectColumnsAction?.Invoke());
                UpdateFilesFromTagsCommand = new RelayCommand(ExecuteUpdateFilesFromTags);
                // Edit mode can only be toggled in the TrackDetails view mode and when CanEditTags
                // allows it.
                ToggleEditModeCommand = new RelayCommand(ToggleEditModeExecute,
                    () => CanEditTags() && TrackViewMode == TrackViewModes.TrackDetails);
                BrowseFolderInMeCommand =
                    new RelayCommand(ExecuteBrowseInMeExecute, () => !IsEditing);
                SetRatingCommand =
                    new RelayCommand(ExecuteSetRating, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                SetAsFavouriteCommand =
                    new RelayCommand(ExecuteSetFav, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                UnsetAsFavouriteCommand =
                    new RelayCommand(ExecuteUnSetFav, () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && !IsEditing);
                // The link commands receive a boxed track id; the (int) cast throws if the
                // parameter is null or not a boxed int. The handler looks the track up and hands
                // its AlbumId to BrowseAlbumCommand.
                BrowseAlbumLinkCommand =
                    new RelayCommand((o) =>
                    {
                        int trackId = (int)o;
                        HeliumTrack track = TrackViewBusiness.GetTrackById(trackId);

                        BrowseAlbumCommand.Execute(track.AlbumId);
                    });
                // This async lambda resolves artists from a set holding just this track id and
                // opens details for the first artist returned; an empty result does nothing.
                BrowseArtistLinkCommand =
                    new RelayCommand(
                        async (o) =>
                        {
                            int trackId = (int)o;
                            List<HeliumArtist> artistIds = await
                                ArtistViewBusiness.GetArtistIdsFromDetailIds(new HashSet<int> { trackId }, false);
                            if (artistIds.Count > 0)
                            {
                                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistIds[0].ArtistId, true);
                            }
                        });

                // Opens the genres view using the track's Genre text.
                BrowseGenreLinkCommand =
                    new RelayCommand((o) =>
                    {
                        int trackId = (int)o;
                        HeliumTrack track = TrackViewBusiness.GetTrackById(trackId);

                        GeneralAppHelpers.GetMainWindow.ShowGenresView(track.Genre, true);
                    });
                // The label is found by the track's Publisher name through an asynchronous lookup,
                // and that label's details are then shown.
                BrowseLabelLinkCommand =
                    new RelayCommand(async (o) =>
                    {
                        int trackId = (int)o;
                        HeliumTrack track = TrackViewBusiness.GetTrackById(trackId);

                        int labelId = await LabelViewBusiness.GetLabelIdByNameAsync(track.Publisher);
                        GeneralAppHelpers.GetMainWindow.ShowLabelDetails(labelId, true);
                    });
                // Forwards the track's DetailId to BrowseTitleCommand instead of using the track
                // id directly.
                BrowseTrackLinkCommand =
                    new RelayCommand((o) =>
                    {
                        int trackId = (int)o;
                        HeliumTrack track = TrackViewBusiness.GetTrackById(trackId);

                        BrowseTitleCommand.Execute(track.DetailId);

                    });
                // The parameter is unboxed as int first, because a boxed int cannot be unboxed
                // straight to byte; it is then narrowed to byte and cast to ReleaseTypes. Example:
                // a boxed 2 becomes (byte)2 and then the ReleaseTypes value 2. The action returns
                // early if UnlockPartymode returns false.
                SetReleaseTypeCommand =
                    new RelayCommand(async (o) =>
                    {
                        if (!GeneralAppHelpers.UnlockPartymode()) { return; }

                        await GeneralAppHelpers.SetReleaseType((ReleaseTypes)(byte)(int)o, SelectedFileList);
                    },
                    () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags));

                // The async lambda awaits ExecuteMoveToAlbum, gated by the MoveRenameDelete
                // permission.
                MoveToAlbumCommand =
                    new RelayCommand(async (_) => await ExecuteMoveToAlbum(),
                        () => GeneralAppHelpers.CanStartTool(AccessToolTypes.MoveRenameDelete));

                // Saving needs the EditTags permission and a non-null SelectedTracks; an empty
                // selection still passes this check.
                SaveChangesCommand = new RelayCommand(ExecSaveChanges,
                    () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags) && SelectedTracks != null);
                // A custom save action takes priority over the default one. IsDirty is cleared
                // afterwards in every case, even when neither action is set.
                SavePlaylistChangesCommand = new RelayCommand((_) =>
                {
                    if (SavePlaylistChangesAction != null)
                    {
                        SavePlaylistChangesAction?.Invoke();
                    }
                    else
                    {
                        DefaultSavePlaylistChangesAction?.Invoke();
                    }

                    IsDirty = false;
                });
                // Mirrors the save command: the custom cancel action is preferred, the default is
                // the fallback, and IsDirty is reset either way.
                CancelPlaylistChangesCommand = new RelayCommand((_) =>
                {
                    if (CancelPlaylistChangesAction != null)
                    {
                        CancelPlaylistChangesAction?.Invoke();
                    }
                    else
                    {
                        DefaultCancelPlaylistChangesAction?.Invoke();
                    }

                    IsDirty = false;
                });
                // Template editing is blocked unless UnlockPartymode succeeds.
                EditTemplateCommand = new RelayCommand((_) =>
                {
                    if (!GeneralAppHelpers.UnlockPartymode()) { return; }

                    QuickTagUserControl.EditTemplate();
                });
                // Two gates must pass: UnlockPartymode and then ShowUpgradeVersionDialog.
                // SelectVolumeWindow.SelectVolume returns -1 to mean no volume was chosen, and
                // then nothing is assigned.
                AssignToVolumeCommand = new RelayCommand((_) =>
                {
                    if (!GeneralAppHelpers.UnlockPartymode()) { return; }

                    if (!GeneralAppHelpers.ShowUpgradeVersionDialog) { return; }
                    int volumeNo = SelectVolumeWindow.SelectVolume();
                    if (volumeNo != -1)
                    {
                        TrackViewBusiness.AssignTracksToVolume(volumeNo, SelectedTracks);
                    }
                });
                // Same two gates as assigning, but with no picker; the volume is cleared for all
                // of SelectedTracks asynchronously.
                ClearVolumeCommand = new RelayCommand(async (_) =>
                {
                    if (!GeneralAppHelpers.UnlockPartymode()) { return; }

                    if (!GeneralAppHelpers.ShowUpgradeVersionDialog) { return; }
                    await TrackViewBusiness.ClearVolumeForTracksAsync(SelectedTracks);
                });
                // Opens the device file-sync window for SelectedFileList once UnlockPartymode
                // succeeds.
                FileSyncCommand = new RelayCommand((_) =>
                {
                    if (!GeneralAppHelpers.UnlockPartymode()) { return; }

                    DeviceSyncWindow.ShowFileSync(SelectedFileList);
                });
                // Renaming needs a selected grid item; if GridView is null, the null-conditional
                // makes the check false.
                RenameFileCommand = new RelayCommand(ExecuteRenameFile,
                    () => !IsEditing && GridView?.SelectedItem != null);
                // The browse-in commands have no can-execute predicate. Each passes the current
                // SelectedTrack() result to the matching GeneralAppHelpers method.
                BrowseArtistInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseArtistInMusicExplorer(SelectedTrack()));
                BrowseArtistInArtistViewCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseArtistInArtistView(SelectedTrack()));
                BrowseArtistInSearchCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseArtistInSearch(SelectedTrack()));
                BrowseAlbumInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseAlbumInMusicExplorer(SelectedTrack()));
                BrowseAlbumInAlbumViewCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseAlbumInAlbumView(SelectedTrack()));
                BrowseAlbumInSearchCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseAlbumInSearch(SelectedTrack()));
                BrowseTitleInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseTitleInMusicExplorer(SelectedTrack()));
                BrowseTitleInSearchCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseTitleInSearch(SelectedTrack()));
                BrowseGenreInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseGenreInMusicExplorer(SelectedTrack()));
                BrowseGenreInGenreViewCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseGenreInGenreView(SelectedTrack()));
                BrowseYearInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseYearInMusicExplorer(SelectedTrack()));
                BrowseYearInYearViewCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseYearInYearView(SelectedTrack()));
                BrowseFolderInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseFolderInMusicExplorer(SelectedTrack()));
                // Unlike its neighbours, this command calls the helper synchronously and passes
                // true to SelectedTrack.
                BrowseFolderInWindowsExplorerCommand =
                    new RelayCommand((_) => GeneralAppHelpers.BrowseFolderInWindowsExplorer(SelectedTrack(true)));
                BrowseLabelInMusicExplorerCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseLabelInMusicExplorer(SelectedTrack()));
                BrowseLabelInLabelViewCommand =
                    new RelayCommand(async (_) => await GeneralAppHelpers.BrowseLabelInLabelView(SelectedTrack()));

                // Insights commands are set up last, still inside the timed block.
                InitInsightsCommands();
            }
        }

        #endregion

        #region Events

        #endregion

        #region Commands

        #endregion

        #region Properties

        /// <summary>
        /// FilterString is a public field rather than a property, so assigning it raises no
        /// property-change notification.
        /// </summary>
        public string FilterString = string.Empty;

        /// <summary>
        /// Default image path used for the favourite indicator.
        /// </summary>
        private string _favImage = "/Images/isnfav.png";

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds Tracks from the _orgTracks snapshot. The new ObservableCollection holds the
        /// same HeliumTrack references in the same order. Example: three stored tracks give a
        /// three-item collection whose items are shared with the list. Adding or removing items in
        /// Tracks afterwards leaves _orgTracks unchanged, but edits made to the track objects show
        /// up in both.
        /// </summary>
        public void RestoreTracks()
        {
            // A fresh collection is built instead of clearing the current one, so Tracks ends up
            // as a new instance.
            ObservableCollection<HeliumTrack> list = new ObservableCollection<HeliumTrack>();
            foreach (HeliumTrack loopTrack in _orgTracks)
            {
                list.Add(loopTrack);
            }

            // Assigning the property replaces the whole collection reference, not just its
            // contents.
            Tracks = list;
        }

        #endregion
    }
}
