namespace Helium.App.Models.Types
{
    /// <summary>
    /// A label and its number of albums.
    /// </summary>
    public class TopLabelStatisticsItem
    {
        public string Label { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Bar width relative to the largest count of the list (0.04 to 1).
        /// </summary>
        public double Percent { get; set; }
    }
}
