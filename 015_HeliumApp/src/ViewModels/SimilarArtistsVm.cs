/*
 * Shows the artists related to one artist. Refresh asks the artist view business for related ids
 * and resolves each from the artist cache into a full list, which RefreshWithFilter narrows by
 * name, favourite flag and minimum rating into Artists. Each filter setter runs the filtering
 * again unless BlockRefresh is set, so a caller can change several filters and then filter once.
 * The commands accept either an artist or an artist id. After a change they raise
 * RedrawParentAction so the owning page can redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Features.DownloadArtistPictures;
using Helium.App.Features.EditArtist;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The similar (related) artists page: the artists related to the active artist by RelationType,
/// read through the artist view business, with the text, favourite and rating filters and the
/// picture and edit commands of the artist pages.
/// </summary>
public class SimilarArtistsVm : ViewModelBase
{
    private readonly IRefresh _refresh;
    private readonly ISelectFile _selectFile;
    /// <summary>
    /// Every related artist found, before filtering; Artists is always rebuilt from this list.
    /// </summary>
    private List<HeliumArtist> _allArtists = new();
    private ObservableCollection<HeliumArtist> _artists = new();
    private string _filterString = string.Empty;
    private bool _isFavourite;
    private double _ratingFilter;

    public SimilarArtistsVm(IRefresh refresh, ISelectFile selectFile)
    {
        _refresh = refresh;
        _selectFile = selectFile;
        EditArtistCommand = new RelayCommand(ExecuteEditArtist);
        ChangeArtistPictureCommand = new RelayCommand(ExecuteChangeArtistPicture);
        DownloadArtistPictureCommand = new RelayCommand(ExecuteDownloadArtistPicture);
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
    }

    /// <summary>Raised with the new picture's path after a picture changed, or empty when only the list changed.</summary>
    public event Action<string> RedrawParentAction;

    public RelayCommand EditArtistCommand { get; }
    public RelayCommand ChangeArtistPictureCommand { get; }
    public RelayCommand DownloadArtistPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }

    public HeliumRelationTypes RelationType { get; set; } = HeliumRelationTypes.Similar;

    public string ActiveArtist { get; set; } = string.Empty;

    public int ActiveId { get; set; }

    public bool IsCardView { get; set; }

    /// <summary>While true, changing a filter does not filter the list again.</summary>
    public bool BlockRefresh { get; set; }

    public ObservableCollection<HeliumArtist> Artists
    {
        get => _artists;
        set { _artists = value; OnPropertyChanged(() => Artists); }
    }

    public string FilterString
    {
        get => _filterString;
        set { _filterString = value ?? string.Empty; OnPropertyChanged(() => FilterString); FilterChanged(); }
    }

    public bool IsFavourite
    {
        get => _isFavourite;
        set { _isFavourite = value; OnPropertyChanged(() => IsFavourite); FilterChanged(); }
    }

    /// <summary>The minimum rating in stars (0 = no filter).</summary>
    public double RatingFilter
    {
        get => _ratingFilter;
        set { _ratingFilter = value; OnPropertyChanged(() => RatingFilter); FilterChanged(); }
    }

    /// <summary>Loads the artists related to the artist by RelationType and shows those that pass the filters.</summary>
    public async Task Refresh(int artistId)
    {
        var business = ServiceLocator.Instance.ArtistViewBusiness;
        // A null id list from the business counts as no related artists.
        List<int> ids = await business.SimilarIdsAsync(artistId, RelationType) ?? new List<int>();
        // Duplicate ids are dropped, and ids the cache cannot resolve are skipped rather than
        // shown as empty rows.
        _allArtists = ids.Distinct().Select(business.GetArtistByIdFromCache).Where(a => a != null).ToList();
        RefreshWithFilter();
    }

    public void RefreshWithFilter()
    {
        IEnumerable<HeliumArtist> query = _allArtists;
        if (!string.IsNullOrEmpty(FilterString))
            query = query.Where(x => x.ArtistName != null && x.ArtistName.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (IsFavourite)
            query = query.Where(x => x.IsFavourite);
        if (RatingFilter > 0)
            query = query.Where(x => TalrofenHelpers.DownsizeRating(x.Rating) / 2.0 >= RatingFilter);
        // A new collection is assigned rather than the old one changed, so the setter's change
        // notification makes bound views pick up the new list.
        Artists = new ObservableCollection<HeliumArtist>(query);
    }

    private void FilterChanged()
    {
        if (!BlockRefresh) RefreshWithFilter();
    }

    private HeliumArtist ArtistFromParameter(object parameter)
    {
        // The parameter may be the artist itself or its id, which is looked up in the artist
        // cache; any other value gives null, and every command treats null as nothing to do.
        if (parameter is HeliumArtist artist) return artist;
        return parameter is int artistId ? ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artistId) : null;
    }

    private async void ExecuteEditArtist(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null) return;
        var dlg = new NewEditArtistWindow();
        await dlg.Populate(artist.ArtistId);
        // Only an accepted dialog reloads the related list for ActiveId and notifies the parent;
        // the image path is sent as empty when the dialog gave none.
        if (dlg.ShowDialog() != true) return;
        await Refresh(ActiveId);
        RedrawParentAction?.Invoke(dlg.ResultingImage ?? string.Empty);
    }

    private void ExecuteChangeArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null || _selectFile == null) return;
        // The file dialog opens in the folder of the current picture, or with an empty start
        // folder when the artist has none.
        var file = _selectFile.SelectFile(string.IsNullOrEmpty(artist.ArtistPicturePath) ? string.Empty : System.IO.Path.GetDirectoryName(artist.ArtistPicturePath));
        if (string.IsNullOrEmpty(file)) return;
        artist.ArtistPicturePath = file;
        // The artist object is changed in place and stored through the business before the parent
        // and the injected refresh are told.
        ServiceLocator.Instance.ArtistViewBusiness.UpdateArtistInformation(artist);
        RedrawParentAction?.Invoke(file);
        _refresh?.RefreshData();
    }

    private void ExecuteDownloadArtistPicture(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        if (artist == null) return;
        var dlg = new DownloadArtistPicturesWindow();
        dlg.SetData(new[] { artist });
        dlg.ShowDialog();
        // The artist is read from the cache again after the dialog closes, so the parent gets the
        // picture path as it stands after any download, or empty.
        RedrawParentAction?.Invoke(ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artist.ArtistId)?.ArtistPicturePath ?? string.Empty);
    }

    private void ExecuteViewOriginal(object parameter)
    {
        var artist = ArtistFromParameter(parameter);
        // Opens the picture with the shell's default program only when a path is set and the file
        // exists.
        if (artist == null || string.IsNullOrEmpty(artist.ArtistPicturePath) || !System.IO.File.Exists(artist.ArtistPicturePath)) return;
        Process.Start(new ProcessStartInfo(artist.ArtistPicturePath) { UseShellExecute = true });
    }
}
