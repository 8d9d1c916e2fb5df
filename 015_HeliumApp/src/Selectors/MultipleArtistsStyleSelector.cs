/*
 * Styles cells of EditMultipleArtistItem rows from application resources: locked items get
 * DisabledCellStyle and all others get NormalCellStyle.
 */
using Helium.App.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class MultipleArtistsStyleSelector : StyleSelector
{
    public override Style? SelectStyle(object item, DependencyObject? container)
    {
        var artistItem = (EditMultipleArtistItem)item;

        if (artistItem.Locked)
            return System.Windows.Application.Current.FindResource("DisabledCellStyle") as Style;
        
        return System.Windows.Application.Current.FindResource("NormalCellStyle") as Style;
    }
}
