/*
 * Pairs a field placeholder with its position for GetFieldsInTemplate sorting.
 */
namespace Helium.Business.StringToTag.Models
{
    internal class SortItem
    {
        public string Name { get; set; }
        public int Index { get; set; }
    }
}
