using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Helium.App.UserControls;

namespace Helium.App.UserControls;

public class ItemBorderThicknessConverter : IMultiValueConverter
{
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
        // Bindings that have not resolved yet pass UnsetValue; no divider until both values are
        // present.
        if ( values.Length < 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue )
        {
            return new Thickness();
        }

        var item = values[0];
        var itemsControl = values[1] as System.Collections.IEnumerable;

        if ( itemsControl == null )
        {
            return new Thickness();
        }

        // Convert to list to work with it
        var itemsList = itemsControl.Cast<object>().ToList();

        // Find the index of the current item
        var index = itemsList.IndexOf( item );

        if ( index == -1 )
        {
            return new Thickness();
        }

        // Check if the next item is a ShowMoreItem
        var hasShowMore = index < itemsList.Count - 1 && itemsList[index + 1] is ShowMoreItem;
        if ( hasShowMore )
        {
            return new Thickness();
        }

        // Check group type count
        var itemType = item.GetType();
        // Counts by exact runtime type, so subclasses count as a different kind. Example: one
        // artist among five tracks gets no divider.
        var groupTypeCount = itemsList.Count( i => i.GetType() == itemType );

        if ( groupTypeCount == 1 )
        {
            // If only one of this type, no bottom border
            return new Thickness();
        }

        // Default: bottom border
        return new Thickness { Bottom = 1 };
    }

    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
