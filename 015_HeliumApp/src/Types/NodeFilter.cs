using System.Collections.Generic;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Types;

/// <summary>
/// The global filters of the views (a content filter expression and a collection-volume filter expression, both
/// SQL conditions as the filter windows build them) turned into the ids they let through.
/// </summary>
public static class NodeFilter
{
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
}
