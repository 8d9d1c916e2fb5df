/*
 * Carries tag edits for one or more tracks: text tags, nullable numeric tags, Discogs and
 * MusicBrainz ids, a list of artist entries with commands, and the target track ids.
 */
namespace Helium.Api.Models.Entities.Request;

public class UpdateTrackTagsRequest
{
    public string Title { get; set; }
    public string Artist { get; set; }
    public string Remix { get; set; }
    public string Subtitle { get; set; }
    public string Album { get; set; }
    public string Genre { get; set; }
    /// <summary>
    /// Nullable numbers can be left null, which stays distinct from an explicit 0.
    /// </summary>
    public int? Year { get; set; }
    public int? Bpm { get; set; }
    public int? TrackNumber { get; set; }
    public int? TotalTracks { get; set; }
    public int? CdNumber { get; set; }
    public int? TotalCds { get; set; }
    public int? ReleaseType { get; set; }
    public string Comment { get; set; }
    public string AlbumArtist { get; set; }
    public string Publisher { get; set; }
    public string CatalogNumber { get; set; }
    public string AlbumSubtitle { get; set; }
    public string Copyright { get; set; }
    public string Isrc { get; set; }
    public string PartOfSeries { get; set; }
	public int? Rating { get; set; }
	public float? Temperature { get; set; }
	public string? InitialKey { get; set; }
    public string? DiscogsReleaseId { get; set; }
    public string? DiscogsArtistId { get; set; }
    public string? MusicBrainzAlbumId { get; set; }
    public string? MusicBrainzRecordingId { get; set; }

	public List<MultipleArtistEntry> MultipleArtists { get; set; }

	/// <summary>
	/// Starts as an empty list via a collection expression, so it is not null unless set to null.
	/// </summary>
	public List<int> TrackIds { get; set; } = [];
}


/// <summary>
/// One artist entry with a command string, as sent in MultipleArtists.
/// </summary>
public class MultipleArtistEntry
{
	public string Artist { get; set; }
	public string Command { get; set; }
}
