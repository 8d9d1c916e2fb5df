/*
 * Defines three modes, Tracks, Albums and Artists; an unset value is Tracks.
 */
namespace Helium.App.UserControls.MiniMe;

public enum MiniMeModes
{
    Tracks,
    Albums,
    Artists
}
