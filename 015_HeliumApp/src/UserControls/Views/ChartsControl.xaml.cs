/*
 * Code-behind for a chart view. GetChartType reads the checked radio button and the three date
 * pickers into a ChartPayload, and the view model pulls that payload through GetChartTypeFunc.
 * Radio_Checked shows each group's date picker only for calendar-based chart types. The
 * double-click handlers open album or artist details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls.Views;

public partial class ChartsControl
{
    /// <summary>
    /// Created with the control; the same instance becomes the DataContext and receives the
    /// GetChartType callback.
    /// </summary>
    private readonly ChartsViewModel _vm = new();

    public ChartsControl()
    {
        InitializeComponent();
        DataContext = _vm;
        // The view model calls back into the control to read the current UI selection when it
        // needs it.
        _vm.GetChartTypeFunc = GetChartType;
    }

    #region Event Handlers

    private ChartPayload GetChartType()
    {
        // Each check overwrites ChartType, so if several buttons are checked the last match wins
        // (track over artist over album). If none is checked, ChartType keeps the enum's default
        // value.
        ChartPayload p = new();
        if (AlbC3m.IsChecked == true) p.ChartType = ChartTypes.AlbumRollingThreeMonths;
        if (AlbC6m.IsChecked == true) p.ChartType = ChartTypes.AlbumRollingSixMonths;
        if (AlbC1y.IsChecked == true) p.ChartType = ChartTypes.AlbumRollingYearly;
        if (AlbOverall.IsChecked == true) p.ChartType = ChartTypes.AlbumOverall;
        if (AlbDaily.IsChecked == true) p.ChartType = ChartTypes.AlbumDaily;
        if (AlbWeekly.IsChecked == true) p.ChartType = ChartTypes.AlbumWeekly;
        if (AlbMonthly.IsChecked == true) p.ChartType = ChartTypes.AlbumMonthly;
        if (AlbYearly.IsChecked == true) p.ChartType = ChartTypes.AlbumYearly;
        if (ArtC3m.IsChecked == true) p.ChartType = ChartTypes.ArtistRollingThreeMonths;
        if (ArtC6m.IsChecked == true) p.ChartType = ChartTypes.ArtistRollingSixMonths;
        if (ArtC1y.IsChecked == true) p.ChartType = ChartTypes.ArtistRollingYearly;
        if (ArtOverall.IsChecked == true) p.ChartType = ChartTypes.ArtistOverall;
        if (ArtDaily.IsChecked == true) p.ChartType = ChartTypes.ArtistDaily;
        if (ArtWeekly.IsChecked == true) p.ChartType = ChartTypes.ArtistWeekly;
        if (ArtMonthly.IsChecked == true) p.ChartType = ChartTypes.ArtistMonthly;
        if (ArtYearly.IsChecked == true) p.ChartType = ChartTypes.ArtistYearly;
        if (TrkC3m.IsChecked == true) p.ChartType = ChartTypes.TrackRollingThreeMonths;
        if (TrkC6m.IsChecked == true) p.ChartType = ChartTypes.TrackRollingSixMonths;
        if (TrkC1y.IsChecked == true) p.ChartType = ChartTypes.TrackRollingYearly;
        if (TrkOverall.IsChecked == true) p.ChartType = ChartTypes.TrackOverall;
        if (TrkDaily.IsChecked == true) p.ChartType = ChartTypes.TrackDaily;
        if (TrkWeekly.IsChecked == true) p.ChartType = ChartTypes.TrackWeekly;
        if (TrkMonthly.IsChecked == true) p.ChartType = ChartTypes.TrackMonthly;
        if (TrkYearly.IsChecked == true) p.ChartType = ChartTypes.TrackYearly;
        // A picker with no date falls back to the current date and time, so all three dates are
        // always set, whichever chart type is chosen.
        p.AlbumDate = AlbDate.SelectedDate ?? DateTime.Now;
        p.ArtistDate = ArtDate.SelectedDate ?? DateTime.Now;
        p.TrackDate = TrkDate.SelectedDate ?? DateTime.Now;
        return p;
    }

    private void AlbumControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // SelectedItem is null when nothing is selected, and the null check then does nothing.
        var album = (HeliumAlbum)AlbumsLb.SelectedItem;
        if (album is not null) GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
    }

    private void ArtistControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Reads the selection from the sender rather than a named list, so this handler works on
        // any RadListBox; other senders are ignored.
        if (sender is not RadListBox container) return;
        var album = (HeliumArtist)container.SelectedItem;
        if (album is not null) GeneralAppHelpers.GetMainWindow.ShowArtistDetails(album.ArtistId, true);
    }

    private void Radio_Checked(object sender, RoutedEventArgs e)
    {
        // The picker is visible if any of Daily, Weekly, Monthly or Yearly is checked, e.g.
        // AlbWeekly checked gives Visible; the rolling and overall choices hide it.
        AlbDate.Visibility = AlbDaily.IsChecked == false && AlbWeekly.IsChecked == false && AlbMonthly.IsChecked == false &&
                           AlbYearly.IsChecked == false
            ? Visibility.Hidden
            : Visibility.Visible;
        // If a radio button is still null, `?.IsChecked == false` is false, so the picker stays
        // visible.
        if (ArtDate != null) ArtDate.Visibility = ArtDaily?.IsChecked == false && ArtWeekly?.IsChecked == false && ArtMonthly?.IsChecked == false && ArtYearly?.IsChecked == false
            ? Visibility.Hidden
            : Visibility.Visible;
        if (TrkDate != null) TrkDate.Visibility = TrkDaily?.IsChecked == false && TrkWeekly?.IsChecked == false && TrkMonthly?.IsChecked == false && TrkYearly?.IsChecked == false
            ? Visibility.Hidden
            : Visibility.Visible;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Sets the initial visibility of all three pickers; Radio_Checked ignores its arguments.
        Radio_Checked(ArtC3m, null);
    }

    #endregion
}

public class ChartPayload
{
    public ChartTypes ChartType { get; set; }
    public DateTime AlbumDate { get; set; }
    public DateTime ArtistDate { get; set; }
    public DateTime TrackDate { get; set; }
}
