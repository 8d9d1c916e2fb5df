/*
 * Drives the artists view. It shows the artists of a shared view model in one of four modes:
 * thumbnails, cards, a split list with an embedded details page, or a carousel ("flow"). It keeps
 * an optional track list, the filters, grouping and letter navigation in step with the chosen
 * mode. A mode switch writes the mode to both the global settings and the view model, then
 * SetViewGeneric re-lays out splitters, columns, templates, content presenters and grouping.
 * Loading has two phases: Page_Loaded builds the layout once and schedules DeferredStart, which
 * loads data only while the view is marked as not loaded.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls.Insights;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Core.Utils;
using MdXaml;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using HeliumTrack = Helium.App.Models.Types.HeliumTrack;
using System.Text.Json;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces.Models;
using Helium.Business.Interfaces;
using Helium.App.Dal.Interfaces;
using SVGImage.SVG;
using Helium.Models;
using ArtistViewHelpers = Helium.App.Views.ArtistViewHelpers;


namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// Interaction logic for ArtistViewUserControl.xaml
    /// </summary>
    public partial class ArtistViewUserControl : HelpBaseUserControl, IRefresh, ISelectFile, IActiveVm, IActiveView, IStatusbar, IContentUnloader, IEventAwareControl, IDisposable
    {
        #region Private Properties

        /// <summary>
        /// These services are read from the service locator on every access rather than stored in
        /// fields, so each use gets whatever instance the locator holds at that moment.
        /// </summary>
        private static IEventAggregator EventAggregator =>
            Infrastructure.Bootstrapper.ServiceLocator.Instance.EventAggregator;

        private static IHeliumArtistCache ArtistCache =>
            Infrastructure.Bootstrapper.ServiceLocator.Instance.ArtistCache;
        private static Abstractions.Interfaces.IImLog Log => Infrastructure.Bootstrapper.ServiceLocator.Instance.Log;
        private static ITrackViewBusiness TrackViewBusiness => Infrastructure.Bootstrapper.ServiceLocator.Instance.TrackViewBusiness;
        private static IArtistViewBusiness ArtistViewBusiness => Infrastructure.Bootstrapper.ServiceLocator.Instance.ArtistViewBusiness;



        /// <summary>
        /// Gets or sets a value indicating whether the disable pic filter.
        /// </summary>
        private bool DisablePicFilter { get; set; }

        /// <summary>
        /// Gets a value indicating whether is view loaded.
        /// </summary>
        public bool IsViewLoaded => _isLoaded && _initiated;


        /// <summary>
        /// Gets or sets a value indicating whether is keyboard search.
        /// </summary>
        private bool IsKeyboardSearch { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is navigating.
        /// </summary>
        private bool IsNavigating { get; set; }

        /// <summary>
        /// Gets or sets the keyboard search expr.
        /// </summary>
        private string KeyboardSearchExpr { get; set; }


        /// <summary>
        /// The dispose.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Defines the _vm
        /// </summary>
        private readonly ArtistViewVm _vm;

        /// <summary>
        /// Defines the _timer
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Defines the _isLoaded
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Defines the _initiated
        /// </summary>
        private bool _initiated;

        /// <summary>
        /// Defines the _artistDetailsPage
        /// </summary>
        private readonly ArtistDetailsUserControl _artistDetailsPage = new();

        /// <summary>
        /// Defines the _albumDetailsPage
        /// </summary>
        private readonly AlbumDetailsUserControl _albumDetailsPage = new();

        /// <summary>
        /// Defines the _tracksPage
        /// </summary>
        private readonly TracksPageUserControl _tracksPage = new("ArtistCarouselPage");

        /// <summary>
        /// Defines the _filterControlInitiated
        /// </summary>
        private bool _filterControlInitiated;

        /// <summary>
        /// Defines the _keyboardTimer
        /// </summary>
        private readonly DispatcherTimer _keyboardTimer = new()
        {
            Interval = TimeSpan.FromMilliseconds(650)
        };

        /// <summary>
        /// Defines the _navigationTimer
        /// </summary>
        private readonly DispatcherTimer _navigationTimer = new()
        {
            Interval = TimeSpan.FromMilliseconds(1000)
        };

        /// <summary>
        /// This is the scroll viewer currently hooked for switching bitmap quality.
        /// AttachScrollScalingMode replaces it when a different viewer is found, and Dispose
        /// unhooks it.
        /// </summary>
        private ScrollViewer _artistsScrollViewer;
        /// <summary>
        /// Every scroll change restarts this timer. When 150 ms pass with no further scrolling, its
        /// tick restores high-quality bitmap scaling on the list.
        /// </summary>
        private readonly DispatcherTimer _scrollIdleTimer = new()
        {
            Interval = TimeSpan.FromMilliseconds(150)
        };
        /// <summary>
        /// Holds one delegate instance, created on the first load. Page_Loaded adds it to the list
        /// box and Page_OnUnloaded removes that same instance.
        /// </summary>
        private RoutedEventHandler _rehDoubleClick;

        #endregion Private Properties

        #region Construction and Deconstruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ArtistViewUserControl"/> class.
        /// </summary>
        public ArtistViewUserControl()
        {
            // InitializeComponent must run first, because every step after it touches named
            // elements from the XAML.
            InitializeComponent();
            ViewTypeControl.SetAlbumDetailsVisibility(false);
            // The view model comes from the application resources, so this control shares one
            // ArtistViewVm instance with anything else that looks up the "ArtistViewVm" key.
            _vm = Application.Current.Resources["ArtistViewVm"] as ArtistViewVm;
            // This timer debounces the filter text box. FilterTextBox_TextChanged restarts it, and
            // OnTimerTick applies the text once 650 ms pass without typing.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(650)
            };

            SettingsImage.Visibility = Visibility.Visible;


            // Both embedded pages are created once, together with the control, and are reused as
            // presenter content across every mode switch.
            _albumDetailsPage.IsEmbedded = true;
            _artistDetailsPage.SubscribeToEvents();

            BindEventsAndActions();
        }


        /// <summary>
        /// Dispose can be called more than once, because the _disposed flag makes later calls
        /// return at once. It stops the scroll-idle timer and unhooks the scroll handler, so the
        /// viewer no longer calls into this control. It then asks the carousel to release its
        /// resources.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            _scrollIdleTimer.Stop();
            if (_artistsScrollViewer != null)
            {
                _artistsScrollViewer.ScrollChanged -= OnArtistsScrollChanged;
            }

            ArtistCarousel?.ReleaseResources();
        }

        #endregion Construction and Deconstruction

        #region Private Methods

        /// <summary>
        /// The bind events and actions.
        /// </summary>
        private void BindEventsAndActions()
        {
            // Wires the controls, the view-model callbacks, the filters and the timers to each
            // other. It runs from the constructor, so the handlers added here are registered once
            // per control instance.
            _artistDetailsPage.ToggleHeaderButton.Visibility = Visibility.Visible;
            _artistDetailsPage.IsEmbedded = true;

            _timer.Tick += OnTimerTick;
            _scrollIdleTimer.Tick += OnScrollIdleTimerTick;
            // With the shared view model as DataContext, the XAML bindings of this control resolve
            // against it.
            DataContext = _vm;

            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            Rating.OnRatingChanged += (_, _) =>
            {
                _vm.RatingFilter = Rating.Value;
            };

            // The view model is not written while DisablePicFilter is set. RestoreQuickFilter sets
            // the flag while it sets the control, so a FilterChanged raised at that moment leaves
            // the restored view-model value alone.
            PictureFilterUserControl.FilterChanged += () =>
            {
                if (!DisablePicFilter)
                {
                    _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
                }
            };

            // The view model calls this after an artist image changes. With a non-empty path, it
            // finds the container of the selected artist and the first ArtistImageUserControl
            // inside it, then reloads that image from the path. ContainerFromItem returns null for
            // items whose container has not been generated, so an artist that is not realized is
            // skipped. The items are refreshed in every case. For example, OnArtistPictureChanged
            // passes an empty string, so only Items.Refresh runs.
            _vm.UpdateItemSourceAction += (newImagePath) =>
            {
                if (!string.IsNullOrEmpty(newImagePath))
                {
                    var artist = ArtistsListBox.SelectedItem as HeliumArtist;
                    if (artist != null)
                    {
                        var container = ArtistsListBox.ItemContainerGenerator.ContainerFromItem(artist) as RadListBoxItem;
                        if (container != null)
                        {
                            var picture = container.FindVisualChilds<ArtistImageUserControl>()?.FirstOrDefault();
                            if (picture != null)
                            {
                                picture.Refresh(newImagePath);
                            }
                        }
                    }
                }

                ArtistsListBox.Items.Refresh();
            };

            // These callbacks let the view model scroll this control's list without holding a
            // reference to the list box.
            _vm.ScrollToLetterAction = InternalScrollToLetter;
            _vm.ScrollToArtistAction = InternalScrollToArtist;

            // Mode buttons report through InternalModeChanged. The insights button instead opens
            // the separate insights view through the main window.
            ViewTypeControl.ModeChanged = InternalModeChanged;
            ViewTypeControl.InsightsClicked = SetInsightsViewAsync;
            ViewTypeControl.SetInsightsVisibility(true);
            ViewTypeControl.SetFlowVisibility(true);

            // In split mode the details page is first told that the picture changed and then
            // reloads it. In every other mode only the reload runs.
            _vm.UpdateBackgroundPictureAction += () =>
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    _artistDetailsPage.PictureUpdated();
                }

                _artistDetailsPage.ReloadPicture();
            };



            _vm.SetFocusToListBoxAction += () =>
            {
                //fixes when focus is lost after editing an artist picture on doubleclick
                //still not sure why it happens
                ArtistsListBox.UpdateLayout();
                // ContainerFromItem returns a container only after layout has generated it, which
                // is why UpdateLayout runs first. If the container is still null, focus stays
                // where it is.
                var visibleItem = ArtistsListBox.ItemContainerGenerator.ContainerFromItem(ArtistsListBox.SelectedItem) as RadListBoxItem;
                visibleItem?.Focus();
            };

            // The track page is embedded without its own filter and without filling itself. Its
            // items arrive through the UpdateItemSource calls in this control.
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.HideFilter();
            _tracksPage.NoDefaultPopulate = true;
            BindShortCuts();

            // The flag stops the filter actions from being added twice. Applying a filter saves
            // the filter file, records the filter globally and refreshes the list. Resetting saves
            // the file, clears the global filter and also clears every quick filter through
            // ResetFilter.
            if (!_filterControlInitiated)
            {
                _filterControlInitiated = true;
                FilterControl.HorisontalFilterView = HorisontalFilterView.Artists;
                FilterControl.ApplyFilterAction += (filter) =>
                {
                    FilterControl.SaveFilter(TalrofenHelpers.ArtistFilterFile);
                    HeliumGlobal.Instance.ActiveArtistFilter = filter;
                    RefreshWithFilter();
                };
                FilterControl.ResetFilterAction += () =>
                {
                    FilterControl.SaveFilter(TalrofenHelpers.ArtistFilterFile);
                    HeliumGlobal.Instance.ActiveArtistFilter = string.Empty;
                    ResetFilter();
                };

                //Load current filter
                FilterControl.LoadFilter(TalrofenHelpers.ArtistFilterFile);
            }

            _vm.UpdateAdvancedFilterState();

            LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;

            // Fires 650 ms after the last search key. It ends the search, then runs one final
            // lookup with IsKeyboardSearch false, so the match gets focus and the selection
            // handler runs. Only after that is the typed text cleared; the order matters because
            // the lookup needs the text.
            _keyboardTimer.Tick += (_, _) =>
            {
                _keyboardTimer.Stop();
                IsKeyboardSearch = false;
                LookupArtistByKeyboardSearch();
                KeyboardSearchExpr = string.Empty;
            };
            // Closes the navigation window 1000 ms after the last arrow key, unless Lb_OnKeyUp has
            // already closed it.
            _navigationTimer.Tick += (_, _) =>
            {
                _navigationTimer.Stop();
                IsNavigating = false;
            };
        }

        /// <summary>
        /// When GeneralAppHelpers.ShowUpgradeVersionDialog is false, the mode selector is put back
        /// to its default and the mode does not change. Otherwise the selected mode is dispatched.
        /// Each Set...View method returns early if its mode is already active, and a mode not
        /// listed here is ignored.
        /// </summary>
        private void InternalModeChanged()
        {
            //if upgrade is required, then bail out
            if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
            {
                ViewTypeControl.SetDefault();
                return;
            }

            switch (ViewTypeControl.ViewMode)
            {
                default:
                    return; //do nothing

                case ViewModes.Thumbs:
                    SetThumbnailsView();
                    break;

                case ViewModes.Cards:
                    SetCardView();
                    break;

                case ViewModes.Split:
                    SetSplitView();
                    break;

                case ViewModes.Flow:
                    SetFlowView();
                    break;

                case ViewModes.Insights:
                    SetInsightsViewAsync();
                    break;
            }
        }

        /// <summary>
        /// The internal scroll to artist.
        /// </summary>
        /// <param name="s">The s<see cref="string"/>.</param>
        private void InternalScrollToArtist(string s)
        {
            // Picks the first artist in the current list order whose sort key or display name
            // starts with the text, ignoring case; UseSortOrder decides which of the two is used.
            // For example, "be" matches "Beatles" by name, but "The Beatles" only if its sort key
            // begins with "be". With no match the scroll position stays as it is.
            var itm = HeliumGlobal.Instance.UseSortOrder
                ? _vm.Artists.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase))
                : _vm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
            if (itm != null)
            {
                // ScrollIntoView is switched on only around this explicit call and off again
                // afterwards. Every place in this control that scrolls the list uses the same
                // pattern.
                ArtistsListBox.IsScrollIntoViewEnabled = true;
                ArtistsListBox.ScrollIntoView(itm);
                ArtistsListBox.IsScrollIntoViewEnabled = false;
            }
        }

        /// <summary>
        /// The internal scroll to letter.
        /// </summary>
        /// <param name="s">The s<see cref="string"/>.</param>
        private void InternalScrollToLetter(string s)
        {
            // In split mode the artists are shown by GroupedArtists rather than the list box, so
            // the jump to a letter is passed to that control. In other modes the lookup works as
            // in InternalScrollToArtist.
            if (_vm.ViewMode == ViewModes.Split)
            {
                GroupedArtists.ScrollToLetter(s);
                return;
            }
            var itm = HeliumGlobal.Instance.UseSortOrder
                ? _vm.Artists.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase))
                : _vm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
            if (itm != null)
            {
                ArtistsListBox.IsScrollIntoViewEnabled = true;
                ArtistsListBox.ScrollIntoView(itm);
                ArtistsListBox.IsScrollIntoViewEnabled = false;
            }
        }

        /// <summary>
        /// The subscribe to events.
        /// </summary>
        public void SubscribeToEvents()
        {
            // The constructor does not make these subscriptions, and none of this control's own
            // code calls SubscribeToEvents. The handlers below stay inactive until the owner of
            // the control calls this method.
            EventAggregator.Subscribe<AdvancedFilterToggledEvent>(OnAdvancedFilterToggled);
            EventAggregator.Subscribe<RatingChangedEvent>(OnRatingChanged);
            EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
            EventAggregator.Subscribe<ColVolUpdatedEvent>(OnColVolUpdated);
            EventAggregator.Subscribe<ArtistPictureChangedEvent>(OnArtistPictureChanged);
            EventAggregator.Subscribe<ArtistImagePastedEvent>(OnArtistImagePasted);
            EventAggregator.Subscribe<ArtistFavouriteChangedEvent>(OnArtistFavouriteChanged);
            EventAggregator.Subscribe<ArtistFavouriteChangedSoftEvent>(OnArtistFavouriteChangedSoft);
            EventAggregator.Subscribe<ArtistNameChangedEvent>(OnArtistNameChanged);
            EventAggregator.Subscribe<AlbumNameChangedEvent>(OnAlbumNameChanged);
            EventAggregator.Subscribe<TracksRemovedEvent>(OnTracksRemoved);
            EventAggregator.Subscribe<ArtistUpdatedEvent>(OnArtistUpdated);
            // These two events are subscribed asynchronously, to match their Task-returning
            // handlers.
            EventAggregator.SubscribeAsync<MultipleArtistsEditedEvent>(OnMultipleArtistsEdited);
            EventAggregator.Subscribe<ArtistViewOptionsChangedEvent>(OnArtistViewOptionsChanged);
            EventAggregator.Subscribe<RedrawArtistViewEvent>(OnRedrawArtistView);
            EventAggregator.SubscribeAsync<ArtistCarouselChangedEvent>(OnArtistCarouselChangedEvent);
            EventAggregator.Subscribe<ArtistInsightsFilterEvent>(OnArtistInsightsFilterEvent);
            EventAggregator.Subscribe<CountryFilterEvent>(OnCountryFilter);
        }

        /// <summary>
        /// Only a country filter aimed at the artists view and carrying an id list is handled.
        /// Every quick filter is cleared while BlockRefresh is set, and the flag is released before
        /// one explicit RefreshWithFilter. After a yield to the dispatcher, the refreshed list is
        /// cut down to the given ids. For example, ids {3, 7} keep at most the two artists whose
        /// ArtistId is 3 or 7.
        /// </summary>
        private async void OnCountryFilter(CountryFilterEvent data)
        {
            if (data.TargetView != CountryFilterTargetView.Artists) return;
            if (data.ArtistIds == null) return;

            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.FilterString = string.Empty;
            _vm.IsAlbumArtist = false;
            _vm.PictureFilter = PictureFilters.None;
            PictureFilterUserControl.SetFilterType(PictureFilters.None);
            _vm.BlockRefresh = false;

            _vm.RefreshWithFilter();
            await Task.Yield();

            // A HashSet makes each membership test a lookup, instead of a scan of the id list for
            // every artist.
            var ids = new HashSet<int>(data.ArtistIds);
            _vm.Artists = new ObservableCollection<HeliumArtist>(_vm.Artists.Where(a => ids.Contains(a.ArtistId)));

            // The replaced collection gets grouping applied again. The result is then shown as
            // thumbnails, the main window is asked to show the artists view, and the status bar
            // text is cleared.
            InternalApplyGroupingToViews();
            SetThumbnailsView();

            GeneralAppHelpers.GetMainWindow.ShowArtistsViewNoRefresh();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        /// <summary>
        /// Follows the same reset-then-narrow sequence as OnCountryFilter, but it also resets the
        /// advanced filter control. The favourites insight is expressed by turning IsFavourite on.
        /// If GetInsightsFilterArtistIds returns null, the refreshed list is kept whole, yet the
        /// view still switches to thumbnails.
        /// </summary>
        private async void OnArtistInsightsFilterEvent(ArtistInsightsFilterEvent data)
        {
            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.FilterString = string.Empty;
            _vm.IsAlbumArtist = false;
            _vm.PictureFilter = PictureFilters.None;
            PictureFilterUserControl.SetFilterType(PictureFilters.None);
            FilterControl.ResetFilter();

            //special case when the filter is favourites
            if (data.Filter == ArtistInsightsFilter.Favourites)
            {
                _vm.IsFavourite = true;
            }

            _vm.BlockRefresh = false;
            _vm.RefreshWithFilter();
            await Task.Yield(); // Let the UI update after setting Artists
            var ids = _vm.GetInsightsFilterArtistIds(data.Filter);
            if (ids != null)
            {
                var idSet = new HashSet<int>(ids);
                _vm.Artists = new ObservableCollection<HeliumArtist>(
                    _vm.Artists.Where(a => idSet.Contains(a.ArtistId)));

                InternalApplyGroupingToViews();
            }
            SetThumbnailsView();
            GeneralAppHelpers.GetMainWindow.ShowArtistsViewNoRefresh();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }

        /// <summary>
        /// The page_ loaded.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The e <see cref="RoutedEventArgs"/>.</param>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, not only the first. GroupedArtists gets the view model each
            // time. The one-time layout work is guarded by _initiated, and data loading by
            // _isLoaded.
            GroupedArtists.InitComponent(_vm);        
            // Loaded runs each time the view is shown again, so the two actions are assigned, not
            // added, and a selection runs its handler once.
            GroupedArtists.ArtistSelectedAction = async (artistId) =>
            {
                // Looks the artist up in the cache by id. Only in split mode does it load the
                // details and put the artist details page back into the presenter, where an album
                // selection may have left the album page.
                var artist = ArtistCache.GetById(artistId);
                _vm.SelectedArtist = artist;
                if (_vm.ViewMode == ViewModes.Split)
                {
                    await SelectionChangedSplitMode();
                    ContentPresenter.Content = _artistDetailsPage;
                }
            };
            GroupedArtists.AlbumSelectedAction = async (albumId) =>
            {
                // Picking an album replaces the right-hand content with the album details page.
                // SelectedFilesAsync checks for this page to decide where files come from.
                ContentPresenter.Content = _albumDetailsPage;
                await _albumDetailsPage.AlbumSelected(albumId);
            };
            await _tracksPage.AdjustFilterForTrackViewsAsync(true);
            ArtistsListBox.Focus();

            // One-time layout: splitters, the saved view mode, carousel binding, templates and
            // presenter assignment. A one-shot timer applies the saved column widths and carousel
            // height 500 ms later.
            if (!_initiated)
            {
                _initiated = true;

                SetSplitters();

                ViewTypeControl.HideDetails();
                ViewTypeControl.SetMode(HeliumGlobal.Instance.ArtistsViewMode);
                ArtistCarousel.InitControl(_vm);

                // Applies the mode from settings. Each Set...View method returns early when the
                // view model already has that mode, so no layout work runs if the modes already
                // match. A saved Insights mode has no case here.
                switch (HeliumGlobal.Instance.ArtistsViewMode)
                {
                    case ViewModes.Thumbs:
                        SetThumbnailsView();
                        break;
                    case ViewModes.Cards:
                        SetCardView();
                        break;
                    case ViewModes.Split:
                        SetSplitView();
                        break;
                    case ViewModes.Flow:
                        SetFlowView();
                        break;
                }

                ApplyTemplates();

                // Flow shows only the carousel container, and every other mode shows only the main
                // container.
                if (_vm.ViewMode == ViewModes.Flow)
                {
                    if (ArtistCarouselContainer.Visibility == Visibility.Collapsed)
                    {
                        MainContainer.Visibility = Visibility.Collapsed;
                        ArtistCarouselContainer.Visibility = Visibility.Visible;
                    }

                    MainContainer.Visibility = Visibility.Collapsed;
                    ArtistCarouselContainer.Visibility = Visibility.Visible;
                }
                else
                {
                    if (MainContainer.Visibility == Visibility.Collapsed)
                    {
                        ArtistCarouselContainer.Visibility = Visibility.Collapsed;
                        MainContainer.Visibility = Visibility.Visible;
                    }
                }

                AssignTrackListControl();

                var tmr = new DispatcherTimer();
                tmr.Interval = TimeSpan.FromMilliseconds(500);
                tmr.Tick += (_, _) =>
                {
                    tmr.Stop();
                    InternalResizeControls();
                };
                tmr.Start();
            }

            // Bound again on every load, so the view model points at this control's interfaces
            // once more.
            _vm.BindInterfaces(this, this);
            GlobalViewStates.ActiveViewType = ViewTypes.Artists;

            // The handler is added on every load and removed in Page_OnUnloaded, which keeps one
            // registration for each time the view is shown.
            _rehDoubleClick ??= OnMouseDoubleClick;
            ArtistsListBox.AddHandler(MouseDoubleClickEvent, _rehDoubleClick);



            //set this any second load so we dont get left with none before anything is shown
            await EventAggregator.PublishAsync(new ViewChangedEvent());

            //do all other requirements here
            if (!_isLoaded)
            {
                // DeferredStart is started from a one-shot timer tick through the dispatcher, not
                // inline, so Page_Loaded returns before data loading begins. A failure is logged
                // as a warning and does not propagate.
                var deferredTimer = new DispatcherTimer { Interval = new TimeSpan(250) };
                deferredTimer.Tick += (_, _) =>
                {
                    deferredTimer.Stop();

                    GeneralAppHelpers.CurrentDispatcher.InvokeAsync((Func<Task>)(async () =>
                    {
                        try
                        {
                            await DeferredStart();
                        }
                        catch (Exception ex)
                        {
                            Log.Warning($"ArtistViewUserControl.DeferredStart failed: {ex.Message}");
                        }
                    }));
                };

                deferredTimer.Start();
            }
        }

        /// <summary>
        /// _isLoaded is set before the first await, so a Loaded that arrives while loading is still
        /// running does not schedule a second start. Then it refreshes the data and reapplies any
        /// saved quick filter. It selects the first country and artist group under BlockRefresh,
        /// and finally reapplies templates and grouping.
        /// </summary>
        private async Task DeferredStart()
        {
            _isLoaded = true;

            //do delayed start up

            await _vm.Refresh();
            RestoreQuickFilter();
            UpdateAlbArtToggleColor();
            _vm.BlockRefresh = true;
            // Index 0 is read directly, so both lists must hold at least one entry once Refresh
            // has finished.
            _vm.SelectedCountry = _vm.Countries[0];
            _vm.SelectedArtistGroup = _vm.ArtistGroups[0];
            _vm.BlockRefresh = false;

            ApplyTemplates();

            InternalApplyGroupingToViews();
        }
        
        /// <summary>
        /// Finds the first artist whose name starts with the typed text, ignoring case under the
        /// current culture; for example, "QU" matches "Queen". While typing is in progress
        /// (IsKeyboardSearch true), it only moves the selection. The final call from the keyboard
        /// timer also focuses the container and runs the selection handler by hand, even when
        /// nothing matched, so the dependent panes update.
        /// </summary>
        private void LookupArtistByKeyboardSearch()
        {
            var itm = _vm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture));
            ArtistsListBox.IsScrollIntoViewEnabled = true;

            if (itm != null)
            {
                ArtistsListBox.SelectedItem = itm;

                //on keyup is blocked while searching
                if (!IsKeyboardSearch)
                {
                    //fixes when focus is lost on searching by keys, updatelayout needed for some reason
                    ArtistsListBox.UpdateLayout();
                    (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(itm) as RadListBoxItem)?.Focus();

                    //call manually since we may not be able to track the change with filtering that occurs
                    Lb_OnSelectionChanged(null, null);
                }
            }
            else
            {
                //call manually since we may not be able to track the change with filtering that occurs
                if (!IsKeyboardSearch)
                {
                    Lb_OnSelectionChanged(null, null);
                }
            }

            ArtistsListBox.IsScrollIntoViewEnabled = false;
        }

        public void RebindHard()
        {
            _tracksPage.RebindHard();
        }

        /// <summary>
        /// The bind short cuts.
        /// </summary>
        private void BindShortCuts()
        {
            InputBindings.Clear(); //make sure we get nothing left
            _vm.BindShortcuts(this);
        }

        /// <summary>
        /// The rebind.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task Rebind()
        {
            await _vm.Refresh();
        }

        /// <summary>
        /// The set needs refresh.
        /// </summary>
        public void SetNeedsRefresh()
        {
            // Marks the data as stale. The next Loaded sees _isLoaded false and schedules
            // DeferredStart, which reloads the data. Until then IsViewLoaded is false as well.
            _isLoaded = false;
        }

        /// <summary>
        /// Lets the owner mark the data as current, so the next Loaded does not schedule
        /// DeferredStart.
        /// </summary>
        public void MarkViewLoaded()
        {
            _isLoaded = true;
        }
        /// <summary>
        /// The assign track list control.
        /// </summary>
        private void AssignTrackListControl()
        {
            // Places the shared track page according to the mode. Thumbs and cards put it in the
            // horizontal track-list presenter when the track list option is on. Flow puts it in
            // the main presenter. Split shows either the track page or the artist details page on
            // the right. When the option is off in thumbs or cards, nothing moves and the
            // presenters keep their previous content.
            if (_vm.ViewMode == ViewModes.Thumbs)
            {
                if (HeliumGlobal.Instance.ShowTrackListInArtistView)
                {
                    // The other presenter is emptied in the same step, because an element can be
                    // the content of only one presenter at a time.
                    ContentPresenter.Content = null;
                    ArtistHorTracklistContentPresenter.Content = _tracksPage;
                }
            }
            else if (_vm.ViewMode == ViewModes.Cards)
            {
                if (HeliumGlobal.Instance.ShowTrackListInArtistView)
                {
                    ContentPresenter.Content = null;
                    ArtistHorTracklistContentPresenter.Content = _tracksPage;
                }
            }
            else if (_vm.ViewMode == ViewModes.Flow)
            {
                MainContentPresenter.Content = _tracksPage;
                ArtistHorTracklistContentPresenter.Content = null;
            }
            else if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    ContentPresenter.Content = _tracksPage;
                    ArtistHorTracklistContentPresenter.Content = null;
                }
                else
                {
                    ContentPresenter.Content = _artistDetailsPage;
                }
            }
        }

        /// <summary>
        /// The soft view change.
        /// </summary>
        public void SoftViewChange()
        {
            // Writes the artist count to the status bar, such as "42" followed by the translated
            // word for artists. This happens only while this view is the active one and a main
            // window exists. In split mode it also rebinds the details page's data sources.
            // Exceptions are logged and swallowed.
            try
            {
                if (GlobalViewStates.ActiveViewType == ViewTypes.Artists)
                {
                    if (GeneralAppHelpers.GetMainWindow != null)
                    {
                        var text = $"{_vm.Artists.Count} {TranslationHelper.GetString("Artists")}";
                        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(text);
                    }
                }
                if (_vm.ViewMode == ViewModes.Split)
                {
                    _artistDetailsPage.RebindDataSources();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"ArtistViewUserControl.SoftViewChange: {ex.Message}, st:{ex.StackTrace}");
                return;
            }
        }

        /// <summary>
        /// Removes the double-click handler that Page_Loaded added and unloads the track page
        /// content. Unlike UnloadContent, it leaves the artist details page loaded.
        /// </summary>
        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            ArtistsListBox?.RemoveHandler(MouseDoubleClickEvent, _rehDoubleClick);
            _tracksPage?.UnloadContent();
        }

        /// <summary>
        /// The refresh with filter.
        /// </summary>
        private void RefreshWithFilter()
        {
            // Every refresh driven by a filter also reapplies grouping, so the grouped views and
            // the letters bar match the refreshed list.
            _vm.RefreshWithFilter();
            InternalApplyGroupingToViews();
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// The timer_ tick.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Runs once 650 ms pass without typing. It refreshes only if the text differs from the
            // filter already applied, so re-entering the same text causes no refresh.
            _timer.Stop();
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }

        /// <summary>
        /// The refresh data.
        /// </summary>
        public void RefreshData()
        {
            // In split mode the grouped control and in flow mode the carousel receive the data
            // directly. Grouping is reapplied in every mode.
            switch (_vm.ViewMode)
            {
                case ViewModes.Split:
                    GroupedArtists?.UpdateSource(_vm);
                    break;
                case ViewModes.Flow:
                    ArtistCarousel.SetArtistData();
                    break;
            }
            InternalApplyGroupingToViews();
        }

        /// <summary>
        /// The show selected artist.
        /// </summary>
        private void ShowSelectedArtist()
        {
            // Opens the artist details view in the main window for the selected artist. With no
            // selection nothing happens.
            var itm = (HeliumArtist)ArtistsListBox.SelectedItem;
            if (itm != null)
            {
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(itm.ArtistId, true);
            }
        }

#region Event Handlers

        /// <summary>
        /// The lb_ on mouse double click.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The e <see cref="RoutedEventArgs"/>.</param>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (_vm.ViewMode == ViewModes.Split) return; //we shouldnt be able to goto view anyway

            if (ArtistsListBox.SelectedItem != null)
            {
                ShowSelectedArtist();
            }
        }

        /// <summary>
        /// The filter text box_ text changed.
        /// </summary>
        /// <param name="sender">The sender <see cref="object"/>.</param>
        /// <param name="e">The e <see cref="TextChangedEventArgs"/>.</param>
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering starts at three characters. Each change at three or more characters
            // restarts the debounce timer, so typing "abcd" quickly leads to one refresh with
            // "abcd", 650 ms after the last key. Below three characters an applied text filter is
            // cleared at once. This happens only if one was set, so typing "a" and then "ab"
            // refreshes nothing.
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

        /// <summary>
        /// The set view mode.
        /// </summary>
        private void SetViewMode()
        {
            // In split mode the artist column takes the saved width, the splitter gets 5 px, and
            // the details take the rest. If the grid width minus the artist column's rendered
            // width is under 70 px, the artist column falls back to 256 px. For example, a 600 px
            // grid with a 560 px column leaves 40, so the column becomes 256. Other modes give the
            // whole width to the artist list and set the splitter and content columns to zero.
            if (_vm.ViewMode == ViewModes.Split)
            {
                if (_vm.SelectedArtist == null)
                {
                    _artistDetailsPage.InnerBorder.Visibility = Visibility.Collapsed;
                }
                var gridSize = AlbumListGrid.ActualWidth;
                ArtistCd.Width = new GridLength(HeliumGlobal.Instance.ArtistViewLsbWidth);
                SplitterCd.Width = new GridLength(5);
                ContentCd.Width = new GridLength(1, GridUnitType.Star);
                if (IsInitialized && gridSize - ArtistCd.ActualWidth < 70)
                {
                    ArtistCd.Width = new GridLength(256);
                }
            }
            else
            {
                ArtistCd.Width = new GridLength(1, GridUnitType.Star);
                SplitterCd.Width = new GridLength(0);
                ContentCd.Width = new GridLength(0);
                ArtistsListBox.Background = StyleHelper.MainBgBrush;
            }
            ApplyTemplates();
        }

        /// <summary>
        /// The apply templates.
        /// </summary>
        private void ApplyTemplates()
        {
            //no need for templates, that panel will handle the views just fine
            if (_vm.ViewMode == ViewModes.Split) return;

            // No resources are looked up and no templates applied once application shutdown has
            // started.
            if (Application.Current?.Dispatcher?.HasShutdownStarted ?? false)
            {
                return;
            }

            // Thumbs and the other list modes use the thumbnail template, slim or full according
            // to UseOptimizedAlbumTemplate. Cards replace it with the card template and the card
            // items panel. Both paths use the same simple item container style.
            var s = HeliumGlobal.Instance.UseOptimizedAlbumTemplate ? "ArtistThumbnailTemplateSlim" : "ArtistThumbnailTemplate";


            if (_vm.ViewMode == ViewModes.Cards)
            {
                s = "ArtistCardviewTemplate";
                var dot = TryFindResource(s) as DataTemplate;

                //choose specific panel
                var itemsPanelTemplate = TryFindResource("ArtistCardViewItemsPanelTemplate") as ItemsPanelTemplate;

                //sets the content display type
                ArtistsListBox.ItemContainerStyle = TryFindResource("RadListBoxItemStyle") as Style;//style needs to be simple listboxitem style
                ArtistsListBox.ItemsPanel = itemsPanelTemplate;
                ArtistsListBox.ItemTemplate = dot;
            }
            else
            {
                var dot = TryFindResource(s) as DataTemplate;

                //choose specific panel
                var itemsPanelTemplate = TryFindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

                //sets the content display type
                ArtistsListBox.ItemContainerStyle = TryFindResource("RadListBoxItemStyle") as Style;//style needs to be simple listboxitem style

                ArtistsListBox.ItemsPanel = itemsPanelTemplate;

                ArtistsListBox.ItemTemplate = dot;
            }
            ArtistsListBox.Background = StyleHelper.MainBgBrush;

            // Hooking the scroll viewer is queued at Loaded priority, after the new templates take
            // effect. AttachScrollScalingMode ignores the call when the viewer it finds is the one
            // already hooked.
            Dispatcher.BeginInvoke(new Action(AttachScrollScalingMode), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// The previous viewer is unhooked before the new one is hooked, so only one viewer drives
        /// the scroll-idle timer.
        /// </summary>
        private void AttachScrollScalingMode()
        {
            var sv = FindVisualChild<ScrollViewer>(ArtistsListBox);
            if (sv == null || sv == _artistsScrollViewer)
            {
                return;
            }

            if (_artistsScrollViewer != null)
            {
                _artistsScrollViewer.ScrollChanged -= OnArtistsScrollChanged;
            }

            _artistsScrollViewer = sv;
            _artistsScrollViewer.ScrollChanged += OnArtistsScrollChanged;
        }

        /// <summary>
        /// ScrollChanged also fires for extent or viewport changes with zero offset change, and
        /// those are ignored. While the list scrolls, images use low-quality scaling. Each change
        /// restarts the 150 ms idle timer, whose tick switches back to high quality.
        /// </summary>
        private void OnArtistsScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange == 0 && e.HorizontalChange == 0)
            {
                return;
            }

            RenderOptions.SetBitmapScalingMode(ArtistsListBox, BitmapScalingMode.LowQuality);
            _scrollIdleTimer.Stop();
            _scrollIdleTimer.Start();
        }

        private void OnScrollIdleTimerTick(object sender, EventArgs e)
        {
            _scrollIdleTimer.Stop();
            RenderOptions.SetBitmapScalingMode(ArtistsListBox, BitmapScalingMode.HighQuality);
        }

        /// <summary>
        /// A depth-first search that checks each child before it descends into that child, and
        /// returns the first T in visual-tree order. A null parent, or no match at all, gives null.
        /// For the list box, this finds the scroll viewer of the list itself before any scroll
        /// viewer nested inside an item.
        /// </summary>
        private static T? FindVisualChild<T>(DependencyObject? parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed)
                {
                    return typed;
                }

                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        /// <summary>
        /// The reset filter.
        /// </summary>
        private void ResetFilter()
        {
            //avoid double refreshs
            _vm.BlockRefresh = true;
            // Rating, favourite, text and album-artist are cleared while BlockRefresh is set.
            // Country and group go back to their first entries after the flag is released. Then
            // one explicit refresh runs, after which the picture filter is cleared and the
            // album-artist button color updated.
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.IsAlbumArtist = false;
            _vm.BlockRefresh = false;

            // With null-conditional indexing, a null list sets the selection to null instead of
            // throwing.
            _vm.SelectedCountry = _vm.Countries?[0];
            _vm.SelectedArtistGroup = _vm.ArtistGroups?[0];

            _vm.RefreshWithFilter();
            _vm.PictureFilter = PictureFilters.None;
            PictureFilterUserControl.SetFilterType(PictureFilters.None);
            UpdateAlbArtToggleColor();
        }


        /// <summary>
        /// The set filter.
        /// </summary>
        /// <param name="args">The args<see cref="NavFilterArguments"/>.</param>
        public void SetFilter(Abstractions.Types.NavFilterArguments args)
        {
            // The rating from the navigation arguments goes through DownsizeRating and is halved
            // to give the star value. The other arguments map directly onto the favourite flag,
            // the text box and the album-artist filter.
            var stars = TalrofenHelpers.DownsizeRating(args.Rating) / 2;
            Rating.Value = stars;
            _vm.IsFavourite = args.IsFavourite;
            FilterTextBox.Text = args.SearchSql;
            _vm.IsAlbumArtist = args.AlbumArtists;
        }

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        #endregion Event Handlers

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl, Alt, Shift or Windows each count as a modifier. Only a bare Enter opens the
            // artist details. F2 edits the selected artist whether or not a modifier is held.
            var modifier = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
            if (e.Key == System.Windows.Input.Key.Enter && !modifier)
            {
                e.Handled = true;
                ShowSelectedArtist();
            }
            else
            {
                if (e.Key == System.Windows.Input.Key.F2 && _vm.SelectedArtist != null)
                {
                    _vm.EditArtistCommand.Execute(_vm.SelectedArtist.ArtistId);
                }
            }
        }

        public ViewModelBase ViewModel => _vm;

        #region Key Command
        /// <summary>
        /// Maps fixed shortcut keys to the view model's artist commands. For an unknown key,
        /// TryGetValue leaves cmd as null, and null is returned. The map is rebuilt on each call,
        /// so it holds the command instances the view model exposes right then.
        /// </summary>
        public RelayCommand? CommandByKey(string key)
        {
            var keyMap = new Dictionary<string, RelayCommand>
            {
                { "Art_EditArtistCommand", _vm.EditArtistCommand },
                { "Art_RenameArtistCommand", _vm.RenameArtistCommand },
                { "Art_ChangeArtistPictureCommand", _vm.ChangeArtistPictureCommand },
                { "Art_DownloadArtistPictureCommand", _vm.DownloadArtistPictureCommand },
                { "Art_ClearArtistPictureCommand", _vm.ClearArtistPictureCommand },
                { "Art_ViewOriginalCommand", _vm.ViewOriginalCommand }
            };
            keyMap.TryGetValue(key, out var cmd);
            return cmd;
        }

        #endregion
        /// <summary>
        /// The selected file.
        /// </summary>
        public string SelectedFile
        {
            // A selected file exists only in split mode. It comes from the track page when that
            // page is shown, otherwise from the artist details page. Every other mode gives an
            // empty string.
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                    {
                        return _tracksPage.SelectedFile;
                    }
                    return _artistDetailsPage.SelectedFile;
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// Gets the selected files.
        /// </summary>
        /// <value>The selected files.</value>
        public async Task<IMFileList> SelectedFilesAsync()
        {
            // In split mode the files come from the right-hand pane in use. That is the track page
            // when its option is on, the album details page when it is the current content after
            // an album pick, and otherwise the artist details page. Other modes return a new,
            // empty list.
            if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    return await _tracksPage.SelectedFilesAsync();
                }
                else if (ContentPresenter.Content == _albumDetailsPage)
                {
                    return await _albumDetailsPage.SelectedFilesAsync();
                }

                return await _artistDetailsPage.SelectedFilesAsync();
            }
            else
            {
                return new IMFileList();
            }
        }

        /// <summary>
        /// Only split mode with the track list shown asks for a count. Every other case, including
        /// split mode showing artist details, gives 0.
        /// </summary>
        public async Task<int> SelectedFilesCountAsync()
        {
            if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    return await _tracksPage.SelectedFilesCountAsync();
                }
            }

            return 0;
        }

        public void SyncSongPositionBar()
        {
        }

        /// <summary>
        /// The view has files async.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> ViewHasFilesAsync()
        {
            await Task.CompletedTask;
            return false; ;
        }

        /// <summary>
        /// The select all files if none selected async.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task SelectAllFilesIfNoneSelectedAsync()
        {
            // Only split mode with the track list shown passes this on to the track page; every
            // other case does nothing.
            if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
                }
            }
        }

        /// <summary>
        /// The toggle multiselect.
        /// </summary>
        public void ToggleMultiselect()
        {
        }

        /// <summary>
        /// The selected neon tracks.
        /// </summary>
        /// <value>The selected neon tracks.</value>
        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            // In split mode the tracks come from the track page or the details page, according to
            // the option. Other modes return null, while SelectedNeonAlbums returns an empty array
            // instead.
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                    {
                        return _tracksPage.SelectedNeonTracks;
                    }
                    else
                    {
                        return _artistDetailsPage.SelectedNeonTracks;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The selected neon albums.
        /// </summary>
        /// <value>The selected neon albums.</value>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    return _artistDetailsPage.SelectedNeonAlbums; ;
                }

                return Array.Empty<INeonAlbum>();
            }
        }

        /// <summary>
        /// The selected neon artists.
        /// </summary>
        /// <value>The selected neon artists.</value>
        public IEnumerable<INeonArtist> SelectedNeonArtists
        {
            get
            {
                // Returns the whole current artist list, whatever is selected.
                return _vm.Artists;
            }
        }

        /// <summary>
        /// The selected album.
        /// </summary>
        public INeonAlbum SelectedAlbum
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    return _artistDetailsPage.SelectedAlbum;
                }

                // Outside split mode a new, empty HeliumAlbum is returned rather than null.
                return new HeliumAlbum();
            }
        }


        /// <summary>
        /// Gets the active set release type command.
        /// </summary>
        /// <value>The active set release type command.</value>
        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    // The cast expects the details page's view model to be an ArtistDetailsVm.
                    // Other modes have no release type command and get null.
                    return ((ArtistDetailsVm)_artistDetailsPage.ViewModel).SetReleaseTypeCommand;
                }


                return null;
            }
        }

        /// <summary>
        /// Gets all files in view.
        /// </summary>
        /// <value>All files in view.</value>
        public IMFileList AllFilesInView
        {
            get
            {

                return new IMFileList();
            }
        }

        /// <summary>
        /// The invoke select columns.
        /// </summary>
        public void InvokeSelectColumns()
        {
            _tracksPage.InvokeSelectColumns();
        }

        /// <summary>
        /// Gets the active exec script command.
        /// </summary>
        /// <value>The active exec script command.</value>
        public RelayCommand ActiveExecScriptCommand
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    return _artistDetailsPage.ActiveExecScriptCommand;
                }

                return null;
            }
        }

        /// <summary>
        /// The selected albums async.
        /// </summary>
        /// <returns>The <see cref="Task{IEnumerable{HeliumAlbum}}"/>.</returns>
        public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
        {
            if (_vm.ViewMode == ViewModes.Split)
            {
                return await _artistDetailsPage.SelectedAlbumsAsync();
            }

            return Array.Empty<HeliumAlbum>();
        }

        /// <summary>
        /// The selected artists async.
        /// </summary>
        /// <returns>The <see cref="Task{IEnumerable{HeliumArtist}}"/>.</returns>
        public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
        {
            // With multi-select on, only artists flagged IsSelected are returned. Where is
            // evaluated lazily, so the flags are read when the caller enumerates the result.
            // Otherwise the whole current list is returned.
            if (StyleHelper.EnableMultiSelectArtists)
            {
                return _vm.Artists.Where(x => x.IsSelected);
            }
            else
            {
                return await Task.FromResult(_vm.Artists);
            }
        }


        /// <summary>
        /// The lbalbums on selection changed.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="SelectionChangedEventArgs"/>.</param>
        private async void Lb_OnSelectionChanged(object? sender, SelectionChangedEventArgs? e)
        {
            // The keyboard search also calls this directly with null arguments, so it reads the
            // selection from the list box and not from the event args. With no selection it exits.
            // In split mode it either loads the artist's tracks into the track page, or loads the
            // artist into the details page, shows its border and scrolls the item into view.
            // Thumbs and cards load tracks through the cache only when the track list is shown.
            // Flow mode makes no change here beyond setting the selected artist.
            var itm = ArtistsListBox.SelectedItem as HeliumArtist;
            if (itm == null)
            {
                return;
            }
            _vm.SelectedArtist = itm;
            if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    var tracks = await TrackViewBusiness.GetTracksFromArtistAsync(itm.ArtistId);
                    _tracksPage.UpdateItemSource(tracks);
                }
                else
                {
                    await _artistDetailsPage.ArtistSelected(itm.ArtistId);
                    _artistDetailsPage.InnerBorder.Visibility = Visibility.Visible;
                    ArtistsListBox.IsScrollIntoViewEnabled = true;
                    ArtistsListBox.ScrollIntoView(ArtistsListBox.SelectedItem);
                    ArtistsListBox.IsScrollIntoViewEnabled = false;
                }
            }
            else if (_vm.ViewMode == ViewModes.Thumbs || _vm.ViewMode == ViewModes.Cards)
            {
                if (HeliumGlobal.Instance.ShowTrackListInArtistView)
                {
                    if (_vm.SelectedArtist != null)
                    {
                        var tracks = await TrackViewBusiness.GetTracksFromArtistUsingCacheAsync(_vm.SelectedArtist.ArtistId);
                        _tracksPage.UpdateItemSource(tracks);
                    }
                    else
                    {
                        _tracksPage.UpdateItemSource(null);
                    }
                }
            }
        }

        /// <summary>
        /// The set view generic.
        /// </summary>
        private void SetViewGeneric()
        {
            // The shared tail of every mode switch, run after the new mode is stored. It sets the
            // splitters and container visibility. Outside flow it applies the column layout and
            // templates, and outside split it also schedules a deferred scroll to the selection.
            // Then it places the track page and applies grouping. An exception is logged, not
            // rethrown, so a failed switch can leave the layout partly updated.
            try
            {
                SetSplitters();

                if (_vm.ViewMode == ViewModes.Flow)
                {
                    if (ArtistCarouselContainer.Visibility == Visibility.Collapsed)
                    {
                        MainContainer.Visibility = Visibility.Collapsed;
                        ArtistCarouselContainer.Visibility = Visibility.Visible;
                    }

                    MainContainer.Visibility = Visibility.Collapsed;
                    ArtistCarouselContainer.Visibility = Visibility.Visible;
                    // The carousel reloads its data each time flow mode is laid out.
                    ArtistCarousel.UpdateData();
                }
                else
                {
                    if (MainContainer.Visibility == Visibility.Collapsed)
                    {
                        ArtistCarouselContainer.Visibility = Visibility.Collapsed;
                        MainContainer.Visibility = Visibility.Visible;
                    }

                    SetViewMode();

                    if (_vm.ViewMode != ViewModes.Split)
                    {
                        ScrollToItemDeferred(ArtistsListBox.SelectedItem);
                    }
                }

                AssignTrackListControl();
                InternalApplyGroupingToViews();

                // Forces a full garbage collection after each view switch, right after the
                // previous mode's templates and content were replaced.
                GC.Collect();
            }
            catch (Exception e)
            {
                Log.Error($"ArtistViewUserControl.SetViewGeneric: {e.Message}, st:{e.StackTrace}");
            }
        }

        // ReSharper disable once InconsistentNaming
        private void SetInsightsViewAsync()
        {
            // Runs synchronously; it asks the main window to show the artist insights view.
            GeneralAppHelpers.GetMainWindow.ShowArtistInsightsView(true);
        }

        /// <summary>
        /// The set thumbnails view.
        /// </summary>
        private void SetThumbnailsView()
        {
            // Returns early if thumbs is already active, so a repeated call does no layout work.
            // Before switching it saves the artist column width and carousel height of the current
            // mode. The mode is then written to settings, the view model and the mode selector,
            // and SetViewGeneric lays out the view. For example, leaving split with the column
            // collapsed below 5 px stores 320.
            if (_vm.ViewMode == ViewModes.Thumbs) return;
            //acknowledge vmtype
            SaveLsbSize();
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Thumbs;
            _vm.ViewMode = ViewModes.Thumbs;
            ViewTypeControl.SetMode(ViewModes.Thumbs);
            SetViewGeneric();
        }

        /// <summary>
        /// The set card view.
        /// </summary>

        private void SetCardView()
        {
            // Works like SetThumbnailsView, except that the mode selector control is not updated
            // here.
            if (_vm.ViewMode == ViewModes.Cards) return;

            SaveLsbSize();
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Cards;
            _vm.ViewMode = ViewModes.Cards;
            SetViewGeneric();
        }

        /// <summary>
        /// The set split view.
        /// </summary>
        private void SetSplitView()
        {
            // Entering split mode saves no sizes. SetViewMode then reads ArtistViewLsbWidth for
            // the artist column.
            if (_vm.ViewMode == ViewModes.Split) return;
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Split;
            _vm.ViewMode = ViewModes.Split;
            SetViewGeneric();
        }

        /// <summary>
        /// StoreLsbSize saves the column width only when leaving split mode. The carousel switches
        /// to flow presentation before the shared layout runs.
        /// </summary>
        private void SetFlowView()
        {
            if (_vm.ViewMode == ViewModes.Flow) return;
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Flow;
            _vm.ViewMode = ViewModes.Flow;
            StoreLsbSize();
            ArtistCarousel.SetFlowView();
            SetViewGeneric();
        }

        /// <summary>
        /// Gets the statusbar text.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                // The base text comes from GenericArtistStatus with the artist count. Thumbs and
                // cards show the track page's text while the track list is visible. Split shows
                // the text of the track page or of the details page, according to the option. Flow
                // and any other mode show the base text.
                var title = GeneralAppHelpers.GenericArtistStatus(_vm.Artists.Count);
                switch (_vm.ViewMode)
                {
                    default:
                        {
                            return title;
                        }
                    case ViewModes.Thumbs:
                    case ViewModes.Cards:
                        {
                            return HeliumGlobal.Instance.ShowTrackListInArtistView ? _tracksPage.GenericStatusbarText : title;
                        }
                    case ViewModes.Split:
                        {
                            return HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode ? _tracksPage.GenericStatusbarText : _artistDetailsPage.StatusbarText;
                        }
                }
            }
        }

        /// <summary>
        /// The save lsb size.
        /// </summary>
        public void SaveLsbSize()
        {
            // Saves the artist column width and the carousel row height to settings. In split mode
            // a rendered width under 5 px is replaced with 320, so a collapsed column is not
            // stored. Outside split the raw width is stored; there the artist column is the single
            // star-sized column.
            if (_vm.ViewMode == ViewModes.Split)
            {
                //corrections for abnormal grid resizing
                var w = ArtistCd.ActualWidth;

                if (w < 5)
                {
                    w = 320;
                }

                HeliumGlobal.Instance.ArtistViewLsbWidth = w;
            }
            else
            {
                HeliumGlobal.Instance.ArtistViewLsbWidth = ArtistCd.ActualWidth;
            }
            HeliumGlobal.Instance.ArtistCarouselHeight = CarouselTopRd.ActualHeight;
        }


        /// <summary>
        /// The invoke artist editor.
        /// </summary>
        public void InvokeArtistEditor()
        {
            var artist = _vm.SelectedArtist;
            if (artist != null)
            {
                _vm.EditArtistCommand.Execute(artist.ArtistId);
            }
        }

        public void ToggleQuickTagEditor(bool change = true)
        {
            _tracksPage.ToggleQuickTagEditor(change);
        }

        /// <summary>
        /// The set focus to list view.
        /// </summary>
        public void SetFocusToListView()
        {
            // A focus scope is set and focus moved to the list only in thumbs and cards mode.
            // Other modes only log the call.
            Log.Info("ArtistViewUserControl: SetFocusToListView");
            if (_vm.ViewMode == ViewModes.Thumbs || _vm.ViewMode == ViewModes.Cards)
            {
                FocusManager.SetIsFocusScope(ArtistsListBox, true);

                //to solve id3 bindings with comdctrl, this has to be done to notify the model
                ArtistsListBox.Focus();
            }
        }

        /// <summary>
        /// The change picture.
        /// </summary>
        public void ChangePicture()
        {
            // Both picture actions pass just the selected artist's id to the view-model command.
            // Without a selection they do nothing.
            var artist = _vm.SelectedArtist;
            if (artist != null)
            {
                _vm.ChangeArtistPictureCommand.Execute(artist.ArtistId);
            }
        }

        /// <summary>
        /// The download picture.
        /// </summary>
        public void DownloadPicture()
        {
            var artist = _vm.SelectedArtist;
            if (artist != null)
            {
                _vm.DownloadArtistPictureCommand.Execute(artist.ArtistId);
            }
        }



        /// <summary>
        /// The supports quick editor.
        /// </summary>
        /// <value>The supports quick editor.</value>
        public bool SupportsQuickEditor
        {
            get
            {
                // The quick editor is offered when the current mode shows the track page. Split
                // mode uses its own track list option; every other mode, flow included, uses the
                // general track list option.
                return _vm.ViewMode == ViewModes.Split ? HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode : HeliumGlobal.Instance.ShowTrackListInArtistView;
            }
        }

        /// <summary>
        /// The unload content.
        /// </summary>
        public void UnloadContent()
        {
            // Unloads the content of the artist details page and the track page. The album details
            // page is not unloaded here.
            _artistDetailsPage.UnloadContent();
            _tracksPage.UnloadContent();
        }

        /// <summary>
        /// The internal resize controls.
        /// </summary>
        private void InternalResizeControls()
        {
            // Reapplies the saved split column widths. The saved carousel row height is applied
            // only when it exceeds 25 px, so a stored 0 or very small height leaves the current
            // height in place.
            if (_vm.ViewMode == ViewModes.Split)
            {
                ArtistCd.Width = new GridLength(HeliumGlobal.Instance.ArtistViewLsbWidth);
                SplitterCd.Width = new GridLength(5);
                ContentCd.Width = new GridLength(1, GridUnitType.Star);
            }

            if (HeliumGlobal.Instance.ArtistCarouselHeight > 25)
            {
                CarouselTopRd.Height = new GridLength(HeliumGlobal.Instance.ArtistCarouselHeight);
            }
        }

        /// <summary>
        /// The set splitters.
        /// </summary>
        private void SetSplitters()
        {
            // The horizontal track-list splitter shows only in thumbs or cards with the track list
            // option on. A splitter row of height 0 marks it as hidden. Showing it from there
            // restores the saved track-list height, or 200 px when the saved value is 10 or less.
            // If it is already visible, the current height is saved instead. Hiding sets the
            // splitter and track rows to zero and gives the thumbnails all the space. For example,
            // with a saved height of 0 and the option just turned on, the rows become star, 5 and
            // 200.
            var visible = _vm.ViewMode == ViewModes.Thumbs || _vm.ViewMode == ViewModes.Cards ? HeliumGlobal.Instance.ShowTrackListInArtistView : false;

            VisGridSplitter.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            var oldSplitterVisible = RdHorSplitter.Height.Value > 0d;

            if (visible)
            {
                if (!oldSplitterVisible)
                {
                    var h = HeliumGlobal.Instance.ArtistViewSplitterHeight;

                    if (h <= 10)
                    {
                        h = 200;
                    }

                    RdThumbs.Height = new GridLength(1, GridUnitType.Star);
                    RdHorSplitter.Height = new GridLength(5);
                    RdTracklist.Height = new GridLength(h);
                }
                else
                {
                    HeliumGlobal.Instance.ArtistViewSplitterHeight = RdTracklist.Height.Value;
                }
            }
            else
            {
                RdThumbs.Height = new GridLength(1, GridUnitType.Star);
                RdHorSplitter.Height = new GridLength(0);
                RdTracklist.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// The save splitter height.
        /// </summary>
        public void SaveSplitterHeight()
        {
            // Stores the track-list row's current height value, which SetSplitters restores the
            // next time the splitter appears.
            HeliumGlobal.Instance.ArtistViewSplitterHeight = RdTracklist.Height.Value;
        }

        /// <summary>
        /// A snapshot of the quick filter bar. SaveQuickFilter writes it to settings as JSON and
        /// RestoreQuickFilter reads it back.
        /// </summary>
        private class ArtistQuickFilterHolder
        {
            public bool IsFavourite { get; init; }
            public double Rating { get; init; }
            public string Query { get; init; }
            public bool IsAlbumArtist { get; init; }
            public PictureFilters PictureFilters { get; init; }
        }

        public void SaveQuickFilter()
        {
            // Only an active filter is saved; otherwise the stored snapshot is cleared, so nothing
            // is restored later. The favourite value is read from the toggle button, where null
            // counts as false.
            if (_vm.FilterActive)
            {
                var holder = new ArtistQuickFilterHolder
                {
                    IsFavourite = FavToggleButton.IsChecked ?? false,
                    Rating = Rating.Value,
                    Query = FilterTextBox.Text,
                    IsAlbumArtist = _vm.IsAlbumArtist,
                    PictureFilters = _vm.PictureFilter
                };

                var s = JsonSerializer.Serialize(holder);
                HeliumGlobal.Instance.ArtistViewQuickFilter = s;
            }
            else
            {
                HeliumGlobal.Instance.ArtistViewQuickFilter = string.Empty;
            }
        }

        private void RestoreQuickFilter()
        {
            // The restore happens once: the settings string is emptied after use. The saved values
            // go to the controls and the view model, the picture filter control is set while
            // DisablePicFilter is on, and then one refresh runs.
            if (!String.IsNullOrEmpty(HeliumGlobal.Instance.ArtistViewQuickFilter))
            {
                var holder = JsonSerializer.Deserialize<ArtistQuickFilterHolder>(HeliumGlobal.Instance.ArtistViewQuickFilter);
                Rating.Value = holder.Rating;
                _vm.IsFavourite = holder.IsFavourite;
                _vm.PictureFilter = holder.PictureFilters;
                DisablePicFilter = true;
                PictureFilterUserControl.SetFilterType(holder.PictureFilters);
                DisablePicFilter = false;
                _vm.IsAlbumArtist = holder.IsAlbumArtist;
                FilterTextBox.Text = holder.Query;
                _vm.RefreshWithFilter();
                HeliumGlobal.Instance.ArtistViewQuickFilter = String.Empty;
            }
        }

        private void ApplyFilter_OnClick(object sender, RoutedEventArgs e)
        {
            FilterControl.ApplyFilter();
        }

        private void ResetFilter_OnClick(object sender, RoutedEventArgs e)
        {
            FilterControl.ResetFilter();
        }

        public bool CanSelectColumns()
        {
            // Column selection is offered only when a track page is shown, in thumbs or cards
            // under the general option, or in split mode under the split option. Flow and every
            // other mode return false.
            return _vm.ViewMode switch
            {
                ViewModes.Thumbs or ViewModes.Cards =>
                    HeliumGlobal.Instance.ShowTrackListInArtistView,
                ViewModes.Split =>
                    HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode,
                _ => false
            };
        }
        private async void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The menu item's Tag holds an int command code, which is passed to ArtistViewHelpers
            // together with the artist read from the cache. A Tag that is not an int is ignored,
            // and so is a click with no selection.
            var selectedArtist = ((HeliumArtist)ArtistsListBox.SelectedItem);
            if (selectedArtist == null) return;

            var artistId = selectedArtist.ArtistId;
            var artist = ArtistViewBusiness.GetArtistByIdFromCache(artistId);

            // Extract tag value
            var tagObj = ((RadMenuItem)sender).Tag;

            if (tagObj is int tagInt)
            {
                await ArtistViewHelpers.HandleMenuCommand(tagInt, _vm, artist);
            }
        }

        /// <summary>
        /// The artist menu is rebuilt each time it opens, and every item it builds is wired to
        /// ArtistRadMenuItem_OnClick.
        /// </summary>
        private void ArtistRadContextMenuEx_OnOpening(object sender, RadRoutedEventArgs e)
        {
            // Build dynamic artist menu via centralized helper
            MenuBuilder.BuildArtistsMenu(
                (RadContextMenu)e.Source,
                ArtistRadMenuItem_OnClick,
                true,
                true
            );
        }

        private void Lb_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel event is marked handled, so the list box's own wheel scrolling does not
            // also run. Each event moves the offset by AlbumScrollStep, whatever the size of the
            // delta. For example, with offset 500 and step 100, wheel up goes to 400 and wheel
            // down to 600. First() requires the list box to contain a ScrollViewer.
            e.Handled = true;
            var scroll = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();

            var d = e.Delta > 0 ? scroll.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep : scroll.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;
            scroll.ScrollToVerticalOffset(d);
        }

        private void Lb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys refocus the selected container when no navigation is already under way.
            // They then cancel any keyboard search and open a 1000 ms navigation window, which
            // Lb_OnKeyUp or the navigation timer closes. Letters, digits and Space are added to
            // the search text; they restart the 650 ms search timer and select the first match at
            // once. For example, pressing B and then E within 650 ms searches "B" and then "BE",
            // and the timer's final lookup gives the match focus.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                if (!IsNavigating)
                {
                    if (ArtistsListBox.SelectedItem != null)
                    {
                        //fixes when focus is lost on searching by keys, updatelayout needed for some reason
                        ArtistsListBox.UpdateLayout();
                        (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(ArtistsListBox.SelectedItem) as RadListBoxItem)?.Focus();
                    }
                }

                ArtistsListBox.IsScrollIntoViewEnabled = true;
                _keyboardTimer.Stop();
                IsKeyboardSearch = false;
                KeyboardSearchExpr = string.Empty;
                IsNavigating = true;
                _navigationTimer.Stop();
                _navigationTimer.Start();
            }
            else if (e.Key is >= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)
            {
                IsKeyboardSearch = true;
                _keyboardTimer.Stop();
                _keyboardTimer.Start();

                // Only letters, digits and Space are typed. Digit keys map to their characters and
                // Space to a blank; a letter adds its Key name, for example "A", so letters match
                // case-insensitively.
                var s = e.Key switch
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
                    Key.Space => " ",
                    _ => e.Key.ToString()
                };
                KeyboardSearchExpr += s;
                LookupArtistByKeyboardSearch();
            }
        }

        private void Lb_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing an arrow key ends navigation at once, without waiting for the timer.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                _navigationTimer.Stop();
                IsNavigating = false;
            }
        }

        public void UndoChanges()
        {
        }

        /// <summary>
        /// Gets the selected folder.
        /// </summary>
        public string SelectedFolder => string.Empty;

        private void UpdateAlbArtToggleColor()
        {
            // The toggle's color follows IsAlbumArtist, so callers change the flag first and call
            // this afterwards.
            AlbArtToggleButton.OverrideColor = _vm.IsAlbumArtist ? StyleHelper.AlbumArtistToggleSelectedColor : StyleHelper.AlbumArtistToggleColor;
        }

        private void AlbArtToggleButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is flipped through the view-model property, and the button color is updated
            // afterwards.
            _vm.IsAlbumArtist = !_vm.IsAlbumArtist;
            UpdateAlbArtToggleColor();
        }

        private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
        {
            // Copies the global advanced filter setting into the view model; the event's data is
            // not read.
            _vm.ShowAdvancedFilter = HeliumGlobal.Instance.ShowAdvancedFilters;
        }

        private void OnRatingChanged(RatingChangedEvent data)
        {
            // Acts only while the albums view is the active view type. In flow mode it records the
            // id of the carousel's active artist before refreshing. If that artist is still
            // present after the refresh, the carousel brings it back into view 250 ms later; if it
            // is gone, the carousel goes to the first item. With no active artist, nothing is
            // scrolled.
            if (GlobalViewStates.ActiveViewType == ViewTypes.Albums)
            {
                var storedId = -1;
                if (_vm.ViewMode == ViewModes.Flow && _activeArtistX != null)
                {
                    storedId = _activeArtistX.ArtistId;
                }
                _vm.RefreshWithFilter();
                if (_vm.ViewMode == ViewModes.Flow)
                {
                    if (storedId == -1) return;
                    var itm = _vm.Artists.FirstOrDefault(x => x.ArtistId == storedId);
                    if (itm != null)
                    {
                        var tmr = new DispatcherTimer();
                        tmr.Interval = TimeSpan.FromMilliseconds(250);
                        tmr.Tick += (_, _) =>
                        {
                            tmr.Stop();
                            ArtistCarousel.BringDataItemIntoView(itm);
                        };
                        tmr.Start();
                    }
                    else
                    {
                        ArtistCarousel.BringDataItemIntoView(0);
                    }

                }
            }
        }
        private void OnOptionsUpdated(OptionsUpdatedEvent data)
        {
            // Reapplies everything that depends on options: track page options, the letters bar,
            // the splitters, track page placement and the advanced filter state. The artist list
            // is refreshed only while the artists view is the active one.
            _tracksPage.UpdateOptions();
            LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
            SetSplitters();
            AssignTrackListControl();
            _vm.UpdateAdvancedFilterState();
            if (GlobalViewStates.ActiveViewType == ViewTypes.Artists)
            {
                _vm.RefreshWithFilter();
            }
        }
        private void OnColVolUpdated(ColVolUpdatedEvent data)
        {
            FilterControl.RefreshCollections();
        }


        private void OnArtistPictureChanged(ArtistPictureChangedEvent data)
        {
            // Runs through InvokeOnUiThread. The empty path means only the list items are
            // refreshed.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                _vm.UpdateItemSourceAction?.Invoke(string.Empty);
            });
        }

        private void OnArtistImagePasted(ArtistImagePastedEvent data)
        {
            // Refreshes the background picture and the list items, restores focus to the selected
            // item, and then scrolls to the pasted artist by name if it is still in the list.
            _vm.UpdateBackgroundPictureAction.Invoke();
            _vm.UpdateItemSourceAction?.Invoke(string.Empty);
            _vm.SetFocusToListBoxAction?.Invoke();
            var itm = _vm.Artists.FirstOrDefault(x => x.ArtistId == data.ArtistId);
            if (itm != null)
            {
                _vm.ScrollToArtistAction?.Invoke(itm.ArtistName);
            }
        }

        /// <summary>
        /// A favourite change always refreshes the list.
        /// </summary>
        private void OnArtistFavouriteChanged(ArtistFavouriteChangedEvent data)
        {
            _vm.RefreshWithFilter();
        }

        private void OnArtistFavouriteChangedSoft(ArtistFavouriteChangedSoftEvent data)
        {
            // A soft favourite change refreshes only while the favourite filter is on, since the
            // filtered list then depends on the flag.
            if (_vm.IsFavourite)
            {
                _vm.RefreshWithFilter();
            }
        }

        private void OnArtistNameChanged(ArtistNameChangedEvent data)
        {
            _vm.RefreshWithFilter();
        }

        private void OnAlbumNameChanged(AlbumNameChangedEvent data)
        {
            _vm.RefreshWithFilter();
        }

        private void OnTracksRemoved(TracksRemovedEvent data)
        {
            // Removed tracks only mark the data as stale. The reload happens at the next Loaded,
            // through DeferredStart.
            SetNeedsRefresh();
        }

        private void OnArtistUpdated(ArtistUpdatedEvent data)
        {
            // The artist is looked up before the refresh, which may replace the Artists
            // collection. Its name is then used to scroll back to it. For example, after artist 12
            // "Queen" is updated, the list refreshes and scrolls to the first artist matching
            // "Queen".
            if (_vm.Artists == null) return;
            var itm = _vm.Artists.FirstOrDefault(x => x.ArtistId == data.ArtistId);
            _vm.RefreshWithFilter();
            _vm.SetFocusToListBoxAction?.Invoke();

            if (itm != null)
            {
                _vm.ScrollToArtistAction?.Invoke(itm.ArtistName);
            }
        }

        private Task OnMultipleArtistsEdited(MultipleArtistsEditedEvent data)
        {
            // Completes synchronously. It refreshes the list, restores focus and scrolls to the
            // view model's selected artist by name.
            _vm.RefreshWithFilter();
            _vm.SetFocusToListBoxAction?.Invoke();
            var artist = _vm.SelectedArtist;

            if (artist != null)
            {
                _vm.ScrollToArtistAction?.Invoke(artist.ArtistName);
            }
            return Task.CompletedTask;
        }

        private void OnArtistViewOptionsChanged(ArtistViewOptionsChangedEvent data)
        {
            // ChangeGrouping and ChangeSubGrouping also publish this event. The list is refreshed
            // and grouped again under the new settings.
            _vm.RefreshWithFilter();
            InternalApplyGroupingToViews();
        }



        private void OnRedrawArtistView(RedrawArtistViewEvent data)
        {
            // Rebuilds the items' visuals from the current collection without loading new data.
            ArtistsListBox?.Items.Refresh();
        }

        private async Task OnArtistCarouselChangedEvent(ArtistCarouselChangedEvent data)
        {
            // ActiveArtistX is reassigned only when the carousel reports a different artist id, so
            // the carousel is not told twice about the same artist. The active artist then becomes
            // the view model's selection, and its tracks are loaded and handed to the track page
            // on the UI thread, between the calls that set the busy state on and off.
            var artist = ArtistCarousel.GetActiveFromContainer();
            if (_activeArtistX == null)
            {
                ActiveArtistX = artist;
            }
            else if (_activeArtistX.ArtistId != artist.ArtistId)
            {
                ActiveArtistX = artist;
            }

            if (_activeArtistX == null)
                return;

            _vm.SelectedArtist = _activeArtistX;


            var tracks = await TrackViewBusiness.GetTracksFromArtistAsync(_activeArtistX.ArtistId);
            _tracksPage.SetIsBusy(true);
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                _tracksPage.UpdateItemSource(tracks);
            });
            _tracksPage.SetIsBusy(false);
        }

        private HeliumArtist _activeArtistX;
        /// <summary>
        /// Setting this property also tells the carousel which artist is active; writing
        /// _activeArtistX directly skips that step.
        /// </summary>
        private HeliumArtist ActiveArtistX
        {
            get => _activeArtistX;
            set
            {
                _activeArtistX = value;
                ArtistCarousel.SetActiveArtist(value);
            }
        }

        /// <summary>
        /// Split mode shows the grouped artists control and hides the list box. Other modes do the
        /// opposite and let the view model apply grouping to the list box. Both paths end by
        /// updating the letters bar, and all of it runs through InvokeOnUiThread.
        /// </summary>
        private void InternalApplyGroupingToViews()
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    SetGroupingForSplitMode();
                }
                else
                {
                    ArtistsListBox.Visibility = Visibility.Visible;
                    GroupedArtists.Visibility = Visibility.Collapsed;
                    _vm.UpdateGroupedMode(ArtistsListBox);

                    SetLettersBarVisibility();
                }
            });
        }

        private void SetGroupingForSplitMode()
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {

                // Grouping is on for any group mode other than None. IsGrouped feeds
                // SetLettersBarVisibility, which hides the letters bar while the list is grouped.
                var isGrouped = HeliumGlobal.Instance.ArtistGroupMode != ArtistGroupModes.None;
                ArtistsListBox.Visibility = Visibility.Collapsed;
                GroupedArtists.Visibility = Visibility.Visible;
                GroupedArtists.UpdateGroupingFromSettings();
                _vm.IsGrouped = isGrouped;

                SetLettersBarVisibility();
            });
        }

        private void SetLettersBarVisibility()
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                // The letters bar is hidden whenever the artists are grouped; otherwise the
                // HideLettersNavigation option decides.
                if (_vm.IsGrouped)
                {
                    LettersListbox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
                }
            });
        }

        /// <summary>
        /// Acts only in split mode and is called from the grouped control's selection action. With
        /// the track list option on, it loads the selected artist's tracks, or clears them when
        /// nothing is selected. Otherwise it loads the artist into the details page and shows its
        /// border, or hides the border when nothing is selected.
        /// </summary>
        private async Task SelectionChangedSplitMode()
        {
            var artist = _vm.SelectedArtist;

            if (_vm.ViewMode == ViewModes.Split)
            {
                if (HeliumGlobal.Instance.ShowTracklistInArtistDetailsSplitMode)
                {
                    if (artist != null)
                    {
                        var tracks = await TrackViewBusiness.GetTracksFromArtistAsync(artist.ArtistId);
                        _tracksPage.UpdateItemSource(tracks);
                    }
                    else
                    {
                        _tracksPage.UpdateItemSource(null);
                    }
                }
                else
                {
                    if (artist != null)
                    {
                        await _artistDetailsPage.ArtistSelected(artist.ArtistId);
                        _artistDetailsPage.InnerBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _artistDetailsPage.InnerBorder.Visibility = Visibility.Collapsed;
                    }

                }
            }
        }
        private void OptionsContextMenu_OnOpened(object sender, RadContextMenu contextMenu)
        {
            // Builds the options menu each time it opens, passing in the handlers for scrolling to
            // a group and for changing grouping and sub-grouping.
            ArtistViewHelpers.BuildOptionsContextMenu(contextMenu, _vm,
                new RadRoutedEventHandler(ScrollToGroup_OnClick),
                ChangeGrouping,
                ChangeSubGrouping);
        }

        private void ScrollToGroup_OnClick(object sender, RoutedEventArgs e)
        {
            // Scrolls to a group picked from the options menu by comparing the menu item's Tag
            // with each group's Name as a string. It first scrolls the group's first item into
            // view. At ContextIdle priority it then brings that group's GroupItem container into
            // view too. A missing group, an empty group or an ungrouped view leaves the position
            // unchanged.
            if (sender is not RadMenuItem itm)
                return;

            var targetGroupName = itm.Tag as string;

            if (_vm.CollectionView.Groups != null)
            {
                var targetGroup = _vm.CollectionView.Groups
                    .Cast<CollectionViewGroup>()
                    .FirstOrDefault(g => g.Name.ToString() == targetGroupName);

                ArtistsListBox.IsScrollIntoViewEnabled = true;

                var firstItem = targetGroup?.Items.Count > 0 ? targetGroup.Items[0] : null;
                if (firstItem != null)
                {
                    ArtistsListBox.ScrollIntoView(firstItem);
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(targetGroup) as GroupItem)?.BringIntoView();
                    }), DispatcherPriority.ContextIdle);
                }
            }

            ArtistsListBox.IsScrollIntoViewEnabled = false;
        }

        private static void ChangeGrouping(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem itm)
            {
                // Tag must hold an ArtistGroupModes value, because the unboxing cast throws
                // otherwise. The new mode is stored in settings, and an
                // ArtistViewOptionsChangedEvent is published. OnArtistViewOptionsChanged handles
                // that event once SubscribeToEvents has run.
                var mode = (ArtistGroupModes)itm.Tag;
                HeliumGlobal.Instance.ArtistGroupMode = mode;
                ServiceLocator.Instance.Resolve<IEventAggregator>().Publish(new ArtistViewOptionsChangedEvent());
            }
        }

        private static void ChangeSubGrouping(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem itm)
            {
                // Tag must hold an ArtistSubGroup value. It is stored and announced through the
                // same event as a grouping change.
                var mode = (ArtistSubGroup)itm.Tag;
                HeliumGlobal.Instance.ArtistSubGroup = mode;
                ServiceLocator.Instance.Resolve<IEventAggregator>().Publish(new ArtistViewOptionsChangedEvent());
            }
        }

        private void StoreLsbSize()
        {
            // Unlike SaveLsbSize, this writes only in split mode and leaves the saved carousel
            // height alone.
            if (_vm.ViewMode == ViewModes.Split)
            {
                //corrections for abnormal grid resizing
                var w = ArtistCd.ActualWidth;

                if (w < 5)
                {
                    w = 320;
                }

                HeliumGlobal.Instance.ArtistViewLsbWidth = w;
            }
        }

        private void ScrollToItemDeferred(object item)
        {
            // Scrolls to the item 400 ms later and then restores the previous
            // IsScrollIntoViewEnabled value, rather than forcing it off. The item is captured when
            // the scroll is scheduled, so a selection change in between is not followed.
            var scrollTimer = new DispatcherTimer();
            scrollTimer.Interval = TimeSpan.FromMilliseconds(400);
            scrollTimer.Tick += (_, _) =>
            {
                scrollTimer.Stop();
                var istocurrent = ArtistsListBox.IsScrollIntoViewEnabled;
                ArtistsListBox.IsScrollIntoViewEnabled = true;
                ArtistsListBox.ScrollIntoView(item);
                ArtistsListBox.IsScrollIntoViewEnabled = istocurrent;
            };
            scrollTimer.Start();
        }
        #endregion Private Methods
    }
}
