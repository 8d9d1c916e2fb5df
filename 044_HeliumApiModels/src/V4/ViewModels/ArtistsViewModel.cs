/*
 * One page of artists with its Pagination. The constructor creates Pagination, so it is never null
 * on a new instance.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class ArtistsViewModel
    {
        public IEnumerable<ArtistViewModel> Artists { get; set; }

        public Pagination Pagination { get; set; }

        public ArtistsViewModel()
        {
            Pagination = new Pagination();
        }
    }
}
