/*
 * Pairs a detail id with a label name string.
 */
namespace Helium.Abstractions.Models
{
    public class DetailLabelItem
    {
        public int DetailId { get; set; }
        public string Label { get; set; }
    }
}
