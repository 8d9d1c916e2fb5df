/*
 * Shows the albums similar to one given album in the listbox lb, with a debounced text filter,
 * rating, favourite, year and release-type filters, keyboard shortcuts and dragging an album's
 * tracks out. The page uses the application-wide AlbumViewModel resource, so filter and selection
 * state set here lives on that shared instance. RefreshSimilarData loads the similar set for an
 * album id. After that, the filter handlers and OnEvent re-run RefreshWithFilterSimilar, and the
 * page rebinds lb to _vm.Albums. Selection flows from lb into _vm.SelectedAlbum, which drag start
 * reads, while double-click and Enter read lb.SelectedItem directly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Helpers;

using Helium.App.ViewModels;
using Helium.Models;
using ZalreLia.Abstractions.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for SimilarAlbumsPage.xaml
    /// </summary>
    public partial class SimilarAlbumsPage : Page, IRefresh, ISelectFile, ISelectionPropagator, IEventListener, IStatusbar
    {
        /// <summary>
        /// Fetched from application resources rather than created here, so any other code reading
        /// the "AlbumViewModel" key gets this same instance and its state.
        /// </summary>
        private readonly AlbumViewModel _vm;
        /// <summary>
        /// Debounces the filter box: each qualifying keystroke restarts it, so the filter is
        /// applied only after 650 ms without typing.
        /// </summary>
        private readonly DispatcherTimer _timer;

        public SimilarAlbumsPage()
        {
            InitializeComponent();

            // This is a process-wide static switch, so it limits binding trace output for every
            // binding in the application, not only this page.
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level = System.Diagnostics.SourceLevels.Critical;

            _vm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            // The first argument is null here; RefreshSimilarData later calls BindInterfaces again
            // with this page in both positions.
            _vm.BindInterfaces(null, this);

            var thumbnailTemplate = FindResource("AlbumThumbnailTemplate") as DataTemplate;
            var itemsPanelTemplate = FindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

            lb.ItemsPanel = itemsPanelTemplate;
            lb.ItemTemplate = thumbnailTemplate;

            _timer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(650)};
            _timer.Tick += OnTimerTick;

            DataContext = _vm;

            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            // Each rating change is written straight into the view model's RatingFilter.
            Rating.OnRatingChanged += (sender, args) => { _vm.RatingFilter = Rating.Value; };

            bindShortCuts();

            // Drag start and drag feedback for lb are routed to the handlers below, which delegate
            // to GeneralAppHelpers.
            DragDropManager.AddDragInitializeHandler(lb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lb, OnGiveFeedback);
        }

        /// <summary>
        /// This relies on _vm.SelectedAlbum being set already, which Lb_OnSelectionChanged does.
        /// With no album selected the drag is cancelled.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            if (_vm.SelectedAlbum == null)
            {
                e.Cancel = true;
                return;
            }
            // The tracks are looked up by album id only when a drag starts, and ToList
            // materialises them before they go to the helper.
            var biz = ServiceLocator.Instance.AlbumViewBusiness;
            var tracks = biz.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
            GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        private void bindShortCuts()
        {
            // Maps configurable key commands to view model commands on lb; OnEvent calls this
            // again on OptionsUpdated, so changed key settings take effect without reopening the
            // page.
            var keyMappings = new System.Collections.Generic.Dictionary<Models.Types.AvailableKeyCommands, RelayCommand>
            {
                {Models.Types.AvailableKeyCommands.Tags_Edit, _vm.TagEditorCommand },
                {Models.Types.AvailableKeyCommands.Tags_ReviewChanges, _vm.AteCommand},
                {Models.Types.AvailableKeyCommands.Tags_EditWithDefault, _vm.DefaultTagEditorCommand},
                {Models.Types.AvailableKeyCommands.Player_PlayNow, _vm.PlayCommand},
                { Models.Types.AvailableKeyCommands.Player_InsertAsNext,_vm.EnqueueNextCommand},
                { Models.Types.AvailableKeyCommands.Player_InsertAsLast,_vm.EnqueueLastCommand},
            };
            KeyMapper.MapCommandToKeys(lb, keyMappings);
        }

        private void SetScrollMode()
        {
            // When the raw RenderCapability.Tier value is 1 or less, the listbox's inner
            // ScrollViewer is switched to deferred scrolling, where content moves only when the
            // thumb is released; in both cases the tier value is logged.
            var tier = RenderCapability.Tier;
            var log = ServiceLocator.Instance.Log;
            log.SetClassName("AlbumView");

            if (tier <= 1)
            {
                var scrollViewer = Helpers.Extenstions.GetDescendantByType<ScrollViewer>(lb);
                // The descendant search can return null if lb's template has not been applied yet,
                // in which case deferred scrolling is silently skipped.
                if (scrollViewer != null) scrollViewer.IsDeferredScrollingEnabled = true;
                log.Info("No hw acc: " + tier);
                return;
            }

            log.Info("Has hw acc: " + tier);
        }

        public void SetNeedsRefresh()
        {
        }

        /// <summary>
        /// Marks this view as active, attaches the double-click handler and tells listeners the
        /// view changed.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.ActiveViewType = Types.ViewTypes.SimilarAlbums;
            lb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

            EventBroadcaster.Instance.BroadcastEvent(Types.EventTypes.ViewChanged);
        }

        private void AlbumViewPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // A fresh delegate still removes the one added in Page_Loaded, because delegates with
            // the same target and method compare equal.
            lb.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }

        #region ----------- Shared stuff ---------------

        private void ShowSelectedAlbum()
        {
            // Nothing selected returns early; otherwise the album's detail view is opened by its
            // id.
            HeliumAlbum album = (HeliumAlbum)lb.SelectedItem;
            if (album == null) return;

            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (lb.SelectedItem != null) ShowSelectedAlbum();
        }
        #endregion
        #region ------- FILTERING ------------

        /// <summary>
        /// Reapplies the view model's filter and rebinds lb, then reapplies the scroll mode because
        /// the items source changed.
        /// </summary>
        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilterSimilar();
            lb.ItemsSource = _vm.Albums;
            SetScrollMode();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes each tick fire once per burst of typing.
            _timer.Stop();

            // Skips redundant work: with "abc" already applied, typing "d" then backspace within
            // 650 ms leaves "abc", which equals FilterString, so nothing refreshes.
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text of three or more characters is debounced through the timer; shorter text clears
            // an active filter at once, e.g. deleting from "abc" to "ab" empties FilterString and
            // shows the unfiltered list.
            if (FilterTextBox.Text.Length >= 3)
            {
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                if (_vm.FilterString != string.Empty)
                {
                    _vm.FilterString = string.Empty;
                    RefreshWithFilter();
                }
            }
        }
        #endregion
        #region ----------------- IRefresh---------------
        public async Task Rebind()
        {
            // BlockRefresh is set before the awaited reload and is not cleared here.
            _vm.BlockRefresh = true;
            await _vm.Refresh(true);
            lb.ItemsSource = _vm.Albums;
            SetScrollMode();
        }

        public void RefreshData()
        {
            // Rebinds to the current Albums without reloading anything.
            lb.ItemsSource = _vm.Albums;
            SetScrollMode();
        }
        #endregion

        #region -------- ISelectFile --------

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }
        #endregion

        #region --------- ISelectionPropagator ------------
        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Becomes null when the selection is cleared, which makes OnDragInit cancel drags.
            _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        }
        #endregion
        #region ------------ SIMILAR ALBUMS ---------------

        public void PerformProgrammaticSelect(int id)
        {
            // Linear scan where the first album with a matching id is selected; if no id matches,
            // the selection is left unchanged.
            foreach (var obj in lb.Items)
            {
                var item = (HeliumAlbum)obj;

                if (item.AlbumId != id) continue;
                lb.SelectedItem = obj;
                break;
            }
        }

        #endregion

        #region ---------- INTERFACE IMPLEMENTATION  ----------------

        public void ResetFilter(bool refreshData = true)
        {
            // Returns without resetting anything while the year list is not loaded yet; afterwards
            // Years and ReleaseTypes must each hold at least one entry, because index 0 is read.
            if (_vm.Years == null) return;

            // The individual filter changes are made under BlockRefresh, then the flag is cleared
            // and one explicit RefreshWithFilterSimilar runs.
            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;

            FilterTextBox.Text = string.Empty;
            _vm.SelectedYear = _vm.Years[0];
            _vm.SelectedReleaseType = _vm.ReleaseTypes[0];
            _vm.BlockRefresh = false;
            _vm.RefreshWithFilterSimilar();
        }
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            ResetFilter();
        }
        #endregion

        public void OnEvent(Types.EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            // The int value carries the year or the release type, depending on the event;
            // GenreSelected is accepted but does nothing on this page.
            switch (eventType)
            {
                case Types.EventTypes.YearSelected:
                    _vm.SetFilterYear(value);
                    break;
                case Types.EventTypes.GenreSelected:
                    break;
                // Rating, favourite and deletion changes can alter which albums pass the filter,
                // so the filtered similar set is recomputed.
                case Types.EventTypes.RatingChanged:
                case Types.EventTypes.AlbumFavouriteChanged:
                case Types.EventTypes.AlbumDeleted:
                    _vm.RefreshWithFilterSimilar();
                    break;
                case Types.EventTypes.ReleaseTypeSelected:
                    _vm.SetFilterReleaseType((ReleaseTypes)value);
                    break;
                case Types.EventTypes.RedrawAlbumView:
                    // Only redraws the existing items; the view model is not queried.
                    lb.Items.Refresh();
                    break;
                case Types.EventTypes.OptionsUpdated:
                    bindShortCuts();
                    break;

            }
        }

        private void lb_KeyDown(object sender, KeyEventArgs e)
        {
            // True only when none of Ctrl, Alt, Shift or Windows is held, so Shift+Enter, for
            // example, is left to other handlers.
            var noMod = (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                           (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt &&
                           (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift &&
                           (Keyboard.Modifiers & ModifierKeys.Windows) != ModifierKeys.Windows;

            if (e.Key == Key.Return && noMod)
            {
                // Marking the event handled stops Enter from being processed further after the
                // details open.
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }

        public async Task RefreshSimilarData(int albumId)
        {
            // The order matters: interfaces are bound and refresh blocked, the id is set and the
            // similar set is awaited, then lb is rebound before ResetFilter clears filters left
            // over from a previous album.
            _vm.BindInterfaces(this, this);
            _vm.BlockRefresh = true;
            _vm.SimilarAlbumId = albumId;
            await _vm.RefreshSimilarAlbums();
            lb.ItemsSource = _vm.Albums;
            SetScrollMode();
            ResetFilter(false);
            // ResetFilter has already cleared BlockRefresh; this leaves it false in either case.
            _vm.BlockRefresh = false;
        }
        public Helium.Models.Helpers.IMFileList SelectedFiles => _vm.SelectedFiles;

        /// <summary>
        /// With 12 albums and English strings this reads as "12 albums shown".
        /// </summary>
        public string StatusbarText => $"{_vm.Albums.Count} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";
    }

}
