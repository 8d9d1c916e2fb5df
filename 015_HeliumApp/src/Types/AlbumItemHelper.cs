/*
 * Plain pair of a tag and a property name.
 */
namespace Helium.App.Types
{
    public class AlbumItemHelper
    {
        public string Tag { get; set; }
        public string PropName { get; set; }
    }
}
