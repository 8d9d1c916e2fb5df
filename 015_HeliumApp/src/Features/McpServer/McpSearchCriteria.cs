/*
 * Carries the filters for a track search as an immutable record with nullable, init-only
 * properties, so a caller sets only the filters it needs.
 */
namespace Helium.App.Features.McpServer;

/// <summary>
/// Structured track search. All fields are optional.
/// </summary>
public sealed record McpSearchCriteria
{
    public string? Artist { get; init; }
    public string? Title { get; init; }
    public string? Album { get; init; }
    public string? Genre { get; init; }
    public string? Country { get; init; }
    /// <summary>
    /// Years, BPM and temperature come as lower and upper pairs, and nothing here checks that the
    /// lower bound is below the upper one.
    /// </summary>
    public int? YearFrom { get; init; }
    public int? YearTo { get; init; }
    public int? BpmMin { get; init; }
    public int? BpmMax { get; init; }
    public double? MinRating { get; init; }
    public int? TemperatureMin { get; init; }
    public int? TemperatureMax { get; init; }
    public int? TemperatureLevel { get; init; }

    /// <summary>
    /// Missing-field filter.
    /// </summary>
    public string? MissingField { get; init; }
}
