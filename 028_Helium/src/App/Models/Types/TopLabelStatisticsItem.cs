namespace Helium.App.Models.Types
{
    /// <summary>
    /// A label and its number of albums.
    /// </summary>
    public class TopLabelStatisticsItem
    {
        public string Label { get; set; }
        public int Count { get; set; }
    }
}
