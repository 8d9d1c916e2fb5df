/*
 * Backs a WPF page where the user picks a genre from a filterable list and then browses that
 * genre's artists, albums and tracks on three tabs. Choosing a genre runs updateResults, which
 * loads data through the page view model, the artist and album view models taken from application
 * resources, and a hosted TracksPage. It then hides tabs that have no results and either keeps the
 * current tab or switches to another one. _vm.ActiveView records which tab is showing, and every
 * selection property and command getter branches on it. Filter typing is debounced by a
 * DispatcherTimer, and each tab change is written into the top navigation stack entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using NeonScripting;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using IAlbumViewBusiness = Helium.App.Interfaces.IAlbumViewBusiness;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    public partial class GenrePage : IEventListener, ISelectFile, ISelectedFile, IActiveVm, IStatusbar
    {
        /// <summary>
        /// Filter texts shorter than this do not start the debounce timer; they clear any applied
        /// filter at once.
        /// </summary>
        private const int MinFilterLength = 3;

        /// <summary>
        /// Both view models are fetched from Application.Current.Resources in the constructor, not
        /// created here, and the artist and album list boxes are bound to them.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        private readonly ArtistViewVm _artistVm;
        private readonly GenrePageVm _vm;
        /// <summary>
        /// One-shot debounce timer for the filter box; OnTimerTick stops it on every tick.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Progress animation, started or stopped through the view model's SetAnimationState event.
        /// </summary>
        private readonly Storyboard _sb;

        /// <summary>
        /// Set by either the first Loaded event or GlobalRefresh, so a later Loaded event does not
        /// run a second genre refresh.
        /// </summary>
        private bool isLoaded;

        public GenrePage()
        {
            InitializeComponent();
            _vm = new GenrePageVm(this);
            _sb = this.FindResource("ProgressDiscStoryboardGen") as Storyboard;
            // The view model only raises a flag; the handler turns it into storyboard calls, so
            // the view model never touches the storyboard directly.
            _vm.SetAnimationState += b => { GeneralAppHelpers.SetAnimationState(b, _sb); };

            _artistVm = Application.Current.Resources["ArtistViewVm"] as ArtistViewVm;
            ArtistRoot.DataContext = _artistVm;
            // Registers this page as the second interface argument; the first argument is null.
            _artistVm.BindInterfaces(null, this);

            _albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            AlbumsRoot.DataContext = _albumVm;
            _albumVm.BindInterfaces(null, this);

            DataContext = _vm;

            // The tracks page is configured before navigation so it first appears without
            // navigation chrome and without its own view-mode menu.
            TracksFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.AdjustFilterForTrackViews();
            _tracksPage.HideViewModeMenu();
            TracksFrame.NavigationService.Navigate(_tracksPage);

            // AddHandler is used so double clicks reach these handlers even if an item inside the
            // list handles the event.
            ArtistsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
            AlbumsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(AlbumListboxOnMouseDoubleClick));

            var sidebarWidth = HeliumGlobal.Instance.GenresLeftSidebarWidth;
            // A stored width under 10 is treated as unset. For example, a stored 0 gives a
            // 224-pixel sidebar.
            if (sidebarWidth < 10) sidebarWidth = 224;
            LSB.Width = new GridLength(sidebarWidth);

            ArtistsButton.OnSelected += (sender, args) => { showArtists(); };

            AlbumsButton.OnSelected += (sender, args) => { showAlbums(); };

            TracksButton.OnSelected += (sender, args) => { showTracks(); };

            bindShortCuts();

            // A 650 ms interval means the filter is applied 650 ms after the last qualifying
            // keystroke.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
            _timer.Tick += OnTimerTick;

            // Dragging from the album list carries the selected album's tracks; see OnDragInit.
            DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
        }

        /// <summary>
        /// This relies on an album being selected; without one the drag is cancelled.
        /// _vm.SelectedAlbum is set from the list's SelectionChanged.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            if (_vm.SelectedAlbum == null)
            {
                e.Cancel = true;
                return;
            }
            // Track lookup uses the album's id, and the drag payload is labelled with the album
            // name plus artist.
            var av = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness;
            var a = av.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
            GeneralAppHelpers.OnDragInit(e, a.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        /// <summary>
        /// Both the text box and the applied filter are cleared, so a pending timer tick finds them
        /// equal and does no extra refresh.
        /// </summary>
        public void ClearFilter()
        {
            FilterTextBox.Text = string.Empty;
            _vm.FilterString = string.Empty;
        }

        /// <summary>
        /// Binds album keyboard shortcuts on the album list only. OnEvent calls it again after
        /// options change so that new key assignments take effect.
        /// </summary>
        private void bindShortCuts()
        {
            var pltbMap = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.TagEditorCommand, _albumVm.TagEditorCommand },
                { AvailableKeyCommands.AlbumTagEditorCommand, _albumVm.AteCommand },
                { AvailableKeyCommands.DefaultTagEditorCommand, _albumVm.DefaultTagEditorCommand },
                { AvailableKeyCommands.PlayCommand, _albumVm.PlayCommand },
                { AvailableKeyCommands.EnqueueNextCommand, _albumVm.EnqueueNextCommand },
                { AvailableKeyCommands.EnqueueLastCommand, _albumVm.EnqueueLastCommand }
            };
            KeyMapper.MapCommandToKeys(AlbumsListBox, pltbMap);
        }

        public void Refresh()
        {
            // The genre name is saved before refreshing because the refresh can replace the Genres
            // collection, leaving the old selected object stale.
            var selectedGenre = string.Empty;
            if (_vm.SelectedItem != null) selectedGenre = _vm.SelectedItem.Genre;
            _vm.Refresh();
            if (!string.IsNullOrEmpty(selectedGenre))
            {
                // Reselects by case-insensitive name. If the genre no longer exists,
                // FirstOrDefault returns null and the list selection is cleared.
                var genre =
                    _vm.Genres.FirstOrDefault(x => x.Genre.Equals(selectedGenre, StringComparison.InvariantCultureIgnoreCase));
                GenreListbox.SelectedItem = genre;
            }
            else SearchGrid.Visibility = Visibility.Hidden;
        }


        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        /// <summary>
        /// Drops the selected genre, reloads the list, and marks the page loaded so the next Loaded
        /// event skips its own refresh.
        /// </summary>
        public void GlobalRefresh()
        {
            _vm.SelectedItem = null;
            _vm.Refresh();
            isLoaded = true;
        }

        /// <summary>
        /// async void, because it is an event-style entry point; only the OptionsUpdated branch
        /// awaits anything.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false,
            DateTime? date = null,
            object dataObject = null)
        {
            if (eventType == EventTypes.ShowGenre)
            {
                // Genres can still be null if the page has never loaded; refreshing first lets the
                // name lookup run. An unknown name leaves both selections null.
                if (_vm.Genres == null) _vm.Refresh();
                var found = _vm.Genres.FirstOrDefault(x => x.Genre.Equals(data, StringComparison.InvariantCultureIgnoreCase));
                _vm.SelectedItem = found;
                GenreListbox.SelectedItem = found;
            }
            else if (eventType == EventTypes.RedrawAlbumView)
            {
                AlbumsListBox.Items.Refresh();
            }
            else if (eventType == EventTypes.QtResized)
            {
                var vt = GeneralAppHelpers.ActiveViewType;
                // The width is copied from the MyComputer quick-tag setting only while a view
                // other than Genres is active.
                if (vt != ViewTypes.Genres)
                {
                    _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                }
            }
            else if (eventType == EventTypes.QtTemplateChanged)
            {
                _tracksPage.QuickTagUserControl.Populate();
            }
            else if (eventType == EventTypes.QuickTagEditorChanged)
            {
                // When another view is active, ToggleQuickTagEditor is called with false rather
                // than its default of true.
                if (GeneralAppHelpers.ActiveViewType != ViewTypes.Genres)
                    ToggleQuickTagEditor(false);
            }
            else if (eventType == EventTypes.OptionsUpdated)
            {
                bindShortCuts();
                await updateResults();
            }
        }

        private void ArtistListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (ArtistsListBox.SelectedItem != null) showSelectedArtist();
        }
        private void AlbumListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (AlbumsListBox.SelectedItem != null) showSelectedAlbum();
        }


        /// <summary>
        /// The tabs are shown only together with the grid, so checking the grid alone decides both.
        /// </summary>
        private void ensureResultsPage()
        {
            if (SearchGrid.Visibility != Visibility.Visible)
            {
                SearchGrid.Visibility = Visibility.Visible;
                SearchTabs.Visibility = Visibility.Visible;
            }
        }

        private void GenrePage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The genre list is refreshed only on the first load. Later loads, such as navigating
            // back, keep the current list and selection.
            if (!isLoaded)
            {
                isLoaded = true;
                _vm.Refresh();
            }

            // Set on every load because OnEvent compares against ActiveViewType to decide how to
            // react to quick-tag events.
            GeneralAppHelpers.ActiveViewType = ViewTypes.Genres;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons();
        }

        /// <summary>
        /// Stores the current tab as an integer in SubPage of the top navigation entry and writes
        /// the entry back. If the stack has no entry, nothing is stored.
        /// </summary>
        private void updateHistoryWithActiveTab()
        {
            var ns = Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Abstractions.Interfaces.INavigationStack>();
            var n = ns.Peek;
            if (n != null)
            {
                n.SubPage = (int)_vm.ActiveView;
                ns.Poke(n);
            }
        }

        /// <summary>
        /// The three show methods keep the button states, panel visibility and _vm.ActiveView in
        /// step. The selection properties below rely on ActiveView matching the visible panel.
        /// </summary>
        private void showArtists()
        {
            ArtistsButton.IsSelected = true;
            AlbumsButton.IsSelected = false;
            TracksButton.IsSelected = false;
            ArtistRoot.Visibility = Visibility.Visible;
            AlbumsRoot.Visibility = Visibility.Hidden;
            TracksFrame.Visibility = Visibility.Hidden;
            _vm.ActiveView = GenreView.Artists;
            updateHistoryWithActiveTab();
            // Clears the status bar text on each tab switch.
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private void showAlbums()
        {
            ArtistsButton.IsSelected = false;
            AlbumsButton.IsSelected = true;
            TracksButton.IsSelected = false;
            ArtistRoot.Visibility = Visibility.Hidden;
            AlbumsRoot.Visibility = Visibility.Visible;
            TracksFrame.Visibility = Visibility.Hidden;
            _vm.ActiveView = GenreView.Albums;
            updateHistoryWithActiveTab();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private void showTracks()
        {
            ArtistsButton.IsSelected = false;
            AlbumsButton.IsSelected = false;
            TracksButton.IsSelected = true;
            ArtistRoot.Visibility = Visibility.Hidden;
            AlbumsRoot.Visibility = Visibility.Hidden;
            TracksFrame.Visibility = Visibility.Visible;
            _vm.ActiveView = GenreView.Tracks;
            updateHistoryWithActiveTab();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private async Task updateResults()
        {
            // The tab is captured before loading so that it can be kept if it still has results
            // afterwards.
            var currentView = _vm.ActiveView;

            // Without a selected genre there is nothing to show, so the results area is hidden and
            // no loading happens.
            if (_vm.SelectedItem == null)
            {
                SearchGrid.Visibility = Visibility.Hidden;
                SearchTabs.Visibility = Visibility.Hidden;
                return;
            }

            _vm.IsBusy = true;

            // The three loads run one after another. _vm.Tracks is read only after SelectItem
            // completes.
            await _vm.SelectItem();
            await _artistVm.GetArtistsFromGenre(_vm.SelectedItem.Id);
            await _albumVm.GetAlbumsForGenre(_vm.SelectedItem.Id);

            var hasArtists = _artistVm.Artists.Count > 0;
            var hasAlbums = _albumVm.Albums.Count > 0;
            var hasTracks = _vm.Tracks.Count > 0;

            // With no results of any kind the results area is hidden, and IsBusy must be reset
            // here because this path returns early.
            if (!hasArtists && !hasAlbums && !hasTracks)
            {
                SearchGrid.Visibility = Visibility.Hidden;
                SearchTabs.Visibility = Visibility.Hidden;
                _vm.IsBusy = false;
                return;
            }

            ArtistsListBox.ItemsSource = _artistVm.Artists;
            AlbumsListBox.ItemsSource = _albumVm.Albums;
            _tracksPage.UpdateItemSource(_vm.Tracks);

            // The current tab is kept only if it still has items. Otherwise the order of
            // preference is artists, then albums, then tracks. Example: on the Albums tab, a genre
            // with 5 artists and 0 albums switches to Artists. The final else always has tracks,
            // because the all-empty case has already returned.
            var keepView = (currentView == GenreView.Artists && _artistVm.Artists.Count > 0);
            if (currentView == GenreView.Albums && _albumVm.Albums.Count > 0) keepView = true;
            if (currentView == GenreView.Tracks && _vm.Tracks.Count > 0) keepView = true;
            if (!keepView)
            {
                if (hasArtists)
                {
                    showArtists();
                }
                else
                {
                    if (hasAlbums) showAlbums();
                    else showTracks();
                }
            }

            // Tab buttons for empty result sets are collapsed, not hidden, so they take no space.
            ArtistsButton.Visibility = hasArtists ? Visibility.Visible : Visibility.Collapsed;
            AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
            TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;

            ensureResultsPage();
            _vm.IsBusy = false;
        }

        private async void GenreListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection casts to null, and updateResults then hides the results.
            _vm.SelectedItem = (Helium.Models.Types.HeliumGenre)GenreListbox.SelectedItem;
            await updateResults();
        }

        private void showSelectedArtist()
        {
            // The null check covers the Return key handler, which does not check the selection
            // first.
            var ha = (Helium.Models.Types.HeliumArtist)ArtistsListBox.SelectedItem;
            if (ha == null) return;
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(ha.ArtistId);
        }

        private void showSelectedAlbum()
        {
            var ha = (Helium.Models.HeliumAlbum)AlbumsListBox.SelectedItem;
            if (ha == null) return;
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(ha.AlbumId);
        }

        private void LbArtist_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Handled stops Return from being processed further by the list.
                e.Handled = true;
                showSelectedArtist();
            }
        }

        private void AlbumsListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Two places need this selection: _vm.SelectedAlbum for drag start and
            // _albumVm.SelectedAlbum for the SelectedAlbum property.
            _vm.SelectedAlbum = (Helium.Models.HeliumAlbum)AlbumsListBox.SelectedItem;
            _albumVm.SelectedAlbum = (Helium.Models.HeliumAlbum)AlbumsListBox.SelectedItem;
        }

        private void AlbumsListbox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // ctrl is true when Ctrl, Alt, Shift or Windows is held. For example, Shift+Return
            // leaves the event unhandled, and only plain Return opens the album.
            var ctrl = !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                       (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt &&
                       (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) ||
                       (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
            if (e.Key == Key.Return && !ctrl)
            {
                e.Handled = true;
                showSelectedAlbum();
            }
        }

        public string SelectedFile
        {
            get
            {
                // Only the Tracks tab exposes a single file; the other tabs return an empty
                // string.
                if (_vm.ActiveView == GenreView.Tracks) return _tracksPage.SelectedFile;
                return string.Empty;
            }
        }

        public IMFileList SelectedFiles
        {
            get
            {
                // The Artists tab yields an empty list rather than null.
                if (_vm.ActiveView == GenreView.Albums) return _albumVm.SelectedFiles;
                if (_vm.ActiveView == GenreView.Tracks) return _tracksPage.SelectedFiles;

                return new IMFileList();
            }
        }

        private void LSB_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width is persisted as a whole number of pixels, truncating any fraction.
            HeliumGlobal.Instance.GenresLeftSidebarWidth = (int)LSB.Width.Value;
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
                if (_vm.ActiveView == GenreView.Albums) return _albumVm.SelectedNeonTracks;
                if (_vm.ActiveView == GenreView.Tracks) return _tracksPage.SelectedNeonTracks;

                // Unlike SelectedFiles, this returns null on the Artists tab.
                return null;
            }
        }

        /// <summary>
        /// Both properties return the entire loaded lists, not the user's selection.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;
        public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists => _artistVm.Artists;

        public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum => _albumVm.SelectedAlbum;

        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get
            {
                // Only the Albums tab offers a release-type command; other tabs return null.
                if (_vm.ActiveView == GenreView.Albums) return _albumVm.SetReleaseTypeCommand;
                return null;
            }
        }

        public IMFileList AllFilesInView
        {
            get
            {
                if (_vm.ActiveView == GenreView.Albums) return _albumVm.AllFilesInView;
                if (_vm.ActiveView == GenreView.Tracks) return _tracksPage.AllFilesInView;
                return new IMFileList();
            }
        }

        public void InvokeSelectColumns()
        {
            _tracksPage.InvokeSelectColumns();
        }

        public RelayCommand ActiveExecScriptCommand
        {
            get
            {
                if (_vm.ActiveView == GenreView.Albums) return _albumVm.ExecScriptCommand;
                if (_vm.ActiveView == GenreView.Tracks) return _tracksPage.ActiveExecScriptCommand;
                return null;
            }
        }

        public IEnumerable<Helium.Models.HeliumAlbum> SelectedAlbums
        {
            get
            {
                // With multi-select on, only albums flagged IsSelected are returned; otherwise
                // every loaded album is returned.
                if (HeliumGlobal.Instance.MultiSelectAlbums)
                    return _albumVm.Albums.Where(x => x.IsSelected);
                return _albumVm.Albums;
            }
        }

        public IEnumerable<Helium.App.Models.Types.HeliumArtist> SelectedArtists
        {
            get
            {
                return _artistVm.Artists;
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first so that each burst of typing produces at most one
            // refresh.
            _timer.Stop();
            // Refiltering happens only if the text differs from the filter already applied, which
            // avoids a refresh after ClearFilter or retyping the same text.
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                _vm.RefreshWithFilter();
            }
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each qualifying keystroke restarts the timer. Typing "roc" then "rock" within 650 ms
            // applies only "rock".
            if (FilterTextBox.Text.Length >= MinFilterLength)
            {
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                // Text below the minimum clears the filter immediately, and only if a filter was
                // actually applied.
                if (_vm.FilterString != string.Empty)
                {
                    _vm.FilterString = string.Empty;
                    _vm.RefreshWithFilter();
                }
            }
        }

        public ViewModelBase ViewModel { get; }

        public RelayCommand CommandByKey(string key)
        {
            // The map is rebuilt on each call. The Art_ keys resolve to artist commands and the
            // rest to album commands; an unknown key returns null.
            var d = new Dictionary<string, RelayCommand>
            {
                { "Art_EditArtistCommand", _artistVm.EditArtistCommand },
                { "Art_RenameArtistCommand", _artistVm.RenameArtistCommand },
                { "Art_ChangeArtistPictureCommand", _artistVm.ChangeArtistPictureCommand },
                { "Art_DownloadArtistPictureCommand", _artistVm.DownloadArtistPictureCommand },
                { "Art_ClearArtistPictureCommand", _artistVm.ClearArtistPictureCommand },
                { "Art_ViewOriginalCommand", _artistVm.ViewOriginalCommand },
                { "EnqueueNextCommand", _albumVm.EnqueueNextCommand },
                { "EnqueueLastCommand", _albumVm.EnqueueLastCommand },
                { "AddToPlaylistCommand", _albumVm.AddToPlaylistCommand },
                { "TagEditorCommand", _albumVm.TagEditorCommand },
                { "RenameAlbumCommand", _albumVm.RenameAlbumCommand },
                { "ChangePictureCommand", _albumVm.ChangePictureCommand },
                { "DownloadAlbumPictureCommand", _albumVm.DownloadAlbumPictureCommand },
                { "ClearPictureCommand", _albumVm.ClearPictureCommand },
                { "ViewOriginalCommand", _albumVm.ViewOriginalCommand },
                { "SaveAlbumPictureToTagsCommand", _albumVm.SaveAlbumPictureToTagsCommand },
                { "ExploreFolderCommand", _albumVm.ExploreFolderCommand },
                { "BrowseFolderInMeCommand", _albumVm.BrowseFolderInMeCommand },
                { "DeleteCommand", _albumVm.DeleteCommand },
                { "EditReviewCommand", _albumVm.EditReviewCommand }
            };
            if (d.ContainsKey(key)) return d[key];
            return null;
        }

        public string StatusbarText
        {
            get
            {
                // Reads the tab buttons, not ActiveView, and reports the shown count with
                // translated words. It returns empty if no tab button is selected.
                if (ArtistsButton.IsSelected)
                    return $"{_artistVm.Artists.Count} {TranslationHelper.GetString("artists")} {TranslationHelper.GetString("shown")}";
                else if (AlbumsButton.IsSelected)
                    return $"{_albumVm.Albums.Count} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";
                else if (TracksButton.IsSelected)
                    return $"{_tracksPage.NumberOfTracks} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}";
                return string.Empty;
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the tracks page already
        /// exists when the constructor configures and navigates to it.
        /// </summary>
        private readonly TracksPage _tracksPage = new TracksPage("GenrePage");

        public  void ToggleQuickTagEditor(bool change = true)
        {
            // Forwards to the hosted tracks page, which owns the quick-tag editor.
            _tracksPage.ToggleQuickTagEditor(change);
        }
    }
}
