namespace Helium.App.Features.ContextMenuDesigner;

/// <summary>
/// None is the default (0) value, meaning no menu type.
/// </summary>
public enum ContextMenuTypes
{
    None,
    
    Tracklist,
    
    Playqueue,
    
    AlbumView,         // This is the tiled album view.
    
    AlbumDetailsAlbums,
    
    AlbumDetailsTracks,
    
    MyComputer,
}
