/*
 * Lists seven genre views; None is zero, so an unset view is None.
 */
namespace Helium.App.ViewModels;

public enum GenreView
{
    None,
    Artists,
    Albums,
    Tracks,
    Insights,
    Insight,
    Connections
}
