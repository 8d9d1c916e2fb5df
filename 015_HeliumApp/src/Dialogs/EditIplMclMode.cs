namespace Helium.App.Dialogs
{
	/// <summary>
	/// Edit Ipl/Mcl Dialog Mode
	/// </summary>
	public enum EditIplMclMode
	{
		/// <summary>
		/// Ipl
		/// </summary>
		Ipl,
		/// <summary>
		/// Mcl
		/// </summary>
		Mcl
	}
}
