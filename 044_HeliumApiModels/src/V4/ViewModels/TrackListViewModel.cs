/*
 * One page of tracks. The constructor creates Pagination, so it is never null on a new instance,
 * while Tracks stays null until set.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class TrackListViewModel
    {
        public IEnumerable<TrackViewModel> Tracks { get; set; }

        public Pagination Pagination { get; set; }

        public TrackListViewModel()
        {
            Pagination = new Pagination();
        }
    }
}
