/*
 * Shows the albums either as a grouped tree or as a flat list with a letter strip, switched by
 * SetGroupedMode. It reports picks to the host through AlbumSelectedAction for the tree and
 * SelectionConfirmed for the flat list. InitComponent has to run before most other members,
 * because it stores the parent view model, creates the tree model, builds the shared context menu
 * and subscribes to menu changes. Two dispatcher timers shape keyboard input: typed keys build a
 * prefix that selects the first matching album, and arrow keys set a navigating state that holds
 * back selections until the key is released or the timer elapses. While IsLoadingRightPane is set,
 * focus leaving the flat list for RightPaneHost is cancelled; Tab or a mouse press in that host
 * clears it.
 */
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Templates;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.App.UserControls.Views;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Helium.Models;

namespace Helium.App.UserControls
{
    public partial class SplitAlbumListUserControl : UserControl, INotifyPropertyChanged
    {
        // ---------------------------------------------------------------------------
        // Fields
        // ---------------------------------------------------------------------------

        private readonly List<WeakReference<Grid>> _activeGrids = new();
        /// <summary>
        /// Fires 650 ms after the last typed key. Its Tick closes the search, runs the lookup once
        /// more so the match is focused and confirmed, then clears the prefix.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
        /// <summary>
        /// Fallback that ends arrow navigation 1000 ms after the last arrow press if no KeyUp
        /// arrived. Every arrow press restarts it.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _navigationTimer = new() { Interval = TimeSpan.FromMilliseconds(1000) };
        /// <summary>
        /// Built by RebuildContextMenu and attached to the flat list and to each loaded item grid.
        /// It is replaced by a new instance whenever the menu definition changes.
        /// </summary>
        private RadContextMenu _sharedContextMenu;
        private AlbumViewModel _parentVm;

        /// <summary>
        /// Whichever element is stored here carries this control's PreviewMouseDown handler.
        /// </summary>
        private UIElement _rightPaneHost;
        private bool _isLoadingRightPane;
        /// <summary>
        /// Set on GotFocus and cleared by LostFocus or by the first PreviewKeyDown. Its only effect
        /// is that the first key after focus is logged.
        /// </summary>
        private bool _listBoxHadFocus;
        /// <summary>
        /// Prefix built by PreviewKeyDown. It is cleared by the keyboard timer tick, by arrow keys
        /// and by ScrollToLetter.
        /// </summary>
        private string KeyboardSearchExpr { get; set; } = string.Empty;

        // ---------------------------------------------------------------------------
        // Public properties
        // ---------------------------------------------------------------------------

        public AlbumViewModel ParentVm
        {
            get => _parentVm;
            private set
            {
                // Reassigning the same instance, as UpdateSource may do, raises no
                // PropertyChanged.
                if (_parentVm == value) return;
                _parentVm = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ParentVm)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked when an album is selected in the grouped tree.
        /// </summary>
        public Action<int, bool> AlbumSelectedAction { get; set; }

        /// <summary>
        /// Populated tree model, created in InitComponent and then set as DataContext.
        /// UpdateSource, UpdateGroupingFromSettings and GetAlbumPathByGrouping rely on it, so they
        /// need InitComponent first.
        /// </summary>
        private GroupedAlbumViewModel Vm { get; set; }

        /// <summary>
        /// Album the context menu last opened for. It is set by AlbumMenuOpeningAction and handed
        /// to the menu click handler.
        /// </summary>
        private HeliumAlbum ActiveAlbumX { get; set; }

        /// <summary>
        /// Raised when an album in the flat list is confirmed by the user.
        /// </summary>
        public event Action<HeliumAlbum> SelectionConfirmed;

        /// <summary>
        /// Raised when Tab is pressed in the tree or the flat list.
        /// </summary>
        public event Action TabRequested;

        /// <summary>
        /// Element hosting the right pane. A mouse press inside it ends right-pane loading.
        /// </summary>
        public UIElement RightPaneHost
        {
            get => _rightPaneHost;
            set
            {
                if (_rightPaneHost == value) return;

                // Unhooks the previous host so a replaced element no longer ends right-pane
                // loading.
                if (_rightPaneHost != null)
                    _rightPaneHost.PreviewMouseDown -= RightPaneHost_OnPreviewMouseDown;

                _rightPaneHost = value;

                if (_rightPaneHost != null)
                    _rightPaneHost.PreviewMouseDown += RightPaneHost_OnPreviewMouseDown;
            }
        }

        /// <summary>
        /// True while the right pane is loading. While set, keyboard focus is kept
        /// from moving out of the flat list into the right pane.
        /// </summary>
        public bool IsLoadingRightPane
        {
            get => _isLoadingRightPane;
            set
            {
                if (_isLoadingRightPane == value) return;
                _isLoadingRightPane = value;
                Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: IsLoadingRightPane={value}");
            }
        }

        private void RightPaneHost_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press inside the right pane means the user went there, so focus is no longer held
            // in the flat list.
            if (IsLoadingRightPane)
                IsLoadingRightPane = false;
        }

        // ---------------------------------------------------------------------------
        // Public API
        // ---------------------------------------------------------------------------

        public void ScrollToLetter(string letter)
        {
            // Returns without effect on an empty letter, on a missing album list, or in grouped
            // mode where the flat list is hidden.
            if (string.IsNullOrEmpty(letter))
                return;

            if (ParentVm?.Albums == null)
                return;

            if (FlatAlbumsListBox.Visibility != Visibility.Visible)
                return;

            var template = HeliumGlobal.Instance.AlbumViewTemplate;
            HeliumAlbum match;

            // UseSortOrder picks the sort-order strings over display strings, and SortField1 picks
            // artist over album name. For example, with Artist sorting, UseSortOrder off and
            // letter "b", the result is the first album in ParentVm.Albums whose AlbumArtist
            // starts with "b" or "B" (invariant culture, case ignored).
            if (HeliumGlobal.Instance.UseSortOrder)
            {
                match = template.SortField1 == AlbumViewSortFields.Artist
                    ? ParentVm.Albums.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase))
                    : ParentVm.Albums.FirstOrDefault(x => x.AlbumSortOrder.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                match = template.SortField1 == AlbumViewSortFields.Artist
                    ? ParentVm.Albums.FirstOrDefault(x => x.AlbumArtist.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase))
                    : ParentVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase));
            }

            if (match == null)
            {
                ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: ScrollToLetter: no match for '{letter}'");
                return;
            }

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: ScrollToLetter: '{letter}' -> {match.AlbumName}");

            // Cancels any pending typed search and arrow navigation, so their timer ticks cannot
            // later overwrite this jump or confirm another album.
            _keyboardTimer.Stop();
            _navigationTimer.Stop();
            IsKeyboardSearch = false;
            IsNavigating = false;
            KeyboardSearchExpr = string.Empty;

            // Scroll-into-view is enabled only around this programmatic jump and switched off
            // again after focusing. LookupAlbumByKeyboardSearch uses the same bracket.
            FlatAlbumsListBox.IsScrollIntoViewEnabled = true;
            FlatAlbumsListBox.SelectedItem = match;
            FlatAlbumsListBox.ScrollIntoView(match);
            // Forces layout after scrolling so the item container exists when ContainerFromItem is
            // asked for it. If no container comes back, focusing is skipped.
            FlatAlbumsListBox.UpdateLayout();
            (FlatAlbumsListBox.ItemContainerGenerator.ContainerFromItem(match) as RadListBoxItem)?.Focus();
            FlatAlbumsListBox.IsScrollIntoViewEnabled = false;

            // A letter jump is confirmed at once, unlike a typed search, which waits for its
            // timer.
            SelectionConfirmed?.Invoke(match);
        }

        /// <summary>
        /// Sets keyboard focus on the currently selected album item in FlatAlbumsListBox.
        /// </summary>
        public void FocusSelectedAlbum()
        {
            // Does nothing in grouped mode.
            if (FlatAlbumsListBox.Visibility != Visibility.Visible)
                return;

            var selected = FlatAlbumsListBox.SelectedItem as HeliumAlbum;
            var albumName = selected?.AlbumName ?? "(none)";
            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: FocusSelectedAlbum: {albumName}");

            FlatAlbumsListBox.UpdateLayout();
            // If no container comes back, because nothing is selected or the item is not realized,
            // focus falls back to the list box itself. Both outcomes are logged with the Focus
            // result.
            var container = FlatAlbumsListBox.ItemContainerGenerator.ContainerFromItem(FlatAlbumsListBox.SelectedItem) as RadListBoxItem;
            if (container != null)
            {
                var focused = container.Focus();
                ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: FocusSelectedAlbum: container found, Focus()={focused}");
            }
            else
            {
                var focused = FlatAlbumsListBox.Focus();
                ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: FocusSelectedAlbum: no container, listbox Focus()={focused}");
            }
        }

        /// <summary>
        /// Switches between grouped (tree) and flat (list box + letters) rendering.
        /// </summary>
        public void SetGroupedMode(bool isGrouped)
        {
            // The letter strip is shown only with the flat list, since ScrollToLetter acts only on
            // the flat list.
            AlbumTreeView.Visibility = isGrouped ? Visibility.Visible : Visibility.Collapsed;
            FlatAlbumsListBox.Visibility = isGrouped ? Visibility.Collapsed : Visibility.Visible;
            LettersListbox.Visibility = isGrouped ? Visibility.Collapsed : Visibility.Visible;
        }

        // ---------------------------------------------------------------------------
        // Constructor
        // ---------------------------------------------------------------------------

        public SplitAlbumListUserControl()
        {
            // XAML bindings see a GroupedAlbumViewModel from the start. InitComponent later swaps
            // in the populated instance.
            DataContext = new GroupedAlbumViewModel();
            InitializeComponent();

            // The tick stops the timer so it fires once. IsKeyboardSearch is cleared before the
            // lookup so the lookup focuses and confirms the match, and the prefix is cleared only
            // afterwards so the lookup still sees it. For example, B then E followed by a 650 ms
            // pause confirms the first album starting with "BE".
            _keyboardTimer.Tick += (_, _) =>
            {
                _keyboardTimer.Stop();
                IsKeyboardSearch = false;
                LookupAlbumByKeyboardSearch();
                KeyboardSearchExpr = string.Empty;
            };

            // Runs only when no arrow KeyUp arrived within 1000 ms of the last arrow press.
            _navigationTimer.Tick += (_, _) =>
            {
                _navigationTimer.Stop();
                IsNavigating = false;

                // The tree releases its held-back selection. The flat list confirms whatever is
                // selected now.
                if (AlbumTreeView.Visibility == Visibility.Visible)
                {
                    DrainPendingTreeSelection();
                    return;
                }

                // Flat list: analogous to keyboard search's final SelectionConfirmed
                if (FlatAlbumsListBox.SelectedItem is HeliumAlbum selected)
                    SelectionConfirmed?.Invoke(selected);
            };
        }

        // ---------------------------------------------------------------------------
        // Component initialisation
        // ---------------------------------------------------------------------------

        public void InitComponent(AlbumViewModel vm)
        {
            ParentVm = vm;
            Vm       = new GroupedAlbumViewModel();

            // Relay selection from the tree VM to any external listener.
            Vm.AlbumSelectedAction += (albumId, manual) =>
            {
                // Hold off on external selection while the user is still
                // arrowing through nodes; the pending selection is fired
                // once navigation settles.
                if (IsNavigating)
                {
                    // Only the latest held selection is kept. Arrowing across five nodes therefore
                    // ends in one AlbumSelectedAction, for the fifth node.
                    _pendingTreeAlbumId     = albumId;
                    _pendingTreeAlbumManual = manual;
                    _hasPendingTreeAlbum    = true;
                    return;
                }

                // When not navigating, for example on a mouse pick, the selection is forwarded at
                // once.
                AlbumSelectedAction?.Invoke(albumId, manual);
            };

            // The relay is attached before Populate, so it is already in place for the first fill.
            Vm.Populate(vm);
            // RebuildContextMenu reads ParentVm.ContextMenuHandlerCommand, so ParentVm must
            // already be set above.
            RebuildContextMenu();

            // On each menu-definition change, the shared menu is rebuilt and reassigned to every
            // live item grid.
            ServiceLocator.Instance.EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);

            // Replaces the placeholder DataContext set in the constructor with the populated tree
            // model.
            DataContext = Vm;
        }

        private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
        {
            RebuildContextMenu();
            // The rebuild yields a new menu instance, so grids still holding the old menu are
            // pointed at the new one. The flat list is reattached inside RebuildContextMenu.
            UpdateAllActiveGrids();
        }

        private void RebuildContextMenu()
        {
            // The menu is built from the album menu file, the parent's handler command and
            // AlbumMenuOpeningAction as its opening callback. The last two arguments are passed as
            // null and -1.
            _sharedContextMenu = ContextMenuBuilder.Build(
                TalrofenHelpers.AlbumContextMenuFile,
                ParentVm.ContextMenuHandlerCommand,
                ContextMenuTypes.AlbumView,
                AlbumMenuOpeningAction,
                null, -1);

            // The flat list uses the shared menu; item grids pick it up on Loaded.
            RadContextMenu.SetContextMenu(FlatAlbumsListBox, _sharedContextMenu);
        }

        /// <summary>
        /// Runs as the menu opens. An album node selected in the tree wins over the flat-list
        /// selection. If a group node or nothing is selected in both panes, ActiveAlbumX keeps its
        /// previous value and the menu is not stamped again.
        /// </summary>
        private void AlbumMenuOpeningAction(RadContextMenu menu)
        {
            // Determine which pane owns selection right now.
            if (AlbumTreeView.SelectedItem is GroupedAlbumNodeItem { NodeType: NodeType.Album } node)
            {
                ActiveAlbumX = node.Album;
                // Enables the album items for this album id and stamps the id on the menu, so
                // command handlers know which album they act on.
                ContextMenuBuilder.EnableAlbumItems(menu, ParentVm.ContextMenuHandlerCommand, ActiveAlbumX.AlbumId, false, true);
                menu.StampAlbumId(ActiveAlbumX.AlbumId);
            }
            else if (FlatAlbumsListBox.SelectedItem is HeliumAlbum album)
            {
                ActiveAlbumX = album;
                ContextMenuBuilder.EnableAlbumItems(menu, ParentVm.ContextMenuHandlerCommand, ActiveAlbumX.AlbumId, false, true);
                menu.StampAlbumId(ActiveAlbumX.AlbumId);
            }
        }

        /// <summary>
        /// Runs for each item grid as it loads. Weak references keep this list from holding
        /// unloaded or recycled grids alive.
        /// </summary>
        private void OnAlbumGridLoaded(object sender, RoutedEventArgs e)
        {
            // Share the menu across item templates.
            if (sender is Grid grid)
            {
                RadContextMenu.SetContextMenu(grid, _sharedContextMenu);

                _activeGrids.Add(new WeakReference<Grid>(grid));
                // Past 200 entries, dead references are pruned. Live ones stay, so the count can
                // remain above 200.
                if (_activeGrids.Count > 200)
                    CleanupDeadReferences();
            }
        }

        private void UpdateAllActiveGrids()
        {
            // Walks backwards so RemoveAt does not shift indices that have not been visited yet.
            for (int i = _activeGrids.Count - 1; i >= 0; i--)
            {
                if (_activeGrids[i].TryGetTarget(out var grid))
                    RadContextMenu.SetContextMenu(grid, _sharedContextMenu);
                else
                    _activeGrids.RemoveAt(i);
            }
        }

        private void CleanupDeadReferences()
        {
            // Same backward walk as UpdateAllActiveGrids, removing only dead entries.
            for (int i = _activeGrids.Count - 1; i >= 0; i--)
            {
                if (!_activeGrids[i].TryGetTarget(out _))
                    _activeGrids.RemoveAt(i);
            }
        }

        public void UpdateSource(AlbumViewModel vm)
        {
            // Refills the existing tree model rather than creating a new one, so the selection
            // relay from InitComponent stays attached.
            ParentVm = vm;
            Vm.Populate(vm);
        }

        private async void MenuClickHandler(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Passes the album the menu was opened for, not the current selection.
            await AlbumViewHelpers.MenuClickHandler(sender, ParentVm, ActiveAlbumX);
        }

        public void UpdateGroupingFromSettings()
        {
            // The stored descending flag is inverted before being passed to ChangeGroupMode.
            Vm.ChangeGroupMode(HeliumGlobal.Instance.AlbumGroupMode, !HeliumGlobal.Instance.AlbumGroupingDescending);
        }

        /// <summary>
        /// Expands the tree to show the album and selects it.
        /// </summary>
        public void ExpandAndReselectAlbum(HeliumAlbum album)
        {
            // The path is the group key followed by "|" and the album name, and it must match how
            // the tree labels nodes under the current group mode.
            string albumPath = GetAlbumPathByGrouping(album);
            AlbumTreeView.SelectItemByPath(albumPath);
        }

        /// <summary>
        /// Gets the tree path for an album based on current grouping.
        /// </summary>
        private string GetAlbumPathByGrouping(HeliumAlbum album)
        {
            // Worked examples: AlbumLetter with "abbey road" gives "A|abbey road", ReleaseYear
            // 1969 gives "1969|abbey road", and None or any unlisted mode gives just the name.
            // AddedDate keys use the yyyy-MM-dd format.
            return Vm.GroupMode switch
            {
                AlbumGroupModes.None => album.AlbumName,
                AlbumGroupModes.AddedDate => $"{album.AddedDate:yyyy-MM-dd}|{album.AlbumName}",
                AlbumGroupModes.AlbumLetter => album.AlbumName.Substring(0, 1).ToUpper() + "|" + album.AlbumName,
                AlbumGroupModes.AlbumArtist => album.AlbumArtist + "|" + album.AlbumName,
                AlbumGroupModes.Genre => album.AlbumGenre + "|" + album.AlbumName,
                AlbumGroupModes.Path => album.AlbumPath + "|" + album.AlbumName,
                AlbumGroupModes.PartOfSeries => album.PartOfSeries + "|" + album.AlbumName,
                AlbumGroupModes.Label => album.AlbumLabel + "|" + album.AlbumName,
                AlbumGroupModes.ReleaseType => album.ReleaseTypeString + "|" + album.AlbumName,
                AlbumGroupModes.ReleaseYear => $"{album.ReleaseYear}|{album.AlbumName}",
                AlbumGroupModes.TotalItems => $"{album.TotalItems}|{album.AlbumName}",
                AlbumGroupModes.AlbumVersion => album.AlbumVersion + "|" + album.AlbumName,
                AlbumGroupModes.Rating => album.RatingText + "|" + album.AlbumName,
                _ => album.AlbumName
            };
        }

        /// <summary>
        /// True while a typed keyboard search is in progress.
        /// </summary>
        private bool IsKeyboardSearch { get; set; }

        /// <summary>
        /// True while the user is arrow-keying through the album tree or list.
        /// Suppresses right-pane reloads until navigation settles.
        /// </summary>
        private bool IsNavigating { get; set; }

        /// <summary>
        /// Tree selection held back while IsNavigating is true; it is fired
        /// once the arrow key is released or the navigation timer elapses.
        /// </summary>
        private int _pendingTreeAlbumId;
        private bool _pendingTreeAlbumManual;
        private bool _hasPendingTreeAlbum;

        /// <summary>
        /// The flag is cleared before invoking, so a re-entrant call during the handler cannot fire
        /// the same selection twice. KeyUp and the navigation tick both call this method; whichever
        /// comes second finds nothing pending.
        /// </summary>
        private void DrainPendingTreeSelection()
        {
            if (!_hasPendingTreeAlbum)
                return;

            var albumId = _pendingTreeAlbumId;
            var manual = _pendingTreeAlbumManual;
            _hasPendingTreeAlbum = false;

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: DrainPendingTreeSelection: albumId={albumId}");
            AlbumSelectedAction?.Invoke(albumId, manual);
        }

        /// <summary>
        /// Tab ends right-pane loading and is marked handled, so the host decides where focus goes.
        /// Up and Down start navigation, which makes the relay in InitComponent hold selections.
        /// </summary>
        private void AlbumTreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    IsLoadingRightPane = false;
                    e.Handled = true;
                    TabRequested?.Invoke();
                    break;

                case Key.Up:
                case Key.Down:
                    IsNavigating = true;
                    // Stop then Start restarts the full 1000 ms on each arrow press, including
                    // auto-repeat.
                    _navigationTimer.Stop();
                    _navigationTimer.Start();
                    break;
            }
        }

        /// <summary>
        /// Releasing an arrow ends navigation at once and releases the held selection, without
        /// waiting for the timer.
        /// </summary>
        private void AlbumTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down)
                return;

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: AlbumTreeView_KeyUp: Key={e.Key}, IsNavigating={IsNavigating}");
            _navigationTimer.Stop();
            IsNavigating = false;
            DrainPendingTreeSelection();
        }

        private void FlatAlbumsListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Instance.Log.Info("SplitAlbumListUserControl: FlatAlbumsListBox_GotFocus");
            // Marks the next PreviewKeyDown as the first after focus, for logging only.
            _listBoxHadFocus = true;
        }

        private void FlatAlbumsListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Instance.Log.Info("SplitAlbumListUserControl: FlatAlbumsListBox_LostFocus");
            _listBoxHadFocus = false;
        }

        /// <summary>
        /// Setting Handled cancels the focus change. That happens only while loading, with a host
        /// set, and when the new focus lies inside that host; moves anywhere else go through.
        /// </summary>
        private void FlatAlbumsListBox_PreviewLostKeyboardFocus(object sender,
            KeyboardFocusChangedEventArgs e)
        {
            if (!IsLoadingRightPane)
                return;

            if (RightPaneHost == null)
                return;

            // Only focus moving into the right pane is blocked.
            if (e.NewFocus is not DependencyObject newFocus)
                return;

            if (!IsDescendantOf(newFocus, RightPaneHost))
                return;

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: PreviewLostKeyboardFocus cancelled — target was {newFocus.GetType().Name}");
            e.Handled = true;
        }

        /// <summary>
        /// Walks up from child using the visual parent, or the logical parent when there is no
        /// visual one. It also returns true when child is the ancestor itself.
        /// </summary>
        private static bool IsDescendantOf(DependencyObject child, UIElement ancestor)
        {
            for (var current = child; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (ReferenceEquals(current, ancestor))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs before the list box's own key handling, so the focus fix below takes effect before
        /// default navigation moves the selection.
        /// </summary>
        private void FlatAlbumsListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_listBoxHadFocus)
            {
                ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: PreviewKeyDown (first after focus): Key={e.Key}, IsKeyboardSearch={IsKeyboardSearch}, IsNavigating={IsNavigating}");
                _listBoxHadFocus = false;
            }

            switch (e.Key)
            {
                case Key.Tab:
                    IsLoadingRightPane = false;
                    e.Handled = true;
                    TabRequested?.Invoke();
                    break;

                case Key.Up:
                case Key.Down:
                case Key.Left:
                case Key.Right:
                {
                    // RadListBox does NOT restore focus to the container after
                    // SelectedItem is set programmatically (e.g. ScrollIntoView).
                    // Workaround: explicitly set focus on the current selection's
                    // container BEFORE the default navigation handling runs.
                    if (!IsNavigating)
                    {
                        var log = ServiceLocator.Instance.Log;
                        log.Info($"SplitAlbumListUserControl: NavigationKey: Key={e.Key}, SelectedItem={(FlatAlbumsListBox.SelectedItem as HeliumAlbum)?.AlbumName}, IsKeyboardSearch={IsKeyboardSearch}");
                        if (FlatAlbumsListBox.SelectedItem != null)
                        {
                            FlatAlbumsListBox.UpdateLayout();
                            (FlatAlbumsListBox.ItemContainerGenerator.ContainerFromItem(FlatAlbumsListBox.SelectedItem) as RadListBoxItem)?.Focus();
                        }
                    }

                    // An arrow key abandons any typed search. Scroll-into-view is left enabled
                    // here until the next lookup or ScrollToLetter switches it off.
                    FlatAlbumsListBox.IsScrollIntoViewEnabled = true;
                    _keyboardTimer.Stop();
                    IsKeyboardSearch = false;
                    KeyboardSearchExpr = string.Empty;

                    // In the flat list, the final selection is confirmed by arrow KeyUp or,
                    // failing that, by the navigation timer.
                    IsNavigating = true;
                    _navigationTimer.Stop();
                    _navigationTimer.Start();
                    break;
                }

                // Let Enter / Alt pass through, otherwise normal keyboard navigation is blocked
                case var _ when e.Key != Key.Enter && e.Key != Key.System &&
                                e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Back:
                {
                    // Enter, Alt (Key.System), both Shift keys and Backspace skip this branch and
                    // keep their default behaviour. Any other key extends the prefix and restarts
                    // the 650 ms timer.
                    IsKeyboardSearch = true;
                    _keyboardTimer.Stop();
                    _keyboardTimer.Start();

                    // Top-row and keypad digits map to the same characters and Space maps to " ".
                    // Other keys use their enum name, so typing A, C, D, C gives "ACDC".
                    var keyExpr = e.Key switch
                    {
                        Key.D0 => "0",
                        Key.D1 => "1",
                        Key.D2 => "2",
                        Key.D3 => "3",
                        Key.D4 => "4",
                        Key.D5 => "5",
                        Key.D6 => "6",
                        Key.D7 => "7",
                        Key.D8 => "8",
                        Key.D9 => "9",
                        Key.NumPad0 => "0",
                        Key.NumPad1 => "1",
                        Key.NumPad2 => "2",
                        Key.NumPad3 => "3",
                        Key.NumPad4 => "4",
                        Key.NumPad5 => "5",
                        Key.NumPad6 => "6",
                        Key.NumPad7 => "7",
                        Key.NumPad8 => "8",
                        Key.NumPad9 => "9",
                        Key.Space => " ",
                        _ => e.Key.ToString()
                    };

                    KeyboardSearchExpr += keyExpr;
                    // While IsKeyboardSearch is true, the lookup only moves the selection. Focus
                    // and confirmation wait for the timer tick.
                    LookupAlbumByKeyboardSearch();
                    break;
                }
            }
        }

        private void FlatAlbumsListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The flag is true when any of Alt, Ctrl, Shift or the Windows key is held, not only
            // Ctrl.
            var ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                              (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                              (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                              (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            // Only a plain Enter confirms. F2 runs the parent's default tag editor command
            // whenever the parent has a selected album, whatever modifiers are held.
            if (e.Key == Key.Enter && !ctrlPressed)
            {
                // Enter is marked handled even when nothing is selected.
                e.Handled = true;

                if (FlatAlbumsListBox.SelectedItem is HeliumAlbum selected)
                {
                    SelectionConfirmed?.Invoke(selected);
                    return;
                }
            }
            else if (e.Key == Key.F2)
            {
                if (ParentVm?.SelectedAlbum != null)
                {
                    ParentVm.DefaultTagEditorCommand?.Execute(null);
                }
            }
        }

        private void FlatAlbumsListBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only arrow releases matter here. Stopping the timer first keeps its tick from
            // confirming the same album a second time.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Left && e.Key != Key.Right)
                return;

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: KeyUp: Key={e.Key}, IsNavigating={IsNavigating}");
            _navigationTimer.Stop();
            IsNavigating = false;

            if (FlatAlbumsListBox.SelectedItem is HeliumAlbum selected)
                SelectionConfirmed?.Invoke(selected);
        }

        private void FlatAlbumsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FlatAlbumsListBox.SelectedItem is not HeliumAlbum selected)
                return;

            // No scroll or focus manipulation here; the selection is only logged.
            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: SelectionChanged: {selected.AlbumName}");
        }

        private void FlatAlbumsListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Confirms the current selection when the left button is released.
            if (FlatAlbumsListBox.SelectedItem is HeliumAlbum selected)
                SelectionConfirmed?.Invoke(selected);
        }

        private void FlatAlbumsListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Replaces default wheel scrolling with a fixed step: a positive Delta (wheel up)
            // moves up by AlbumScrollStep, and a negative one moves down by the same amount.
            e.Handled = true;

            var mcScrollViewer = FlatAlbumsListBox.ChildrenOfType<ScrollViewer>().First();
            var newVerticalPos = e.Delta > 0
                ? mcScrollViewer.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep
                : mcScrollViewer.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;

            mcScrollViewer.ScrollToVerticalOffset(newVerticalPos);
        }

        /// <summary>
        /// Selects the first album whose sort field starts with the typed search text.
        /// </summary>
        private void LookupAlbumByKeyboardSearch()
        {
            // Unlike ScrollToLetter, matching here uses the current culture, ignores case, and
            // picks the field by the same two settings.
            if (ParentVm?.Albums == null)
                return;

            ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: LookupAlbumByKeyboardSearch: '{KeyboardSearchExpr}' IsKeyboardSearch={IsKeyboardSearch}");

            var template = HeliumGlobal.Instance.AlbumViewTemplate;
            HeliumAlbum match;

            if (HeliumGlobal.Instance.UseSortOrder)
            {
                match = template.SortField1 == AlbumViewSortFields.Artist ?
                    ParentVm.Albums.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture)) :
                    ParentVm.Albums.FirstOrDefault(x => x.AlbumSortOrder.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture));
            }
            else
            {
                match = template.SortField1 == AlbumViewSortFields.Artist ?
                    ParentVm.Albums.FirstOrDefault(x => x.AlbumArtist.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture)) :
                    ParentVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture));
            }

            FlatAlbumsListBox.IsScrollIntoViewEnabled = true;

            // With no match, the selection is left unchanged.
            if (match != null)
            {
                // The selection follows the prefix on every keystroke. Focus and
                // SelectionConfirmed happen only when IsKeyboardSearch is false, which is the case
                // during the timer tick.
                FlatAlbumsListBox.SelectedItem = match;
                if (!IsKeyboardSearch)
                {
                    ServiceLocator.Instance.Log.Info($"SplitAlbumListUserControl: SELECT ITEM: {match.AlbumName}");
                    FlatAlbumsListBox.UpdateLayout();
                    (FlatAlbumsListBox.ItemContainerGenerator.ContainerFromItem(match) as RadListBoxItem)?.Focus();
                    SelectionConfirmed?.Invoke(match);
                }
            }

            FlatAlbumsListBox.IsScrollIntoViewEnabled = false;
        }
    }
}
