/*
 * Lists the artists related to a given artist, where the caller picks the relation type. The page
 * has a debounced text filter, rating and favourite filters, a card/thumbnail layout toggle, and
 * Enter or double-click to open an artist's details. Unlike the albums page, each page instance
 * creates its own SimilarArtistsVm. Refresh loads the data for an artist id and binds lb to
 * _vm.Artists, and filter changes re-run _vm.RefreshWithFilter. CommandByKey exposes selected view
 * model commands to callers by string key.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;

using Helium.App.ViewModels;
using Helium.Models.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for SimilarArtistsPage.xaml
    /// </summary>
    public partial class SimilarArtistsPage : Page, IRefresh, ISelectFile, IActiveVm, IStatusbar
    {
        private readonly SimilarArtistsVm _vm;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Created once on first load and kept, so that Page_OnUnloaded removes the same delegate
        /// instance that was added.
        /// </summary>
        RoutedEventHandler _rehDoubleClick;

        public SimilarArtistsPage()
        {
            InitializeComponent();

            _vm = new SimilarArtistsVm(this, this);
            // Each keystroke that qualifies restarts this timer, so the text filter is applied
            // only after 650 ms of quiet.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
            _timer.Tick += OnTimerTick;

            DataContext = _vm;

            Rating.OnRatingChanged += (sender, args) => { _vm.RatingFilter = Rating.Value; };
        }

        /// <summary>
        /// Stores the relation type and artist name on the view model, awaits the load for the id,
        /// then binds lb to the resulting Artists.
        /// </summary>
        public async Task Refresh(int artistId, string artist, HeliumRelationTypes relationType)
        {
            _vm.RelationType = relationType;
            _vm.ActiveArtist = artist;
            await _vm.Refresh(artistId);
            lb.ItemsSource = _vm.Artists;
        }

        #region ------- FILTERING ------------
        /// <summary>
        /// Reapplies the view model's filter and rebinds lb to the filtered Artists.
        /// </summary>
        private void RefreshWithFilter()
        {
            _vm.RefreshWithFilter();

            lb.ItemsSource = _vm.Artists;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping makes the timer fire once per burst of typing, and the comparison skips a
            // refresh when the text returned to the value already applied.
            _timer.Stop();

            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }
        #endregion
        #region ----------- Shared stuff ---------------

        public void RefreshData()
        {
            lb.ItemsSource = _vm.Artists;
        }


        private void ShowSelectedArtist()
        {
            HeliumArtist artist = (HeliumArtist)lb.SelectedItem;
            if (artist == null) return;
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (lb.SelectedItem != null) ShowSelectedArtist();
        }

        #endregion

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Three or more characters are debounced; shorter text clears an active filter
            // immediately, e.g. going from "abc" to "ab" drops the filter.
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

        #region ---------- INTERFACE  ----------------

        private void ViewMode_OnClick(object sender, RoutedEventArgs e)
        {
            // Flips the layout and swaps both the item template and the panel template together:
            // card view uses the card templates and the other mode uses thumbnails.
            _vm.IsCardView = !_vm.IsCardView;

            ItemsPanelTemplate itemsPanelTemplate;
            DataTemplate dataTemplate;
            if (_vm.IsCardView)
            {
                 dataTemplate = FindResource("ArtistCardviewTemplate") as DataTemplate;
                 itemsPanelTemplate = FindResource("ArtistCardViewItemsPanelTemplate") as ItemsPanelTemplate;
            }
            else
            {
                 dataTemplate = FindResource("ArtistThumbnailTemplate") as DataTemplate;
                 itemsPanelTemplate = FindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
            }

            lb.ItemsPanel = itemsPanelTemplate;
            lb.ItemTemplate = dataTemplate;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets rating, favourite and text under BlockRefresh, then runs one filter pass;
            // this calls the view model directly, so lb.ItemsSource is not reassigned here.
            _vm.BlockRefresh = true;
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            FilterTextBox.Text = string.Empty;
            _vm.BlockRefresh = false;
            _vm.RefreshWithFilter();
        }
        #endregion

        #region -------- ISelectFile --------

        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        private void SimilarArtistsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.ActiveViewType = Types.ViewTypes.SimilarArtists;
            if (_rehDoubleClick == null) _rehDoubleClick = new RoutedEventHandler(OnMouseDoubleClick);
            // Marks this view active, attaches double-click through the kept delegate and
            // broadcasts ViewChanged.
            lb.AddHandler(Control.MouseDoubleClickEvent, _rehDoubleClick);

            EventBroadcaster.Instance.BroadcastEvent(Types.EventTypes.ViewChanged);
        }

        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            lb.RemoveHandler(Control.MouseDoubleClickEvent, _rehDoubleClick);
        }

        #endregion

        private void Lb_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Enter is acted on at key release and only when no Ctrl, Alt, Shift or Windows
            // modifier is held.
            var noMod = (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                        (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt &&
                        (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift &&
                        (Keyboard.Modifiers & ModifierKeys.Windows) != ModifierKeys.Windows;

            if (e.Key == Key.Return && noMod)
            {
                e.Handled = true;
                ShowSelectedArtist();
            }
        }

        #region IActiveVm implememtation

        public ViewModelBase ViewModel => _vm;

        public RelayCommand CommandByKey(string key)
        {
            // The map is rebuilt on each call; a key such as "Art_EditArtistCommand" returns
            // EditArtistCommand, and an unknown key returns null.
            var dict = new System.Collections.Generic.Dictionary<string, RelayCommand>
            {
                {"Art_EditArtistCommand", _vm.EditArtistCommand },
                {"Art_ChangeArtistPictureCommand", _vm.ChangeArtistPictureCommand },
                {"Art_DownloadArtistPictureCommand", _vm.DownloadArtistPictureCommand},
                {"Art_ViewOriginalCommand", _vm.ViewOriginalCommand},
            };
            return dict.ContainsKey(key) ? dict[key] : null;
        }

        #endregion

        /// <summary>
        /// With 7 artists and English strings this reads as "7 artists shown".
        /// </summary>
        public string StatusbarText => $"{_vm.Artists.Count} {TranslationHelper.GetString("artists")} {TranslationHelper.GetString("shown")}";
    }
}
