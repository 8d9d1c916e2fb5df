/*
 * Holds an album and its tracks for binding: Populate fetches the tracks by album id, then sets
 * Album and Tracks, and each setter raises a change notification so bound views refresh.
 */
using System.Collections.ObjectModel;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls;

public class ViewAlbumViewModel: ViewModelBase
{
    private HeliumAlbum _album;
    private ObservableCollection<HeliumTrack> _tracks;

    public HeliumAlbum Album
    {
        get => _album;
        set
        {
            _album = value; 
            OnPropertyChanged(nameof(Album));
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

    public void Populate(HeliumAlbum album)
    {
        var bus = ServiceLocator.Instance.AlbumViewBusiness;

        // The album must not be null: reading its id throws before either property changes,
        // leaving the previous album shown.
        var tracks = bus.GetTracksForAlbum(album.AlbumId);

        Album = album;
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
    }
}
