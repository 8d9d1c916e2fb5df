namespace Helium.App.Dialogs
{
	/// <summary>
	/// Editor Text Type
	/// </summary>
	public enum EditTextType
	{
		/// <summary>
		/// Biography
		/// </summary>
		Biography,
		/// <summary>
		/// Lyrics
		/// </summary>
		Lyrics
	}
}
