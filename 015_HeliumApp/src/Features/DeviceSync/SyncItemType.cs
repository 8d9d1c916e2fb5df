/*
 * Five sync item kinds numbered 0 to 4; Folder is the default.
 */
namespace Helium.App.Features.DeviceSync;

public enum SyncItemType
{
    Folder,
    
    Playlist,
    
    Album,
    
    Track,
    
    SmartPlaylist
}
