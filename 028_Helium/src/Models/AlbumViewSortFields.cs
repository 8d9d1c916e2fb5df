namespace Helium.Models
{
	/// <summary>
	/// Columns to sort albumview
	/// 
	/// Primarly used to identify columns in the album view 
	/// and translate that to a suitable sqlquery
	/// </summary>
	public enum AlbumViewSortFields
	{
		/// <summary>
		/// None is 0, the default when no sort column is set.
		/// </summary>
		None,
		AddedDate,
		Album,
		AlbumRating,
		AlbumVersion,
		Artist,
		Label,
		ReleaseType,
		ReleaseYear,
		TotalTracks,
		TotalLength,
		RecordingYear,
	}
}
