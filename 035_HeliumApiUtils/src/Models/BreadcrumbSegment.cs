/*
 * Data model for one segment, holding a Name and a Path string.
 */
namespace Helium.Api.Utils.Models
{
    public class BreadcrumbSegment
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }
}
