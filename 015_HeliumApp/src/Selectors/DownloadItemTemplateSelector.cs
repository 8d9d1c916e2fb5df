/*
 * Chooses DefaultTemplate for search results flagged IsDefault and MatchTemplate for every other
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Types;

namespace Helium.App.Selectors;

public class DownloadItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate DefaultTemplate { get; set; }
    public DataTemplate MatchTemplate { get; set; }
    
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The hard cast throws for items of another type, and a null item throws before any
        // template is chosen.
        var result = (PluginTrackSearchResultUi)item;

        if (result.IsDefault)
            return DefaultTemplate;
        
        return MatchTemplate;
    }
}
