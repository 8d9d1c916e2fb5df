/*
 * Events a script can receive; numbering starts at 1, leaving 0 unnamed.
 */
namespace NeonScripting.Models;

public enum NeonScriptEventTypes
{
    ActiveTrackChanged = 1,
    MusicStopped = 2,
    ActiveTrackRated = 3,
    ActiveTrackFavouriteChanged = 4,
}
