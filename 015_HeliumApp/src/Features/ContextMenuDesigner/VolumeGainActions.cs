/*
 * Two gain scopes; TrackGain is 0 and the default, AlbumGain is 1.
 */
namespace Helium.App.Features.ContextMenuDesigner;

public enum VolumeGainActions
{
    TrackGain,
    
    AlbumGain
}
