using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.App.Features.PremiumVersionWindow;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.MainNavBar
{
    /// <summary>
    /// The main window's navigation bar. A button's Tag is its NavButtonTypes value: a click hands it to the main
    /// window's ChangeViewByTag, which shows that view. The buttons the user turned off (Options, Visual:
    /// DisabledNavButtons) are hidden.
    /// </summary>
    public partial class MainNavBarUserControl : UserControl
    {
        private const double LargeIconSize = 48;
        private const double SmallIconSize = 32;

        private ColumnDefinition _navColumn;
        private Action _togglePlayerVisibility;
        private Action<string> _changeViewByTag;

        public MainNavBarUserControl()
        {
            InitializeComponent();
        }

        private IEnumerable<Button> NavButtons => NavButtonsPanel.Children.OfType<Button>();

        /// <summary>
        /// Hands in the main window's view model, the grid column the bar sits in, and the window's actions for the
        /// player picture and the view buttons.
        /// </summary>
        public void SetViewModelAndRefs(MainVm viewModel, ColumnDefinition navColumn, Action togglePlayerVisibility, Action<string> changeViewByTag)
        {
            _navColumn = navColumn;
            _togglePlayerVisibility = togglePlayerVisibility;
            _changeViewByTag = changeViewByTag;
            DataContext = viewModel;
        }

        /// <summary>
        /// Hides the buttons of the views the user turned off and shows the others.
        /// </summary>
        public void HideShowNavButtons()
        {
            var disabled = HeliumGlobal.Instance.DisabledNavButtons ?? new List<int>();
            foreach (var button in NavButtons)
            {
                var type = int.Parse((string)button.Tag);
                button.Visibility = disabled.Contains(type) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The free version: the upgrade button is shown; it opens the upgrade window.
        /// </summary>
        public void SetPremiumState()
        {
            UpgradeButton.Visibility = GeneralAppHelpers.IsPremiumVersion ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Small or large navigation icons (Options, Visual: SmallNavigationBarIcons).
        /// </summary>
        public void AdjustNavigationBarIconSize()
        {
            var size = HeliumGlobal.Instance.SmallNavigationBarIcons ? SmallIconSize : LargeIconSize;
            foreach (var button in NavButtons)
            {
                button.MinHeight = size;
            }

            PlayerImage.Width = size;
            PlayerImage.Height = size;
        }

        /// <summary>
        /// Lays the bar out again once the window has loaded (or the options changed): the buttons the user turned
        /// off, the icon size and the premium state; the bar's column sizes to its content.
        /// </summary>
        public void UpdateNavigationBarLayout()
        {
            HideShowNavButtons();
            AdjustNavigationBarIconSize();
            SetPremiumState();
            if (_navColumn != null)
            {
                _navColumn.Width = GridLength.Auto;
            }
        }

        /// <summary>
        /// Shows the playing album's picture.
        /// </summary>
        public void UpdatePlayerImageFromUri(Uri uri)
        {
            PlayerImage.Source = uri == null ? null : new BitmapImage(uri);
        }

        private void NavButton_OnClick(object sender, RoutedEventArgs e)
        {
            _changeViewByTag?.Invoke((string)((Button)sender).Tag);
        }

        private void PlayerImageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _togglePlayerVisibility?.Invoke();
        }

        private void UpgradeButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpgradeVersionWindow.ShowUpgradeVersionDialog();
        }
    }
}
