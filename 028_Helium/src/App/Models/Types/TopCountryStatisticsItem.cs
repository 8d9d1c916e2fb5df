namespace Helium.App.Models.Types
{
    /// <summary>
    /// A country and its number of artists.
    /// </summary>
    public class TopCountryStatisticsItem
    {
        public string Country { get; set; }
        public int Count { get; set; }
    }
}
