/*
 * Pairs a page of album views with paging data; both properties start non-null, as an empty array
 * and a new Pagination.
 */
using System;
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class AlbumsViewModel
    {
        public IEnumerable<AlbumViewModel> Albums { get; set; } = Array.Empty<AlbumViewModel>();
        public Pagination Pagination { get; set; } = new Pagination();
    }
}
