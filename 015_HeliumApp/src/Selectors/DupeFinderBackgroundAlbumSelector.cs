/*
 * Alternates row styles for album match items by the parity of their Index, so neighbouring rows
 * differ.
 */
using Helium.App.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class DupeFinderBackgroundAlbumSelector : StyleSelector
{
    public Style? DefaultTemplate { get; set; }
    public Style? AlternationTemplate { get; set; }
    
    public override Style? SelectStyle(object item, DependencyObject container)
    {
        var match = (DupeFinderMatchAlbumItem)item;

        // Tests the lowest bit: Index 4 gives 0 and DefaultTemplate, Index 5 gives 1 and
        // AlternationTemplate.
        var isEven = (match.Index & 1) == 0;

        if (!isEven)
            return AlternationTemplate;

        return DefaultTemplate;
    }
}
