/*
 * Describes one release from a named source with catalog details, disc position, release type
 * code, series, cover art and its track list.
 */
namespace Helium.Api.Models.Entities.Response;

public class CdRipReleaseDetail
{
	public string Source { get; init; }
	public string ReleaseId { get; init; }

	public string Title { get; init; }
	public string Artist { get; init; }
	public string AlbumArtist { get; init; }
	public int ReleaseYear { get; init; }
	public string Genre { get; init; }
	public string Style { get; init; }
	public string Publisher { get; init; }
	public string CatalogNumber { get; init; }
	public string Barcode { get; init; }
	public int CurrentCd { get; init; }
	public int TotalCds { get; init; }
	public int ReleaseType { get; init; }
	public string Series { get; init; }
	public bool HasCoverArt { get; init; }
	public string CoverArtUrl { get; init; }
	/// <summary>
	/// The track list starts empty, so a release without tracks can still be enumerated without a
	/// null check.
	/// </summary>
	public List<CdRipTrackItem> Tracks { get; init; } = new();
}
