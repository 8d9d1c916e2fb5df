/*
 * Pairs a detail id with a count for statistics results.
 */
namespace Helium.Abstractions.Types
{
    public class StatisticsKeyValue
    {
        public int DetailId { get; set; }
        public int Count { get; set; }
    }
}
