/*
 * Two window states; Normal is zero and so the default value.
 */
namespace Helium.App.Models.Types
{
	public enum WindowState {
		Normal,
		Maximized
	}
}
