namespace Helium.App.Models.Types
{
    /// <summary>
    /// An artist in a chart: plays, rank (equal counts share a rank), position and bar width.
    /// </summary>
    public class ArtistChartItem
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public int Rank { get; set; }
        public int Order { get; set; }
        public double Width { get; set; }
    }
}
