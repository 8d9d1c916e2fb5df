namespace Helium.App.ViewModels;

/// <summary>
/// Carries the insights filter the album insights panel applies to the album view.
/// </summary>
public class AlbumInsightsFilterEvent
{
    public AlbumInsightsFilter Filter { get; init; }
}
