using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;

namespace Helium.App.Services;

/// <summary>
/// Tells the navigation history (NavigationStack) whether the album, artist, track or label of a history entry is
/// still in the library, so that going back or forward skips entries whose item was removed. It asks the caches the
/// views read from.
/// </summary>
public sealed class NavigationHelper : INavigationHelper
{
    private readonly IHeliumArtistCache _artistCache;
    private readonly IHeliumAlbumCache _albumCache;
    private readonly IHeliumTracksCache _tracksCache;
    private readonly IHeliumLabelCache _labelCache;

    public NavigationHelper(IHeliumArtistCache artistCache, IHeliumAlbumCache albumCache, IHeliumTracksCache tracksCache, IHeliumLabelCache labelCache)
    {
        _artistCache = artistCache;
        _albumCache = albumCache;
        _tracksCache = tracksCache;
        _labelCache = labelCache;
    }

    public bool ArtistExists(int artistId) => _artistCache.Exists(artistId);

    public bool AlbumExists(int albumId) => _albumCache.Exists(albumId);

    public bool TrackExists(int trackId) => _tracksCache.Exists(trackId);

    public bool LabelExists(int labelId) => _labelCache.Exists(labelId);
}
