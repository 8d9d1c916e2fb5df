/*
 * Caches track view models synchronously. UpdateTrack changes one cached track, list reads pair
 * the tracks with an int, and Invalidate discards the cache.
 */
using Helium.Api.Models.ViewModels;
using System;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Cache;

public interface ITracksCache
{
	Tuple<IEnumerable<TrackViewModel>, int> GetByIdList(ICollection<int> idList);

	Tuple<IEnumerable<TrackViewModel>, int> GetAll();

	void UpdateTrack(TrackViewModel track);

	void Invalidate();
}
