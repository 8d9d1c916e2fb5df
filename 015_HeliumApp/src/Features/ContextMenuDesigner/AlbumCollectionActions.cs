/*
 * Two actions; CreateNew is 0 and the default, Collection is 1.
 */
namespace Helium.App.Features.ContextMenuDesigner;

public enum AlbumCollectionActions
{
    CreateNew,
    
    Collection
}
