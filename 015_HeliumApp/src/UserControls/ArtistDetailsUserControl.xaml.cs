/*
 * Shows one artist's detail page with five tabs (discography, appearances, biography, all tracks,
 * statistics) and answers the app's selection, file and command queries for whichever tab is
 * active. ArtistSelected loads an artist and its background options, fills the embedded track
 * page, relations, biography and view model, then picks the opening tab. After that, OnEvent
 * reacts to broadcast events by re-fetching the artist or refreshing lists. The tab buttons call
 * Select* methods, which first collapse every tab and then bind that tab's list the first time it
 * is shown. When the All Tracks tab is active, selection and column members go to the embedded
 * TracksPageUserControl; on other tabs most go to the view model. The background takes one of two
 * paths: a per-artist picture (CreateBackground and RenderBackground, re-rendered after resizes
 * settle) or a header image on SummaryGrid (RestoreBackground and ApplyTopBackground).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Documents.FormatProviders.Html;
using Helium.Models;


namespace Helium.App.UserControls
{
    public partial class ArtistDetailsUserControl : HelpBaseUserControl, IEventListener, ISelectFile, ISelectionPropagator, IActiveView, IActiveVm, IStatusbar, IContentUnloader
    {
        /// <summary>
        /// True once the current artist's biography HTML has been pushed into the rich text box.
        /// ArtistSelected resets it, so SelectBiography loads each artist's biography only once,
        /// however often the tab is revisited.
        /// </summary>
        private bool _bioSet { get; set; }
        /// <summary>
        /// When true, loading the control and ArtistSelected leave the active view type unchanged
        /// and broadcast no ViewChanged, and OnEvent ignores ArtistSelected events.
        /// </summary>
        public bool IsEmbedded { get; set; }
        /// <summary>
        /// One-shot debounce for resizing. Each SizeChanged on InnerBorder restarts it, and the
        /// tick stops it before checking the size, so a burst of resize events leads to at most one
        /// re-render.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Starts at None, so until ArtistSelected loads this artist's options, RenderBackground
        /// returns at once and the header-image path is used.
        /// </summary>
        private BackgroundPictureOptions _options = new BackgroundPictureOptions() {PictureOptions = BackgroundPictureModes.None};
        /// <summary>
        /// Last InnerBorder size for which the picture was rendered. Because it starts at 0,0, the
        /// first tick after any real layout differs from it and renders.
        /// </summary>
        private Point _oldSize = new Point(0,0);
        /// <summary>
        /// Embedded track list shown on the All Tracks tab. The constructor configures it once,
        /// ArtistSelected and FilesTagged give it the artist's tracks, and several interface
        /// members forward to it while that tab is selected.
        /// </summary>
        private readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("ArtistDetailsPage");
        private readonly ArtistDetailsVm _vm;

        /// <summary>
        /// Wires the view model callbacks, the tab buttons, the embedded track page, the resize
        /// timer, the shortcuts and drag and drop. An exception from InitializeComponent is
        /// reported instead of thrown, and construction continues.
        /// </summary>
        public ArtistDetailsUserControl()
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception e)
            {
                GeneralAppHelpers.ReportIssue("ArtistDetailsUserControl.Init",e);
            }

            _vm = new ArtistDetailsVm(this, this);
            // Re-renders only in picture mode. In None mode the header image set by
            // ApplyTopBackground stays as it is.
            _vm.UpdateBackgroundPictureAction += () =>
            {
                if(_options.PictureOptions == BackgroundPictureModes.None) return;
                RenderBackground();
            };
            // Each tab button's OnSelected handler switches to its own tab through the matching
            // Select* method.
            DiscographyButton.OnSelected += (sender, args) =>
                                            {
                                                SelectDiscography();
                                            };
            ApperancesButton.OnSelected += (sender, args) =>
                                           {
                                               SelectAppearances();
                                           };
            BiographyButton.OnSelected += (sender, args) =>
                                          {
                                              SelectBiography();
                                          };
            AllTracksButton.OnSelected += (sender, args) =>
                                          {
                                              SelectOtherTracks();
                                          };
            StatisticsButton.OnSelected += (sender, args) =>
                                           {
                                               SelectStatistics();
                                           };
            // Refreshing both album lists makes their item templates re-read album data the view
            // model has changed in place.
            _vm.RedrawParentAction += () =>
                                     {
                                         DiscographyLb.Items.Refresh();
                                         ApperancesLb.Items.Refresh();
                                     };
            // Runs when the artist image changes. In picture mode the SummaryGrid header is
            // cleared, the see-through styling is applied again and the new picture is rendered.
            // Otherwise ApplyTopBackground rebuilds the header from the image.
            _vm.UpdateImageSourceAction += (filename =>
                                            {
                                                ArtistImageControl.Refresh(filename);
                                                if(_options.PictureOptions != BackgroundPictureModes.None)
                                                {
                                                    SummaryGrid.Background = null;
                                                    CreateBackground();
                                                    RenderBackground();
                                                    return;
                                                }

                                                ApplyTopBackground();
                                            });

            // The keyboard-focused element decides the target. If a HeliumAlbum has focus, that
            // album's picture is changed by its AlbumId; with focus anywhere else, the artist
            // picture is changed.
            _vm.ChangeSelectedPictureAction += () =>
                                               {
                                                   var fe = Keyboard.FocusedElement;
                                                   if(fe is HeliumAlbum)
                                                   {
                                                       var album = (HeliumAlbum)fe;
                                                       _vm.ChangePictureCommand.Execute(album.AlbumId);
                                                   }
                                                   else
                                                   {
                                                       _vm.ChangeArtistPictureCommand.Execute(null);
                                                   }
                                               };
            // Same rule as the change action: a focused HeliumAlbum downloads that album's
            // picture, and any other focus downloads the artist picture.
            _vm.DownloadSelectedPictureAction += () =>
                                                 {
                                                     var fe = Keyboard.FocusedElement;
                                                     if(fe is HeliumAlbum)
                                                     {
                                                         var album = (HeliumAlbum)fe;
                                                         _vm.DownloadAlbumPictureCommand.Execute(album.AlbumId);
                                                     }
                                                     else
                                                     {
                                                         _vm.DownloadArtistPictureCommand.Execute(null);
                                                     }
                                                 };

            ArtistImageControl.EnableContextMenu();

            ApperancesLb.Loaded += (sender, args) => ApperancesLb.UpdateLayout();

            // The embedded page is configured for hosting here (filter hidden, backing panel and
            // list toggled, NoViewChangeEvent set) before it is placed in TracksContentPresenter.
            _tracksPage.HideFilter(true);
            _tracksPage.ToggleBackingPanel(true);
            _tracksPage.BackingTrackListControlVisibility(true);
            _tracksPage.NoViewChangeEvent = true;
            TracksContentPresenter.Content = _tracksPage;

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            // Example: dragging the window from 800x600 to 1000x600 raises many SizeChanged
            // events, and each one restarts the timer. 500 ms after the last one, the tick stops
            // the timer, sees (1000,600) differ from (800,600), stores it and renders once. If the
            // size came back to the old value, nothing is rendered.
            _timer.Tick += (sender, args) =>
                           {
                               _timer.Stop();
                               var currentSize = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);
                               if(!_oldSize.Equals(currentSize))
                               {
                                   // _oldSize is a field holding a struct, so setting X and Y
                                   // changes the stored value in place.
                                   _oldSize.X = currentSize.X;
                                   _oldSize.Y = currentSize.Y;
                                   RenderBackground();
                               }
                           };

            HtmlDocumentHelper.SetCaretColor(BioRadRichTextBox);
            BindShortCuts();
            // DataContext is set after all view model callbacks are attached.
            DataContext = _vm;

            // Both album lists use the same drag handlers. The payload comes from the view model's
            // SelectedAlbum, not from the item under the pointer.
            DragDropManager.AddDragInitializeHandler(DiscographyLb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(DiscographyLb, OnGiveFeedback);
            DragDropManager.AddDragInitializeHandler(ApperancesLb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(ApperancesLb, OnGiveFeedback);
        }

        /// <summary>
        /// Only the embedded track page is rebound hard; the album lists are left as they are.
        /// </summary>
        public void RebindHard()
        {
            _tracksPage.RebindHard();
        }

        /// <summary>
        /// Returns the page to its opaque look, then sets the SummaryGrid header from the artist
        /// image. With no image path, the header is cleared. With an image and
        /// ShowTopImageOnDetailPages off, SummaryGrid.Background is left unchanged. Any exception
        /// is swallowed, so a failing image leaves whatever styling was already applied.
        /// </summary>
        private void ApplyTopBackground()
        {
            if(_vm.Artist == null) return;

            try
            {
                RestoreBackground();
                if(_vm.Artist != null && string.IsNullOrEmpty(_vm.Artist.ArtistImage))
                {
                    SummaryGrid.Background = null;
                }
                else if(HeliumGlobal.Instance.ShowTopImageOnDetailPages && _vm.Artist != null)
                {
                    var brush = BackgroundVisualHelper.GenerateTopHeader(_vm.Artist.ArtistImage, SummaryGrid);
                    SummaryGrid.Background = brush;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the drag payload from the tracks of _vm.SelectedAlbum, labelled with its
        /// AlbumNameWithArtist. If no album is selected or no track list comes back, the event args
        /// are left untouched.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
            if(_vm.SelectedAlbum != null)
            {
                var tab = albumViewBusiness.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
                if(tab != null)
                {
                    GeneralAppHelpers.OnDragInit(e, tab.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
                }
            }
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        /// <summary>
        /// Calls the view model's background action directly. The constructor always assigns it, so
        /// here it renders only in picture mode.
        /// </summary>
        public void PictureUpdated()
        {
            _vm.UpdateBackgroundPictureAction();
        }

        /// <summary>
        /// Does nothing when there is no artist or the image path is null. An empty path is still
        /// passed on to UpdateImageSourceAction.
        /// </summary>
        public void ReloadPicture()
        {
            if(_vm.Artist == null || _vm.Artist.ArtistImage == null) return;
            _vm.UpdateImageSourceAction(_vm.Artist.ArtistImage);
        }

        /// <summary>
        /// Maps the app's configurable key commands to this view model's commands for this control.
        /// OnEvent calls it again on OptionsUpdated, so changed key bindings take effect without
        /// reloading the page.
        /// </summary>
        private void BindShortCuts()
        {
            var actions = new Dictionary<AvailableKeyCommands, RelayCommand>()
                          {
                              {AvailableKeyCommands.TagEditor, _vm.TeCommand},
                              {AvailableKeyCommands.AdvancedTagEditor, _vm.AteCommand},
                              {AvailableKeyCommands.TagEditorWithDifferentOptions, _vm.TagEditorCommand},
                              {AvailableKeyCommands.Play, _vm.PlayCommand},
                              {AvailableKeyCommands.EnqueueNext, _vm.EnqueueNextCommand},
                              {AvailableKeyCommands.EnqueueLast, _vm.EnqueueLastCommand},
                              {AvailableKeyCommands.ApplyPictureGlobally, _vm.ChangeSelectedPictureCommand},
                              {AvailableKeyCommands.DownloadPictureGlobally,_vm.DownloadSelectedPictureCommand}
                          };
            KeyMapper.MapCommandToKeys(this,actions);
        }

        #region Command Stuff
        /// <summary>
        /// Deselects all five tab buttons and collapses all five tab grids. Every Select* method
        /// calls it before showing its own tab, so only one tab grid is visible at a time.
        /// </summary>
        private void ClearButtons()
        {
            DiscographyButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            BiographyButton.IsSelected = false;
            AllTracksButton.IsSelected = false;
            StatisticsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ApperancesGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Collapsed;
            AllTracksGrid.Visibility = Visibility.Collapsed;
            StatisticsGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The view mode is set first because Lb_OnSelectionChanged, ShowSelectedAlbum and
        /// OnMouseDoubleClick read it to choose a list. ItemsSource is bound only while it is null,
        /// and Rebind and ArtistSelected clear it so a fresh collection gets bound.
        /// </summary>
        private void SelectDiscography()
        {
            _vm.ArtistDetailViewMode = ArtistDetailViewMode.Discography;
            ClearButtons();
            DiscographyButton.IsSelected = true;
            DiscographyGrid.Visibility = Visibility.Visible;
            if (DiscographyLb.ItemsSource == null)
                DiscographyLb.ItemsSource = _vm.AlbumsCollection;

            // This is a hard cast, and the null-conditional call skips the status bar update only
            // when no main window is returned.
            var wnd = (MainWindow)GeneralAppHelpers.GetMainWindow;
            wnd?.UpdateStatusBar(String.Empty);

        }

        /// <summary>
        /// Mirrors SelectDiscography for the appearances list: it sets the Appearances mode, shows
        /// the grid, binds AppearancesCollection once and clears the status bar.
        /// </summary>
        private void SelectAppearances()
        {
            _vm.ArtistDetailViewMode = ArtistDetailViewMode.Appearances;
            ClearButtons();
            ApperancesButton.IsSelected = true;
            ApperancesGrid.Visibility = Visibility.Visible;
            if (ApperancesLb.ItemsSource == null)
                ApperancesLb.ItemsSource = _vm.AppearancesCollection;

            var wnd = (MainWindow)GeneralAppHelpers.GetMainWindow;
            wnd?.UpdateStatusBar(String.Empty);

        }

        /// <summary>
        /// ArtistDetailViewMode is not changed here, so the selection and double-click handlers
        /// keep acting on whichever album list was last active. The cached biography is loaded into
        /// the HTML provider only the first time per artist.
        /// </summary>
        private void SelectBiography()
        {
            ClearButtons();
            BiographyButton.IsSelected = true;
            BiographyGrid.Visibility = Visibility.Visible;

            if(!_bioSet)
            {
                _bioSet = true;
                TheHtmlDataProvider.Html = _vm.CachedBio;
                RebindDocument();
            }
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(String.Empty);
        }

        /// <summary>
        /// The embedded track page was already filled by ArtistSelected or FilesTagged, so this
        /// only switches which grid is visible.
        /// </summary>
        private void SelectOtherTracks()
        {
            ClearButtons();
            AllTracksButton.IsSelected = true;
            AllTracksGrid.Visibility = Visibility.Visible;

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(String.Empty);
        }

        /// <summary>
        /// Both statistics lists are bound lazily. ArtistSelected sets them back to null, so the
        /// next visit binds the new artist's collections.
        /// </summary>
        private void SelectStatistics()
        {
            ClearButtons();
            StatisticsButton.IsSelected = true;
            StatisticsGrid.Visibility = Visibility.Visible;

            if(AlbumStatisticsListbox.ItemsSource == null)
                AlbumStatisticsListbox.ItemsSource = _vm.AlbumStatisticItems;

            if(ArtistStatisticsListbox.ItemsSource == null)
                ArtistStatisticsListbox.ItemsSource = _vm.ArtistPlays;

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar(String.Empty);
        }
        #endregion

        #region ISelectFile Members

        /// <summary>
        /// Only the All Tracks tab has a single current file. Every other tab reports an empty
        /// string.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if(AllTracksButton.IsSelected) return _tracksPage.SelectedFile;

                return String.Empty;
            }
        }

        /// <summary>
        /// On the All Tracks tab the embedded page decides. On every other tab, including biography
        /// and statistics, the view model works out the files.
        /// </summary>
        public async Task<IMFileList> SelectedFilesAsync()
        {
            if(AllTracksButton.IsSelected) return await _tracksPage.SelectedFilesAsync();

            var files  = await _vm.SelectedFilesAsync();
            return files;
        }

        /// <summary>
        /// Uses the same split as SelectedFilesAsync. On tabs other than All Tracks, the count is
        /// the view model's FileList.Count.
        /// </summary>
        public async Task<int> SelectedFilesCountAsync()
        {
            if(AllTracksButton.IsSelected) return await _tracksPage.SelectedFilesCountAsync();

            var files = await _vm.SelectedFilesAsync();
            return files.FileList.Count;
        }

        public void SyncSongPositionBar()
        {
            return;
        }

        /// <summary>
        /// The body runs synchronously. On the album tabs with multi-select on, it is true if any
        /// album in _vm.Albums is checked or an album is selected; with multi-select off, only a
        /// selected album counts. Biography and statistics always give false.
        /// </summary>
        public async Task<bool> ViewHasFilesAsync()
        {
            await Task.CompletedTask;
            if(AllTracksButton.IsSelected) return _tracksPage.AllFilesInView.Files.Count > 0;

            if(DiscographyButton.IsSelected || ApperancesButton.IsSelected)
            {
                if(HeliumGlobal.Instance.MultiSelectAlbums)
                {
                    return _vm.Albums.Any(x => x.IsSelected) || _vm.SelectedAlbum != null;
                }

                return _vm.SelectedAlbum != null;
            }

            return false;
        }

        /// <summary>
        /// Only the All Tracks tab takes part. On other tabs nothing is selected.
        /// </summary>
        public async Task SelectAllFilesIfNoneSelectedAsync()
        {
            if(AllTracksButton.IsSelected) await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
        }

        /// <summary>
        /// Multi-select only applies to the album grids, so the command runs only while Discography
        /// or Appearances is selected.
        /// </summary>
        public void ToggleMultiselect()
        {
            if(DiscographyButton.IsSelected || ApperancesButton.IsSelected)
            {
                _vm.ToggleMultiselectCommand.Execute(null);
            }
        }

        #endregion ISelectFile Members

        #region IEventListener

        /// <summary>
        /// When the control is not embedded, it marks the artist view as active and broadcasts
        /// ViewChanged. Both album lists get the double-click handler, which Page_OnUnloaded
        /// removes.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if(!IsEmbedded)
            {
                GeneralAppHelpers.ActiveViewType = ViewTypes.Artist;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged, -1);
            }

            DiscographyLb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            ApperancesLb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            DiscographyLb.DataContext = _vm;

        }

        /// <summary>
        /// A new delegate for the same instance method compares equal, so RemoveHandler removes the
        /// handler added in Page_Loaded. The timer is stopped so no render runs after unloading.
        /// </summary>
        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DiscographyLb.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            ApperancesLb.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            _timer.Stop();
        }

        /// <summary>
        /// Runs synchronously despite being async. Tracks are looked up by ArtistName, not by id,
        /// so _vm.Artist must be non-null.
        /// </summary>
        private async Task<List<HeliumTrack>> UpdateAllTracksFromArtist()
        {
            await Task.CompletedTask;
            var tvb = ServiceLocator.Instance.TrackViewBusiness;
            return tvb.AllTracksFromArtist(_vm.Artist.ArtistName);
        }


        /// <summary>
        /// Re-fetches the current artist by id. If it no longer exists, the window navigates back
        /// and nothing else happens. Both album lists are detached before the refresh so they
        /// rebind to the new collections. The reloaded track list is stored only on the view model,
        /// and _tracksPage is not given it here.
        /// </summary>
        public async Task Rebind()
        {
            if(_vm.Artist == null) return;
            var artistList = await ServiceLocator.Instance.ArtistViewBusiness.GetSpecificArtist(_vm.Artist.ArtistId);
            if(artistList.Count == 0)
            {
                GeneralAppHelpers.GetMainWindow.GoBackOrDefault(true);
                return;
            }
            ApperancesLb.ItemsSource = null;
            DiscographyLb.ItemsSource = null;

            _vm.Artist = artistList.First();

            await _vm.RefreshAsync(_vm.Artist);
            GenresLinkControl.Genres = _vm.GenresForArtist;
            OverallListbox.ItemsSource = _vm.OverallStatistics;
            DiscographyLb.ItemsSource = _vm.AlbumsCollection;
            ApperancesLb.ItemsSource = _vm.AppearancesCollection;

            var q = await UpdateAllTracksFromArtist();
            _vm.AllTracksFromArtist = q.ToObservableCollection();
        }

        /// <summary>
        /// Full load for a new artist. The album area is hidden until everything is bound, the
        /// per-artist background options are read, the tracks are loaded, and dispatcher work fills
        /// the track page, relations, biography and view model and picks the opening tab. Then
        /// statistics visibility, the background and the image are applied.
        /// </summary>
        public async Task ArtistSelected(int artistId)
        {
            // Detaching both lists first keeps the previous artist's albums from showing during
            // the load.
            DiscographyLb.ItemsSource = null;
            ApperancesLb.ItemsSource = null;

            var sux = new Stopwatch();
            sux.Start();

            var sw = new Stopwatch();
            sw.Start();

            // Shown again near the end of the method. If the artist cannot be found, the method
            // returns early and this area stays collapsed.
            AlbumsRoot.Visibility = Visibility.Collapsed;

            if(!IsEmbedded)
            {
                GeneralAppHelpers.ActiveViewType = ViewTypes.Artist;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged, -1);
            }
            _ = ServiceLocator.Instance.TrackViewBusiness;
            var artistBiz = ServiceLocator.Instance.ArtistViewBusiness;

            // The cache is tried first and the album-artist lookup second. If both give null, the
            // method stops with the lists detached.
            var artist = artistBiz.GetArtistByIdFromCache(artistId);
            artist ??= artistBiz.GetSpecificAlbumArtist(artistId);
            if(artist == null) return;

            // If reading the options throws, the error is logged and _options keeps the previous
            // artist's value.
            try
            {
                if(artist != null)
                {
                    _options = artistBiz.GetBackgroundPictureOptions(artist.ArtistId);
                }
            }
            catch(Exception ex)
            {
                ServiceLocator.Instance.Log.Error("ArtistDetailsGetBackgroundPicture: " + ex.Message + ", st:" + ex.StackTrace);
            }

            // Lets SelectBiography load this artist's biography the next time the tab is shown.
            _bioSet = false;

            // Must be set before UpdateAllTracksFromArtist, which reads the artist name from
            // _vm.Artist.
            _vm.Artist = artist;
            var alist = await UpdateAllTracksFromArtist();
            _vm.AllTracksFromArtist = alist.ToObservableCollection();

            
            sw.Restart();

            // The body is queued from a thread-pool thread onto the UI dispatcher, so it may touch
            // controls. The awaits inside resume on that dispatcher.
            await Task.Run(() =>
                       GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                       {
                           _tracksPage.UpdateItemSource(_vm.AllTracksFromArtist);
                           _tracksPage.Rebind(true,true);
                           System.Diagnostics.Debug.WriteLine("fetch all tracks from artist:" + sw.Elapsed);
                           sw.Restart();

                           _vm.ArtistRelations = await artistBiz.GetRelationsForArtistAsync(artistId);
                           System.Diagnostics.Debug.WriteLine("Getting relations:"+sw.Elapsed);

                           sw.Restart();

                           _vm.CachedBio = artistBiz.GetBiography(artist.ArtistId, false);
                           // HasBiography is false for both a null and an empty biography.
                           _vm.HasBiography = !string.IsNullOrEmpty(_vm.CachedBio);
                           System.Diagnostics.Debug.WriteLine("Getting biography:" + sw.Elapsed);
                           sw.Restart();

                           await _vm.RefreshAsync(artist);
                           OverallListbox.ItemsSource = _vm.OverallStatistics;

                           System.Diagnostics.Debug.WriteLine("Rebinding artist vm:" + sw.Elapsed);
                           sw.Restart();
                           // Opening tab: albums lead to Discography; otherwise appearances lead
                           // to Appearances; otherwise Biography. In the last case, if there is no
                           // biography text, its grid is collapsed again after SelectBiography
                           // showed it, so no tab content is visible.
                           if(_vm.HasAlbums)
                           {
                               //Discography Toggle
                               SelectDiscography();
                           }
                           else if(_vm.HasAppearances)
                           {
                               //Appearances Toggle
                               SelectAppearances();
                           }
                           else
                           {
                               //Bio toggle
                               SelectBiography();
                               BiographyGrid.Visibility = string.IsNullOrEmpty(_vm.CachedBio) ? Visibility.Collapsed : Visibility.Visible;
                           }
                       })
                 );

            GenresLinkControl.Genres = _vm.GenresForArtist;
            // A statistics section is hidden only when its list exists and is empty. A null list
            // leaves the section visible.
            AlbumStatistics.Visibility = _vm.AlbumStatisticItems != null && _vm.AlbumStatisticItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            ArtistStatistics.Visibility = _vm.ArtistPlays != null && _vm.ArtistPlays.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

            // Clearing these makes SelectStatistics bind the new artist's collections on its next
            // visit.
            AlbumStatisticsListbox.ItemsSource = null;
            ArtistStatisticsListbox.ItemsSource = null;

            sw.Restart();
            OverallListbox.ItemsSource = _vm.OverallStatistics;
            sw.Restart();
            
            AlbumsRoot.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

            // Picture mode clears the header, applies see-through styling and renders the artist
            // picture. None mode restores opaque styling and the header image.
            if(_options.PictureOptions != BackgroundPictureModes.None)
            {
                SummaryGrid.Background = null;
                CreateBackground();
                RenderBackground();
            }
            else
            {
                ApplyTopBackground();
            }
            sw.Restart();

            sw.Restart();
            ArtistImageControl.Source = _vm.Artist.ArtistImage;
            // The All Tracks tab button appears only when the view model reports tracks for this
            // artist.
            AllTracksButton.Visibility = _vm.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Listener for app-wide broadcast events. The value parameter carries an id whose meaning
        /// depends on the event. The active album list is read on the dispatcher and stays null on
        /// the biography, all tracks and statistics tabs. Every exception, including those from
        /// awaited calls in this async void method, is caught and ignored.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null,
                                object dataObject = null)
        {
            try
            {
                RadListBox activeLb = null;
                Helium.App.Helpers.GeneralAppHelpers.CurrentDispatcher?.Invoke(() =>
                {
                    if(DiscographyButton.IsSelected)
                    {
                        activeLb = DiscographyLb;
                    }
                    else if(ApperancesButton.IsSelected)
                    {
                        activeLb = ApperancesLb;
                    }
                });

                switch(eventType)
                {
                    // Embedded instances are driven by their host and do not react to this
                    // broadcast. Otherwise value is used as the artist id to load.
                    case EventTypes.ArtistSelected:
                        {
                            if(IsEmbedded) break;
                            await ArtistSelected(value);
                        }
                        break;
                    case EventTypes.AlbumDeleted:
                        {
                            // With no artist loaded, return and break have the same effect here:
                            // the event is ignored.
                            if(_vm.Artist == null) return;

                            await Rebind();
                        }
                        break;
                    // Re-fetches the artist and rebinds both album lists, so album ratings shown
                    // in the templates are updated. The lists are reassigned without being
                    // detached first.
                    case EventTypes.RatingChanged:
                        {
                            if(_vm.Artist == null) return;

                            var artistList = await ServiceLocator.Instance.ArtistViewBusiness.GetSpecificArtist(_vm.Artist.ArtistId);
                            if(artistList.FirstOrDefault() == null) break;

                            _vm.Artist = artistList.First();

                            await _vm.RefreshAsync(_vm.Artist);

                            DiscographyLb.ItemsSource = _vm.AlbumsCollection;
                            ApperancesLb.ItemsSource = _vm.AppearancesCollection;
                        }
                        break;
                    // Refreshes the artist, then fetches relations for the id carried by the
                    // event. The biography is reloaded and pushed into the HTML view right away,
                    // whichever tab is active.
                    case EventTypes.ArtistUpdated:
                        {
                            if(_vm.Artist == null) return;

                            var artistBiz = ServiceLocator.Instance.ArtistViewBusiness;
                            var artistList = await artistBiz.GetSpecificArtist(_vm.Artist.ArtistId);
                            if(artistList.FirstOrDefault() == null) break;

                            _vm.Artist = artistList.First();
                            _vm.ArtistRelations = await artistBiz.GetRelationsForArtistAsync(value);
                            _vm.Biography = artistBiz.GetBiography(artistList.First().ArtistId,false);

                            await _vm.RefreshAsync(_vm.Artist);

                            DiscographyLb.ItemsSource = _vm.AlbumsCollection;
                            ApperancesLb.ItemsSource = _vm.AppearancesCollection;
                            
                            TheHtmlDataProvider.Html = _vm.Biography;
                            RebindDocument();
                        }
                        break;
                    // Both events lead to the full Rebind, which also navigates away if the artist
                    // no longer exists.
                    case EventTypes.TracksRemoved:
                    case EventTypes.ArtistNameChanged:
                        {
                            if(_vm.Artist == null) return;
                            await Rebind();
                        }
                        break;
                    // Both events refresh the track page's options. Only OptionsUpdated re-maps
                    // shortcuts. With no artist loaded, the previous _options stay and decide
                    // which background path runs.
                    case EventTypes.OptionsUpdated:
                    case EventTypes.BackgroundOptionsUpdated:
                        {
                            var artistBiz = ServiceLocator.Instance.ArtistViewBusiness;
                            _tracksPage.UpdateOptions();
                            if(eventType == EventTypes.OptionsUpdated)
                            {
                                BindShortCuts();
                            }

                            if(_vm?.Artist != null)
                            {
                                _options = artistBiz.GetBackgroundPictureOptions(_vm.Artist.ArtistId);
                            }

                            if(_options.PictureOptions != BackgroundPictureModes.None)
                            {
                                CreateBackground();
                                RenderBackground();
                            }
                            else
                            {
                                ApplyTopBackground();
                            }
                        }
                        break;
                    case EventTypes.AlbumNameChanged:
                        {
                            if(_vm.Artist == null) return;
                            await Rebind();
                        }
                        break;
                    // Needs an active album list, so on non-album tabs nothing happens. The album
                    // is looked up only in _vm.Albums; if it is found, its change notification
                    // fires and then the active list is refreshed.
                    case EventTypes.AlbumCollectionChanged:
                        {
                            if(activeLb == null) return;
                            var selectedAlbum = _vm.Albums.FirstOrDefault(x => x.AlbumId == value);
                            if(selectedAlbum != null)
                            {
                                selectedAlbum.AlbumId = selectedAlbum.AlbumId; //Only way to trigger property change :(
                            }

                            activeLb.Items.Refresh();
                        }
                        break;
                    // Unlike AlbumCollectionChanged, this fires the album's change notification
                    // without refreshing any list, and it works on every tab.
                    case EventTypes.AlbumCollectionChangedUpdateIdOnly:
                        {
                            var selectedAlbum = _vm.Albums.FirstOrDefault(x => x.AlbumId == value);
                            if(selectedAlbum == null) break;
                            selectedAlbum.AlbumId = selectedAlbum.AlbumId; //Only way to trigger property change :(
                        }
                        break;
                    case EventTypes.AlbumCollectionsChanged:
                        {
                            if(activeLb == null) return;
                            activeLb.Items.Refresh();
                        }
                        break;
                    // Listed explicitly with no action.
                    case EventTypes.AlbumTracksRated:
                        break;
                    // Both lists are refreshed through the UI dispatcher so their album pictures
                    // are redrawn.
                    case EventTypes.AlbumPictureChanged:
                        {
                            GeneralAppHelpers.CurrentDispatcher.Invoke(()=>
                            {
                                DiscographyLb.Items.Refresh();
                                ApperancesLb.Items.Refresh();
                            });
                        }
                        break;
                    case EventTypes.BpmUpdated:
                        {
                            _tracksPage.UpdateBpmForTrack(value);
                        }
                        break;
                    case EventTypes.RedrawAlbumView:
                        {
                            DiscographyLb.Items.Refresh();
                            ApperancesLb.Items.Refresh();
                        }
                        break;
                    // Skipped while the artist view is the active view. Otherwise the embedded
                    // quick-tag column is set to the width stored in MyComputerQtWidth.
                    case EventTypes.QtResized:
                        {
                            if(GeneralAppHelpers.ActiveViewType == ViewTypes.Artist) break;

                            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                        }
                        break;
                    case EventTypes.QtTemplateChanged:
                        {
                            _tracksPage.QuickTagUserControl.Populate();
                        }
                        break;
                    // Skipped while the artist view is the active view. Otherwise the quick-tag
                    // editor is toggled with change set to false.
                    case EventTypes.QuickTagEditorChanged:
                        {
                            if(GeneralAppHelpers.ActiveViewType == ViewTypes.Artist) break;
                            ToggleQuickTagEditor(false);
                        }
                        break;
                    // After tagging, the artist's tracks are reloaded from the business layer, and
                    // the track page is given the new list and rebound on the dispatcher.
                    case EventTypes.FilesTagged:
                        {
                            var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
                            if(_vm.Artist == null) break;
                            var q = await UpdateAllTracksFromArtist();
                            _vm.AllTracksFromArtist = q.ToObservableCollection();
                            GeneralAppHelpers.CurrentDispatcher.Invoke(()=>
                            {
                                _tracksPage.UpdateItemSource(_vm.AllTracksFromArtist);
                                _tracksPage.Rebind(true, true);
                            });
                        }
                        break;
                }
            }
            catch(Exception)
            {
                // ignored
            }
        }
        #endregion

        /// <summary>
        /// The view mode decides which list's selection becomes the view model's SelectedAlbum.
        /// Clearing a selection sets it to null. Because SelectBiography keeps the mode, selection
        /// changes still follow the last album tab.
        /// </summary>
        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
            {
                var item = (HeliumAlbum)DiscographyLb.SelectedItem;
                _vm.SelectedAlbum = item;
            }
            else if(_vm.ArtistDetailViewMode == ArtistDetailViewMode.Appearances)
            {
                var item = (HeliumAlbum)ApperancesLb.SelectedItem;
                _vm.SelectedAlbum = item;
            }
        }

        /// <summary>
        /// Any mode other than Discography reads the appearances list. A null selection opens
        /// nothing. Otherwise the main window shows the album's details by AlbumId.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            HeliumAlbum item;

            if(_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
            {
                item = (HeliumAlbum)DiscographyLb.SelectedItem;

            }
            else
            {
                item = (HeliumAlbum)ApperancesLb.SelectedItem;
            }

            if(item != null)
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(item.AlbumId,true);
            }
        }

        /// <summary>
        /// An album opens only if the list for the current mode has a selection. The navigation
        /// buttons are enabled in every case.
        /// </summary>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if(_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
            {
                if(DiscographyLb.SelectedItem != null)
                    ShowSelectedAlbum();
            }
            else if(_vm.ArtistDetailViewMode == ArtistDetailViewMode.Appearances)
            {
                if(ApperancesLb.SelectedItem != null)
                    ShowSelectedAlbum();
            }
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }

        /// <summary>
        /// Works only on the appearances list. It clears the selection and selects the first item
        /// whose AlbumId matches. With no match, the list is left with nothing selected.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            ApperancesLb.SelectedItems.Clear();
            foreach(var o in ApperancesLb.Items)
            {
                var item = (HeliumAlbum)o;
                if(item.AlbumId == id)
                {
                    ApperancesLb.SelectedItems.Add(o);
                    return;
                }
            }
        }

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        /// <summary>
        /// Plain Enter opens the selected album and is marked handled so the list does no default
        /// Enter handling. Enter with Ctrl, Alt, Shift or Windows held is left to other handlers
        /// such as the key mappings.
        /// </summary>
        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            var isCtrlModifierActive = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            var isAltModifierActive = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
            var isShiftModifierActive = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
            var isWinModifierActive = Keyboard.Modifiers.HasFlag(ModifierKeys.Windows);

            var anyModifierKeyPressed = isAltModifierActive || isCtrlModifierActive || isShiftModifierActive || isWinModifierActive;

            if(e.Key == Key.Enter && !anyModifierKeyPressed)
            {
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }

        #region IActiveVm members
        public ViewModelBase ViewModel => _vm;

        /// <summary>
        /// Looks up one of this view model's commands by name for shared menu and toolbar code. An
        /// unknown key returns null. The dictionary is rebuilt on each call, so the commands
        /// returned are always the current view model's.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var actions = new Dictionary<string, RelayCommand>()
                          {
                              {"EnqueueNextCommand",_vm.EnqueueNextCommand},
                              {"EnqueueLastCommand" ,_vm.EnqueueLastCommand},
                              {"AddToPlaylistCommand" ,_vm.AddToPlaylistCommand },
                              {"TagEditorCommand" ,_vm.TagEditorCommand },
                              {"RenameAlbumCommand" ,_vm.RenameAlbumCommand },
                              {"ChangePictureCommand" ,_vm.ChangePictureCommand },
                              {"DownloadAlbumPictureCommand" , _vm.DownloadAlbumPictureCommand },
                              {"ClearPictureCommand" , _vm.ClearPictureCommand },
                              {"ViewOriginalCommand" , _vm.ViewOriginalCommand },
                              {"SaveAlbumPictureToTagsCommand" ,_vm.SaveAlbumPictureToTagsCommand },
                              {"ExploreFolderCommand" ,_vm.ExploreFolderCommand },
                              {"BrowseFolderInMeCommand" ,_vm.BrowseFolderInMeCommand },
                              {"DeleteCommand" ,_vm.DeleteCommand },
                              {"EditReviewCommand", _vm.EditReviewCommand},
                              {"ToggleMultiselectCommand" , _vm.ToggleMultiselectCommand},
                              {"SelectAllCommand" , _vm.SelectAllCommand},
                              {"SelectNoneCommand" , _vm.SelectNoneCommand},
                              {"LoadAlbumPictureFromTags" , _vm.LoadAlbumPictureFromTagsCommand},
                              {"AssignToVolume", _vm.AssignAlbumToVolumeCommand},
                              {"ResetVolume", _vm.ResetAlbumVolumeCommand},
                              {"SetAlbumRatingCommand", _vm.SetAlbumRatingCommand}
                          };
            
            if(actions.ContainsKey(key))
            {
                return actions[key];
            }
            return null;
        }

        /// <summary>
        /// On the All Tracks tab the embedded page supplies the selected tracks. On every other tab
        /// the view model does.
        /// </summary>
        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
                if(AllTracksButton.IsSelected)
                {
                    return _tracksPage.SelectedNeonTracks;
                }

                return _vm.SelectedNeonTracks;
            }
        }

        /// <summary>
        /// Returns the whole collection for the tab, not just the selected albums. The appearances
        /// tab gives Apperances, and every other tab, including biography and statistics, gives
        /// Albums.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums
        {
            get
            {
                if(ApperancesButton.IsSelected) return _vm.Apperances;
                return _vm.Albums;
            }
        }

        /// <summary>
        /// Always a one-element list. It holds null when no artist is loaded.
        /// </summary>
        public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>() {_vm.Artist};

        public INeonAlbum SelectedAlbum => _vm.SelectedAlbum;

        public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;
        public RelayCommand ActiveSetReleaseTypeCommand => _vm.SetReleaseTypeCommand;
        
        /// <summary>
        /// Builds a file list from the whole active tab. On an album tab, each album's tracks are
        /// queried one at a time: 3 albums with 10 tracks each means 3 queries and 30 entries. The
        /// All Tracks tab reads the view model's list. Biography and statistics give an empty list.
        /// </summary>
        public IMFileList AllFilesInView
        {
            get
            {
                IMFileList list = new IMFileList();

                if(ApperancesButton.IsSelected)
                {
                    foreach(var album in _vm.Apperances)
                    {
                        var tracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
                        foreach(var track in tracks)
                        {
                            list.AddItem(track.FullFilename, track.DetailId, true);
                        }
                    }
                }
                else if(DiscographyButton.IsSelected)
                {
                    foreach(var album in _vm.Albums)
                    {
                        var tracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
                        foreach(var track in tracks)
                        {
                            list.AddItem(track.FullFilename, track.DetailId, true);
                        }
                    }
                }
                else if(AllTracksButton.IsSelected)
                {
                    foreach(var track in _vm.AllTracksFromArtist)
                    {
                        list.AddItem(track.FullFilename, track.DetailId, true);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Column selection exists only in the embedded track grid, so both members act only on the
        /// All Tracks tab.
        /// </summary>
        public bool CanSelectColumns()
        {
            return AllTracksButton.IsSelected;
        }

        public void InvokeSelectColumns()
        {
            if(AllTracksButton.IsSelected)
            {
                _tracksPage.InvokeSelectColumns();
            }
        }

        /// <summary>
        /// With multi-select on, returns the checked albums from both collections. With it off,
        /// returns every album and appearance whatever the tab or selection: 5 albums and 2
        /// appearances give 7 entries.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums
        {
            get
            {
                var albums = new List<HeliumAlbum>();
                if(HeliumGlobal.Instance.MultiSelectAlbums)
                {
                    //Address selected
                    albums.AddRange(_vm.Albums.Where(x => x.IsSelected));
                    albums.AddRange(_vm.Apperances.Where(x => x.IsSelected));
                    return albums;
                }

                foreach(var album in _vm.Albums)
                {
                    albums.Add(album);
                }
                foreach(var album in _vm.Apperances)
                {
                    albums.Add(album);
                }
                return albums;
            }
        }

        public IEnumerable<HeliumArtist> SelectedArtists => new List<HeliumArtist>() {_vm.Artist};

        #endregion IActiveVm members

        /// <summary>
        /// Needs a loaded artist and a picture mode. The brush is built from the artist's picture
        /// path and image name, sized against InnerBorder and shaped by _options.
        /// </summary>
        private void RenderBackground()
        {
            if(_vm?.Artist == null) return;
            if(_options.PictureOptions == BackgroundPictureModes.None) return;

            var brush = BackgroundVisualHelper.GetBackgroundBrush(_vm.Artist.ArtistPicturePath,_vm.Artist.ArtistImage,InnerBorder, _options);
            InnerBorder.Background = brush;
        }

        /// <summary>
        /// Switches the page to see-through styling over the picture. The roots become transparent,
        /// the tab content gets the theme colour at alpha 51 of 255 (about 20%), and the statistics
        /// lists get alpha 2. Text and image elements get the helper's effects. RestoreBackground
        /// undoes each of these assignments, so an element added to one method needs adding to the
        /// other.
        /// </summary>
        private void CreateBackground()
        {
            PageRoot.Background = new SolidColorBrush(Colors.Transparent);
            AlbumsRoot.Background = new SolidColorBrush(Colors.Transparent);
            var mainColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor;
            var backgroundColor = Color.FromArgb(51,mainColor.R,mainColor.G,mainColor.B);
            DiscographyLb.Background = new SolidColorBrush(backgroundColor);
            ApperancesLb.Background = new SolidColorBrush(backgroundColor);
            BiographyGrid.Background = new SolidColorBrush(backgroundColor);
            StatisticsGrid.Background = new SolidColorBrush(backgroundColor);
            backgroundColor = Color.FromArgb(2,mainColor.R,mainColor.G,mainColor.B);
            OverallListbox.Background = new SolidColorBrush(backgroundColor);
            AlbumStatisticsListbox.Background = new SolidColorBrush(backgroundColor);
            ArtistStatisticsListbox.Background = new SolidColorBrush(backgroundColor);

            var dropEffectTextual = BackgroundVisualHelper.GetDropEffectTextualElements;
            var dropEffectImage = BackgroundVisualHelper.GetDropEffectImageElements;

            //Summary header
            RatingImage.Effect = dropEffectTextual;
            FavButton.Effect = dropEffectTextual;
            SimilarButton.Effect = dropEffectTextual;
            AkaButton.Effect = dropEffectTextual;
            InfluencedByButton.Effect = dropEffectTextual;
            FollowersButton.Effect = dropEffectTextual;
            SeeAlsoButton.Effect = dropEffectTextual;
            PerformedSongsByButton.Effect = dropEffectTextual;
            GroupMembersButton.Effect = dropEffectTextual;
            MemberOfButton.Effect = dropEffectTextual;

            //Overall
            DiscographyButton.Effect = dropEffectTextual;
            ApperancesButton.Effect = dropEffectTextual;
            AllTracksButton.Effect = dropEffectTextual;
            BiographyButton.Effect = dropEffectTextual;
            StatisticsButton.Effect = dropEffectTextual;

            //Image
            ArtistImageControl.Effect = dropEffectImage;
            OptButton.Effect = dropEffectTextual;
            ToggleHeaderButton.Effect = dropEffectTextual;

            //Exp
            OptButtonEx.Effect = dropEffectTextual;
            ToggleHeaderButtonExp.Effect = dropEffectTextual;
            _tracksPage.SetTransparentSelector();
        }

        /// <summary>
        /// Reverses CreateBackground. The picture is removed from InnerBorder, every surface goes
        /// back to the opaque theme colour, all effects are cleared and the track page's selector
        /// is made opaque.
        /// </summary>
        private void RestoreBackground()
        {
            InnerBorder.Background = null;
            PageRoot.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
            AlbumsRoot.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
            var mainColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor;
            DiscographyLb.Background = new SolidColorBrush(mainColor);
            ApperancesLb.Background = new SolidColorBrush(mainColor);
            BiographyGrid.Background = new SolidColorBrush(mainColor);
            StatisticsGrid.Background = new SolidColorBrush(mainColor);
            OverallListbox.Background = new SolidColorBrush(mainColor);
            AlbumStatisticsListbox.Background = new SolidColorBrush(mainColor);
            ArtistStatisticsListbox.Background = new SolidColorBrush(mainColor);

            //Header
            RatingImage.Effect = null;
            FavButton.Effect = null;
            SimilarButton.Effect = null;
            AkaButton.Effect = null;
            InfluencedByButton.Effect = null;
            FollowersButton.Effect = null;
            SeeAlsoButton.Effect = null;
            PerformedSongsByButton.Effect = null;
            GroupMembersButton.Effect = null;
            MemberOfButton.Effect = null;

            //Overall
            DiscographyButton.Effect = null;
            ApperancesButton.Effect = null;
            AllTracksButton.Effect = null;
            BiographyButton.Effect = null;
            StatisticsButton.Effect = null;

            //Image
            ArtistImageControl.Effect = null;
            OptButton.Effect = null;
            ToggleHeaderButton.Effect = null;

            //Exp
            OptButtonEx.Effect = null;
            ToggleHeaderButtonExp.Effect = null;
            _tracksPage.SetOpaqueSelector();
        }

        /// <summary>
        /// This checks the global BackgroundPictureMode, not this artist's _options. It records the
        /// discography grid width on the view model and restarts the debounce timer, so the picture
        /// is re-rendered only after resizing pauses for 500 ms.
        /// </summary>
        private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(HeliumGlobal.Instance.BackgroundPictureMode == BackgroundPictureModes.None) return;
            _vm.ActiveWidth = DiscographyGrid.ActualWidth;
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Gives the album count on the album tabs and the tracklist summary, with total and
        /// selected durations, on the All Tracks tab. Biography and statistics show empty text.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                if(DiscographyButton.IsSelected)
                {
                    return GeneralAppHelpers.GenericAlbumStatus(_vm.Albums.Count);
                }

                if(ApperancesButton.IsSelected)
                {
                    return GeneralAppHelpers.GenericAlbumStatus(_vm.Apperances.Count);
                }

                if(AllTracksButton.IsSelected)
                {
                    return GeneralAppHelpers.GenericTracklistStatus(_tracksPage.RadGridView,_vm.AllTracksFromArtist.Count, _tracksPage.GetTotalDuration,_tracksPage.GetSelectedDuration);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Passes the same 14d argument that RebindDocument uses, so documents formatted on change
        /// and on rebind match.
        /// </summary>
        private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
        {
            HtmlDocumentHelper.OnDocumentChanged(BioRadRichTextBox, 14d);
        }

        private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
        {
            HtmlDocumentHelper.SetupDocument(e);
        }

        /// <summary>
        /// Called after the HTML provider gets new biography text, both on the first biography
        /// visit and on ArtistUpdated.
        /// </summary>
        private void RebindDocument()
        {
            HtmlDocumentHelper.RebindDocument(BioRadRichTextBox, 14d);
        }

        public void ToggleQuickTagEditor(bool change = true)
        {
            _tracksPage.ToggleQuickTagEditor(change);
        }

        /// <summary>
        /// The chosen album list is made a focus scope before it takes focus. On the All Tracks tab
        /// the embedded page handles focus, and other tabs do nothing.
        /// </summary>
        public void SetFocusToListView()
        {
            if(ApperancesButton.IsSelected)
            {
                FocusManager.SetIsFocusScope(ApperancesLb,true);
                ApperancesLb.Focus();
                return;
            }
            if(DiscographyButton.IsSelected)
            {
                FocusManager.SetIsFocusScope(DiscographyLb,true);
                DiscographyLb.Focus();
                return;
            }
            if(AllTracksButton.IsSelected)
            {
                _tracksPage.SetFocusToListView();
            }
        }

        /// <summary>
        /// Detaches both album lists and clears only the appearances collection on the view model.
        /// It then lets the embedded track page unload its own content.
        /// </summary>
        public void UnloadContent()
        {
            ApperancesLb.ItemsSource = null;
            DiscographyLb.ItemsSource = null;
            _vm.Apperances.Clear();
            _tracksPage.UnloadContent();
        }

        /// <summary>
        /// Needs a selected album and a sender. The menu item's Tag, the album id and an
        /// index-to-command map go to the shared album menu handler. Indices 6, 24 and 25 map to
        /// null and 23 is absent, so those items rely on whatever the handler does for them.
        /// </summary>
        private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
        {
            if(_vm.SelectedAlbum == null)
                return;

            if(sender == null) return;

            var commands = new Dictionary<int, RelayCommand>()
                           {
                               {0, _vm.EnqueueNextCommand},
                               {1, _vm.EnqueueLastCommand},
                               {2, _vm.TagEditorCommand},
                               {3, _vm.ChangePictureCommand},
                               {4, _vm.ViewOriginalCommand},
                               {5, _vm.DeleteCommand},
                               {6, null},
                               {7, _vm.AddToPlaylistCommand},
                               {8, _vm.DownloadAlbumPictureCommand},
                               {9, _vm.BrowseFolderInMeCommand},
                               {10, _vm.ClearPictureCommand},
                               {11, _vm.RenameAlbumCommand},
                               {12, _vm.SaveAlbumPictureToTagsCommand},
                               {13, _vm.NewCollectionCommand},
                               {14, _vm.EditReviewCommand},
                               {15, _vm.ToggleMultiselectCommand},
                               {16, _vm.SelectAllCommand},
                               {17, _vm.SelectNoneCommand},
                               {18, _vm.LoadAlbumPictureFromTagsCommand},
                               {19, _vm.AssignAlbumToVolumeCommand},
                               {20, _vm.ResetAlbumVolumeCommand},
                               {21, _vm.FileSyncCommand},
                               {22, _vm.ExecScriptCommand},
                               {24, null},
                               {25, null}
                           };
            var albumId = _vm.SelectedAlbum.AlbumId;
            await GeneralAppHelpers.HandleAlbumMenu(((RadMenuItem)sender).Tag,albumId,commands);
        }

        /// <summary>
        /// Before the menu is built, the view model's SelectedAlbum is synced from the active album
        /// list. On non-album tabs the previous SelectedAlbum is kept. The album menu is built only
        /// when an album is selected.
        /// </summary>
        private void RadContextMenuEx_OnOpening(object sender, RadRoutedEventArgs e)
        {
            RadListBox lb = null;

            if(DiscographyButton.IsSelected)
            {
                lb = DiscographyLb;
            }
            else if(ApperancesButton.IsSelected)
            {
                lb = ApperancesLb;
            }

            var cm = (RadContextMenu)e.Source;

            if(lb != null)
            {
                _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
            }

            if(_vm.SelectedAlbum != null)
            {
                MenuBuilder.BuildAlbumsMenu(cm,_vm.DeleteCommand,MenuClickHandler,_vm.SelectedAlbum.AlbumId,_vm.EditReviewCommand,false,false,false);
            }

        }

        /// <summary>
        /// No changes are kept by this view, so there is nothing to undo.
        /// </summary>
        public void UndoChanges()
        {
        }

        public string SelectedFolder => string.Empty;

        /// <summary>
        /// Both cog images, in the normal and the expanded header, open the same background
        /// configuration command.
        /// </summary>
        private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _vm.ConfigureBgCommand.Execute(null);
        }

        private void CogImageEx_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _vm.ConfigureBgCommand.Execute(null);
        }
    }
}
