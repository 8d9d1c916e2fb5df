namespace Helium.App.Models.Types
{
    /// <summary>
    /// A country and its number of artists.
    /// </summary>
    public class TopCountryStatisticsItem
    {
        public string Country { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Bar width relative to the largest count of the list (0.04 to 1).
        /// </summary>
        public double Percent { get; set; }
    }
}
