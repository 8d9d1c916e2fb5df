namespace Helium.App.Models.Types
{
    /// <summary>
    /// Shared contract for the bar-chart items rendered by each InsightsView pane.
    /// </summary>
    public interface IInsightsBarItem
    {
        /// <summary>
        /// Text on the bar, with Count as the raw value behind it.
        /// </summary>
        string Label { get; }
        string Subtitle { get; }
        int Count { get; }

        /// <summary>
        /// Active bar extent as a fraction of the pane's scale, in [0..1].
        /// </summary>
        double BarWidth { get; set; }

        /// <summary>
        /// Leftover extent, 1 − BarWidth.
        /// </summary>
        double RemainderWidth { get; }
    }
}
