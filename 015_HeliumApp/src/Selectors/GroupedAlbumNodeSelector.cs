/*
 * Maps grouped album tree nodes to templates: Album nodes get AlbumStyle, while every other node
 * kind, and any item that is not a GroupedAlbumNodeItem, gets YearStyle.
 */
using Helium.App.Models.Types;
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;
using Helium.Models;

namespace Helium.App.Selectors;

public class GroupedAlbumNodeSelector : DataTemplateSelector
{
    public DataTemplate YearStyle { get; set; }
    public DataTemplate AlbumStyle { get; set; }
    public DataTemplate DefaultStyle { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is GroupedAlbumNodeItem di)
        {
            return di.NodeType switch
            {
                NodeType.Album => AlbumStyle,
                _ => YearStyle
            };
        }

        // Unlike the cast-based selectors, an unexpected item falls back to YearStyle instead of
        // throwing.
        return YearStyle;
    }
}
