/*
 * Code-behind for a WPF page that lists artists in the Telerik list box lb, bound to an
 * ArtistViewVm taken from application resources. It switches between three layouts: thumbnails,
 * cards, and a split view that shows an embedded ArtistDetailsPage in TracklistFrame. The chosen
 * mode and the split list width are saved in HeliumGlobal. Page_Loaded does a full Refresh on the
 * first load or after SetNeedsRefresh, and otherwise reapplies the current filters; the filter
 * text box, rating, picture filter and reset button set vm properties that RefreshWithFilter then
 * applies. Broadcast events arrive through OnEvent, and the interface members expose selection and
 * commands, handing off to the details page only in split view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dal;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Microsoft.Win32;
using NeonScripting;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using ListControl = Telerik.Windows.Controls.Primitives.ListControl;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for ArtistViewPage.xaml
    /// </summary>
    public partial class ArtistViewPage : Page, IRefresh, ISelectFile, IEventListener, IActiveVm, ISelectedFile, IStatusbar
    {
        #region Fields
        /// <summary>
        /// Taken from Application.Current.Resources, so this is the same object any other reader of
        /// the "ArtistViewVm" key gets; filter and view-mode state live there, not on the page.
        /// </summary>
        readonly ArtistViewVm _vm;
        readonly DispatcherTimer _timer;
        /// <summary>
        /// False means the next Page_Loaded does a full _vm.Refresh; SetNeedsRefresh clears it to
        /// defer a reload until then.
        /// </summary>
        bool _isLoaded;
        /// <summary>
        /// Progress-disc animation, started and stopped through the vm's SetAnimationState
        /// callback.
        /// </summary>
        readonly Storyboard _sb;
        /// <summary>
        /// A single instance is reused every time split view is entered, and it is navigated into
        /// TracklistFrame by SetViewMode.
        /// </summary>
        readonly ArtistDetailsPage _artistDetailsPage = new ArtistDetailsPage();

        #endregion

        #region Ctor
        public ArtistViewPage()
        {
            InitializeComponent();

            // The resource must exist and be an ArtistViewVm; with the "as" cast a missing one
            // leaves _vm null, and the subscription on the next lines throws.
            _vm = Application.Current.Resources["ArtistViewVm"] as ArtistViewVm;
            _sb = FindResource("ProgressDiscStoryboardArt") as Storyboard;
            _vm.SetAnimationState += b => Helpers.GeneralAppHelpers.SetAnimationState(b, _sb);

            // Artist details page
            _artistDetailsPage.ToggleHeaderButton.Visibility = Visibility.Visible;
            _artistDetailsPage.IsEmbedded = true;
            // Registered once here, so the details page gets broadcast events even while another
            // layout hides it.
            EventBroadcaster.Instance.RegisterListenter(_artistDetailsPage);

            // Debounce for the filter box: every qualifying keystroke restarts the timer, so the
            // filter is applied only 650 ms after the last one.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
            _timer.Tick += OnTimerTick;
            DataContext = _vm;

            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.FontSize = Helpers.StyleHelper.DefaultFontSize;

            Rating.OnRatingChanged += (o, args) => { _vm.RatingFilter = Rating.Value;};

            PictureFilterUserControl.FilterChanged += () => {_vm.PictureFilter = PictureFilterUserControl.PictureFilter; };
            // Scrolls to the first artist whose sort-order key or name starts with the letter,
            // ignoring case; for "b" over "Abba" and "beatles" it picks "beatles". If nothing
            // matches, the list does not move.
            _vm.ScrollToLetterAction += s =>
            {
                HeliumArtist item = null;
                if (HeliumGlobal.Instance.UseSortOrder)
                {
                    item =_vm.Artists.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    item =_vm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
                }
                if (item != null)
                    lb.ScrollIntoView(item);
            };

            // When GeneralAppHelpers.ShowUpgradeVersionDialog is false, the control is put back
            // with SetDefault and the layout is left as it is; otherwise the matching set* method
            // runs.
            ViewTypeControl.ModeChanged += () =>
            {

                if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
                {
                    ViewTypeControl.SetDefault();
                }
                else if (ViewTypeControl.ViewMode == ViewModes.Default)
                {
                    setThumbnailsView();
                }
                else if (ViewTypeControl.ViewMode == ViewModes.Cardview)
                {
                    setCardView();
                }
                else if (ViewTypeControl.ViewMode == ViewModes.Splitview)
                {
                    setSplitView();
                }
            };

            // Forwarded only in split view, the only layout where the details page is shown.
            _vm.UpdateBackgroundPicture += () =>
            {
                if (_vm.ViewMode == ViewModes.Splitview)
                    _artistDetailsPage.PictureUpdated();
            };
        }
        #endregion
        #region IRefresh
        /// <summary>
        /// Awaits a full vm refresh, then rebinds so lb shows whatever collection _vm.Artists now
        /// refers to.
        /// </summary>
        public async Task Rebind()
        {
            await _vm.Refresh();
            lb.ItemsSource = _vm.Artists;
        }
        public void SetNeedsRefresh()
        {
            _isLoaded = false;
        }
        #endregion

        #region Events

        //FIELD
        private bool _initiated;

        //EVT HANDLER
        async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The saved view mode is restored only on the first load; later loads keep the mode
            // that is current.
            if (_initiated == false)
            {
                _initiated = true;
                ViewTypeControl.SetMode(HeliumGlobal.Instance.ArtistsViewMode);

                if (HeliumGlobal.Instance.ArtistsViewMode == ViewModes.Default) setThumbnailsView();
                else if (HeliumGlobal.Instance.ArtistsViewMode == ViewModes.Cardview) setCardView();
                else if (HeliumGlobal.Instance.ArtistsViewMode == ViewModes.Splitview) setSplitView();
           }
            _vm.BindInterfaces(this, this);
            // OnEvent checks this value before refreshing on RatingChanged and OptionsUpdated.
            Helpers.GeneralAppHelpers.ActiveViewType =ViewTypes.Artists;

            //EXTERNAL HANDLERS

            if (_rehDoubleClick == null)
                _rehDoubleClick = OnMouseDoubleClick;
            // The same delegate instance is kept in _rehDoubleClick, so the RemoveHandler in
            // Page_OnUnloaded matches it and repeated loads do not stack handlers.
            lb.AddHandler(MouseDoubleClickEvent, _rehDoubleClick);
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);

            //GET DATA
            if (!_isLoaded)
            {
                // Set before the await, so a Loaded that fires again while the refresh runs takes
                // the filter path and does not start a second refresh.
                _isLoaded = true;
                await _vm.Refresh();
                lb.ItemsSource = _vm.Artists;
            }
            else
            {
                // On later loads the existing filters are reapplied and lb is rebound.
                RefreshWithFilter();
            }

            //VISUAL SETTINGS
            Helpers.GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
            // Kept in step with the OptionsUpdated branch of OnEvent, which applies the same rule.
            LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;

        }
        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            lb.RemoveHandler(MouseDoubleClickEvent, _rehDoubleClick);
        }
        /// <summary>
        /// Rebinds after the vm call so lb picks up the collection _vm.Artists refers to after
        /// filtering.
        /// </summary>
        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilter();
            lb.ItemsSource = _vm.Artists;
        }


        //Filter textbox timer
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped first, so each burst of typing produces a single tick.
            _timer.Stop();
            // Skips the refresh when the text ended up equal to the filter already applied.
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }

        public void ScrollToSelected()
        {
            // Scrolls using the position of the selected artist in _vm.Artists.
            var ix = _vm.Artists.IndexOf((HeliumArtist) lb.SelectedItem);
            lb.ScrollIntoView(ix);
        }

        public void RefreshData()
        {
            lb.ItemsSource = _vm.Artists;
        }



        // Helpers
        void ShowSelectedArtist()
        {
            var detail = (HeliumArtist)lb.SelectedItem;
            // Nothing happens when no artist is selected.
            if (detail == null) return;
            Helpers.GeneralAppHelpers.GetMainWindow.ShowArtistDetails(detail.ArtistId, true);
        }
        private RoutedEventHandler _rehDoubleClick;

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Double-clicks are ignored in split view, where selecting an artist already shows its
            // details in the embedded page.
            if (_vm.ViewMode == ViewModes.Splitview) return;
            if (lb.SelectedItem != null) ShowSelectedArtist();
        }


        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Three or more characters restart the debounce timer. Shorter text clears the filter
            // at once: deleting "abc" down to "ab" resets FilterString and refreshes right away
            // without waiting for the timer.
            if (FilterTextBox.Text.Length >= 3)
            {
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                if (_vm.FilterString != String.Empty)
                {
                    _vm.FilterString = String.Empty;
                    RefreshWithFilter();
                }
            }
        }

        /// <summary>
        /// In the non-split modes lb's column takes all the width and the splitter and content
        /// columns are zero. In split view the list gets its saved fixed width, a 5-pixel splitter,
        /// and the details frame takes the rest. Card view and split view share the card item
        /// template but use different panels and container styles.
        /// </summary>
        private void SetViewMode()
        {
            ItemsPanelTemplate ipt;
            DataTemplate dt;
            if (_vm.ViewMode != ViewModes.Splitview)
            {
                ArtistCd.Width = new GridLength(1, GridUnitType.Star);

                SplitterCd.Width = new GridLength(0);


                ContentCd.Width = new GridLength(0);

                if (_vm.ViewMode == ViewModes.Cardview)
                {

                    dt = FindResource("ArtistCardviewTemplate") as DataTemplate;
                    ipt = FindResource("ArtistCardViewItemsPanelTemplate") as ItemsPanelTemplate;
                }
                else
                {
                    dt = FindResource("ArtistThumbnailTemplate") as DataTemplate;
                    ipt = FindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
                }

                lb.ItemContainerStyle = FindResource("RadListBoxItemStyle") as Style;
                lb.ItemsPanel = ipt;
                lb.ItemTemplate = dt;






            }
            else
            {
                // With no selection the empty details border is hidden, the same rule
                // Lb_OnSelectionChanged keeps.
                if (lb.SelectedItem == null) _artistDetailsPage.InnerBorder.Visibility = Visibility.Collapsed;

                ArtistCd.Width = new GridLength(HeliumGlobal.Instance.ArtistViewLsbWidth);


                SplitterCd.Width = new GridLength(5);


                ContentCd.Width = new GridLength(1, GridUnitType.Star);


                lb.ItemContainerStyle = FindResource("RadListBoxItemStyleEx") as Style;

                dt = FindResource("ArtistCardviewTemplate") as DataTemplate;
                ipt = FindResource("ArtistListViewItemsPanelTemplate") as ItemsPanelTemplate;
                lb.ItemsPanel = ipt;
                lb.ItemTemplate = dt;
                TracklistFrame.Navigate(_artistDetailsPage);

            }
        }


        /// <summary>
        /// BlockRefresh is raised around the resets, which also fire the rating and TextChanged
        /// handlers, and is lowered before one final RefreshWithFilter. That last call goes to the
        /// vm directly, so lb.ItemsSource is not reassigned here.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.IsAlbumArtist = false;
            _vm.BlockRefresh = false;

            _vm.RefreshWithFilter();
        }

        public void SetFilter(NavFilterArguments args)
        {
            // The rating is downsized and then halved for the control; if DownsizeRating returned
            // 8, the control would show 4.
            var r = TalrofenHelpers.DownsizeRating(args.Rating);
            var newRating = r / 2d;

            Rating.Value = newRating;
            _vm.IsFavourite = args.IsFavourite;
            // Setting the text fires FilterTextBox_TextChanged, so search text of three or more
            // characters is applied after the debounce and shorter text clears the filter.
            FilterTextBox.Text = args.SearchSql;
            _vm.IsAlbumArtist = args.AlbumArtists;
            


        }
        #endregion
        #region ISelectFile
        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        #endregion
        #region IEventListener
        /// <summary>
        /// Refreshes the vm only; unlike Rebind it does not reassign lb.ItemsSource.
        /// </summary>
        public async Task GlobalRefresh()
        {

            await _vm.Refresh();

        }
        public void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.ArtistFavouriteChangedSoft:
                    // The soft favourite change matters only while the favourites filter is on.
                    if (_vm.IsFavourite)
                        _vm.RefreshWithFilter();
                    break;
                case EventTypes.TracksRemoved:

                    // The reload is deferred until the page is next loaded.
                    SetNeedsRefresh();

                    break;
                case EventTypes.ArtistUpdated:
                    // Only redraws the existing items and does not re-query.
                    lb.Items.Refresh();
                    break;
                case EventTypes.ArtistNameChanged:
                    _vm.RefreshWithFilter();
                    break;
                case EventTypes.ArtistFavouriteChanged:
                    _vm.RefreshWithFilter();
                    break;
                case EventTypes.RatingChanged:
                    // Refreshes only while the artists view is the active one.
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.Artists)
                        _vm.RefreshWithFilter();
                    break;
                case EventTypes.OptionsUpdated:
                    LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.Artists)
                        _vm.RefreshWithFilter();

                    break;
                case EventTypes.AlbumNameChanged:
                    _vm.RefreshWithFilter();
                    break;
            }
        }
        #endregion

        void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marked handled so the list box does not also process Enter.
                e.Handled = true;

                ShowSelectedArtist();
            }
        }

        #region IActiveVm
        public Telerik.Windows.Controls.ViewModelBase ViewModel => _vm;

        /// <summary>
        /// Rebuilt on every call; for example "Art_RenameArtistCommand" returns
        /// _vm.RenameArtistCommand, and any key not listed returns null.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var dic = new Dictionary<string, RelayCommand>
            {
                ["Art_EditArtistCommand"] = _vm.EditArtistCommand,
                ["Art_RenameArtistCommand"] = _vm.RenameArtistCommand,
                ["Art_ChangeArtistPictureCommand"] = _vm.ChangeArtistPictureCommand,
                ["Art_DownloadArtistPictureCommand"] = _vm.DownloadArtistPictureCommand,
                ["Art_ClearArtistPictureCommand"] = _vm.ClearArtistPictureCommand,
                ["Art_ViewOriginalCommand"] = _vm.ViewOriginalCommand,
            };


            if (dic.ContainsKey(key)) return dic[key];
            return null;
        }
        #endregion

        #region ISelectedFile
        /// <summary>
        /// A file is reported only in split view, taken from the details page; other modes return
        /// an empty string.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Splitview)
                {
                    return _artistDetailsPage.SelectedFile;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public IMFileList SelectedFiles { get; }

        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Splitview)
                {
                    return _artistDetailsPage.SelectedNeonTracks;
                }
                else
                    return null;
            }
        }

        public IEnumerable<INeonAlbum> SelectedNeonAlbums
        {
            get;
        }

        /// <summary>
        /// Returns the whole _vm.Artists collection, not just the selection.
        /// </summary>
        public IEnumerable<INeonArtist> SelectedNeonArtists => _vm.Artists;

        public INeonAlbum SelectedAlbum { get; }
        public RelayCommand ActiveSetReleaseTypeCommand { get; }
        /// <summary>
        /// Each read returns a new empty list.
        /// </summary>
        public IMFileList AllFilesInView => new IMFileList();

        public void InvokeSelectColumns()
        {
        }


        /// <summary>
        /// A script command is offered only in split view, taken from the details page; otherwise
        /// null.
        /// </summary>
        public RelayCommand ActiveExecScriptCommand
        {
            get
            {
                if (_vm.ViewMode == ViewModes.Splitview)
                {
                    return _artistDetailsPage.ActiveExecScriptCommand;
                }
                else
                    return null;
            }
        }

        public IEnumerable<HeliumAlbum> SelectedAlbums { get; }
        public IEnumerable<HeliumArtist> SelectedArtists
        {
            get
            {
                return _vm.Artists;
            }
        }

        /// <summary>
        /// In split view a selection loads that artist into the details page and shows its border,
        /// and clearing the selection hides it. In the other modes selection changes do nothing
        /// here.
        /// </summary>
        async void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var art = (HeliumArtist) lb.SelectedItem;
            if (_vm.ViewMode == ViewModes.Splitview)
            {
                if (art != null)
                {
                    await _artistDetailsPage.ArtistSelected(art.ArtistId);
                    _artistDetailsPage.InnerBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    _artistDetailsPage.InnerBorder.Visibility = Visibility.Collapsed;
                }
                lb.ScrollIntoView(lb.SelectedItem);
            }
        }
        /// <summary>
        /// Keeps the selected index and detaches ItemsSource while the panel, template and style
        /// are swapped, then reattaches and scrolls back to that index.
        /// </summary>
        void setViewGeneric()
        {
            var ix = lb.SelectedIndex;
            lb.ItemsSource = null;
            SetViewMode();
            lb.ItemsSource = _vm.Artists;
            lb.ScrollIntoView(ix);
        }
        /// <summary>
        /// Stores the list width only when leaving split view, where ArtistCd still has its fixed
        /// width. A width below 5, such as a collapsed column, is stored as 320.
        /// </summary>
        void saveLsbSize()
        {
            if (_vm.ViewMode == ViewModes.Splitview)
            {
                var v = ArtistCd.ActualWidth;
                if (v < 5) v = 320;
                HeliumGlobal.Instance.ArtistViewLsbWidth = v;
            }
        }

        void setThumbnailsView()
        {
            // Returns early when already in this mode, so neither the width nor the layout is
            // touched.
            if (_vm.ViewMode == ViewModes.Default) return;
            saveLsbSize();
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Default;
            _vm.ViewMode = ViewModes.Default;
            setViewGeneric();
        }
        void setCardView()
        {
            if (_vm.ViewMode == ViewModes.Cardview) return;
            saveLsbSize();
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Cardview;
            _vm.ViewMode = ViewModes.Cardview;
            setViewGeneric();
        }
        /// <summary>
        /// Does not save the width, because the mode being left sizes ArtistCd by star rather than
        /// a fixed width.
        /// </summary>
        void setSplitView()
        {
            if (_vm.ViewMode == ViewModes.Splitview) return;
            HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Splitview;
            _vm.ViewMode = ViewModes.Splitview;
            setViewGeneric();
        }
        #endregion
        #region IStatusbar
        /// <summary>
        /// Produces text such as "12 artists shown", with both words looked up through
        /// TranslationHelper.
        /// </summary>
        public string StatusbarText => $"{_vm.Artists.Count} {Helpers.TranslationHelper.GetString("artists")} {Helpers.TranslationHelper.GetString("shown")}";

        public void SaveLsbSize()
        {
            // Unlike saveLsbSize, this stores the width in any mode and has no 320 fallback.
            HeliumGlobal.Instance.ArtistViewLsbWidth = ArtistCd.ActualWidth;
        }

        #endregion

        public void InvokeArtistEditor()
        {
            
            var art = (HeliumArtist)lb.SelectedItem;
            if (art != null)
            {
                // Runs the edit command with the selected artist's id; with no selection nothing
                // happens.
                _vm.EditArtistCommand.Execute(art.ArtistId);
            }
        }

        public void ToggleQuickTagEditor(bool change = true)
        {
            
        }


    }
}
