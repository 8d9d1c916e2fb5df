/*
 * The three playback states a player can report.
 */
namespace Helium.App.Classes;

public enum BassPlayerStates
{
    Stopped,
    Playing,
    Paused
}
