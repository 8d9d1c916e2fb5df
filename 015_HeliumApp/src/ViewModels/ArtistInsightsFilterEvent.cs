using Helium.App.Models.Types;

namespace Helium.App.ViewModels;

/// <summary>
/// Carries the filter to apply to the artist insights.
/// </summary>
public class ArtistInsightsFilterEvent
{
    /// <summary>
    /// Set only at construction, so the filter an event carries cannot change after it is raised.
    /// </summary>
    public ArtistInsightsFilter Filter { get; init; }
}
