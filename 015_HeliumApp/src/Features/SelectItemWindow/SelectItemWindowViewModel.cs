/*
 * Holds the albums, artists and tracks a selection window can choose from, and builds the sorted,
 * text-filtered lists it displays. Source lists arrive through the Update methods or the source
 * properties, and each of those ends by calling ApplyFilter. ApplyFilter rebuilds only the display
 * collection for the current Mode. Filter text takes effect only on the next ApplyFilter call, so
 * callers set Filter and Mode first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.SelectItemWindow;

public class SelectItemWindowViewModel : ViewModelBase
{
    /// <summary>
    /// UpdateAlbums removes the album with this id. The default -1 removes nothing unless an album
    /// has that id. Set it before calling UpdateAlbums, because assigning Albums directly skips
    /// this exclusion.
    /// </summary>
    public int ExcludeAlbumId { get; set; } = -1;
    /// <summary>
    /// Selects which of the three display collections ApplyFilter rebuilds. Changing it does not
    /// refresh anything by itself.
    /// </summary>
    public MiniMeModes Mode { get; set; }

    private string _filter;
    /// <summary>
    /// Setting this only raises change notification. The display lists keep their old contents
    /// until ApplyFilter runs.
    /// </summary>
    public string Filter
    {
        get => _filter;
        set
        {
            _filter = value;
            OnPropertyChanged(() => Filter);
        }
    }

    /// <summary>
    /// Unfiltered source lists. Each setter reapplies the filter, so replacing a source refreshes
    /// its display list at once when Mode matches.
    /// </summary>
    private ObservableCollection<HeliumAlbum> _albums;
    public ObservableCollection<HeliumAlbum> Albums
    {
        get => _albums;
        set
        {
            _albums = value;
            OnPropertyChanged(nameof(Albums));
            ApplyFilter();
        }
    }

    private ObservableCollection<HeliumAlbum> _displayAlbums;
    public ObservableCollection<HeliumAlbum> DisplayAlbums
    {
        get => _displayAlbums;
        set
        {
            _displayAlbums = value;
            OnPropertyChanged(nameof(DisplayAlbums));
        }
    }
    
    private ObservableCollection<HeliumArtist> _artists;
    public ObservableCollection<HeliumArtist> Artists
    {
        get => _artists;
        set
        {
            _artists = value;
            OnPropertyChanged(nameof(Artists));
            ApplyFilter();
        }
    }
    
    
    private ObservableCollection<HeliumArtist> _displayArtists;
    public ObservableCollection<HeliumArtist> DisplayArtists
    {
        get => _displayArtists;
        set
        {
            _displayArtists = value;
            OnPropertyChanged(nameof(DisplayArtists));
        }
    }
    
    private ObservableCollection<HeliumTrack> _tracks;
    public ObservableCollection<HeliumTrack> Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(nameof(Tracks));
            ApplyFilter();
        }
    }
    
    private ObservableCollection<HeliumTrack> _displayTracks;
    public ObservableCollection<HeliumTrack> DisplayTracks
    {
        get => _displayTracks;
        set
        {
            _displayTracks = value;
            OnPropertyChanged(nameof(DisplayTracks));
        }
    }

    public void UpdateAlbums(List<HeliumAlbum> albums)
    {
        // Example: with ExcludeAlbumId 7, albums with ids 3, 7 and 9 leave 3 and 9.
        Albums = new ObservableCollection<HeliumAlbum>(albums.Where(x => x.AlbumId != ExcludeAlbumId));
        ApplyFilter();
    }
    
    public void UpdateArtists(List<HeliumArtist> artists)
    {
        Artists = new ObservableCollection<HeliumArtist>(artists);
        ApplyFilter();
    }
    
    public void UpdateTracks(List<HeliumTrack> tracks)
    {
        Tracks = new ObservableCollection<HeliumTrack>(tracks);
        ApplyFilter();
    }
    
    /// <summary>
    /// A null or empty filter shows every item for the current mode. Otherwise it keeps only items
    /// whose name, or title for tracks, contains the filter, ignoring case. A null source gives an
    /// empty display list, and a Mode value with no case leaves every display list unchanged.
    /// </summary>
    public void ApplyFilter()
    {
        if (string.IsNullOrEmpty(_filter))
        {
            switch (Mode)
            {
                case MiniMeModes.Albums:
                    if (_albums == null)
                    {
                        DisplayAlbums = [];
                    }
                    else
                    {
                        DisplayAlbums = new ObservableCollection<HeliumAlbum>(_albums.OrderBy(x => x.AlbumName));
                    }
                    break;
                
                case MiniMeModes.Artists:
                    if (_artists == null)
                    {
                        DisplayArtists = [];
                    }
                    else
                    {
                        DisplayArtists = new ObservableCollection<HeliumArtist>(_artists.OrderBy(x => x.ArtistName));
                    }
                    break;
                
                case MiniMeModes.Tracks:
                    if (_tracks == null)
                    {
                        DisplayTracks = [];
                    }
                    else
                    {
                        // Tracks sort by CurrentTrack, then by Album. Two tracks both numbered 1,
                        // from albums B and A, come out as A then B.
                        var sortedTrackList = _tracks.OrderBy(x => x.CurrentTrack).ThenBy(x => x.Album).ToList();
                        // Index is written onto the track objects themselves, numbering them 0, 1,
                        // 2 in display order. Tracks holds the same objects, so their Index
                        // reflects the latest ApplyFilter.
                        for (int i = 0; i < sortedTrackList.Count; i++)
                        {
                            sortedTrackList[i].Index = i;
                        }
                        DisplayTracks = new ObservableCollection<HeliumTrack>(sortedTrackList);   
                    }
                    break;
            }
        }
        else
        {
            // A filter of spaces is not empty, so it takes this branch and keeps only names that
            // contain those spaces.
            string lowerFilter = _filter.ToLowerInvariant();

            switch (Mode)
            {
                case MiniMeModes.Albums:
                    if (_albums == null)
                    {
                        DisplayAlbums = [];
                    }
                    else
                    {
                        // Substring match that ignores case: the filter "blue" keeps "Kind of
                        // Blue" and "Blueprint", then sorts them by name.
                        var filteredAlbums = _albums
                            .Where(x => x.AlbumName.Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(x => x.AlbumName);
                        DisplayAlbums = new ObservableCollection<HeliumAlbum>(filteredAlbums);
                    }
                    break;
                
                case MiniMeModes.Artists:
                    if (_artists == null)
                    {
                        DisplayArtists = [];
                    }
                    else
                    {
                        var filteredArtists = _artists
                            .Where(x => x.ArtistName.Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(x => x.ArtistName);
                        DisplayArtists = new ObservableCollection<HeliumArtist>(filteredArtists);
                    }
                    break;
                
                case MiniMeModes.Tracks:
                    if (_tracks == null)
                    {
                        DisplayTracks = [];
                    }
                    else
                    {
                        // Tracks match on Title only, and keep the same CurrentTrack-then-Album
                        // order as the unfiltered case.
                        var filteredTracks = _tracks
                            .Where(x => x.Title.Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(x => x.CurrentTrack)
                            .ThenBy(x => x.Album)
                            .ToList();

                        // Numbering restarts at 0 within the filtered result, so Index is the row
                        // in the filtered list, not in the full one.
                        for (int i = 0; i < filteredTracks.Count; i++)
                        {
                            filteredTracks[i].Index = i;
                        }
                        DisplayTracks = new ObservableCollection<HeliumTrack>(filteredTracks);
                    }
                    break;
            }
        }
    }
}
