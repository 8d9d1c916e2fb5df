/*
 * Shows the properties of a list of tracks one file at a time, with Previous and Next buttons to
 * step through the list. InitializeToolAsync stores the list and starts at index 0. LoadFileAsync
 * then loads the track at _iterator through an audio file instance from the helper factory and
 * hands it to the overview, details and pictures controls. While a load runs, the _isLoading flag
 * and the disabled buttons keep clicks from moving the index. All four nav buttons route to
 * NavButtonSelected, which shows the page that matches the button clicked. Window state is
 * restored on load and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using ZalreLia;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Theming.Helpers;

namespace Helium.App.Features.Properties
{
    public partial class FilePropertiesDialog
    {
        private string _activeFilename;
        private List<HeliumTrack> _items;
        /// <summary>
        /// Index into _items of the track being shown; LoadFileAsync does nothing when it is
        /// outside 0..Count-1.
        /// </summary>
        private int _iterator;

        private bool _isLoading;
        private readonly FilePropertiesVm _vm = new();

        /// <summary>
        /// Initializes the file properties dialog.
        /// </summary>
        public FilePropertiesDialog()
        {
            InitializeComponent();
            Style = (Style)Application.Current.FindResource("RadWindowStyle");
            WindowEffectsHelper.SetBackdropMaterial(this, BackdropMaterialType.Mica);
            PlaylistsButton.Visibility = Visibility.Collapsed;
            // Rebind styles below after InitializeComponent()
            ActiveFileTb.Style = (Style)Application.Current.FindResource("Header");

            OverviewButton.OnSelected = NavButtonSelected;
            DetailsButton.OnSelected = NavButtonSelected;
            PictursButton.OnSelected = NavButtonSelected;
            PlaylistsButton.OnSelected = NavButtonSelected;
            Owner = (ContentControl)Application.Current.MainWindow;
            _vm.UpdateCallback += () =>
            {
                // If the view model reports no playlists while the playlists page is selected, the
                // view falls back to the overview page; passing OverviewButton as sender is what
                // makes NavButtonSelected pick it.
                if (!_vm.HasPlaylists && PlaylistsButton.IsSelected) NavButtonSelected(OverviewButton, null);
            };
            DataContext = _vm;
            PlaylistsControl.DataContext = _vm;
            PlaylistsControl.SetProps(_vm);
        }

        // VIEW - page navigation
        private void NavButtonSelected(object sender, EventArgs args)
        {
            // set all buttons as unselected
            OverviewButton.IsSelected = false;
            DetailsButton.IsSelected = false;
            PictursButton.IsSelected = false;
            PlaylistsButton.IsSelected = false;
            // All buttons are cleared first and then only the sender is reselected. A sender that
            // is not a NavLinkButtonUserControl leaves every button unselected and page visibility
            // unchanged.
            var h = sender as NavLinkButtonUserControl;
            if (h != null)
            {
                h.IsSelected = true; // set the clicked as active
                OverviewControl.Visibility = h == OverviewButton ? Visibility.Visible : Visibility.Collapsed;
                DetailsControl.Visibility = h == DetailsButton ? Visibility.Visible : Visibility.Collapsed;
                APICControl.Visibility = h == PictursButton ? Visibility.Visible : Visibility.Collapsed;
                PlaylistsControl.Visibility = h == PlaylistsButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Initializes the file properties dialog.
        /// </summary>
        /// <param name="items"></param>
        public async Task InitializeToolAsync(List<HeliumTrack> items)
        {
            // A null or empty list closes the dialog at once and leaves _items unset.
            if (items == null || items.Count == 0)
            {
                Close();
                return;
            }

            _iterator = 0;
            _items = items;
            await LoadFileAsync();
        }

        private async Task LoadFileAsync()
        {
            if (_items == null || _iterator < 0 || _iterator >= _items.Count)
                return;

            _isLoading = true;
            BtnPrevious.IsEnabled = false;
            BtnNext.IsEnabled = false;

            if (_items.Count == 1)
            {
                // Hidden rather than collapsed, so the buttons keep their layout space when there
                // is a single track.
                BtnPrevious.Visibility = Visibility.Hidden;
                BtnNext.Visibility = Visibility.Hidden;
            }
            else
            {
                BtnPrevious.Visibility = Visibility.Visible;
                BtnNext.Visibility = Visibility.Visible;

                // For example, with three items at index 0, Previous is disabled and Next is
                // enabled; at index 2 it is the reverse.
                BtnPrevious.IsEnabled = _iterator > 0;
                BtnNext.IsEnabled = _iterator < _items.Count - 1;
            }

            var filenamePath = _items[_iterator].FullFilename;

            _activeFilename = filenamePath;
            ActiveFiletextBlock.Text = filenamePath;


            try
            {
                var mFIle = GeneralAppHelpers.AudioFileFactory.GetInstance();
                mFIle.LoadFile(_activeFilename, false);

                OverviewControl.SetProps(_activeFilename, mFIle, _items[_iterator].DetailId);
                DetailsControl.SetProps(mFIle);
                APICControl.SetProps(mFIle, _activeFilename);


                // The pictures page button appears only when APICControl reports pictures after
                // SetProps.
                PictursButton.Visibility = APICControl.HasPictures ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Any exception from loading the file or from the page controls ends up here and
                // is reported with the file path.
                MessageBox.Show("Unable to load file: " + _activeFilename);
            }
            finally
            {
                _isLoading = false;
                // Runs even after a failed load, so the user can still step to another file; with
                // a single item the buttons stay disabled and hidden.
                if (_items.Count > 1)
                {
                    BtnPrevious.IsEnabled = _iterator > 0;
                    BtnNext.IsEnabled = _iterator < _items.Count - 1;
                }
            }
        }

        private async void BtnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // A click during a load returns without changing the index.
            if (_isLoading) return;
            _iterator--;
            await LoadFileAsync();
        }

        private async void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoading) return;

            _iterator++;
            await LoadFileAsync();
        }

        private void FilePropertiesDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        }

        private void FilePropertiesDialog_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
            // Saves the window state first, then releases the pictures held by the pictures page.
            APICControl.ClearPictures();
        }
    }
}
