/*
 * Pairs a page of album views with its paging data under the V4 namespace.
 */
using System;
using System.Collections.Generic;
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class AlbumsViewModel
    {
        /// <summary>
        /// Both properties start non-null, so a new instance serializes with an empty list and
        /// zeroed paging.
        /// </summary>
        public IEnumerable<Helium.Api.Models.ViewModels.AlbumViewModel> Albums { get; set; } = Array.Empty<Helium.Api.Models.ViewModels.AlbumViewModel>();
        public Helium.Api.Models.ViewModels.Pagination Pagination { get; set; } = new Helium.Api.Models.ViewModels.Pagination();
    }
}
