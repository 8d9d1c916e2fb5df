/*
 * Renders a list of PlainTagFrame items, using HeaderTemplate for frames marked IsHeader and
 * AttributeTemplate for all others.
 */
using System.Windows;
using System.Windows.Controls;
using ZalreLia.Abstractions.Models;

namespace Helium.App.Selectors;

public class FilePropertiesTemplateSelector : DataTemplateSelector
{
    public DataTemplate HeaderTemplate { get; set; }
    public DataTemplate AttributeTemplate { get; set; }
    
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The cast assumes every bound item is a PlainTagFrame, and anything else throws.
        var frame = (PlainTagFrame)item;

        if (frame.IsHeader)
            return HeaderTemplate;

        return AttributeTemplate;
    }
}
