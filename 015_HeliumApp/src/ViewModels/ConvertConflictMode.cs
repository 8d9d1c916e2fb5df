namespace Helium.App.ViewModels
{
	/// <summary>
	/// Convert Conflict Mode
	/// </summary>
	public enum ConvertConflictMode
	{
		/// <summary>
		/// What happens when a conversion target already exists: overwrite it, skip it, or append a
		/// number to the name.
		/// </summary>
		Overwrite = 0,
		Skip = 1,
		AppendNumber = 2
	}
}
