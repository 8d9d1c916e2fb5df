namespace Helium.App.Models.Types
{
    /// <summary>
    /// An album in a chart: plays, rank (equal counts share a rank), position and bar width.
    /// </summary>
    public class AlbumChartItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public int Rank { get; set; }
        public int Order { get; set; }
        public double Width { get; set; }
    }
}
