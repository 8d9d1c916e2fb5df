/*
 * Groups rating values for a track, an album and a list of artists.
 */
namespace Helium.Api.Models.Entities;

public class RatingResult
{
	public RatingValueModel Track { get; set; }
	public RatingValueModel Album { get; set; }
	public List<RatingValueModel> Artists { get; set; }
}
