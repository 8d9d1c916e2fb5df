/*
 * Describes a navigation trail as an ordered list of named path segments followed by the name of
 * the current position.
 */
using System.Collections.Generic;

namespace Helium.Api.Utils.Models
{
    public class Breadcrumb
    {
        public List<BreadcrumbSegment> Segments { get; set; }
        public string Current { get; set; }
    }

    public class BreadcrumbSegment
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
