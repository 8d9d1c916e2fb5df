/*
 * Describes an artist query with nullable rating, favourite, album-artist, has-tracks and text
 * conditions, a genre id, and paging.
 */
using Helium.Api.Models.Entities.Filters.Base;


namespace Helium.Api.Models.Entities.Filters
{
	public class ArtistFilter : IPaginationFilter
	{
		public int? MinRating { get; set; }
		public bool? IsFavourite { get; set; }
		public bool? OnlyAlbumArtists { get; set; }
		public bool? OnlyWithTracks { get; set; }
		public string? FreeText { get; set; }
		public int GenreId { get; set; }
		public int StartIndex { get; set; }
		/// <summary>
		/// Defaults to 30; an assigned 0 is kept unchanged.
		/// </summary>
		public int PageSize { get; set; } = 30;
	}
}
