/*
 * Carries a change type with optional string data and integer data, and defines value equality
 * over part of it.
 */
namespace Helium.App.Types;

public class ChangeTypeItem
{
    public QuickTagChangeType ChangeType { get; set; }

    public string? Data { get; set; }

    public int IntData { get; set; }

    /// <summary>
    /// Only ChangeType and Data count, so two items that differ only in IntData compare equal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ChangeTypeItem item)
            return false;

        return item.ChangeType == ChangeType && item.Data == Data;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Data, ChangeType);
    }
}
