/*
 * Gathers what is shown for one artist: identity and biography fields, formed and disbanded years,
 * track, length, genre, play and connection totals, and two album lists.
 */
namespace Helium.Api.Models.Entities;

public class ArtistDetails
{
	public int Id { get; set; }
	public string ArtistName { get; set; }
	public int TotalItems { get; set; }
	public int Rating { get; set; }
	public bool IsFavourite { get; set; }
	public string Country { get; set; }
	
	public string BornName { get; set; }
	public string  WebPage { get; set; }
	public string Biography { get; set; }
	
	public int IsArtist { get; set; }
	/// <summary>
	/// Nullable, so an unknown formed or disbanded year stays distinct from zero.
	/// </summary>
	public int? Formed { get; set; }
	public int? Disbanded { get; set; }
	public int AvgRating { get; set; }
	public int Index { get; set; }
	
	public string ArtistPicturePath { get; set; }
	
	public int TotalTracks { get; set; }
	public int TotalLength { get; set; }
	public int TotalGenres { get; set; }
	public int TotalPlays { get; set; }
	public int TotalConnections { get; set; }
	
	/// <summary>
	/// Both album lists start as empty lists, so they can be enumerated without a null check unless
	/// set to null.
	/// </summary>
	public List<Album> Discography { get; set; } = new();
	public List<Album> Appearences { get; set; } = new();
}
