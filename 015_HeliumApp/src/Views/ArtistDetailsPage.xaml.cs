/*
 * Drives a WPF page that shows one artist: a header plus five tab panels (discography,
 * appearances, biography, other tracks, statistics), with at most one panel visible at a time.
 * ArtistSelected loads the artist, its tracks, relations, biography and background options through
 * the service locator and pushes them into the ArtistDetailsVm. It then binds the album and
 * statistics lists, opens the first tab that has content, and paints either a picture background
 * or the plain palette colors. Later changes arrive through OnEvent from the event broadcaster,
 * which reloads the affected parts or calls Rebind. The interface members answer the application's
 * questions about selection, files in view, commands and status-bar text. They read from the
 * embedded TracksPage when the other-tracks tab is active and from the view model otherwise.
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
using Helium.App.Classes;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Model;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Abstractions.Interfaces.Models;
using NeonScripting;
using Helium.Models;
using Helium.Models.Types;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    /// <summary>
    ///     Interaction logic for ArtistDetailsPage.xaml
    /// </summary>
    public partial class ArtistDetailsPage : Page, IEventListener, ISelectFile, ISelectionPropagator, ISelectedFile, IActiveVm, IStatusbar

    {
        /// <summary>
        /// Indicates weather the view is embedded inside the MultiPageView.
        /// </summary>
        public bool IsEmbedded { get; set; }

        /// <summary>
        /// Starts as "Arial" but is overwritten in the constructor with the page's own font family,
        /// which the biography document then uses as its default font.
        /// </summary>
        private string FontFamilyName = "Arial";
        /// <summary>
        /// Debounces background redraws on resize; InnerBorder_OnSizeChanged restarts it and its
        /// Tick handler stops it, so it fires once, 500 ms after the last size change.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private readonly ArtistDetailsVm _vm;
        /// <summary>
        /// Background options of the current artist; they stay in Default mode, and
        /// RenderBackground does nothing, until ArtistSelected or an options event loads real
        /// values.
        /// </summary>
        private BackgroundPictureOptions _options = new BackgroundPictureOptions{PictureOptions = BackgroundPictureModes.Default};
        /// <summary>
        /// Size of InnerBorder at the last background render; starting at (0,0) means the first
        /// timer tick with any nonzero size renders.
        /// </summary>
        private Point _oldSize = new Point(0, 0);
        /// <summary>
        /// Tick count stamped in ArtistSelected just before the tab is chosen; cc2 holds the ticks
        /// that passed from then until ApperancesLb raised Loaded.
        /// </summary>
        private long cc1;
        private long cc2;

        /// <summary>
        /// The other-tracks tab hosts this TracksPage inside TracksFrame, and the same instance
        /// lives as long as this page, so its item source is swapped rather than the page
        /// recreated.
        /// </summary>
        private readonly TracksPage _tracksPage = new TracksPage("ArtistDetailsPage");

        public ArtistDetailsPage()
        {
            // If InitializeComponent throws, the issue is reported and construction still
            // continues with the remaining wiring.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                GeneralAppHelpers.ReportIssue("ArtistDetailsPage.Init", ex);
            }

            // The page passes itself twice to the view model, once for each role the constructor
            // takes.
            _vm = new ArtistDetailsVm(this, this);

            // The view model raises this when a picture changes; the page redraws only when the
            // artist uses a picture background, so plain-colored pages are left alone.
            _vm.UpdateBackgroundPicture += () =>
            {
                if (_options.PictureOptions != BackgroundPictureModes.Default)
                    RenderBackground();
            };

            // Each tab button switches panels through its matching Select method, and each method
            // keeps exactly one button selected.
            DiscographyButton.OnSelected += (sender, args) => { SelectDiscography(); };
            ApperancesButton.OnSelected += (sender, args) => { SelectAppearances(); };
            // Measures how long the appearances list took to load after ArtistSelected stamped
            // cc1; a second Loaded handler below forces a layout pass on the same event.
            ApperancesLb.Loaded += (sender, args) => { cc2 = Environment.TickCount - cc1; };
            BiographyButton.OnSelected += (sender, args) => { SelectBiography(); };
            OtherTracksButton.OnSelected += (sender, args) => { SelectOtherTracks(); };
            StatisticsButton.OnSelected += (sender, args) => { SelectStatistics(); };

            // Refreshing Items re-reads the current sources without reassigning ItemsSource, so
            // the lists keep their items and only redraw.
            _vm.RedrawParentAction += () =>
            {
                DiscographyLb.Items.Refresh();
                ApperancesLb.Items.Refresh();
            };

            ArtistImageControl.EnableContextMenu();

            ApperancesLb.Loaded += (sender, args) => { ApperancesLb.UpdateLayout(); };

            // The tracks page is embedded with navigation chrome, filter and view-mode menu
            // hidden, and NoViewChangeEvent set before it is navigated to.
            TracksFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            _tracksPage.HideFilter(true);
            _tracksPage.HideViewModeMenu();
            _tracksPage.NoViewChangeEvent = true;
            TracksFrame.NavigationService.Navigate(_tracksPage);

            // The tick compares InnerBorder's size with _oldSize, so a resize that ends at the
            // previous size does not re-render the picture.
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += (sender, args) =>
            {
                _timer.Stop();
                var sz = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);
                if (!_oldSize.Equals(sz))
                {
                    // _oldSize is a mutable Point field, so setting X and Y in place updates the
                    // stored value.
                    _oldSize.X = sz.X;
                    _oldSize.Y = sz.Y;
                    RenderBackground();
                }
            };

            FontFamilyName = FontFamily.Source;
            BioRadRichTextBox.CaretColor = VisualStudio2013Palette.Palette.SelectedColor;

            // Shortcuts bind to view-model commands, so _vm must exist before this call; OnEvent
            // calls it again when options change.
            bindShortCuts();

            DataContext = _vm;

            // Both album lists share the same drag handlers, and the drag content comes from
            // _vm.SelectedAlbum, not from the list that raised the event.
            DragDropManager.AddDragInitializeHandler(DiscographyLb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(DiscographyLb, OnGiveFeedback);

            DragDropManager.AddDragInitializeHandler(ApperancesLb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(ApperancesLb, OnGiveFeedback);
        }

        /// <summary>
        /// Drags the tracks of the album the view model holds as selected, not necessarily the item
        /// under the pointer. If no album is selected yet, the drag is cancelled.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            if (_vm.SelectedAlbum == null)
            {
                e.Cancel = true;
                return;
            }
            var serv = ServiceLocator.Instance.AlbumViewBusiness;
            var tracks = serv.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);

            // The query result is materialized into a list once, at drag start, and the album's
            // name with its artist goes along with it.
            GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        #region Event stuff

        /// <inheritdoc />
        public void PictureUpdated()
        {
            // Forwards to the view model's UpdateBackgroundPicture handler, which the constructor
            // wired to RenderBackground.
            _vm.UpdateBackgroundPicture();
        }

        #endregion

        #region Shortcut Stuff

        private void bindShortCuts()
        {
            // Maps global key commands to this page's view-model commands; KeyMapper attaches them
            // to the page, so they only act while the page receives the keys.
            var comma = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.TECommand, _vm.TeCommand },
                { AvailableKeyCommands.ATECommand, _vm.AteCommand },
                { AvailableKeyCommands.OpenTaggerCommand, _vm.TagEditorCommand },
                { AvailableKeyCommands.GlobalPlayCommand, _vm.PlayCommand },
                { AvailableKeyCommands.GlobalEnqueueNextCommand, _vm.EnqueueNextCommand },
                { AvailableKeyCommands.GlobalEnqueueLastCommand, _vm.EnqueueLastCommand }
            };

            KeyMapper.MapCommandToKeys(this, comma);
        }

        #endregion

        /// <summary>
        /// Resets all five tabs to unselected and collapsed; every Select method calls this first
        /// and then turns on its own tab, which keeps one tab active.
        /// </summary>
        private void ClearButtons()
        {
            DiscographyButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            BiographyButton.IsSelected = false;
            OtherTracksButton.IsSelected = false;
            StatisticsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ApperancesGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Collapsed;
            OtherTracksGrid.Visibility = Visibility.Collapsed;
            StatisticsGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Discography and Appearances also set the view-model mode, which selection, double-click
        /// and Enter handling read to decide which list is meant.
        /// </summary>
        private void SelectDiscography()
        {
            _vm.ArtistDetailViewMode = ArtistDetailViewMode.Discography;
            ClearButtons();
            DiscographyButton.IsSelected = true;
            DiscographyGrid.Visibility = Visibility.Visible;
            // The status bar is set to an empty string on each tab switch.
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private void SelectAppearances()
        {
            _vm.ArtistDetailViewMode = ArtistDetailViewMode.Appearances;
            ClearButtons();
            ApperancesButton.IsSelected = true;
            ApperancesGrid.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        /// <summary>
        /// Biography, other tracks and statistics leave ArtistDetailViewMode unchanged, so the mode
        /// keeps naming whichever album list was shown last.
        /// </summary>
        private void SelectBiography()
        {
            ClearButtons();
            BiographyButton.IsSelected = true;
            BiographyGrid.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private void SelectOtherTracks()
        {
            ClearButtons();
            OtherTracksButton.IsSelected = true;
            OtherTracksGrid.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        private void SelectStatistics()
        {
            ClearButtons();
            StatisticsButton.IsSelected = true;
            StatisticsGrid.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        /// <summary>
        /// Returns a single file only while the other-tracks tab is active; every other tab yields
        /// an empty string.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (OtherTracksButton.IsSelected) return _tracksPage.SelectedFile;
                return string.Empty;
            }
        }

        /// <summary>
        /// Other tracks gives the tracks page's selection; every other tab, biography and
        /// statistics included, falls back to the view model's selected files.
        /// </summary>
        public IMFileList SelectedFiles
        {
            get
            {
                if (OtherTracksButton.IsSelected) return _tracksPage.SelectedFiles;
                return _vm.SelectedFiles;
            }
        }

        /// <summary>
        /// Only a standalone page announces itself as the active view; when IsEmbedded is set, the
        /// host keeps its own view type.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsEmbedded)
            {
                GeneralAppHelpers.ActiveViewType = ViewTypes.ArtistDetails;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
            }

            // Double-click handlers are added on every load and removed on unload, so a page that
            // is loaded again gets one handler per list, not two.
            DiscographyLb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            ApperancesLb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            DiscographyLb.DataContext = _vm;
        }

        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DiscographyLb.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            ApperancesLb.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }

        /// <summary>
        /// Reloads the current artist by id and rebinds both album lists; if the artist no longer
        /// exists, the window goes back instead.
        /// </summary>
        public async Task Rebind()
        {
            if (_vm.Artist == null) return;
            var ab = ServiceLocator.Instance.ArtistViewBusiness;
            var artist = await ab
                .GetSpecificArtist(_vm.Artist.ArtistId);

            if (artist.Count == 0)
            {
                GeneralAppHelpers.GetMainWindow.GoBackOrDefault(true);
                return;
            }

            // Sources are cleared before Refresh rebuilds the collections, and the rebuilt
            // collections are then assigned again.
            ApperancesLb.ItemsSource = null;
            DiscographyLb.ItemsSource = null;

            _vm.Artist = artist.First();
            _vm.Refresh(_vm.Artist);

            DiscographyLb.ItemsSource = _vm.AlbumsCollection;
            ApperancesLb.ItemsSource = _vm.AppearancesCollection;
        }


        /// <summary>
        /// Loads a new artist and fills every panel; AlbumsRoot stays collapsed until everything is
        /// bound, so the old artist's content never shows beside the new one.
        /// </summary>
        public async Task ArtistSelected(int artistId)
        {

            DiscographyLb.ItemsSource = null;
            ApperancesLb.ItemsSource = null;

            var swx = new Stopwatch();
            swx.Start();

            var sw = new Stopwatch();
            sw.Start();

            // If no artist is found below, the method returns with AlbumsRoot collapsed and both
            // album lists empty.
            AlbumsRoot.Visibility = Visibility.Collapsed;

            if (!IsEmbedded)
            {
                GeneralAppHelpers.ActiveViewType = ViewTypes.ArtistDetails;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
            }

            var tb = ServiceLocator.Instance.TrackViewBusiness;

            var ab = ServiceLocator.Instance.ArtistViewBusiness;
            var artists = await ab.GetSpecificArtist(artistId);

            Debug.WriteLine($"GetArtist: {sw.ElapsedMilliseconds}");

            HeliumArtist artist;

            // An id with no regular artist entry is looked up as an album artist before the method
            // gives up.
            if (artists.Count > 0)
                artist = artists.First();
            else
            {
                artist = ab.GetSpecificAlbumArtist(artistId);
            }

            if (artist == null) return;

            _vm.Artist = artist;
            // The chosen id is stored globally as the last artist shown.
            HeliumGlobal.Instance.LastArtistId = _vm.Artist.ArtistId;

            sw.Restart();
            // Options are loaded per artist and used at the end of this method to choose between a
            // picture background and plain colors.
            _options = ab.GetBackgroundPictureOptions(_vm.Artist.ArtistId);

            Debug.WriteLine($"GetPictureOptions: {sw.ElapsedMilliseconds}");

            // The full track list is kept on the view model because the other-tracks tab,
            // AllFilesInView and the status bar all read it from there.
            _vm.AllTracksFromArtist = tb.GetTracksFromArtist(_vm.Artist.ArtistId);

            Debug.WriteLine($"GetTracksFromArtist: {sw.ElapsedMilliseconds}");

            sw.Restart();

            _tracksPage.UpdateItemSource(_vm.AllTracksFromArtist);
            _tracksPage.Rebind();

            Debug.WriteLine($"TracksPageUpdated: {sw.ElapsedMilliseconds}");
            sw.Restart();

            _vm.ArtistRelations = ab.GetRelationsForArtist(artistId);

            Debug.WriteLine($"GetRelations: {sw.ElapsedMilliseconds}");
            sw.Restart();

            // Biography must be set on the view model before the tab choice below, which checks
            // whether it is empty.
            _vm.Biography = ab.GetBiography(artist.ArtistId, false);

            Debug.WriteLine($"GetBio: {sw.ElapsedMilliseconds}");
            sw.Restart();

            // Refresh rebuilds the album, appearance and statistics collections from the artist,
            // so it has to run before those collections are bound below.
            _vm.Refresh(artist);

            Debug.WriteLine($"Refresher: {sw.ElapsedMilliseconds}");
            sw.Restart();

            DiscographyLb.ItemsSource = _vm.AlbumsCollection;

            Debug.WriteLine($"DiscographyLbUpdated: {sw.ElapsedMilliseconds}");
            sw.Restart();

            ApperancesLb.ItemsSource = _vm.AppearancesCollection;

            Debug.WriteLine($"ApperancesLbUpdated: {sw.ElapsedMilliseconds}");
            sw.Restart();
               
            Debug.WriteLine($"BiographyGvUpdated: {sw.ElapsedMilliseconds}");
            sw.Restart();

            cc1 = Environment.TickCount;

            // Opens the first tab that has content, in this order: discography, then appearances,
            // then biography. An artist with no albums, no appearances and no biography ends with
            // every tab panel collapsed.
            if (_vm.HasAlbums)
            {
                SelectDiscography();
            }
            else if (_vm.HasAppearances)
            {
                SelectAppearances();
            }
            else
            {
                SelectBiography();
                if (!string.IsNullOrEmpty(_vm.Biography))
                    BiographyGrid.Visibility = Visibility.Visible;
                else
                    BiographyGrid.Visibility = Visibility.Collapsed;
            }
            
            // Each statistics section is collapsed when its list is empty; for example, an artist
            // with no plays hides ArtistStatistics while album statistics may still show.
            if (_vm.AlbumStatisticItems.Count == 0)
                AlbumStatistics.Visibility = Visibility.Collapsed;
            else
                AlbumStatistics.Visibility = Visibility.Visible;

            if (_vm.ArtistPlays.Count == 0)
                ArtistStatistics.Visibility = Visibility.Collapsed;
            else
                ArtistStatistics.Visibility = Visibility.Visible;

            AlbumStatisticsListbox.ItemsSource = _vm.AlbumStatisticItems;
            ArtistStatisticsListbox.ItemsSource = _vm.ArtistPlays;

            Debug.WriteLine($"Statistics: {sw.ElapsedMilliseconds}");
            sw.Restart();

            OverallListbox.ItemsSource = _vm.OverallStatistics;

            Debug.WriteLine($"GetOverallStatistics: {sw.ElapsedMilliseconds}");
            sw.Restart();

            AlbumsRoot.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

            // A picture background needs both steps: CreateBackground makes the roots transparent
            // and tints the lists, and RenderBackground paints the picture on InnerBorder.
            if (_options.PictureOptions != BackgroundPictureModes.Default)
            {
                CreateBackground();
                RenderBackground();
            }
            else
            {
                RestoreBackground();
            }

            Debug.WriteLine($"BackgroundRendered: {sw.ElapsedMilliseconds}");
            sw.Restart();

            // Runs last so the biography document gets the page font and palette color after the
            // view model has set the new biography.
            RebindDocument();
        }


        /// <summary>
        /// async void: the whole body sits in a try whose catch is empty, so any exception raised
        /// while handling an event stops that handler without reaching the broadcaster.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            try
            {
                switch (eventType)
                {

                    case EventTypes.RedrawAlbumView:
                        DiscographyLb.Items.Refresh();
                        ApperancesLb.Items.Refresh();
                        break;

                    // The column width is taken from the global setting only while another view is
                    // active; when this view is active, its own width is left as it is.
                    case EventTypes.QtResized:

                        var vt = GeneralAppHelpers.ActiveViewType;
                        if (vt != ViewTypes.ArtistDetails)
                        {
                            _tracksPage.QtColumnDef.Width =
                                new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                        }

                        break;
                    case EventTypes.QtTemplateChanged:
                        _tracksPage.QuickTagUserControl.Populate();
                        break;
                    case EventTypes.QuickTagEditorChanged:
                        // When another view changed the quick-tag editor, the tracks page is
                        // called with change set to false.
                        if (GeneralAppHelpers.ActiveViewType != ViewTypes.ArtistDetails)
                            ToggleQuickTagEditor(false);
                        break;
                    // After tagging, tracks are reloaded from the service and pushed to the tracks
                    // page so edited tags show up.
                    case EventTypes.FilesTagged:
                        var tb = ServiceLocator.Instance.TrackViewBusiness;
                        _vm.AllTracksFromArtist = tb.GetTracksFromArtist(_vm.Artist.ArtistId);
                        _tracksPage.UpdateItemSource(_vm.AllTracksFromArtist);
                        _tracksPage.Rebind();
                        break;
                    case EventTypes.ArtistSelected:
                        // An embedded page ignores artist selection events; its host drives it
                        // instead.
                        if (IsEmbedded)
                            return;

                        await ArtistSelected(value);
                        break;
                    case EventTypes.RatingChanged:
                        if (_vm.Artist == null) return;

                        var ab = ServiceLocator.Instance.ArtistViewBusiness;

                        var artist  = await ab.GetSpecificArtist(_vm.Artist.ArtistId);

                        // The reload binds the lists to _vm.Albums and _vm.Apperances, not to the
                        // collections that ArtistSelected and Rebind use.
                        if (artist.First() == null)
                            return;

                        _vm.Artist = artist.First();
                        _vm.Refresh(_vm.Artist);

                        DiscographyLb.ItemsSource = _vm.Albums;
                        ApperancesLb.ItemsSource = _vm.Apperances;
                        break;
                    case EventTypes.ArtistUpdated:
                        if (_vm.Artist == null) return;

                        var ab2 =
                            ServiceLocator.Instance.ArtistViewBusiness;

                        var artist2 = await ab2.GetSpecificArtist(_vm.Artist.ArtistId);

                        if (artist2.First() == null)
                            return;

                        _vm.Artist = artist2.First();
                        // Relations are looked up with the event's value as the artist id, while
                        // the biography uses the id of the reloaded artist.
                        _vm.ArtistRelations = ab2.GetRelationsForArtist(value);
                        _vm.Biography = ab2.GetBiography(artist2.First().ArtistId, false);

                        _vm.Refresh(_vm.Artist);

                        DiscographyLb.ItemsSource = _vm.Albums;
                        ApperancesLb.ItemsSource = _vm.Apperances;

                        RebindDocument();

                        break;
                    case EventTypes.TracksRemoved:
                    case EventTypes.ArtistNameChanged:
                        if (_vm.Artist != null)
                            await Rebind();
                        break;
                    case EventTypes.OptionsUpdated:
                    case EventTypes.BackgroundOptionsUpdated:
                        // Both option events reload background options, but only a general options
                        // change rebinds the keyboard shortcuts.
                        if (eventType == EventTypes.OptionsUpdated)
                            bindShortCuts();

                        var arb = ServiceLocator.Instance.ArtistViewBusiness;

                        // Without a current artist, the previous _options stay in use for the
                        // repaint below.
                        if (_vm != null && _vm.Artist != null)
                            _options = arb.GetBackgroundPictureOptions(_vm.Artist.ArtistId);

                        if (_options.PictureOptions != BackgroundPictureModes.Default)
                        {
                            CreateBackground();
                            RenderBackground();
                        }
                        else
                            RestoreBackground();

                        break;
                    case EventTypes.AlbumDeleted:
                        if (_vm.Artist != null)
                            await Rebind();
                        break;
                    case EventTypes.AlbumNameChanged:
                        if (_vm.Artist != null)
                            await Rebind();
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the list matching the current mode updates SelectedAlbum, so a selection change in
        /// the hidden list leaves it untouched.
        /// </summary>
        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
                _vm.SelectedAlbum = DiscographyLb.SelectedItem as HeliumAlbum;
            else if (_vm.ArtistDetailViewMode == ArtistDetailViewMode.Appearances)
                _vm.SelectedAlbum = ApperancesLb.SelectedItem as HeliumAlbum;
        }

        /// <summary>
        /// Any mode other than Discography reads from the appearances list; if nothing is selected,
        /// or the item is not a HeliumAlbum, nothing opens.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            HeliumAlbum album;

            if (_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
                album = DiscographyLb.SelectedItem as HeliumAlbum;
            else
                album = ApperancesLb.SelectedItem as HeliumAlbum;

            if (album != null) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        #region Events and Handlers

        /// <summary>
        /// Navigation buttons are re-enabled after every double-click, whether or not an album was
        /// opened.
        /// </summary>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (_vm.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
            {
                if (DiscographyLb.SelectedItem != null)
                    ShowSelectedAlbum();
            }
            else if (_vm.ArtistDetailViewMode == ArtistDetailViewMode.Appearances)
            {
                if (ApperancesLb.SelectedItem != null)
                    ShowSelectedAlbum();
            }

            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }

        /// <summary>
        /// Selects in the appearances list only, and selects the first item whose AlbumId matches;
        /// with no match the selection ends empty. Every item is cast to HeliumAlbum.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            ApperancesLb.SelectedItems.Clear();
            foreach (var it in ApperancesLb.Items)
            {
                var he = (HeliumAlbum) it;
                if (he.AlbumId == id)
                {
                    ApperancesLb.SelectedItems.Add(it);
                    break;
                }
            }
        }

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // True when Ctrl, Alt, Shift or the Windows key is held; for example, Shift+Enter is
            // true and is left to the list, while a bare Enter opens the selected album.
            var willBehaveLikeControlClick =
                !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt &&
                (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) ||
                (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            if (e.Key == Key.Return && !willBehaveLikeControlClick)
            {
                // Marking the key handled stops the list from handling the same Enter itself.
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }

        private void ContextMenuFrameworkElement_OnInitialized(object sender, EventArgs e)
        {
            // The menu and each of its top-level items get the view model as DataContext, so their
            // command bindings resolve against _vm. Nested items are not visited here.
            var cm = (RadContextMenu) sender;
            cm.DataContext = _vm;

            // translate the context menu items
            GeneralAppHelpers.TranslateContextMenu(cm, null);

            foreach (var it in cm.Items)
            {
                var mi = (RadMenuItem) it;
                mi.DataContext = _vm;
            }
        }

        #endregion

        #region IActiveVm Members

        public ViewModelBase ViewModel => _vm;

        /// <summary>
        /// Looks up a command by its exact key and returns null for an unknown one; for example,
        /// "LoadAlbumPictureFromTags" finds LoadAlbumPictureFromTagsCommand, but
        /// "LoadAlbumPictureFromTagsCommand" returns null.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var dict =
                new Dictionary<string, RelayCommand>
                {
                    {"EnqueueNextCommand", _vm.EnqueueNextCommand},
                    {"EnqueueLastCommand", _vm.EnqueueLastCommand},
                    {"AddToPlaylistCommand", _vm.AddToPlaylistCommand},
                    {"TagEditorCommand", _vm.TagEditorCommand},
                    {"RenameAlbumCommand", _vm.RenameAlbumCommand},
                    {"ChangePictureCommand", _vm.ChangePictureCommand},
                    {"DownloadAlbumPictureCommand", _vm.DownloadAlbumPictureCommand},
                    {"ClearPictureCommand", _vm.ClearPictureCommand},
                    {"ViewOriginalCommand", _vm.ViewOriginalCommand},
                    {"SaveAlbumPictureToTagsCommand", _vm.SaveAlbumPictureToTagsCommand},
                    {"ExploreFolderCommand", _vm.ExploreFolderCommand},
                    {"BrowseFolderInMeCommand", _vm.BrowseFolderInMeCommand},
                    {"DeleteCommand", _vm.DeleteCommand},
                    {"EditReviewCommand", _vm.EditReviewCommand},
                    {"ToggleMultiselectCommand", _vm.ToggleMultiselectCommand},
                    {"SelectAllCommand", _vm.SelectAllCommand},
                    {"SelectNoneCommand", _vm.SelectNoneCommand},
                    {"LoadAlbumPictureFromTags", _vm.LoadAlbumPictureFromTagsCommand}
                };

            if (dict.ContainsKey(key))
                return dict[key];

            return null;
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
                if (OtherTracksButton.IsSelected) return _tracksPage.SelectedNeonTracks;
                return _vm.SelectedNeonTracks;
            }
        }

        /// <summary>
        /// Returns the whole list shown by the active album tab, not just its selected items; every
        /// tab except appearances yields the discography.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums
        {
            get
            {
                if (ApperancesButton.IsSelected)
                    return _vm.Apperances;

                return _vm.Albums;

            }
        }

        public IEnumerable<INeonArtist> SelectedNeonArtists
        {
            get
            {
                // Always a one-element list holding the current artist, which is null before any
                // artist is loaded.
                return new List<HeliumArtist>{_vm.Artist};
            }
        }

        public INeonAlbum SelectedAlbum => _vm.SelectedAlbum;

        public RelayCommand ActiveExecScriptCommand
        {
            get
            {
                return _vm.ExecScriptCommand;
            }
        }

        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get
            {
                return this._vm.SetReleaseTypeCommand;
            }
        }
        #endregion

        /// <summary>
        /// Collects the files of whatever the active tab lists, one service lookup per album.
        /// Biography and statistics give an empty list.
        /// </summary>
        public IMFileList AllFilesInView
        {
            get
            {
                var res = new IMFileList();

                if (ApperancesButton.IsSelected)
                {
                    foreach (var album in _vm.Apperances)
                    {
                        var serv = ServiceLocator.Instance.AlbumViewBusiness;
                        var tracks = serv.GetTracksForAlbum(album.AlbumId);

                        foreach(var track in tracks)
                            res.AddItem(track.FullFilename, track.DetailId, true);
                    }
                }
                else if (DiscographyButton.IsSelected)
                {
                    foreach (var album in _vm.Albums)
                    {
                        var serv = ServiceLocator.Instance.AlbumViewBusiness;
                        var tracks = serv.GetTracksForAlbum(album.AlbumId);

                        foreach (var track in tracks)
                            res.AddItem(track.FullFilename, track.DetailId, true);
                    }
                }

                else if (OtherTracksButton.IsSelected)
                {
                    foreach (var track in _vm.AllTracksFromArtist)
                        res.AddItem(track.FullFilename, track.DetailId, true);
                }

                return res;
            }
        }

        public void InvokeSelectColumns()
        {

        }

        /// <summary>
        /// With album multiselect on, only items marked IsSelected are returned, from both lists.
        /// Otherwise every album and appearance is returned, whatever its selection state.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums
        {
            get
            {
                var albums = new List<HeliumAlbum>();

                if (HeliumGlobal.Instance.MultiSelectAlbums)
                {
                    albums.AddRange(_vm.Albums.Where(x => x.IsSelected));
                    albums.AddRange(_vm.Apperances.Where(x => x.IsSelected));

                    return albums;
                }

                foreach (var album in _vm.Albums)
                {
                    albums.Add(album);
                }

                foreach (var album in _vm.Apperances)
                {
                    albums.Add(album);
                }

                return albums;
            }
        }
        
        public IEnumerable<HeliumArtist> SelectedArtists
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the brush from the artist's picture path and image, sized against InnerBorder and
        /// shaped by _options. Both missing-artist and Default-mode cases leave the current
        /// background as it is.
        /// </summary>
        private void RenderBackground()
        {
            if (_vm == null || _vm.Artist == null)
                return;

            if (_options.PictureOptions == BackgroundPictureModes.Default) return;

            var vb = BackgroundVisualHelper.GetBackgroundBrush(_vm.Artist.ArtistPicturePath, _vm.Artist.ArtistImage, InnerBorder, _options);
            InnerBorder.Background = vb;
        }

        private void CreateBackground()
        {
            // The roots go transparent so the picture on InnerBorder shows through.
            PageRoot.Background = new SolidColorBrush(Colors.Transparent);
            AlbumsRoot.Background = new SolidColorBrush(Colors.Transparent);

            var baseColor = VisualStudio2013Palette.Palette.MainColor;

            // Alpha 51 of 255 is about 20% opacity, so the lists get a light tint of the palette's
            // main color over the picture.
            var newColor = Color.FromArgb(51, baseColor.R, baseColor.G, baseColor.B);
            DiscographyLb.Background = new SolidColorBrush(newColor);
            ApperancesLb.Background = new SolidColorBrush(newColor);
            BiographyGrid.Background = new SolidColorBrush(newColor);
            StatisticsGrid.Background = new SolidColorBrush(newColor);

            // Alpha 2 of 255 makes the statistics list backgrounds less than 1% opaque, nearly
            // invisible, but still set to a brush.
            newColor = Color.FromArgb(2, baseColor.R, baseColor.G, baseColor.B);
            OverallListbox.Background = new SolidColorBrush(newColor);
            AlbumStatisticsListbox.Background = new SolidColorBrush(newColor);
            ArtistStatisticsListbox.Background = new SolidColorBrush(newColor);

            // Drop effects are placed on header text, buttons and the artist image so they stand
            // out against the picture.
            var textEffect = BackgroundVisualHelper.GetDropEffectTextualElements;
            var imageEffect = BackgroundVisualHelper.GetDropEffectImageElements;

            RatingImage.Effect = textEffect;
            FavButton.Effect = textEffect;
            SimilarButton.Effect = textEffect;
            AkaButton.Effect = textEffect;
            InfluencedByButton.Effect = textEffect;
            FollowersButton.Effect = textEffect;
            SeeAlsoButton.Effect = textEffect;
            PerformedSongsByButton.Effect = textEffect;
            GroupMembersButton.Effect = textEffect;
            MemberOfButton.Effect = textEffect;
            DiscographyButton.Effect = textEffect;
            ApperancesButton.Effect = textEffect;
            OtherTracksButton.Effect = textEffect;
            BiographyButton.Effect = textEffect;
            StatisticsButton.Effect = textEffect;
            ArtistImageControl.Effect = imageEffect;
            OptButton.Effect = textEffect;
            ToggleHeaderButton.Effect = textEffect;
            OptButtonExp.Effect = textEffect;
            ToggleHeaderButtonExp.Effect = textEffect;

            // The tracks frame gets an almost invisible black brush with alpha 1 instead of none.
            TracksFrame.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));

            _tracksPage.SetTransparentSelector();
        }

        /// <summary>
        /// Undoes CreateBackground: it removes the picture, puts back the opaque main palette
        /// color, clears every effect CreateBackground set, and gives the tracks frame an opaque
        /// dark gray.
        /// </summary>
        private void RestoreBackground()
        {
            InnerBorder.Background = null;
            PageRoot.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
            AlbumsRoot.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);

            var newColor = VisualStudio2013Palette.Palette.MainColor;
            DiscographyLb.Background = new SolidColorBrush(newColor);
            ApperancesLb.Background = new SolidColorBrush(newColor);
            BiographyGrid.Background = new SolidColorBrush(newColor);
            StatisticsGrid.Background = new SolidColorBrush(newColor);
            OverallListbox.Background = new SolidColorBrush(newColor);
            AlbumStatisticsListbox.Background = new SolidColorBrush(newColor);
            ArtistStatisticsListbox.Background = new SolidColorBrush(newColor);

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
            DiscographyButton.Effect = null;
            ApperancesButton.Effect = null;
            OtherTracksButton.Effect = null;
            BiographyButton.Effect = null;
            StatisticsButton.Effect = null;
            ArtistImageControl.Effect = null;
            OptButton.Effect = null;
            ToggleHeaderButton.Effect = null;
            OptButtonExp.Effect = null;
            ToggleHeaderButtonExp.Effect = null;

            TracksFrame.Background = new SolidColorBrush(Color.FromArgb(255, 30, 30, 30));

            _tracksPage.SetOpaqueSelector();
        }

        /// <summary>
        /// The check reads the global background mode, while RenderBackground checks this artist's
        /// _options. Restarting the timer on each size event means a continuous drag redraws only
        /// once it pauses.
        /// </summary>
        private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (HeliumGlobal.Instance.BackgroundPictureMode != BackgroundPictureModes.Default)
            {
                // Passes the discography panel's current width to the view model on every
                // qualifying resize, before the debounced redraw.
                _vm.ActiveWidth = DiscographyGrid.ActualWidth;
                _timer.Stop();
                _timer.Start();
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            _tracksPage.SetTransparentSelector();
        }

        private void RefreshButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DiscographyGrid.UpdateLayout();
        }

        public string StatusbarText
        {
            get
            {
                if (DiscographyButton.IsSelected)
                    return
                        $"{_vm.Albums.Count} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";

                if (ApperancesButton.IsSelected)
                    return
                        $"{_vm.Apperances.Count} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";

                if (OtherTracksButton.IsSelected)
                    return
                        $"{_vm.AllTracksFromArtist.Count} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}";

                return string.Empty;
            }
        }

        public void ToggleQuickTagEditor(bool change = true)
        {
            _tracksPage.ToggleQuickTagEditor(change);
        }

        /// <summary>
        /// Each new biography document gets the page font again as its default, because a new
        /// document brings its own default style.
        /// </summary>
        private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
        {
            BioRadRichTextBox.Document.Style.SpanProperties.FontFamily = new FontFamily(FontFamilyName);
        }

        /// <summary>
        /// Gives every hyperlink in the loaded HTML the built-in hyperlink style, colored RGB
        /// 0,122,204 for both text and underline.
        /// </summary>
        private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
        {
            var hyperlinkStyle = e.Document.StyleRepository[RadDocumentDefaultStyles.HyperlinkStyleName];

            hyperlinkStyle.SpanProperties.ForeColor =
                Color.FromRgb(0, 122, 204);

            hyperlinkStyle.SpanProperties.UnderlineColor =
                Color.FromRgb(0, 122, 204);

            var hyperlinkRanges = e.Document.EnumerateChildrenOfType<HyperlinkRangeStart>();

            var editor = new RadDocumentEditor(e.Document);
            // Undo history is switched off while the styles are applied, so those edits cannot be
            // undone, and switched back on afterwards.
            editor.Document.History.IsEnabled = false;
            foreach (var hyperlinkRange in hyperlinkRanges)
            {
                // Each hyperlink range is selected and restyled in turn; the selection is cleared
                // afterwards so no link stays selected.
                e.Document.Selection.SelectAnnotationRange(hyperlinkRange);
                editor.ChangeStyleName(RadDocumentDefaultStyles.HyperlinkStyleName);
            }

            e.Document.Selection.Clear();
            editor.Document.History.IsEnabled = true;
        }

        /// <summary>
        /// Sets the document's default font and text color, then clears the font family on each
        /// span so every span falls back to that default instead of a font from the HTML.
        /// </summary>
        private void RebindDocument()
        {
            BioRadRichTextBox.Document.Style.SpanProperties.FontFamily = new FontFamily(this.FontFamilyName);
            BioRadRichTextBox.Document.Style.SpanProperties.ForeColor = VisualStudio2013Palette.Palette.SelectedColor;

            foreach (var span in BioRadRichTextBox.Document.EnumerateChildrenOfType<Span>())
            {
                span.GetStyleProperty(Span.FontFamilyProperty).ClearValue();
            }

            // Refreshes the editor's layout so the new defaults show at once.
            BioRadRichTextBox.UpdateEditorLayout();
        }
    }
}
