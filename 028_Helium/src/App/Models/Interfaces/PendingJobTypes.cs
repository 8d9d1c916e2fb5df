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
	}
}
