/*
 * Casing choice; Normal is zero, the value an unset field holds.
 */
namespace Helium.App.Helpers;

public enum StringCasing
{
    Normal,
    Lower,
    Upper
}
