/*
 * Shows a list of albums similar to a given album, backed by the AlbumViewModel kept in
 * application resources. RefreshSimilarData loads the similar set for an album id and binds the
 * list lb to the view model's Albums collection. Filter text, rating, favourite, year and release
 * type changes then narrow that set through RefreshWithFilterSimilar, and typed filter text is
 * debounced by a one-shot DispatcherTimer. Events from the shared aggregator, once
 * SubscribeToEvents has been called, trigger refreshes, shortcut rebinding or a context menu
 * rebuild. BlockRefresh on the view model is raised while several filter values are reset
 * together, then cleared before one explicit refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.App.Features.ContextMenuDesigner;
using Helium.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// Interaction logic for SimilarAlbumsUserControl.xaml
    /// </summary>
    public partial class SimilarAlbumsUserControl :
        IRefresh,
        ISelectFile,
        ISelectionPropagator,
        IStatusbar,
        IContentUnloader,
        IEventAwareControl
    {
        #region Fields

        /// <summary>
        /// Taken from application resources by key, so every reader of that key gets this same view
        /// model object.
        /// </summary>
        readonly AlbumViewModel _vm;
        /// <summary>
        /// Debounce timer for the filter box; each keystroke restarts it and OnTimerTick stops it,
        /// so it fires at most once per pause in typing.
        /// </summary>
        readonly DispatcherTimer _timer;

        static IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;

        #endregion Fields

        #region Constructor

        public SimilarAlbumsUserControl()
        {
            InitializeComponent();

            // BindInterfaces gets only this control as its second argument here;
            // RefreshSimilarData later binds it again with the control in both positions.
            this._vm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            this._vm?.BindInterfaces(null, this);

            // TryFindResource returns null for a missing key, so the list then keeps its default
            // item rendering and panel.
            var thumbTemplate =
                this.TryFindResource("AlbumThumbnailTemplate") as DataTemplate;

            var itemsPanel =
                this.TryFindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

            this.lb.ItemsPanel = itemsPanel;
            this.lb.ItemTemplate = thumbTemplate;

            // 650 ms is the quiet period after the last keystroke before filter text is applied.
            this._timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(650),
            };

            this._timer.Tick += this.OnTimerTick;

            this.DataContext = this._vm;

            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            // The rating control writes its value straight into the view model's RatingFilter.
            this.Rating.OnRatingChanged += (_, _) =>
                {
                    this._vm.RatingFilter = this.Rating.Value;
                };

            this.BindShortCuts();
            this.RebuildContextMenu();

            // Dragging from the list carries the selected album's tracks (OnDragInit); drag
            // feedback goes to the shared helper.
            DragDropManager.AddDragInitializeHandler(this.lb, this.OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(this.lb, OnGiveFeedback);
        }

        #endregion Constructor

        #region Interface IEventAwareControl

        /// <summary>
        /// Builds the album menu from its menu file and attaches it to the list; it also runs when
        /// AlbumViewContextMenuChangedEvent arrives, so menu edits apply without recreating the
        /// control.
        /// </summary>
        void RebuildContextMenu()
        {
            var menu = Features.ContextMenuDesigner.ContextMenuBuilder.Build(
                Models.Helpers.TalrofenHelpers.AlbumContextMenuFile,
                this._vm.ContextMenuHandlerCommand,
                Features.ContextMenuDesigner.ContextMenuTypes.AlbumView,
                this.AlbumMenuOpeningAction);

            RadContextMenu.SetContextMenu(this.lb, menu);
        }

        /// <summary>
        /// Runs as the menu opens: items are enabled for the album selected at that moment, and its
        /// id is stamped on the menu so the chosen action targets that album.
        /// </summary>
        void AlbumMenuOpeningAction(RadContextMenu menu)
        {
            Features.ContextMenuDesigner.ContextMenuBuilder.EnableAlbumItems(
                menu,
                this._vm.ContextMenuHandlerCommand,
                this._vm.SelectedAlbumId,
                true,
                false);

            menu.StampAlbumId(this._vm.SelectedAlbumId);
        }

        /// <summary>
        /// The constructor does not subscribe, so the host must call this for any of the OnEvent
        /// handlers to run.
        /// </summary>
        public void SubscribeToEvents()
        {
            EventAggregator.Subscribe<AlbumFavouriteChangedEvent>(this.OnAlbumFavouriteChanged);
            EventAggregator.Subscribe<ReleaseTypeSelectedEvent>(this.OnReleaseTypeSelected);
            EventAggregator.Subscribe<RatingChangedEvent>(this.OnRatingChanged);
            EventAggregator.Subscribe<OptionsUpdatedEvent>(this.OnOptionsUpdated);
            EventAggregator.Subscribe<AlbumDeletedEvent>(this.OnAlbumDeleted);
            EventAggregator.Subscribe<AlbumsDeletedEvent>(this.OnAlbumsDeleted);
            EventAggregator.Subscribe<RedrawAlbumViewEvent>(this.OnRedrawAlbumView);
            EventAggregator.Subscribe<YearSelectedEvent>(this.OnYearSelected);
            EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(this.OnAlbumViewContextMenuChanged);
        }

        void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent _)
        {
            this.RebuildContextMenu();
        }

        #endregion Interface IEventAwareControl

        #region EventHandler

        /// <summary>
        /// Builds the drag payload from the selected album's tracks, labelled with album and artist
        /// name. Any exception, including the null access when nothing is selected, is logged as a
        /// warning and this handler sets up no drag data.
        /// </summary>
        void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            try
            {
                var list = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(this._vm.SelectedAlbum.AlbumId);
                GeneralAppHelpers.OnDragInit(e, list.ToList(), this._vm.SelectedAlbum.AlbumNameWithArtist);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("OnDragInti: " + ex.Message);
            }
        }

        static void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        /// <summary>
        /// Existing bindings are cleared first so a repeat call after OptionsUpdatedEvent does not
        /// stack old and new shortcuts.
        /// </summary>
        void BindShortCuts()
        {
            this.lb.InputBindings.Clear();
            this._vm.BindShortcuts(this.lb);
        }

        /// <summary>
        /// If the render tier check passes, deferred scrolling makes the list redraw only when the
        /// scroll thumb is released. If the ScrollViewer is not found in the visual tree yet,
        /// nothing changes.
        /// </summary>
        void SetScrollMode()
        {
            // on underpowered pcs smooth scrolling can get bad
            if (RenderCapability.Tier <= 1)
            {
                var scrollViewer = this.lb.GetDescendantByType<ScrollViewer>();
                if (scrollViewer == null)
                {
                    return;
                }
                scrollViewer.IsDeferredScrollingEnabled = true;
            }
        }

        /// <summary>
        /// Marks albums as the active view and announces the change. The double-click handler is
        /// attached here and detached on unload.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.Albums;
            this.lb.AddHandler(ListBox.MouseDoubleClickEvent, new RoutedEventHandler(this.OnMouseDoubleClick));
            EventAggregator.Publish(new ViewChangedEvent());
        }

        void AlbumViewPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in Page_Loaded and repeated load/unload cycles do not
            // stack handlers.
            this.lb.RemoveHandler(ListBox.MouseDoubleClickEvent, new RoutedEventHandler(this.OnMouseDoubleClick));
        }

        /// <summary>
        /// Opens the main window's album details for the current list selection; no selection does
        /// nothing.
        /// </summary>
        void ShowSelectedAlbum()
        {
            var album = (HeliumAlbum)this.lb.SelectedItem;
            if (album == null)
            {
                return;
            }

            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (this.lb.SelectedItem == null)
            {
                return;
            }

            this.ShowSelectedAlbum();
        }

        /// <summary>
        /// Applies the view model's filters to the similar set, then rebinds the list and reapplies
        /// the scroll mode to the new items.
        /// </summary>
        void RefreshWithFilter()
        {
            this._vm.RefreshWithFilterSimilar();
            this.lb.ItemsSource = this._vm.Albums;
            this.SetScrollMode();
        }

        /// <summary>
        /// Stops first so each restart yields one tick. Refresh only when the text differs from the
        /// applied filter: typing "abc", "abcd", then backspacing to "abc" within 650 ms with "abc"
        /// already applied causes no refresh.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            this._timer.Stop();
            if (this.FilterTextBox.Text != this._vm.FilterString)
            {
                this._vm.FilterString = this.FilterTextBox.Text;
                this.RefreshWithFilter();
            }
        }

        /// <summary>
        /// With three or more characters the timer restarts and filtering waits for a pause.
        /// Shorter text clears the filter at once, but only if one was set. For example, deleting
        /// from "abc" to "ab" with "abc" applied empties the filter and refreshes immediately.
        /// </summary>
        void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.FilterTextBox.Text.Length >= 3)
            {
                this._timer.Stop();
                this._timer.Start();
                return;
            }

            if (this._vm.FilterString != string.Empty)
            {
                this._vm.FilterString = string.Empty;
                this.RefreshWithFilter();
            }
        }

        #endregion EventHandler

        #region Interface IRefresh

        /// <summary>
        /// Rebinds the list to the current Albums without running the filters again.
        /// </summary>
        public void RefreshData()
        {
            this.lb.ItemsSource = this._vm.Albums;
            this.SetScrollMode();
        }

        #endregion Interface IRefresh

        #region Interface ISelectFile

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        #endregion Interface ISelectFile

        #region Interface ISelectionPropagator

        /// <summary>
        /// The cast assumes every list item is a HeliumAlbum; a cleared selection sets
        /// SelectedAlbum to null.
        /// </summary>
        void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._vm.SelectedAlbum = (HeliumAlbum)this.lb.SelectedItem;
        }

        /// <summary>
        /// Linear scan that selects the first album with the id; no match leaves the selection as
        /// it was.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            foreach (HeliumAlbum album in this.lb.Items)
            {
                if (album.AlbumId == id)
                {
                    this.lb.SelectedItem = album;
                    break;
                }
            }
        }

        #endregion Interface ISelectionPropagator

        /// <summary>
        /// Returns early until Years has been loaded. Index 0 of Years and of ReleaseTypes serves
        /// as the reset value.
        /// </summary>
        public void ResetFilter()
        {
            if (this._vm.Years == null)
            {
                return;
            }

            this._vm.BlockRefresh = true;

            this.Rating.Value = 0;
            this._vm.IsFavourite = false;

            this._vm.RatingFilter = 0;
            // Clearing the text raises FilterTextBox_TextChanged, which empties the view model's
            // FilterString if it was set.
            this.FilterTextBox.Text = string.Empty;

            this._vm.SelectedYear = this._vm.Years[0];
            this._vm.SelectedReleaseType = this._vm.ReleaseTypes[0];

            this._vm.BlockRefresh = false;
            // One refresh runs after every filter value is reset, rather than one per changed
            // value.
            this._vm.RefreshWithFilterSimilar();
        }

        void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            this.ResetFilter();
        }

        /// <summary>
        /// Only a plain Enter opens album details. With Ctrl, Alt, Shift or Windows held, the key
        /// is left for other bindings. Handling it stops further routing of the key.
        /// </summary>
        void Lb_KeyDown(object sender, KeyEventArgs e)
        {
            var withModifier =
                (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            if (e.Key == Key.Enter && !withModifier)
            {
                e.Handled = true;
                this.ShowSelectedAlbum();
            }
        }

        /// <summary>
        /// The order matters: the similar set is loaded and bound before ResetFilter. ResetFilter
        /// clears BlockRefresh and runs the filtered refresh itself, so the new set appears with
        /// all filters at their defaults.
        /// </summary>
        public async Task RefreshSimilarData(int albumId)
        {
            this._vm.BindInterfaces(this, this);

            this._vm.BlockRefresh = true;

            this._vm.SimilarAlbumId = albumId;

            await this._vm.RefreshSimilarAlbums();

            this.lb.ItemsSource = this._vm.Albums;
            this.SetScrollMode();
            this.ResetFilter();

            this._vm.BlockRefresh = false;
        }

        public async Task<IMFileList> SelectedFilesAsync()
        {
            return await this._vm.SelectedFilesAsync();
        }

        /// <summary>
        /// Reads as the album count followed by two translated words, e.g. 12 and the "albums" and
        /// "shown" strings.
        /// </summary>
        public string StatusbarText => $"{this._vm.Albums.Count} {TranslationHelper.GetString("AlbumsLower")} {TranslationHelper.GetString("ShownLower")}";

        /// <summary>
        /// Empties the view model's collection, which also empties the list bound to it.
        /// </summary>
        public void UnloadContent()
        {
            this._vm.Albums.Clear();
        }

        /// <summary>
        /// Maps the clicked item's Tag to a view model command for the selected album. Tags 6 and
        /// 24 map to null and 23 has no entry. The command is run inside HandleAlbumMenu.
        /// </summary>
        async void MenuClickHandler(object sender, RadRoutedEventArgs e)
        {
            var tagMap = new Dictionary<int, RelayCommand>
            {
                { 0, this._vm.EnqueueNextCommand },
                { 1, this._vm.EnqueueLastCommand },
                { 2, this._vm.AteCommand },
                { 3, this._vm.ChangePictureCommand },
                { 4, this._vm.ViewOriginalCommand },
                { 5, this._vm.DeleteCommand },
                { 6, null },
                { 7, this._vm.AddToPlaylistCommand },
                { 8, this._vm.DownloadAlbumPictureCommand },
                { 9, this._vm.BrowseFolderInMeCommand },
                { 10, this._vm.ClearPictureCommand },
                { 11, this._vm.RenameAlbumCommand },
                { 12, this._vm.SaveAlbumPictureToTagsCommand },
                { 13, this._vm.NewCollectionCommand },
                { 14, this._vm.EditReviewCommand },
                { 15, this._vm.ToggleMultiselectCommand },
                { 16, this._vm.SelectAllCommand },
                { 17, this._vm.SelectNoneCommand },
                { 18, this._vm.LoadAlbumPictureFromTagsCommand },
                { 19, this._vm.AssignAlbumToVolumeCommand },
                { 20, this._vm.ResetAlbumVolumeCommand },
                { 21, this._vm.FileSyncCommand },
                { 22, this._vm.ExecScriptCommand },
                { 24, null },
            };
            var id = this._vm.SelectedAlbum.AlbumId;
            await GeneralAppHelpers.HandleAlbumMenu(((FrameworkElement)sender).Tag, id, tagMap);
        }

        #region OnEvent

        /// <summary>
        /// Favourite changes, rating changes and deletions all re-run the similar-album filter so
        /// the list reflects them.
        /// </summary>
        void OnAlbumFavouriteChanged(AlbumFavouriteChangedEvent data)
        {
            this._vm.RefreshWithFilterSimilar();
        }

        /// <summary>
        /// Release type and year changes go through view model setters instead of a direct refresh.
        /// </summary>
        void OnReleaseTypeSelected(ReleaseTypeSelectedEvent data)
        {
            this._vm.SetFilterReleaseType(data.ReleaseType);
        }

        void OnRatingChanged(RatingChangedEvent data)
        {
            this._vm.RefreshWithFilterSimilar();
        }

        /// <summary>
        /// Shortcut settings may have changed, so the key bindings are rebuilt.
        /// </summary>
        void OnOptionsUpdated(OptionsUpdatedEvent data)
        {
            this.BindShortCuts();
        }

        void OnAlbumDeleted(AlbumDeletedEvent data)
        {
            this._vm.RefreshWithFilterSimilar();
        }

        void OnAlbumsDeleted(AlbumsDeletedEvent data)
        {
            this._vm.RefreshWithFilterSimilar();
        }

        /// <summary>
        /// Re-sorts and re-filters the current items view in place, without reloading albums.
        /// </summary>
        void OnRedrawAlbumView(RedrawAlbumViewEvent data)
        {
            ((CollectionView)this.lb.Items).Refresh();
        }

        void OnYearSelected(YearSelectedEvent data)
        {
            this._vm.SetFilterYear(data.Year);
        }

        #endregion OnEvent
    }
}
