/*
 * Searches a named source for a CD release using artist, album, barcode and catalog number.
 */
namespace Helium.Api.Models.Entities.Request;

public class CdRipSearchRequest
{
	public string Source { get; set; }
	public string Artist { get; set; }
	public string Album { get; set; }
	public string Barcode { get; set; }
	public string CatalogNumber { get; set; }
}
