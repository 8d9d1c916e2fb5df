namespace Helium.Models
{
	/// <summary>
	/// Fields that should be get from query result by xml
	/// </summary>
	public enum AlbumVisualFields
	{
		/// <summary>
		/// None is 0; other members follow declaration order.
		/// </summary>
		None,
		Album,
		Artist,
		AlbumSubtitle,
		PartOfSeries,
		Label,
		ReleaseYear,
		TotalLength,
		TotalCds,
		TotalTracks,
		TotalSize,
		AddedDate,
		AlbumVersion,
		RecordingYear,
		ReleaseType
	}
}
