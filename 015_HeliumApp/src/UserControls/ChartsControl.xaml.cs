/*
 * Code-behind for a chart view that turns radio-button and date-picker selections into a
 * ChartPayload for its view model. The constructor sets the view model as DataContext and hands it
 * GetChartType as a callback, so the view model pulls the current selections whenever it needs
 * them. Radio_Checked shows each category's date picker only for the calendar-period options, and
 * the Loaded handler runs it once to set the starting state. Double-clicking an album or artist
 * opens its details through the main window.
 */
using Helium.App.Models.Types;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Helium.App.Helpers;
using Helium.Core.Utils;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;
using Helium.Models;

namespace Helium.App.UserControls
{
    /// <summary>
    /// This class displays a visual representation.
    /// </summary>
    public partial class ChartsControl : UserControl
    {
        #region Members

        /// <summary>
        /// Created with the control and bound as its DataContext, so it lives exactly as long as
        /// this control.
        /// </summary>
        private readonly ChartsViewModel _vm = new ChartsViewModel();

        #endregion

        #region Overridden Methods

        /// <summary>
        /// This method is a constructor for our controls
        /// </summary>
        public ChartsControl()
        {
            InitializeComponent();
            DataContext = _vm;
            // Lets the view model read the current selections on demand without referencing any of
            // these controls.
            _vm.GetChartTypeFunc = GetChartType;
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Every radio is tested and a later match overwrites an earlier one, so if several were
        /// checked the track group beats artist, which beats album. All three dates are filled
        /// whatever type is chosen.
        /// </summary>
        private ChartPayload GetChartType()
        {
            var payload = new ChartPayload();
            if(AlbC3m.IsChecked == true) payload.ChartType = ChartTypes.AlbumRollingThreeMonths;
            if(AlbC6m.IsChecked == true) payload.ChartType = ChartTypes.AlbumRollingSixMonths;
            if(AlbC1y.IsChecked == true) payload.ChartType = ChartTypes.AlbumRollingYearly;
            if(AlbOverall.IsChecked == true) payload.ChartType = ChartTypes.AlbumOverall;

            if(AlbDaily.IsChecked == true) payload.ChartType = ChartTypes.AlbumDaily;
            if(AlbWeekly.IsChecked == true) payload.ChartType = ChartTypes.AlbumWeekly;
            if(AlbMonthly.IsChecked == true) payload.ChartType = ChartTypes.AlbumMonthly;
            if(AlbYearly.IsChecked == true) payload.ChartType = ChartTypes.AlbumYearly;
            // An empty picker falls back to the current time, e.g. no date selected with AlbDaily
            // checked gives today's daily album chart.
            payload.AlbumDate = AlbDate.SelectedDate.HasValue ? AlbDate.SelectedDate.Value : DateTime.Now;

            if(ArtC3m.IsChecked == true) payload.ChartType = ChartTypes.ArtistRollingThreeMonths;
            if(ArtC6m.IsChecked == true) payload.ChartType = ChartTypes.ArtistRollingSixMonths;
            if(ArtC1y.IsChecked == true) payload.ChartType = ChartTypes.ArtistRollingYearly;
            if(ArtOverall.IsChecked == true) payload.ChartType = ChartTypes.ArtistOverall;

            if(ArtDaily.IsChecked == true) payload.ChartType = ChartTypes.ArtistDaily;
            if(ArtWeekly.IsChecked == true) payload.ChartType = ChartTypes.ArtistWeekly;
            if(ArtMonthly.IsChecked == true) payload.ChartType = ChartTypes.ArtistMonthly;
            if(ArtYearly.IsChecked == true) payload.ChartType = ChartTypes.ArtistYearly;
            payload.ArtistDate = ArtDate.SelectedDate.HasValue ? ArtDate.SelectedDate.Value : DateTime.Now;

            if(TrkC3m.IsChecked == true) payload.ChartType = ChartTypes.TrackRollingThreeMonths;
            if(TrkC6m.IsChecked == true) payload.ChartType = ChartTypes.TrackRollingSixMonths;
            if(TrkC1y.IsChecked == true) payload.ChartType = ChartTypes.TrackRollingYearly;
            if(TrkOverall.IsChecked == true) payload.ChartType = ChartTypes.TrackOverall;
            
            if(TrkDaily.IsChecked == true) payload.ChartType = ChartTypes.TrackDaily;
            if(TrkWeekly.IsChecked == true) payload.ChartType = ChartTypes.TrackWeekly;
            if(TrkMonthly.IsChecked == true) payload.ChartType = ChartTypes.TrackMonthly;
            if(TrkYearly.IsChecked == true) payload.ChartType = ChartTypes.TrackYearly;
            payload.TrackDate = TrkDate.SelectedDate.HasValue ? TrkDate.SelectedDate.Value : DateTime.Now;


            return payload;
        }


        /// <summary>
        /// Reads the selection from AlbumsLb directly rather than from sender, and acts only when
        /// it holds a HeliumAlbum.
        /// </summary>
        private void AlbumControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AlbumsLb.SelectedItem is HeliumAlbum item)
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(item.AlbumId, true);
            }
        }
        private void ArtistControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Unlike the album handler, the list is taken from sender, so this works for whichever
            // RadListBox raised the event.
            if (!(sender is RadListBox lb)) return;
            if (lb.SelectedItem is HeliumArtist item)
            {
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(item.ArtistId, true);
            }
        }
        #endregion
        /// <summary>
        /// A date picker is visible only while its category's daily, weekly, monthly or yearly
        /// option is checked; rolling and overall options collapse it. The null checks let this run
        /// even before the artist and track fields are assigned, as when a Checked event fires
        /// during XAML loading.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            AlbDate.Visibility = (AlbDaily.IsChecked == true || AlbWeekly.IsChecked == true || AlbMonthly.IsChecked == true || AlbYearly.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
            if(ArtDate != null) ArtDate.Visibility = (ArtDaily?.IsChecked == true || ArtWeekly?.IsChecked == true || ArtMonthly?.IsChecked == true || ArtYearly?.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
            if(TrkDate != null) TrkDate.Visibility = (TrkDaily?.IsChecked == true || TrkWeekly?.IsChecked == true || TrkMonthly?.IsChecked == true || TrkYearly?.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sender and event args are unused, so this just recomputes all three picker
            // visibilities once every control exists.
            Radio_Checked(ArtC3m, null);
        }
    }

    /// <summary>
    /// Carries one selected chart type plus a separate date for each category.
    /// </summary>
    public class ChartPayload
    {
        public ChartTypes ChartType { get; set; }
        public DateTime AlbumDate { get; set; }
        public DateTime ArtistDate { get; set; }
        public DateTime TrackDate { get; set; }
    }

}
