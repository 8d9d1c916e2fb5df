/*
 * Replay gain modes: none, per-track gain, or per-album gain, in that order.
 */
namespace Helium.Models
{
	public enum ReplayGainModes
	{
		None,
		TrackGain,
		AlbumGain
	}
}
