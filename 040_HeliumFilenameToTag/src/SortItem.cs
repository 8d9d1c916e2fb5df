/*
 * Mutable pairing of a name with an integer index.
 */
namespace Helium.FilenameToTag
{
    class SortItem
    {
        public string Name { get; set; }
        public int Index { get; set; }
    }
}
