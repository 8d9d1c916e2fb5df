using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The artists of the library as the artist page, the genre page and the search results list them: loaded through
/// the artist-view business, filtered by text, favourite, rating, picture and album-artist flags.
/// </summary>
public class ArtistViewVm : Telerik.Windows.Controls.ViewModelBase
{
    private List<HeliumArtist> _allArtists = new List<HeliumArtist>();
    private ObservableCollection<HeliumArtist> _artists = new ObservableCollection<HeliumArtist>();
    private string _filterString = string.Empty;
    private bool _isFavourite;
    private bool _isAlbumArtist;
    private int _ratingFilter;
    private PictureFilters _pictureFilter;
    private ViewModes _viewMode;
    private IRefresh _refresh;
    private ISelectFile _selectFile;

    public ArtistViewVm()
    {
        ChangeArtistPictureCommand = new RelayCommand(ExecuteChangeArtistPicture);
        ClearArtistPictureCommand = new RelayCommand(ExecuteClearArtistPicture);
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
    }

    /// <summary>
    /// Raised with true while the artists load and with false when they are shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    /// <summary>
    /// Raised with a letter; the page scrolls to the first artist starting with it.
    /// </summary>
    public event Action<string> ScrollToLetterAction;

    /// <summary>
    /// Raised when an artist's picture changed, so the page redraws it.
    /// </summary>
    public event Action UpdateBackgroundPicture;

    /// <summary>
    /// While true, changing a filter does not filter the list again (the page resets several filters at once).
    /// </summary>
    public bool BlockRefresh { get; set; }

    public ObservableCollection<HeliumArtist> Artists
    {
        get => _artists;
        set
        {
            _artists = value;
            OnPropertyChanged(nameof(Artists));
        }
    }

    public string FilterString
    {
        get => _filterString;
        set
        {
            _filterString = value ?? string.Empty;
            OnPropertyChanged(nameof(FilterString));
            FilterChanged();
        }
    }

    public bool IsFavourite
    {
        get => _isFavourite;
        set
        {
            _isFavourite = value;
            OnPropertyChanged(nameof(IsFavourite));
            FilterChanged();
        }
    }

    public bool IsAlbumArtist
    {
        get => _isAlbumArtist;
        set
        {
            _isAlbumArtist = value;
            OnPropertyChanged(nameof(IsAlbumArtist));
            FilterChanged();
        }
    }

    public int RatingFilter
    {
        get => _ratingFilter;
        set
        {
            _ratingFilter = value;
            OnPropertyChanged(nameof(RatingFilter));
            FilterChanged();
        }
    }

    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value;
            OnPropertyChanged(nameof(PictureFilter));
            FilterChanged();
        }
    }

    public ViewModes ViewMode
    {
        get => _viewMode;
        set
        {
            _viewMode = value;
            OnPropertyChanged(nameof(ViewMode));
        }
    }

    public RelayCommand ChangeArtistPictureCommand { get; }
    public RelayCommand ClearArtistPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }

    /// <summary>
    /// The page that refreshes after an edit and the one that asks for a picture file.
    /// </summary>
    public void BindInterfaces(IRefresh refresh, ISelectFile selectFile)
    {
        _refresh = refresh;
        _selectFile = selectFile;
    }

    /// <summary>
    /// Loads all artists of the library and shows those that pass the filters.
    /// </summary>
    public async Task Refresh()
    {
        SetAnimationState?.Invoke(true);
        _allArtists = await ServiceLocator.Instance.ArtistViewBusiness.GetAllArtists() ?? new List<HeliumArtist>();
        RefreshWithFilter();
        SetAnimationState?.Invoke(false);
    }

    /// <summary>
    /// Shows the loaded artists that pass the text, favourite, rating, picture and album-artist filters.
    /// </summary>
    public void RefreshWithFilter()
    {
        IEnumerable<HeliumArtist> query = _allArtists;
        if (!string.IsNullOrEmpty(FilterString))
            query = query.Where(x => x.ArtistName != null && x.ArtistName.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (IsFavourite)
            query = query.Where(x => x.IsFavourite);
        if (IsAlbumArtist)
            query = query.Where(x => x.IsAlbumArtist);
        if (RatingFilter > 0)
            query = query.Where(x => x.Rating >= RatingFilter);
        if (PictureFilter == PictureFilters.Pictures)
            query = query.Where(x => !string.IsNullOrEmpty(x.ArtistPicturePath));
        else if (PictureFilter == PictureFilters.NoPictures)
            query = query.Where(x => string.IsNullOrEmpty(x.ArtistPicturePath));
        Artists = new ObservableCollection<HeliumArtist>(query);
    }

    /// <summary>
    /// Lists the artists of the tracks that carry the genre.
    /// </summary>
    public async Task GetArtistsFromGenre(int genreId)
    {
        SetAnimationState?.Invoke(true);
        var tracks = await ServiceLocator.Instance.TrackViewBusiness.GetTracksForGenre(genreId);
        var business = ServiceLocator.Instance.ArtistViewBusiness;
        var artistIds = tracks.Where(t => t.Artists != null).SelectMany(t => t.Artists).Select(a => a.ArtistId).Distinct();
        _allArtists = artistIds.Select(business.GetArtistByIdFromCache).Where(a => a != null).OrderBy(a => a.ArtistSortOrder ?? a.ArtistName).ToList();
        RefreshWithFilter();
        SetAnimationState?.Invoke(false);
    }

    private void FilterChanged()
    {
        if (!BlockRefresh) RefreshWithFilter();
    }

    private HeliumArtist ArtistFromParameter(object parameter)
    {
        if (parameter is HeliumArtist artist) return artist;
        return parameter is int artistId ? ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artistId) : null;
    }

    private void ExecuteChangeArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || _selectFile == null) return;
        var file = _selectFile.SelectFile(string.IsNullOrEmpty(artist.ArtistPicturePath) ? string.Empty : Path.GetDirectoryName(artist.ArtistPicturePath));
        if (string.IsNullOrEmpty(file)) return;
        SavePicture(artist, file);
    }

    private void ExecuteClearArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null) return;
        SavePicture(artist, string.Empty);
    }

    private void SavePicture(HeliumArtist artist, string path)
    {
        artist.ArtistPicturePath = path;
        ServiceLocator.Instance.ArtistViewBusiness.UpdateArtistInformation(artist);
        UpdateBackgroundPicture?.Invoke();
        _refresh?.RefreshData();
    }

    private void ExecuteViewOriginal(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || string.IsNullOrEmpty(artist.ArtistPicturePath) || !File.Exists(artist.ArtistPicturePath)) return;
        Process.Start(new ProcessStartInfo(artist.ArtistPicturePath) { UseShellExecute = true });
    }
}
