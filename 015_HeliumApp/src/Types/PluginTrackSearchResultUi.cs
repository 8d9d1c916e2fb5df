/*
 * Wraps a plugin track search result for UI binding and raises change notifications for its
 * download state, track text and album information. Setting the album information also rewrites
 * the track text from the count of its track list.
 */
using BrateRix.Abstractions.Entities;

using Telerik.Windows.Controls;

namespace Helium.App.Types;

public class PluginTrackSearchResultUi : ViewModelBase
{
    public bool IsDefault { get; set; }

    public int Id { get; set; }

    public PluginTrackSearchResult Result { get; set; }

    private DownloadItemStates _downloadItemState;

    public DownloadItemStates DownloadItemState
    {
        get => _downloadItemState;
        set
        {
            _downloadItemState = value;
            OnPropertyChanged(() => DownloadItemState);
        }
    }

    /// <summary>
    /// Starts as a translated placeholder and keeps it until AlbumInformation is set.
    /// </summary>
    private string _tracks = Helpers.TranslationHelper.GetString("UnknownNumberOfTracks");

    public string Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(() => Tracks);
        }
    }

    private PluginAlbumInformation _albumInformation;

    public PluginAlbumInformation AlbumInformation
    {
        get => _albumInformation;
        set
        {
            _albumInformation = value;
            OnPropertyChanged(() => AlbumInformation);
            // Runs after the album notification, so a track list of five gives "Tracks: 5". A null
            // value or track list throws here, after the field is already stored.
            Tracks = $"Tracks: {AlbumInformation.TrackList.Count}";
        }
    }

    public int PluginIndex { get; set; }

    public string PluginName { get; set; }

}
