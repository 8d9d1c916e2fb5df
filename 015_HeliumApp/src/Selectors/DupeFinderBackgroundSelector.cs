/*
 * Applies the same parity rule as the album selector to DupeFinderMatchItem rows: an even Index
 * gets DefaultTemplate and an odd one gets AlternationTemplate.
 */
using Helium.App.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class DupeFinderBackgroundSelector : StyleSelector
{
    public Style? DefaultTemplate { get; set; }
    public Style? AlternationTemplate { get; set; }
    
    public override Style? SelectStyle(object item, DependencyObject container)
    {
        // Items of another type throw at this cast.
        var match = (DupeFinderMatchItem)item;

        var isEven = (match.Index & 1) == 0;

        if (!isEven)
            return AlternationTemplate;

        return DefaultTemplate;
    }
}
