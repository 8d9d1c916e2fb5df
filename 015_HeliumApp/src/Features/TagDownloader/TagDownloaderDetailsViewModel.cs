/*
 * Holds downloaded album data for binding. Setting AlbumInformation notifies listeners, then
 * replaces SourceResults with a new collection filled from the album's track list, which raises
 * its own notification.
 */
using System.Collections.ObjectModel;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader;

public class TagDownloaderDetailsViewModel : ViewModelBase
{
    private ObservableCollection<PluginTrackInformation> _sourceResults;
    private PluginAlbumInformation _albumInformation;

    public ObservableCollection<PluginTrackInformation> SourceResults
    {
        get => _sourceResults;
        set
        {
            _sourceResults = value;
            OnPropertyChanged(() => SourceResults);
        }
    }

    public PluginAlbumInformation AlbumInformation
    {
        get => _albumInformation;
        set
        {
            _albumInformation = value;
            OnPropertyChanged(() => AlbumInformation);
            // A null album throws here after the field has already been stored and the change
            // notified.
            SourceResults = new ObservableCollection<PluginTrackInformation>(AlbumInformation.TrackList);
        }
    }
}
