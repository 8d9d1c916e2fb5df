/*
 * Drives a Telerik RadCarousel of albums. InitControl must run first: it stores the view model and
 * the scroll callback, sets up reflection and the Loaded hook, and builds one context menu that is
 * shared by all album grids. Grids register themselves when they load and are held as weak
 * references. When the event aggregator reports a menu change, the rebuilt menu is pushed to every
 * grid that is still alive. Layout switches between a 3D carousel and a flat strip by rewriting
 * the panel's path stops and saving the choice in global settings. Typed keys build a name prefix
 * that is searched after a pause, and scroll changes are debounced before the caller's callback
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Common.Helpers;
using Helium.App.Dal.Models;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// Interaction logic for AlbumCarouselUserControl.xaml
    /// </summary>
    public partial class AlbumCarouselUserControl : UserControl
    {
        /// <summary>
        /// One menu instance, attached to every loaded album grid; RebuildContextMenu replaces it
        /// whole rather than editing it.
        /// </summary>
        private RadContextMenu _sharedContextMenu;
        /// <summary>
        /// Album the context menu was last opened on, or the one given to SetActiveAlbum; it is the
        /// reference point for animation distance, the double-click check and re-centring after the
        /// item count changes.
        /// </summary>
        private HeliumAlbum _activeAlbum;
        private RadCarouselPanel _carouselPanel;
        /// <summary>
        /// Prefix typed so far; each key appends to it, and it is reset to empty after the filter
        /// timer fires.
        /// </summary>
        private string _carouselSearchExpr;
        /// <summary>
        /// Created on the first key press and restarted on every key, so the search runs 850 ms
        /// after the last key.
        /// </summary>
        private DispatcherTimer _carouselFilterTimer;
        private ScrollViewer _carouselScrollViewer;
        /// <summary>
        /// Weak references keep this list from holding unloaded grids alive; dead entries are
        /// pruned in UpdateAllActiveGrids and CleanupDeadReferences.
        /// </summary>
        private readonly List<WeakReference<Grid>> _activeGrids = new();
        /// <summary>
        /// Replaced by a new timer on each scroll change and set to null once it fires, which is
        /// why the scroll handler stops it with a null-conditional call.
        /// </summary>
        private DispatcherTimer _carouselChangedTimer = new();

        private AlbumViewModel ViewModel { get; set; }

        public RadCarouselPanel CarouselPanel
        {
            get
            {
                // If the panel is not a RadCarouselPanel the result is null, and because ??
                // evaluates again while the field is null, the lookup is retried on the next
                // access.
                return _carouselPanel ?? (_carouselPanel = sampleRadCarousel.Panel as RadCarouselPanel);
            }
            set => _carouselPanel = value;
        }

        /// <summary>
        /// Lets InitCarousel set up reflection and the Loaded handler only once, even if
        /// InitControl is called again.
        /// </summary>
        private bool CarouselInitiated { get; set; }
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag keeps
        /// ScrollChanged from being attached twice.
        /// </summary>
        private bool CarouselEventsInitiated { get; set; }
        /// <summary>
        /// Callback supplied by InitControl and invoked once scrolling has settled.
        /// </summary>
        private Action CarouselChangedAction { get; set; }

        public AlbumCarouselUserControl()
        {
            InitializeComponent();
            // The subscription happens before InitControl, so an event can arrive while ViewModel
            // is null; RebuildContextMenu then returns early and the grids keep their current
            // menu.
            ServiceLocator.Instance.EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        }

        private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
        {
            // The rebuild must come first so the grids receive the new menu instance rather than
            // the old one.
            RebuildContextMenu();
            UpdateAllActiveGrids();
        }

        public void ReleaseResources()
        {
            // Detaches the scroll handler attached in OnSampleRadCarouselLoaded.
            if (_carouselScrollViewer != null)
                _carouselScrollViewer.ScrollChanged -= CarouselScrollViewer_ScrollChanged;
        }

        public void SetActiveAlbum(HeliumAlbum album)
        {
            _activeAlbum = album;
        }

        public void SetFlowView()
        {
            // ViewModel must already be set by InitControl. The layout is reapplied from the
            // global flag, and Flow is recorded as the releases view mode.
            ViewModel.ViewMode = ViewModes.Flow;
            if (HeliumGlobal.Instance.CarouselFlatMode) ApplyFlatMode();
            else ApplyCarouselMode();
            HeliumGlobal.Instance.ReleasesViewMode = ViewModes.Flow;
        }

        public void InitControl(AlbumViewModel vm, Action carouselChanged)
        {
            // ViewModel must be assigned before RebuildContextMenu, which builds nothing while it
            // is null.
            ViewModel = vm;
            _carouselPanel = sampleRadCarousel.Panel as RadCarouselPanel;

            CarouselChangedAction = carouselChanged;
            InitCarousel();

            // Build shared context menu
            RebuildContextMenu();

            // With handledEventsToo the handler still runs when a child of the carousel has
            // already marked the double click as handled.
            sampleRadCarousel.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnCarouselItemDoubleClick), handledEventsToo: true);
        }

        private void RebuildContextMenu()
        {
            if (ViewModel == null) return;

            // Grids that already hold the previous menu keep it until UpdateAllActiveGrids
            // reassigns them.
            _sharedContextMenu = ContextMenuBuilder.Build(
                TalrofenHelpers.AlbumContextMenuFile,
                ViewModel.ContextMenuHandlerCommand,
                ContextMenuTypes.AlbumView,
                AlbumMenuOpeningAction);
        }

        private void AlbumMenuOpeningAction(RadContextMenu menu)
        {
            // Runs while the menu opens. The album comes from the DataContext of the element the
            // menu was opened on; if that is not a HeliumAlbum, the menu opens unchanged and
            // _activeAlbum keeps its value.
            var album = (menu.UIElement as FrameworkElement)?.DataContext as HeliumAlbum;
            if (album != null)
            {
                _activeAlbum = album;
                ContextMenuBuilder.EnableAlbumItems(menu, ViewModel.ContextMenuHandlerCommand, _activeAlbum.AlbumId);
                Features.ContextMenuDesigner.ContextMenuExtensions.StampAlbumId(menu, _activeAlbum.AlbumId);
            }
        }

        private void OnAlbumGridLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Grid grid)
            {
                // Each album grid gets the shared instance rather than a menu of its own.
                RadContextMenu.SetContextMenu(grid, _sharedContextMenu);

                // Track grids so we can update the shared menu when the context menu changes
                _activeGrids.Add(new WeakReference<Grid>(grid));
                // The list only grows here, so once it passes 200 entries the collected grids are
                // pruned. Live entries stay, so if more than 200 grids are alive the pruning runs
                // on every load.
                if (_activeGrids.Count > 200)
                    CleanupDeadReferences();
            }
        }

        private void UpdateAllActiveGrids()
        {
            // Walking backwards lets RemoveAt drop an entry without shifting the entries not yet
            // visited.
            for (int i = _activeGrids.Count - 1; i >= 0; i--)
            {
                if (_activeGrids[i].TryGetTarget(out Grid grid))
                {
                    RadContextMenu.SetContextMenu(grid, _sharedContextMenu);
                }
                else
                {
                    _activeGrids.RemoveAt(i);
                }
            }
        }

        private void CleanupDeadReferences()
        {
            for (int i = _activeGrids.Count - 1; i >= 0; i--)
            {
                if (!_activeGrids[i].TryGetTarget(out _))
                    _activeGrids.RemoveAt(i);
            }
        }

        public HeliumAlbum GetActiveFromContainer()
        {
            // TopContainer is the panel's front container; when there is none, the method returns
            // null.
            var container = (CarouselItem)CarouselPanel.TopContainer;
            return (HeliumAlbum)container?.Item;
        }

        public void SetAlbumData()
        {
            // Dispatch to UI thread to avoid cross-thread access with concurrent bindings
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (HeliumGlobal.Instance.ExtendedLogging)
                {
                    var count = ViewModel.Albums?.Count ?? 0;
                    var firstAlbum = ViewModel.Albums?.FirstOrDefault();
                    GeneralAppHelpers.LogIfActive($"[AlbumCarousel] SetAlbumData: albumCount={count}, firstAlbum='{firstAlbum?.AlbumName}', firstImage='{firstAlbum?.AlbumImage}'");
                }
                sampleRadCarousel.ItemsSource = ViewModel.Albums;
                // After rebinding, the carousel starts at the first album; an empty list skips
                // this step.
                if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
            });
        }

        /// <summary>
        /// Re-applies ItemsSource binding without calling ClearContainers() for blitzing performance
        /// </summary>
        public void UpdateData()
        {
            // Unlike SetAlbumData, this is not marshalled to the UI thread, so it must be called
            // on that thread.
            if (HeliumGlobal.Instance.ExtendedLogging)
            {
                var count = ViewModel.Albums?.Count ?? 0;
                var firstAlbum = ViewModel.Albums?.FirstOrDefault();
                GeneralAppHelpers.LogIfActive($"[AlbumCarousel] UpdateData: albumCount={count}, firstAlbum='{firstAlbum?.AlbumName}', firstImage='{firstAlbum?.AlbumImage}'");
            }
            sampleRadCarousel.ItemsSource = ViewModel.Albums;
            // Keep the first item visible to avoid isomorphic visual tree exceptions
            // This ensures the panel has a valid anchor item when re-binding to an updated collection
            try
            {
                if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
            }
            catch
            {
                // Carousel recreation in progress - ignore this call
            }
        }

        public void BringDataItemIntoView(HeliumAlbum album)
        {
            // Forwards to the carousel itself, not to its panel.
            sampleRadCarousel.BringDataItemIntoView(album);
        }

        public void BringDataItemIntoView(int index)
        {
            sampleRadCarousel.BringDataItemIntoView(index);
        }

        public void SetCarouselData()
        {
            // Each PathStop maps a fraction of the path, from 0 to 1, to a value. The curves are
            // symmetric around 0.5: skew goes from +15 through 0 to -15, scale peaks at 1.1
            // against 0.6 at 0.35 and 0.65, and opacity peaks at 1.
            CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
            CarouselPanel.SkewAngleYStops = new PathStopCollection
            {
                new PathStop {PathFraction = 0.15, Value = 10},
                new PathStop {PathFraction = 0.4, Value = 15},
                new PathStop {PathFraction = 0.5, Value = 0},
                new PathStop {PathFraction = 0.6, Value = -15},
                new PathStop {PathFraction = 0.85, Value = -10},
            };
            
            // Both Apply methods overwrite these opacity stops right after calling this method.
            CarouselPanel.OpacityStops = new PathStopCollection
            {
                new PathStop {PathFraction = 0.05, Value = 0.1},
                new PathStop {PathFraction = 0.1, Value = 0.2},
                new PathStop {PathFraction = 0.25, Value = 0.3},
                new PathStop {PathFraction = 0.45, Value = 0.45},
                new PathStop {PathFraction = 0.50, Value = 1},
                new PathStop {PathFraction = 0.55, Value = 0.45},
                new PathStop {PathFraction = 0.75, Value = 0.3},
                new PathStop {PathFraction = 0.9, Value = 0.2},
                new PathStop {PathFraction = 0.95, Value = 0.1},
            };

            CarouselPanel.ScaleStops = new PathStopCollection
            {
                new PathStop {PathFraction = 0.1, Value = 0.5},
                new PathStop {PathFraction = 0.27, Value = 0.55},
                new PathStop {PathFraction = 0.35, Value = 0.6},
                new PathStop {PathFraction = 0.50, Value = 1.1},
                new PathStop {PathFraction = 0.65, Value = 0.6},
                new PathStop {PathFraction = 0.73, Value = 0.55},
                new PathStop {PathFraction = 0.9, Value = 0.4},
            };
        }

        /// <summary>
        /// Clears the flat flag, then rebuilds the curves. Skew follows the user's setting, and
        /// padding and background return to carousel values.
        /// </summary>
        public void ApplyCarouselMode()
        {
            HeliumGlobal.Instance.CarouselFlatMode = false;
            SetCarouselData();
            CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
            CarouselPanel.IsScalingEnabled = true;
            CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
            CarouselPanel.PathPadding = new Thickness(0);
            CarouselPanel.Background = StyleHelper.BgDetailsGradientBrush;

            CarouselPanel.OpacityStops = new PathStopCollection
            {
                new PathStop {PathFraction = 0.05, Value = 0.1},
                new PathStop {PathFraction = 0.1, Value = 0.2},
                new PathStop {PathFraction = 0.25, Value = 0.3},
                new PathStop {PathFraction = 0.45, Value = 0.45},
                new PathStop {PathFraction = 0.5, Value = 1},
                new PathStop {PathFraction = 0.55, Value = 0.45},
                new PathStop {PathFraction = 0.75, Value = 0.3},
                new PathStop {PathFraction = 0.9, Value = 0.2},
                new PathStop {PathFraction = 0.95, Value = 0.1},
            };
        }

        /// <summary>
        /// Flat mode uses a fixed 31 items with scaling and skew off. It does not change
        /// HeliumGlobal.CarouselItems, so switching back restores the user's count.
        /// </summary>
        public void ApplyFlatMode()
        {
            HeliumGlobal.Instance.CarouselFlatMode = true;
            SetCarouselData();
            CarouselPanel.ItemsPerPage = 31;
            CarouselPanel.IsScalingEnabled = false;
            CarouselPanel.IsSkewAngleYEnabled = false;
            // A larger negative padding is used for smaller thumbnails: Small gives -4000, Medium
            // -3000, and any other size -2000.
            var padding = HeliumGlobal.Instance.ThumbnailSize switch
            {
                ThumbnailSize.Small => -4000,
                ThumbnailSize.Medium => -3000,
                _ => -2000
            };
            CarouselPanel.PathPadding = new Thickness(padding);
            CarouselPanel.Background = StyleHelper.FlatBgDetailsGradientBrush;

            // Every item except the centre one is dimmed to 0.2, with 0.1 at the outer edges.
            CarouselPanel.OpacityStops = new PathStopCollection
            {
                new PathStop {PathFraction = 0.05, Value = 0.1},
                new PathStop {PathFraction = 0.1, Value = 0.2},
                new PathStop {PathFraction = 0.25, Value = 0.2},
                new PathStop {PathFraction = 0.45, Value = 0.2},
                new PathStop {PathFraction = 0.50, Value = 1},
                new PathStop {PathFraction = 0.55, Value = 0.2},
                new PathStop {PathFraction = 0.75, Value = 0.2},
                new PathStop {PathFraction = 0.9, Value = 0.2},
                new PathStop {PathFraction = 0.95, Value = 0.1},
            };
        }


        #region Event Handlers
        /// <summary>
        /// Animation time scales with how far the selection jumps in list indices. Example: active
        /// index 3 and new index 9 give distance 6, so 200 ms. A distance of 0, or one above 11,
        /// falls to 375 ms.
        /// </summary>
        private void SampleRadCarousel_OnSelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            if (e.AddedItems == null || e.AddedItems.Count == 0)
                return;

            var album = (HeliumAlbum)e.AddedItems[0];

            var indexToMove = ViewModel.Albums.IndexOf(album);
            // If _activeAlbum is not in the list, IndexOf returns -1, so the distance becomes the
            // new index plus one.
            var distance = Math.Abs(ViewModel.Albums.IndexOf(_activeAlbum) - indexToMove);

            var time = distance switch
            {
                1 => 75,
                >= 2 and <= 3 => 150,
                >= 4 and <= 7 => 200,
                >= 8 and <= 11 => 250,
                _ => 375
            };

            CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(time);
        }

        private void SampleRadCarousel_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel scrolling uses a fixed 150 ms, overriding the distance-based value set on
            // selection.
            CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(150);
        }

        private void OnCarouselItemDoubleClick(object sender, RoutedEventArgs e)
        {
            // ParentOfType walks up from the clicked element to the CarouselItem that contains it.
            var item = (e.OriginalSource as FrameworkElement)?.ParentOfType<CarouselItem>();
            if (item != null)
            {
                var doubleClickedAlbum = (HeliumAlbum)item.Item;
                // Details open only when the double-clicked album has the active album's AlbumId;
                // double-clicking any other item does nothing here.
                if (_activeAlbum != null && doubleClickedAlbum != null && doubleClickedAlbum.AlbumId == _activeAlbum.AlbumId)
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(doubleClickedAlbum.AlbumId);
            }
        }

        private void SampleRadCarousel_OnKeyDown(object sender, KeyEventArgs e)
        {
            var searchParameter = _carouselSearchExpr;
            // Digit keys map to their character. Any other key uses its enum name, so A gives "A"
            // but Space gives "Space". The later match ignores case.
            string search = e.Key switch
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
                _ => e.Key.ToString(),
            };

            _carouselSearchExpr = searchParameter + search;

            // The timer and its handler are created once; the handler reads the field, so it
            // always sees the latest prefix.
            if (_carouselFilterTimer == null)
            {
                _carouselFilterTimer = GetTimer(850);
                _carouselFilterTimer.Tick += (_, _) =>
                {
                    _carouselFilterTimer.Stop();

                    // The first album whose name starts with the prefix wins. Its index in
                    // ViewModel.Albums is used on the carousel's Items, which relies on Albums
                    // being the bound ItemsSource in the same order.
                    var album = ViewModel.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(_carouselSearchExpr, StringComparison.CurrentCultureIgnoreCase));
                    if (album != null)
                    {
                        var index = ViewModel.Albums.IndexOf(album);
                        CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[index]);
                    }

                    // Reset after each search, whether or not a match was found, so the next key
                    // starts a new prefix.
                    _carouselSearchExpr = string.Empty;
                };
            }

            // Stopping and then starting restarts the full 850-millisecond interval.
            _carouselFilterTimer.Stop();
            _carouselFilterTimer.Start();
        }
        private void CarouselScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs eventArgs)
        {
            if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
            {
                // Within 4 px of the left end, with the first item in front, that item is brought
                // into view again to settle on it; the next check does the same for the last item
                // at the right end.
                if (eventArgs.HorizontalOffset < 4 && ((CarouselItem)CarouselPanel.TopContainer)?.Item == sampleRadCarousel.Items[0])
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);

                if (eventArgs.HorizontalOffset > (_carouselScrollViewer.ScrollableWidth - 4) && ((CarouselItem)CarouselPanel.TopContainer)?.Item == sampleRadCarousel.Items[^1])
                    CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[^1]);

                _carouselChangedTimer?.Stop();

                // Each scroll event stops the old timer and creates a new one, so the callback
                // runs once, 450 ms after the last scroll change.
                _carouselChangedTimer = GetTimer(450);
                _carouselChangedTimer.Tick += (_, _) =>
                {
                    if (CarouselPanel != null)
                    {
                        try
                        {
                            // A NullReferenceException thrown inside the callback is logged as a
                            // warning instead of propagating out of the timer tick.
                            CarouselChangedAction?.Invoke();
                        }
                        catch (NullReferenceException)
                        {
                            ServiceLocator.Instance.Log.Warning("CarouselChange was null");
                        }
                    }

                    _carouselChangedTimer.Stop();
                    _carouselChangedTimer = null;
                };

                _carouselChangedTimer.Start();
            }
        }
        /// <summary>
        /// The delay is in milliseconds, and the returned timer is not started.
        /// </summary>
        private static DispatcherTimer GetTimer(int delay) => new() { Interval = new TimeSpan(0, 0, 0, 0, delay) };

        #endregion

        #region Context Menu

        #region Set Carousel Items

        private void CarouselRadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            // Syncs the check marks with global settings. Item-count and skew entries are disabled
            // in flat mode, because ApplyFlatMode fixes 31 items and turns skew off.
            FlatModeItem.IsChecked = HeliumGlobal.Instance.CarouselFlatMode;

            SkewMenuItem.IsChecked = HeliumGlobal.Instance.CarouselSkew;

            Items15.IsChecked = HeliumGlobal.Instance.CarouselItems == 15;
            Items23.IsChecked = HeliumGlobal.Instance.CarouselItems == 23;
            Items31.IsChecked = HeliumGlobal.Instance.CarouselItems == 31;
            Items39.IsChecked = HeliumGlobal.Instance.CarouselItems == 39;

            Items15.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items23.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items31.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
            Items39.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;

            SkewMenuItem.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
        }

        private void SkewRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The toggle is saved globally and applied to the panel at once.
            HeliumGlobal.Instance.CarouselSkew = !HeliumGlobal.Instance.CarouselSkew;
            CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
        }

        private void SetNumberOfItemsRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The active album's index is taken before ItemsPerPage changes so it can be
            // re-centred afterwards; -1, meaning not found, skips the re-centre.
            var activeAlbum = ViewModel.Albums.IndexOf(_activeAlbum);
            // The menu item's Tag carries the count as a string, for example "23"; int.Parse
            // throws if it is not numeric.
            var numberOfItems = int.Parse((string)((FrameworkElement)sender).Tag);
            CarouselPanel.ItemsPerPage = numberOfItems;
            HeliumGlobal.Instance.CarouselItems = numberOfItems;

            if (activeAlbum >= 0)
                CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[activeAlbum]);
        }

        #endregion

        private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Toggles between the two layouts according to the current global flag.
            if (HeliumGlobal.Instance.CarouselFlatMode)
                ApplyCarouselMode();
            else
                ApplyFlatMode();
        }

        private void InitCarousel()
        {
            if (CarouselInitiated)
                return;
            // The reflection below each item is visible, shown at 15 % opacity and offset upward.
            sampleRadCarousel.ReflectionSettings.Visibility = Visibility.Visible;
            sampleRadCarousel.ReflectionSettings.Opacity = 0.15;
            sampleRadCarousel.ReflectionSettings.OffsetY = -15.0;
            sampleRadCarousel.ReflectionSettings.HeightOffset = -0.6;
            
            this.sampleRadCarousel.Loaded += OnSampleRadCarouselLoaded;
            CarouselInitiated = true;
        }


        
        private void OnSampleRadCarouselLoaded(object sender, RoutedEventArgs e)
        {
            if (CarouselEventsInitiated)
                return;
            CarouselEventsInitiated = true;

            // Uses the first ScrollViewer in the carousel's visual tree. If there is none, scroll
            // handling is skipped, and because the flag is already set it is never retried.
            _carouselScrollViewer = (sender as RadCarousel).ChildrenOfType<ScrollViewer>().FirstOrDefault();
            if (_carouselScrollViewer == null) return;
            _carouselScrollViewer.ScrollChanged += CarouselScrollViewer_ScrollChanged;
            
        }
        #endregion

    }
}
