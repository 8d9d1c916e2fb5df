/*
 * Code-behind for a WPF user control that shows the view model's albums in a Telerik RadCarousel
 * and handles how it looks and how the user interacts with it. InitControl must run first: it
 * stores the view model and a change callback, sets up the carousel once, builds the shared album
 * context menu and hooks double-clicks. Album grids receive that one menu as they load and are
 * tracked by weak reference, so a menu-changed event can rebuild the menu and push it to every
 * live grid. The carousel and flat modes both set path stops and panel settings and store the
 * chosen mode in HeliumGlobal. Two DispatcherTimers debounce input: one for type-ahead search from
 * key presses and one that runs the change callback once scrolling has settled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Audio.Analysis;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Timer = System.Windows.Threading.DispatcherTimer;
using Helium.Models;

namespace Helium.App.UserControls.Views
{
    public partial class AlbumCarouselUserControl : UserControl
    {
        /// <summary>
        /// A single menu instance is attached to every album grid. RebuildContextMenu replaces it
        /// with a new instance, so grids loaded earlier keep the old menu until
        /// UpdateAllActiveGrids reassigns it.
        /// </summary>
        private RadContextMenu _sharedContextMenu;
        /// <summary>
        /// This is the reference album for animation distance, double-click handling and
        /// re-centering. It is set by SetActiveAlbum or when an album's context menu opens, and
        /// stays null until then.
        /// </summary>
        private HeliumAlbum _activeAlbum;

        /// <summary>
        /// This is null until InitControl runs. Only RebuildContextMenu checks for null; the other
        /// members that use it dereference it directly.
        /// </summary>
        private AlbumViewModel ViewModel { get; set; }

        private RadCarouselPanel _carouselPanel;
        public RadCarouselPanel CarouselPanel
        {
            get
            {
                // Resolves the panel lazily if it was never assigned. If the carousel's panel is
                // not a RadCarouselPanel, this returns null and tries again on the next access.
                return _carouselPanel ?? (_carouselPanel = sampleRadCarousel.Panel as RadCarouselPanel);
            }
            set
            {
                _carouselPanel = value;
            }
        }

        /// <summary>
        /// Keeps InitCarousel's one-time setup from repeating if InitControl is called again.
        /// </summary>
        private bool CarouselInitiated { get; set; }
        /// <summary>
        /// Keeps the ScrollChanged hookup from repeating when the carousel's Loaded event fires
        /// more than once.
        /// </summary>
        private bool CarouselEventsInitiated { get; set; }
        /// <summary>
        /// This is the callback passed to InitControl. The scroll timer invokes it once scrolling
        /// has been quiet for 450 ms.
        /// </summary>
        private Action CarouselChangedAction { get; set; }

        /// <summary>
        /// Collects the key text typed within one 850 ms window. The filter timer's Tick clears it.
        /// </summary>
        private string _carouselSearchExpr;
        /// <summary>
        /// Created on the first key press and reused afterwards, so its Tick handler is attached
        /// only once.
        /// </summary>
        private Timer _carouselFilterTimer;
        /// <summary>
        /// Replaced with a new timer on every scroll change. It is null after a Tick has run.
        /// </summary>
        private Timer _carouselChangedTimer = new Timer();

        /// <summary>
        /// Weak references let grids that the carousel discards be garbage collected. Dead entries
        /// are pruned when the menu is reassigned or when the list passes 200 entries.
        /// </summary>
        private readonly List<WeakReference<Grid>> _activeGrids = new List<WeakReference<Grid>>();

        public AlbumCarouselUserControl()
        {
            InitializeComponent();
            // Subscribes so that changes to the menu definition reach grids that are already
            // showing.
            ServiceLocator.Instance.EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        }

        private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
        {
            // The menu must be rebuilt before the grids are updated; otherwise they would be
            // handed the old instance.
            RebuildContextMenu();
            UpdateAllActiveGrids();
        }

        private ScrollViewer _carouselScrollViewer;
        public void ReleaseResources()
        {
            // Only the ScrollChanged handler is detached. If the Loaded handler found no
            // ScrollViewer, there is nothing to release.
            var scrollBar = _carouselScrollViewer;
            if (scrollBar == null) return;
            scrollBar.ScrollChanged -= CarouselScrollViewer_ScrollChanged;
        }

        public void SetActiveAlbum(HeliumAlbum album)
        {
            _activeAlbum = album;
        }

        public void SetFlowView()
        {
            // Reapplies the mode that the global flag records. Both mode methods also write the
            // flag back.
            ViewModel.ViewMode = ViewModes.Flow;
            if (HeliumGlobal.Instance.CarouselFlatMode)
                ApplyFlatMode();
            else
                ApplyCarouselMode();
            HeliumGlobal.Instance.ReleasesViewMode = ViewModes.Flow;
        }

        public void InitControl(AlbumViewModel vm, Action carouselChanged)
        {
            ViewModel = vm;
            // Captured eagerly so CarouselPanel does not need its lazy fallback after
            // initialisation.
            _carouselPanel = sampleRadCarousel.Panel as RadCarouselPanel;
            CarouselChangedAction = carouselChanged;
            InitCarousel();
            RebuildContextMenu();
            // Passing true for handledEventsToo lets the double-click arrive even when a carousel
            // item has already marked it handled.
            sampleRadCarousel.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnCarouselItemDoubleClick), true);
        }

        private void RebuildContextMenu()
        {
            if (ViewModel == null) return;
            // Builds the menu from the album context menu file, routes its commands through the
            // view model, and calls AlbumMenuOpeningAction each time it opens.
            _sharedContextMenu = ContextMenuBuilder.Build(
                TalrofenHelpers.AlbumContextMenuFile,
                ViewModel.ContextMenuHandlerCommand,
                ContextMenuTypes.AlbumView,
                AlbumMenuOpeningAction);
        }

        private void AlbumMenuOpeningAction(RadContextMenu menu)
        {
            // The right-clicked album is identified through the DataContext of the element the
            // menu is attached to. Any other DataContext leaves _activeAlbum and the menu
            // unchanged.
            if ((menu.UIElement as FrameworkElement)?.DataContext is HeliumAlbum item)
            {
                _activeAlbum = item;
                // Item enabling and the album id stamp use the album that was just right-clicked,
                // so menu commands act on it.
                ContextMenuBuilder.EnableAlbumItems(menu, ViewModel.ContextMenuHandlerCommand, _activeAlbum.AlbumId);
                menu.StampAlbumId(_activeAlbum.AlbumId);
            }
        }

        private void OnAlbumGridLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Grid grid)
            {
                // Each loaded grid gets the current shared menu. Later menu rebuilds reach it
                // through _activeGrids.
                RadContextMenu.SetContextMenu(grid, _sharedContextMenu);
                _activeGrids.Add(new WeakReference<Grid>(grid));
                // Pruning only begins after 200 entries. If more than 200 grids stay alive,
                // cleanup runs on every later load.
                if (_activeGrids.Count > 200)
                    CleanupDeadReferences();
            }
        }

        private void UpdateAllActiveGrids()
        {
            // Iterating backwards means RemoveAt does not shift entries that have not been visited
            // yet.
            for (var i = _activeGrids.Count - 1; i >= 0; i--)
            {
                if (_activeGrids[i].TryGetTarget(out var grid))
                    RadContextMenu.SetContextMenu(grid, _sharedContextMenu);
                else
                    _activeGrids.RemoveAt(i);
            }
        }

        private void CleanupDeadReferences()
        {
            for (var i = _activeGrids.Count - 1; i >= 0; i--)
                if (!_activeGrids[i].TryGetTarget(out _))
                    _activeGrids.RemoveAt(i);
        }

        /// <summary>
        /// Returns null when the top item is not a HeliumAlbum. It throws if the panel is missing
        /// or TopContainer is not a RadRowItem.
        /// </summary>
        public HeliumAlbum GetActiveFromContainer() { return ((sampleRadCarousel.Panel as RadCarouselPanel).TopContainer as RadRowItem).Item as HeliumAlbum; }

        public void SetAlbumData()
        {
            // Dispatcher.Invoke is synchronous, so callers on a background thread wait until the
            // carousel has been updated on the UI thread.
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (HeliumGlobal.Instance.ExtendedLogging)
                {
                    var count = ViewModel.Albums?.Count ?? 0;
                    var first = ViewModel.Albums?.FirstOrDefault();
                    GeneralAppHelpers.LogIfActive($"[AlbumCarousel] SetAlbumData: albumCount={count}, firstAlbum='{first?.AlbumName}', firstImage='{first?.AlbumImage}'");
                }

                sampleRadCarousel.ItemsSource = ViewModel.Albums;
                // After the source is replaced, the first album is brought into view so the
                // carousel starts at the beginning.
                if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
            });
        }

        public void UpdateData()
        {
            // Same logging and rebinding as SetAlbumData, but this runs on the calling thread.
            if (HeliumGlobal.Instance.ExtendedLogging)
            {
                var count = ViewModel.Albums?.Count ?? 0;
                var first = ViewModel.Albums?.FirstOrDefault();
                GeneralAppHelpers.LogIfActive($"[AlbumCarousel] UpdateData: albumCount={count}, firstAlbum='{first?.AlbumName}', firstImage='{first?.AlbumImage}'");
            }

            sampleRadCarousel.ItemsSource = ViewModel.Albums;
            // Any exception from bringing the first item into view is swallowed, so the rebinding
            // above still stands.
            try
            {
                if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
            }
            catch { }
        }

        public void BringDataItemIntoView(HeliumAlbum album)
        {
            sampleRadCarousel.BringDataItemIntoView(album);
        }

        public void BringDataItemIntoView(int index)
        {
            sampleRadCarousel.BringDataItemIntoView(index);
        }

        public void SetCarouselData()
        {
            // ApplyFlatMode overwrites this with 31 after calling here.
            CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
            var skewPanel = CarouselPanel;
            // Each stop maps a position along the path (0 to 1, with 0.5 at the centre) to a
            // value. The skew stops are mirrored: 10 and 15 on the left, 0 at the centre, -15 and
            // -10 on the right.
            var pathStopCollection = new PathStopCollection
            {
                new PathStop { PathFraction = 0.15d, Value = 10d },
                new PathStop { PathFraction = 0.4d, Value = 15d },
                new PathStop { PathFraction = 0.5d, Value = 0d },
                new PathStop { PathFraction = 0.6d, Value = -15d },
                new PathStop { PathFraction = 0.85d, Value = -10d }
            };
            skewPanel.SkewAngleYStops = pathStopCollection;
            var opacityPanel = CarouselPanel;
            // Opacity is 1 at the centre, falls to 0.45 at the nearest neighbours (0.45 and 0.55),
            // and drops to 0.1 at the ends (0.05 and 0.95).
            var pathStopCollection1 = new PathStopCollection
            {
                new PathStop { PathFraction = 0.05d, Value = 0.1d },
                new PathStop { PathFraction = 0.1d, Value = 0.2d },
                new PathStop { PathFraction = 0.25d, Value = 0.3d },
                new PathStop { PathFraction = 0.45d, Value = 0.45d },
                new PathStop { PathFraction = 0.5d, Value = 1d },
                new PathStop { PathFraction = 0.55d, Value = 0.45d },
                new PathStop { PathFraction = 0.75d, Value = 0.3d },
                new PathStop { PathFraction = 0.9d, Value = 0.2d },
                new PathStop { PathFraction = 0.95d, Value = 0.1d }
            };
            opacityPanel.OpacityStops = pathStopCollection1;
            var scalePanel = CarouselPanel;
            // Scale peaks at 1.1 at the centre and falls to 0.4 or 0.5 near the ends. The sides
            // are not quite symmetric: 0.5 at fraction 0.1 but 0.4 at fraction 0.9.
            var pathStopCollection2 = new PathStopCollection
            {
                new PathStop { PathFraction = 0.1d, Value = 0.5d },
                new PathStop { PathFraction = 0.27d, Value = 0.55d },
                new PathStop { PathFraction = 0.35d, Value = 0.6d },
                new PathStop { PathFraction = 0.5d, Value = 1.1d },
                new PathStop { PathFraction = 0.65d, Value = 0.6d },
                new PathStop { PathFraction = 0.73d, Value = 0.55d },
                new PathStop { PathFraction = 0.9d, Value = 0.4d }
            };
            scalePanel.ScaleStops = pathStopCollection2;
        }

        public void ApplyCarouselMode()
        {
            // Records the mode globally, so SetFlowView and the menu checkmarks follow it.
            HeliumGlobal.Instance.CarouselFlatMode = false;
            SetCarouselData();
            CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
            CarouselPanel.IsScalingEnabled = true;
            // Skew honours the user's setting here; flat mode always turns it off.
            CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
            // Zero padding, in contrast with the large negative padding that flat mode uses.
            CarouselPanel.PathPadding = new Thickness(0);
            CarouselPanel.Background = StyleHelper.BgDetailsGradientBrush;
            var opacityPanel = CarouselPanel;
            // These are the same opacity values that SetCarouselData has just set.
            var pathStopCollection = new PathStopCollection
            {
                new PathStop { PathFraction = 0.05d, Value = 0.1d },
                new PathStop { PathFraction = 0.1d, Value = 0.2d },
                new PathStop { PathFraction = 0.25d, Value = 0.3d },
                new PathStop { PathFraction = 0.45d, Value = 0.45d },
                new PathStop { PathFraction = 0.5d, Value = 1d },
                new PathStop { PathFraction = 0.55d, Value = 0.45d },
                new PathStop { PathFraction = 0.75d, Value = 0.3d },
                new PathStop { PathFraction = 0.9d, Value = 0.2d },
                new PathStop { PathFraction = 0.95d, Value = 0.1d }
            };
            opacityPanel.OpacityStops = pathStopCollection;
        }

        public void ApplyFlatMode()
        {
            HeliumGlobal.Instance.CarouselFlatMode = true;
            SetCarouselData();
            // This is a fixed count that ignores CarouselItems. The count options in the view's
            // menu are disabled while flat mode is on.
            CarouselPanel.ItemsPerPage = 31;
            CarouselPanel.IsScalingEnabled = false;
            CarouselPanel.IsSkewAngleYEnabled = false;
            // Larger thumbnails get more negative path padding: Large gives -4000, Medium -3000,
            // and any other size -2000.
            var margin = HeliumGlobal.Instance.ThumbnailSize switch
            {
                ThumbnailSize.Large => -4000,
                ThumbnailSize.Medium => -3000,
                _ => -2000
            };

            CarouselPanel.PathPadding = new Thickness(margin);
            CarouselPanel.Background = StyleHelper.FlatBgDetailsGradientBrush;
            var opacityPanel = CarouselPanel;
            // Flat opacity keeps every neighbour at 0.2, with 1 only at the centre and 0.1 at the
            // extreme ends.
            var pathStopCollection = new PathStopCollection
            {
                new PathStop { PathFraction = 0.05d, Value = 0.1d },
                new PathStop { PathFraction = 0.1d, Value = 0.2d },
                new PathStop { PathFraction = 0.25d, Value = 0.2d },
                new PathStop { PathFraction = 0.45d, Value = 0.2d },
                new PathStop { PathFraction = 0.5d, Value = 1d },
                new PathStop { PathFraction = 0.55d, Value = 0.2d },
                new PathStop { PathFraction = 0.75d, Value = 0.2d },
                new PathStop { PathFraction = 0.9d, Value = 0.2d },
                new PathStop { PathFraction = 0.95d, Value = 0.1d }
            };
            opacityPanel.OpacityStops = pathStopCollection;
        }

        private void SampleRadCarousel_OnSelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            // Nothing is added when the selection is cleared, so the animation duration is left as
            // it was.
            if ((e.AddedItems == null) || (e.AddedItems.Count == 0)) return;
            // The cast throws if the added item is not a HeliumAlbum.
            var heAlbum = (HeliumAlbum)e.AddedItems[0];
            var newIndex = ViewModel.Albums.IndexOf(heAlbum);
            // If _activeAlbum is null or not in the list, IndexOf returns -1, so the offset
            // becomes newIndex + 1.
            var offset = newIndex - ViewModel.Albums.IndexOf(_activeAlbum);
            var distance = Math.Abs(offset);
            // Duration by distance: 1 gives 75 ms, 2–3 give 150, 4–7 give 200, 8–11 give 250, and
            // 0 or more than 11 give 375. For example, moving from index 10 to index 15 gives a
            // distance of 5, so 200 ms.
            var duration = distance > 7 ? (distance > 11 ? 375 : 250) : (distance >= 2 ? (distance <= 3 ? 150 : 200) : (distance == 1 ? 75 : 375));
            CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(duration);
        }

        private void SampleRadCarousel_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel scrolling uses a fixed 150 ms. SelectionChanging can still override this if a
            // selection follows.
            CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(150);
        }

        private void OnCarouselItemDoubleClick(object sender, RoutedEventArgs e)
        {
            // Only process double-click if it originated from a CarouselItem
            var carouselItem = (e.OriginalSource as FrameworkElement)?.ParentOfType<CarouselItem>();
            // Double-clicks on empty carousel space or on elements outside an item are ignored.
            if (carouselItem == null)
                return;

            if (carouselItem.Item is not HeliumAlbum album)
                return;
            if (_activeAlbum is null) return;
            if (album is null) return;
            // Details open only when the double-clicked album has the same AlbumId as
            // _activeAlbum. A double-click on any other album does nothing.
            if (album.AlbumId == _activeAlbum.AlbumId)
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        private void SampleRadCarousel_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Digit keys from either the top row or the numpad map to the same character. Any
            // other key appends its Key enum name, for example "A" for Key.A.
            _carouselSearchExpr += e.Key switch
            {
                Key.D0 or Key.NumPad0 => "0",
                Key.D1 or Key.NumPad1 => "1",
                Key.D2 or Key.NumPad2 => "2",
                Key.D3 or Key.NumPad3 => "3",
                Key.D4 or Key.NumPad4 => "4",
                Key.D5 or Key.NumPad5 => "5",
                Key.D6 or Key.NumPad6 => "6",
                Key.D7 or Key.NumPad7 => "7",
                Key.D8 or Key.NumPad8 => "8",
                Key.D9 or Key.NumPad9 => "9",
                _ => e.Key.ToString()
            };
            if (_carouselFilterTimer is null)
            {
                _carouselFilterTimer = GetTimer(850);
                // The handler is attached once, when the timer is created. It reads the shared
                // _carouselSearchExpr at the moment it fires.
                _carouselFilterTimer.Tick += (_, _) =>
                {
                    _carouselFilterTimer.Stop();
                    // The first album in list order whose name starts with the typed text wins,
                    // ignoring case.
                    var selectedItem = ViewModel.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(_carouselSearchExpr, StringComparison.CurrentCultureIgnoreCase));
                    if (selectedItem != null)
                    {
                        var index = ViewModel.Albums.IndexOf(selectedItem);
                        // The same index works because ItemsSource is ViewModel.Albums.
                        CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[index]);
                    }
                    // Cleared whether or not a match was found, so the next key press starts a new
                    // search.
                    _carouselSearchExpr = string.Empty;
                };
            }
            // Stop followed by Start restarts the countdown, so the search runs 850 ms after the
            // last key. Typing "A" and then "B" quickly searches "AB" once.
            _carouselFilterTimer.Stop();
            _carouselFilterTimer.Start();
        }

        private static Timer GetTimer(int delay)
        {
            // The delay is in milliseconds.
            return new Timer() { Interval = new TimeSpan(0, 0, 0, 0, delay) };
        }

        private void CarouselRadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            // The checkmarks mirror the global settings. If CarouselItems is none of 15, 23, 31 or
            // 39, no count is checked.
            FlatModeItem.IsChecked = HeliumGlobal.Instance.CarouselFlatMode;
            SkewMenuItem.IsChecked = HeliumGlobal.Instance.CarouselSkew;
            Items15.IsChecked = HeliumGlobal.Instance.CarouselItems == 15;
            Items23.IsChecked = HeliumGlobal.Instance.CarouselItems == 23;
            Items31.IsChecked = HeliumGlobal.Instance.CarouselItems == 31;
            Items39.IsChecked = HeliumGlobal.Instance.CarouselItems == 39;

            // Count and skew options are disabled in flat mode because ApplyFlatMode fixes the
            // count at 31 and turns skew off.
            Items15.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items23.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items31.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items39.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            SkewMenuItem.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
        }

        private void SkewRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The toggle is stored globally and applied to the panel immediately.
            HeliumGlobal.Instance.CarouselSkew = !HeliumGlobal.Instance.CarouselSkew;
            CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
        }

        private void SetNumberOfItemsRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            /* When changing the number of visible items it may happen that the panel selected item is not centered
             * This then causes some kind of 'lag' in the carousel movement
             * so we reselect the item
             */
            var index = ViewModel.Albums.IndexOf(_activeAlbum);
            // The menu item's Tag must hold an integer string; int.Parse throws otherwise.
            var numberOfItems = int.Parse((string)((FrameworkElement)sender).Tag);
            CarouselPanel.ItemsPerPage = numberOfItems;
            HeliumGlobal.Instance.CarouselItems = numberOfItems;
            // Re-centering is skipped when _activeAlbum is null or no longer in the list (index
            // -1).
            if(index >= 0)
                CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[index]);
        }

        private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Toggles between the two modes based on the current global flag.
            if (HeliumGlobal.Instance.CarouselFlatMode)
                ApplyCarouselMode();
            else
                ApplyFlatMode();
        }

        private void InitCarousel()
        {
            if (CarouselInitiated == true)
                return;

            // A faint reflection is shown below the items: 15% opacity, shifted up by 15, with a
            // height offset of -0.6.
            this.sampleRadCarousel.ReflectionSettings.Visibility = Visibility.Visible;
            this.sampleRadCarousel.ReflectionSettings.Opacity = 0.15D;
            this.sampleRadCarousel.ReflectionSettings.OffsetY = -15;
            this.sampleRadCarousel.ReflectionSettings.HeightOffset = -0.6D;

            // The ScrollViewer only exists once the template is loaded, so the scroll hookup waits
            // for Loaded.
            sampleRadCarousel.Loaded += SampleRadCarousel_Loaded;
            CarouselInitiated = true;
        }

        private void SampleRadCarousel_Loaded(object sender, RoutedEventArgs e)
        {
            if (CarouselEventsInitiated == true)
                return;

            CarouselEventsInitiated = true;

            // The first ScrollViewer in the carousel's visual tree drives the scroll handling. If
            // none is found, scrolling triggers neither the edge clamp nor the change callback.
            _carouselScrollViewer = (sender as RadCarousel)?.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            var scrollBar = _carouselScrollViewer;
            if (scrollBar == null) return;
            scrollBar.ScrollChanged += CarouselScrollViewer_ScrollChanged;
        }

        private void CarouselScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs eventArgs)
        {
            // An empty carousel skips both the edge clamp and the change callback.
            if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
            {
                // Setting the carousel panel to the first or last item in the collection 
                // prevents from hitting the limits when using the mouse wheel 
                if (eventArgs.HorizontalOffset < 4 && (CarouselPanel.TopContainer as RadRowItem)?.Item == sampleRadCarousel.Items[0])
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
                if (eventArgs.HorizontalOffset > _carouselScrollViewer.ScrollableWidth - 4 && (CarouselPanel.TopContainer as RadRowItem)?.Item == sampleRadCarousel.Items[sampleRadCarousel.Items.Count - 1])
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[sampleRadCarousel.Items.Count - 1]);

                // Each scroll event stops the pending timer and starts a fresh one, so the
                // callback runs once, 450 ms after the last scroll change.
                _carouselChangedTimer?.Stop();
                _carouselChangedTimer = GetTimer(450);
                _carouselChangedTimer.Tick += (_, _) =>
                {
                    // The callback runs only when a panel can be resolved. The timer is stopped
                    // and cleared either way.
                    if (CarouselPanel != null)
                    {
                        try
                        {
                            // Only a NullReferenceException from the callback is caught and logged
                            // as a warning; any other exception propagates.
                            CarouselChangedAction?.Invoke();
                        }
                        catch (NullReferenceException)
                        {
                            ServiceLocator.Instance.Log.Warning("CarouselChange was null");
                        }
                    }
                    _carouselChangedTimer.Stop();
                    // Clearing the field lets the next scroll start with a new timer. The ?. on
                    // Stop covers this null case.
                    _carouselChangedTimer = null;
                };
                _carouselChangedTimer.Start();
            }
        }
    }
}
