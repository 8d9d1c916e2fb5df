/*
 * Five view states numbered 0 to 4, with Editing as the zero default.
 */
namespace Helium.App.Features.EditMultipleArtistInfo;

public enum EditArtistsViewStates
{
    Editing,
    
    Downloading,
    
    SelectResult,
    
    Saving,
    
    Loading
}
