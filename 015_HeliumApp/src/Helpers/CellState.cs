/*
 * Four cell states, with None as the zero value and so the default.
 */
namespace Helium.App.Helpers;

public enum CellState
{
    None,
    Unsupported,
    Supported,
    Readonly
}
