using Helium.App.Infrastructure.Commands;
using Helium.App.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Active View Model interface
	/// </summary>
	public interface IActiveVm
	{
		/// <summary>
		/// Returns the current active ViewModel
		/// </summary>
		ViewModelBase ViewModel { get; }

		/// <summary>
		/// Seek a command by Key in the active ViewModel
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		RelayCommand CommandByKey(string key);
	}
}
