/*
 * Lists comparisons for temperature conditions, including empty checks.
 */
namespace Helium.Abstractions.Types; 

public enum TemperatureOperators {
    Is,
    IsNot,
    IsAtLeast,
    IsAtMost,
    /// <summary>
    /// IsEmpty and IsNotEmpty need no comparison value, unlike the four before them.
    /// </summary>
    IsEmpty,
    IsNotEmpty
}
