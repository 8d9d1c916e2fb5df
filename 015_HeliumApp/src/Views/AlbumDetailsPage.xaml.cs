/*
 * Code-behind for a page that shows one album's tracks in a Telerik grid, with tabs for tracks,
 * statistics and review text, a quick-tag side pane and an optional picture background.
 * AlbumSelected loads the album through the album business service and hands it to the view model.
 * It then binds the grid and list sources, groups rows by CD when there is more than one, and
 * picks the plain or picture styling. OnEvent reacts to broadcast events, mostly by reloading the
 * album or calling Rebind, which renumbers each row's Index in display order. Grid handlers decide
 * which cells are editable, write committed combo-box text back into the track and flag pending
 * changes. Selection is mirrored into the view model and the quick-tag control, and restored by
 * file name after a reload while KeepSelection guards it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Dialogs;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using ZalreLia.Abstractions.Types;
using Neon;
using NeonScripting;
using Newtonsoft.Json;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.DragDrop;
using WordReplacerCapitalizer;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    public partial class AlbumDetailsPage : Page, IEventListener, ISelectFile, ISelectedFile, IStatusbar
    {
        /// <summary>
        /// Starts as "Arial" but the constructor replaces it with the page's own FontFamily.Source;
        /// every restyling of the review document uses it, so the review text matches the page
        /// font.
        /// </summary>
        private string FontFamilyName = "Arial";

        /// <summary>
        /// When true, AlbumSelected events are ignored and Page_Loaded does not mark this page as
        /// the active view, so whoever hosts the page has to call AlbumSelected itself.
        /// </summary>
        public bool IsEmbedded { get; set; }

        /// <summary>
        /// The InnerBorder size the background was last rendered for. AlbumSelected resets it to
        /// 0,0, so the first timer tick after any resize always sees a new size and renders.
        /// </summary>
        private Point _oldSize = new Point(0, 0);
        /// <summary>
        /// Resize debounce: every InnerBorder SizeChanged restarts the 500 ms interval, so the
        /// background is rebuilt once, after resizing pauses, rather than on every intermediate
        /// size.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private readonly AlbumDetailsVm _vm;
        /// <summary>
        /// Set by RowActivated and consumed by the double-click handler, so a double click starts
        /// playback only if it activated a row, and only once.
        /// </summary>
        private bool _isActivated = false;
        /// <summary>
        /// Full file names of the tracks the user selected, kept across rebinds. It is rewritten
        /// only while KeepSelection is false; OnDataLoaded uses it to reselect the matching tracks.
        /// </summary>
        private List<string> _selectedItems = new List<string>();
        /// <summary>
        /// No picture until an album is loaded and its own options are read; while the mode is
        /// none, the UpdateBackgroundPicture action does nothing.
        /// </summary>
        private BackgroundPictureOptions _options = new BackgroundPictureOptions { PictureOptions = BackgroundPictureModes.none };

        /// <summary>
        /// Wires the view-model callbacks, tab buttons, resize timer, shortcuts, quick-tag pane and
        /// drag handlers before any album is loaded. DataContext is set only after the view model
        /// has been given the grid and the quick-tag control.
        /// </summary>
        public AlbumDetailsPage()
        {
            InitializeComponent();
            _vm = new AlbumDetailsVm(this);
            _vm.GridView = RadGridView;
            _vm.UpdateBackgroundPicture += delegate
            {
                // Only albums using a picture mode are re-rendered; otherwise the plain look from
                // RestoreBackground would be overwritten by a picture brush.
                if (_options.PictureOptions != BackgroundPictureModes.none) RenderBackground();
            };

            _vm.UpdateAlbumReviewAction += new Action(() =>
                RebindDocument());

            _vm.UpdateItemSourceAction += new Action(() =>
            {
                RadGridView.Items.Refresh();
            });

            AlbumImageUserControl.EnableContextMenu();

            // The three tab buttons act as one exclusive group: each handler selects itself,
            // deselects the other two and shows only its own grid. AlbumSelected calls the tracks
            // handler directly to reset the tab.
            TracksButton.OnSelected += delegate
            {
                TracksButton.IsSelected = true;
                StatisticsButton.IsSelected = false;
                AlbumReviewButton.IsSelected = false;
                TracksGrid.Visibility = Visibility.Visible;
                StatisticsGrid.Visibility = Visibility.Collapsed;
                AlbumReviewGrid.Visibility = Visibility.Collapsed;
            };

            StatisticsButton.OnSelected += delegate
            {
                TracksButton.IsSelected = false;
                StatisticsButton.IsSelected = true;
                AlbumReviewButton.IsSelected = false;
                TracksGrid.Visibility = Visibility.Collapsed;
                StatisticsGrid.Visibility = Visibility.Visible;
                AlbumReviewGrid.Visibility = Visibility.Collapsed;
            };

            AlbumReviewButton.OnSelected += delegate
            {
                TracksButton.IsSelected = false;
                StatisticsButton.IsSelected = false;
                AlbumReviewButton.IsSelected = true;
                TracksGrid.Visibility = Visibility.Collapsed;
                StatisticsGrid.Visibility = Visibility.Collapsed;
                AlbumReviewGrid.Visibility = Visibility.Visible;
            };

            // Read after InitializeComponent, so the font set in markup or inherited from the host
            // is picked up.
            FontFamilyName = FontFamily.Source;
            BioRadRichTextBox.CaretColor = VisualStudio2013Palette.Palette.SelectedColor;

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += delegate
            {
                // Stopping first makes each tick one-shot. The value comparison skips work when
                // the size ends where it started, e.g. 800x600 resized to 820x600 and back to
                // 800x600 before the tick renders nothing.
                _timer.Stop();
                var size = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);
                if (!_oldSize.Equals(size))
                {
                    _oldSize.X = size.X;
                    _oldSize.Y = size.Y;
                    RenderBackground();
                }
            };


            // Also called at the end of AlbumSelected, so the key map is rebuilt for each album.
            BindShortCuts();

            _vm.RebindAction += delegate
            {
                RebindHard();
            };

            _vm.QuickTagUserControl = QuickTagUserControl;
            // The quick-tag control is filled but disabled until tracks are selected.
            // ToggleQuickTagEditor(false) applies the stored hidden flag without flipping it.
            QuickTagUserControl.Populate();
            QuickTagUserControl.EnableControl(false);
            ToggleQuickTagEditor(false);

            DataContext = _vm;

            // Drag handlers are attached to the grid through Telerik's DragDropManager, which
            // raises OnDragInit and OnGiveFeedback.
            DragDropManager.AddDragInitializeHandler(RadGridView, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(RadGridView, OnGiveFeedback);

            // Applies the page font and palette colour to the initial review document.
            RebindDocument();
        }

        /// <summary>
        /// Clearing ItemsSource before reassigning it makes the grid drop and rebuild every row,
        /// even though _vm.Tracks is the same collection reference.
        /// </summary>
        public void RebindHard()
        {
            RadGridView.ItemsSource = null;
            RadGridView.ItemsSource = _vm.Tracks;
        }

        /// <summary>
        /// Builds a payload with three formats: "DraggedItem" holds the selected rows in grid
        /// order, "DropDetails" records the source grid for in-app drops, and FileDrop carries the
        /// file paths as a string array for drops outside the app.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            var dataObject = DragDropPayloadManager.GeneratePayload(null);

            var files = new List<string>();

            // The paths come from SelectedFiles, built from GeneralAppHelpers.GetSelectedList, not
            // from the sorted row list built below.
            files = SelectedFiles.Files;

            var arrayFiles = files.ToArray();

            e.AllowedEffects = DragDropEffects.All;
            // The drag visual is plain text, e.g. three selected rows show "3 files selected".
            e.DragVisual = arrayFiles.Length + " files selected";
            e.DragVisualOffset = e.RelativeStartPoint;

            var draSource = RadGridView;

            // Row indices are collected and sorted so the dragged rows keep grid order rather than
            // click order: selecting rows 5 then 2 gives [2, 5].
            var start = new List<int>();
            foreach (var item in draSource.SelectedItems)
                start.Add(draSource.Items.IndexOf(item));

            start.Sort();

            var draggedFiles = new List<object>();
            try
            {
                foreach (var draggedItem in start)
                {
                    draggedFiles.Add(draSource.Items[draggedItem]);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // An index outside Items, such as -1 for a selected item that is not in the
                // current Items, abandons the drag with e.Data never set.
                return;
            }

            var dropIndicationDetails = new DropIndicationDetails();
            dropIndicationDetails.SourceGridView = draSource;
            dropIndicationDetails.CurrentDraggedItem = draggedFiles;

            dataObject.SetData("DraggedItem", draggedFiles);
            dataObject.SetData("DropDetails", dropIndicationDetails);

            dataObject.SetData(DataFormats.FileDrop, arrayFiles);
            e.Data = dataObject;
        }

        /// <summary>
        /// Shows the plain arrow whatever the drop effect; marking the event handled stops the
        /// default drag cursors.
        /// </summary>
        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        /// <summary>
        /// Goes through the view-model action, so the same picture-mode check applies as for other
        /// background updates.
        /// </summary>
        public void PictureUpdated()
        {
            _vm.UpdateBackgroundPicture();
        }

        /// <summary>
        /// Maps each AvailableKeyCommands entry to the view model's RelayCommand and hands the map
        /// to KeyMapper to attach the shortcuts to the grid.
        /// </summary>
        private void BindShortCuts()
        {
            var map = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.TagEditorCommand, _vm.TagEditorCommand },
                { AvailableKeyCommands.ToolAteCommand, _vm.AteCommand },
                { AvailableKeyCommands.TrackListAteCommand, _vm.AteTlCommand },
                { AvailableKeyCommands.TrackListQueueNextCommand, _vm.EnqueueNextTlCommand },
                { AvailableKeyCommands.TrackListQueueLastCommand, _vm.EnqueueLastTlCommand },
                { AvailableKeyCommands.TrackListAddToPlaylistCommand, _vm.AddToPlaylistTracklistCommand },
                { AvailableKeyCommands.ToggleEditModeCommand, _vm.ToggleEditModeCommand },
                { AvailableKeyCommands.PropertiesCommand, _vm.PropertiesCommand }
            };

            KeyMapper.MapCommandToKeys(RadGridView, map);
        }

        /// <summary>
        /// Does nothing until an album is loaded. The brush is built from the album's picture path
        /// and image, sized against InnerBorder with the current options. AlbumSelected and OnEvent
        /// call CreateBackground before it.
        /// </summary>
        private void RenderBackground()
        {
            if (_vm == null) return;
            if (_vm.Album == null) return;

            var visualBrush = BackgroundVisualHelper.GetBackgroundBrush(_vm.Album.AlbumPicturePath, _vm.Album.AlbumImage,
                InnerBorder, _options);
            InnerBorder.Background = visualBrush;

        }

        /// <summary>
        /// Reverses CreateBackground: the default row style selector, palette main-colour
        /// backgrounds, no drop effects on header elements, and the adaptive header, link and text
        /// styles.
        /// </summary>
        private void RestoreBackground()
        {
            var selector = FindResource("TrackBackgroundSelector") as StyleSelector;

            RadGridView.RowStyleSelector = selector;
            RadGridView.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);

            InnerBorder.Background = null;
            LabelLinkUserControl.Effect = null;
            RatingImage.Effect = null;
            FavButton.Effect = null;
            AlbumImageUserControl.Effect = null;
            SimilarButton.Effect = null;
            TracksButton.Effect = null;
            StatisticsButton.Effect = null;
            OptButton.Effect = null;
            ToggleHeaderButton.Effect = null;
            OptButtonExp.Effect = null;
            ToggleHeaderButtonExp.Effect = null;

            StatisticsGrid.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
            StatisticsListbox.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
            OverallListbox.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);

            AggregatedAlbumTb.Style = StyleHelper.AdaptiveMainHeaderStyle;
            AlbumArtistLink.Style = StyleHelper.AdaptiveLinkStyleDim;
            AlbumArtistTb.Style = StyleHelper.AdaptiveTextStyleDim;
            VaTb.Style = StyleHelper.AdaptiveTextStyleDim;
            ReleaseTypeLink.Style = StyleHelper.AdaptiveLinkStyleDim;
            ReleaseTypeTextBlock.Style = StyleHelper.AdaptiveTextStyleDim;
            YearLink.Style = StyleHelper.AdaptiveLinkStyleDim;
            YearTb.Style = StyleHelper.AdaptiveTextStyleDim;
        }

        /// <summary>
        /// Prepares the page to show a picture: Root becomes transparent so the InnerBorder brush
        /// shows through, and the row style selector follows the light or dark theme.
        /// </summary>
        private void CreateBackground()
        {
            Root.Background = new SolidColorBrush(Colors.Transparent);
            var selector = FindResource("TrackBackgroundSelectorBgDark") as StyleSelector;
            if (HeliumGlobal.Instance.UseLightTheme)
                selector = FindResource("TrackBackgroundSelectorBgLight") as StyleSelector;

            RadGridView.RowStyleSelector = selector;
            // Alpha 2 out of 255 leaves the grid almost fully see-through over the picture.
            RadGridView.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));

            // Text-like controls share one drop effect; the album image gets a separate one.
            Effect fx = BackgroundVisualHelper.GetDropEffectTextualElements;
            Effect effectImage = BackgroundVisualHelper.GetDropEffectImageElements;

            LabelLinkUserControl.Effect = fx;
            RatingImage.Effect = fx;
            FavButton.Effect = fx;
            AlbumImageUserControl.Effect = effectImage;
            SimilarButton.Effect = fx;
            StatisticsButton.Effect = fx;
            TracksButton.Effect = fx;
            OptButton.Effect = fx;
            ToggleHeaderButton.Effect = fx;
            OptButtonExp.Effect = fx;
            ToggleHeaderButtonExp.Effect = fx;

            // The statistics panels reuse the grid's near-transparent brush so they match it over
            // the picture.
            StatisticsGrid.Background = RadGridView.Background;
            StatisticsListbox.Background = RadGridView.Background;
            OverallListbox.Background = RadGridView.Background;
        }

        /// <summary>
        /// Root stays collapsed while loading so a half-bound page is not shown. The album goes
        /// into the view model and Refresh runs before Tracks, TrackStatistics, HasDifferentArtists
        /// and NumberOfCds are read, since those come from it.
        /// </summary>
        public async Task AlbumSelected(int albumId)
        {
            // Forces the next resize tick to re-render against the new album.
            _oldSize.X = 0;
            _oldSize.Y = 0;
            Root.Visibility = Visibility.Collapsed;
            var ab = ServiceLocator.Instance.AlbumViewBusiness;
            var album = await ab.GetSpecificAlbum(albumId);
            // An empty result means no album with this id; the page navigates away with Root still
            // collapsed.
            if (album.Count == 0)
            {
                GeneralAppHelpers.GetMainWindow.GoBackOrDefault();
                return;
            }
            _vm.Album = album.First();
            _vm.Refresh(album.First());

            // Held true for the whole reload so selection changes caused by rebinding do not
            // overwrite _selectedItems; OnDataLoaded then reselects the remembered files. It is
            // reset at the end.
            _vm.KeepSelection = true;

            //Set last album
            HeliumGlobal.Instance.LastAlbumId = _vm.Album.AlbumId;

            // Background options are stored per album and read again for each one.
            _options = ab.GetBackgroundPictureOptions(_vm.Album.AlbumId);

            StatisticsListbox.ItemsSource = _vm.TrackStatistics;

            // The artist column appears only when the album's tracks have different artists.
            if (_vm.HasDifferentArtists) ArtistColumn.IsVisible = true;
            else ArtistColumn.IsVisible = false;

            RadGridView.ItemsSource = _vm.Tracks;

            // With no statistics the tab button is hidden; the tracks tab is forced just below, so
            // a hidden tab is never left showing.
            if (_vm.TrackStatistics.Count > 0) StatisticsButton.Visibility = Visibility.Visible;
            else StatisticsButton.Visibility = Visibility.Collapsed;

            OverallListbox.ItemsSource = _vm.OverallStatistics;


            TracksButton.IsSelected = true;
            // Invokes the tab handler directly with this page as sender to switch the grids as a
            // click would.
            TracksButton.OnSelected(this, EventArgs.Empty);

            RadGridView.GroupDescriptors.Clear();

            // Albums with more than one CD are grouped by CurrentCd, ascending; e.g. NumberOfCds 2
            // gives groups for CD 1 and CD 2. The groups cannot be collapsed because
            // GroupRowIsExpandedChanging cancels.
            if (_vm.NumberOfCds > 1)
            {
                var descriptor = new GroupDescriptor
                {
                    Member = "CurrentCd",
                    SortDirection = ListSortDirection.Ascending
                };

                RadGridView.GroupDescriptors.Add(descriptor);
            }
            else
            {
                RadGridView.GroupDescriptors.Clear();
            }

            Root.Visibility = Visibility.Visible;

            // Runs after ItemsSource and grouping are set, so Index follows the final grouped
            // display order.
            Rebind();

            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons();

            BindShortCuts();

            // CreateBackground runs first to clear Root and make the grid transparent, then
            // RenderBackground paints InnerBorder.
            if (_options.PictureOptions != BackgroundPictureModes.none)
            {
                CreateBackground();
                RenderBackground();
            }
            else
            {
                RestoreBackground();
            }

            _vm.KeepSelection = false;
        }

        /// <summary>
        /// Dispatches on eventType. Branches that reload the album set rebind, and the final block
        /// rebinds with KeepSelection held true. Branches that return early skip that final rebind.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false,
            DateTime? date = null, object dataObject = null)
        {
            var rebind = false;

            if (eventType == EventTypes.AlbumSelected)
            {
                // An embedded page is driven by its host, not by broadcast album selections.
                if (IsEmbedded) return;
                await AlbumSelected(value);
                rebind = true;
                // The saved column layout is applied again after each album load.
                LoadColumns();
            }
            else if (eventType == EventTypes.RatingChanged)
            {
                if (_vm.Album == null) return;

                var ab = ServiceLocator.Instance.AlbumViewBusiness;
                // The album is read again so the view model holds its new rating data before the
                // track update receives value.
                var albums = await ab.GetSpecificAlbum(_vm.Album.AlbumId);

                if (albums.Count > 0)
                {
                    _vm.Album = albums.First();
                    rebind = true;
                    _vm.UpdateRatingForTrack(value);
                }

            }
            else if (eventType == EventTypes.TracksRemoved)
            {
                Rebind();
            }
            else if (eventType == EventTypes.AlbumNameChanged)
            {
                var ab = ServiceLocator.Instance.AlbumViewBusiness;
                if (_vm.Album != null)
                {
                    // If the album no longer exists the page navigates back; otherwise it is fully
                    // reloaded so the new name shows.
                    var albums = await ab.GetSpecificAlbum(_vm.Album.AlbumId);

                    if (albums.Count == 0)
                    {
                        GeneralAppHelpers.GetMainWindow.GoBackOrDefault();
                        return;
                    }

                    await AlbumSelected(_vm.Album.AlbumId);
                }

            }
            else if (eventType == EventTypes.OptionsUpdated || eventType == EventTypes.BackgroundOptionsUpdated)
            {
                if (_vm.Album != null)
                {
                    // The release type label is regenerated from the album's stored value with
                    // GeneralAppHelpers.ReleaseTypeAsString whenever options change.
                    ReleaseTypeTextBlock.Text =
                        GeneralAppHelpers.ReleaseTypeAsString((ReleaseTypes)_vm.Album.ReleaseType, false);

                    Rebind();

                    var ab = ServiceLocator.Instance.AlbumViewBusiness;
                    // The background options are re-read, then the page is restyled with the same
                    // choice AlbumSelected makes.
                    if (_vm != null && _vm.Album != null) _options = ab.GetBackgroundPictureOptions(_vm.Album.AlbumId);
                    if (_options.PictureOptions != BackgroundPictureModes.none)
                    {
                        CreateBackground();
                        RenderBackground();
                    }
                    else RestoreBackground();
                }
            }
            else if (eventType == EventTypes.PlaycounterUpdated)
            {
                // value is a track key checked with ContainTrack and data holds the new count as
                // text; TryParse leaves 0 on bad text, e.g. "abc" gives 0. A date is required
                // here, since date.Value throws when it is null.
                if (_vm.ContainTrack(value))
                {
                    int.TryParse(data, out int pc);
                    _vm.PlayCounterUpdated(value, date.Value, pc);
                    // The rebind is marshalled onto the page's dispatcher so the grid is touched
                    // on its own thread.
                    Dispatcher.Invoke(Rebind);
                }

            }
            else if (eventType == EventTypes.FilesRenamed)
            {
                if (_vm.Album != null)
                {
                    await AlbumSelected(_vm.Album.AlbumId);
                }
            }
            else if (eventType == EventTypes.QtResized)
            {
                // The quick-tag width is shared through MyComputerQtWidth. When the computer view
                // is active the width is left alone; otherwise the stored width is applied here.
                var type = GeneralAppHelpers.ActiveViewType;

                if (type == ViewTypes.MyComputerView) return;
                QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
            }
            else if (eventType == EventTypes.QtTemplateChanged)
            {
                QuickTagUserControl.Populate();
            }
            else if (eventType == EventTypes.QuickTagEditorChanged)
            {
                // When another view is active, the shared hidden flag is re-applied to this page
                // without being flipped.
                if (GeneralAppHelpers.ActiveViewType != ViewTypes.AlbumDetails) ToggleQuickTagEditor(false);
            }
            else if (eventType == EventTypes.FilesTagged)
            {
            }
            else if (eventType == EventTypes.FileUpdated)
            {
                // Dispatcher.Invoke returns the Task from ReloadCurrentAlbum, and awaiting it lets
                // the reload finish before this handler ends.
                await Application.Current.Dispatcher.Invoke<Task>(ReloadCurrentAlbum);
            }

            if (rebind)
            {
                // KeepSelection stays true during the rebind so the remembered selection survives
                // it.
                _vm.KeepSelection = true;
                Rebind();
                _vm.KeepSelection = false;
            }
        }

        /// <summary>
        /// Broadcasts AlbumSelected for the current album, so this page and any other listener
        /// reload through OnEvent. An album must already be loaded, since its id is read without a
        /// check.
        /// </summary>
        public void Refresh()
        {
            Helium.App.Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.AlbumSelected, _vm.Album.AlbumId);
        }

        /// <summary>
        /// Numbers every row 0, 1, 2 … in the grid's current Items order, which is the sorted or
        /// grouped view; e.g. after sorting by title the first title gets 0. Every item is cast to
        /// HeliumTrack.
        /// </summary>
        public void Rebind()
        { 
            var ct = 0;
            foreach (var track in RadGridView.Items)
            {
                var htr = (HeliumTrack)track;
                htr.Index = ct++;
            }
            RadGridView.Rebind();
        }

        /// <summary>
        /// Restores saved columns; a top-level page also marks itself as the active view and
        /// broadcasts ViewChanged so other views can react.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoadColumns();

            if (!IsEmbedded)
            {
                GeneralAppHelpers.ActiveViewType = ViewTypes.AlbumDetails;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
            }
        }

        public string SelectFile(string defaultPath)
        {
            // Delegates the picture file dialog to SelectPictureFileHelper and returns its result
            // unchanged.
            var url = SelectPictureFileHelper.SelectFile(defaultPath);
            return url;
        }

        private void RadGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Right double clicks are ignored, and so are double clicks that did not activate a
            // row; clearing the flag means one activation plays once.
            if (e.ChangedButton == MouseButton.Right) return;

            if (!_isActivated) return;
            _isActivated = false;

            var current = (HeliumTrack)RadGridView.SelectedItem;

            // In edit mode the row of the first selected cell is used instead of the selected
            // item.
            if (_vm.IsEditing && RadGridView.SelectedCells != null)
            {
                current = (HeliumTrack)RadGridView.SelectedCells.First().Item;
            }

            if (current != null)
            {
                var curIx = _vm.Tracks.IndexOf(current);

                var queueItems = new List<HeliumTrack>();

                // The queue is the clicked track plus every later one in _vm.Tracks order, not
                // grid order: with 10 tracks, double-clicking index 3 queues indices 3 to 9, seven
                // tracks.
                for (var j = curIx; j < _vm.Tracks.Count; j++) queueItems.Add(_vm.Tracks[j]);

                // The play queue is emptied first only when ClearPlayQueueOnDoubleClick is set;
                // the new tracks are then enqueued and the queue's active track starts playing.
                if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick) GeneralAppHelpers.GetMainWindow.ClearPlayQueue();

                var playqueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
                playqueueBusiness.EnqueueAndPlay(queueItems);
                BassPlayer.Instance.PlayFile(playqueueBusiness.ActiveTrack, false);
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.RefreshPlayQueueIfActive);
                Rebind();
            }
        }

        private void RadGridView_OnSorted(object sender, GridViewSortedEventArgs e)
        {
            // Sorting changes the display order, so Index is renumbered.
            Rebind();
        }

        private void RadGridView_GroupRowIsExpandedChanging(object sender, GroupRowCancelEventArgs e)
        {
            // Cancelling every expand or collapse keeps the CD groups always open.
            e.Cancel = true;
        }

        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // With Shift held, the right-clicked row is added to the selection. Otherwise a click
            // on an unselected row replaces the selection, while a click inside the selection
            // keeps it, so menu commands act on all selected rows.
            var clickedRow = RadContextMenu.GetClickedElement<GridViewRow>();
            if (clickedRow != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RadGridView.SelectedItems.Add(clickedRow.Item);
                }
                else
                {
                    if (!RadGridView.SelectedItems.Contains(clickedRow.Item)) RadGridView.SelectedItem = clickedRow.Item;
                }
            }
        }

        /// <summary>
        /// The file of the grid's selected item, or an empty string when nothing is selected.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (RadGridView.SelectedItem != null)
                {
                    var ht = (HeliumTrack)RadGridView.SelectedItem;
                    return ht.FullFilename;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Built fresh on each read from GeneralAppHelpers.GetSelectedList, with each track's file
        /// name and DetailId.
        /// </summary>
        public IMFileList SelectedFiles
        {
            get
            {
                var returnList = new IMFileList();
                var trackList = GeneralAppHelpers.GetSelectedList(RadGridView);

                foreach (var ht in trackList)
                {
                    returnList.AddItem(ht.FullFilename, ht.DetailId, true);
                }
                return returnList;
            }
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks => GeneralAppHelpers.GetSelectedList(RadGridView);
        /// <summary>
        /// The album collection holds only the loaded album, and the artist collection is always
        /// empty.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums => new List<INeonAlbum>() { _vm.Album };
        public IEnumerable<INeonArtist> SelectedNeonArtists => new List<INeonArtist>();
        public INeonAlbum SelectedAlbum => _vm.Album;
        public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;
        public RelayCommand ActiveSetReleaseTypeCommand { get; }

        /// <summary>
        /// Lists every track in _vm.Tracks, whatever is selected.
        /// </summary>
        public IMFileList AllFilesInView
        {
            get
            {
                var returnList = new IMFileList();
                foreach (var ht in _vm.Tracks)
                {
                    returnList.AddItem(ht.FullFilename, ht.DetailId, true);
                }
                return returnList;
            }
        }

        public void InvokeSelectColumns()
        {
            // Runs the column dialog handler with no sender, as if the menu item had been clicked.
            SelectColumns_OnClick(null, new RadRoutedEventArgs());
        }

        public IEnumerable<HeliumAlbum> SelectedAlbums { get; }
        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        private void LoadColumns()
        {
            try
            {
                // Without a saved file the columns from markup stay as they are. Any failure to
                // read or parse the file is swallowed and the grid is left unchanged.
                if (!System.IO.File.Exists(TalrofenHelpers.AlbumDetailsColumnsFile)) return;
                var fileData = System.IO.File.ReadAllText(TalrofenHelpers.AlbumDetailsColumnsFile);

                var cols = JsonConvert.DeserializeObject<List<ColumnItem>>(fileData);

                GeneralAppHelpers.SetColumns(cols, RadGridView, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Columns are reindexed before being written as indented JSON, replacing the whole file.
        /// File errors are not caught here.
        /// </summary>
        private void SaveColumns()
        {
            var cols = GeneralAppHelpers.GetColumns(RadGridView, true);
            GeneralAppHelpers.ReindexColumns(cols);

            var colsJson = JsonConvert.SerializeObject(cols, Formatting.Indented);
            System.IO.File.WriteAllText(TalrofenHelpers.AlbumDetailsColumnsFile, colsJson);
        }

        private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The current layout is saved first, so the file and the dialog both start from what
            // is on screen. On OK the result is applied and saved again; on cancel the file keeps
            // the layout saved here.
            SaveColumns();

            var columns = new SelectColumns();
            columns.Populate(GeneralAppHelpers.GetColumns(RadGridView, true), true);
            columns.ShowDialog();
            if (columns.DialogResult == true)
            {
                var result = columns.GetResult();
                GeneralAppHelpers.SetColumns(result, RadGridView, false);
                SaveColumns();
            }
        }

        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            var clickedRow = RadContextMenu.GetClickedElement<GridViewRow>();
            // Marking the event handled stops the menu opening when the click was not on a row,
            // e.g. on a header or an empty area.
            if (clickedRow == null) e.Handled = true;
        }

        private void RadGridView_OnRowActivated(object sender, RowEventArgs e)
        {
            // Records whether a real row was activated, for the double-click handler.
            _isActivated = e.Row != null;
        }

        private bool canEditCell(string name)
        {
            // Column UniqueNames that may be edited inline; any other column refuses editing. The
            // set is rebuilt on each call.
            var canEdit = new HashSet<string>()
                {"Title", "Subtitle", "Remix", "AlbumArtist",
                    "Custom1", "Custom2", "Custom3","Custom4", "Custom5", "Custom6","Custom7", "Custom8", "Custom9","Custom10",
                    "Popularity", "Isrc", "Artist", "Album", "Rating", "Genre", "RelYear", "RecYear", "Bpm", "InitialKey",
                    "Language", "Mood", "Tempo", "Preference", "Situation", "Composer", "Lyricist", "ReleaseType","CurrentCd","TotalCds", "AlbumVersion"};
            return canEdit.Contains(name);
        }

        private void RadGridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            var cell = e.Cell;

            var canEdit = canEditCell(cell.Column.UniqueName);

            var htrack = (HeliumTrack)cell.DataContext;
            // A track with several artists cannot be edited as one cell: the multiple-artists
            // dialog opens instead, and inline editing is cancelled whether the dialog is
            // confirmed or not.
            if (cell.Column.UniqueName == "Artist")
            {
                if (htrack.Artists.Count > 1)
                {
                    var editWindow = new EditMultipleArtists();
                    var items = new MultipleArtists();
                    foreach (var item in htrack.Artists)
                    {
                        items.AddItem(item.Function, item.Name, "");
                    }
                    editWindow.MultipleArtists = items;
                    editWindow.ShowDialog();
                    if (editWindow.DialogResult == true)
                    {
                        var ab = ServiceLocator.Instance.ArtistViewBusiness;
                        items = editWindow.GetResult;
                        htrack.Artists.Clear();
                        // Each dialog entry becomes an artist item whose id is looked up by name
                        // in the artist cache.
                        for (var i = 0; i < items.Count; i++)
                        {
                            var ar = items.GetItem(i);
                            var hi = new HeliumArtistDetailItem
                            {
                                Function = ar.Command,
                                Name = ar.Artist,
                                ArtistId = ab.ArtistIdByNameFromCache(ar.Artist)
                            };
                            htrack.Artists.Add(hi);
                        }
                        // The track is flagged as edited and the grid rebound so the new artist
                        // list shows.
                        htrack.Edited = true;

                        RadGridView.Rebind();
                    }
                    canEdit = false;
                }
            }

            // Single-artist cells fall through to the whitelist check.
            e.Cancel = !canEdit;
        }

        private void RadGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            // Only committed edits are handled. Edited and HasPendingChanges are set before any
            // type-specific handling, so rating, popularity and release-type edits also count as
            // changes.
            switch (e.EditAction)
            {
                case GridViewEditAction.Commit:
                    var tr = (HeliumTrack)e.Cell.DataContext;
                    var vTag = (string)e.Cell.Column.Tag;
                    var propName = e.Cell.Column.UniqueName;

                    ObjectHelpers.SetPropValue(tr, "Edited", true);
                    _vm.HasPendingChanges = true;

                    // Only combo-box editors are written back here; other editing elements get
                    // just the two flags.
                    if (e.EditingElement is RadComboBox)
                    {
                        var cb = (RadComboBox)e.EditingElement;
                        // The text is taken from the combo's inner TextBox so typed text counts,
                        // not only a picked item; it stays empty when no TextBox is found.
                        var tb = cb.ChildrenOfType<TextBox>().FirstOrDefault();
                        var text = string.Empty;
                        if (tb != null) text = tb.Text;

                        // The column Tag marks special columns. Rating and popularity store the
                        // combo's SelectedIndex converted by the Upsize helpers, and return before
                        // the text handling below.
                        if (vTag == "TE_RATING")
                        {
                            tr.Rating = TalrofenHelpers.UpsizeRating(cb.SelectedIndex);
                            return;
                        }

                        if (vTag == "TE_POPULARITY")
                        {
                            tr.Obscure = TalrofenHelpers.UpsizeObscure(cb.SelectedIndex);
                            return;
                        }

                        if (vTag == "TE_RELEASETYPE")
                        {
                            var comboitem = (AteReltypeItem)cb.SelectionBoxItem;
                            // The release type is read from the selected item and converted
                            // through byte into ReleaseTypes.
                            tr.ReleaseType = (ReleaseTypes)(byte)comboitem.ReleaseType;
                            return;
                        }

                        // When the capitalizer is on, the text is processed with the
                        // capitalization mode configured for this column's Tag before it is
                        // stored.
                        if (HeliumGlobal.Instance.CapitalizerActive)
                        {
                            var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                            var capmod =
                                CapitalizationFieldSettings.Instance.GetCapitalizationType(vTag);
                            text = capitalizer.Process(text, capmod);
                        }

                        // The text is stored into the property named by the column's UniqueName;
                        // Artist and Genre then rebuild their structured lists to match.
                        ObjectHelpers.SetPropValue(tr, propName, text);


                        if (propName == "Artist")
                        {
                            // Each artist edit replaces the list with one entry. A name missing
                            // from the artist cache gets ArtistId -1.
                            tr.Artist = text;
                            var artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
                            var artist = artistViewBusiness.GetArtistByNameFromCache(text);
                            if (artist != null)
                            {
                                tr.Artists.Clear();
                                tr.Artists.Add(new HeliumArtistDetailItem
                                {
                                    ArtistId = artist.ArtistId,
                                    Name = text
                                });
                            }
                            else
                            {
                                tr.Artists.Clear();
                                tr.Artists.Add(new HeliumArtistDetailItem
                                {
                                    ArtistId = -1,
                                    Name = text
                                });
                            }
                        }

                        if (propName == "Genre")
                        {
                            // An edited genre cell leaves exactly one genre, the edited text.
                            tr.Genres.Clear();
                            tr.Genres.Add(text);
                        }
                    }


                    break;
            }
        }

        private void RadGridView_Pasted(object sender, RadRoutedEventArgs e)
        {
            // A paste can change several cells at once, so pending changes are flagged without
            // inspecting them.
            _vm.HasPendingChanges = true;
        }


        private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each size change restarts the 500 ms timer, so only the last size in a burst
            // triggers a render.
            if (HeliumGlobal.Instance.BackgroundPictureMode != BackgroundPictureModes.none)
            {
                _timer.Stop();
                _timer.Start();
            }
        }

        private async Task ReloadCurrentAlbum()
        {
            // Does nothing when no album is loaded; otherwise runs the full AlbumSelected reload.
            if (_vm.Album == null) return;
            await AlbumSelected(_vm.Album.AlbumId);
        }

        private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Width and order changes are saved immediately, so the layout survives the next load.
            SaveColumns();
        }

        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            SaveColumns();
        }

        /// <summary>
        /// Shows the track count with translated words, e.g. 12 tracks gives "12 tracks shown" in
        /// English.
        /// </summary>
        public string StatusbarText =>
            $"{_vm.Tracks.Count} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}";

        private void CopyToFolderRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            var list = _vm.SelectedFileList;
            // Files are copied only into a chosen folder. A file that cannot be copied, such as
            // one whose name already exists there, is skipped.
            if (list.FileList.Count == 0) return;

            // The dialog title is translated. Each file keeps its own name inside the chosen
            // folder.
            var fd = new WPFFolderBrowser.WPFFolderBrowserDialog(TranslationHelper.GetString("SelectFolder"));
            var result = fd.ShowDialog();
            if (result == true)
            {
                foreach (var item in list.FileList)
                {
                    var filename = System.IO.Path.GetFileName(item.Filename);
                    var newfilename = System.IO.Path.Combine(fd.FileName, filename);
                    try
                    {
                        System.IO.File.Copy(item.Filename, newfilename);
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
        {
            // Each newly loaded review document gets the page font as its default span font.
            BioRadRichTextBox.Document.Style.SpanProperties.FontFamily = new FontFamily(FontFamilyName);
        }

        /// <summary>
        /// Gives hyperlinks an RGB 0,122,204 colour and underline, then applies that style to every
        /// hyperlink range. Undo history is off during the change so it does not become an undoable
        /// step, and the selection used to reach each link is cleared afterwards.
        /// </summary>
        private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
        {

            var linkStyle = e.Document.StyleRepository[RadDocumentDefaultStyles.HyperlinkStyleName];
            linkStyle.SpanProperties.ForeColor = Color.FromRgb(0, 122, 204);
            linkStyle.SpanProperties.UnderlineColor = Color.FromRgb(0, 122, 204);

            var links = e.Document.EnumerateChildrenOfType<HyperlinkRangeStart>();
            var editor = new RadDocumentEditor(e.Document);
            editor.Document.History.IsEnabled = false;

            foreach (var link in links)
            {
                e.Document.Selection.SelectAnnotationRange(link);
                editor.ChangeStyleName(RadDocumentDefaultStyles.HyperlinkStyleName);
            }

            e.Document.Selection.Clear();
            editor.Document.History.IsEnabled = true;
        }

        /// <summary>
        /// Sets the page font and selected palette colour as document defaults, then clears the
        /// explicit font on every span so the text inherits the default. It runs in the constructor
        /// and through UpdateAlbumReviewAction.
        /// </summary>
        private void RebindDocument()
        {
            BioRadRichTextBox.Document.Style.SpanProperties.FontFamily = new FontFamily(FontFamilyName);
            BioRadRichTextBox.Document.Style.SpanProperties.ForeColor =
                VisualStudio2013Palette.Palette.SelectedColor;

            foreach (Span span in BioRadRichTextBox.Document.EnumerateChildrenOfType<Span>())
            {
                span.GetStyleProperty(Span.FontFamilyProperty).ClearValue();
            }

            BioRadRichTextBox.UpdateEditorLayout();
        }



        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A new quick-tag width is stored globally and broadcast with the active view type.
            // Comparing with the stored width first prevents re-broadcasting a width that is
            // already stored.
            if (QtColumnDef.ActualWidth != HeliumGlobal.Instance.MyComputerQtWidth)
            {
                HeliumGlobal.Instance.MyComputerQtWidth = QtColumnDef.ActualWidth;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.QtResized, (int)GeneralAppHelpers.ActiveViewType);
            }
        }

        /// <summary>
        /// With change true the shared hidden flag is flipped first. Hidden collapses the splitter
        /// and pane to width 0; shown restores the stored width, falling back to 256 when it is 1
        /// or less, e.g. a stored 0 becomes 256.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            if (change) HeliumGlobal.Instance.MyComputerQtHidden = !HeliumGlobal.Instance.MyComputerQtHidden;

            if (HeliumGlobal.Instance.MyComputerQtHidden == true)
            {
                GridSplitter.Width = 0;
                QtColumnDef.Width = new GridLength(0);
                GridSplitter.Visibility = Visibility.Collapsed;
                LeftPane.Visibility = Visibility.Collapsed;
            }
            else
            {
                GridSplitter.Width = 5;
                var width = HeliumGlobal.Instance.MyComputerQtWidth;
                if (width <= 1) width = 256;
                QtColumnDef.Width = new GridLength(width);
                GridSplitter.Visibility = Visibility.Visible;
                LeftPane.Visibility = Visibility.Visible;
            }
        }

        private void RadGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // The selection is copied into one list for both the view model and the quick-tag
            // control; the control is enabled only while at least one track is selected.
            var selectedTracks = new List<HeliumTrack>();

            foreach (var item in RadGridView.SelectedItems)
            {
                selectedTracks.Add((HeliumTrack)item);
            }

            if (!_vm.KeepSelection)
                _selectedItems = RadGridView.SelectedItems.Select(x => ((HeliumTrack)x).FullFilename).ToList();

            _vm.SelectedTracks = selectedTracks;
            QuickTagUserControl.SelectedTracks = selectedTracks;

            QuickTagUserControl.EnableControl(selectedTracks.Any());
        }

        private void RadGridView_OnDataLoaded(object sender, EventArgs e)
        {
            // Reselects each remembered file by matching FullFilename against the first track with
            // that name; files no longer in the album are skipped. These changes pass through
            // OnSelectionChanged and update _selectedItems to the reselected set.
            if (_selectedItems != null && _selectedItems.Count > 0)
            {
                RadGridView.SelectedItems.Clear();

                foreach (var item in _selectedItems)
                {
                    var selTrack = _vm.Tracks.FirstOrDefault(x => x.FullFilename == item);
                    if (selTrack != null) RadGridView.SelectedItems.Add(selTrack);
                }


                // The grid takes focus and the first selected track becomes the current item, so
                // keyboard navigation starts from it.
                RadGridView.Focus();
                if (RadGridView.SelectedItems.Any())
                {
                    RadGridView.CurrentItem = RadGridView.SelectedItems[0];
                }
            }
        }
    }
}
