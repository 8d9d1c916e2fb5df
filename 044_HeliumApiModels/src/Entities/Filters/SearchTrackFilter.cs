/*
 * Adds complex and anchored search switches to TrackFilter, plus title, artist and album field
 * toggles that start true.
 */
namespace Helium.Api.Models.Entities.Filters
{
	public class SearchTrackFilter : TrackFilter
	{
		public bool ComplexSearch { get; set; }
		public bool Anchored { get; set; }

		public override string ToString()
		{
			// A new instance prints "False, False, True, True, True".
			return $"{ComplexSearch}, {Anchored}, {SearchInTitleField}, {SearchInArtistField}, {SearchInAlbumField}";
		}

		public bool SearchInTitleField { get; set; } = true;
		public bool SearchInArtistField { get; set; } = true;
		public bool SearchInAlbumField { get; set; } = true;
	}
}
