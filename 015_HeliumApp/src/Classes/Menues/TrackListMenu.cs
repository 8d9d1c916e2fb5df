/*
 * Returns a new Telerik context menu for the track list, with no items.
 */
using Telerik.Windows.Controls;

namespace Helium.App.Classes.Menues;

public static class TrackListMenu
{
    public static RadContextMenu GetTrackListMenu()
    {
        return new RadContextMenu();
    }
}
