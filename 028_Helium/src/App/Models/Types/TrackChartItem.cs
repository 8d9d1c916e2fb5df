namespace Helium.App.Models.Types
{
    /// <summary>
    /// A track in a chart: plays, rank (equal counts share a rank), position and bar width.
    /// </summary>
    public class TrackChartItem
    {
        public int Id { get; set; }
        public string Artist { get; set; }
        public string Title { get; set; }
        public int Count { get; set; }
        public int Rank { get; set; }
        public int Order { get; set; }
        public double Width { get; set; }
    }
}
