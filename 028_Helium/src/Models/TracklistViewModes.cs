namespace Helium.Models
{
	/// <summary>
	/// Display tracks for Tags2 id
	/// </summary>
	public enum TracklistViewModes
	{
		/// <summary>
		/// Tracks is 0, the default mode.
		/// </summary>
		Tracks,
		Albums,
	}
}
