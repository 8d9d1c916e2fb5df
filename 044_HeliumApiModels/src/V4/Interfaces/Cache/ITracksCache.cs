/*
 * Declares a synchronous track cache. It returns view-model lists paired with an integer, and can
 * update a single track or be invalidated.
 */
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Cache;

public interface ITracksCache
{
    Tuple<IEnumerable<TrackViewModel>, int> GetByIdList(ICollection<int> idList);

    Tuple<IEnumerable<TrackViewModel>, int> GetAll();

    void UpdateTrack(TrackViewModel track);

    void Invalidate();
}
