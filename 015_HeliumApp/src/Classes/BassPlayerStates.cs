/*
 * Tells whether a player is stopped, playing or paused.
 */
namespace Helium.App.Classes;

public enum BassPlayerStates
{
	Stopped,
	Playing,
	Paused
}
