/*
 * Carries a played track's metadata for scrobbling: title, artists, album, track number, an
 * integer MusicBrainz id, duration as a TimeSpan and an optional start time.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Entities;

public class ScrobbleTrack
{
	public string Title { get; set; }
	public string Artist { get; set; }
	public string Album { get; set; }
	public string AlbumArtist { get; set; }
	public int TrackNumber { get; set; }
	public int MusicBrainzId { get; set; }
	public TimeSpan Duration { get; set; }
	public DateTime? WhenStartedPlaying { get; set; }
}
