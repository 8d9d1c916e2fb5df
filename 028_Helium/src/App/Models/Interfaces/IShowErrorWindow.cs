/*
 * Contract with one call that shows a given error message text.
 */
namespace Helium.App.Models.Interfaces
{
	public interface IShowErrorWindow
	{
		void ShowErrorMessage(string message);
	}
}
