namespace Helium.App.Models.Interfaces
{
	/// <summary>
	/// Provides config file service to config editors
	/// </summary>
	public interface IConfigHelpers
	{
		/// <summary>
		/// Root folder used to locate config files.
		/// </summary>
		string AppRootFolder { get; }
	}
}
