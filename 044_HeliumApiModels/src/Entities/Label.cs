/*
 * Describes a record label: profile, link and contact text, optional parent label and country,
 * formed and disbanded years, picture path, and totals for tracks, albums, length, artists and
 * favourites.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Entities
{
	public class Label
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Profile {  get; set; }
		public string LabelUrl { get; set; }
		public string ContactInfo { get; set; }
		
		/// <summary>
		/// Parent and country each come as a nullable id with a nullable name, so a label can lack
		/// either.
		/// </summary>
		public int? ParentLabelId { get; set; }
		public string? ParentLabelName { get; set; }

		public int? CountryId { get; set; }
		public string? CountryName { get; set; }

		public int? Formed { get; set; }
		public int? Disbanded { get; set; }

		public int NumberOfTracks { get; set; }
		public string LabelPicturePath { get; set; }
		public int TotalTracks { get; set; }
		public int TotalAlbums { get; set; }
		public int AverageRating { get; set; }
		public int TotalLength { get; set; }
		public int ArtistCount { get; set; }
		public int FavouriteCount { get; set; }
	}
}
