namespace Helium.Models
{
	/// <summary>
	/// What link command to use when pressing a track in the tracklist
	/// </summary>
	public enum TrackListLinkTypes
	{
		/// <summary>
		/// None is 0, meaning no link is followed.
		/// </summary>
		None,
		Artist,
		Genre,
		Label,
		Release,
		TrackDetails
	}
}
