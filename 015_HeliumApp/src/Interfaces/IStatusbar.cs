using Telerik.Windows.Controls;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Manipulate the Status Bar text
	/// </summary>
	public interface IStatusbar
	{
		/// <summary>
		/// Get the Status bar text
		/// </summary>
		string StatusbarText { get; }
	}
}
