/*
 * Three casing modes: leave text unchanged, lowercase or uppercase.
 */
namespace Helium.App.Helpers;

public enum StringCasing
{
    Normal,
    Lower,
    Upper
}
