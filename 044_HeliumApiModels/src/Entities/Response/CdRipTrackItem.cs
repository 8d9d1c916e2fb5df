/*
 * Describes one track of a release: track and disc numbering, title, artist, album, genre, ISRC,
 * duration, and Discogs and MusicBrainz ids kept as strings.
 */
namespace Helium.Api.Models.Entities.Response;

public class CdRipTrackItem
{
	public int TrackNumber { get; init; }
	public int TotalTracks { get; init; }
	public int CdNumber { get; init; }
	public int TotalCds { get; init; }
	public string Title { get; init; }
	public string Artist { get; init; }
	public string Album { get; init; }
	public string Genre { get; init; }
	public string Isrc { get; init; }
	public int Duration { get; init; }
	public string DiscogsReleaseId { get; init; }
	public string DiscogsArtistId { get; init; }
	public string MusicBrainzAlbumId { get; init; }
	public string MusicBrainzRecordingId { get; init; }
}
