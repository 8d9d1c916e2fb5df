using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The genre page: the genres of the library (genre-view business), the selected genre and its tracks (track-view
/// business); the page's shared album and artist view models list the genre's albums and artists.
/// </summary>
public class GenrePageVm : Telerik.Windows.Controls.ViewModelBase
{
    private ObservableCollection<HeliumGenre> _genres;
    private ObservableCollection<HeliumTrack> _tracks = new ObservableCollection<HeliumTrack>();
    private HeliumGenre _selectedItem;
    private GenreView _activeView = GenreView.Artists;
    private bool _isBusy;
    private string _filterString = string.Empty;

    /// <summary>
    /// The page that shows this view model.
    /// </summary>
    public GenrePageVm(IStatusbar page)
    {
        Page = page;
    }

    public IStatusbar Page { get; }

    /// <summary>
    /// Raised with true while a genre loads and with false when it is shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    public ObservableCollection<HeliumGenre> Genres
    {
        get => _genres;
        set
        {
            _genres = value;
            OnPropertyChanged(nameof(Genres));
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

    public HeliumGenre SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    public HeliumAlbum SelectedAlbum { get; set; }

    public GenreView ActiveView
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

    public string FilterString
    {
        get => _filterString;
        set
        {
            _filterString = value ?? string.Empty;
            OnPropertyChanged(nameof(FilterString));
        }
    }

    /// <summary>
    /// Loads the genres of the library and shows those that pass the filter.
    /// </summary>
    public void Refresh() => RefreshWithFilter();

    /// <summary>
    /// Shows the genres whose name contains the filter text.
    /// </summary>
    public void RefreshWithFilter()
    {
        var genres = ServiceLocator.Instance.GenreViewBusiness.GetGenres().AsEnumerable();
        if (!string.IsNullOrEmpty(FilterString))
            genres = genres.Where(x => x.Genre.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        Genres = new ObservableCollection<HeliumGenre>(genres);
    }

    /// <summary>
    /// Loads the tracks of the selected genre.
    /// </summary>
    public async Task SelectItem()
    {
        if (SelectedItem == null) return;
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(SelectedItem.Id);
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
    }
}
