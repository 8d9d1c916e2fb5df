/*
 * Fields the album view can group by, with None as the zero default.
 */
namespace Helium.Models
{
	public enum AlbumViewGroupingFields
	{
		None,
		AddedDate,
		Album,
		AlbumArtist,
		Bitrate,
		Genre,
		Path,
		PartOfSeries,
		Label,
		ReleaseType,
		ReleaseYear,
		TotalItems,
		AlbumVersion,
		RecordingYear
	}
}
