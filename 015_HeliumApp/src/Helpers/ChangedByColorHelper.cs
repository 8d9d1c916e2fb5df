/*
 * Maps each change-origin type to a translucent brush (alpha 64 of 255) for row highlighting. Any
 * other value gets the shared transparent brush, while matched cases build a new brush on every
 * call.
 */
using System.Windows.Media;

namespace Helium.App.Helpers;

public static class ChangedByColorHelper
{
    public static Brush GetChangedByColor(ChangedByType type)
    {
        return type switch
        {
            ChangedByType.User => new SolidColorBrush(Color.FromArgb(64, 0, 80, 80)),
            ChangedByType.FilenameToTag => new SolidColorBrush(Color.FromArgb(64, 0, 80, 0)),
            ChangedByType.Download => new SolidColorBrush(Color.FromArgb(64, 80, 80, 0)),
            ChangedByType.Locked => new SolidColorBrush(Color.FromArgb(64, 80, 80, 80)),
            _ => Brushes.Transparent,
        };
    }
}
