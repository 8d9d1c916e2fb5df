/*
 * Configures queue top-up from the current track: an on/off switch, mode, minimum track count to
 * maintain, maximum previous tracks to retain, and an optional smart playlist.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Models.Entities.Request
{
	public class TopUpQueueRequest
	{
		public int CurrentTrackId { get; set; }
		public bool IsEnabled { get; set; }
		public AutoEnqueueModes Mode { get; set; }
		public int MaintainAtLeastTracks { get; set; }
		public int RetainAtMostPreviousTracks { get; set; }
		public int? SelectedSmartPlaylistId { get; set; }
	}
}
