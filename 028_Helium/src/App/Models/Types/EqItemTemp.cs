/*
 * Mutable holder pairing a name with an integer array; both may be null.
 */
namespace Helium.App.Models.Types
{
    public class EqItemTemp
    {
        public int[]? EqData { get; set; }
        public string? Name { get; set; }
    }
}
