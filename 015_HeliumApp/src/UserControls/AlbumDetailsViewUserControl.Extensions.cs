using System.Windows;
using System.Windows.Media;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls.Views;

namespace Helium.App.UserControls;

/// <summary>What the generated row template asks of a track: its row background and the width of each column slot.</summary>
public static class AlbumDetailsViewTrackExtensions
{
    /// <summary>The playing track's row is highlighted.</summary>
    public static object BackgroundColor(this HeliumTrack track) =>
        track.DetailId == HeliumGlobal.Instance.ActiveTrackId ? SystemColors.HighlightBrush : Brushes.Transparent;

    public static GridLength SlotWidth(this HeliumTrack track, int index) => AlbumDetailsViewLayout.Width(index);
}
