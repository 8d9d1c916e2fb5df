namespace Helium.App.Models.Types
{
    /// <summary>
    /// A line of the album statistics' overall list (AlbumStatisticsUserControl.UpdateOverallStatistics). No caller
    /// reads a member of it yet.
    /// </summary>
    public class OverallStatisticsItem
    {
    }
}
