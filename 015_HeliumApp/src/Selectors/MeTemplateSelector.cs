/*
 * Chooses the hierarchical tree template for each Music Explorer node by its NodeType. Artist,
 * album artist, album, year, label and genre nodes get their own template, and every other type
 * uses DefaultTemplate. The templates are assigned through the settable properties, and one that
 * is left unset comes back as null.
 */
using Helium.Models;
using Helium.Models.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors
{
    public class MeTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate DefaultTemplate { get; set; }
        public HierarchicalDataTemplate ArtistTemplate { get; set; }
        public HierarchicalDataTemplate AlbumArtistTemplate { get; set; }
        public HierarchicalDataTemplate AlbumTemplate { get; set; }
        public HierarchicalDataTemplate YearTemplate { get; set; }
        public HierarchicalDataTemplate LabelTemplate { get; set; }
        public HierarchicalDataTemplate GenreTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A direct cast, so a null item throws NullReferenceException at the first check, and
            // a non-node item throws InvalidCastException.
            var musicBrowserNode = (MusicExplorerNode)item;

            if (musicBrowserNode.NodeType == NodeType.Artist)
                return ArtistTemplate;
            else if (musicBrowserNode.NodeType == NodeType.AlbumArtist)
                return AlbumArtistTemplate;
            else if (musicBrowserNode.NodeType == NodeType.Album)
                return AlbumTemplate;
            else if (musicBrowserNode.NodeType == NodeType.Year)
                return YearTemplate;
            else if (musicBrowserNode.NodeType == NodeType.Label)
                return LabelTemplate;
            else if (musicBrowserNode.NodeType == NodeType.Genre)
                return GenreTemplate;
            else
                return DefaultTemplate;
        }
    }
}
