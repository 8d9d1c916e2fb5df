using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Types;

/// <summary>
/// The global filters of the views (a content filter expression and a collection-volume filter expression, both
/// SQL conditions as the filter windows build them) turned into the ids they let through.
/// </summary>
public static class NodeFilter
{
    /// <summary>The music explorer's filter condition (the explorer's filter bar sets it when a filter is applied or loaded).</summary>
    public static string MusicExplorerFilterExpr { get; set; }

    /// <summary>
    /// The ids of the albums that pass both expressions; an empty expression lets every album through.
    /// </summary>
    public static IEnumerable<int> FilteredAlbumIds(string filter, string volumeFilter)
    {
        var business = ServiceLocator.Instance.AlbumViewBusiness;
        IEnumerable<int> ids = null;
        foreach (var expression in new[] { filter, volumeFilter }.Where(x => !string.IsNullOrEmpty(x)))
        {
            var found = business.GetAlbumIdsAsync(expression).GetAwaiter().GetResult();
            ids = ids == null ? found : ids.Intersect(found);
        }
        return ids ?? business.GetAlbumsFromCacheWithExclusion().Select(x => x.AlbumId);
    }

    /// <summary>The collection volumes the music explorer is limited to, as comma-separated volume ids (empty: all).</summary>
    public static string MusicExplorerVolumeFilterExpr { get; set; }

    /// <summary>
    /// The library's tracks the music explorer shows: all of them, or, while its filter is in use, those that
    /// pass the content filter and lie in the selected volumes.
    /// </summary>
    public static IEnumerable<HeliumTrack> TracksFiltered
    {
        get
        {
            IEnumerable<HeliumTrack> tracks = ServiceLocator.Instance.TracksCache.Data.Values;
            if (!HeliumGlobal.Instance.UseMeFilter)
            {
                return tracks;
            }
            tracks = ApplyFilterToTrackList(tracks);
            if (!string.IsNullOrEmpty(MusicExplorerVolumeFilterExpr))
            {
                var detailIds = FilteredVolumeIds(MusicExplorerVolumeFilterExpr);
                tracks = tracks.Where(x => detailIds.Contains(x.DetailId));
            }
            return tracks;
        }
    }

    /// <summary>The tracks that pass the content filter expression; all of them when it is empty.</summary>
    public static IEnumerable<HeliumTrack> ApplyFilterToTrackList(IEnumerable<HeliumTrack> tracks)
    {
        if (string.IsNullOrEmpty(MusicExplorerFilterExpr))
        {
            return tracks;
        }
        return tracks.AsQueryable().Where(TypeProviderService.GetConfig(), MusicExplorerFilterExpr).ToList();
    }

    /// <summary>The detail ids of the tracks assigned to the volumes whose ids the comma-separated list holds.</summary>
    public static HashSet<int> FilteredVolumeIds(string volumeIds)
    {
        var result = new HashSet<int>();
        var items = ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.IVolumeDetailCache>().VolumeDetailItems;
        foreach (var part in (volumeIds ?? string.Empty).Split(','))
        {
            if (int.TryParse(part.Trim(), out var id) && items.TryGetValue(id, out var detailIds))
            {
                result.UnionWith(detailIds);
            }
        }
        return result;
    }
}
