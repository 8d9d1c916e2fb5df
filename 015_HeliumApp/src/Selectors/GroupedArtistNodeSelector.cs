/*
 * Chooses templates for grouped artist tree nodes by NodeType: Artist nodes use ArtistStyle, Album
 * nodes use AlbumStyle, and any other node type uses YearStyle.
 */
using Helium.App.Models.Types;
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;
using Helium.Models;

namespace Helium.App.Selectors;

public class GroupedArtistNodeSelector : DataTemplateSelector
{
    public DataTemplate YearStyle { get; set; }
    public DataTemplate ArtistStyle { get; set; }
    public DataTemplate DefaultStyle { get; set; }
    public DataTemplate AlbumStyle { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is GroupedArtistNodeItem di)
        {
            // The discard arm catches every remaining NodeType value, so any other enum member
            // renders with the year template.
            return di.NodeType switch
            {
                NodeType.Artist => ArtistStyle,
                NodeType.Album => AlbumStyle,
                _ => YearStyle
            };
        }

        // Items of other types also get YearStyle rather than an error.
        return YearStyle;
    }
}
