namespace Helium.App.Types;

/// <summary>
/// Blank is the default value, which is not the same as Keep.
/// </summary>
public enum QuickTagChangeType
{
    Blank,
    Keep,
    Change,
    /// <summary>
    /// Clears the field (strings to empty, numbers to -1).
    /// </summary>
    Delete
}
