/*
 * Lists thirteen icon kinds; Play is member zero, so an unset value is Play.
 */
namespace Helium.App.UserControls;

public enum SvgIconTypes
{
	Play,
	Pause,
	Stop,
	Forward,
	Rewind,
	Next,
	Previous,
	Volume,
	Shuffle,
	Repeat,
	Crossfade,
	Fire,
	AutoQueue
}
