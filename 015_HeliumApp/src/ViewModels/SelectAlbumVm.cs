/*
 * Builds the album picker's list. Populate reads the cached albums minus the excluded ids, copies
 * each into a light album and sorts them by display text. It then resets Filter, whose setter
 * rebuilds Albums from that full list with a case-insensitive substring match.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The albums the album picker offers: every album of the library but the excluded ones,
/// narrowed by the filter text.
/// </summary>
public class SelectAlbumVm : ViewModelBase
{
    private List<HeliumAlbumLight> _allAlbums = [];
    private List<HeliumAlbumLight> _albums = [];
    private string _filter = string.Empty;

    public List<HeliumAlbumLight> Albums
    {
        get => _albums;
        private set { _albums = value; OnPropertyChanged(() => Albums); }
    }

    public string Filter
    {
        get => _filter;
        set
        {
            _filter = value ?? string.Empty;
            OnPropertyChanged(() => Filter);
            // Filters the full list each time, never the previous result, so widening the filter
            // brings albums back; matching uses the same ToString text the list is sorted by.
            Albums = _allAlbums.Where(x => x.ToString().Contains(_filter, System.StringComparison.CurrentCultureIgnoreCase)).ToList();
        }
    }

    public void Populate(IEnumerable<int> excludeAlbums)
    {
        _allAlbums = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromCacheWithExclusion(excludeAlbums)
            .Select(x => new HeliumAlbumLight { AlbumId = x.AlbumId, AlbumName = x.AlbumName, AlbumArtist = x.AlbumArtist })
            .OrderBy(x => x.ToString())
            .ToList();
        Filter = string.Empty;
    }
}
