/*
 * Shows one ranked statistics list on a WPF page, picked by StatisticTypes. When the page loads,
 * GlobalRefresh asks the view model to fill that category. It then binds the matching collection
 * and item template, sets the header text, and shows or hides the thumbnail strip. StatisticTypes
 * must be set before the page loads, because the load handler reads it. Clicking a thumbnail
 * passes the selected item's Id to the view model's browse command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;

using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Models.Types;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Views
{
    public partial class TopStatisticsPage : IStatusbar
    {
        #region Lifecycle

        /// <summary>
        /// Created once per page instance; it serves as the DataContext and as the source of every
        /// list that GlobalRefresh binds.
        /// </summary>
        private readonly TopStatisticsVm _vm = new TopStatisticsVm();

        public TopStatisticsPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so bindings declared in the XAML resolve against _vm.
            DataContext = _vm;
        }

        #endregion

        #region properties

        /// <summary>
        /// Read only by GlobalRefresh; a value that matches no branch populates the view model but
        /// leaves the list, template and header as they were.
        /// </summary>
        public TopStatisticsTypes StatisticTypes { get; set; }

        #endregion

        #region Externally

        public void GlobalRefresh()
        {
            // Runs before ItemsSource is read, so the property read in each branch returns what
            // Populate left for the category.
            _vm.Populate(StatisticTypes);

            if (StatisticTypes == TopStatisticsTypes.Genres)
            {
                RadListBox.ItemsSource = _vm.TopGenreStatisticsItems;
                // FindResource throws if the key is missing; the "as" cast yields null if the
                // resource is not a DataTemplate.
                RadListBox.ItemTemplate = FindResource("StatBarGenres") as DataTemplate;
                // The thumbnail strip is visible only for the two artist categories, Artists and
                // MostPlayedArtists.
                ThumbsListbox.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopGenres", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.Artists)
            {
                RadListBox.ItemsSource = _vm.TopArtistStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarArtists") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Visible;
                HeaderTb.Text = TranslationHelper.GetString("TopArtists", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.Years)
            {
                RadListBox.ItemsSource = _vm.TopYearStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarYears") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopYears", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.Labels)
            {
                RadListBox.ItemsSource = _vm.TopLabelsStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarLabel") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("TopLabels", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.MostPlayedGenres)
            {
                RadListBox.ItemsSource = _vm.MostPlayedGenreStatisticsItems;
                // The most-played variants reuse the templates of their top counterparts, so both
                // kinds of item must fit the same template.
                RadListBox.ItemTemplate = FindResource("StatBarGenres") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedGenres", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.MostPlayedArtists)
            {
                RadListBox.ItemsSource = _vm.MostPlayedArtistStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarArtists") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Visible;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedArtists", StringCasing.Normal);
            }
            else if (StatisticTypes == TopStatisticsTypes.MostPlayedYears)
            {
                RadListBox.ItemsSource = _vm.MostPlayedYearStatisticsItems;
                RadListBox.ItemTemplate = FindResource("StatBarYears") as DataTemplate;
                ThumbsListbox.Visibility = Visibility.Collapsed;
                HeaderTb.Text = TranslationHelper.GetString("MostPlayedYears", StringCasing.Normal);
            }
        }

        #endregion

        #region Base

        private void TopStatisticsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Refreshes first, then registers this view as active and enables the main window's
            // navigation buttons.
            GlobalRefresh();

            // register active view
            GeneralAppHelpers.ActiveViewType = ViewTypes.StatisticsDetails;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }
        #endregion

        #region Click Events

        private void ThumbsListbox_OnPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A mouse-up that leaves nothing selected returns early; a selected item of any other
            // type makes the cast throw.
            var target = (StatisticsPictureItem)ThumbsListbox.SelectedItem;
            if (target == null) return;
            _vm.BrowseArtistCommand.Execute(target.Id);
        }

        #endregion


        #region Callbacks

        /// <summary>
        /// Empty, so this page shows no status bar text.
        /// </summary>
        public string StatusbarText => String.Empty;

        #endregion
    }
}
