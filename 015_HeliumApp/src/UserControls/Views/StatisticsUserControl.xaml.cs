using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

/// <summary>
/// The statistics page NavigationService shows (the older StatisticsPage as a user control): one tab
/// button per statistics control; the view model is populated each time the page is loaded.
/// </summary>
public partial class StatisticsUserControl : UserControl, IStatusbar, IContentUnloader
{
    private readonly StatisticsVm _vm = new StatisticsVm();

    /// <summary>
    /// The tops tab lists the top genres, artists, years and labels of the top-statistics view model.
    /// </summary>
    private readonly TopStatisticsVm _topsVm = new TopStatisticsVm();

    public StatisticsUserControl()
    {
        InitializeComponent();
        DataContext = _vm;
        TopsControl.DataContext = _topsVm;

        PlayingStatisticsButton.OnSelected += (_, _) => SelectTab(PlayingStatisticsButton, PlayingStatisticsControl);
        ListeningHabitsButton.OnSelected += (_, _) => SelectTab(ListeningHabitsButton, ListeningHabitsControl);
        TopsButton.OnSelected += (_, _) => SelectTab(TopsButton, TopsControl);
        RatingStatisticsButton.OnSelected += (_, _) => SelectTab(RatingStatisticsButton, RatingStatisticsControl);
        GeneralStatisticsButton.OnSelected += (_, _) => SelectTab(GeneralStatisticsButton, GeneralStatisticsControl);
    }

    /// <summary>
    /// Every tab button is deselected and every tab collapsed before the chosen tab is turned back
    /// on, so exactly one tab is visible.
    /// </summary>
    private void SelectTab(NavLinkButtonUserControl button, UIElement tab)
    {
        PlayingStatisticsButton.IsSelected = false;
        ListeningHabitsButton.IsSelected = false;
        TopsButton.IsSelected = false;
        RatingStatisticsButton.IsSelected = false;
        GeneralStatisticsButton.IsSelected = false;

        PlayingStatisticsControl.Visibility = Visibility.Collapsed;
        ListeningHabitsControl.Visibility = Visibility.Collapsed;
        TopsControl.Visibility = Visibility.Collapsed;
        RatingStatisticsControl.Visibility = Visibility.Collapsed;
        GeneralStatisticsControl.Visibility = Visibility.Collapsed;

        button.IsSelected = true;
        tab.Visibility = Visibility.Visible;
    }

    private async void StatisticsPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        var sw = Stopwatch.StartNew();
        _vm.IsBusy = true;

        await _vm.Populate();
        ServiceLocator.Instance.Log.Info("StatPopulate: " + sw.ElapsedMilliseconds);

        // The charts take the freshly populated collections; the other tabs bind to the view model.
        PlayingStatisticsControl.ApplyDataBindings(_vm);
        GeneralStatisticsControl.ApplyDataBindings(_vm);

        await _topsVm.PopulateAsync(TopStatisticsTypes.Genres);
        await _topsVm.PopulateAsync(TopStatisticsTypes.Artists);
        await _topsVm.PopulateAsync(TopStatisticsTypes.Years);
        await _topsVm.PopulateAsync(TopStatisticsTypes.Labels);

        GlobalViewStates.ActiveViewType = ViewTypes.Statistics;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        _vm.IsBusy = false;
    }

    public string StatusbarText => string.Empty;

    /// <summary>
    /// The history list is the largest collection the page holds; it is filled again on the next load.
    /// </summary>
    public void UnloadContent()
    {
        _vm.PlayedHistoryItems.Clear();
    }
}
