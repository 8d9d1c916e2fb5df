/*
 * Shows directory entries in a ShaderContainer list with FolderTemplate and shader entries with
 * ShaderTemplate, decided by IsDirectory.
 */
using Helium.App.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class SelectShaderSelector : DataTemplateSelector
{
    public DataTemplate FolderTemplate { get; set; }
    public DataTemplate ShaderTemplate { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // An item that is not a ShaderContainer throws at this cast.
        var shader = (ShaderContainer)item;

        if (shader.IsDirectory)
            return FolderTemplate;
        
        return ShaderTemplate;
    }
}
