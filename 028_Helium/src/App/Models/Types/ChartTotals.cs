namespace Helium.App.Models.Types
{
    /// <summary>
    /// Totals shown with a chart: plays, distinct tracks and distinct artists.
    /// </summary>
    public class ChartTotals
    {
        public int TotalPlays { get; set; }
        public int TotalTracks { get; set; }
        public int UniqueArtists { get; set; }
    }
}
