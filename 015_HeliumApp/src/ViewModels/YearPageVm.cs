using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The years page: the years of the library (year-view business), the selected year and its tracks (track-view
/// business); the page's shared album view model lists the year's albums.
/// </summary>
public class YearPageVm : Telerik.Windows.Controls.ViewModelBase
{
    private ObservableCollection<HeliumYear> _years;
    private ObservableCollection<HeliumTrack> _tracks = new ObservableCollection<HeliumTrack>();
    private HeliumYear _selectedItem;
    private YearView _activeView = YearView.Albums;
    private bool _isBusy;

    /// <summary>
    /// The page that shows this view model.
    /// </summary>
    public YearPageVm(IStatusbar page)
    {
        Page = page;
    }

    public IStatusbar Page { get; }

    /// <summary>
    /// Raised with true while a year loads and with false when it is shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    public ObservableCollection<HeliumYear> Years
    {
        get => _years;
        set
        {
            _years = value;
            OnPropertyChanged(nameof(Years));
        }
    }

    public ObservableCollection<HeliumTrack> Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(nameof(Tracks));
        }
    }

    public HeliumYear SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    public HeliumAlbum SelectedAlbum { get; set; }

    public YearView ActiveView
    {
        get => _activeView;
        set
        {
            _activeView = value;
            OnPropertyChanged(nameof(ActiveView));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            SetAnimationState?.Invoke(value);
        }
    }

    /// <summary>
    /// Loads the years of the library; the bound list fills when they arrive.
    /// </summary>
    public async Task Refresh()
    {
        var years = await ServiceLocator.Instance.Resolve<IYearViewBusiness>().GetYearsAsync();
        Years = new ObservableCollection<HeliumYear>(years);
    }

    /// <summary>
    /// Loads the tracks of the selected year.
    /// </summary>
    public async Task SelectItem()
    {
        if (SelectedItem == null) return;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForYear(SelectedItem.Year);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
    }
}
