/*
 * Holds the library's root paths as a sequence of RootPath entities.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class LibraryViewModel
    {
        public IEnumerable<RootPath> RootPaths { get; set; }
    }
}
