using Helium.App.Models.Types;

namespace Helium.App.ViewModels;

/// <summary>
/// Represents a row that shows how music is distributed relative to distinct eras.
/// </summary>
public class EraCount : IInsightsBarItem
{
    /// <summary>
    /// Gets the era.
    /// </summary>
    public required string Era { get; init; }

    /// <summary>
    /// Gets the number of recordings from that era.
    /// </summary>
    public required int Count { get; init; }

    /// <summary>
    /// Gets or sets the width able to be used for the "bar".
    /// </summary>
    public double BarWidth { get; set; } = 0;

    /// <summary>
    /// Gets the remaining width of the row, not including the bar.
    /// </summary>
    public double RemainderWidth => 1 - BarWidth;

    /// <summary>
    /// The era doubles as the bar label shown for this row.
    /// </summary>
    public string Label => Era;

    /// <summary>
    /// Era rows never show a second line of text, so this is always null.
    /// </summary>
    public string? Subtitle => null;
}
