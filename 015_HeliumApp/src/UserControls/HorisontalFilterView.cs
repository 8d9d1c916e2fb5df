/*
 * Views a horizontal filter can apply to; None is zero and the default.
 */
namespace Helium.App.UserControls;

public enum HorisontalFilterView
{
    None,
    Albums,
    Artists,
    Labels,
    Tracks,
    Genres,
    Years,
    MusicExplorer
}
