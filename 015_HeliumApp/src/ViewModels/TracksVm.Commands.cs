/*
 * Declares the track list view model's command surface as get-only RelayCommand properties, so the
 * class can assign them only from its constructor or initializers. The one exception is
 * DownloadTrackinfoCommand, which is created when first read. Beside the commands sit a dirty flag
 * that shows or hides the playlist-changes panel, duration totals for all and for the selected
 * tracks, and two predicates that decide whether tracks may be rearranged or tags edited.
 */
using System;
using System.Linq;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls.Views;
using Telerik.Windows.Controls;


namespace Helium.App.ViewModels
{
    public partial class TracksVm : ViewModelBase, IPlaylistTrackView
    {
        /// <summary>
        /// A get-only property like this stays null unless this class assigns it during
        /// construction, and a binding to a null command does nothing.
        /// </summary>
        public RelayCommand ExtractTitleRemixSubtitleCommand { get; }
        public RelayCommand ExtractArtistDashTitleCommand { get; }
        public RelayCommand ExtractArtistSlashTitleCommand { get; }
        public RelayCommand ExtractTitleDashArtistCommand { get; }
        public RelayCommand ExtractTitleSlashArtistCommand { get; }
        public RelayCommand ExtractMultipleArtistsCommand { get; }
        public RelayCommand ExtractCustomCommand { get; }
        public RelayCommand FilenameToTagCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand CapitalizeCommand { get; }
        public RelayCommand TagDownloaderCommand { get; }
        public RelayCommand ExportToM3UCommand { get; }
        public RelayCommand ExportToM3U8Command { get; }
        public RelayCommand ExportToPlsCommand { get; }
        public RelayCommand ExportToRekordboxCommand { get; }
        public RelayCommand ExportToExcelCommand { get; }
        public RelayCommand BrowseReleaseTypeCommand { get; }
        public RelayCommand ExploreFolderCommand { get; }
        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand MoveFirstCommand { get; }
        public RelayCommand MoveLastCommand { get; }
        public RelayCommand BrowseArtistCommand { get; }
        public RelayCommand BrowseYearCommand { get; }
        public RelayCommand BrowseAlbumCommand { get; }
        public RelayCommand BrowseGenreCommand { get; }
        public RelayCommand BrowseTitleCommand { get; }
        public RelayCommand PropertiesCommand { get; }

        public RelayCommand PlayNowCommand { get; }
        public RelayCommand EnqueueNextCommand { get; }
        public RelayCommand EnqueueLastCommand { get; }
        public RelayCommand AddToPlaylistCommand { get; }
        public RelayCommand AddToLastPlaylistCommand { get; }
        public RelayCommand AteCommand { get; }
        public RelayCommand TeCommand { get; }
        public RelayCommand DefaultTagEditorCommand { get; }

        public RelayCommand RemoveTracksCommand { get; }

        public RelayCommand ExecScriptCommand { get; }
        public RelayCommand ToggleEditModeCommand { get; }
        public RelayCommand SetRatingCommand { get; }
        public RelayCommand BrowseAlbumLinkCommand { get; }
        public RelayCommand BrowseArtistLinkCommand { get; }
        public RelayCommand BrowseGenreLinkCommand { get; }
        public RelayCommand BrowseLabelLinkCommand { get; }
        public RelayCommand BrowseTrackLinkCommand { get; }

        public RelayCommand SetReleaseTypeCommand { get; }

        public RelayCommand MoveToAlbumCommand { get; }

        public RelayCommand SaveChangesCommand { get; }
        public RelayCommand SavePlaylistChangesCommand { get; }
        public RelayCommand CancelPlaylistChangesCommand { get; }
        public RelayCommand EditTemplateCommand { get; }
        public RelayCommand AssignToVolumeCommand { get; }
        public RelayCommand ClearVolumeCommand { get; }
        public RelayCommand FileSyncCommand { get; }

        public RelayCommand SetAsFavouriteCommand { get; }
        public RelayCommand UnsetAsFavouriteCommand { get; }
        /// <summary>
        /// Tagging tools, Download, "Download track info": the selected tracks in the tag editor with the download
        /// plug-ins' album data beside them, searched for the first track's album artist (or artist) and album.
        /// </summary>
        public RelayCommand DownloadTrackinfoCommand => _downloadTrackinfoCommand ??= new RelayCommand(_ =>
        {
            // The command is built on first access through ??= and cached in
            // _downloadTrackinfoCommand, so every later read returns the same instance.
            var files = SelectedFileList;
            // With an empty file selection, or when the tag-editing tool cannot be started, the
            // command returns without opening any window.
            if (files.FileList.Count == 0 || !GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags)) return;
            // Only the first selected track supplies the search terms, and the rest are passed on
            // through the file list. The code assumes SelectedTracks has at least one entry
            // whenever SelectedFileList does.
            var track = SelectedTracks[0];
            // The album artist is preferred over the artist. For example, an AlbumArtist of null
            // or "" with Artist "A" searches for "A", while an AlbumArtist of "B" searches for "B"
            // whatever Artist holds.
            var input = new Helium.App.UserControls.DownloadInputHelper
            {
                Artist = string.IsNullOrEmpty(track.AlbumArtist) ? track.Artist : track.AlbumArtist,
                Album = track.Album
            };
            Features.TagEditor.NewTagEditorWindow.StartTagEditorWithPluginDownload(files, input);
        });
        /// <summary>
        /// Backing field for the lazily created download command. It is null until
        /// DownloadTrackinfoCommand is first read.
        /// </summary>
        private RelayCommand _downloadTrackinfoCommand;
        public RelayCommand RenameFileCommand { get; }
        public RelayCommand CopyToFolderCommand { get; }
        public RelayCommand MoveToFolderCommand { get; }
        public RelayCommand AutoSizeColumnsCommand { get; }

        public RelayCommand SelectColumnsCommand { get; }


        public RelayCommand BrowseArtistInMusicExplorerCommand { get; }
        public RelayCommand BrowseArtistInArtistViewCommand { get; }
        public RelayCommand BrowseArtistInSearchCommand { get; }

        public RelayCommand BrowseAlbumInMusicExplorerCommand { get; }
        public RelayCommand BrowseAlbumInAlbumViewCommand { get; }
        public RelayCommand BrowseAlbumInSearchCommand { get; }

        public RelayCommand BrowseTitleInMusicExplorerCommand { get; }
        public RelayCommand BrowseTitleInSearchCommand { get; }

        public RelayCommand BrowseGenreInMusicExplorerCommand { get; }
        public RelayCommand BrowseGenreInGenreViewCommand { get; }

        public RelayCommand BrowseYearInMusicExplorerCommand { get; }
        public RelayCommand BrowseYearInYearViewCommand { get; }
        public RelayCommand BrowseYearInSearchCommand { get; }

        public RelayCommand BrowseFolderInMusicExplorerCommand { get; }
        public RelayCommand BrowseFolderInWindowsExplorerCommand { get; }

        public RelayCommand BrowseLabelInMusicExplorerCommand { get; }
        public RelayCommand BrowseLabelInLabelViewCommand { get; }
        public RelayCommand BrowseFolderInMeCommand { get; }

        public RelayCommand MenuActionCommand { get; }

        public TracklistType TracklistType { get; set; }
        public string SelectedInternalId { get; set; }

        public bool IsDirty
        {
            get => _isDirty;
            // The setter has no equality check, so assigning the current value still raises change
            // notifications and recomputes the panel flag.
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
                // This runs after _isDirty is stored, so it reads the new value. The panel appears
                // only when the global ManuallySavePlaylistChanges setting is on and there are
                // unsaved changes; with that setting off, it stays hidden however dirty the list
                // is.
                ShowPlaylistChangesPanel = HeliumGlobal.Instance.ManuallySavePlaylistChanges && IsDirty;
            }
        }

        public bool ShowPlaylistChangesPanel
        {
            get => _showPlaylistChangesPanel;
            set
            {
                _showPlaylistChangesPanel = value;
                OnPropertyChanged(() => ShowPlaylistChangesPanel);
            }
        }

        /// <summary>
        /// Totals Songlength over every track in the list. This is 0 when Tracks is null or empty.
        /// </summary>
        public int GetTotalTimeSum
        {
            get
            {
                try
                {
                    // LINQ's int Sum is checked and throws OverflowException. The catch below
                    // turns an overflowing total into 0 rather than a wrapped negative number.
                    return Tracks?.Sum(x => x.Songlength) ?? 0;
                }
                catch (OverflowException)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same total as GetTotalTimeSum, but over the current selection only, with the same 0
        /// result for a null selection or an overflow.
        /// </summary>
        public int GetTotalTimeSelectedSum
        {
            get
            {
                try
                {
                    return SelectedTracks?.Sum(x => x.Songlength) ?? 0;
                }
                catch (OverflowException)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Moving tracks is blocked while a cell edit is in progress. Outside editing, any list
        /// that is not a playlist may be rearranged.
        /// </summary>
        private bool CanRearrange()
        {
            if (IsEditing)
            {
                return false;
            }

            // For playlists, the property pattern requires SelectedPlaylist to be non-null and
            // unlocked, so a null playlist also yields false.
            return TracklistType != TracklistType.Playlist ||
                   SelectedPlaylist is { IsLocked: false };
        }

        /// <summary>
        /// Both conditions must hold: the tag-editing tool must be startable, and the active view
        /// must be one of the track-listing views.
        /// </summary>
        public bool CanEditTags()
        {
            // The second argument is false here, unlike the call in DownloadTrackinfoCommand,
            // which uses the single-argument overload.
            if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false))
            {
                return false;
            }

            switch (GlobalViewStates.ActiveViewType)
            {
                case ViewTypes.Playlists:
                case ViewTypes.SearchResults:
                case ViewTypes.MusicExplorer:
                case ViewTypes.Tracks:
                case ViewTypes.PlayQueue:
                case ViewTypes.TrackDetails:
                    // Every listed view shares one rule: tags are editable only while the grid is
                    // in TrackDetails mode, so any other mode returns false.
                    return TrackViewMode == TrackViewModes.TrackDetails;

                default:
                    // Views not listed above never allow tag editing from this view model.
                    return false;
            }
        }
    }
}
