/*
 * Code-behind for a search results page that shows matches as three tabs: artists, albums and
 * tracks. The constructor takes the artist and album view models from application resources and
 * hosts a TracksPage inside TracksFrame. OnEvent receives search events, runs the queries, fills
 * all three views and picks which tab to open. Each tab switch stores the chosen tab in
 * _vm.ActiveView and in the top navigation history entry. The selection, file and command members
 * then read ActiveView or the tab buttons to hand out whatever belongs to the visible tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using NeonScripting;
using Helium.App.Dal;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using AvailableKeyCommands = Helium.App.Models.Types.AvailableKeyCommands;
using Helium.App.Types;
using IAlbumViewBusiness = Helium.App.Interfaces.IAlbumViewBusiness;
using ITrackViewBusiness = Helium.App.Interfaces.ITrackViewBusiness;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Views
{
    public partial class SearchResultsPage : Page, IEventListener, ISelectFile, ISelectedFile, IActiveVm, IStatusbar
    {
        #region Fields
        /// <summary>
        /// Album and artist view models are the instances stored under
        /// Application.Current.Resources, not new objects, and this page binds itself to them in
        /// the constructor.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        private readonly ArtistViewVm _artistVm;
        /// <summary>
        /// Page view model; its ActiveView value decides what most of the selection and command
        /// properties below return.
        /// </summary>
        private readonly SearchResultsVm _vm;
        /// <summary>
        /// Progress animation storyboard that the view model starts and stops through its
        /// SetAnimationState event.
        /// </summary>
        private Storyboard _sb;
        /// <summary>
        /// Single tracks page hosted in TracksFrame for the life of this page; each search replaces
        /// its item source rather than creating a new page.
        /// </summary>
        private readonly TracksPage _tracksPage = new TracksPage("SearchResultsPage");
        #endregion

        #region Init
        public SearchResultsPage()
        {
            InitializeComponent();
            _vm = new SearchResultsVm(this);
            _sb = FindResource("ProgressDiscStoryboardSr") as Storyboard;
            // The view model raises a bool, and this lambda forwards it together with the
            // storyboard to the shared helper.
            _vm.SetAnimationState += b => GeneralAppHelpers.SetAnimationState(b, _sb);
            DataContext = _vm;

            _artistVm = Application.Current.Resources["ArtistViewVm"] as ArtistViewVm;

            ArtistRoot.DataContext = _artistVm;
            _artistVm.BindInterfaces(null, this);

            _albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            AlbumsRoot.DataContext = _albumVm; 
            _albumVm.BindInterfaces(null, this);

            // Navigation chrome is hidden and the tracks page is configured before it is navigated
            // to, so it first appears already in its search-results form.
            TracksFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.AdjustFilterForTrackViews(true);
            _tracksPage.HideViewModeMenu();
            TracksFrame.NavigationService.Navigate(_tracksPage);

            // Handlers are attached with AddHandler; each one opens details only when the list
            // actually has a selected item.
            ArtistsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
            AlbumsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(AlbumListboxOnMouseDoubleClick));

            // Each tab button calls its Show method when selected, which keeps buttons, visible
            // panel and ActiveView in step.
            ArtistsButton.OnSelected += (sender, args) => ShowArtists();
            AlbumsButton.OnSelected += (sender, args) => ShowAlbums();
            TracksButton.OnSelected += (sender, args) => ShowTracks();

            // Thumbnail view, needs to be set in code here
            var albumThumbnailTemplate = FindResource("AlbumThumbnailTemplate") as DataTemplate;
            var panelTemplate = FindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
            AlbumsListBox.ItemsPanel = panelTemplate;
            AlbumsListBox.ItemTemplate = albumThumbnailTemplate;

            // Must run after _albumVm is assigned, because the shortcut table reads that view
            // model's commands.
            bindShortCuts();
            // Dragging from the album list carries the selected album's tracks, and feedback is
            // left to the shared helper.
            DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);

        }

        #endregion

        #region Private
        /// <summary>
        /// A drag with no selected album is cancelled. Otherwise the album's tracks are fetched by
        /// AlbumId at drag start and passed as a list, with the album-and-artist name, to the
        /// shared drag helper.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            if (_vm.SelectedAlbum == null)
            {
                e.Cancel = true;
                return;
            }
            var pageBiz = ServiceLocator.Instance.AlbumViewBusiness;
            var tracks = pageBiz.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
            GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        /// <summary>
        /// Maps six album commands to configurable key commands on the album list only. OnEvent
        /// calls it again on OptionsUpdated, so new key assignments take effect without rebuilding
        /// the page.
        /// </summary>
        private void bindShortCuts()
        {
            var mappedCommands = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.Tagger, _albumVm.TagEditorCommand},
                {AvailableKeyCommands.Ate, _albumVm.AteCommand},
                {AvailableKeyCommands.DefaultTagger, _albumVm.DefaultTagEditorCommand},
                {AvailableKeyCommands.Play, _albumVm.PlayCommand},
                {AvailableKeyCommands.EnqueueNext, _albumVm.EnqueueNextCommand},
                {AvailableKeyCommands.EnqueueLast, _albumVm.EnqueueLastCommand}
            };
            KeyMapper.MapCommandToKeys(AlbumsListBox, mappedCommands);
        }

        /// <summary>
        /// Writes the active tab, as the integer of SearchResultView, into the top navigation
        /// entry's SubPage and pokes it back. When the stack is empty (Peek is null), nothing is
        /// recorded.
        /// </summary>
        private void UpdateHistoryWithActiveTab()
        {
            var navigationStack = ServiceLocator.Instance.Resolve<Abstractions.Interfaces.INavigationStack>();
            var peek = navigationStack.Peek;
            if (peek != null)
            {
                peek.SubPage = (int)_vm.ActiveView;
                navigationStack.Poke(peek);
            }
        }
        
        /// <summary>
        /// Each Show method follows the same order: set button selection, set panel visibility, set
        /// ActiveView, then record history. ActiveView must be set before
        /// UpdateHistoryWithActiveTab, because that method reads it.
        /// </summary>
        private void ShowArtists()
        {
            ArtistsButton.IsSelected = true;
            AlbumsButton.IsSelected = false;
            TracksButton.IsSelected = false;

            ArtistRoot.Visibility = Visibility.Visible;
            AlbumsRoot.Visibility = Visibility.Collapsed;
            TracksFrame.Visibility = Visibility.Collapsed;

            _vm.ActiveView = SearchResultView.Artists;

            UpdateHistoryWithActiveTab();
            // The status bar is cleared with an empty string here.
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
        }

        private void ShowAlbums()
        {
            ArtistsButton.IsSelected = false;
            AlbumsButton.IsSelected = true;
            TracksButton.IsSelected = false;

            ArtistRoot.Visibility = Visibility.Collapsed;
            AlbumsRoot.Visibility = Visibility.Visible;
            TracksFrame.Visibility = Visibility.Collapsed;

            _vm.ActiveView = SearchResultView.Albums;

            UpdateHistoryWithActiveTab();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);

        }

        private void ShowTracks()
        {
            ArtistsButton.IsSelected = false;
            AlbumsButton.IsSelected = false;
            TracksButton.IsSelected = true;

            ArtistRoot.Visibility = Visibility.Collapsed;
            AlbumsRoot.Visibility = Visibility.Collapsed;
            TracksFrame.Visibility = Visibility.Visible;

            _vm.ActiveView = SearchResultView.Tracks;
            UpdateHistoryWithActiveTab();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
        }

        /// <summary>
        /// A selected item that is not a HeliumArtist is ignored, so only real artist rows open the
        /// details view.
        /// </summary>
        private void ShowSelectedArtist()
        {
            var selArtist = ArtistsListBox.SelectedItem as HeliumArtist;
            if (selArtist != null) GeneralAppHelpers.GetMainWindow.ShowArtistDetails(selArtist.ArtistId, true);
        }

        /// <summary>
        /// Same pattern as for artists: only a HeliumAlbum selection opens album details.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            var selAlbum = AlbumsListBox.SelectedItem as HeliumAlbum;
            if (selAlbum != null) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(selAlbum.AlbumId, true);
        }

        private void ArtistListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (ArtistsListBox.SelectedItem != null) ShowSelectedArtist();
        }

        private void AlbumListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (AlbumsListBox.SelectedItem != null) ShowSelectedAlbum();
        }

        /// <summary>
        /// Swaps the empty placeholder for the results grid and tabs the first time results arrive.
        /// Later calls do nothing because SearchGrid is already visible.
        /// </summary>
        private void EnsureResultsPage()
        {
            if (SearchGrid.Visibility != Visibility.Visible)
            {
                EmptyGrid.Visibility = Visibility.Collapsed;
                SearchGrid.Visibility = Visibility.Visible;
                SearchTabs.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region IEventListener
        /// <summary>
        /// Dispatches on eventType; the two search branches await their queries one after another
        /// before updating the tabs.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            if (eventType == EventTypes.ShowSearchResultsAdvanced)
            {
                // Advanced search: data is passed as a query to GetTracksFromQuery, and albums and
                // artists are then derived from the tracks found.
                EmptyGrid.Visibility = Visibility.Collapsed;
                _vm.IsBusy = true;

                var tb = ServiceLocator.Instance.TrackViewBusiness;
                var trks = await tb.GetTracksFromQuery(data, "");

                _tracksPage.UpdateItemSource(trks);
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);

                // A HashSet removes duplicates. For example, tracks with AlbumIds 5, 5 and 7 give
                // {5, 7}. The same set is cleared and refilled with DetailIds for the artist
                // lookup.
                var ids = new HashSet<int>();
                foreach (var trk in trks) ids.Add(trk.AlbumId);

                await _albumVm.GetAbumsFromAlbumIds(ids);

                ids.Clear();
                foreach (var trk in trks) ids.Add(trk.DetailId);
                await _artistVm.GetArtistIdsFromDetailIds(ids);

                // Counts are read only after both view models have finished loading.
                var hasArtists = _artistVm.Artists.Count > 0;
                var hasAlbums = _albumVm.Albums.Count > 0;
                var hasTracks = trks.Count > 0;

                // Tab preference is artists, then albums, then tracks; the tracks tab is chosen
                // even when it is empty.
                if (hasArtists)
                    ShowArtists();
                else if (hasAlbums)
                    ShowAlbums();
                else
                    ShowTracks();

                // In this branch the results grid is revealed before tab button visibility is set,
                // the reverse of the plain search branch.
                EnsureResultsPage();

                ArtistsButton.Visibility = hasArtists ? Visibility.Visible : Visibility.Collapsed;
                AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
                TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;
                _vm.IsBusy = false;
                GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
            }
            else if (eventType == EventTypes.RedrawAlbumView)
            {
                // Re-reads the album list so changed album data is redrawn.
                AlbumsListBox.Items.Refresh();
            }
            else if (eventType == EventTypes.QtResized)
            {
                // Applies the stored quick-tag column width to the tracks page only when the
                // active view type is not SearchResults.
                var inVt = GeneralAppHelpers.ActiveViewType;
                if (inVt != ViewTypes.SearchResults)
                    _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
            }
            else if (eventType == EventTypes.QtTemplateChanged)
            {
                // Rebuilds the tracks page's quick-tag control after its template changes.
                _tracksPage.QuickTagUserControl.Populate();
            }
            else if (eventType == EventTypes.QuickTagEditorChanged)
            {
                // When another view type is active, passes false to ToggleQuickTagEditor.
                var inVt = GeneralAppHelpers.ActiveViewType;
                if (inVt != ViewTypes.SearchResults)
                    ToggleQuickTagEditor(false);
            }
            else if (eventType == EventTypes.ShowSearchResults)
            {
                // Plain search: data is a search expression that is run separately for artists,
                // albums and tracks, in that order.
                EmptyGrid.Visibility = Visibility.Collapsed;
                _vm.IsBusy = true;

                await _artistVm.GetArtistsFromExpression(data);
                await _albumVm.GetAlbumsFromExpression(data);
                var tb = ServiceLocator.Instance.TrackViewBusiness;
                var tracks = await tb.GetTracksFromSearch(data);

                _tracksPage.UpdateItemSource(tracks);

                var hasArtists = _artistVm.Artists.Count > 0;
                var hasAlbums = _albumVm.Albums.Count > 0;
                var hasTracks = tracks.Count > 0;

                // A value of -1 (the default) means no tab was requested. Otherwise value is cast
                // to SearchResultView. For example, the Albums value opens the albums tab even
                // when no albums matched. A value matching none of the three leaves the current
                // tab as it is.
                if (value != -1)
                {
                    var av = (SearchResultView)value;
                    if (av == SearchResultView.Artists)
                        ShowArtists();
                    else if (av == SearchResultView.Albums)
                        ShowAlbums();
                    else if (av == SearchResultView.Tracks)
                        ShowTracks();
                }
                else
                {
                    if (hasArtists)
                        ShowArtists();
                    else if (hasAlbums)
                        ShowAlbums();
                    else
                        ShowTracks();
                }

                // A tab button is shown only when its result set is non-empty.
                ArtistsButton.Visibility = hasArtists ? Visibility.Visible : Visibility.Collapsed;
                AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
                TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;

                EnsureResultsPage();
                _vm.IsBusy = false;
                GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
            }
            else if (eventType == EventTypes.OptionsUpdated)
            {
                // Key options may have changed, so the shortcut table is rebuilt from the current
                // settings.
                bindShortCuts();
            }

        }
        #endregion

        #region Events
        /// <summary>
        /// Enter opens the selected artist, and the key is marked handled so it is not processed
        /// further.
        /// </summary>
        private void LbArtist_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                ShowSelectedArtist();
            }
        }

        /// <summary>
        /// The selection is copied to both view models: _vm's copy feeds drag initialisation, and
        /// _albumVm's copy feeds the SelectedAlbum property and album commands.
        /// </summary>
        private void AlbumsListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.SelectedAlbum = AlbumsListBox.SelectedItem as HeliumAlbum;
            _albumVm.SelectedAlbum = AlbumsListBox.SelectedItem as HeliumAlbum;
        }

        private void AlbumsListbox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // True when Ctrl, Alt, Shift or the Windows key is held. For example, plain Enter
            // gives false and opens the album, while Shift+Enter gives true and leaves the key
            // unhandled.
            bool anythingHitExceptEnter = !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control
                                    && (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt
                                    && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                                    || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            if (e.Key == Key.Return && !anythingHitExceptEnter)
            {
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }
        #endregion
        #region ISelectFile

        /// <summary>
        /// File picking is delegated to the shared picture-file helper.
        /// </summary>
        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        #endregion
        #region IActiveVm

        /// <summary>
        /// Marks SearchResults as the active view type, which the QtResized and
        /// QuickTagEditorChanged branches of OnEvent check against.
        /// </summary>
        private void SearchResultsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.ActiveViewType = ViewTypes.SearchResults;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }

        /// <summary>
        /// Tracks come from the album view model on the albums tab and from the tracks page on the
        /// tracks tab. On the artists tab the result is null.
        /// </summary>
        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
                return _vm.ActiveView == SearchResultView.Albums
                    ? _albumVm.SelectedNeonTracks
                    : _vm.ActiveView == SearchResultView.Tracks
                        ? _tracksPage.SelectedNeonTracks
                        : null;
            }
        }

        /// <summary>
        /// Returns every loaded album, whatever tab is active or selected.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;

        public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists => _artistVm.Artists;

        /// <summary>
        /// An album is reported only while the albums tab is active; otherwise the result is null.
        /// </summary>
        public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum => _vm.ActiveView == SearchResultView.Albums ? _albumVm.SelectedAlbum : null;

        /// <summary>
        /// Returns the tracks page's file only on the tracks tab; other tabs give an empty string.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                return _vm.ActiveView == SearchResultView.Tracks ? _tracksPage.SelectedFile : string.Empty;
            }
        }

        /// <summary>
        /// On the artists tab this returns a new empty list rather than null.
        /// </summary>
        public IMFileList SelectedFiles
        {
            get
            {
                return _vm.ActiveView == SearchResultView.Albums
                  ? _albumVm.SelectedFiles
                  : _vm.ActiveView == SearchResultView.Tracks
                      ? _tracksPage.SelectedFiles
                      : new IMFileList();
            }
        }

        /// <summary>
        /// Null on the artists tab, so callers must check before executing.
        /// </summary>
        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get
            {
                return _vm.ActiveView == SearchResultView.Albums
                  ? _albumVm.SetReleaseTypeCommand
                  : _vm.ActiveView == SearchResultView.Tracks
                      ? _tracksPage.ActiveSetReleaseTypeCommand
                      : null;
            }

        }

        /// <summary>
        /// Routed the same way as ActiveSetReleaseTypeCommand, including null on the artists tab.
        /// </summary>
        public RelayCommand ActiveExecScriptCommand
        {
            get
            {
                return _vm.ActiveView == SearchResultView.Albums
                 ? _albumVm.ExecScriptCommand
                 : _vm.ActiveView == SearchResultView.Tracks
                     ? _tracksPage.ActiveExecScriptCommand
                     : null;
            }
        }
        #endregion

        #region ISelectedAlbums

        /// <summary>
        /// With multi-select enabled, only albums flagged IsSelected are returned; otherwise all
        /// albums are. The filter is lazy and runs when the sequence is enumerated.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums =>
            HeliumGlobal.Instance.MultiSelectAlbums
                ? _albumVm.Albums.Where(x => x.IsSelected)
                : _albumVm.Albums;

        #endregion

        #region ISelectedArtists

        /// <summary>
        /// Returns all loaded artists, not only selected ones.
        /// </summary>
        public IEnumerable<HeliumArtist> SelectedArtists => _artistVm.Artists;

        #endregion

        #region IActiveVm
        public global::Telerik.Windows.Controls.ViewModelBase ViewModel => null;

        /// <summary>
        /// Builds the lookup on every call. Keys prefixed Art_ go to artist commands and unprefixed
        /// keys to album commands. An unknown key returns null.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var dict = new Dictionary<string, RelayCommand>
            {
                {"Art_EditArtistCommand", _artistVm.EditArtistCommand},
                {"Art_RenameArtistCommand", _artistVm.RenameArtistCommand },
                {"Art_ChangeArtistPictureCommand", _artistVm.ChangeArtistPictureCommand },
                {"Art_DownloadArtistPictureCommand", _artistVm.DownloadArtistPictureCommand },
                {"Art_ClearArtistPictureCommand", _artistVm.ClearArtistPictureCommand},
                {"Art_ViewOriginalCommand", _artistVm.ViewOriginalCommand},
                
                {"EnqueueNextCommand", _albumVm.EnqueueNextCommand},
                {"EnqueueLastCommand", _albumVm.EnqueueLastCommand},
                {"AddToPlaylistCommand", _albumVm.AddToPlaylistCommand},
                {"TagEditorCommand", _albumVm.TagEditorCommand},
                {"RenameAlbumCommand", _albumVm.RenameAlbumCommand},
                {"ChangePictureCommand", _albumVm.ChangePictureCommand},
                {"DownloadAlbumPictureCommand", _albumVm.DownloadAlbumPictureCommand},
                {"ClearPictureCommand", _albumVm.ClearPictureCommand},
                {"ViewOriginalCommand", _albumVm.ViewOriginalCommand},
                {"SaveAlbumPictureToTagsCommand", _albumVm.SaveAlbumPictureToTagsCommand},
                {"ExploreFolderCommand", _albumVm.ExploreFolderCommand},
                {"BrowseFolderInMeCommand", _albumVm.BrowseFolderInMeCommand},
                {"DeleteCommand", _albumVm.DeleteCommand},
                {"EditReviewCommand", _albumVm.EditReviewCommand}
            };

            return dict.ContainsKey(key) ? dict[key] : null;
        }

        /// <summary>
        /// Checks the tab buttons in order artists, albums, tracks. For example, with the albums
        /// tab selected and 12 albums loaded, the text is 12 followed by the translated words for
        /// "albums" and "shown". If no tab button is selected, it returns an empty string.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                if (ArtistsButton.IsSelected)
                    return string.Format("{0} {1} {2}",
                        _artistVm.Artists.Count,
                        TranslationHelper.GetString("artists"),
                        TranslationHelper.GetString("shown"));

                if (AlbumsButton.IsSelected)
                    return string.Format("{0} {1} {2}",
                        _albumVm.Albums.Count,
                        TranslationHelper.GetString("albums"),
                        TranslationHelper.GetString("shown"));

                if (TracksButton.IsSelected)
                    return string.Format("{0} {1} {2}",
                        _tracksPage.NumberOfTracks,
                        TranslationHelper.GetString("tracks"),
                        TranslationHelper.GetString("shown"));

                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the tab buttons' IsSelected rather than ActiveView. When the artists tab is
        /// selected, it returns a new empty list.
        /// </summary>
        public IMFileList AllFilesInView
        {
            get
            {
                return AlbumsButton.IsSelected
                  ? _albumVm.AllFilesInView
                  : TracksButton.IsSelected
                      ? _tracksPage.AllFilesInView
                      : new IMFileList();
            }
        }

        #endregion

        /// <summary>
        /// Column selection applies only to the hosted tracks page.
        /// </summary>
        public void InvokeSelectColumns()
        {
            _tracksPage.InvokeSelectColumns();
        }

        /// <summary>
        /// Forwards the change flag unchanged to the tracks page.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            _tracksPage.ToggleQuickTagEditor(change);
        }
    }
}
