/*
 * One search hit for a release: descriptive strings, resource and thumbnail URLs, a numeric score
 * and an exact-match flag.
 */
namespace Helium.Api.Models.Entities.Response;

public class CdRipSearchResultItem
{
	public string ReleaseId { get; init; }
	public string Title { get; init; }
	public string Artist { get; init; }
	public string Album { get; init; }
	public string Format { get; init; }
	public string Label { get; init; }
	public string CatalogNumber { get; init; }
	/// <summary>
	/// Year is a string here, unlike the integer ReleaseYear in CdRipReleaseDetail.
	/// </summary>
	public string Year { get; init; }
	public string Country { get; init; }
	public string Genre { get; init; }
	public string Barcode { get; init; }
	public string ResourceUrl { get; init; }
	public bool HasThumbnail { get; init; }
	public string ThumbnailUrl { get; init; }
	public int Score { get; init; }
	public bool Exact { get; init; }
}
