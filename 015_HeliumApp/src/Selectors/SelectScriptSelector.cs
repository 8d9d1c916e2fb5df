/*
 * Shows directory entries in a ScriptContainer list with FolderTemplate and script entries with
 * ScriptTemplate, decided by IsDirectory.
 */
using Helium.App.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class SelectScriptSelector : DataTemplateSelector
{
    public DataTemplate FolderTemplate { get; set; }
    public DataTemplate ScriptTemplate { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // An item that is not a ScriptContainer throws at this cast.
        var script = (ScriptContainer)item;

        if (script.IsDirectory)
            return FolderTemplate;
        
        return ScriptTemplate;
    }
}
