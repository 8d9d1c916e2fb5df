/*
 * Data model that holds a list of name-and-path segments plus a separate Current string.
 */
using System.Collections.Generic;

namespace Helium.Api.Utils.Models
{
    public class Breadcrumb
    {
        public List<BreadcrumbSegment> Segments { get; set; }

        public string Current { get; set; }
    }
}
