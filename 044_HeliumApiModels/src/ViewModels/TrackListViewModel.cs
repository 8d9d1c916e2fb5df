/*
 * Pairs track views with paging; the constructor creates Pagination while Tracks stays null until
 * set.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class TrackListViewModel
    {
        public TrackListViewModel()
        {
            this.Pagination = new Pagination();
        }
        public IEnumerable<TrackViewModel> Tracks { get; set; }
        public Pagination Pagination { get; set; }
    }
}
