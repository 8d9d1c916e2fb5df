/*
 * Lists the library's root path entities.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class LibraryViewModel
    {
        public IEnumerable<Entities.RootPath> RootPaths { get; set; }
    }
}
