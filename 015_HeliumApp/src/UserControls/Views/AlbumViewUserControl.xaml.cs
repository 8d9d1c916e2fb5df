/*
 * Hosts the album list and keeps it in step with a shared AlbumViewModel taken from application
 * resources. The constructor connects the filter controls, letter navigation, drag and drop and
 * key shortcuts to that view model. Page_Loaded applies the stored layout once and loads the
 * albums whenever _isLoaded is false. Layout changes run through the set*View methods, then
 * setViewGeneric, then SetViewMode, which swap templates and column widths. In split mode one
 * embedded AlbumDetailsUserControl shows the selected album, and most track-level interface
 * members forward to it only in that mode. Batches of filter changes set BlockRefresh, then
 * refresh once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using ZalreLia.Abstractions.Types;
using NeonScripting;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using EventTypes = Helium.App.Types.EventTypes;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Templates;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// The albums view NavigationService shows (the older AlbumViewPage as a user control): the album
    /// list in thumbnail, card or split layout, with the album details beside it in split mode.
    /// </summary>
    public partial class AlbumViewUserControl : UserControl, IRefresh, ISelectFile, IActiveVm, IStatusbar, IContentUnloader, IEventAwareControl, IActiveView
    {
        /// <summary>
        /// Read from the application resource "AlbumViewModel", so the same instance is shared with
        /// anything else reading that key; SetMode can replace it, but DataContext and the
        /// constructor's event handlers are attached only to the instance present at construction.
        /// </summary>
        private AlbumViewModel _vm;
        /// <summary>
        /// One-shot debounce for the filter text box: each qualifying keystroke restarts it, and
        /// OnTimerTick applies the text.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// False means the next Loaded event reloads the albums; SetNeedsRefresh clears it, while
        /// MarkViewLoaded and the first reload in Page_Loaded set it.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Progress animation from this control's resources; the view model's SetAnimationState
        /// event drives it.
        /// </summary>
        private readonly Storyboard _sb;
        /// <summary>
        /// Set by the first Loaded event so the stored layout mode is applied only once.
        /// </summary>
        private bool _initiated;
        /// <summary>
        /// Created with the control and placed in DetailsContentPresenter by SetViewMode in split
        /// mode; the same instance serves every selection.
        /// </summary>
        private readonly AlbumDetailsUserControl _albumDetailsPage = new AlbumDetailsUserControl();
        
        public AlbumViewUserControl()
        {
            try
            {
                // A failure here is logged and construction goes on with the lines below.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error($"AlbumViewUserControl.Init: {ex.Message}, st:{ex.StackTrace}");
            }

            // FindResource throws when the key is missing; the cast gives null if the resource is
            // not a Storyboard.
            _sb = FindResource("ProgressDiscStoryboardAlb") as Storyboard;
            _vm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            // Passes the view model's flag to the helper together with this control's storyboard.
            _vm.SetAnimationState += b => { GeneralAppHelpers.SetAnimationState(b, _sb); };
            // The view gives itself to the view model for both interfaces; ResetFilter binds them
            // again.
            _vm.BindInterfaces(this, this);
            // A refresh (-1) binds the list to its new albums, sorted and grouped as the settings ask, and the
            // status bar counts them; a change to one album only redraws.
            _vm.RedrawParentAction += id =>
            {
                if (id != -1) { lb.Items.Refresh(); return; }
                _vm.UpdateGroupedMode(lb);
                if (GlobalViewStates.ActiveViewType == ViewTypes.Albums) GeneralAppHelpers.GetMainWindow?.UpdateStatusBar();
            };

            // The details page is reused for the lifetime of this view and subscribed to the
            // application events, so it stays current while embedded in the split pane.
            _albumDetailsPage.ToggleHeaderButton.Visibility = Visibility.Visible;
            // Marks the details page as embedded in this view's split pane rather than shown on
            // its own.
            _albumDetailsPage.IsEmbedded = true;
            _albumDetailsPage.SubscribeToEvents();
            
            // With 650 ms, a filter typed as "abcd" at normal speed is applied once, 650 ms after
            // the last key.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(650)
            };
            _timer.Tick += OnTimerTick;

            DataContext = _vm;
            
            // Sets the font size on the Telerik palette object, which is static and affects every
            // control using that palette.
            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;
            Rating.OnRatingChanged += (sender, args) =>
            {
                // Copies the control's value into the view model's rating filter each time it
                // changes, including when code sets Rating.Value.
                _vm.RatingFilter = Rating.Value;
            };

            // Registered through the routed event on the list, so double clicks on its items reach
            // OnMouseDoubleClick.
            lb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

            PictureFilterUserControl.FilterChanged += () =>
            {
                _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
            };

            ViewTypeControl.ModeChanged += () =>
            {
                // When this flag is false the selector is put back to its default and the layout
                // stays as it is.
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
                {
                    ViewTypeControl.SetDefault();
                }
                else
                {
                    if (ViewTypeControl.ViewMode == ViewModes.Thumbs)
                    {
                        setThumbnailsView();
                    }
                    else if (ViewTypeControl.ViewMode == ViewModes.Cards)
                    {
                        setCardView();
                    }
                    else if (ViewTypeControl.ViewMode == ViewModes.Split)
                    {
                        setSplitView();
                    }
                }
            };
            
            // Only split mode shows the details page, so picture changes are passed on only then.
            _vm.UpdateBackgroundPicture += () =>
            {
                if (_vm.ViewMode == ViewModes.Split)
                    _albumDetailsPage.PictureUpdated();
            };

            // Scrolls to the first album, in the current Albums order, whose leading sort field
            // starts with the letter, compared case-insensitively with the invariant culture. With
            // UseSortOrder off, sort field Artist and s = "b", the first album whose AlbumArtist
            // starts with "B" or "b" is scrolled into view. With UseSortOrder on, ArtistSortOrder
            // or AlbumSortOrder is compared instead.
            _vm.ScrollToLetterAction += (s) =>
            {
                HeliumAlbum ha = null;
                AlbumViewTemplate template = HeliumGlobal.Instance.AlbumViewTemplate;

                if (HeliumGlobal.Instance.UseSortOrder)
                {
                    if (template.SortField1 == AlbumViewSortFields.Artist)
                        ha = _vm.Albums.FirstOrDefault(x =>
                            x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                    else
                        ha = _vm.Albums.FirstOrDefault(x =>
                            x.AlbumSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    if (template.SortField1 == AlbumViewSortFields.Artist)
                        ha = _vm.Albums.FirstOrDefault(x =>
                            x.AlbumArtist.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                    else
                        ha = _vm.Albums.FirstOrDefault(x =>
                            x.AlbumName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                }

                // No match leaves the scroll position unchanged.
                if (ha != null) lb.ScrollIntoView(ha);
            };
            
            BindShortCuts();
            // The OptionsUpdated handler reads this setting again when the options change.
            LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
            // Drag start and drag feedback on the list go to the two handlers below; the completed
            // handler does nothing.
            DragDropManager.AddDragInitializeHandler(lb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lb, OnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(lb, delegate (object sender, DragDropCompletedEventArgs args)
            {
            });
        }

        /// <summary>
        /// Drags the tracks of the single selected album, labelled with its name and artist; with
        /// nothing selected the drag gets no data from here.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            try
            {
                var neonAlbumScripting = ServiceLocator.Instance.AlbumViewBusiness;
                if (_vm.SelectedAlbum != null)
                {
                    // The tracks come from the album business service by album id, not from the
                    // list.
                    var tracks = neonAlbumScripting.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
                    GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
                }
            }
            catch
            {
            }
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        /// <summary>
        /// Saves the width of the album list column
        /// </summary>
        public void SaveLsbSize()
        {
            // Stores the column width as it is now, with no check on the view mode or on a minimum
            // width; saveLsbSize applies those checks.
            HeliumGlobal.Instance.AlbumViewLsbWidth = AlbumCd.ActualWidth;
        }

        private void BindShortCuts()
        {
            // Maps key commands to the view model's commands; the OptionsUpdated handler calls
            // this again, so changed key bindings take effect.
            var dict = new Dictionary<AvailableKeyCommands, RelayCommand>()
            {
                {AvailableKeyCommands.TagEditor, _vm.TagEditorCommand},
                {AvailableKeyCommands.AdvancedTagEditor, _vm.AteCommand},
                {AvailableKeyCommands.DefaultTagEditor, _vm.DefaultTagEditorCommand},
                {AvailableKeyCommands.PlayNow, _vm.PlayCommand},
                {AvailableKeyCommands.QueueNext, _vm.EnqueueNextCommand},
                {AvailableKeyCommands.QueueLast, _vm.EnqueueLastCommand},
            };

            KeyMapper.MapCommandToKeys(this, dict);
        }

        /// <summary>
        /// Only SimilarAlbums gets a new view model instance; every other mode is set on the
        /// current one.
        /// </summary>
        public void SetMode(AlbumVmMode mode)
        {
            if (mode == AlbumVmMode.SimilarAlbums)
            {
                _vm = new AlbumViewModel();
            } _vm.AlbumVmMode = mode;
        }

        public ObservableCollection<HeliumAlbum> ActiveAlbums => _vm.Albums;

        void SetScrollMode()
        {
            // RenderCapability.Tier keeps the tier in its high word (0, 0x10000 or 0x20000), so
            // the branch below runs only for tier 0.
            var tier = RenderCapability.Tier;
            var log = ServiceLocator.Instance.Log;

            if (tier <= 1)
            {
                // The ScrollViewer is searched for inside the list's visual tree; when none is
                // found, nothing changes.
                var sv = lb.GetDescendantByType<ScrollViewer>();
                if (sv != null)
                    sv.IsDeferredScrollingEnabled = true;
                log.Info($"No hw acc: {tier}");
            }
            else
            {
                log.Info($"Has hw acc: {tier}");
            }
        }

        #region navigation

        /// <summary>
        /// True once the view has been shown and its albums loaded; NavigationService then
        /// applies a plain filter change with SoftViewChange instead of a reload.
        /// </summary>
        public bool IsViewLoaded => _isLoaded && _initiated;

        /// <summary>
        /// The caller has already loaded the albums (a filtered navigation), so the next Loaded
        /// event only rebinds the list.
        /// </summary>
        public void MarkViewLoaded()
        {
            _isLoaded = true;
        }

        /// <summary>
        /// Re-shows the view without reloading: the status bar gets the current count and the
        /// embedded details page is brought up to date in split mode.
        /// </summary>
        public void SoftViewChange()
        {
            _vm.UpdateGroupedMode(lb);
            GeneralAppHelpers.GetMainWindow?.UpdateStatusBar();
            if (_vm.ViewMode == ViewModes.Split && _vm.SelectedAlbum != null)
            {
                // The returned task is not awaited, so the view is shown before the details finish
                // loading.
                _ = _albumDetailsPage.AlbumSelected(_vm.SelectedAlbumId);
            }
        }

        /// <summary>
        /// Resets the controls and the view model filters, then awaits the async reload and binds
        /// the list again.
        /// </summary>
        public async Task ResetFilterAsync()
        {
            ResetFilter();
            await _vm.RefreshWithFilterAsync();
            _vm.UpdateGroupedMode(lb);
        }

        /// <summary>
        /// Remembers the selected album so the list selects it again after the next refresh.
        /// </summary>
        public void StoreAlbumId()
        {
            _vm.StoreSelectedAlbumId();
        }

        /// <summary>
        /// Only split mode shows a track list (inside the embedded album details).
        /// </summary>
        public bool SupportsQuickEditor => _vm.ViewMode == ViewModes.Split;

        /// <summary>
        /// The shape of the quick filter stored as JSON in a global setting; the property names are
        /// the JSON keys, so renaming one stops stored filters from restoring that value.
        /// </summary>
        private sealed class AlbumQuickFilterHolder
        {
            public bool IsFavourite { get; init; }
            public double Rating { get; init; }
            public string Query { get; init; }
            public PictureFilters PictureFilters { get; init; }
        }

        public void SaveQuickFilter()
        {
            // An inactive filter stores an empty string, which RestoreQuickFilter treats as
            // nothing to restore.
            if (_vm.FilterActive)
            {
                var holder = new AlbumQuickFilterHolder
                {
                    IsFavourite = _vm.IsFavourite,
                    Rating = Rating.Value,
                    Query = FilterTextBox.Text,
                    PictureFilters = _vm.PictureFilter
                };
                HeliumGlobal.Instance.AlbumViewQuickFilter = JsonSerializer.Serialize(holder);
            }
            else
            {
                HeliumGlobal.Instance.AlbumViewQuickFilter = string.Empty;
            }
        }

        /// <summary>
        /// The stored quick filter is applied once, on the first load, and then cleared.
        /// </summary>
        private void RestoreQuickFilter()
        {
            if (string.IsNullOrEmpty(HeliumGlobal.Instance.AlbumViewQuickFilter))
                return;

            var holder = JsonSerializer.Deserialize<AlbumQuickFilterHolder>(HeliumGlobal.Instance.AlbumViewQuickFilter);
            // Blocks refreshes while the fields below change one at a time; a single
            // RefreshWithFilter follows once they are all set.
            _vm.BlockRefresh = true;
            Rating.Value = holder.Rating;
            _vm.IsFavourite = holder.IsFavourite;
            _vm.PictureFilter = holder.PictureFilters;
            // Sets the filter control as well, so it shows the same picture filter as the view
            // model.
            PictureFilterUserControl.SetFilterType(holder.PictureFilters);
            // Setting the text starts the debounce timer when it has 3 or more characters, but
            // FilterString is set to the same text just below, so OnTimerTick finds no difference
            // and does not refresh again.
            FilterTextBox.Text = holder.Query;
            _vm.FilterString = holder.Query;
            _vm.BlockRefresh = false;
            _vm.RefreshWithFilter();
            // Cleared right after use; SaveQuickFilter writes a new value later.
            HeliumGlobal.Instance.AlbumViewQuickFilter = string.Empty;
        }

        /// <summary>
        /// The embedded details page lets go of its tracks; the albums stay for the next visit.
        /// </summary>
        public void UnloadContent()
        {
            _albumDetailsPage.UnloadContent();
        }

        #endregion

        #region transition stuf

        /// <summary>
        /// The next Loaded event reloads the albums.
        /// </summary>
        public void SetNeedsRefresh()
        {
            _isLoaded = false;
        }

        /// <summary>
        /// Runs on every Loaded event, that is, each time the view is shown; only the first run
        /// applies the stored mode.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_initiated)
            {
                _initiated = true;
                // Sets the mode selector to show the stored mode.
                ViewTypeControl.SetMode(HeliumGlobal.Instance.ReleasesViewMode);

                if (HeliumGlobal.Instance.ReleasesViewMode == ViewModes.Thumbs)
                    setThumbnailsView();
                else if (HeliumGlobal.Instance.ReleasesViewMode == ViewModes.Cards)
                    setCardView();
                else if (HeliumGlobal.Instance.ReleasesViewMode == ViewModes.Split)
                    setSplitView();
                // Called even after a set*View call because those return early when the view model
                // already has that mode, and then the templates would not be applied.
                SetViewMode();
            }
            

            
            // Read by the RedrawParentAction handler, StatusbarText callers and the event
            // subscriptions to see whether this view is the active one.
            GlobalViewStates.ActiveViewType = ViewTypes.Albums;

            if (!_isLoaded)
            {
                var sw = new Stopwatch();
                sw.Start();

                // Set before the await so a Loaded event raised during the reload does not start a
                // second one.
                _isLoaded = true;
                await _vm.Refresh(true);
                ServiceLocator.Instance.Log.Info($"RefreshAlbVTook: {sw.ElapsedMilliseconds}");
                _vm.UpdateGroupedMode(lb);
                SetScrollMode();
                // Applied after the albums are loaded because it filters them.
                RestoreQuickFilter();
            }
            else
            {
                // Already loaded (also after MarkViewLoaded), so the list is only bound again.
                _vm.UpdateGroupedMode(lb);
            }
        }

        private void AlbumViewPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region events

        /// <summary>
        /// Opens the selected album's details in the main window; nothing happens when no album is
        /// selected.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            var album = lb.SelectedItem as HeliumAlbum;
            if (album == null) return;

            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // In split mode the details are already beside the list, so double clicks are ignored.
            if (_vm.ViewMode == ViewModes.Split) return;
            if (lb.SelectedItem != null)
                ShowSelectedAlbum();
        }

        /// <summary>
        /// Refilters, then binds the list and sets the scroll mode again, the same steps Rebind
        /// takes after a full reload.
        /// </summary>
        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilter();
            _vm.UpdateGroupedMode(lb);
            SetScrollMode();
        }

        /// <summary>
        /// Applies a navigation filter to the controls and the view model; a year or release type
        /// id that is not in the lists sets the selection to null.
        /// </summary>
        public void SetFilter(NavFilterArguments args)
        {
            // The helper's result is halved before it goes to the Rating control, which in turn
            // sets RatingFilter through OnRatingChanged.
            var rating = Helium.App.Models.Helpers.TalrofenHelpers.DownsizeRating(args.Rating) / 2d;
            Rating.Value = rating;
            _vm.IsFavourite = args.IsFavourite;
            var year = _vm.Years.FirstOrDefault(x => x.Id == args.ReleaseYear);
            _vm.SelectedYear = year;
            var releaseType = _vm.ReleaseTypes.FirstOrDefault(x => x.Id == (int) args.ReleaseType);
            _vm.SelectedReleaseType = releaseType;
            // The text box's change handler applies this: text of 3 or more characters through the
            // debounce timer, shorter text clears the filter at once.
            FilterTextBox.Text = args.SearchSql;
        }


        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped first so each burst of typing gives one tick.
            _timer.Stop();

            // Text typed and then changed back to the current filter does not trigger a refresh.
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }

        /// <summary>
        /// Short text clears the filter at once, longer text waits for the timer: "ab" clears any
        /// active filter immediately, while "abc" restarts the 650 ms timer.
        /// </summary>
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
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
        /// Reloads, refilters, binds the list again and sets the scroll mode, logging the
        /// milliseconds each stage took; BlockRefresh is set before the reload.
        /// </summary>
        public async Task Rebind()
        {
            var log = Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.Log;
                var sw = new Stopwatch();
                sw.Start();
            _vm.BlockRefresh = true;
            await _vm.Refresh(true);
                log.Info($"AlbRebind1: {sw.ElapsedMilliseconds}");sw.Restart();
            _vm.RefreshWithFilter();
                log.Info($"AlbRebind2: {sw.ElapsedMilliseconds}");sw.Restart();
            _vm.UpdateGroupedMode(lb);
                log.Info($"AlbRebind3: {sw.ElapsedMilliseconds}");sw.Restart();
            SetScrollMode();
                log.Info($"AlbRebind4: {sw.ElapsedMilliseconds}");sw.Restart();
        }

        /// <summary>
        /// Binds the list again without reloading or refiltering.
        /// </summary>
        public void RefreshData()
        {
            _vm.UpdateGroupedMode(lb);
            SetScrollMode();
        }

        #endregion

        /// <summary>
        /// Outside split mode the list column takes the whole width and the splitter and details
        /// columns are collapsed to 0. In split mode the list gets the stored fixed width, the
        /// splitter 5 pixels and the details the rest, and the card template is reused with a list
        /// panel. A view mode other than the three leaves the template and panel null.
        /// </summary>
        private void SetViewMode()
        {
            ItemsPanelTemplate container = null;
            DataTemplate template = null;

            if (_vm.ViewMode != ViewModes.Split)
            {
                AlbumCd.Width = new GridLength(1, GridUnitType.Star);
                SplitterCd.Width = new GridLength(0);
                ContentCd.Width = new GridLength(0);
                GridSplitter.Visibility = Visibility.Hidden;

                if (_vm.ViewMode == ViewModes.Cards)
                {
                    template = FindResource("AlbumCardviewTemplate") as DataTemplate;
                    container = FindResource("AlbumCardViewItemsPanelTemplate") as ItemsPanelTemplate;
                }
                else if (_vm.ViewMode == ViewModes.Thumbs)
                {
                    template = FindResource("AlbumThumbnailTemplate") as DataTemplate;
                    container = FindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
                }

                lb.ItemContainerStyle = FindResource("RadListBoxItemStyle") as Style;
                lb.ItemsPanel = container;
                lb.ItemTemplate = template;
            }
            else
            {
                // With no album selected the details stay hidden until a selection change shows
                // them.
                if (_vm.SelectedAlbum == null)_albumDetailsPage.InnerBorder.Visibility = Visibility.Hidden;
                GridSplitter.Visibility = Visibility.Visible;
                AlbumCd.Width = new GridLength(HeliumGlobal.Instance.AlbumViewLsbWidth);
                SplitterCd.Width = new GridLength(5);
                ContentCd.Width = new GridLength(1, GridUnitType.Star);
                // Split mode uses the drag item style for list items.
                lb.ItemContainerStyle = FindResource("RadListBoxItemStyleDrag") as Style;
                template = FindResource("AlbumCardviewTemplate") as DataTemplate;
                container = FindResource("AlbumListViewItemsPanelTemplate") as ItemsPanelTemplate;

                lb.ItemsPanel = container;
                lb.ItemTemplate = template;
                // The reused details page is placed in the right-hand pane.
                DetailsContentPresenter.Content = _albumDetailsPage;
            }
        }

        /// <summary>
        /// Clears ItemsSource before the templates and panel are swapped; UpdateGroupedMode then
        /// binds the list again.
        /// </summary>
        private void setViewGeneric()
        {
            var selIdx = lb.SelectedIndex;
            lb.ItemsSource = null;
            SetViewMode();
            _vm.UpdateGroupedMode(lb);
            lb.ScrollIntoView(selIdx);
        }

        /// <summary>
        /// Remembers the list width only when leaving split mode; a width under 5 pixels stores 320
        /// instead, so a list dragged down to 2 pixels comes back at 320.
        /// </summary>
        private void saveLsbSize()
        {
            if (_vm.ViewMode == ViewModes.Split)
            {
                var width = AlbumCd.ActualWidth;
                if (width < 5)
                    width = 320;
                HeliumGlobal.Instance.AlbumViewLsbWidth = width;
            }
        }

        private void setThumbnailsView()
        {
            // Selecting the current mode again does nothing.
            if (_vm.ViewMode == ViewModes.Thumbs) return;
            // Runs before the mode changes because saveLsbSize checks for split mode.
            saveLsbSize();
            HeliumGlobal.Instance.ReleasesViewMode = ViewModes.Thumbs;
            _vm.ViewMode = ViewModes.Thumbs;
            setViewGeneric();
        }

        private void setCardView()
        {
            if (_vm.ViewMode == ViewModes.Cards) return;
            saveLsbSize();
            _vm.ViewMode = ViewModes.Cards;
            HeliumGlobal.Instance.ReleasesViewMode = ViewModes.Cards;
            setViewGeneric();
        }

        private void setSplitView()
        {
            // No width is saved, since the view is not leaving split mode.
            if (_vm.ViewMode == ViewModes.Split) return;
            _vm.ViewMode = ViewModes.Split;
            HeliumGlobal.Instance.ReleasesViewMode = ViewModes.Split;
            setViewGeneric();
        }

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        /// <summary>
        /// Keeps the view model's selection in step with the list; in split mode the details are
        /// shown only after the album has loaded into them.
        /// </summary>
        private async void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.SelectedAlbum = lb.SelectedItem as HeliumAlbum;

            if (_vm.ViewMode == ViewModes.Split)
            {
                if (_vm.SelectedAlbum != null)
                {
                    await _albumDetailsPage.AlbumSelected(_vm.SelectedAlbumId);
                    _albumDetailsPage.InnerBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    _albumDetailsPage.InnerBorder.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Scans the list items for the album id and selects the first match, which raises
        /// SelectionChanged; an unknown id leaves the selection unchanged.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            foreach (var item in lb.Items)
            {
                var album = (HeliumAlbum)item;
                if (album.AlbumId == id)
                {
                    lb.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets every filter back to its start value under BlockRefresh, then refreshes once. It
        /// returns early while Years is null, and Years and ReleaseTypes must each hold at least
        /// one entry, since the first entry of each is selected.
        /// </summary>
        public void ResetFilter()
        {
            _vm.BindInterfaces(this, this);
            if (_vm.Years == null) return;
            _vm.BlockRefresh = true;
            // The control's change handler also sets RatingFilter; the next line sets it directly
            // as well.
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            // Raises TextChanged, which clears FilterString and refilters when it is not empty
            // already.
            FilterTextBox.Text = string.Empty;
            _vm.SelectedYear = _vm.Years[0];
            _vm.SelectedReleaseType = _vm.ReleaseTypes[0];
            _vm.BlockRefresh = false;
            _vm.RefreshWithFilter();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            ResetFilter();
        }

        /// <summary>
        /// Reloads the albums but does not bind the list again, unlike Rebind.
        /// </summary>
        public async Task GlobalRefresh()
        {
            await _vm.Refresh(true);
        }

        /// <summary>
        /// AlbumFavouriteChangedSoft only refilters when the favourites filter is on, since only
        /// then can membership change. RatingChanged and OptionsUpdated refilter only while the
        /// album view is the active view. NavigationService calls this once, when it creates the view.
        /// </summary>
        public void SubscribeToEvents()
        {
            var events = ServiceLocator.Instance.EventAggregator;
            events.Subscribe<AlbumFavouriteChangedSoftEvent>(_ =>
            {
                if (_vm.IsFavourite)
                {
                    _vm.RefreshWithFilter();
                }
            });
            events.Subscribe<AlbumFavouriteChangedEvent>(_ => _vm.RefreshWithFilter());
            events.Subscribe<AlbumDeletedEvent>(_ => _vm.RefreshWithFilter());
            events.Subscribe<AlbumsDeletedEvent>(_ => _vm.RefreshWithFilter());
            events.Subscribe<TracksRemovedEvent>(_ => _vm.RefreshWithFilter());
            // Year and release type selections made elsewhere are set as filters through the view
            // model.
            events.Subscribe<YearSelectedEvent>(e => _vm.SetFilterYear(e.Year));
            events.Subscribe<RatingChangedEvent>(_ =>
            {
                if (GlobalViewStates.ActiveViewType == ViewTypes.Albums) _vm.RefreshWithFilter();
            });
            events.Subscribe<ReleaseTypeSelectedEvent>(e => _vm.SetFilterReleaseType(e.ReleaseType));
            events.Subscribe<AlbumNameChangedEvent>(_ => _vm.RefreshWithFilter());
            events.Subscribe<OptionsUpdatedEvent>(_ =>
            {
                BindShortCuts();
                LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
                if (GlobalViewStates.ActiveViewType == ViewTypes.Albums)
                {
                    _vm.RefreshWithFilter();
                }
            });
            // Redraws the list items without reloading them.
            events.Subscribe<RedrawAlbumViewEvent>(_ => lb.Items.Refresh());
            events.Subscribe<AlbumCollectionChangedEvent>(e =>
            {
                // Only while a collection is selected, and only when the changed album is in the
                // current list.
                if (_vm.SelectedCollectionIndex != -1 && _vm.Albums.Any(x => x.AlbumId == e.AlbumId))
                {
                    _vm.RefreshWithFilter();
                }
            });
            events.Subscribe<AlbumCollectionsChangedEvent>(_ => _vm.RefreshWithFilter());
            // The album view's settings (grouping, sort fields) changed: the list is bound grouped or flat again.
            events.Subscribe<AlbumViewOptionsChangedEvent>(_ => _vm.UpdateGroupedMode(lb));
        }

        /// <summary>
        /// Enter on its own opens the selected album; with Ctrl, Alt, Shift or the Windows key held
        /// it is left to other handlers, so Shift+Enter is not handled here.
        /// </summary>
        private void lb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var modifiers = !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                             (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt &&
                             (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                            || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

            if (e.Key == System.Windows.Input.Key.Return && !modifiers)
            {
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }

        /// <summary>
        /// Sets the album whose similar albums are listed, then reloads and binds the list again.
        /// </summary>
        public async Task RefreshSimilarData(int albumId)
        {
            _vm.SimilarAlbumId = albumId;
            await _vm.Refresh(true);
            _vm.UpdateGroupedMode(lb);
            SetScrollMode();
        }

        public Telerik.Windows.Controls.ViewModelBase ViewModel => _vm;

        #region Plugin interface

        /// <summary>
        /// Looks up a view model command by name, with the table built again on each call; an
        /// unknown key returns null, and callers must use "LoadAlbumPictureFromTags" as it stands,
        /// without the Command suffix.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var dict = new Dictionary<string, RelayCommand>()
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
                {"LoadAlbumPictureFromTags", _vm.LoadAlbumPictureFromTagsCommand },
            };

            if (dict.ContainsKey(key))
                return dict[key];

            return null;
        }

        public Helium.App.Models.Helpers.IMFileList SelectedFiles => _vm.SelectedFiles;

        /// <summary>
        /// Only the split view has a selected file, from the details page; other modes return an
        /// empty string.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Split)
                {
                    return _albumDetailsPage.SelectedFile;
                }
                return string.Empty;
            }
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks => _vm.SelectedNeonTracks;
        /// <summary>
        /// Returns every album in the view, not just the selected ones.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums => _vm.Albums;
        /// <summary>
        /// Always an empty list; this view has no artist selection.
        /// </summary>
        public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();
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
                return _vm.SetReleaseTypeCommand;
            }
        }

        public Helium.App.Models.Helpers.IMFileList AllFilesInView => _vm.AllFilesInView;

        /// <summary>
        /// Only the split view shows a track list (in the embedded album details).
        /// </summary>
        public void InvokeSelectColumns()
        {
            if (_vm.ViewMode == ViewModes.Split)
                _albumDetailsPage.InvokeSelectColumns();
        }

        /// <summary>
        /// In split mode the details page's selection counts, otherwise the view model's.
        /// </summary>
        public Task<Helium.App.Models.Helpers.IMFileList> SelectedFilesAsync() =>
            _vm.ViewMode == ViewModes.Split ? _albumDetailsPage.SelectedFilesAsync() : _vm.SelectedFilesAsync();

        /// <summary>
        /// The Where query behind SelectedAlbums is lazy, so it reflects IsSelected at the time it
        /// is enumerated.
        /// </summary>
        public Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync() => Task.FromResult(SelectedAlbums);

        public Task<IEnumerable<Helium.App.Models.Types.HeliumArtist>> SelectedArtistsAsync() =>
            _vm.ViewMode == ViewModes.Split
                ? _albumDetailsPage.SelectedArtistsAsync()
                : Task.FromResult(Enumerable.Empty<Helium.App.Models.Types.HeliumArtist>());

        public void SetFocusToListView()
        {
            lb.Focus();
        }

        public async Task<int> SelectedFilesCountAsync() => (await SelectedFilesAsync()).FileList.Count;

        public void SyncSongPositionBar()
        {
            if (_vm.ViewMode == ViewModes.Split)
                _albumDetailsPage.SyncSongPositionBar();
        }

        /// <summary>
        /// True when the view lists any albums, whatever their tracks.
        /// </summary>
        public Task<bool> ViewHasFilesAsync() => Task.FromResult(_vm.Albums.Count > 0);

        public async Task SelectAllFilesIfNoneSelectedAsync()
        {
            if (_vm.ViewMode == ViewModes.Split)
                await _albumDetailsPage.SelectAllFilesIfNoneSelectedAsync();
        }

        public void ToggleMultiselect()
        {
            _vm.ToggleMultiselectCommand.Execute(null);
        }

        /// <summary>
        /// The folder of the selected album (of the selected track in the split view).
        /// </summary>
        public string SelectedFolder => _vm.ViewMode == ViewModes.Split
            ? _albumDetailsPage.SelectedFolder
            : _vm.SelectedAlbum?.AlbumPath ?? string.Empty;

        public void UndoChanges()
        {
            if (_vm.ViewMode == ViewModes.Split)
                _albumDetailsPage.UndoChanges();
        }

        /// <summary>
        /// With MultiSelectAlbums on only checked albums count, otherwise all: of 10 albums with 2
        /// checked, that gives 2 with the setting on and 10 with it off.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums => HeliumGlobal.Instance.MultiSelectAlbums ? _vm.Albums.Where(x => x.IsSelected) : _vm.Albums;

        /// <summary>
        /// Always null here.
        /// </summary>
        public IEnumerable<HeliumArtist> SelectedArtists => null;
        #endregion

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The collection menu opens at the clicked image only when IsPremiumVersion is set.
            if (GeneralAppHelpers.IsPremiumVersion)
            {
                var img = sender as Image;
                CollectionContextMenu.PlacementTarget = img;
                CollectionContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The menu is rebuilt on each opening: first a "NoCollection" item with parameter -1, then
        /// a separator if any collections exist, then one item per collection with its id. The item
        /// matching SelectedCollectionIndex is checked.
        /// </summary>
        private void CollectionContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var menu = sender as RadContextMenu;
            menu.Items.Clear();
            var item = new RadMenuItem()
            {
                Header = TranslationHelper.GetString("NoCollection"),
                Command = _vm.ChangeCollectionCommand,
                CommandParameter = -1
            };
            if (_vm.SelectedCollectionIndex == -1)
                item.IsChecked = true;
            menu.Items.Add(item);

            if (ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems.Any())
                menu.Items.Add(new RadMenuSeparatorItem());

            foreach (var c in ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems)
            {
                item = new RadMenuItem();
                item.Header = c.DisplayName;
                item.Command = _vm.ChangeCollectionCommand;
                item.CommandParameter = c.Id;
                if (_vm.SelectedCollectionIndex == c.Id)
                    item.IsChecked = true;
                menu.Items.Add(item);

            }
        }

        /// <summary>
        /// The albums count with translated words; for 42 albums and no collection (index -1) that
        /// reads as the count followed by the two translated strings, and a selected collection
        /// adds its display name.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                if (_vm.SelectedCollectionIndex == -1)
                    return $"{_vm.Albums.Count} {TranslationHelper.GetString("AlbumsLower")} {TranslationHelper.GetString("ShownLower")}";
                else
                {
                    var collection = ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems.FirstOrDefault(x => x.Id == _vm.SelectedCollectionIndex);
                    return $"{_vm.Albums.Count} {TranslationHelper.GetString("AlbumsLower")} {TranslationHelper.GetString("ShownLower")} (Collection: {collection.DisplayName})";
                }
            }
        }
        /// <summary>
        /// Only the split view has a quick tag editor, inside the embedded details.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            if (_vm.ViewMode == ViewModes.Split)
                _albumDetailsPage.ToggleQuickTagEditor(change);
        }

        /// <summary>
        /// Redraws the list items without reloading them.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            lb.Items.Refresh();
        }
    }

}
