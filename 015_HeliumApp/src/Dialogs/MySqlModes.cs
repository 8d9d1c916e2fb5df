namespace Helium.App.Dialogs
{
	/// <summary>
	/// MySqlModes
	/// </summary>
	public enum MySqlModes
	{
		/// <summary>
		/// Create mode
		/// </summary>
		Create,
		/// <summary>
		/// Open mode
		/// </summary>
		Open
	}
}
