using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

/// <summary>
/// Row style selector of the track lists over a background picture: every row gets RowStyle.
/// </summary>
public class TrackBackgroundSelector : StyleSelector
{
    public Style? RowStyle { get; set; }

    public override Style? SelectStyle(object item, DependencyObject container) => RowStyle;
}
