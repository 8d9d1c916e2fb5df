/*
 * Whether a window opens normal or maximized.
 */
namespace Helium.App.Models.Types;

public enum WindowState
{
    Normal,
    Maximized
}
