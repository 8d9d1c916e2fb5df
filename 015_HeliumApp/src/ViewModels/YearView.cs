namespace Helium.App.ViewModels;

/// <summary>
/// Lists seven year views in the same names and order as GenreView; None is zero.
/// </summary>
public enum YearView
{
    None,
    Artists,
    Albums,
    Tracks,
    Insights,
    Insight,
    Connections
}
