namespace Helium.App.Models.Interfaces
{
	/// <summary>
	/// Only contains the defined types.
	/// </summary>
	public enum PendingJobTypes
	{
		/// <summary>
		/// Explicit values keep each job type's number fixed even if members are reordered; 0 is
		/// the default for an unset job.
		/// </summary>
		Undefined = 0,
		UpdateRating = 1,
		UpdateTagsFromCache = 2,
		UpdatePlaycounter = 3,
		/// <summary>
		/// Audio analysis results written to the file's tags: tempo (with the play counter), temperature, key.
		/// </summary>
		BpmUpdateInTags = 4,
		TemperatureUpdateInDatabase = 5,
		KeyUpdateInDatabase = 6,
		/// <summary>
		/// Downloaded lyrics written to the playing file's tags.
		/// </summary>
		JobUpdateLyrics = 7,
	}
}
